namespace GraphMail
{
	/// <summary>
	/// Sealed error type; carries code and message to CloudMailException2 unchanged.
	/// </summary>
	internal sealed class LabeledItem : CloudMailException2
	{
		public LabeledItem(int code, string message) : base(code, message)
		{
		}
	}
}
