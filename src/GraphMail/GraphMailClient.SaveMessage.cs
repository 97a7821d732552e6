/*
 * Builds a JSON update body for one cached mail message from the fields whose change flags are
 * set. SaveMessage finds the message by id in the client's messages list and then writes into the
 * shared requestJson writer. The writer is reset first, so each call starts a fresh object. Plain
 * fields go through the WriteChanged helpers. Categories, flag status and body are written inline
 * because they need an array or a nested object. Once everything is written the message's change
 * flags are cleared, and the finished JSON text is returned.
 */
namespace GraphMail
{
	internal sealed partial class GraphMailClient : AsyncHttpEngine, IMailClient, IConfigurable
	{

		public async System.Threading.Tasks.Task<string> SaveMessage(string messageId)
		{
			// Linear search: loader is set back to null at the end of each pass that does not
			// match, so after the loop it is non-null only on a match. An empty list also leaves
			// it null.
			AsyncMailMessage loader = null;
			int index = 0;
			for (; index < messages.Count; index++)
			{
				loader = (AsyncMailMessage)messages[index];
				if (loader.GetId().Equals(messageId))
				{
					break;
				}
				loader = null;
			}
			if (loader == null)
			{
				// An unknown id returns an empty string instead of throwing, and requestJson is
				// not touched.
				return "";
			}
			await requestJson.ResetAsync();
			await requestJson.OpenObjectAsync();
			await WriteChangedBoolAsync(requestJson, loader, "hasAttachments", loader.HasAttachments());
			await WriteChangedBoolAsync(requestJson, loader, "isDeliveryReceiptRequested", loader.IsDeliveryReceiptRequested());
			await WriteChangedBoolAsync(requestJson, loader, "isDraft", loader.IsDraft());
			await WriteChangedBoolAsync(requestJson, loader, "isRead", loader.IsRead());
			await WriteChangedBoolAsync(requestJson, loader, "isReadReceiptRequested", loader.IsReadReceiptRequested());
			await WriteChangedStringAsync(requestJson, loader, "bodyPreview", loader.GetBodyPreview());
			await WriteChangedStringAsync(requestJson, loader, "conversationId", loader.GetConversationId());
			await WriteChangedStringAsync(requestJson, loader, "conversationIndex", loader.GetConversationIndex());
			await WriteChangedStringAsync(requestJson, loader, "createdDateTime", loader.GetCreatedDateTime());
			await WriteChangedStringAsync(requestJson, loader, "id", loader.GetId());
			await WriteChangedStringAsync(requestJson, loader, "importance", loader.GetImportance());
			await WriteChangedStringAsync(requestJson, loader, "inferenceClassification", loader.GetInferenceClassification());
			await WriteChangedRawAsync(requestJson, loader, "internetMessageHeaders", loader.GetInternetMessageHeaders(), 6);
			await WriteChangedStringAsync(requestJson, loader, "internetMessageId", loader.GetInternetMessageId());
			await WriteChangedStringAsync(requestJson, loader, "lastModifiedDateTime", loader.GetLastModifiedDateTime());
			await WriteChangedStringAsync(requestJson, loader, "parentFolderId", loader.GetParentFolderId());
			await WriteChangedStringAsync(requestJson, loader, "receivedDateTime", loader.GetReceivedDateTime());
			await WriteChangedStringAsync(requestJson, loader, "sentDateTime", loader.GetSentDateTime());
			await WriteChangedStringAsync(requestJson, loader, "subject", loader.GetSubject());
			await WriteChangedStringAsync(requestJson, loader, "webLink", loader.GetWebLink());
			if (loader.IsChanged("categories"))
			{
				// The comma-separated category text becomes a JSON string array, for example
				// "Red,Blue" becomes ["Red","Blue"].
				string[] categories = MailUtils.SplitList(loader.GetCategories(), ",", true);
				await requestJson.WriteNameAsync("categories");
				await requestJson.OpenArrayAsync();
				int i = 0;
				while (i < categories.Length)
				{
					await requestJson.WriteValueAsync(categories[i], JsonDocument.ValueString);
					i++;
				}
				await requestJson.CloseArrayAsync();
				categories = null;
			}
			if (loader.IsChanged("flagStatus"))
			{
				// The single flagStatus value is wrapped in a nested "flag" object rather than
				// written at the top level.
				await requestJson.WriteNameAsync("flag");
				await requestJson.OpenObjectAsync();
				await WriteValueAsync(requestJson, "flagStatus", loader.GetFlagStatus(), 2, false);
				await requestJson.CloseObjectAsync();
			}
			// Both body parts are written whenever either one changed. An edit to content alone
			// therefore also resends contentType.
			if (loader.IsChanged("content") || loader.IsChanged("contentType"))
			{
				await requestJson.WriteNameAsync("body");
				await requestJson.OpenObjectAsync();
				await WriteStringAsync(requestJson, "content", loader.GetContent());
				await WriteStringAsync(requestJson, "contentType", loader.GetContentType());
				await requestJson.CloseObjectAsync();
			}
			await WriteChangedAddressListAsync(requestJson, loader, "bccRecipients", loader.GetBccRecipients());
			await WriteChangedAddressListAsync(requestJson, loader, "ccRecipients", loader.GetCcRecipients());
			await WriteChangedAddressesAsync(requestJson, loader, "from", loader.GetFrom(), false);
			await WriteChangedAddressListAsync(requestJson, loader, "replyTo", loader.GetReplyTo());
			await WriteChangedAddressesAsync(requestJson, loader, "sender", loader.GetSender(), false);
			await WriteChangedAddressListAsync(requestJson, loader, "toRecipients", loader.GetToRecipients());
			// Change flags are cleared here, before the object is closed and returned, so
			// IsChanged no longer reports the edits written in this call.
			loader.ClearChanges();
			await requestJson.CloseObjectAsync();
			return requestJson.GetOutput();
		}

	}

}
