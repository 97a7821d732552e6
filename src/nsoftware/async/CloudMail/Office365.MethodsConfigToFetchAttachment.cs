using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using GraphMail;
using nsoftware.CloudMail;
namespace nsoftware.@async.CloudMail {
  public partial class Office365 : System.ComponentModel.Component, GraphMail.IMailClient, GraphMail.IConfigurable {

    #region Async Methods

    /// <summary>
    /// Method for retrieving configuration settings
    /// </summary>
    /// <param name="configurationString">For getting a property value formated as 'PropertyName'.<br />
    /// For calling a config command in the format 'ConfigurationString=CommandLine'.</param>
    /// <param name="cancellationToken">The cancellation token for cancelling the async operation.</param>
    /// <returns>The result of the operation.</returns>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      // Four names are answered locally and return before RTKCheck and before ConfigGuard is
      // taken, so they never wait behind another configuration call and never reach obj.
      switch (configurationString) {
        case "NodeID":
          return GraphMail.MachineIdentity.M();
        case "BuildInfo":
          return "22.0.8669";
        case "MajorVersion":
          return "22";
        case "LicenseInfo":
          return GraphMail.LicenseKeyProvider.S(71, typeof(Office365), rtk,  "");
        default:
          // A UseFIPSCompliantAPI setting is recognised only when the text, after leading blanks,
          // starts with that name in any case and holds an '=' after the first character; it is
          // then handed to LicenseKeyProvider.n before falling through to the normal path.
          if (configurationString?.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) == true
              && configurationString.IndexOf('=') > 0)
            GraphMail.LicenseKeyProvider.n(rtk);
          break;
      }
      RTKCheck();
      // ConfigGuard is awaited only while the component is not disposed; once disposed the call
      // goes on without waiting, and the finally block skips the Release, so the count is never
      // released without a matching wait.
      if (!disposed) await ConfigGuard.WaitAsync(cancellationToken);
      try {
        // The token is set on obj just before the call and reset to CancellationToken.None in
        // finally, so a later operation never inherits a token from a finished or failed one.
        obj.SetCancellationToken(cancellationToken);
        return await obj.Config(configurationString);
      }
      catch (GraphMail.AsyncMailException ex) {
        // CheckCancelException runs first so a cancellation can leave as its own exception; any
        // other service error is wrapped in CloudMailOffice365Exception with the original kept as
        // the inner cause.
        CheckCancelException(ex);
        throw new CloudMailOffice365Exception(ex);
      }
      finally {
        // The reset comes before the Release, so the next caller let through by ConfigGuard cannot
        // have its token replaced by this one's cleanup.
        obj.SetCancellationToken(System.Threading.CancellationToken.None);
        if (!disposed) ConfigGuard.Release();
      }
    }
  /// <summary>
  /// Copies a message to another folder in the mailbox.
  /// </summary>
  /// <param name="id">The Id of the Message to copy.</param>
  /// <param name="destinationId">The Id of the folder to copy the message to.</param>
  /// <param name="cancellationToken">The cancellation token for cancelling the async operation.</param>
  ///<remarks>
  /// CopyMessage can be used to copy a Message to a different folder in the mailbox. Supply the Message's Id to the <i>id</i> parameter and the destination folder's Id to the <i>destinationId</i> parameter.
  ///</remarks>
  public async Task Copy(string id, string destinationId, CancellationToken cancellationToken) {
    RTKCheck();
    // Each operation type has its own guard, so a copy waits only for other copies and can run
    // beside a delete or a fetch. A cancelled wait throws before the try, so the guard is not
    // released for a wait that never succeeded.
    if (!disposed) await CopyGuard.WaitAsync(cancellationToken);
    try {
      // The token and reset pattern here matches Config: set before the service call,
      // cleared in finally whether the copy succeeds, fails or is cancelled.
      obj.SetCancellationToken(cancellationToken);
      await obj.Copy(id, destinationId);
    }
    catch (GraphMail.AsyncMailException ex) {
      CheckCancelException(ex);
      throw new CloudMailOffice365Exception(ex);
    }
    finally {
      obj.SetCancellationToken(System.Threading.CancellationToken.None);
      if (!disposed) CopyGuard.Release();
    }
  }
  /// <summary>
  /// Used to copy a Folder to a new location.
  /// </summary>
  /// <param name="id">The Id of the Inbox to copy.</param>
  /// <param name="destFolderID">The Id of the Folder to copy the Inbox to.</param>
  /// <param name="cancellationToken">The cancellation token for cancelling the async operation.</param>
  /// <remarks>
  /// Use this method to copy a <see cref="Folder" /> to another location. When using this method, supply the id and destFolderID values in <i>id</i> and <i>destFolderID</i>, respectively.
  /// </remarks>
  public async Task CopyFolder(string id, string destFolderID, CancellationToken cancellationToken) {
    RTKCheck();
    // This uses CopyFolderGuard rather than CopyGuard, so a folder copy and a message copy do not
    // queue behind each other.
    if (!disposed) await CopyFolderGuard.WaitAsync(cancellationToken);
    try {
      obj.SetCancellationToken(cancellationToken);
      await obj.CopyFolder(id, destFolderID);
    }
    catch (GraphMail.AsyncMailException ex) {
      CheckCancelException(ex);
      throw new CloudMailOffice365Exception(ex);
    }
    finally {
      obj.SetCancellationToken(System.Threading.CancellationToken.None);
      if (!disposed) CopyFolderGuard.Release();
    }
  }
  /// <summary>
  /// Method to create a new category in the Master Category List.
  /// </summary>
  /// <param name="cancellationToken">The cancellation token for cancelling the async operation.</param>
  public async Task CreateCategory(string displayName, string color, CancellationToken cancellationToken) {
    RTKCheck();
    // CreateCategoryGuard makes category creations on this instance run one at a time, in the
    // order their waits complete.
    if (!disposed) await CreateCategoryGuard.WaitAsync(cancellationToken);
    try {
      obj.SetCancellationToken(cancellationToken);
      await obj.CreateCategory(displayName, color);
    }
    catch (GraphMail.AsyncMailException ex) {
      CheckCancelException(ex);
      throw new CloudMailOffice365Exception(ex);
    }
    finally {
      obj.SetCancellationToken(System.Threading.CancellationToken.None);
      if (!disposed) CreateCategoryGuard.Release();
    }
  }
  /// <summary>
  /// Method for creating a new draft message.
  /// </summary>
  /// <param name="draftType">Type of draft message to create.</param>
  /// <param name="id">The id of the Message to create in Draft folder.</param>
  /// <param name="cancellationToken">The cancellation token for cancelling the async operation.</param>
  public async Task CreateDraft(int draftType, string id, CancellationToken cancellationToken) {
    RTKCheck();
    // draftType is passed through unchanged. Its range is checked, if at all, by obj.CreateDraft
    // and not here.
    if (!disposed) await CreateDraftGuard.WaitAsync(cancellationToken);
    try {
      obj.SetCancellationToken(cancellationToken);
      await obj.CreateDraft(draftType, id);
    }
    catch (GraphMail.AsyncMailException ex) {
      CheckCancelException(ex);
      throw new CloudMailOffice365Exception(ex);
    }
    finally {
      obj.SetCancellationToken(System.Threading.CancellationToken.None);
      if (!disposed) CreateDraftGuard.Release();
    }
  }
  /// <summary>
  /// Used to create a new <see cref="Folder" />.
  /// </summary>
  /// <param name="folderName">Name of the <see cref="Folder" /> to create.</param>
  /// <param name="parentFolderId">ID of the parent <see cref="Folder" />.</param>
  /// <param name="cancellationToken">The cancellation token for cancelling the async operation.</param>
  /// <remarks>
  /// Creates a <see cref="Folder" /> with the a specific name into the parent folder with the specified id.
  /// </remarks>
  public async Task CreateFolder(string folderName, string parentFolderId, CancellationToken cancellationToken) {
    RTKCheck();
    // CreateFolderGuard makes folder creations on this instance wait their turn, apart from all
    // other operation types.
    if (!disposed) await CreateFolderGuard.WaitAsync(cancellationToken);
    try {
      obj.SetCancellationToken(cancellationToken);
      await obj.CreateFolder(folderName, parentFolderId);
    }
    catch (GraphMail.AsyncMailException ex) {
      CheckCancelException(ex);
      throw new CloudMailOffice365Exception(ex);
    }
    finally {
      obj.SetCancellationToken(System.Threading.CancellationToken.None);
      if (!disposed) CreateFolderGuard.Release();
    }
  }
  /// <summary>
  /// Delete a message with the specified id.
  /// </summary>
  /// <param name="id">The id of the Message.</param>
  /// <param name="cancellationToken">The cancellation token for cancelling the async operation.</param>
  public async Task Delete(string id, CancellationToken cancellationToken) {
    RTKCheck();
    // DeleteGuard covers message deletes only. Attachment, category and folder deletes each have
    // their own guard below and may overlap with it.
    if (!disposed) await DeleteGuard.WaitAsync(cancellationToken);
    try {
      obj.SetCancellationToken(cancellationToken);
      await obj.Delete(id);
    }
    catch (GraphMail.AsyncMailException ex) {
      CheckCancelException(ex);
      throw new CloudMailOffice365Exception(ex);
    }
    finally {
      obj.SetCancellationToken(System.Threading.CancellationToken.None);
      if (!disposed) DeleteGuard.Release();
    }
  }
  /// <summary>
  /// Allows the deletion of a file attachment.
  /// </summary>
  /// <param name="id">The id of the Message to remove the file attachment from.</param>
  /// <param name="attachmentId">The attachmentId of the file attachment to remove.</param>
  /// <param name="cancellationToken">The cancellation token for cancelling the async operation.</param>
  /// <remarks>
  /// Supply the id of the Message with the file attachment in <i>id</i> and the attachmentId of the file attachment to delete in <i>attachmentId</i>.
  /// </remarks>
  public async Task DeleteAttachment(string id, string attachmentId, CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await DeleteAttachmentGuard.WaitAsync(cancellationToken);
    try {
      obj.SetCancellationToken(cancellationToken);
      await obj.DeleteAttachment(id, attachmentId);
    }
    catch (GraphMail.AsyncMailException ex) {
      CheckCancelException(ex);
      throw new CloudMailOffice365Exception(ex);
    }
    finally {
      obj.SetCancellationToken(System.Threading.CancellationToken.None);
      if (!disposed) DeleteAttachmentGuard.Release();
    }
  }
  /// <summary>
  /// Method to delete a Category from the Master Category List.
  /// </summary>
  /// <param name="id">The Id of the Category.</param>
  /// <param name="cancellationToken">The cancellation token for cancelling the async operation.</param>
  /// <remarks>
  /// This method can be used to delete a Category by its service specific Id.
  /// <para></para>
  /// Use ListCategories or the Category collection to locate the Id of a Category.
  /// <para></para>
  /// Deleting a Category from the Master list of Categories removes the Category from every message where it was assigned.
  /// </remarks>
  public async Task DeleteCategory(string id, CancellationToken cancellationToken) {
    RTKCheck();
    // Removing a category from the master list also removes it from every message that carried it,
    // so a cancel that lands after obj.DeleteCategory has started may not undo that.
    if (!disposed) await DeleteCategoryGuard.WaitAsync(cancellationToken);
    try {
      obj.SetCancellationToken(cancellationToken);
      await obj.DeleteCategory(id);
    }
    catch (GraphMail.AsyncMailException ex) {
      CheckCancelException(ex);
      throw new CloudMailOffice365Exception(ex);
    }
    finally {
      obj.SetCancellationToken(System.Threading.CancellationToken.None);
      if (!disposed) DeleteCategoryGuard.Release();
    }
  }
  /// <summary>
  /// Delete a Folder.
  /// </summary>
  /// <param name="id">Id of the folder to delete.</param>
  /// <param name="cancellationToken">The cancellation token for cancelling the async operation.</param>
  public async Task DeleteFolder(string id, CancellationToken cancellationToken) {
    RTKCheck();
    if (!disposed) await DeleteFolderGuard.WaitAsync(cancellationToken);
    try {
      obj.SetCancellationToken(cancellationToken);
      await obj.DeleteFolder(id);
    }
    catch (GraphMail.AsyncMailException ex) {
      CheckCancelException(ex);
      throw new CloudMailOffice365Exception(ex);
    }
    finally {
      obj.SetCancellationToken(System.Threading.CancellationToken.None);
      if (!disposed) DeleteFolderGuard.Release();
    }
  }
  /// <summary>
  /// Returns an attachment of a Message.
  /// </summary>
  /// <param name="id">The Id of the Message.</param>
  /// <param name="attachmentId">The attachmentId of the Attachment.</param>
  /// <param name="cancellationToken">The cancellation token for cancelling the async operation.</param>
  ///<remarks>
  /// FetchAttachment can be used to retrieve an attachment from a message.
  /// <para></para>
  /// The Id parameter is the Id of the Message and the attachmentId parameter is the Id of the Attachment to retrieve.
  ///</remarks>
  public async Task FetchAttachment(string id, string attachmentId, CancellationToken cancellationToken) {
    RTKCheck();
    // The fetch result is not returned by this method. The await only completes the call, under
    // FetchAttachmentGuard, and surfaces its errors through the same wrapping as the other
    // operations.
    if (!disposed) await FetchAttachmentGuard.WaitAsync(cancellationToken);
    try {
      obj.SetCancellationToken(cancellationToken);
      await obj.FetchAttachment(id, attachmentId);
    }
    catch (GraphMail.AsyncMailException ex) {
      CheckCancelException(ex);
      throw new CloudMailOffice365Exception(ex);
    }
    finally {
      obj.SetCancellationToken(System.Threading.CancellationToken.None);
      if (!disposed) FetchAttachmentGuard.Release();
    }
  }
    #endregion
  }
}
