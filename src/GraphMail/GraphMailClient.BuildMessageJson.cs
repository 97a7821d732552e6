/*
 * Builds the JSON request body for sending a mail message. Writing is split into numbered steps,
 * and each step starts one asynchronous write into the owner's requestJson. MoveNext runs these
 * steps in a loop and suspends whenever a write has not finished yet. NextStep picks the following
 * step from the one just completed, which skips the body, the To recipients, the attachment array
 * or optional attachment fields when they are not needed. The finished text is read from
 * requestJson only after step 32 has closed the outer object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace GraphMail
{
    internal sealed partial class GraphMailClient
    {
      private sealed partial class BuildMessageJsonStateMachine : IAsyncStateMachine
      {
        void IAsyncStateMachine.MoveNext()
        {
          // A non-negative State means MoveNext is resuming after a step it had to wait for, and
          // the loop continues from that step; with State at -1, NextStep(-1) falls to its default
          // and yields step 0, the reset.
          int step = this.State;
          string result;
          try
          {
            TaskAwaiter awaiter;
            if (step >= 0)
            {
              awaiter = this.PendingAwaiter;
              this.PendingAwaiter = default(TaskAwaiter);
              // State is set to -1 while running, so a later suspension stores a fresh step
              // number.
              this.State = -1;
              // Rethrows any failure of the awaited step into the catch below.
              awaiter.GetResult();
            }
            while ((step = this.NextStep(step)) >= 0)
            {
              awaiter = this.StartStep(step).GetAwaiter();
              if (!awaiter.IsCompleted)
              {
                // The step number is stored so that the resumed call passes it to NextStep and
                // moves on to the following step.
                this.State = step;
                this.PendingAwaiter = awaiter;
                BuildMessageJsonStateMachine stateMachine = this;
                this.Builder.AwaitUnsafeOnCompleted<TaskAwaiter, BuildMessageJsonStateMachine>(ref awaiter, ref stateMachine);
                return;
              }
              // A step that already completed is checked here instead, so that its exceptions
              // still reach the catch.
              awaiter.GetResult();
            }
            result = this.Owner.requestJson.GetOutput();
          }
          catch (Exception ex)
          {
            // -2 marks the machine as finished; any failure from a step, including GraphException
            // 1301, is placed on the builder's task.
            this.State = -2;
            this.Builder.SetException(ex);
            return;
          }
          this.State = -2;
          this.Builder.SetResult(result);
        }

        private int NextStep(int completed)
        {
          switch (completed)
          {
            case 5:
              // The body object (steps 6 to 10) is written only when it is not omitted and both
              // its content type and content are non-empty; otherwise control jumps straight to
              // "from".
              return !this.OmitBody && this.Owner.bodyContentType.Length > 0 && this.Owner.bodyContent.Length > 0 ? 6 : 11;
            case 11:
              // When OmitToRecipients is set, toRecipients is skipped.
              return this.OmitToRecipients ? 13 : 12;
            case 16:
              // With no attachments, control jumps to step 32, which closes the outer object
              // without writing an "attachments" array.
              return this.Owner.outgoingAttachments.Count > 0 ? 17 : 32;
            case 18:
              this.AttachmentIndex = 0;
              return this.NextAttachment();
            case 20:
              // Runs after EncodeAsync (step 20) finishes, so the encoder's output is complete
              // before it is converted to text.
              this.ContentBase64 = MailUtils.ToMimeText(this.Uploader.GetEncoded());
              // A file opened for this attachment is closed once it is encoded. A caller's stream is
              // left as it is.
              if (this.ContentStream is ByteContentStream) this.ContentStream.Close();
              return 21;
            case 25:
            case 26:
            case 27:
            case 28:
              // After "isInline" and each optional field, control goes to the next field that has
              // a value, or to 30 to close the attachment object.
              return this.NextOptionalField(completed);
            case 30:
              // Per-attachment state is cleared before the index moves on, so PrepareAttachment
              // starts from nothing for the next entry.
              this.CurrentAttachment = null;
              this.ContentStream = null;
              this.Uploader = null;
              this.ContentBase64 = null;
              this.AttachmentIndex = this.AttachmentIndex + 1;
              return this.NextAttachment();
            case 32:
              // Returning -1 ends the loop in MoveNext.
              return -1;
            default:
              // Steps that need no decision simply advance, for example 8 to 9, 29 to 30 and 31 to
              // 32.
              return completed + 1;
          }
        }

        private int NextOptionalField(int completed)
        {
          // Each test only admits fields later than the one completed, so fields keep their order
          // and none is written twice; for example, after 25 with empty content and content id
          // "x", this returns 27, and after 27 only size and lastModifiedDateTime remain.
          if (completed < 26 && this.ContentBase64.Length > 0)
            return 26;
          if (completed < 27 && this.CurrentAttachment.GetContentId().Length > 0)
            return 27;
          if (completed < 28 && this.CurrentAttachment.GetSize() > 0)
            return 28;
          if (completed < 29 && this.CurrentAttachment.GetLastModifiedDateTime().Length > 0)
            return 29;
          return 30;
        }

        private int NextAttachment()
        {
          // Once every attachment has been written, step 31 closes the array.
          if (this.AttachmentIndex >= this.Owner.outgoingAttachments.Count)
            return 31;
          this.PrepareAttachment();
          // Step 19 hands the prepared stream to the encoder.
          return 19;
        }

        private void PrepareAttachment()
        {
          this.CurrentAttachment = Attachment.From(this.Owner.outgoingAttachments[this.AttachmentIndex]);
          this.ContentStream = null;
          // A missing content type is resolved from the attachment's name, and is "text/plain" when
          // the name is empty too.
          if (this.CurrentAttachment.GetContentType().Length == 0)
          {
            if (this.CurrentAttachment.GetName().Length > 0)
              this.CurrentAttachment.ResolveContentType(this.CurrentAttachment.GetName());
            else
              this.CurrentAttachment.SetContentType("text/plain");
          }
          // The content source is chosen in this order: a stream supplied with the attachment,
          // then a local file, then the attachment's content bytes.
          if (this.CurrentAttachment.GetStream() != null)
          {
            this.ContentStream = this.CurrentAttachment.GetStream();
          }
          else if (this.CurrentAttachment.GetLocalFile().Length > 0)
          {
            try
            {
              this.ContentStream = new ByteContentStream(this.CurrentAttachment.GetLocalFile());
            }
            catch (System.IO.IOException ex)
            {
              // The IOException is kept in IoError and reported as GraphException 1301.
              this.IoError = ex;
              throw new GraphException(1301, "File \"" + this.CurrentAttachment.GetLocalFile() + "\" does not exist.");
            }
            // For a local file, the content type is resolved from the file's name, the size is
            // taken from the file's length cast to int, and the name is filled in only when it is
            // empty.
            this.FileReader = new FileHandle(this.CurrentAttachment.GetLocalFile());
            this.CurrentAttachment.ResolveContentType(this.FileReader.GetName());
            this.CurrentAttachment.SetSize((int) this.FileReader.GetLength());
            if (this.CurrentAttachment.GetName().Length == 0)
              this.CurrentAttachment.SetName(this.FileReader.GetName());
            this.FileReader = null;
          }
          else
          {
            this.ContentStream = new MemoryContentStream(this.CurrentAttachment.GetContentBytes());
          }
          // A new encoder is created for each attachment with format 1 and no line wrapping.
          this.Uploader = new AsyncBase64Encoder(null, new object());
          this.Uploader.SetFormat(1);
          this.Uploader.SetWrapLines(false);
        }

        /// <summary>
        /// Maps each step number to a single write; the default case covers steps 10, 30 and 32,
        /// each of which closes the object that is open at that point.
        /// </summary>
        private Task StartStep(int step)
        {
          switch (step)
          {
            case 0:
              return this.Owner.requestJson.ResetAsync();
            case 1:
            case 7:
            case 21:
              // Opens the outer message object at step 1, the body object at step 7 and one
              // attachment object at step 21.
              return this.Owner.requestJson.OpenObjectAsync();
            case 2:
              return this.Owner.WriteStringAsync(this.Owner.requestJson, "subject", this.Owner.subject);
            case 3:
              return this.Owner.WriteStringAsync(this.Owner.requestJson, "importance", this.Owner.importance);
            case 4:
              return this.Owner.WriteBoolAsync(this.Owner.requestJson, "isDeliveryReceiptRequested", this.Owner.deliveryReceiptRequested);
            case 5:
              return this.Owner.WriteBoolAsync(this.Owner.requestJson, "isReadReceiptRequested", this.Owner.readReceiptRequested);
            case 6:
              return this.Owner.requestJson.WriteNameAsync("body");
            case 8:
              return this.Owner.WriteStringAsync(this.Owner.requestJson, "content", this.Owner.bodyContent);
            case 9:
              return this.Owner.WriteStringAsync(this.Owner.requestJson, "contentType", this.Owner.bodyContentType);
            case 11:
              return this.Owner.WriteAddressPropertyAsync(this.Owner.requestJson, "from", this.Owner.fromAddress, false, false);
            case 12:
              return this.Owner.WriteAddressListAsync(this.Owner.requestJson, "toRecipients", this.Owner.toRecipients);
            case 13:
              return this.Owner.WriteAddressListAsync(this.Owner.requestJson, "ccRecipients", this.Owner.ccRecipients);
            case 14:
              return this.Owner.WriteAddressListAsync(this.Owner.requestJson, "bccRecipients", this.Owner.bccRecipients);
            case 15:
              return this.Owner.WriteAddressListAsync(this.Owner.requestJson, "replyTo", this.Owner.replyToRecipients);
            case 16:
              return this.Owner.WriteHeaderPropertyAsync(this.Owner.requestJson, "internetMessageHeaders", this.Owner.internetMessageHeaders);
            case 17:
              return this.Owner.requestJson.WriteNameAsync("attachments");
            case 18:
              return this.Owner.requestJson.OpenArrayAsync();
            case 19:
              return this.Uploader.SetInputStreamAsync(this.ContentStream);
            case 20:
              return this.Uploader.EncodeAsync();
            case 22:
              return this.Owner.WriteStringAsync(this.Owner.requestJson, "@odata.type", "#microsoft.graph.fileAttachment");
            case 23:
              return this.Owner.WriteStringAsync(this.Owner.requestJson, "name", this.CurrentAttachment.GetName());
            case 24:
              return this.Owner.WriteStringAsync(this.Owner.requestJson, "contentType", this.CurrentAttachment.GetContentType());
            case 25:
              return this.Owner.WriteBoolAsync(this.Owner.requestJson, "isInline", this.CurrentAttachment.IsInline());
            case 26:
              return this.Owner.WriteStringAsync(this.Owner.requestJson, "contentBytes", this.ContentBase64);
            case 27:
              return this.Owner.WriteStringAsync(this.Owner.requestJson, "contentId", this.CurrentAttachment.GetContentId());
            case 28:
              return this.Owner.WriteIntAsync(this.Owner.requestJson, "size", this.CurrentAttachment.GetSize());
            case 29:
              return this.Owner.WriteStringAsync(this.Owner.requestJson, "lastModifiedDateTime", this.CurrentAttachment.GetLastModifiedDateTime());
            case 31:
              return this.Owner.requestJson.CloseArrayAsync();
            default:
              return this.Owner.requestJson.CloseObjectAsync();
          }
        }

        /// <summary>
        /// Has no body: the state machine keeps no reference to the one passed in.
        /// </summary>
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
      }
    }
}
