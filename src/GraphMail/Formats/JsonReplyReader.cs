using System;

namespace GraphMail
{
	/// <summary>
	/// The reader the Amazon engine feeds JSON responses to. Paths are those of JsonDocument: the
	/// root is "json" and "list[n]/field" takes the n-th (1-based) element of the array "list".
	/// </summary>
	internal class JsonReplyReader : JsonDocument
	{
		public JsonReplyReader(object owner, object context) : base(owner, context)
		{
		}

		/// <summary>
		/// Parses a whole response, replacing any earlier document.
		/// </summary>
		public void Load(string text)
		{
			Reset();
			AddInput(text);
			ParseInput();
		}

		/// <summary>
		/// XText as a JSON token: a string comes back inside double quotes (unescaped), a null as
		/// "null", other values as their text. The callers strip the quotes and map null to "".
		/// </summary>
		public string GetToken()
		{
			JsonNode node = GetCurrent();
			if (node == null)
				return "";

			if (node.GetValueType() == JsonNode.TypeString)
				return "\"" + node.GetText() + "\"";

			if (node.GetValueType() == JsonNode.TypeNull)
				return "null";

			return node.GetText();
		}
	}
}
