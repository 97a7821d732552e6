#region Using Directives

using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.CloudMail;

using System.IO; // for Stream

#endregion

namespace nsoftware.@async.CloudMail {

    public partial class Office365 : Component, GraphMail.IMailClient, GraphMail.IConfigurable {
      /// <summary>
      ///   Sets the contents of an attachment with data sent from a stream.
      /// </summary>
      /// <param name="index">
      ///   The zero-based index of the attachment to create.
      /// </param>
      /// <param name="inputStream">
      ///   A stream from which to read the attachment data.
      /// </param>
      /// <returns>The task object representing the asynchronous operation.</returns>
      /// <remarks>
      ///   This method sets the contents of an attachment with data sent from the
      ///   <b>inputStream</b>.
      /// </remarks>
      public async Task SetAttachmentInStream( int index, Stream inputStream, CancellationToken cancellationToken ) {
        // Runs before any await, so a failing check throws before the guard is taken and before
        // the token is set.
        RTKCheck();
        // The guard makes calls to this method wait for one another. It is taken only while the
        // component is not disposed, and the finally block releases it under the same check.
        if (!disposed)
          await SetAttachmentInStreamGuard.WaitAsync(cancellationToken);
        try {
          // The token is stored on the shared object rather than passed to the call, so it must be
          // set before the call and reset afterwards.
          obj.SetCancellationToken(cancellationToken);
          await obj.SetAttachmentInStream(index, GraphMail.AsyncAttachmentStream.From(inputStream));
        }
        catch (GraphMail.AsyncMailException ex) {
          // Called before wrapping, so any exception it throws replaces the wrapped one.
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Resets the stored token even when the call fails. This keeps a finished call's token
          // from being seen by the next call on the shared object.
          obj.SetCancellationToken(CancellationToken.None);
          if (!disposed)
            SetAttachmentInStreamGuard.Release();
        }
      }

      /// <summary>
      ///   Updates the properties of an email message.
      /// </summary>
      /// <param name="id"> The message's resource ID. </param>
      /// <returns>The task object representing the asynchronous operation.</returns>
      /// <remarks>
      ///   This method updates the properties of an email message.
      /// </remarks>
      public async Task Update( string id, CancellationToken cancellationToken ) {
        // Same pattern as SetAttachmentInStream, with its own guard, so an update does not
        // wait on attachment or category calls.
        RTKCheck();
        if (!disposed)
          await UpdateGuard.WaitAsync(cancellationToken);
        try {
          // The token must be in place before the call starts and is cleared in the finally block.
          obj.SetCancellationToken(cancellationToken);
          await obj.Update(id);
        }
        catch (GraphMail.AsyncMailException ex) {
          // Called before wrapping, so any exception it throws replaces the wrapped one.
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Always reset, so a later call does not run with this call's token.
          obj.SetCancellationToken(CancellationToken.None);
          if (!disposed)
            UpdateGuard.Release();
        }
      }

      /// <summary>
      ///   Updates an existing message category.
      /// </summary>
      /// <param name="id">
      ///   The message category's resource ID.
      /// </param>
      /// <param name="color">
      ///   Color of category.
      /// </param>
      /// <returns>The task object representing the asynchronous operation.</returns>
      /// <remarks>
      ///  Updates an existing message category.
      /// </remarks>
      public async Task UpdateCategory( string id, string color, CancellationToken cancellationToken ) {
        // Same pattern again, with a guard of its own for category updates.
        RTKCheck();
        if (!disposed)
          await UpdateCategoryGuard.WaitAsync(cancellationToken);
        try {
          // The token must be in place before the call starts and is cleared in the finally block.
          obj.SetCancellationToken(cancellationToken);
          await obj.UpdateCategory(id, color);
        }
        catch (GraphMail.AsyncMailException ex) {
          // Called before wrapping, so any exception it throws replaces the wrapped one.
          CheckCancelException(ex);
          throw new CloudMailOffice365Exception(ex);
        }
        finally {
          // Always reset, so a later call does not run with this call's token.
          obj.SetCancellationToken(CancellationToken.None);
          if (!disposed)
            UpdateCategoryGuard.Release();
        }
      }
    }

    /// <summary>
    /// Licence provider for Office365. At run time it reads a key saved in the licence context.
    /// Otherwise it obtains a key and saves it into the context.
    /// </summary>
    sealed class Office365ExtraValues : LicenseProvider {
      public override System.ComponentModel.License GetLicense( System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions ) {
        GraphMail.LicenseBlob license = null;
        // With no context there is nothing to read or save, so no licence is returned.
        if (context == null) return null;
        if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
          string savedKey = null;
          // A SecurityException here is ignored, so a caller without permission is handled the
          // same as one with no saved key.
          try {
            savedKey = context.GetSavedLicenseKey(type, null);
          }
          catch (System.Security.SecurityException) { }
          if (savedKey != null) {
            // The key is encoded with the system default encoding, and a trailing NUL is added
            // before the bytes are handed over.
            license = new GraphMail.LicenseBlob(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
            // The cast assumes the licensed instance is an Office365. Any other instance throws
            // InvalidCastException.
            Office365 component = (Office365) instance;
            component.RuntimeLicense = savedKey;
          }

          // A saved run-time key ends the lookup. Without one, control falls through to the key
          // lookup below.
          if (license != null) return license;
        }

        if (license == null) {
          string key = null;
          int keyState = 0;

          try {
            // Any exception from the lookup is swallowed, leaving key null, so nothing is saved.
            key = GraphMail.LicenseKeyProvider.g(71, type, ref keyState);
          }
          catch (Exception) { }
          // Saving the key into the context stores it for later run-time reads through
          // GetSavedLicenseKey.
          if (key != null) context.SetSavedLicenseKey(type, key);
        }


        // Reached whenever no saved run-time key was found. It returns a blob built from null
        // rather than null.
        return new GraphMail.LicenseBlob(null);
      }
    }
    #region Attachment and Firewall Types

    /// <summary>
    ///   File attachment information
    /// </summary>
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class FileAttachment : ICloneable, IDisposable, GraphMail.IDescriptiveProps {
      /// <summary>
      /// Every property goes through this object. Dispose sets it to null.
      /// </summary>
      private GraphMail.AttachmentCore obj = null;

      /// <summary>
      ///   A convenience constructor that creates a new FileAttachment instance
      ///   using no file contents or stream.
      /// </summary>
      /// <remarks>
      ///   A convenience constructor that creates a new FileAttachment instance
      ///   using no file contents or stream.
      /// </remarks>
      public FileAttachment() {
        obj = new GraphMail.AttachmentCore();
      }


      /// <summary>
      ///   Create a FileAttachment and set it to data in a local file.
      /// </summary>
      /// <param name="file">
      ///   Name of local file
      /// </param>
      public FileAttachment(string file) {
        obj = new GraphMail.AttachmentCore(file);
      }


      /// <summary>
      ///   Create a FileAttachment with properties
      /// </summary>
      /// <param name="name">
      ///   Friendly, user assigned, name to show instead of the actual file name
      /// </param>
      /// <param name="file">
      ///   File to attach and use for data
      /// </param>
      public FileAttachment(string name, string file) {
        obj = new GraphMail.AttachmentCore(name, file);
      }


      /// <summary>
      ///   Create a FileAttachment with properties
      /// </summary>
      /// <param name="name">
      ///   File name set in message
      /// </param>
      /// <param name="inputStream">
      ///   File contents
      /// </param>
      public FileAttachment(string name, Stream inputStream) {
        obj = new GraphMail.AttachmentCore(name, GraphMail.AsyncAttachmentStream.From(inputStream));
      }


      /// <summary>
      ///   Create a FileAttachment with properties
      /// </summary>
      /// <param name="name">
      ///   File name set in message
      /// </param>
      /// <param name="inputStream">
      ///   File contents
      /// </param>
      /// <param name="encoding">
      ///   Encoding used for text attachments
      /// </param>
      public FileAttachment(string name, Stream inputStream, string encoding) {
        obj = new GraphMail.AttachmentCore(name, GraphMail.AsyncAttachmentStream.From(inputStream), encoding);
      }


      /// <summary>
      /// Wraps an existing object without copying it, so changes through either reference are
      /// shared.
      /// </summary>
      internal FileAttachment(GraphMail.AttachmentCore obj) {
        this.obj = obj;
      }


      internal GraphMail.AttachmentCore Unwrap() {
        return obj;
      }


      /// <summary>
      ///   Data for attachment, used when not reading from or writing to a file.
      /// </summary>
      public byte[] DataB {
        get {
          try {
            // Returns whatever the underlying object gives. The setter copies its input, but the
            // getter does not copy on the way out.
            return obj.GetRawBytes();
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }

        set {
          try {
            // The array is cloned, so later changes to the caller's array do not alter the
            // attachment. Null is passed through unchanged.
            obj.SetRawData(value != null? (byte[])value.Clone() : null);
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }
      }
      /// <summary>
      ///   Data for attachment, used when not reading from or writing to a file.
      /// </summary>
      public string Data {
        get {
          try {
            // Decodes the stored bytes with the encoding held on the object, so Data and DataB
            // show the same content.
            return GraphMail.TextCodec.Decode(obj.GetRawBytes(), obj.GetCharset());
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }

        set {
          try {
            // Encodes with the same stored encoding, so the text round-trips through the Data
            // getter.
            obj.SetRawData(GraphMail.TextCodec.Encode(value, obj.GetCharset()));
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }
      }
      /// <summary>
      ///   Copies bytes from the provided byte array to the internal storage.
      /// </summary>
      /// <param name="data">
      ///   The byte array containing the data to copy from.
      /// </param>
      /// <param name="offset">
      ///   The offset in the byte array to start copying from.
      /// </param>
      /// <param name="length">
      ///   The number of bytes to copy.
      /// </param>
      /// <remarks>
      ///   This method copies bytes from the provided byte array to the internal storage of
      ///   the Data property. Use setData when the data is stored in a buffer and a Data
      ///   object is not available.
      /// </remarks>
      public void SetData(byte[] data, int offset, int length) {
        try {
          // Range checks on offset and length are left to the underlying object.
          obj.LoadRawData(data, offset, length);
        } catch (GraphMail.AsyncMailException ex) {
          throw new CloudMailException(ex);
        }
      }

      /// <summary>
      ///   Name of local file.
      /// </summary>
      [DefaultValue("")]
      public string File {
        get {
          try {
            return obj.GetFilePath();
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }

        set {
          try {
            obj.SetFilePath(value);
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }
      }

      /// <summary>
      ///   A stream from which to read the attachment data.
      /// </summary>
      /// <remarks>
      ///   If this setting has a non-null value, component will use a stream as the data instead of the setting <see cref="File" />.
      /// </remarks>
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public Stream InputStream {
        get {
          try {
            // Returns the stream wrapper the setter stored, which is itself a Stream.
            return obj.GetSource();
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }

        set {
          try {
            obj.SetSource(GraphMail.AsyncAttachmentStream.From(value));
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }
      }

      /// <summary>
      ///   User readable name of attachment.
      /// </summary>
      [DefaultValue("")]
      public string Name {
        get {
          try {
            return obj.GetFileExtension();
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }

        set {
          try {
            obj.SetFileExtension(value);
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }
      }

      /// <summary>
      ///   Frees resources consumed by the file attachment.
      /// </summary>
      public void Dispose() {
        // Disposes the inner object only if it is disposable. The reference is then dropped either
        // way.
        if (obj != null && obj is System.IDisposable) {
          ((System.IDisposable)(Object)obj).Dispose();
        }
        obj = null;
      }


      /// <summary>
      ///   Creates a new file attachment with identical properties.
      /// </summary>
      /// <returns>A copy of the file attachment. </returns>
      public Object Clone() {
        // Clones the inner object, so the copy shares no state with this attachment.
        return new FileAttachment((GraphMail.AttachmentCore)obj.Clone());
      }

      /// <summary>
      ///   Returns the properties that are non-default.
      /// </summary>
      /// <returns>
      ///   A string array of the properties that are non-default.
      /// </returns>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public string[] GetDescriptiveProps() {
        // Without the interface there are no descriptive properties, so an empty array is
        // returned.
        if (obj is GraphMail.IDescriptiveProps) {
          return ((GraphMail.IDescriptiveProps)(Object)obj).GetDescriptiveProps();
        }
        return new string[0];
      }

      /// <summary>
      ///   Returns True if any property diverges from the defaults, False
      ///   otherwise
      /// </summary>
      /// <returns>
      ///   True if any property diverges from the defaults, False otherwise
      /// </returns>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool GetShouldSerialize() {
        if (obj is GraphMail.IDescriptiveProps) {
          return ((GraphMail.IDescriptiveProps)(Object)obj).GetShouldSerialize();
        }
        return false;
      }

    }

    /// <summary>
    ///   Defines a strongly typed collection of FileAttachment objects.
    /// </summary>
    public sealed class FileAttachmentList : ICloneable, IList<FileAttachment>, ICollection, IList {
      /// <summary>
      /// The list holds inner objects, not FileAttachment wrappers. Items are wrapped on read and
      /// unwrapped on write.
      /// </summary>
      private IList m_List = null;
      private bool readOnly = false;

      internal FileAttachmentList(IList list, bool readOnly) {
        m_List = list;
        this.readOnly = readOnly;
      }


      /// <summary>
      /// Appends an item of type FileAttachment to the list.
      /// </summary>
      public void Add(FileAttachment value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        // Stores the inner object, so the same attachment added through different wrappers counts
        // as one item.
        m_List.Add(UnwrapHelper(value));
      }

      /// <summary>
      /// Determines whether a FileAttachment item is in the list.
      /// </summary>
      public bool Contains(FileAttachment value) {
        // Compares inner objects. A fresh wrapper around the same inner object is found, and a
        // clone is not.
        return m_List.Contains(UnwrapHelper(value));
      }

      /// <summary>
      /// Returns the index of a FileAttachment item in the list.
      /// </summary>
      public int IndexOf(FileAttachment value) {
        return m_List.IndexOf(UnwrapHelper(value));
      }

      /// <summary>
      /// Inserts an item of type FileAttachment into the list at the given index.
      /// </summary>
      public void Insert(int index, FileAttachment value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List.Insert(index, UnwrapHelper(value));
      }

      /// <summary>
      /// Removes the first occurrance of a FileAttachment item from the list.
      /// </summary>
      public bool Remove(FileAttachment value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        // Checked first so the return value tells whether an item was present. IList.Remove
        // returns nothing.
        bool toReturn = m_List.Contains(UnwrapHelper(value));
        m_List.Remove(UnwrapHelper(value));
        return toReturn;
      }

      public void CopyTo(FileAttachment[] array, int index) {
        // Stops quietly when the array is full. Items beyond that point are dropped rather than
        // raising an error.
        IEnumerator enumerator = GetEnumerator();
        while (enumerator.MoveNext() && index < array.Length)
          array.SetValue(WrapHelper(enumerator.Current), index++);
      }

      public IEnumerator<FileAttachment> GetEnumerator() {
        // The enumerator wraps each item as it is read, so every pass produces new wrapper
        // objects.
        return new FileAttachmentEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
      }



      public int Add(object value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        return m_List.Add(UnwrapHelper(value));
      }

      public bool Contains(object value) {
        return m_List.Contains(UnwrapHelper(value));
      }

      public int IndexOf(object value) {
        return m_List.IndexOf(UnwrapHelper(value));
      }

      public void Insert(int index, object value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List.Insert(index, UnwrapHelper(value));
      }

      object IList.this[int index] {
        get {
          return WrapHelper(m_List[index]);
        }
        set {
          if (readOnly)
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
          // Null is stored as null. Other values must be a FileAttachment or its inner object, or
          // the cast throws.
          m_List[index] = UnwrapHelper(value);
        }
      }

      public void Remove(object value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List.Remove(UnwrapHelper(value));
      }
      public void CopyTo(Array array, int index) {
        IEnumerator enumerator = m_List.GetEnumerator();
        // Same truncation as the typed CopyTo: copying ends when the array is full.
        while (enumerator.MoveNext() && index < array.Length)
          array.SetValue(WrapHelper(enumerator.Current), index++);
      }


      /// <summary>
      /// Returns a new wrapper each time, so two reads of one slot give different but equivalent
      /// objects.
      /// </summary>
      static object Wrap(object o) {
        if (o is FileAttachment)
          return o;
        else
          return new FileAttachment((GraphMail.AttachmentCore)o);
      }

      /// <summary>
      /// Accepts both inner objects and wrappers, so lists can be filled from either. Any other
      /// type throws InvalidCastException.
      /// </summary>
      static object Unwrap(object o) {
        if (o is GraphMail.AttachmentCore)
          return o;
        else
          return ((FileAttachment)o).Unwrap();
      }

      private object WrapHelper(object o) {
        return o == null ? null : Wrap(o);
      }
      private object UnwrapHelper(object o) {
        return o == null ? null : Unwrap(o);
      }

      /// <summary>
      /// Gets the number of items actually in the list.
      /// </summary>
      public int Count {
        get {
          return m_List.Count;
        }
      }

      public bool IsSynchronized {
        get {
          return m_List.IsSynchronized;
        }
      }

      public Object SyncRoot {
        get {
          return m_List.SyncRoot;
        }
      }

      /// <summary>
      /// Appends copies of the items of another list.
      /// </summary>
      public void AddRange(FileAttachmentList coll) {
        // Adds clones, so this list and the source never share items.
        foreach (FileAttachment val in coll) {
          Add((FileAttachment)val.Clone());
        }
      }

      /// <summary>
      /// Removes all the items in the list.
      /// </summary>
      public void Clear() {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List.Clear();
      }

      public bool IsFixedSize {
        get {
          return m_List.IsFixedSize;
        }
      }

      public bool IsReadOnly {
        get {
          // Reflects only the flag passed in, not whether the inner list is read-only.
          return readOnly;
        }
      }

      /// <summary>
      /// Removes the value at a given position in the list.
      /// </summary>
      public void RemoveAt(int index) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List.RemoveAt(index);
      }

      /// <summary>
      /// Gets or sets a FileAttachment at a given index.
      /// </summary>
      public FileAttachment this[int index] {
        get {
          return (FileAttachment)WrapHelper(m_List[index]);
        }
        set {
          if (readOnly)
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
          m_List[index] = UnwrapHelper(value);
        }
      }


      IEnumerator IEnumerable.GetEnumerator() {
        return new GraphMail.WrappingEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
      }


      /// <summary>
      /// Creates a copy of the list.
      /// </summary>
      /// <returns> A copy of the list. </returns>
      public Object Clone() {
        // Clones every item, and the copy keeps the read-only flag of this list.
        GraphMail.ItemList list = new GraphMail.ItemList();
        for (int i = 0; i < Count; i++) {
          list.Add(this[i].Clone());
        }
        return new FileAttachmentList(list, readOnly);
      }
    }

    /// <summary>
    ///   Custom FileAttachment enumerator
    /// </summary>
    public class FileAttachmentEnumerator : IEnumerator<FileAttachment>, IDisposable, IEnumerator {
		/// <summary>
		/// The delegate passed in turns each inner item into its public wrapper.
		/// </summary>
		private GraphMail.WrapDelegate wrapItem;
		
      private IEnumerator m_Enumerator = null;

      internal FileAttachmentEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
        m_Enumerator = enumerator;
		wrapItem = wrap;
      }

      protected object WrapHelper(object o) {
        return o == null ? null : wrapItem(o);
      }

      /// <summary>
      /// Gets the element in the collection at the current position of the enumerator.
      /// </summary>
      public FileAttachment Current {
        get {
          return (FileAttachment)WrapHelper(m_Enumerator.Current);
        }
      }

      object IEnumerator.Current {
        get {
          return WrapHelper(m_Enumerator.Current);
        }
      }

      /// <summary>
      /// Advances the enumerator to the next element of the collection.
      /// </summary>
      public bool MoveNext() {
        return m_Enumerator.MoveNext();
      }

      /// <summary>
      /// Sets the enumerator to its initial position, which is before the
      /// first element in the collection.
      /// </summary>
      public void Reset() {
        m_Enumerator.Reset();
      }
      public void Dispose() {
        // Drops the inner enumerator without disposing it. Later use throws
        // NullReferenceException.
        m_Enumerator = null;
      }
    }
    /// <summary>
    ///   Contains firewall information.
    /// </summary>
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class Firewall : ICloneable, IDisposable, GraphMail.IDescriptiveProps {
      /// <summary>
      /// Every property goes through this object. Dispose sets it to null.
      /// </summary>
      private GraphMail.FirewallCore obj = null;

      /// <summary>
      ///   Default constructor.
      /// </summary>
      public Firewall() {
        obj = new GraphMail.FirewallCore();
      }

      /// <summary>
      /// Wraps an existing object without copying it, so changes through either reference are
      /// shared.
      /// </summary>
      internal Firewall(GraphMail.FirewallCore obj) {
        this.obj = obj;
      }


      internal GraphMail.FirewallCore Unwrap() {
        return obj;
      }


      /// <summary>
      ///   Whether to attempt to detect the firewall automatically.
      /// </summary>
      [DefaultValue(false)]
      public bool AutoDetect {
        get {
          try {
            return obj.GetAutoDetect();
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }

        set {
          try {
            obj.SetAutoDetect(value);
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }
      }

      /// <summary>
      ///   The type of the firewall.
      /// </summary>
      [DefaultValue(FirewallTypes.fwNone)]
      public FirewallTypes FirewallType {
        get {
          try {
            // The stored integer is cast straight to the enum. The cast does not check that the
            // value is a defined member.
            return (FirewallTypes)obj.GetFirewallType();
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }

        set {
          try {
            // The enum is stored as its integer value.
            obj.SetFirewallType((int)value);
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }
      }

      /// <summary>
      ///   Name or IP address of firewall (optional).
      /// </summary>
      [DefaultValue("")]
      public string Host {
        get {
          try {
            return obj.GetHost();
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }

        set {
          try {
            obj.SetHost(value);
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }
      }

      /// <summary>
      ///   Password for authentication to firewall (optional).
      /// </summary>
      [DefaultValue("")]
      public string Password {
        get {
          try {
            return obj.GetPassword();
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }

        set {
          try {
            obj.SetPassword(value);
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }
      }

      /// <summary>
      ///   Firewall port number (optional).
      /// </summary>
      [DefaultValue(0)]
      public int Port {
        get {
          try {
            return obj.GetPort();
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }

        set {
          try {
            obj.SetPort(value);
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }
      }

      /// <summary>
      ///   User name for authentication to firewall (optional).
      /// </summary>
      [DefaultValue("")]
      public string User {
        get {
          try {
            return obj.GetUser();
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }

        set {
          try {
            obj.SetUser(value);
          } catch (GraphMail.AsyncMailException ex) {
            throw new CloudMailException(ex);
          }
        }
      }

      /// <summary>
      ///   Frees the resources associated with this firewall.
      /// </summary>
      public void Dispose() {
        // Disposes the inner object only if it is disposable. The reference is then dropped either
        // way.
        if (obj != null && obj is System.IDisposable) {
          ((System.IDisposable)(Object)obj).Dispose();
        }
        obj = null;
      }


      /// <summary>
      ///   Creates a new copy of this firewall.
      /// </summary>
      /// <returns>A copy of the firewall. </returns>
      public Object Clone() {
        // Clones the inner object, so the copy shares no state with this firewall.
        return new Firewall((GraphMail.FirewallCore)obj.Clone());
      }

      /// <summary>
      ///   Returns the properties that are non-default.
      /// </summary>
      /// <returns>
      ///   A string array of the properties that are non-default.
      /// </returns>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public string[] GetDescriptiveProps() {
        // Without the interface there are no descriptive properties, so an empty array is
        // returned.
        if (obj is GraphMail.IDescriptiveProps) {
          return ((GraphMail.IDescriptiveProps)(Object)obj).GetDescriptiveProps();
        }
        return new string[0];
      }

      /// <summary>
      ///   Returns True if any property diverges from the defaults, False
      ///   otherwise
      /// </summary>
      /// <returns>
      ///   True if any property diverges from the defaults, False otherwise
      /// </returns>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool GetShouldSerialize() {
        if (obj is GraphMail.IDescriptiveProps) {
          return ((GraphMail.IDescriptiveProps)(Object)obj).GetShouldSerialize();
        }
        return false;
      }

    }

    /// <summary>
    ///   Defines a strongly typed collection of firewall objects.
    /// </summary>
    public sealed class FirewallList : ICloneable, IList<Firewall>, ICollection, IList {
      /// <summary>
      /// The list holds inner objects, not Firewall wrappers. Items are wrapped on read and
      /// unwrapped on write.
      /// </summary>
      private IList m_List = null;
      private bool readOnly = false;

      internal FirewallList(IList list, bool readOnly) {
        m_List = list;
        this.readOnly = readOnly;
      }


      /// <summary>
      /// Appends an item of type Firewall to the list.
      /// </summary>
      public void Add(Firewall value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        // Stores the inner object, so the same firewall added through different wrappers counts as
        // one item.
        m_List.Add(UnwrapHelper(value));
      }

      /// <summary>
      /// Determines whether a Firewall item is in the list.
      /// </summary>
      public bool Contains(Firewall value) {
        return m_List.Contains(UnwrapHelper(value));
      }

      /// <summary>
      /// Returns the index of a Firewall item in the list.
      /// </summary>
      public int IndexOf(Firewall value) {
        return m_List.IndexOf(UnwrapHelper(value));
      }

      /// <summary>
      /// Inserts an item of type Firewall into the list at the given index.
      /// </summary>
      public void Insert(int index, Firewall value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List.Insert(index, UnwrapHelper(value));
      }

      /// <summary>
      /// Removes the first occurrance of a Firewall item from the list.
      /// </summary>
      public bool Remove(Firewall value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        // Checked first so the return value tells whether an item was present. IList.Remove
        // returns nothing.
        bool toReturn = m_List.Contains(UnwrapHelper(value));
        m_List.Remove(UnwrapHelper(value));
        return toReturn;
      }

      public void CopyTo(Firewall[] array, int index) {
        IEnumerator enumerator = GetEnumerator();
        // Stops quietly when the array is full. Items beyond that point are dropped.
        while (enumerator.MoveNext() && index < array.Length)
          array.SetValue(WrapHelper(enumerator.Current), index++);
      }

      public IEnumerator<Firewall> GetEnumerator() {
        return new FirewallEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
      }



      public int Add(object value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        return m_List.Add(UnwrapHelper(value));
      }

      public bool Contains(object value) {
        return m_List.Contains(UnwrapHelper(value));
      }

      public int IndexOf(object value) {
        return m_List.IndexOf(UnwrapHelper(value));
      }

      public void Insert(int index, object value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List.Insert(index, UnwrapHelper(value));
      }

      object IList.this[int index] {
        get {
          return WrapHelper(m_List[index]);
        }
        set {
          if (readOnly)
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
          m_List[index] = UnwrapHelper(value);
        }
      }

      public void Remove(object value) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List.Remove(UnwrapHelper(value));
      }
      public void CopyTo(Array array, int index) {
        IEnumerator enumerator = m_List.GetEnumerator();
        while (enumerator.MoveNext() && index < array.Length)
          array.SetValue(WrapHelper(enumerator.Current), index++);
      }


      /// <summary>
      /// Returns a new wrapper each time, so two reads of one slot give different but equivalent
      /// objects.
      /// </summary>
      static object Wrap(object o) {
        if (o is Firewall)
          return o;
        else
          return new Firewall((GraphMail.FirewallCore)o);
      }

      /// <summary>
      /// Accepts both inner objects and wrappers. Any other type throws InvalidCastException.
      /// </summary>
      static object Unwrap(object o) {
        if (o is GraphMail.FirewallCore)
          return o;
        else
          return ((Firewall)o).Unwrap();
      }

      private object WrapHelper(object o) {
        return o == null ? null : Wrap(o);
      }
      private object UnwrapHelper(object o) {
        return o == null ? null : Unwrap(o);
      }

      /// <summary>
      /// Gets the number of items actually in the list.
      /// </summary>
      public int Count {
        get {
          return m_List.Count;
        }
      }

      public bool IsSynchronized {
        get {
          return m_List.IsSynchronized;
        }
      }

      public Object SyncRoot {
        get {
          return m_List.SyncRoot;
        }
      }

      /// <summary>
      /// Appends copies of the items of another list.
      /// </summary>
      public void AddRange(FirewallList coll) {
        // Adds clones, so this list and the source never share items.
        foreach (Firewall val in coll) {
          Add((Firewall)val.Clone());
        }
      }

      /// <summary>
      /// Removes all the items in the list.
      /// </summary>
      public void Clear() {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List.Clear();
      }

      public bool IsFixedSize {
        get {
          return m_List.IsFixedSize;
        }
      }

      public bool IsReadOnly {
        get {
          return readOnly;
        }
      }

      /// <summary>
      /// Removes the value at a given position in the list.
      /// </summary>
      public void RemoveAt(int index) {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List.RemoveAt(index);
      }

      /// <summary>
      /// Gets or sets a Firewall at a given index.
      /// </summary>
      public Firewall this[int index] {
        get {
          return (Firewall)WrapHelper(m_List[index]);
        }
        set {
          if (readOnly)
            throw new System.NotSupportedException("Operation prohibited: list is read-only.");
          m_List[index] = UnwrapHelper(value);
        }
      }


      IEnumerator IEnumerable.GetEnumerator() {
        return new GraphMail.WrappingEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
      }


      /// <summary>
      /// Creates a copy of the list.
      /// </summary>
      /// <returns> A copy of the list. </returns>
      public Object Clone() {
        // Clones every item, and the copy keeps the read-only flag of this list.
        GraphMail.ItemList list = new GraphMail.ItemList();
        for (int i = 0; i < Count; i++) {
          list.Add(this[i].Clone());
        }
        return new FirewallList(list, readOnly);
      }
    }

    /// <summary>
    ///   Custom Firewall enumerator
    /// </summary>
    public class FirewallEnumerator : IEnumerator<Firewall>, IDisposable, IEnumerator {
		private GraphMail.WrapDelegate wrapItem;
		
      private IEnumerator m_Enumerator = null;

      internal FirewallEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
        m_Enumerator = enumerator;
		wrapItem = wrap;
      }

      protected object WrapHelper(object o) {
        return o == null ? null : wrapItem(o);
      }

      /// <summary>
      /// Gets the element in the collection at the current position of the enumerator.
      /// </summary>
      public Firewall Current {
        get {
          return (Firewall)WrapHelper(m_Enumerator.Current);
        }
      }

      object IEnumerator.Current {
        get {
          return WrapHelper(m_Enumerator.Current);
        }
      }

      /// <summary>
      /// Advances the enumerator to the next element of the collection.
      /// </summary>
      public bool MoveNext() {
        return m_Enumerator.MoveNext();
      }

      /// <summary>
      /// Sets the enumerator to its initial position, which is before the
      /// first element in the collection.
      /// </summary>
      public void Reset() {
        m_Enumerator.Reset();
      }
      public void Dispose() {
        // Drops the inner enumerator without disposing it. Later use throws
        // NullReferenceException.
        m_Enumerator = null;
      }
    }
    #endregion
}
