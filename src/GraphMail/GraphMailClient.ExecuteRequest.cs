/*
 * Runs one numbered mail operation per call. It may first refresh the token, then builds any JSON
 * body in requestJson and sends it with a numeric method code. It parses the reply into
 * responseJson and updates the cached lists messages, attachments, categories or folders. Listing
 * cases append each child of /json/value and keep next-page or delta links in fields. Single-item
 * cases parse one object and insert it at index 0, often after RemoveX with the same id. Headers,
 * content type, authorization and verb override are shared client state, so cases that change them
 * for one send put them back in finally blocks.
 */
using System;
using System.Threading.Tasks;

namespace GraphMail {
  internal sealed partial class GraphMailClient : AsyncHttpEngine, IMailClient, IConfigurable {
  /// <summary>
  /// request selects the operation, and arg1 and arg2 are cast per case to string, int or
  /// Attachment, so an argument of the wrong type fails at the cast. A code no case matches falls
  /// to default and does nothing beyond the token refresh above.
  /// </summary>
  internal async Task ExecuteRequestAsync(int request, object arg1, object arg2){
    // Renews the token first when the client reports it can and the response format is empty, so
    // the requests below carry the fresh value from oauthClient.GetAuthorizationHeader().
    if (oauthClient.IsEnabled() && oauthClient.CanGetToken() && MailUtils.IsNullOrEmpty(authorization)){
      await oauthClient.RefreshAsync(false);
      // The header is read only after the awaited refresh has finished, so the request sent below
      // carries the renewed value.
      SetAuthorization(oauthClient.GetAuthorizationHeader());
    }
    switch (request){
      case 0:
      case 1:
      case 36: {
        // The Prefer header is added only when preferHeader is non-empty; otherwise an empty
        // string is passed and no extra header is set for this request.
        SetOtherHeaders(!MailUtils.IsNullOrEmpty(preferHeader) ? "Prefer:" + preferHeader : "");
        await HttpSendCodeAsync(1);
        await ParseResponseAsync();
        // When @odata.nextLink is absent, messagesNextLink is cleared to an empty string so the caller can
        // tell the last page has been reached.
        bool isDone = await responseJson.TryMoveToAsync("/json/@odata.nextLink");
        if (isDone){
          messagesNextLink = responseJson.GetText();
        } else {
          messagesNextLink = "";
        }
        // MoveTo is used without a Try check, so the reply must hold a value array. An empty array
        // gives a null first child, and the loop then adds nothing.
        responseJson.MoveTo("/json/value");
        var pageInfo = responseJson.GetCurrent().GetFirstChild();
        while (pageInfo != null){
          var itemInfo = ParseMessage(pageInfo);
          // Nothing in this case clears messages, so items from successive pages build up in the
          // list.
          messages.Add(itemInfo);
          pageInfo = pageInfo.GetNextSibling();
          // The event fires once for each item, in response order, after the item has been added
          // to messages.
          FireMessageList(itemInfo.GetId(), itemInfo.GetSubject(), itemInfo.GetSender(), itemInfo.GetReceivedDateTime(), itemInfo.GetSentDateTime(), itemInfo.HasAttachments(), itemInfo.GetContentType(), itemInfo.GetContent(), itemInfo.GetBodyPreview());
        }
        break;
      }
      case 2: {
        // arg1 must be a boxed int; a value of 50, for example, produces the header "Prefer:
        // odata.maxpagesize=50".
        int maxPageSize = (int)arg1;
        // A size of zero or less sends no Prefer header, which leaves the page size to the server.
        SetOtherHeaders(maxPageSize > 0 ? "Prefer: odata.maxpagesize=" + maxPageSize.ToString() : "");
        await HttpSendAsync(1);
        await ParseResponseAsync();
        // The two links are looked up independently, so a page that carries only one of them
        // leaves the other field empty.
        bool hasNextLink = await responseJson.TryMoveToAsync("/json/@odata.nextLink");
        if (hasNextLink){
          deltaLink = responseJson.GetText();
        } else {
          deltaLink = "";
        }
        // Within one response the next link is stored in deltaLink and the delta link in
        // deltaNextLink; both are cleared when they are absent.
        bool isReady = await responseJson.TryMoveToAsync("/json/@odata.deltaLink");
        if (isReady){
          deltaNextLink = responseJson.GetText();
        } else {
          deltaNextLink = "";
        }
        responseJson.MoveTo("/json/value");
        var folderInfo = responseJson.GetCurrent().GetFirstChild();
        while (folderInfo != null){
          // Unlike cases 0, 1 and 36, this loop raises no per-item event; items are only appended
          // to messages.
          messages.Add(ParseMessage(folderInfo));
          folderInfo = folderInfo.GetNextSibling();
        }
        break;
      }
      case 3: {
        // The string returned by BuildMessageJsonAsync becomes the UTF-8 request body for send
        // code 2.
        string nextToken = await BuildMessageJsonAsync();
        SetRequestData(MailUtils.EncodeUtf8(nextToken));
        await HttpSendAsync(2);
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        // Single-item results go to index 0, so the newest item is always messages[0].
        messages.Insert(0, ParseMessage(responseJson.GetCurrent()));
        break;
      }
      case 4:
      case 5:
      case 6: {
        // These cases set no request body themselves before sending with code 2; the reply is
        // parsed as a single message.
        await HttpSendAsync(2);
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        messages.Insert(0, ParseMessage(responseJson.GetCurrent()));
        break;
      }
      case 7: {
        SetOtherHeaders(!MailUtils.IsNullOrEmpty(preferHeader) ? "Prefer:" + preferHeader : "");
        await HttpSendAsync(1);
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        var currentItem = ParseMessage(responseJson.GetCurrent());
        // RemoveMessage runs with the parsed id before the insert, so a message fetched again ends
        // up at the front instead of sitting at its old position as well.
        RemoveMessage(currentItem.GetId());
        messages.Insert(0, currentItem);
        break;
      }
      case 38: {
        SetOtherHeaders(!MailUtils.IsNullOrEmpty(preferHeader) ? "Prefer:" + preferHeader : "");
        await HttpSendAsync(1);
        // The raw response body is kept without JSON parsing. messageContent is cleared first so
        // text from an earlier call does not mix in, and mimeContent receives the resulting text.
        messageContent.Clear();
        messageContent.Append(GetResponseBody());
        mimeContent = messageContent.ToRawText();
        break;
      }
      case 8: {
        // The JSON returned by SaveMessage for arg1 becomes the body of a PATCH.
        string messageJson = await SaveMessage((string)arg1);
        SetRequestData(MailUtils.EncodeUtf8(messageJson));
        try {
          // The override is set only around the send and cleared in finally, so an exception from
          // HttpSendAsync cannot leave PATCH in place for the next request.
          SetVerbOverride("PATCH");
          await HttpSendAsync(2);
        }
        finally {
          SetVerbOverride("");
        }
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        var previousItem = ParseMessage(responseJson.GetCurrent());
        RemoveMessage(previousItem.GetId());
        messages.Insert(0, previousItem);
        break;
      }
      case 9:
      case 16:
      case 21:
      case 29: {
        // These cases send with code 6 and neither parse the response nor change any cached list.
        await HttpSendAsync(6);
        break;
      }
      case 10:
      case 11: {
        // requestJson is reset before writing so output from a previous request is not carried
        // over; the body is the single object with destinationId set to arg1.
        await requestJson.ResetAsync();
        await requestJson.OpenObjectAsync();
        await requestJson.WriteMemberAsync("destinationId", (string)arg1, JsonDocument.ValueString);
        await requestJson.CloseObjectAsync();
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        await HttpSendAsync(2);
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        messages.Insert(0, ParseMessage(responseJson.GetCurrent()));
        break;
      }
      case 12: {
        await requestJson.ResetAsync();
        // No members are written after the reset, so the body sent is whatever the freshly reset
        // writer outputs.
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        await HttpSendAsync(2);
        break;
      }
      case 13: {
        await HttpSendAsync(1);
        await ParseResponseAsync();
        // The list is emptied first, so attachments holds only the latest listing.
        attachments.Clear();
        responseJson.MoveTo("/json/value");
        var parentFolder = responseJson.GetCurrent().GetFirstChild();
        while (parentFolder != null){
          var firstPayload = ParseAttachment(parentFolder);
          attachments.Add(firstPayload);
          parentFolder = parentFolder.GetNextSibling();
          FireAttachmentList(firstPayload.GetId(), firstPayload.GetName(), firstPayload.GetContentType(), firstPayload.GetContentLocation(), firstPayload.GetContentBytes(), firstPayload.GetContentId(), firstPayload.GetLastModifiedDateTime(), firstPayload.IsInline(), firstPayload.GetSize());
        }
        break;
      }
      case 14: {
        // arg1 must be an Attachment. Source kind 1 reads its stream, kind 3 uses its in-memory
        // bytes, and any other value reads its local file; each branch leaves the Base64 text in
        // name.
        Attachment lastPayload = (Attachment)arg1;
        string name = "";
        int total = lastPayload.GetSourceKind();
        if (total == 1){
          var responseInfo = new BinaryBuffer();
          byte[] buffer = new byte[4096];
          int offset;
          try {
            // Reads the stream to the end in 4096-byte blocks; a read of -1 marks the end, and an
            // IOException fails the upload rather than sending a part of the content.
            while ((offset = await lastPayload.GetStream().ReadAsync(buffer)) != -1){
              responseInfo.Append(buffer, 0, offset);
            }
            // The caller's stream is closed afterwards only when CloseStreamAfterTransfer is set.
            if (closeStreamAfterTransfer) lastPayload.GetStream().Close();
          }
          catch (System.IO.IOException readError) {
            throw new AsyncMailException((Exception)readError);
          }
          // The whole content is held in memory and encoded in one piece, so the JSON body is
          // about four thirds the size of the content.
          name = MailUtils.Base64Encode(responseInfo.ToArray());
        }
        else if (total == 3){
          name = MailUtils.Base64Encode(lastPayload.GetContentBytes());
        }
        else {
          name = MailUtils.Base64Encode(FileBytes.Read(lastPayload.GetLocalFile()));
        }
        await requestJson.ResetAsync();
        // The @odata.type string decides the body shape: an item attachment wraps a message, and
        // any other type is written as a file attachment carrying the encoded bytes.
        if (lastPayload.GetODataType().Equals("#microsoft.graph.itemAttachment")){
          // When there is no item message id but ready-made item JSON is present, that JSON
          // replaces the writer's output and is sent as it is.
          if (MailUtils.IsNullOrEmpty(lastPayload.GetItemMessageId()) && !MailUtils.IsNullOrEmpty(lastPayload.GetItemJson())){
            await requestJson.ReplaceOutputAsync(lastPayload.GetItemJson());
          }
          else {
            // Builds the item attachment from the message at the front of messages, so a message
            // must have been fetched or created before this call.
            AsyncMailMessage sourceItem = (AsyncMailMessage)messages[0];
            await requestJson.OpenObjectAsync();
            await requestJson.WriteMemberAsync("@odata.type", lastPayload.GetODataType(), JsonDocument.ValueString);
            await requestJson.WriteMemberAsync("name", sourceItem.GetSubject(), JsonDocument.ValueString);
            await requestJson.WriteNameAsync("item");
            string contentType = "{\"@odata.type\":\"microsoft.graph.message\",";
            // The item object is spliced from the cached message's raw JSON. The text from the
            // first "id" key to the last closing brace follows an @odata.type member, so members
            // before "id" are left out.
            int index = sourceItem.GetJson().IndexOf("\"id\"", StringComparison.Ordinal);
            int chunkSize = sourceItem.GetJson().LastIndexOf("}", StringComparison.Ordinal);
            contentType += MailUtils.SubstringRange(sourceItem.GetJson(), index, chunkSize);
            // This calls Length on GetItemJson() directly, so the item JSON must be a string,
            // possibly empty, and not null.
            if (lastPayload.GetItemJson().Length > 0){
              contentType = contentType + "," + lastPayload.GetItemJson();
            }
            // The attachments array is copied as raw text from /json/value of whichever response
            // was parsed last, so that response must be an attachment listing.
            if (includeNestedItemAttachments){
              contentType += ",";
              responseJson.MoveTo("/json/value");
              string fileName = MailUtils.SubstringRange(responseJson.GetSource(), responseJson.GetCurrent().start, responseJson.GetCurrent().end);
              contentType = contentType + "\"attachments\":" + fileName;
            }
            contentType += "}";
            // The assembled text is written with the same value kind 6 that cases 32 to 35 use for
            // prebuilt message JSON.
            await requestJson.WriteValueAsync(contentType, 6);
            await requestJson.CloseObjectAsync();
          }
        }
        else {
          await requestJson.OpenObjectAsync();
          await requestJson.WriteMemberAsync("@odata.type", "#microsoft.graph.fileAttachment", JsonDocument.ValueString);
          await requestJson.WriteMemberAsync("name", lastPayload.GetName(), JsonDocument.ValueString);
          await requestJson.WriteMemberAsync("contentBytes", name, JsonDocument.ValueString);
          await requestJson.WriteMemberAsync("contentType", lastPayload.GetContentType(), JsonDocument.ValueString);
          // contentId is written only when non-empty, and isInline only when true, so a false flag
          // leaves the member out.
          if (lastPayload.GetContentId().Length > 0){
            await requestJson.WriteMemberAsync("contentId", lastPayload.GetContentId(), JsonDocument.ValueString);
          }
          if (lastPayload.IsInline()){
            await requestJson.WriteMemberAsync("isInline", lastPayload.IsInline().ToString(), JsonDocument.ValueBoolean);
          }
          await requestJson.CloseObjectAsync();
        }
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        await HttpSendAsync(2);
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        // The server's version replaces lastPayload. Removing its id before inserting at the front
        // keeps the newly uploaded entry first.
        lastPayload = ParseAttachment(responseJson.GetCurrent());
        RemoveAttachment(lastPayload.GetId());
        attachments.Insert(0, lastPayload);
        break;
      }
      case 15: {
        await HttpSendAsync(1);
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        var payload = ParseAttachment(responseJson.GetCurrent());
        RemoveAttachment(payload.GetId());
        attachments.Insert(0, payload);
        break;
      }
      case 17: {
        await HttpSendAsync(1);
        await ParseResponseAsync();
        // categories is emptied before the loop, so it holds only the latest listing, in response
        // order.
        categories.Clear();
        responseJson.MoveTo("/json/value");
        var targetFolder = responseJson.GetCurrent().GetFirstChild();
        while (targetFolder != null){
          var readStream = ParseCategory(targetFolder);
          categories.Add(readStream);
          targetFolder = targetFolder.GetNextSibling();
          FireCategoryList(readStream.GetId(), readStream.GetDisplayName(), readStream.GetColor());
        }
        break;
      }
      case 18: {
        await requestJson.ResetAsync();
        await requestJson.OpenObjectAsync();
        // arg1 is the display name and arg2 the color; both are cast to string.
        await requestJson.WriteMemberAsync("displayName", (string)arg1, JsonDocument.ValueString);
        await requestJson.WriteMemberAsync("color", (string)arg2, JsonDocument.ValueString);
        await requestJson.CloseObjectAsync();
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        await HttpSendAsync(2);
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        var writeStream = ParseCategory(responseJson.GetCurrent());
        RemoveCategory(writeStream.GetId());
        categories.Insert(0, writeStream);
        break;
      }
      case 19: {
        await HttpSendAsync(1);
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        var tempStream = ParseCategory(responseJson.GetCurrent());
        RemoveCategory(tempStream.GetId());
        categories.Insert(0, tempStream);
        break;
      }
      case 20: {
        await requestJson.ResetAsync();
        await requestJson.OpenObjectAsync();
        // Only the color member goes into this PATCH body.
        await requestJson.WriteMemberAsync("color", (string)arg1, JsonDocument.ValueString);
        await requestJson.CloseObjectAsync();
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        try {
          SetVerbOverride("PATCH");
          await HttpSendAsync(2);
        }
        finally {
          SetVerbOverride("");
        }
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        var outputStream = ParseCategory(responseJson.GetCurrent());
        RemoveCategory(outputStream.GetId());
        categories.Insert(0, outputStream);
        break;
      }
      case 22:
      case 23: {
        await HttpSendAsync(1);
        await ParseResponseAsync();
        bool isComplete = await responseJson.TryMoveToAsync("/json/@odata.nextLink");
        if (isComplete){
          // Folder listing pages are appended to folders, and the next link is stored apart from
          // messagesNextLink.
          foldersNextLink = responseJson.GetText();
        } else {
          foldersNextLink = "";
        }
        responseJson.MoveTo("/json/value");
        var folder = responseJson.GetCurrent().GetFirstChild();
        while (folder != null){
          var attachmentInfo = ParseFolder(folder);
          folders.Add(attachmentInfo);
          folder = folder.GetNextSibling();
          FireFolderList(attachmentInfo.GetId(), attachmentInfo.GetDisplayName(), attachmentInfo.GetParentFolderId(), attachmentInfo.GetChildFolderCount(), attachmentInfo.GetUnreadItemCount(), attachmentInfo.GetTotalItemCount());
        }
        break;
      }
      case 24: {
        // Same paging scheme as case 2, writing into the same deltaLink and deltaNextLink fields,
        // so a folder delta and a message delta overwrite each other's links.
        int maxPageSize = (int)arg1;
        SetOtherHeaders(maxPageSize > 0 ? "Prefer: odata.maxpagesize=" + maxPageSize.ToString() : "");
        await HttpSendAsync(1);
        await ParseResponseAsync();
        bool hasMore = await responseJson.TryMoveToAsync("/json/@odata.nextLink");
        if (hasMore){
          deltaLink = responseJson.GetText();
        } else {
          deltaLink = "";
        }
        bool isEncrypted = await responseJson.TryMoveToAsync("/json/@odata.deltaLink");
        if (isEncrypted){
          deltaNextLink = responseJson.GetText();
        } else {
          deltaNextLink = "";
        }
        responseJson.MoveTo("/json/value");
        var selectedFolder = responseJson.GetCurrent().GetFirstChild();
        while (selectedFolder != null){
          folders.Add(ParseFolder(selectedFolder));
          selectedFolder = selectedFolder.GetNextSibling();
        }
        break;
      }
      case 25:
      case 26: {
        await requestJson.ResetAsync();
        await requestJson.OpenObjectAsync();
        await requestJson.WriteMemberAsync("displayName", (string)arg1, JsonDocument.ValueString);
        await requestJson.CloseObjectAsync();
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        await HttpSendAsync(2);
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        // The new folder is inserted at the front without a prior RemoveFolder call.
        folders.Insert(0, ParseFolder(responseJson.GetCurrent()));
        break;
      }
      case 27: {
        await HttpSendAsync(1);
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        var attachment = ParseFolder(responseJson.GetCurrent());
        RemoveFolder(attachment.GetId());
        folders.Insert(0, attachment);
        break;
      }
      case 28: {
        await requestJson.ResetAsync();
        await requestJson.OpenObjectAsync();
        await requestJson.WriteMemberAsync("displayName", (string)arg1, JsonDocument.ValueString);
        await requestJson.CloseObjectAsync();
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        try {
          SetVerbOverride("PATCH");
          await HttpSendAsync(2);
        }
        finally {
          SetVerbOverride("");
        }
        await ParseResponseAsync();
        responseJson.MoveTo("/json");
        var lastAttachment = ParseFolder(responseJson.GetCurrent());
        RemoveFolder(lastAttachment.GetId());
        folders.Insert(0, lastAttachment);
        break;
      }
      case 30:
      case 31: {
        await requestJson.ResetAsync();
        await requestJson.OpenObjectAsync();
        await requestJson.WriteMemberAsync("destinationId", (string)arg1, JsonDocument.ValueString);
        await requestJson.CloseObjectAsync();
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        await HttpSendAsync(2);
        break;
      }
      case 32: {
        string downloadUrl = await BuildMessageJsonAsync();
        await requestJson.ResetAsync();
        await requestJson.OpenObjectAsync();
        await requestJson.WriteMemberAsync("message", downloadUrl, 6);
        // arg1 is turned into text with ToString and written as a boolean member; a null arg1
        // yields an empty string.
        await requestJson.WriteMemberAsync("saveToSentItems", arg1?.ToString() ?? "", JsonDocument.ValueBoolean);
        await requestJson.CloseObjectAsync();
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        await HttpSendAsync(2);
        break;
      }
      case 40: {
        string mimeText = (string)arg1;
        try {
          // The content type changes to text/plain for the Base64-encoded MIME body and goes back
          // to application/json in finally, even when the send throws.
          SetContentType("text/plain");
          SetRequestData(MailUtils.Base64EncodeToBytes(MailUtils.ToMimeBytes(mimeText)));
          await HttpSendAsync(2);
        }
        finally {
          SetContentType("application/json");
        }
        break;
      }
      case 33: {
        string comment = (string)arg1;
        string messageJson = "";
        // An empty comment falls back to bodyContent, and only then is a full message body built and
        // sent along with it.
        if (comment.Length == 0){
          if (bodyContent.Length > 0) comment = bodyContent;
          messageJson = await BuildMessageJsonAsync(true, true);
        }
        await requestJson.ResetAsync();
        await requestJson.OpenObjectAsync();
        await WriteStringAsync(requestJson, "comment", comment);
        // arg2 is a string that WriteAddressListAsync turns into the toRecipients member.
        await WriteAddressListAsync(requestJson, "toRecipients", (string)arg2);
        if (messageJson.Length > 0){
          await requestJson.WriteMemberAsync("message", messageJson, 6);
        }
        await requestJson.CloseObjectAsync();
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        await HttpSendAsync(2);
        break;
      }
      case 34:
      case 35: {
        string comment = (string)arg1;
        string messageJson = "";
        // Same fallback as above: an empty comment takes bodyContent, and the message body is
        // included only when one is built.
        if (comment.Length == 0){
          if (bodyContent.Length > 0) comment = bodyContent;
          messageJson = await BuildMessageJsonAsync(true);
        }
        await requestJson.ResetAsync();
        await requestJson.OpenObjectAsync();
        await requestJson.WriteMemberAsync("comment", comment, JsonDocument.ValueString);
        if (messageJson.Length > 0){
          await requestJson.WriteMemberAsync("message", messageJson, 6);
        }
        await requestJson.CloseObjectAsync();
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        await HttpSendAsync(2);
        break;
      }
      case 37: {
        string httpMethod = (string)arg1;
        string body = (string)arg2;
        // An empty body leaves the request data as it was instead of clearing it.
        if (body.Length > 0) SetRequestData(MailUtils.EncodeUtf8(body));
        // Here the first argument is used as the HTTP verb for a raw request, with an optional
        // body; the send clears it, so later requests use their own verbs again.
        SetVerbOverride(httpMethod);
        await HttpSendAsync(2);
        // The response is parsed into responseJson, but no cached list is updated.
        await ParseResponseAsync();
        break;
      }
      case 39: {
        // offset is the byte position of the next fragment and moves forward only from the
        // server's reply inside the loop.
        int offset = 0;
        Attachment attachment = (Attachment)arg1;
        await requestJson.ResetAsync();
        await requestJson.OpenObjectAsync();
        // The upload-session request is an object holding AttachmentItem, with type file, name,
        // size and contentType, plus the optional contentId and isInline, as in case 14.
        await requestJson.WriteNameAsync("AttachmentItem");
        await requestJson.OpenObjectAsync();
        await requestJson.WriteMemberAsync("attachmentType", "file", JsonDocument.ValueString);
        await requestJson.WriteMemberAsync("name", attachment.GetName(), JsonDocument.ValueString);
        await requestJson.WriteMemberAsync("size", attachment.GetSize().ToString(), 3);
        await requestJson.WriteMemberAsync("contentType", attachment.GetContentType(), JsonDocument.ValueString);
        if (attachment.GetContentId().Length > 0){
          await requestJson.WriteMemberAsync("contentId", attachment.GetContentId(), JsonDocument.ValueString);
        }
        if (attachment.IsInline()){
          await requestJson.WriteMemberAsync("isInline", attachment.IsInline().ToString(), JsonDocument.ValueBoolean);
        }
        await requestJson.CloseObjectAsync();
        await requestJson.CloseObjectAsync();
        SetRequestData(MailUtils.EncodeUtf8(requestJson.GetOutput()));
        await HttpSendAsync(2);
        await ParseResponseAsync();
        bool hasUploadUrl = await responseJson.TryMoveToAsync("/json/uploadUrl");
        if (hasUploadUrl){
          // A missing uploadUrl ends the operation with error 1301 before any content is read.
          // When it is present, SetUrl points the fragment sends that follow at it.
          SetUrl(responseJson.GetText());
        } else {
          throw new AsyncMailException(1301, "Create upload session failed.");
        }
        // One buffer of attachmentFragmentSize bytes is reused for every fragment.
        byte[] buffer = new byte[attachmentFragmentSize];
        AsyncAttachmentStream source = null;
        try {
          // Same source-kind choice as case 14, except the content is wrapped in a stream so it
          // can be read one fragment at a time.
          if (attachment.GetSourceKind() == 1){
            source = attachment.GetStream();
          } else if (attachment.GetSourceKind() == 3){
            source = new MemoryContentStream(attachment.GetContentBytes());
          } else {
            source = new ByteContentStream(attachment.GetLocalFile());
          }
        }
        catch (System.IO.IOException ioError) {
          throw new AsyncMailException((Exception)ioError);
        }
        while (offset < attachment.GetSize()){
          int bytesRead = 0;
          int length;
          // The last chunk is cut to what remains: with size 10000 and a fragment size of 4096 the chunks are
          // 4096, 4096 and 1808 bytes.
          if (offset + attachmentFragmentSize >= attachment.GetSize()) length = attachment.GetSize() - offset; else length = attachmentFragmentSize;
          // For the second fragment of a 10000-byte file with 4096-byte fragments, this builds
          // "Content-Range:bytes 4096-8191/10000".
          string contentRange = "Content-Range:bytes " + offset.ToString() + "-" + (offset + length - 1).ToString() + "/" + attachment.GetSize().ToString();
          try {
            bytesRead = await source.ReadAsync(buffer, 0, length);
          }
          catch (System.IO.IOException readError) {
            throw new AsyncMailException((Exception)readError);
          }
          // Only the bytesRead bytes from the buffer are set as the request data for this
          // fragment.
          SetRequestData(buffer, 0, bytesRead);
          // Authorization is blanked for the fragment send to the upload URL and restored in
          // finally, together with the content type and extra headers, so later requests are not
          // left without a token.
          string savedHeader = GetAuthorization();
          try {
            SetAuthorization("");
            SetOtherHeaders(contentRange);
            SetContentType("application/octet-stream");
            await HttpSendAsync(5);
          }
          finally {
            SetAuthorization(savedHeader);
            SetContentType("application/json");
            SetOtherHeaders("");
          }
          await ParseResponseAsync();
          // The fragment that reaches the end ends the loop without reading nextExpectedRanges;
          // with size 10000 and fragment size 4096 that is the fragment at offset 8192.
          if (!(offset + attachmentFragmentSize < attachment.GetSize())) break;
          bool hasNextRange = await responseJson.TryMoveToAsync("/json/nextExpectedRanges/[1]");
          if (hasNextRange){
            // The next offset is the start of the server's first expected range ("4096-" or
            // "4096-9999"); if the field is missing, offset stays the same and the same range is
            // sent again.
            offset = int.Parse(responseJson.GetText().Split('-')[0]);
          }
        }
        try {
          // The caller's stream is closed only when closeStreamAfterTransfer is set, while streams
          // created in this case are always closed. An IOException while closing is ignored
          // because the upload has already finished.
          if (closeStreamAfterTransfer && attachment.GetSourceKind() == 1) attachment.GetStream().Close();
          if (attachment.GetSourceKind() != 1) source.Close();
        }
        catch (System.IO.IOException) {
        }
        // The new attachment's id comes from the Location header of the last fragment response,
        // taking the text from just after "Attachments('" (13 characters) to two characters before
        // the end of the value.
        string[] headerLines = MailUtils.Split(GetResponseHeaders(), "\r\n");
        for (int i = 0; i < headerLines.Length; i++){
          string line = headerLines[i];
          if (line.StartsWith("Location:", StringComparison.Ordinal)){
            string location = MailUtils.SubstringFrom(line, line.IndexOf(":", StringComparison.Ordinal) + 1);
            location = MailUtils.SubstringRange(location, location.IndexOf("Attachments('", StringComparison.Ordinal) + 13, location.Length - 2);
            attachment.SetId(location);
            // The caller's Attachment object, now carrying the id, goes to the front of
            // attachments. If no Location line is found, nothing is added.
            attachments.Insert(0, attachment);
            break;
          }
        }
        break;
      }
      default:
        break;
    }
  }
  }
}
