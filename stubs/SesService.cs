// Stand-in for the Amazon SES query API (email.<region>.amazonaws.com, version 2010-12-01).
// Used only by the tests and the example: each request's signature (SigV2 in the query or form, or SigV4 in the
// Authorization header) is checked against the keys the server was started with, and the actions change the state below.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using MimeKit;

namespace StandIn
{
	public sealed class SesIdentity
	{
		public string Identity = "";
		public string Type = "EmailAddress";         // or "Domain"
		public string VerificationStatus = "Pending"; // Pending, Success, Failed, TemporaryFailure, NotStarted
		public string VerificationToken = "";         // domains only
		public bool ForwardingEnabled = true;
		public string BounceTopic = "";
		public string ComplaintTopic = "";
		public string DeliveryTopic = "";
	}

	public sealed class SesSentMessage
	{
		public string MessageId = "";
		public string Source = "";
		public List<string> Destinations = new List<string>();
		public MimeMessage Message;
		public byte[] Raw = new byte[0];              // the MIME as received
		public DateTimeOffset Time = DateTimeOffset.UtcNow;
	}

	public sealed class SesService : IStubService
	{
		public readonly List<SesIdentity> Identities = new List<SesIdentity>();
		public readonly List<SesSentMessage> Sent = new List<SesSentMessage>();
		public double Max24HourSend = 200;
		public double MaxSendRate = 1;
		public readonly string AccessKey;
		readonly string secretKey;
		static readonly XNamespace Ns = "http://ses.amazonaws.com/doc/2010-12-01/";

		sealed class SesError : Exception
		{
			public readonly int Status; public readonly string Code;
			public SesError(int status, string code, string message) : base(message) { Status = status; Code = code; }
		}

		public SesService(string accessKey, string secretKey)
		{
			AccessKey = accessKey;
			this.secretKey = secretKey;
		}

		public bool Handles(string host) { return Regex.IsMatch(host, @"^email\.[a-z0-9-]+\.amazonaws\.com$"); }

		// For tests: marks an identity as verified, as the owner's click in the verification mail would.
		public void Verify(string identity)
		{
			lock (this)
			{
				SesIdentity i = Identities.Find(x => x.Identity.Equals(identity, StringComparison.OrdinalIgnoreCase));
				if (i != null) i.VerificationStatus = "Success";
			}
		}

		public StubResponse Handle(StubRequest r)
		{
			lock (this)
			{
				try
				{
					List<KeyValuePair<string, string>> p = Parameters(r);
					Authenticate(r, p);
					return Dispatch(r, p);
				}
				catch (SesError e)
				{
					XElement error = new XElement(Ns + "ErrorResponse",
						new XElement(Ns + "Error", new XElement(Ns + "Type", e.Status >= 500 ? "Receiver" : "Sender"), new XElement(Ns + "Code", e.Code), new XElement(Ns + "Message", e.Message)),
						new XElement(Ns + "RequestId", Guid.NewGuid().ToString()));
					return StubResponse.Text(e.Status, "text/xml", error.ToString());
				}
			}
		}

		// ---- parameters and signatures ----

		static List<KeyValuePair<string, string>> Parameters(StubRequest r)
		{
			List<KeyValuePair<string, string>> p = StubRequest.ParseForm(r.Query);
			string type;
			r.Headers.TryGetValue("Content-Type", out type);
			if (r.Body.Length > 0 && (string.IsNullOrEmpty(type) || type.IndexOf("x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase) >= 0)) p.AddRange(StubRequest.ParseForm(Encoding.UTF8.GetString(r.Body)));
			return p;
		}

		void Authenticate(StubRequest r, List<KeyValuePair<string, string>> p)
		{
			string auth;
			r.Headers.TryGetValue("Authorization", out auth);
			if (auth != null && auth.StartsWith("AWS4-HMAC-SHA256", StringComparison.Ordinal)) CheckV4(r, auth);
			else if (Get(p, "Signature") != null) CheckV2(r, p);
			else throw new SesError(403, "MissingAuthenticationToken", "Request is missing Authentication Token");
		}

		// SigV2: HMAC over "METHOD\nhost\npath\nsorted, RFC 3986-encoded parameters without Signature", base64.
		void CheckV2(StubRequest r, List<KeyValuePair<string, string>> p)
		{
			if (Get(p, "AWSAccessKeyId") != AccessKey) throw InvalidKey();
			if (Get(p, "SignatureVersion") != "2") throw new SesError(400, "InvalidParameterValue", "Value (" + Get(p, "SignatureVersion") + ") for parameter SignatureVersion is invalid. Valid Signature versions are 2 and 4.");
			string method = Get(p, "SignatureMethod");
			HMAC hmac;
			if (method == "HmacSHA256") hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey));
			else if (method == "HmacSHA1") hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secretKey));
			else throw new SesError(400, "InvalidParameterValue", "Value (" + method + ") for parameter SignatureMethod is invalid.");
			string canonical = Canonical(p.Where(x => x.Key != "Signature"));
			string toSign = r.Method + "\n" + HostHeader(r) + "\n" + (r.Path.Length > 0 ? r.Path : "/") + "\n" + canonical;
			string expected;
			using (hmac) expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign)));
			if (expected != Get(p, "Signature")) throw SignatureMismatch();
		}

		// SigV4: the canonical request of the AWS spec, signed with the key derived from "AWS4" + secret, date, region, service.
		void CheckV4(StubRequest r, string auth)
		{
			Match m = Regex.Match(auth, @"^AWS4-HMAC-SHA256\s+Credential=([^,\s]+)\s*,\s*SignedHeaders=([^,\s]+)\s*,\s*Signature=([0-9a-fA-F]+)\s*$");
			if (!m.Success) throw new SesError(400, "IncompleteSignature", "Authorization header requires 'Credential', 'SignedHeaders' and 'Signature' parameters.");
			string[] scope = m.Groups[1].Value.Split('/');
			if (scope.Length != 5 || scope[4] != "aws4_request") throw new SesError(400, "IncompleteSignature", "Credential must have the form AccessKey/date/region/service/aws4_request.");
			if (scope[0] != AccessKey) throw InvalidKey();
			string region = r.Host.Split('.')[1];
			if (scope[2] != region) throw new SesError(403, "SignatureDoesNotMatch", "Credential should be scoped to a valid region, not '" + scope[2] + "'.");
			if (scope[3] != "email") throw new SesError(403, "SignatureDoesNotMatch", "Credential should be scoped to correct service: 'email'.");
			string[] signed = m.Groups[2].Value.Split(';');
			if (!signed.Contains("host")) throw new SesError(403, "SignatureDoesNotMatch", "The host header must be signed.");
			string amzDate;
			if (!r.Headers.TryGetValue("x-amz-date", out amzDate) || !amzDate.StartsWith(scope[1], StringComparison.Ordinal))
				throw new SesError(403, "SignatureDoesNotMatch", "Date in Credential scope does not match the x-amz-date header.");
			string headers = string.Concat(signed.Select(h => h + ":" + HeaderValue(r, h) + "\n"));
			string query = Canonical(StubRequest.ParseForm(r.Query));
			string canonical = r.Method + "\n" + (r.Path.Length > 0 ? r.Path : "/") + "\n" + query + "\n" + headers + "\n" + m.Groups[2].Value + "\n" + Hex(SHA256.HashData(r.Body));
			string toSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + string.Join("/", scope.Skip(1)) + "\n" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(canonical)));
			byte[] key = Encoding.UTF8.GetBytes("AWS4" + secretKey);
			foreach (string part in new[] { scope[1], scope[2], scope[3], "aws4_request" }) key = HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(part));
			string expected = Hex(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(toSign)));
			if (!expected.Equals(m.Groups[3].Value, StringComparison.OrdinalIgnoreCase)) throw SignatureMismatch();
		}

		// Parameters sorted by encoded name, then value, each as encoded name=value, joined with '&'.
		static string Canonical(IEnumerable<KeyValuePair<string, string>> p)
		{
			return string.Join("&", p.Select(x => new KeyValuePair<string, string>(Encode(x.Key), Encode(x.Value)))
				.OrderBy(x => x.Key, StringComparer.Ordinal).ThenBy(x => x.Value, StringComparer.Ordinal).Select(x => x.Key + "=" + x.Value));
		}

		static string HeaderValue(StubRequest r, string name)
		{
			if (name == "host") return HostHeader(r);
			string v;
			return r.Headers.TryGetValue(name, out v) ? Regex.Replace(v.Trim(), " +", " ") : "";
		}

		static string HostHeader(StubRequest r)
		{
			string host;
			return r.Headers.TryGetValue("Host", out host) ? host.Trim().ToLowerInvariant() : r.Host;
		}

		// RFC 3986 encoding as AWS signs it: unreserved characters stay, every other UTF-8 byte becomes %XX.
		static string Encode(string s)
		{
			StringBuilder b = new StringBuilder();
			foreach (byte c in Encoding.UTF8.GetBytes(s))
			{
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~') b.Append((char)c);
				else b.Append('%').Append(c.ToString("X2", CultureInfo.InvariantCulture));
			}
			return b.ToString();
		}

		static string Hex(byte[] bytes) { return Convert.ToHexString(bytes).ToLowerInvariant(); }

		static SesError InvalidKey() { return new SesError(403, "InvalidClientTokenId", "The security token included in the request is invalid."); }

		static SesError SignatureMismatch()
		{
			return new SesError(403, "SignatureDoesNotMatch", "The request signature we calculated does not match the signature you provided. Check your AWS Secret Access Key and signing method. Consult the service documentation for details.");
		}

		// ---- actions ----

		StubResponse Dispatch(StubRequest r, List<KeyValuePair<string, string>> p)
		{
			string action = Get(p, "Action");
			if (string.IsNullOrEmpty(action)) throw new SesError(400, "MissingAction", "Missing Action");
			switch (action)
			{
				case "SendRawEmail": return SendRawEmail(p);
				case "ListIdentities": return ListIdentities(p);
				case "VerifyEmailIdentity":
					SesIdentity email = AddIdentity(Required(p, "EmailAddress"), "EmailAddress");
					if (email.VerificationStatus != "Success") email.VerificationStatus = "Pending";
					return Reply(action);
				case "VerifyDomainIdentity":
					SesIdentity domain = AddIdentity(Required(p, "Domain"), "Domain");
					return Reply(action, new XElement(Ns + "VerificationToken", domain.VerificationToken));
				case "DeleteIdentity":
					string gone = Required(p, "Identity");
					Identities.RemoveAll(i => i.Identity.Equals(gone, StringComparison.OrdinalIgnoreCase));
					return Reply(action);
				case "GetIdentityVerificationAttributes":
					return Reply(action, new XElement(Ns + "VerificationAttributes", Requested(p).Select(i => Entry(i,
						new XElement(Ns + "VerificationStatus", i.VerificationStatus),
						i.Type == "Domain" ? new XElement(Ns + "VerificationToken", i.VerificationToken) : null))));
				case "GetIdentityDkimAttributes":
					return Reply(action, new XElement(Ns + "DkimAttributes", Requested(p).Select(i => Entry(i,
						new XElement(Ns + "DkimEnabled", "false"), new XElement(Ns + "DkimVerificationStatus", "NotStarted")))));
				case "GetIdentityNotificationAttributes":
					return Reply(action, new XElement(Ns + "NotificationAttributes", Requested(p).Select(i => Entry(i,
						new XElement(Ns + "ForwardingEnabled", i.ForwardingEnabled ? "true" : "false"),
						i.BounceTopic.Length > 0 ? new XElement(Ns + "BounceTopic", i.BounceTopic) : null,
						i.ComplaintTopic.Length > 0 ? new XElement(Ns + "ComplaintTopic", i.ComplaintTopic) : null,
						i.DeliveryTopic.Length > 0 ? new XElement(Ns + "DeliveryTopic", i.DeliveryTopic) : null,
						new XElement(Ns + "HeadersInBounceNotificationsEnabled", "false"),
						new XElement(Ns + "HeadersInComplaintNotificationsEnabled", "false"),
						new XElement(Ns + "HeadersInDeliveryNotificationsEnabled", "false")))));
				case "SetIdentityFeedbackForwardingEnabled":
					SesIdentity forwarding = Existing(Required(p, "Identity"));
					string enabled = Required(p, "ForwardingEnabled");
					if (enabled != "true" && enabled != "false") throw new SesError(400, "InvalidParameterValue", "Value (" + enabled + ") for parameter ForwardingEnabled is invalid.");
					forwarding.ForwardingEnabled = enabled == "true";
					return Reply(action);
				case "SetIdentityNotificationTopic":
					SesIdentity notified = Existing(Required(p, "Identity"));
					string topic = Get(p, "SnsTopic") ?? "";
					switch (Required(p, "NotificationType"))
					{
						case "Bounce": notified.BounceTopic = topic; break;
						case "Complaint": notified.ComplaintTopic = topic; break;
						case "Delivery": notified.DeliveryTopic = topic; break;
						default: throw new SesError(400, "InvalidParameterValue", "Value (" + Get(p, "NotificationType") + ") for parameter NotificationType is invalid. Valid values are Bounce, Complaint and Delivery.");
					}
					return Reply(action);
				case "GetSendQuota":
					double last24 = Sent.Where(s => s.Time > DateTimeOffset.UtcNow.AddHours(-24)).Sum(s => s.Destinations.Count);
					return Reply(action, new XElement(Ns + "SentLast24Hours", Number(last24)), new XElement(Ns + "Max24HourSend", Number(Max24HourSend)), new XElement(Ns + "MaxSendRate", Number(MaxSendRate)));
				case "GetSendStatistics":
					// One data point per 15 minutes with sends in the last two weeks; the stand-in has no bounces, complaints or rejects.
					return Reply(action, new XElement(Ns + "SendDataPoints", Sent.Where(s => s.Time > DateTimeOffset.UtcNow.AddDays(-14))
						.GroupBy(s => new DateTimeOffset(s.Time.UtcTicks - s.Time.UtcTicks % TimeSpan.FromMinutes(15).Ticks, TimeSpan.Zero)).OrderBy(g => g.Key)
						.Select(g => new XElement(Ns + "member",
						new XElement(Ns + "DeliveryAttempts", g.Sum(s => s.Destinations.Count)), new XElement(Ns + "Timestamp", g.Key.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)),
						new XElement(Ns + "Rejects", 0), new XElement(Ns + "Bounces", 0), new XElement(Ns + "Complaints", 0)))));
			}
			throw new SesError(400, "InvalidAction", "The action " + action + " is not valid for this web service.");
		}

		StubResponse SendRawEmail(List<KeyValuePair<string, string>> p)
		{
			byte[] raw;
			try { raw = Convert.FromBase64String(Required(p, "RawMessage.Data")); }
			catch (FormatException) { throw new SesError(400, "InvalidParameterValue", "Value for parameter RawMessage.Data is not valid base64."); }
			MimeMessage message;
			try { message = MimeMessage.Load(new MemoryStream(raw)); }
			catch (FormatException e) { throw new SesError(400, "InvalidParameterValue", "Could not parse the raw message: " + e.Message); }
			List<string> destinations = Members(p, "Destinations.member.");
			if (destinations.Count == 0) destinations = message.To.Mailboxes.Concat(message.Cc.Mailboxes).Concat(message.Bcc.Mailboxes).Select(a => a.Address).ToList();
			string source = Get(p, "Source") ?? message.From.Mailboxes.Select(a => a.Address).FirstOrDefault();
			if (string.IsNullOrEmpty(source)) throw new SesError(400, "InvalidParameterValue", "Missing required header 'From'.");
			return Record(source, destinations, message, raw);
		}

		StubResponse Record(string source, List<string> destinations, MimeMessage message, byte[] raw)
		{
			if (destinations.Count == 0) throw new SesError(400, "InvalidParameterValue", "Missing required header 'To'.");
			DateTimeOffset now = DateTimeOffset.UtcNow;
			SesSentMessage sent = new SesSentMessage
			{
				MessageId = now.ToUnixTimeMilliseconds().ToString("x16", CultureInfo.InvariantCulture) + "-" + Guid.NewGuid().ToString() + "-000000",
				Source = source,
				Destinations = destinations,
				Message = message,
				Raw = raw,
				Time = now
			};
			Sent.Add(sent);
			return Reply("SendRawEmail", new XElement(Ns + "MessageId", sent.MessageId));
		}

		StubResponse ListIdentities(List<KeyValuePair<string, string>> p)
		{
			string type = Get(p, "IdentityType");
			if (type != null && type != "EmailAddress" && type != "Domain") throw new SesError(400, "InvalidParameterValue", "Value (" + type + ") for parameter IdentityType is invalid. Valid values are EmailAddress and Domain.");
			int max = 1000, offset = 0;
			if (Get(p, "MaxItems") != null && (!int.TryParse(Get(p, "MaxItems"), NumberStyles.Integer, CultureInfo.InvariantCulture, out max) || max < 1 || max > 1000))
				throw new SesError(400, "InvalidParameterValue", "Value (" + Get(p, "MaxItems") + ") for parameter MaxItems is invalid.");
			string token = Get(p, "NextToken");
			if (!string.IsNullOrEmpty(token))
			{
				Match m = Regex.Match(DecodeToken(token), @"^offset:(\d+)$");
				if (!m.Success) throw new SesError(400, "InvalidParameterValue", "Invalid NextToken.");
				offset = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
			}
			List<SesIdentity> all = Identities.Where(i => type == null || i.Type == type).ToList();
			XElement next = offset + max < all.Count ? new XElement(Ns + "NextToken", Convert.ToBase64String(Encoding.UTF8.GetBytes("offset:" + (offset + max)))) : null;
			return Reply("ListIdentities", new XElement(Ns + "Identities", all.Skip(offset).Take(max).Select(i => new XElement(Ns + "member", i.Identity))), next);
		}

		static string DecodeToken(string token)
		{
			try { return Encoding.UTF8.GetString(Convert.FromBase64String(token)); }
			catch (FormatException) { return ""; }
		}

		SesIdentity AddIdentity(string name, string type)
		{
			SesIdentity i = Identities.Find(x => x.Identity.Equals(name, StringComparison.OrdinalIgnoreCase));
			if (i == null)
			{
				i = new SesIdentity { Identity = name, Type = type };
				Identities.Add(i);
			}
			if (type == "Domain" && i.VerificationToken.Length == 0) i.VerificationToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(33));
			return i;
		}

		SesIdentity Existing(string name)
		{
			SesIdentity i = Identities.Find(x => x.Identity.Equals(name, StringComparison.OrdinalIgnoreCase));
			if (i == null) throw new SesError(400, "InvalidParameterValue", "Identity <" + name + "> is invalid. Must be a verified email address or domain.");
			return i;
		}

		// The identities named by Identities.member.N that exist; unknown ones are left out, as SES does.
		IEnumerable<SesIdentity> Requested(List<KeyValuePair<string, string>> p)
		{
			List<string> names = Members(p, "Identities.member.");
			if (names.Count == 0) throw Missing("Identities");
			return names.Select(n => Identities.Find(x => x.Identity.Equals(n, StringComparison.OrdinalIgnoreCase))).Where(i => i != null).ToList();
		}

		static XElement Entry(SesIdentity i, params XElement[] value)
		{
			return new XElement(Ns + "entry", new XElement(Ns + "key", i.Identity), new XElement(Ns + "value", value.Where(v => v != null)));
		}

		static string Number(double d) { return d.ToString("0.0", CultureInfo.InvariantCulture); }

		static string Get(List<KeyValuePair<string, string>> p, string name)
		{
			foreach (KeyValuePair<string, string> x in p)
			{
				if (x.Key == name) return x.Value;
			}
			return null;
		}

		static string Required(List<KeyValuePair<string, string>> p, string name)
		{
			string v = Get(p, name);
			if (string.IsNullOrEmpty(v)) throw Missing(name);
			return v;
		}

		static SesError Missing(string name)
		{
			return new SesError(400, "ValidationError", "1 validation error detected: Value null at '" + char.ToLowerInvariant(name[0]) + name.Substring(1) + "' failed to satisfy constraint: Member must not be null");
		}

		// Values of Prefix1, Prefix2, ... in index order.
		static List<string> Members(List<KeyValuePair<string, string>> p, string prefix)
		{
			int n;
			return p.Where(x => x.Key.StartsWith(prefix, StringComparison.Ordinal) && int.TryParse(x.Key.Substring(prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out n))
				.OrderBy(x => int.Parse(x.Key.Substring(prefix.Length), CultureInfo.InvariantCulture)).Select(x => x.Value).ToList();
		}

		static StubResponse Reply(string action, params object[] result)
		{
			XElement response = new XElement(Ns + (action + "Response"),
				new XElement(Ns + (action + "Result"), result.Where(x => x != null)),
				new XElement(Ns + "ResponseMetadata", new XElement(Ns + "RequestId", Guid.NewGuid().ToString())));
			return StubResponse.Text(200, "text/xml", response.ToString());
		}

	}
}
