using System;
using System.Reflection;
using nsoftware.CloudMail;
using StandIn;

namespace CloudMail.Tests
{
	/// <summary>
	/// Starts the stand-in server in-process and prepares components the way a caller would:
	/// Proxy at the stand-in, its certificate accepted. Tests begin behind the licence check:
	/// Licensed marks the component's one-time check done (its private rtk_pass).
	/// </summary>
	public sealed class StandInFixture : IDisposable
	{
		public StandInServer Server { get; }

		public StandInFixture()
		{
			Server = new StandInServer(0);
			Server.Start();
		}

		public static T Licensed<T>(T component)
		{
			typeof(T).GetField("rtk_pass", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, true);
			return component;
		}

		public Proxy Proxy => new Proxy { Server = "127.0.0.1", Port = Server.Port };

		public Certificate Cert => new Certificate(Server.CertificateDer);

		public Gmail Gmail()
		{
			var c = Licensed(new Gmail());
			c.Proxy = Proxy;
			c.SSLAcceptServerCert = Cert;
			return c;
		}

		public Office365 Office365()
		{
			var c = Licensed(new Office365());
			c.Proxy = Proxy;
			c.SSLAcceptServerCert = Cert;
			return c;
		}

		public nsoftware.async.CloudMail.Office365 Office365Async()
		{
			var c = Licensed(new nsoftware.async.CloudMail.Office365());
			c.Proxy = Proxy;
			c.SSLAcceptServerCert = Cert;
			return c;
		}

		public Amazonses Amazonses()
		{
			var c = Licensed(new Amazonses());
			c.Proxy = Proxy;
			c.SSLAcceptServerCert = Cert;
			return c;
		}

		public Cloudmailer Cloudmailer()
		{
			var c = Licensed(new Cloudmailer());
			c.Proxy = Proxy;
			c.SSLAcceptServerCert = Cert;
			return c;
		}

		public void Dispose()
		{
			Server.Dispose();
		}
	}
}
