using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.CloudMail {
  /// <summary>
  /// A strongly typed view of an engine list of GLMessageInfo items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class GLMessageInfoList : ICloneable, IList<GLMessageInfo>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal GLMessageInfoList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(GLMessageInfo value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(GLMessageInfo value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(GLMessageInfo value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, GLMessageInfo value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(GLMessageInfo value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(GLMessageInfo[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<GLMessageInfo> GetEnumerator() {
      return new GLMessageInfoEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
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

    static object Wrap(object o) {
      if (o is GLMessageInfo)
        return o;
      else
        return new GLMessageInfo((GraphMail.MessageSummary)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.MessageSummary)
        return o;
      else
        return ((GLMessageInfo)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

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
    public void AddRange(GLMessageInfoList coll) {
      foreach (GLMessageInfo val in coll) {
        Add((GLMessageInfo)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public GLMessageInfo this[int index] {
      get {
        return (GLMessageInfo)WrapHelper(m_List[index]);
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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((GLMessageInfo)this[i].Clone()).Unwrap());
      }
      return new GLMessageInfoList(list, readOnly);
    }
  }

  public class GLMessageInfoEnumerator : IEnumerator<GLMessageInfo>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal GLMessageInfoEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public GLMessageInfo Current {
      get {
        return (GLMessageInfo)WrapHelper(m_Enumerator.Current);
      }
    }

    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A strongly typed view of an engine list of GLMessageHeader items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class GLMessageHeaderList : ICloneable, IList<GLMessageHeader>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal GLMessageHeaderList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(GLMessageHeader value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(GLMessageHeader value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(GLMessageHeader value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, GLMessageHeader value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(GLMessageHeader value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(GLMessageHeader[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<GLMessageHeader> GetEnumerator() {
      return new GLMessageHeaderEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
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

    static object Wrap(object o) {
      if (o is GLMessageHeader)
        return o;
      else
        return new GLMessageHeader((GraphMail.LoginCredentials)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.LoginCredentials)
        return o;
      else
        return ((GLMessageHeader)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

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
    public void AddRange(GLMessageHeaderList coll) {
      foreach (GLMessageHeader val in coll) {
        Add((GLMessageHeader)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public GLMessageHeader this[int index] {
      get {
        return (GLMessageHeader)WrapHelper(m_List[index]);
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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((GLMessageHeader)this[i].Clone()).Unwrap());
      }
      return new GLMessageHeaderList(list, readOnly);
    }
  }

  public class GLMessageHeaderEnumerator : IEnumerator<GLMessageHeader>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal GLMessageHeaderEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public GLMessageHeader Current {
      get {
        return (GLMessageHeader)WrapHelper(m_Enumerator.Current);
      }
    }

    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A strongly typed view of an engine list of GLMessagePart items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class GLMessagePartList : ICloneable, IList<GLMessagePart>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal GLMessagePartList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(GLMessagePart value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(GLMessagePart value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(GLMessagePart value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, GLMessagePart value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(GLMessagePart value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(GLMessagePart[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<GLMessagePart> GetEnumerator() {
      return new GLMessagePartEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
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

    static object Wrap(object o) {
      if (o is GLMessagePart)
        return o;
      else
        return new GLMessagePart((GraphMail.AttachmentInfo)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.AttachmentInfo)
        return o;
      else
        return ((GLMessagePart)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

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
    public void AddRange(GLMessagePartList coll) {
      foreach (GLMessagePart val in coll) {
        Add((GLMessagePart)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public GLMessagePart this[int index] {
      get {
        return (GLMessagePart)WrapHelper(m_List[index]);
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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((GLMessagePart)this[i].Clone()).Unwrap());
      }
      return new GLMessagePartList(list, readOnly);
    }
  }

  public class GLMessagePartEnumerator : IEnumerator<GLMessagePart>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal GLMessagePartEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public GLMessagePart Current {
      get {
        return (GLMessagePart)WrapHelper(m_Enumerator.Current);
      }
    }

    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A strongly typed view of an engine list of OLAttachment items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class OLAttachmentList : ICloneable, IList<OLAttachment>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal OLAttachmentList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(OLAttachment value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(OLAttachment value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(OLAttachment value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, OLAttachment value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(OLAttachment value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(OLAttachment[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<OLAttachment> GetEnumerator() {
      return new OLAttachmentEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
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

    static object Wrap(object o) {
      if (o is OLAttachment)
        return o;
      else
        return new OLAttachment((GraphMail.MailAttachment2)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.MailAttachment2)
        return o;
      else
        return ((OLAttachment)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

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
    public void AddRange(OLAttachmentList coll) {
      foreach (OLAttachment val in coll) {
        Add((OLAttachment)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public OLAttachment this[int index] {
      get {
        return (OLAttachment)WrapHelper(m_List[index]);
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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((OLAttachment)this[i].Clone()).Unwrap());
      }
      return new OLAttachmentList(list, readOnly);
    }
  }

  public class OLAttachmentEnumerator : IEnumerator<OLAttachment>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal OLAttachmentEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public OLAttachment Current {
      get {
        return (OLAttachment)WrapHelper(m_Enumerator.Current);
      }
    }

    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A strongly typed view of an engine list of OLCategory items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class OLCategoryList : ICloneable, IList<OLCategory>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal OLCategoryList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(OLCategory value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(OLCategory value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(OLCategory value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, OLCategory value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(OLCategory value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(OLCategory[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<OLCategory> GetEnumerator() {
      return new OLCategoryEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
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

    static object Wrap(object o) {
      if (o is OLCategory)
        return o;
      else
        return new OLCategory((GraphMail.MailCategory)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.MailCategory)
        return o;
      else
        return ((OLCategory)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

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
    public void AddRange(OLCategoryList coll) {
      foreach (OLCategory val in coll) {
        Add((OLCategory)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public OLCategory this[int index] {
      get {
        return (OLCategory)WrapHelper(m_List[index]);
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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((OLCategory)this[i].Clone()).Unwrap());
      }
      return new OLCategoryList(list, readOnly);
    }
  }

  public class OLCategoryEnumerator : IEnumerator<OLCategory>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal OLCategoryEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public OLCategory Current {
      get {
        return (OLCategory)WrapHelper(m_Enumerator.Current);
      }
    }

    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A strongly typed view of an engine list of OLFolder items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class OLFolderList : ICloneable, IList<OLFolder>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal OLFolderList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(OLFolder value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(OLFolder value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(OLFolder value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, OLFolder value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(OLFolder value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(OLFolder[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<OLFolder> GetEnumerator() {
      return new OLFolderEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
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

    static object Wrap(object o) {
      if (o is OLFolder)
        return o;
      else
        return new OLFolder((GraphMail.MailFolder)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.MailFolder)
        return o;
      else
        return ((OLFolder)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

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
    public void AddRange(OLFolderList coll) {
      foreach (OLFolder val in coll) {
        Add((OLFolder)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public OLFolder this[int index] {
      get {
        return (OLFolder)WrapHelper(m_List[index]);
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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((OLFolder)this[i].Clone()).Unwrap());
      }
      return new OLFolderList(list, readOnly);
    }
  }

  public class OLFolderEnumerator : IEnumerator<OLFolder>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal OLFolderEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public OLFolder Current {
      get {
        return (OLFolder)WrapHelper(m_Enumerator.Current);
      }
    }

    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A strongly typed view of an engine list of OLMessageInfo items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class OLMessageInfoList : ICloneable, IList<OLMessageInfo>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal OLMessageInfoList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(OLMessageInfo value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(OLMessageInfo value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(OLMessageInfo value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, OLMessageInfo value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(OLMessageInfo value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(OLMessageInfo[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<OLMessageInfo> GetEnumerator() {
      return new OLMessageInfoEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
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

    static object Wrap(object o) {
      if (o is OLMessageInfo)
        return o;
      else
        return new OLMessageInfo((GraphMail.MailMessage)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.MailMessage)
        return o;
      else
        return ((OLMessageInfo)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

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
    public void AddRange(OLMessageInfoList coll) {
      foreach (OLMessageInfo val in coll) {
        Add((OLMessageInfo)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public OLMessageInfo this[int index] {
      get {
        return (OLMessageInfo)WrapHelper(m_List[index]);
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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((OLMessageInfo)this[i].Clone()).Unwrap());
      }
      return new OLMessageInfoList(list, readOnly);
    }
  }

  public class OLMessageInfoEnumerator : IEnumerator<OLMessageInfo>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal OLMessageInfoEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public OLMessageInfo Current {
      get {
        return (OLMessageInfo)WrapHelper(m_Enumerator.Current);
      }
    }

    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A strongly typed view of an engine list of FileAttachment items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class FileAttachmentList : ICloneable, IList<FileAttachment>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal FileAttachmentList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(FileAttachment value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(FileAttachment value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(FileAttachment value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, FileAttachment value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(FileAttachment value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(FileAttachment[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<FileAttachment> GetEnumerator() {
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

    static object Wrap(object o) {
      if (o is FileAttachment)
        return o;
      else
        return new FileAttachment((GraphMail.MailAttachment)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.MailAttachment)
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
      foreach (FileAttachment val in coll) {
        Add((FileAttachment)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((FileAttachment)this[i].Clone()).Unwrap());
      }
      return new FileAttachmentList(list, readOnly);
    }
  }

  public class FileAttachmentEnumerator : IEnumerator<FileAttachment>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal FileAttachmentEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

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

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A strongly typed view of an engine list of HTMLImage items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class HTMLImageList : ICloneable, IList<HTMLImage>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal HTMLImageList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(HTMLImage value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(HTMLImage value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(HTMLImage value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, HTMLImage value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(HTMLImage value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(HTMLImage[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<HTMLImage> GetEnumerator() {
      return new HTMLImageEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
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

    static object Wrap(object o) {
      if (o is HTMLImage)
        return o;
      else
        return new HTMLImage((GraphMail.MailAttachment)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.MailAttachment)
        return o;
      else
        return ((HTMLImage)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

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
    public void AddRange(HTMLImageList coll) {
      foreach (HTMLImage val in coll) {
        Add((HTMLImage)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public HTMLImage this[int index] {
      get {
        return (HTMLImage)WrapHelper(m_List[index]);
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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((HTMLImage)this[i].Clone()).Unwrap());
      }
      return new HTMLImageList(list, readOnly);
    }
  }

  public class HTMLImageEnumerator : IEnumerator<HTMLImage>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal HTMLImageEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public HTMLImage Current {
      get {
        return (HTMLImage)WrapHelper(m_Enumerator.Current);
      }
    }

    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A strongly typed view of an engine list of MessageRecipient items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class MessageRecipientList : ICloneable, IList<MessageRecipient>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal MessageRecipientList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(MessageRecipient value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(MessageRecipient value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(MessageRecipient value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, MessageRecipient value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(MessageRecipient value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(MessageRecipient[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<MessageRecipient> GetEnumerator() {
      return new MessageRecipientEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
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

    static object Wrap(object o) {
      if (o is MessageRecipient)
        return o;
      else
        return new MessageRecipient((GraphMail.RecipientInfo)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.RecipientInfo)
        return o;
      else
        return ((MessageRecipient)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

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
    public void AddRange(MessageRecipientList coll) {
      foreach (MessageRecipient val in coll) {
        Add((MessageRecipient)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public MessageRecipient this[int index] {
      get {
        return (MessageRecipient)WrapHelper(m_List[index]);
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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((MessageRecipient)this[i].Clone()).Unwrap());
      }
      return new MessageRecipientList(list, readOnly);
    }
  }

  public class MessageRecipientEnumerator : IEnumerator<MessageRecipient>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal MessageRecipientEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public MessageRecipient Current {
      get {
        return (MessageRecipient)WrapHelper(m_Enumerator.Current);
      }
    }

    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A strongly typed view of an engine list of AmazonSESIdentity items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class AmazonSESIdentityList : ICloneable, IList<AmazonSESIdentity>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal AmazonSESIdentityList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(AmazonSESIdentity value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(AmazonSESIdentity value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(AmazonSESIdentity value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, AmazonSESIdentity value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(AmazonSESIdentity value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(AmazonSESIdentity[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<AmazonSESIdentity> GetEnumerator() {
      return new AmazonSESIdentityEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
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

    static object Wrap(object o) {
      if (o is AmazonSESIdentity)
        return o;
      else
        return new AmazonSESIdentity((GraphMail.IdentityRecord)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.IdentityRecord)
        return o;
      else
        return ((AmazonSESIdentity)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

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
    public void AddRange(AmazonSESIdentityList coll) {
      foreach (AmazonSESIdentity val in coll) {
        Add((AmazonSESIdentity)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public AmazonSESIdentity this[int index] {
      get {
        return (AmazonSESIdentity)WrapHelper(m_List[index]);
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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((AmazonSESIdentity)this[i].Clone()).Unwrap());
      }
      return new AmazonSESIdentityList(list, readOnly);
    }
  }

  public class AmazonSESIdentityEnumerator : IEnumerator<AmazonSESIdentity>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal AmazonSESIdentityEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public AmazonSESIdentity Current {
      get {
        return (AmazonSESIdentity)WrapHelper(m_Enumerator.Current);
      }
    }

    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }

  /// <summary>
  /// A strongly typed view of an engine list of AmazonSESSendDataPoint items. The engine list holds the engine
  /// records; items are wrapped on read and unwrapped on write, so changes reach the engine.
  /// </summary>
  public sealed class AmazonSESSendDataPointList : ICloneable, IList<AmazonSESSendDataPoint>, ICollection, IList {
    private IList m_List = null;
    private bool readOnly = false;

    internal AmazonSESSendDataPointList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(AmazonSESSendDataPoint value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(AmazonSESSendDataPoint value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(AmazonSESSendDataPoint value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, AmazonSESSendDataPoint value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(AmazonSESSendDataPoint value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool toReturn = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return toReturn;
    }

    public void CopyTo(AmazonSESSendDataPoint[] array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<AmazonSESSendDataPoint> GetEnumerator() {
      return new AmazonSESSendDataPointEnumerator(m_List.GetEnumerator(), new GraphMail.WrapDelegate(Wrap));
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

    static object Wrap(object o) {
      if (o is AmazonSESSendDataPoint)
        return o;
      else
        return new AmazonSESSendDataPoint((GraphMail.SendDataPoint)o);
    }

    static object Unwrap(object o) {
      if (o is GraphMail.SendDataPoint)
        return o;
      else
        return ((AmazonSESSendDataPoint)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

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
    public void AddRange(AmazonSESSendDataPointList coll) {
      foreach (AmazonSESSendDataPoint val in coll) {
        Add((AmazonSESSendDataPoint)val.Clone());
      }
    }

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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public AmazonSESSendDataPoint this[int index] {
      get {
        return (AmazonSESSendDataPoint)WrapHelper(m_List[index]);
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
    /// Creates a copy of the list holding copies of the items; the copy keeps the read-only flag.
    /// </summary>
    public Object Clone() {
      GraphMail.ItemList list = new GraphMail.ItemList();
      for (int i = 0; i < Count; i++) {
        list.Add(((AmazonSESSendDataPoint)this[i].Clone()).Unwrap());
      }
      return new AmazonSESSendDataPointList(list, readOnly);
    }
  }

  public class AmazonSESSendDataPointEnumerator : IEnumerator<AmazonSESSendDataPoint>, IDisposable, IEnumerator {
    private GraphMail.WrapDelegate Wrap;
    private IEnumerator m_Enumerator = null;

    internal AmazonSESSendDataPointEnumerator(IEnumerator enumerator, GraphMail.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    public AmazonSESSendDataPoint Current {
      get {
        return (AmazonSESSendDataPoint)WrapHelper(m_Enumerator.Current);
      }
    }

    object IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      m_Enumerator = null;
    }
  }
}
