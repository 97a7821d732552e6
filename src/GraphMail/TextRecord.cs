using System;

namespace GraphMail
{
	internal sealed class TextRecord : ICloneable
	{
		#region private instance fields
		private ylR title = new ylR();
			private ylR code = new ylR();
			private ylR note = new ylR();

		#endregion

		#region constructors
		public TextRecord(string codeValue, string titleValue, string noteValue)
		{
			title.b(titleValue);
			code.b(codeValue);
			note.b(noteValue);
		}

		public TextRecord()
		{
			// Text fields start in the state set by ResetAll, not from "" as in the other
			// constructor.
			ResetAll();
		}
		#endregion

		#region Public Methods
		public void ResetAll()
		{
			title.k();
			code.k();
			note.k();
		}

		public string ReadTitle() { return title.b(); }
		public string ReadCode() { return code.b(); }
		public string ReadNote() { return note.b(); }

		public void WriteTitle(string value) { title.b(value); }
		public void WriteCode(string value) { code.b(value); }
		public void WriteNote(string value) { note.b(value); }

		#endregion

		#region ICloneable Members

		public Object Clone()
		{
			// Arguments follow the constructor's order (code, then title, then note), not the
			// field order; swapping the first two would exchange title and code in the copy.
			return new TextRecord(code.b(), title.b(), note.b());
		}
		#endregion
	}
}
