using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MimeKit;

namespace DrasaLio.Tests.Mail
{
	/// <summary>
	/// A plain SMTP server on 127.0.0.1 (no TLS, no authentication) that keeps every message it receives.
	/// </summary>
	public sealed class SmtpTestServer : IDisposable
	{
		private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

		public BlockingCollection<MimeMessage> Received { get; } = new BlockingCollection<MimeMessage>();

		public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

		public SmtpTestServer()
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

		private void Converse(TcpClient client)
		{
			using (client)
			using (var stream = client.GetStream())
			using (var reader = new StreamReader(stream, Encoding.ASCII))
			using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
			{
				writer.WriteLine("220 localhost SMTP ready");
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string command = line.Length < 4 ? line.ToUpperInvariant() : line.Substring(0, 4).ToUpperInvariant();
					switch (command)
					{
						case "EHLO":
						case "HELO":
							writer.WriteLine("250 localhost");
							break;
						case "DATA":
							writer.WriteLine("354 end data with <CR><LF>.<CR><LF>");
							var data = new StringBuilder();
							while ((line = reader.ReadLine()) != null && line != ".")
							{
								data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
							}
							Received.Add(MimeMessage.Load(new MemoryStream(Encoding.ASCII.GetBytes(data.ToString()))));
							writer.WriteLine("250 queued");
							break;
						case "QUIT":
							writer.WriteLine("221 bye");
							return;
						default:
							writer.WriteLine("250 ok");
							break;
					}
				}
			}
		}

		public void Dispose()
		{
			_listener.Stop();
		}
	}
}
