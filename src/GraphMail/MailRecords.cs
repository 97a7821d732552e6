namespace GraphMail {
    using System;
    using System.Collections;
    using System.Globalization;
    /// <summary>
    /// An attachment built from a file path, a stream or another mail message. All strings default
    /// to "" rather than null. The content type is either set directly or derived from a file name
    /// by ResolveContentType.
    /// </summary>
    internal class FileAttachment:
      CopyableBase {
	/// <summary>
	/// Passes "" for both strings and null for the source, so no path, extension or stream is set.
	/// </summary>
	public FileAttachment() : this("", "", null) {
	}
	/// <summary>
	/// A path alone also sets the extension derived from it.
	/// </summary>
	public FileAttachment(string filePath) : this(filePath, "", null) {
	}
	/// <summary>
	/// The first argument here is the extension and the second is the path. That is the reverse of
	/// the three-argument constructor, so the call swaps them back and a path such as "a/b.txt"
	/// still reaches filePath.
	/// </summary>
	public FileAttachment(string fileExtension, string filePath) : this(filePath, fileExtension, null) {
	}
	/// <summary>
	/// A stream has no path, so the extension given here is the only one set.
	/// </summary>
	public FileAttachment(string fileExtension, AsyncAttachmentStream source) : this("", fileExtension, source) {
	}
	int retryCount = 0;
	bool isCompressed = false;
	int contentLength = 0;
	string contentId = "";
	string contentDisposition = "";
	string contentLocation = "";
	string contentType = "";
	string filePath = "";
	string fileExtension = "";
	string fileBaseName = "";
	string altText = "";
	string transferEncoding = "";
	string charset = "";
	AsyncAttachmentStream source = null;
	byte[] rawData = null;
	/// <summary>
	/// When set, this message supplies both the bytes and the content type, overriding rawData and
	/// contentType.
	/// </summary>
	MailMessage2 sourceMessage = null;
	string description = "";

	/// <summary>
	/// Neither string may be null, because both are read through Length before anything else.
	/// Callers pass "" to mean absent, as the shorter overloads do.
	/// </summary>
	public FileAttachment(string filePath, string fileExtension, AsyncAttachmentStream source) {
		if (filePath.Length > 0) {
			SetFilePath(filePath);
			// The extension taken from the path is set first so that an explicit fileExtension,
			// applied next, replaces it.
			SetFileExtension(new FileHandle(filePath).GetName());
		}
		// This runs after the path step on purpose: a non-empty extension argument always wins
		// over the one derived from the path.
		if (fileExtension.Length > 0) {
			SetFileExtension(fileExtension);
		}
		// A null source leaves the field null; only a non-null stream is stored.
		if (source != null) {
			SetSource(source);
		}
	}

public void SetRetryCount(int value) {
	retryCount = value;
}
public void SetIsCompressed(bool value) {
	isCompressed = value;
}
/// <summary>
/// Stored as given; nothing here ties it to the length of rawData or the source content.
/// </summary>
public void SetContentLength(int value) {
	contentLength = value;
}
public void SetContentId(string value) {
	contentId = value;
}
public void SetContentDisposition(string value) {
	contentDisposition = value;
}
public void SetContentLocation(string value) {
	contentLocation = value;
}
public void SetContentType(string value) {
	contentType = value;
}
public void SetFileBaseName(string value) {
	fileBaseName = value;
}
public void SetAltText(string value) {
	altText = value;
}
public void SetTransferEncoding(string value) {
	transferEncoding = value;
}
/// <summary>
/// Stores the caller's array itself, not a copy, so later changes to that array show through.
/// </summary>
public void SetRawData(byte[] value) {
	rawData = value;
}
public void SetFilePath(string value) {
	filePath = value;
}
public void SetFileExtension(string value) {
	fileExtension = value;
}
public void SetCharset(string value) {
	charset = value;
}
public void SetSource(AsyncAttachmentStream value) {
	source = value;
}
public void SetSourceMessage(MailMessage2 value) {
	sourceMessage = value;
}
public void SetDescription(string value) {
	description = value;
}

public int GetRetryCount() {
	return retryCount;
}
public bool GetIsCompressed() {
	return isCompressed;
}
public int GetContentLength() {
	return contentLength;
}
public string GetContentId() {
	return contentId;
}
public string GetContentDisposition() {
	return contentDisposition;
}
public string GetContentLocation() {
	return contentLocation;
}
public string GetFileBaseName() {
	return fileBaseName;
}
public string GetAltText() {
	return altText;
}
public string GetTransferEncoding() {
	return transferEncoding;
}
public string GetFilePath() {
	return filePath;
}
public string GetFileExtension() {
	return fileExtension;
}
public string GetCharset() {
	return charset;
}
public AsyncAttachmentStream GetSource() {
	return source;
}
public MailMessage2 GetSourceMessage() {
	return sourceMessage;
}
public string GetDescription() {
	return description;
}

/// <summary>
/// Replaces any earlier rawData. GetRawBytes ignores it while a source message is attached.
/// </summary>
public void LoadRawData(byte[] data, int offset, int length)
{
	rawData = StringHelper.CopyRange(data, offset, length);
}

	/// <summary>
	/// A linked source message takes precedence: its content is converted and returned and rawData
	/// is not consulted. Setting raw data has no visible effect while sourceMessage is non-null.
	/// </summary>
	public byte[] GetRawBytes()
	{
		if (sourceMessage != null) return MailUtils.EncodeUtf8(sourceMessage.GetContent()); else return rawData;
	}
	/// <summary>
	/// This uses the same precedence as GetRawBytes. With a source message the message's content
	/// type is returned, so SetContentType and ResolveContentType only change what is seen once no
	/// message is linked.
	/// </summary>
	public string GetContentType()
	{
		if (sourceMessage != null) return sourceMessage.GetContentType(); else return contentType;
	}
	/// <summary>
	/// Maps a file name to a content type through the shared extension table. fileName must not be
	/// null.
	/// </summary>
	public void ResolveContentType(string fileName)
	{
		// The name is lowercased with the invariant culture so the lookup does not depend on the
		// thread culture; under Turkish rules "I" would not become "i". This lets "PHOTO.JPG"
		// match the lowercase key ".jpg".
		string extension = fileName.ToLower(CultureInfo.InvariantCulture);
		EnsureContentTypes();
		// Ordinal search for the last dot: "archive.tar.gz" splits at the dot before "gz", not at
		// the first one.
		int dotIndex = extension.LastIndexOf(".", System.StringComparison.Ordinal);
		// Only a dot past position 0 triggers the split. A name with no dot, or a name like ".pdf"
		// whose only dot is first, is looked up whole. ".pdf" then matches its key, while "pdf"
		// misses because every key starts with a dot.
		if (dotIndex > 0) extension = MailUtils.SubstringFrom(extension, dotIndex);
		// On a miss contentType is left as it was, so a type set earlier survives an unknown
		// extension.
		if (contentTypes.Contains(extension)) {
			contentType = (string) ThreadWaiter.Get(contentTypes, extension);
		}
		// This fallback applies only when nothing was set before and nothing was found. An earlier
		// non-empty type is never replaced by text/plain.
		if (contentType.Length == 0) contentType = "text/plain";
	}

	/// <summary>
	/// Builds the static extension table on first use. The table is shared by every FileAttachment,
	/// so it is filled once rather than per instance.
	/// </summary>
	private static void EnsureContentTypes()
	{
		// Returns early once the shared table exists and the check on it passes. Otherwise a fresh
		// table is built and replaces the field, so the whole list is written again.
		if (contentTypes != null && ThreadWaiter.Count(contentTypes) > 0) return;
		// Keys must stay lowercase and keep their leading dot, since ResolveContentType lowercases
		// the name before lookup and an uppercase key could never match. The alphabetical order is
		// only for reading, as a Hashtable keeps no order.
		contentTypes = new System.Collections.Hashtable();
		ThreadWaiter.Put(contentTypes, ".3g2", "video/3gpp2");
		ThreadWaiter.Put(contentTypes, ".3gp", "video/3gpp");
		ThreadWaiter.Put(contentTypes, ".3gp2", "video/3gpp2");
		ThreadWaiter.Put(contentTypes, ".3gpp", "video/3gpp");
		ThreadWaiter.Put(contentTypes, ".aa", "audio/audible");
		ThreadWaiter.Put(contentTypes, ".aac", "audio/vnd.dlna.adts");
		ThreadWaiter.Put(contentTypes, ".aax", "audio/vnd.audible.aax");
		ThreadWaiter.Put(contentTypes, ".addin", "text/xml");
		ThreadWaiter.Put(contentTypes, ".adt", "audio/vnd.dlna.adts");
		ThreadWaiter.Put(contentTypes, ".adts", "audio/vnd.dlna.adts");
		ThreadWaiter.Put(contentTypes, ".ai", "application/postscript");
		ThreadWaiter.Put(contentTypes, ".aif", "audio/aiff");
		ThreadWaiter.Put(contentTypes, ".aifc", "audio/aiff");
		ThreadWaiter.Put(contentTypes, ".aiff", "audio/aiff");
		ThreadWaiter.Put(contentTypes, ".application", "application/x-ms-application");
		ThreadWaiter.Put(contentTypes, ".asax", "application/xml");
		ThreadWaiter.Put(contentTypes, ".ascx", "application/xml");
		ThreadWaiter.Put(contentTypes, ".asf", "video/x-ms-asf");
		ThreadWaiter.Put(contentTypes, ".ashx", "application/xml");
		ThreadWaiter.Put(contentTypes, ".asmx", "application/xml");
		ThreadWaiter.Put(contentTypes, ".aspx", "application/xml");
		ThreadWaiter.Put(contentTypes, ".asx", "video/x-ms-asf");
		ThreadWaiter.Put(contentTypes, ".au", "audio/basic");
		ThreadWaiter.Put(contentTypes, ".avi", "video/avi");
		ThreadWaiter.Put(contentTypes, ".bmp", "image/bmp");
		ThreadWaiter.Put(contentTypes, ".btapp", "application/x-bittorrent-app");
		ThreadWaiter.Put(contentTypes, ".btinstall", "application/x-bittorrent-appinst");
		ThreadWaiter.Put(contentTypes, ".btkey", "application/x-bittorrent-key");
		ThreadWaiter.Put(contentTypes, ".btsearch", "application/x-bittorrentsearchdescription+xml");
		ThreadWaiter.Put(contentTypes, ".btskin", "application/x-bittorrent-skin");
		ThreadWaiter.Put(contentTypes, ".cat", "application/vnd.ms-pki.seccat");
		ThreadWaiter.Put(contentTypes, ".cd", "text/plain");
		ThreadWaiter.Put(contentTypes, ".cer", "application/x-x509-ca-cert");
		ThreadWaiter.Put(contentTypes, ".config", "application/xml");
		ThreadWaiter.Put(contentTypes, ".contact", "text/x-ms-contact");
		ThreadWaiter.Put(contentTypes, ".crl", "application/pkix-crl");
		ThreadWaiter.Put(contentTypes, ".crt", "application/x-x509-ca-cert");
		ThreadWaiter.Put(contentTypes, ".cs", "text/plain");
		ThreadWaiter.Put(contentTypes, ".csproj", "text/plain");
		ThreadWaiter.Put(contentTypes, ".css", "text/css");
		ThreadWaiter.Put(contentTypes, ".csv", "application/vnd.ms-excel");
		ThreadWaiter.Put(contentTypes, ".datasource", "application/xml");
		ThreadWaiter.Put(contentTypes, ".der", "application/x-x509-ca-cert");
		ThreadWaiter.Put(contentTypes, ".dib", "image/bmp");
		ThreadWaiter.Put(contentTypes, ".dll", "application/x-msdownload");
		ThreadWaiter.Put(contentTypes, ".doc", "application/msword");
		ThreadWaiter.Put(contentTypes, ".docm", "application/vnd.ms-word.document.macroEnabled.12");
		ThreadWaiter.Put(contentTypes, ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
		ThreadWaiter.Put(contentTypes, ".dot", "application/msword");
		ThreadWaiter.Put(contentTypes, ".dotm", "application/vnd.ms-word.template.macroEnabled.12");
		ThreadWaiter.Put(contentTypes, ".dotx", "application/vnd.openxmlformats-officedocument.wordprocessingml.template");
		ThreadWaiter.Put(contentTypes, ".dtd", "application/xml-dtd");
		ThreadWaiter.Put(contentTypes, ".dtsconfig", "text/xml");
		ThreadWaiter.Put(contentTypes, ".eps", "application/postscript");
		ThreadWaiter.Put(contentTypes, ".exe", "application/x-msdownload");
		ThreadWaiter.Put(contentTypes, ".fdf", "application/vnd.fdf");
		ThreadWaiter.Put(contentTypes, ".fif", "application/fractals");
		ThreadWaiter.Put(contentTypes, ".gif", "image/gif");
		ThreadWaiter.Put(contentTypes, ".group", "text/x-ms-group");
		ThreadWaiter.Put(contentTypes, ".hdd", "application/x-virtualbox-hdd");
		ThreadWaiter.Put(contentTypes, ".hqx", "application/mac-binhex40");
		ThreadWaiter.Put(contentTypes, ".hta", "application/hta");
		ThreadWaiter.Put(contentTypes, ".htc", "text/x-component");
		ThreadWaiter.Put(contentTypes, ".htm", "text/html");
		ThreadWaiter.Put(contentTypes, ".html", "text/html");
		ThreadWaiter.Put(contentTypes, ".hxa", "application/xml");
		ThreadWaiter.Put(contentTypes, ".hxc", "application/xml");
		ThreadWaiter.Put(contentTypes, ".hxd", "application/octet-stream");
		ThreadWaiter.Put(contentTypes, ".hxe", "application/xml");
		ThreadWaiter.Put(contentTypes, ".hxf", "application/xml");
		ThreadWaiter.Put(contentTypes, ".hxh", "application/octet-stream");
		ThreadWaiter.Put(contentTypes, ".hxi", "application/octet-stream");
		ThreadWaiter.Put(contentTypes, ".hxk", "application/xml");
		ThreadWaiter.Put(contentTypes, ".hxq", "application/octet-stream");
		ThreadWaiter.Put(contentTypes, ".hxr", "application/octet-stream");
		ThreadWaiter.Put(contentTypes, ".hxs", "application/octet-stream");
		ThreadWaiter.Put(contentTypes, ".hxt", "application/xml");
		ThreadWaiter.Put(contentTypes, ".hxv", "application/xml");
		ThreadWaiter.Put(contentTypes, ".hxw", "application/octet-stream");
		ThreadWaiter.Put(contentTypes, ".ico", "image/x-icon");
		ThreadWaiter.Put(contentTypes, ".ics", "text/calendar");
		ThreadWaiter.Put(contentTypes, ".ipa", "application/x-itunes-ipa");
		ThreadWaiter.Put(contentTypes, ".ipg", "application/x-itunes-ipg");
		ThreadWaiter.Put(contentTypes, ".ipsw", "application/x-itunes-ipsw");
		ThreadWaiter.Put(contentTypes, ".iqy", "text/x-ms-iqy");
		ThreadWaiter.Put(contentTypes, ".iss", "text/plain");
		ThreadWaiter.Put(contentTypes, ".ite", "application/x-itunes-ite");
		ThreadWaiter.Put(contentTypes, ".itlp", "application/x-itunes-itlp");
		ThreadWaiter.Put(contentTypes, ".itls", "application/x-itunes-itls");
		ThreadWaiter.Put(contentTypes, ".itms", "application/x-itunes-itms");
		ThreadWaiter.Put(contentTypes, ".itpc", "application/x-itunes-itpc");
		ThreadWaiter.Put(contentTypes, ".jfif", "image/jpeg");
		ThreadWaiter.Put(contentTypes, ".jnlp", "application/x-java-jnlp-file");
		ThreadWaiter.Put(contentTypes, ".jpe", "image/jpeg");
		ThreadWaiter.Put(contentTypes, ".jpeg", "image/jpeg");
		ThreadWaiter.Put(contentTypes, ".jpg", "image/jpeg");
		ThreadWaiter.Put(contentTypes, ".js", "application/javascript");
		ThreadWaiter.Put(contentTypes, ".latex", "application/x-latex");
		ThreadWaiter.Put(contentTypes, ".library", "ms,application/windows-library+xml");
		ThreadWaiter.Put(contentTypes, ".m1v", "video/mpeg");
		ThreadWaiter.Put(contentTypes, ".m2t", "video/vnd.dlna.mpeg-tts");
		ThreadWaiter.Put(contentTypes, ".m2ts", "video/vnd.dlna.mpeg-tts");
		ThreadWaiter.Put(contentTypes, ".m2v", "video/mpeg");
		ThreadWaiter.Put(contentTypes, ".m3u", "audio/mpegurl");
		ThreadWaiter.Put(contentTypes, ".m3u8", "audio/x-mpegurl");
		ThreadWaiter.Put(contentTypes, ".m4a", "audio/m4a");
		ThreadWaiter.Put(contentTypes, ".m4b", "audio/m4b");
		ThreadWaiter.Put(contentTypes, ".m4p", "audio/m4p");
		ThreadWaiter.Put(contentTypes, ".m4r", "audio/x-m4r");
		ThreadWaiter.Put(contentTypes, ".m4v", "video/x-m4v");
		ThreadWaiter.Put(contentTypes, ".magnet", "application/x-magnet");
		ThreadWaiter.Put(contentTypes, ".man", "application/x-troff-man");
		ThreadWaiter.Put(contentTypes, ".master", "application/xml");
		ThreadWaiter.Put(contentTypes, ".mht", "message/rfc822");
		ThreadWaiter.Put(contentTypes, ".mhtml", "message/rfc822");
		ThreadWaiter.Put(contentTypes, ".mid", "audio/mid");
		ThreadWaiter.Put(contentTypes, ".midi", "audio/mid");
		ThreadWaiter.Put(contentTypes, ".mod", "video/mpeg");
		ThreadWaiter.Put(contentTypes, ".mov", "video/quicktime");
		ThreadWaiter.Put(contentTypes, ".mp2", "audio/mpeg");
		ThreadWaiter.Put(contentTypes, ".mp2v", "video/mpeg");
		ThreadWaiter.Put(contentTypes, ".mp3", "audio/mpeg");
		ThreadWaiter.Put(contentTypes, ".mp4", "video/mp4");
		ThreadWaiter.Put(contentTypes, ".mp4v", "video/mp4");
		ThreadWaiter.Put(contentTypes, ".mpa", "video/mpeg");
		ThreadWaiter.Put(contentTypes, ".mpe", "video/mpeg");
		ThreadWaiter.Put(contentTypes, ".mpeg", "video/mpeg");
		ThreadWaiter.Put(contentTypes, ".mpf", "application/vnd.ms-mediapackage");
		ThreadWaiter.Put(contentTypes, ".mpg", "video/mpeg");
		ThreadWaiter.Put(contentTypes, ".mpv2", "video/mpeg");
		ThreadWaiter.Put(contentTypes, ".mts", "video/vnd.dlna.mpeg-tts");
		ThreadWaiter.Put(contentTypes, ".odc", "text/x-ms-odc");
		ThreadWaiter.Put(contentTypes, ".odg", "application/vnd.oasis.opendocument.graphics");
		ThreadWaiter.Put(contentTypes, ".odm", "application/vnd.oasis.opendocument.text-master");
		ThreadWaiter.Put(contentTypes, ".odp", "application/vnd.oasis.opendocument.presentation");
		ThreadWaiter.Put(contentTypes, ".ods", "application/vnd.oasis.opendocument.spreadsheet");
		ThreadWaiter.Put(contentTypes, ".odt", "application/vnd.oasis.opendocument.text");
		ThreadWaiter.Put(contentTypes, ".otg", "application/vnd.oasis.opendocument.graphics-template");
		ThreadWaiter.Put(contentTypes, ".oth", "application/vnd.oasis.opendocument.text-web");
		ThreadWaiter.Put(contentTypes, ".ots", "application/vnd.oasis.opendocument.spreadsheet-template");
		ThreadWaiter.Put(contentTypes, ".ott", "application/vnd.oasis.opendocument.text-template");
		ThreadWaiter.Put(contentTypes, ".ova", "application/x-virtualbox-ova");
		ThreadWaiter.Put(contentTypes, ".ovf", "application/x-virtualbox-ovf");
		ThreadWaiter.Put(contentTypes, ".oxt", "application/vnd.openofficeorg.extension");
		ThreadWaiter.Put(contentTypes, ".p10", "application/pkcs10");
		ThreadWaiter.Put(contentTypes, ".p12", "application/x-pkcs12");
		ThreadWaiter.Put(contentTypes, ".p7b", "application/x-pkcs7-certificates");
		ThreadWaiter.Put(contentTypes, ".p7c", "application/pkcs7-mime");
		ThreadWaiter.Put(contentTypes, ".p7m", "application/pkcs7-mime");
		ThreadWaiter.Put(contentTypes, ".p7r", "application/x-pkcs7-certreqresp");
		ThreadWaiter.Put(contentTypes, ".p7s", "application/pkcs7-signature");
		ThreadWaiter.Put(contentTypes, ".pcast", "application/x-podcast");
		ThreadWaiter.Put(contentTypes, ".pdf", "application/pdf");
		ThreadWaiter.Put(contentTypes, ".pdfxml", "application/vnd.adobe.pdfxml");
		ThreadWaiter.Put(contentTypes, ".pdx", "application/vnd.adobe.pdx");
		ThreadWaiter.Put(contentTypes, ".pfx", "application/x-pkcs12");
		ThreadWaiter.Put(contentTypes, ".pko", "application/vnd.ms-pki.pko");
		ThreadWaiter.Put(contentTypes, ".pls", "audio/scpls");
		ThreadWaiter.Put(contentTypes, ".png", "image/png");
		ThreadWaiter.Put(contentTypes, ".pot", "application/vnd.ms-powerpoint");
		ThreadWaiter.Put(contentTypes, ".potm", "application/vnd.ms-powerpoint.template.macroEnabled.12");
		ThreadWaiter.Put(contentTypes, ".potx", "application/vnd.openxmlformats-officedocument.presentationml.template");
		ThreadWaiter.Put(contentTypes, ".ppa", "application/vnd.ms-powerpoint");
		ThreadWaiter.Put(contentTypes, ".ppam", "application/vnd.ms-powerpoint.addin.macroEnabled.12");
		ThreadWaiter.Put(contentTypes, ".pps", "application/vnd.ms-powerpoint");
		ThreadWaiter.Put(contentTypes, ".ppsm", "application/vnd.ms-powerpoint.slideshow.macroEnabled.12");
		ThreadWaiter.Put(contentTypes, ".ppsx", "application/vnd.openxmlformats-officedocument.presentationml.slideshow");
		ThreadWaiter.Put(contentTypes, ".ppt", "application/vnd.ms-powerpoint");
		ThreadWaiter.Put(contentTypes, ".pptm", "application/vnd.ms-powerpoint.presentation.macroEnabled.12");
		ThreadWaiter.Put(contentTypes, ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation");
		ThreadWaiter.Put(contentTypes, ".prf", "application/pics-rules");
		ThreadWaiter.Put(contentTypes, ".ps", "application/postscript");
		ThreadWaiter.Put(contentTypes, ".psc1", "application/PowerShell");
		ThreadWaiter.Put(contentTypes, ".pwz", "application/vnd.ms-powerpoint");
		ThreadWaiter.Put(contentTypes, ".py", "text/plain");
		ThreadWaiter.Put(contentTypes, ".pyw", "text/plain");
		ThreadWaiter.Put(contentTypes, ".rat", "application/rat-file");
		ThreadWaiter.Put(contentTypes, ".rc", "text/plain");
		ThreadWaiter.Put(contentTypes, ".rc2", "text/plain");
		ThreadWaiter.Put(contentTypes, ".rct", "text/plain");
		ThreadWaiter.Put(contentTypes, ".rdlc", "application/xml");
		ThreadWaiter.Put(contentTypes, ".resx", "application/xml");
		ThreadWaiter.Put(contentTypes, ".rmi", "audio/mid");
		ThreadWaiter.Put(contentTypes, ".rmp", "application/vnd.rn-rn_music_package");
		ThreadWaiter.Put(contentTypes, ".rqy", "text/x-ms-rqy");
		ThreadWaiter.Put(contentTypes, ".rtf", "application/msword");
		ThreadWaiter.Put(contentTypes, ".sct", "text/scriptlet");
		ThreadWaiter.Put(contentTypes, ".settings", "application/xml");
		ThreadWaiter.Put(contentTypes, ".shtml", "text/html");
		ThreadWaiter.Put(contentTypes, ".sit", "application/x-stuffit");
		ThreadWaiter.Put(contentTypes, ".sitemap", "application/xml");
		ThreadWaiter.Put(contentTypes, ".skin", "application/xml");
		ThreadWaiter.Put(contentTypes, ".sldm", "application/vnd.ms-powerpoint.slide.macroEnabled.12");
		ThreadWaiter.Put(contentTypes, ".sldx", "application/vnd.openxmlformats-officedocument.presentationml.slide");
		ThreadWaiter.Put(contentTypes, ".slk", "application/vnd.ms-excel");
		ThreadWaiter.Put(contentTypes, ".sln", "text/plain");
		ThreadWaiter.Put(contentTypes, ".slupkg", "ms,application/x-ms-license");
		ThreadWaiter.Put(contentTypes, ".snd", "audio/basic");
		ThreadWaiter.Put(contentTypes, ".snippet", "application/xml");
		ThreadWaiter.Put(contentTypes, ".spc", "application/x-pkcs7-certificates");
		ThreadWaiter.Put(contentTypes, ".sst", "application/vnd.ms-pki.certstore");
		ThreadWaiter.Put(contentTypes, ".stc", "application/vnd.sun.xml.calc.template");
		ThreadWaiter.Put(contentTypes, ".std", "application/vnd.sun.xml.draw.template");
		ThreadWaiter.Put(contentTypes, ".stl", "application/vnd.ms-pki.stl");
		ThreadWaiter.Put(contentTypes, ".stw", "application/vnd.sun.xml.writer.template");
		ThreadWaiter.Put(contentTypes, ".svg", "image/svg+xml");
		ThreadWaiter.Put(contentTypes, ".sxc", "application/vnd.sun.xml.calc");
		ThreadWaiter.Put(contentTypes, ".sxd", "application/vnd.sun.xml.draw");
		ThreadWaiter.Put(contentTypes, ".sxg", "application/vnd.sun.xml.writer.global");
		ThreadWaiter.Put(contentTypes, ".sxw", "application/vnd.sun.xml.writer");
		ThreadWaiter.Put(contentTypes, ".tga", "image/targa");
		ThreadWaiter.Put(contentTypes, ".thmx", "application/vnd.ms-officetheme");
		ThreadWaiter.Put(contentTypes, ".tif", "image/tiff");
		ThreadWaiter.Put(contentTypes, ".tiff", "image/tiff");
		ThreadWaiter.Put(contentTypes, ".torrent", "application/x-bittorrent");
		ThreadWaiter.Put(contentTypes, ".ts", "video/vnd.dlna.mpeg-tts");
		ThreadWaiter.Put(contentTypes, ".tts", "video/vnd.dlna.mpeg-tts");
		ThreadWaiter.Put(contentTypes, ".txt", "text/plain");
		ThreadWaiter.Put(contentTypes, ".user", "text/plain");
		ThreadWaiter.Put(contentTypes, ".vb", "text/plain");
		ThreadWaiter.Put(contentTypes, ".vbox", "application/x-virtualbox-vbox");
		ThreadWaiter.Put(contentTypes, ".vbproj", "text/plain");
		ThreadWaiter.Put(contentTypes, ".vcf", "text/x-vcard");
		ThreadWaiter.Put(contentTypes, ".vdi", "application/x-virtualbox-vdi");
		ThreadWaiter.Put(contentTypes, ".vdp", "text/plain");
		ThreadWaiter.Put(contentTypes, ".vdproj", "text/plain");
		ThreadWaiter.Put(contentTypes, ".vhd", "application/x-virtualbox-vhd");
		ThreadWaiter.Put(contentTypes, ".vmdk", "application/x-virtualbox-vmdk");
		ThreadWaiter.Put(contentTypes, ".vor", "application/vnd.stardivision.writer");
		ThreadWaiter.Put(contentTypes, ".vscontent", "application/xml");
		ThreadWaiter.Put(contentTypes, ".vsi", "application/ms-vsi");
		ThreadWaiter.Put(contentTypes, ".vspolicy", "application/xml");
		ThreadWaiter.Put(contentTypes, ".vspolicydef", "application/xml");
		ThreadWaiter.Put(contentTypes, ".vspscc", "text/plain");
		ThreadWaiter.Put(contentTypes, ".vsscc", "text/plain");
		ThreadWaiter.Put(contentTypes, ".vssettings", "text/xml");
		ThreadWaiter.Put(contentTypes, ".vssscc", "text/plain");
		ThreadWaiter.Put(contentTypes, ".vstemplate", "text/xml");
		ThreadWaiter.Put(contentTypes, ".vsto", "application/x-ms-vsto");
		ThreadWaiter.Put(contentTypes, ".wal", "interface/x-winamp3-skin");
		ThreadWaiter.Put(contentTypes, ".wav", "audio/wav");
		ThreadWaiter.Put(contentTypes, ".wave", "audio/wav");
		ThreadWaiter.Put(contentTypes, ".wax", "audio/x-ms-wax");
		ThreadWaiter.Put(contentTypes, ".wbk", "application/msword");
		ThreadWaiter.Put(contentTypes, ".wdp", "image/vnd.ms-photo");
		ThreadWaiter.Put(contentTypes, ".website", "application/x-mswebsite");
		ThreadWaiter.Put(contentTypes, ".wiz", "application/msword");
		ThreadWaiter.Put(contentTypes, ".wlz", "interface/x-winamp-lang");
		ThreadWaiter.Put(contentTypes, ".wm", "video/x-ms-wm");
		ThreadWaiter.Put(contentTypes, ".wma", "audio/x-ms-wma");
		ThreadWaiter.Put(contentTypes, ".wmd", "application/x-ms-wmd");
		ThreadWaiter.Put(contentTypes, ".wmv", "video/x-ms-wmv");
		ThreadWaiter.Put(contentTypes, ".wmx", "video/x-ms-wmx");
		ThreadWaiter.Put(contentTypes, ".wmz", "application/x-ms-wmz");
		ThreadWaiter.Put(contentTypes, ".wpl", "application/vnd.ms-wpl");
		ThreadWaiter.Put(contentTypes, ".wsc", "text/scriptlet");
		ThreadWaiter.Put(contentTypes, ".wsdl", "application/xml");
		ThreadWaiter.Put(contentTypes, ".wsz", "interface/x-winamp-skin");
		ThreadWaiter.Put(contentTypes, ".wvx", "video/x-ms-wvx");
		ThreadWaiter.Put(contentTypes, ".xaml", "application/xaml+xml");
		ThreadWaiter.Put(contentTypes, ".xbap", "application/x-ms-xbap");
		ThreadWaiter.Put(contentTypes, ".xdp", "application/vnd.adobe.xdp+xml");
		ThreadWaiter.Put(contentTypes, ".xdr", "application/xml");
		ThreadWaiter.Put(contentTypes, ".xfdf", "application/vnd.adobe.xfdf");
		ThreadWaiter.Put(contentTypes, ".xht", "application/xhtml+xml");
		ThreadWaiter.Put(contentTypes, ".xhtml", "application/xhtml+xml");
		ThreadWaiter.Put(contentTypes, ".xla", "application/vnd.ms-excel");
		ThreadWaiter.Put(contentTypes, ".xlam", "application/vnd.ms-excel.addin.macroEnabled.12");
		ThreadWaiter.Put(contentTypes, ".xld", "application/vnd.ms-excel");
		ThreadWaiter.Put(contentTypes, ".xlk", "application/vnd.ms-excel");
		ThreadWaiter.Put(contentTypes, ".xll", "application/vnd.ms-excel");
		ThreadWaiter.Put(contentTypes, ".xlm", "application/vnd.ms-excel");
		ThreadWaiter.Put(contentTypes, ".xls", "application/vnd.ms-excel");
		ThreadWaiter.Put(contentTypes, ".xlsb", "application/vnd.ms-excel.sheet.binary.macroEnabled.12");
		ThreadWaiter.Put(contentTypes, ".xlsm", "application/vnd.ms-excel.sheet.macroEnabled.12");
		ThreadWaiter.Put(contentTypes, ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
		ThreadWaiter.Put(contentTypes, ".xlt", "application/vnd.ms-excel");
		ThreadWaiter.Put(contentTypes, ".xltm", "application/vnd.ms-excel.template.macroEnabled.12");
		ThreadWaiter.Put(contentTypes, ".xltx", "application/vnd.openxmlformats-officedocument.spreadsheetml.template");
		ThreadWaiter.Put(contentTypes, ".xlw", "application/vnd.ms-excel");
		ThreadWaiter.Put(contentTypes, ".xml", "text/xml");
		ThreadWaiter.Put(contentTypes, ".xrm", "ms,text/xml");
		ThreadWaiter.Put(contentTypes, ".xsc", "application/xml");
		ThreadWaiter.Put(contentTypes, ".xsd", "application/xml");
		ThreadWaiter.Put(contentTypes, ".xsl", "text/xml");
		ThreadWaiter.Put(contentTypes, ".xslt", "application/xml");
		ThreadWaiter.Put(contentTypes, ".xss", "application/xml");
	}
	/// <summary>
	/// Static and filled by EnsureContentTypes; it stays null until the first ResolveContentType
	/// call.
	/// </summary>
	static System.Collections.Hashtable contentTypes;
    }
    /// <summary>
    /// Holds one recipient. Each field starts as "" and accepts any string, with no check on
    /// address format.
    /// </summary>
    internal sealed class RecipientInfo:
      CopyableBase
  {
public string GetDisplayName()
{
	return displayName;
}

public string GetEmailAddress()
{
	return emailAddress;
}
public string GetRecipientType()
{
	return recipientType;
}

public void SetDisplayName(string value)
{
	displayName = value;
}

public void SetEmailAddress(string value)
{
	emailAddress = value;
}

public void SetRecipientType(string value)
{
	recipientType = value;
}

	string displayName = "";
	string emailAddress = "";
	string recipientType = "";
    }
    /// <summary>
    /// Holds attachment details. Numeric fields start at 0 and strings at "", and setters store
    /// values unchecked, including negative sizes.
    /// </summary>
    internal sealed class AttachmentInfo2:
      CopyableBase
  {

	int sizeBytes = 0;
	int ordinal = 0;
	int flags = 0;
	string name = "";
	string mediaId = "";
	string url = "";
	string title = "";
	string summary = "";
	string reference = "";
	string note = "";
	string hint = "";

public void SetSizeBytes(int value)
{
	sizeBytes = value;
}

public void SetOrdinal(int value)
{
	ordinal = value;
}

public void SetFlags(int value)
{
	flags = value;
}

public void SetName(string value)
{
	name = value;
}

public void SetMediaId(string value)
{
	mediaId = value;
}

public void SetUrl(string value)
{
	url = value;
}

public void SetNote(string value)
{
	note = value;
}


public int GetSizeBytes()
{
	return sizeBytes;
}

public int GetOrdinal()
{
	return ordinal;
}

public int GetFlags()
{
	return flags;
}

public string GetName()
{
	return name;
}

public string GetMediaId()
{
	return mediaId;
}

public string GetUrl()
{
	return url;
}

public string GetTitle()
{
	return title;
}

public string GetSummary()
{
	return summary;
}

public string GetReference()
{
	return reference;
}

public string GetNote()
{
	return note;
}

public string GetHint()
{
	return hint;
}
    }
    /// <summary>
    /// A message whose setters record the name of each field they assign, so a caller can later
    /// tell which fields were set since the last ClearChanges.
    /// </summary>
    internal sealed class MailMessage2:
      CopyableBase
  {
  /// <summary>
  /// Each name is kept once however often its setter runs.
  /// </summary>
  private void MarkChanged(string field)
  {
	if (!changedFields.Contains(field))
	(changedFields).Add(field);
  }

  /// <summary>
  /// Pass the exact string the setter uses, e.g. "isRead" for SetIsRead.
  /// </summary>
  public bool IsChanged(string field)
  {
	return changedFields.Contains(field);
  }

  /// <summary>
  /// Only the change list is emptied; field values stay as they are. After filling a message from a
  /// received copy, call this so the loaded fields do not look like edits.
  /// </summary>
  public void ClearChanges()
  {
	changedFields.Clear();
  }

  /// <summary>
  /// Every setter marks its field even when the new value equals the old one, so assigning the same
  /// subject again still counts as a change.
  /// </summary>
  public void SetHasAttachments(bool value)
  {
	hasAttachments = value;
	MarkChanged("hasAttachments");
  }

  public void SetIsDeliveryReceiptRequested(bool value)
  {
	isDeliveryReceiptRequested = value;
	MarkChanged("isDeliveryReceiptRequested");
  }

  public void SetIsDraft(bool value)
  {
	isDraft = value;
	MarkChanged("isDraft");
  }

  public void SetIsRead(bool value)
  {
	isRead = value;
	MarkChanged("isRead");
  }

  public void SetIsReadReceiptRequested(bool value)
  {
	isReadReceiptRequested = value;
	MarkChanged("isReadReceiptRequested");
  }

  /// <summary>
  /// The recipient list is stored as one string as given; the setter does not parse or validate it.
  /// </summary>
  public void SetBccRecipients(string value)
  {
	bccRecipients = value;
	MarkChanged("bccRecipients");
  }

  public void SetContent(string value)
  {
	content = value;
	MarkChanged("content");
  }

  public void SetContentType(string value)
  {
	contentType = value;
	MarkChanged("contentType");
  }

  public void SetBodyPreview(string value)
  {
	bodyPreview = value;
	MarkChanged("bodyPreview");
  }

  public void SetCategories(string value)
  {
	categories = value;
	MarkChanged("categories");
  }

  public void SetCcRecipients(string value)
  {
	ccRecipients = value;
	MarkChanged("ccRecipients");
  }

  public void SetConversationId(string value)
  {
	conversationId = value;
	MarkChanged("conversationId");
  }

  public void SetConversationIndex(string value)
  {
	conversationIndex = value;
	MarkChanged("conversationIndex");
  }

  /// <summary>
  /// Date-time values are kept as strings exactly as passed; no parsing or format check happens
  /// here.
  /// </summary>
  public void SetCreatedDateTime(string value)
  {
	createdDateTime = value;
	MarkChanged("createdDateTime");
  }

  public void SetChangeKey(string value)
  {
	changeKey = value;
	MarkChanged("changeKey");
  }

  public void SetFlagStatus(string value)
  {
	flagStatus = value;
	MarkChanged("flagStatus");
  }

  public void SetFrom(string value)
  {
	from = value;
	MarkChanged("from");
  }

  /// <summary>
  /// Identifier fields such as id and changeKey are tracked like any other field, so loading them
  /// marks them too.
  /// </summary>
  public void SetId(string value)
  {
	id = value;
	MarkChanged("id");
  }

  public void SetImportance(string value)
  {
	importance = value;
	MarkChanged("importance");
  }

  public void SetInferenceClassification(string value)
  {
	inferenceClassification = value;
	MarkChanged("inferenceClassification");
  }

  public void SetInternetMessageHeaders(string value)
  {
	internetMessageHeaders = value;
	MarkChanged("internetMessageHeaders");
  }

  public void SetInternetMessageId(string value)
  {
	internetMessageId = value;
	MarkChanged("internetMessageId");
  }

  public void SetLastModifiedDateTime(string value)
  {
	lastModifiedDateTime = value;
	MarkChanged("lastModifiedDateTime");
  }

  public void SetParentFolderId(string value)
  {
	parentFolderId = value;
	MarkChanged("parentFolderId");
  }

  public void SetReceivedDateTime(string value)
  {
	receivedDateTime = value;
	MarkChanged("receivedDateTime");
  }

  public void SetReplyTo(string value)
  {
	replyTo = value;
	MarkChanged("replyTo");
  }

  public void SetSender(string value)
  {
	sender = value;
	MarkChanged("sender");
  }

  public void SetSentDateTime(string value)
  {
	sentDateTime = value;
	MarkChanged("sentDateTime");
  }

  public void SetSubject(string value)
  {
	subject = value;
	MarkChanged("subject");
  }

  public void SetToRecipients(string value)
  {
	toRecipients = value;
	MarkChanged("toRecipients");
  }

  public void SetWebLink(string value)
  {
	webLink = value;
	MarkChanged("webLink");
  }

  public void SetJson(string value)
  {
	json = value;
	MarkChanged("json");
  }


  public bool HasAttachments()
  {
	return hasAttachments;
  }

  public bool IsDeliveryReceiptRequested()
  {
	return isDeliveryReceiptRequested;
  }

  public bool IsDraft()
  {
	return isDraft;
  }

  public bool IsRead()
  {
	return isRead;
  }

  public bool IsReadReceiptRequested()
  {
	return isReadReceiptRequested;
  }

  public string GetBccRecipients()
  {
	return bccRecipients;
  }

  public string GetContent()
  {
	return content;
  }

  public string GetContentType()
  {
	return contentType;
  }

  public string GetBodyPreview()
  {
	return bodyPreview;
  }

  public string GetCategories()
  {
	return categories;
  }

  public string GetCcRecipients()
  {
	return ccRecipients;
  }

  public string GetConversationId()
  {
	return conversationId;
  }

  public string GetConversationIndex()
  {
	return conversationIndex;
  }

  public string GetCreatedDateTime()
  {
	return createdDateTime;
  }

  public string GetFlagStatus()
  {
	return flagStatus;
  }

  public string GetFrom()
  {
	return from;
  }

  public string GetId()
  {
	return id;
  }

  public string GetImportance()
  {
	return importance;
  }

  public string GetInferenceClassification()
  {
	return inferenceClassification;
  }

  public string GetInternetMessageHeaders()
  {
	return internetMessageHeaders;
  }

  public string GetInternetMessageId()
  {
	return internetMessageId;
  }

  public string GetLastModifiedDateTime()
  {
	return lastModifiedDateTime;
  }

  public string GetParentFolderId()
  {
	return parentFolderId;
  }

  public string GetReceivedDateTime()
  {
	return receivedDateTime;
  }

  public string GetReplyTo()
  {
	return replyTo;
  }

  public string GetSender()
  {
	return sender;
  }

  public string GetSentDateTime()
  {
	return sentDateTime;
  }

  public string GetSubject()
  {
	return subject;
  }

  public string GetToRecipients()
  {
	return toRecipients;
  }

  public string GetWebLink()
  {
	return webLink;
  }

  public string GetJson()
  {
	return json;
  }

	/// <summary>
	/// Starts empty, so a new message reports no changes until a setter runs.
	/// </summary>
	ItemList changedFields = new ItemList();
	bool hasAttachments = false;
	bool isDeliveryReceiptRequested = false;
	bool isDraft = false;
	bool isRead = false;
	bool isReadReceiptRequested = false;
	string bccRecipients = "";
	string content = "";
	string contentType = "";
	string bodyPreview = "";
	string categories = "";
	string ccRecipients = "";
	string changeKey = "";
	string conversationId = "";
	string conversationIndex = "";
	string createdDateTime = "";
	string flagStatus = "";
	string from = "";
	string id = "";
	string importance = "";
	string inferenceClassification = "";
	string internetMessageHeaders = "";
	string internetMessageId = "";
	string lastModifiedDateTime = "";
	string parentFolderId = "";
	string receivedDateTime = "";
	string replyTo = "";
	string sender = "";
	string sentDateTime = "";
	string subject = "";
	string toRecipients = "";
	string webLink = "";
	string json = "";
    }
}
