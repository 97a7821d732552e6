/*
 * Forwards log, error, TLS status and certificate events to the IEngineHost given at construction.
 * Transfer, header, message-info and message-part events end in empty bodies and go nowhere.
 */
namespace GraphMail {
	internal sealed class MessageEventForwarder : IGmailEngineHost, IMailObject {

		protected internal IEngineHost Sink;
		public MessageEventForwarder(IEngineHost sink) {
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
		/// accept is passed on as the same array reference, so a sink that sets an element changes
		/// what the raising engine reads back.
		/// </summary>
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			Sink.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}

		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
		}

		public void FireMessageHeader(string field, string value) {
		}

		public void FireMessageInfo(string id, string threadId, string historyId, string internalDate, string subject, string labels, string from, string sentTo, string cc, string bcc, string snippet, int size) {
		}

		public void FireMessagePart(string id, string attachmentId, string filename, string contentType, int size, string data) {
		}

	}

}
