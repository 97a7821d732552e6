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
	public FileAttachment(string fileExtension, AttachmentStream2 source) : this("", fileExtension, source) {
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
	AttachmentStream2 source = null;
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
	public FileAttachment(string filePath, string fileExtension, AttachmentStream2 source) {
		if (filePath.Length > 0) {
			SetFilePath(filePath);
			// The extension taken from the path is set first so that an explicit fileExtension,
			// applied next, replaces it.
			SetFileExtension(new FallbackHandler(filePath).u());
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
public void SetSource(AttachmentStream2 value) {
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
public AttachmentStream2 GetSource() {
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
	rawData = StringHelper.d(data, offset, length);
}

	/// <summary>
	/// A linked source message takes precedence: its content is converted and returned and rawData
	/// is not consulted. Setting raw data has no visible effect while sourceMessage is non-null.
	/// </summary>
	public byte[] GetRawBytes()
	{
		if (sourceMessage != null) return StringHelper.DT(sourceMessage.GetContent()); else return rawData;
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
		if (dotIndex > 0) extension = StringHelper.Gk(extension, dotIndex);
		// On a miss contentType is left as it was, so a type set earlier survives an unknown
		// extension.
		if (contentTypes.Contains(extension)) {
			contentType = (string) ThreadWaiter.R(contentTypes, extension);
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
		if (contentTypes != null && ThreadWaiter.a(contentTypes) > 0) return;
		// Keys must stay lowercase and keep their leading dot, since ResolveContentType lowercases
		// the name before lookup and an uppercase key could never match. The alphabetical order is
		// only for reading, as a Hashtable keeps no order.
		contentTypes = new System.Collections.Hashtable();
		ThreadWaiter.h(contentTypes, ".3g2", "video/3gpp2");
		ThreadWaiter.h(contentTypes, ".3gp", "video/3gpp");
		ThreadWaiter.h(contentTypes, ".3gp2", "video/3gpp2");
		ThreadWaiter.h(contentTypes, ".3gpp", "video/3gpp");
		ThreadWaiter.h(contentTypes, ".aa", "audio/audible");
		ThreadWaiter.h(contentTypes, ".aac", "audio/vnd.dlna.adts");
		ThreadWaiter.h(contentTypes, ".aax", "audio/vnd.audible.aax");
		ThreadWaiter.h(contentTypes, ".addin", "text/xml");
		ThreadWaiter.h(contentTypes, ".adt", "audio/vnd.dlna.adts");
		ThreadWaiter.h(contentTypes, ".adts", "audio/vnd.dlna.adts");
		ThreadWaiter.h(contentTypes, ".ai", "application/postscript");
		ThreadWaiter.h(contentTypes, ".aif", "audio/aiff");
		ThreadWaiter.h(contentTypes, ".aifc", "audio/aiff");
		ThreadWaiter.h(contentTypes, ".aiff", "audio/aiff");
		ThreadWaiter.h(contentTypes, ".application", "application/x-ms-application");
		ThreadWaiter.h(contentTypes, ".asax", "application/xml");
		ThreadWaiter.h(contentTypes, ".ascx", "application/xml");
		ThreadWaiter.h(contentTypes, ".asf", "video/x-ms-asf");
		ThreadWaiter.h(contentTypes, ".ashx", "application/xml");
		ThreadWaiter.h(contentTypes, ".asmx", "application/xml");
		ThreadWaiter.h(contentTypes, ".aspx", "application/xml");
		ThreadWaiter.h(contentTypes, ".asx", "video/x-ms-asf");
		ThreadWaiter.h(contentTypes, ".au", "audio/basic");
		ThreadWaiter.h(contentTypes, ".avi", "video/avi");
		ThreadWaiter.h(contentTypes, ".bmp", "image/bmp");
		ThreadWaiter.h(contentTypes, ".btapp", "application/x-bittorrent-app");
		ThreadWaiter.h(contentTypes, ".btinstall", "application/x-bittorrent-appinst");
		ThreadWaiter.h(contentTypes, ".btkey", "application/x-bittorrent-key");
		ThreadWaiter.h(contentTypes, ".btsearch", "application/x-bittorrentsearchdescription+xml");
		ThreadWaiter.h(contentTypes, ".btskin", "application/x-bittorrent-skin");
		ThreadWaiter.h(contentTypes, ".cat", "application/vnd.ms-pki.seccat");
		ThreadWaiter.h(contentTypes, ".cd", "text/plain");
		ThreadWaiter.h(contentTypes, ".cer", "application/x-x509-ca-cert");
		ThreadWaiter.h(contentTypes, ".config", "application/xml");
		ThreadWaiter.h(contentTypes, ".contact", "text/x-ms-contact");
		ThreadWaiter.h(contentTypes, ".crl", "application/pkix-crl");
		ThreadWaiter.h(contentTypes, ".crt", "application/x-x509-ca-cert");
		ThreadWaiter.h(contentTypes, ".cs", "text/plain");
		ThreadWaiter.h(contentTypes, ".csproj", "text/plain");
		ThreadWaiter.h(contentTypes, ".css", "text/css");
		ThreadWaiter.h(contentTypes, ".csv", "application/vnd.ms-excel");
		ThreadWaiter.h(contentTypes, ".datasource", "application/xml");
		ThreadWaiter.h(contentTypes, ".der", "application/x-x509-ca-cert");
		ThreadWaiter.h(contentTypes, ".dib", "image/bmp");
		ThreadWaiter.h(contentTypes, ".dll", "application/x-msdownload");
		ThreadWaiter.h(contentTypes, ".doc", "application/msword");
		ThreadWaiter.h(contentTypes, ".docm", "application/vnd.ms-word.document.macroEnabled.12");
		ThreadWaiter.h(contentTypes, ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
		ThreadWaiter.h(contentTypes, ".dot", "application/msword");
		ThreadWaiter.h(contentTypes, ".dotm", "application/vnd.ms-word.template.macroEnabled.12");
		ThreadWaiter.h(contentTypes, ".dotx", "application/vnd.openxmlformats-officedocument.wordprocessingml.template");
		ThreadWaiter.h(contentTypes, ".dtd", "application/xml-dtd");
		ThreadWaiter.h(contentTypes, ".dtsconfig", "text/xml");
		ThreadWaiter.h(contentTypes, ".eps", "application/postscript");
		ThreadWaiter.h(contentTypes, ".exe", "application/x-msdownload");
		ThreadWaiter.h(contentTypes, ".fdf", "application/vnd.fdf");
		ThreadWaiter.h(contentTypes, ".fif", "application/fractals");
		ThreadWaiter.h(contentTypes, ".gif", "image/gif");
		ThreadWaiter.h(contentTypes, ".group", "text/x-ms-group");
		ThreadWaiter.h(contentTypes, ".hdd", "application/x-virtualbox-hdd");
		ThreadWaiter.h(contentTypes, ".hqx", "application/mac-binhex40");
		ThreadWaiter.h(contentTypes, ".hta", "application/hta");
		ThreadWaiter.h(contentTypes, ".htc", "text/x-component");
		ThreadWaiter.h(contentTypes, ".htm", "text/html");
		ThreadWaiter.h(contentTypes, ".html", "text/html");
		ThreadWaiter.h(contentTypes, ".hxa", "application/xml");
		ThreadWaiter.h(contentTypes, ".hxc", "application/xml");
		ThreadWaiter.h(contentTypes, ".hxd", "application/octet-stream");
		ThreadWaiter.h(contentTypes, ".hxe", "application/xml");
		ThreadWaiter.h(contentTypes, ".hxf", "application/xml");
		ThreadWaiter.h(contentTypes, ".hxh", "application/octet-stream");
		ThreadWaiter.h(contentTypes, ".hxi", "application/octet-stream");
		ThreadWaiter.h(contentTypes, ".hxk", "application/xml");
		ThreadWaiter.h(contentTypes, ".hxq", "application/octet-stream");
		ThreadWaiter.h(contentTypes, ".hxr", "application/octet-stream");
		ThreadWaiter.h(contentTypes, ".hxs", "application/octet-stream");
		ThreadWaiter.h(contentTypes, ".hxt", "application/xml");
		ThreadWaiter.h(contentTypes, ".hxv", "application/xml");
		ThreadWaiter.h(contentTypes, ".hxw", "application/octet-stream");
		ThreadWaiter.h(contentTypes, ".ico", "image/x-icon");
		ThreadWaiter.h(contentTypes, ".ics", "text/calendar");
		ThreadWaiter.h(contentTypes, ".ipa", "application/x-itunes-ipa");
		ThreadWaiter.h(contentTypes, ".ipg", "application/x-itunes-ipg");
		ThreadWaiter.h(contentTypes, ".ipsw", "application/x-itunes-ipsw");
		ThreadWaiter.h(contentTypes, ".iqy", "text/x-ms-iqy");
		ThreadWaiter.h(contentTypes, ".iss", "text/plain");
		ThreadWaiter.h(contentTypes, ".ite", "application/x-itunes-ite");
		ThreadWaiter.h(contentTypes, ".itlp", "application/x-itunes-itlp");
		ThreadWaiter.h(contentTypes, ".itls", "application/x-itunes-itls");
		ThreadWaiter.h(contentTypes, ".itms", "application/x-itunes-itms");
		ThreadWaiter.h(contentTypes, ".itpc", "application/x-itunes-itpc");
		ThreadWaiter.h(contentTypes, ".jfif", "image/jpeg");
		ThreadWaiter.h(contentTypes, ".jnlp", "application/x-java-jnlp-file");
		ThreadWaiter.h(contentTypes, ".jpe", "image/jpeg");
		ThreadWaiter.h(contentTypes, ".jpeg", "image/jpeg");
		ThreadWaiter.h(contentTypes, ".jpg", "image/jpeg");
		ThreadWaiter.h(contentTypes, ".js", "application/javascript");
		ThreadWaiter.h(contentTypes, ".latex", "application/x-latex");
		ThreadWaiter.h(contentTypes, ".library", "ms,application/windows-library+xml");
		ThreadWaiter.h(contentTypes, ".m1v", "video/mpeg");
		ThreadWaiter.h(contentTypes, ".m2t", "video/vnd.dlna.mpeg-tts");
		ThreadWaiter.h(contentTypes, ".m2ts", "video/vnd.dlna.mpeg-tts");
		ThreadWaiter.h(contentTypes, ".m2v", "video/mpeg");
		ThreadWaiter.h(contentTypes, ".m3u", "audio/mpegurl");
		ThreadWaiter.h(contentTypes, ".m3u8", "audio/x-mpegurl");
		ThreadWaiter.h(contentTypes, ".m4a", "audio/m4a");
		ThreadWaiter.h(contentTypes, ".m4b", "audio/m4b");
		ThreadWaiter.h(contentTypes, ".m4p", "audio/m4p");
		ThreadWaiter.h(contentTypes, ".m4r", "audio/x-m4r");
		ThreadWaiter.h(contentTypes, ".m4v", "video/x-m4v");
		ThreadWaiter.h(contentTypes, ".magnet", "application/x-magnet");
		ThreadWaiter.h(contentTypes, ".man", "application/x-troff-man");
		ThreadWaiter.h(contentTypes, ".master", "application/xml");
		ThreadWaiter.h(contentTypes, ".mht", "message/rfc822");
		ThreadWaiter.h(contentTypes, ".mhtml", "message/rfc822");
		ThreadWaiter.h(contentTypes, ".mid", "audio/mid");
		ThreadWaiter.h(contentTypes, ".midi", "audio/mid");
		ThreadWaiter.h(contentTypes, ".mod", "video/mpeg");
		ThreadWaiter.h(contentTypes, ".mov", "video/quicktime");
		ThreadWaiter.h(contentTypes, ".mp2", "audio/mpeg");
		ThreadWaiter.h(contentTypes, ".mp2v", "video/mpeg");
		ThreadWaiter.h(contentTypes, ".mp3", "audio/mpeg");
		ThreadWaiter.h(contentTypes, ".mp4", "video/mp4");
		ThreadWaiter.h(contentTypes, ".mp4v", "video/mp4");
		ThreadWaiter.h(contentTypes, ".mpa", "video/mpeg");
		ThreadWaiter.h(contentTypes, ".mpe", "video/mpeg");
		ThreadWaiter.h(contentTypes, ".mpeg", "video/mpeg");
		ThreadWaiter.h(contentTypes, ".mpf", "application/vnd.ms-mediapackage");
		ThreadWaiter.h(contentTypes, ".mpg", "video/mpeg");
		ThreadWaiter.h(contentTypes, ".mpv2", "video/mpeg");
		ThreadWaiter.h(contentTypes, ".mts", "video/vnd.dlna.mpeg-tts");
		ThreadWaiter.h(contentTypes, ".odc", "text/x-ms-odc");
		ThreadWaiter.h(contentTypes, ".odg", "application/vnd.oasis.opendocument.graphics");
		ThreadWaiter.h(contentTypes, ".odm", "application/vnd.oasis.opendocument.text-master");
		ThreadWaiter.h(contentTypes, ".odp", "application/vnd.oasis.opendocument.presentation");
		ThreadWaiter.h(contentTypes, ".ods", "application/vnd.oasis.opendocument.spreadsheet");
		ThreadWaiter.h(contentTypes, ".odt", "application/vnd.oasis.opendocument.text");
		ThreadWaiter.h(contentTypes, ".otg", "application/vnd.oasis.opendocument.graphics-template");
		ThreadWaiter.h(contentTypes, ".oth", "application/vnd.oasis.opendocument.text-web");
		ThreadWaiter.h(contentTypes, ".ots", "application/vnd.oasis.opendocument.spreadsheet-template");
		ThreadWaiter.h(contentTypes, ".ott", "application/vnd.oasis.opendocument.text-template");
		ThreadWaiter.h(contentTypes, ".ova", "application/x-virtualbox-ova");
		ThreadWaiter.h(contentTypes, ".ovf", "application/x-virtualbox-ovf");
		ThreadWaiter.h(contentTypes, ".oxt", "application/vnd.openofficeorg.extension");
		ThreadWaiter.h(contentTypes, ".p10", "application/pkcs10");
		ThreadWaiter.h(contentTypes, ".p12", "application/x-pkcs12");
		ThreadWaiter.h(contentTypes, ".p7b", "application/x-pkcs7-certificates");
		ThreadWaiter.h(contentTypes, ".p7c", "application/pkcs7-mime");
		ThreadWaiter.h(contentTypes, ".p7m", "application/pkcs7-mime");
		ThreadWaiter.h(contentTypes, ".p7r", "application/x-pkcs7-certreqresp");
		ThreadWaiter.h(contentTypes, ".p7s", "application/pkcs7-signature");
		ThreadWaiter.h(contentTypes, ".pcast", "application/x-podcast");
		ThreadWaiter.h(contentTypes, ".pdf", "application/pdf");
		ThreadWaiter.h(contentTypes, ".pdfxml", "application/vnd.adobe.pdfxml");
		ThreadWaiter.h(contentTypes, ".pdx", "application/vnd.adobe.pdx");
		ThreadWaiter.h(contentTypes, ".pfx", "application/x-pkcs12");
		ThreadWaiter.h(contentTypes, ".pko", "application/vnd.ms-pki.pko");
		ThreadWaiter.h(contentTypes, ".pls", "audio/scpls");
		ThreadWaiter.h(contentTypes, ".png", "image/png");
		ThreadWaiter.h(contentTypes, ".pot", "application/vnd.ms-powerpoint");
		ThreadWaiter.h(contentTypes, ".potm", "application/vnd.ms-powerpoint.template.macroEnabled.12");
		ThreadWaiter.h(contentTypes, ".potx", "application/vnd.openxmlformats-officedocument.presentationml.template");
		ThreadWaiter.h(contentTypes, ".ppa", "application/vnd.ms-powerpoint");
		ThreadWaiter.h(contentTypes, ".ppam", "application/vnd.ms-powerpoint.addin.macroEnabled.12");
		ThreadWaiter.h(contentTypes, ".pps", "application/vnd.ms-powerpoint");
		ThreadWaiter.h(contentTypes, ".ppsm", "application/vnd.ms-powerpoint.slideshow.macroEnabled.12");
		ThreadWaiter.h(contentTypes, ".ppsx", "application/vnd.openxmlformats-officedocument.presentationml.slideshow");
		ThreadWaiter.h(contentTypes, ".ppt", "application/vnd.ms-powerpoint");
		ThreadWaiter.h(contentTypes, ".pptm", "application/vnd.ms-powerpoint.presentation.macroEnabled.12");
		ThreadWaiter.h(contentTypes, ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation");
		ThreadWaiter.h(contentTypes, ".prf", "application/pics-rules");
		ThreadWaiter.h(contentTypes, ".ps", "application/postscript");
		ThreadWaiter.h(contentTypes, ".psc1", "application/PowerShell");
		ThreadWaiter.h(contentTypes, ".pwz", "application/vnd.ms-powerpoint");
		ThreadWaiter.h(contentTypes, ".py", "text/plain");
		ThreadWaiter.h(contentTypes, ".pyw", "text/plain");
		ThreadWaiter.h(contentTypes, ".rat", "application/rat-file");
		ThreadWaiter.h(contentTypes, ".rc", "text/plain");
		ThreadWaiter.h(contentTypes, ".rc2", "text/plain");
		ThreadWaiter.h(contentTypes, ".rct", "text/plain");
		ThreadWaiter.h(contentTypes, ".rdlc", "application/xml");
		ThreadWaiter.h(contentTypes, ".resx", "application/xml");
		ThreadWaiter.h(contentTypes, ".rmi", "audio/mid");
		ThreadWaiter.h(contentTypes, ".rmp", "application/vnd.rn-rn_music_package");
		ThreadWaiter.h(contentTypes, ".rqy", "text/x-ms-rqy");
		ThreadWaiter.h(contentTypes, ".rtf", "application/msword");
		ThreadWaiter.h(contentTypes, ".sct", "text/scriptlet");
		ThreadWaiter.h(contentTypes, ".settings", "application/xml");
		ThreadWaiter.h(contentTypes, ".shtml", "text/html");
		ThreadWaiter.h(contentTypes, ".sit", "application/x-stuffit");
		ThreadWaiter.h(contentTypes, ".sitemap", "application/xml");
		ThreadWaiter.h(contentTypes, ".skin", "application/xml");
		ThreadWaiter.h(contentTypes, ".sldm", "application/vnd.ms-powerpoint.slide.macroEnabled.12");
		ThreadWaiter.h(contentTypes, ".sldx", "application/vnd.openxmlformats-officedocument.presentationml.slide");
		ThreadWaiter.h(contentTypes, ".slk", "application/vnd.ms-excel");
		ThreadWaiter.h(contentTypes, ".sln", "text/plain");
		ThreadWaiter.h(contentTypes, ".slupkg", "ms,application/x-ms-license");
		ThreadWaiter.h(contentTypes, ".snd", "audio/basic");
		ThreadWaiter.h(contentTypes, ".snippet", "application/xml");
		ThreadWaiter.h(contentTypes, ".spc", "application/x-pkcs7-certificates");
		ThreadWaiter.h(contentTypes, ".sst", "application/vnd.ms-pki.certstore");
		ThreadWaiter.h(contentTypes, ".stc", "application/vnd.sun.xml.calc.template");
		ThreadWaiter.h(contentTypes, ".std", "application/vnd.sun.xml.draw.template");
		ThreadWaiter.h(contentTypes, ".stl", "application/vnd.ms-pki.stl");
		ThreadWaiter.h(contentTypes, ".stw", "application/vnd.sun.xml.writer.template");
		ThreadWaiter.h(contentTypes, ".svg", "image/svg+xml");
		ThreadWaiter.h(contentTypes, ".sxc", "application/vnd.sun.xml.calc");
		ThreadWaiter.h(contentTypes, ".sxd", "application/vnd.sun.xml.draw");
		ThreadWaiter.h(contentTypes, ".sxg", "application/vnd.sun.xml.writer.global");
		ThreadWaiter.h(contentTypes, ".sxw", "application/vnd.sun.xml.writer");
		ThreadWaiter.h(contentTypes, ".tga", "image/targa");
		ThreadWaiter.h(contentTypes, ".thmx", "application/vnd.ms-officetheme");
		ThreadWaiter.h(contentTypes, ".tif", "image/tiff");
		ThreadWaiter.h(contentTypes, ".tiff", "image/tiff");
		ThreadWaiter.h(contentTypes, ".torrent", "application/x-bittorrent");
		ThreadWaiter.h(contentTypes, ".ts", "video/vnd.dlna.mpeg-tts");
		ThreadWaiter.h(contentTypes, ".tts", "video/vnd.dlna.mpeg-tts");
		ThreadWaiter.h(contentTypes, ".txt", "text/plain");
		ThreadWaiter.h(contentTypes, ".user", "text/plain");
		ThreadWaiter.h(contentTypes, ".vb", "text/plain");
		ThreadWaiter.h(contentTypes, ".vbox", "application/x-virtualbox-vbox");
		ThreadWaiter.h(contentTypes, ".vbproj", "text/plain");
		ThreadWaiter.h(contentTypes, ".vcf", "text/x-vcard");
		ThreadWaiter.h(contentTypes, ".vdi", "application/x-virtualbox-vdi");
		ThreadWaiter.h(contentTypes, ".vdp", "text/plain");
		ThreadWaiter.h(contentTypes, ".vdproj", "text/plain");
		ThreadWaiter.h(contentTypes, ".vhd", "application/x-virtualbox-vhd");
		ThreadWaiter.h(contentTypes, ".vmdk", "application/x-virtualbox-vmdk");
		ThreadWaiter.h(contentTypes, ".vor", "application/vnd.stardivision.writer");
		ThreadWaiter.h(contentTypes, ".vscontent", "application/xml");
		ThreadWaiter.h(contentTypes, ".vsi", "application/ms-vsi");
		ThreadWaiter.h(contentTypes, ".vspolicy", "application/xml");
		ThreadWaiter.h(contentTypes, ".vspolicydef", "application/xml");
		ThreadWaiter.h(contentTypes, ".vspscc", "text/plain");
		ThreadWaiter.h(contentTypes, ".vsscc", "text/plain");
		ThreadWaiter.h(contentTypes, ".vssettings", "text/xml");
		ThreadWaiter.h(contentTypes, ".vssscc", "text/plain");
		ThreadWaiter.h(contentTypes, ".vstemplate", "text/xml");
		ThreadWaiter.h(contentTypes, ".vsto", "application/x-ms-vsto");
		ThreadWaiter.h(contentTypes, ".wal", "interface/x-winamp3-skin");
		ThreadWaiter.h(contentTypes, ".wav", "audio/wav");
		ThreadWaiter.h(contentTypes, ".wave", "audio/wav");
		ThreadWaiter.h(contentTypes, ".wax", "audio/x-ms-wax");
		ThreadWaiter.h(contentTypes, ".wbk", "application/msword");
		ThreadWaiter.h(contentTypes, ".wdp", "image/vnd.ms-photo");
		ThreadWaiter.h(contentTypes, ".website", "application/x-mswebsite");
		ThreadWaiter.h(contentTypes, ".wiz", "application/msword");
		ThreadWaiter.h(contentTypes, ".wlz", "interface/x-winamp-lang");
		ThreadWaiter.h(contentTypes, ".wm", "video/x-ms-wm");
		ThreadWaiter.h(contentTypes, ".wma", "audio/x-ms-wma");
		ThreadWaiter.h(contentTypes, ".wmd", "application/x-ms-wmd");
		ThreadWaiter.h(contentTypes, ".wmv", "video/x-ms-wmv");
		ThreadWaiter.h(contentTypes, ".wmx", "video/x-ms-wmx");
		ThreadWaiter.h(contentTypes, ".wmz", "application/x-ms-wmz");
		ThreadWaiter.h(contentTypes, ".wpl", "application/vnd.ms-wpl");
		ThreadWaiter.h(contentTypes, ".wsc", "text/scriptlet");
		ThreadWaiter.h(contentTypes, ".wsdl", "application/xml");
		ThreadWaiter.h(contentTypes, ".wsz", "interface/x-winamp-skin");
		ThreadWaiter.h(contentTypes, ".wvx", "video/x-ms-wvx");
		ThreadWaiter.h(contentTypes, ".xaml", "application/xaml+xml");
		ThreadWaiter.h(contentTypes, ".xbap", "application/x-ms-xbap");
		ThreadWaiter.h(contentTypes, ".xdp", "application/vnd.adobe.xdp+xml");
		ThreadWaiter.h(contentTypes, ".xdr", "application/xml");
		ThreadWaiter.h(contentTypes, ".xfdf", "application/vnd.adobe.xfdf");
		ThreadWaiter.h(contentTypes, ".xht", "application/xhtml+xml");
		ThreadWaiter.h(contentTypes, ".xhtml", "application/xhtml+xml");
		ThreadWaiter.h(contentTypes, ".xla", "application/vnd.ms-excel");
		ThreadWaiter.h(contentTypes, ".xlam", "application/vnd.ms-excel.addin.macroEnabled.12");
		ThreadWaiter.h(contentTypes, ".xld", "application/vnd.ms-excel");
		ThreadWaiter.h(contentTypes, ".xlk", "application/vnd.ms-excel");
		ThreadWaiter.h(contentTypes, ".xll", "application/vnd.ms-excel");
		ThreadWaiter.h(contentTypes, ".xlm", "application/vnd.ms-excel");
		ThreadWaiter.h(contentTypes, ".xls", "application/vnd.ms-excel");
		ThreadWaiter.h(contentTypes, ".xlsb", "application/vnd.ms-excel.sheet.binary.macroEnabled.12");
		ThreadWaiter.h(contentTypes, ".xlsm", "application/vnd.ms-excel.sheet.macroEnabled.12");
		ThreadWaiter.h(contentTypes, ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
		ThreadWaiter.h(contentTypes, ".xlt", "application/vnd.ms-excel");
		ThreadWaiter.h(contentTypes, ".xltm", "application/vnd.ms-excel.template.macroEnabled.12");
		ThreadWaiter.h(contentTypes, ".xltx", "application/vnd.openxmlformats-officedocument.spreadsheetml.template");
		ThreadWaiter.h(contentTypes, ".xlw", "application/vnd.ms-excel");
		ThreadWaiter.h(contentTypes, ".xml", "text/xml");
		ThreadWaiter.h(contentTypes, ".xrm", "ms,text/xml");
		ThreadWaiter.h(contentTypes, ".xsc", "application/xml");
		ThreadWaiter.h(contentTypes, ".xsd", "application/xml");
		ThreadWaiter.h(contentTypes, ".xsl", "text/xml");
		ThreadWaiter.h(contentTypes, ".xslt", "application/xml");
		ThreadWaiter.h(contentTypes, ".xss", "application/xml");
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
	ObjectList changedFields = new ObjectList();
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
