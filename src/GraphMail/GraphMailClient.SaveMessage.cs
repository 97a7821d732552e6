namespace GraphMail
{
	internal sealed partial class GraphMailClient : Logger, IMailClient, IConfigurable
	{

		/// <summary>
		/// Finds the message by identifier among the loaded entries and writes it as one JSON
		/// object; returns an empty string when no entry matches.
		/// </summary>
		public async System.Threading.Tasks.Task<string> SaveMessage(string messageId)
		{
			AttachmentLoader loader = null;
			int index = 0;
			for (; index < messages.Count; index++)
			{
				loader = (AttachmentLoader)messages[index];
				if (loader.au().Equals(messageId))
				{
					break;
				}
				// Cleared on every miss so that running off the end of the list leaves loader null
				// rather than the last entry.
				loader = null;
			}
			if (loader == null)
			{
				return "";
			}
			await requestJson.ResetAsync();
			await requestJson.OpenObjectAsync();
			await WriteChangedBoolAsync(requestJson, loader, "hasAttachments", loader.n());
			await WriteChangedBoolAsync(requestJson, loader, "isDeliveryReceiptRequested", loader.u());
			await WriteChangedBoolAsync(requestJson, loader, "isDraft", loader.d());
			await WriteChangedBoolAsync(requestJson, loader, "isRead", loader.I());
			await WriteChangedBoolAsync(requestJson, loader, "isReadReceiptRequested", loader.q());
			await WriteChangedStringAsync(requestJson, loader, "bodyPreview", loader.e());
			await WriteChangedStringAsync(requestJson, loader, "conversationId", loader.s());
			await WriteChangedStringAsync(requestJson, loader, "conversationIndex", loader.ay());
			await WriteChangedStringAsync(requestJson, loader, "createdDateTime", loader.aa());
			await WriteChangedStringAsync(requestJson, loader, "id", loader.au());
			await WriteChangedStringAsync(requestJson, loader, "importance", loader.ag());
			await WriteChangedStringAsync(requestJson, loader, "inferenceClassification", loader.aW());
			await WriteChangedRawAsync(requestJson, loader, "internetMessageHeaders", loader.ad(), 6);
			await WriteChangedStringAsync(requestJson, loader, "internetMessageId", loader.aI());
			await WriteChangedStringAsync(requestJson, loader, "lastModifiedDateTime", loader.aq());
			await WriteChangedStringAsync(requestJson, loader, "parentFolderId", loader.aP());
			await WriteChangedStringAsync(requestJson, loader, "receivedDateTime", loader.aM());
			await WriteChangedStringAsync(requestJson, loader, "sentDateTime", loader.aK());
			await WriteChangedStringAsync(requestJson, loader, "subject", loader.av());
			await WriteChangedStringAsync(requestJson, loader, "webLink", loader.aR());
			// Optional groups are written only when the entry has the field, so absent data
			// produces no empty array or object.
			if (loader.O("categories"))
			{
				// The stored categories are one comma-separated string, split here into separate
				// array elements.
				string[] categories = StringHelper.SplitList(loader.X(), ",", true);
				await requestJson.WriteNameAsync("categories");
				await requestJson.OpenArrayAsync();
				int i = 0;
				while (i < categories.Length)
				{
					await requestJson.WriteValueAsync(categories[i], 2);
					i++;
				}
				await requestJson.CloseArrayAsync();
				categories = null;
			}
			if (loader.O("flagStatus"))
			{
				await requestJson.WriteNameAsync("flag");
				await requestJson.OpenObjectAsync();
				await WriteValueAsync(requestJson, "flagStatus", loader.an(), 2, false);
				await requestJson.CloseObjectAsync();
			}
			// The body object is emitted if either part is present; the other part is still
			// written.
			if (loader.O("content") || loader.O("contentType"))
			{
				await requestJson.WriteNameAsync("body");
				await requestJson.OpenObjectAsync();
				await WriteStringAsync(requestJson, "content", loader.f());
				await WriteStringAsync(requestJson, "contentType", loader.v());
				await requestJson.CloseObjectAsync();
			}
			await WriteChangedAddressListAsync(requestJson, loader, "bccRecipients", loader.M());
			await WriteChangedAddressListAsync(requestJson, loader, "ccRecipients", loader.O());
			await WriteChangedAddressesAsync(requestJson, loader, "from", loader.aT(), false);
			await WriteChangedAddressListAsync(requestJson, loader, "replyTo", loader.aC());
			await WriteChangedAddressesAsync(requestJson, loader, "sender", loader.af(), false);
			await WriteChangedAddressListAsync(requestJson, loader, "toRecipients", loader.aJ());
			// Called only after every field has been read from the entry.
			loader.y();
			await requestJson.CloseObjectAsync();
			// The text is taken only after the outer object is closed.
			return requestJson.r();
		}

	}

}
