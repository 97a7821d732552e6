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

		public string X() { return c(); }

		public new string q() { return TT(); }

		public string ss() { return Tx(); }

		public new string M() { return G(); }

		public byte[] sP() { return TW(); }

		public string b() { return n(); }

		public string y() { return e(); }

		public bool j() { return base.A(); }

		public int u() { return k(); }

		/// <summary>
		/// The @odata.type.
		/// </summary>
		public new string A() { return base.q(); }

		/// <summary>
		/// The attachment's stream as an async stream.
		/// </summary>
		public AttachmentStream2 L() { return AttachmentStream2.From(Tl()); }

		/// <summary>
		/// The local file the content is read from.
		/// </summary>
		public string t() { return TM(); }

		/// <summary>
		/// Where the content comes from: 1 the stream, 2 the file, 3 the data.
		/// </summary>
		public int s() { return base.M(); }

		/// <summary>
		/// The id of the message an item attachment is built from.
		/// </summary>
		public string d() { return I(); }

		/// <summary>
		/// The JSON an item attachment is built from.
		/// </summary>
		public string v() { return TY(); }

		public string GetODataType() { return base.q(); }

		public AttachmentLoader GetItem() { return (AttachmentLoader)TV(); }

		public string GetJson() { return TA(); }
	}

	/// <summary>
	/// A Graph message as the async engine reads it: the sync record.
	/// </summary>
	internal class AttachmentLoader : MailMessage
	{
		public string Gi() { return au(); }

		public string Gf() { return av(); }

		public string Gd() { return af(); }

		public string Gc() { return aM(); }

		public string GA() { return aK(); }

		public string Gs() { return aa(); }

		public string Ge() { return aq(); }

		public string A() { return base.e(); }

		/// <summary>
		/// The body content.
		/// </summary>
		public new string q() { return base.f(); }

		/// <summary>
		/// The body content type.
		/// </summary>
		public new string d() { return v(); }

		public string b() { return base.s(); }

		public string z() { return ay(); }

		public string GV() { return ag(); }

		public string Gk() { return aW(); }

		public string Gu() { return ad(); }

		public string Go() { return aI(); }

		public string GJ() { return aP(); }

		public string GR() { return aR(); }

		/// <summary>
		/// The categories, comma-separated.
		/// </summary>
		public new string f() { return X(); }

		public string GG() { return an(); }

		public bool G() { return base.n(); }

		/// <summary>
		/// isDeliveryReceiptRequested.
		/// </summary>
		public new bool n() { return base.u(); }

		public bool k() { return base.d(); }

		/// <summary>
		/// isRead.
		/// </summary>
		public new bool u() { return I(); }

		/// <summary>
		/// isReadReceiptRequested.
		/// </summary>
		public new bool e() { return base.q(); }

		public string c() { return M(); }

		public string p() { return O(); }

		public string Gn() { return aT(); }

		public string Gq() { return aC(); }

		public string Gh() { return aJ(); }

		public string Gp() { return ae(); }

		public bool BN(string field) { return O(field); }

		/// <summary>
		/// Clears the change list (the sync y()).
		/// </summary>
		public new void s() { y(); }

		public string GetFrom() { return aT(); }

		public string GetCc() { return O(); }

		public string GetSentDate() { return aK(); }

		public string GetSubject() { return av(); }

		public string GetTo() { return aJ(); }
	}

	/// <summary>
	/// A mail category.
	/// </summary>
	internal class GraphCategory : MailCategory
	{
		public string k() { return u(); }

		public string A() { return j(); }

		public string M() { return s(); }
	}

	/// <summary>
	/// A mail folder.
	/// </summary>
	internal class GraphFolder : MailFolder
	{
		public string q() { return base.y(); }

		public string I() { return base.n(); }

		public string e() { return c(); }

		public new int y() { return k(); }

		public int u() { return f(); }

		public new int n() { return O(); }
	}
}
