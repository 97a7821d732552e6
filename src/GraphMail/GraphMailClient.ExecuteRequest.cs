using System;
using System.Threading.Tasks;

namespace GraphMail {
  internal sealed partial class GraphMailClient : Logger, IMailClient, IConfigurable {
  /// <summary>
  /// Dispatches on an operation code after the request has been sent, parsing the JSON response
  /// into the cached lists; a code that matches no case does nothing.
  /// </summary>
  internal async Task LogEventAsync(int request, object arg1, object arg2){
    // Renews the token first when the client reports it can and the response format is empty, so
    // the requests below carry the fresh value from oauthClient.A().
    if (oauthClient.L() && oauthClient.j() && StringHelper.DM(responseFormat)){
      await oauthClient.e(false);
      rK(oauthClient.A());
    }
    switch (request){
      case 0:
      case 1:
      case 36: {
        BF(!StringHelper.DM(pendingEmail) ? "Prefer:" + pendingEmail : "");
        await bi(1);
        await RefreshAccessAsync();
        // When @odata.nextLink is absent, messagesNextLink is cleared to an empty string so the caller can
        // tell the last page has been reached.
        bool isDone = await secondaryHttp.q("/json/@odata.nextLink");
        if (isDone){
          nextLink = secondaryHttp.A();
        } else {
          nextLink = "";
        }
        secondaryHttp.e("/json/value");
        var pageInfo = secondaryHttp.p().r();
        while (pageInfo != null){
          var itemInfo = yu(pageInfo);
          seenIds.Add(itemInfo);
          pageInfo = pageInfo.v();
          // The event fires once for each item, in response order, after the item has been added
          // to messages.
          FireMessageList(itemInfo.Gi(), itemInfo.Gf(), itemInfo.Gd(), itemInfo.Gc(), itemInfo.GA(), itemInfo.G(), itemInfo.d(), itemInfo.q(), itemInfo.A());
        }
        break;
      }
      case 2: {
        int maxPageSize = (int)arg1;
        // A size of zero or less sends no Prefer header, which leaves the page size to the server.
        BF(maxPageSize > 0 ? "Prefer: odata.maxpagesize=" + maxPageSize.ToString() : "");
        await bm(1);
        await RefreshAccessAsync();
        bool hasNextLink = await secondaryHttp.q("/json/@odata.nextLink");
        if (hasNextLink){
          deltaLink = secondaryHttp.A();
        } else {
          deltaLink = "";
        }
        // Within one response the next link is stored in deltaLink and the delta link in
        // deltaNextLink; both are cleared when they are absent.
        bool isReady = await secondaryHttp.q("/json/@odata.deltaLink");
        if (isReady){
          refreshToken = secondaryHttp.A();
        } else {
          refreshToken = "";
        }
        secondaryHttp.e("/json/value");
        var folderInfo = secondaryHttp.p().r();
        while (folderInfo != null){
          seenIds.Add(yu(folderInfo));
          folderInfo = folderInfo.v();
        }
        break;
      }
      case 3: {
        string nextToken = await kn();
        bT(StringHelper.DT(nextToken));
        await bm(2);
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        // Single-item results go to index 0, so the newest item is always messages[0].
        seenIds.Insert(0, yu(secondaryHttp.p()));
        break;
      }
      case 4:
      case 5:
      case 6: {
        await bm(2);
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        seenIds.Insert(0, yu(secondaryHttp.p()));
        break;
      }
      case 7: {
        BF(!StringHelper.DM(pendingEmail) ? "Prefer:" + pendingEmail : "");
        await bm(1);
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        var currentItem = yu(secondaryHttp.p());
        rr(currentItem.Gi());
        seenIds.Insert(0, currentItem);
        break;
      }
      case 38: {
        BF(!StringHelper.DM(pendingEmail) ? "Prefer:" + pendingEmail : "");
        await bm(1);
        binaryContent.b();
        binaryContent.Di(jP());
        pendingSubject = binaryContent.p();
        break;
      }
      case 8: {
        string messageJson = await yv((string)arg1);
        bT(StringHelper.DT(messageJson));
        try {
          // The PATCH verb is reset in finally, so a failed update cannot leave later requests
          // sending PATCH.
          dC("PATCH");
          await bm(2);
        }
        finally {
          dC("");
        }
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        var previousItem = yu(secondaryHttp.p());
        rr(previousItem.Gi());
        seenIds.Insert(0, previousItem);
        break;
      }
      case 9:
      case 16:
      case 21:
      case 29: {
        await bm(6);
        break;
      }
      case 10:
      case 11: {
        await primaryHttp.z();
        await primaryHttp.Xu();
        await primaryHttp.G("destinationId", (string)arg1, 2);
        await primaryHttp.XV();
        bT(StringHelper.DT(primaryHttp.u()));
        await bm(2);
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        seenIds.Insert(0, yu(secondaryHttp.p()));
        break;
      }
      case 12: {
        await primaryHttp.z();
        bT(StringHelper.DT(primaryHttp.u()));
        await bm(2);
        break;
      }
      case 13: {
        await bm(1);
        await RefreshAccessAsync();
        // The list is emptied first, so attachments holds only the latest listing.
        attachmentIds.Clear();
        secondaryHttp.e("/json/value");
        var parentFolder = secondaryHttp.p().r();
        while (parentFolder != null){
          var firstPayload = yJ(parentFolder);
          attachmentIds.Add(firstPayload);
          parentFolder = parentFolder.v();
          FireAttachmentList(firstPayload.X(), firstPayload.q(), firstPayload.ss(), firstPayload.M(), firstPayload.sP(), firstPayload.b(), firstPayload.y(), firstPayload.j(), firstPayload.u());
        }
        break;
      }
      case 14: {
        Attachment lastPayload = (Attachment)arg1;
        string name = "";
        int total = lastPayload.s();
        // Source kind 1 is a stream, 3 is held content and anything else is a byte array, and each
        // one ends up as the same contentBytes string.
        if (total == 1){
          var responseInfo = new BufferWriter();
          byte[] buffer = new byte[4096];
          int offset;
          try {
            // Reads the stream to the end in 4096-byte blocks; a read of -1 marks the end, and an
            // IOException fails the upload rather than sending a part of the content.
            while ((offset = await lastPayload.L().WQ(buffer)) != -1){
              responseInfo.O(buffer, 0, offset);
            }
            // The caller's stream is closed afterwards only when CloseStreamAfterTransfer is set.
            if (canRetry) lastPayload.L().hV();
          }
          catch (System.IO.IOException readError) {
            throw new CloudMailException2((Exception)readError);
          }
          name = StringHelper.r(responseInfo.k());
        }
        else if (total == 3){
          name = StringHelper.r(lastPayload.sP());
        }
        else {
          name = StringHelper.r(GraphMail.jA.kb(lastPayload.t()));
        }
        await primaryHttp.z();
        if (lastPayload.A().Equals("#microsoft.graph.itemAttachment")){
          // An item attachment whose first field is empty but second field is not is sent as that
          // raw value unchanged, and no body is built.
          if (StringHelper.DM(lastPayload.d()) && !StringHelper.DM(lastPayload.v())){
            await primaryHttp.X(lastPayload.v());
          }
          else {
            // Builds the item attachment from the message at the front of messages, so a message
            // must have been fetched or created before this call.
            AttachmentLoader sourceItem = (AttachmentLoader)seenIds[0];
            await primaryHttp.Xu();
            await primaryHttp.G("@odata.type", lastPayload.A(), 2);
            await primaryHttp.G("name", sourceItem.Gf(), 2);
            await primaryHttp.L("item");
            string contentType = "{\"@odata.type\":\"microsoft.graph.message\",";
            // Copies the cached message JSON from its "id" key up to, but not including, the final
            // closing brace, so more fields can be added before the object is closed.
            int index = sourceItem.Gp().IndexOf("\"id\"", StringComparison.Ordinal);
            int chunkSize = sourceItem.Gp().LastIndexOf("}", StringComparison.Ordinal);
            contentType += StringHelper.aF(sourceItem.Gp(), index, chunkSize);
            if (lastPayload.v().Length > 0){
              contentType = contentType + "," + lastPayload.v();
            }
            // When the flag is set, the raw JSON array at /json/value from the previous response
            // is copied in as the embedded message's attachments.
            if (isDisposed){
              contentType += ",";
              secondaryHttp.e("/json/value");
              string fileName = StringHelper.aF(secondaryHttp.X(), secondaryHttp.p().ibm, secondaryHttp.p().s);
              contentType = contentType + "\"attachments\":" + fileName;
            }
            contentType += "}";
            await primaryHttp.s(contentType, 6);
            await primaryHttp.XV();
          }
        }
        else {
          await primaryHttp.Xu();
          await primaryHttp.G("@odata.type", "#microsoft.graph.fileAttachment", 2);
          await primaryHttp.G("name", lastPayload.q(), 2);
          await primaryHttp.G("contentBytes", name, 2);
          await primaryHttp.G("contentType", lastPayload.ss(), 2);
          if (lastPayload.b().Length > 0){
            await primaryHttp.G("contentId", lastPayload.b(), 2);
          }
          if (lastPayload.j()){
            await primaryHttp.G("isInline", lastPayload.j().ToString(), 4);
          }
          await primaryHttp.XV();
        }
        bT(StringHelper.DT(primaryHttp.u()));
        await bm(2);
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        lastPayload = yJ(secondaryHttp.p());
        yz(lastPayload.X());
        attachmentIds.Insert(0, lastPayload);
        break;
      }
      case 15: {
        await bm(1);
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        var payload = yJ(secondaryHttp.p());
        yz(payload.X());
        attachmentIds.Insert(0, payload);
        break;
      }
      case 17: {
        await bm(1);
        await RefreshAccessAsync();
        // The category list is replaced, not appended to, on each listing.
        messageIds.Clear();
        secondaryHttp.e("/json/value");
        var targetFolder = secondaryHttp.p().r();
        while (targetFolder != null){
          var readStream = yh(targetFolder);
          messageIds.Add(readStream);
          targetFolder = targetFolder.v();
          FireCategoryList(readStream.k(), readStream.A(), readStream.M());
        }
        break;
      }
      case 18: {
        await primaryHttp.z();
        await primaryHttp.Xu();
        await primaryHttp.G("displayName", (string)arg1, 2);
        await primaryHttp.G("color", (string)arg2, 2);
        await primaryHttp.XV();
        bT(StringHelper.DT(primaryHttp.u()));
        await bm(2);
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        var writeStream = yh(secondaryHttp.p());
        rm(writeStream.k());
        messageIds.Insert(0, writeStream);
        break;
      }
      case 19: {
        await bm(1);
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        var tempStream = yh(secondaryHttp.p());
        rm(tempStream.k());
        messageIds.Insert(0, tempStream);
        break;
      }
      case 20: {
        await primaryHttp.z();
        await primaryHttp.Xu();
        await primaryHttp.G("color", (string)arg1, 2);
        await primaryHttp.XV();
        bT(StringHelper.DT(primaryHttp.u()));
        try {
          dC("PATCH");
          await bm(2);
        }
        finally {
          dC("");
        }
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        var outputStream = yh(secondaryHttp.p());
        rm(outputStream.k());
        messageIds.Insert(0, outputStream);
        break;
      }
      case 22:
      case 23: {
        await bm(1);
        await RefreshAccessAsync();
        bool isComplete = await secondaryHttp.q("/json/@odata.nextLink");
        if (isComplete){
          folderNextLink = secondaryHttp.A();
        } else {
          folderNextLink = "";
        }
        secondaryHttp.e("/json/value");
        var folder = secondaryHttp.p().r();
        while (folder != null){
          var attachmentInfo = yg(folder);
          loadedFolders.Add(attachmentInfo);
          folder = folder.v();
          FireFolderList(attachmentInfo.q(), attachmentInfo.I(), attachmentInfo.e(), attachmentInfo.y(), attachmentInfo.u(), attachmentInfo.n());
        }
        break;
      }
      case 24: {
        int maxPageSize = (int)arg1;
        BF(maxPageSize > 0 ? "Prefer: odata.maxpagesize=" + maxPageSize.ToString() : "");
        await bm(1);
        await RefreshAccessAsync();
        bool hasMore = await secondaryHttp.q("/json/@odata.nextLink");
        if (hasMore){
          deltaLink = secondaryHttp.A();
        } else {
          deltaLink = "";
        }
        bool isEncrypted = await secondaryHttp.q("/json/@odata.deltaLink");
        if (isEncrypted){
          refreshToken = secondaryHttp.A();
        } else {
          refreshToken = "";
        }
        secondaryHttp.e("/json/value");
        var selectedFolder = secondaryHttp.p().r();
        while (selectedFolder != null){
          loadedFolders.Add(yg(selectedFolder));
          selectedFolder = selectedFolder.v();
        }
        break;
      }
      case 25:
      case 26: {
        await primaryHttp.z();
        await primaryHttp.Xu();
        await primaryHttp.G("displayName", (string)arg1, 2);
        await primaryHttp.XV();
        bT(StringHelper.DT(primaryHttp.u()));
        await bm(2);
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        loadedFolders.Insert(0, yg(secondaryHttp.p()));
        break;
      }
      case 27: {
        await bm(1);
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        var attachment = yg(secondaryHttp.p());
        ry(attachment.q());
        loadedFolders.Insert(0, attachment);
        break;
      }
      case 28: {
        await primaryHttp.z();
        await primaryHttp.Xu();
        await primaryHttp.G("displayName", (string)arg1, 2);
        await primaryHttp.XV();
        bT(StringHelper.DT(primaryHttp.u()));
        try {
          dC("PATCH");
          await bm(2);
        }
        finally {
          dC("");
        }
        await RefreshAccessAsync();
        secondaryHttp.e("/json");
        var lastAttachment = yg(secondaryHttp.p());
        ry(lastAttachment.q());
        loadedFolders.Insert(0, lastAttachment);
        break;
      }
      case 30:
      case 31: {
        await primaryHttp.z();
        await primaryHttp.Xu();
        await primaryHttp.G("destinationId", (string)arg1, 2);
        await primaryHttp.XV();
        bT(StringHelper.DT(primaryHttp.u()));
        await bm(2);
        break;
      }
      case 32: {
        string downloadUrl = await kn();
        await primaryHttp.z();
        await primaryHttp.Xu();
        await primaryHttp.G("message", downloadUrl, 6);
        // A null flag is sent as an empty value.
        await primaryHttp.G("saveToSentItems", arg1?.ToString() ?? "", 4);
        await primaryHttp.XV();
        bT(StringHelper.DT(primaryHttp.u()));
        await bm(2);
        break;
      }
      case 40: {
        string mimeText = (string)arg1;
        try {
          // Sending a MIME message needs a text/plain body; the finally block restores the JSON
          // content type even when the request fails.
          bz("text/plain");
          bT(StringHelper.j(StringHelper.De(mimeText)));
          await bm(2);
        }
        finally {
          bz("application/json");
        }
        break;
      }
      case 33: {
        string comment = (string)arg1;
        string messageJson = "";
        // An empty comment falls back to bodyContent, and only then is a full message body built and
        // sent along with it.
        if (comment.Length == 0){
          if (tenantId.Length > 0) comment = tenantId;
          messageJson = await sW(true, true);
        }
        await primaryHttp.z();
        await primaryHttp.Xu();
        await o(primaryHttp, "comment", comment);
        await X(primaryHttp, "toRecipients", (string)arg2);
        if (messageJson.Length > 0){
          await primaryHttp.G("message", messageJson, 6);
        }
        await primaryHttp.XV();
        bT(StringHelper.DT(primaryHttp.u()));
        await bm(2);
        break;
      }
      case 34:
      case 35: {
        string comment = (string)arg1;
        string messageJson = "";
        // Same fallback as above: an empty comment takes bodyContent, and the message body is
        // included only when one is built.
        if (comment.Length == 0){
          if (tenantId.Length > 0) comment = tenantId;
          messageJson = await ye(true);
        }
        await primaryHttp.z();
        await primaryHttp.Xu();
        await primaryHttp.G("comment", comment, 2);
        if (messageJson.Length > 0){
          await primaryHttp.G("message", messageJson, 6);
        }
        await primaryHttp.XV();
        bT(StringHelper.DT(primaryHttp.u()));
        await bm(2);
        break;
      }
      case 37: {
        string httpMethod = (string)arg1;
        string body = (string)arg2;
        if (body.Length > 0) bT(StringHelper.DT(body));
        // Here the first argument is used as the HTTP verb for a raw request, with an optional
        // body; the send clears it, so later requests use their own verbs again.
        dC(httpMethod);
        await bm(2);
        await RefreshAccessAsync();
        break;
      }
      case 39: {
        int offset = 0;
        Attachment attachment = (Attachment)arg1;
        await primaryHttp.z();
        await primaryHttp.Xu();
        await primaryHttp.L("AttachmentItem");
        await primaryHttp.Xu();
        await primaryHttp.G("attachmentType", "file", 2);
        await primaryHttp.G("name", attachment.q(), 2);
        await primaryHttp.G("size", attachment.u().ToString(), 3);
        await primaryHttp.G("contentType", attachment.ss(), 2);
        if (attachment.b().Length > 0){
          await primaryHttp.G("contentId", attachment.b(), 2);
        }
        if (attachment.j()){
          await primaryHttp.G("isInline", attachment.j().ToString(), 4);
        }
        await primaryHttp.XV();
        await primaryHttp.XV();
        bT(StringHelper.DT(primaryHttp.u()));
        await bm(2);
        await RefreshAccessAsync();
        bool hasUploadUrl = await secondaryHttp.q("/json/uploadUrl");
        if (hasUploadUrl){
          bH(secondaryHttp.A());
        } else {
          // A missing uploadUrl stops the upload before any bytes are read from the source.
          throw new CloudMailException2(1301, "Create upload session failed.");
        }
        byte[] buffer = new byte[attachmentChunkSize];
        AttachmentStream2 source = null;
        try {
          if (attachment.s() == 1){
            source = attachment.L();
          } else if (attachment.s() == 3){
            source = new MemoryContentStream(attachment.sP());
          } else {
            source = new ByteContentStream(attachment.t());
          }
        }
        catch (System.IO.IOException ioError) {
          throw new CloudMailException2((Exception)ioError);
        }
        while (offset < attachment.u()){
          int bytesRead = 0;
          int length;
          // The last chunk is cut to what remains: with size 10000 and a fragment size of 4096 the chunks are
          // 4096, 4096 and 1808 bytes.
          if (offset + attachmentChunkSize >= attachment.u()) length = attachment.u() - offset; else length = attachmentChunkSize;
          // The range end is inclusive, so the first 4096-byte chunk is sent as "bytes
          // 0-4095/10000".
          string contentRange = "Content-Range:bytes " + offset.ToString() + "-" + (offset + length - 1).ToString() + "/" + attachment.u().ToString();
          try {
            bytesRead = await source.s(buffer, 0, length);
          }
          catch (System.IO.IOException readError) {
            throw new CloudMailException2((Exception)readError);
          }
          q(buffer, 0, bytesRead);
          // The header value is saved here and put back in the finally block, so the chunk PUT
          // goes out without it while later requests still carry it.
          string savedHeader = u();
          try {
            d("");
            BF(contentRange);
            bz("application/octet-stream");
            await bm(5);
          }
          finally {
            d(savedHeader);
            bz("application/json");
            BF("");
          }
          await RefreshAccessAsync();
          // Stops after the chunk that reaches the total size, so nextExpectedRanges is only read
          // while data remains.
          if (!(offset + attachmentChunkSize < attachment.u())) break;
          bool hasNextRange = await secondaryHttp.q("/json/nextExpectedRanges/[1]");
          if (hasNextRange){
            // The next offset is the start of the server's first expected range ("4096-" or
            // "4096-9999"); if the field is missing, offset stays the same and the same range is
            // sent again.
            offset = int.Parse(secondaryHttp.A().Split('-')[0]);
          }
        }
        try {
          if (canRetry && attachment.s() == 1) attachment.L().hV();
          if (attachment.s() != 1) source.hV();
        }
        catch (System.IO.IOException) {
        }
        // The new attachment id is read from the Location response header of the last chunk, not
        // from a JSON body.
        string[] headerLines = StringHelper.Gs(js(), "\r\n");
        for (int i = 0; i < headerLines.Length; i++){
          string line = headerLines[i];
          if (line.StartsWith("Location:", StringComparison.Ordinal)){
            string location = StringHelper.Gk(line, line.IndexOf(":", StringComparison.Ordinal) + 1);
            // Takes the text after "Attachments('" (13 characters) and drops the last two
            // characters, the closing quote and bracket, leaving the bare id.
            location = StringHelper.aF(location, location.IndexOf("Attachments('", StringComparison.Ordinal) + 13, location.Length - 2);
            attachment.d(location);
            attachmentIds.Insert(0, attachment);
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
