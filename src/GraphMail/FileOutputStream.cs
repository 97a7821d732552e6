using System;
using System.IO;

namespace GraphMail {       
  internal sealed class FileStreamSource: AttachmentStream {
    internal FileStreamSource(FileHandle file) : this(file.GetPath(), false) {}
    internal FileStreamSource(string path) : this(path, false) {}
    /// <summary>
    /// By default, other processes cannot open the file while it is held.
    /// </summary>
    internal FileStreamSource(string path, bool append) : this(path, append, FileShare.None) {}

    internal FileStreamSource(string path, bool append, FileShare share) {
      try {
        inner = FileHandle.OpenStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      } catch (Exception ex) {
        // Callers need only catch IOException; the original failure stays as the inner exception.
        throw new IOException(ex.Message, ex);
      }
    }
  }
}
