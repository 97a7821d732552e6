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
	internal sealed class MailEngine : AmazonClient, ISesEngineHost, IMailObject
	{
		private ISesEngineHost host = null;
		private object syncRoot;
		private MailerCore composer;
		private string mimeMessage = "";
		private string identityMarker = "";
		private ItemList identities = new ItemList();
		private ItemList dataPoints = new ItemList();
		private SendQuota quota = null;

		public MailEngine(object owner, object lockObj) : base(owner, lockObj)
		{
			host = owner as ISesEngineHost;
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
		public string GetBcc()
		{
			return composer.GetBcc();
		}
		public void SetBcc(string value)
		{
			composer.SetBcc(value);
		}

		// Cc
		public string GetCc()
		{
			return composer.GetCc();
		}
		public void SetCc(string value)
		{
			composer.SetCc(value);
		}

		// DeliveryNotificationTo
		public string GetDeliveryNotificationTo()
		{
			return composer.GetDeliveryNotificationTo();
		}
		public void SetDeliveryNotificationTo(string value)
		{
			composer.SetDeliveryNotificationTo(value);
		}

		// From
		public string GetFrom()
		{
			return composer.GetFrom();
		}
		public void SetFrom(string value)
		{
			composer.SetFrom(value);
		}

		// Importance
		public int GetImportance()
		{
			return composer.GetImportance();
		}
		public void SetImportance(int value)
		{
			composer.SetImportance(value);
		}

		// MessageHTML
		public string GetMessageHtml()
		{
			return composer.GetMessageHtml();
		}
		public void SetMessageHtml(string value)
		{
			composer.SetMessageHtml(value);
		}

		// MessageText
		public string GetMessageText()
		{
			return composer.GetMessageText();
		}
		public void SetMessageText(string value)
		{
			composer.SetMessageText(value);
		}

		// OtherHeaders (mail headers; the HTTP ones of the base stay apart)
		public string GetOtherHeaders()
		{
			return composer.GetOtherHeaders();
		}
		public void SetOtherHeaders(string value)
		{
			composer.SetOtherHeaders(value);
		}

		// ReadReceiptTo
		public string GetReadReceiptTo()
		{
			return composer.GetReadReceiptTo();
		}
		public void SetReadReceiptTo(string value)
		{
			composer.SetReadReceiptTo(value);
		}

		// ReplyTo
		public string GetReplyTo()
		{
			return composer.GetReplyTo();
		}
		public void SetReplyTo(string value)
		{
			composer.SetReplyTo(value);
		}

		// SendTo
		public string GetSendTo()
		{
			return composer.GetSendTo();
		}
		public void SetSendTo(string value)
		{
			composer.SetSendTo(value);
		}

		// Subject
		public string GetSubject()
		{
			return composer.GetSubject();
		}
		public void SetSubject(string value)
		{
			composer.SetSubject(value);
		}

		// IdentityMarker (NextToken of ListIdentities)
		public string GetIdentityMarker()
		{
			return identityMarker;
		}
		public void SetIdentityMarker(string value)
		{
			identityMarker = (value == null) ? "" : value;
		}

		public ItemList GetAttachments()
		{
			return composer.GetAttachments();
		}
		public ItemList GetImages()
		{
			return composer.GetImages();
		}
		public ItemList GetRecipients()
		{
			return composer.GetRecipients();
		}
		public ItemList GetIdentities()
		{
			return identities;
		}
		public ItemList GetDataPoints()
		{
			return dataPoints;
		}
		public SendQuota GetQuota()
		{
			return quota;
		}

		/// <summary>
		/// AddAttachment.
		/// </summary>
		public void AddAttachment(string file)
		{
			composer.AddAttachment(file);
		}

		/// <summary>
		/// SetAttachmentInStream.
		/// </summary>
		public void SetAttachmentInStream(int index, AttachmentStream inputStream)
		{
			if (GetAttachments().Count <= index)
			{
				throw new MailException(202, "Error: Bad Message Attachments size.");
			}
			((MailAttachment)GetAttachments()[index]).SetInputStream(inputStream);
		}

		/// <summary>
		/// SetMessageHTMLStream.
		/// </summary>
		public void SetMessageHtmlStream(AttachmentStream messageStream)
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
		public void ResetEngine()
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
		public void Send()
		{
			byte[] raw;
			ArrayList destinations = new ArrayList();
			if (mimeMessage.Length > 0)
			{
				raw = MailUtils.ToMimeBytes(mimeMessage);
			}
			else
			{
				composer.BuildBody();
				composer.AddHeaders();
				byte[] head = Encoding.ASCII.GetBytes(composer.GetHeaderBlock() + "\r\n");
				byte[] body = composer.GetBodyBytes();
				raw = new byte[head.Length + body.Length];
				head.CopyTo(raw, 0);
				body.CopyTo(raw, head.Length);
				AddDestinations(destinations, GetSendTo());
				AddDestinations(destinations, GetCc());
				AddDestinations(destinations, GetBcc());
				foreach (RecipientInfo recipient in GetRecipients())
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
			MailerBase.AddAddresses(list, addresses);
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
		public void ListIdentities(int type)
		{
			BeginAction("ListIdentities");
			if (type == 1) signatureCalculator.AddParameter("IdentityType", "EmailAddress");
			else if (type == 2) signatureCalculator.AddParameter("IdentityType", "Domain");
			if (identityMarker.Length > 0) signatureCalculator.AddParameter("NextToken", identityMarker);
			ExecuteGet();
			string result = "/ListIdentitiesResponse/ListIdentitiesResult/";
			identities.Clear();
			for (int i = 1; xmlReader.HasPath(result + "Identities/member[" + i + "]"); i++)
			{
				identities.Add(new IdentityRecord(ReadValue(result + "Identities/member[" + i + "]")));
			}
			identityMarker = ReadValue(result + "NextToken");
			// Events fire after the page is read, so a handler may use the engine; an error a
			// handler reports (ReportHandlerError) is raised by ThrowHandlerError afterwards.
			// Interrupt stops the events.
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
		public void GetIdentityAttributes(string id, int attrType)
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
			for (int i = 1; xmlReader.HasPath(entries + "[" + i + "]"); i++)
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
					for (int t = 1; xmlReader.HasPath(entry + "value/DkimTokens/member[" + t + "]"); t++)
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
		public void VerifyEmail(string id)
		{
			BeginAction("VerifyEmailIdentity");
			signatureCalculator.AddParameter("EmailAddress", id);
			ExecuteGet();
		}

		/// <summary>
		/// VerifyDomain; returns the verification token.
		/// </summary>
		public string VerifyDomain(string id)
		{
			BeginAction("VerifyDomainIdentity");
			signatureCalculator.AddParameter("Domain", id);
			ExecuteGet();
			return ReadValue("/VerifyDomainIdentityResponse/VerifyDomainIdentityResult/VerificationToken");
		}

		/// <summary>
		/// DeleteIdentity.
		/// </summary>
		public void DeleteIdentity(string id)
		{
			BeginAction("DeleteIdentity");
			signatureCalculator.AddParameter("Identity", id);
			ExecuteGet();
		}

		/// <summary>
		/// SetIdentityFeedbackForwarding.
		/// </summary>
		public void SetIdentityFeedbackForwarding(string id, bool on)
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
		public void SetIdentityNotificationTopic(string id, int type, string topic)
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
		public void GetSendQuota()
		{
			BeginAction("GetSendQuota");
			ExecuteGet();
			string result = "/GetSendQuotaResponse/GetSendQuotaResult/";
			quota = new SendQuota(ReadValue(result + "Max24HourSend"), ReadValue(result + "MaxSendRate"), ReadValue(result + "SentLast24Hours"));
		}

		/// <summary>
		/// GetSendStatistics.
		/// </summary>
		public void GetSendStatistics()
		{
			BeginAction("GetSendStatistics");
			ExecuteGet();
			dataPoints.Clear();
			string points = "/GetSendStatisticsResponse/GetSendStatisticsResult/SendDataPoints/member";
			for (int i = 1; xmlReader.HasPath(points + "[" + i + "]"); i++)
			{
				string point = points + "[" + i + "]/";
				dataPoints.Add(new SendDataPoint(ReadValue(point + "Timestamp"), ReadValue(point + "DeliveryAttempts"), ReadValue(point + "Bounces"), ReadValue(point + "Complaints"), ReadValue(point + "Rejects")));
			}
		}

		/// <summary>
		/// GetXValue: a value of the last XML response, "" when the path is not there.
		/// </summary>
		public string GetXValue(string xpath)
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
