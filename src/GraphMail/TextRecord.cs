/*
 * Holds three text values, each in its own TextBuffer, with a Read/Write method pair for each. It
 * also has a reset that clears all three and a Clone that rebuilds the record through the
 * three-argument constructor.
 */
using System;

namespace GraphMail
{
	internal sealed class TextRecord : ICloneable
	{
		#region private instance fields
		private TextBuffer title = new TextBuffer();
			private TextBuffer code = new TextBuffer();
			private TextBuffer note = new TextBuffer();

		#endregion

		#region constructors
		/// <summary>
		/// Arguments come in code, title, note order, which differs from the field order, so Clone
		/// must pass code first.
		/// </summary>
		public TextRecord(string codeValue, string titleValue, string noteValue)
		{
			title.SetText(titleValue);
			code.SetText(codeValue);
			note.SetText(noteValue);
		}

		public TextRecord()
		{
			ResetAll();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The parameterless constructor calls this, and it can also be called later to blank an
		/// existing record in place.
		/// </summary>
		public void ResetAll()
		{
			title.Clear();
			code.Clear();
			note.Clear();
		}

		public string ReadTitle() { return title.GetText(); }
		public string ReadCode() { return code.GetText(); }
		public string ReadNote() { return note.GetText(); }

		public void WriteTitle(string value) { title.SetText(value); }
		public void WriteCode(string value) { code.SetText(value); }
		public void WriteNote(string value) { note.SetText(value); }

		#endregion

		#region ICloneable Members

		public Object Clone()
		{
			return new TextRecord(code.GetText(), title.GetText(), note.GetText());
		}
		#endregion
	}
}
