using System;
using System.Globalization;
using System.Text;

namespace GraphMail
{
	/// <summary>
	/// A mutable string, like Java's StringBuffer. Raw bytes are carried one byte per char
	/// (Latin-1), so hash and HMAC values survive a trip through the text.
	/// </summary>
	internal class TextBuffer
	{
		// Index is (char - 32): true for the URI unreserved set A-Z a-z 0-9 - . _ ~.
		private static readonly bool[] Unreserved = BuildUnreserved();

		private readonly StringBuilder text = new StringBuilder();

		private static bool[] BuildUnreserved()
		{
			bool[] table = new bool[96];
			for (int c = 32; c < 128; c++)
			{
				table[c - 32] = char.IsAsciiLetterOrDigit((char)c) || "-._~".IndexOf((char)c) >= 0;
			}
			return table;
		}

		public string s()
		{
			return text.ToString();
		}

		/// <summary>
		/// Sets the text; null leaves it empty.
		/// </summary>
		public int v(string value)
		{
			text.Clear().Append(value);
			return 0;
		}

		/// <summary>
		/// Sets the text from the first length chars of value.
		/// </summary>
		public int p(string value, int length)
		{
			return v(value.Substring(0, length));
		}

		public void JH(TextBuffer other)
		{
			v(other.s());
		}

		/// <summary>
		/// Sets the text to fmt with each "%s" replaced by arg.
		/// </summary>
		public void j(string fmt, string arg)
		{
			v(fmt.Replace("%s", arg));
		}

		/// <summary>
		/// Drops spare capacity (StringBuffer.trimToSize); the text is unchanged.
		/// </summary>
		public void b()
		{
			text.Capacity = text.Length;
		}

		public int A()
		{
			return text.Length;
		}

		public void u()
		{
			text.Clear();
		}

		public void u(string value)
		{
			text.Append(value);
		}

		public void I(char value)
		{
			text.Append(value);
		}

		public void H(int value)
		{
			text.Append(value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Appends value percent-encoded as UTF-8 (%XX, upper-case hex). An ASCII char is kept as is
		/// when safe[char - 32] is true or it appears in extra.
		/// </summary>
		public void O(string value, bool[] safe, string extra)
		{
			foreach (byte c in Encoding.UTF8.GetBytes(value))
			{
				if ((c >= 32 && c - 32 < safe.Length && safe[c - 32]) || (c < 128 && extra.IndexOf((char)c) >= 0))
					text.Append((char)c);
				else
					text.Append('%').Append(c.ToString("X2"));
			}
		}

		public void z(string value, bool[] safe)
		{
			O(value, safe, "");
		}

		/// <summary>
		/// Appends value percent-encoded, keeping only the URI unreserved characters.
		/// </summary>
		public void Jg(string value)
		{
			O(value, Unreserved, "");
		}

		/// <summary>
		/// Keeps only the chars from start up to (not including) end.
		/// </summary>
		public void X(int start, int end)
		{
			v(s().Substring(start, end - start));
		}

		/// <summary>
		/// Lower case.
		/// </summary>
		public void X()
		{
			v(s().ToLowerInvariant());
		}

		public void M()
		{
			v(s().Trim());
		}

		/// <summary>
		/// Drops the chars before index.
		/// </summary>
		public void Ja(int index)
		{
			text.Remove(0, index);
		}

		public string JL(int index)
		{
			return s().Substring(index);
		}

		public int JM(string value)
		{
			return s().IndexOf(value, StringComparison.Ordinal);
		}

		public int O(string value, int from)
		{
			return s().IndexOf(value, from, StringComparison.Ordinal);
		}

		public int JP(char value)
		{
			return s().IndexOf(value);
		}

		public bool JJ(string value)
		{
			return s().Equals(value, StringComparison.Ordinal);
		}

		public bool Ju(string value)
		{
			return s().StartsWith(value, StringComparison.Ordinal);
		}

		public bool JT(string value)
		{
			return s().EndsWith(value, StringComparison.Ordinal);
		}

		public bool JD(string value)
		{
			return s().Contains(value, StringComparison.Ordinal);
		}

		public void f(string oldValue, string newValue)
		{
			text.Replace(oldValue, newValue);
		}

		/// <summary>
		/// Sets the text from raw bytes, one char per byte.
		/// </summary>
		public void s(byte[] data)
		{
			v(MailUtils.JP(data));
		}

		/// <summary>
		/// Appends raw bytes, one char per byte.
		/// </summary>
		public void M(byte[] data)
		{
			text.Append(MailUtils.JP(data));
		}

		/// <summary>
		/// Sets the text to the first length bytes of data in upper-case hex.
		/// </summary>
		public void M(byte[] data, int length)
		{
			v(Convert.ToHexString(data, 0, length));
		}

		/// <summary>
		/// The text as raw bytes, one byte per char.
		/// </summary>
		public byte[] j()
		{
			return MailUtils.JN(s());
		}
	}

	/// <summary>
	/// The text buffer under the names the async-side files use.
	/// </summary>
	internal partial class ylR : TextBuffer
	{
		public new string b() => base.s();
		public int b(string value) => base.v(value);
		public void k() => u();
	}
}
