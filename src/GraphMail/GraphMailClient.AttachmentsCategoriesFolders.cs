using System;
using System.Threading.Tasks;

namespace GraphMail {
  internal sealed partial class GraphMailClient : AsyncHttpEngine, IMailClient, IConfigurable {
    /// <summary>
    /// List the attachments of a message.
    /// </summary>
    /// <param name="messageid">Message ID</param>
    public async Task ListAttachments(string messageid) {
      // Every public method checks its required ids before building a URL, so no request is built
      // from an empty id.
      if (MailUtils.IsNullOrEmpty(messageid)) throw new AsyncMailException(1301, "Error: The message id cannot be null.");
      BuildRequestUrl(13, messageid, select);

      await ExecuteRequestAsync(13);
    }

    /// <summary>
    /// Upload a local file to be sent as an attachment.
    /// </summary>
    /// <param name="messageid">Message ID</param>
    /// <param name="name">Attachment name</param>
    /// <param name="pathorfiledata">File path or data</param>
    public async Task AddAttachment(string messageid,string name,string pathorfiledata) {
      if( MailUtils.IsNullOrEmpty( messageid ) )
        throw new AsyncMailException( 1301 , "Error: The message id cannot be null." );

      Attachment attachment = null;
      FileHandle fileHandler = null;
      long fileSize = 0L;
      // A non-empty path or data argument wins over any selected attachment; only an empty string
      // falls through to outgoingAttachments. A null argument throws here rather than reaching the else
      // branch.
      if( pathorfiledata.Length > 0 ) {
        attachment = new Attachment();
        attachment.SetODataType( "#microsoft.graph.fileAttachment" );
        attachment.SetName( name );
        attachment.SetLocalFile( pathorfiledata );

        fileHandler = new FileHandle( pathorfiledata );
        fileSize = fileHandler.GetLength();
        // The values passed to s mark which source supplied the size: 1 for the attachment's own
        // source, 2 for a file and 3 for in-memory data.
        attachment.SetSourceKind( 2 );
      } else {
        // With no path or data, the first selected item is the attachment to send, and it must
        // exist.
        if( outgoingAttachments.Count == 0 )
          throw new AsyncMailException( 1301 , "Error: The local file and attachment is null." );

        attachment = Attachment.From( outgoingAttachments[ 0 ] );
        Exception sizeError = null;
        // A failure while reading this size is kept, leaving fileSize at zero so the next sources
        // are tried in order; it is reported only if none of them gives a size.
        if( attachment.GetStream() != null ) {
          try {
            fileSize = attachment.GetStream().GetLength();
            attachment.SetSourceKind( 1 );
          } catch( Exception ex ) {
            sizeError = ex;
          }
        }
        // Falls back to the file named by the attachment only when the first source gave no size,
        // including when reading it threw and fileSize stayed zero.
        if( ( fileSize == 0L ) && ( attachment.GetLocalFile().Length > 0 ) ) {
          fileHandler = new FileHandle( attachment.GetLocalFile() );
          // A file that fails this check is dropped instead of rejected, so the in-memory data
          // below can still supply the content.
          if( !fileHandler.Exists() )
            fileHandler = null;
          else {
            fileSize = fileHandler.GetLength();
            attachment.SetSourceKind( 2 );
          }
        }
        // In-memory data is the last resort, used only when neither the attachment's own source
        // nor a readable file gave a non-zero size.
        if( ( fileSize == 0L ) && ( attachment.GetContentBytes() != null ) && ( attachment.GetContentBytes().Length != 0 ) ) {
          fileSize = attachment.GetContentBytes().Length;
          attachment.SetSourceKind( 3 );
        }
        if( ( fileSize == 0L ) && ( sizeError != null ) )
          throw new AsyncMailException( sizeError );
      }

      // Only the path-argument branch can reach here with a handler that fails this check; the
      // fallback branch already cleared it.
      if( ( fileHandler != null ) && !fileHandler.Exists() )
        throw new AsyncMailException( 1301 , "Error: The input file does not exist." );
      // 157286400 bytes is 150 * 1024 * 1024, the 150M named in the message. The check runs before
      // the cast below, so a size that passed always fits in an int.
      if( fileSize > 157286400L )
        throw new AsyncMailException( 1301 , "Error: The input file is too large, the max file size is 150M." );

      // Safe from overflow only because the 150M limit was enforced just above.
      attachment.SetSize( ( int )fileSize );
      attachment.ResolveContentType( attachment.GetLocalFile() );

      // Content larger than attachmentSimpleUploadLimit takes the chunked path; anything up to and including it
      // is sent as one request.
      if( fileSize > attachmentSimpleUploadLimit )
        await UploadLargeAttachmentAsync( messageid , attachment );
      else {
        BuildRequestUrl( 14 , messageid );
        await ExecuteRequestAsync( 14 , attachment );
      }
    }

    /// <summary>
    /// Upload a local message to be sent as an attachment.
    /// </summary>
    /// <param name="messageid">Message ID</param>
    /// <param name="messageid2">Related message ID</param>
    /// <param name="name">Message name</param>
    public async Task AddItemAttachment(string messageid,string messageid2,string name) {
      if( MailUtils.IsNullOrEmpty( messageid ) )
        throw new AsyncMailException( 1301 , "Error: The message id cannot be null." );

      // A related message id is optional. When it is given, it is checked first, and operation 13
      // runs on it as well when includeNestedItemAttachments is set after that check.
      if( !MailUtils.IsNullOrEmpty( messageid2 ) ) {
        BuildRequestUrl( 7 , messageid2 );
        await ExecuteRequestAsync( 7 );

        // This depends on state set by the awaited call above, so the two calls must stay in this
        // order.
        if( includeNestedItemAttachments ) {
          BuildRequestUrl( 13 , messageid2 , select );
          await ExecuteRequestAsync( 13 );
        }
      }

      Attachment attachment = new Attachment();
      attachment.SetODataType( "#microsoft.graph.itemAttachment" );
      attachment.SetItemMessageId( messageid2 );
      attachment.SetItemJson( name );
      BuildRequestUrl( 14 , messageid );
      await ExecuteRequestAsync( 14 , attachment );
    }

    /// <summary>
    /// Fetch a message attachment.
    /// </summary>
    /// <param name="messageid">Message ID</param>
    /// <param name="attachmentid">Attachment ID</param>
    public async Task FetchAttachment(string messageid,string attachmentid) {
      if( MailUtils.IsNullOrEmpty( messageid ) )
        throw new AsyncMailException( 1301 , "Error: The message id cannot be null." );
      if( MailUtils.IsNullOrEmpty( attachmentid ) )
        throw new AsyncMailException( 1301 , "Error: The attachment id cannot be null." );

      BuildRequestUrl( 15 , messageid , attachmentid );

      await ExecuteRequestAsync( 15 );
    }

    /// <summary>
    /// Delete a message attachment.
    /// </summary>
    /// <param name="messageid">Message ID</param>
    /// <param name="attachmentid">Attachment ID</param>
    public async Task DeleteAttachment(string messageid,string attachmentid) {
      if( MailUtils.IsNullOrEmpty( messageid ) )
        throw new AsyncMailException( 1301 , "Error: The message id cannot be null." );
      if( MailUtils.IsNullOrEmpty( attachmentid ) )
        throw new AsyncMailException( 1301 , "Error: The attachment id cannot be null." );

      BuildRequestUrl( 16 , messageid , attachmentid );

      await ExecuteRequestAsync( 16 , attachmentid );
    }

    /// <summary>
    /// List the categories of the mailbox.
    /// </summary>
    public async Task ListCategories() {
      BuildRequestUrl( 17 );

      await ExecuteRequestAsync( 17 );
    }

    /// <summary>
    /// Create a category based on a display name.
    /// </summary>
    /// <param name="displayname">Display name</param>
    /// <param name="color">Color of category</param>
    public async Task CreateCategory(string displayname,string color) {
      if( MailUtils.IsNullOrEmpty( displayname ) )
        throw new AsyncMailException( 1301 , "Error: The display name cannot be null." );
      if( MailUtils.IsNullOrEmpty( color ) )
        throw new AsyncMailException( 1301 , "Error: The color cannot be null." );

      BuildRequestUrl( 18 );

      await ExecuteRequestAsync( 18 , displayname , color );
    }

    /// <summary>
    /// Get a category.
    /// </summary>
    /// <param name="categoryid">Category ID</param>
    public async Task GetCategory(string categoryid) {
      // This check and the one in DeleteCategory use the constructor without the 1301 code that the
      // other checks pass.
      if( MailUtils.IsNullOrEmpty( categoryid ) )
        throw new AsyncMailException( "Error: The category id cannot be null." );

      BuildRequestUrl( 19 , categoryid );

      await ExecuteRequestAsync( 19 );
    }

    /// <summary>
    /// Update a category.
    /// </summary>
    /// <param name="categoryid">Category ID</param>
    /// <param name="color">Color of category</param>
    public async Task UpdateCategory(string categoryid,string color) {
      if( MailUtils.IsNullOrEmpty( categoryid ) )
        throw new AsyncMailException( 1301 , "Error: The category id cannot be null." );
      if( MailUtils.IsNullOrEmpty( color ) )
        throw new AsyncMailException( 1301 , "Error: The color cannot be null." );

      BuildRequestUrl( 20 , categoryid );

      await ExecuteRequestAsync( 20 , color );
    }

    /// <summary>
    /// Delete a category.
    /// </summary>
    /// <param name="categoryid">Category ID</param>
    public async Task DeleteCategory(string categoryid) {
      if( MailUtils.IsNullOrEmpty( categoryid ) )
        throw new AsyncMailException( "Error: The category id cannot be null." );

      BuildRequestUrl( 21 , categoryid );

      await ExecuteRequestAsync( 21 , categoryid );
    }

    public async Task ListFolders(string folderid) {
      // An empty folder id picks operation 22 and any other id picks 23, so an empty id is allowed
      // and is still passed to the URL builder.
      int operation = MailUtils.IsNullOrEmpty( folderid ) ? 22 : 23;
      BuildRequestUrl( operation , folderid );

      await ExecuteRequestAsync( operation );
    }

    /// <summary>
    /// List the changes in a folder, or in the folder tree when no id is given.
    /// </summary>
    /// <param name="messageid">Folder ID</param>
    /// <param name="position">Maximum page size</param>
    public async Task ListChanges(string messageid,int position) {
      // An empty message id picks operation 24 and any other id picks 2, so an empty id is not
      // rejected here.
      int operation = MailUtils.IsNullOrEmpty( messageid ) ? 24 : 2;
      BuildRequestUrl( operation , messageid , select );
      await ExecuteRequestAsync( operation , position );
    }

    /// <summary>
    /// Create a folder as an immediate child of a folder.
    /// </summary>
    /// <param name="foldername">Folder name</param>
    /// <param name="parentfolderid">Folder ID of parent folder.</param>
    public async Task CreateFolder(string foldername,string parentfolderid) {
      if( MailUtils.IsNullOrEmpty( foldername ) )
        throw new AsyncMailException( 1301 , "Error: The folder name cannot be null." );

      // Without a parent folder id the folder is created through operation 25; with one it is
      // created under that parent through 26.
      int operation = MailUtils.IsNullOrEmpty( parentfolderid ) ? 25 : 26;
      BuildRequestUrl( operation , parentfolderid );

      await ExecuteRequestAsync( operation , foldername );
    }

    /// <summary>
    /// Get a mail folder.
    /// </summary>
    /// <param name="folderid">Mail folder ID</param>
    public async Task GetFolder(string folderid) {
      if( MailUtils.IsNullOrEmpty( folderid ) )
        throw new AsyncMailException( 1301 , "Error: The folder id cannot be null." );

      BuildRequestUrl( 27 , folderid );

      await ExecuteRequestAsync( 27 );
    }

    /// <summary>
    /// Delete a mail folder.
    /// </summary>
    /// <param name="folderid">Mail folder ID</param>
    public async Task DeleteFolder(string folderid) {
      if( MailUtils.IsNullOrEmpty( folderid ) )
        throw new AsyncMailException( 1301 , "Error: The folder id cannot be null." );

      BuildRequestUrl( 29 , folderid );

      await ExecuteRequestAsync( 29 , folderid );
    }

    /// <summary>
    /// Copy a mail folder.
    /// </summary>
    /// <param name="folderid">Mail folder ID</param>
    /// <param name="destfolderid">The destination folder ID</param>
    public async Task CopyFolder(string folderid,string destfolderid) {
      if( MailUtils.IsNullOrEmpty( folderid ) )
        throw new AsyncMailException( 1301 , "Error: The folder id cannot be null." );

      // An empty destination is replaced with the root folder name rather than rejected, and a log
      // entry records the substitution.
      if( MailUtils.IsNullOrEmpty( destfolderid ) ) {
        LogWarning( "Dest Folder ID is null, use 'msgfolderroot' instead." );
        destfolderid = "msgfolderroot";
      }

      BuildRequestUrl( 30 , folderid );

      await ExecuteRequestAsync( 30 , destfolderid );
    }

    /// <summary>
    /// Move a mail folder.
    /// </summary>
    /// <param name="folderid">Mail folder ID</param>
    /// <param name="name">The destination folder ID</param>
    public async Task MoveFolder(string folderid,string name) {
      if( MailUtils.IsNullOrEmpty( folderid ) )
        throw new AsyncMailException( 1301 , "Error: The folder id cannot be null." );
      if( MailUtils.IsNullOrEmpty( name ) )
        throw new AsyncMailException( 1301 , "Error: The name cannot be null." );

      BuildRequestUrl( 31 , folderid );

      await ExecuteRequestAsync( 31 , name );
    }
  }
}
