using System;

namespace GraphMail
{
	/// <summary>
	/// Root of the engine classes. It holds the charset used for text in event arguments and the
	/// object callers lock on (SyncRoot). The product name and build number the component sets
	/// after creating its engine are not kept.
	/// </summary>
	internal abstract class EngineRoot
	{
		protected internal object syncLock;
		private readonly CharsetInfo charset = new CharsetInfo("UTF-8");

		protected EngineRoot(object syncRoot)
		{
			this.syncLock = syncRoot;
		}

		public void SetProductName(string productName)
		{
		}

		public void SetBuildNumber(string buildNumber)
		{
		}

		/// <summary>
		/// The charset name given to event arguments and used to decode event text.
		/// </summary>
		public string GetCharsetName()
		{
			return Charset.GetName();
		}

		public object GetSyncRoot()
		{
			return syncLock;
		}

		protected internal CharsetInfo Charset
		{
			get { return charset; }
		}

		/// <summary>
		/// Key comparison hook; the base compares ordinally, ignoring case.
		/// </summary>
		public virtual int CompareKeys(string first, string second)
		{
			return string.Compare(first, second, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Compares the first length characters of both keys, ignoring case.
		/// </summary>
		public virtual int CompareKeysPrefix(string first, string second, int length)
		{
			return string.Compare(first, 0, second, 0, length, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Length of a string, 0 for null.
		/// </summary>
		protected internal static int LengthOf(string value)
		{
			return value == null ? 0 : value.Length;
		}

		/// <summary>
		/// Compares two names ignoring case (header names); 0 means equal.
		/// </summary>
		protected internal static int CompareNames(string first, string second)
		{
			return string.Compare(first, second, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The charset of an engine; GetName() gives its name.
		/// </summary>
		protected internal sealed class CharsetInfo
		{
			private readonly string name;

			public CharsetInfo(string name)
			{
				this.name = name;
			}

			public string GetName()
			{
				return name;
			}
		}
	}
}
