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
				if (loader.Gi().Equals(messageId))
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
			await primaryHttp.z();
			await primaryHttp.Xu();
			await o(primaryHttp, loader, "hasAttachments", loader.G());
			await o(primaryHttp, loader, "isDeliveryReceiptRequested", loader.n());
			await o(primaryHttp, loader, "isDraft", loader.k());
			await o(primaryHttp, loader, "isRead", loader.u());
			await o(primaryHttp, loader, "isReadReceiptRequested", loader.e());
			await j(primaryHttp, loader, "bodyPreview", loader.A());
			await j(primaryHttp, loader, "conversationId", loader.b());
			await j(primaryHttp, loader, "conversationIndex", loader.z());
			await j(primaryHttp, loader, "createdDateTime", loader.Gs());
			await j(primaryHttp, loader, "id", loader.Gi());
			await j(primaryHttp, loader, "importance", loader.GV());
			await j(primaryHttp, loader, "inferenceClassification", loader.Gk());
			await u(primaryHttp, loader, "internetMessageHeaders", loader.Gu(), 6);
			await j(primaryHttp, loader, "internetMessageId", loader.Go());
			await j(primaryHttp, loader, "lastModifiedDateTime", loader.Ge());
			await j(primaryHttp, loader, "parentFolderId", loader.GJ());
			await j(primaryHttp, loader, "receivedDateTime", loader.Gc());
			await j(primaryHttp, loader, "sentDateTime", loader.GA());
			await j(primaryHttp, loader, "subject", loader.Gf());
			await j(primaryHttp, loader, "webLink", loader.GR());
			// Optional groups are written only when the entry has the field, so absent data
			// produces no empty array or object.
			if (loader.BN("categories"))
			{
				// The stored categories are one comma-separated string, split here into separate
				// array elements.
				string[] categories = StringHelper.v(loader.f(), ",", true);
				await primaryHttp.L("categories");
				await primaryHttp.XO();
				int i = 0;
				while (i < categories.Length)
				{
					await primaryHttp.s(categories[i], 2);
					i++;
				}
				await primaryHttp.XH();
				categories = null;
			}
			if (loader.BN("flagStatus"))
			{
				await primaryHttp.L("flag");
				await primaryHttp.Xu();
				await S(primaryHttp, "flagStatus", loader.GG(), 2, false);
				await primaryHttp.XV();
			}
			// The body object is emitted if either part is present; the other part is still
			// written.
			if (loader.BN("content") || loader.BN("contentType"))
			{
				await primaryHttp.L("body");
				await primaryHttp.Xu();
				await o(primaryHttp, "content", loader.q());
				await o(primaryHttp, "contentType", loader.d());
				await primaryHttp.XV();
			}
			await b(primaryHttp, loader, "bccRecipients", loader.c());
			await b(primaryHttp, loader, "ccRecipients", loader.p());
			await F(primaryHttp, loader, "from", loader.Gn(), false);
			await b(primaryHttp, loader, "replyTo", loader.Gq());
			await F(primaryHttp, loader, "sender", loader.Gd(), false);
			await b(primaryHttp, loader, "toRecipients", loader.Gh());
			// Called only after every field has been read from the entry.
			loader.s();
			await primaryHttp.XV();
			// The text is taken only after the outer object is closed.
			return primaryHttp.u();
		}

	}

}
