/*
 * Sends mail requests to the Graph REST API and caches what comes back. Most public operations
 * check their ids, call BuildRequestUrl with a numeric request code to set the URL, then call
 * ExecuteRequest with the same code. ExecuteRequest sends the body, parses the reply into
 * responseJson and, for many codes, updates the cached messages, folders, attachments or
 * categories lists. Listings page through results by keeping the server's next link in a field and
 * reusing it on the following call until the link comes back empty. Outgoing mail is built from
 * the Set* fields and the outgoing attachment list into the shared requestJson writer. Settings
 * and walking the last parsed reply go through the string-keyed GetProperty dispatcher, and events
 * are forwarded to the owner when it implements IGraphEngineHost.
 */
using System;
using System.IO;

namespace GraphMail {
/// <summary>
/// One instance holds the compose fields, the paging links and the result lists between calls. It
/// is meant to be driven step by step, because later requests read what earlier ones left behind.
/// </summary>
internal sealed class MailGraphClient : HttpEngine, IGraphEngineHost, IMailObject {
/// <summary>
/// Used by BuildRequestUrl and SendCustomRequest whenever the BaseURL setting is empty.
/// </summary>
const System.String DefaultBaseUrl = "https://graph.microsoft.com/v1.0";
/// <summary>
/// When true, a caller-supplied attachment stream is closed once request 14 or the chunked upload
/// (request 39) has read it.
/// </summary>
private bool closeStreamAfterTransfer = true;
private bool deliveryReceiptRequested = false;
private bool readReceiptRequested = false;
/// <summary>
/// When true, AddItemAttachment also lists the attached item's own attachments, and request 14
/// copies that list into the item JSON.
/// </summary>
private bool includeNestedItemAttachments = false;
/// <summary>
/// When true, the attachment list URL adds an $expand, so item attachments come back with their
/// embedded message for ParseAttachment to read.
/// </summary>
private bool listItemAttachments = true;
/// <summary>
/// 0 means addresses are read and written as a quoted display name followed by the address, for
/// example "Team" addr1. Any other value uses the bare address only.
/// </summary>
private int addressFormat = 0;
/// <summary>
/// Sent as $top on the first page of a folder listing. Later pages use the server's next link as it
/// stands.
/// </summary>
private int folderPageSize = 100;
/// <summary>
/// Sent as $top on the first page of message lists, searches and message delta requests.
/// </summary>
private int messagePageSize = 100;
/// <summary>
/// Default of 2,097,152 bytes (2 * 1024 * 1024). AddFileAttachment sends a larger attachment
/// through an upload session instead of a single POST.
/// </summary>
private int attachmentSimpleUploadLimit = 2097152;
/// <summary>
/// Bytes per chunk in the upload session loop. It also sets the size of the buffer that each chunk
/// is read into.
/// </summary>
private int attachmentFragmentSize = 2097152;
/// <summary>
/// Set only through SetAccessToken. ExecuteRequest treats an empty value as its cue to fetch a
/// token from the OAuth client.
/// </summary>
private System.String accessToken = "";
private System.String baseUrl = "";
/// <summary>
/// Holds the next-page URL of the last message list or search. A non-empty value makes the next
/// list call continue from it instead of starting over.
/// </summary>
private System.String messagesNextLink = "";
private System.String foldersNextLink = "";
/// <summary>
/// Shared by message delta (request 2) and folder delta (request 24). A delta of one kind can
/// therefore pick up a link that the other left behind, unless the clearing checks in
/// BuildRequestUrl drop it first.
/// </summary>
private System.String deltaNextLink = "";
private System.String deltaLink = "";
/// <summary>
/// Passed as $select to list, get, search, attachment-list and delta requests. An empty value adds
/// no $select.
/// </summary>
private System.String selectProperties = "";
/// <summary>
/// Address fields hold comma-separated lists in the format chosen by addressFormat. WriteAddresses
/// splits them when the request JSON is built.
/// </summary>
private System.String bccRecipients = "";
private System.String bodyContent = "";
private System.String bodyContentType = "";
private System.String ccRecipients = "";
private System.String fromAddress = "";
private System.String importance = "";
private System.String internetMessageHeaders = "";
private System.String replyToRecipients = "";
private System.String subject = "";
private System.String toRecipients = "";
/// <summary>
/// When non-empty it is sent as a Prefer header on message list, search, get and MIME requests.
/// </summary>
private System.String preferHeader = "";
/// <summary>
/// Text of the last message fetched by GetMessageMime. It is read only inside this class.
/// </summary>
private System.String mimeContent = "";
/// <summary>
/// When set, URLs are built under /users/{userId} instead of /me.
/// </summary>
private System.String userId = "";
/// <summary>
/// A non-empty value makes SendMail post this MIME text instead of a JSON message built from the
/// compose fields.
/// </summary>
private System.String mimeMessage = "";
/// <summary>
/// Attachments for the message being composed. BuildMessageJson embeds each of them, and
/// AddFileAttachment takes its entry 0 when called without a local file.
/// </summary>
private ItemList outgoingAttachments = new ItemList();
/// <summary>
/// Result lists keep their newest single-item result at index 0. Listing calls append in server
/// order after clearing the list on a first page.
/// </summary>
private ItemList attachments = new ItemList();
private ItemList categories = new ItemList();
private ItemList folders = new ItemList();
private ItemList messages = new ItemList();
/// <summary>
/// Two parallel lists resized together by QueryParamCount. Entry i of the names is paired with
/// entry i of the values and appended to every URL that BuildRequestUrl builds.
/// </summary>
private ParamList queryParamNames = new ParamList();
private ParamList queryParamValues = new ParamList();
/// <summary>
/// Receives the raw response body of GetMessageMime. GetRawMessageBytes returns a copy of it as an
/// array.
/// </summary>
private BinaryBuffer rawMessageBuffer = new BinaryBuffer();
private bool keepMessagesNextLink = false;
/// <summary>
/// A single writer reused by every request body. BuildMessageJson resets it too, so its output must
/// be taken before the writer is reset again.
/// </summary>
private JsonDocument requestJson = null;
/// <summary>
/// Holds the last parsed response. The X* settings in GetProperty navigate it, and request 14 reads
/// the previous response from it before sending.
/// </summary>
private JsonDocument responseJson = null;
private OAuthClient oauthClient = null;
/// <summary>
/// Null unless the owner implements IGraphEngineHost. In that case every Fire* method drops its
/// event.
/// </summary>
private IGraphEngineHost host = null;
public MailGraphClient(Object owner, Object config) : base(owner, config) {
// The owner also supplies the host for event forwarding.
if (owner is IGraphEngineHost) {
host = (IGraphEngineHost)owner;
}
// JSON is the default content type. Requests 39 and 40 switch it temporarily and restore this
// value in finally blocks.
SetContentType("application/json");
requestJson = new JsonDocument(null, config);
responseJson = new JsonDocument(null, config);
// The OAuth client gets this object as its third argument and is set up with the common authorize
// and token endpoints and the mail read, write and send scopes.
oauthClient = new OAuthClient(null, config, this);
oauthClient.Reset("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "offline_access mail.readwrite mail.send user.read");
}
/// <summary>
/// The value is reused by every later list, get, search and delta call until it is changed.
/// </summary>
public void SetSelectProperties(String value) {
selectProperties = value;
}
/// <summary>
/// Setting a saved link lets the next list call resume from that page. It is dropped if the message
/// cache is empty when the call is made.
/// </summary>
public void SetMessagesNextLink(String value) {
messagesNextLink = value;
}
public void SetFoldersNextLink(String value) {
foldersNextLink = value;
}
public void SetDeltaNextLink(String value) {
deltaNextLink = value;
}
public void SetDeltaLink(String value) {
deltaLink = value;
}
public void SetReadReceiptRequested(bool value) {
readReceiptRequested = value;
}
public void SetDeliveryReceiptRequested(bool value) {
deliveryReceiptRequested = value;
}
public void SetBccRecipients(String value) {
bccRecipients = value;
}
public void SetBodyContent(String value) {
bodyContent = value;
}
public void SetBodyContentType(String value) {
bodyContentType = value;
}
public void SetCcRecipients(String value) {
ccRecipients = value;
}
public void SetFromAddress(String value) {
fromAddress = value;
}
public void SetImportance(String value) {
importance = value;
}
/// <summary>
/// Expected as comma-separated name:value pairs. WriteHeaderArray skips any entry that does not
/// split into exactly two parts.
/// </summary>
public void SetInternetMessageHeaders(String value) {
internetMessageHeaders = value;
}
public void SetReplyToRecipients(String value) {
replyToRecipients = value;
}
public void SetSubject(String value) {
subject = value;
}
public void SetToRecipients(String value) {
toRecipients = value;
}
public String GetSelectProperties() {
return selectProperties;
}
public bool IsReadReceiptRequested() {
return readReceiptRequested;
}
public bool IsDeliveryReceiptRequested() {
return deliveryReceiptRequested;
}
public String GetMessagesNextLink() {
return messagesNextLink;
}
public String GetFoldersNextLink() {
return foldersNextLink;
}
public String GetDeltaNextLink() {
return deltaNextLink;
}
public String GetBccRecipients() {
return bccRecipients;
}
public String GetBodyContent() {
return bodyContent;
}
public String GetBodyContentType() {
return bodyContentType;
}
public String GetCcRecipients() {
return ccRecipients;
}
public String GetFromAddress() {
return fromAddress;
}
public String GetImportance() {
return importance;
}
public String GetInternetMessageHeaders() {
return internetMessageHeaders;
}
public String GetReplyToRecipients() {
return replyToRecipients;
}
public String GetSubject() {
return subject;
}
public String GetToRecipients() {
return toRecipients;
}
public String GetDeltaLink() {
return deltaLink;
}
/// <summary>
/// Returns the live list, so attachments added to it by the caller are embedded by BuildMessageJson
/// on the next send or draft.
/// </summary>
public ItemList GetOutgoingAttachments() {
return outgoingAttachments;
}
public ItemList GetAttachments() {
return attachments;
}
public ItemList GetCategories() {
return categories;
}
public ItemList GetFolders() {
return folders;
}
public ItemList GetMessages() {
return messages;
}
/// <summary>
/// Empty until GetMessageMime has run, and emptied again by Reset.
/// </summary>
public byte[] GetRawMessageBytes() {
return rawMessageBuffer.ToArray();
}
/// <summary>
/// Reads the current configuration of the embedded OAuth client, not a copy kept by this class.
/// </summary>
public OAuthConfig GetOAuthState() {
return oauthClient.GetConfig();
}
/// <summary>
/// Attaches a stream to an outgoing attachment that is already in the list. An index equal to or
/// past the count throws error 1301.
/// </summary>
public void SetOutgoingAttachmentStream(int index, AttachmentStream stream) {
if (outgoingAttachments.Count <= index) throw new MailException(1301, "Error: Bad Message Attachments size.");
((MessageAttachment)outgoingAttachments[index]).SetInputStream(stream);
}
/// <summary>
/// Sets both the local field, which stops ExecuteRequest from fetching tokens on its own, and the
/// header value held by the base class.
/// </summary>
public override void SetAccessToken(String value) {
accessToken = value;
base.SetAccessToken(value);
}
public override String GetAccessToken() {
return base.GetAccessToken();
}
/// <summary>
/// Reset clears request state and cached lists and sets up the OAuth endpoints again. Settings such
/// as page sizes, BaseURL, UserId, the upload limits and the Select list are kept.
/// </summary>
public override void Reset() {
deliveryReceiptRequested = false;
readReceiptRequested = false;
accessToken = "";
messagesNextLink = "";
foldersNextLink = "";
deltaNextLink = "";
deltaLink = "";
bccRecipients = "";
bodyContent = "";
bodyContentType = "";
ccRecipients = "";
fromAddress = "";
importance = "";
internetMessageHeaders = "";
replyToRecipients = "";
subject = "";
toRecipients = "";
preferHeader = "";
mimeContent = "";
mimeMessage = "";
// A new buffer is created rather than the old one being cleared, so bytes returned earlier by
// GetRawMessageBytes are not reused.
rawMessageBuffer = new BinaryBuffer();
// The lists are cleared in place, so references handed out earlier by GetMessages and similar
// getters see the empty lists.
outgoingAttachments.Clear();
attachments.Clear();
categories.Clear();
folders.Clear();
messages.Clear();
requestJson.Reset();
responseJson.Reset();
queryParamNames.Clear();
queryParamValues.Clear();
// The OAuth client is re-created with the same endpoints and scopes as in the constructor, which
// drops any token state it held.
oauthClient.Reset("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "offline_access mail.readwrite mail.send user.read");
base.ResetHttpState();
}
/// <summary>
/// Handles reads and writes of named settings. A read returns the value as a string, while a write
/// stores it and falls through to the final empty return. Names not matched here go to the OAuth
/// client or to the base class.
/// </summary>
protected internal override String GetProperty(ConfigQuery query) {
if (query.IsNamed("AddressFormat")) {
if (query.IsRead()) {
return addressFormat.ToString();
}
// Writes reach the return "" at the end of the method, as do all other setters below.
addressFormat = query.GetIntValue();
}
else if (query.IsNamed("CloseStreamAfterTransfer")) {
if (query.IsRead()) return closeStreamAfterTransfer.ToString();
closeStreamAfterTransfer = query.GetBoolValue();
}
else if (query.IsNamed("TransferredData") && query.IsRead()) {
// The last response body, whatever request produced it, decoded as UTF-8.
return MailUtils.DecodeUtf8(GetResponseBody());
}
else if (query.IsNamed("FolderPageSize")) {
if (query.IsRead()) {
return folderPageSize.ToString();
}
folderPageSize = query.GetIntValue();
}
else if (query.IsNamed("MessagePageSize")) {
if (query.IsRead()) {
return messagePageSize.ToString();
}
messagePageSize = query.GetIntValue();
}
else if (query.IsNamed("Prefer")) {
if (query.IsRead()) {
return preferHeader;
}
preferHeader = query.GetValue();
}
else if (query.IsNamed("QueryParamCount")) {
if (query.IsRead()) {
// Reports the count of the names list only, which stays equal to the values count because both are
// always resized together.
return queryParamNames.Count().ToString();
}
// Both lists get the same new length. For example, writing 2 allows indexes 0 and 1 for
// QueryParamName and QueryParamValue.
queryParamNames.Resize(query.GetIntValue());
queryParamValues.Resize(query.GetIntValue());
}
else if (query.IsNamed("QueryParamName")) {
int nameIndex = query.GetIndexNumber();
// A negative index, or one at or beyond the count, reads and writes nothing and returns an empty
// string.
if (nameIndex < 0 || nameIndex >= queryParamNames.Count()) return "";
if (query.IsRead()) {
return queryParamNames.Get(nameIndex);
}
queryParamNames.Set(nameIndex, query.GetValue());
}
else if (query.IsNamed("QueryParamValue")) {
int valueIndex = query.GetIndexNumber();
if (valueIndex < 0 || valueIndex >= queryParamValues.Count()) return "";
if (query.IsRead()) {
return queryParamValues.Get(valueIndex);
}
queryParamValues.Set(valueIndex, query.GetValue());
}
else if (query.IsNamed("BaseURL")) {
if (query.IsRead()) {
return baseUrl;
}
// An empty value makes URLs fall back to DefaultBaseUrl.
baseUrl = query.GetValue();
}
else if (query.IsNamed("UserId")) {
if (query.IsRead()) {
return userId;
}
userId = query.GetValue();
}
else if (query.IsNamed("AttachmentSimpleUploadLimit")) {
if (query.IsRead()) {
return attachmentSimpleUploadLimit.ToString();
}
attachmentSimpleUploadLimit = query.GetIntValue();
}
else if (query.IsNamed("AttachmentFragmentSize")) {
if (query.IsRead()) {
return attachmentFragmentSize.ToString();
}
attachmentFragmentSize = query.GetIntValue();
}
else if (query.IsNamed("MIMEMessage")) {
if (query.IsRead()) {
return mimeMessage;
}
// The value is kept until Reset or another write, so every SendMail call keeps taking the MIME
// path while it is non-empty.
mimeMessage = query.GetValue();
}
else if (query.IsNamed("XPath")) {
if (query.IsRead()) {
// All X* settings walk the tree built by ParseResponse from the most recent reply, so any later
// request replaces what they see.
return responseJson.GetPath();
}
responseJson.MoveTo(query.GetValue());
}
else if (query.IsNamed("XText") && query.IsRead()) {
return responseJson.GetText();
}
else if (query.IsNamed("XChildCount") && query.IsRead()) {
return responseJson.GetChildCount().ToString();
}
else if (query.IsNamed("XChildName") && query.IsRead()) {
int childIndex = query.GetIndexNumber();
// An index outside 0 to one less than the child count returns "" instead of throwing.
if (childIndex < 0 || childIndex >= responseJson.GetChildCount()) return "";
return ((JsonNode)responseJson.GetChildren()[childIndex]).GetName();
}
else if (query.IsNamed("XChildXText") && query.IsRead()) {
int childTextIndex = query.GetIndexNumber();
if (childTextIndex < 0 || childTextIndex >= responseJson.GetChildCount()) return "";
return ((JsonNode)responseJson.GetChildren()[childTextIndex]).GetText();
}
else if (query.IsNamed("XElement") && query.IsRead()) {
return responseJson.GetName();
}
else if (query.IsNamed("XParent") && query.IsRead()) {
return responseJson.GetParentPath();
}
else if (query.IsNamed("XSubTree") && query.IsRead()) {
return responseJson.GetSubTree();
}
else if (oauthClient.IsOwnSetting(query)) {
return oauthClient.Config(query);
}
else if (oauthClient.IsOAuthSetting(query)) {
// Other OAuth settings have the "OAuth" prefix stripped and are rebuilt as one query string. For
// example, a write of "OAuthName" with index 2 and value v becomes "Name[2]=v".
String oauthSetting = query.GetSettingName();
oauthSetting = MailUtils.SubstringFrom(oauthSetting, "OAuth".Length);
if (!MailUtils.IsNullOrEmpty(query.GetIndexString())) {
oauthSetting = oauthSetting + "[" + query.GetIndexString() + "]";
}
if (!query.IsRead()) {
oauthSetting = oauthSetting + "=" + query.GetValue();
}
return oauthClient.Config(new ConfigQuery(oauthSetting));
}
else if (query.IsNamed("LogLevel")) {
// A LogLevel write goes to the OAuth client and to the base class, so both log at the same level.
// A read answers from the base class only.
if (query.IsRead()) return base.GetProperty(query);
oauthClient.Config(query);
return base.GetProperty(query);
}
else if (query.IsNamed("IncludeNestedItemAttachments")) {
if (query.IsRead()) return includeNestedItemAttachments.ToString();
includeNestedItemAttachments = query.GetBoolValue();
}
else if (query.IsNamed("ListItemAttachments")) {
if (query.IsRead()) return listItemAttachments.ToString();
listItemAttachments = query.GetBoolValue();
}
else if ((query.IsNamed("ItemAttachmentFrom") || query.IsNamed("ItemAttachmentCc") || query.IsNamed("ItemAttachmentSentDate") || query.IsNamed("ItemAttachmentSubject") || query.IsNamed("ItemAttachmentTo")) && query.IsRead()) {
int itemIndex = query.GetIndexNumber();
// Returns "" for an out-of-range index. An entry that is not an item attachment throws, and an
// item attachment without a parsed message also ends with "".
if (itemIndex < 0 || itemIndex >= attachments.Count) return "";
MessageAttachment itemAttachment = (MessageAttachment)attachments[itemIndex];
if (!itemAttachment.GetODataType().Equals("#microsoft.graph.itemAttachment")) throw new MailException("Error: attachemnt type is " + itemAttachment.GetODataType());
if (itemAttachment.GetItemMessage() != null) {
if (query.IsNamed("ItemAttachmentFrom")) return itemAttachment.GetItemMessage().GetFrom();
if (query.IsNamed("ItemAttachmentCc")) return itemAttachment.GetItemMessage().GetCcRecipients();
if (query.IsNamed("ItemAttachmentSentDate")) return itemAttachment.GetItemMessage().GetSentDateTime();
if (query.IsNamed("ItemAttachmentSubject")) return itemAttachment.GetItemMessage().GetSubject();
if (query.IsNamed("ItemAttachmentTo")) return itemAttachment.GetItemMessage().GetToRecipients();
}
}
else if (query.IsNamed("AttachmentJSON") && query.IsRead()) {
// Returns the JSON text of the attachment exactly as the server sent it, kept by ParseAttachment.
int jsonIndex = query.GetIndexNumber();
if (jsonIndex < 0 || jsonIndex >= attachments.Count) return "";
return ((MessageAttachment)attachments[jsonIndex]).GetJson();
}
else {
// Unmatched names go to the base engine, which also handles their reads and writes.
return base.GetProperty(query);
}

return "";
}
/// <summary>
/// The true argument asks for a refreshed token even when one is already held. The result replaces
/// the token in the base class, which GetAccessToken reads, but not the local accessToken field.
/// </summary>
public void RefreshAccessToken() {
oauthClient.Refresh(true);
base.SetAccessToken(oauthClient.GetAuthorizationHeader());
}
/// <summary>
/// With no folder id this lists all messages (code 0), otherwise only the given folder (code 1).
/// Calling it again continues paging while messagesNextLink stays set.
/// </summary>
public void ListMessages(String folderId, String filter) {
int request = MailUtils.IsNullOrEmpty(folderId) ? 0 : 1;
BuildRequestUrl(request, folderId, selectProperties, filter);
ExecuteRequest(request);
}
/// <summary>
/// The fetched message replaces any cached copy with the same id and is placed at index 0.
/// </summary>
public void GetMessage(String messageId) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
BuildRequestUrl(7, messageId, selectProperties);
ExecuteRequest(7);
}
/// <summary>
/// The raw MIME text is read with GetRawMessageBytes afterwards. No JSON is parsed, so the X*
/// settings still show the previous reply.
/// </summary>
public void GetMessageMime(String messageId) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
BuildRequestUrl(38, messageId);
ExecuteRequest(38);
}
/// <summary>
/// Sends a PATCH of only the fields changed on the cached message with this id, then replaces that
/// cached message with the server's copy.
/// </summary>
public void SaveMessage(String messageId) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
BuildRequestUrl(8, messageId);
ExecuteRequest(8, messageId);
}
/// <summary>
/// No response body is parsed, and the deleted message stays in the cache if it was there.
/// </summary>
public override void DeleteMessage(String messageId) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
BuildRequestUrl(9, messageId);
ExecuteRequest(9, messageId);
}
/// <summary>
/// The copy returned by the server is inserted at index 0 of the messages list.
/// </summary>
public void CopyMessage(String messageId, String destinationId) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
if (MailUtils.IsNullOrEmpty(destinationId)) throw new MailException(1301, "Error: The dest message id cannot be null.");
BuildRequestUrl(10, messageId);
ExecuteRequest(10, destinationId);
}
public void MoveMessage(String messageId, String destinationId) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
if (MailUtils.IsNullOrEmpty(destinationId)) throw new MailException(1301, "Error: The dest message id cannot be null.");
BuildRequestUrl(11, messageId);
ExecuteRequest(11, destinationId);
}
/// <summary>
/// saveToSentItems is ignored on the MIME path, because request 40 sends only the MIME body.
/// </summary>
public void SendMail(bool saveToSentItems) {
if (mimeMessage.Length > 0) {
BuildRequestUrl(40);
ExecuteRequest(40, mimeMessage);
}
else {
BuildRequestUrl(32);
ExecuteRequest(32, saveToSentItems);
}
}
/// <summary>
/// An empty comment makes request 33 send the compose fields as a message body, with toRecipients
/// taken from the recipients argument.
/// </summary>
public void ForwardMessage(String messageId, String comment, String recipients) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
if (MailUtils.IsNullOrEmpty(recipients)) throw new MailException(1301, "Error: The toRecipients cannot be null.");
BuildRequestUrl(33, messageId);
ExecuteRequest(33, comment, recipients);
}
/// <summary>
/// The comment is passed twice, and request 34 reads only the first argument.
/// </summary>
public void ReplyToMessage(String messageId, String comment) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
BuildRequestUrl(34, messageId);
ExecuteRequest(34, comment, comment);
}
/// <summary>
/// With an empty comment the compose fields other than the body are sent as the message part.
/// </summary>
public void ReplyAllToMessage(String messageId, String comment) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
BuildRequestUrl(35, messageId);
ExecuteRequest(35, comment);
}
/// <summary>
/// Replaces the cached attachments with this message's attachments and raises one AttachmentList
/// event per entry.
/// </summary>
public void ListAttachments(String messageId) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
BuildRequestUrl(13, messageId, selectProperties);
ExecuteRequest(13);
}
/// <summary>
/// Picks the attachment source, measures its size, then chooses one POST (request 14) or a chunked
/// upload session by comparing the size with AttachmentSimpleUploadLimit.
/// </summary>
public void AddFileAttachment(String messageId, String name, String localFile) {
FileHandle file = null;
long size = 0;
MessageAttachment attachment = null;
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
// With a local file path a new attachment is built and read from disk (source kind 2). This
// attachment is not added to outgoingAttachments.
if (localFile.Length > 0) {
attachment = new MessageAttachment();
attachment.SetODataType("#microsoft.graph.fileAttachment");
attachment.SetName(name);
attachment.SetLocalFile(localFile);
file = new FileHandle(localFile);
size = file.GetLength();
attachment.SetSourceKind(2);
}
else {
// Without a path, the first outgoing attachment is used. Its source is tried in order: stream
// (kind 1), then the file path (kind 2), then content bytes (kind 3).
if (outgoingAttachments.Count == 0) throw new MailException(1301, "Error: The local file and attachment is null.");
attachment = (MessageAttachment)outgoingAttachments[0];
if (attachment.GetInputStream() != null) {
try {
// If reading the stream size fails, the size stays 0 and the file path and then the bytes are
// tried next. With neither of them set, the error is reported.
size = attachment.GetInputStream().GetLength();
attachment.SetSourceKind(1);
}
catch (Exception sizeError) {
if (attachment.GetLocalFile().Length == 0 && (attachment.GetContentBytes() == null || attachment.GetContentBytes().Length == 0)) throw new MailException(sizeError);
}
}
// A missing file is treated as no file, so the content bytes are tried next.
if (size == 0 && attachment.GetLocalFile().Length > 0) {
file = new FileHandle(attachment.GetLocalFile());
if (!file.Exists()) {
file = null;
}
else {
size = file.GetLength();
attachment.SetSourceKind(2);
}
}
if (size == 0 && attachment.GetContentBytes() != null && attachment.GetContentBytes().Length != 0) {
size = attachment.GetContentBytes().Length;
attachment.SetSourceKind(3);
}
}
// Only a path given as an argument can reach this check with a missing file, because the fallback
// branch sets file to null when the file is missing.
if (file != null && !file.Exists()) throw new MailException(1301, "Error: The input file does not exist.");
// 150 * 1024 * 1024 = 157,286,400 bytes. Sizes at or under this limit also fit in the int that
// SetSize takes.
if (size > 150 * 1024 * 1024) throw new MailException(1301, "Error: The input file is too large, the max file size is 150M.");
attachment.SetSize((int)size);
attachment.ResolveContentType(attachment.GetLocalFile());
// With the default limit of 2,097,152, a 2,097,152-byte file is still posted in one request, and
// 2,097,153 bytes go through the upload session.
if (size > attachmentSimpleUploadLimit) {
UploadLargeAttachment(messageId, attachment);
}
else {
BuildRequestUrl(14, messageId);
ExecuteRequest(14, attachment);
}
}
/// <summary>
/// With an item message id, the item is fetched first (request 7 puts it at messages[0]). Its
/// attachments are then listed if nested attachments are on, leaving them in responseJson for
/// request 14 to copy.
/// </summary>
public void AddItemAttachment(String messageId, String itemMessageId, String itemJson) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
if (!MailUtils.IsNullOrEmpty(itemMessageId)) {
BuildRequestUrl(7, itemMessageId);
ExecuteRequest(7);
// This must run after request 7 and right before request 14, because request 14 reads this reply
// from responseJson before it sends anything.
if (includeNestedItemAttachments) {
BuildRequestUrl(13, itemMessageId, selectProperties);
ExecuteRequest(13);
}
}

// The attachment carries the id and the extra JSON. Request 14 decides between the prebuilt JSON
// and the fetched message.
MessageAttachment itemAttachment = new MessageAttachment();
itemAttachment.SetODataType("#microsoft.graph.itemAttachment");
itemAttachment.SetItemMessageId(itemMessageId);
itemAttachment.SetItemJson(itemJson);
BuildRequestUrl(14, messageId);
ExecuteRequest(14, itemAttachment);
}
public void GetAttachment(String messageId, String attachmentId) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
if (MailUtils.IsNullOrEmpty(attachmentId)) throw new MailException(1301, "Error: The attachment id cannot be null.");
// The attachment id travels as the option argument and is appended after /attachments/.
BuildRequestUrl(15, messageId, attachmentId);
ExecuteRequest(15);
}
public void DeleteAttachment(String messageId, String attachmentId) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
if (MailUtils.IsNullOrEmpty(attachmentId)) throw new MailException(1301, "Error: The attachment id cannot be null.");
BuildRequestUrl(16, messageId, attachmentId);
ExecuteRequest(16, attachmentId);
}
/// <summary>
/// Replaces the cached categories with the full master list and raises one CategoryList event per
/// entry.
/// </summary>
public void ListCategories() {
BuildRequestUrl(17);
ExecuteRequest(17);
}
public void CreateCategory(String displayName, String color) {
if (MailUtils.IsNullOrEmpty(displayName)) throw new MailException(1301, "Error: The display name cannot be null.");
if (MailUtils.IsNullOrEmpty(color)) throw new MailException(1301, "Error: The color cannot be null.");
BuildRequestUrl(18);
ExecuteRequest(18, displayName, color);
}
public void GetCategory(String categoryId) {
// Unlike most checks here, this exception carries no 1301 code.
if (MailUtils.IsNullOrEmpty(categoryId)) throw new MailException("Error: The category id cannot be null.");
BuildRequestUrl(19, categoryId);
ExecuteRequest(19);
}
public void UpdateCategory(String categoryId, String color) {
if (MailUtils.IsNullOrEmpty(categoryId)) throw new MailException(1301, "Error: The category id cannot be null.");
if (MailUtils.IsNullOrEmpty(color)) throw new MailException(1301, "Error: The color cannot be null.");
BuildRequestUrl(20, categoryId);
ExecuteRequest(20, color);
}
public void DeleteCategory(String categoryId) {
if (MailUtils.IsNullOrEmpty(categoryId)) throw new MailException("Error: The category id cannot be null.");
BuildRequestUrl(21, categoryId);
ExecuteRequest(21, categoryId);
}
/// <summary>
/// With no parent, the top-level folders are listed (code 22), otherwise the child folders (code
/// 23). Both expand child folders and page through foldersNextLink.
/// </summary>
public void ListFolders(String parentFolderId) {
int request = MailUtils.IsNullOrEmpty(parentFolderId) ? 22 : 23;
BuildRequestUrl(request, parentFolderId);
ExecuteRequest(request);
}
/// <summary>
/// With no folder id this runs a folder delta into folders, otherwise a message delta into
/// messages. A positive maxPageSize becomes a Prefer header, for example 50 gives "Prefer:
/// odata.maxpagesize=50".
/// </summary>
public void ListDeltaChanges(String folderId, int maxPageSize) {
int request = MailUtils.IsNullOrEmpty(folderId) ? 24 : 2;
BuildRequestUrl(request, folderId, selectProperties);
ExecuteRequest(request, maxPageSize);
}
/// <summary>
/// Creates the folder at top level when no parent is given (code 25), otherwise under the parent
/// (code 26), and inserts the result at index 0 of folders.
/// </summary>
public void CreateFolder(String folderName, String parentFolderId) {
if (MailUtils.IsNullOrEmpty(folderName)) throw new MailException(1301, "Error: The folder name cannot be null.");
int request = MailUtils.IsNullOrEmpty(parentFolderId) ? 25 : 26;
BuildRequestUrl(request, parentFolderId);
ExecuteRequest(request, folderName);
}
public void GetFolder(String folderId) {
if (MailUtils.IsNullOrEmpty(folderId)) throw new MailException(1301, "Error: The folder id cannot be null.");
BuildRequestUrl(27, folderId);
ExecuteRequest(27);
}
public void DeleteFolder(String folderId) {
if (MailUtils.IsNullOrEmpty(folderId)) throw new MailException(1301, "Error: The folder id cannot be null.");
BuildRequestUrl(29, folderId);
ExecuteRequest(29, folderId);
}
/// <summary>
/// An empty destination is replaced with msgfolderroot and a warning is logged. MoveFolder rejects
/// an empty destination instead.
/// </summary>
public void CopyFolder(String folderId, String destinationFolderId) {
if (MailUtils.IsNullOrEmpty(folderId)) throw new MailException(1301, "Error: The folder id cannot be null.");
if (MailUtils.IsNullOrEmpty(destinationFolderId)) {
LogWarning("Dest Folder ID is null, use 'msgfolderroot' instead.");
destinationFolderId = "msgfolderroot";
}
BuildRequestUrl(30, folderId);
ExecuteRequest(30, destinationFolderId);
}
public void MoveFolder(String folderId, String destinationFolderId) {
if (MailUtils.IsNullOrEmpty(folderId)) throw new MailException(1301, "Error: The folder id cannot be null.");
if (MailUtils.IsNullOrEmpty(destinationFolderId)) throw new MailException(1301, "Error: The name cannot be null.");
BuildRequestUrl(31, folderId);
ExecuteRequest(31, destinationFolderId);
}
/// <summary>
/// Sends any method and body, skipping BuildRequestUrl, so no /me or /users prefix and no query
/// parameters are added. The reply is parsed for the X* settings.
/// </summary>
public void SendCustomRequest(String httpMethod, String url, String body) {
if (MailUtils.IsNullOrEmpty(httpMethod)) throw new MailException(1301, "Error: http method cannot be null.");
if (MailUtils.IsNullOrEmpty(url)) throw new MailException(1301, "Error: url cannot be null.");
String requestUrl = url;
// A URL that does not start with the lower-cased protocol is taken as relative. For example,
// "me/messages" and "/me/messages" both become the base URL followed by "/me/messages".
if (!url.StartsWith(protocol.ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal)) {
requestUrl = (baseUrl.Length > 0) ? baseUrl : DefaultBaseUrl;
requestUrl += (url[0] == '/') ? url : "/" + url;
}
SetUrl(requestUrl);
ExecuteRequest(37, httpMethod, body);
}
/// <summary>
/// Mode 0 creates a new draft from the compose fields. Modes 3, 1 and 2 create a forward, reply or
/// reply-all draft of the given message. The created draft goes to index 0 of messages.
/// </summary>
public void CreateDraftMessage(int mode, String messageId) {
int request = 0;
if (mode == 0) {
request = 3;
}
else {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
if (mode == 3) {
request = 4;
}
else if (mode == 1) {
request = 5;
}
else if (mode == 2) {
request = 6;
}
}

BuildRequestUrl(request, messageId);
ExecuteRequest(request);
}
/// <summary>
/// Posts the output of a freshly reset requestJson as the body. The response is not parsed.
/// </summary>
public void SendDraft(String messageId) {
if (MailUtils.IsNullOrEmpty(messageId)) throw new MailException(1301, "Error: The message id cannot be null.");
BuildRequestUrl(12, messageId);
ExecuteRequest(12);
}
public void RenameFolder(String folderId, String newName) {
if (MailUtils.IsNullOrEmpty(folderId)) throw new MailException(1301, "Error: The message id cannot be null.");
if (MailUtils.IsNullOrEmpty(newName)) throw new MailException(1301, "Error: The new folder name cannot be null.");
BuildRequestUrl(28, folderId);
ExecuteRequest(28, newName);
}
public void SearchMessages(String searchKey) {
if (MailUtils.IsNullOrEmpty(searchKey)) throw new MailException(1301, "Error: The search key cannot be null.");
// The search key is passed as the option and the select list as extra, the reverse of the list
// call, because request 36 reads them in that order.
BuildRequestUrl(36, "", searchKey, selectProperties);
ExecuteRequest(36);
}
/// <summary>
/// Public, but it expects an attachment whose size, name, content type and source kind are already
/// set, as AddFileAttachment does before calling it.
/// </summary>
public void UploadLargeAttachment(String messageId, MessageAttachment attachment) {
BuildRequestUrl(39, messageId);
ExecuteRequest(39, attachment);
}
private void BuildRequestUrl(int request) {
BuildRequestUrl(request, "", "", "");
}
private void BuildRequestUrl(int request, String resourceId) {
BuildRequestUrl(request, resourceId, "", "");
}
private void BuildRequestUrl(int request, String resourceId, String option) {
BuildRequestUrl(request, resourceId, option, "");
}
/// <summary>
/// Builds the URL for a request code: the base URL, then /me or /users/{id}, then a code-specific
/// path and query, then every custom query parameter. For paged codes it either starts a new
/// listing, clearing the cached list, or reuses the saved next link.
/// </summary>
private void BuildRequestUrl(int request, String resourceId, String option, String extra) {
String url = (baseUrl.Length > 0) ? baseUrl : DefaultBaseUrl;
// The user id is inserted as given, without URL encoding.
url += (userId.Length > 0) ? "/users/" + userId : "/me";
switch (request) {
case 0:
case 1:
// A saved link is dropped when nothing is cached yet, or when a folder listing asks for a folder
// id that the link does not contain, so switching folders starts a fresh first page.
if (!MailUtils.IsNullOrEmpty(messagesNextLink) && (messages.Count == 0 || (request == 1 && !messagesNextLink.Contains(resourceId)))) {
if (!keepMessagesNextLink) {
messagesNextLink = "";
}
}
// First page example: MessagePageSize 100, a folder id and a filter give
// /mailFolders/{id}/messages?$top=100&$filter= followed by the encoded filter.
if (MailUtils.IsNullOrEmpty(messagesNextLink)) {
url += (request == 0) ? "/messages" : "/mailFolders/" + resourceId + "/messages";
String listQuery = "$top=" + messagePageSize.ToString();
if (!MailUtils.IsNullOrEmpty(option)) listQuery = listQuery + "&$select=" + UrlEncode(option, true);
if (!MailUtils.IsNullOrEmpty(extra)) listQuery = listQuery + "&$filter=" + UrlEncode(extra, true);
url = url + "?" + listQuery;
// Clearing here means a first page replaces earlier results, while follow-up pages append to them
// in ExecuteRequest.
messages.Clear();
}
else {
// The server's link already carries $top, $select and paging state, so it is used whole.
url = messagesNextLink;
}
break;
case 36:
// The link is kept only if it contains the URL-encoded search key, so a new search term starts
// over.
if (!MailUtils.IsNullOrEmpty(messagesNextLink) && (messages.Count == 0 || !messagesNextLink.Contains(UrlEncode(option, true)))) {
if (!keepMessagesNextLink) {
messagesNextLink = "";
}
}
if (MailUtils.IsNullOrEmpty(messagesNextLink)) {
url += "/messages";
String searchQuery = "$top=" + messagePageSize.ToString();
if (!MailUtils.IsNullOrEmpty(option)) searchQuery = searchQuery + "&$search=" + UrlEncode(option, true);
if (!MailUtils.IsNullOrEmpty(extra)) searchQuery = searchQuery + "&$select=" + UrlEncode(extra, true);
url = url + "?" + searchQuery;
messages.Clear();
}
else {
url = messagesNextLink;
}
break;
case 2:
// The delta link is reused only when messages are cached and the link contains the folder id.
if (!MailUtils.IsNullOrEmpty(deltaNextLink) && (messages.Count == 0 || !deltaNextLink.Contains(resourceId))) {
deltaNextLink = "";
}
if (MailUtils.IsNullOrEmpty(deltaNextLink)) {
url = url + "/mailFolders/" + resourceId + "/messages/delta?$top=" + messagePageSize.ToString();
if (!MailUtils.IsNullOrEmpty(option)) url = url + "&$select=" + UrlEncode(option, true);
messages.Clear();
}
else {
url = deltaNextLink;
}
break;
case 3:
url += "/messages";
break;
case 4:
url = url + "/messages/" + resourceId + "/createForward";
break;
case 5:
url = url + "/messages/" + resourceId + "/createReply";
break;
case 6:
url = url + "/messages/" + resourceId + "/createReplyAll";
break;
case 7:
url = url + "/messages/" + resourceId;
if (!MailUtils.IsNullOrEmpty(option)) url = url + "?$select=" + UrlEncode(option, true);
break;
case 8:
case 9:
url = url + "/messages/" + resourceId;
break;
case 38:
url = url + "/messages/" + resourceId + "/$value";
break;
case 10:
url = url + "/messages/" + resourceId + "/copy";
break;
case 11:
url = url + "/messages/" + resourceId + "/move";
break;
case 12:
url = url + "/messages/" + resourceId + "/send";
break;
case 32:
case 40:
url += "/sendMail";
break;
case 33:
url = url + "/messages/" + resourceId + "/forward";
break;
case 34:
url = url + "/messages/" + resourceId + "/reply";
break;
case 35:
url = url + "/messages/" + resourceId + "/replyAll";
break;
case 13:
url = url + "/messages/" + resourceId + "/attachments";
// With the expand on, a select becomes "&$select=…". Without the expand it becomes "?$select=…",
// which is why the next step checks for a question mark.
if (listItemAttachments) url += "?$expand=microsoft.graph.itemattachment/item";
if (!MailUtils.IsNullOrEmpty(option)) {
url = url + (url.Contains("?") ? "&" : "?") + "$select=" + UrlEncode(option, true);
}
break;
case 14:
url = url + "/messages/" + resourceId + "/attachments";
break;
case 15:
case 16:
url = url + "/messages/" + resourceId + "/attachments/" + option;
break;
case 17:
case 18:
url += "/outlook/masterCategories";
break;
case 19:
case 20:
case 21:
url = url + "/outlook/masterCategories/" + resourceId;
break;
case 22:
// A top-level folder page is continued only while folders are cached. The parent id is not checked
// because this code has none.
if (!MailUtils.IsNullOrEmpty(foldersNextLink) && folders.Count == 0) {
foldersNextLink = "";
}
if (MailUtils.IsNullOrEmpty(foldersNextLink)) {
url = url + "/mailFolders?$expand=childFolders&$top=" + folderPageSize.ToString();
folders.Clear();
}
else {
url = foldersNextLink;
}
break;
case 25:
url += "/mailFolders";
break;
case 24:
// The folder delta checks only that folders are cached before reusing deltaNextLink, which is
// shared with the message delta.
if (!MailUtils.IsNullOrEmpty(deltaNextLink) && folders.Count == 0) {
deltaNextLink = "";
}
if (MailUtils.IsNullOrEmpty(deltaNextLink)) {
url += "/mailFolders/delta";
if (!MailUtils.IsNullOrEmpty(option)) url = url + "?$select=" + UrlEncode(option, true);
folders.Clear();
}
else {
url = deltaNextLink;
}
break;
case 23:
// Child-folder paging restarts when the link does not mention the requested parent id.
if (!MailUtils.IsNullOrEmpty(foldersNextLink) && (folders.Count == 0 || !foldersNextLink.Contains(resourceId))) {
foldersNextLink = "";
}
if (MailUtils.IsNullOrEmpty(foldersNextLink)) {
url = url + "/mailFolders/" + resourceId + "/childFolders?$expand=childFolders&$top=" + folderPageSize.ToString();
folders.Clear();
}
else {
url = foldersNextLink;
}
break;
case 26:
url = url + "/mailFolders/" + resourceId + "/childFolders";
break;
case 27:
case 28:
case 29:
url = url + "/mailFolders/" + resourceId;
break;
case 30:
url = url + "/mailFolders/" + resourceId + "/copy";
break;
case 31:
url = url + "/mailFolders/" + resourceId + "/move";
break;
case 39:
url = url + "/messages/" + resourceId + "/attachments/createUploadSession";
break;
}
// Custom parameters are appended after every path, next links included. For example, names a and b
// with values 1 and x y add "a=1&b=x+y" or the encoding UrlEncode produces, joined with ? or & as
// needed.
if (queryParamNames.Count() > 0) {
for (int i = 0; i < queryParamNames.Count(); i++) {
url += url.Contains("?") ? "&" : "?";
url += queryParamNames.Get(i);
url += "=";
url += UrlEncode(queryParamValues.Get(i), true);
}
}
SetUrl(url);
}
private void ExecuteRequest(int request) {
ExecuteRequest(request, null, null);
}
private void ExecuteRequest(int request, Object arg1) {
ExecuteRequest(request, arg1, null);
}
/// <summary>
/// Sends one request for the given code using the URL already set by BuildRequestUrl. arg1 and arg2
/// are cast per code, so each caller must pass the types its code expects.
/// </summary>
private void ExecuteRequest(int request, Object arg1, Object arg2) {
// Runs before each request while OAuth is enabled, a token can be obtained and SetAccessToken has
// not stored a token. The header produced by the OAuth client goes to the base class.
if (oauthClient.IsEnabled() && oauthClient.CanGetToken() && MailUtils.IsNullOrEmpty(accessToken)) {
oauthClient.Refresh(false);
base.SetAccessToken(oauthClient.GetAuthorizationHeader());
}
switch (request) {
case 0:
case 1:
case 36:
// An empty Prefer setting clears any header left over from an earlier request.
SetOtherHeaders(!MailUtils.IsNullOrEmpty(preferHeader) ? "Prefer:" + preferHeader : "");
Send(1);
ParseResponse();
// The next link is stored or cleared on every page, so an empty value after a call means the
// listing is complete.
if (responseJson.TryMoveTo("/json/@odata.nextLink")) {
messagesNextLink = responseJson.GetText();
}
else {
messagesNextLink = "";
}
// Messages are appended in server order after those from earlier pages. The event for each message
// is raised after it has been added to the list.
responseJson.MoveTo("/json/value");
JsonNode messageNode = responseJson.GetCurrent().GetFirstChild();
while (messageNode != null) {
MailMessage listedMessage = ParseMessage(messageNode);
messages.Add(listedMessage);
messageNode = messageNode.GetNextSibling();
FireMessageList(listedMessage.GetId(), listedMessage.GetSubject(), listedMessage.GetSender(), listedMessage.GetReceivedDateTime(), listedMessage.GetSentDateTime(), listedMessage.HasAttachments(), listedMessage.GetContentType(), listedMessage.GetContent(), listedMessage.GetBodyPreview());
}
break;
case 2:
// arg1 must be a boxed int here. ListDeltaChanges passes maxPageSize.
int deltaPageSize = (int)arg1;
SetOtherHeaders(deltaPageSize > 0 ? "Prefer: odata.maxpagesize=" + deltaPageSize.ToString() : "");
Send(1);
ParseResponse();
if (responseJson.TryMoveTo("/json/@odata.nextLink")) {
deltaNextLink = responseJson.GetText();
}
else {
deltaNextLink = "";
}
// The delta link arrives only on the last page. It is cleared on every other page.
if (responseJson.TryMoveTo("/json/@odata.deltaLink")) {
deltaLink = responseJson.GetText();
}
else {
deltaLink = "";
}
responseJson.MoveTo("/json/value");
for (JsonNode deltaNode = responseJson.GetCurrent().GetFirstChild(); deltaNode != null; deltaNode = deltaNode.GetNextSibling()) {
messages.Add(ParseMessage(deltaNode));
}
break;
case 3:
// The draft body is built from the compose fields and outgoing attachments.
SetRequestData(MailUtils.EncodeUtf8(BuildMessageJson()));
Send(2);
ParseResponse();
responseJson.MoveTo("/json");
// Response nodes are parsed with ParseMessage, which stores the node's JSON and clears the change
// flags.
messages.Insert(0, ParseMessage(responseJson.GetCurrent()));
break;
case 4:
case 5:
case 6:
Send(2);
ParseResponse();
responseJson.MoveTo("/json");
messages.Insert(0, ParseMessage(responseJson.GetCurrent()));
break;
case 7:
SetOtherHeaders(!MailUtils.IsNullOrEmpty(preferHeader) ? "Prefer:" + preferHeader : "");
Send(1);
ParseResponse();
responseJson.MoveTo("/json");
MailMessage fetchedMessage = ParseMessage(responseJson.GetCurrent());
// Removing any cached copy first keeps the id once in the list, with the fresh copy at index 0.
RemoveMessage(fetchedMessage.GetId());
messages.Insert(0, fetchedMessage);
break;
case 38:
SetOtherHeaders(!MailUtils.IsNullOrEmpty(preferHeader) ? "Prefer:" + preferHeader : "");
Send(1);
// The raw MIME response is collected in rawMessageBuffer and also kept as text in mimeContent.
rawMessageBuffer.Clear();
rawMessageBuffer.Append(GetResponseBody());
mimeContent = rawMessageBuffer.ToRawText();
break;
case 8:
// arg1 is the message id. If no message with that id is cached, the PATCH body is an empty string.
SetRequestData(MailUtils.EncodeUtf8(BuildMessageUpdateJson((String)arg1)));
try {
// The verb override is cleared in finally, so a failed send does not turn later requests into
// PATCH.
SetVerbOverride("PATCH");
Send(2);
}
finally {
SetVerbOverride("");
}

ParseResponse();
responseJson.MoveTo("/json");
MailMessage savedMessage = ParseMessage(responseJson.GetCurrent());
RemoveMessage(savedMessage.GetId());
messages.Insert(0, savedMessage);
break;
case 9:
// Delete codes (9, 16, 21, 29) send without a body and do not parse a reply.
Send(6);
break;
case 10:
requestJson.Reset();
requestJson.StartObject();
// The copy and move bodies hold just the destination id.
requestJson.WriteMember("destinationId", (String)arg1, JsonDocument.ValueString);
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
ParseResponse();
responseJson.MoveTo("/json");
messages.Insert(0, ParseMessage(responseJson.GetCurrent()));
break;
case 11:
requestJson.Reset();
requestJson.StartObject();
requestJson.WriteMember("destinationId", (String)arg1, JsonDocument.ValueString);
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
ParseResponse();
responseJson.MoveTo("/json");
messages.Insert(0, ParseMessage(responseJson.GetCurrent()));
break;
case 12:
requestJson.Reset();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
break;
case 13:
Send(1);
ParseResponse();
// The attachment list is cleared only after the send and parse succeed, so a failed request keeps
// the previous list.
attachments.Clear();
responseJson.MoveTo("/json/value");
JsonNode attachmentNode = responseJson.GetCurrent().GetFirstChild();
while (attachmentNode != null) {
MessageAttachment listedAttachment = ParseAttachment(attachmentNode);
attachments.Add(listedAttachment);
attachmentNode = attachmentNode.GetNextSibling();
FireAttachmentList(listedAttachment.GetId(), listedAttachment.GetName(), listedAttachment.GetContentType(), listedAttachment.GetContentLocation(), listedAttachment.GetContentBytes(), listedAttachment.GetContentId(), listedAttachment.GetLastModifiedDateTime(), listedAttachment.IsInline(), listedAttachment.GetSize());
}
break;
case 14:
// Content bytes are encoded for every source kind before the JSON is chosen. Only the file
// attachment body below uses them.
MessageAttachment newAttachment = (MessageAttachment)arg1;
String contentBytes = "";
int sourceType = newAttachment.GetSourceKind();
// Source kind 1 reads the stream to its end in 4096-byte blocks. An IOException stops the request,
// so a partly read stream is never sent.
if (sourceType == 1) {
BinaryBuffer streamBuffer = new BinaryBuffer();
byte[] readBuffer = new byte[4096];
int bytesRead = 0;
try {
while ((bytesRead = newAttachment.GetInputStream().ReadFully(readBuffer)) != -1) {
streamBuffer.Append(readBuffer, 0, bytesRead);
}

if (closeStreamAfterTransfer) newAttachment.GetInputStream().Close();
}
catch (IOException readError) {
throw new MailException(readError);
}
contentBytes = MailUtils.Base64Encode(streamBuffer.ToArray());
}
else if (sourceType == 3) {
contentBytes = MailUtils.Base64Encode(newAttachment.GetContentBytes());
}
else {
// Any kind other than 1 or 3 reads the whole local file into memory.
contentBytes = MailUtils.Base64Encode(FileBytes.Read(newAttachment.GetLocalFile()));
}

requestJson.Reset();
if (newAttachment.GetODataType().Equals("#microsoft.graph.itemAttachment")) {
// Prebuilt item JSON is sent as the whole body when no item message id was given.
if (MailUtils.IsNullOrEmpty(newAttachment.GetItemMessageId()) && !MailUtils.IsNullOrEmpty(newAttachment.GetItemJson())) {
requestJson.SetOutput(newAttachment.GetItemJson());
}
else {
// The item is the message at index 0, which AddItemAttachment's request 7 has just put there.
MailMessage sourceMessage = (MailMessage)messages[0];
requestJson.StartObject();
requestJson.WriteMember("@odata.type", newAttachment.GetODataType(), JsonDocument.ValueString);
requestJson.WriteMember("name", sourceMessage.GetSubject(), JsonDocument.ValueString);
requestJson.WriteName("item");
// The item object is assembled as text: a message type member, the stored message JSON, optional
// extra JSON and an optional attachments array, then a closing brace.
String itemJson = "{\"@odata.type\":\"microsoft.graph.message\",";
// Copies the stored JSON from its first "id" member up to its last closing brace, so it continues
// the object opened in the prefix.
int idStart = sourceMessage.GetJson().IndexOf("\"id\"", StringComparison.Ordinal);
int bodyEnd = sourceMessage.GetJson().LastIndexOf("}", StringComparison.Ordinal);
itemJson += MailUtils.SubstringRange(sourceMessage.GetJson(), idStart, bodyEnd);
if (newAttachment.GetItemJson().Length > 0) {
itemJson = itemJson + "," + newAttachment.GetItemJson();
}

if (includeNestedItemAttachments) {
itemJson += ",";
// responseJson still holds the attachment list reply from AddItemAttachment's request 13, because
// nothing has been sent yet in this case. Its value array is copied as source text.
responseJson.MoveTo("/json/value");
String nestedAttachments = MailUtils.SubstringRange(responseJson.GetSource(), responseJson.GetCurrent().start, responseJson.GetCurrent().end);
itemJson = itemJson + "\"attachments\":" + nestedAttachments;
}

itemJson += "}";
requestJson.WriteValue(itemJson, 6);
requestJson.EndObject();
}
}
else {
requestJson.StartObject();
requestJson.WriteMember("@odata.type", "#microsoft.graph.fileAttachment", JsonDocument.ValueString);
requestJson.WriteMember("name", newAttachment.GetName(), JsonDocument.ValueString);
requestJson.WriteMember("contentBytes", contentBytes, JsonDocument.ValueString);
requestJson.WriteMember("contentType", newAttachment.GetContentType(), JsonDocument.ValueString);
// contentId is written only when set, and isInline only when true.
if (newAttachment.GetContentId().Length > 0) {
requestJson.WriteMember("contentId", newAttachment.GetContentId(), JsonDocument.ValueString);
}

if (newAttachment.IsInline()) {
requestJson.WriteMember("isInline", newAttachment.IsInline().ToString(), JsonDocument.ValueBoolean);
}

requestJson.EndObject();
}

SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
ParseResponse();
responseJson.MoveTo("/json");
// The server's version replaces the local attachment object and any cached attachment with the
// same id.
newAttachment = ParseAttachment(responseJson.GetCurrent());
RemoveAttachment(newAttachment.GetId());
attachments.Insert(0, newAttachment);
break;
case 15:
Send(1);
ParseResponse();
responseJson.MoveTo("/json");
MessageAttachment fetchedAttachment = ParseAttachment(responseJson.GetCurrent());
RemoveAttachment(fetchedAttachment.GetId());
attachments.Insert(0, fetchedAttachment);
break;
case 16:
Send(6);
break;
case 17:
Send(1);
ParseResponse();
// Cleared after a successful reply, like the attachment list.
categories.Clear();
responseJson.MoveTo("/json/value");
JsonNode categoryNode = responseJson.GetCurrent().GetFirstChild();
while (categoryNode != null) {
MailCategory listedCategory = ParseCategory(categoryNode);
categories.Add(listedCategory);
categoryNode = categoryNode.GetNextSibling();
FireCategoryList(listedCategory.GetId(), listedCategory.GetDisplayName(), listedCategory.GetColor());
}
break;
case 18:
requestJson.Reset();
requestJson.StartObject();
requestJson.WriteMember("displayName", (String)arg1, JsonDocument.ValueString);
requestJson.WriteMember("color", (String)arg2, JsonDocument.ValueString);
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
ParseResponse();
responseJson.MoveTo("/json");
MailCategory createdCategory = ParseCategory(responseJson.GetCurrent());
// Removing first keeps ids unique even if the created id was already cached.
RemoveCategory(createdCategory.GetId());
categories.Insert(0, createdCategory);
break;
case 19:
Send(1);
ParseResponse();
responseJson.MoveTo("/json");
MailCategory fetchedCategory = ParseCategory(responseJson.GetCurrent());
RemoveCategory(fetchedCategory.GetId());
categories.Insert(0, fetchedCategory);
break;
case 20:
requestJson.Reset();
requestJson.StartObject();
requestJson.WriteMember("color", (String)arg1, JsonDocument.ValueString);
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
try {
SetVerbOverride("PATCH");
Send(2);
}
finally {
SetVerbOverride("");
}

ParseResponse();
responseJson.MoveTo("/json");
MailCategory updatedCategory = ParseCategory(responseJson.GetCurrent());
RemoveCategory(updatedCategory.GetId());
categories.Insert(0, updatedCategory);
break;
case 21:
Send(6);
break;
// Folder pages append after earlier pages. The first page was cleared in BuildRequestUrl.
case 22:
case 23:
Send(1);
ParseResponse();
if (responseJson.TryMoveTo("/json/@odata.nextLink")) {
foldersNextLink = responseJson.GetText();
}
else {
foldersNextLink = "";
}
responseJson.MoveTo("/json/value");
JsonNode folderNode = responseJson.GetCurrent().GetFirstChild();
while (folderNode != null) {
MailFolder listedFolder = ParseFolder(folderNode);
folders.Add(listedFolder);
folderNode = folderNode.GetNextSibling();
FireFolderList(listedFolder.GetId(), listedFolder.GetDisplayName(), listedFolder.GetParentFolderId(), listedFolder.GetChildFolderCount(), listedFolder.GetUnreadItemCount(), listedFolder.GetTotalItemCount());
}
break;
case 24:
// Same Prefer handling as the message delta. Results are appended to folders without raising
// FolderList events.
int folderDeltaPageSize = (int)arg1;
SetOtherHeaders(folderDeltaPageSize > 0 ? "Prefer: odata.maxpagesize=" + folderDeltaPageSize.ToString() : "");
Send(1);
ParseResponse();
if (responseJson.TryMoveTo("/json/@odata.nextLink")) {
deltaNextLink = responseJson.GetText();
}
else {
deltaNextLink = "";
}
if (responseJson.TryMoveTo("/json/@odata.deltaLink")) {
deltaLink = responseJson.GetText();
}
else {
deltaLink = "";
}
responseJson.MoveTo("/json/value");
for (JsonNode folderDeltaNode = responseJson.GetCurrent().GetFirstChild(); folderDeltaNode != null; folderDeltaNode = folderDeltaNode.GetNextSibling()) {
folders.Add(ParseFolder(folderDeltaNode));
}
break;
case 25:
case 26:
requestJson.Reset();
requestJson.StartObject();
requestJson.WriteMember("displayName", (String)arg1, JsonDocument.ValueString);
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
ParseResponse();
responseJson.MoveTo("/json");
// The created folder is inserted without the duplicate removal that get and rename perform.
folders.Insert(0, ParseFolder(responseJson.GetCurrent()));
break;
case 27:
Send(1);
ParseResponse();
responseJson.MoveTo("/json");
MailFolder fetchedFolder = ParseFolder(responseJson.GetCurrent());
RemoveFolder(fetchedFolder.GetId());
folders.Insert(0, fetchedFolder);
break;
case 28:
requestJson.Reset();
requestJson.StartObject();
requestJson.WriteMember("displayName", (String)arg1, JsonDocument.ValueString);
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
try {
SetVerbOverride("PATCH");
Send(2);
}
finally {
SetVerbOverride("");
}

ParseResponse();
responseJson.MoveTo("/json");
MailFolder renamedFolder = ParseFolder(responseJson.GetCurrent());
RemoveFolder(renamedFolder.GetId());
folders.Insert(0, renamedFolder);
break;
// Copy and move of folders do not parse the reply, so the cached folders are unchanged.
case 30:
requestJson.Reset();
requestJson.StartObject();
requestJson.WriteMember("destinationId", (String)arg1, JsonDocument.ValueString);
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
break;
case 31:
requestJson.Reset();
requestJson.StartObject();
requestJson.WriteMember("destinationId", (String)arg1, JsonDocument.ValueString);
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
break;
case 29:
Send(6);
break;
case 32:
// The message JSON must be built before requestJson is reset, because BuildMessageJson uses the
// same writer.
String messageJson = BuildMessageJson();
requestJson.Reset();
requestJson.StartObject();
// The message text is embedded as a nested object with value type 6, the same type used below for
// other prebuilt JSON.
requestJson.WriteMember("message", messageJson, 6);
// The boolean is written as raw text (ValueBoolean), not as a quoted string.
requestJson.WriteMember("saveToSentItems", "" + arg1, JsonDocument.ValueBoolean);
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
break;
case 40:
// The MIME text is converted to bytes and Base64-encoded, then sent as text/plain. The JSON
// content type comes back even if the send throws.
String mime = (String)arg1;
try {
SetContentType("text/plain");
SetRequestData(MailUtils.Base64EncodeToBytes(MailUtils.ToMimeBytes(mime)));
Send(2);
}
finally {
SetContentType("application/json");
}

break;
case 33:
String forwardComment = (String)arg1;
String forwardMessageJson = "";
// With an empty comment, a non-empty body field becomes the comment, and the message part is
// written without body and toRecipients, since toRecipients is written from arg2.
if (forwardComment.Length == 0) {
if (bodyContent.Length > 0) forwardComment = bodyContent;
forwardMessageJson = BuildMessageJson(true, true);
}
requestJson.Reset();
requestJson.StartObject();
WriteString(requestJson, "comment", forwardComment);
// arg2 is the comma-separated recipients list checked in ForwardMessage.
WriteAddressList(requestJson, "toRecipients", (String)arg2);
if (forwardMessageJson.Length > 0) requestJson.WriteMember("message", forwardMessageJson, 6);
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
break;
case 34:
case 35:
String replyComment = (String)arg1;
String replyMessageJson = "";
// The reply includes a message part only when the comment argument is empty, and that part omits
// the body.
if (replyComment.Length == 0) {
if (bodyContent.Length > 0) replyComment = bodyContent;
replyMessageJson = BuildMessageJson(true);
}
requestJson.Reset();
requestJson.StartObject();
requestJson.WriteMember("comment", replyComment, JsonDocument.ValueString);
if (replyMessageJson.Length > 0) requestJson.WriteMember("message", replyMessageJson, 6);
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
break;
case 37:
String httpMethod = (String)arg1;
String requestBody = (String)arg2;
// An empty body sends whatever request data the engine already holds.
if (requestBody.Length > 0) SetRequestData(MailUtils.EncodeUtf8(requestBody));
SetVerbOverride(httpMethod);
Send(2);
ParseResponse();
break;
case 39:
// Opens an upload session, then sends the content in chunks to the returned upload URL. The
// attachment's id is taken from the Location header of the last response.
int offset = 0;
MessageAttachment uploadAttachment = (MessageAttachment)arg1;
requestJson.Reset();
requestJson.StartObject();
// The session request describes the attachment under AttachmentItem, with its size written using
// value type 3, the same type WriteInt uses.
requestJson.WriteName("AttachmentItem");
requestJson.StartObject();
requestJson.WriteMember("attachmentType", "file", JsonDocument.ValueString);
requestJson.WriteMember("name", uploadAttachment.GetName(), JsonDocument.ValueString);
requestJson.WriteMember("size", uploadAttachment.GetSize().ToString(), 3);
requestJson.WriteMember("contentType", uploadAttachment.GetContentType(), JsonDocument.ValueString);
if (uploadAttachment.GetContentId().Length > 0) {
requestJson.WriteMember("contentId", uploadAttachment.GetContentId(), JsonDocument.ValueString);
}

if (uploadAttachment.IsInline()) {
requestJson.WriteMember("isInline", uploadAttachment.IsInline().ToString(), JsonDocument.ValueBoolean);
}

requestJson.EndObject();
requestJson.EndObject();
SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
Send(2);
ParseResponse();
// A reply without uploadUrl stops here with error 1301, before any source is opened.
if (responseJson.TryMoveTo("/json/uploadUrl")) {
SetUrl(responseJson.GetText());
}
else {
throw new MailException(1301, "Create upload session failed.");
}

byte[] chunk = new byte[attachmentFragmentSize];
AttachmentStream uploadStream = null;
try {
// Source kinds as set by AddFileAttachment: 1 is the caller's stream, 3 is the in-memory bytes,
// anything else opens the local file.
if (uploadAttachment.GetSourceKind() == 1) {
uploadStream = uploadAttachment.GetInputStream();
}
else if (uploadAttachment.GetSourceKind() == 3) {
uploadStream = new ByteArrayStream(uploadAttachment.GetContentBytes());
}
else {
uploadStream = new ReadAheadStream(new FileContentStream(uploadAttachment.GetLocalFile()));
}
}
catch (IOException openError) {
throw new MailException(openError);
}

try {
while (offset < uploadAttachment.GetSize()) {
int chunkRead = 0;
// Worked example, size 5,000,000 and fragment 2,097,152: offset 0 reads 2,097,152 bytes. At offset
// 4,194,304, 4,194,304 + 2,097,152 is not below 5,000,000, so the length is 805,696.
int chunkLength = (offset + attachmentFragmentSize) < uploadAttachment.GetSize() ? attachmentFragmentSize : uploadAttachment.GetSize() - offset;
// For that last chunk the header is "Content-Range:bytes 4194304-4999999/5000000", the end being
// offset + length - 1.
String contentRange = "Content-Range:bytes " + offset.ToString() + "-" + (offset + chunkLength - 1).ToString() + "/" + uploadAttachment.GetSize().ToString();
try {
chunkRead = uploadStream.ReadFully(chunk, 0, chunkLength);
}
catch (IOException readError) {
throw new MailException(readError);
}

// Only the bytes actually read are sent. They can be fewer than requested if the source ends
// early.
SetRequestData(chunk, 0, chunkRead);
// The chunk requests go out without the Authorization value. It is restored in finally, together
// with the JSON content type and an empty extra header.
String savedValue = GetAuthorization();
try {
base.SetAuthorization("");
SetOtherHeaders(contentRange);
SetContentType("application/octet-stream");
Send(5);
}
finally {
base.SetAuthorization(savedValue);
SetContentType("application/json");
SetOtherHeaders("");
}

ParseResponse();
// The loop ends after the chunk that reaches the end. Continuing with the example, 4,194,304 +
// 2,097,152 >= 5,000,000 stops it.
if (offset + attachmentFragmentSize >= uploadAttachment.GetSize()) {
break;
}

// The next offset is the start of the range text, for example "2097152-" or "2097152-4999999"
// gives 2,097,152.
if (responseJson.TryMoveTo("/json/nextExpectedRanges/[1]")) {
offset = int.Parse(responseJson.GetText().Split('-')[0]);
}
}
}
finally {
// The file opened above for a local path is closed here, also when a chunk fails.
if (uploadAttachment.GetSourceKind() != 1 && uploadAttachment.GetSourceKind() != 3) uploadStream.Close();
}

try {
// Closing the caller's stream is best effort. An IOException here is ignored.
if (closeStreamAfterTransfer && uploadAttachment.GetSourceKind() == 1) uploadAttachment.GetInputStream().Close();
}
catch (IOException) {
}

// The header lines of the final chunk's response are searched for Location.
String[] headerLines = MailUtils.Split(GetResponseHeaders(), "\r\n");
for (int lineIndex = 0; lineIndex < headerLines.Length; lineIndex++) {
String line = headerLines[lineIndex];
if (line.StartsWith("Location:", StringComparison.Ordinal)) {
String location = MailUtils.SubstringFrom(line, line.IndexOf(":", StringComparison.Ordinal) + 1);
// The id starts after the 13 characters of "Attachments('" and stops before the last two
// characters of the header value.
location = MailUtils.SubstringRange(location, location.IndexOf("Attachments('", StringComparison.Ordinal) + 13, location.Length - 2);
uploadAttachment.SetId(location);
// The local attachment object, now carrying the new id, is cached at index 0.
attachments.Insert(0, uploadAttachment);
break;
}
}

break;
}
}
/// <summary>
/// The node holds one wrapper object whose first child has name and address members. Null members
/// are skipped and members with other names are ignored.
/// </summary>
private String ParseEmailAddress(JsonNode node) {
String name = "";
String address = "";
JsonNode child = node.GetFirstChild().GetFirstChild();
while (child != null) {
if (child.GetValueType() == JsonNode.TypeNull) {
child = child.GetNextSibling();
continue;
}
if (child.GetName().Equals("name")) {
name = child.GetText();
}
else if (child.GetName().Equals("address")) {
address = child.GetText();
}
child = child.GetNextSibling();
}
// With format 0, name Team and address addr1 give "Team" addr1 with the quotes. Without a name, or
// with another format, only addr1 is returned.
if (addressFormat == 0 && name.Length > 0) {
return "\"" + name + "\" " + address;
}
return address;
}
/// <summary>
/// Joins each non-null entry of an address array with commas, each one formatted by
/// ParseEmailAddress.
/// </summary>
private String ParseRecipients(JsonNode node) {
String result = "";
JsonNode child = node.GetFirstChild();
while (child != null) {
if (child.GetValueType() == JsonNode.TypeNull) {
child = child.GetNextSibling();
continue;
}
if (result.Length > 0) result += ",";
result += ParseEmailAddress(child);
child = child.GetNextSibling();
}
return result;
}
/// <summary>
/// Writes each comma-separated part as an object holding an emailAddress object. Without asArray
/// the objects are written with no surrounding array, which is how from and sender are written.
/// </summary>
private void WriteAddresses(String addresses, bool asArray) {
if (asArray) requestJson.StartArray();
String[] parts = MailUtils.SplitList(addresses, ",", true);
for (int i = 0; i < parts.Length; i++) {
requestJson.StartObject();
requestJson.WriteName("emailAddress");
requestJson.StartObject();
if (addressFormat == 0) {
// Format 0 splits "Team" addr1 at the closing quote and the space that follows it: the name is the
// text inside the quotes and the address starts two characters after the quote.
int quoteEnd = parts[i].IndexOf("\" ", StringComparison.Ordinal);
String name = "";
String address = "";
if (quoteEnd > 0) {
// A part without that quote-space pair is written as an address with an empty name, and
// WriteString then omits the name.
name = MailUtils.SubstringRange(parts[i], 1, quoteEnd);
address = MailUtils.SubstringFrom(parts[i], quoteEnd + 2);
}
else {
address = parts[i];
}
WriteString(requestJson, "name", name);
WriteString(requestJson, "address", address);
}
else {
WriteString(requestJson, "address", parts[i]);
}
requestJson.EndObject();
requestJson.EndObject();
}
if (asArray) requestJson.EndArray();
}
/// <summary>
/// Writes internet headers as an array of name and value objects, one for each comma-separated
/// entry.
/// </summary>
private void WriteHeaderArray(String headers) {
requestJson.StartArray();
String[] entries = MailUtils.SplitList(headers, ",", true);
int i = 0;
while (i < entries.Length) {
String[] pair = MailUtils.SplitList(entries[i], ":", true);
// An entry that does not split on ':' into exactly two parts is skipped. For example, "a:b:c" and
// "novalue" produce no header.
if (pair.Length != 2) {
i++;
continue;
}
String headerName = pair[0];
// Names are forced to start with "x-" (in any case), so "Trace:1" is sent as "x-Trace" with the value "1".
if (!headerName.StartsWith("x-", StringComparison.OrdinalIgnoreCase)) headerName = "x-" + headerName;
requestJson.StartObject();
WriteString(requestJson, "name", headerName);
WriteString(requestJson, "value", pair[1]);
requestJson.EndObject();
i++;
}
requestJson.EndArray();
}
/// <summary>
/// Each parse starts from a reset document built as a tree, so X* navigation and node slicing work
/// only on the latest reply.
/// </summary>
private void ParseResponse() {
responseJson.Reset();
responseJson.SetBuildTree(true);
responseJson.SetParseOption(3);
responseJson.AddInput(MailUtils.DecodeUtf8(GetResponseBody()));
responseJson.ParseInput();
}
private void WriteBool(JsonDocument json, String name, bool value) {
json.WriteMember(name, value.ToString(), JsonDocument.ValueBoolean);
}
private void WriteInt(JsonDocument json, String name, int value) {
json.WriteMember(name, value.ToString(), 3);
}
private void WriteString(JsonDocument json, String name, String value) {
WriteValue(json, name, value, JsonDocument.ValueString, false);
}
/// <summary>
/// With writeEmpty false, a null or empty value writes nothing at all, not even the member name.
/// </summary>
private void WriteValue(JsonDocument json, String name, String value, int valueType, bool writeEmpty) {
if (writeEmpty || !MailUtils.IsNullOrEmpty(value)) {
json.WriteMember(name, value, valueType);
}
}
private void WriteAddressList(JsonDocument json, String name, String value) {
WriteAddressProperty(json, name, value, false, true);
}
/// <summary>
/// Writes the name followed by the address objects. With writeEmpty true, an empty list is still
/// written as an empty array or with nothing after the name.
/// </summary>
private void WriteAddressProperty(JsonDocument json, String name, String value, bool writeEmpty, bool asArray) {
if (writeEmpty || !MailUtils.IsNullOrEmpty(value)) {
json.WriteName(name);
WriteAddresses(value, asArray);
}
}
private void WriteHeaderProperty(JsonDocument json, String name, String value) {
if (!MailUtils.IsNullOrEmpty(value)) {
json.WriteName(name);
WriteHeaderArray(value);
}
}
/// <summary>
/// The WriteChanged* helpers write a member only when the message flags it as changed. They write
/// empty values too, so a cleared field is sent as empty.
/// </summary>
private void WriteChangedBool(JsonDocument json, MailMessage message, String name, bool value) {
if (message.IsChanged(name)) {
WriteValue(json, name, value.ToString(), JsonDocument.ValueBoolean, true);
}
}
private void WriteChangedString(JsonDocument json, MailMessage message, String name, String value) {
if (message.IsChanged(name)) {
WriteValue(json, name, value, JsonDocument.ValueString, true);
}
}
private void WriteChangedRaw(JsonDocument json, MailMessage message, String name, String value, int valueType) {
if (message.IsChanged(name)) {
WriteValue(json, name, value, valueType, true);
}
}
private void WriteChangedAddressList(JsonDocument json, MailMessage message, String name, String value) {
if (message.IsChanged(name)) {
WriteAddressProperty(json, name, value, true, true);
}
}
private void WriteChangedAddresses(JsonDocument json, MailMessage message, String name, String value, bool asArray) {
if (message.IsChanged(name)) {
WriteAddressProperty(json, name, value, true, asArray);
}
}
/// <summary>
/// Builds an attachment from a response node. The node's exact source text is kept as its JSON, and
/// item attachments get their embedded message parsed.
/// </summary>
private MessageAttachment ParseAttachment(JsonNode node) {
MessageAttachment attachment = new MessageAttachment();
// The node's start and end offsets index into responseJson's source, so this must run before
// responseJson is reset.
attachment.SetJson(MailUtils.SubstringRange(responseJson.GetSource(), node.start, node.end));
JsonNode child = node.GetFirstChild();
while (child != null) {
if (child.GetValueType() == JsonNode.TypeNull) {
child = child.GetNextSibling();
continue;
}
String key = child.GetName();
if (key.Equals("id")) {
attachment.SetId(child.GetText());
}
else if (key.Equals("name")) {
attachment.SetName(child.GetText());
}
else if (key.Equals("lastModifiedDateTime")) {
attachment.SetLastModifiedDateTime(child.GetText());
}
else if (key.Equals("isInline")) {
attachment.SetInline(bool.Parse(child.GetText()));
}
else if (key.Equals("size")) {
attachment.SetSize(int.Parse(child.GetText()));
}
else if (key.Equals("contentType")) {
attachment.SetContentType(child.GetText());
}
else if (key.Equals("contentId")) {
attachment.SetContentId(child.GetText());
}
else if (key.Equals("contentLocation")) {
attachment.SetContentLocation(child.GetText());
}
else if (key.Equals("contentBytes")) {
attachment.SetContentBytes(MailUtils.Base64Decode(child.GetText()));
}
else if (key.Equals("@odata.type")) {
attachment.SetODataType(child.GetText());
}
else if (key.Equals("item")) {
MailMessage itemMessage = ParseMessage(child);
attachment.SetItemMessage(itemMessage);
}
child = child.GetNextSibling();
}
return attachment;
}
private MailCategory ParseCategory(JsonNode node) {
MailCategory category = new MailCategory();
JsonNode child = node.GetFirstChild();
while (child != null) {
if (child.GetValueType() == JsonNode.TypeNull) {
child = child.GetNextSibling();
continue;
}
String key = child.GetName();
if (key.Equals("id")) {
category.SetId(child.GetText());
}
else if (key.Equals("displayName")) {
category.SetDisplayName(child.GetText());
}
else if (key.Equals("color")) {
category.SetColor(child.GetText());
}
child = child.GetNextSibling();
}
return category;
}
/// <summary>
/// Reads the folder counts with int.Parse, which throws on non-numeric text.
/// </summary>
private MailFolder ParseFolder(JsonNode node) {
MailFolder folder = new MailFolder();
JsonNode child = node.GetFirstChild();
while (child != null) {
if (child.GetValueType() == JsonNode.TypeNull) {
child = child.GetNextSibling();
continue;
}
String key = child.GetName();
if (key.Equals("id")) {
folder.SetId(child.GetText());
}
else if (key.Equals("displayName")) {
folder.SetDisplayName(child.GetText());
}
else if (key.Equals("parentFolderId")) {
folder.SetParentFolderId(child.GetText());
}
else if (key.Equals("childFolderCount")) {
folder.SetChildFolderCount(int.Parse(child.GetText()));
}
else if (key.Equals("unreadItemCount")) {
folder.SetUnreadItemCount(int.Parse(child.GetText()));
}
else if (key.Equals("totalItemCount")) {
folder.SetTotalItemCount(int.Parse(child.GetText()));
}
else if (key.Equals("childFolders")) {
String childNames = "";
JsonNode childFolder = child.GetFirstChild();
while (childFolder != null) {
// For each child folder only its first displayName member is taken. The names are joined with
// commas, for example "A,B".
JsonNode property = childFolder.GetFirstChild();
while (property != null) {
if (property.GetName().Equals("displayName")) {
if (childNames.Length > 0) childNames += ",";
childNames += property.GetText();
break;
}
property = property.GetNextSibling();
}
childFolder = childFolder.GetNextSibling();
}
folder.SetChildFolderNames(childNames);
}
child = child.GetNextSibling();
}
return folder;
}
/// <summary>
/// Copies known members into a new message. The message JSON, categories, headers and address
/// fields are flattened into strings.
/// </summary>
private MailMessage ParseMessage(JsonNode node) {
MailMessage message = new MailMessage();
message.SetJson(MailUtils.SubstringRange(responseJson.GetSource(), node.start, node.end));
JsonNode child = node.GetFirstChild();
while (child != null) {
// Null members are skipped, so the corresponding fields keep their defaults.
if (child.GetValueType() == JsonNode.TypeNull) {
child = child.GetNextSibling();
continue;
}
String key = child.GetName();
if (key.Equals("id")) {
message.SetId(child.GetText());
}
else if (key.Equals("createdDateTime")) {
message.SetCreatedDateTime(child.GetText());
}
else if (key.Equals("lastModifiedDateTime")) {
message.SetLastModifiedDateTime(child.GetText());
}
else if (key.Equals("changeKey")) {
message.SetChangeKey(child.GetText());
}
else if (key.Equals("categories")) {
String categoryNames = "";
JsonNode categoryNode = child.GetFirstChild();
while (categoryNode != null) {
if (categoryNames.Length > 0) categoryNames += ",";
categoryNames += categoryNode.GetText();
categoryNode = categoryNode.GetNextSibling();
}
message.SetCategories(categoryNames);
}
else if (key.Equals("receivedDateTime")) {
message.SetReceivedDateTime(child.GetText());
}
else if (key.Equals("sentDateTime")) {
message.SetSentDateTime(child.GetText());
}
else if (key.Equals("hasAttachments")) {
message.SetHasAttachments(bool.Parse(child.GetText()));
}
else if (key.Equals("internetMessageId")) {
message.SetInternetMessageId(child.GetText());
}
else if (key.Equals("subject")) {
message.SetSubject(child.GetText());
}
else if (key.Equals("bodyPreview")) {
message.SetBodyPreview(child.GetText());
}
else if (key.Equals("importance")) {
message.SetImportance(child.GetText());
}
else if (key.Equals("parentFolderId")) {
message.SetParentFolderId(child.GetText());
}
else if (key.Equals("conversationId")) {
message.SetConversationId(child.GetText());
}
else if (key.Equals("conversationIndex")) {
message.SetConversationIndex(child.GetText());
}
else if (key.Equals("isDeliveryReceiptRequested")) {
// Only this flag falls back to false on unparsable text. The other booleans let bool.Parse throw.
try {
message.SetDeliveryReceiptRequested(bool.Parse(child.GetText()));
}
catch (Exception) {
message.SetDeliveryReceiptRequested(false);
}
}
else if (key.Equals("isReadReceiptRequested")) {
message.SetReadReceiptRequested(bool.Parse(child.GetText()));
}
else if (key.Equals("isRead")) {
message.SetRead(bool.Parse(child.GetText()));
}
else if (key.Equals("isDraft")) {
message.SetDraft(bool.Parse(child.GetText()));
}
else if (key.Equals("webLink")) {
message.SetWebLink(child.GetText());
}
else if (key.Equals("inferenceClassification")) {
message.SetInferenceClassification(child.GetText());
}
else if (key.Equals("body")) {
JsonNode bodyNode = child.GetFirstChild();
while (bodyNode != null) {
key = bodyNode.GetName();
if (key.Equals("content")) {
message.SetContent(bodyNode.GetText());
}
else if (key.Equals("contentType")) {
message.SetContentType(bodyNode.GetText());
}
bodyNode = bodyNode.GetNextSibling();
}
}
else if (key.Equals("sender")) {
message.SetSender(ParseEmailAddress(child));
}
else if (key.Equals("from")) {
message.SetFrom(ParseEmailAddress(child));
}
else if (key.Equals("toRecipients")) {
message.SetToRecipients(ParseRecipients(child));
}
else if (key.Equals("ccRecipients")) {
message.SetCcRecipients(ParseRecipients(child));
}
else if (key.Equals("bccRecipients")) {
message.SetBccRecipients(ParseRecipients(child));
}
else if (key.Equals("replyTo")) {
message.SetReplyTo(ParseRecipients(child));
}
else if (key.Equals("flag")) {
JsonNode flagNode = child.GetFirstChild();
while (flagNode != null) {
key = flagNode.GetName();
if (key.Equals("flagStatus")) {
message.SetFlagStatus(flagNode.GetText());
}
flagNode = flagNode.GetNextSibling();
}
}
else if (key.Equals("internetMessageHeaders")) {
// Headers are joined as name:value lines separated by CRLF, for example "a:1\r\nb:2".
String headers = "";
JsonNode headerNode = child.GetFirstChild();
while (headerNode != null) {
JsonNode headerField = headerNode.GetFirstChild();
while (headerField != null) {
if (headerField.GetName().Equals("name")) {
if (headers.Length > 0) headers += "\r\n";
headers = headers + headerField.GetText() + ":";
}
else if (headerField.GetName().Equals("value")) {
headers += headerField.GetText();
}
headerField = headerField.GetNextSibling();
}
headerNode = headerNode.GetNextSibling();
}
message.SetInternetMessageHeaders(headers);
}
child = child.GetNextSibling();
}
// A freshly parsed message reports no changes, so a later SaveMessage sends only fields set after
// this point.
message.ClearChanges();
return message;
}
private String BuildMessageJson() {
return BuildMessageJson(false);
}
private String BuildMessageJson(bool omitBody) {
return BuildMessageJson(omitBody, false);
}
/// <summary>
/// Builds the message JSON from the compose fields. omitBody drops the body and omitToRecipients
/// drops toRecipients, for the reply and forward paths.
/// </summary>
private String BuildMessageJson(bool omitBody, bool omitToRecipients) {
// Resets the shared writer, so any caller that has started its own object must call this first and
// embed the returned text.
requestJson.Reset();
requestJson.StartObject();
WriteString(requestJson, "subject", subject);
WriteString(requestJson, "importance", importance);
// The receipt flags are always written, as true or false, unlike the string fields, which are
// skipped when empty.
WriteBool(requestJson, "isDeliveryReceiptRequested", deliveryReceiptRequested);
WriteBool(requestJson, "isReadReceiptRequested", readReceiptRequested);
// The body is written only when both its content and its content type are non-empty.
if (!omitBody && bodyContentType.Length > 0 && bodyContent.Length > 0) {
requestJson.WriteName("body");
requestJson.StartObject();
WriteString(requestJson, "content", bodyContent);
WriteString(requestJson, "contentType", bodyContentType);
requestJson.EndObject();
}
WriteAddressProperty(requestJson, "from", fromAddress, false, false);
if (!omitToRecipients) {
WriteAddressList(requestJson, "toRecipients", toRecipients);
}
WriteAddressList(requestJson, "ccRecipients", ccRecipients);
WriteAddressList(requestJson, "bccRecipients", bccRecipients);
WriteAddressList(requestJson, "replyTo", replyToRecipients);
WriteHeaderProperty(requestJson, "internetMessageHeaders", internetMessageHeaders);
// Each outgoing attachment is Base64-encoded in full and embedded inline, whatever its size.
if (outgoingAttachments.Count > 0) {
requestJson.WriteName("attachments");
requestJson.StartArray();
for (int i = 0; i < outgoingAttachments.Count; i++) {
MessageAttachment attachment = (MessageAttachment)outgoingAttachments[i];
AttachmentStream stream = null;
// A missing content type is resolved from the name, or set to text/plain when the name is empty
// too.
if (attachment.GetContentType().Length == 0) {
if (attachment.GetName().Length > 0) attachment.ResolveContentType(attachment.GetName()); else attachment.SetContentType("text/plain");
}
// The sources are tried in order: caller's stream, local file, then content bytes.
if (attachment.GetInputStream() != null) {
stream = attachment.GetInputStream();
}
else if (attachment.GetLocalFile().Length > 0) {
try {
stream = new ReadAheadStream(new FileContentStream(attachment.GetLocalFile()));
}
catch (IOException) {
throw new MailException(1301, "File \"" + attachment.GetLocalFile() + "\" does not exist.");
}

// For a file source the content type, size and, if empty, the name come from the file.
FileHandle file = new FileHandle(attachment.GetLocalFile());
attachment.ResolveContentType(file.GetName());
attachment.SetSize((int)file.GetLength());
if (attachment.GetName().Length == 0) attachment.SetName(file.GetName());
}
else {
stream = new ByteArrayStream(attachment.GetContentBytes());
}

// The encoder reads the whole stream as Base64 without line wrapping.
Base64Encoder encoder = new Base64Encoder(null, new Object());
encoder.SetFormat(Base64Encoder.FormatBase64);
encoder.SetWrapLines(false);
encoder.SetInputStream(stream);
encoder.Encode();
// A file opened above is closed once it is read. A caller's stream is left as it is.
if (attachment.GetInputStream() == null && attachment.GetLocalFile().Length > 0) stream.Close();
String encoded = MailUtils.ToMimeText(encoder.GetEncoded());
requestJson.StartObject();
WriteString(requestJson, "@odata.type", "#microsoft.graph.fileAttachment");
WriteString(requestJson, "name", attachment.GetName());
WriteString(requestJson, "contentType", attachment.GetContentType());
WriteBool(requestJson, "isInline", attachment.IsInline());
// contentBytes, contentId, size and lastModifiedDateTime are written only when present.
if (encoded.Length > 0) {
WriteString(requestJson, "contentBytes", encoded);
}

if (attachment.GetContentId().Length > 0) {
WriteString(requestJson, "contentId", attachment.GetContentId());
}

if (attachment.GetSize() > 0) {
WriteInt(requestJson, "size", attachment.GetSize());
}

if (attachment.GetLastModifiedDateTime().Length > 0) {
WriteString(requestJson, "lastModifiedDateTime", attachment.GetLastModifiedDateTime());
}

requestJson.EndObject();
}
requestJson.EndArray();
}

requestJson.EndObject();
return requestJson.GetOutput();
}
/// <summary>
/// Finds the cached message with this id and writes only its changed fields. An id that is not
/// cached gives an empty string.
/// </summary>
private String BuildMessageUpdateJson(String messageId) {
MailMessage message = null;
// message is set back to null after each mismatch, so it is non-null after the loop only when a
// match was found.
for (int i = 0; i < messages.Count; i++) {
message = (MailMessage)messages[i];
if (message.GetId().Equals(messageId)) {
break;
}
message = null;
}

if (message != null) {
requestJson.Reset();
requestJson.StartObject();
WriteChangedBool(requestJson, message, "hasAttachments", message.HasAttachments());
WriteChangedBool(requestJson, message, "isDeliveryReceiptRequested", message.IsDeliveryReceiptRequested());
WriteChangedBool(requestJson, message, "isDraft", message.IsDraft());
WriteChangedBool(requestJson, message, "isRead", message.IsRead());
WriteChangedBool(requestJson, message, "isReadReceiptRequested", message.IsReadReceiptRequested());
WriteChangedString(requestJson, message, "bodyPreview", message.GetBodyPreview());
WriteChangedString(requestJson, message, "conversationId", message.GetConversationId());
WriteChangedString(requestJson, message, "conversationIndex", message.GetConversationIndex());
WriteChangedString(requestJson, message, "createdDateTime", message.GetCreatedDateTime());
WriteChangedString(requestJson, message, "id", message.GetId());
WriteChangedString(requestJson, message, "importance", message.GetImportance());
WriteChangedString(requestJson, message, "inferenceClassification", message.GetInferenceClassification());
// Internet headers are written as raw JSON using value type 6, so the stored text is embedded as
// it stands.
WriteChangedRaw(requestJson, message, "internetMessageHeaders", message.GetInternetMessageHeaders(), 6);
WriteChangedString(requestJson, message, "internetMessageId", message.GetInternetMessageId());
WriteChangedString(requestJson, message, "lastModifiedDateTime", message.GetLastModifiedDateTime());
WriteChangedString(requestJson, message, "parentFolderId", message.GetParentFolderId());
WriteChangedString(requestJson, message, "receivedDateTime", message.GetReceivedDateTime());
WriteChangedString(requestJson, message, "sentDateTime", message.GetSentDateTime());
WriteChangedString(requestJson, message, "subject", message.GetSubject());
WriteChangedString(requestJson, message, "webLink", message.GetWebLink());
// Categories are split on commas and written as a string array. For example, "Red,Blue" becomes
// two entries.
if (message.IsChanged("categories")) {
String[] categoryNames = MailUtils.SplitList(message.GetCategories(), ",", true);
requestJson.WriteName("categories");
requestJson.StartArray();
for (int j = 0; j < categoryNames.Length; j++) {
requestJson.WriteValue(categoryNames[j], JsonDocument.ValueString);
}

requestJson.EndArray();
}

// The flag object is written when flagStatus changed, but an empty status leaves the object with
// no members.
if (message.IsChanged("flagStatus")) {
requestJson.WriteName("flag");
requestJson.StartObject();
WriteValue(requestJson, "flagStatus", message.GetFlagStatus(), JsonDocument.ValueString, false);
requestJson.EndObject();
}

// A change to either content or content type sends both as the body object.
if (message.IsChanged("content") || message.IsChanged("contentType")) {
requestJson.WriteName("body");
requestJson.StartObject();
WriteString(requestJson, "content", message.GetContent());
WriteString(requestJson, "contentType", message.GetContentType());
requestJson.EndObject();
}

WriteChangedAddressList(requestJson, message, "bccRecipients", message.GetBccRecipients());
WriteChangedAddressList(requestJson, message, "ccRecipients", message.GetCcRecipients());
WriteChangedAddresses(requestJson, message, "from", message.GetFrom(), false);
WriteChangedAddressList(requestJson, message, "replyTo", message.GetReplyTo());
WriteChangedAddresses(requestJson, message, "sender", message.GetSender(), false);
WriteChangedAddressList(requestJson, message, "toRecipients", message.GetToRecipients());
// The flags are cleared before the request is sent, so a failed PATCH does not leave these fields
// marked as changed.
message.ClearChanges();
requestJson.EndObject();
return requestJson.GetOutput();
}
else return "";
}
/// <summary>
/// Each Remove* helper removes only the first entry with a matching id. Callers use them before
/// inserting a fresh copy at index 0.
/// </summary>
private void RemoveAttachment(String attachmentId) {
for (int i = 0; i < attachments.Count; i++) {
MessageAttachment attachment = (MessageAttachment)attachments[i];
if (attachment.GetId().Equals(attachmentId)) {
attachments.RemoveAt(i);
break;
}
}
}
private void RemoveCategory(String categoryId) {
for (int i = 0; i < categories.Count; i++) {
MailCategory category = (MailCategory)categories[i];
if (category.GetId().Equals(categoryId)) {
categories.RemoveAt(i);
break;
}
}
}
private void RemoveFolder(String folderId) {
for (int i = 0; i < folders.Count; i++) {
MailFolder folder = (MailFolder)folders[i];
if (folder.GetId().Equals(folderId)) {
folders.RemoveAt(i);
break;
}
}
}
private void RemoveMessage(String messageId) {
for (int i = 0; i < messages.Count; i++) {
MailMessage message = (MailMessage)messages[i];
if (message.GetId().Equals(messageId)) {
messages.RemoveAt(i);
break;
}
}
}
/// <summary>
/// Events are forwarded only when the owner implements IGraphEngineHost. Otherwise they are dropped.
/// </summary>
public override void FireLog(int level, String message, String logType) {
if (host != null) {
host.FireLog(level, message, logType);
}

}
public override void FireError(int code, String description) {
if (host != null) {
host.FireError(code, description);
}
}
public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
if (host != null) {
host.FireTransfer(direction, bytesTransferred, percentDone, text);
}
}
/// <summary>
/// List events are raised from ExecuteRequest once per parsed item, after that item has been added
/// to its cache.
/// </summary>
public void FireMessageList(String id, String messageSubject, String messageSender, String receivedDate, String sentDate, bool hasAttachments, String contentType, String content, String preview) {
if (host != null) {
host.FireMessageList(id, messageSubject, messageSender, receivedDate, sentDate, hasAttachments, contentType, content, preview);
}
}
public void FireAttachmentList(String id, String name, String contentType, String contentLocation, byte[] contentBytes, String contentId, String lastModifiedDate, bool isInline, int size) {
if (host != null) {
host.FireAttachmentList(id, name, contentType, contentLocation, contentBytes, contentId, lastModifiedDate, isInline, size);
}
}
public void FireCategoryList(String id, String displayName, String color) {
if (host != null) {
host.FireCategoryList(id, displayName, color);
}
}
public void FireFolderList(String id, String displayName, String parentFolderId, int childFolderCount, int unreadItemCount, int totalItemCount) {
if (host != null) {
host.FireFolderList(id, displayName, parentFolderId, childFolderCount, unreadItemCount, totalItemCount);
}
}
public override void FireSSLStatus(String message) {
if (host != null) {
host.FireSSLStatus(message);
}
}
/// <summary>
/// The accept array is passed by reference, so a value the host writes into it is visible to the
/// caller after this returns.
/// </summary>
public override void FireSSLServerAuthentication(byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept) {
if (host != null) {
host.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
}
}
}
}
