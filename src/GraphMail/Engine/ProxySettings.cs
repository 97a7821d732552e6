using System;

namespace GraphMail
{
	/// <summary>
	/// HTTP proxy settings of a sync engine. With a Server, requests go through that proxy (HTTPS
	/// through a CONNECT tunnel); User and Password answer the proxy's authentication challenge.
	/// AutoDetect uses the proxy configured for the system instead. Port 0 means 80.
	/// </summary>
	internal sealed class ProxySettings : ICloneable
	{
		private bool autoDetect = false;
		private string server = "";
		private int port = 0;
		private string user = "";
		private string password = "";

		public bool GetAutoDetect() { return autoDetect; }
		public void SetAutoDetect(bool value) { autoDetect = value; }

		public string GetServer() { return server; }
		public void SetServer(string value) { server = value ?? ""; }

		public int GetPort() { return port; }
		public void SetPort(int value) { port = value; }

		public string GetUser() { return user; }
		public void SetUser(string value) { user = value ?? ""; }

		public string GetPassword() { return password; }
		public void SetPassword(string value) { password = value ?? ""; }

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
