using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.CloudMail;
using StandIn;
using Xunit;
using Office365Async = nsoftware.async.CloudMail.Office365;

namespace CloudMail.Tests
{
	/// <summary>
	/// The async Office365 through its public calls against the stand-in Graph service: one test
	/// per job group, then the cancellation, guard and error paths of the async layer.
	/// </summary>
	public class AsyncOffice365Tests : IDisposable
	{
		private readonly StandInFixture f = new StandInFixture();
		private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public AsyncOffice365Tests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			f.Dispose();
			Directory.Delete(dir, true);
		}

		private GraphService Graph => f.Server.Graph;

		private string Id(string folder) => Graph.Folder(folder).Id;

		private GraphMessage Stored(string id) => Graph.Messages.Single(m => m.Id == id);

		private string Deliver(string subject) => Graph.Deliver("ann@example.org", "user@standin.example", subject, "Text of " + subject).Id;

		private Office365Async Mail()
		{
			Office365Async o = f.Office365Async();
			o.Authorization = "Bearer " + f.Server.Tokens.Issue();
			return o;
		}

		[Fact]
		public async Task SendMailSendsTheMessagePropertiesAndAttachments()
		{
			Office365Async o = Mail();
			o.MessageTo = "bob@example.org";
			o.MessageCc = "cy@example.org";
			o.MessageSubject = "Quarterly";
			o.MessageBodyContentType = "html";
			o.MessageBodyContent = "<p>Figures</p>";
			o.MessageOtherHeaders = "X-Tag:1";
			o.MessageAttachments.Add(new OLAttachment { Name = "q.csv", ContentBytes = Encoding.ASCII.GetBytes("a,b") });
			await o.SendMail(true);

			GraphMessage sent = Graph.Sent.Single();
			Assert.Equal("Quarterly", sent.Subject);
			Assert.Equal("bob@example.org", sent.To.Single().Address);
			Assert.Equal("cy@example.org", sent.Cc.Single().Address);
			Assert.Equal("<p>Figures</p>", sent.BodyContent);
			Assert.Equal("X-Tag", sent.Headers.Single().Key);
			Assert.Equal("a,b", Encoding.ASCII.GetString(sent.Attachments.Single().Content));
			Assert.Equal(Id("sentitems"), Graph.Messages.Single().FolderId);

			o.MessageAttachments.Clear();
			o.MessageSubject = "Unsaved";
			await o.SendMail(false, CancellationToken.None);
			Assert.Equal(2, Graph.Sent.Count);
			Assert.DoesNotContain(Graph.Messages, m => m.Subject == "Unsaved");
		}

		[Fact]
		public async Task ReplyReplyAllAndForwardAnswerTheMessage()
		{
			MimeKit.MimeMessage m = new MimeKit.MimeMessage();
			m.From.Add(MimeKit.MailboxAddress.Parse("ann@example.org"));
			m.To.Add(MimeKit.MailboxAddress.Parse("user@standin.example"));
			m.Cc.Add(MimeKit.MailboxAddress.Parse("bob@example.org"));
			m.Subject = "Plans";
			m.Body = new MimeKit.TextPart("plain") { Text = "Shall we?" };
			string id = Graph.Deliver(m).Id;
			Office365Async o = Mail();

			await o.Reply(id, "Yes.");
			Assert.Equal("RE: Plans", Graph.Sent.Last().Subject);
			Assert.Equal("ann@example.org", Graph.Sent.Last().To.Single().Address);
			Assert.Contains("Yes.", Graph.Sent.Last().BodyContent);
			await o.ReplyAll(id, "All of us.");
			Assert.Equal("bob@example.org", Graph.Sent.Last().Cc.Single().Address);
			await o.Forward(id, "FYI", "cy@example.org");
			Assert.Equal("FW: Plans", Graph.Sent.Last().Subject);
			Assert.Equal("cy@example.org", Graph.Sent.Last().To.Single().Address);
			Assert.Equal(3, Graph.Sent.Count);
		}

		[Fact]
		public async Task DraftsAreCreatedUpdatedAndSent()
		{
			string original = Deliver("Lunch");
			Office365Async o = Mail();
			o.MessageTo = "bob@example.org";
			o.MessageSubject = "Draft one";
			o.MessageBodyContentType = "text";
			o.MessageBodyContent = "Not yet.";
			await o.CreateDraft(0, "");
			string draft = o.MessageInfo[0].Id;
			Assert.True(o.MessageInfo[0].IsDraft);
			Assert.Equal(Id("drafts"), Stored(draft).FolderId);
			Assert.Equal("bob@example.org", Stored(draft).To.Single().Address);

			await o.CreateDraft(1, original);
			Assert.Equal("RE: Lunch", o.MessageInfo[0].Subject);
			await o.CreateDraft(3, original);
			Assert.Equal("FW: Lunch", Stored(o.MessageInfo[0].Id).Subject);

			OLMessageInfo first = o.MessageInfo.First(x => x.Id == draft);
			first.Subject = "Draft two";
			await o.Update(draft);
			Assert.Equal("Draft two", Stored(draft).Subject);
			Assert.Equal("Not yet.", Stored(draft).BodyContent);

			await o.SendDraft(draft);
			Assert.Equal("Draft two", Graph.Sent.Single().Subject);
			Assert.Equal(Id("sentitems"), Graph.Messages.Single(x => x.Subject == "Draft two").FolderId);
		}

		[Fact]
		public async Task ListSearchAndChangesFillMessageInfoAndFireMessageList()
		{
			for (int i = 1; i <= 3; i++) Deliver("Note " + i);
			Graph.Messages.First(x => x.Subject == "Note 2").IsRead = true;
			Office365Async o = Mail();
			List<string> events = new List<string>();
			o.OnMessageList += (s, e) => events.Add(e.Subject + "|" + e.MessageSender);
			await o.Config("MessagePageSize=2");

			await o.ListMessages(Id("inbox"), "");
			Assert.NotEqual("", o.ListMessagesMarker);
			await o.ListMessages(Id("inbox"), "");
			Assert.Equal(new[] { "Note 3", "Note 2", "Note 1" }, o.MessageInfo.Select(x => x.Subject));
			Assert.Equal("", o.ListMessagesMarker);
			Assert.Equal("Note 1|ann@example.org", events.Last());
			await o.ListMessages(Id("inbox"), "isRead eq false");
			Assert.Equal(new[] { "Note 3", "Note 1" }, o.MessageInfo.Select(x => x.Subject));

			await o.Config("MessagePageSize=10");
			await o.Search("\"Note 2\"");
			Assert.Equal("Note 2", o.MessageInfo.Single().Subject);

			await o.ListChanges(Id("inbox"), 2);
			Assert.Equal(2, o.MessageInfo.Count);
			// A page size of zero leaves paging to the service, though the call before sent one.
			o.ChangeMarker = "";
			await o.ListChanges(Id("inbox"), 0);
			Assert.Equal(3, o.MessageInfo.Count);
			Assert.NotEqual("", o.NextChangeMarker);
			Deliver("Note 4");
			o.ChangeMarker = o.NextChangeMarker;
			await o.ListChanges(Id("inbox"), 0);
			Assert.Equal("Note 4", o.MessageInfo.Last().Subject);
		}

		[Fact]
		public async Task FetchMessageAndItsRawForm()
		{
			string id = Deliver("Report");
			Office365Async o = Mail();
			await o.FetchMessage(id);
			OLMessageInfo info = o.MessageInfo.Single();
			Assert.Equal("Report", info.Subject);
			Assert.Equal("ann@example.org", info.From);
			Assert.Equal("Text of Report", info.BodyContent);
			Assert.Equal(Id("inbox"), info.ParentFolderId);

			await o.FetchMessageRaw(id);
			MimeKit.MimeMessage raw = MimeKit.MimeMessage.Load(new MemoryStream(o.MessageB));
			Assert.Equal("Report", raw.Subject);
			Assert.Contains("Subject: Report", o.Message);
		}

		[Fact]
		public async Task MoveCopyAndDeleteMessages()
		{
			string id = Deliver("Keep");
			Office365Async o = Mail();
			await o.MoveMessage(id, Id("drafts"));
			string moved = o.MessageInfo[0].Id;
			Assert.Equal(Id("drafts"), Stored(moved).FolderId);

			await o.Copy(moved, Id("inbox"));
			string copy = o.MessageInfo[0].Id;
			Assert.NotEqual(moved, copy);
			Assert.Equal(Id("inbox"), Stored(copy).FolderId);

			await o.Delete(copy);
			Assert.Equal("Keep", Graph.Messages.Single(x => x.FolderId == Id("deleteditems")).Subject);
			Assert.Equal(2, Graph.Messages.Count);
		}

		[Fact]
		public async Task AttachmentsAreAddedListedFetchedAndDeleted()
		{
			string id = Deliver("Files");
			string small = Path.Combine(dir, "small.txt");
			File.WriteAllText(small, "tiny");
			byte[] big = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
			string large = Path.Combine(dir, "large.bin");
			File.WriteAllBytes(large, big);
			Office365Async o = Mail();
			List<string> listed = new List<string>();
			o.OnAttachmentList += (s, e) => listed.Add(e.Name + "|" + e.Size);

			await o.AddAttachment(id, "small.txt", small);
			// Above AttachmentSimpleUploadLimit the file goes up in AttachmentFragmentSize chunks, each
			// answered with the next range as Graph writes it ("4096-").
			await o.Config("AttachmentSimpleUploadLimit=4096");
			await o.Config("AttachmentFragmentSize=4096");
			await o.AddAttachment(id, "large.bin", large);
			Assert.Equal(new[] { "small.txt", "large.bin" }, Stored(id).Attachments.Select(a => a.Name));
			Assert.Equal(big, Stored(id).Attachments[1].Content);
			Assert.Equal(Stored(id).Attachments[1].Id, o.Attachments[0].Id);
			// With no file, the first of MessageAttachments is added.
			o.MessageAttachments.Add(new OLAttachment { Name = "memo.txt", ContentBytes = Encoding.ASCII.GetBytes("in memory") });
			await o.AddAttachment(id, "", "");
			Assert.Equal("in memory", Encoding.ASCII.GetString(Stored(id).Attachments.Last().Content));

			await o.FetchMessage(Deliver("Inner"));
			await o.AddItemAttachment(id, o.MessageInfo[0].Id, "");
			Assert.True(Stored(id).Attachments[3].IsItem);
			Assert.Equal("Inner", Stored(id).Attachments[3].Item.Subject);

			await o.ListAttachments(id);
			Assert.Equal(4, o.Attachments.Count);
			Assert.Equal("small.txt|4", listed[0]);

			string smallId = Stored(id).Attachments[0].Id;
			await o.FetchAttachment(id, smallId);
			Assert.Equal("tiny", Encoding.ASCII.GetString(o.Attachments[0].ContentBytes));
			await o.DeleteAttachment(id, smallId);
			Assert.DoesNotContain(Stored(id).Attachments, a => a.Id == smallId);

			// The async FileAttachment takes a caller's stream in its constructors and its setter.
			nsoftware.async.CloudMail.FileAttachment file = new nsoftware.async.CloudMail.FileAttachment("a.txt", new MemoryStream(Encoding.ASCII.GetBytes("first")));
			Assert.Equal("first", new StreamReader(file.InputStream).ReadToEnd());
			file = new nsoftware.async.CloudMail.FileAttachment("a.txt", new MemoryStream(), "utf-8");
			file.InputStream = new MemoryStream(Encoding.ASCII.GetBytes("second"));
			Assert.Equal("second", new StreamReader(file.InputStream).ReadToEnd());
		}

		[Fact]
		public async Task SetAttachmentInStreamSendsACallersStream()
		{
			Office365Async o = Mail();
			o.MessageTo = "bob@example.org";
			o.MessageSubject = "Streamed";
			o.MessageAttachments.Add(new OLAttachment { Name = "s.txt" });
			o.MessageAttachments.Add(new OLAttachment { Name = "t.txt", InputStream = new MemoryStream(Encoding.ASCII.GetBytes("set on the attachment")) });
			await o.SetAttachmentInStream(0, new MemoryStream(Encoding.ASCII.GetBytes("from a stream")));
			await o.SendMail(false);
			Assert.Equal(new[] { "from a stream", "set on the attachment" }, Graph.Sent.Single().Attachments.Select(a => Encoding.ASCII.GetString(a.Content)));
			await Assert.ThrowsAsync<CloudMailOffice365Exception>(() => o.SetAttachmentInStream(2, new MemoryStream()));
		}

		[Fact]
		public async Task FoldersAreCreatedListedRenamedCopiedMovedAndDeleted()
		{
			Office365Async o = Mail();
			List<string> listed = new List<string>();
			o.OnFolderList += (s, e) => listed.Add(e.DisplayName);
			await o.CreateFolder("Projects", "");
			string projects = o.Folders[0].Id;
			await o.CreateFolder("Old", Id("inbox"));
			string old = o.Folders[0].Id;
			Assert.Equal(Id("inbox"), Graph.Folder(old).ParentFolderId);

			await o.ListFolders("");
			Assert.Contains("Projects", listed);
			await o.RenameFolder(old, "Archive");
			Assert.Equal("Archive", Graph.Folder(old).DisplayName);
			await o.GetFolder(old);
			Assert.Equal("Archive", o.Folders[0].DisplayName);
			await o.CopyFolder(old, projects);
			Assert.Contains(Graph.Folders, x => x.DisplayName == "Archive" && x.ParentFolderId == projects);
			await o.MoveFolder(old, Id("drafts"));
			Assert.Equal(Id("drafts"), Graph.Folder(old).ParentFolderId);
			await o.ListFolders(projects);
			Assert.Equal("Archive", o.Folders.Last().DisplayName);
			await o.DeleteFolder(old);
			Assert.Null(Graph.Folder(old));
		}

		[Fact]
		public async Task CategoriesAreCreatedListedUpdatedAndDeleted()
		{
			Office365Async o = Mail();
			await o.CreateCategory("Red team", "preset0");
			string red = Graph.Categories.Single().Id;
			Assert.Equal(red, o.Categories[0].Id);
			await o.CreateCategory("Blue team", "preset7");
			List<string> listed = new List<string>();
			o.OnCategoryList += (s, e) => listed.Add(e.DisplayName + "|" + e.Color);
			await o.ListCategories();
			Assert.Equal(new[] { "Red team|preset0", "Blue team|preset7" }, listed);

			await o.UpdateCategory(red, "preset3");
			Assert.Equal("preset3", Graph.Categories.Single(c => c.Id == red).Color);
			await o.GetCategory(red);
			Assert.Equal("preset3", o.Categories[0].Color);
			await o.DeleteCategory(red);
			Assert.Equal("Blue team", Graph.Categories.Single().DisplayName);
		}

		[Fact]
		public async Task SendCustomRequestReachesAnyGraphPath()
		{
			Office365Async o = Mail();
			// A relative URL is joined to the v1.0 root.
			await o.SendCustomRequest("PATCH", "me/mailFolders/" + Id("inbox"), "{\"displayName\":\"Incoming\"}");
			Assert.Equal("Incoming", Graph.Folder("inbox").DisplayName);
			await o.SendCustomRequest("GET", "https://graph.microsoft.com/v1.0/me/mailFolders/inbox", "");
			Assert.Contains("\"Incoming\"", await o.Config("TransferredData"));
		}

		[Fact]
		public async Task AuthorizeGetsATokenThatTheNextCallUses()
		{
			Office365Async o = f.Office365Async();
			o.OAuth.ClientId = "client";
			o.OAuth.ClientSecret = "secret";
			o.OAuth.RefreshToken = "refresh";
			await o.Authorize();
			Assert.StartsWith("standin-refresh-", o.OAuth.RefreshToken);
			Assert.StartsWith("standin-", await o.Config("OAuthAccessToken"));
			Assert.Equal("Bearer " + await o.Config("OAuthAccessToken"), o.Authorization);
			await o.ListFolders("");
			Assert.Contains(o.Folders, x => x.DisplayName == "Inbox");
		}

		[Fact]
		public async Task UserIdSendsTheRequestsToThatUser()
		{
			Office365Async o = Mail();
			List<string> log = new List<string>();
			o.OnLog += (s, e) => log.Add(e.Message);
			await o.Config("LogLevel=1");
			await o.Config("UserId=user@standin.example");
			await o.ListMessages("", "");
			Assert.Contains(log, x => x.StartsWith("GET https://graph.microsoft.com/v1.0/users/user@standin.example/messages"));
		}

		[Fact]
		public async Task ResetClearsMessagePropertiesAndLists()
		{
			Deliver("Old");
			Office365Async o = Mail();
			o.MessageSubject = "Pending";
			await o.Config("MIMEMessage=From: user@standin.example\r\nTo: eve@example.org\r\nSubject: Ready made\r\n\r\nPrepared elsewhere.\r\n");
			await o.ListMessages("", "");
			Assert.Single(o.MessageInfo);
			await o.Reset();
			Assert.Equal("", o.MessageSubject);
			Assert.Equal("", o.Authorization);
			Assert.Empty(o.MessageInfo);

			// The message built after Reset is sent, not the earlier MIME text.
			o.Authorization = "Bearer " + f.Server.Tokens.Issue();
			o.MessageTo = "fay@example.org";
			o.MessageSubject = "Built after reset";
			await o.SendMail(false);
			Assert.Equal("Built after reset", Graph.Sent.Last().Subject);
		}

		[Fact]
		public async Task InterruptEndsTheRunningRequest()
		{
			string id = Deliver("Long");
			Office365Async o = Mail();
			bool interrupt = true;
			o.OnTransfer += (s, e) => { if (interrupt) o.Interrupt().Wait(); };
			CloudMailOffice365Exception error = await Assert.ThrowsAsync<CloudMailOffice365Exception>(() => o.FetchMessageRaw(id));
			Assert.Equal(153, error.Code);
			interrupt = false;
			await o.FetchMessageRaw(id);
			Assert.Contains("Subject: Long", o.Message);
		}

		[Fact]
		public async Task ACancelledCallEndsWithOperationCanceledAndLeavesTheComponentUsable()
		{
			string id = Deliver("Long");
			Office365Async o = Mail();
			using CancellationTokenSource cts = new CancellationTokenSource();
			o.OnTransfer += (s, e) => cts.Cancel();
			// Cancelled while its request runs.
			OperationCanceledException running = await Assert.ThrowsAnyAsync<OperationCanceledException>(() => o.FetchMessageRaw(id, cts.Token));
			Assert.Equal(cts.Token, running.CancellationToken);
			// Cancelled before it starts: no request is sent and the guard is left as it was.
			await Assert.ThrowsAnyAsync<OperationCanceledException>(() => o.FetchMessage(id, cts.Token));
			await Assert.ThrowsAnyAsync<OperationCanceledException>(() => o.FetchMessage(id, cts.Token));

			await o.FetchMessageRaw(id, CancellationToken.None);
			Assert.Contains("Subject: Long", o.Message);
			await o.FetchMessage(id);
			Assert.Equal("Long", o.MessageInfo.Single().Subject);
		}

		[Fact]
		public async Task ASecondCallWaitsForTheFirstOnItsOperationsGuard()
		{
			Deliver("One");
			Office365Async o = Mail();
			using ManualResetEventSlim entered = new ManualResetEventSlim();
			using ManualResetEventSlim release = new ManualResetEventSlim();
			int events = 0;
			o.OnMessageList += (s, e) => { if (Interlocked.Increment(ref events) == 1) { entered.Set(); release.Wait(); } };
			Task first = o.ListMessages("", "");
			Assert.True(entered.Wait(10000));

			Task second = o.ListMessages("", "");
			using CancellationTokenSource cts = new CancellationTokenSource();
			Task third = o.ListMessages("", "", cts.Token);
			// Another operation has its own guard and runs meanwhile.
			await o.ListFolders("");
			Assert.Contains(o.Folders, x => x.DisplayName == "Inbox");
			await Task.Delay(200);
			Assert.False(second.IsCompleted);
			cts.Cancel();
			await Assert.ThrowsAnyAsync<OperationCanceledException>(() => third);
			Assert.False(second.IsCompleted);

			release.Set();
			await first;
			await second;
			Assert.Equal(2, events);
			await o.ListMessages("", "");
			Assert.Equal(3, events);
		}

		[Fact]
		public async Task EngineErrorsComeOutAsTheComponentsException()
		{
			string id = Deliver("Kept");
			Office365Async o = Mail();
			CloudMailOffice365Exception missingId = await Assert.ThrowsAsync<CloudMailOffice365Exception>(() => o.Delete(""));
			Assert.Equal(1301, missingId.Code);
			CloudMailOffice365Exception unknown = await Assert.ThrowsAsync<CloudMailOffice365Exception>(() => o.FetchMessage("AAMk-none"));
			Assert.Contains("404", unknown.Message);
			o.Authorization = "Bearer not-issued";
			CloudMailOffice365Exception refused = await Assert.ThrowsAsync<CloudMailOffice365Exception>(() => o.Delete(id));
			Assert.Contains("401", refused.Message);
			Assert.Equal(Id("inbox"), Stored(id).FolderId);

			o.Authorization = "Bearer " + f.Server.Tokens.Issue();
			await o.Delete(id);
			Assert.Equal(Id("deleteditems"), Graph.Messages.Single().FolderId);
		}

		[Fact]
		public async Task AnUnknownServerCertificateIsRefusedUnlessTheHandlerAcceptsIt()
		{
			Office365Async o = Mail();
			o.SSLAcceptServerCert = null;
			CloudMailOffice365Exception refused = await Assert.ThrowsAsync<CloudMailOffice365Exception>(() => o.ListFolders(""));
			Assert.Equal(154, refused.Code);
			List<string> subjects = new List<string>();
			o.OnSSLServerAuthentication += (s, e) => { subjects.Add(e.CertSubject); e.Accept = true; };
			await o.ListFolders("");
			Assert.Contains(o.Folders, x => x.DisplayName == "Inbox");
			Assert.NotEmpty(subjects);
			Assert.Equal(f.Server.CertificateDer, o.SSLServerCert.EncodedB);
		}
	}
}
