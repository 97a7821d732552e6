using System;
using System.Text;

namespace GraphMail
{
	/// <summary>
	/// Collects header text while an engine builds a request. The engine passes one to
	/// WriteHeaders; what is written there ("Name: value" lines, each ended by CRLF) is added to
	/// the request after the engine's own headers.
	/// </summary>
	internal sealed class HeaderWriter
	{
		private readonly StringBuilder text = new StringBuilder();

		/// <summary>
		/// Appends raw text to the header block.
		/// </summary>
		public void Write(string value)
		{
			text.Append(value);
		}

		/// <summary>
		/// The text written so far.
		/// </summary>
		public override string ToString()
		{
			return text.ToString();
		}
	}
}
