namespace GraphMail
{
	/// <summary>
	/// Sealed error type; carries code and message to AsyncMailException unchanged.
	/// </summary>
	internal sealed class GraphException : AsyncMailException
	{
		public GraphException(int code, string message) : base(code, message)
		{
		}
	}
}
