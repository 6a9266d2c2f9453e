using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MimeKit;

namespace DrasaLio.Tests.Mail
{
	/// <summary>
	/// A plain SMTP server on 127.0.0.1 (no TLS; AUTH PLAIN takes any user) that keeps every message it receives.
	/// </summary>
	public sealed class SmtpTestServer : LoopbackTestServer
	{
		public BlockingCollection<MimeMessage> Received { get; } = new BlockingCollection<MimeMessage>();

		/// <summary>
		/// The user:password of each AUTH PLAIN.
		/// </summary>
		public ConcurrentQueue<string> Logins { get; } = new ConcurrentQueue<string>();

		protected override void Converse(TcpClient client)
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
							writer.WriteLine("250-localhost");
							writer.WriteLine("250 AUTH PLAIN");
							break;
						case "AUTH":
							// AUTH PLAIN, the credentials on the line or after a 334 challenge: \0user\0password in base64
							string[] words = line.Split(' ');
							if (words.Length < 3)
							{
								writer.WriteLine("334 ");
								words = new[] { "AUTH", "PLAIN", reader.ReadLine() };
							}
							Logins.Enqueue(Encoding.UTF8.GetString(Convert.FromBase64String(words[2])).TrimStart('\0').Replace('\0', ':'));
							writer.WriteLine("235 authenticated");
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
	}
}
