using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;
using nsoftware.CloudMail;
using Xunit;

namespace CloudMail.Tests
{
	public class CloudmailerTests : IDisposable
	{
		private readonly StandInFixture f = new StandInFixture();
		private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public CloudmailerTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			f.Dispose();
			Directory.Delete(dir, true);
		}

		private Cloudmailer Ses()
		{
			Cloudmailer m = f.Cloudmailer();
			m.Account.AccessKey = "AKIDSTANDIN";
			m.Account.SecretKey = "standin-secret-key";
			Address(m);
			return m;
		}

		private Cloudmailer WithToken(CloudmailerServiceProviders provider)
		{
			Cloudmailer m = f.Cloudmailer();
			m.ServiceProvider = provider;
			m.Account.Authorization = "Bearer " + f.Server.Tokens.Issue();
			Address(m);
			return m;
		}

		private static void Address(Cloudmailer m)
		{
			m.From = "me@example.com";
			m.SendTo = "ann@example.org";
			m.Subject = "Status";
			m.MessageText = "All well.";
		}

		private static CloudMailCloudmailerException Fails(Action action)
		{
			return Assert.Throws<CloudMailCloudmailerException>(action);
		}

		[Fact]
		public void SendThroughAmazonSesComposesEveryField()
		{
			Cloudmailer m = Ses();
			string logo = Path.Combine(dir, "logo.png");
			File.WriteAllBytes(logo, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
			string notes = Path.Combine(dir, "notes.txt");
			File.WriteAllText(notes, "from the file");
			m.Cc = "bob@example.org";
			m.BCc = "hidden@example.org";
			m.ReplyTo = "desk@example.com";
			m.Importance = CloudmailerImportances.miHigh;
			m.ReadReceiptTo = "read@example.com";
			m.DeliveryNotificationTo = "dsn@example.com";
			m.MessageHTML = "<p>All well.</p><img src=\"" + logo + "\">";
			m.AddAttachment(notes);
			m.AddAttachment(Path.Combine(dir, "data.csv"));
			m.SetAttachmentInStream(1, new MemoryStream(Encoding.ASCII.GetBytes("a,b\r\n1,2\r\n")));

			m.Send();

			var sent = Assert.Single(f.Server.Ses.Sent);
			MimeMessage msg = sent.Message;
			Assert.Equal("me@example.com", sent.Source);
			Assert.Equal(new[] { "ann@example.org", "bob@example.org", "hidden@example.org" }, sent.Destinations);
			Assert.Equal("Status", msg.Subject);
			Assert.Equal("desk@example.com", msg.ReplyTo.Mailboxes.Single().Address);
			Assert.Equal(MessageImportance.High, msg.Importance);
			Assert.Equal("read@example.com", msg.Headers["Disposition-Notification-To"]);
			Assert.Equal("dsn@example.com", msg.Headers["Return-Receipt-To"]);
			Assert.Equal("All well.", msg.TextBody.Trim());
			var image = Assert.Single(msg.BodyParts.OfType<MimePart>(), p => p.ContentType.MediaType == "image");
			Assert.Contains("cid:" + image.ContentId, msg.HtmlBody);
			var files = msg.Attachments.OfType<MimePart>().ToDictionary(p => p.FileName, p => Content(p));
			Assert.Equal("from the file", files["notes.txt"]);
			Assert.Equal("a,b\r\n1,2\r\n", files["data.csv"]);
			Assert.Equal(2, m.Attachments.Count);
		}

		[Fact]
		public void SendThroughGmailUsesTheAccountToken()
		{
			Cloudmailer m = WithToken(CloudmailerServiceProviders.spGmail);

			m.Send();

			var stored = Assert.Single(f.Server.Gmail.Messages);
			Assert.Contains("SENT", stored.LabelIds);
			Assert.Equal("Status", stored.Mime.Subject);
			Assert.Equal("ann@example.org", stored.Mime.To.Mailboxes.Single().Address);
			Assert.Equal(f.Server.CertificateDer, m.SSLServerCert.EncodedB);
		}

		[Fact]
		public void SendThroughOffice365UsesTheAccountToken()
		{
			Cloudmailer m = WithToken(CloudmailerServiceProviders.spOffice365);

			m.Send();

			var sent = Assert.Single(f.Server.Graph.Sent);
			Assert.Equal("Status", sent.Subject);
			Assert.Equal("ann@example.org", sent.To.Single().Address);
		}

		[Fact]
		public void QueueToFolderThenProcessQueueSendsAndDeletes()
		{
			Cloudmailer m = Ses();
			string first = m.Queue(dir);
			m.Subject = "Second";
			string second = m.Queue(dir);

			Assert.NotEqual(first, second);
			Assert.Equal(new[] { first, second }.OrderBy(p => p), Directory.GetFiles(dir).OrderBy(p => p));
			Assert.All(new[] { first, second }, p => Assert.EndsWith(".queued", p));
			Assert.Empty(f.Server.Ses.Sent);
			string other = Path.Combine(dir, "notes.txt");
			File.WriteAllText(other, "not queued");

			m.ProcessQueue(dir);

			Assert.Equal(new[] { "Second", "Status" }, f.Server.Ses.Sent.Select(s => s.Message.Subject).OrderBy(s => s));
			Assert.Equal(new[] { other }, Directory.GetFiles(dir));
		}

		[Fact]
		public void ProcessQueueKeepsSentFilesAndMarksFailures()
		{
			Cloudmailer m = Ses();
			m.Config("KeepQueue=true");
			string kept = m.Queue(dir);
			m.ProcessQueue(dir);
			Assert.Single(f.Server.Ses.Sent);
			Assert.True(File.Exists(Path.ChangeExtension(kept, ".sent")));

			string refused = m.Queue(dir);
			m.Account.SecretKey = "wrong";
			Fails(() => m.ProcessQueue(dir));
			Assert.Single(f.Server.Ses.Sent);
			Assert.True(File.Exists(Path.ChangeExtension(refused, ".failed")));
			Assert.False(File.Exists(refused));

			// A file that cannot be claimed keeps its name.
			string busy = m.Queue(dir);
			File.WriteAllText(Path.ChangeExtension(busy, ".sending"), "");
			Assert.Equal(306, Fails(() => m.ProcessQueue(dir)).Code);
			Assert.True(File.Exists(busy));
			Assert.False(File.Exists(Path.ChangeExtension(busy, ".failed")));
		}

		[Fact]
		public void QueueToMemoryReturnsTheMimeText()
		{
			Cloudmailer m = Ses();

			string mime = m.Queue("*");

			MimeMessage msg = MimeMessage.Load(new MemoryStream(Encoding.ASCII.GetBytes(mime)));
			Assert.Equal("Status", msg.Subject);
			Assert.Equal("ann@example.org", msg.To.Mailboxes.Single().Address);
			Assert.Equal("All well.", msg.TextBody.Trim());
			Assert.Empty(Directory.GetFiles(dir));
			Assert.Empty(f.Server.Ses.Sent);
		}

		[Theory]
		[InlineData(CloudmailerServiceProviders.spGmail)]
		[InlineData(CloudmailerServiceProviders.spOffice365)]
		public void AuthorizeGetsATokenTheProviderAccepts(CloudmailerServiceProviders provider)
		{
			Cloudmailer m = f.Cloudmailer();
			m.ServiceProvider = provider;
			Address(m);
			m.OAuth.ClientId = "client";
			m.OAuth.ClientSecret = "secret";
			m.OAuth.RefreshToken = "refresh";

			m.Authorize();
			Assert.StartsWith("standin-refresh-", m.OAuth.RefreshToken);
			Assert.Empty(f.Server.Gmail.Messages);
			m.Send();

			Assert.Equal(provider == CloudmailerServiceProviders.spGmail ? 1 : 0, f.Server.Gmail.Messages.Count);
			Assert.Equal(provider == CloudmailerServiceProviders.spOffice365 ? 1 : 0, f.Server.Graph.Sent.Count);
		}

		[Fact]
		public void ParseHTMLOffLeavesTheImagesAsLinks()
		{
			Cloudmailer m = Ses();
			string logo = Path.Combine(dir, "logo.png");
			File.WriteAllBytes(logo, new byte[] { 1, 2, 3 });
			m.MessageHTML = "<img src=\"" + logo + "\">";
			m.Config("ParseHTML=false");
			MimeMessage msg = MimeMessage.Load(new MemoryStream(Encoding.ASCII.GetBytes(m.Queue("*"))));
			Assert.Contains(logo, msg.HtmlBody);
		}

		[Fact]
		public void EventsReportTheConnectionAndHandlerErrors()
		{
			Cloudmailer m = Ses();
			m.SSLAcceptServerCert = null;
			Assert.Equal(154, Fails(() => m.Send()).Code);
			Assert.Empty(f.Server.Ses.Sent);

			var seen = new List<string>();
			m.OnSSLStatus += (s, e) => seen.Add("status");
			m.OnSSLServerAuthentication += (s, e) => { seen.Add("auth " + e.CertSubject); e.Accept = true; };
			m.OnLog += (s, e) => seen.Add("log " + e.Message);
			m.Config("LogLevel=1");
			m.Send();
			Assert.Single(f.Server.Ses.Sent);
			Assert.Contains("status", seen);
			Assert.Contains(seen, x => x.StartsWith("auth CN="));
			Assert.Contains(seen, x => x.StartsWith("log ") && x.Contains("POST"));

			string error = null;
			m.OnError += (s, e) => error = e.Description;
			m.OnLog += (s, e) => throw new InvalidOperationException("handler broke");
			Fails(() => m.Send());
			Assert.Contains("handler broke", error);
			Assert.True(m.Idle);
		}

		[Fact]
		public void ResetClearsTheMessageAndProvider()
		{
			Cloudmailer m = WithToken(CloudmailerServiceProviders.spGmail);
			m.Config("KeepQueue=true");
			m.AddAttachment(Path.Combine(dir, "old.txt"));

			m.Reset();

			Assert.Equal(CloudmailerServiceProviders.spAmazonSES, m.ServiceProvider);
			Assert.Equal("", m.Subject + m.From + m.SendTo + m.MessageText + m.Account.Authorization);
			Assert.Empty(m.Attachments);
			Assert.Equal("False", m.Config("KeepQueue"));
		}

		[Fact]
		public void ErrorsTheComponentChecks()
		{
			Cloudmailer m = Ses();

			Assert.Equal(202, Fails(() => m.ServiceProvider = (CloudmailerServiceProviders)3).Code);
			Assert.Equal(CloudmailerServiceProviders.spAmazonSES, m.ServiceProvider);

			Assert.Equal(202, Fails(() => m.ProcessQueue(Path.Combine(dir, "missing"))).Code);

			m.AddAttachment(Path.Combine(dir, "a.txt"));
			Assert.Equal(202, Fails(() => m.SetAttachmentInStream(1, new MemoryStream())).Code);
		}

		private static string Content(MimePart part)
		{
			MemoryStream output = new MemoryStream();
			part.Content.DecodeTo(output);
			return Encoding.UTF8.GetString(output.ToArray());
		}
	}
}
