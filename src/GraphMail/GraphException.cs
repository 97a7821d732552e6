namespace GraphMail
{
	/// <summary>
	/// Sealed error type; carries code and message to CloudMailException2 unchanged.
	/// </summary>
	internal sealed class GraphException : CloudMailException2
	{
		public GraphException(int code, string message) : base(code, message)
		{
		}
	}
}
