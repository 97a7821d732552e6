// Stand-in for the remote mail services (Gmail, Google and Microsoft OAuth, Microsoft Graph, Amazon SES):
// the request, response and token types the stand-in services share. Used by the tests and the example only.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace StandIn
{
	/// <summary>One HTTP request received through the proxy, after CONNECT/TLS or as a plain absolute-URI request.</summary>
	public sealed class StubRequest
	{
		public string Method;
		public string Host;
		public string Path;
		public string Query = "";
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] Body = new byte[0];

		public string Text
		{
			get { return Encoding.UTF8.GetString(Body); }
		}

		public string QueryValue(string name)
		{
			foreach (KeyValuePair<string, string> pair in ParseForm(Query))
			{
				if (pair.Key == name)
					return pair.Value;
			}
			return null;
		}

		/// <summary>Splits "a=1&amp;b=2" into decoded pairs, in order, keeping repeated names.</summary>
		internal static List<KeyValuePair<string, string>> ParseForm(string text)
		{
			List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
			foreach (string item in (text ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int equals = item.IndexOf('=');
				string name = equals < 0 ? item : item.Substring(0, equals);
				string value = equals < 0 ? "" : item.Substring(equals + 1);
				pairs.Add(new KeyValuePair<string, string>(Decode(name), Decode(value)));
			}
			return pairs;
		}

		private static string Decode(string text)
		{
			return Uri.UnescapeDataString(text.Replace('+', ' '));
		}
	}

	public sealed class StubResponse
	{
		public int Status;
		public string ContentType;
		public byte[] Body;
		public Dictionary<string, string> Headers = new Dictionary<string, string>();

		/// <summary>For JsonNode.ToJsonString: leaves '&lt;', '&gt;', '&amp;', '+' and non-ASCII letters unescaped, as the real services do.</summary>
		internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static StubResponse Json(int status, string json)
		{
			return Text(status, "application/json; charset=UTF-8", json);
		}

		public static StubResponse Text(int status, string contentType, string text)
		{
			return Bytes(status, contentType, Encoding.UTF8.GetBytes(text ?? ""));
		}

		public static StubResponse Bytes(int status, string contentType, byte[] body)
		{
			StubResponse response = new StubResponse();
			response.Status = status;
			response.ContentType = contentType;
			response.Body = body ?? new byte[0];
			return response;
		}
	}

	public interface IStubService
	{
		bool Handles(string host);
		StubResponse Handle(StubRequest request);
	}

	/// <summary>The access tokens the token endpoints gave out; the APIs accept only these.</summary>
	public sealed class TokenStore
	{
		private readonly HashSet<string> issued = new HashSet<string>();

		public string Issue()
		{
			string token = "standin-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			lock (issued)
			{
				issued.Add(token);
			}
			return token;
		}

		public bool Authorized(StubRequest r)
		{
			string value;
			if (r == null || r.Headers == null || !r.Headers.TryGetValue("Authorization", out value) || value == null)
				return false;

			value = value.Trim();
			if (!value.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
				return false;

			lock (issued)
			{
				return issued.Contains(value.Substring(7).Trim());
			}
		}
	}
}
