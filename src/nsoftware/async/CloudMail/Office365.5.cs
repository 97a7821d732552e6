using System;
using System.Net.Sockets;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;

namespace nsoftware.@async.CloudMail {
	using GraphMail;

	public partial class Office365 : System.ComponentModel.Component, IMailClient, IConfigurable {
		/// <summary>
		/// Each call kind has its own guard, so two ListMessages calls run one after the other,
		/// while a ListMessages call and a call of another kind are not held back by each other.
		/// </summary>
		public virtual async Task ListMessages(string folderId, string filter, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				try {
					// Once the component is disposed, the guard is neither awaited nor released
					// (see the finally block), so the call goes straight to the inner object. A
					// token cancelled while waiting here ends the call before any request is made.
					if (!disposed) await ListMessagesGuard.WaitAsync(cancellationToken);
					// The token is handed to the inner object only after the guard is held, so
					// only the call that currently holds this guard has its token registered.
					obj.RegisterCancellationToken(cancellationToken);
					await obj.ListMessagesAsync(folderId, filter);
				} catch (CloudMailException2 ex) {
					// CheckCancelException runs first so that a cancellation reported by the inner
					// object can be raised in its own form. Only errors that pass it are wrapped
					// as a CloudMailOffice365Exception.
					CheckCancelException(ex);
					throw new nsoftware.@async.CloudMail.CloudMailOffice365Exception(ex);
				}
			} finally {
				// Registering CancellationToken.None clears this call's token on success, failure
				// and cancellation alike. Without it, a token from a finished call could cancel a
				// later one.
				obj.RegisterCancellationToken(CancellationToken.None);
				// This release matches the wait above and is also skipped after disposal, so
				// disposal never meets a release on a guard it has already let go.
				if (!disposed) ListMessagesGuard.Release();
			}
		}

		public virtual async Task MoveFolder(string id, string destFolderId, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				try {
					if (!disposed) await MoveFolderGuard.WaitAsync(cancellationToken);
					obj.RegisterCancellationToken(cancellationToken);
					await obj.MoveFolderAsync(id, destFolderId);
				} catch (CloudMailException2 ex) {
					CheckCancelException(ex);
					throw new nsoftware.@async.CloudMail.CloudMailOffice365Exception(ex);
				}
			} finally {
				obj.RegisterCancellationToken(CancellationToken.None);
				if (!disposed) MoveFolderGuard.Release();
			}
		}

		public virtual async Task MoveMessage(string id, string destinationId, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				try {
					if (!disposed) await MoveMessageGuard.WaitAsync(cancellationToken);
					obj.RegisterCancellationToken(cancellationToken);
					await obj.MoveMessageAsync(id, destinationId);
				} catch (CloudMailException2 ex) {
					CheckCancelException(ex);
					throw new nsoftware.@async.CloudMail.CloudMailOffice365Exception(ex);
				}
			} finally {
				obj.RegisterCancellationToken(CancellationToken.None);
				if (!disposed) MoveMessageGuard.Release();
			}
		}

		public virtual async Task RenameFolder(string folderId, string newName, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				try {
					if (!disposed) await RenameFolderGuard.WaitAsync(cancellationToken);
					obj.RegisterCancellationToken(cancellationToken);
					await obj.RenameFolderAsync(folderId, newName);
				} catch (CloudMailException2 ex) {
					CheckCancelException(ex);
					throw new nsoftware.@async.CloudMail.CloudMailOffice365Exception(ex);
				}
			} finally {
				obj.RegisterCancellationToken(CancellationToken.None);
				if (!disposed) RenameFolderGuard.Release();
			}
		}

		public virtual async Task Reply(string id, string messageHTML, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				try {
					if (!disposed) await ReplyGuard.WaitAsync(cancellationToken);
					obj.RegisterCancellationToken(cancellationToken);
					await obj.ReplyAsync(id, messageHTML);
				} catch (CloudMailException2 ex) {
					CheckCancelException(ex);
					throw new nsoftware.@async.CloudMail.CloudMailOffice365Exception(ex);
				}
			} finally {
				obj.RegisterCancellationToken(CancellationToken.None);
				if (!disposed) ReplyGuard.Release();
			}
		}

		public virtual async Task ReplyAll(string id, string messageHTML, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				try {
					if (!disposed) await ReplyAllGuard.WaitAsync(cancellationToken);
					obj.RegisterCancellationToken(cancellationToken);
					await obj.ReplyAllAsync(id, messageHTML);
				} catch (CloudMailException2 ex) {
					CheckCancelException(ex);
					throw new nsoftware.@async.CloudMail.CloudMailOffice365Exception(ex);
				}
			} finally {
				obj.RegisterCancellationToken(CancellationToken.None);
				if (!disposed) ReplyAllGuard.Release();
			}
		}

		/// <summary>
		/// Reset takes the same guarded, cancellable path as the other calls. It waits only for
		/// other Reset calls, not for a message or folder call that is already running.
		/// </summary>
		public virtual async Task Reset(CancellationToken cancellationToken) {
			RTKCheck();
			try {
				try {
					if (!disposed) await ResetGuard.WaitAsync(cancellationToken);
					obj.RegisterCancellationToken(cancellationToken);
					await obj.ResetAsync();
				} catch (CloudMailException2 ex) {
					CheckCancelException(ex);
					throw new nsoftware.@async.CloudMail.CloudMailOffice365Exception(ex);
				}
			} finally {
				obj.RegisterCancellationToken(CancellationToken.None);
				if (!disposed) ResetGuard.Release();
			}
		}

		public virtual async Task Search(string searchKey, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				try {
					if (!disposed) await SearchGuard.WaitAsync(cancellationToken);
					obj.RegisterCancellationToken(cancellationToken);
					await obj.SearchAsync(searchKey);
				} catch (CloudMailException2 ex) {
					CheckCancelException(ex);
					throw new nsoftware.@async.CloudMail.CloudMailOffice365Exception(ex);
				}
			} finally {
				obj.RegisterCancellationToken(CancellationToken.None);
				if (!disposed) SearchGuard.Release();
			}
		}

		/// <summary>
		/// HTTPMethod, URL and postData go to the inner object without change. Only service errors
		/// are turned into component exceptions here.
		/// </summary>
		public virtual async Task SendCustomRequest(string HTTPMethod, string URL, string postData, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				try {
					if (!disposed) await SendCustomRequestGuard.WaitAsync(cancellationToken);
					obj.RegisterCancellationToken(cancellationToken);
					await obj.SendCustomRequestAsync(HTTPMethod, URL, postData);
				} catch (CloudMailException2 ex) {
					CheckCancelException(ex);
					throw new nsoftware.@async.CloudMail.CloudMailOffice365Exception(ex);
				}
			} finally {
				obj.RegisterCancellationToken(CancellationToken.None);
				if (!disposed) SendCustomRequestGuard.Release();
			}
		}

		public virtual async Task SendDraft(string id, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				try {
					if (!disposed) await SendDraftGuard.WaitAsync(cancellationToken);
					obj.RegisterCancellationToken(cancellationToken);
					await obj.SendDraftAsync(id);
				} catch (CloudMailException2 ex) {
					CheckCancelException(ex);
					throw new nsoftware.@async.CloudMail.CloudMailOffice365Exception(ex);
				}
			} finally {
				obj.RegisterCancellationToken(CancellationToken.None);
				if (!disposed) SendDraftGuard.Release();
			}
		}

		/// <summary>
		/// saveToSentItems is passed through unchanged. Like every call in this class, concurrent
		/// SendMail calls queue on their own guard.
		/// </summary>
		public virtual async Task SendMail(bool saveToSentItems, CancellationToken cancellationToken) {
			RTKCheck();
			try {
				try {
					if (!disposed) await SendMailGuard.WaitAsync(cancellationToken);
					obj.RegisterCancellationToken(cancellationToken);
					await obj.SendMailAsync(saveToSentItems);
				} catch (CloudMailException2 ex) {
					CheckCancelException(ex);
					throw new nsoftware.@async.CloudMail.CloudMailOffice365Exception(ex);
				}
			} finally {
				obj.RegisterCancellationToken(CancellationToken.None);
				if (!disposed) SendMailGuard.Release();
			}
		}

	}
}
