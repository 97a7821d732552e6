using System;
using System.IO;
using System.Text;
using MK = MimeKit;

namespace GraphMail
{
	/// <summary>
	/// The header half of the message composer: addresses, subject, importance, receipts and other
	/// headers. ComposeMessage puts them on a body and splits the encoded message into the header
	/// block GetHeaderBlock() and the body bytes.
	/// </summary>
	internal class MailerBase : EngineBase
	{
		private string bcc = "";
		private string cc = "";
		private string from = "";
		private string replyTo = "";
		private string sendTo = "";
		private string subject = "";
		private string deliveryNotificationTo = "";
		private string readReceiptTo = "";
		private string otherHeaders = "";
		private int importance = 0;
		private bool addBccHeader = false;
		private ItemList recipients = new ItemList();
		private string headerBlock = "";
		protected internal byte[] bodyBytes = new byte[0];

		public MailerBase(object syncRoot) : base(syncRoot)
		{
		}

		/// <summary>
		/// BCc.
		/// </summary>
		public string GetBcc()
		{
			return bcc;
		}
		public void SetBcc(string value)
		{
			bcc = value;
		}

		/// <summary>
		/// Cc.
		/// </summary>
		public string GetCc()
		{
			return cc;
		}
		public void SetCc(string value)
		{
			cc = value;
		}

		/// <summary>
		/// From.
		/// </summary>
		public string GetFrom()
		{
			return from;
		}
		public void SetFrom(string value)
		{
			from = value;
		}

		/// <summary>
		/// ReplyTo.
		/// </summary>
		public string GetReplyTo()
		{
			return replyTo;
		}
		public void SetReplyTo(string value)
		{
			replyTo = value;
		}

		/// <summary>
		/// SendTo.
		/// </summary>
		public string GetSendTo()
		{
			return sendTo;
		}
		public void SetSendTo(string value)
		{
			sendTo = value;
		}

		/// <summary>
		/// Subject.
		/// </summary>
		public string GetSubject()
		{
			return subject;
		}
		public void SetSubject(string value)
		{
			subject = value;
		}

		/// <summary>
		/// DeliveryNotificationTo, sent as a Return-Receipt-To header.
		/// </summary>
		public string GetDeliveryNotificationTo()
		{
			return deliveryNotificationTo;
		}
		public void SetDeliveryNotificationTo(string value)
		{
			deliveryNotificationTo = value;
		}

		/// <summary>
		/// Importance: 0 unspecified, 1 high, 2 normal, 3 low.
		/// </summary>
		public int GetImportance()
		{
			return importance;
		}
		public void SetImportance(int value)
		{
			importance = value;
		}

		/// <summary>
		/// ReadReceiptTo, sent as a Disposition-Notification-To header.
		/// </summary>
		public string GetReadReceiptTo()
		{
			return readReceiptTo;
		}
		public void SetReadReceiptTo(string value)
		{
			readReceiptTo = value;
		}

		/// <summary>
		/// OtherHeaders: "Name: value" lines separated by CRLF; they replace a composed header of
		/// the same name.
		/// </summary>
		public string GetOtherHeaders()
		{
			return otherHeaders;
		}
		public void SetOtherHeaders(string value)
		{
			otherHeaders = value;
		}

		/// <summary>
		/// Recipients beyond SendTo/Cc/BCc (RecipientInfo items; type "0"/"To", "1"/"Cc",
		/// "2"/"BCc").
		/// </summary>
		public ItemList GetRecipients()
		{
			return recipients;
		}

		/// <summary>
		/// The header block of the last composed message, each line ending in CRLF.
		/// </summary>
		public string GetHeaderBlock()
		{
			return headerBlock;
		}

		protected internal override string Configure(ConfigQuery settings)
		{
			if (settings.IsNamed("AddBCcHeader"))
			{
				if (settings.IsRead()) return addBccHeader.ToString();
				addBccHeader = settings.GetBoolValue();
				return "";
			}
			return base.Configure(settings);
		}

		/// <summary>
		/// 0 = To, 1 = Cc, 2 = BCc, from a recipient type given as a number or a name.
		/// </summary>
		protected internal static int RecipientKind(string type)
		{
			string kind = (type == null) ? "" : type.Trim().ToLowerInvariant();
			if (kind == "1" || kind == "cc") return 1;
			if (kind == "2" || kind == "bcc") return 2;
			return 0;
		}

		protected internal static void AddAddresses(MK.InternetAddressList list, string addresses)
		{
			if (addresses == null || addresses.Trim().Length == 0) return;
			try
			{
				list.AddRange(MK.InternetAddressList.Parse(addresses));
			}
			catch (MK.ParseException)
			{
				throw new MailException(202, "Invalid address list \"" + addresses + "\".");
			}
		}

		/// <summary>
		/// Puts the headers on the body, encodes the message in 7 bit and splits it at the blank
		/// line into GetHeaderBlock() and bodyBytes.
		/// </summary>
		protected internal void ComposeMessage(MK.MimeEntity body)
		{
			MK.MimeMessage message = new MK.MimeMessage();
			AddAddresses(message.From, from);
			AddAddresses(message.To, sendTo);
			AddAddresses(message.Cc, cc);
			if (addBccHeader) AddAddresses(message.Bcc, bcc);
			foreach (RecipientInfo recipient in recipients)
			{
				MK.InternetAddressList list = new MK.InternetAddressList();
				int kind = RecipientKind(recipient.GetRecipientType());
				if (kind == 2 && !addBccHeader) continue;
				if (recipient.GetDisplayName().Length > 0) list.Add(new MK.MailboxAddress(recipient.GetDisplayName(), recipient.GetEmailAddress()));
				else AddAddresses(list, recipient.GetEmailAddress());
				(kind == 0 ? message.To : kind == 1 ? message.Cc : message.Bcc).AddRange(list);
			}
			AddAddresses(message.ReplyTo, replyTo);
			if (subject.Length > 0) message.Subject = subject;
			if (importance == 1)
			{
				message.Importance = MK.MessageImportance.High;
				message.XPriority = MK.XMessagePriority.High;
			}
			else if (importance == 2)
			{
				message.Importance = MK.MessageImportance.Normal;
			}
			else if (importance == 3)
			{
				message.Importance = MK.MessageImportance.Low;
				message.XPriority = MK.XMessagePriority.Low;
			}
			if (readReceiptTo.Length > 0) message.Headers.Add("Disposition-Notification-To", readReceiptTo);
			if (deliveryNotificationTo.Length > 0) message.Headers.Add("Return-Receipt-To", deliveryNotificationTo);
			AddOtherHeaders(message);
			message.Body = body;
			message.Prepare(MK.EncodingConstraint.SevenBit);

			MK.FormatOptions options = MK.FormatOptions.Default.Clone();
			options.NewLineFormat = MK.NewLineFormat.Dos;
			MemoryStream output = new MemoryStream();
			message.WriteTo(options, output);
			byte[] bytes = output.ToArray();
			int blank = 0;
			while (blank + 3 < bytes.Length && !(bytes[blank] == '\r' && bytes[blank + 1] == '\n' && bytes[blank + 2] == '\r' && bytes[blank + 3] == '\n'))
			{
				blank++;
			}
			headerBlock = Encoding.ASCII.GetString(bytes, 0, blank + 2);
			bodyBytes = new byte[Math.Max(0, bytes.Length - blank - 4)];
			Array.Copy(bytes, bytes.Length - bodyBytes.Length, bodyBytes, 0, bodyBytes.Length);
		}

		private void AddOtherHeaders(MK.MimeMessage message)
		{
			// Folded lines (starting with a space or tab) continue the previous header.
			string[] lines = otherHeaders.Replace("\r\n", "\n").Split('\n');
			string name = null;
			string value = null;
			for (int i = 0; i <= lines.Length; i++)
			{
				if (i < lines.Length && lines[i].Length > 0 && (lines[i][0] == ' ' || lines[i][0] == '\t') && name != null)
				{
					value += " " + lines[i].Trim();
					continue;
				}
				if (name != null)
				{
					message.Headers.Replace(name, value);
				}
				name = null;
				if (i == lines.Length) break;
				int colon = lines[i].IndexOf(':');
				if (colon > 0)
				{
					name = lines[i].Substring(0, colon).Trim();
					value = lines[i].Substring(colon + 1).Trim();
				}
			}
		}
	}
}
