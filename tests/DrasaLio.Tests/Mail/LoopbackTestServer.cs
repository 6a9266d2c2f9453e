using System.Net;
using System.Net.Sockets;

namespace DrasaLio.Tests.Mail
{
	/// <summary>
	/// A server of the tests on 127.0.0.1 at a free port: each connection is served by Converse on a task of its own.
	/// </summary>
	public abstract class LoopbackTestServer : IDisposable
	{
		private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

		public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

		protected LoopbackTestServer()
		{
			_listener.Start();
			Task.Run(AcceptAsync);
		}

		private async Task AcceptAsync()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = await _listener.AcceptTcpClientAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Converse(client));
			}
		}

		protected abstract void Converse(TcpClient client);

		public void Dispose()
		{
			_listener.Stop();
		}
	}
}
