using System;
using System.Collections.Generic;

namespace GraphMail
{
	/// <summary>
	/// One value of a parsed JSON document: an object, an array or a scalar. Object members carry
	/// their property name; array elements and the root of an array have an empty name, except the
	/// root, which is always named "json".
	/// </summary>
	internal class JsonNode
	{
		/// <summary>
		/// Value types. The scalar codes match the writer's value types of JsonDocument (2 string,
		/// 3 number, 4 boolean); callers skip members whose type is 5 (null).
		/// </summary>
		internal const int TypeObject = 0;
		internal const int TypeArray = 1;
		internal const int TypeString = 2;
		internal const int TypeNumber = 3;
		internal const int TypeBoolean = 4;
		internal const int TypeNull = 5;

		/// <summary>
		/// Start offset and exclusive end offset of the node's value within the parsed source text
		/// (JsonDocument.GetSource()).
		/// </summary>
		internal int start;
		internal int end;

		internal string name = "";
		internal int type = TypeNull;
		internal string value = "";
		internal JsonNode parent = null;
		internal int index = 0;
		internal string source = "";
		internal List<JsonNode> children = new List<JsonNode>();

		internal JsonNode()
		{
		}

		/// <summary>
		/// The property name of the node.
		/// </summary>
		public string GetName()
		{
			return this.name;
		}

		/// <summary>
		/// The value as text: strings without quotes and unescaped, numbers as written, booleans as
		/// "true"/"false" and null as "". Objects and arrays give their JSON text.
		/// </summary>
		public string GetText()
		{
			if (this.type == TypeObject || this.type == TypeArray)
				return this.source.Substring(this.start, this.end - this.start);

			return this.value;
		}

		/// <summary>
		/// The first child, or null.
		/// </summary>
		public JsonNode GetFirstChild()
		{
			return this.children.Count > 0 ? this.children[0] : null;
		}

		/// <summary>
		/// The next sibling, or null (always null for the root).
		/// </summary>
		public JsonNode GetNextSibling()
		{
			if (this.parent == null || this.index + 1 >= this.parent.children.Count)
				return null;

			return this.parent.children[this.index + 1];
		}

		/// <summary>
		/// The first child with the given name, or null.
		/// </summary>
		public JsonNode GetChild(string childName)
		{
			for (int i = 0; i < this.children.Count; i++)
			{
				if (this.children[i].name.Equals(childName))
					return this.children[i];
			}

			return null;
		}

		public int GetChildCount()
		{
			return this.children.Count;
		}

		/// <summary>
		/// The child at a 0-based index.
		/// </summary>
		public JsonNode GetChild(int childIndex)
		{
			return this.children[childIndex];
		}

		public ItemList GetChildren()
		{
			ItemList list = new ItemList();
			for (int i = 0; i < this.children.Count; i++)
			{
				list.Add(this.children[i]);
			}

			return list;
		}

		public int GetValueType()
		{
			return this.type;
		}
	}
}
