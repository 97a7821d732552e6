/*
 * Holds the settings for one connection: several text values kept in private TextBuffer instances,
 * a port number and a secure flag. Each value is read and changed only through a matching Get/Set
 * method pair. Clone makes an independent copy by passing every current value to the full
 * constructor.
 */
using System;

namespace GraphMail
{
	internal sealed class ConnectionSettings : ICloneable
	{
		#region Private Instance Fields

		private TextBuffer name = new TextBuffer();
			private int port;
		private TextBuffer host = new TextBuffer();
			private TextBuffer account = new TextBuffer();
			private bool secure;
		private TextBuffer secret = new TextBuffer();
			private TextBuffer database = new TextBuffer();

		#endregion

		#region Constructors

		/// <summary>
		/// Starts every text value empty, the port at zero and the flag off, so each getter has a
		/// defined value before any setter runs.
		/// </summary>
		public ConnectionSettings()
		{
			name.SetText("");
			port = 0;
			host.SetText("");
			account.SetText("");
			secure = false;
			secret.SetText("");
			database.SetText("");
		}

		/// <summary>
		/// Stores each argument as given with no checks, so a negative or out-of-range port is kept
		/// as is.
		/// </summary>
		public ConnectionSettings(string nameValue, int portValue, string hostValue, string accountValue, bool secureValue, string secretValue, string databaseValue)
		{
			name.SetText(nameValue);
			port = portValue;
			host.SetText(hostValue);
			account.SetText(accountValue);
			secure = secureValue;
			secret.SetText(secretValue);
			database.SetText(databaseValue);
		}
		#endregion
		
		#region Public Methods
		public bool IsSecure() { return secure; }
		public int GetPort() { return port; }
		public string GetName() { return name.GetText(); }
		public string GetHost() { return host.GetText(); }
		public string GetAccount() { return account.GetText(); }
		public string GetSecret() { return secret.GetText(); }
		public string GetDatabase() { return database.GetText(); }

		public void SetSecure(bool value) { secure = value; }
		public void SetPort(int value) { port = value; }
		public void SetName(string value) { name.SetText(value); }
		public void SetHost(string value) { host.SetText(value); }
		public void SetAccount(string value) { account.SetText(value); }
		public void SetSecret(string value) { secret.SetText(value); }
		public void SetDatabase(string value) { database.SetText(value); }
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Because the copy is built through the constructor, it gets its own TextBuffer objects,
		/// and a setter called on one instance does not reach the other's buffers.
		/// </summary>
		public Object Clone()
		{
			return new ConnectionSettings(name.GetText(), port, host.GetText(), account.GetText(), secure, secret.GetText(), database.GetText());
		}

		#endregion
	}
}
