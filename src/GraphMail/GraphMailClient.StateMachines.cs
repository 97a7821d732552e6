using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Runtime.CompilerServices;
namespace GraphMail {
  internal sealed partial class GraphMailClient : GraphMail.AsyncHttpEngine, GraphMail.IMailClient, GraphMail.IConfigurable 
  {
    private sealed partial class GetPropertyStateMachine : IAsyncStateMachine {
      /// <summary>
      /// Answers one property query against this client and completes the task with the answer as a
      /// string. On the first call, State holds a value other than 0 through 5, so the default
      /// branch runs the name checks. Each branch that awaits stores its awaiter and a state number
      /// and then returns. The next call picks up the matching case, takes the awaited value and
      /// joins the shared ending. While it runs, State is -1; once the task has a result or an
      /// exception, it is -2.
      /// </summary>
      void IAsyncStateMachine.MoveNext() {
        // State is copied once because each resume case sets the field to -1 before the switch
        // ends, and the switch must act on the value that was current when MoveNext was entered.
        int state = State;
        string result;
        try {
          TaskAwaiter<string> awaiter;
          GetPropertyStateMachine machine;
          switch (state) {
          case 0 :
            // Resumes the branch for names claimed through IsOwnSetting. The stored awaiter is
            // taken and the field is reset so it no longer holds the finished task. State -1 marks
            // the machine as running before GetResult can rethrow a failure.
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter<string>);
            State = -1;
            awaitedValue = awaiter.GetResult();
            result = awaitedValue;
            break;
          // Resumes the OAuth-prefixed branch, which sent a rewritten query to the OAuth client.
          // Its reply is returned unchanged.
          case 1 :
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter<string>);
            State = -1;
            oauthResult = awaiter.GetResult();
            result = oauthResult;
            break;
          // Resumes a LogLevel read. The base handler's answer becomes the result.
          case 2 :
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter<string>);
            State = -1;
            logLevelResult = awaiter.GetResult();
            result = logLevelResult;
            break;
          case 3 :
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter<string>);
            State = -1;
            // The OAuth client's reply to a LogLevel write is discarded. GetResult is still called
            // so that a failure there ends the task before the base handler is reached.
            awaiter.GetResult();
            // The same Query is passed again, so the base handler sees the original name and
            // value, not the OAuth reply.
            awaiter = Owner.BaseGetPropertyAsync(Query).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 4;
              pendingAwaiter = awaiter;
              machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
            // When the base call has already finished, its value is taken here without suspending.
            // The result then matches what case 4 would produce after a suspension.
            fallbackResult = awaiter.GetResult();
            result = fallbackResult;
            break;
          case 4 :
            // Case 4 is reached from two places: the LogLevel write in the default branch, or case
            // 3 above, when the base handler's task was still pending. Both paths end with the
            // base handler's answer.
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter<string>);
            State = -1;
            fallbackResult = awaiter.GetResult();
            result = fallbackResult;
            break;
          case 5 :
            // Resumes the final fallback to the base handler for any name not matched above. The
            // field receives whatever that handler returns.
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter<string>);
            State = -1;
            attachmentJson = awaiter.GetResult();
            result = attachmentJson;
            break;
          // Names are tested in a fixed order and the first match wins. Names the OAuth client
          // claims through IsOwnSetting are decided after the X navigation names and before LogLevel,
          // so adding a local name that the OAuth client also claims only works if it is tested
          // above that check.
          default:
            // Settable names follow one pattern. A read returns the stored value as text, and a
            // write stores the query's value and answers with an empty string. GetIntValue and
            // GetBoolValue are not guarded here, so any exception they raise goes to the task.
            if (Query.IsNamed("AddressFormat")) {
              if (Query.IsRead()) {
                result = Owner.addressFormat.ToString();
                break;
              }
              Owner.addressFormat = Query.GetIntValue();
              result = "";
              break;
            }
            if (Query.IsNamed("CloseStreamAfterTransfer")) {
              if (Query.IsRead()) {
                result = Owner.closeStreamAfterTransfer.ToString();
                break;
              }
              Owner.closeStreamAfterTransfer = Query.GetBoolValue();
              result = "";
              break;
            }
            // TransferredData is read-only. A write of this name does not match here and continues
            // down the chain of checks.
            if (Query.IsNamed("TransferredData") && Query.IsRead()) {
              // The response body is decoded as UTF-8 on every read, so the text reflects the
              // latest response held by the client.
              result = MailUtils.DecodeUtf8(Owner.GetResponseBody());
              break;
            }
            if (Query.IsNamed("FolderPageSize")) {
              if (Query.IsRead()) {
                result = Owner.folderPageSize.ToString();
                break;
              }
              Owner.folderPageSize = Query.GetIntValue();
              result = "";
              break;
            }
            if (Query.IsNamed("MessagePageSize")) {
              if (Query.IsRead()) {
                result = Owner.messagePageSize.ToString();
                break;
              }
              Owner.messagePageSize = Query.GetIntValue();
              result = "";
              break;
            }
            if (Query.IsNamed("Prefer")) {
              if (Query.IsRead()) {
                result = Owner.preferHeader;
                break;
              }
              Owner.preferHeader = Query.GetValue();
              result = "";
              break;
            }
            if (Query.IsNamed("QueryParamCount")) {
              if (Query.IsRead()) {
                // The count comes from the names list alone; the values list is not consulted for
                // a read.
                result = Owner.queryParamNames.Count().ToString();
                break;
              }
              // GetIntValue is called twice on the same Query; both lists receive whatever each call
              // returns.
              Owner.queryParamNames.Resize(Query.GetIntValue());
              Owner.queryParamValues.Resize(Query.GetIntValue());
              result = "";
              break;
            }
            if (Query.IsNamed("QueryParamName")) {
              // The index is read before the read/write test. An out-of-range index returns an
              // empty string for both reads and writes, and a write with such an index stores
              // nothing.
              nameIndex = Query.GetIndexNumber();
              // Negative indices and those at or past the count give an empty string instead of
              // throwing.
              if (nameIndex < 0 || nameIndex >= Owner.queryParamNames.Count()) {
                result = "";
                break;
              }
              if (Query.IsRead()) {
                result = Owner.queryParamNames.Get(nameIndex);
                break;
              }
              // A write replaces an existing entry and never grows the list. After QueryParamCount
              // is set to 2, indices 0 and 1 accept values, while index 2 answers with an empty
              // string and changes nothing.
              Owner.queryParamNames.Set(nameIndex, Query.GetValue());
              result = "";
              break;
            }
            if (Query.IsNamed("QueryParamValue")) {
              // Values are bounds-checked against their own list, so the name and value lists can
              // be indexed independently when their sizes differ.
              valueIndex = Query.GetIndexNumber();
              if (valueIndex < 0 || valueIndex >= Owner.queryParamValues.Count()) {
                result = "";
                break;
              }
              if (Query.IsRead()) {
                result = Owner.queryParamValues.Get(valueIndex);
                break;
              }
              Owner.queryParamValues.Set(valueIndex, Query.GetValue());
              result = "";
              break;
            }
            if (Query.IsNamed("BaseURL")) {
              if (Query.IsRead()) {
                result = Owner.baseUrl;
                break;
              }
              // The base URL is stored exactly as given, with no trimming or validation here.
              Owner.baseUrl = Query.GetValue();
              result = "";
              break;
            }
            if (Query.IsNamed("UserId")) {
              if (Query.IsRead()) {
                result = Owner.userId;
                break;
              }
              Owner.userId = Query.GetValue();
              result = "";
              break;
            }
            if (Query.IsNamed("AttachmentSimpleUploadLimit")) {
              if (Query.IsRead()) {
                result = Owner.attachmentSimpleUploadLimit.ToString();
                break;
              }
              // No range check is applied, so zero or negative limits are stored as given.
              Owner.attachmentSimpleUploadLimit = Query.GetIntValue();
              result = "";
              break;
            }
            if (Query.IsNamed("AttachmentFragmentSize")) {
              if (Query.IsRead()) {
                result = Owner.attachmentFragmentSize.ToString();
                break;
              }
              Owner.attachmentFragmentSize = Query.GetIntValue();
              result = "";
              break;
            }
            if (Query.IsNamed("MIMEMessage")) {
              if (Query.IsRead()) {
                result = Owner.mimeMessage;
                break;
              }
              // A non-empty value stored here makes SendMailStateMachine send kind 40 with this
              // body instead of kind 32. Setting it back to an empty string restores kind 32.
              Owner.mimeMessage = Query.GetValue();
              result = "";
              break;
            }
            // The X names move through the parsed response held by responseJson: XPath sets the
            // current position and the read-only names below report on it.
            if (Query.IsNamed("XPath")) {
              if (Query.IsRead()) {
                result = Owner.responseJson.GetPath();
                break;
              }
              // MoveTo receives the path text unchanged. Any exception it raises ends the task
              // through the catch below, and the current position is whatever MoveTo leaves.
              Owner.responseJson.MoveTo(Query.GetValue());
              result = "";
              break;
            }
            // Like the names below it, XText is read-only. A write falls through to the later
            // checks.
            if (Query.IsNamed("XText") && Query.IsRead()) {
              result = Owner.responseJson.GetText();
              break;
            }
            if (Query.IsNamed("XChildCount") && Query.IsRead()) {
              result = Owner.responseJson.GetChildCount().ToString();
              break;
            }
            if (Query.IsNamed("XChildName") && Query.IsRead()) {
              childIndex = Query.GetIndexNumber();
              // Valid indices run from 0 to the child count minus one; with three children, index
              // 3 or -1 answers with an empty string.
              if (childIndex < 0 || childIndex >= Owner.responseJson.GetChildCount()) {
                result = "";
                break;
              }
              // Every child is cast to JsonNode; a child of any other type makes the cast throw,
              // and the exception goes to the task.
              result = ((JsonNode)Owner.responseJson.GetChildren()[childIndex]).GetName();
              break;
            }
            if (Query.IsNamed("XChildXText") && Query.IsRead()) {
              childTextIndex = Query.GetIndexNumber();
              if (childTextIndex < 0 || childTextIndex >= Owner.responseJson.GetChildCount()) {
                result = "";
                break;
              }
              // This uses the same bounds rule and cast as XChildName but returns the child's text
              // instead of its name.
              result = ((JsonNode)Owner.responseJson.GetChildren()[childTextIndex]).GetText();
              break;
            }
            if (Query.IsNamed("XElement") && Query.IsRead()) {
              // XElement reports the name at the current position, while XParent and XSubTree
              // report the parent path and the subtree text from the same position.
              result = Owner.responseJson.GetName();
              break;
            }
            if (Query.IsNamed("XParent") && Query.IsRead()) {
              result = Owner.responseJson.GetParentPath();
              break;
            }
            if (Query.IsNamed("XSubTree") && Query.IsRead()) {
              result = Owner.responseJson.GetSubTree();
              break;
            }
            // The query is passed to the OAuth client unchanged, and its reply is returned as the
            // answer. If the call is still pending, the machine suspends with State 0.
            if (Owner.oauthClient.IsOwnSetting(Query)) {
              awaiter = Owner.oauthClient.ConfigAsync(Query).GetAwaiter();
              if (!awaiter.IsCompleted) {
                State = 0;
                pendingAwaiter = awaiter;
                machine = this;
                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                return ;
              }
              awaitedValue = awaiter.GetResult();
              result = awaitedValue;
              break;
            }
            // Names with the OAuth prefix are rewritten into a new query string. For a read of a
            // name such as OAuthName with index 2, the string is Name[2]. For a write of the value
            // v with no index, it is Name=v.
            if (Owner.oauthClient.IsOAuthSetting(Query)) {
              requestPath = Query.GetSettingName();
              // The start position passed is the length of "OAuth", which is 5. This lines up with
              // names that IsOAuthSetting accepts when they begin with that prefix.
              requestPath = MailUtils.SubstringFrom(requestPath, "OAuth".Length);
              // The index string is appended in brackets only when it is non-empty, so an
              // unindexed setting keeps its bare name.
              if (!MailUtils.IsNullOrEmpty(Query.GetIndexString())) {
                requestPath = requestPath + "[" + Query.GetIndexString() + "]";
              }
              if (!Query.IsRead()) {
                requestPath = requestPath + "=" + Query.GetValue();
              }
              // The rewritten text is wrapped in a new AsyncConfigQuery. The OAuth client
              // therefore sees the stripped name, while the original Query is left as it was.
              awaiter = Owner.oauthClient.ConfigAsync(new AsyncConfigQuery(requestPath)).GetAwaiter();
              if (!awaiter.IsCompleted) {
                State = 1;
                pendingAwaiter = awaiter;
                machine = this;
                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                return ;
              }
              oauthResult = awaiter.GetResult();
              result = oauthResult;
              break;
            }
            // A LogLevel read is answered by the base handler alone. A write is sent first to the
            // OAuth client and then to the base handler, so both hold the new level. If the OAuth
            // step fails, the base handler is not updated.
            if (Query.IsNamed("LogLevel")) {
              if (Query.IsRead()) {
                awaiter = Owner.BaseGetPropertyAsync(Query).GetAwaiter();
                if (!awaiter.IsCompleted) {
                  State = 2;
                  pendingAwaiter = awaiter;
                  machine = this;
                  Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                  return ;
                }
                logLevelResult = awaiter.GetResult();
                result = logLevelResult;
                break;
              }
              // The original Query is forwarded as is, so the OAuth client receives the same name
              // and value the caller supplied.
              awaiter = Owner.oauthClient.ConfigAsync(Query).GetAwaiter();
              if (!awaiter.IsCompleted) {
                State = 3;
                pendingAwaiter = awaiter;
                machine = this;
                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                return ;
              }
              awaiter.GetResult();
              awaiter = Owner.BaseGetPropertyAsync(Query).GetAwaiter();
              if (!awaiter.IsCompleted) {
                State = 4;
                pendingAwaiter = awaiter;
                machine = this;
                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                return ;
              }
              fallbackResult = awaiter.GetResult();
              result = fallbackResult;
              break;
            }
            // Both attachment flags are plain booleans that follow the same read and write pattern
            // as the settings above.
            if (Query.IsNamed("IncludeNestedItemAttachments")) {
              if (Query.IsRead()) {
                result = Owner.includeNestedItemAttachments.ToString();
                break;
              }
              Owner.includeNestedItemAttachments = Query.GetBoolValue();
              result = "";
              break;
            }
            if (Query.IsNamed("ListItemAttachments")) {
              if (Query.IsRead()) {
                result = Owner.listItemAttachments.ToString();
                break;
              }
              Owner.listItemAttachments = Query.GetBoolValue();
              result = "";
              break;
            }
            // The five item-attachment names are read-only and share one index check. Writes of
            // these names fall through to the later checks.
            if ((Query.IsNamed("ItemAttachmentFrom") || Query.IsNamed("ItemAttachmentCc") || Query.IsNamed("ItemAttachmentSentDate") || Query.IsNamed("ItemAttachmentSubject") || Query.IsNamed("ItemAttachmentTo")) && Query.IsRead()) {
              itemIndex = Query.GetIndexNumber();
              // Bounds are checked against attachments, the list the entries are read from.
              if (itemIndex < 0 || itemIndex >= Owner.attachments.Count) {
                result = "";
                break;
              }
              // Each entry is cast to Attachment. An entry of any other type makes the cast throw,
              // and the task ends with that exception.
              currentAttachment = (Attachment)Owner.attachments[itemIndex];
              // The type test is an exact, case-sensitive string comparison. Any other OData type
              // ends the task with an exception whose message includes the type, rather than
              // answering with an empty string.
              if (!currentAttachment.GetODataType().Equals("#microsoft.graph.itemAttachment")) throw new GraphMail.AsyncMailException("Error: attachemnt type is " + currentAttachment.GetODataType());
              // An item attachment with no item reaches the shared ending below and answers with
              // an empty string.
              if (currentAttachment.GetItem() != null) {
                if (Query.IsNamed("ItemAttachmentFrom")) {
                  result = currentAttachment.GetItem().GetFrom();
                  break;
                }
                if (Query.IsNamed("ItemAttachmentCc")) {
                  result = currentAttachment.GetItem().GetCcRecipients();
                  break;
                }
                if (Query.IsNamed("ItemAttachmentSentDate")) {
                  result = currentAttachment.GetItem().GetSentDateTime();
                  break;
                }
                if (Query.IsNamed("ItemAttachmentSubject")) {
                  result = currentAttachment.GetItem().GetSubject();
                  break;
                }
                if (Query.IsNamed("ItemAttachmentTo")) {
                  result = currentAttachment.GetItem().GetToRecipients();
                  break;
                }
              }
              // The field is cleared only on this path, where no item value was returned.
              currentAttachment = null;
              result = "";
              break;
            }
            // Unlike the item names, AttachmentJSON applies no type test. It returns the JSON of
            // any attachment within range.
            if (Query.IsNamed("AttachmentJSON") && Query.IsRead()) {
              attachmentIndex = Query.GetIndexNumber();
              if (attachmentIndex < 0 || attachmentIndex >= Owner.attachments.Count) {
                result = "";
                break;
              }
              result = ((Attachment)Owner.attachments[attachmentIndex]).GetJson();
              break;
            }
            // Every query not answered above ends here, including writes to read-only names. The
            // base handler decides the answer, and if it is pending, the machine suspends with
            // State 5.
            awaiter = Owner.BaseGetPropertyAsync(Query).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 5;
              pendingAwaiter = awaiter;
              machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
            attachmentJson = awaiter.GetResult();
            result = attachmentJson;
            break;
          }
        }
        catch (Exception ex)
        {
          // State -2 marks the machine as finished. The exception is stored on the task, so the
          // caller sees it when it awaits the task.
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        // This is reached only through a break from the switch, so every completed path sets the
        // result exactly once.
        State = -2;
        Builder.SetResult(result);
      }
      /// <summary>
      /// Nothing is stored here. The machine is a class, and each await passes the instance itself
      /// to the builder.
      /// </summary>
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// Refreshes the OAuth token, then applies the new authorization to this client.
    /// SetAuthorization runs only after the refresh completes without error; a failed refresh
    /// leaves the earlier authorization in place.
    /// </summary>
    private sealed class AuthorizeStateMachine : IAsyncStateMachine {
      /// <summary>
      /// Any value other than 0 makes MoveNext start from the beginning, so a new machine must not
      /// begin with State 0. While it runs, the value is -1, and after completion it is -2.
      /// </summary>
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public GraphMailClient Owner;
      /// <summary>
      /// The pending refresh awaiter is held here between suspension and resumption, and it is
      /// reset once taken.
      /// </summary>
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          if (state != 0) {
            awaiter = Owner.oauthClient.RefreshAsync(true).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              AuthorizeStateMachine machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
          }
          else {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          }
          // GetResult runs on both the immediate path and the resumed path, so a failed refresh
          // always throws before the authorization header is read.
          awaiter.GetResult();
          Owner.SetAuthorization(Owner.oauthClient.GetAuthorizationHeader());
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// Builds and sends a request whose kind depends on whether a folder id was given: 0 when
    /// FolderId is null or empty, 1 otherwise.
    /// </summary>
    private sealed class ListMessagesStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public string FolderId;
      public string Filter;
      public GraphMailClient Owner;
      private int request;
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          if (state != 0) {
            // The kind is stored in a field so that the same value survives from building the URL
            // through to the request.
            request = MailUtils.IsNullOrEmpty(FolderId) ? 0 : 1;
            // The URL is built before the await because ExecuteRequestAsync is given the same kind;
            // both steps must use the same request kind.
            Owner.BuildRequestUrl(request, FolderId, Owner.select, Filter);
            awaiter = Owner.ExecuteRequestAsync(request).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              ListMessagesStateMachine machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
          }
          else {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          }
          // The task carries no value. GetResult is called only so that a failed request ends the
          // task with its exception.
          awaiter.GetResult();
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// Builds a request URL of kind 7 from the message id and the client's select field, then runs
    /// a kind 7 request. The task completes without a value once the request finishes.
    /// </summary>
    private sealed class FetchMessageStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public string MessageId;
      public GraphMailClient Owner;
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          if (state != 0) {
            // The id is checked before the URL is built, so a null or empty id never reaches the
            // request. All of the id checks in these machines raise error 1301.
            if (MailUtils.IsNullOrEmpty(MessageId)) throw new GraphMail.AsyncMailException(1301, "Error: The message id cannot be null.");
            Owner.BuildRequestUrl(7, MessageId, Owner.select);
            awaiter = Owner.ExecuteRequestAsync(7).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              FetchMessageStateMachine machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
          }
          else {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          }
          awaiter.GetResult();
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// Works the same way as FetchMessageStateMachine but uses kind 38. The URL is built from the
    /// id alone, without the select field.
    /// </summary>
    private sealed class FetchMessageRawStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public string MessageId;
      public GraphMailClient Owner;
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          if (state != 0) {
            if (MailUtils.IsNullOrEmpty(MessageId)) throw new GraphMail.AsyncMailException(1301, "Error: The message id cannot be null.");
            // The id only shapes the URL here. ExecuteRequestAsync receives just the kind.
            Owner.BuildRequestUrl(38, MessageId);
            awaiter = Owner.ExecuteRequestAsync(38).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              FetchMessageRawStateMachine machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
          }
          else {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          }
          awaiter.GetResult();
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// Request kind 8: the id goes into the URL and is also passed to ExecuteRequestAsync.
    /// </summary>
    private sealed class UpdateStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public string MessageId;
      public GraphMailClient Owner;
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          if (state != 0) {
            if (MailUtils.IsNullOrEmpty(MessageId)) throw new GraphMail.AsyncMailException(1301, "Error: The message id cannot be null.");
            Owner.BuildRequestUrl(8, MessageId);
            // If the request is still pending, the machine suspends with State 0. A later MoveNext
            // takes the stored awaiter through the else branch, where GetResult rethrows any
            // failure.
            awaiter = Owner.ExecuteRequestAsync(8, MessageId).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              UpdateStateMachine machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
          }
          else {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          }
          awaiter.GetResult();
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// Deletes by kind 9, with the same shape as UpdateStateMachine. The id is checked, placed in
    /// the URL, and also passed to ExecuteRequestAsync.
    /// </summary>
    private sealed class DeleteStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public string MessageId;
      public GraphMailClient Owner;
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          if (state != 0) {
            if (MailUtils.IsNullOrEmpty(MessageId)) throw new GraphMail.AsyncMailException(1301, "Error: The message id cannot be null.");
            Owner.BuildRequestUrl(9, MessageId);
            awaiter = Owner.ExecuteRequestAsync(9, MessageId).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              DeleteStateMachine machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
          }
          else {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          }
          awaiter.GetResult();
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// Needs both ids. The source id goes into the URL and the destination id is passed to
    /// ExecuteRequestAsync, so the two must not be swapped.
    /// </summary>
    private sealed class CopyStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public string MessageId;
      public string DestinationId;
      public GraphMailClient Owner;
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          if (state != 0) {
            if (MailUtils.IsNullOrEmpty(MessageId)) throw new GraphMail.AsyncMailException(1301, "Error: The message id cannot be null.");
            // The destination is checked after the source, so when both are empty, the error names
            // the message id.
            if (MailUtils.IsNullOrEmpty(DestinationId)) throw new GraphMail.AsyncMailException(1301, "Error: The dest message id cannot be null.");
            Owner.BuildRequestUrl(10, MessageId);
            awaiter = Owner.ExecuteRequestAsync(10, DestinationId).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              CopyStateMachine machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
          }
          else {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          }
          awaiter.GetResult();
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// Uses kind 11 with the same ids in the same roles as CopyStateMachine. The source goes into
    /// the URL and the destination to ExecuteRequestAsync.
    /// </summary>
    private sealed class MoveMessageStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public string MessageId;
      public string DestinationId;
      public GraphMailClient Owner;
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          if (state != 0) {
            if (MailUtils.IsNullOrEmpty(MessageId)) throw new GraphMail.AsyncMailException(1301, "Error: The message id cannot be null.");
            if (MailUtils.IsNullOrEmpty(DestinationId)) throw new GraphMail.AsyncMailException(1301, "Error: The dest message id cannot be null.");
            Owner.BuildRequestUrl(11, MessageId);
            awaiter = Owner.ExecuteRequestAsync(11, DestinationId).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              MoveMessageStateMachine machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
          }
          else {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          }
          awaiter.GetResult();
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// If a MIME body is stored through the MIMEMessage setting, kind 40 is sent with that body;
    /// otherwise kind 32 is sent with SaveToSentItems. States 0 and 1 resume these two branches and finish the
    /// same way.
    /// </summary>
    private sealed class SendMailStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public bool SaveToSentItems;
      public GraphMailClient Owner;
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          SendMailStateMachine machine;
          // Both resume states run the same code, because each branch awaits the same awaiter type
          // and nothing follows the await in either one.
          if (state == 0 || state == 1) {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
            awaiter.GetResult();
          }
          else if (Owner.mimeMessage.Length > 0) {
            Owner.BuildRequestUrl(40);
            awaiter = Owner.ExecuteRequestAsync(40, Owner.mimeMessage).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
            awaiter.GetResult();
          }
          else {
            Owner.BuildRequestUrl(32);
            // SaveToSentItems is used only in this branch. When a MIME body is stored, it has no
            // effect.
            awaiter = Owner.ExecuteRequestAsync(32, SaveToSentItems).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 1;
              pendingAwaiter = awaiter;
              machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
            awaiter.GetResult();
          }
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// A forward needs both a message id and recipients; both are checked first and raise 1301 before
    /// the kind 33 URL is built.
    /// </summary>
    private sealed class ForwardMessageStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public string MessageId;
      public string Comment;
      public string ToRecipients;
      public GraphMailClient Owner;
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          if (state != 0) {
            if (MailUtils.IsNullOrEmpty(MessageId)) throw new GraphMail.AsyncMailException(1301, "Error: The message id cannot be null.");
            // Recipients are checked after the message id, so when both are missing, the error
            // reported is about the id.
            if (MailUtils.IsNullOrEmpty(ToRecipients)) throw new GraphMail.AsyncMailException(1301, "Error: The toRecipients cannot be null.");
            Owner.BuildRequestUrl(33, MessageId);
            // Comment is not checked, so a null or empty comment is passed on as given.
            awaiter = Owner.ExecuteRequestAsync(33, Comment, ToRecipients).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              ForwardMessageStateMachine machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
          }
          else {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          }
          awaiter.GetResult();
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// Runs a reply request of kind 34 for one message id. Only the id is checked before the URL is
    /// built.
    /// </summary>
    private sealed class ReplyStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public string MessageId;
      public string Comment;
      public GraphMailClient Owner;
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          if (state != 0) {
            if (MailUtils.IsNullOrEmpty(MessageId)) throw new GraphMail.AsyncMailException(1301, "Error: The message id cannot be null.");
            Owner.BuildRequestUrl(34, MessageId);
            // Comment is given for both text arguments of ExecuteRequestAsync, so a null or empty
            // comment reaches the request in both places.
            awaiter = Owner.ExecuteRequestAsync(34, Comment, Comment).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              ReplyStateMachine machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
          }
          else {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          }
          awaiter.GetResult();
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
    /// <summary>
    /// Request kind 35. The message id goes into the URL and Comment is passed to
    /// ExecuteRequestAsync; only the message id is checked, so an empty Comment is passed on as
    /// given.
    /// </summary>
    private sealed class ReplyAllStateMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      public string MessageId;
      public string Comment;
      public GraphMailClient Owner;
      private TaskAwaiter pendingAwaiter;
      void IAsyncStateMachine.MoveNext() {
        int state = State;
        try {
          TaskAwaiter awaiter;
          // As in the other single-request machines, State 0 is the only point of resumption. Any
          // other value starts the checks from the beginning.
          if (state != 0) {
            if (MailUtils.IsNullOrEmpty(MessageId)) throw new GraphMail.AsyncMailException(1301, "Error: The message id cannot be null.");
            Owner.BuildRequestUrl(35, MessageId);
            awaiter = Owner.ExecuteRequestAsync(35, Comment).GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              ReplyAllStateMachine machine = this;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return ;
            }
          }
          else {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          }
          awaiter.GetResult();
        }
        catch (Exception ex)
        {
          State = -2;
          Builder.SetException(ex);
          return ;
        }
        State = -2;
        Builder.SetResult();
      }
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }
  }
}
