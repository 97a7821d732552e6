/*
 * Exposes the mail operations of an inner object as awaitable methods, each offered as a short
 * overload that passes CancellationToken.None and a full overload that takes a token. A full
 * overload runs RTKCheck, then awaits that method's own guard unless the component is disposed,
 * then stores the token on obj for the call. It then awaits the matching operation on obj. An
 * AsyncMailException first goes to CheckCancelException and then surfaces as a
 * CloudMailOffice365Exception. The finally block puts the token on obj back to None and releases
 * the guard, again only when the component is not disposed.
 */
using System;
using System.IO;
using System.ComponentModel;
using GraphMail;
using nsoftware.CloudMail;
using System.Threading;
using System.Threading.Tasks;
#pragma warning disable CS0067

namespace nsoftware.@async.CloudMail {
	public partial class Office365 : Component, IMailClient, IConfigurable {

		/// <summary>
		/// Static readonly, so one lock object is created for the type and shared by every
		/// Office365 instance.
		/// </summary>
		private static readonly Object licenseManagerLock = new object();
		/// <summary>
		/// Static and initially null, so any value assigned here is seen by every instance of the
		/// class.
		/// </summary>
		private static Object httpCtx = null;

		/// <summary>
		/// Convenience overload: callers that do not need cancellation get the same guarded path
		/// with CancellationToken.None.
		/// </summary>
		public Task AddAttachment(string messageId, string name, string localFile) { return AddAttachment(messageId, name, localFile, CancellationToken.None);}
		
		/// <summary>
		/// The guard wait sits before the try, so if WaitAsync throws (for example on a cancelled
		/// token), the finally block and its Release never run for a guard that was not taken.
		/// </summary>
		public async Task AddAttachment(string messageId, string name, string localFile, CancellationToken cancellationToken){
			RTKCheck();
			if(!disposed) await AddAttachmentGuard.WaitAsync(cancellationToken);
			try {
				// The token is placed on obj only for the length of this call, so the inner
				// operation can observe cancellation requested through it.
				this.obj.SetCancellationToken(cancellationToken);
				await this.obj.AddAttachment(messageId, name, localFile);
			} catch (AsyncMailException ex) {
				// CheckCancelException sees the raw exception before wrapping; if it returns
				// normally, the error is rethrown as CloudMailOffice365Exception built from the
				// original.
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				// Resetting to None keeps a token from this call from reaching a later call. The
				// token slot on obj is shared by all methods here, and each call clears it when it
				// finishes.
				this.obj.SetCancellationToken(CancellationToken.None);
				// The release uses the same disposed test as the acquire, so a guard is released
				// only on the path where it was awaited while the component was live.
				if(!disposed) AddAttachmentGuard.Release();
			}
		}

		/// <summary>
		/// Same pattern as AddAttachment, with msgToAttachId and itemJSON passed to obj unchanged.
		/// </summary>
		public Task AddItemAttachment(string messageId, string msgToAttachId, string itemJSON) { return AddItemAttachment(messageId, msgToAttachId, itemJSON, CancellationToken.None);}
		
		public async Task AddItemAttachment(string messageId, string msgToAttachId, string itemJSON, CancellationToken cancellationToken){
			RTKCheck();
			// Each method awaits its own guard, so waiting here is independent of the guards used
			// by the other methods in this class.
			if(!disposed) await AddItemAttachmentGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				await this.obj.AddItemAttachment(messageId, msgToAttachId, itemJSON);
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) AddItemAttachmentGuard.Release();
			}
		}

		/// <summary>
		/// Authorize takes no arguments of its own; this overload supplies only the empty token.
		/// </summary>
		public Task Authorize() { return Authorize(CancellationToken.None);}
		
		public async Task Authorize(CancellationToken cancellationToken){
			RTKCheck();
			// Authorize follows the same acquire, set token, await, clear, release sequence as the
			// other full overloads.
			if(!disposed) await AuthorizeGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				await this.obj.Authorize();
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) AuthorizeGuard.Release();
			}
		}

		public Task CreateFolder(string folderName, string parentFolderId) { return CreateFolder(folderName, parentFolderId, CancellationToken.None);}
		
		public Task Delete(string id) { return Delete(id, CancellationToken.None);}
		
		public Task DeleteAttachment(string id, string attachmentId) { return DeleteAttachment(id, attachmentId, CancellationToken.None);}
		
		public Task DeleteCategory(string id) { return DeleteCategory(id, CancellationToken.None);}
		
		public Task DeleteFolder(string id) { return DeleteFolder(id, CancellationToken.None);}
		
		public Task FetchAttachment(string id, string attachmentId) { return FetchAttachment(id, attachmentId, CancellationToken.None);}
		
		public Task FetchMessage(string id) { return FetchMessage(id, CancellationToken.None);}
		
		public Task FetchMessageRaw(string id) { return FetchMessageRaw(id, CancellationToken.None);}
		
		public Task Forward(string id, string messageHTML, string toRecipients) { return Forward(id, messageHTML, toRecipients, CancellationToken.None);}
		
		public Task GetCategory(string id) { return GetCategory(id, CancellationToken.None);}
		
		public Task GetFolder(string id) { return GetFolder(id, CancellationToken.None);}
		
		/// <summary>
		/// Interrupt goes through the same token-forwarding overload form as the other operations.
		/// </summary>
		public Task Interrupt() { return Interrupt(CancellationToken.None);}
		
		public Task ListAttachments(string id) { return ListAttachments(id, CancellationToken.None);}
		
		public Task ListCategories() { return ListCategories(CancellationToken.None);}
		
		/// <summary>
		/// maxPageSize is an int forwarded unchanged; any range check on it is left to the called
		/// overload.
		/// </summary>
		public Task ListChanges(string id, int maxPageSize) { return ListChanges(id, maxPageSize, CancellationToken.None);}
		
		public Task ListFolders(string parentFolderId) { return ListFolders(parentFolderId, CancellationToken.None);}
		
		public Task ListMessages(string folderId, string filter) { return ListMessages(folderId, filter, CancellationToken.None);}
		
		public Task MoveFolder(string id, string destFolderId) { return MoveFolder(id, destFolderId, CancellationToken.None);}
		
		/// <summary>
		/// Moves the folder identified by id under destFolderId by awaiting obj.MoveFolder inside
		/// MoveFolderGuard.
		/// </summary>
		public async Task MoveFolder(string id, string destFolderId, CancellationToken cancellationToken){
			RTKCheck();
			if(!disposed) await MoveFolderGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				await this.obj.MoveFolder(id, destFolderId);
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) MoveFolderGuard.Release();
			}
		}

		public Task MoveMessage(string id, string destinationId) { return MoveMessage(id, destinationId, CancellationToken.None);}
		
		/// <summary>
		/// Uses MoveMessageGuard, distinct from MoveFolderGuard, so the two move operations wait on
		/// separate guards.
		/// </summary>
		public async Task MoveMessage(string id, string destinationId, CancellationToken cancellationToken){
			RTKCheck();
			if(!disposed) await MoveMessageGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				await this.obj.MoveMessage(id, destinationId);
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) MoveMessageGuard.Release();
			}
		}

		public Task RenameFolder(string folderId, string newName) { return RenameFolder(folderId, newName, CancellationToken.None);}
		
		/// <summary>
		/// folderId and newName are forwarded to obj unchanged; the result, if any, is left on obj
		/// rather than returned.
		/// </summary>
		public async Task RenameFolder(string folderId, string newName, CancellationToken cancellationToken){
			RTKCheck();
			if(!disposed) await RenameFolderGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				await this.obj.RenameFolder(folderId, newName);
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) RenameFolderGuard.Release();
			}
		}

		public Task Reply(string id, string messageHTML) { return Reply(id, messageHTML, CancellationToken.None);}
		
		/// <summary>
		/// Reply and ReplyAll share the same parameters but use separate guards, ReplyGuard and
		/// ReplyAllGuard.
		/// </summary>
		public async Task Reply(string id, string messageHTML, CancellationToken cancellationToken){
			RTKCheck();
			if(!disposed) await ReplyGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				await this.obj.Reply(id, messageHTML);
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) ReplyGuard.Release();
			}
		}

		public Task ReplyAll(string id, string messageHTML) { return ReplyAll(id, messageHTML, CancellationToken.None);}
		
		public async Task ReplyAll(string id, string messageHTML, CancellationToken cancellationToken){
			RTKCheck();
			if(!disposed) await ReplyAllGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				await this.obj.ReplyAll(id, messageHTML);
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) ReplyAllGuard.Release();
			}
		}

		public Task Reset() { return Reset(CancellationToken.None);}
		
		/// <summary>
		/// Unlike the other full overloads, obj.Reset is called without await, so the guard is held
		/// only until that call returns.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken){
			RTKCheck();
			if(!disposed) await ResetGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				// Because the call is not awaited, this method's task completes as soon as
				// obj.Reset returns.
				this.obj.Reset();
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) ResetGuard.Release();
			}
		}

		public Task Search(string searchKey) { return Search(searchKey, CancellationToken.None);}
		
		/// <summary>
		/// searchKey is passed to obj.Search as given; the task carries no result value, so callers
		/// read any outcome from the component.
		/// </summary>
		public async Task Search(string searchKey, CancellationToken cancellationToken){
			RTKCheck();
			if(!disposed) await SearchGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				await this.obj.Search(searchKey);
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) SearchGuard.Release();
			}
		}

		public Task SendCustomRequest(string HTTPMethod, string URL, string postData) { return SendCustomRequest(HTTPMethod, URL, postData, CancellationToken.None);}
		
		/// <summary>
		/// HTTPMethod, URL and postData are forwarded verbatim to obj.SendCustomRequest with no
		/// checks at this level.
		/// </summary>
		public async Task SendCustomRequest(string HTTPMethod, string URL, string postData, CancellationToken cancellationToken){
			RTKCheck();
			if(!disposed) await SendCustomRequestGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				await this.obj.SendCustomRequest(HTTPMethod, URL, postData);
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) SendCustomRequestGuard.Release();
			}
		}

		public Task SendDraft(string id) { return SendDraft(id, CancellationToken.None);}
		
		/// <summary>
		/// SendDraft takes only the draft id; the token is set on obj before the send begins and
		/// cleared in finally.
		/// </summary>
		public async Task SendDraft(string id, CancellationToken cancellationToken){
			RTKCheck();
			if(!disposed) await SendDraftGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				await this.obj.SendDraft(id);
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) SendDraftGuard.Release();
			}
		}

		public Task SendMail(bool saveToSentItems) { return SendMail(saveToSentItems, CancellationToken.None);}
		
		/// <summary>
		/// saveToSentItems is forwarded to obj.SendMail; true and false both take the same guarded
		/// path here.
		/// </summary>
		public async Task SendMail(bool saveToSentItems, CancellationToken cancellationToken){
			RTKCheck();
			if(!disposed) await SendMailGuard.WaitAsync(cancellationToken);
			try {
				this.obj.SetCancellationToken(cancellationToken);
				// Awaited inside the try, so an AsyncMailException raised by the send reaches the
				// catch and is rethrown as CloudMailOffice365Exception.
				await this.obj.SendMail(saveToSentItems);
			} catch (AsyncMailException ex) {
				CheckCancelException(ex);
				throw new CloudMailOffice365Exception(ex);
			} finally {
				this.obj.SetCancellationToken(CancellationToken.None);
				if(!disposed) SendMailGuard.Release();
			}
		}

		/// <summary>
		/// Pairs an attachment index with a caller-supplied Stream; this overload only adds the
		/// empty token.
		/// </summary>
		public Task SetAttachmentInStream(int index, Stream inputStream) { return SetAttachmentInStream(index, inputStream, CancellationToken.None);}
		
		public Task Update(string id) { return Update(id, CancellationToken.None);}
		
		/// <summary>
		/// color is a plain string forwarded with id to the token-taking overload.
		/// </summary>
		public Task UpdateCategory(string id, string color) { return UpdateCategory(id, color, CancellationToken.None);}
		
	}
}
