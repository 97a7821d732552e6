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
			for (; index < seenIds.Count; index++)
			{
				loader = (AttachmentLoader)seenIds[index];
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
			await primaryHttp.ResetAsync();
			await primaryHttp.OpenObjectAsync();
			await o(primaryHttp, loader, "hasAttachments", loader.n());
			await o(primaryHttp, loader, "isDeliveryReceiptRequested", loader.u());
			await o(primaryHttp, loader, "isDraft", loader.d());
			await o(primaryHttp, loader, "isRead", loader.I());
			await o(primaryHttp, loader, "isReadReceiptRequested", loader.q());
			await j(primaryHttp, loader, "bodyPreview", loader.e());
			await j(primaryHttp, loader, "conversationId", loader.s());
			await j(primaryHttp, loader, "conversationIndex", loader.ay());
			await j(primaryHttp, loader, "createdDateTime", loader.aa());
			await j(primaryHttp, loader, "id", loader.au());
			await j(primaryHttp, loader, "importance", loader.ag());
			await j(primaryHttp, loader, "inferenceClassification", loader.aW());
			await u(primaryHttp, loader, "internetMessageHeaders", loader.ad(), 6);
			await j(primaryHttp, loader, "internetMessageId", loader.aI());
			await j(primaryHttp, loader, "lastModifiedDateTime", loader.aq());
			await j(primaryHttp, loader, "parentFolderId", loader.aP());
			await j(primaryHttp, loader, "receivedDateTime", loader.aM());
			await j(primaryHttp, loader, "sentDateTime", loader.aK());
			await j(primaryHttp, loader, "subject", loader.av());
			await j(primaryHttp, loader, "webLink", loader.aR());
			// Optional groups are written only when the entry has the field, so absent data
			// produces no empty array or object.
			if (loader.O("categories"))
			{
				// The stored categories are one comma-separated string, split here into separate
				// array elements.
				string[] categories = StringHelper.SplitList(loader.X(), ",", true);
				await primaryHttp.WriteNameAsync("categories");
				await primaryHttp.OpenArrayAsync();
				int i = 0;
				while (i < categories.Length)
				{
					await primaryHttp.WriteValueAsync(categories[i], 2);
					i++;
				}
				await primaryHttp.CloseArrayAsync();
				categories = null;
			}
			if (loader.O("flagStatus"))
			{
				await primaryHttp.WriteNameAsync("flag");
				await primaryHttp.OpenObjectAsync();
				await S(primaryHttp, "flagStatus", loader.an(), 2, false);
				await primaryHttp.CloseObjectAsync();
			}
			// The body object is emitted if either part is present; the other part is still
			// written.
			if (loader.O("content") || loader.O("contentType"))
			{
				await primaryHttp.WriteNameAsync("body");
				await primaryHttp.OpenObjectAsync();
				await o(primaryHttp, "content", loader.f());
				await o(primaryHttp, "contentType", loader.v());
				await primaryHttp.CloseObjectAsync();
			}
			await b(primaryHttp, loader, "bccRecipients", loader.M());
			await b(primaryHttp, loader, "ccRecipients", loader.O());
			await F(primaryHttp, loader, "from", loader.aT(), false);
			await b(primaryHttp, loader, "replyTo", loader.aC());
			await F(primaryHttp, loader, "sender", loader.af(), false);
			await b(primaryHttp, loader, "toRecipients", loader.aJ());
			// Called only after every field has been read from the entry.
			loader.y();
			await primaryHttp.CloseObjectAsync();
			// The text is taken only after the outer object is closed.
			return primaryHttp.r();
		}

	}

}
