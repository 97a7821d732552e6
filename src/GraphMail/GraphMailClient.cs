using System;

namespace GraphMail
{
	internal sealed partial class GraphMailClient : Logger, IMailClient, IConfigurable
	{
		private bool canRetry = true;

		private bool autoRefresh = false;

		private bool hasNextPage = false;

		private bool isDisposed = false;

		private bool expandItemAttachments = true;

		private int nameFormat = 0;

		private int folderPageSize = 100;

		private int messagePageSize = 100;

		private int maxChunkSize = 2097152;

		private int attachmentChunkSize = 2097152;

		private string responseFormat = "";

		private string apiBaseUrl = "";

		private string nextLink = "";

		private string folderNextLink = "";

		private string deltaLink = "";

		private string refreshToken = "";

		private string clientId = "";

		private string accessToken = "";

		private string tenantId = "";

		private string redirectUri = "";

		private string userId = "";

		private string signature = "";

		private string displayName = "";

		private string mailboxAddress = "";

		private string folderId = "";

		private string messageId = "";

		private string attachmentId = "";

		private string pendingEmail = "";

		private string pendingSubject = "";

		private string targetUser = "";

		private string pendingBody = "";

		private ObjectList selectedIds = new ObjectList();

		private ObjectList attachmentIds = new ObjectList();

		private ObjectList messageIds = new ObjectList();

		private ObjectList loadedFolders = new ObjectList();

		private ObjectList seenIds = new ObjectList();

		private QueryParameterList queryNames = new QueryParameterList();

		private QueryParameterList queryValues = new QueryParameterList();

		private BufferWriter binaryContent = new BufferWriter();

		private bool preserveLink = false;

		private ContactStore primaryHttp = null;

		private ContactStore secondaryHttp = null;

		private OAuthClient oauthClient = null;

		private IMailClient callbackHandler = null;

		public GraphMailClient(object owner, object context) : base(owner, context)
		{
			if (owner is IMailClient)
			{
				callbackHandler = (IMailClient)owner;
			}
			be("application/json");
			primaryHttp = new ContactStore(null, context);
			secondaryHttp = new ContactStore(null, context);
			oauthClient = new OAuthClient(null, context, this);
			oauthClient.k("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "offline_access mail.readwrite mail.send user.read");
		}

		public void SetClientId(string value)
		{
			clientId = value;
		}

		public void SetNextLink(string value)
		{
			nextLink = value;
		}

		public void SetFolderNextLink(string value)
		{
			folderNextLink = value;
		}

		public void SetDeltaLink(string value)
		{
			deltaLink = value;
		}

		public void SetRefreshToken(string value)
		{
			refreshToken = value;
		}

		public void SetHasNextPage(bool value)
		{
			hasNextPage = value;
		}

		public void SetAutoRefresh(bool value)
		{
			autoRefresh = value;
		}

		public void SetAccessToken(string value)
		{
			accessToken = value;
		}

		public void SetTenantId(string value)
		{
			tenantId = value;
		}

		public void SetRedirectUri(string value)
		{
			redirectUri = value;
		}

		public void SetUserId(string value)
		{
			userId = value;
		}

		public void SetSignature(string value)
		{
			signature = value;
		}

		public void SetDisplayName(string value)
		{
			displayName = value;
		}

		public void SetMailboxAddress(string value)
		{
			mailboxAddress = value;
		}

		public void SetFolderId(string value)
		{
			folderId = value;
		}

		public void SetMessageId(string value)
		{
			messageId = value;
		}

		public void SetAttachmentId(string value)
		{
			attachmentId = value;
		}

		public string GetClientId()
		{
			return clientId;
		}

		public bool GetHasNextPage()
		{
			return hasNextPage;
		}

		public bool IsAutoRefresh()
		{
			return autoRefresh;
		}

		public string GetNextLink()
		{
			return nextLink;
		}

		public string GetFolderNextLink()
		{
			return folderNextLink;
		}

		public string GetDeltaLink()
		{
			return deltaLink;
		}

		public string GetAccessToken()
		{
			return accessToken;
		}

		public string GetTenantId()
		{
			return tenantId;
		}

		public string GetRedirectUri()
		{
			return redirectUri;
		}

		public string GetUserId()
		{
			return userId;
		}

		public string GetSignature()
		{
			return signature;
		}

		public string GetDisplayName()
		{
			return displayName;
		}

		public string GetMailboxAddress()
		{
			return mailboxAddress;
		}

		public string GetFolderId()
		{
			return folderId;
		}

		public string GetMessageId()
		{
			return messageId;
		}

		public string GetAttachmentId()
		{
			return attachmentId;
		}

		public string GetRefreshToken()
		{
			return refreshToken;
		}

		public ObjectList GetSelectedIds()
		{
			return selectedIds;
		}

		public ObjectList GetAttachmentIds()
		{
			return attachmentIds;
		}

		public ObjectList GetMessageIds()
		{
			return messageIds;
		}

		public ObjectList GetLoadedFolders()
		{
			return loadedFolders;
		}

		public ObjectList GetSeenIds()
		{
			return seenIds;
		}

		public byte[] GetBinaryContent()
		{
			return binaryContent.j();
		}

		public OAuthCore GetAuthResult()
		{
			return oauthClient.r();
		}

		public override void SetAuthorization(string format)
		{
			responseFormat = format;
			base.SetAuthorization(format);
		}

		public override string GetAuthorization()
		{
			return base.GetAuthorization();
		}

		private void BuildSimpleUrl(int operation)
		{
			BuildRequestUrl(operation, "", "", "");
		}

		private void BuildUrlWithId(int operation, string resourceId)
		{
			BuildRequestUrl(operation, resourceId, "", "");
		}

		private void BuildUrlWithFilter(int operation, string resourceId, string arg)
		{
			BuildRequestUrl(operation, resourceId, arg, "");
		}

		private void BuildRequestUrl(int operation, string resourceId, string arg, string extraArg)
		{
			// When baseUrl is empty, requests go to the Graph v1.0 root; a non-empty baseUrl
			// replaces that root entirely, and "/users/{userId}" or "/me" is appended either
			// way.
			string url = apiBaseUrl.Length > 0 ? apiBaseUrl : "https://graph.microsoft.com/v1.0";
			if (targetUser.Length > 0)
			{
				url += "/users/" + targetUser;
			}
			else
			{
				url += "/me";
			}

			switch (operation)
			{
				case 0:
				case 1:
				{
					// A saved next link is dropped when no ids have been seen yet (a fresh
					// listing) or, for a folder listing, when the link does not contain the
					// requested folder id, so a page link from another folder is never followed.
					// keepMessagesNextLink keeps the link regardless.
					bool staleMessageLink = !StringHelper.IsNullOrEmpty(nextLink) && (seenIds.Count == 0 || (operation == 1 && !nextLink.Contains(resourceId)));
					if (staleMessageLink && !preserveLink)
					{
						nextLink = "";
					}
					if (StringHelper.IsNullOrEmpty(nextLink))
					{
						// Operation 0 lists the whole mailbox, operation 1 lists one folder; both
						// start at the first page with $top set to messagePageSize.
						url += operation == 0 ? "/messages" : "/mailFolders/" + resourceId + "/messages";
						string query = "$top=" + messagePageSize.ToString();
						if (!StringHelper.IsNullOrEmpty(arg))
						{
							query += "&$select=" + TC(arg, true);
						}
						if (!StringHelper.IsNullOrEmpty(extraArg))
						{
							query += "&$filter=" + TC(extraArg, true);
						}
						url += "?" + query;
						// Starting from the first page resets messages, so the next call with a
						// non-empty messagesNextLink and messages still empty would discard that link.
						// Whoever records results must fill messages for paging to continue.
						seenIds.Clear();
					}
					else
					{
						// A next link is already a complete address with the user segment and
						// query, so it replaces url instead of being appended to it.
						url = nextLink;
					}
					break;
				}
				case 36:
				{
					// A search link is reused only if it still contains the encoded search text;
					// searching for different text starts over from page one.
					bool staleSearchLink = !StringHelper.IsNullOrEmpty(nextLink) && (seenIds.Count == 0 || !nextLink.Contains(TC(arg, true)));
					if (staleSearchLink && !preserveLink)
					{
						nextLink = "";
					}
					if (StringHelper.IsNullOrEmpty(nextLink))
					{
						url += "/messages";
						string query = "$top=" + messagePageSize.ToString();
						if (!StringHelper.IsNullOrEmpty(arg))
						{
							// $search goes in arg and $select in extraArg here, the reverse of
							// operations 0 and 1, where arg is $select and extraArg is $filter.
							query += "&$search=" + TC(arg, true);
						}
						if (!StringHelper.IsNullOrEmpty(extraArg))
						{
							query += "&$select=" + TC(extraArg, true);
						}
						url += "?" + query;
						seenIds.Clear();
					}
					else
					{
						url = nextLink;
					}
					break;
				}
				case 2:
					// Unlike the message listings, a delta link is discarded without regard to
					// keepMessagesNextLink, whenever messages is empty or the link lacks the folder id.
					if (!StringHelper.IsNullOrEmpty(deltaLink) && (seenIds.Count == 0 || !deltaLink.Contains(resourceId)))
					{
						deltaLink = "";
					}
					if (StringHelper.IsNullOrEmpty(deltaLink))
					{
						url += "/mailFolders/" + resourceId + "/messages/delta?$top=" + messagePageSize.ToString();
						if (!StringHelper.IsNullOrEmpty(arg))
						{
							url += "&$select=" + TC(arg, true);
						}
						seenIds.Clear();
					}
					else
					{
						// The stored delta link is used as is, which returns only changes since
						// the round that produced it.
						url = deltaLink;
					}
					break;
				case 3:
					url += "/messages";
					break;
				case 4:
					url += "/messages/" + resourceId + "/createForward";
					break;
				case 5:
					url += "/messages/" + resourceId + "/createReply";
					break;
				case 6:
					url += "/messages/" + resourceId + "/createReplyAll";
					break;
				case 7:
					url += "/messages/" + resourceId;
					if (!StringHelper.IsNullOrEmpty(arg))
					{
						url += "?$select=" + TC(arg, true);
					}
					break;
				case 8:
				case 9:
					url += "/messages/" + resourceId;
					break;
				case 38:
					url += "/messages/" + resourceId + "/$value";
					break;
				case 10:
					url += "/messages/" + resourceId + "/copy";
					break;
				case 11:
					url += "/messages/" + resourceId + "/move";
					break;
				case 12:
					url += "/messages/" + resourceId + "/send";
					break;
				case 32:
				case 40:
					url += "/sendMail";
					break;
				case 33:
					url += "/messages/" + resourceId + "/forward";
					break;
				case 34:
					url += "/messages/" + resourceId + "/reply";
					break;
				case 35:
					url += "/messages/" + resourceId + "/replyAll";
					break;
				case 13:
					url += "/messages/" + resourceId + "/attachments";
					if (expandItemAttachments)
					{
						// With listItemAttachments on, the query already holds "?", so $select
						// must be joined with "&"; the check below picks the separator.
						url += "?$expand=microsoft.graph.itemattachment/item";
					}
					if (!StringHelper.IsNullOrEmpty(arg))
					{
						url += (url.Contains("?") ? "&" : "?") + "$select=" + TC(arg, true);
					}
					break;
				case 14:
					url += "/messages/" + resourceId + "/attachments";
					break;
				case 15:
				case 16:
					// arg is added to the attachment path without encoding, unlike the $select and
					// $filter values elsewhere.
					url += "/messages/" + resourceId + "/attachments/" + arg;
					break;
				case 17:
				case 18:
					url += "/outlook/masterCategories";
					break;
				case 19:
				case 20:
				case 21:
					url += "/outlook/masterCategories/" + resourceId;
					break;
				case 22:
					// Folder paging restarts whenever folders is empty; the first-page
					// branch clears that list, so callers must fill it before asking for the next
					// page.
					if (!StringHelper.IsNullOrEmpty(folderNextLink) && loadedFolders.Count == 0)
					{
						folderNextLink = "";
					}
					if (StringHelper.IsNullOrEmpty(folderNextLink))
					{
						url += "/mailFolders?$expand=childFolders&$top=" + folderPageSize.ToString();
						loadedFolders.Clear();
					}
					else
					{
						url = folderNextLink;
					}
					break;
				case 25:
					url += "/mailFolders";
					break;
				case 24:
					// Folder delta shares deltaLink with message delta (operation 2), so switching
					// between the two invalidates or misuses the other's link.
					if (!StringHelper.IsNullOrEmpty(deltaLink) && loadedFolders.Count == 0)
					{
						deltaLink = "";
					}
					if (StringHelper.IsNullOrEmpty(deltaLink))
					{
						url += "/mailFolders/delta";
						if (!StringHelper.IsNullOrEmpty(arg))
						{
							url += "?$select=" + TC(arg, true);
						}
						loadedFolders.Clear();
					}
					else
					{
						url = deltaLink;
					}
					break;
				case 23:
					// A child-folder page link is kept only if it contains the parent folder id,
					// so listings of different parents do not mix pages.
					if (!StringHelper.IsNullOrEmpty(folderNextLink) && (loadedFolders.Count == 0 || !folderNextLink.Contains(resourceId)))
					{
						folderNextLink = "";
					}
					if (StringHelper.IsNullOrEmpty(folderNextLink))
					{
						url += "/mailFolders/" + resourceId + "/childFolders?$expand=childFolders&$top=" + folderPageSize.ToString();
						loadedFolders.Clear();
					}
					else
					{
						url = folderNextLink;
					}
					break;
				case 26:
					url += "/mailFolders/" + resourceId + "/childFolders";
					break;
				case 27:
				case 28:
				case 29:
					url += "/mailFolders/" + resourceId;
					break;
				case 30:
					url += "/mailFolders/" + resourceId + "/copy";
					break;
				case 31:
					url += "/mailFolders/" + resourceId + "/move";
					break;
				case 39:
					url += "/messages/" + resourceId + "/attachments/createUploadSession";
					break;
			}

			// Extra query pairs are added after every operation, including onto a reused next or
			// delta link. Names go in unencoded and values encoded; queryParamNames and queryParamValues are
			// read by the same index, so they must stay the same length.
			for (int index = 0; index < queryNames.s(); index++)
			{
				url += url.Contains("?") ? "&" : "?";
				url += queryNames.u(index) + "=" + TC(queryValues.u(index), true);
			}
			bC(url);
		}

		private string FormatRecipient(FolderInfo recipient)
		{
			// Name and address stay empty if the entry lacks them, so an entry with neither gives
			// an empty string.
			string name = "";
			string address = "";
			// The name and address fields sit one level below the recipient entry, hence the two
			// r() calls before walking siblings.
			FolderInfo child = recipient.r().r();
			while (child != null)
			{
				// Children whose I() is 5 are skipped both here and in FormatRecipients.
				if (child.G() != 5)
				{
					if (child.d().Equals("name"))
					{
						name = child.Wq();
					}
					else if (child.d().Equals("address"))
					{
						address = child.Wq();
					}
				}
				child = child.y();
			}
			if (nameFormat == 0 && name.Length > 0)
			{
				return "\"" + name + "\" " + address;
			}
			return address;
		}

		private string FormatRecipients(FolderInfo recipients)
		{
			string result = "";
			FolderInfo entry = recipients.r();
			while (entry != null)
			{
				if (entry.G() != 5)
				{
					// Entries are joined with a bare comma and no space; an empty list gives "".
					// An entry that formats as "" still adds a comma.
					if (result.Length > 0)
					{
						result += ",";
					}
					result += FormatRecipient(entry);
				}
				entry = entry.y();
			}
			return result;
		}
	}
}
