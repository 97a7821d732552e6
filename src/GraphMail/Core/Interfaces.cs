namespace GraphMail
{
	/// <summary>
	/// Marks the components and forwarders; nothing is called through it.
	/// </summary>
	internal interface IMailObject
	{
	}

	/// <summary>
	/// The log, error and TLS events every engine reports to its owner.
	/// </summary>
	internal interface IEngineHost
	{
		void FireLog(int logLevel, string message, string logType);
		void FireError(int errorCode, string description);
		void FireSSLStatus(string message);
		void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
	}

	/// <summary>
	/// The owner of the Amazon SES engine.
	/// </summary>
	internal interface ISesEngineHost : IEngineHost
	{
		void FireIdentityList(string identity);
	}

	/// <summary>
	/// The owner of the Gmail engine.
	/// </summary>
	internal interface IGmailEngineHost : IEngineHost
	{
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireMessageHeader(string field, string value);
		void FireMessageInfo(string id, string threadId, string historyId, string internalDate, string subject, string labels, string from, string sentTo, string cc, string bcc, string snippet, int size);
		void FireMessagePart(string id, string attachmentId, string filename, string contentType, int size, string data);
	}

	/// <summary>
	/// The owner of the Microsoft Graph engine.
	/// </summary>
	internal interface IGraphEngineHost : IEngineHost
	{
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireMessageList(string id, string subject, string messageSender, string receivedDateTime, string sentDateTime, bool hasAttachments, string bodyContentType, string bodyContent, string bodyPreview);
		void FireAttachmentList(string id, string name, string contentType, string contentLocation, byte[] contentBytes, string contentId, string lastModifiedDateTime, bool isInline, int size);
		void FireCategoryList(string id, string displayName, string color);
		void FireFolderList(string id, string displayName, string parentFolderId, int childFolderCount, int unreadItemCount, int totalItemCount);
	}
}
