using System;

namespace GraphMail
{
	/// <summary>
	/// A Graph attachment as the async engine reads it: the sync record, with its stream as an
	/// async stream.
	/// </summary>
	internal class Attachment : MessageAttachment
	{
		/// <summary>
		/// An outgoing attachment of MessageAttachments under the async names: itself when it is
		/// one, else a copy of the caller's record (the public attachment type makes the sync one).
		/// </summary>
		public static Attachment From(object item)
		{
			MessageAttachment source = (MessageAttachment)item;
			if (source is Attachment) return (Attachment)source;
			MessageAttachment copy = new Attachment();
			copy.SetId(source.GetId());
			copy.SetName(source.GetName());
			copy.SetContentType(source.GetContentType());
			copy.SetContentLocation(source.GetContentLocation());
			copy.SetContentBytes(source.GetContentBytes());
			copy.SetContentId(source.GetContentId());
			copy.SetLastModifiedDateTime(source.GetLastModifiedDateTime());
			copy.SetInline(source.IsInline());
			copy.SetSize(source.GetSize());
			copy.SetODataType(source.GetODataType());
			copy.SetSourceKind(source.GetSourceKind());
			copy.SetInputStream(source.GetInputStream());
			copy.SetLocalFile(source.GetLocalFile());
			copy.SetItemMessageId(source.GetItemMessageId());
			copy.SetItemJson(source.GetItemJson());
			copy.SetItemMessage(source.GetItemMessage());
			copy.SetJson(source.GetJson());
			return (Attachment)copy;
		}

		/// <summary>
		/// The attachment's stream as an async stream.
		/// </summary>
		public AsyncAttachmentStream GetStream() { return AsyncAttachmentStream.From(GetInputStream()); }

		public AsyncMailMessage GetItem() { return (AsyncMailMessage)GetItemMessage(); }
	}

	/// <summary>
	/// A Graph message as the async engine reads it: the sync record.
	/// </summary>
	internal class AsyncMailMessage : MailMessage
	{
	}
}
