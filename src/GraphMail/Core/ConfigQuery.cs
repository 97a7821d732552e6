using System;
using System.Globalization;

namespace GraphMail
{
	/// <summary>
	/// One configuration request: "Name" or "Name[index]" reads, "Name=value" or
	/// "Name[index]=value" writes. Names match ignoring case; the value is kept as given.
	/// </summary>
	internal class ConfigQuery
	{
		private readonly string name;
		private readonly string index = "";
		private readonly string value = "";
		private readonly bool isRead = true;

		public ConfigQuery(string text)
		{
			int equals = text.IndexOf('=');
			string left = equals < 0 ? text : text.Substring(0, equals);
			if (equals >= 0)
			{
				value = text.Substring(equals + 1);
				isRead = false;
			}
			int open = left.IndexOf('[');
			int close = left.LastIndexOf(']');
			if (open >= 0 && close > open)
			{
				index = left.Substring(open + 1, close - open - 1).Trim();
				left = left.Substring(0, open);
			}
			name = left.Trim();
		}

		public bool IsNamed(string settingName)
		{
			return string.Equals(name, settingName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// True for a read (no "=").
		/// </summary>
		public bool IsRead()
		{
			return isRead;
		}

		public string GetSettingName()
		{
			return name;
		}

		/// <summary>
		/// The index, or -1 when there is none.
		/// </summary>
		public int GetIndexNumber()
		{
			return index.Length == 0 ? -1 : int.Parse(index, CultureInfo.InvariantCulture);
		}

		public string GetIndexString()
		{
			return index;
		}

		/// <summary>
		/// The value text after "=" ("" for a read).
		/// </summary>
		public string GetValue()
		{
			return value;
		}

		/// <summary>
		/// "True", "On" or "1" (any case) are true; anything else is false.
		/// </summary>
		public bool GetBoolValue()
		{
			string text = value.Trim();
			return text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("on", StringComparison.OrdinalIgnoreCase) || text == "1";
		}

		public int GetIntValue()
		{
			return int.Parse(value.Trim(), CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Splits text into the non-empty pieces between separators, like Java's StringTokenizer.
	/// </summary>
	internal class KeyValueSplitter
	{
		private string[] tokens = new string[0];
		private int next;

		public void Split(string text, string separator)
		{
			tokens = text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			next = 0;
		}

		public bool HasMore()
		{
			return next < tokens.Length;
		}

		/// <summary>
		/// The next piece; there must be one.
		/// </summary>
		public string Next()
		{
			return tokens[next++];
		}

		/// <summary>
		/// The next piece, or "" when none is left (a name with no value).
		/// </summary>
		public string NextOrEmpty()
		{
			return HasMore() ? Next() : "";
		}
	}
}
