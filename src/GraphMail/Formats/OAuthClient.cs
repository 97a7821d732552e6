using System;
using System.Globalization;
using System.Text;

namespace GraphMail
{
	/// <summary>
	/// Gets OAuth 2.0 access tokens from the token endpoint for the engine that owns it (the third
	/// constructor argument), whose transport, proxy and TLS settings carry the request. The
	/// settings live in an OAuthConfig (GetConfig()) and can also be read and written as config
	/// settings named "OAuth" + name, e.g. "OAuthClientId=...".
	/// </summary>
	internal partial class OAuthClient
	{
		/// <summary>
		/// Setting names Config(ConfigQuery) answers, without the "OAuth" prefix. WebAuthURL and
		/// ExpiresIn can only be read.
		/// </summary>
		private static readonly string[] SettingNames = new string[] { "ClientId", "ClientSecret", "AuthorizationCode", "AuthorizationScope", "GrantType", "RefreshToken", "AccessToken", "ReturnURL", "ServerAuthURL", "ServerTokenURL", "WebAuthURL", "ExpiresIn" };

		protected object context = null;
		protected object host = null;
		protected OAuthConfig config = new OAuthConfig();
		private int logLevel = 1;

		public OAuthClient(object owner, object context, object host)
		{
			this.context = context;
			this.host = host;
		}

		/// <summary>
		/// Resets all settings and the token state, then sets the default endpoints and scope.
		/// </summary>
		public void Reset(string authUrl, string tokenUrl, string scope)
		{
			this.config.Reset();
			this.config.SetServerAuthURL(authUrl);
			this.config.SetServerTokenURL(tokenUrl);
			this.config.SetAuthorizationScope(scope);
		}

		/// <summary>
		/// The live settings object.
		/// </summary>
		public OAuthConfig GetConfig()
		{
			return this.config;
		}

		private static string BareName(string name)
		{
			if (name == null)
				return "";

			if (name.StartsWith("OAuth", StringComparison.OrdinalIgnoreCase))
				return name.Substring(5);

			return name;
		}

		private static bool IsSettingName(string name)
		{
			for (int i = 0; i < SettingNames.Length; i++)
			{
				if (SettingNames[i].Equals(name, StringComparison.OrdinalIgnoreCase))
					return true;
			}

			return false;
		}

		/// <summary>
		/// True for this client's own settings: "OAuth" followed by one of the setting names.
		/// </summary>
		public bool IsOwnSetting(ConfigQuery query)
		{
			string name = query.GetSettingName();
			return name != null && name.StartsWith("OAuth", StringComparison.OrdinalIgnoreCase) && IsSettingName(BareName(name));
		}

		/// <summary>
		/// True for any setting name that starts with "OAuth".
		/// </summary>
		public bool IsOAuthSetting(ConfigQuery query)
		{
			string name = query.GetSettingName();
			return name != null && name.StartsWith("OAuth", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Reads or writes a setting, named with or without the "OAuth" prefix. LogLevel is taken
		/// too. A read returns the value, a write or an unknown name returns "".
		/// </summary>
		public string Config(ConfigQuery query)
		{
			string name = BareName(query.GetSettingName());
			bool read = query.IsRead();
			if (name.Equals("LogLevel", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.logLevel.ToString(CultureInfo.InvariantCulture);
				this.logLevel = query.GetIntValue();
			}
			else if (name.Equals("ClientId", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetClientId();
				this.config.SetClientId(query.GetValue());
			}
			else if (name.Equals("ClientSecret", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetClientSecret();
				this.config.SetClientSecret(query.GetValue());
			}
			else if (name.Equals("AuthorizationCode", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetAuthorizationCode();
				this.config.SetAuthorizationCode(query.GetValue());
			}
			else if (name.Equals("AuthorizationScope", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetAuthorizationScope();
				this.config.SetAuthorizationScope(query.GetValue());
			}
			else if (name.Equals("GrantType", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetGrantType().ToString(CultureInfo.InvariantCulture);
				this.config.SetGrantType(query.GetIntValue());
			}
			else if (name.Equals("RefreshToken", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetRefreshToken();
				this.config.SetRefreshToken(query.GetValue());
			}
			else if (name.Equals("AccessToken", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetAccessToken();
				this.config.SetAccessToken(query.GetValue());
			}
			else if (name.Equals("ReturnURL", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetReturnURL();
				this.config.SetReturnURL(query.GetValue());
			}
			else if (name.Equals("ServerAuthURL", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetServerAuthURL();
				this.config.SetServerAuthURL(query.GetValue());
			}
			else if (name.Equals("ServerTokenURL", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetServerTokenURL();
				this.config.SetServerTokenURL(query.GetValue());
			}
			else if (name.Equals("WebAuthURL", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetWebAuthURL();
			}
			else if (name.Equals("ExpiresIn", StringComparison.OrdinalIgnoreCase))
			{
				if (read)
					return this.config.GetExpiresIn().ToString(CultureInfo.InvariantCulture);
			}

			return "";
		}

		/// <summary>
		/// OAuth is in use: a client id or an access token is set.
		/// </summary>
		public bool IsEnabled()
		{
			return this.config.GetClientId().Length > 0 || this.config.GetAccessToken().Length > 0;
		}

		/// <summary>
		/// A token can be had without the user: one is held, or there is a refresh token, a client
		/// credentials grant or an authorization code to exchange.
		/// </summary>
		public bool CanGetToken()
		{
			return this.config.GetAccessToken().Length > 0 || this.config.GetRefreshToken().Length > 0 || this.config.GetGrantType() == OAuthConfig.GrantClientCredentials || this.config.GetAuthorizationCode().Length > 0;
		}

		/// <summary>
		/// Makes sure an access token is held. Without force, a held token that has not expired is
		/// kept; with force (Authorize), a new one is always requested.
		/// </summary>
		public void Refresh(bool force)
		{
			string body = BuildTokenRequest(force);
			if (body == null)
				return;

			HttpEngine transport = this.host as HttpEngine;
			if (transport == null)
				throw new MailException("OAuth: no transport to reach the token endpoint.");

			int status;
			byte[] response = transport.Exchange("POST", this.config.GetServerTokenURL(), "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(body), "", out status);
			ReadTokenResponse(response == null ? "" : Encoding.UTF8.GetString(response), status);
		}

		private static void AddField(StringBuilder form, string name, string value)
		{
			if (value == null || value.Length == 0)
				return;

			if (form.Length > 0)
				form.Append('&');
			form.Append(name).Append('=').Append(Uri.EscapeDataString(value));
		}

		/// <summary>
		/// The form body of the token request, or null when the held token is still good. A refresh
		/// token is used when there is one; otherwise the grant type decides. The authorization
		/// code grant throws when no code is set, naming the address that gives one.
		/// </summary>
		protected string BuildTokenRequest(bool force)
		{
			if (!force && this.config.HasValidToken())
				return null;

			if (this.config.GetServerTokenURL().Length == 0)
				throw new MailException("OAuth: no token server URL is set.");

			StringBuilder form = new StringBuilder();
			if (this.config.GetRefreshToken().Length > 0)
			{
				AddField(form, "grant_type", "refresh_token");
				AddField(form, "refresh_token", this.config.GetRefreshToken());
			}
			else if (this.config.GetGrantType() == OAuthConfig.GrantClientCredentials)
			{
				AddField(form, "grant_type", "client_credentials");
			}
			else
			{
				if (this.config.GetAuthorizationCode().Length == 0)
					throw new MailException("OAuth: an authorization code is needed. Sign in at " + this.config.GetWebAuthURL() + " and set the code from the redirect.");

				AddField(form, "grant_type", "authorization_code");
				AddField(form, "code", this.config.GetAuthorizationCode());
				AddField(form, "redirect_uri", this.config.GetReturnURL());
			}

			AddField(form, "client_id", this.config.GetClientId());
			AddField(form, "client_secret", this.config.GetClientSecret());
			AddField(form, "scope", this.config.GetAuthorizationScope());
			return form.ToString();
		}

		/// <summary>
		/// Stores the token from a token response; an error answer throws with the server's error
		/// text.
		/// </summary>
		protected void ReadTokenResponse(string text, int status)
		{
			JsonDocument json = new JsonDocument(null, this.context);
			json.AddInput(text);
			json.ParseInput();
			string error = json.HasPath("/json/error") ? Text(json, "/json/error") : "";
			if (status >= 300 || error.Length > 0 || !json.HasPath("/json/access_token"))
			{
				string description = json.HasPath("/json/error_description") ? Text(json, "/json/error_description") : "";
				string message = "OAuth: the token request failed";
				if (status > 0)
					message += " (HTTP " + status.ToString(CultureInfo.InvariantCulture) + ")";
				if (error.Length > 0)
					message += ": " + error;
				if (description.Length > 0)
					message += " - " + description;
				throw new MailException(message);
			}

			int lifetime = 0;
			if (json.HasPath("/json/expires_in"))
				int.TryParse(Text(json, "/json/expires_in"), NumberStyles.Integer, CultureInfo.InvariantCulture, out lifetime);
			this.config.SetToken(Text(json, "/json/access_token"), lifetime);
			if (json.HasPath("/json/refresh_token"))
				this.config.SetRefreshToken(Text(json, "/json/refresh_token"));
			// A code can be exchanged once only.
			this.config.SetAuthorizationCode("");
		}

		private static string Text(JsonDocument json, string path)
		{
			json.MoveTo(path);
			return json.GetText();
		}

		/// <summary>
		/// The Authorization header value for the engine: "Bearer " and the access token, or ""
		/// when no token is held.
		/// </summary>
		public string GetAuthorizationHeader()
		{
			string token = this.config.GetAccessToken();
			return token.Length == 0 ? "" : "Bearer " + token;
		}
	}
}
