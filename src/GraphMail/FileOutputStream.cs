/*
 * Opens a file for writing as an attachment stream, with every constructor chaining into the last
 * one, which opens the file and turns any failure into an IOException.
 */
using System;
using System.IO;

namespace GraphMail {       
  internal sealed class FileOutputStream: AttachmentStream {
    internal FileOutputStream(FileHandle file) : this(file.GetPath(), false) {}
    internal FileOutputStream(string path) : this(path, false) {}
    internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) {}

    internal FileOutputStream(string path, bool append, FileShare share) {
      try {
        // FileMode.Append keeps existing content and writes after it, while FileMode.Create
        // truncates an existing file or creates a new one.
        inner = FileHandle.OpenStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      } catch (Exception ex) {
        // Callers see only IOException, with the original exception kept as InnerException.
        throw new IOException(ex.Message, ex);
      }
    }
  }
}
