using System;

namespace GraphMail
{
	/// <summary>
	/// The engines' error: a numeric code (GetCode) and a description (GetDescription). The
	/// one-argument forms carry code -1.
	/// </summary>
	internal class MailException : Exception
	{
		private readonly int code;

		public MailException(string message) : this(null, -1, message)
		{
		}

		public MailException(Exception inner) : this(inner, -1, inner.Message)
		{
		}

		public MailException(int code, string message) : this(null, code, message)
		{
		}

		public MailException(Exception inner, int code, string message) : base(message, inner)
		{
			this.code = code;
		}

		public int GetCode()
		{
			return code;
		}

		public string GetDescription()
		{
			return Message;
		}
	}
}
