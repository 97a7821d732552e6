using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;
using nsoftware.CloudMail;
using StandIn;
using Xunit;

namespace CloudMail.Tests
{
	public class AmazonsesTests
	{
		private static Amazonses Ses(StandInFixture f)
		{
			Amazonses ses = f.Amazonses();
			ses.AccessKey = "AKIDSTANDIN";
			ses.SecretKey = "standin-secret-key";
			return ses;
		}

		private static byte[] Content(MimeEntity part)
		{
			MemoryStream data = new MemoryStream();
			((MimePart)part).Content.DecodeTo(data);
			return data.ToArray();
		}

		[Fact]
		public void SendComposesTheMessageAndItsDestinations()
		{
			using var f = new StandInFixture();
			Amazonses ses = Ses(f);
			string dir = Directory.CreateTempSubdirectory().FullName;
			string report = Path.Combine(dir, "report.txt");
			File.WriteAllText(report, "quarterly figures");
			string logo = Path.Combine(dir, "logo.png");
			File.WriteAllBytes(logo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });

			ses.From = "Sender <sender@example.com>";
			ses.SendTo = "to@example.com";
			ses.Cc = "cc@example.com";
			ses.BCc = "hidden@example.com";
			ses.ReplyTo = "replies@example.com";
			ses.Subject = "Figures";
			ses.Importance = AmazonsesImportances.miHigh;
			ses.OtherHeaders = "X-Campaign: q3";
			ses.MessageText = "See the figures.";
			ses.MessageHTML = "<p>See the <img src=\"cid:logo\"> figures.</p>";
			ses.MessageRecipients.Add(new MessageRecipient { Address = "extra@example.com", RecipientType = "Bcc" });
			ses.Images.Add(new HTMLImage("logo", logo));
			ses.AddAttachment(report);
			ses.AddAttachment("");
			ses.Attachments[1].Name = "notes.txt";
			ses.SetAttachmentInStream(1, new MemoryStream(Encoding.UTF8.GetBytes("streamed notes")));
			ses.Send();

			SesSentMessage sent = Assert.Single(f.Server.Ses.Sent);
			Assert.Equal(new[] { "to@example.com", "cc@example.com", "hidden@example.com", "extra@example.com" }, sent.Destinations);
			Assert.Equal("sender@example.com", sent.Source);
			MimeMessage m = sent.Message;
			Assert.Equal("Figures", m.Subject);
			Assert.Equal("replies@example.com", m.ReplyTo.Mailboxes.Single().Address);
			Assert.Equal("to@example.com", m.To.Mailboxes.Single().Address);
			Assert.Equal("cc@example.com", m.Cc.Mailboxes.Single().Address);
			Assert.Empty(m.Bcc);
			Assert.Equal(MessageImportance.High, m.Importance);
			Assert.Equal("q3", m.Headers["X-Campaign"]);
			Assert.Equal("See the figures.", m.TextBody.TrimEnd());
			Assert.Contains("cid:logo", m.HtmlBody);
			MimeEntity image = m.BodyParts.Single(p => p.ContentId == "logo");
			Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 }, Content(image));
			Dictionary<string, string> files = m.Attachments.ToDictionary(a => a.ContentDisposition.FileName, a => Encoding.UTF8.GetString(Content(a)));
			Assert.Equal("quarterly figures", files["report.txt"]);
			Assert.Equal("streamed notes", files["notes.txt"]);
			Assert.Equal(sent.MessageId, ses.GetXValue("/SendRawEmailResponse/SendRawEmailResult/MessageId"));
		}

		[Fact]
		public void SendReadsTheHtmlBodyFromAStream()
		{
			using var f = new StandInFixture();
			Amazonses ses = Ses(f);
			ses.From = "sender@example.com";
			ses.SendTo = "to@example.com";
			ses.MessageHTML = "<p>not this</p>";
			ses.SetMessageHTMLStream(new MemoryStream(Encoding.UTF8.GetBytes("<p>streamed body</p>")));
			ses.Send();

			Assert.Equal("<p>streamed body</p>", Assert.Single(f.Server.Ses.Sent).Message.HtmlBody.Trim());
		}

		[Fact]
		public void IdentitiesAreVerifiedListedAndDeleted()
		{
			using var f = new StandInFixture();
			Amazonses ses = Ses(f);
			List<string> fired = new List<string>();
			ses.OnIdentityList += (s, e) => fired.Add(e.Identity);

			ses.VerifyEmail("owner@example.com");
			string token = ses.VerifyDomain("example.org");
			Assert.Equal(f.Server.Ses.Identities.Single(i => i.Identity == "example.org").VerificationToken, token);
			Assert.NotEmpty(token);

			ses.ListIdentities(0);
			Assert.Equal(new[] { "owner@example.com", "example.org" }, fired);
			Assert.Equal(fired, ses.Identities.Select(i => i.Identity));
			ses.ListIdentities(1);
			Assert.Equal("owner@example.com", Assert.Single(ses.Identities).Identity);
			ses.ListIdentities(2);
			Assert.Equal("example.org", Assert.Single(ses.Identities).Identity);

			ses.DeleteIdentity("owner@example.com");
			Assert.Equal("example.org", Assert.Single(f.Server.Ses.Identities).Identity);
		}

		[Fact]
		public void ListIdentitiesReadsOnePagePerCallWithTheMarker()
		{
			using var f = new StandInFixture();
			Amazonses ses = Ses(f);
			for (int i = 0; i < 1001; i++) f.Server.Ses.Identities.Add(new SesIdentity { Identity = "user" + i + "@example.com" });

			ses.ListIdentities(0);
			Assert.Equal(1000, ses.Identities.Count);
			Assert.NotEqual("", ses.IdentityMarker);
			ses.ListIdentities(0);
			Assert.Equal("user1000@example.com", Assert.Single(ses.Identities).Identity);
			Assert.Equal("", ses.IdentityMarker);
		}

		[Fact]
		public void IdentityAttributesAreSetAndRead()
		{
			using var f = new StandInFixture();
			Amazonses ses = Ses(f);
			string token = ses.VerifyDomain("example.org");
			ses.VerifyEmail("owner@example.com");
			f.Server.Ses.Verify("owner@example.com");

			ses.SetIdentityFeedbackForwarding("owner@example.com", false);
			ses.SetIdentityNotificationTopic("owner@example.com", 0, "arn:aws:sns:us-east-1:1:bounces");
			ses.SetIdentityNotificationTopic("owner@example.com", 2, "arn:aws:sns:us-east-1:1:deliveries");
			SesIdentity state = f.Server.Ses.Identities.Single(i => i.Identity == "owner@example.com");
			Assert.False(state.ForwardingEnabled);
			Assert.Equal("arn:aws:sns:us-east-1:1:bounces", state.BounceTopic);
			Assert.Equal("arn:aws:sns:us-east-1:1:deliveries", state.DeliveryTopic);

			ses.GetIdentityAttributes("owner@example.com,example.org", 0);
			Assert.Equal(new[] { "Success", "Pending" }, ses.Identities.Select(i => i.VerificationStatus));
			Assert.Equal(token, ses.Identities[1].VerificationToken);
			ses.GetIdentityAttributes("example.org", 1);
			Assert.Equal("example.org", Assert.Single(ses.Identities).Identity);
			ses.GetIdentityAttributes("owner@example.com", 2);
			AmazonSESIdentity n = Assert.Single(ses.Identities);
			Assert.False(n.ForwardingEnabled);
			Assert.Equal("arn:aws:sns:us-east-1:1:bounces", n.BounceTopic);
			Assert.Equal("", n.ComplaintTopic);
			Assert.Equal("arn:aws:sns:us-east-1:1:deliveries", n.DeliveryTopic);

			ses.SetIdentityNotificationTopic("owner@example.com", 0, "");
			Assert.Equal("", state.BounceTopic);
		}

		[Fact]
		public void QuotaAndStatisticsCountTheSentMessages()
		{
			using var f = new StandInFixture();
			Amazonses ses = Ses(f);
			ses.From = "sender@example.com";
			ses.SendTo = "a@example.com, b@example.com";
			ses.MessageText = "hello";
			ses.Send();

			ses.GetSendQuota();
			Assert.Equal("2.0", ses.QuotaInfo.SentLast24Hours);
			Assert.Equal("200.0", ses.QuotaInfo.Max24HourSend);
			Assert.Equal("1.0", ses.QuotaInfo.MaxSendRate);
			ses.GetSendStatistics();
			AmazonSESSendDataPoint point = Assert.Single(ses.SendStatDetails);
			Assert.Equal("2", point.DeliveryAttempts);
			Assert.NotEqual("", point.Timestamp);
		}

		[Fact]
		public void CustomRequestsConfigAndReset()
		{
			using var f = new StandInFixture();
			Amazonses ses = Ses(f);
			f.Server.Ses.Identities.Add(new SesIdentity { Identity = "listed@example.com" });

			string v2 = ses.SendCustomRequest("https://email.us-east-1.amazonaws.com/?Action=ListIdentities", null, null);
			Assert.Contains("<member>listed@example.com</member>", v2);
			Assert.Equal("listed@example.com", ses.GetXValue("/ListIdentitiesResponse/ListIdentitiesResult/Identities/member[1]"));

			// Signature version 4: a signed GET, then a POST of form data; the headers and query of
			// one request must not be signed into the next.
			ses.Config("SignatureVersion=4");
			ses.SendCustomRequest("https://email.us-east-1.amazonaws.com/?Action=GetSendQuota", null, null);
			Assert.Equal("200.0", ses.GetXValue("/GetSendQuotaResponse/GetSendQuotaResult/Max24HourSend"));
			string post = ses.SendCustomRequest("https://email.us-east-1.amazonaws.com/", "Action=VerifyEmailIdentity&EmailAddress=new%40example.com", "Content-Type: application/x-www-form-urlencoded");
			Assert.Contains("VerifyEmailIdentityResponse", post);
			Assert.Contains(f.Server.Ses.Identities, i => i.Identity == "new@example.com");

			Assert.Equal("us-east-1", ses.Config("Region"));
			ses.Config("Region=eu-west-1");
			ses.VerifyEmail("west@example.com");
			Assert.Contains(f.Server.Ses.Identities, i => i.Identity == "west@example.com");

			ses.Reset();
			Assert.Equal("", ses.AccessKey);
			Assert.Equal("us-east-1", ses.Config("Region"));
			Assert.Empty(ses.Identities);
		}

		[Fact]
		public void InterruptAndHandlerErrorsEndTheOperation()
		{
			using var f = new StandInFixture();
			Amazonses ses = Ses(f);
			f.Server.Ses.Identities.Add(new SesIdentity { Identity = "a@example.com" });
			List<string> errors = new List<string>();
			ses.OnError += (s, e) => errors.Add(e.Description);
			ses.OnIdentityList += (s, e) => throw new InvalidOperationException("handler failed");
			CloudMailAmazonsesException x = Assert.Throws<CloudMailAmazonsesException>(() => ses.ListIdentities(0));
			Assert.Contains("handler failed", x.Message);
			Assert.Contains(errors, d => d.Contains("handler failed"));

			bool idleDuringSend = true;
			ses.OnLog += (s, e) => { idleDuringSend = ses.Idle; ses.Interrupt(); };
			ses.From = "sender@example.com";
			ses.SendTo = "to@example.com";
			x = Assert.Throws<CloudMailAmazonsesException>(() => ses.Send());
			Assert.Equal(153, x.Code);
			Assert.False(idleDuringSend);
			Assert.True(ses.Idle);
			Assert.Empty(f.Server.Ses.Sent);
		}

		[Fact]
		public void ErrorsOfTheServiceReachTheCaller()
		{
			using var f = new StandInFixture();
			Amazonses ses = Ses(f);
			CloudMailAmazonsesException e = Assert.Throws<CloudMailAmazonsesException>(() => ses.SetIdentityFeedbackForwarding("nobody@example.com", true));
			Assert.Equal(601, e.Code);
			Assert.StartsWith("InvalidParameterValue:", e.Message);
			ses.GetIdentityAttributes("nobody@example.com", 0);
			Assert.Empty(ses.Identities);
		}
	}
}
