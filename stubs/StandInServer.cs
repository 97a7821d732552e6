// Stand-in for the remote mail services (Gmail, Google and Microsoft OAuth, Microsoft Graph, Amazon SES):
// an HTTP proxy on 127.0.0.1 that answers CONNECT with TLS on its own certificate and hands each request
// to the stand-in service for its host. Used by the tests and the example only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace StandIn
{
	public sealed class StandInServer : IDisposable
	{
		// Hosts the code names, put in the certificate's subject alternative names.
		private static readonly string[] CertificateHosts =
		{
			"gmail.googleapis.com", "www.googleapis.com", "accounts.google.com", "oauth2.googleapis.com",
			"graph.microsoft.com", "login.microsoftonline.com",
			"email.us-east-1.amazonaws.com", "email.us-east-2.amazonaws.com", "email.us-west-1.amazonaws.com",
			"email.us-west-2.amazonaws.com", "email.eu-west-1.amazonaws.com", "email.eu-central-1.amazonaws.com",
			"localhost"
		};

		private readonly int requestedPort;
		private readonly List<IStubService> services = new List<IStubService>();
		private readonly List<TcpClient> connections = new List<TcpClient>();
		private readonly object gate = new object();
		private TcpListener listener;
		private X509Certificate2 certificate;

		public StandInServer(int port = 0, string sesAccessKey = "AKIDSTANDIN", string sesSecretKey = "standin-secret-key")
		{
			requestedPort = port;
			Tokens = new TokenStore();
			Gmail = new GmailService(Tokens);
			Graph = new GraphService(Tokens);
			Ses = new SesService(sesAccessKey, sesSecretKey);
			services.Add(new TokenService(Tokens));
			services.Add(Gmail);
			services.Add(Graph);
			services.Add(Ses);
		}

		public int Port { get; private set; }
		public string Thumbprint { get { return certificate == null ? null : certificate.Thumbprint; } }
		public byte[] CertificateDer { get { return certificate == null ? null : certificate.RawData; } }
		public TokenStore Tokens { get; private set; }
		public GmailService Gmail { get; private set; }
		public GraphService Graph { get; private set; }
		public SesService Ses { get; private set; }

		public void Start()
		{
			certificate = CreateCertificate();
			listener = new TcpListener(IPAddress.Loopback, requestedPort);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Thread acceptThread = new Thread(AcceptLoop);
			acceptThread.IsBackground = true;
			acceptThread.Start();
		}

		public void Dispose()
		{
			if (listener != null)
				listener.Stop();

			lock (connections)
			{
				foreach (TcpClient client in connections)
					client.Close();
				connections.Clear();
			}
		}

		private static X509Certificate2 CreateCertificate()
		{
			using (RSA key = RSA.Create(2048))
			{
				CertificateRequest request = new CertificateRequest("CN=StandIn", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
				foreach (string host in CertificateHosts)
					names.AddDnsName(host);
				names.AddIpAddress(IPAddress.Loopback);
				request.CertificateExtensions.Add(names.Build());
				request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
				request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
				using (X509Certificate2 created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
				{
					// Reloaded from PFX so that SslStream can use the private key on every platform.
					return X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);
				}
			}
		}

		private void AcceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}

				lock (connections)
				{
					connections.Add(client);
				}
				Thread thread = new Thread(() => Serve(client));
				thread.IsBackground = true;
				thread.Start();
			}
		}

		private void Serve(TcpClient client)
		{
			try
			{
				Stream stream = client.GetStream();
				LineReader reader = new LineReader(stream);
				string tunnelHost = null;
				while (true)
				{
					string line = reader.ReadLine();
					if (line == null)
						return;
					if (line.Length == 0)
						continue;

					string[] requestLine = line.Split(' ');
					if (requestLine.Length < 3)
						return;

					Dictionary<string, string> headers = ReadHeaders(reader);
					if (requestLine[0] == "CONNECT")
					{
						WriteAscii(stream, "HTTP/1.1 200 Connection Established\r\n\r\n");
						SslStream ssl = new SslStream(stream, false);
						ssl.AuthenticateAsServer(certificate, false, false);
						stream = ssl;
						reader = new LineReader(ssl);
						tunnelHost = HostOnly(requestLine[1]);
						continue;
					}

					StubRequest request = new StubRequest();
					request.Method = requestLine[0];
					request.Headers = headers;
					string target = requestLine[1];
					int scheme = target.IndexOf("://", StringComparison.Ordinal);
					if (scheme > 0)
					{
						// Absolute URI, as a client sends plain http through a proxy.
						int slash = target.IndexOf('/', scheme + 3);
						request.Host = HostOnly(slash < 0 ? target.Substring(scheme + 3) : target.Substring(scheme + 3, slash - scheme - 3));
						target = slash < 0 ? "/" : target.Substring(slash);
					}
					else
					{
						string host;
						request.Host = HostOnly(headers.TryGetValue("Host", out host) ? host : tunnelHost);
					}

					int question = target.IndexOf('?');
					request.Path = question < 0 ? target : target.Substring(0, question);
					request.Query = question < 0 ? "" : target.Substring(question + 1);
					request.Body = ReadBody(stream, reader, headers);

					StubResponse response = Dispatch(request);
					WriteResponse(stream, request, response);

					string connection;
					if (headers.TryGetValue("Connection", out connection) && connection.Equals("close", StringComparison.OrdinalIgnoreCase))
						return;
				}
			}
			catch (Exception)
			{
				// A client that goes away or refuses the certificate just ends its connection.
			}
			finally
			{
				lock (connections)
				{
					connections.Remove(client);
				}
				client.Close();
			}
		}

		private StubResponse Dispatch(StubRequest request)
		{
			lock (gate)
			{
				foreach (IStubService service in services)
				{
					if (!service.Handles(request.Host))
						continue;

					try
					{
						return service.Handle(request);
					}
					catch (Exception ex)
					{
						return StubResponse.Text(500, "text/plain; charset=UTF-8", ex.ToString());
					}
				}
			}
			return StubResponse.Text(404, "text/plain; charset=UTF-8", "No stand-in service for host " + request.Host);
		}

		private static string HostOnly(string hostAndPort)
		{
			if (hostAndPort == null)
				return "";

			string host = hostAndPort.Trim();
			if (host.StartsWith("[", StringComparison.Ordinal))
				host = host.Substring(1, host.IndexOf(']') - 1);
			else if (host.IndexOf(':') >= 0)
				host = host.Substring(0, host.IndexOf(':'));
			return host.ToLowerInvariant();
		}

		private static Dictionary<string, string> ReadHeaders(LineReader reader)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string line;
			while (!string.IsNullOrEmpty(line = reader.ReadLine()))
			{
				int colon = line.IndexOf(':');
				if (colon <= 0)
					continue;

				string name = line.Substring(0, colon).Trim();
				string value = line.Substring(colon + 1).Trim();
				string earlier;
				headers[name] = headers.TryGetValue(name, out earlier) ? earlier + ", " + value : value;
			}
			return headers;
		}

		private static byte[] ReadBody(Stream stream, LineReader reader, Dictionary<string, string> headers)
		{
			string value;
			if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
				WriteAscii(stream, "HTTP/1.1 100 Continue\r\n\r\n");

			if (headers.TryGetValue("Transfer-Encoding", out value) && value.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				MemoryStream body = new MemoryStream();
				while (true)
				{
					string sizeLine = reader.ReadLine();
					if (sizeLine == null)
						throw new EndOfStreamException();

					int semicolon = sizeLine.IndexOf(';');
					int size = Convert.ToInt32((semicolon < 0 ? sizeLine : sizeLine.Substring(0, semicolon)).Trim(), 16);
					if (size == 0)
						break;

					byte[] chunk = reader.ReadBytes(size);
					body.Write(chunk, 0, chunk.Length);
					reader.ReadLine();
				}
				// Trailer fields up to the blank line are read and dropped.
				ReadHeaders(reader);
				return body.ToArray();
			}

			if (headers.TryGetValue("Content-Length", out value))
				return reader.ReadBytes(int.Parse(value.Trim()));

			return new byte[0];
		}

		private static void WriteResponse(Stream stream, StubRequest request, StubResponse response)
		{
			byte[] body = response.Body ?? new byte[0];
			StringBuilder head = new StringBuilder();
			head.Append("HTTP/1.1 ").Append(response.Status).Append(' ').Append(Reason(response.Status)).Append("\r\n");
			if (!string.IsNullOrEmpty(response.ContentType))
				head.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
			foreach (KeyValuePair<string, string> header in response.Headers)
				head.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
			if (response.Status != 204 && response.Status != 304)
				head.Append("Content-Length: ").Append(body.Length).Append("\r\n");
			head.Append("\r\n");

			WriteAscii(stream, head.ToString());
			if (request.Method != "HEAD" && response.Status != 204 && response.Status != 304)
				stream.Write(body, 0, body.Length);
			stream.Flush();
		}

		private static string Reason(int status)
		{
			switch (status)
			{
				case 200: return "OK";
				case 201: return "Created";
				case 202: return "Accepted";
				case 204: return "No Content";
				case 400: return "Bad Request";
				case 401: return "Unauthorized";
				case 403: return "Forbidden";
				case 404: return "Not Found";
				case 405: return "Method Not Allowed";
				case 409: return "Conflict";
				case 500: return "Internal Server Error";
				default: return "Status";
			}
		}

		private static void WriteAscii(Stream stream, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
		}

		/// <summary>Buffered reads of CRLF lines and counted bytes from one connection.</summary>
		private sealed class LineReader
		{
			private readonly Stream stream;
			private readonly byte[] buffer = new byte[16384];
			private int position;
			private int length;

			public LineReader(Stream stream)
			{
				this.stream = stream;
			}

			public string ReadLine()
			{
				StringBuilder line = new StringBuilder();
				while (true)
				{
					if (!Fill())
						return line.Length > 0 ? line.ToString() : null;

					byte b = buffer[position++];
					if (b == (byte)'\n')
						return line.ToString().TrimEnd('\r');
					line.Append((char)b);
				}
			}

			public byte[] ReadBytes(int count)
			{
				byte[] result = new byte[count];
				int done = 0;
				while (done < count)
				{
					if (!Fill())
						throw new EndOfStreamException();

					int take = Math.Min(count - done, length - position);
					Buffer.BlockCopy(buffer, position, result, done, take);
					position += take;
					done += take;
				}
				return result;
			}

			private bool Fill()
			{
				if (position < length)
					return true;

				position = 0;
				length = stream.Read(buffer, 0, buffer.Length);
				if (length <= 0)
				{
					length = 0;
					return false;
				}
				return true;
			}
		}
	}
}
