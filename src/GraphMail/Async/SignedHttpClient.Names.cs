namespace GraphMail
{
	internal partial class SignedHttpClient
	{
		/// <summary>
		/// The text buffer as this file names it: the A-dialect buffer, where s() is the length and
		/// v(text) tells whether the text ends with it.
		/// </summary>
		internal class TextBuffer : ylR
		{
		}
	}
}
