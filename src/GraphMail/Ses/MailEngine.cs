using System;
using System.Collections;
using System.Text;
using MK = MimeKit;

namespace GraphMail
{
	/// <summary>
	/// The Amazon SES engine: sends mail with SendRawEmail and manages identities, quotas and
	/// statistics through the SES query API (signature version 2, XML responses). The message
	/// properties live in a MailerCore, which composes the raw MIME message unless a prebuilt one
	/// is given through the MIMEMessage setting.
	/// </summary>
	internal sealed class MailEngine : IEngineCredentials, IMailClient4, IMailClient2
	{
		private IMailClient4 host = null;
		private object syncRoot;
		private MailerCore composer;
		private string mimeMessage = "";
		private string identityMarker = "";
		private ItemList identities = new ItemList();
		private ItemList dataPoints = new ItemList();
		private SendQuota quota = null;

		public MailEngine(object owner, object lockObj) : base(owner, lockObj)
		{
			host = owner as IMailClient4;
			syncRoot = lockObj;
			NewComposer();
			SetServiceNameQuiet("email");
			SetApiVersion("2010-12-01");
			SetErrorCodePath("/ErrorResponse/Error/Code");
			SetErrorMessagePath("/ErrorResponse/Error/Message");
			SetRegion("us-east-1");
		}

		private void NewComposer()
		{
			composer = new MailerCore(null, syncRoot);
			// Recipients are given to SES as Destinations, so BCc stays out of the headers.
			composer.Configure("AddBCcHeader=False");
		}

		protected internal override void UpdateEndpoint()
		{
			SetRequestUrl("https://" + GetServiceName() + "." + GetRegion() + ".amazonaws.com/");
		}

		#region Message properties

		// BCc
		public string G()
		{
			return ((IMailerBase)composer).L();
		}
		public void A(string value)
		{
			((IMailerBase)composer).I(value);
		}

		// Cc
		public string X()
		{
			return composer.v();
		}
		public void k(string value)
		{
			composer.d(value);
		}

		// DeliveryNotificationTo
		public string v()
		{
			return composer.sR();
		}
		public void q(string value)
		{
			composer.oQ(value);
		}

		// From
		public string gV()
		{
			return composer.t();
		}
		public void xZ(string value)
		{
			composer.t(value);
		}

		// Importance
		public int b()
		{
			return composer.sA();
		}
		public void n(int value)
		{
			composer.oF(value);
		}

		// MessageHTML
		public string j()
		{
			return composer.L();
		}
		public void G(string value)
		{
			composer.I(value);
		}

		// MessageText
		public string u()
		{
			return composer.gJ();
		}
		public void c(string value)
		{
			composer.gT(value);
		}

		// OtherHeaders (mail headers; the HTTP ones of the base stay apart)
		public string gY()
		{
			return composer.GetOtherHeaders();
		}
		public void gU(string value)
		{
			composer.ob(value);
		}

		// ReadReceiptTo
		public string L()
		{
			return composer.si();
		}
		public void I(string value)
		{
			composer.oY(value);
		}

		// ReplyTo
		public string w()
		{
			return ((IMailerBase)composer).z();
		}
		public void e(string value)
		{
			composer.oo(value);
		}

		// SendTo
		public string r()
		{
			return composer.q();
		}
		public void TM(string value)
		{
			composer.p(value);
		}

		// Subject
		public string y()
		{
			return composer.ss();
		}
		public void TT(string value)
		{
			composer.oj(value);
		}

		// IdentityMarker (NextToken of ListIdentities)
		public string f()
		{
			return identityMarker;
		}
		public void M(string value)
		{
			identityMarker = (value == null) ? "" : value;
		}

		public ItemList hr()
		{
			return composer.d();
		}
		public ItemList hy()
		{
			return composer.GetImages();
		}
		public ItemList hd()
		{
			return composer.GetRecipients();
		}
		public ItemList hw()
		{
			return identities;
		}
		public ItemList hL()
		{
			return dataPoints;
		}
		public SendQuota hu()
		{
			return quota;
		}

		/// <summary>
		/// AddAttachment.
		/// </summary>
		public void Tx(string file)
		{
			composer.L(file);
		}

		/// <summary>
		/// SetAttachmentInStream.
		/// </summary>
		public void j(int index, AttachmentStream inputStream)
		{
			if (hr().Count <= index)
			{
				throw new MailException(202, "Error: Bad Message Attachments size.");
			}
			((MailAttachment)hr()[index]).A(inputStream);
		}

		/// <summary>
		/// SetMessageHTMLStream.
		/// </summary>
		public void To(AttachmentStream messageStream)
		{
			composer.SetHtmlStream(messageStream);
		}

		#endregion

		protected internal override string GetProperty(ConfigQuery query)
		{
			// A complete MIME message to send as it is, in place of the composed one.
			if (query.IsNamed("MIMEMessage"))
			{
				if (query.IsRead()) return mimeMessage;
				mimeMessage = query.GetValue();
				return "";
			}
			return base.GetProperty(query);
		}

		/// <summary>
		/// Reset: clears the message, the results and the keys, then the HTTP state.
		/// </summary>
		public void Kh()
		{
			NewComposer();
			mimeMessage = "";
			identityMarker = "";
			identities.Clear();
			dataPoints.Clear();
			quota = null;
			ResetAccessKeyId("");
			ResetSecretKey("");
			base.ResetHttpState();
			SetRegion("us-east-1");
		}

		#region SES actions

		/// <summary>
		/// Send: SendRawEmail with the MIMEMessage setting, or with the message composed from the
		/// properties and its SendTo, Cc, BCc and recipients as Destinations.
		/// </summary>
		public void hj()
		{
			byte[] raw;
			ArrayList destinations = new ArrayList();
			if (mimeMessage.Length > 0)
			{
				raw = MailUtils.ToMimeBytes(mimeMessage);
			}
			else
			{
				composer.X();
				composer.M();
				byte[] head = Encoding.ASCII.GetBytes(((IMailerBase)composer).j() + "\r\n");
				byte[] body = composer.sj();
				raw = new byte[head.Length + body.Length];
				head.CopyTo(raw, 0);
				body.CopyTo(raw, head.Length);
				AddDestinations(destinations, r());
				AddDestinations(destinations, X());
				AddDestinations(destinations, G());
				foreach (RecipientInfo recipient in hd())
				{
					AddDestinations(destinations, recipient.GetEmailAddress());
				}
			}
			BeginAction("SendRawEmail");
			for (int i = 0; i < destinations.Count; i++)
			{
				signatureCalculator.AddParameter("Destinations.member." + (i + 1), (string)destinations[i]);
			}
			signatureCalculator.AddParameter("RawMessage.Data", Convert.ToBase64String(raw));
			// The message can be large, so it goes in a form-encoded POST body, not in the URL.
			ResetRequestState();
			TextBuffer form = new TextBuffer();
			signatureCalculator.SignQuery(GetRequestUrl(), form, "POST");
			SetContentType("application/x-www-form-urlencoded");
			SendBody(form.GetText());
			SendRequest("POST", false, false, null);
		}

		private static void AddDestinations(ArrayList destinations, string addresses)
		{
			MK.InternetAddressList list = new MK.InternetAddressList();
			IMailerBase.AddAddresses(list, addresses);
			foreach (MK.MailboxAddress mailbox in list.Mailboxes)
			{
				destinations.Add(mailbox.Address);
			}
		}

		/// <summary>
		/// ListIdentities: type 0 all, 1 email addresses, 2 domains. Reads one page, from the start
		/// when IdentityMarker is empty, else from the marker, and leaves the next page's marker
		/// ("" after the last page).
		/// </summary>
		public void TP(int type)
		{
			BeginAction("ListIdentities");
			if (type == 1) signatureCalculator.AddParameter("IdentityType", "EmailAddress");
			else if (type == 2) signatureCalculator.AddParameter("IdentityType", "Domain");
			if (identityMarker.Length > 0) signatureCalculator.AddParameter("NextToken", identityMarker);
			ExecuteGet();
			string result = "/ListIdentitiesResponse/ListIdentitiesResult/";
			identities.Clear();
			for (int i = 1; textReader.HasPath(result + "Identities/member[" + i + "]"); i++)
			{
				identities.Add(new IdentityRecord(ReadValue(result + "Identities/member[" + i + "]")));
			}
			identityMarker = ReadValue(result + "NextToken");
			// Events fire after the page is read, so a handler may use the engine; an error a
			// handler reports (n) is raised by q() afterwards. Interrupt stops the events.
			BeginOperation();
			try
			{
				foreach (IdentityRecord identity in new ArrayList(identities))
				{
					if (Interrupted) throw new MailException(153, "Interrupted.");
					FireIdentityList(identity.GetIdentity());
				}
			}
			finally
			{
				EndOperation();
			}
			ThrowHandlerError();
		}

		/// <summary>
		/// GetIdentityAttributes: type 0 verification, 1 DKIM, 2 notification attributes of the
		/// identity (or comma separated identities); the identities list is replaced by them.
		/// </summary>
		public void u(string id, int attrType)
		{
			string[] kinds = { "Verification", "Dkim", "Notification" };
			if (attrType < 0 || attrType >= kinds.Length)
			{
				throw new MailException(202, "Invalid attribute type.");
			}
			string action = "GetIdentity" + kinds[attrType] + "Attributes";
			BeginAction(action);
			string[] ids = id.Split(',');
			for (int i = 0; i < ids.Length; i++)
			{
				signatureCalculator.AddParameter("Identities.member." + (i + 1), ids[i].Trim());
			}
			ExecuteGet();
			identities.Clear();
			string entries = "/" + action + "Response/" + action + "Result/" + kinds[attrType] + "Attributes/entry";
			for (int i = 1; textReader.HasPath(entries + "[" + i + "]"); i++)
			{
				string entry = entries + "[" + i + "]/";
				IdentityRecord record = new IdentityRecord(ReadValue(entry + "key"));
				if (attrType == 0)
				{
					record.SetVerificationStatus(ReadValue(entry + "value/VerificationStatus"));
					record.SetVerificationToken(ReadValue(entry + "value/VerificationToken"));
				}
				else if (attrType == 1)
				{
					record.SetDkimEnabled(ReadValue(entry + "value/DkimEnabled"));
					record.SetDkimVerificationStatus(ReadValue(entry + "value/DkimVerificationStatus"));
					string tokens = "";
					for (int t = 1; textReader.HasPath(entry + "value/DkimTokens/member[" + t + "]"); t++)
					{
						tokens += ((t > 1) ? "," : "") + ReadValue(entry + "value/DkimTokens/member[" + t + "]");
					}
					record.SetDkimTokens(tokens);
				}
				else
				{
					record.SetForwardingEnabled(ReadValue(entry + "value/ForwardingEnabled"));
					record.SetBounceTopic(ReadValue(entry + "value/BounceTopic"));
					record.SetComplaintTopic(ReadValue(entry + "value/ComplaintTopic"));
					record.SetDeliveryTopic(ReadValue(entry + "value/DeliveryTopic"));
				}
				identities.Add(record);
			}
		}

		/// <summary>
		/// VerifyEmail.
		/// </summary>
		public void Tq(string id)
		{
			BeginAction("VerifyEmailIdentity");
			signatureCalculator.AddParameter("EmailAddress", id);
			ExecuteGet();
		}

		/// <summary>
		/// VerifyDomain; returns the verification token.
		/// </summary>
		public string TD(string id)
		{
			BeginAction("VerifyDomainIdentity");
			signatureCalculator.AddParameter("Domain", id);
			ExecuteGet();
			return ReadValue("/VerifyDomainIdentityResponse/VerifyDomainIdentityResult/VerificationToken");
		}

		/// <summary>
		/// DeleteIdentity.
		/// </summary>
		public void Tk(string id)
		{
			BeginAction("DeleteIdentity");
			signatureCalculator.AddParameter("Identity", id);
			ExecuteGet();
		}

		/// <summary>
		/// SetIdentityFeedbackForwarding.
		/// </summary>
		public void A(string id, bool on)
		{
			BeginAction("SetIdentityFeedbackForwardingEnabled");
			signatureCalculator.AddParameter("Identity", id);
			signatureCalculator.AddParameter("ForwardingEnabled", on ? "true" : "false");
			ExecuteGet();
		}

		/// <summary>
		/// SetIdentityNotificationTopic: type 0 bounce, 1 complaint, 2 delivery; an empty topic
		/// turns the notifications off.
		/// </summary>
		public void A(string id, int type, string topic)
		{
			string[] types = { "Bounce", "Complaint", "Delivery" };
			if (type < 0 || type >= types.Length)
			{
				throw new MailException(202, "Invalid notification type.");
			}
			BeginAction("SetIdentityNotificationTopic");
			signatureCalculator.AddParameter("Identity", id);
			signatureCalculator.AddParameter("NotificationType", types[type]);
			if (topic != null && topic.Length > 0) signatureCalculator.AddParameter("SnsTopic", topic);
			ExecuteGet();
		}

		/// <summary>
		/// GetSendQuota.
		/// </summary>
		public void hv()
		{
			BeginAction("GetSendQuota");
			ExecuteGet();
			string result = "/GetSendQuotaResponse/GetSendQuotaResult/";
			quota = new SendQuota(ReadValue(result + "Max24HourSend"), ReadValue(result + "MaxSendRate"), ReadValue(result + "SentLast24Hours"));
		}

		/// <summary>
		/// GetSendStatistics.
		/// </summary>
		public void hb()
		{
			BeginAction("GetSendStatistics");
			ExecuteGet();
			dataPoints.Clear();
			string points = "/GetSendStatisticsResponse/GetSendStatisticsResult/SendDataPoints/member";
			for (int i = 1; textReader.HasPath(points + "[" + i + "]"); i++)
			{
				string point = points + "[" + i + "]/";
				dataPoints.Add(new SendDataPoint(ReadValue(point + "Timestamp"), ReadValue(point + "DeliveryAttempts"), ReadValue(point + "Bounces"), ReadValue(point + "Complaints"), ReadValue(point + "Rejects")));
			}
		}

		/// <summary>
		/// GetXValue: a value of the last XML response, "" when the path is not there.
		/// </summary>
		public string v(string xpath)
		{
			string value = GetResponseText(xpath);
			return (value == null) ? "" : value;
		}

		private void BeginAction(string action)
		{
			AddSignatureParameters();
			signatureCalculator.AddParameter("Action", action);
		}

		private string ReadValue(string path)
		{
			TextBuffer value = new TextBuffer();
			ReadResponseValue(path, value);
			return value.GetText();
		}

		#endregion

		#region Events

		public void FireIdentityList(string identity)
		{
			if (host != null) host.FireIdentityList(identity);
		}
		public override void FireLog(int level, string message, string logType)
		{
			if (host != null) host.FireLog(level, message, logType);
		}
		public override void FireError(int code, string description)
		{
			if (host != null) host.FireError(code, description);
		}
		public override void FireSSLStatus(string message)
		{
			if (host != null) host.FireSSLStatus(message);
		}
		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (host != null) host.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}

		#endregion
	}
}
