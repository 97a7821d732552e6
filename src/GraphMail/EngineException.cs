/*
 * A sealed, internal MailException subtype that passes its code and message unchanged to the base
 * constructor.
 */
namespace GraphMail
{
	internal sealed class EngineException : MailException
	{
		public EngineException(int code, string message) : base(code, message)
		{
		}
	}
}
