/*
 * Passes log, error, TLS status and server-certificate events to the IEngineHost given at
 * construction. Transfer, message, attachment, category and folder listing events are accepted and
 * dropped by empty bodies.
 */
namespace GraphMail {
	internal sealed class FolderEventForwarder : IGraphEngineHost, IMailObject {

		protected internal IEngineHost Sink;
		/// <summary>
		/// The sink is stored without a check, so a null sink only shows up as a
		/// NullReferenceException when one of the four forwarded events is raised.
		/// </summary>
		public FolderEventForwarder(IEngineHost sink) {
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

		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			Sink.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}

		/// <summary>
		/// This and every listing callback below it do nothing, so their data never reaches the
		/// sink.
		/// </summary>
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
		}

		public void FireMessageList(string id, string subject, string messageSender, string receivedDateTime, string sentDateTime, bool hasAttachments, string bodyContentType, string bodyContent, string bodyPreview) {
		}

		public void FireAttachmentList(string id, string name, string contentType, string contentLocation, byte[] contentBytes, string contentId, string lastModifiedDateTime, bool isInline, int size) {
		}

		public void FireCategoryList(string id, string displayName, string color) {
		}

		public void FireFolderList(string id, string displayName, string parentFolderId, int childFolderCount, int unreadItemCount, int totalItemCount) {
		}

	}

}
