using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DrasaLio.Tests.Scheduling
{
	/// <summary>
	/// A plain FTP server on 127.0.0.1 (passive mode, any user) that keeps every file stored on it by its path.
	/// </summary>
	public sealed class FtpTestServer : Mail.LoopbackTestServer
	{
		public BlockingCollection<KeyValuePair<string, byte[]>> Stored { get; } = new BlockingCollection<KeyValuePair<string, byte[]>>();

		// the reply to a file once it is stored
		public string StoredReply { get; set; } = "226 stored";

		protected override void Converse(TcpClient client)
		{
			TcpListener passive = null;
			using (client)
			using (var stream = client.GetStream())
			using (var reader = new StreamReader(stream, Encoding.UTF8))
			using (var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true })
			{
				writer.WriteLine("220 localhost FTP ready");
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int space = line.IndexOf(' ');
					string command = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
					string argument = space < 0 ? "" : line.Substring(space + 1);
					switch (command)
					{
						case "USER":
							writer.WriteLine("331 password please");
							break;
						case "PASS":
							writer.WriteLine("230 logged in");
							break;
						case "SYST":
							writer.WriteLine("215 UNIX Type: L8");
							break;
						case "PWD":
							writer.WriteLine("257 \"/\"");
							break;
						case "SIZE":
						case "MDTM":
							writer.WriteLine("550 no such file");
							break;
						case "PASV":
							passive?.Stop();
							passive = new TcpListener(IPAddress.Loopback, 0);
							passive.Start();
							int port = ((IPEndPoint)passive.LocalEndpoint).Port;
							writer.WriteLine("227 Entering Passive Mode (127,0,0,1,{0},{1})", port / 256, port % 256);
							break;
						case "NLST":
						case "LIST":
							// an empty listing: no file exists yet
							writer.WriteLine("150 listing");
							passive.AcceptTcpClient().Dispose();
							passive.Stop();
							passive = null;
							writer.WriteLine("226 listed");
							break;
						case "STOR":
							writer.WriteLine("150 sending");
							using (var data = passive.AcceptTcpClient())
							using (var content = new MemoryStream())
							{
								data.GetStream().CopyTo(content);
								Stored.Add(new KeyValuePair<string, byte[]>(argument, content.ToArray()));
							}
							passive.Stop();
							passive = null;
							writer.WriteLine(StoredReply);
							break;
						case "QUIT":
							writer.WriteLine("221 bye");
							return;
						default:
							writer.WriteLine("200 ok");
							break;
					}
				}
			}
			passive?.Stop();
		}
	}
}
