/*
 * Holds four long values and a text label as one record, with a Read/Write method pair for each
 * and a Clone that rebuilds the record from its current values.
 */
using System;




namespace GraphMail
{
	internal sealed class CounterRecord : ICloneable
	{
		private long start;
			private long end;
			private long offset;
			private long length;
		private TextBuffer label = new TextBuffer();

		/// <summary>
		/// Values are stored exactly as passed and no relation among the four numbers is checked,
		/// so for example start 10 with end 5 is accepted.
		/// </summary>
		public CounterRecord(long startValue, long endValue, long offsetValue, long lengthValue, string labelValue)
		{
			start = startValue;
			end = endValue;
			offset = offsetValue;
			length = lengthValue;
			label.SetText(labelValue);
		}

		public CounterRecord()
		{
			start = 0;
			end = 0;
			offset = 0;
			length = 0;
			label.SetText("");

		}

		#region Public Methods
		public long ReadStart() { return start; }
		public long ReadEnd() { return end; }
		public long ReadOffset() { return offset; }
		public long ReadLength() { return length; }
		public string ReadLabel() { return label.GetText(); }

		public void WriteStart(long value) { start = value; }
		public void WriteEnd(long value) { end = value; }
		public void WriteOffset(long value) { offset = value; }
		public void WriteLength(long value) { length = value; }
		public void WriteLabel(string value) { label.SetText(value); }

		#endregion

		#region ICloneable Members

		/// <summary>
		/// The copy gets a new TextBuffer for its label, so writing the label of one record does
		/// not touch the other's buffer.
		/// </summary>
		public Object Clone()
		{
			return new CounterRecord(start, end, offset, length, label.GetText());
		}

		#endregion
	}
}
