using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using GraphMail;
using nsoftware.CloudMail;

namespace nsoftware.@async.CloudMail {

  public partial class Office365: Component, IMailClient, IConfigurable {

    #region FetchMessage

    /// <summary>
    /// Fetch a message stored in a mailbox.
    /// </summary>
    /// <param name="id">An unique server-supplied ID to this message.</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task FetchMessage(string id, CancellationToken cancellationToken) {
      // A caught service failure is checked for cancellation and then wrapped. Only
      // AsyncMailException is translated; any other exception, including one from the semaphore
      // wait, passes through unwrapped.
      // Runs before the semaphore is touched, so if it throws, no guard is taken and none is
      // released.
      RTKCheck();
      {
        // The wait comes before the try, so a cancelled wait ends the call without reaching
        // the Release in the finally block.
        // Await the semaphore unless the component has been disposed.
        if (!disposed) await FetchMessageGuard.WaitAsync(cancellationToken);
        try {
          // The token is bound to obj only after the guard is held, so the request started next
          // observes this caller's token and not one left by a waiting caller.
          obj.SetCancellationToken(cancellationToken);

          // Awaited inside the try so that a failure raised asynchronously still reaches the catch
          // and the finally block.
          await obj.FetchMessage(id);

          // Completes with no result; the fetched data is left on obj for the component to expose.
          return;
        }
        catch (AsyncMailException ex) {
          // Runs before the wrap, so any exception it throws replaces the
          // CloudMailOffice365Exception below.
          CheckCancelException(ex);
          // The original failure is passed in, so callers see one component-specific exception
          // type for every service error.
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Unbind the CancellationToken once the operation is over.
          obj.SetCancellationToken(CancellationToken.None);

          // Release the semaphore unless the component has been disposed.
          if (!disposed) FetchMessageGuard.Release();
        }
      }
    }

    #endregion

    #region FetchMessageRaw

    /// <summary>
    /// Returns the entire RFC2822 message.
    /// </summary>
    /// <remarks>
    /// To list messages in a folder use ListMessages</remarks>
    /// <param name="id">An unique server-supplied ID to this message.</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task FetchMessageRaw(string id, CancellationToken cancellationToken) {
      // Same pattern as FetchMessage: the service failure is caught, checked for cancellation,
      // then wrapped.
      RTKCheck();
      {
        // Await the semaphore unless the component has been disposed.
        if (!disposed) await FetchMessageRawGuard.WaitAsync(cancellationToken);
        try {
          // Bound after the FetchMessageRaw guard is held; the finally block resets it to
          // CancellationToken.None so a later call does not inherit a token that is already
          // cancelled.
          obj.SetCancellationToken(cancellationToken);

          // Takes the raw message form by ID; the result is left on obj, since the task carries no
          // value.
          await obj.FetchMessageRaw(id);

          return;
        }
        catch (AsyncMailException ex) {
          CheckCancelException(ex);
          // Wrapped only after CheckCancelException has had the chance to throw instead.
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Unbind the CancellationToken once the operation is over.
          obj.SetCancellationToken(CancellationToken.None);

          // Release the semaphore unless the component has been disposed.
          if (!disposed) FetchMessageRawGuard.Release();
        }
      }
    }

    #endregion

    #region Forward

    /// <summary>
    /// Forward a message.
    /// </summary>
    /// <param name="id">The id of the message to be forwarded.</param>
    /// <param name="messageHTML">Message text in HTML format to be included in the forward.</param>
    /// <param name="toRecipients">Email addresses (comma separated) to send the message to.</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task Forward(string id, string messageHTML, string toRecipients, CancellationToken cancellationToken) {
      // Forward sends a message, so a failure here may come after the service has already acted;
      // the wrap keeps the original exception for inspection.
      RTKCheck();
      {
        // Await the semaphore unless the component has been disposed.
        if (!disposed) await ForwardGuard.WaitAsync(cancellationToken);
        try {
          // Bound before the send so the caller can cancel a forward that is still in progress.
          obj.SetCancellationToken(cancellationToken);

          // toRecipients is passed through as given, one comma-separated string of addresses.
          await obj.Forward(id, messageHTML, toRecipients);

          return;
        }
        catch (AsyncMailException ex) {
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Unbind the CancellationToken once the operation is over.
          obj.SetCancellationToken(CancellationToken.None);

          // Release the semaphore unless the component has been disposed.
          if (!disposed) ForwardGuard.Release();
        }
      }
    }

    #endregion

    #region GetCategory

    /// <summary>
    /// Get the category information.
    /// </summary>
    /// <param name="id">The ID of the category to fetch information for.</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task GetCategory(string id, CancellationToken cancellationToken) {
      // GetCategory follows the same guard, bind, call and unbind order as the other operations.
      RTKCheck();
      {
        // Await the semaphore unless the component has been disposed.
        if (!disposed) await GetCategoryGuard.WaitAsync(cancellationToken);
        try {
          obj.SetCancellationToken(cancellationToken);

          // The category details are left on obj; the returned task only signals completion or
          // failure.
          await obj.GetCategory(id);

          return;
        }
        catch (AsyncMailException ex) {
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Unbind the CancellationToken once the operation is over.
          obj.SetCancellationToken(CancellationToken.None);

          // Release the semaphore unless the component has been disposed.
          if (!disposed) GetCategoryGuard.Release();
        }
      }
    }

    #endregion

    #region GetFolder

    /// <summary>
    /// Get the folder details.
    /// </summary>
    /// <param name="id">Folder ID of the folder for which to fetch the details.</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task GetFolder(string id, CancellationToken cancellationToken) {
      // GetFolder uses its own guard, so it is serialized only against other GetFolder calls, not
      // against the other operations.
      RTKCheck();
      {
        // Await the semaphore unless the component has been disposed.
        if (!disposed) await GetFolderGuard.WaitAsync(cancellationToken);
        try {
          obj.SetCancellationToken(cancellationToken);

          await obj.GetFolder(id);

          return;
        }
        catch (AsyncMailException ex) {
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Unbind the CancellationToken once the operation is over.
          obj.SetCancellationToken(CancellationToken.None);

          // Release the semaphore unless the component has been disposed.
          if (!disposed) GetFolderGuard.Release();
        }
      }
    }

    #endregion

    #region Interrupt

    /// <summary>
    /// Interrupt the current method.
    /// </summary>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task Interrupt(CancellationToken cancellationToken) {
      // Interrupt waits on its own InterruptGuard, separate from the guards of the operations it
      // would interrupt, so it is not queued behind them.
      RTKCheck();
      {
        // Await the semaphore unless the component has been disposed.
        if (!disposed) await InterruptGuard.WaitAsync(cancellationToken);
        try {
          // The caller's token is bound even here, so the interrupt request itself can be
          // cancelled.
          obj.SetCancellationToken(cancellationToken);

          // Takes no ID; it acts on whatever operation obj is currently running.
          obj.Interrupt();

          return;
        }
        catch (AsyncMailException ex) {
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Unbind the CancellationToken once the operation is over.
          obj.SetCancellationToken(CancellationToken.None);

          // Release the semaphore unless the component has been disposed.
          if (!disposed) InterruptGuard.Release();
        }
      }
    }

    #endregion

    #region ListAttachments

    /// <summary>
    /// Get the list of attachment from the specified message.
    /// </summary>
    /// <param name="id">The id of the Office365 message to be fetched</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task ListAttachments(string id, CancellationToken cancellationToken) {
      // ListAttachments reports failures through the same wrapped exception type as the fetch
      // operations.
      RTKCheck();
      {
        // Await the semaphore unless the component has been disposed.
        if (!disposed) await ListAttachmentsGuard.WaitAsync(cancellationToken);
        try {
          obj.SetCancellationToken(cancellationToken);

          await obj.ListAttachments(id);

          return;
        }
        catch (AsyncMailException ex) {
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Unbind the CancellationToken once the operation is over.
          obj.SetCancellationToken(CancellationToken.None);

          // Release the semaphore unless the component has been disposed.
          if (!disposed) ListAttachmentsGuard.Release();
        }
      }
    }

    #endregion

    #region ListCategories

    /// <summary>
    /// List all available categories that can be assigned to messages.
    /// </summary>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task ListCategories(CancellationToken cancellationToken) {
      // ListCategories takes no arguments beyond the token, but still waits its turn on
      // ListCategoriesGuard.
      RTKCheck();
      {
        // Await the semaphore unless the component has been disposed.
        if (!disposed) await ListCategoriesGuard.WaitAsync(cancellationToken);
        try {
          obj.SetCancellationToken(cancellationToken);

          await obj.ListCategories();

          return;
        }
        catch (AsyncMailException ex) {
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Unbind the CancellationToken once the operation is over.
          obj.SetCancellationToken(CancellationToken.None);

          // Release the semaphore unless the component has been disposed.
          if (!disposed) ListCategoriesGuard.Release();
        }
      }
    }

    #endregion

    #region ListChanges

    /// <summary>
    /// Get the list of changes that have occurred.
    /// </summary>
    /// <param name="id">The FolderId.</param>
    /// <param name="maxPageSize">The maximum page size for a single request.</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task ListChanges(string id, int maxPageSize, CancellationToken cancellationToken) {
      // maxPageSize is passed straight through with no range check at this level, so a zero or
      // negative value reaches obj unchanged.
      RTKCheck();
      {
        // Await the semaphore unless the component has been disposed.
        if (!disposed) await ListChangesGuard.WaitAsync(cancellationToken);
        try {
          obj.SetCancellationToken(cancellationToken);

          // Both the folder ID and the page size go to obj in one call; paging, if any, happens
          // inside it.
          await obj.ListChanges(id, maxPageSize);

          return;
        }
        catch (AsyncMailException ex) {
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Unbind the CancellationToken once the operation is over.
          obj.SetCancellationToken(CancellationToken.None);

          // Release the semaphore unless the component has been disposed.
          if (!disposed) ListChangesGuard.Release();
        }
      }
    }

    #endregion

    #region ListFolders

    /// <summary>
    /// List all the child folders of the specified folder.
    /// </summary>
    /// <param name="parentFolderId">The id of the parent folder.</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task ListFolders(string parentFolderId, CancellationToken cancellationToken) {
      // parentFolderId is passed through unchecked, so a null or empty ID reaches obj unchanged.
      RTKCheck();
      {
        // Await the semaphore unless the component has been disposed.
        if (!disposed) await ListFoldersGuard.WaitAsync(cancellationToken);
        try {
          obj.SetCancellationToken(cancellationToken);

          await obj.ListFolders(parentFolderId);

          return;
        }
        catch (AsyncMailException ex) {
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Unbind the CancellationToken once the operation is over.
          obj.SetCancellationToken(CancellationToken.None);

          // Release the semaphore unless the component has been disposed.
          if (!disposed) ListFoldersGuard.Release();
        }
      }
    }

    #endregion

    #region ListMessages

    /// <summary>
    /// List the messages in a folder.
    /// </summary>
    /// <param name="folderId">Folder name (id) from where to list messages.</param>
    /// <param name="filter">An expression used to filter the messages, for example:
    /// sender.emailAddress.name eq 'someone@mail.example' and receivedDateTime gt 2018-01-01T00:00:00Z</param>
    /// <param name="cancellationToken">Token used to cancel the operation.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task ListMessages(string folderId, string filter, CancellationToken cancellationToken) {
      // The filter string is passed through unchanged; it must already be a valid service filter
      // expression, as in the parameter example.
      RTKCheck();
      {
        // Await the semaphore unless the component has been disposed.
        if (!disposed) await ListMessagesGuard.WaitAsync(cancellationToken);
        try {
          obj.SetCancellationToken(cancellationToken);

          // A null or empty filter is not replaced here; it reaches obj exactly as given.
          await obj.ListMessages(folderId, filter);

          return;
        }
        catch (AsyncMailException ex) {
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Unbind the CancellationToken once the operation is over.
          obj.SetCancellationToken(CancellationToken.None);

          // Release the semaphore unless the component has been disposed.
          if (!disposed) ListMessagesGuard.Release();
        }
      }
    }

    #endregion
  }
}
