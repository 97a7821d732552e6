using System;
using System.IO;
using System.Xml;

namespace GraphMail
{
	/// <summary>
	/// The reader the Amazon engine feeds XML responses to. Paths start at the document
	/// ("/ErrorResponse/Error/Code") or, without a leading "/", at the cursor. A step is an
	/// element's local name (namespaces are ignored), "name[n]" is the n-th (1-based) child
	/// element of that name, "[n]" the n-th child element, and ".." the parent.
	/// </summary>
	internal class XmlReplyReader
	{
		private XmlDocument document = null;
		private XmlNode current = null;

		public XmlReplyReader(object owner, object context)
		{
		}

		/// <summary>
		/// Resets the document and the cursor.
		/// </summary>
		public void Reset()
		{
			this.document = null;
			this.current = null;
		}

		/// <summary>
		/// Build-tree option, set before parsing. The tree is always built.
		/// </summary>
		public void SetBuildTree(bool value)
		{
		}

		/// <summary>
		/// Parses a whole response, replacing any earlier document, and puts the cursor on the
		/// document element. Text that is not XML leaves an empty document.
		/// </summary>
		public void Load(string text)
		{
			this.document = null;
			this.current = null;
			if (text == null || text.Trim().Length == 0)
				return;

			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			XmlDocument parsed = new XmlDocument();
			parsed.XmlResolver = null;
			try
			{
				using (XmlReader reader = XmlReader.Create(new StringReader(text.TrimStart('\uFEFF')), settings))
				{
					parsed.Load(reader);
				}
			}
			catch (XmlException)
			{
				return;
			}

			this.document = parsed;
			this.current = parsed.DocumentElement;
		}

		/// <summary>
		/// Tells whether the path exists.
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
			XmlNode node = Find(path);
			if (node == null)
				throw new MailException("XPath not found: " + path);

			this.current = node;
		}

		/// <summary>
		/// XText: the text of the element at the cursor.
		/// </summary>
		public string GetText()
		{
			return this.current == null ? "" : this.current.InnerText;
		}

		protected XmlNode Find(string path)
		{
			if (path == null || this.document == null)
				return null;

			XmlNode node = path.StartsWith("/", StringComparison.Ordinal) ? this.document : this.current;
			string[] steps = path.Split('/');
			for (int i = 0; i < steps.Length && node != null; i++)
			{
				string step = steps[i].Trim();
				if (step.Length == 0 || step.Equals("."))
					continue;

				if (step.Equals(".."))
				{
					node = node.ParentNode;
					continue;
				}

				string stepName = step;
				int position = 1;
				int bracket = step.IndexOf('[');
				if (bracket >= 0 && step.EndsWith("]", StringComparison.Ordinal))
				{
					stepName = step.Substring(0, bracket);
					string positionText = step.Substring(bracket + 1, step.Length - bracket - 2).Trim();
					if (!positionText.Equals("last()") && !int.TryParse(positionText, out position))
						return null;

					if (positionText.Equals("last()"))
						position = -1;
				}

				XmlNode match = null;
				int seen = 0;
				foreach (XmlNode child in node.ChildNodes)
				{
					if (child.NodeType != XmlNodeType.Element)
						continue;

					if (stepName.Length > 0 && !child.LocalName.Equals(stepName))
						continue;

					seen++;
					if (position == -1)
						match = child;
					else if (seen == position)
					{
						match = child;
						break;
					}
				}

				node = match;
			}

			return node;
		}
	}
}
