using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GraphMail
{
	/// <summary>
	/// A JSON reader and writer in one object; an instance is used as one or the other.
	///
	/// Reading: Reset(), AddInput(text), ParseInput() parses the text into a tree of JsonNode
	/// items whose root is named "json". A cursor is moved with XPath-like paths: "/json/value" is
	/// a member, "[n]" is the n-th child (1-based, e.g. "/json/nextExpectedRanges/[1]") and
	/// "name[n]" is the n-th element of the array member "name". A path without a leading "/"
	/// starts at the cursor, and ".." is the parent. Names may contain "@" and ".".
	///
	/// Writing: StartObject()/EndObject() open and close an object, StartArray()/EndArray() an
	/// array, WriteName(name) writes a member name and WriteMember(name, value, type)/
	/// WriteValue(value, type) write values; separators are added automatically. GetOutput()
	/// returns the text written so far.
	/// </summary>
	internal class JsonDocument
	{
		/// <summary>
		/// Writer value types: 2 string (quoted and escaped), 3 number and 4 boolean (written as
		/// they are; booleans lower-cased), 5 null, 6 JSON text inserted as it is. An empty number,
		/// boolean or raw value is written as null.
		/// </summary>
		internal const int ValueString = 2;
		internal const int ValueBoolean = 4;
		internal const int ValueNull = 5;

		private StringBuilder input = new StringBuilder();
		private string source = "";
		private JsonNode root = null;
		private JsonNode current = null;
		private StringBuilder output = new StringBuilder();
		private List<bool> openLevels = new List<bool>();
		private bool afterName = false;

		public JsonDocument(object owner, object context)
		{
		}

		/// <summary>
		/// Resets the parsed tree, the cursor, any unparsed input and the written output.
		/// </summary>
		public void Reset()
		{
			this.input.Clear();
			this.source = "";
			this.root = null;
			this.current = null;
			this.output.Clear();
			this.openLevels.Clear();
			this.afterName = false;
		}

		/// <summary>
		/// Option set before parsing (build the tree). The tree is always built.
		/// </summary>
		public void SetBuildTree(bool value)
		{
		}

		/// <summary>
		/// Parse option, always 3 at the call sites; its meaning is not known and it has no effect.
		/// </summary>
		public void SetParseOption(int value)
		{
		}

		/// <summary>
		/// Adds text to parse.
		/// </summary>
		public void AddInput(string text)
		{
			if (text != null)
				this.input.Append(text);
		}

		/// <summary>
		/// Parses the text given to AddInput() and puts the cursor on the root. Text that is empty
		/// or not JSON leaves an empty document (no path exists), so a request with a non-JSON
		/// answer fails only when its caller looks for a value.
		/// </summary>
		public void ParseInput()
		{
			this.source = this.input.ToString();
			this.input.Clear();
			this.root = null;
			this.current = null;
			try
			{
				this.root = Parse(this.source);
			}
			catch (JsonException)
			{
				this.root = null;
			}
			catch (InvalidOperationException)
			{
				this.root = null;
			}

			this.current = this.root;
		}

		/// <summary>
		/// Factory for the tree's nodes, so a subclass can use its own node type.
		/// </summary>
		protected virtual JsonNode CreateNode()
		{
			return new JsonNode();
		}

		private JsonNode Parse(string text)
		{
			// A leading byte order mark is skipped; node offsets still count it, so they index
			// into the text as given.
			int skip = (text.Length > 0 && text[0] == '\uFEFF') ? 1 : 0;
			byte[] bytes = Encoding.UTF8.GetBytes(text.Substring(skip));
			if (bytes.Length == 0)
				return null;

			JsonReaderOptions options = new JsonReaderOptions();
			options.AllowTrailingCommas = true;
			options.CommentHandling = JsonCommentHandling.Skip;
			Utf8JsonReader reader = new Utf8JsonReader(bytes, options);
			// Byte offsets from the reader are turned into character offsets incrementally; they
			// only ever grow.
			int lastByte = 0;
			int lastChar = skip;
			JsonNode top = null;
			List<JsonNode> stack = new List<JsonNode>();
			string pendingName = "";
			while (reader.Read())
			{
				JsonTokenType token = reader.TokenType;
				if (token == JsonTokenType.PropertyName)
				{
					pendingName = reader.GetString();
					continue;
				}

				if (token == JsonTokenType.EndObject || token == JsonTokenType.EndArray)
				{
					JsonNode closed = stack[stack.Count - 1];
					stack.RemoveAt(stack.Count - 1);
					int end = (int)reader.BytesConsumed;
					lastChar += Encoding.UTF8.GetCharCount(bytes, lastByte, end - lastByte);
					lastByte = end;
					closed.end = lastChar;
					if (stack.Count == 0)
						break;

					continue;
				}

				JsonNode node = CreateNode();
				node.source = text;
				int start = (int)reader.TokenStartIndex;
				lastChar += Encoding.UTF8.GetCharCount(bytes, lastByte, start - lastByte);
				lastByte = start;
				node.start = lastChar;
				if (stack.Count == 0)
				{
					node.name = "json";
					top = node;
				}
				else
				{
					JsonNode parent = stack[stack.Count - 1];
					node.name = (parent.type == JsonNode.TypeObject) ? pendingName : "";
					node.parent = parent;
					node.index = parent.children.Count;
					parent.children.Add(node);
				}

				pendingName = "";
				switch (token)
				{
					case JsonTokenType.StartObject:
						node.type = JsonNode.TypeObject;
						stack.Add(node);
						continue;
					case JsonTokenType.StartArray:
						node.type = JsonNode.TypeArray;
						stack.Add(node);
						continue;
					case JsonTokenType.String:
						node.type = JsonNode.TypeString;
						node.value = reader.GetString();
						break;
					case JsonTokenType.Number:
						node.type = JsonNode.TypeNumber;
						node.value = Encoding.UTF8.GetString(reader.ValueSpan);
						break;
					case JsonTokenType.True:
						node.type = JsonNode.TypeBoolean;
						node.value = "true";
						break;
					case JsonTokenType.False:
						node.type = JsonNode.TypeBoolean;
						node.value = "false";
						break;
					default:
						node.type = JsonNode.TypeNull;
						node.value = "";
						break;
				}

				int valueEnd = (int)reader.BytesConsumed;
				lastChar += Encoding.UTF8.GetCharCount(bytes, lastByte, valueEnd - lastByte);
				lastByte = valueEnd;
				node.end = lastChar;
				if (stack.Count == 0)
					break;
			}

			return top;
		}

		/// <summary>
		/// Finds the node a path names, or null.
		/// </summary>
		protected JsonNode Find(string path)
		{
			if (path == null || this.root == null)
				return null;

			JsonNode node = this.current;
			bool atDocument = false;
			if (path.StartsWith("/", StringComparison.Ordinal))
			{
				node = null;
				atDocument = true;
			}

			string[] steps = path.Split('/');
			for (int i = 0; i < steps.Length; i++)
			{
				string step = steps[i].Trim();
				if (step.Length == 0 || step.Equals("."))
					continue;

				if (step.Equals(".."))
				{
					if (atDocument || node == null)
						return null;

					if (node.parent == null)
					{
						atDocument = true;
						node = null;
					}
					else
						node = node.parent;

					continue;
				}

				// "name", "[n]" or "name[n]"; n is 1-based and may be last().
				string stepName = step;
				string positionText = "";
				int bracket = step.IndexOf('[');
				if (bracket >= 0 && step.EndsWith("]", StringComparison.Ordinal))
				{
					stepName = step.Substring(0, bracket);
					positionText = step.Substring(bracket + 1, step.Length - bracket - 2).Trim();
				}

				if (atDocument)
				{
					// The only child of the document is the root.
					if (stepName.Length > 0 && !stepName.Equals(this.root.name))
						return null;

					if (positionText.Length > 0 && Position(positionText, 1) != 1)
						return null;

					node = this.root;
					atDocument = false;
					continue;
				}

				if (node == null)
					return null;

				if (stepName.Length > 0)
				{
					node = node.GetChild(stepName);
					if (node == null)
						return null;

					if (positionText.Length == 0)
						continue;

					// On a member that is not an array, only position 1 (the member itself) exists.
					if (node.type != JsonNode.TypeArray)
					{
						if (Position(positionText, 1) != 1)
							return null;

						continue;
					}
				}
				else if (positionText.Length == 0)
					return null;

				int position = Position(positionText, node.children.Count);
				if (position < 1 || position > node.children.Count)
					return null;

				node = node.children[position - 1];
			}

			return atDocument ? null : node;
		}

		/// <summary>
		/// Reads the text between brackets: a number, or last() for the last of count items.
		/// Anything else gives -1.
		/// </summary>
		private static int Position(string text, int count)
		{
			if (text.Equals("last()"))
				return count;

			int position;
			if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out position))
				return -1;

			return position;
		}

		private string PathOf(JsonNode node)
		{
			if (node == null)
				return "";

			if (node.parent == null)
				return "/" + node.name;

			if (node.parent.type == JsonNode.TypeArray)
				return PathOf(node.parent) + "/[" + (node.index + 1).ToString(CultureInfo.InvariantCulture) + "]";

			return PathOf(node.parent) + "/" + node.name;
		}

		/// <summary>
		/// When the path exists, moves the cursor there and returns true; otherwise returns false
		/// and leaves the cursor.
		/// </summary>
		public bool TryMoveTo(string path)
		{
			JsonNode node = Find(path);
			if (node == null)
				return false;

			this.current = node;
			return true;
		}

		/// <summary>
		/// Tells whether the path exists, without moving the cursor.
		/// </summary>
		public bool HasPath(string path)
		{
			return Find(path) != null;
		}

		/// <summary>
		/// Moves the cursor (XPath setter). A path that does not exist throws.
		/// </summary>
		public void MoveTo(string path)
		{
			JsonNode node = Find(path);
			if (node == null)
				throw new MailException("XPath not found: " + path);

			this.current = node;
		}

		/// <summary>
		/// The cursor's path (XPath getter).
		/// </summary>
		public string GetPath()
		{
			return PathOf(this.current);
		}

		/// <summary>
		/// XText: the cursor's value as text (see JsonNode.GetText()).
		/// </summary>
		public string GetText()
		{
			return this.current == null ? "" : this.current.GetText();
		}

		/// <summary>
		/// The node at the cursor.
		/// </summary>
		public JsonNode GetCurrent()
		{
			return this.current;
		}

		/// <summary>
		/// XChildCount.
		/// </summary>
		public int GetChildCount()
		{
			return this.current == null ? 0 : this.current.GetChildCount();
		}

		/// <summary>
		/// The cursor's children (JsonNode items).
		/// </summary>
		public ItemList GetChildren()
		{
			return this.current == null ? new ItemList() : this.current.GetChildren();
		}

		/// <summary>
		/// XElement: the cursor's name.
		/// </summary>
		public string GetName()
		{
			return this.current == null ? "" : this.current.GetName();
		}

		/// <summary>
		/// XParent: the path of the cursor's parent.
		/// </summary>
		public string GetParentPath()
		{
			return this.current == null ? "" : PathOf(this.current.parent);
		}

		/// <summary>
		/// XSubTree: the cursor's JSON text as it was parsed.
		/// </summary>
		public string GetSubTree()
		{
			return this.current == null ? "" : this.source.Substring(this.current.start, this.current.end - this.current.start);
		}

		/// <summary>
		/// The whole parsed text; node offsets index into it.
		/// </summary>
		public string GetSource()
		{
			return this.source;
		}

		/// <summary>
		/// Writes the separator a new value needs, unless it follows a member name.
		/// </summary>
		private void BeginValue()
		{
			if (this.afterName)
			{
				this.afterName = false;
				return;
			}

			int level = this.openLevels.Count - 1;
			if (level < 0)
				return;

			if (this.openLevels[level])
				this.output.Append(',');
			else
				this.openLevels[level] = true;
		}

		private void AppendString(string text)
		{
			this.output.Append('"');
			this.output.Append(JsonEncodedText.Encode(text == null ? "" : text, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString());
			this.output.Append('"');
		}

		private void AppendValue(string text, int valueType)
		{
			if (valueType == ValueString)
			{
				AppendString(text);
				return;
			}

			if (valueType == ValueNull || text == null || text.Trim().Length == 0)
			{
				this.output.Append("null");
				return;
			}

			if (valueType == ValueBoolean)
				this.output.Append(text.Trim().ToLowerInvariant());
			else
				this.output.Append(text);
		}

		/// <summary>
		/// Opens an object.
		/// </summary>
		public void StartObject()
		{
			BeginValue();
			this.output.Append('{');
			this.openLevels.Add(false);
		}

		/// <summary>
		/// Closes an object.
		/// </summary>
		public void EndObject()
		{
			this.output.Append('}');
			if (this.openLevels.Count > 0)
				this.openLevels.RemoveAt(this.openLevels.Count - 1);
		}

		/// <summary>
		/// Opens an array.
		/// </summary>
		public void StartArray()
		{
			BeginValue();
			this.output.Append('[');
			this.openLevels.Add(false);
		}

		/// <summary>
		/// Closes an array.
		/// </summary>
		public void EndArray()
		{
			this.output.Append(']');
			if (this.openLevels.Count > 0)
				this.openLevels.RemoveAt(this.openLevels.Count - 1);
		}

		/// <summary>
		/// Writes a member name; the next value written is its value.
		/// </summary>
		public void WriteName(string memberName)
		{
			BeginValue();
			AppendString(memberName);
			this.output.Append(':');
			this.afterName = true;
		}

		/// <summary>
		/// Writes a member.
		/// </summary>
		public void WriteMember(string memberName, string value, int valueType)
		{
			WriteName(memberName);
			WriteValue(value, valueType);
		}

		/// <summary>
		/// Writes a value: an array element, or the value of the member named just before.
		/// </summary>
		public void WriteValue(string value, int valueType)
		{
			BeginValue();
			AppendValue(value, valueType);
		}

		/// <summary>
		/// Replaces everything written with the given JSON text.
		/// </summary>
		public void SetOutput(string json)
		{
			this.output.Clear();
			this.output.Append(json);
			this.openLevels.Clear();
			this.afterName = false;
		}

		/// <summary>
		/// The JSON written so far.
		/// </summary>
		public string GetOutput()
		{
			return this.output.ToString();
		}
	}
}
