using System;

namespace GraphMail
{
	/// <summary>
	/// A Graph attachment as the async engine reads it: the sync record, with its stream as an
	/// async stream.
	/// </summary>
	internal class Attachment : MailAttachment2
	{
		/// <summary>
		/// An outgoing attachment of MessageAttachments under the async names: itself when it is
		/// one, else a copy of the caller's record (the public attachment type makes the sync one).
		/// </summary>
		public static Attachment From(object item)
		{
			MailAttachment2 source = (MailAttachment2)item;
			if (source is Attachment) return (Attachment)source;
			MailAttachment2 copy = new Attachment();
			copy.d(source.c());
			copy.L(source.TT());
			copy.X(source.Tx());
			copy.M(source.G());
			copy.q(source.TW());
			copy.b(source.n());
			copy.t(source.e());
			copy.j(source.A());
			copy.u(source.k());
			copy.A(source.q());
			copy.s(source.M());
			copy.z(source.Tl());
			copy.v(source.TM());
			copy.y(source.I());
			copy.n(source.TY());
			copy.sP(source.TV());
			copy.ss(source.TA());
			return (Attachment)copy;
		}

		/// <summary>
		/// The attachment's stream as an async stream.
		/// </summary>
		public AttachmentStream2 GetStream() { return AttachmentStream2.From(Tl()); }

		public AttachmentLoader GetItem() { return (AttachmentLoader)TV(); }
	}

	/// <summary>
	/// A Graph message as the async engine reads it: the sync record.
	/// </summary>
	internal class AttachmentLoader : MailMessage
	{
	}

	/// <summary>
	/// A mail category.
	/// </summary>
	internal class GraphCategory : MailCategory
	{
	}

	/// <summary>
	/// A mail folder.
	/// </summary>
	internal class GraphFolder : MailFolder
	{
	}
}
