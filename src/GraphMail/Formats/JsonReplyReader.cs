using System;

namespace GraphMail
{
	/// <summary>
	/// The reader the Amazon engine feeds JSON responses to. Paths are those of JsonDocument: the
	/// root is "json" and "list[n]/field" takes the n-th (1-based) element of the array "list".
	/// </summary>
	internal class XmlResponseReader : JsonDocument
	{
		public XmlResponseReader(object owner, object context) : base(owner, context)
		{
		}

		/// <summary>
		/// Resets the document and the cursor.
		/// </summary>
		public void u()
		{
			v();
		}

		/// <summary>
		/// Build-tree option, set before parsing.
		/// </summary>
		public void A(bool value)
		{
			s(value);
		}

		/// <summary>
		/// Parses a whole response, replacing any earlier document.
		/// </summary>
		public void sW(string text)
		{
			v();
			j(text);
			d();
		}

		/// <summary>
		/// Tells whether the path exists.
		/// </summary>
		public bool sP(string path)
		{
			return X(path);
		}

		/// <summary>
		/// Moves the cursor (XPath setter).
		/// </summary>
		public void ss(string path)
		{
			u(path);
		}

		/// <summary>
		/// XText as a JSON token: a string comes back inside double quotes (unescaped), a null as
		/// "null", other values as their text. The callers strip the quotes and map null to "".
		/// </summary>
		public string af()
		{
			JsonNode node = I();
			if (node == null)
				return "";

			if (node.G() == JsonNode.TypeString)
				return "\"" + node.Wq() + "\"";

			if (node.G() == JsonNode.TypeNull)
				return "null";

			return node.Wq();
		}

		/// <summary>
		/// The cursor's path (XPath getter).
		/// </summary>
		public string aP()
		{
			return w();
		}
	}
}
