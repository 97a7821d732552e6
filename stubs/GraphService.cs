// Stand-in for the Microsoft Graph mail API (graph.microsoft.com, /v1.0/me/... or /v1.0/users/{id}/...).
// Used only by the tests and the example: requests read and change the in-memory mailbox below.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using MimeKit;

namespace StandIn
{
	public sealed class GraphService : IStubService
	{
		public readonly List<GraphFolder> Folders = new List<GraphFolder>();
		public readonly List<GraphMessage> Messages = new List<GraphMessage>();
		public readonly List<GraphCategory> Categories = new List<GraphCategory>();
		public readonly List<GraphMessage> Sent = new List<GraphMessage>(); // a copy of each message as it was sent
		public GraphAddress Owner = new GraphAddress("Stand-In User", "user@standin.example");

		readonly TokenStore tokens;
		readonly List<Removal> removals = new List<Removal>();
		readonly Dictionary<string, UploadSession> uploads = new Dictionary<string, UploadSession>();
		long changeNumber;
		long order;

		sealed class Removal { public string ParentId; public string Id; public bool IsFolder; public long Version; }
		sealed class UploadSession { public GraphMessage Message; public GraphAttachment Attachment; public long Size; public MemoryStream Data = new MemoryStream(); }
		sealed class GraphError : Exception
		{
			public readonly int Status; public readonly string Code;
			public GraphError(int status, string code, string message) : base(message) { Status = status; Code = code; }
		}

		public GraphService(TokenStore tokens)
		{
			this.tokens = tokens;
			GraphFolder root = AddFolder("Top of Information Store", "", "msgfolderroot");
			AddFolder("Inbox", root.Id, "inbox");
			AddFolder("Drafts", root.Id, "drafts");
			AddFolder("Sent Items", root.Id, "sentitems");
			AddFolder("Deleted Items", root.Id, "deleteditems");
		}

		public static string NewId(string prefix) { return prefix + Guid.NewGuid().ToString("N"); }

		public bool Handles(string host) { return host == "graph.microsoft.com"; }

		public StubResponse Handle(StubRequest r)
		{
			lock (this)
			{
				try { return Route(r); }
				catch (GraphError e) { return Error(e.Status, e.Code, e.Message); }
				catch (JsonException e) { return Error(400, "BadRequest", "Unable to read JSON request payload. " + e.Message); }
				catch (FormatException e) { return Error(400, "BadRequest", e.Message); }
				catch (InvalidOperationException e) { return Error(400, "BadRequest", e.Message); }
			}
		}

		// For tests: a folder by id or well-known name (inbox, drafts, sentitems, deleteditems, msgfolderroot), or null.
		public GraphFolder Folder(string idOrName)
		{
			lock (this) return Folders.Find(f => f.Id == idOrName || (f.WellKnownName.Length > 0 && f.WellKnownName.Equals(idOrName, StringComparison.OrdinalIgnoreCase)));
		}

		// For tests: puts a received message into a folder (the inbox by default).
		public GraphMessage Deliver(MimeMessage message, string folder = "inbox")
		{
			lock (this)
			{
				GraphMessage x = GraphFormat.FromMime(NewMessage(), message);
				Put(x, FindFolder(folder));
				return x;
			}
		}

		public GraphMessage Deliver(string from, string to, string subject, string text)
		{
			MimeMessage m = new MimeMessage();
			m.From.Add(MailboxAddress.Parse(from));
			m.To.Add(MailboxAddress.Parse(to));
			m.Subject = subject;
			m.Body = new TextPart("plain") { Text = text };
			return Deliver(m);
		}

		StubResponse Route(StubRequest r)
		{
			string[] seg = r.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
			string method = r.Method.ToUpperInvariant();
			// Upload session URLs carry no token, as on Graph; the session id is the credential.
			if (seg.Length == 2 && seg[0] == "uploadSessions") return Upload(r, method, seg[1]);
			if (!tokens.Authorized(r)) return Error(401, "InvalidAuthenticationToken", r.Headers.ContainsKey("Authorization") ? "Access token validation failure." : "Access token is empty.");
			int i = 0;
			if (i < seg.Length && (seg[i] == "v1.0" || seg[i] == "beta")) i++;
			if (i < seg.Length && seg[i].Equals("me", StringComparison.OrdinalIgnoreCase)) i++;
			else if (i + 1 < seg.Length && seg[i].Equals("users", StringComparison.OrdinalIgnoreCase)) i += 2;
			else throw BadSegment(i < seg.Length ? seg[i] : "");
			string[] s = seg.Skip(i).ToArray();
			Query q = new Query(r.Query);
			string head = s.Length > 0 ? s[0] : "";
			if (head == "messages") return MessageRoute(r, method, s, 0, null, q);
			if (head == "sendMail" && s.Length == 1) return method == "POST" ? SendMail(r) : NotAllowed();
			if (head == "mailFolders") return FolderRoute(r, method, s, q);
			if (head == "outlook" && s.Length >= 2 && s[1] == "masterCategories") return CategoryRoute(r, method, s, q);
			throw BadSegment(head);
		}

		// ---- messages ----

		StubResponse MessageRoute(StubRequest r, string method, string[] s, int k, GraphFolder folder, Query q)
		{
			if (s.Length == k + 1)
			{
				if (method == "GET") return ListMessages(r, folder, q);
				if (method != "POST") return NotAllowed();
				GraphMessage created = NewMessage();
				created.IsDraft = true;
				Apply(created, Body(r), false);
				Put(created, folder ?? FindFolder("drafts"));
				return Json(201, MessageJson(created, null, null));
			}
			if (s.Length == k + 2 && s[k + 1] == "delta" && folder != null) return method == "GET" ? MessageDelta(r, folder, q) : NotAllowed();
			GraphMessage m = FindMessage(s[k + 1]);
			if (s.Length == k + 2)
			{
				if (method == "GET") return Json(200, MessageJson(m, Select(q), BodyPreference(r)));
				if (method == "PATCH")
				{
					Apply(m, Body(r), false);
					Touch(m);
					return Json(200, MessageJson(m, null, null));
				}
				if (method == "DELETE")
				{
					// As on Graph, a delete moves the message to Deleted Items; only there is it removed.
					if (m.FolderId == FindFolder("deleteditems").Id) Remove(m); else Move(m, FindFolder("deleteditems"));
					return Empty(204);
				}
				return NotAllowed();
			}
			string action = s[k + 2];
			if (action == "attachments") return AttachmentRoute(r, method, s, k + 3, m, q);
			if (action == "$value" && s.Length == k + 3) return method == "GET" ? StubResponse.Bytes(200, "text/plain", GraphFormat.MimeBytes(m)) : NotAllowed();
			if (s.Length != k + 3) throw BadSegment(s[k + 3]);
			if (method != "POST") return NotAllowed();
			JsonObject body = Body(r);
			switch (action)
			{
				case "copy":
					GraphMessage copy = m.Clone();
					copy.Id = NewId("AAMk");
					Put(copy, Destination(body));
					return Json(201, MessageJson(copy, null, null));
				case "move":
					Move(m, Destination(body));
					return Json(201, MessageJson(m, null, null));
				case "send":
					if (!m.IsDraft) throw new GraphError(400, "ErrorInvalidOperation", "Only a draft message can be sent.");
					Send(m, true);
					return Empty(202);
				case "reply":
				case "replyAll":
				case "forward":
					Send(Respond(m, action, body), true);
					return Empty(202);
				case "createReply":
				case "createReplyAll":
				case "createForward":
					GraphMessage draft = Respond(m, action == "createForward" ? "forward" : action == "createReply" ? "reply" : "replyAll", body);
					draft.IsDraft = true;
					draft.IsRead = true;
					Put(draft, FindFolder("drafts"));
					return Json(201, MessageJson(draft, null, null));
			}
			throw BadSegment(action);
		}

		StubResponse ListMessages(StubRequest r, GraphFolder folder, Query q)
		{
			IEnumerable<GraphMessage> items = Messages.Where(x => folder == null || x.FolderId == folder.Id);
			string filter = q.Get("$filter");
			if (!string.IsNullOrEmpty(filter))
			{
				Func<JsonObject, bool> match = GraphFormat.ParseFilter(filter);
				if (match == null) throw new GraphError(400, "BadRequest", "Invalid filter clause: " + filter);
				items = items.Where(x => match(MessageJson(x, null, null)));
			}
			string search = q.Get("$search");
			if (!string.IsNullOrEmpty(search)) items = items.Where(x => GraphFormat.SearchMatches(x, search));
			HashSet<string> select = Select(q);
			string bodyType = BodyPreference(r);
			List<JsonNode> all = items.OrderByDescending(x => x.Received ?? x.Created).ThenByDescending(x => x.Order).Select(x => (JsonNode)MessageJson(x, select, bodyType)).ToList();
			return Page(r, q, all);
		}

		StubResponse SendMail(StubRequest r)
		{
			string contentType;
			r.Headers.TryGetValue("Content-Type", out contentType);
			if (contentType != null && contentType.StartsWith("text/plain", StringComparison.OrdinalIgnoreCase))
			{
				// A MIME message, base64-encoded; Graph always saves it to Sent Items.
				byte[] raw;
				try { raw = Convert.FromBase64String(r.Text.Trim()); }
				catch (FormatException) { throw new GraphError(400, "ErrorMimeContentInvalidBase64String", "Invalid base64 string for MIME content."); }
				MimeMessage mime;
				try { mime = MimeMessage.Load(new MemoryStream(raw)); }
				catch (FormatException) { throw new GraphError(400, "ErrorMimeContentInvalid", "The MIME content is invalid."); }
				Send(GraphFormat.FromMime(NewMessage(), mime), true);
				return Empty(202);
			}
			JsonObject body = Body(r);
			JsonObject message = body["message"] as JsonObject;
			if (message == null) throw new GraphError(400, "ErrorInvalidParameter", "The value of the parameter 'Message' is empty.");
			GraphMessage x = NewMessage();
			Apply(x, message, false);
			Send(x, body["saveToSentItems"] == null || Bool(body["saveToSentItems"]));
			return Empty(202);
		}

		void Send(GraphMessage x, bool save)
		{
			if (x.To.Count + x.Cc.Count + x.Bcc.Count == 0) throw new GraphError(400, "ErrorInvalidRecipients", "At least one recipient isn't valid., A message can't be sent because it contains no recipients.");
			DateTimeOffset now = DateTimeOffset.UtcNow;
			x.IsDraft = false;
			x.IsRead = true;
			x.Sent = now;
			x.Received = now;
			if (x.From == null || x.From.Address.Length == 0) x.From = Owner;
			x.Sender = x.From;
			if (x.InternetMessageId.Length == 0) x.InternetMessageId = "<" + Guid.NewGuid().ToString("N") + "@standin.example>";
			if (save)
			{
				if (Messages.Contains(x)) Move(x, FindFolder("sentitems")); else Put(x, FindFolder("sentitems"));
			}
			else if (Messages.Contains(x)) Remove(x);
			Sent.Add(x.Clone());
			// A message to the mailbox owner also arrives in the inbox.
			if (x.To.Concat(x.Cc).Concat(x.Bcc).Any(a => SameAddress(a, Owner)))
			{
				GraphMessage copy = x.Clone();
				copy.Id = NewId("AAMk");
				copy.IsRead = false;
				copy.Bcc.Clear();
				Put(copy, FindFolder("inbox"));
			}
		}

		GraphMessage Respond(GraphMessage m, string kind, JsonObject body)
		{
			GraphMessage x = NewMessage();
			x.ConversationId = m.ConversationId;
			x.Subject = (kind == "forward" ? "FW: " : "RE: ") + m.Subject;
			if (kind == "forward")
			{
				x.Attachments = m.Attachments.Select(a => a.Copy()).ToList();
			}
			else
			{
				GraphAddress author = m.From ?? m.Sender;
				x.To = m.ReplyTo.Count > 0 ? new List<GraphAddress>(m.ReplyTo) : author != null ? new List<GraphAddress> { author } : new List<GraphAddress>();
				if (kind == "replyAll")
				{
					x.To.AddRange(m.To.Where(a => !SameAddress(a, Owner) && !x.To.Any(b => SameAddress(a, b))));
					x.Cc = m.Cc.Where(a => !SameAddress(a, Owner)).ToList();
				}
			}
			x.BodyContentType = "html";
			x.BodyContent = "<html><body><div>" + GraphFormat.Html(Text(body["comment"])) + "</div><hr><div><b>From:</b> " + GraphFormat.Html(m.From == null ? "" : m.From.ToString())
				+ "<br><b>Sent:</b> " + Date(m.Sent ?? m.Created) + "<br><b>To:</b> " + GraphFormat.Html(string.Join("; ", m.To)) + "<br><b>Subject:</b> " + GraphFormat.Html(m.Subject)
				+ "</div>" + GraphFormat.BodyHtml(m) + "</body></html>";
			JsonObject message = body["message"] as JsonObject;
			if (message != null) Apply(x, message, false);
			if (body["toRecipients"] is JsonArray) x.To = Addresses(body["toRecipients"]);
			return x;
		}

		// ---- attachments ----

		StubResponse AttachmentRoute(StubRequest r, string method, string[] s, int k, GraphMessage m, Query q)
		{
			bool expand = (q.Get("$expand") ?? "").IndexOf("item", StringComparison.OrdinalIgnoreCase) >= 0;
			if (s.Length == k)
			{
				if (method == "GET") return Json(200, new JsonObject { ["value"] = new JsonArray(m.Attachments.Select(a => (JsonNode)AttachmentJson(a, expand, Select(q))).ToArray()) });
				if (method != "POST") return NotAllowed();
				GraphAttachment added = ParseAttachment(Body(r));
				m.Attachments.Add(added);
				Touch(m);
				return Json(201, AttachmentJson(added, true, null));
			}
			if (s[k] == "createUploadSession" && s.Length == k + 1) return method == "POST" ? CreateUpload(r, m) : NotAllowed();
			GraphAttachment a = m.Attachments.Find(x => x.Id == s[k]);
			if (a == null) throw NotFound();
			if (s.Length == k + 1)
			{
				if (method == "GET") return Json(200, AttachmentJson(a, expand, Select(q)));
				if (method != "DELETE") return NotAllowed();
				m.Attachments.Remove(a);
				Touch(m);
				return Empty(204);
			}
			throw BadSegment(s[k + 1]);
		}

		StubResponse CreateUpload(StubRequest r, GraphMessage m)
		{
			JsonObject item = Body(r)["AttachmentItem"] as JsonObject;
			if (item == null) throw new GraphError(400, "ErrorInvalidRequest", "The AttachmentItem is required.");
			UploadSession u = new UploadSession { Message = m, Size = (long)Number(item["size"]) };
			u.Attachment = new GraphAttachment { Id = NewId("AAMkAtt"), Name = Text(item["name"]), ContentType = Text(item["contentType"]), ContentId = Text(item["contentId"]), IsInline = Bool(item["isInline"]) };
			if (u.Attachment.ContentType.Length == 0) u.Attachment.ContentType = "application/octet-stream";
			string id = Guid.NewGuid().ToString("N");
			uploads[id] = u;
			return Json(201, new JsonObject
			{
				["@odata.context"] = "https://" + r.Host + "/v1.0/$metadata#microsoft.graph.uploadSession",
				["uploadUrl"] = "https://" + r.Host + "/uploadSessions/" + id,
				["expirationDateTime"] = Date(DateTimeOffset.UtcNow.AddHours(1)),
				["nextExpectedRanges"] = new JsonArray((JsonNode)"0-")
			});
		}

		StubResponse Upload(StubRequest r, string method, string id)
		{
			UploadSession u;
			if (!uploads.TryGetValue(id, out u)) return Error(404, "ErrorItemNotFound", "The upload session was not found.");
			if (method != "PUT") return NotAllowed();
			string range;
			r.Headers.TryGetValue("Content-Range", out range);
			Match match = Regex.Match(range ?? "", @"^\s*bytes\s+(\d+)-(\d+)/(\d+)\s*$");
			if (!match.Success || long.Parse(match.Groups[1].Value) != u.Data.Length || long.Parse(match.Groups[2].Value) - long.Parse(match.Groups[1].Value) + 1 != r.Body.Length || long.Parse(match.Groups[3].Value) != u.Size)
				return Error(416, "InvalidRange", "The Content-Range header '" + range + "' does not match the next expected range " + u.Data.Length + "-.");
			u.Data.Write(r.Body, 0, r.Body.Length);
			if (u.Data.Length < u.Size)
			{
				return Json(200, new JsonObject { ["expirationDateTime"] = Date(DateTimeOffset.UtcNow.AddHours(1)), ["nextExpectedRanges"] = new JsonArray((JsonNode)(u.Data.Length.ToString(CultureInfo.InvariantCulture) + "-")) });
			}
			uploads.Remove(id);
			u.Attachment.Content = u.Data.ToArray();
			u.Message.Attachments.Add(u.Attachment);
			Touch(u.Message);
			// As on Graph, the last chunk gets 201 with no body; the new attachment is named by the Location header.
			StubResponse done = Empty(201);
			done.Headers["Location"] = "https://" + r.Host + "/v1.0/Users('" + Owner.Address + "')/Messages('" + u.Message.Id + "')/Attachments('" + u.Attachment.Id + "')";
			return done;
		}

		GraphAttachment ParseAttachment(JsonObject a)
		{
			string type = Text(a["@odata.type"]);
			GraphAttachment att = new GraphAttachment { Id = NewId("AAMkAtt"), Name = Text(a["name"]), IsInline = Bool(a["isInline"]), ContentId = Text(a["contentId"]) };
			if (type.IndexOf("itemAttachment", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				JsonObject item = a["item"] as JsonObject;
				if (item == null) throw new GraphError(400, "ErrorInvalidRequest", "An item attachment needs an item.");
				att.IsItem = true;
				att.Item = NewMessage();
				Apply(att.Item, item, true);
				if (att.Name.Length == 0) att.Name = att.Item.Subject;
			}
			else if (type.Length == 0 || type.IndexOf("fileAttachment", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				att.ContentType = Text(a["contentType"]);
				if (att.ContentType.Length == 0) att.ContentType = "application/octet-stream";
				att.Content = Convert.FromBase64String(Text(a["contentBytes"]));
			}
			else throw new GraphError(400, "ErrorInvalidRequest", "The attachment type " + type + " is not supported.");
			return att;
		}

		// ---- folders ----

		StubResponse FolderRoute(StubRequest r, string method, string[] s, Query q)
		{
			if (s.Length == 1)
			{
				if (method == "GET") return ListFolders(r, FindFolder("msgfolderroot"), q);
				return method == "POST" ? CreateFolder(FindFolder("msgfolderroot"), Body(r)) : NotAllowed();
			}
			if (s.Length == 2 && s[1] == "delta") return method == "GET" ? FolderDelta(r, q) : NotAllowed();
			GraphFolder f = FindFolder(s[1]);
			if (s.Length == 2)
			{
				if (method == "GET") return Json(200, FolderJson(f, false));
				if (method == "PATCH")
				{
					string name = Text(Body(r)["displayName"]);
					if (name.Length > 0 && !name.Equals(f.DisplayName, StringComparison.OrdinalIgnoreCase)) CheckFreeName(f.ParentFolderId, name);
					if (name.Length > 0) f.DisplayName = name;
					TouchFolder(f.Id);
					return Json(200, FolderJson(f, false));
				}
				if (method != "DELETE") return NotAllowed();
				if (f.WellKnownName.Length > 0) throw new GraphError(403, "ErrorDeleteDistinguishedFolder", "Distinguished folders cannot be deleted.");
				foreach (GraphFolder gone in Subtree(f))
				{
					foreach (GraphMessage m in Messages.Where(x => x.FolderId == gone.Id).ToList()) Remove(m);
					Folders.Remove(gone);
					removals.Add(new Removal { ParentId = gone.ParentFolderId, Id = gone.Id, IsFolder = true, Version = ++changeNumber });
				}
				TouchFolder(f.ParentFolderId);
				return Empty(204);
			}
			switch (s[2])
			{
				case "childFolders":
					if (s.Length > 3) return FolderRoute(r, method, new[] { "mailFolders" }.Concat(s.Skip(3)).ToArray(), q);
					if (method == "GET") return ListFolders(r, f, q);
					return method == "POST" ? CreateFolder(f, Body(r)) : NotAllowed();
				case "messages":
					return MessageRoute(r, method, s, 2, f, q);
				case "copy":
				case "move":
					if (s.Length != 3) throw BadSegment(s[3]);
					if (method != "POST") return NotAllowed();
					GraphFolder dest = Destination(Body(r));
					if (Subtree(f).Contains(dest)) throw new GraphError(400, "ErrorMoveCopyFailed", "A folder cannot be moved or copied into itself or one of its subfolders.");
					if (s[2] == "copy") return Json(201, FolderJson(CopyFolder(f, dest), false));
					if (f.WellKnownName.Length > 0) throw new GraphError(403, "ErrorMoveDistinguishedFolder", "Distinguished folders cannot be moved.");
					TouchFolder(f.ParentFolderId);
					f.ParentFolderId = dest.Id;
					TouchFolder(f.Id);
					TouchFolder(dest.Id);
					return Json(201, FolderJson(f, false));
			}
			throw BadSegment(s[2]);
		}

		StubResponse ListFolders(StubRequest r, GraphFolder parent, Query q)
		{
			bool expand = (q.Get("$expand") ?? "").IndexOf("childFolders", StringComparison.OrdinalIgnoreCase) >= 0;
			return Page(r, q, Folders.Where(f => f.ParentFolderId == parent.Id).Select(f => (JsonNode)FolderJson(f, expand)).ToList());
		}

		StubResponse CreateFolder(GraphFolder parent, JsonObject body)
		{
			string name = Text(body["displayName"]);
			if (name.Length == 0) throw new GraphError(400, "ErrorInvalidRequest", "The folder needs a displayName.");
			CheckFreeName(parent.Id, name);
			GraphFolder f = AddFolder(name, parent.Id, "");
			TouchFolder(parent.Id);
			return Json(201, FolderJson(f, false));
		}

		GraphFolder CopyFolder(GraphFolder f, GraphFolder dest)
		{
			GraphFolder copy = AddFolder(f.DisplayName, dest.Id, "");
			TouchFolder(dest.Id);
			foreach (GraphMessage m in Messages.Where(x => x.FolderId == f.Id).ToList())
			{
				GraphMessage c = m.Clone();
				c.Id = NewId("AAMk");
				Put(c, copy);
			}
			foreach (GraphFolder child in Folders.Where(x => x.ParentFolderId == f.Id).ToList()) CopyFolder(child, copy);
			return copy;
		}

		void CheckFreeName(string parentId, string name)
		{
			if (Folders.Any(x => x.ParentFolderId == parentId && x.DisplayName.Equals(name, StringComparison.OrdinalIgnoreCase)))
				throw new GraphError(409, "ErrorFolderExists", "A folder with the specified name already exists.");
		}

		List<GraphFolder> Subtree(GraphFolder f)
		{
			List<GraphFolder> all = new List<GraphFolder> { f };
			for (int i = 0; i < all.Count; i++) all.AddRange(Folders.Where(x => x.ParentFolderId == all[i].Id));
			return all;
		}

		JsonObject FolderJson(GraphFolder f, bool expand)
		{
			List<GraphFolder> children = Folders.Where(x => x.ParentFolderId == f.Id).ToList();
			List<GraphMessage> items = Messages.Where(x => x.FolderId == f.Id).ToList();
			JsonObject o = new JsonObject
			{
				["id"] = f.Id,
				["displayName"] = f.DisplayName,
				["parentFolderId"] = f.ParentFolderId,
				["childFolderCount"] = children.Count,
				["unreadItemCount"] = items.Count(x => !x.IsRead),
				["totalItemCount"] = items.Count,
				["isHidden"] = false
			};
			if (expand) o["childFolders"] = new JsonArray(children.Select(c => (JsonNode)FolderJson(c, false)).ToArray());
			return o;
		}

		// ---- delta ----

		StubResponse MessageDelta(StubRequest r, GraphFolder f, Query q)
		{
			HashSet<string> select = Select(q);
			string bodyType = BodyPreference(r);
			return Delta(r, q,
				Messages.Where(x => x.FolderId == f.Id).Select(x => new KeyValuePair<long, JsonNode>(x.Version, MessageJson(x, select, bodyType))),
				removals.Where(x => !x.IsFolder && x.ParentId == f.Id).Select(x => new KeyValuePair<long, JsonNode>(x.Version, RemovedJson("#microsoft.graph.message", x.Id))));
		}

		StubResponse FolderDelta(StubRequest r, Query q)
		{
			return Delta(r, q,
				Folders.Where(f => f.WellKnownName != "msgfolderroot").Select(f => new KeyValuePair<long, JsonNode>(f.Version, FolderJson(f, false))),
				removals.Where(x => x.IsFolder).Select(x => new KeyValuePair<long, JsonNode>(x.Version, RemovedJson("#microsoft.graph.mailFolder", x.Id))));
		}

		// A $deltatoken is the change number the last round ended at; a $skiptoken is "from.upTo.offset" inside one round.
		StubResponse Delta(StubRequest r, Query q, IEnumerable<KeyValuePair<long, JsonNode>> current, IEnumerable<KeyValuePair<long, JsonNode>> removed)
		{
			long from = 0, upTo = changeNumber;
			int offset = 0;
			string skipToken = q.Get("$skiptoken"), deltaToken = q.Get("$deltatoken");
			try
			{
				if (skipToken != null)
				{
					string[] p = skipToken.Split('.');
					from = long.Parse(p[0], CultureInfo.InvariantCulture);
					upTo = long.Parse(p[1], CultureInfo.InvariantCulture);
					offset = int.Parse(p[2], CultureInfo.InvariantCulture);
				}
				else if (deltaToken != null) from = long.Parse(deltaToken, CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
			{
				throw new GraphError(400, "SyncStateInvalid", "The sync state token is invalid.");
			}
			List<JsonNode> changes = (from == 0 ? current : current.Concat(removed)).Where(c => c.Key > from && c.Key <= upTo).OrderBy(c => c.Key).Select(c => c.Value).ToList();
			int size = PageSizePreference(r) ?? q.Int("$top", 10);
			if (size <= 0) size = 10;
			JsonObject o = new JsonObject { ["value"] = new JsonArray(changes.Skip(offset).Take(size).ToArray()) };
			if (offset + size < changes.Count) o["@odata.nextLink"] = q.Link(r, "$skiptoken", from + "." + upTo + "." + (offset + size), "$deltatoken", "$skip");
			else o["@odata.deltaLink"] = q.Link(r, "$deltatoken", upTo.ToString(CultureInfo.InvariantCulture), "$skiptoken", "$skip");
			return Json(200, o);
		}

		static JsonObject RemovedJson(string type, string id)
		{
			return new JsonObject { ["@odata.type"] = type, ["id"] = id, ["@removed"] = new JsonObject { ["reason"] = "deleted" } };
		}

		// ---- categories ----

		StubResponse CategoryRoute(StubRequest r, string method, string[] s, Query q)
		{
			if (s.Length == 2)
			{
				if (method == "GET") return Json(200, new JsonObject { ["value"] = new JsonArray(Categories.Select(c => (JsonNode)CategoryJson(c)).ToArray()) });
				if (method != "POST") return NotAllowed();
				JsonObject body = Body(r);
				string name = Text(body["displayName"]);
				if (name.Length == 0) throw new GraphError(400, "ErrorInvalidRequest", "The category needs a displayName.");
				if (Categories.Any(c => c.DisplayName.Equals(name, StringComparison.OrdinalIgnoreCase))) throw new GraphError(409, "ErrorDuplicateCategory", "A category with the name '" + name + "' already exists.");
				GraphCategory created = new GraphCategory { Id = Guid.NewGuid().ToString(), DisplayName = name, Color = Text(body["color"]) };
				if (created.Color.Length == 0) created.Color = "none";
				Categories.Add(created);
				return Json(201, CategoryJson(created));
			}
			GraphCategory c0 = Categories.Find(c => c.Id == s[2]);
			if (c0 == null) throw NotFound();
			if (s.Length > 3) throw BadSegment(s[3]);
			if (method == "GET") return Json(200, CategoryJson(c0));
			if (method == "PATCH")
			{
				string color = Text(Body(r)["color"]);
				if (color.Length > 0) c0.Color = color;
				return Json(200, CategoryJson(c0));
			}
			if (method != "DELETE") return NotAllowed();
			Categories.Remove(c0);
			return Empty(204);
		}

		static JsonObject CategoryJson(GraphCategory c)
		{
			return new JsonObject { ["id"] = c.Id, ["displayName"] = c.DisplayName, ["color"] = c.Color };
		}

		// ---- state changes ----

		GraphFolder AddFolder(string name, string parentId, string wellKnown)
		{
			GraphFolder f = new GraphFolder { Id = NewId("AQMk"), DisplayName = name, ParentFolderId = parentId, WellKnownName = wellKnown, Version = ++changeNumber };
			Folders.Add(f);
			return f;
		}

		GraphMessage NewMessage()
		{
			byte[] index = new byte[22];
			new Random().NextBytes(index);
			return new GraphMessage
			{
				Id = NewId("AAMk"),
				ConversationId = NewId("AAQk"),
				ConversationIndex = Convert.ToBase64String(index),
				InternetMessageId = "<" + Guid.NewGuid().ToString("N") + "@standin.example>",
				Received = DateTimeOffset.UtcNow,
				ChangeKey = NewId("CQAAAB").Substring(0, 22)
			};
		}

		void Put(GraphMessage x, GraphFolder f)
		{
			x.FolderId = f.Id;
			x.Order = ++order;
			if (!Messages.Contains(x)) Messages.Add(x);
			Touch(x);
		}

		void Touch(GraphMessage x)
		{
			x.Version = ++changeNumber;
			x.LastModified = DateTimeOffset.UtcNow;
			x.ChangeKey = NewId("CQAAAB").Substring(0, 22);
			TouchFolder(x.FolderId);
		}

		void TouchFolder(string id)
		{
			GraphFolder f = Folders.Find(x => x.Id == id);
			if (f != null) f.Version = ++changeNumber;
		}

		// Graph gives a moved message a new id; the old id shows as removed in the old folder's delta.
		void Move(GraphMessage x, GraphFolder dest)
		{
			removals.Add(new Removal { ParentId = x.FolderId, Id = x.Id, Version = ++changeNumber });
			TouchFolder(x.FolderId);
			x.Id = NewId("AAMk");
			x.FolderId = dest.Id;
			Touch(x);
		}

		void Remove(GraphMessage x)
		{
			Messages.Remove(x);
			removals.Add(new Removal { ParentId = x.FolderId, Id = x.Id, Version = ++changeNumber });
			TouchFolder(x.FolderId);
		}

		// ---- JSON in ----

		void Apply(GraphMessage x, JsonObject o, bool item)
		{
			foreach (KeyValuePair<string, JsonNode> p in o)
			{
				JsonNode v = p.Value;
				switch (p.Key)
				{
					case "subject": x.Subject = Text(v); break;
					case "importance": x.Importance = Text(v).Length > 0 ? Text(v).ToLowerInvariant() : "normal"; break;
					case "body":
						JsonObject b = v as JsonObject;
						if (b != null)
						{
							x.BodyContent = Text(b["content"]);
							x.BodyContentType = Text(b["contentType"]).Equals("html", StringComparison.OrdinalIgnoreCase) ? "html" : "text";
						}
						break;
					case "from": x.From = Address(v); break;
					case "sender": x.Sender = Address(v); break;
					case "toRecipients": x.To = Addresses(v); break;
					case "ccRecipients": x.Cc = Addresses(v); break;
					case "bccRecipients": x.Bcc = Addresses(v); break;
					case "replyTo": x.ReplyTo = Addresses(v); break;
					case "isRead": x.IsRead = Bool(v); break;
					case "isDeliveryReceiptRequested": x.IsDeliveryReceiptRequested = Bool(v); break;
					case "isReadReceiptRequested": x.IsReadReceiptRequested = Bool(v); break;
					case "inferenceClassification": if (Text(v).Length > 0) x.InferenceClassification = Text(v); break;
					case "categories": x.Categories = v is JsonArray ? ((JsonArray)v).Select(Text).Where(c => c.Length > 0).ToList() : new List<string>(); break;
					case "flag":
						string status = v is JsonObject ? Text(((JsonObject)v)["flagStatus"]) : "";
						x.FlagStatus = status.Length > 0 ? status : "notFlagged";
						break;
					case "internetMessageHeaders":
						x.Headers = v is JsonArray ? ((JsonArray)v).OfType<JsonObject>().Select(h => new KeyValuePair<string, string>(Text(h["name"]), Text(h["value"]))).ToList() : new List<KeyValuePair<string, string>>();
						break;
					case "attachments":
						if (v is JsonArray) foreach (JsonObject a in ((JsonArray)v).OfType<JsonObject>()) x.Attachments.Add(ParseAttachment(a));
						break;
					// The fields below are read-only on Graph; an item attachment keeps them from the message it copies.
					case "isDraft": if (item) x.IsDraft = Bool(v); break;
					case "internetMessageId": if (item && Text(v).Length > 0) x.InternetMessageId = Text(v); break;
					case "conversationId": if (item && Text(v).Length > 0) x.ConversationId = Text(v); break;
					case "createdDateTime": if (item && Text(v).Length > 0) x.Created = DateTimeOffset.Parse(Text(v), CultureInfo.InvariantCulture); break;
					case "receivedDateTime": if (item && Text(v).Length > 0) x.Received = DateTimeOffset.Parse(Text(v), CultureInfo.InvariantCulture); break;
					case "sentDateTime": if (item && Text(v).Length > 0) x.Sent = DateTimeOffset.Parse(Text(v), CultureInfo.InvariantCulture); break;
				}
			}
		}

		static JsonObject Body(StubRequest r)
		{
			if (r.Body.Length == 0) return new JsonObject();
			JsonObject o = JsonNode.Parse(r.Text) as JsonObject;
			if (o == null) throw new GraphError(400, "BadRequest", "The request body must be a JSON object.");
			return o;
		}

		static string Text(JsonNode v)
		{
			if (v == null) return "";
			if (v is JsonValue && v.GetValueKind() == JsonValueKind.String) return v.GetValue<string>();
			return v.ToJsonString();
		}

		static bool Bool(JsonNode v)
		{
			if (v == null) return false;
			if (v.GetValueKind() == JsonValueKind.True) return true;
			if (v.GetValueKind() == JsonValueKind.False) return false;
			return bool.Parse(Text(v));
		}

		static double Number(JsonNode v)
		{
			return double.Parse(Text(v), CultureInfo.InvariantCulture);
		}

		static GraphAddress Address(JsonNode v)
		{
			JsonObject e = v is JsonObject ? ((JsonObject)v)["emailAddress"] as JsonObject : null;
			if (e == null) return null;
			GraphAddress a = new GraphAddress(Text(e["name"]), Text(e["address"]));
			return a.Address.Length == 0 && a.Name.Length == 0 ? null : a;
		}

		static List<GraphAddress> Addresses(JsonNode v)
		{
			return v is JsonArray ? ((JsonArray)v).Select(Address).Where(a => a != null).ToList() : new List<GraphAddress>();
		}

		static bool SameAddress(GraphAddress a, GraphAddress b)
		{
			return a != null && b != null && a.Address.Equals(b.Address, StringComparison.OrdinalIgnoreCase);
		}

		GraphMessage FindMessage(string id)
		{
			GraphMessage m = Messages.Find(x => x.Id == id);
			if (m == null) throw NotFound();
			return m;
		}

		GraphFolder FindFolder(string id)
		{
			GraphFolder f = Folder(id);
			if (f == null) throw NotFound();
			return f;
		}

		GraphFolder Destination(JsonObject body)
		{
			string id = Text(body["destinationId"]);
			if (id.Length == 0) throw new GraphError(400, "ErrorInvalidRequest", "The destinationId is required.");
			return FindFolder(id);
		}

		// ---- JSON out ----

		internal static JsonObject MessageJson(GraphMessage x, HashSet<string> select, string bodyType, string odataType = null)
		{
			JsonObject o = new JsonObject();
			if (odataType != null) o["@odata.type"] = odataType;
			o["@odata.etag"] = "W/\"" + x.ChangeKey + "\"";
			o["id"] = x.Id;
			o["createdDateTime"] = Date(x.Created);
			o["lastModifiedDateTime"] = Date(x.LastModified);
			o["changeKey"] = x.ChangeKey;
			o["categories"] = new JsonArray(x.Categories.Select(c => (JsonNode)c).ToArray());
			o["receivedDateTime"] = x.Received.HasValue ? Date(x.Received.Value) : null;
			o["sentDateTime"] = x.Sent.HasValue ? Date(x.Sent.Value) : null;
			o["hasAttachments"] = x.HasAttachments;
			o["internetMessageId"] = x.InternetMessageId;
			o["subject"] = x.Subject;
			o["bodyPreview"] = GraphFormat.Preview(x);
			o["importance"] = x.Importance;
			o["parentFolderId"] = x.FolderId;
			o["conversationId"] = x.ConversationId;
			o["conversationIndex"] = x.ConversationIndex;
			o["isDeliveryReceiptRequested"] = x.IsDeliveryReceiptRequested;
			o["isReadReceiptRequested"] = x.IsReadReceiptRequested;
			o["isRead"] = x.IsRead;
			o["isDraft"] = x.IsDraft;
			o["webLink"] = "https://outlook.office365.com/owa/?ItemID=" + Uri.EscapeDataString(x.Id) + "&exvsurl=1&viewmodel=ReadMessageItem";
			o["inferenceClassification"] = x.InferenceClassification;
			string type = x.BodyContentType, content = x.BodyContent;
			if (bodyType == "text" && type == "html") { type = "text"; content = GraphFormat.HtmlToText(content); }
			else if (bodyType == "html" && type == "text") { type = "html"; content = "<html><body>" + GraphFormat.Html(content).Replace("\n", "<br>") + "</body></html>"; }
			o["body"] = new JsonObject { ["contentType"] = type, ["content"] = content };
			o["sender"] = AddressJson(x.Sender);
			o["from"] = AddressJson(x.From);
			o["toRecipients"] = AddressesJson(x.To);
			o["ccRecipients"] = AddressesJson(x.Cc);
			o["bccRecipients"] = AddressesJson(x.Bcc);
			o["replyTo"] = AddressesJson(x.ReplyTo);
			o["flag"] = new JsonObject { ["flagStatus"] = x.FlagStatus };
			if (select != null)
			{
				// As on Graph, internetMessageHeaders come only when asked for by $select.
				if (select.Contains("internetMessageHeaders"))
					o["internetMessageHeaders"] = new JsonArray(x.Headers.Select(h => (JsonNode)new JsonObject { ["name"] = h.Key, ["value"] = h.Value }).ToArray());
				foreach (string key in o.Select(p => p.Key).ToList())
				{
					if (key != "id" && !key.StartsWith("@odata.", StringComparison.Ordinal) && !select.Contains(key)) o.Remove(key);
				}
			}
			return o;
		}

		static JsonObject AttachmentJson(GraphAttachment a, bool expand, HashSet<string> select)
		{
			JsonObject o = new JsonObject
			{
				["@odata.type"] = a.IsItem ? "#microsoft.graph.itemAttachment" : "#microsoft.graph.fileAttachment",
				["id"] = a.Id,
				["lastModifiedDateTime"] = Date(a.LastModified),
				["name"] = a.Name,
				["contentType"] = a.IsItem ? null : a.ContentType,
				["size"] = a.IsItem ? GraphFormat.MimeBytes(a.Item).Length : a.Content.Length,
				["isInline"] = a.IsInline
			};
			if (!a.IsItem)
			{
				o["contentId"] = a.ContentId.Length > 0 ? a.ContentId : null;
				o["contentLocation"] = null;
				o["contentBytes"] = Convert.ToBase64String(a.Content);
			}
			else if (expand) o["item"] = MessageJson(a.Item, null, null, "#microsoft.graph.message");
			if (select != null)
			{
				foreach (string key in o.Select(p => p.Key).ToList())
				{
					if (key != "id" && key != "@odata.type" && !select.Contains(key)) o.Remove(key);
				}
			}
			return o;
		}

		static JsonNode AddressJson(GraphAddress a)
		{
			if (a == null) return null;
			return new JsonObject { ["emailAddress"] = new JsonObject { ["name"] = a.Name, ["address"] = a.Address } };
		}

		static JsonArray AddressesJson(List<GraphAddress> list)
		{
			return new JsonArray(list.Select(AddressJson).ToArray());
		}

		internal static string Date(DateTimeOffset d)
		{
			return d.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
		}

		static HashSet<string> Select(Query q)
		{
			string s = q.Get("$select");
			if (string.IsNullOrEmpty(s)) return null;
			return new HashSet<string>(s.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0), StringComparer.OrdinalIgnoreCase);
		}

		// Prefer: outlook.body-content-type="text" (or "html") asks for the body in that form.
		static string BodyPreference(StubRequest r)
		{
			Match m = Regex.Match(PreferHeader(r), "outlook\\.body-content-type\\s*=\\s*\"?(text|html)\"?", RegexOptions.IgnoreCase);
			return m.Success ? m.Groups[1].Value.ToLowerInvariant() : null;
		}

		static int? PageSizePreference(StubRequest r)
		{
			Match m = Regex.Match(PreferHeader(r), @"odata\.maxpagesize\s*=\s*(\d+)", RegexOptions.IgnoreCase);
			return m.Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : (int?)null;
		}

		static string PreferHeader(StubRequest r)
		{
			string v;
			return r.Headers.TryGetValue("Prefer", out v) ? v : "";
		}

		StubResponse Page(StubRequest r, Query q, List<JsonNode> all)
		{
			int top = q.Int("$top", 10), skip = q.Int("$skip", 0);
			if (top <= 0) top = 10;
			JsonObject o = new JsonObject { ["value"] = new JsonArray(all.Skip(skip).Take(top).ToArray()) };
			if (skip + top < all.Count) o["@odata.nextLink"] = q.Link(r, "$skip", (skip + top).ToString(CultureInfo.InvariantCulture));
			return Json(200, o);
		}

		static StubResponse Json(int status, JsonNode node)
		{
			return StubResponse.Json(status, node.ToJsonString(StubResponse.JsonOptions));
		}

		static StubResponse Empty(int status)
		{
			return StubResponse.Bytes(status, null, new byte[0]);
		}

		static StubResponse Error(int status, string code, string message)
		{
			return Json(status, new JsonObject
			{
				["error"] = new JsonObject
				{
					["code"] = code,
					["message"] = message,
					["innerError"] = new JsonObject { ["date"] = Date(DateTimeOffset.UtcNow), ["request-id"] = Guid.NewGuid().ToString() }
				}
			});
		}

		static GraphError NotFound() { return new GraphError(404, "ErrorItemNotFound", "The specified object was not found in the store."); }
		static GraphError BadSegment(string segment) { return new GraphError(400, "BadRequest", "Resource not found for the segment '" + segment + "'."); }
		static StubResponse NotAllowed() { return Error(405, "BadRequest", "The HTTP method is not allowed on this resource."); }

		// The raw query, kept as sent so the paging links repeat it (the client checks its links for the folder id or search text).
		sealed class Query
		{
			readonly List<KeyValuePair<string, string>> raw = new List<KeyValuePair<string, string>>();

			public Query(string query)
			{
				foreach (string part in (query ?? "").Split('&'))
				{
					if (part.Length == 0) continue;
					int eq = part.IndexOf('=');
					raw.Add(eq < 0 ? new KeyValuePair<string, string>(part, "") : new KeyValuePair<string, string>(part.Substring(0, eq), part.Substring(eq + 1)));
				}
			}

			public string Get(string name)
			{
				foreach (KeyValuePair<string, string> p in raw)
				{
					if (WebUtility.UrlDecode(p.Key) == name) return WebUtility.UrlDecode(p.Value);
				}
				return null;
			}

			public int Int(string name, int fallback)
			{
				int n;
				return int.TryParse(Get(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : fallback;
			}

			public string Link(StubRequest r, string name, string value, params string[] drop)
			{
				List<string> parts = raw.Where(p => WebUtility.UrlDecode(p.Key) != name && !drop.Contains(WebUtility.UrlDecode(p.Key))).Select(p => p.Key + "=" + p.Value).ToList();
				parts.Add(name + "=" + Uri.EscapeDataString(value));
				return "https://" + r.Host + r.Path + "?" + string.Join("&", parts);
			}
		}
	}
}
