using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.CloudMail {
  /// <summary>
  /// A strongly typed view of an engine list. The engine list holds the engine records; items are
  /// wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public abstract class EngineItemList<T> : ICloneable, IList<T>, ICollection, IList where T : class, ICloneable {
    private IList m_List = null;
    private bool readOnly = false;

    internal EngineItemList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    internal abstract T Wrap(object engineItem);

    internal abstract object Unwrap(T item);

    internal abstract EngineItemList<T> Copy(IList list, bool readOnly);

    private object WrapHelper(object o) {
      return o == null || o is T ? o : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o is T ? Unwrap((T)o) : o;
    }

    private void CheckWritable() {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    public void Add(T value) {
      CheckWritable();
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(T value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(T value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, T value) {
      CheckWritable();
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(T value) {
      CheckWritable();
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(T[] array, int index) {
      CopyTo((Array)array, index);
    }

    public IEnumerator<T> GetEnumerator() {
      foreach (object o in m_List)
        yield return (T)WrapHelper(o);
    }

    public int Add(object value) {
      CheckWritable();
      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      CheckWritable();
      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index] {
      get { return this[index]; }
      set { this[index] = (T)value; }
    }

    public void Remove(object value) {
      CheckWritable();
      m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(Array array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public int Count {
      get { return m_List.Count; }
    }

    public bool IsSynchronized {
      get { return m_List.IsSynchronized; }
    }

    public Object SyncRoot {
      get { return m_List.SyncRoot; }
    }

    /// <summary>
    /// Appends copies of the items of another list.
    /// </summary>
    public void AddRange(EngineItemList<T> coll) {
      foreach (T val in coll) {
        Add((T)val.Clone());
      }
    }

    public void Clear() {
      CheckWritable();
      m_List.Clear();
    }

    public bool IsFixedSize {
      get { return m_List.IsFixedSize; }
    }

    public bool IsReadOnly {
      get { return readOnly; }
    }

    public void RemoveAt(int index) {
      CheckWritable();
      m_List.RemoveAt(index);
    }

    public T this[int index] {
      get { return (T)WrapHelper(m_List[index]); }
      set {
        CheckWritable();
        m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

    /// <summary>
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      foreach (T val in this) {
        list.Add(Unwrap((T)val.Clone()));
      }
      return Copy(list, readOnly);
    }
  }

  public sealed class GLMessageInfoList : EngineItemList<GLMessageInfo> {
    internal GLMessageInfoList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override GLMessageInfo Wrap(object o) {
      return new GLMessageInfo((GraphMail.GmailMessageRecord)o);
    }

    internal override object Unwrap(GLMessageInfo value) {
      return value.Unwrap();
    }

    internal override EngineItemList<GLMessageInfo> Copy(IList list, bool readOnly) {
      return new GLMessageInfoList(list, readOnly);
    }
  }

  public sealed class GLMessageHeaderList : EngineItemList<GLMessageHeader> {
    internal GLMessageHeaderList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override GLMessageHeader Wrap(object o) {
      return new GLMessageHeader((GraphMail.NameValueRecord)o);
    }

    internal override object Unwrap(GLMessageHeader value) {
      return value.Unwrap();
    }

    internal override EngineItemList<GLMessageHeader> Copy(IList list, bool readOnly) {
      return new GLMessageHeaderList(list, readOnly);
    }
  }

  public sealed class GLMessagePartList : EngineItemList<GLMessagePart> {
    internal GLMessagePartList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override GLMessagePart Wrap(object o) {
      return new GLMessagePart((GraphMail.GmailPartRecord)o);
    }

    internal override object Unwrap(GLMessagePart value) {
      return value.Unwrap();
    }

    internal override EngineItemList<GLMessagePart> Copy(IList list, bool readOnly) {
      return new GLMessagePartList(list, readOnly);
    }
  }

  public sealed class OLAttachmentList : EngineItemList<OLAttachment> {
    internal OLAttachmentList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override OLAttachment Wrap(object o) {
      return new OLAttachment((GraphMail.MessageAttachment)o);
    }

    internal override object Unwrap(OLAttachment value) {
      return value.Unwrap();
    }

    internal override EngineItemList<OLAttachment> Copy(IList list, bool readOnly) {
      return new OLAttachmentList(list, readOnly);
    }
  }

  public sealed class OLCategoryList : EngineItemList<OLCategory> {
    internal OLCategoryList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override OLCategory Wrap(object o) {
      return new OLCategory((GraphMail.MailCategory)o);
    }

    internal override object Unwrap(OLCategory value) {
      return value.Unwrap();
    }

    internal override EngineItemList<OLCategory> Copy(IList list, bool readOnly) {
      return new OLCategoryList(list, readOnly);
    }
  }

  public sealed class OLFolderList : EngineItemList<OLFolder> {
    internal OLFolderList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override OLFolder Wrap(object o) {
      return new OLFolder((GraphMail.MailFolder)o);
    }

    internal override object Unwrap(OLFolder value) {
      return value.Unwrap();
    }

    internal override EngineItemList<OLFolder> Copy(IList list, bool readOnly) {
      return new OLFolderList(list, readOnly);
    }
  }

  public sealed class OLMessageInfoList : EngineItemList<OLMessageInfo> {
    internal OLMessageInfoList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override OLMessageInfo Wrap(object o) {
      return new OLMessageInfo((GraphMail.MailMessage)o);
    }

    internal override object Unwrap(OLMessageInfo value) {
      return value.Unwrap();
    }

    internal override EngineItemList<OLMessageInfo> Copy(IList list, bool readOnly) {
      return new OLMessageInfoList(list, readOnly);
    }
  }

  public sealed class FileAttachmentList : EngineItemList<FileAttachment> {
    internal FileAttachmentList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override FileAttachment Wrap(object o) {
      return new FileAttachment((GraphMail.MailAttachment)o);
    }

    internal override object Unwrap(FileAttachment value) {
      return value.Unwrap();
    }

    internal override EngineItemList<FileAttachment> Copy(IList list, bool readOnly) {
      return new FileAttachmentList(list, readOnly);
    }
  }

  public sealed class HTMLImageList : EngineItemList<HTMLImage> {
    internal HTMLImageList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override HTMLImage Wrap(object o) {
      return new HTMLImage((GraphMail.MailAttachment)o);
    }

    internal override object Unwrap(HTMLImage value) {
      return value.Unwrap();
    }

    internal override EngineItemList<HTMLImage> Copy(IList list, bool readOnly) {
      return new HTMLImageList(list, readOnly);
    }
  }

  public sealed class MessageRecipientList : EngineItemList<MessageRecipient> {
    internal MessageRecipientList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override MessageRecipient Wrap(object o) {
      return new MessageRecipient((GraphMail.RecipientInfo)o);
    }

    internal override object Unwrap(MessageRecipient value) {
      return value.Unwrap();
    }

    internal override EngineItemList<MessageRecipient> Copy(IList list, bool readOnly) {
      return new MessageRecipientList(list, readOnly);
    }
  }

  public sealed class AmazonSESIdentityList : EngineItemList<AmazonSESIdentity> {
    internal AmazonSESIdentityList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override AmazonSESIdentity Wrap(object o) {
      return new AmazonSESIdentity((GraphMail.IdentityRecord)o);
    }

    internal override object Unwrap(AmazonSESIdentity value) {
      return value.Unwrap();
    }

    internal override EngineItemList<AmazonSESIdentity> Copy(IList list, bool readOnly) {
      return new AmazonSESIdentityList(list, readOnly);
    }
  }

  public sealed class AmazonSESSendDataPointList : EngineItemList<AmazonSESSendDataPoint> {
    internal AmazonSESSendDataPointList(IList list, bool readOnly) : base(list, readOnly) {
    }

    internal override AmazonSESSendDataPoint Wrap(object o) {
      return new AmazonSESSendDataPoint((GraphMail.SendDataPoint)o);
    }

    internal override object Unwrap(AmazonSESSendDataPoint value) {
      return value.Unwrap();
    }

    internal override EngineItemList<AmazonSESSendDataPoint> Copy(IList list, bool readOnly) {
      return new AmazonSESSendDataPointList(list, readOnly);
    }
  }
}
