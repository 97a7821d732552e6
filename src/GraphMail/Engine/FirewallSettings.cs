using System;

namespace GraphMail
{
	/// <summary>
	/// Firewall settings of a sync engine. FirewallType: 0 none, 1 tunnel (an HTTP proxy reached
	/// with CONNECT), 2 SOCKS4, 3 SOCKS5. Port 0 means the usual port of the type (80 for a
	/// tunnel, 1080 for SOCKS). AutoDetect uses the proxy configured for the system instead.
	/// </summary>
	internal sealed class FirewallSettings : ICloneable
	{
		public const int None = 0;
		public const int Tunnel = 1;
		public const int Socks4 = 2;

		private bool autoDetect = false;
		private int firewallType = None;
		private string host = "";
		private string password = "";
		private int port = 0;
		private string user = "";

		public bool GetAutoDetect() { return autoDetect; }
		public void SetAutoDetect(bool value) { autoDetect = value; }

		public int GetFirewallType() { return firewallType; }
		public void SetFirewallType(int value) { firewallType = value; }

		public string GetHost() { return host; }
		public void SetHost(string value) { host = value ?? ""; }

		public string GetPassword() { return password; }
		public void SetPassword(string value) { password = value ?? ""; }

		public int GetPort() { return port; }
		public void SetPort(int value) { port = value; }

		public string GetUser() { return user; }
		public void SetUser(string value) { user = value ?? ""; }

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
