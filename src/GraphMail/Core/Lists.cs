using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace GraphMail
{
	/// <summary>
	/// The engines' item list; the public list wrappers take it as an IList.
	/// </summary>
	internal class ItemList : ArrayList
	{
	}

	/// <summary>
	/// A list of strings.
	/// </summary>
	internal class ParamList
	{
		private readonly List<string> items = new List<string>();

		public void c(string value)
		{
			items.Add(value);
		}

		public void j()
		{
			items.Clear();
		}

		/// <summary>
		/// Sets the count: extra items are dropped, new ones are "".
		/// </summary>
		public void j(int count)
		{
			if (count < items.Count) items.RemoveRange(count, items.Count - count);
			while (items.Count < count) items.Add("");
		}

		public int s()
		{
			return items.Count;
		}

		public string u(int index)
		{
			return items[index];
		}

		public void n(int index, string value)
		{
			items[index] = value;
		}

		/// <summary>
		/// Index of value (ordinal), or -1.
		/// </summary>
		public int y(string value)
		{
			return items.IndexOf(value);
		}
	}

	/// <summary>
	/// A growable byte buffer. Text goes in and out one byte per char.
	/// </summary>
	internal class BinaryBuffer
	{
		private readonly MemoryStream data = new MemoryStream();

		public void c(byte[] bytes)
		{
			c(bytes, 0, bytes.Length);
		}

		public void c(byte[] bytes, int offset, int length)
		{
			data.Write(bytes, offset, length);
		}

		public void j(byte[] bytes, int offset, int length)
		{
			c(bytes, offset, length);
		}

		public void G(string value)
		{
			c(MailUtils.JN(value));
		}

		public byte[] j()
		{
			return data.ToArray();
		}

		public string r()
		{
			return MailUtils.JP(j());
		}

		public void M()
		{
			data.SetLength(0);
		}
	}

	internal delegate object WrapDelegate(object item);

	/// <summary>
	/// Enumerates an inner list, handing out each item through wrap (null stays null).
	/// </summary>
	internal class WrappingEnumerator : IEnumerator
	{
		private readonly IEnumerator inner;
		private readonly WrapDelegate wrap;

		public WrappingEnumerator(IEnumerator inner, WrapDelegate wrap)
		{
			this.inner = inner;
			this.wrap = wrap;
		}

		public object Current
		{
			get { return inner.Current == null ? null : wrap(inner.Current); }
		}

		public bool MoveNext()
		{
			return inner.MoveNext();
		}

		public void Reset()
		{
			inner.Reset();
		}
	}
}
