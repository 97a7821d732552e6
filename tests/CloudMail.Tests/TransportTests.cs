using System;
using nsoftware.CloudMail;
using Xunit;

namespace CloudMail.Tests
{
	/// <summary>
	/// The HTTP transport, seen through Gmail's SendCustomRequest: a request through the Proxy
	/// setting to the stand-in, the certificate check, and Interrupt from an event handler.
	/// </summary>
	public class TransportTests
	{
		private const string Profile = "https://gmail.googleapis.com/gmail/v1/users/me/profile";

		[Fact]
		public void CustomRequestGoesThroughTheProxyAndItsAnswerIsReadBack()
		{
			using var f = new StandInFixture();
			f.Server.Gmail.AddMessage("Subject: one\r\n\r\nbody\r\n");
			Gmail gmail = f.Gmail();
			gmail.Authorization = "Bearer " + f.Server.Tokens.Issue();
			gmail.SendCustomRequest("GET", Profile, "");
			gmail.Config("XPath=/json/emailAddress");
			Assert.Equal(f.Server.Gmail.EmailAddress, gmail.Config("XText"));
			gmail.Config("XPath=/json/messagesTotal");
			Assert.Equal("1", gmail.Config("XText"));
			Assert.Equal(f.Server.CertificateDer, gmail.SSLServerCert.EncodedB);
		}

		[Fact]
		public void CertificateNobodyAcceptsFailsTheRequest()
		{
			using var f = new StandInFixture();
			Gmail gmail = StandInFixture.Licensed(new Gmail());
			gmail.Proxy = f.Proxy;
			gmail.Authorization = "Bearer " + f.Server.Tokens.Issue();
			string status = null;
			gmail.OnSSLServerAuthentication += (s, e) => status = e.Status;
			var error = Assert.Throws<CloudMailGmailException>(() => gmail.SendCustomRequest("GET", Profile, ""));
			Assert.Equal(154, error.Code);
			Assert.False(string.IsNullOrEmpty(status));
		}

		[Fact]
		public void InterruptFromAnEventHandlerEndsTheRequest()
		{
			using var f = new StandInFixture();
			Gmail gmail = f.Gmail();
			gmail.Authorization = "Bearer " + f.Server.Tokens.Issue();
			gmail.OnTransfer += (s, e) => gmail.Interrupt();
			var error = Assert.Throws<CloudMailGmailException>(() => gmail.SendCustomRequest("GET", Profile, ""));
			Assert.Equal(153, error.Code);
		}
	}
}
