namespace GraphMail
{
	/// <summary>
	/// Receives the log lines of a protocol helper; subclasses pass them on.
	/// </summary>
	internal class LogTarget
	{
		public LogTarget(object owner, object lockObj)
		{
		}

		public virtual void LogMessage(int code, string sender, string text)
		{
		}

		public virtual void LogDirection(int direction, string data)
		{
		}
	}
}
