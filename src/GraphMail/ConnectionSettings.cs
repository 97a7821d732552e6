using System;

namespace GraphMail
{
	/// <summary>
	/// Seven connection values kept behind get/set pairs; the parameterless form starts every text
	/// field at "", the port at 0 and secure at false.
	/// </summary>
	internal sealed class ConnectionSettings : ICloneable
	{
		#region Private Instance Fields

		private ylR name = new ylR();
			private int port;
		private ylR host = new ylR();
			private ylR account = new ylR();
			private bool secure;
		private ylR secret = new ylR();
			private ylR database = new ylR();

		#endregion

		#region Constructors

		public ConnectionSettings()
		{
			name.b("");
			port = 0;
			host.b("");
			account.b("");
			secure = false;
			secret.b("");
			database.b("");
		}

		/// <summary>
		/// Arguments are stored in the order given, and the port is not range-checked here.
		/// </summary>
		public ConnectionSettings(string nameValue, int portValue, string hostValue, string accountValue, bool secureValue, string secretValue, string databaseValue)
		{
			name.b(nameValue);
			port = portValue;
			host.b(hostValue);
			account.b(accountValue);
			secure = secureValue;
			secret.b(secretValue);
			database.b(databaseValue);
		}
		#endregion
		
		#region Public Methods
		public bool IsSecure() { return secure; }
		public int GetPort() { return port; }
		public string GetName() { return name.b(); }
		public string GetHost() { return host.b(); }
		public string GetAccount() { return account.b(); }
		public string GetSecret() { return secret.b(); }
		public string GetDatabase() { return database.b(); }

		public void SetSecure(bool value) { secure = value; }
		public void SetPort(int value) { port = value; }
		public void SetName(string value) { name.b(value); }
		public void SetHost(string value) { host.b(value); }
		public void SetAccount(string value) { account.b(value); }
		public void SetSecret(string value) { secret.b(value); }
		public void SetDatabase(string value) { database.b(value); }
		#endregion

		#region ICloneable Members
		public Object Clone()
		{
			// The copy gets its own holder objects from the field initializers and only receives
			// the current text values, so later setters on either instance do not affect the
			// other.
			return new ConnectionSettings(name.b(), port, host.b(), account.b(), secure, secret.b(), database.b());
		}

		#endregion
	}
}
