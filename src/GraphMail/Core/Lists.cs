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

		public void Add(string value)
		{
			items.Add(value);
		}

		public void Clear()
		{
			items.Clear();
		}

		/// <summary>
		/// Sets the count: extra items are dropped, new ones are "".
		/// </summary>
		public void Resize(int count)
		{
			if (count < items.Count) items.RemoveRange(count, items.Count - count);
			while (items.Count < count) items.Add("");
		}

		public int Count()
		{
			return items.Count;
		}

		public string Get(int index)
		{
			return items[index];
		}

		public void Set(int index, string value)
		{
			items[index] = value;
		}

		/// <summary>
		/// Index of value (ordinal), or -1.
		/// </summary>
		public int IndexOf(string value)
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

		public void Append(byte[] bytes)
		{
			Append(bytes, 0, bytes.Length);
		}

		public void Append(byte[] bytes, int offset, int length)
		{
			data.Write(bytes, offset, length);
		}

		public void AppendRawText(string value)
		{
			Append(MailUtils.ToRawBytes(value));
		}

		public byte[] ToArray()
		{
			return data.ToArray();
		}

		public string ToRawText()
		{
			return MailUtils.ToRawText(ToArray());
		}

		public void Clear()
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
