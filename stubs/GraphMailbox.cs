// Stand-in for the Microsoft Graph mail API (graph.microsoft.com): the in-memory mailbox records it keeps.
// Used only by the tests and the example; it is not part of the library.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn
{
	public sealed class GraphAddress
	{
		public string Name = "";
		public string Address = "";
		public GraphAddress() { }
		public GraphAddress(string name, string address) { Name = name ?? ""; Address = address ?? ""; }
		public override string ToString() { return Name.Length > 0 ? "\"" + Name + "\" <" + Address + ">" : Address; }
	}

	public sealed class GraphFolder
	{
		public string Id = "";
		public string DisplayName = "";
		public string ParentFolderId = "";   // "" for the root (msgfolderroot)
		public string WellKnownName = "";    // inbox, drafts, sentitems, deleteditems, msgfolderroot or ""
		public long Version;                 // change number, for delta
	}

	public sealed class GraphCategory
	{
		public string Id = "";
		public string DisplayName = "";
		public string Color = "";
	}

	public sealed class GraphAttachment
	{
		public string Id = "";
		public bool IsItem;                  // #microsoft.graph.itemAttachment when true, else a file attachment
		public string Name = "";
		public string ContentType = "";
		public string ContentId = "";
		public bool IsInline;
		public byte[] Content = new byte[0]; // file attachments
		public GraphMessage Item;            // item attachments
		public DateTimeOffset LastModified = DateTimeOffset.UtcNow;

		public GraphAttachment Copy()
		{
			GraphAttachment c = (GraphAttachment)MemberwiseClone();
			c.Id = GraphService.NewId("AAMkAtt");
			c.Item = Item == null ? null : Item.Clone();
			return c;
		}
	}

	public sealed class GraphMessage
	{
		public string Id = "";
		public string FolderId = "";
		public string Subject = "";
		public string BodyContentType = "text"; // "text" or "html"
		public string BodyContent = "";
		public GraphAddress From;
		public GraphAddress Sender;
		public List<GraphAddress> To = new List<GraphAddress>();
		public List<GraphAddress> Cc = new List<GraphAddress>();
		public List<GraphAddress> Bcc = new List<GraphAddress>();
		public List<GraphAddress> ReplyTo = new List<GraphAddress>();
		public string Importance = "normal";
		public bool IsRead;
		public bool IsDraft;
		public bool IsDeliveryReceiptRequested;
		public bool IsReadReceiptRequested;
		public DateTimeOffset Created = DateTimeOffset.UtcNow;
		public DateTimeOffset LastModified = DateTimeOffset.UtcNow;
		public DateTimeOffset? Received;
		public DateTimeOffset? Sent;
		public string InternetMessageId = "";
		public string ConversationId = "";
		public string ConversationIndex = "";
		public string ChangeKey = "";
		public List<string> Categories = new List<string>();
		public string FlagStatus = "notFlagged";
		public string InferenceClassification = "focused";
		public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
		public List<GraphAttachment> Attachments = new List<GraphAttachment>();
		public long Order;                   // creation order, for a stable list order
		public long Version;                 // change number, for delta

		public bool HasAttachments { get { return Attachments.Any(a => !a.IsInline); } }

		public GraphMessage Clone()
		{
			GraphMessage c = (GraphMessage)MemberwiseClone();
			c.To = new List<GraphAddress>(To);
			c.Cc = new List<GraphAddress>(Cc);
			c.Bcc = new List<GraphAddress>(Bcc);
			c.ReplyTo = new List<GraphAddress>(ReplyTo);
			c.Categories = new List<string>(Categories);
			c.Headers = new List<KeyValuePair<string, string>>(Headers);
			c.Attachments = Attachments.Select(a => a.Copy()).ToList();
			return c;
		}
	}
}
