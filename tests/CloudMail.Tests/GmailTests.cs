using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;
using nsoftware.CloudMail;
using StandIn;
using Xunit;

namespace CloudMail.Tests
{
	/// <summary>
	/// The Gmail component's jobs against the stand-in Gmail API, as a caller uses them.
	/// </summary>
	public class GmailTests
	{
		private const string Api = "https://gmail.googleapis.com/gmail/v1/users/me/";

		private const string WithAttachment =
			"From: Ann <ann@example.com>\r\nTo: me@example.com\r\nSubject: report\r\nMIME-Version: 1.0\r\n" +
			"Content-Type: multipart/mixed; boundary=\"b\"\r\n\r\n" +
			"--b\r\nContent-Type: multipart/alternative; boundary=\"a\"\r\n\r\n" +
			"--a\r\nContent-Type: text/plain\r\n\r\nsee the file\r\n--a\r\nContent-Type: text/html\r\n\r\n<b>see</b>\r\n--a--\r\n" +
			"--b\r\nContent-Type: application/octet-stream\r\nContent-Disposition: attachment; filename=\"data.bin\"\r\n" +
			"Content-Transfer-Encoding: base64\r\n\r\nAAEC/f7/\r\n--b--\r\n";

		/// <summary>A component behind the licence check with a token the stand-in issued.</summary>
		private static Gmail Open(StandInFixture f)
		{
			Gmail gmail = f.Gmail();
			gmail.Authorization = "Bearer " + f.Server.Tokens.Issue();
			return gmail;
		}

		private static string Mail(string subject, string from = "ann@example.com", string body = "hello")
		{
			return "From: " + from + "\r\nTo: me@example.com\r\nSubject: " + subject + "\r\n\r\n" + body + "\r\n";
		}

		[Fact]
		public void SendMailSendsTheFieldsAttachmentsAndHeadersOrAReadyMessage()
		{
			using var f = new StandInFixture();
			Gmail gmail = Open(f);
			string file = Path.Combine(Path.GetTempPath(), "gmail-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, "attached text");
			try
			{
				gmail.MessageFrom = "me@example.com";
				gmail.MessageTo = "bob@example.com";
				gmail.MessageCc = "carl@example.com";
				gmail.MessageBcc = "dora@example.com";
				gmail.MessageSubject = "Plans";
				gmail.MessageBodyContentType = "html";
				gmail.MessageBodyContent = "<p>See you</p>";
				gmail.MessageAttachments = file;
				gmail.MessageOtherHeaders = "X-Tag:blue";
				gmail.Config("MessageReplyTo=reply@example.com");
				gmail.SendMail();
			}
			finally
			{
				File.Delete(file);
			}

			GmailMessage sent = Assert.Single(f.Server.Gmail.Messages);
			Assert.Equal(sent.Id, gmail.Config("SentMessageID"));
			Assert.Contains("SENT", sent.LabelIds);
			MimeMessage mime = sent.Mime;
			Assert.Equal("Plans", mime.Subject);
			Assert.Equal("me@example.com", mime.From.Mailboxes.Single().Address);
			Assert.Equal("bob@example.com", mime.To.Mailboxes.Single().Address);
			Assert.Equal("carl@example.com", mime.Cc.Mailboxes.Single().Address);
			Assert.Equal("dora@example.com", mime.Bcc.Mailboxes.Single().Address);
			Assert.Equal("reply@example.com", mime.ReplyTo.Mailboxes.Single().Address);
			Assert.Equal("blue", mime.Headers["X-Tag"]);
			Assert.Equal("<p>See you</p>", mime.HtmlBody.Trim());
			MimePart attachment = Assert.IsAssignableFrom<MimePart>(Assert.Single(mime.Attachments));
			Assert.Equal(Path.GetFileName(file), attachment.FileName);
			var content = new MemoryStream();
			attachment.Content.DecodeTo(content);
			Assert.Equal("attached text", System.Text.Encoding.UTF8.GetString(content.ToArray()));

			gmail.Config("MIMEMessage=" + Mail("Ready made"));
			gmail.SendMail();
			Assert.Equal(2, f.Server.Gmail.Messages.Count);
			Assert.Equal("Ready made", f.Server.Gmail.Messages[1].Mime.Subject);
			Assert.Equal(f.Server.Gmail.Messages[1].Id, gmail.Config("SentMessageID"));
		}

		[Fact]
		public void DraftsAreCreatedListedSentAndDeleted()
		{
			using var f = new StandInFixture();
			Gmail gmail = Open(f);
			gmail.MessageTo = "bob@example.com";
			gmail.MessageSubject = "first draft";
			gmail.MessageBodyContent = "one";
			gmail.CreateDraft();
			gmail.MessageSubject = "second draft";
			gmail.CreateDraft();
			Assert.Equal(2, f.Server.Gmail.Drafts.Count);
			string first = f.Server.Gmail.Drafts[0].Id, second = f.Server.Gmail.Drafts[1].Id;
			Assert.Equal(second, gmail.MessageInfo[0].Id);

			gmail.ListDrafts("");
			Assert.Equal(new[] { second, first }, gmail.MessageInfo.Select(m => m.Id));
			Assert.Equal(new[] { "second draft", "first draft" }, gmail.MessageInfo.Select(m => m.Subject));

			gmail.SendDraft(first);
			GmailMessage sent = f.Server.Gmail.Messages.Single(m => m.Id == gmail.Config("SentMessageID"));
			Assert.Equal("first draft", sent.Mime.Subject);
			Assert.Contains("SENT", sent.LabelIds);

			gmail.DeleteDraft(second);
			Assert.Empty(f.Server.Gmail.Drafts);
			Assert.Equal(new[] { sent }, f.Server.Gmail.Messages);
		}

		[Fact]
		public void ListMessagesPagesFiltersAndFollowsAThreadAndSearchFinds()
		{
			using var f = new StandInFixture();
			GmailMessage alpha = f.Server.Gmail.AddMessage(Mail("alpha", "zed@example.com"));
			f.Server.Gmail.AddMessage(Mail("beta"));
			f.Server.Gmail.AddMessage(Mail("gamma"));
			Gmail gmail = Open(f);
			var seen = new List<string>();
			gmail.OnMessageInfo += (s, e) => seen.Add(e.Subject);
			gmail.Config("MessagePageSize=2");

			gmail.ListMessages("", "");
			Assert.Equal(new[] { "gamma", "beta" }, gmail.MessageInfo.Select(m => m.Subject));
			Assert.NotEqual("", gmail.NextPageToken);
			foreach (int index in new[] { 1, 0, 1 })
			{
				gmail.MessageIndex = index;
				Assert.Equal(index == 0 ? "gamma" : "beta", gmail.MessageHeaders.Single(h => h.Field == "Subject").Value);
			}
			gmail.ListMessages("", "");
			Assert.Equal(new[] { "gamma", "beta", "alpha" }, gmail.MessageInfo.Select(m => m.Subject));
			Assert.Equal("", gmail.NextPageToken);
			Assert.Contains("alpha", seen);

			// A failed listing leaves the next listing and fetch working.
			Assert.Equal(151, Assert.Throws<CloudMailGmailException>(() => gmail.ListMessages("", "nosuchthread")).Code);
			gmail.FetchMessage(alpha.Id);
			Assert.Equal("alpha", gmail.MessageInfo[0].Subject);
			gmail.ListMessages("subject:beta", "");
			Assert.Equal("beta", Assert.Single(gmail.MessageInfo).Subject);

			gmail.ListMessages("", alpha.ThreadId);
			GLMessageInfo inThread = Assert.Single(gmail.MessageInfo);
			Assert.Equal(alpha.Id, inThread.Id);
			Assert.Equal("alpha", inThread.Subject);

			gmail.Search("from:zed");
			Assert.Equal(alpha.Id, Assert.Single(gmail.MessageInfo).Id);
		}

		[Fact]
		public void FetchGivesTheMessageInItsForms()
		{
			using var f = new StandInFixture();
			GmailMessage stored = f.Server.Gmail.AddMessage(WithAttachment, "INBOX", "UNREAD", f.Server.Gmail.AddLabel("Work").Id);
			Gmail gmail = Open(f);
			gmail.Config("ResolveLabelNames=true");
			var headers = new List<string>();
			var parts = new List<string>();
			string info = null;
			gmail.OnMessageHeader += (s, e) => headers.Add(e.Field + "=" + e.Value);
			gmail.OnMessagePart += (s, e) => parts.Add(e.ContentType);
			gmail.OnMessageInfo += (s, e) => info = e.Id + " " + e.From + " " + e.Subject;

			gmail.FetchMessage(stored.Id);
			GLMessageInfo message = Assert.Single(gmail.MessageInfo);
			Assert.Equal(stored.ThreadId, message.ThreadId);
			Assert.Equal("Ann <ann@example.com>", message.From);
			Assert.Equal("me@example.com", message.SentTo);
			Assert.Equal("see the file", message.Snippet);
			Assert.Equal(stored.Raw.Length, message.Size);
			Assert.Equal("INBOX,UNREAD,Work", message.Labels);
			Assert.Equal(stored.Id + " Ann <ann@example.com> report", info);
			Assert.Contains("Subject=report", headers);
			Assert.Equal("report", gmail.MessageHeaders.Single(h => h.Field == "Subject").Value);
			Assert.Equal(new[] { "0", "0.0", "0.1", "1" }, gmail.MessageParts.Select(p => p.Id));
			Assert.Equal(new[] { "multipart/alternative", "text/plain", "text/html", "application/octet-stream" }, gmail.MessageParts.Select(p => p.ContentType));
			Assert.Equal("see the file", gmail.MessageParts[1].Data.Trim());
			Assert.Equal("data.bin", gmail.MessageParts[3].Filename);
			Assert.Equal(parts, gmail.MessageParts.Select(p => p.ContentType));

			gmail.Config("ResponseType=2");
			gmail.FetchMessageHeaders(stored.Id);
			Assert.Equal("report", Assert.Single(gmail.MessageInfo).Subject);
			Assert.Equal("me@example.com", gmail.MessageHeaders.Single(h => h.Field == "To").Value);
			Gmail other = Open(f);
			other.Config("ResolveLabelNames=true");
			other.FetchMessageHeaders(stored.Id);
			Assert.Equal("INBOX,UNREAD,Work", other.MessageInfo[0].Labels);

			gmail.Config("ResponseType=3");
			gmail.FetchMessageInfo(stored.Id);
			message = Assert.Single(gmail.MessageInfo);
			Assert.Equal(stored.Id, message.Id);
			Assert.True(string.IsNullOrEmpty(message.Subject));

			gmail.FetchMessageRaw(stored.Id);
			Assert.Equal(stored.Raw, gmail.MessageB);
		}

		[Fact]
		public void FetchAttachmentGivesItsBytes()
		{
			using var f = new StandInFixture();
			GmailMessage stored = f.Server.Gmail.AddMessage(WithAttachment);
			Gmail gmail = Open(f);
			byte[] data = { 0, 1, 2, 253, 254, 255 };
			gmail.FetchMessage(stored.Id);
			GLMessagePart part = gmail.MessageParts.Single(p => p.Filename == "data.bin");
			// With ResponseType 0 the attachment's data comes with the message, decoded as AutoDecodeParts asks.
			Assert.Equal(System.Text.Encoding.UTF8.GetString(data), part.Data);
			gmail.FetchAttachment(stored.Id, part.AttachmentId);
			Assert.Equal(data, gmail.AttachmentB);
		}

		[Fact]
		public void LabelsAreAddedAndRemovedByName()
		{
			using var f = new StandInFixture();
			GmailMessage stored = f.Server.Gmail.AddMessage(Mail("to file"));
			GmailLabel work = f.Server.Gmail.AddLabel("Work");
			Gmail gmail = Open(f);
			gmail.AddMessageLabels(stored.Id, "Work");
			Assert.Contains(work.Id, stored.LabelIds);
			gmail.RemoveMessageLabels(stored.Id, "work;UNREAD");
			Assert.Equal(new[] { "INBOX" }, stored.LabelIds);
			var error = Assert.Throws<CloudMailGmailException>(() => gmail.AddMessageLabels(stored.Id, "Nowhere"));
			Assert.Equal(1301, error.Code);
		}

		[Fact]
		public void DeleteRestoreAndDeletePermanently()
		{
			using var f = new StandInFixture();
			GmailMessage one = f.Server.Gmail.AddMessage(Mail("one"));
			GmailMessage two = f.Server.Gmail.AddMessage(Mail("two"));
			GmailMessage three = f.Server.Gmail.AddMessage(Mail("three"));
			Gmail gmail = Open(f);
			gmail.ListMessages("", "");
			gmail.Delete(one.Id);
			Assert.Contains("TRASH", one.LabelIds);
			gmail.Restore(one.Id);
			Assert.DoesNotContain("TRASH", one.LabelIds);
			gmail.DeletePermanently(one.Id + ";" + three.Id);
			Assert.Equal(new[] { two }, f.Server.Gmail.Messages);
			Assert.Equal(new[] { two.Id }, gmail.MessageInfo.Select(m => m.Id));
		}

		[Fact]
		public void CountMessagesGivesTheMailboxTotal()
		{
			using var f = new StandInFixture();
			f.Server.Gmail.AddMessage(Mail("one"));
			f.Server.Gmail.AddMessage(Mail("two"));
			Gmail gmail = Open(f);
			gmail.CountMessages();
			Assert.Equal(2, gmail.MessageCount);
		}

		[Fact]
		public void AppendToMailboxImportsTheMessage()
		{
			using var f = new StandInFixture();
			Gmail gmail = Open(f);
			gmail.MessageFrom = "ann@example.com";
			gmail.MessageTo = "me@example.com";
			gmail.MessageSubject = "kept";
			gmail.MessageBodyContent = "for the record";
			gmail.AppendToMailbox();
			GmailMessage stored = Assert.Single(f.Server.Gmail.Messages);
			Assert.Equal(stored.Id, gmail.Config("SentMessageID"));
			Assert.Equal("kept", stored.Mime.Subject);
			Assert.Equal("for the record", stored.Mime.TextBody.Trim());
			Assert.DoesNotContain("SENT", stored.LabelIds);
		}

		[Fact]
		public void CustomRequestSendsItsVerbAndBody()
		{
			using var f = new StandInFixture();
			Gmail gmail = Open(f);
			gmail.SendCustomRequest("POST", Api + "labels", "{\"name\":\"Later\"}");
			GmailLabel later = f.Server.Gmail.Labels.Single(l => l.Name == "Later");
			gmail.Config("XPath=/json/id");
			Assert.Equal(later.Id, gmail.Config("XText"));
			Assert.Equal(f.Server.CertificateDer, gmail.SSLServerCert.EncodedB);
			gmail.SendCustomRequest("GET", Api + "profile", null);
			gmail.Config("XPath=/json/emailAddress");
			Assert.Equal(f.Server.Gmail.EmailAddress, gmail.Config("XText"));
		}

		[Fact]
		public void AuthorizeGetsATokenThatLaterRequestsCarry()
		{
			using var f = new StandInFixture();
			f.Server.Gmail.AddMessage(Mail("one"));
			Gmail gmail = f.Gmail();
			gmail.Config("OAuthClientId=client");
			gmail.Config("OAuthClientSecret=secret");
			gmail.Config("OAuthRefreshToken=refresh");
			gmail.CountMessages();
			string first = gmail.Config("OAuthAccessToken");
			Assert.StartsWith("standin-", first);
			Assert.Equal("Bearer " + first, gmail.Authorization);

			gmail.Authorize();
			string token = gmail.Config("OAuthAccessToken");
			Assert.StartsWith("standin-", token);
			Assert.NotEqual(first, token);
			Assert.Equal("Bearer " + token, gmail.Authorization);
			var sent = new List<string>();
			gmail.Config("LogLevel=2");
			gmail.OnLog += (s, e) => { if (e.LogType == "RequestHeaders") sent.Add(e.Message); };
			gmail.CountMessages();
			Assert.Equal(1, gmail.MessageCount);
			Assert.Contains("Authorization: Bearer " + token + "\r\n", Assert.Single(sent));
		}

		[Fact]
		public void ConfigSettingsChangeTheRequests()
		{
			using var f = new StandInFixture();
			GmailMessage binned = f.Server.Gmail.AddMessage(Mail("binned"), "TRASH");
			GmailMessage kept = f.Server.Gmail.AddMessage(Mail("kept"), "INBOX", "Label_1");
			f.Server.Gmail.AddLabel("Work");
			Gmail gmail = Open(f);
			gmail.ListMessages("", "");
			Assert.Equal(kept.Id, Assert.Single(gmail.MessageInfo).Id);
			Assert.Equal("INBOX,Label_1", gmail.MessageInfo[0].Labels);

			gmail.Config("IncludeSpamTrash=true");
			gmail.Config("ResolveLabelNames=true");
			gmail.ListMessages("", "");
			Assert.Equal(new[] { kept.Id, binned.Id }, gmail.MessageInfo.Select(m => m.Id));
			Assert.Equal("INBOX,Work", gmail.MessageInfo[0].Labels);
		}

		[Fact]
		public void ResetClearsTheMessageAndTheToken()
		{
			using var f = new StandInFixture();
			f.Server.Gmail.AddMessage(Mail("one"));
			Gmail gmail = Open(f);
			gmail.MessageSubject = "draft";
			gmail.ListMessages("", "");
			gmail.Reset();
			Assert.Equal("", gmail.MessageSubject);
			Assert.Empty(gmail.MessageInfo);
			Assert.Equal("", gmail.Authorization);
			var error = Assert.Throws<CloudMailGmailException>(() => gmail.CountMessages());
			Assert.Equal(151, error.Code);
		}

		[Fact]
		public void BadIdsAreRefusedBeforeAnyRequest()
		{
			using var f = new StandInFixture();
			GmailMessage stored = f.Server.Gmail.AddMessage(Mail("one"));
			Gmail gmail = Open(f);
			Assert.Equal(1301, Assert.Throws<CloudMailGmailException>(() => gmail.FetchMessage("")).Code);
			Assert.Equal(1301, Assert.Throws<CloudMailGmailException>(() => gmail.Delete("r1")).Code);
			Assert.Equal(1301, Assert.Throws<CloudMailGmailException>(() => gmail.DeletePermanently(stored.Id + ";r1")).Code);
			Assert.Equal(new[] { stored }, f.Server.Gmail.Messages);
			Assert.DoesNotContain("TRASH", stored.LabelIds);
		}
	}
}
