/*
 * Sends Kerberos log output to an AsyncHttpEngine through FireLog, putting "[Kerberos]" before
 * each text and tagging it "Kerberos". After DetachLogger clears the engine, both log methods drop
 * their input.
 */
namespace GraphMail
{
    internal sealed class KerberosLogSink : LogTarget
    {
		private AsyncHttpEngine eventLogger = null;
		public KerberosLogSink(object owner, object lockObj, AsyncHttpEngine logger) : base(owner, lockObj)
		{
			eventLogger = logger;
		}

		public override void LogMessage(int code, string sender, string text)
		{
			if (eventLogger != null) eventLogger.FireLog(code, "[Kerberos] " + sender + ": " + text, "Kerberos");
		}

		public override void LogDirection(int direction, string data)
		{
			// Direction entries always go out with code 3, unlike LogMessage, which passes on the
			// caller's code.
			if (eventLogger != null) eventLogger.FireLog(3, "[Kerberos] Direction: " + direction + ", Description: " + data, "Kerberos");
		}

		public void DetachLogger() 
		{
			eventLogger = null;
		}

	}
}
