// Stand-in for the remote OAuth token endpoints of Google (accounts.google.com/o/oauth2/token) and
// Microsoft (login.microsoftonline.com/{tenant}/oauth2/v2.0/token). Used by the tests and the example only.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

namespace StandIn
{
	/// <summary>
	/// Answers token requests (form posts) for the grants refresh_token, client_credentials and
	/// authorization_code with a new access token from the shared TokenStore.
	/// </summary>
	public sealed class TokenService : IStubService
	{
		private readonly TokenStore tokens;

		public TokenService(TokenStore tokens)
		{
			this.tokens = tokens;
		}

		public bool Handles(string host)
		{
			return host == "accounts.google.com" || host == "oauth2.googleapis.com" || host == "login.microsoftonline.com";
		}

		public StubResponse Handle(StubRequest request)
		{
			bool tokenPath = request.Path == "/o/oauth2/token" || request.Path == "/token" || request.Path.EndsWith("/oauth2/v2.0/token", StringComparison.Ordinal);
			if (!tokenPath)
				return Error(404, "not_found", "No such endpoint: " + request.Path);
			if (request.Method != "POST")
				return Error(405, "invalid_request", "The token endpoint takes POST only.");

			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (KeyValuePair<string, string> pair in StubRequest.ParseForm(request.Text))
				form[pair.Key] = pair.Value;

			// Client credentials may come as HTTP Basic instead of form fields.
			string authorization;
			if (!form.ContainsKey("client_id") && request.Headers.TryGetValue("Authorization", out authorization) && authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				string[] idAndSecret = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(':', 2);
				form["client_id"] = Uri.UnescapeDataString(idAndSecret[0]);
				if (idAndSecret.Length > 1)
					form["client_secret"] = Uri.UnescapeDataString(idAndSecret[1]);
			}

			if (string.IsNullOrEmpty(Value(form, "client_id")))
				return Error(400, "invalid_client", "The client_id is missing.");

			bool giveRefreshToken;
			switch (Value(form, "grant_type"))
			{
				case "authorization_code":
					if (string.IsNullOrEmpty(Value(form, "code")))
						return Error(400, "invalid_request", "The code is missing.");
					giveRefreshToken = true;
					break;
				case "refresh_token":
					if (string.IsNullOrEmpty(Value(form, "refresh_token")))
						return Error(400, "invalid_request", "The refresh_token is missing.");
					giveRefreshToken = true;
					break;
				case "client_credentials":
					giveRefreshToken = false;
					break;
				default:
					return Error(400, "unsupported_grant_type", "Unsupported grant_type: " + Value(form, "grant_type"));
			}

			JsonObject answer = new JsonObject();
			answer["access_token"] = tokens.Issue();
			answer["token_type"] = "Bearer";
			answer["expires_in"] = 3600;
			if (giveRefreshToken)
				answer["refresh_token"] = "standin-refresh-" + Guid.NewGuid().ToString("N");
			if (!string.IsNullOrEmpty(Value(form, "scope")))
				answer["scope"] = Value(form, "scope");
			return StubResponse.Json(200, answer.ToJsonString(StubResponse.JsonOptions));
		}

		private static string Value(Dictionary<string, string> form, string name)
		{
			string value;
			return form.TryGetValue(name, out value) ? value : null;
		}

		private static StubResponse Error(int status, string error, string description)
		{
			JsonObject answer = new JsonObject();
			answer["error"] = error;
			answer["error_description"] = description;
			return StubResponse.Json(status, answer.ToJsonString(StubResponse.JsonOptions));
		}
	}
}
