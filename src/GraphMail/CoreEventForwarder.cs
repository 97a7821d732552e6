/*
 * Relays log, error and TLS events from an engine to the IEngineHost given at construction.
 * Identity-list events are accepted and dropped.
 */
namespace GraphMail {
	internal sealed class CoreEventForwarder : ISesEngineHost, IMailObject {

		protected internal IEngineHost Sink;
		public CoreEventForwarder(IEngineHost sink) {
			Sink = sink;
		}

		public void FireLog(int logLevel, string message, string logType) {
			Sink.FireLog(logLevel, message, logType);
		}

		public void FireError(int errorCode, string description) {
			Sink.FireError(errorCode, description);
		}

		public void FireSSLStatus(string message) {
			Sink.FireSSLStatus(message);
		}

		/// <summary>
		/// The accept array is passed on as the same reference, so anything the sink writes into it
		/// is seen by the code that raised the event.
		/// </summary>
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			Sink.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}

		public void FireIdentityList(string identity) {
		}

	}

}
