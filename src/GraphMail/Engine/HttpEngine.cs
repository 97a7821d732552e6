using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GraphMail
{
	/// <summary>
	/// The synchronous HTTP engine. A subclass sets the URL (SetUrl), the content type
	/// (SetContentType), extra header lines (SetOtherHeaders), a body (SetRequestData) and sends
	/// with a verb code (Send) or a verb method (HttpGet, HttpPost, HttpPut, HttpDelete, HttpHead
	/// with a URL). The response is then in GetStatusLine(), GetResponseHeaders() (header lines)
	/// and GetResponseBody().
	///
	/// Per request the engine sends the Authorization value (SetAccessToken/SetAuthorization),
	/// Content-Type when a body is set, the OtherHeaders lines and what WriteHeaders writes; a later
	/// line replaces an earlier one of the same name. The body is used by one request only. Content
	/// type, OtherHeaders and Authorization stay for the next requests.
	///
	/// Errors (MailException codes):
	///   151 the server answered with a status outside 200-299; the response is kept as above
	///   152 Timeout: the request did not finish within Timeout seconds
	///   153 Interrupt was called while the request ran
	///   154 the server certificate was refused (SSLAcceptServerCert did not match, the chain check
	///       failed and the SSLServerAuthentication event did not accept it)
	///   155 the connection failed (name lookup, connect, proxy or firewall, TLS, broken transfer)
	///   156 the URL or the verb code cannot be used
	/// An error reported from an event handler (ReportHandlerError) ends the request with that
	/// error instead.
	///
	/// Events: FireLog (LogLevel 1 request and status lines, 2 headers, 3 bodies), FireTransfer
	/// (direction 0 sending, 1 receiving; bytes so far, percent, the chunk), FireSSLStatus and
	/// FireSSLServerAuthentication. The base implementations do nothing; subclasses forward them.
	/// </summary>
	internal abstract class HttpEngine : EngineBase
	{
		/// <summary>
		/// The protocol name; lower-cased it is the prefix of every absolute URL ("http").
		/// </summary>
		protected internal string protocol = "HTTP";

		/// <summary>
		/// The request line and headers of the last request, when TransferredRequest is on.
		/// </summary>
		protected internal byte[] lastRequestHead = new byte[0];

		/// <summary>
		/// The body of the last request, when TransferredRequest is on.
		/// </summary>
		protected internal BinaryBuffer lastRequestBody = new BinaryBuffer();

		private string url = "";
		private string authorization = "";
		private string contentType = "";
		private string otherHeaders = "";
		private string verbOverride = "";
		private byte[] body = null;
		private int startByte = 0;
		private int chunkSize = 64000;
		private int redirectMode = 1;
		private string statusLine = "";
		private string responseHeaders = "";
		private byte[] responseBody = new byte[0];
		private bool transferredRequest = false;
		private int logLevel = 1;
		private FirewallSettings firewall = new FirewallSettings();
		private ProxySettings proxy = new ProxySettings();
		private CertificateHandle acceptServerCert = null;
		private CertificateHandle clientCert = null;
		private CertificateHandle serverCert = null;
		private int sslProvider = 0;

		protected HttpEngine(object owner, object syncRoot) : base(syncRoot)
		{
		}

		/// <summary>
		/// The public Reset slot; the base clears the HTTP state.
		/// </summary>
		public virtual void Reset()
		{
			ResetHttpState();
		}

		/// <summary>
		/// Clears the HTTP state: URL, Authorization, OtherHeaders, the verb override, the byte
		/// offset, the body and the last response. Content type and the connection settings stay.
		/// </summary>
		public void ResetHttpState()
		{
			url = "";
			authorization = "";
			otherHeaders = "";
			verbOverride = "";
			startByte = 0;
			ClearRequestAndResponse();
		}

		/// <summary>
		/// Idle: true when no request is running.
		/// </summary>
		public bool IsIdle()
		{
			return !Running;
		}

		public virtual void SetAccessToken(string value) { SetAuthorization(value); }

		public virtual string GetAccessToken() { return GetAuthorization(); }

		/// <summary>
		/// Authorization: the whole header value ("Bearer ..."); "" sends no Authorization header.
		/// </summary>
		public void SetAuthorization(string value)
		{
			authorization = value ?? "";
		}

		public string GetAuthorization()
		{
			return authorization;
		}

		public FirewallSettings GetFirewall()
		{
			return firewall;
		}

		public void SetFirewall(FirewallSettings value)
		{
			firewall = value;
		}

		public ProxySettings GetProxy()
		{
			return proxy;
		}

		public void SetProxy(ProxySettings value)
		{
			proxy = value;
		}

		/// <summary>
		/// SSLAcceptServerCert: a server certificate equal to it is accepted without further checks.
		/// </summary>
		public CertificateHandle GetSslAcceptServerCert()
		{
			return acceptServerCert;
		}

		public void SetSslAcceptServerCert(CertificateHandle value)
		{
			acceptServerCert = value;
		}

		/// <summary>
		/// SSLCert: the client certificate offered to the server.
		/// </summary>
		public CertificateHandle GetSslCert()
		{
			return clientCert;
		}

		public void SetSslCert(CertificateHandle value)
		{
			clientCert = value;
		}

		/// <summary>
		/// SSLProvider (0 automatic, 1 platform, 2 internal). TLS is always the platform's here.
		/// </summary>
		public int GetSslProvider()
		{
			return sslProvider;
		}

		public void SetSslProvider(int value)
		{
			sslProvider = value;
		}

		/// <summary>
		/// SSLServerCert: the certificate the server presented on the last TLS connection.
		/// </summary>
		public CertificateHandle GetSslServerCert()
		{
			return serverCert;
		}

		/// <summary>
		/// OtherHeaders: "Name: value" lines separated by CRLF, sent with every request until
		/// replaced.
		/// </summary>
		public string GetOtherHeaders()
		{
			return otherHeaders;
		}

		public void SetOtherHeaders(string value)
		{
			otherHeaders = value ?? "";
		}

		/// <summary>
		/// The config virtual goes to GetOrSetSetting, which goes to GetProperty, which answers the
		/// HTTP settings and hands other names to the root. Each step calls the next as a virtual,
		/// so an override of any of the three names is reached.
		/// </summary>
		protected internal override string Configure(ConfigQuery query)
		{
			return GetOrSetSetting(query);
		}

		protected internal virtual string GetOrSetSetting(ConfigQuery query)
		{
			return GetProperty(query);
		}

		protected internal virtual string GetProperty(ConfigQuery query)
		{
			if (query.IsNamed("LogLevel"))
			{
				if (query.IsRead()) return logLevel.ToString();
				logLevel = query.GetIntValue();
				return "";
			}

			if (query.IsNamed("TransferredRequest"))
			{
				if (query.IsRead()) return transferredRequest ? "On" : "Off";
				transferredRequest = query.GetBoolValue();
				return "";
			}

			return base.Configure(query);
		}

		/// <summary>
		/// TransferredRequest is on: the next requests are kept in lastRequestHead and lastRequestBody.
		/// </summary>
		protected internal bool IsTransferredRequestOn()
		{
			return transferredRequest;
		}

		protected internal void SetUrl(string value)
		{
			url = value ?? "";
		}

		/// <summary>
		/// Path of the current URL, without the query ("" when the URL has none).
		/// </summary>
		protected internal string GetUrlPath()
		{
			int start = url.IndexOf("://", StringComparison.Ordinal);
			start = (start < 0) ? 0 : start + 3;
			int end = url.IndexOf('?', start);
			if (end < 0) end = url.Length;
			int slash = url.IndexOf('/', start, end - start);
			return (slash < 0) ? "" : url.Substring(slash, end - slash);
		}

		/// <summary>
		/// URL-encodes a value: every character but the unreserved ones; outside the query part a
		/// '/' is kept.
		/// </summary>
		protected internal static string UrlEncode(string value, bool queryPart)
		{
			string encoded = Uri.EscapeDataString(value ?? "");
			return queryPart ? encoded : encoded.Replace("%2F", "/");
		}

		/// <summary>
		/// ContentType, sent when a body is set.
		/// </summary>
		protected internal void SetContentType(string value)
		{
			contentType = value ?? "";
		}

		protected internal void SetRequestData(byte[] value)
		{
			body = value;
		}

		protected internal void SetRequestData(byte[] buffer, int offset, int length)
		{
			body = new byte[length];
			Array.Copy(buffer, offset, body, 0, length);
		}

		/// <summary>
		/// The verb the next Send(2) sends instead of POST (PATCH, or a custom request's verb). That
		/// send uses it up; "" clears it without sending.
		/// </summary>
		protected internal void SetVerbOverride(string verb)
		{
			verbOverride = verb ?? "";
		}

		/// <summary>
		/// Byte offset to start the response at: above 0 a "Range: bytes=n-" header is sent.
		/// </summary>
		protected internal void SetStartByte(int value)
		{
			startByte = value;
		}

		/// <summary>
		/// Size of the chunks data is moved in, one Transfer event per chunk.
		/// </summary>
		protected internal void SetChunkSize(int value)
		{
			chunkSize = value;
		}

		/// <summary>
		/// Redirects: 0 never followed (the 3xx is the response), otherwise followed.
		/// </summary>
		protected internal void SetRedirectMode(int value)
		{
			redirectMode = value;
		}

		/// <summary>
		/// Clears the body and the last request and response.
		/// </summary>
		protected internal void ClearRequestAndResponse()
		{
			body = null;
			statusLine = "";
			responseHeaders = "";
			responseBody = new byte[0];
			lastRequestHead = new byte[0];
			lastRequestBody = new BinaryBuffer();
		}

		/// <summary>
		/// Hook for subclasses to add headers; the base writes none.
		/// </summary>
		protected internal virtual void WriteHeaders(HeaderWriter writer)
		{
		}

		/// <summary>
		/// Reports a warning through the Log event.
		/// </summary>
		protected internal void LogWarning(string message)
		{
			Log(1, message, "Warning");
		}

		/// <summary>
		/// Sends the request to the URL set with SetUrl: 1 GET, 2 POST (or the verb override), 5 PUT,
		/// 6 DELETE.
		/// </summary>
		protected internal void Send(int verb)
		{
			switch (verb)
			{
				case 1:
					Perform("GET");
					break;
				case 2:
					string verbUsed = (verbOverride.Length > 0) ? verbOverride : "POST";
					verbOverride = "";
					Perform(verbUsed);
					break;
				case 5:
					Perform("PUT");
					break;
				case 6:
					Perform("DELETE");
					break;
				default:
					throw new MailException(156, "Unknown request method code " + verb.ToString() + ".");
			}
		}

		public void HttpGet(string url)
		{
			SetUrl(url);
			Perform("GET");
		}

		public void HttpPost(string url)
		{
			SetUrl(url);
			Perform("POST");
		}

		public void HttpPut(string url)
		{
			SetUrl(url);
			Perform("PUT");
		}

		public virtual void HttpDelete(string url)
		{
			SetUrl(url);
			Perform("DELETE");
		}

		public void HttpHead(string url)
		{
			SetUrl(url);
			Perform("HEAD");
		}

		public virtual void TrashMessage(string url) { HttpDelete(url); }

		public virtual void DeleteMessage(string url) { HttpDelete(url); }

		/// <summary>
		/// TransferredData: the body of the last response, also after an HTTP error.
		/// </summary>
		protected internal byte[] GetResponseBody()
		{
			return responseBody;
		}

		/// <summary>
		/// The response headers, each "Name: value" followed by CRLF, without the status line.
		/// </summary>
		protected internal string GetResponseHeaders()
		{
			return responseHeaders;
		}

		protected internal string GetStatusLine()
		{
			return statusLine;
		}

		public virtual void FireLog(int level, string message, string logType)
		{
		}

		public virtual void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
		}

		public virtual void FireSSLStatus(string message)
		{
		}

		public virtual void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
		}

		/// <summary>
		/// A side request with this engine's proxy, firewall, SSL, Timeout and events, that leaves
		/// the current request and response alone. Only the given headers are sent ("Name: value"
		/// lines, CRLF-separated), Content-Type only with a body. Any status is returned, not
		/// thrown; a transport failure throws as listed above.
		/// </summary>
		protected internal byte[] Exchange(string verb, string url, string contentType, byte[] body, string headers, out int status)
		{
			Reply reply = Transmit(verb, url, contentType, body, headers ?? "");
			status = reply.Status;
			return reply.Body;
		}

		private void Perform(string verb)
		{
			byte[] sent = body;
			body = null;
			statusLine = "";
			responseHeaders = "";
			responseBody = new byte[0];

			StringBuilder headers = new StringBuilder();
			if (authorization.Length > 0) headers.Append("Authorization: ").Append(authorization).Append("\r\n");
			if (startByte > 0) headers.Append("Range: bytes=").Append(startByte.ToString()).Append("-\r\n");
			headers.Append(otherHeaders).Append("\r\n");
			HeaderWriter writer = new HeaderWriter();
			WriteHeaders(writer);
			headers.Append(writer.ToString());

			Reply reply = Transmit(verb, url, contentType, sent, headers.ToString());
			statusLine = reply.StatusLine;
			responseHeaders = reply.Headers;
			responseBody = reply.Body;
			if (transferredRequest)
			{
				lastRequestHead = reply.Head;
				lastRequestBody = new BinaryBuffer();
				if (sent != null) lastRequestBody.Append(sent);
			}

			if (reply.Status < 200 || reply.Status > 299)
				throw new MailException(151, reply.Status.ToString() + " " + reply.Reason);
		}

		private Reply Transmit(string verb, string address, string type, byte[] data, string headerLines)
		{
			Uri target = null;
			HttpMethod method = null;
			try
			{
				target = new Uri(address, UriKind.Absolute);
				method = new HttpMethod(verb);
			}
			catch (Exception)
			{
			}

			if (method == null || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
				throw new MailException(156, "Cannot send \"" + verb + "\" to \"" + address + "\".");

			BeginOperation();
			CancellationToken token = OperationToken;
			CertificateCheck check = new CertificateCheck();
			HttpClient client = null;
			HttpRequestMessage request = new HttpRequestMessage(method, target);
			try
			{
				client = new HttpClient(CreateHandler(check, token));
				client.Timeout = Timeout.InfiniteTimeSpan;
				if (data != null) request.Content = new BodyContent(this, data, token);
				List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
				if (data != null && LengthOf(type) > 0) SetHeader(headers, "Content-Type", type);
				foreach (string line in headerLines.Split('\n'))
				{
					int colon = line.IndexOf(':');
					if (colon > 0) SetHeader(headers, line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
				}

				foreach (KeyValuePair<string, string> header in headers)
				{
					if (request.Headers.TryAddWithoutValidation(header.Key, header.Value)) continue;
					if (request.Content == null) request.Content = new ByteArrayContent(new byte[0]);
					request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}

				Reply reply = new Reply();
				reply.Head = Encoding.Latin1.GetBytes(RequestHead(request, data));
				Log(1, verb + " " + address, "Info");
				Log(2, Encoding.Latin1.GetString(reply.Head), "RequestHeaders");
				if (data != null) Log(3, Encoding.UTF8.GetString(data), "RequestBody");

				using (HttpResponseMessage response = client.Send(request, HttpCompletionOption.ResponseHeadersRead, token))
				using (token.Register(response.Dispose))
				{
					reply.Status = (int)response.StatusCode;
					reply.Reason = response.ReasonPhrase ?? "";
					reply.StatusLine = "HTTP/" + response.Version.ToString(2) + " " + reply.Status.ToString() + " " + reply.Reason;
					StringBuilder lines = new StringBuilder();
					AppendLines(lines, response.Headers.NonValidated);
					AppendLines(lines, response.Content.Headers.NonValidated);
					reply.Headers = lines.ToString();
					Log(1, reply.StatusLine, "Info");
					Log(2, reply.Headers, "ResponseHeaders");

					long? length = response.Content.Headers.ContentLength;
					MemoryStream received = new MemoryStream();
					Stream stream = response.Content.ReadAsStream(token);
					byte[] buffer = new byte[chunkSize > 0 ? chunkSize : 64000];
					int count;
					while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						token.ThrowIfCancellationRequested();
						received.Write(buffer, 0, count);
						int percent = (length > 0) ? (int)(received.Length * 100 / length.Value) : 0;
						FireTransfer(1, received.Length, percent, buffer.AsSpan(0, count).ToArray());
					}

					token.ThrowIfCancellationRequested();
					reply.Body = received.ToArray();
					if (reply.Body.Length > 0) Log(3, Encoding.UTF8.GetString(reply.Body), "ResponseBody");
				}

				ThrowHandlerError();
				return reply;
			}
			catch (MailException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ThrowHandlerError();
				throw Failure(ex, check, token);
			}
			finally
			{
				EndOperation();
				request.Dispose();
				if (client != null) client.Dispose();
			}
		}

		private SocketsHttpHandler CreateHandler(CertificateCheck check, CancellationToken token)
		{
			SocketsHttpHandler handler = new SocketsHttpHandler();
			handler.AllowAutoRedirect = redirectMode != 0;
			handler.UseProxy = false;
			ProxySettings viaProxy = proxy;
			FirewallSettings viaFirewall = firewall;
			if ((viaProxy != null && viaProxy.GetAutoDetect()) || (viaFirewall != null && viaFirewall.GetAutoDetect()))
			{
				// The system's proxy.
				handler.UseProxy = true;
			}
			else if (viaProxy != null && viaProxy.GetServer().Length > 0)
			{
				handler.UseProxy = true;
				handler.Proxy = Route("http", viaProxy.GetServer(), viaProxy.GetPort() > 0 ? viaProxy.GetPort() : 80, viaProxy.GetUser(), viaProxy.GetPassword());
			}
			else if (viaFirewall != null && viaFirewall.GetFirewallType() != FirewallSettings.None && viaFirewall.GetHost().Length > 0)
			{
				int type = viaFirewall.GetFirewallType();
				string scheme = (type == FirewallSettings.Tunnel) ? "http" : (type == FirewallSettings.Socks4) ? "socks4" : "socks5";
				int port = viaFirewall.GetPort() > 0 ? viaFirewall.GetPort() : (type == FirewallSettings.Tunnel) ? 80 : 1080;
				handler.UseProxy = true;
				handler.Proxy = Route(scheme, viaFirewall.GetHost(), port, viaFirewall.GetUser(), viaFirewall.GetPassword());
			}

			handler.SslOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => CheckServer(check, token, certificate, chain, errors);
			if (clientCert != null && clientCert.GetCertificate() != null)
				handler.SslOptions.ClientCertificates = new X509CertificateCollection(new X509Certificate[] { clientCert.GetCertificate() });

			string local = GetLocalHost();
			if (local.Length > 0)
			{
				handler.ConnectCallback = (context, cancel) =>
				{
					IPAddress address;
					if (!IPAddress.TryParse(local, out address)) address = Dns.GetHostAddresses(local)[0];
					Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					try
					{
						using (cancel.Register(socket.Dispose))
						{
							socket.Bind(new IPEndPoint(address, 0));
							socket.Connect(context.DnsEndPoint.Host, context.DnsEndPoint.Port);
						}

						return new ValueTask<Stream>(new NetworkStream(socket, true));
					}
					catch
					{
						socket.Dispose();
						throw;
					}
				};
			}

			return handler;
		}

		private static WebProxy Route(string scheme, string host, int port, string user, string password)
		{
			WebProxy route = new WebProxy(new UriBuilder(scheme, host, port).Uri);
			if (user.Length > 0) route.Credentials = new NetworkCredential(user, password);
			return route;
		}

		/// <summary>
		/// Server certificate check: a certificate equal to SSLAcceptServerCert is accepted.
		/// Otherwise accept[0] starts as the result of the system's chain check and the
		/// SSLServerAuthentication event may change it.
		/// </summary>
		private bool CheckServer(CertificateCheck check, CancellationToken token, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			if (certificate == null)
			{
				check.Refused = "The server sent no certificate.";
				return false;
			}

			X509Certificate2 presented = X509CertificateLoader.LoadCertificate(certificate.GetRawCertData());
			serverCert = new CertificateHandle(presented);
			FireSSLStatus("Server certificate received: " + presented.Subject);
			CertificateHandle pinned = acceptServerCert;
			if (pinned != null && pinned.Matches(presented)) return !token.IsCancellationRequested;

			string status = "OK";
			if (errors != SslPolicyErrors.None)
			{
				List<string> problems = new List<string>();
				if ((errors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0) problems.Add("certificate name mismatch");
				if ((errors & SslPolicyErrors.RemoteCertificateChainErrors) != 0 && chain != null)
				{
					foreach (X509ChainStatus item in chain.ChainStatus) problems.Add(item.StatusInformation.Trim());
				}

				status = string.Join("; ", problems);
			}

			bool[] accept = new bool[] { errors == SslPolicyErrors.None };
			FireSSLServerAuthentication(presented.RawData, presented.Subject, presented.Issuer, status, accept);
			if (!accept[0]) check.Refused = status;
			return accept[0] && !token.IsCancellationRequested;
		}

		private MailException Failure(Exception error, CertificateCheck check, CancellationToken token)
		{
			for (Exception inner = error; inner != null; inner = inner.InnerException)
			{
				if (inner is MailException) return (MailException)inner;
			}

			if (Interrupted) return new MailException(error, 153, "Interrupted.");
			if (token.IsCancellationRequested) return new MailException(error, 152, "Timeout: the request did not finish within " + GetOperationTimeout().ToString() + " seconds.");
			if (check.Refused != null) return new MailException(error, 154, "The server certificate was refused: " + check.Refused);
			string reason = error.Message;
			if (error.InnerException != null && !reason.Contains(error.InnerException.Message)) reason += " " + error.InnerException.Message;
			return new MailException(error, 155, "Connection failed: " + reason);
		}

		private void Log(int level, string message, string logType)
		{
			if (level <= logLevel) FireLog(level, message, logType);
		}

		private static void SetHeader(List<KeyValuePair<string, string>> headers, string name, string value)
		{
			headers.RemoveAll(header => string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase));
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		private static void AppendLines(StringBuilder lines, HttpHeadersNonValidated headers)
		{
			foreach (KeyValuePair<string, HeaderStringValues> header in headers)
			{
				foreach (string value in header.Value) lines.Append(header.Key).Append(": ").Append(value).Append("\r\n");
			}
		}

		private static string RequestHead(HttpRequestMessage request, byte[] data)
		{
			StringBuilder head = new StringBuilder();
			head.Append(request.Method.Method).Append(' ').Append(request.RequestUri.PathAndQuery).Append(" HTTP/1.1\r\n");
			head.Append("Host: ").Append(request.RequestUri.Authority).Append("\r\n");
			AppendLines(head, request.Headers.NonValidated);
			if (request.Content != null)
			{
				AppendLines(head, request.Content.Headers.NonValidated);
				head.Append("Content-Length: ").Append(data == null ? "0" : data.Length.ToString()).Append("\r\n");
			}

			head.Append("\r\n");
			return head.ToString();
		}

		private sealed class Reply
		{
			public int Status;
			public string Reason = "";
			public string StatusLine = "";
			public string Headers = "";
			public byte[] Body = new byte[0];
			public byte[] Head = new byte[0];
		}

		private sealed class CertificateCheck
		{
			public string Refused;
		}

		/// <summary>
		/// A request body written in chunks, with a Transfer event (direction 0) after each.
		/// </summary>
		private sealed class BodyContent : HttpContent
		{
			private readonly HttpEngine engine;
			private readonly byte[] data;
			private readonly CancellationToken token;

			public BodyContent(HttpEngine engine, byte[] data, CancellationToken token)
			{
				this.engine = engine;
				this.data = data;
				this.token = token;
			}

			protected override void SerializeToStream(Stream stream, TransportContext context, CancellationToken cancellationToken)
			{
				Write(stream);
			}

			protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
			{
				Write(stream);
				return Task.CompletedTask;
			}

			protected override bool TryComputeLength(out long length)
			{
				length = data.Length;
				return true;
			}

			private void Write(Stream stream)
			{
				int size = engine.chunkSize > 0 ? engine.chunkSize : 64000;
				int offset = 0;
				while (offset < data.Length)
				{
					int count = Math.Min(size, data.Length - offset);
					stream.Write(data, offset, count);
					offset += count;
					token.ThrowIfCancellationRequested();
					engine.FireTransfer(0, offset, (int)(offset * 100L / data.Length), data.AsSpan(offset - count, count).ToArray());
				}
			}
		}
	}
}
