using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using MK = MimeKit;

namespace GraphMail
{
	/// <summary>
	/// The message composer: text and HTML bodies, attachments and embedded images. BuildBody() builds
	/// the body, AddHeaders() puts the headers on it; then GetHeaderBlock() and GetBodyBytes() give the
	/// header block and the body.
	/// </summary>
	internal sealed class MailerCore : MailerBase
	{
		private string messageHtml = "";
		private string messageText = "";
		private ItemList attachments = new ItemList();
		private ItemList images = new ItemList();
		private AttachmentStream htmlStream = null;
		private bool parseHtml = true;
		private bool overrideFilename = true;
		private MK.MimeEntity body = null;

		public MailerCore(object owner, object syncRoot) : base(syncRoot)
		{
		}

		/// <summary>
		/// Attachments (MailAttachment items).
		/// </summary>
		public ItemList GetAttachments()
		{
			return attachments;
		}

		/// <summary>
		/// Embedded images (MailAttachment items; the content id is what "cid:" in the HTML names,
		/// the part name when it is empty).
		/// </summary>
		public ItemList GetImages()
		{
			return images;
		}

		/// <summary>
		/// MessageHTML.
		/// </summary>
		public string GetMessageHtml()
		{
			return messageHtml;
		}
		public void SetMessageHtml(string value)
		{
			messageHtml = value;
		}

		/// <summary>
		/// A stream read, when the message is composed, as the HTML body in place of MessageHTML.
		/// </summary>
		public void SetHtmlStream(AttachmentStream value)
		{
			htmlStream = value;
		}

		/// <summary>
		/// MessageText.
		/// </summary>
		public string GetMessageText()
		{
			return messageText;
		}
		public void SetMessageText(string value)
		{
			messageText = value;
		}

		/// <summary>
		/// AddAttachment.
		/// </summary>
		public void AddAttachment(string file)
		{
			attachments.Add(new MailAttachment(file));
		}

		/// <summary>
		/// ParseHTML: when on, local files the HTML names in src attributes are embedded and
		/// referred to by content id.
		/// </summary>
		public bool GetParseHtml()
		{
			return parseHtml;
		}
		public void SetParseHtml(bool value)
		{
			parseHtml = value;
		}

		// Two options MailService resets to false; they have no effect.
		public void j(bool value)
		{
		}
		public void A(bool value)
		{
		}

		protected internal override string Configure(ConfigQuery settings)
		{
			// OverrideFilename: when on (the default), an attachment's name replaces its file's
			// own name in the message.
			if (settings.IsNamed("OverrideFilename"))
			{
				if (settings.IsRead()) return overrideFilename.ToString();
				overrideFilename = settings.GetBoolValue();
				return "";
			}
			return base.Configure(settings);
		}

		/// <summary>
		/// Builds the body: text and/or HTML (multipart/alternative when both), embedded images
		/// (multipart/related) and attachments (multipart/mixed).
		/// </summary>
		public void BuildBody()
		{
			MK.BodyBuilder builder = new MK.BodyBuilder();
			string html = messageHtml;
			if (htmlStream != null)
			{
				MailAttachment source = new MailAttachment("", htmlStream);
				html = Encoding.UTF8.GetString(source.ReadContent());
			}
			if (messageText.Length > 0) builder.TextBody = messageText;
			if (html.Length > 0)
			{
				if (parseHtml) html = EmbedLocalImages(html, builder);
				builder.HtmlBody = html;
			}
			foreach (MailAttachment image in images)
			{
				string name = PartName(image, "image");
				MK.MimeEntity part = builder.LinkedResources.Add(name, image.ReadContent());
				part.ContentId = (image.GetContentId().Length > 0) ? image.GetContentId() : name;
			}
			foreach (MailAttachment attachment in attachments)
			{
				builder.Attachments.Add(PartName(attachment, "attachment"), attachment.ReadContent());
			}
			body = builder.ToMessageBody();
		}

		/// <summary>
		/// Puts the headers on the body BuildBody() built.
		/// </summary>
		public void AddHeaders()
		{
			ComposeMessage(body);
		}

		/// <summary>
		/// The encoded body of the last composed message.
		/// </summary>
		public byte[] GetBodyBytes()
		{
			return bodyBytes;
		}

		private string PartName(MailAttachment item, string fallback)
		{
			string name = item.GetPartName(overrideFilename);
			return (name.Length > 0) ? name : fallback;
		}

		private static string EmbedLocalImages(string html, MK.BodyBuilder builder)
		{
			return Regex.Replace(html, "(src\\s*=\\s*[\"'])([^\"']+)([\"'])", delegate (Match match)
			{
				string path = match.Groups[2].Value;
				// A colon after the first character marks a URL scheme (cid:, http:, data:...),
				// not a drive letter.
				if (path.IndexOf(':') > 1 || !File.Exists(path)) return match.Value;
				MK.MimeEntity part = builder.LinkedResources.Add(path);
				part.ContentId = MK.Utils.MimeUtils.GenerateMessageId();
				return match.Groups[1].Value + "cid:" + part.ContentId + match.Groups[3].Value;
			}, RegexOptions.IgnoreCase);
		}
	}
}
