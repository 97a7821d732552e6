using System;

namespace GraphMail
{
	/// <summary>
	/// The OAuth settings and token state of one OAuthClient (the object behind the public
	/// OAuthSettings). All strings default to "".
	/// </summary>
	internal class OAuthConfig
	{
		/// <summary>
		/// Grant types for GetGrantType/SetGrantType. With AuthorizationCode, a token is obtained
		/// from the code the user got by visiting GetWebAuthURL(); with ClientCredentials, from the
		/// client id and secret alone. Either way a held refresh token is used first.
		/// </summary>
		internal const int GrantAuthorizationCode = 0;
		internal const int GrantClientCredentials = 1;

		private string clientId = "";
		private string clientSecret = "";
		private string authorizationCode = "";
		private string authorizationScope = "";
		private int grantType = GrantAuthorizationCode;
		private string refreshToken = "";
		private string accessToken = "";
		private int expiresIn = 0;
		private DateTime tokenTime = DateTime.MinValue;
		private string returnURL = "";
		private string serverAuthURL = "";
		private string serverTokenURL = "";

		public OAuthConfig()
		{
		}

		/// <summary>
		/// Back to the defaults: everything empty, grant type AuthorizationCode.
		/// </summary>
		public void Reset()
		{
			this.clientId = "";
			this.clientSecret = "";
			this.authorizationCode = "";
			this.authorizationScope = "";
			this.grantType = GrantAuthorizationCode;
			this.refreshToken = "";
			this.accessToken = "";
			this.expiresIn = 0;
			this.tokenTime = DateTime.MinValue;
			this.returnURL = "";
			this.serverAuthURL = "";
			this.serverTokenURL = "";
		}

		private static string NotNull(string value)
		{
			return value == null ? "" : value;
		}

		public string GetClientId()
		{
			return this.clientId;
		}

		public void SetClientId(string value)
		{
			this.clientId = NotNull(value);
		}

		public string GetClientSecret()
		{
			return this.clientSecret;
		}

		public void SetClientSecret(string value)
		{
			this.clientSecret = NotNull(value);
		}

		/// <summary>
		/// The code from the authorization server's redirect. It is used once and then cleared.
		/// </summary>
		public string GetAuthorizationCode()
		{
			return this.authorizationCode;
		}

		public void SetAuthorizationCode(string value)
		{
			this.authorizationCode = NotNull(value);
		}

		/// <summary>
		/// Space-separated scopes; the owning client sets its default.
		/// </summary>
		public string GetAuthorizationScope()
		{
			return this.authorizationScope;
		}

		public void SetAuthorizationScope(string value)
		{
			this.authorizationScope = NotNull(value);
		}

		public int GetGrantType()
		{
			return this.grantType;
		}

		public void SetGrantType(int value)
		{
			this.grantType = value;
		}

		/// <summary>
		/// Set by the user, or from the token response when the server gives one.
		/// </summary>
		public string GetRefreshToken()
		{
			return this.refreshToken;
		}

		public void SetRefreshToken(string value)
		{
			this.refreshToken = NotNull(value);
		}

		/// <summary>
		/// The bare access token (no "Bearer"). Setting it by hand clears the expiry, so the token
		/// is used until the server rejects it or a refresh is asked for.
		/// </summary>
		public string GetAccessToken()
		{
			return this.accessToken;
		}

		public void SetAccessToken(string value)
		{
			this.accessToken = NotNull(value);
			this.expiresIn = 0;
			this.tokenTime = DateTime.MinValue;
		}

		/// <summary>
		/// Lifetime in seconds of the access token, as the token response gave it (0 = unknown).
		/// </summary>
		public int GetExpiresIn()
		{
			return this.expiresIn;
		}

		internal void SetToken(string token, int lifetime)
		{
			this.accessToken = NotNull(token);
			this.expiresIn = lifetime;
			this.tokenTime = DateTime.UtcNow;
		}

		/// <summary>
		/// True when there is an access token that has not expired; a token is taken as expired a
		/// minute early.
		/// </summary>
		internal bool HasValidToken()
		{
			if (this.accessToken.Length == 0)
				return false;

			if (this.expiresIn <= 0)
				return true;

			return DateTime.UtcNow < this.tokenTime.AddSeconds(this.expiresIn - 60);
		}

		/// <summary>
		/// The redirect URI registered for the client.
		/// </summary>
		public string GetReturnURL()
		{
			return this.returnURL;
		}

		public void SetReturnURL(string value)
		{
			this.returnURL = NotNull(value);
		}

		public string GetServerAuthURL()
		{
			return this.serverAuthURL;
		}

		public void SetServerAuthURL(string value)
		{
			this.serverAuthURL = NotNull(value);
		}

		public string GetServerTokenURL()
		{
			return this.serverTokenURL;
		}

		public void SetServerTokenURL(string value)
		{
			this.serverTokenURL = NotNull(value);
		}

		/// <summary>
		/// The address the user opens in a browser to sign in and get an authorization code.
		/// </summary>
		public string GetWebAuthURL()
		{
			if (this.serverAuthURL.Length == 0)
				return "";

			string url = this.serverAuthURL + (this.serverAuthURL.IndexOf('?') >= 0 ? "&" : "?");
			url += "response_type=code&client_id=" + Uri.EscapeDataString(this.clientId);
			if (this.returnURL.Length > 0)
				url += "&redirect_uri=" + Uri.EscapeDataString(this.returnURL);
			if (this.authorizationScope.Length > 0)
				url += "&scope=" + Uri.EscapeDataString(this.authorizationScope);
			return url;
		}
	}
}
