// Stand-in for the remote Gmail REST API (gmail.googleapis.com/gmail/v1/users/{user}/...), kept in memory.
// Used by the tests and the example only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using MimeKit;

namespace StandIn
{
	public sealed class GmailLabel
	{
		public string Id;
		public string Name;
		public string Type;     // "system" or "user"
	}

	public sealed class GmailMessage
	{
		public string Id;
		public string ThreadId;
		public List<string> LabelIds = new List<string>();
		public byte[] Raw;      // the whole RFC 822 message as stored
		public long InternalDate;
		public long HistoryId;

		/// <summary>Raw parsed with MimeKit (a new object on each read).</summary>
		public MimeMessage Mime
		{
			get { return MimeMessage.Load(new MemoryStream(Raw)); }
		}
	}

	public sealed class GmailDraft
	{
		public string Id;       // starts with "r", as the client tells drafts from messages by it
		public GmailMessage Message;
	}

	/// <summary>
	/// The Gmail endpoints the Gmail component calls: profile, labels, messages (list/search, get in
	/// full/metadata/minimal/raw, attachments, send, import, insert, trash, untrash, modify, delete,
	/// batchDelete), drafts (list, get, create, send, delete) and threads (get). Every request needs
	/// a bearer token from the TokenStore.
	/// </summary>
	public sealed class GmailService : IStubService
	{
		private const string Prefix = "/gmail/v1/users/";
		private static readonly string[] SystemLabels = { "INBOX", "SENT", "DRAFT", "TRASH", "SPAM", "UNREAD" };
		private static readonly string[] Delivered = { "INBOX", "UNREAD" };

		private readonly TokenStore tokens;
		private long nextMessageId = 0x18f0000000000001;
		private int nextDraftId = 1;
		private int nextLabelId = 1;
		private long history = 1000;

		public string EmailAddress = "me@example.com";
		public readonly List<GmailMessage> Messages = new List<GmailMessage>();
		public readonly List<GmailDraft> Drafts = new List<GmailDraft>();
		public readonly List<GmailLabel> Labels = new List<GmailLabel>();

		public GmailService(TokenStore tokens)
		{
			this.tokens = tokens;
			foreach (string name in SystemLabels)
				Labels.Add(new GmailLabel { Id = name, Name = name, Type = "system" });
		}

		/// <summary>Puts a message into the mailbox as if delivered (labels INBOX and UNREAD unless given).</summary>
		public GmailMessage AddMessage(string mime, params string[] labelIds)
		{
			return Store(Encoding.UTF8.GetBytes(mime), labelIds.Length > 0 ? labelIds : Delivered);
		}

		public GmailLabel AddLabel(string name)
		{
			GmailLabel label = new GmailLabel { Id = "Label_" + nextLabelId++, Name = name, Type = "user" };
			Labels.Add(label);
			return label;
		}

		public bool Handles(string host)
		{
			return host == "gmail.googleapis.com" || host == "www.googleapis.com";
		}

		public StubResponse Handle(StubRequest r)
		{
			if (!tokens.Authorized(r))
			{
				StubResponse denied = Error(401, "UNAUTHENTICATED", "Request is missing required authentication credential.");
				denied.Headers["WWW-Authenticate"] = "Bearer realm=\"https://accounts.google.com/\"";
				return denied;
			}
			if (!r.Path.StartsWith(Prefix, StringComparison.Ordinal))
				return NotFound();

			string[] s = r.Path.Substring(Prefix.Length).Split('/').Select(Uri.UnescapeDataString).ToArray();
			int n = s.Length;
			string method = r.Method;
			string format = (r.QueryValue("format") ?? "full").ToLowerInvariant();
			JsonNode body;
			try
			{
				body = r.Body.Length > 0 ? JsonNode.Parse(r.Text) : null;
			}
			catch (Exception ex)
			{
				return Error(400, "INVALID_ARGUMENT", "Invalid JSON payload received. " + ex.Message);
			}

			if (n == 2 && s[1] == "profile" && method == "GET")
				return Ok(new JsonObject { ["emailAddress"] = EmailAddress, ["messagesTotal"] = Messages.Count, ["threadsTotal"] = Messages.Select(m => m.ThreadId).Distinct().Count(), ["historyId"] = history.ToString() });

			if (n == 2 && s[1] == "labels" && method == "GET")
				return Ok(new JsonObject { ["labels"] = new JsonArray(Labels.Select(l => (JsonNode)LabelJson(l)).ToArray()) });
			if (n == 2 && s[1] == "labels" && method == "POST")
			{
				string name = Str(body, "name");
				if (string.IsNullOrEmpty(name))
					return Error(400, "INVALID_ARGUMENT", "Invalid label name");
				if (Labels.Any(l => l.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
					return Error(409, "ALREADY_EXISTS", "Label name exists or conflicts");
				return Ok(LabelJson(AddLabel(name)));
			}

			if (n >= 2 && s[1] == "messages")
				return HandleMessages(r, s, body, format);
			if (n >= 2 && s[1] == "drafts")
				return HandleDrafts(r, s, body, format);

			if (n == 3 && s[1] == "threads" && method == "GET")
			{
				List<GmailMessage> thread = Messages.Where(m => m.ThreadId == s[2]).ToList();
				if (thread.Count == 0)
					return NotFound();
				return Ok(new JsonObject { ["id"] = s[2], ["historyId"] = thread.Max(m => m.HistoryId).ToString(), ["messages"] = new JsonArray(thread.Select(m => (JsonNode)Resource(m, format)).ToArray()) });
			}
			return NotFound();
		}

		private StubResponse HandleMessages(StubRequest r, string[] s, JsonNode body, string format)
		{
			int n = s.Length;
			string method = r.Method;
			if (n == 2 && method == "GET")
			{
				string q = r.QueryValue("q") ?? "";
				bool spamTrash = string.Equals(r.QueryValue("includeSpamTrash"), "true", StringComparison.OrdinalIgnoreCase) || Regex.IsMatch(q, @"\bin:(trash|spam|anywhere)\b", RegexOptions.IgnoreCase);
				List<string> labelIds = StubRequest.ParseForm(r.Query).Where(p => p.Key == "labelIds").Select(p => p.Value).ToList();
				List<GmailMessage> found = Messages.AsEnumerable().Reverse()
					.Where(m => spamTrash || !(m.LabelIds.Contains("TRASH") || m.LabelIds.Contains("SPAM")))
					.Where(m => labelIds.All(m.LabelIds.Contains) && Matches(m, q)).ToList();
				string next;
				List<GmailMessage> page = Page(found, r, out next);
				JsonObject answer = new JsonObject();
				if (page.Count > 0)
					answer["messages"] = new JsonArray(page.Select(m => (JsonNode)new JsonObject { ["id"] = m.Id, ["threadId"] = m.ThreadId }).ToArray());
				if (next != null)
					answer["nextPageToken"] = next;
				answer["resultSizeEstimate"] = found.Count;
				return Ok(answer);
			}

			if (method == "POST" && (n == 2 || (n == 3 && (s[2] == "send" || s[2] == "import"))))
			{
				byte[] raw = Raw(body);
				if (raw == null)
					return MissingRaw();
				string[] labels = n == 3 && s[2] == "send" ? new[] { "SENT" } : Strings(body, "labelIds") ?? Delivered;
				return Ok(Resource(Store(raw, labels), "minimal"));
			}

			if (n == 3 && s[2] == "batchDelete" && method == "POST")
			{
				foreach (string id in Strings(body, "ids") ?? new string[0])
				{
					GmailMessage gone = Find(id);
					if (gone != null)
						Remove(gone);
				}
				return NoContent();
			}

			GmailMessage message = n >= 3 ? Find(s[2]) : null;
			if (message == null)
				return NotFound();

			if (n == 3 && method == "GET")
				return Ok(Resource(message, format));
			if (n == 3 && method == "DELETE")
			{
				Remove(message);
				return NoContent();
			}
			if (n == 4 && method == "POST" && (s[3] == "trash" || s[3] == "untrash" || s[3] == "modify"))
			{
				string[] add = s[3] == "trash" ? new[] { "TRASH" } : s[3] == "modify" ? Strings(body, "addLabelIds") ?? new string[0] : new string[0];
				string[] remove = s[3] == "untrash" ? new[] { "TRASH" } : s[3] == "modify" ? Strings(body, "removeLabelIds") ?? new string[0] : new string[0];
				foreach (string id in add.Concat(remove))
				{
					if (!Labels.Any(l => l.Id == id))
						return Error(400, "INVALID_ARGUMENT", "Invalid label: " + id);
				}
				message.LabelIds.RemoveAll(remove.Contains);
				foreach (string id in add)
				{
					if (!message.LabelIds.Contains(id))
						message.LabelIds.Add(id);
				}
				message.HistoryId = ++history;
				return Ok(Resource(message, "minimal"));
			}
			if (n == 5 && s[3] == "attachments" && method == "GET")
			{
				MimeEntity part = FindAttachment(message.Mime.Body, "", s[4]);
				if (part == null)
					return Error(400, "INVALID_ARGUMENT", "Invalid attachment token");
				byte[] content = Content(part);
				return Ok(new JsonObject { ["attachmentId"] = s[4], ["size"] = content.Length, ["data"] = ToBase64Url(content) });
			}
			return NotFound();
		}

		private StubResponse HandleDrafts(StubRequest r, string[] s, JsonNode body, string format)
		{
			int n = s.Length;
			string method = r.Method;
			if (n == 2 && method == "GET")
			{
				string q = r.QueryValue("q") ?? "";
				List<GmailDraft> found = Drafts.AsEnumerable().Reverse().Where(d => Matches(d.Message, q)).ToList();
				string next;
				List<GmailDraft> page = Page(found, r, out next);
				JsonObject answer = new JsonObject();
				if (page.Count > 0)
					answer["drafts"] = new JsonArray(page.Select(d => (JsonNode)DraftJson(d, null)).ToArray());
				if (next != null)
					answer["nextPageToken"] = next;
				answer["resultSizeEstimate"] = found.Count;
				return Ok(answer);
			}

			if (n == 2 && method == "POST")
			{
				byte[] raw = Raw(body == null ? null : body["message"]);
				if (raw == null)
					return MissingRaw();
				GmailDraft created = new GmailDraft { Id = "r" + nextDraftId++, Message = Store(raw, new[] { "DRAFT" }) };
				Drafts.Add(created);
				return Ok(DraftJson(created, "minimal"));
			}

			if (n == 3 && s[2] == "send" && method == "POST")
			{
				string id = Str(body, "id");
				if (string.IsNullOrEmpty(id))
					return Error(400, "INVALID_ARGUMENT", "Missing draft ID");
				GmailDraft sent = Drafts.FirstOrDefault(d => d.Id == id);
				if (sent == null)
					return NotFound();
				Drafts.Remove(sent);
				sent.Message.LabelIds.Remove("DRAFT");
				sent.Message.LabelIds.Add("SENT");
				sent.Message.HistoryId = ++history;
				return Ok(Resource(sent.Message, "minimal"));
			}

			GmailDraft draft = n == 3 ? Drafts.FirstOrDefault(d => d.Id == s[2]) : null;
			if (draft == null)
				return NotFound();
			if (method == "GET")
				return Ok(DraftJson(draft, format));
			if (method == "DELETE")
			{
				Remove(draft.Message);
				return NoContent();
			}
			return NotFound();
		}

		private GmailMessage Store(byte[] raw, IEnumerable<string> labelIds)
		{
			GmailMessage message = new GmailMessage();
			message.Id = (nextMessageId++).ToString("x16");
			message.Raw = raw;
			message.LabelIds.AddRange(labelIds);
			message.InternalDate = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			message.HistoryId = ++history;

			// A reply joins the thread of the message it names in In-Reply-To or References.
			MimeMessage mime = message.Mime;
			List<string> refs = mime.References.ToList();
			if (!string.IsNullOrEmpty(mime.InReplyTo))
				refs.Add(mime.InReplyTo);
			GmailMessage parent = refs.Count == 0 ? null : Messages.FirstOrDefault(m => refs.Contains(m.Mime.MessageId));
			message.ThreadId = parent != null ? parent.ThreadId : message.Id;
			Messages.Add(message);
			return message;
		}

		private GmailMessage Find(string id)
		{
			return Messages.FirstOrDefault(m => m.Id == id);
		}

		private void Remove(GmailMessage message)
		{
			Messages.Remove(message);
			Drafts.RemoveAll(d => d.Message == message);
		}

		private static List<T> Page<T>(List<T> all, StubRequest r, out string next)
		{
			int size;
			if (!int.TryParse(r.QueryValue("maxResults"), out size) || size <= 0)
				size = 100;
			int start;
			int.TryParse(r.QueryValue("pageToken"), out start);
			start = Math.Max(0, Math.Min(start, all.Count));
			next = start + size < all.Count ? (start + size).ToString() : null;
			return all.Skip(start).Take(size).ToList();
		}

		/// <summary>
		/// A small part of Gmail's search syntax: from:, to:, cc:, subject:, label:, in:, is:unread/read,
		/// has:attachment, rfc822msgid:, "-" to negate, and plain words (all terms must match).
		/// </summary>
		private bool Matches(GmailMessage message, string q)
		{
			if (string.IsNullOrWhiteSpace(q))
				return true;

			MimeMessage mime = message.Mime;
			foreach (Match term in Regex.Matches(q, "-?(?:[A-Za-z0-9]+:)?(?:\"[^\"]*\"|\\S+)"))
			{
				string token = term.Value;
				bool negate = token.Length > 1 && token[0] == '-';
				if (negate)
					token = token.Substring(1);
				int colon = token.IndexOf(':');
				string op = colon > 0 ? token.Substring(0, colon).ToLowerInvariant() : "";
				string value = (colon > 0 ? token.Substring(colon + 1) : token).Trim('"');
				bool hit;
				switch (op)
				{
					case "from": hit = Has(mime.From.ToString(), value); break;
					case "to": hit = Has(mime.To + " " + mime.Cc + " " + mime.Bcc, value); break;
					case "cc": hit = Has(mime.Cc.ToString(), value); break;
					case "subject": hit = Has(mime.Subject, value); break;
					case "label": hit = HasLabel(message, value); break;
					case "in": hit = value.Equals("anywhere", StringComparison.OrdinalIgnoreCase) || HasLabel(message, value.Equals("drafts", StringComparison.OrdinalIgnoreCase) ? "DRAFT" : value); break;
					case "is": hit = value.Equals("read", StringComparison.OrdinalIgnoreCase) ? !HasLabel(message, "UNREAD") : HasLabel(message, value); break;
					case "has": hit = value.Equals("attachment", StringComparison.OrdinalIgnoreCase) && mime.Attachments.Any(); break;
					case "rfc822msgid": hit = mime.MessageId == value.Trim('<', '>'); break;
					default:
						value = token.Trim('"');
						hit = Has(mime.Subject + " " + mime.From + " " + mime.To + " " + mime.Cc + " " + (mime.TextBody ?? mime.HtmlBody), value);
						break;
				}
				if (hit == negate)
					return false;
			}
			return true;
		}

		private static bool Has(string text, string value)
		{
			return text != null && text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private bool HasLabel(GmailMessage message, string nameOrId)
		{
			GmailLabel label = Labels.FirstOrDefault(l => l.Id.Equals(nameOrId, StringComparison.OrdinalIgnoreCase) || l.Name.Equals(nameOrId, StringComparison.OrdinalIgnoreCase));
			return label != null && message.LabelIds.Contains(label.Id);
		}

		/// <summary>The message resource in the given format: minimal, metadata, full or raw.</summary>
		private static JsonObject Resource(GmailMessage message, string format)
		{
			MimeMessage mime = message.Mime;
			JsonObject resource = new JsonObject();
			resource["id"] = message.Id;
			resource["threadId"] = message.ThreadId;
			resource["labelIds"] = new JsonArray(message.LabelIds.Select(l => (JsonNode)l).ToArray());
			resource["snippet"] = Snippet(mime);
			if (format == "raw")
				resource["raw"] = ToBase64Url(message.Raw);
			else if (format != "minimal")
				resource["payload"] = Part(mime.Body, "", HeaderList.Load(new MemoryStream(message.Raw)), format == "metadata");
			resource["sizeEstimate"] = message.Raw.Length;
			resource["historyId"] = message.HistoryId.ToString();
			resource["internalDate"] = message.InternalDate.ToString();
			return resource;
		}

		/// <summary>
		/// A MIME part as Gmail shows it: partId ("" for the top, then "0", "1", "1.0", ...), mimeType,
		/// filename, headers as {name, value}, and body {size, data} or, for a part with a file name,
		/// {size, attachmentId}; a multipart has body {size: 0} and its children in parts.
		/// </summary>
		private static JsonObject Part(MimeEntity entity, string partId, HeaderList headers, bool metadataOnly)
		{
			JsonObject part = new JsonObject();
			part["partId"] = partId;
			part["mimeType"] = entity.ContentType.MimeType.ToLowerInvariant();
			string fileName = FileName(entity);
			part["filename"] = fileName;
			part["headers"] = new JsonArray(headers.Select(h => (JsonNode)new JsonObject { ["name"] = h.Field, ["value"] = h.Value }).ToArray());
			if (metadataOnly)
				return part;

			Multipart multipart = entity as Multipart;
			if (multipart != null)
			{
				part["body"] = new JsonObject { ["size"] = 0 };
				JsonArray children = new JsonArray();
				for (int index = 0; index < multipart.Count; index++)
					children.Add(Part(multipart[index], ChildId(partId, index), multipart[index].Headers, false));
				part["parts"] = children;
				return part;
			}

			byte[] content = Content(entity);
			JsonObject body = new JsonObject { ["size"] = content.Length };
			if (fileName.Length > 0)
				body["attachmentId"] = AttachmentId(partId);
			else
				body["data"] = ToBase64Url(content);
			part["body"] = body;
			return part;
		}

		private static MimeEntity FindAttachment(MimeEntity entity, string partId, string attachmentId)
		{
			Multipart multipart = entity as Multipart;
			if (multipart == null)
				return AttachmentId(partId) == attachmentId ? entity : null;

			for (int index = 0; index < multipart.Count; index++)
			{
				MimeEntity found = FindAttachment(multipart[index], ChildId(partId, index), attachmentId);
				if (found != null)
					return found;
			}
			return null;
		}

		private static string ChildId(string partId, int index)
		{
			return partId.Length == 0 ? index.ToString() : partId + "." + index;
		}

		private static string AttachmentId(string partId)
		{
			return "att_" + partId;
		}

		private static string FileName(MimeEntity entity)
		{
			MimePart mimePart = entity as MimePart;
			string name = mimePart != null ? mimePart.FileName : entity.ContentDisposition != null ? entity.ContentDisposition.FileName : null;
			return name ?? "";
		}

		private static byte[] Content(MimeEntity entity)
		{
			MemoryStream content = new MemoryStream();
			MimePart mimePart = entity as MimePart;
			MessagePart messagePart = entity as MessagePart;
			if (mimePart != null && mimePart.Content != null)
				mimePart.Content.DecodeTo(content);
			else if (messagePart != null)
				messagePart.Message.WriteTo(content);
			return content.ToArray();
		}

		private static string Snippet(MimeMessage mime)
		{
			string text = mime.TextBody ?? Regex.Replace(mime.HtmlBody ?? "", "<[^>]*>", " ");
			text = Regex.Replace(text, "\\s+", " ").Trim();
			return text.Length > 200 ? text.Substring(0, 200) : text;
		}

		private static JsonObject DraftJson(GmailDraft draft, string format)
		{
			JsonObject message = format == null ? new JsonObject { ["id"] = draft.Message.Id, ["threadId"] = draft.Message.ThreadId } : Resource(draft.Message, format);
			return new JsonObject { ["id"] = draft.Id, ["message"] = message };
		}

		private static JsonObject LabelJson(GmailLabel label)
		{
			return new JsonObject { ["id"] = label.Id, ["name"] = label.Name, ["type"] = label.Type };
		}

		/// <summary>The "raw" field (base64url, or plain base64, padded or not) of a message object.</summary>
		private static byte[] Raw(JsonNode message)
		{
			string raw = Str(message, "raw");
			if (string.IsNullOrEmpty(raw))
				return null;

			string text = Regex.Replace(raw, "\\s+", "").Replace('-', '+').Replace('_', '/').TrimEnd('=');
			return Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
		}

		private static string ToBase64Url(byte[] data)
		{
			return Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_');
		}

		private static string Str(JsonNode node, string name)
		{
			JsonValue value = node == null ? null : node[name] as JsonValue;
			return value == null ? null : value.ToString();
		}

		private static string[] Strings(JsonNode node, string name)
		{
			JsonArray array = node == null ? null : node[name] as JsonArray;
			return array == null ? null : array.Select(item => item.ToString()).ToArray();
		}

		private static StubResponse Ok(JsonNode answer)
		{
			return StubResponse.Json(200, answer.ToJsonString(StubResponse.JsonOptions));
		}

		private static StubResponse NoContent()
		{
			return StubResponse.Bytes(204, null, new byte[0]);
		}

		private static StubResponse NotFound()
		{
			return Error(404, "NOT_FOUND", "Requested entity was not found.");
		}

		private static StubResponse MissingRaw()
		{
			return Error(400, "INVALID_ARGUMENT", "'raw' RFC822 payload message string or uploading message via /upload/* URL required");
		}

		private static StubResponse Error(int code, string status, string message)
		{
			JsonObject error = new JsonObject { ["code"] = code, ["message"] = message, ["status"] = status };
			return StubResponse.Json(code, new JsonObject { ["error"] = error }.ToJsonString(StubResponse.JsonOptions));
		}
	}
}
