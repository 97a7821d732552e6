/*
 * Exposes a mail component's state and events as a designer-friendly .NET component, with most
 * properties forwarding to one backing object, obj, which holds the real values. Transfer progress
 * reaches user handlers through FireTransfer, which either calls the handler directly or posts it
 * to the SynchronizationContext held in invoker and blocks until it has run. Property accessors
 * wrap obj's getters and setters, turn its AsyncMailException into CloudMailOffice365Exception,
 * and wrap returned core objects such as certificates, proxy and firewall settings in public
 * types. The ShouldSerialize methods tell the component model's serializer which of those
 * properties to write out. The task-returning methods at the end add CancellationToken.None to
 * overloads that take a token.
 */
using System;
using System.ComponentModel;
using GraphMail;
using nsoftware.CloudMail;
using ComponentModel = System.ComponentModel;

namespace nsoftware.@async.CloudMail {
  public partial class Office365 : System.ComponentModel.Component, IMailClient, IConfigurable {
        /// <summary>
        /// Raises the Transfer event with the transfer direction, byte count, percentage and raw
        /// text chunk. It builds the event arguments only when a handler is attached. An exception
        /// from the handler is wrapped, reported through the Error event and then passed to
        /// obj.ReportHandlerError instead of being rethrown here.
        /// </summary>
        [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
          // With no Transfer handler attached, the method returns at once and does no work.
          if (onTransfer != null) {
            Office365TransferEventArgs e = new Office365TransferEventArgs();
            // The charset is read from obj at the moment the event fires and travels with the raw
            // bytes in _TextB, so the arguments carry the setting in force for this call.
            e.Charset = ((ICharsetProvider)obj).GetCharset();
            e._Direction = direction;
            e._BytesTransferred = bytesTransferred;
            e._PercentDone = percentDone;
            e._TextB = text;

            try {
              // The handler is marshalled only when an invoker is set and the current thread is
              // not already running under that same context. On the invoker's own context, or with
              // no invoker, the handler is called directly instead of being posted and waited on.
              if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                InvokeEvent(onTransfer, e);
              }
              else {
                // Direct path: the handler runs synchronously on the thread that fired the event,
                // and any exception it throws lands in the catch below.
                onTransfer(this, e);
              }
            }
            catch (Exception ex) {
              // The wrapper keeps the handler's exception, uses a code of -1 and prefixes the
              // message with the event name, so the Error event can show which handler failed.
              AsyncMailException ce = new AsyncMailException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
              // The Error event is raised before obj is told. An exception thrown by an Error
              // handler is not caught in ReportEventError, so it would leave this catch block
              // before obj.ReportHandlerError runs.
              ReportEventError(ce);
              obj.ReportHandlerError(ce);
            }
          }
        }

        /// <summary>
        /// Turns a wrapped handler failure into an Error event that carries its code and
        /// description. Unlike FireTransfer, it calls the Error handler directly on the current
        /// thread and never goes through invoker. It does nothing when no Error handler is
        /// attached.
        /// </summary>
        private void ReportEventError(AsyncMailException ce) {
          if (onError != null) {
            Office365ErrorEventArgs e = new Office365ErrorEventArgs();
            e._ErrorCode = ce.GetCode();
            e._Description = ce.GetDescription();

            // There is no try block around this call, so an exception from the Error handler
            // passes out to whoever called this method.
            onError(this, e);
          }
        }

        /// <summary>
        /// If set to a valid Control, all event calls are synchronized through it.
        /// </summary>
        [ComponentModel.Browsable(true), ComponentModel.DefaultValue(null), ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
        public System.Threading.SynchronizationContext InvokeThrough {
          get {
            return invoker;
          }
          // Setting null turns marshalling off: FireTransfer then calls handlers on whichever
          // thread raised them. The value is read each time an event fires, so a change applies to
          // the next event.
          set {
            invoker = value;
          }
        }

        /// <summary>
        /// Runs a handler on the invoker context and blocks the calling thread until it has
        /// finished. The delegate is posted with Post, and completion is tracked by the captured
        /// finished flag. The post and the wait both happen while the lock on syncObj is held.
        /// </summary>
        private void InvokeEvent(System.Delegate onEventDelegate, System.Object onEventArgs) {
          lock (syncObj) {
            bool finished = false;
            // The callback's own obj parameter is unused. The handler's sender and arguments come
            // from the enclosing method's captured values, and null is passed as the post state.
            invoker.Post(delegate(System.Object obj) {
              try {
                // DynamicInvoke resolves the delegate at run time, so this one helper can serve
                // any event delegate. The argument array matches the (sender, args) shape of the
                // handlers.
                onEventDelegate.DynamicInvoke(new System.Object[]{this, onEventArgs});
              } finally {
                // Set in finally so the wait loop below ends whether the handler returns normally
                // or throws.
                finished = true;
              }
            }, null);
            // Re-checks the flag after each MessageWaiter.Wait call on syncObj, so this method
            // returns only after the posted handler has run to the end.
            while(!finished) { MessageWaiter.Wait(syncObj, 10); }
          }
        }

        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.Browsable(false), ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public System.Object SyncRoot {
          // The sync root lives in obj, not in this wrapper. Unlike the properties below, these
          // accessors do no exception translation.
          get {
		  	return obj.GetSyncRoot();
		  }
          set {
		  	obj.SetSyncRoot(value);
		  }
		}

        /// <summary>
        /// Collection of attachments listed by the server.
        /// </summary>
        [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content), ComponentModel.Browsable(false), ComponentModel.Category("Office365"), ComponentModel.Description("Collection of attachments listed by the server.")]
        public OLAttachmentList Attachments {
          get {
            // Every accessor below turns AsyncMailException into CloudMailOffice365Exception, so
            // callers only ever see the public exception type. Other exception types pass through
            // unchanged.
            try {
              // Each read builds a new OLAttachmentList around what obj returns, with false as the
              // second argument. Two reads therefore give two distinct wrapper objects.
              return new OLAttachmentList(obj.GetAttachments(), false);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// An OAuth Authorization String.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("An OAuth Authorization String.")]
        public string Authorization {
          get {
            try {
              // Returned as obj holds it. The wrapper adds no checks of its own, so empty or null
              // values are handled by obj.
              return obj.GetAuthorization();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetAuthorization(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Collection of attachments listed by the server.
        /// </summary>
        [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content), ComponentModel.Browsable(false), ComponentModel.Category("Office365"), ComponentModel.Description("Collection of attachments listed by the server.")]
        public OLCategoryList Categories {
          get {
            try {
              // As with Attachments, a new OLCategoryList is built on every read over obj's
              // current categories, with false as the second argument.
              return new OLCategoryList(obj.GetCategories(), false);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// The page marker for listing changed messages.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("The page marker for listing changed messages.")]
        public string ChangeMarker {
          get {
            try {
              // Backed by obj's delta link. NextChangeMarker uses a separate getter and setter
              // pair, so the two markers can hold different values at the same time.
              return obj.GetDeltaLink();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetDeltaLink(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// A set of properties related to firewall access.
        /// </summary>
        [ComponentModel.Browsable(true), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content), ComponentModel.Category("Office365"), ComponentModel.Description("A set of properties related to firewall access.")]
        public Firewall Firewall {
          get {
            try {
              // A null core firewall gives null rather than an empty Firewall wrapper, so callers
              // must check for null before reading its settings.
              FirewallCore r = obj.GetFirewall();
              return r == null ? null : new Firewall(r);
            }
            catch(AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              // Unwrap hands obj the core settings behind the public wrapper. Assigning null
              // passes null down unchanged.
              obj.SetFirewall(value == null ? null : value.Unwrap());
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Returns true if the object has been set to a non-default value.
        /// </summary>
        [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
        private bool ShouldSerializeFirewall() {
          // Reads through the public getter, so a null from obj makes the designer skip Firewall,
          // while any non-null settings object is written out. An AsyncMailException raised here
          // surfaces as CloudMailOffice365Exception.
          return this.Firewall != null;
        }

        /// <summary>
        /// Collection of folders listed by the server.
        /// </summary>
        [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content), ComponentModel.Browsable(false), ComponentModel.Category("Office365"), ComponentModel.Description("Collection of folders listed by the server.")]
        public OLFolderList Folders {
          get {
            try {
              // A new OLFolderList is built on each read over obj's current folder list.
              return new OLFolderList(obj.GetFolders(), false);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// The page marker for listing folders.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("The page marker for listing folders.")]
        public string ListFoldersMarker {
          get {
            try {
              // Backed by obj's folders next link, which is separate from the message link behind
              // ListMessagesMarker, so folder and message paging keep their own positions.
              return obj.GetFoldersNextLink();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetFoldersNextLink(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// The page marker for listing messages.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("The page marker for listing messages.")]
        public string ListMessagesMarker {
          get {
            try {
              // Backed by obj's messages next link, which is separate from ListFoldersMarker's
              // link, so the two kinds of listing can be paged independently.
              return obj.GetMessagesNextLink();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetMessagesNextLink(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Provides the raw message content.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.ReadOnly(true), ComponentModel.Category("Office365"), ComponentModel.Description("Provides the raw message content.")]
        public byte[] MessageB {
          get {
            try {
              // Raw bytes from obj with no decoding. Message reads the same content and decodes it
              // into a string.
              return obj.GetMessageContent();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Provides the raw message content.
        /// </summary>
        [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.Browsable(false), ComponentModel.DefaultValue(""), ComponentModel.Description("Provides the raw message content."), ComponentModel.Category("Office365")]
        public string Message {
          get {
            try {
              // Decodes on every read using the charset obj reports at that moment, so changing
              // the charset changes the string returned for the same bytes. Like MessageB, this
              // property has no setter.
              return TextCodec.Decode(obj.GetMessageContent(), ((ICharsetProvider)obj).GetCharset());
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// A collection of attachments to add to a message.
        /// </summary>
        [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content), ComponentModel.Browsable(false), ComponentModel.Category("Office365"), ComponentModel.Description("A collection of attachments to add to a message.")]
        public OLAttachmentList MessageAttachments {
          get {
            try {
              // Comes from obj's outgoing attachment getter, which is a different getter from the
              // one behind the server-listed Attachments. A new wrapper is built on each read.
              return new OLAttachmentList(obj.GetOutgoingAttachments(), false);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// A comma separated list of recipients for blind carbon copies for a message.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("A comma separated list of recipients for blind carbon copies for a message.")]
        public string MessageBcc {
          get {
            try {
              // The comma separated string is passed to and from obj as is. Any splitting or
              // checking of addresses happens in obj, if anywhere.
              return obj.GetBccRecipients();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetBccRecipients(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// The body content for a message.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("The body content for a message.")]
        public string MessageBodyContent {
          get {
            try {
              // Stored as a plain string through obj. This wrapper does not check it against
              // MessageBodyContentType.
              return obj.GetBodyContent();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetBodyContent(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// The body content type for a message.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("The body content type for a message.")]
        public string MessageBodyContentType {
          get {
            try {
              // A free-form string at this level. Any allowed values are enforced by obj, if
              // anywhere.
              return obj.GetBodyContentType();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetBodyContentType(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// A comma separated list of recipients for carbon copies for a message.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("A comma separated list of recipients for carbon copies for a message.")]
        public string MessageCc {
          get {
            try {
              // Same handling as MessageBcc: one comma separated string, passed through unchanged.
              return obj.GetCcRecipients();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetCcRecipients(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Whether or not a message will request a Delivery Receipt.
        /// </summary>
        [ComponentModel.Browsable(true), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible), ComponentModel.DefaultValue(false), ComponentModel.Category("Office365"), ComponentModel.Description("Whether or not a message will request a Delivery Receipt.")]
        public bool MessageDeliveryReceipt {
          get {
            try {
              // DefaultValue(false) means the designer writes this property only when it is true.
              return obj.IsDeliveryReceiptRequested();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetDeliveryReceiptRequested(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// The author of a message.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("The author of a message.")]
        public string MessageFrom {
          get {
            try {
              // Passed to and from obj unchanged, with only exception translation added.
              return obj.GetFromAddress();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetFromAddress(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// The importance of a message.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("The importance of a message.")]
        public string MessageImportance {
          get {
            try {
              // A string rather than an enum here, so any value reaches obj. Rejection, if any,
              // comes back as CloudMailOffice365Exception.
              return obj.GetImportance();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetImportance(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Collection of information about retrieved messages.
        /// </summary>
        [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content), ComponentModel.Browsable(false), ComponentModel.Category("Office365"), ComponentModel.Description("Collection of information about retrieved messages.")]
        public OLMessageInfoList MessageInfo {
          get {
            try {
              // Wraps obj's retrieved message list in a new OLMessageInfoList on each read.
              return new OLMessageInfoList(obj.GetMessages(), false);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// The additional message headers for a message.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("The additional message headers for a message.")]
        public string MessageOtherHeaders {
          get {
            try {
              // Maps to obj's internet message headers, stored as a single string.
              return obj.GetInternetMessageHeaders();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetInternetMessageHeaders(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Whether or not a message will request a Read Receipt.
        /// </summary>
        [ComponentModel.Browsable(true), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible), ComponentModel.DefaultValue(false), ComponentModel.Category("Office365"), ComponentModel.Description("Whether or not a message will request a Read Receipt.")]
        public bool MessageReadReceipt {
          get {
            try {
              // Like MessageDeliveryReceipt, this defaults to false and is written by the designer
              // only when true.
              return obj.IsReadReceiptRequested();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetReadReceiptRequested(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// A mail address to reply to.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("A mail address to reply to.")]
        public string MessageReplyTo {
          get {
            try {
              // The doc names a single address, but the value goes through obj's reply-to
              // recipients getter and setter unchanged.
              return obj.GetReplyToRecipients();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetReplyToRecipients(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// The subject of a message.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("The subject of a message.")]
        public string MessageSubject {
          get {
            try {
              // Passed to and from obj unchanged.
              return obj.GetSubject();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetSubject(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// A comma separated list of recipients for a message.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("A comma separated list of recipients for a message.")]
        public string MessageTo {
          get {
            try {
              // The main recipient list, using the same comma separated form as MessageCc and
              // MessageBcc.
              return obj.GetToRecipients();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetToRecipients(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// A marker indicating which page of changes to return in the future.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("A marker indicating which page of changes to return in the future.")]
        public string NextChangeMarker {
          get {
            try {
              // Backed by obj's delta next link, separate from the delta link behind ChangeMarker.
              return obj.GetDeltaNextLink();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetDeltaNextLink(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// This property holds the OAuth Settings.
        /// </summary>
        [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.Browsable(false), ComponentModel.ReadOnly(true), ComponentModel.Category("Office365"), ComponentModel.Description("This property holds the OAuth Settings.")]
        public OAuthSettings OAuth {
          get {
            try {
              // Null from obj gives null. There is no setter, so the only access is through the
              // object returned here.
              OAuthConfig r = obj.GetOAuthState();
              return r == null ? null : new OAuthSettings(r);
            }
            catch(AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Returns true if the object has been set to a non-default value.
        /// </summary>
        [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
        private bool ShouldSerializeOAuth() {
          // Always returns false, so the designer never writes OAuth, in line with its hidden,
          // read-only attributes.
          return false;
        }
        /// <summary>
        /// This property includes a set of properties related to proxy access.
        /// </summary>
        [ComponentModel.Browsable(true), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content), ComponentModel.Category("Office365"), ComponentModel.Description("This property includes a set of properties related to proxy access.")]
        public Proxy Proxy {
          get {
            try {
              // Same null handling as Firewall: null from obj gives null, and any non-null core
              // object is wrapped in a new Proxy on each read.
              ProxySettings r = obj.GetProxy();
              return r == null ? null : new Proxy(r);
            }
            catch(AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              // Unwrap passes the core proxy settings to obj. Assigning null passes null down.
              obj.SetProxy(value == null ? null : value.Unwrap());
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Returns true if the object has been set to a non-default value.
        /// </summary>
        [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy() {
          // Uses the getter, so the designer writes Proxy whenever obj holds a non-null setting.
          return this.Proxy != null;
        }

        /// <summary>
        /// The parts of a message that should be retrieved.
        /// </summary>
        [ComponentModel.Browsable(false), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden), ComponentModel.DefaultValue(""), ComponentModel.Category("Office365"), ComponentModel.Description("The parts of a message that should be retrieved.")]
        public string Select {
          get {
            try {
              // A plain string naming the message parts to retrieve, passed through without checks
              // here.
              return obj.GetSelect();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetSelect(value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
        /// </summary>
        [ComponentModel.Browsable(true), ComponentModel.Editor("nsoftware.async.CloudMail.CertificateUITypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content), ComponentModel.Category("Office365"), ComponentModel.Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
        public Certificate SSLAcceptServerCert {
          get {
            try {
              // Read through obj's ISslConfig interface. Null means obj holds no certificate and
              // gives null rather than an empty Certificate.
              CertificateHandle r = ((ISslConfig)obj).GetSslAcceptServerCert();
              return r == null ? null : new Certificate(r);
            }
            catch(AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              // Unwrap hands obj the certificate handle behind the public wrapper. Assigning null
              // passes null.
              obj.SetSslAcceptServerCert(value == null ? null : value.Unwrap());
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Returns true if the object has been set to a non-default value.
        /// </summary>
        [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLAcceptServerCert() {
          // Calls the getter, so a stored certificate is always serialized and a null one is
          // skipped.
          return SSLAcceptServerCert != null;
        }

        /// <summary>
        /// The certificate to be used during SSL negotiation.
        /// </summary>
        [ComponentModel.Browsable(true), ComponentModel.Editor("nsoftware.async.CloudMail.CertificateUITypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content), ComponentModel.Category("Office365"), ComponentModel.Description("The certificate to be used during SSL negotiation.")]
        public Certificate SSLCert {
          get {
            try {
              // Same pattern as SSLAcceptServerCert: the handle is read through ISslConfig and
              // wrapped in a new Certificate, or null is returned.
              CertificateHandle r = ((ISslConfig)obj).GetSslCert();
              return r == null ? null : new Certificate(r);
            }
            catch(AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              // Assigning null passes null to obj. Otherwise the unwrapped certificate handle is
              // stored.
              obj.SetSslCert(value == null ? null : value.Unwrap());
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Returns true if the object has been set to a non-default value.
        /// </summary>
        [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert() {
          // True whenever obj reports a certificate, so the designer writes it.
          return SSLCert != null;
        }

        /// <summary>
        /// This specifies the SSL/TLS implementation to use.
        /// </summary>
        [ComponentModel.Browsable(true), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible), ComponentModel.DefaultValue(Office365SSLProviders.sslpAutomatic), ComponentModel.Category("Office365"), ComponentModel.Description("This specifies the SSL/TLS implementation to use.")]
        public Office365SSLProviders SSLProvider {
          get {
            try {
              // The int from obj is cast straight to Office365SSLProviders. C# enum casts do not
              // check range, so a number with no named member comes back as that raw number. The
              // setter sends the enum's underlying int.
              return (Office365SSLProviders)((ISslConfig)obj).GetSslProvider();
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
          set {
            try {
              obj.SetSslProvider((int) value);
            } catch (AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// The server certificate for the last established connection.
        /// </summary>
        [ComponentModel.Browsable(true), ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content), ComponentModel.ReadOnly(true), ComponentModel.Category("Office365"), ComponentModel.Description("The server certificate for the last established connection.")]
        public Certificate SSLServerCert {
          get {
            try {
              // Read-only. Null from obj gives null, and otherwise a new Certificate wraps the
              // handle on each read.
              CertificateHandle r = ((ISslConfig)obj).GetSslServerCert();
              return r == null ? null : new Certificate(r);
            }
            catch(AsyncMailException ex) { throw new CloudMailOffice365Exception(ex); }
          }
        }

        /// <summary>
        /// Returns true if the object has been set to a non-default value.
        /// </summary>
        [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLServerCert() {
          // Always returns false. The value reflects a connection rather than a setting, so the
          // designer never writes it.
          return false;
        }
        /// <summary>
        /// These overloads pass CancellationToken.None to the token-taking versions, so calls made
        /// through them cannot be cancelled. Config returns that overload's task as is, along with
        /// its string result.
        /// </summary>
        public System.Threading.Tasks.Task<string> Config(string configurationString) { return Config(configurationString, System.Threading.CancellationToken.None); }
        /// <summary>
        /// Copies a Message.
        /// </summary>
        public System.Threading.Tasks.Task Copy(string id, string destinationId) { return Copy(id, destinationId, System.Threading.CancellationToken.None); }
        /// <summary>
        /// Copies a folder.
        /// </summary>
        public System.Threading.Tasks.Task CopyFolder(string id, string destFolderID) { return CopyFolder(id, destFolderID, System.Threading.CancellationToken.None); }
        /// <summary>
        /// Creates a new category with the provided properties.
        /// </summary>
        public System.Threading.Tasks.Task CreateCategory(string displayName, string color) { return CreateCategory(displayName, color, System.Threading.CancellationToken.None); }
        /// <summary>
        /// draftType is an int passed through unchanged. Any range rules are enforced by the
        /// engine, if anywhere.
        /// </summary>
        public System.Threading.Tasks.Task CreateDraft(int draftType, string id) { return CreateDraft(draftType, id, System.Threading.CancellationToken.None); }
  }
}
