using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using nsoftware.CloudMail;

// Sends a message with the Gmail component and lists it again, through the stand-in server
// (stubs/) started with: dotnet run --project stubs -- 8089
// Usage: dotnet run --project examples/GmailExample -- <certificate thumbprint the stand-in printed> [port]
public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length < 1)
		{
			Console.WriteLine("Usage: GmailExample <stand-in certificate thumbprint> [port]");
			return 2;
		}

		string thumbprint = args[0];
		int port = args.Length > 1 ? int.Parse(args[1]) : 8089;
		Gmail gmail = new Gmail();
		gmail.Proxy = new Proxy { Server = "127.0.0.1", Port = port };
		// Accept the stand-in's self-signed certificate, and only that one.
		gmail.OnSSLServerAuthentication += (sender, e) =>
			e.Accept = X509CertificateLoader.LoadCertificate(e.CertEncodedB).Thumbprint == thumbprint.ToUpperInvariant();
		gmail.OnMessageInfo += (sender, e) => Console.WriteLine(e.Id + "  " + e.From + "  " + e.Subject);
		try
		{
			// The stand-in's token endpoint gives an access token for any client and refresh token.
			gmail.Config("OAuthClientId=example-client");
			gmail.Config("OAuthClientSecret=example-secret");
			gmail.Config("OAuthRefreshToken=example-refresh-token");

			gmail.MessageFrom = "me@example.com";
			gmail.MessageTo = "me@example.com";
			gmail.MessageSubject = "Hello from the example";
			gmail.MessageBodyContent = "Sent through the stand-in server.";
			gmail.SendMail();
			Console.WriteLine("Sent message " + gmail.Config("SentMessageID"));

			gmail.ListMessages("subject:example", "");
			Console.WriteLine(gmail.MessageInfo.Count + " message(s) found.");
			return 0;
		}
		catch (LicenseException ex)
		{
			Console.WriteLine("The licence check refused the call: " + ex.Message);
			return 1;
		}
		catch (CloudMailException ex)
		{
			Console.WriteLine("Error " + ex.Code + ": " + ex.Message);
			return 1;
		}
	}
}
