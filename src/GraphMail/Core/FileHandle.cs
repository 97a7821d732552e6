using System;
using System.IO;

namespace GraphMail
{
	/// <summary>
	/// A file or directory path, like Java's File: the checks and renames answer true or false
	/// instead of throwing.
	/// </summary>
	internal partial class FileHandle
	{
		private readonly string path;

		public FileHandle(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// Creates a new empty file with a unique "*.tmp" name in the directory dir.
		/// </summary>
		public static FileHandle CreateTempFile(string dir)
		{
			string file = Path.Combine(dir, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".tmp");
			new FileStream(file, FileMode.CreateNew).Dispose();
			return new FileHandle(file);
		}

		public static string GetSeparator()
		{
			return Path.DirectorySeparatorChar.ToString();
		}

		public static Stream OpenStream(string path, FileMode mode, FileAccess access, FileShare share)
		{
			return new FileStream(path, mode, access, share);
		}

		public string GetPath()
		{
			return path;
		}

		public string GetFullPath()
		{
			return Path.GetFullPath(path);
		}

		/// <summary>
		/// The last part of the path.
		/// </summary>
		public string GetName()
		{
			return Path.GetFileName(path);
		}

		/// <summary>
		/// True when a file or directory is there.
		/// </summary>
		public bool Exists()
		{
			return File.Exists(path) || Directory.Exists(path);
		}

		/// <summary>
		/// The file's length, 0 when there is no such file.
		/// </summary>
		public long GetLength()
		{
			return File.Exists(path) ? new FileInfo(path).Length : 0;
		}

		/// <summary>
		/// Renames the file to dest; false if that fails, also when dest already exists.
		/// </summary>
		public bool RenameTo(FileHandle dest)
		{
			try
			{
				File.Move(path, dest.path);
				return true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return false;
			}
		}

		/// <summary>
		/// Deletes the file; false if it is not there or cannot be deleted.
		/// </summary>
		public bool Delete()
		{
			try
			{
				if (!File.Exists(path)) return false;
				File.Delete(path);
				return true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return false;
			}
		}

		/// <summary>
		/// The names (not paths) in this directory that the filter accepts, sorted; null when this
		/// is not a directory.
		/// </summary>
		public string[] List(IFileNameFilter filter)
		{
			if (!Directory.Exists(path)) return null;
			string[] names = Array.ConvertAll(Directory.GetFileSystemEntries(path), Path.GetFileName);
			names = Array.FindAll(names, name => filter.Accept(this, name));
			Array.Sort(names, StringComparer.Ordinal);
			return names;
		}
	}

	/// <summary>
	/// Chooses directory entries, like Java's FilenameFilter.
	/// </summary>
	internal interface IFileNameFilter
	{
		bool Accept(FileHandle dir, string name);
	}

	/// <summary>
	/// Reads a file, like Java's RandomAccessFile opened with mode "r".
	/// </summary>
	internal class FileReaderStream
	{
		private readonly FileStream file;

		public FileReaderStream(string path, string mode)
		{
			file = new FileStream(path, FileMode.Open, mode == "r" ? FileAccess.Read : FileAccess.ReadWrite);
		}

		/// <summary>
		/// Reads up to length bytes; -1 at the end of the file.
		/// </summary>
		public int Read(byte[] buffer, int offset, int length)
		{
			int read = file.Read(buffer, offset, length);
			return read == 0 && length > 0 ? -1 : read;
		}

		public void Close()
		{
			file.Dispose();
		}
	}
}
