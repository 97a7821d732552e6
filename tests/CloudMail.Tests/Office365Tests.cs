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
	public class Office365Tests : IDisposable
	{
		private readonly StandInFixture f = new StandInFixture();
		private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public Office365Tests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			f.Dispose();
			Directory.Delete(dir, true);
		}

		private GraphService Graph => f.Server.Graph;

		private Office365 Mail()
		{
			Office365 o = f.Office365();
			o.Authorization = "Bearer " + f.Server.Tokens.Issue();
			return o;
		}

		private string Id(string folder) => Graph.Folder(folder).Id;

		private GraphMessage Stored(string id) => Graph.Messages.Single(m => m.Id == id);

		private static CloudMailOffice365Exception Fails(Action action)
		{
			return Assert.Throws<CloudMailOffice365Exception>(action);
		}

		[Fact]
		public void SendMailComposesTheMessageAndSavesItOnlyWhenAsked()
		{
			Office365 o = Mail();
			o.MessageTo = "\"Ann Lee\" ann@example.org,bob@example.org";
			o.MessageCc = "cy@example.org";
			o.MessageBcc = "di@example.org";
			o.MessageReplyTo = "desk@example.com";
			o.MessageSubject = "Quarterly";
			o.MessageBodyContentType = "html";
			o.MessageBodyContent = "<p>Figures attached.</p>";
			o.MessageImportance = "high";
			o.MessageReadReceipt = true;
			o.MessageOtherHeaders = "Trace:42,X-Tag:1";
			o.MessageAttachments.Add(new OLAttachment { Name = "q.csv", ContentBytes = Encoding.ASCII.GetBytes("a,b\n1,2\n") });
			string file = Path.Combine(dir, "notes.txt");
			File.WriteAllText(file, "from disk");
			o.MessageAttachments.Add(new OLAttachment { LocalFile = file });
			o.SendMail(true);

			GraphMessage sent = Graph.Sent.Single();
			Assert.Equal("Quarterly", sent.Subject);
			Assert.Equal("html", sent.BodyContentType);
			Assert.Equal("<p>Figures attached.</p>", sent.BodyContent);
			Assert.Equal(new[] { "Ann Lee|ann@example.org", "|bob@example.org" }, sent.To.Select(a => a.Name + "|" + a.Address));
			Assert.Equal("cy@example.org", sent.Cc.Single().Address);
			Assert.Equal("di@example.org", sent.Bcc.Single().Address);
			Assert.Equal("desk@example.com", sent.ReplyTo.Single().Address);
			Assert.Equal("high", sent.Importance);
			Assert.True(sent.IsReadReceiptRequested);
			Assert.Equal(new[] { "x-Trace=42", "X-Tag=1" }, sent.Headers.Select(h => h.Key + "=" + h.Value));
			Assert.Equal(new[] { "q.csv", "notes.txt" }, sent.Attachments.Select(a => a.Name));
			Assert.Equal("a,b\n1,2\n", Encoding.ASCII.GetString(sent.Attachments[0].Content));
			Assert.Equal("from disk", Encoding.ASCII.GetString(sent.Attachments[1].Content));
			Assert.Equal("text/plain", sent.Attachments[1].ContentType);
			Assert.Equal(Id("sentitems"), Graph.Messages.Single().FolderId);

			o.MessageAttachments.Clear();
			o.MessageSubject = "Unsaved";
			o.SendMail(false);
			Assert.Equal(2, Graph.Sent.Count);
			Assert.DoesNotContain(Graph.Messages, m => m.Subject == "Unsaved");

			MimeMessage mime = new MimeMessage();
			mime.From.Add(MailboxAddress.Parse("user@standin.example"));
			mime.To.Add(MailboxAddress.Parse("eve@example.org"));
			mime.Subject = "Ready made";
			mime.Body = new TextPart("plain") { Text = "Prepared elsewhere." };
			o.Config("MIMEMessage=" + mime.ToString());
			o.SendMail(false);
			GraphMessage raw = Graph.Sent.Last();
			Assert.Equal("Ready made", raw.Subject);
			Assert.Equal("eve@example.org", raw.To.Single().Address);
			Assert.Contains("Prepared elsewhere.", raw.BodyContent);

			// After Reset the message built from the properties is sent, not the earlier MIME text.
			o.Reset();
			o.Authorization = "Bearer " + f.Server.Tokens.Issue();
			o.MessageTo = "fay@example.org";
			o.MessageSubject = "Built after reset";
			o.SendMail(false);
			Assert.Equal("Built after reset", Graph.Sent.Last().Subject);
		}

		[Fact]
		public void ReplyReplyAllAndForwardSendAnswersToTheRightPeople()
		{
			MimeMessage m = new MimeMessage();
			m.From.Add(MailboxAddress.Parse("ann@example.org"));
			m.To.Add(MailboxAddress.Parse("user@standin.example"));
			m.Cc.Add(MailboxAddress.Parse("bob@example.org"));
			m.Subject = "Plans";
			m.Body = new TextPart("plain") { Text = "Shall we?" };
			string id = Graph.Deliver(m).Id;
			Office365 o = Mail();

			o.Reply(id, "Yes.");
			GraphMessage reply = Graph.Sent.Last();
			Assert.Equal("RE: Plans", reply.Subject);
			Assert.Equal("ann@example.org", reply.To.Single().Address);
			Assert.Empty(reply.Cc);
			Assert.Contains("Yes.", reply.BodyContent);

			o.ReplyAll(id, "All of us.");
			GraphMessage all = Graph.Sent.Last();
			Assert.Equal("ann@example.org", all.To.Single().Address);
			Assert.Equal("bob@example.org", all.Cc.Single().Address);
			Assert.Contains("All of us.", all.BodyContent);

			o.Forward(id, "FYI", "cy@example.org,di@example.org");
			GraphMessage fwd = Graph.Sent.Last();
			Assert.Equal("FW: Plans", fwd.Subject);
			Assert.Equal(new[] { "cy@example.org", "di@example.org" }, fwd.To.Select(a => a.Address));
			Assert.Contains("FYI", fwd.BodyContent);

			// With no comment, the body set on the component becomes the comment.
			o.MessageBodyContent = "From the body.";
			o.Reply(id, "");
			Assert.Contains("From the body.", Graph.Sent.Last().BodyContent);
			Assert.Equal(4, Graph.Sent.Count);
		}

		[Fact]
		public void DraftsAreCreatedUpdatedAndSent()
		{
			string original = Graph.Deliver("ann@example.org", "user@standin.example", "Lunch", "Noon?").Id;
			Office365 o = Mail();
			o.MessageTo = "bob@example.org";
			o.MessageSubject = "Draft one";
			o.MessageBodyContentType = "text";
			o.MessageBodyContent = "Not yet.";
			o.CreateDraft(0, "");
			OLMessageInfo draft = o.MessageInfo[0];
			Assert.Equal("Draft one", draft.Subject);
			Assert.True(draft.IsDraft);
			Assert.Equal(Id("drafts"), Stored(draft.Id).FolderId);
			Assert.Equal("bob@example.org", Stored(draft.Id).To.Single().Address);

			o.CreateDraft(1, original);
			Assert.Equal("RE: Lunch", o.MessageInfo[0].Subject);
			Assert.Equal("ann@example.org", o.MessageInfo[0].To);
			o.CreateDraft(2, original);
			Assert.Equal("RE: Lunch", o.MessageInfo[0].Subject);
			o.CreateDraft(3, original);
			string forward = o.MessageInfo[0].Id;
			Assert.Equal("FW: Lunch", Stored(forward).Subject);
			Assert.Equal(4, Graph.Messages.Count(x => x.FolderId == Id("drafts")));

			// Update sends only what was changed on the listed message.
			OLMessageInfo first = o.MessageInfo.First(x => x.Id == draft.Id);
			first.Subject = "Draft two";
			first.To = "cy@example.org";
			o.Update(draft.Id);
			Assert.Equal("Draft two", Stored(draft.Id).Subject);
			Assert.Equal("cy@example.org", Stored(draft.Id).To.Single().Address);
			Assert.Equal("Not yet.", Stored(draft.Id).BodyContent);
			Assert.Equal("Draft two", o.MessageInfo[0].Subject);

			o.SendDraft(draft.Id);
			Assert.Equal("Draft two", Graph.Sent.Single().Subject);
			Assert.Equal(Id("sentitems"), Graph.Messages.Single(x => x.Subject == "Draft two").FolderId);
		}

		[Fact]
		public void ListMessagesPagesThroughAFolderAndFilters()
		{
			for (int i = 1; i <= 3; i++) Graph.Deliver("ann@example.org", "user@standin.example", "Note " + i, "Text " + i);
			Graph.Deliver(new MimeMessage(new[] { MailboxAddress.Parse("a@example.org") }, new[] { MailboxAddress.Parse("b@example.org") }, "Elsewhere", new TextPart("plain") { Text = "x" }), "drafts");
			Stored(Graph.Messages.First(x => x.Subject == "Note 2").Id).IsRead = true;
			Office365 o = Mail();
			List<string> events = new List<string>();
			o.OnMessageList += (s, e) => events.Add(e.Subject + "|" + e.MessageSender + "|" + e.BodyContent);
			o.Config("MessagePageSize=2");

			o.ListMessages(Id("inbox"), "");
			Assert.Equal(2, o.MessageInfo.Count);
			Assert.NotEqual("", o.ListMessagesMarker);
			// A marker left from another folder is not followed.
			o.ListMessages(Id("drafts"), "");
			Assert.Equal("Elsewhere", o.MessageInfo.Single().Subject);
			events.Clear();
			o.ListMessages(Id("inbox"), "");
			o.ListMessages(Id("inbox"), "");
			Assert.Equal(new[] { "Note 3", "Note 2", "Note 1" }, o.MessageInfo.Select(x => x.Subject));
			Assert.Equal("", o.ListMessagesMarker);
			Assert.Equal("Note 1|ann@example.org|Text 1", events.Last());
			Assert.Equal(3, events.Count);

			o.Config("MessagePageSize=10");
			o.ListMessages(Id("inbox"), "isRead eq false");
			Assert.Equal(new[] { "Note 3", "Note 1" }, o.MessageInfo.Select(x => x.Subject));
			o.ListMessages("", "");
			Assert.Equal(4, o.MessageInfo.Count);

			// Select limits the fields the service returns.
			o.Select = "subject";
			o.ListMessages(Id("inbox"), "");
			Assert.Equal("Note 3", o.MessageInfo[0].Subject);
			Assert.Equal("", o.MessageInfo[0].From);
		}

		[Fact]
		public void SearchFindsMessagesByKeyword()
		{
			Graph.Deliver("ann@example.org", "user@standin.example", "Invoice 7", "Please pay.");
			Graph.Deliver("bob@example.org", "user@standin.example", "Hello", "An invoice follows.");
			Graph.Deliver("cy@example.org", "user@standin.example", "Other", "Nothing.");
			Office365 o = Mail();
			o.Search("invoice");
			Assert.Equal(new[] { "Hello", "Invoice 7" }, o.MessageInfo.Select(x => x.Subject).OrderBy(x => x));
			o.Search("pay");
			Assert.Equal("Invoice 7", o.MessageInfo.Single().Subject);
		}

		[Fact]
		public void ListChangesPagesAndThenReportsOnlyNewChanges()
		{
			for (int i = 1; i <= 3; i++) Graph.Deliver("ann@example.org", "user@standin.example", "Note " + i, "x");
			Office365 o = Mail();
			string inbox = Id("inbox");
			o.ListChanges(inbox, 2);
			Assert.Equal(2, o.MessageInfo.Count);
			Assert.NotEqual("", o.ChangeMarker);
			Assert.Equal("", o.NextChangeMarker);
			o.ListChanges(inbox, 2);
			Assert.Equal(new[] { "Note 1", "Note 2", "Note 3" }, o.MessageInfo.Select(x => x.Subject));
			Assert.Equal("", o.ChangeMarker);
			Assert.NotEqual("", o.NextChangeMarker);

			Graph.Deliver("bob@example.org", "user@standin.example", "Note 4", "x");
			o.ChangeMarker = o.NextChangeMarker;
			o.ListChanges(inbox, 2);
			Assert.Equal("Note 4", o.MessageInfo.Last().Subject);
			Assert.Equal(4, o.MessageInfo.Count);

			// A page size of zero leaves paging to the service, though the call before sent one.
			o.ChangeMarker = "";
			o.ListChanges(inbox, 0);
			Assert.Equal(4, o.MessageInfo.Count);
			Assert.Equal("", o.ChangeMarker);
			// With no folder, the folders that changed are listed.
			o.ListChanges(inbox, 1);
			o.ListChanges("", 0);
			Assert.Contains(o.Folders, x => x.DisplayName == "Inbox");
			Assert.Equal(4, o.Folders.Count);
		}

		[Fact]
		public void FetchMessageAndItsRawForm()
		{
			MimeMessage m = new MimeMessage();
			m.From.Add(new MailboxAddress("Ann Lee", "ann@example.org"));
			m.To.Add(MailboxAddress.Parse("user@standin.example"));
			m.Subject = "Report";
			m.Headers.Add("X-Ticket", "T-9");
			m.Body = new TextPart("plain") { Text = "See figures." };
			string id = Graph.Deliver(m).Id;
			Office365 o = Mail();

			o.FetchMessage(id);
			OLMessageInfo info = o.MessageInfo.Single();
			Assert.Equal("Report", info.Subject);
			Assert.Equal("\"Ann Lee\" ann@example.org", info.From);
			Assert.Equal("See figures.", info.BodyContent);
			Assert.Equal(Id("inbox"), info.ParentFolderId);
			o.FetchMessage(id);
			Assert.Single(o.MessageInfo);

			o.Config("Prefer=outlook.body-content-type=\"html\"");
			o.FetchMessage(id);
			Assert.Equal("html", o.MessageInfo[0].BodyContentType);
			o.Config("Prefer=");
			o.FetchMessage(id);
			Assert.Equal("text", o.MessageInfo[0].BodyContentType);

			o.Select = "subject,internetMessageHeaders";
			o.FetchMessage(id);
			Assert.Contains("X-Ticket:T-9", o.MessageInfo[0].InternetMessageHeaders);

			o.FetchMessageRaw(id);
			MimeMessage raw = MimeMessage.Load(new MemoryStream(o.MessageB));
			Assert.Equal("Report", raw.Subject);
			Assert.Equal("See figures.", raw.TextBody.Trim());
			Assert.Contains("Subject: Report", o.Message);
		}

		[Fact]
		public void MoveCopyAndDeleteMessages()
		{
			string id = Graph.Deliver("ann@example.org", "user@standin.example", "Keep", "x").Id;
			Office365 o = Mail();
			o.MoveMessage(id, Id("drafts"));
			string moved = o.MessageInfo[0].Id;
			Assert.Equal(Id("drafts"), Stored(moved).FolderId);
			Assert.DoesNotContain(Graph.Messages, x => x.Id == id);

			o.Copy(moved, Id("inbox"));
			string copy = o.MessageInfo[0].Id;
			Assert.NotEqual(moved, copy);
			Assert.Equal(Id("inbox"), Stored(copy).FolderId);
			Assert.Equal(2, Graph.Messages.Count(x => x.Subject == "Keep"));

			o.Delete(copy);
			Assert.DoesNotContain(Graph.Messages, x => x.Id == copy);
			Assert.Equal("Keep", Graph.Messages.Single(x => x.FolderId == Id("deleteditems")).Subject);
			Assert.Equal(2, Graph.Messages.Count);
		}

		[Fact]
		public void AttachmentsAreAddedInlineOrInChunksListedFetchedAndDeleted()
		{
			string draft = Graph.Deliver("user@standin.example", "ann@example.org", "With files", "x").Id;
			Graph.Messages.Single(x => x.Id == draft).IsDraft = true;
			Office365 o = Mail();
			string small = Path.Combine(dir, "small.txt");
			File.WriteAllText(small, "small content");
			o.AddAttachment(draft, "small.txt", small);
			GraphAttachment first = Stored(draft).Attachments.Single();
			Assert.Equal("small.txt", first.Name);
			Assert.Equal("small content", Encoding.ASCII.GetString(first.Content));
			Assert.Equal(first.Id, o.Attachments[0].Id);

			// Above the simple upload limit the content goes through an upload session, chunk by chunk,
			// each answered with the next range as Graph writes it ("400-").
			byte[] data = Enumerable.Range(0, 1500).Select(i => (byte)(i * 7)).ToArray();
			string large = Path.Combine(dir, "large.bin");
			File.WriteAllBytes(large, data);
			o.Config("AttachmentSimpleUploadLimit=1000");
			o.Config("AttachmentFragmentSize=400");
			o.AddAttachment(draft, "large.bin", large);
			GraphAttachment second = Stored(draft).Attachments[1];
			Assert.Equal("large.bin", second.Name);
			Assert.Equal(data, second.Content);
			Assert.Equal(second.Id, o.Attachments[0].Id);

			// An outgoing attachment whose content comes from the caller's stream.
			o.MessageAttachments.Add(new OLAttachment { Name = "stream.txt" });
			MemoryStream input = new MemoryStream(Encoding.ASCII.GetBytes("streamed"));
			o.SetAttachmentInStream(0, input);
			o.AddAttachment(draft, "", "");
			Assert.Equal("streamed", Encoding.ASCII.GetString(Stored(draft).Attachments[2].Content));
			Assert.Throws<ObjectDisposedException>(() => input.ReadByte());

			List<string> events = new List<string>();
			o.OnAttachmentList += (s, e) => events.Add(e.Name + "|" + e.Size);
			o.ListAttachments(draft);
			Assert.Equal(new[] { "small.txt|13", "large.bin|1500", "stream.txt|8" }, events);
			Assert.Equal(3, o.Attachments.Count);
			Assert.Contains("\"large.bin\"", o.Config("AttachmentJSON[1]"));

			o.FetchAttachment(draft, second.Id);
			Assert.Equal(data, o.Attachments[0].ContentBytes);
			Assert.Equal(3, o.Attachments.Count);

			o.DeleteAttachment(draft, first.Id);
			Assert.Equal(new[] { "large.bin", "stream.txt" }, Stored(draft).Attachments.Select(a => a.Name));
		}

		[Fact]
		public void ItemAttachmentsCarryAnotherMessage()
		{
			string draft = Graph.Deliver("user@standin.example", "ann@example.org", "Carrier", "x").Id;
			MimeMessage m = new MimeMessage();
			m.From.Add(MailboxAddress.Parse("bob@example.org"));
			m.To.Add(MailboxAddress.Parse("user@standin.example"));
			m.Cc.Add(MailboxAddress.Parse("cy@example.org"));
			m.Subject = "Original";
			m.Body = new TextPart("plain") { Text = "Inner text." };
			string inner = Graph.Deliver(m).Id;
			Stored(inner).Attachments.Add(new GraphAttachment { Id = "att-1", Name = "note.txt", ContentType = "text/plain", Content = Encoding.ASCII.GetBytes("nested") });
			Office365 o = Mail();

			o.AddItemAttachment(draft, inner, "");
			GraphAttachment item = Stored(draft).Attachments.Single();
			Assert.True(item.IsItem);
			Assert.Equal("Original", item.Name);
			Assert.Equal("Original", item.Item.Subject);
			Assert.Equal("Inner text.", item.Item.BodyContent);
			Assert.Equal("bob@example.org", item.Item.From.Address);
			Assert.Empty(item.Item.Attachments);
			o.Config("IncludeNestedItemAttachments=true");
			o.AddItemAttachment(draft, inner, "");
			Assert.Equal("nested", Encoding.ASCII.GetString(Stored(draft).Attachments[1].Item.Attachments.Single().Content));
			Stored(draft).Attachments.RemoveAt(1);

			// With no message id, the JSON is the whole attachment.
			o.AddItemAttachment(draft, "", "{\"@odata.type\":\"#microsoft.graph.itemAttachment\",\"name\":\"Built\",\"item\":{\"@odata.type\":\"microsoft.graph.message\",\"subject\":\"Made here\"}}");
			Assert.Equal("Made here", Stored(draft).Attachments[1].Item.Subject);

			o.ListAttachments(draft);
			Assert.Equal("Original", o.Config("ItemAttachmentSubject[0]"));
			Assert.Equal("bob@example.org", o.Config("ItemAttachmentFrom[0]"));
			Assert.Equal("cy@example.org", o.Config("ItemAttachmentCc[0]"));
		}

		[Fact]
		public void FoldersAreListedCreatedRenamedMovedCopiedAndDeleted()
		{
			Office365 o = Mail();
			List<string> events = new List<string>();
			o.OnFolderList += (s, e) => events.Add(e.DisplayName);
			o.Config("FolderPageSize=3");
			o.ListFolders("");
			Assert.Equal(3, o.Folders.Count);
			Assert.NotEqual("", o.ListFoldersMarker);
			o.ListFolders("");
			Assert.Equal(new[] { "Inbox", "Drafts", "Sent Items", "Deleted Items" }, o.Folders.Select(x => x.DisplayName));
			Assert.Equal(new[] { "Inbox", "Drafts", "Sent Items", "Deleted Items" }, events);
			Assert.Equal("", o.ListFoldersMarker);

			o.CreateFolder("Projects", "");
			string projects = o.Folders[0].Id;
			Assert.Equal(Id("msgfolderroot"), Graph.Folder(projects).ParentFolderId);
			o.CreateFolder("2024", projects);
			string year = o.Folders[0].Id;
			Assert.Equal(projects, Graph.Folder(year).ParentFolderId);

			Graph.Deliver(new MimeMessage(new[] { MailboxAddress.Parse("a@example.org") }, new[] { MailboxAddress.Parse("b@example.org") }, "Filed", new TextPart("plain") { Text = "x" }), year);
			o.GetFolder(year);
			Assert.Equal("2024", o.Folders[0].DisplayName);
			Assert.Equal(1, o.Folders[0].TotalItemCount);
			Assert.Equal(1, o.Folders[0].UnreadItemCount);
			Assert.Equal(1, o.Folders.Count(x => x.Id == year));

			o.ListFolders(projects);
			Assert.Equal(year, o.Folders.Single().Id);

			o.RenameFolder(year, "2025");
			Assert.Equal("2025", Graph.Folder(year).DisplayName);
			Assert.Equal("2025", o.Folders.Single(x => x.Id == year).DisplayName);

			o.MoveFolder(year, Id("inbox"));
			Assert.Equal(Id("inbox"), Graph.Folder(year).ParentFolderId);

			o.CopyFolder(year, projects);
			GraphFolder copy = Graph.Folders.Single(x => x.ParentFolderId == projects);
			Assert.Equal("2025", copy.DisplayName);
			Assert.Equal("Filed", Graph.Messages.Single(x => x.FolderId == copy.Id).Subject);
			o.CopyFolder(year, "");
			Assert.Equal(Id("msgfolderroot"), Graph.Folders.Last().ParentFolderId);

			o.DeleteFolder(projects);
			Assert.Null(Graph.Folder(projects));
			Assert.Null(Graph.Folder(copy.Id));
			Assert.NotNull(Graph.Folder(year));
		}

		[Fact]
		public void CategoriesAreCreatedListedFetchedUpdatedAndDeleted()
		{
			Office365 o = Mail();
			o.CreateCategory("Urgent", "preset0");
			o.CreateCategory("Later", "preset7");
			string urgent = Graph.Categories.Single(c => c.DisplayName == "Urgent").Id;
			Assert.Equal("Later", o.Categories[0].DisplayName);
			Assert.Equal(2, o.Categories.Count);

			List<string> events = new List<string>();
			o.OnCategoryList += (s, e) => events.Add(e.DisplayName + "|" + e.Color);
			o.ListCategories();
			Assert.Equal(new[] { "Urgent|preset0", "Later|preset7" }, events);

			o.UpdateCategory(urgent, "preset3");
			Assert.Equal("preset3", Graph.Categories.Single(c => c.Id == urgent).Color);
			Assert.Equal("preset3", o.Categories[0].Color);

			Graph.Categories.Single(c => c.Id == urgent).Color = "preset5";
			o.GetCategory(urgent);
			Assert.Equal("preset5", o.Categories[0].Color);
			Assert.Equal(2, o.Categories.Count);

			o.DeleteCategory(urgent);
			Assert.Equal("Later", Graph.Categories.Single().DisplayName);
		}

		[Fact]
		public void AuthorizeGetsATokenFromTheMicrosoftEndpoint()
		{
			Graph.Deliver("ann@example.org", "user@standin.example", "Hi", "x");
			Office365 o = f.Office365();
			o.OAuth.ClientId = "client-1";
			o.OAuth.ClientSecret = "secret-1";
			o.OAuth.RefreshToken = "refresh-1";
			o.Authorize();
			o.ListMessages("", "");
			Assert.Equal("Hi", o.MessageInfo.Single().Subject);
			Assert.NotEqual("refresh-1", o.Config("OAuthRefreshToken"));

			// Without Authorize, the first request gets a token itself.
			Office365 lazy = f.Office365();
			lazy.Config("OAuthClientId=client-2");
			lazy.Config("OAuthRefreshToken=refresh-2");
			lazy.ListMessages("", "");
			Assert.Single(lazy.MessageInfo);
			Assert.Equal("Bearer " + lazy.Config("OAuthAccessToken"), lazy.Authorization);

			Office365 none = f.Office365();
			Assert.Equal(151, Fails(() => none.ListMessages("", "")).Code);
		}

		[Fact]
		public void CustomRequestsConfigAndReset()
		{
			Office365 o = Mail();
			o.SendCustomRequest("GET", "/me/mailFolders/inbox", "");
			o.Config("XPath=/json/displayName");
			Assert.Equal("Inbox", o.Config("XText"));
			o.SendCustomRequest("PATCH", "https://graph.microsoft.com/v1.0/me/mailFolders/" + Id("drafts"), "{\"displayName\":\"Outbox drafts\"}");
			Assert.Equal("Outbox drafts", Graph.Folder("drafts").DisplayName);
			o.Config("XPath=/json");
			Assert.Equal("Outbox drafts", o.Config("XChildXText[1]"));

			List<string> log = new List<string>();
			o.OnLog += (s, e) => log.Add(e.Message);
			o.Config("LogLevel=1");
			o.Config("UserId=" + Graph.Owner.Address);
			o.ListFolders("");
			Assert.Contains(log, x => x.StartsWith("GET https://graph.microsoft.com/v1.0/users/" + Graph.Owner.Address + "/mailFolders"));
			o.Config("QueryParamCount=1");
			o.Config("QueryParamName[0]=$filter");
			o.Config("QueryParamValue[0]=subject eq 'B'");
			Graph.Deliver("ann@example.org", "user@standin.example", "A", "x");
			Graph.Deliver("ann@example.org", "user@standin.example", "B", "x");
			o.ListMessages(Id("inbox"), "");
			Assert.Equal("B", o.MessageInfo.Single().Subject);

			o.MessageSubject = "Draft";
			o.Reset();
			Assert.Equal("", o.MessageSubject);
			Assert.Empty(o.MessageInfo);
			Assert.Empty(o.Folders);
			Assert.Equal("", o.Authorization);
			Assert.Equal(151, Fails(() => o.ListFolders("")).Code);
		}

		[Fact]
		public void EmptyIdsAreRefusedBeforeAnyRequest()
		{
			Office365 o = Mail();
			Action[] calls =
			{
				() => o.FetchMessage(""), () => o.FetchMessageRaw(""), () => o.Update(""), () => o.Delete(""),
				() => o.Copy("m", ""), () => o.MoveMessage("", "f"), () => o.Reply("", "x"), () => o.ReplyAll("", "x"),
				() => o.Forward("m", "x", ""), () => o.CreateDraft(1, ""), () => o.SendDraft(""), () => o.ListAttachments(""),
				() => o.AddAttachment("", "n", "f"), () => o.AddItemAttachment("", "m", ""), () => o.FetchAttachment("m", ""),
				() => o.DeleteAttachment("", "a"), () => o.CreateCategory("c", ""), () => o.UpdateCategory("", "preset1"),
				() => o.CreateFolder("", ""), () => o.GetFolder(""), () => o.RenameFolder("f", ""), () => o.MoveFolder("f", ""),
				() => o.CopyFolder("", "f"), () => o.DeleteFolder(""), () => o.Search(""), () => o.SendCustomRequest("", "me", ""),
				() => o.AddAttachment("m", "n", ""), () => o.SetAttachmentInStream(0, new MemoryStream())
			};
			foreach (Action call in calls) Assert.Equal(1301, Fails(call).Code);
			Assert.Equal(-1, Fails(() => o.GetCategory("")).Code);
			Assert.Equal(-1, Fails(() => o.DeleteCategory("")).Code);
			Assert.Equal(1301, Fails(() => o.AddAttachment("m", "n", Path.Combine(dir, "missing.txt"))).Code);
			Assert.Equal(5, Graph.Folders.Count);
			Assert.Empty(Graph.Messages);
		}

		[Fact]
		public void UnknownIdsComeBackAsTheServicesNotFound()
		{
			string id = Graph.Deliver("ann@example.org", "user@standin.example", "Hi", "x").Id;
			Office365 o = Mail();
			Action[] calls =
			{
				() => o.FetchMessage("nope"), () => o.Delete("nope"), () => o.MoveMessage(id, "nope"), () => o.Reply("nope", "x"),
				() => o.FetchAttachment(id, "nope"), () => o.GetFolder("nope"), () => o.DeleteCategory("nope"), () => o.CreateDraft(3, "nope")
			};
			foreach (Action call in calls)
			{
				CloudMailOffice365Exception e = Fails(call);
				Assert.Equal(151, e.Code);
				Assert.StartsWith("404", e.Message);
				Assert.Contains("ErrorItemNotFound", o.Config("TransferredData"));
			}
			Assert.Equal(Id("inbox"), Stored(id).FolderId);
			Assert.Empty(Graph.Sent);
		}
	}
}
