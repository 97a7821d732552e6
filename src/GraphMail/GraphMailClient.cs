/*
 * Builds Microsoft Graph mail request URLs and keeps the client state those requests use: message
 * fields to compose, paging and delta links, result lists, extra query pairs and an OAuth client.
 * The constructor sets a JSON content type, creates the request and response JSON documents, and
 * presets the OAuth client with the Microsoft identity platform endpoints and mail scopes. Every
 * BuildRequestUrl overload funnels into the four-argument version, which picks the root and user
 * segment, adds the path for an operation code, appends extra query pairs and hands the result to
 * SetUrl. The listing operations reuse a saved next or delta link only while the matching messages
 * or folders list is non-empty, so results must be recorded between page requests.
 * FormatRecipients turns a JSON recipient array into one comma-separated string through
 * FormatRecipient.
 */
using System;

namespace GraphMail
{
	internal sealed partial class GraphMailClient : AsyncHttpEngine, IMailClient, IConfigurable
	{
		private bool closeStreamAfterTransfer = true;

		private bool deliveryReceiptRequested = false;

		private bool readReceiptRequested = false;

		private bool includeNestedItemAttachments = false;

		private bool listItemAttachments = true;

		/// <summary>
		/// Selects the recipient format in FormatRecipient: 0 writes a quoted display name before
		/// the address when a name exists, and any other value writes the bare address.
		/// </summary>
		private int addressFormat = 0;

		/// <summary>
		/// Sent as $top on the first page of the folder listings (operations 22 and 23), so 100
		/// asks for up to 100 folders per page.
		/// </summary>
		private int folderPageSize = 100;

		/// <summary>
		/// Sent as $top on the first page of the message listing, search and message delta
		/// operations.
		/// </summary>
		private int messagePageSize = 100;

		/// <summary>
		/// 2097152 is 2 × 1024 × 1024.
		/// </summary>
		private int attachmentSimpleUploadLimit = 2097152;

		private int attachmentFragmentSize = 2097152;

		/// <summary>
		/// Keeps the last value given to SetAuthorization, while GetAuthorization reads the base
		/// class value instead.
		/// </summary>
		private string authorization = "";

		private string baseUrl = "";

		private string messagesNextLink = "";

		private string foldersNextLink = "";

		/// <summary>
		/// Shared by the message delta (operation 2) and folder delta (operation 24) branches, so
		/// each branch may discard a link saved by the other.
		/// </summary>
		private string deltaLink = "";

		private string deltaNextLink = "";

		private string select = "";

		private string bccRecipients = "";

		private string bodyContent = "";

		private string bodyContentType = "";

		private string ccRecipients = "";

		private string fromAddress = "";

		private string importance = "";

		private string internetMessageHeaders = "";

		private string replyToRecipients = "";

		private string subject = "";

		private string toRecipients = "";

		private string preferHeader = "";

		private string mimeContent = "";

		private string userId = "";

		private string mimeMessage = "";

		private ItemList outgoingAttachments = new ItemList();

		private ItemList attachments = new ItemList();

		private ItemList categories = new ItemList();

		private ItemList folders = new ItemList();

		private ItemList messages = new ItemList();

		/// <summary>
		/// Paired by index with queryParamValues when BuildRequestUrl appends extra query pairs;
		/// both lists need the same number of entries.
		/// </summary>
		private ParamList queryParamNames = new ParamList();

		private ParamList queryParamValues = new ParamList();

		private BinaryBuffer messageContent = new BinaryBuffer();

		/// <summary>
		/// When true, operations 0, 1 and 36 follow a saved messagesNextLink even when it looks
		/// stale; the delta and folder branches ignore this flag.
		/// </summary>
		private bool keepMessagesNextLink = false;

		private AsyncJsonDocument requestJson = null;

		private AsyncJsonDocument responseJson = null;

		private OAuthClient oauthClient = null;

		/// <summary>
		/// Set only when the owner implements IMailClient; otherwise it stays null.
		/// </summary>
		private IMailClient host = null;

		public GraphMailClient(object owner, object context) : base(owner, context)
		{
			if (owner is IMailClient)
			{
				host = (IMailClient)owner;
			}
			// Every request from this client is sent as JSON unless the content type is changed
			// later.
			SetContentType("application/json");
			requestJson = new AsyncJsonDocument(null, context);
			responseJson = new AsyncJsonDocument(null, context);
			oauthClient = new OAuthClient(null, context, this);
			// The scope string asks for offline access plus mail read/write, mail send and user
			// read permissions.
			oauthClient.Reset("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "offline_access mail.readwrite mail.send user.read");
		}

		public void SetSelect(string value)
		{
			select = value;
		}

		public void SetMessagesNextLink(string value)
		{
			messagesNextLink = value;
		}

		public void SetFoldersNextLink(string value)
		{
			foldersNextLink = value;
		}

		public void SetDeltaLink(string value)
		{
			deltaLink = value;
		}

		public void SetDeltaNextLink(string value)
		{
			deltaNextLink = value;
		}

		public void SetReadReceiptRequested(bool value)
		{
			readReceiptRequested = value;
		}

		public void SetDeliveryReceiptRequested(bool value)
		{
			deliveryReceiptRequested = value;
		}

		public void SetBccRecipients(string value)
		{
			bccRecipients = value;
		}

		public void SetBodyContent(string value)
		{
			bodyContent = value;
		}

		public void SetBodyContentType(string value)
		{
			bodyContentType = value;
		}

		public void SetCcRecipients(string value)
		{
			ccRecipients = value;
		}

		public void SetFromAddress(string value)
		{
			fromAddress = value;
		}

		public void SetImportance(string value)
		{
			importance = value;
		}

		public void SetInternetMessageHeaders(string value)
		{
			internetMessageHeaders = value;
		}

		public void SetReplyToRecipients(string value)
		{
			replyToRecipients = value;
		}

		public void SetSubject(string value)
		{
			subject = value;
		}

		public void SetToRecipients(string value)
		{
			toRecipients = value;
		}

		public string GetSelect()
		{
			return select;
		}

		public bool IsReadReceiptRequested()
		{
			return readReceiptRequested;
		}

		public bool IsDeliveryReceiptRequested()
		{
			return deliveryReceiptRequested;
		}

		public string GetMessagesNextLink()
		{
			return messagesNextLink;
		}

		public string GetFoldersNextLink()
		{
			return foldersNextLink;
		}

		public string GetDeltaLink()
		{
			return deltaLink;
		}

		public string GetBccRecipients()
		{
			return bccRecipients;
		}

		public string GetBodyContent()
		{
			return bodyContent;
		}

		public string GetBodyContentType()
		{
			return bodyContentType;
		}

		public string GetCcRecipients()
		{
			return ccRecipients;
		}

		public string GetFromAddress()
		{
			return fromAddress;
		}

		public string GetImportance()
		{
			return importance;
		}

		public string GetInternetMessageHeaders()
		{
			return internetMessageHeaders;
		}

		public string GetReplyToRecipients()
		{
			return replyToRecipients;
		}

		public string GetSubject()
		{
			return subject;
		}

		public string GetToRecipients()
		{
			return toRecipients;
		}

		public string GetDeltaNextLink()
		{
			return deltaNextLink;
		}

		public ItemList GetOutgoingAttachments()
		{
			return outgoingAttachments;
		}

		public ItemList GetAttachments()
		{
			return attachments;
		}

		public ItemList GetCategories()
		{
			return categories;
		}

		public ItemList GetFolders()
		{
			return folders;
		}

		public ItemList GetMessages()
		{
			return messages;
		}

		public byte[] GetMessageContent()
		{
			return messageContent.ToArray();
		}

		public OAuthConfig GetOAuthState()
		{
			return oauthClient.GetConfig();
		}

		/// <summary>
		/// Stores the value locally and also passes it on, so the base class still applies it to
		/// requests.
		/// </summary>
		public override void SetAuthorization(string format)
		{
			authorization = format;
			base.SetAuthorization(format);
		}

		public override string GetAuthorization()
		{
			return base.GetAuthorization();
		}

		/// <summary>
		/// The shorter overloads fill the missing arguments with empty strings, which the
		/// four-argument version treats as absent.
		/// </summary>
		private void BuildRequestUrl(int operation)
		{
			BuildRequestUrl(operation, "", "", "");
		}

		private void BuildRequestUrl(int operation, string resourceId)
		{
			BuildRequestUrl(operation, resourceId, "", "");
		}

		private void BuildRequestUrl(int operation, string resourceId, string arg)
		{
			BuildRequestUrl(operation, resourceId, arg, "");
		}

		private void BuildRequestUrl(int operation, string resourceId, string arg, string extraArg)
		{
			// When baseUrl is empty, requests go to the Graph v1.0 root; a non-empty baseUrl
			// replaces that root entirely, and "/users/{userId}" or "/me" is appended either
			// way.
			string url = baseUrl.Length > 0 ? baseUrl : "https://graph.microsoft.com/v1.0";
			if (userId.Length > 0)
			{
				url += "/users/" + userId;
			}
			else
			{
				url += "/me";
			}

			// An operation code not listed here adds no path, leaving the URL at the root plus the
			// user segment, followed by any extra query pairs.
			switch (operation)
			{
				case 0:
				case 1:
				{
					// A saved next link is dropped when no ids have been seen yet (a fresh
					// listing) or, for a folder listing, when the link does not contain the
					// requested folder id, so a page link from another folder is never followed.
					// keepMessagesNextLink keeps the link regardless.
					bool staleMessageLink = !MailUtils.IsNullOrEmpty(messagesNextLink) && (messages.Count == 0 || (operation == 1 && !messagesNextLink.Contains(resourceId)));
					if (staleMessageLink && !keepMessagesNextLink)
					{
						messagesNextLink = "";
					}
					if (MailUtils.IsNullOrEmpty(messagesNextLink))
					{
						url += operation == 0 ? "/messages" : "/mailFolders/" + resourceId + "/messages";
						// With the defaults and arg "subject", operation 0 builds the root plus
						// "/me/messages?$top=100&$select=subject".
						string query = "$top=" + messagePageSize.ToString();
						if (!MailUtils.IsNullOrEmpty(arg))
						{
							query += "&$select=" + UrlEncode(arg, true);
						}
						if (!MailUtils.IsNullOrEmpty(extraArg))
						{
							query += "&$filter=" + UrlEncode(extraArg, true);
						}
						url += "?" + query;
						// Starting from the first page resets messages, so the next call with a
						// non-empty messagesNextLink and messages still empty would discard that link.
						// Whoever records results must fill messages for paging to continue.
						messages.Clear();
					}
					else
					{
						url = messagesNextLink;
					}
					break;
				}
				case 36:
				{
					// A search link is kept only while it contains the encoded search text, so
					// changing the search term starts again from the first page.
					bool staleSearchLink = !MailUtils.IsNullOrEmpty(messagesNextLink) && (messages.Count == 0 || !messagesNextLink.Contains(UrlEncode(arg, true)));
					if (staleSearchLink && !keepMessagesNextLink)
					{
						messagesNextLink = "";
					}
					if (MailUtils.IsNullOrEmpty(messagesNextLink))
					{
						url += "/messages";
						// Here arg is the $search term and extraArg the $select list, the reverse
						// of operations 0 and 1, where arg is $select and extraArg is $filter.
						string query = "$top=" + messagePageSize.ToString();
						if (!MailUtils.IsNullOrEmpty(arg))
						{
							query += "&$search=" + UrlEncode(arg, true);
						}
						if (!MailUtils.IsNullOrEmpty(extraArg))
						{
							query += "&$select=" + UrlEncode(extraArg, true);
						}
						url += "?" + query;
						messages.Clear();
					}
					else
					{
						url = messagesNextLink;
					}
					break;
				}
				case 2:
					// Unlike the message listings, a delta link is discarded without regard to
					// keepMessagesNextLink, whenever messages is empty or the link lacks the folder id.
					if (!MailUtils.IsNullOrEmpty(deltaLink) && (messages.Count == 0 || !deltaLink.Contains(resourceId)))
					{
						deltaLink = "";
					}
					if (MailUtils.IsNullOrEmpty(deltaLink))
					{
						// Only the first delta request carries $top and $select; later rounds
						// follow the saved deltaLink as is.
						url += "/mailFolders/" + resourceId + "/messages/delta?$top=" + messagePageSize.ToString();
						if (!MailUtils.IsNullOrEmpty(arg))
						{
							url += "&$select=" + UrlEncode(arg, true);
						}
						messages.Clear();
					}
					else
					{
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
					// Operation 7 reads one message and can narrow its fields with $select, while
					// 8 and 9 build the same URL with no query.
					url += "/messages/" + resourceId;
					if (!MailUtils.IsNullOrEmpty(arg))
					{
						url += "?$select=" + UrlEncode(arg, true);
					}
					break;
				case 8:
				case 9:
					url += "/messages/" + resourceId;
					break;
				case 38:
					// Points at the message's raw content rather than its JSON form.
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
					// Operations 32 and 40 both target the user-level send endpoint, so no message
					// id is needed.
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
					if (listItemAttachments)
					{
						// With listItemAttachments on, the query already holds "?", so $select
						// must be joined with "&"; the check below picks the separator.
						url += "?$expand=microsoft.graph.itemattachment/item";
					}
					if (!MailUtils.IsNullOrEmpty(arg))
					{
						url += (url.Contains("?") ? "&" : "?") + "$select=" + UrlEncode(arg, true);
					}
					break;
				case 14:
					url += "/messages/" + resourceId + "/attachments";
					break;
				case 15:
				case 16:
					// The attachment id in arg is appended without URL encoding, unlike the
					// $select and $filter values.
					url += "/messages/" + resourceId + "/attachments/" + arg;
					break;
				case 17:
				case 18:
					// Operations 17 and 18 share the category collection URL; 19 to 21 add a
					// category id.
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
					if (!MailUtils.IsNullOrEmpty(foldersNextLink) && folders.Count == 0)
					{
						foldersNextLink = "";
					}
					if (MailUtils.IsNullOrEmpty(foldersNextLink))
					{
						url += "/mailFolders?$expand=childFolders&$top=" + folderPageSize.ToString();
						folders.Clear();
					}
					else
					{
						url = foldersNextLink;
					}
					break;
				case 25:
					url += "/mailFolders";
					break;
				case 24:
					// The folder delta drops a saved link only when folders is empty; unlike the
					// message delta it does not check for a folder id.
					if (!MailUtils.IsNullOrEmpty(deltaLink) && folders.Count == 0)
					{
						deltaLink = "";
					}
					if (MailUtils.IsNullOrEmpty(deltaLink))
					{
						url += "/mailFolders/delta";
						if (!MailUtils.IsNullOrEmpty(arg))
						{
							url += "?$select=" + UrlEncode(arg, true);
						}
						folders.Clear();
					}
					else
					{
						url = deltaLink;
					}
					break;
				case 23:
					// A child-folder page link is also dropped when it lacks the parent folder id,
					// so paging never continues under a different parent.
					if (!MailUtils.IsNullOrEmpty(foldersNextLink) && (folders.Count == 0 || !foldersNextLink.Contains(resourceId)))
					{
						foldersNextLink = "";
					}
					if (MailUtils.IsNullOrEmpty(foldersNextLink))
					{
						url += "/mailFolders/" + resourceId + "/childFolders?$expand=childFolders&$top=" + folderPageSize.ToString();
						folders.Clear();
					}
					else
					{
						url = foldersNextLink;
					}
					break;
				case 26:
					url += "/mailFolders/" + resourceId + "/childFolders";
					break;
				case 27:
				case 28:
				case 29:
					// Operations 27 to 29 produce the same single-folder URL.
					url += "/mailFolders/" + resourceId;
					break;
				case 30:
					url += "/mailFolders/" + resourceId + "/copy";
					break;
				case 31:
					url += "/mailFolders/" + resourceId + "/move";
					break;
				case 39:
					// Builds the URL for an attachment upload session on the given message.
					url += "/messages/" + resourceId + "/attachments/createUploadSession";
					break;
			}

			// Extra query pairs are added after every operation, including onto a reused next or
			// delta link. Names go in unencoded and values encoded; queryParamNames and queryParamValues are
			// read by the same index, so they must stay the same length.
			for (int index = 0; index < queryParamNames.Count(); index++)
			{
				url += url.Contains("?") ? "&" : "?";
				url += queryParamNames.Get(index) + "=" + UrlEncode(queryParamValues.Get(index), true);
			}
			// The finished URL is handed to the base engine; nothing is sent here.
			SetUrl(url);
		}

		/// <summary>
		/// Reads the first child of a recipient entry and scans its children for "name" and
		/// "address"; when either is missing it stays an empty string.
		/// </summary>
		private string FormatRecipient(JsonNode recipient)
		{
			string name = "";
			string address = "";
			// The name and address fields sit one level below the recipient entry, hence the two
			// GetFirstChild() calls before walking siblings.
			JsonNode child = recipient.GetFirstChild().GetFirstChild();
			while (child != null)
			{
				// Null children are skipped both here and in FormatRecipients.
				if (child.GetValueType() != JsonNode.TypeNull)
				{
					if (child.GetName().Equals("name"))
					{
						name = child.GetText();
					}
					else if (child.GetName().Equals("address"))
					{
						address = child.GetText();
					}
				}
				child = child.GetNextSibling();
			}
			// For a name N and address A, format 0 returns "\"N\" A"; with an empty name, or any
			// other format value, it returns just A.
			if (addressFormat == 0 && name.Length > 0)
			{
				return "\"" + name + "\" " + address;
			}
			return address;
		}

		/// <summary>
		/// Joins the formatted entries with commas and no spaces; with format 1, entries for A1,
		/// null and A2 give "A1,A2", and an empty array gives "".
		/// </summary>
		private string FormatRecipients(JsonNode recipients)
		{
			string result = "";
			JsonNode entry = recipients.GetFirstChild();
			while (entry != null)
			{
				if (entry.GetValueType() != JsonNode.TypeNull)
				{
					// The comma goes in before each entry after the first, so a skipped null entry
					// never leaves a stray or doubled separator.
					if (result.Length > 0)
					{
						result += ",";
					}
					result += FormatRecipient(entry);
				}
				entry = entry.GetNextSibling();
			}
			return result;
		}
	}
}
