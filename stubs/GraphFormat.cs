// Stand-in for the Microsoft Graph mail API (graph.microsoft.com): MIME ($value, sendMail with MIME), $filter and $search.
// Used only by the tests and the example; it is not part of the library.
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
	static class GraphFormat
	{
		// ---- text ----

		public static string Html(string text) { return WebUtility.HtmlEncode(text ?? ""); }

		public static string HtmlToText(string html)
		{
			string s = Regex.Replace(html ?? "", @"<(head|style|script)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"<br\s*/?>|</p>|</div>|</tr>|<hr[^>]*>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, "<[^>]*>", "");
			return WebUtility.HtmlDecode(s).Trim();
		}

		public static string BodyHtml(GraphMessage m)
		{
			if (m.BodyContentType != "html") return Html(m.BodyContent).Replace("\n", "<br>");
			Match body = Regex.Match(m.BodyContent, @"<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			return body.Success ? body.Groups[1].Value : m.BodyContent;
		}

		static string BodyText(GraphMessage m)
		{
			return m.BodyContentType == "html" ? HtmlToText(m.BodyContent) : m.BodyContent;
		}

		public static string Preview(GraphMessage m)
		{
			string s = Regex.Replace(BodyText(m), @"\s+", " ").Trim();
			return s.Length > 255 ? s.Substring(0, 255) : s;
		}

		// ---- MIME ----

		public static byte[] MimeBytes(GraphMessage x)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				ToMime(x).WriteTo(ms);
				return ms.ToArray();
			}
		}

		public static MimeMessage ToMime(GraphMessage x)
		{
			MimeMessage m = new MimeMessage();
			AddMailbox(m.From, x.From);
			if (x.Sender != null && x.From != null && !x.Sender.Address.Equals(x.From.Address, StringComparison.OrdinalIgnoreCase)) m.Sender = Mailbox(x.Sender);
			foreach (GraphAddress a in x.To) AddMailbox(m.To, a);
			foreach (GraphAddress a in x.Cc) AddMailbox(m.Cc, a);
			foreach (GraphAddress a in x.Bcc) AddMailbox(m.Bcc, a);
			foreach (GraphAddress a in x.ReplyTo) AddMailbox(m.ReplyTo, a);
			m.Subject = x.Subject;
			m.Date = x.Sent ?? x.Created;
			if (x.InternetMessageId.Length > 0) m.MessageId = x.InternetMessageId.Trim('<', '>');
			if (x.Importance == "high") m.Importance = MessageImportance.High;
			else if (x.Importance == "low") m.Importance = MessageImportance.Low;
			if (x.IsReadReceiptRequested && x.From != null) m.Headers.Add(HeaderId.DispositionNotificationTo, x.From.Address);
			foreach (KeyValuePair<string, string> h in x.Headers) m.Headers.Add(h.Key, h.Value);
			BodyBuilder b = new BodyBuilder();
			bool html = x.BodyContentType == "html";
			if (html) b.HtmlBody = x.BodyContent; else b.TextBody = x.BodyContent;
			foreach (GraphAttachment a in x.Attachments)
			{
				string name = a.Name.Length > 0 ? a.Name : "attachment";
				if (a.IsItem)
				{
					MessagePart part = new MessagePart { Message = ToMime(a.Item) };
					part.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment) { FileName = name + ".eml" };
					b.Attachments.Add(part);
					continue;
				}
				ContentType type;
				if (!ContentType.TryParse(a.ContentType, out type)) type = new ContentType("application", "octet-stream");
				// Inline parts belong with an HTML body; with a text body they travel as plain attachments.
				MimeEntity e = a.IsInline && html ? b.LinkedResources.Add(name, a.Content, type) : b.Attachments.Add(name, a.Content, type);
				if (a.ContentId.Length > 0) e.ContentId = a.ContentId.Trim('<', '>');
			}
			m.Body = b.ToMessageBody();
			return m;
		}

		public static GraphMessage FromMime(GraphMessage x, MimeMessage m)
		{
			x.Subject = m.Subject ?? "";
			x.From = m.From.Mailboxes.Select(Address).FirstOrDefault();
			x.Sender = m.Sender != null ? Address(m.Sender) : x.From;
			x.To = m.To.Mailboxes.Select(Address).ToList();
			x.Cc = m.Cc.Mailboxes.Select(Address).ToList();
			x.Bcc = m.Bcc.Mailboxes.Select(Address).ToList();
			x.ReplyTo = m.ReplyTo.Mailboxes.Select(Address).ToList();
			if (m.Date != DateTimeOffset.MinValue) x.Sent = m.Date;
			if (!string.IsNullOrEmpty(m.MessageId)) x.InternetMessageId = "<" + m.MessageId + ">";
			x.Importance = m.Importance == MessageImportance.High ? "high" : m.Importance == MessageImportance.Low ? "low" : "normal";
			x.Headers = m.Headers.Where(h => h.Field.StartsWith("x-", StringComparison.OrdinalIgnoreCase)).Select(h => new KeyValuePair<string, string>(h.Field, h.Value)).ToList();
			if (m.HtmlBody != null)
			{
				x.BodyContentType = "html";
				x.BodyContent = m.HtmlBody;
			}
			else
			{
				x.BodyContentType = "text";
				x.BodyContent = m.TextBody ?? "";
			}
			foreach (MimeEntity e in m.BodyParts)
			{
				MessagePart mp = e as MessagePart;
				if (mp != null)
				{
					GraphMessage item = FromMime(new GraphMessage { Id = GraphService.NewId("AAMk") }, mp.Message);
					string name = mp.ContentDisposition != null && mp.ContentDisposition.FileName != null ? mp.ContentDisposition.FileName : item.Subject;
					x.Attachments.Add(new GraphAttachment { Id = GraphService.NewId("AAMkAtt"), IsItem = true, Name = name, Item = item });
					continue;
				}
				MimePart p = e as MimePart;
				if (p == null || (p is TextPart && !p.IsAttachment && p.ContentId == null)) continue;
				using (MemoryStream data = new MemoryStream())
				{
					if (p.Content != null) p.Content.DecodeTo(data);
					x.Attachments.Add(new GraphAttachment
					{
						Id = GraphService.NewId("AAMkAtt"),
						Name = p.FileName ?? "attachment",
						ContentType = p.ContentType.MimeType,
						ContentId = p.ContentId ?? "",
						IsInline = !p.IsAttachment,
						Content = data.ToArray()
					});
				}
			}
			return x;
		}

		public static GraphAddress Address(MailboxAddress a) { return new GraphAddress(a.Name, a.Address); }

		static MailboxAddress Mailbox(GraphAddress a) { return new MailboxAddress(a.Name, a.Address); }

		static void AddMailbox(InternetAddressList list, GraphAddress a)
		{
			if (a == null || a.Address.Length == 0) return;
			try { list.Add(Mailbox(a)); }
			catch (ParseException) { }
		}

		// ---- $search: words (or field:word) that must all appear; fields subject, body, from, to, cc, participants, attachment ----

		public static bool SearchMatches(GraphMessage x, string search)
		{
			string s = search.Trim();
			if (s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
			foreach (Match m in Regex.Matches(s, "(\\w+:)?(\"[^\"]*\"|\\S+)"))
			{
				string field = m.Groups[1].Value.TrimEnd(':').ToLowerInvariant();
				string term = m.Groups[2].Value.Trim('"');
				if (term.Length == 0 || (field.Length == 0 && term == "AND")) continue;
				string from = x.From == null ? "" : x.From.Name + " " + x.From.Address;
				string to = string.Join(" ", x.To.Select(a => a.Name + " " + a.Address));
				string cc = string.Join(" ", x.Cc.Concat(x.Bcc).Select(a => a.Name + " " + a.Address));
				string names = string.Join(" ", x.Attachments.Select(a => a.Name));
				string text;
				switch (field)
				{
					case "subject": text = x.Subject; break;
					case "body": text = BodyText(x); break;
					case "from": text = from; break;
					case "to": text = to; break;
					case "cc": text = cc; break;
					case "participants": text = from + " " + to + " " + cc; break;
					case "attachment": text = names; break;
					default: text = x.Subject + " " + BodyText(x) + " " + from + " " + to + " " + cc + " " + names; break;
				}
				if (text.IndexOf(term, StringComparison.OrdinalIgnoreCase) < 0) return false;
			}
			return true;
		}

		// ---- $filter: a small OData subset (eq ne gt ge lt le, and or not, parentheses, contains/startswith/endswith) ----

		public static Func<JsonObject, bool> ParseFilter(string text)
		{
			try
			{
				FilterParser p = new FilterParser(text);
				Func<JsonObject, bool> test = p.ParseOr();
				if (!p.AtEnd) return null;
				return test;
			}
			catch (FormatException) { return null; }
		}

		sealed class FilterParser
		{
			readonly List<string> tokens = new List<string>();
			int pos;

			public FilterParser(string text)
			{
				foreach (Match m in Regex.Matches(text, @"'(?:[^']|'')*'|\(|\)|,|[^\s(),']+")) tokens.Add(m.Value);
			}

			public bool AtEnd { get { return pos >= tokens.Count; } }
			string Peek() { return pos < tokens.Count ? tokens[pos] : null; }
			string Next()
			{
				if (pos >= tokens.Count) throw new FormatException("Unexpected end of filter.");
				return tokens[pos++];
			}
			void Expect(string t)
			{
				if (Next() != t) throw new FormatException("Expected " + t);
			}
			bool IsWord(string word) { return Peek() != null && Peek().Equals(word, StringComparison.OrdinalIgnoreCase); }

			public Func<JsonObject, bool> ParseOr()
			{
				Func<JsonObject, bool> left = ParseAnd();
				while (IsWord("or"))
				{
					Next();
					Func<JsonObject, bool> a = left, b = ParseAnd();
					left = c => a(c) || b(c);
				}
				return left;
			}

			Func<JsonObject, bool> ParseAnd()
			{
				Func<JsonObject, bool> left = ParseUnary();
				while (IsWord("and"))
				{
					Next();
					Func<JsonObject, bool> a = left, b = ParseUnary();
					left = c => a(c) && b(c);
				}
				return left;
			}

			Func<JsonObject, bool> ParseUnary()
			{
				if (IsWord("not"))
				{
					Next();
					Func<JsonObject, bool> inner = ParseUnary();
					return c => !inner(c);
				}
				if (Peek() == "(")
				{
					Next();
					Func<JsonObject, bool> inner = ParseOr();
					Expect(")");
					return inner;
				}
				Func<JsonObject, object> left = ParseOperand();
				string op = Peek() == null ? "" : Peek().ToLowerInvariant();
				if (op == "eq" || op == "ne" || op == "gt" || op == "ge" || op == "lt" || op == "le")
				{
					Next();
					Func<JsonObject, object> right = ParseOperand();
					return c => Compare(left(c), right(c), op);
				}
				return c => left(c) is bool && (bool)left(c);
			}

			Func<JsonObject, object> ParseOperand()
			{
				string t = Next();
				if (t.StartsWith("'", StringComparison.Ordinal))
				{
					string literal = t.Substring(1, t.Length - 2).Replace("''", "'");
					return c => literal;
				}
				if (t == "true" || t == "false")
				{
					bool flag = t == "true";
					return c => flag;
				}
				if (t == "null") return c => null;
				if (Peek() == "(")
				{
					Next();
					string name = t.ToLowerInvariant();
					List<Func<JsonObject, object>> args = new List<Func<JsonObject, object>> { ParseOperand() };
					while (Peek() == ",")
					{
						Next();
						args.Add(ParseOperand());
					}
					Expect(")");
					switch (name)
					{
						case "contains": return c => AsText(args[0](c)).IndexOf(AsText(args[1](c)), StringComparison.OrdinalIgnoreCase) >= 0;
						case "startswith": return c => AsText(args[0](c)).StartsWith(AsText(args[1](c)), StringComparison.OrdinalIgnoreCase);
						case "endswith": return c => AsText(args[0](c)).EndsWith(AsText(args[1](c)), StringComparison.OrdinalIgnoreCase);
					}
					throw new FormatException("Unknown function " + t);
				}
				double number;
				if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return c => number;
				if (char.IsDigit(t[0])) return c => t;  // a date such as 2024-01-01T00:00:00Z
				return c => Resolve(c, t);
			}
		}

		static object Resolve(JsonObject root, string path)
		{
			JsonNode node = root;
			foreach (string part in path.Split('/'))
			{
				JsonObject o = node as JsonObject;
				if (o == null) return null;
				node = o.FirstOrDefault(p => p.Key.Equals(part, StringComparison.OrdinalIgnoreCase)).Value;
			}
			if (node == null) return null;
			if (!(node is JsonValue)) return node;
			switch (node.GetValueKind())
			{
				case JsonValueKind.String: return node.GetValue<string>();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number: return node.GetValue<double>();
			}
			return null;
		}

		static string AsText(object v)
		{
			if (v == null) return "";
			if (v is bool) return (bool)v ? "true" : "false";
			if (v is double) return ((double)v).ToString(CultureInfo.InvariantCulture);
			return v.ToString();
		}

		static bool AsDate(object v, out DateTimeOffset d)
		{
			string s = v as string;
			d = default(DateTimeOffset);
			return s != null && s.Length > 0 && char.IsDigit(s[0]) && DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out d);
		}

		static bool Compare(object a, object b, string op)
		{
			int order;
			if (a == null || b == null)
			{
				if (op == "eq") return a == null && b == null;
				if (op == "ne") return !(a == null && b == null);
				return false;
			}
			DateTimeOffset da, db;
			if (a is double && b is double) order = ((double)a).CompareTo((double)b);
			else if (AsDate(a, out da) && AsDate(b, out db)) order = da.CompareTo(db);
			else order = string.Compare(AsText(a), AsText(b), StringComparison.OrdinalIgnoreCase);
			switch (op)
			{
				case "eq": return order == 0;
				case "ne": return order != 0;
				case "gt": return order > 0;
				case "ge": return order >= 0;
				case "lt": return order < 0;
				default: return order <= 0;
			}
		}
	}
}
