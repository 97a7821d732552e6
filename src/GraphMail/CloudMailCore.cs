/*
 * Builds, signs and sends HTTP requests to Amazon web service endpoints and parses their XML or
 * JSON replies. AmazonClient extends the HTTP engine. Callers set the URL, service, region, keys
 * and verb, then send in one of two ways: SendRequest signs the query string through
 * SignatureCalculator, or ComputeV4Signature adds AWS Signature Version 4 headers that
 * WriteHeaders later writes out. Headers and query parameters live in parallel name/value lists
 * that both signing and sending read, so every header and parameter must be added before signing,
 * and signing must finish before the send. After each request the body is loaded into the JSON or
 * XML reader that the Content-Type picks, and error replies become MailException 601 with
 * "code:message" text.
 */
using System;
using System.Globalization;

using nsoftware.async;

using nsoftware.CloudMail;
#pragma warning disable 1591

namespace GraphMail {
  /// <summary>
  /// HTTP client for Amazon endpoints that keeps signing inputs, outgoing headers and parsed
  /// replies between calls, so its methods depend on the order in which they are called.
  /// </summary>
  internal class AmazonClient : HttpEngine {
    /// <summary>
    /// Reader for XML reply bodies. SendRequest reloads it after each request whose Content-Type
    /// contains "/xml".
    /// </summary>
    protected internal XmlReplyReader xmlReader;
    /// <summary>
    /// Reader for JSON reply bodies. It is loaded when Content-Type contains "/json", and the XPath
    /// and XText properties also read it.
    /// </summary>
    protected internal JsonReplyReader jsonReader;
    bool disposed;
    /// <summary>
    /// Set from the last reply's Content-Type. ReadResponseValue uses it to pick between the JSON
    /// and XML readers.
    /// </summary>
    bool isJsonResponse;
    /// <summary>
    /// When false, SendSignedRequest refuses bodies and sends URLs unsigned. It is read and written
    /// through the SignCustomRequest property.
    /// </summary>
    protected internal bool signCustomRequests;
    TextBuffer accessKeyId = new TextBuffer();
    TextBuffer secretKey = new TextBuffer();
    TextBuffer apiVersion = new TextBuffer();
    TextBuffer requestUrl = new TextBuffer();
    TextBuffer errorCodePath = new TextBuffer();
    TextBuffer errorMessagePath = new TextBuffer();
    /// <summary>
    /// Verb for SendSignedRequest, set through the HTTPMethod property. When empty, requests with a
    /// body default to POST and requests without one default to GET.
    /// </summary>
    protected internal TextBuffer httpMethod = new TextBuffer();
    /// <summary>
    /// Compared with "4" to choose the V4 path over the V2 path for signed requests without a body.
    /// </summary>
    protected internal TextBuffer signatureVersion = new TextBuffer();
    /// <summary>
    /// Comma-separated query names that SendQueryRequest writes without "=value".
    /// </summary>
    TextBuffer nameOnlyQueryParams = new TextBuffer();
    protected internal SignatureCalculator signatureCalculator = new SignatureCalculator();
    /// <summary>
    /// Holds the owner only when it is an OwnerClient, otherwise stays null.
    /// </summary>
    OwnerClient ownerClient = null;
    TextBuffer serviceName = new TextBuffer();
    TextBuffer region = new TextBuffer();
    TextBuffer resourcePath = new TextBuffer();
    TextBuffer requestVerb = new TextBuffer();
    /// <summary>
    /// headerNames and headerValues are parallel lists: entry i of each forms one header. AddHeader
    /// is the only method that adds to both together, and WriteHeaders writes them in insertion
    /// order.
    /// </summary>
    ParamList headerNames = new ParamList();
    ParamList headerValues = new ParamList();
    /// <summary>
    /// queryNames and queryValues are parallel lists that feed both the V4 canonical query and the
    /// URL that SendQueryRequest builds.
    /// </summary>
    ParamList queryNames = new ParamList();
    ParamList queryValues = new ParamList();

    public AmazonClient(object owner, object context) : base(owner, context) {
      if(owner is OwnerClient) ownerClient = (OwnerClient)owner;
      xmlReader = new XmlReplyReader(null, this);
      jsonReader = new JsonReplyReader(null, this);
      this.signCustomRequests = true;

      disposed = false;

      isJsonResponse = false;
    }

    protected internal string GetRequestUrl() {
      return this.requestUrl.GetText();
    }

    protected internal string GetApiVersion() {
      return this.apiVersion.GetText();
    }

    public string GetAccessKeyId() {
      return this.accessKeyId.GetText();
    }

    public string GetSecretKey() {
      return this.secretKey.GetText();
    }

    /// <summary>
    /// SetApiVersion and the setters below return whatever the buffer's SetText returns.
    /// </summary>
    protected internal int SetApiVersion(string value)  {
      return this.apiVersion.SetText(value);
    }

    protected internal int SetRequestUrl(string value)  {
      return this.requestUrl.SetText(value);
    }

    protected internal int SetErrorCodePath(string value)  {
      return this.errorCodePath.SetText(value);
    }

    protected internal int SetErrorMessagePath(string value)  {
      return this.errorMessagePath.SetText(value);
    }

    /// <summary>
    /// The two Reset methods replace a credential and trim the buffer to the new text. They always
    /// return 0.
    /// </summary>
    public int ResetSecretKey(string value) {
      this.secretKey.SetText(value);
      this.secretKey.TrimToSize();
      return 0;
    }

    public int ResetAccessKeyId(string value) {
      this.accessKeyId.SetText(value);
      this.accessKeyId.TrimToSize();
      return 0;
    }

    /// <summary>
    /// Loads the fixed Signature Version 2 parameters, a fresh timestamp and the signing key into
    /// the calculator. ResetParameters also clears the signing key, so SetSigningKey has to run
    /// last, as it does here. Any parameters added earlier are discarded.
    /// </summary>
    protected internal int AddSignatureParameters()  {
      signatureCalculator.ResetParameters();
      this.signatureCalculator.AddParameter("AWSAccessKeyId", this.accessKeyId.GetText());
      this.signatureCalculator.AddParameter("Version", this.apiVersion.GetText());
      this.signatureCalculator.AddParameter("SignatureVersion", "2");
      this.signatureCalculator.AddParameter("SignatureMethod", "HmacSHA1");
      this.signatureCalculator.AddTimestampParam();
      this.signatureCalculator.SetSigningKey(this.GetSecretKey());
      return 0;
    }

    /// <summary>
    /// Resets transfer settings, sets the verb override to GET, clears the engine's previous
    /// request and response and the V4 header list, and empties both readers so that no earlier
    /// tree leaks into the next reply.
    /// </summary>
    protected internal int ResetRequestState() {
      this.SetContentType("");
      this.SetStartByte(0);
      this.SetChunkSize(64000);
      this.SetRedirectMode(1);
      this.SetVerbOverride("GET");
      base.ClearRequestAndResponse();
      ClearHeaders();
      xmlReader.Reset();
      xmlReader.SetBuildTree(true);
      jsonReader.Reset();
      jsonReader.SetBuildTree(true);
      return 0;
    }

    /// <summary>
    /// Percent-encodes value into output using the character table below. The encoding itself is
    /// done by AppendPercentEncoded.
    /// </summary>
    protected internal void UrlEncodeValue(string value, TextBuffer output)  {
      bool[] safeChars = new bool[] {
        false, false, false, false, false, false, false, false, false, false, false, false, false, true, true, 
        false, true, true, true, true, true, true, true, true, true, true, false, false, false, false, false, 
        false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, 
        true, true, true, true, true, true, true, true, true, true, true, false, false, false, false, true, 
        false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, 
        true, true, true, true, true, true, true, true, true, true, false, false, false, true, false
      };
      output.AppendPercentEncoded(value, safeChars, "");
    }

    /// <summary>
    /// Appends name=encoded-value to query, adding "&amp;" first when query already holds text. An
    /// empty value makes the call a no-op.
    /// </summary>
    protected internal void AppendQueryParam(string name, string value, TextBuffer query)  {
      if(LengthOf(value) == 0) return;
      if(query.GetLength() > 0) query.Append("&");
      if(LengthOf(name) > 0) {
        query.Append(name);
        query.AppendChar('=');
        this.UrlEncodeValue(value, query);
      }
    }

    /// <summary>
    /// Adds a millisecond-precision UTC "Timestamp" parameter through AppendQueryParam.
    /// </summary>
    protected internal void AddTimestamp(TextBuffer query)  {
      TextBuffer timestamp = new TextBuffer();
      SignatureCalculator.GetIso8601Timestamp(timestamp);
      this.AppendQueryParam("Timestamp", timestamp.GetText(), query);
    }

    /// <summary>
    /// Reads the text at path from whichever reader matches the last reply, leaving value empty
    /// when the path is absent. For JSON, the literal token null becomes empty and surrounding
    /// quotes are removed: the token "abc" with its quotes (length 5) is cut by KeepRange(1, 4) to
    /// abc.
    /// </summary>
    protected internal void ReadResponseValue(string path, TextBuffer value)  {
      value.Clear();
      if(isJsonResponse) {
        if(jsonReader.HasPath(path)) {
          jsonReader.MoveTo(path);
          value.SetText(jsonReader.GetToken());
          if(value.EqualsText("null")) {
            value.Clear();
          }
          if(value.StartsWith("\"") && value.EndsWith("\"")) {
            value.KeepRange(1, value.GetLength() - 1);
          }
        }
      } else {
        if(xmlReader.HasPath(path)) {
          xmlReader.MoveTo(path);
          value.SetText(xmlReader.GetText());
        }
      }
    }

    /// <summary>
    /// Builds a one-based list path from a zero-based index. For example, listPath "a/b", index 0
    /// and field "c" give "a/b[1]/c", which is then read through ReadResponseValue.
    /// </summary>
    protected internal void ReadListItem(string listPath, int index, string field, TextBuffer value)  {
      TextBuffer itemPath = new TextBuffer();
      index++;
      itemPath.SetText(listPath);
      itemPath.Append("[");
      itemPath.AppendInt(index);
      itemPath.Append("]/");
      itemPath.Append(field);
      ReadResponseValue(itemPath.GetText(), value);
    }

    /// <summary>
    /// GET that resets the request state and signs the query with the calculator's current
    /// parameters.
    /// </summary>
    protected internal int ExecuteGet() {
      return ExecuteRequest("GET", true, true);
    }

    protected internal int ExecuteRequest(string method, bool reset, bool sign) {
      return SendRequest(method, reset, sign, null);
    }

    /// <summary>
    /// Sends one request and loads its reply. With reset, the earlier settings and headers are
    /// cleared first, while the readers are always emptied. The target is url when it is non-empty,
    /// otherwise requestUrl. With sign, "?" and the signed query are appended, and the signature is
    /// always computed against requestUrl. Any verb outside the listed ones sends nothing.
    /// </summary>
    protected internal int SendRequest(string method, bool reset, bool sign, string url) {
      isJsonResponse = false;
      if(reset) {
        ResetRequestState();
      }
      jsonReader.Reset();
      jsonReader.SetBuildTree(true);

      xmlReader.Reset();
      xmlReader.SetBuildTree(true);

      try {
      TextBuffer target = new TextBuffer();
      // LengthOf is only called when url is not null, because of the short-circuit test.
      target.Append((url == null || LengthOf(url) <= 0) ? requestUrl.GetText() : (url));
      if(sign) {
        target.Append("?");
        // The signature covers the method name as well, so the verb passed here must match the one
        // actually sent.
        signatureCalculator.SignQuery(requestUrl.GetText(), target, method);
      }
      TextBuffer verb = new TextBuffer();
      verb.SetText(method);
      if(verb.EqualsText("GET")) {
        HttpGet(target.GetText() );
        }
      else if(verb.EqualsText("POST")) {
        HttpPost(target.GetText());
        }
      else if(verb.EqualsText("PUT")) {
        HttpPut(target.GetText());
        }
      else if(verb.EqualsText("MOVE")) {
        HttpPut(target.GetText());
        }
      else if(verb.EqualsText("DELETE")) {
        HttpDelete(target.GetText());
        }
      else if(verb.EqualsText("HEAD")) {
        HttpHead(target.GetText());
        }
      }
      catch(MailException ex) {
        TextBuffer response = new TextBuffer();
        TextBuffer errorText = new TextBuffer();
        response.SetRawBytes(GetResponseBody());
        if(response.GetLength() != 0) {
          // The reply type is taken from the Content-Type of the failed response, so a body with
          // no JSON or XML Content-Type yields no error text.
          isJsonResponse = this.IsJsonResponse();
          if(isJsonResponse) {
            jsonReader.Load(response.GetText());
            TextBuffer part = new TextBuffer();
            this.ReadResponseValue(errorCodePath.GetText(), part);
            if(part.GetLength() > 0) {
              errorText.SetText(part.GetText());
              errorText.AppendChar(':');
            }
            part.Clear();
            ReadResponseValue(errorMessagePath.GetText(), part);
            errorText.Append(part.GetText());
          }
          else if(IsXmlResponse()) {
            xmlReader.Load(response.GetText());
            if(xmlReader.HasPath(errorCodePath.GetText())) {
              xmlReader.MoveTo(errorCodePath.GetText());
              errorText.SetText(xmlReader.GetText());
              errorText.AppendChar(':');
            }
            if(xmlReader.HasPath(errorMessagePath.GetText())) {
              xmlReader.MoveTo(errorMessagePath.GetText());
              errorText.Append(xmlReader.GetText());
            }
          }
        }
        if(errorText.GetLength() == 0) {
          throw ex;}
        throw new MailException(601, errorText.GetText());
      }
      // Only JSON or XML replies are loaded. Any other body stays in the engine and can be read
      // through GetResponseBody.
      isJsonResponse = this.IsJsonResponse();
      if(isJsonResponse) {
        jsonReader.Load(MailUtils.DecodeUtf8(GetResponseBody()));
      }
      else if(IsXmlResponse()) {
        xmlReader.Load(MailUtils.DecodeUtf8(GetResponseBody()));
      }
      return 0;
    }

    /// <summary>
    /// Stores the body as the engine's request data, converted by ToRawBytes.
    /// </summary>
    protected internal int SendBody(string body)  {
      SetRequestData(MailUtils.ToRawBytes(body));
      return 0;
    }

    public override void Dispose()  {
      disposed = true;
      base.Dispose();
    }

    /// <summary>
    /// Sends a request to url and returns the reply body decoded as UTF-8. When headers is not
    /// null, it becomes the OtherHeaders setting first. A non-empty body is always sent with V4
    /// signing. Without a body, a URL that lacks "Signature=" is signed by V4 or V2 when signing is
    /// on. Otherwise the URL is sent as given, using httpMethod or GET.
    /// </summary>
    public virtual string SendSignedRequest(string url, string body, string headers) {
      if(headers != null) {
        this.SetOtherHeaders(headers);
      }
      if(body != null && LengthOf(body) > 0) {
        if(!signCustomRequests) {
          throw new MailException(601, "This component only supports GETs. You cannot use this method to PUT custom requests containing RequestData.");}
        TextBuffer verb = new TextBuffer();
        TextBuffer payload = new TextBuffer();
        TextBuffer payloadHash = new TextBuffer();
        // An empty HTTPMethod defaults to POST when the request has a body.
        if(httpMethod.GetLength() == 0) {
          verb.SetText("POST");}
        else
        {
          verb.CopyFrom(httpMethod);}
        // SetRegion also rebuilds requestUrl through UpdateEndpoint. SetUrl then stores the
        // caller's url.
        if(region.GetLength() == 0) {
          this.SetRegion("us-east-1");}
        SetUrl(url);
        SetResourcePath(GetUrlPath());
        payload.SetText(body);
        this.SendBody(body);
        this.SetRequestVerb(verb.GetText());
        // The query and header lists are cleared before the payload hash header is added, so that
        // SignV4 covers only this request's headers plus the ones it adds itself.
        ClearQueryParams();
        ClearHeaders();
        HashSha256(payload, payloadHash);
        this.AddHeader("x-amz-content-sha256", payloadHash.GetText());
        this.SignV4(payloadHash.GetText());
        // A verb DispatchByMethod does not handle is sent as PUT.
        if(!this.DispatchByMethod(verb, url)) {
          this.HttpPut(url);}
        } else
      {
        TextBuffer target = new TextBuffer();
        target.SetText(url);
        if(target.IndexOf("Signature=") == -1 && signCustomRequests)
{
          if(signatureVersion.EqualsText("4")) {
            return this.SendV4Request(url);}
          return this.SendV2Request(url);}
        if(httpMethod.GetLength() == 0 || ! this.DispatchByMethod(httpMethod, url)) {
          HttpGet(url);}
      }
      return MailUtils.DecodeUtf8(this.GetResponseBody());
    }

    /// <summary>
    /// Signs url with the query-string scheme. The base URL becomes requestUrl, and every
    /// name=value pair in the URL's query joins the fixed parameters. Pairs with an empty name or
    /// value are dropped. ExecuteGet then appends the sorted query and "&amp;Signature=".
    /// </summary>
    private string SendV2Request(string url)  {
      AddSignatureParameters();
      TextBuffer baseUrl = new TextBuffer();
      TextBuffer query = new TextBuffer();
      baseUrl.SetText(url);
      query.SetText(url);
      int queryStart = baseUrl.IndexOf("?");
      if(queryStart > -1) {
        query.RemoveStart(queryStart + 1);
        baseUrl.KeepRange(0, queryStart);
      }
      KeyValueSplitter pairs = new KeyValueSplitter();
      SetRequestUrl(baseUrl.GetText());
      pairs.Split(query.GetText(), "&");
      while(pairs.HasMore()) {
        KeyValueSplitter pair = new KeyValueSplitter();
        pair.Split(pairs.Next(), "=");
        string name = pair.NextOrEmpty();
        string value = pair.NextOrEmpty();
        if(LengthOf(name) == 0 || LengthOf(value) == 0)
        {}
        else signatureCalculator.AddParameter(name, value);
      }
      ExecuteGet();
      return MailUtils.DecodeUtf8(GetResponseBody());
    }

    /// <summary>
    /// Splits url into requestUrl, resource path and query list, adds the version, payload hash and
    /// caller headers, signs them with SigV4 and sends a GET through SendQueryRequest.
    /// </summary>
    private string SendV4Request(string url)  {
      ClearQueryParams();
      ClearHeaders();
      SetRequestVerb("GET");
      SetResourcePath("");
      TextBuffer baseUrl = new TextBuffer();
      TextBuffer query = new TextBuffer();
      TextBuffer hostAndPath = new TextBuffer();
      baseUrl.SetText(url);
      int pos = baseUrl.IndexOf("?");
      // A URL that ends in "?" with nothing after it is left whole and gets no query list.
      if(pos > -1 && pos + 1 < baseUrl.GetLength()) {
        query.SetText(baseUrl.SubstringFrom(pos + 1) );
        baseUrl.KeepRange(0, pos);
      }
      if(query.GetLength() > 0) {
        ParseQueryString(query.GetText());}
      pos = baseUrl.IndexOf("://");
      int hostStart;
      if(pos > 0) {
        hostStart = pos + 3;
        hostAndPath.SetText(baseUrl.SubstringFrom(hostStart));
        pos = hostAndPath.IndexOf("/");
        if(pos > 0 && pos + 1 < hostAndPath.GetLength()) {
          hostAndPath.RemoveStart(pos + 1);
          SetResourcePath(hostAndPath.GetText());
          baseUrl.KeepRange(0, hostStart + pos + 1);
        }
      }
      SetRequestUrl(baseUrl.GetText());
      TextBuffer emptyPayload = new TextBuffer();
      TextBuffer payloadHash = new TextBuffer();
      TextBuffer versionHeader = new TextBuffer();
      TextBuffer customHeaders = new TextBuffer();
      ClearHeaders();
      versionHeader.Append("x-amz-");
      versionHeader.Append(GetServiceName());
      versionHeader.Append("-version");
      // The version header is added before ComputeV4Signature, whose HasHeader check then skips
      // adding it a second time.
      AddHeader(versionHeader.GetText(), this.GetApiVersion());
      // The request has no body, so the payload hash is the SHA-256 of empty text.
      HashSha256(emptyPayload, payloadHash);
      AddHeader("x-amz-content-sha256", payloadHash.GetText());
      // The OtherHeaders setting is cleared and its parsed lines are added to the header list, so
      // that SignV4 signs them and WriteHeaders sends them.
      customHeaders.SetText(GetOtherHeaders());
      SetOtherHeaders("");
      if(customHeaders.GetLength() > 0) {
        ParamList names = new ParamList();
        ParamList values = new ParamList();
        ParseHeaders(customHeaders.GetText(), names, values);
        for (int index = 0; index < names.Count(); index++) {
          AddHeader(names.Get(index), values.Get(index));
        }
      }
      // Signing runs before SendQueryRequest because AppendCanonicalQuery sorts the query lists in
      // place. The sent URL therefore lists the parameters in the same order they were signed in.
      SignV4(payloadHash.GetText());
      SendQueryRequest();
      return MailUtils.DecodeUtf8(GetResponseBody());
    }

    /// <summary>
    /// Appends each name=value pair to the query lists without clearing them, so callers clear the
    /// lists first. A pair with an empty name is dropped, while an empty value is kept.
    /// </summary>
    protected internal void ParseQueryString(string query)  {
      KeyValueSplitter pairs = new KeyValueSplitter();
      pairs.Split(query, "&");
      while(pairs.HasMore()) {
        KeyValueSplitter pair = new KeyValueSplitter();
        pair.Split(pairs.Next(), "=");
        string name = pair.NextOrEmpty();
        string value = pair.NextOrEmpty();
        if(LengthOf(name) == 0) {
        }
        else {
          queryNames.Add(name);
          queryValues.Add(value);
        }
      }
    }

    /// <summary>
    /// Splits text on CRLF and trims the name and value on either side of the first colon. A line
    /// without a colon is added unchanged as both name and value. Results are appended to names and
    /// values, and the method always returns 0.
    /// </summary>
    protected internal int ParseHeaders(string text, ParamList names, ParamList values)  {
      ParamList lines = new ParamList();
      TextBuffer name = new TextBuffer();
      TextBuffer value = new TextBuffer();
      SplitIntoList(text, "\r\n", lines);
      for (int index = 0; index < lines.Count(); index ++) {
        name.SetText(lines.Get(index));
        value.SetText(lines.Get(index) );
        int colon = name.IndexOf(':');
        if (colon == -1) {}
        else
        {
          name.KeepRange(0, colon);
          value.RemoveStart(colon + 1);
          name.Trim();
          value.Trim();
        }
        names.Add(name.GetText());
        values.Add(value.GetText());
      }
      return 0;
    }

    /// <summary>
    /// Clears list and fills it with the parts of text between separators, dropping empty parts.
    /// For example, "a,,b" split on "," gives a and b.
    /// </summary>
    public static void SplitIntoList(string text, string separator, ParamList list) {
      list.Clear();
      string[] parts = MailUtils.Split(text, separator);
      for (int index = 0; index < parts.Length; index ++) {
        if (parts[index].Length > 0) {
          list.Add(parts[index]);
        }
      }
    }

    /// <summary>
    /// Parses the current reply body as XML each time it is called and returns the text at path, or
    /// null when the path is absent.
    /// </summary>
    public string GetResponseText(string path) {
      xmlReader.SetBuildTree(true);
      xmlReader.Load(MailUtils.DecodeUtf8(GetResponseBody()));
      if(xmlReader.HasPath(path)) {
        xmlReader.MoveTo(path);
        return xmlReader.GetText();
      }
      return null;
    }

    /// <summary>
    /// Sends url with the verb in method and returns true. It returns false, without sending
    /// anything, for any other verb.
    /// </summary>
    public bool DispatchByMethod(TextBuffer method, string url) {
      if(method.EqualsText("DELETE")) {
        HttpDelete(url);
        return true;
      }
      else if(method.EqualsText("GET")) {
        HttpGet(url);
        return true;
      }
      else if(method.EqualsText("HEAD")) {
        this.HttpHead(url);
        return true;
      }
      else if(method.EqualsText("POST")) {
        this.HttpPost(url);
        return true;
      }
      else if(method.EqualsText("PUT")) {
        HttpPut(url);
        return true;
      }
      else {
        return false;
      }
    }

    /// <summary>
    /// Handles this client's configuration names. A read returns the current value, and a write
    /// stores it and returns empty text. A write to TransferredHeaders or XText, and any other
    /// name, goes to the base engine. SentHeaders and FullRequest throw unless TransferredRequest
    /// is on, whether read or written.
    /// </summary>
    protected internal override string GetProperty(ConfigQuery query)  {
      if(query.IsNamed("TransferredData")) {
        if(query.IsRead()) {
          return MailUtils.DecodeUtf8(GetResponseBody());
        }
        else {
          return "";
        }
      }
      else if(query.IsNamed("TransferredHeaders")) {
        if(query.IsRead()) {
          return GetResponseHeaders();}
      }
      else if(query.IsNamed("SignCustomRequest")) {
        if(query.IsRead()) {
          return signCustomRequests ? "True" : "False";}
        signCustomRequests = query.GetBoolValue();
        return "";
      }
      else if(query.IsNamed("APIVersion")) {
        if(query.IsRead()) {
          return apiVersion.GetText();}
        apiVersion.SetText( query.GetValue() );
        return "";
      }
      else if(query.IsNamed("SentHeaders")) {
        if(!IsTransferredRequestOn()) {
          throw new MailException(601, "You must set TransferredRequest to On first.");
        }
        if(query.IsRead()) {
          return MailUtils.ToRawText(lastRequestHead);}
        return "";
      }
      else if(query.IsNamed("HTTPMethod")) {
        if(query.IsRead()) {
          return httpMethod.GetText();}
        httpMethod.SetText( query.GetValue() );
        return "";
      }
      else if(query.IsNamed("FullRequest")) {
        if(!IsTransferredRequestOn()) {
          throw new MailException(601, "You must set TransferredRequest to On first.");
        }
        if(query.IsRead()) {
          return MailUtils.ToRawText(lastRequestHead) + MailUtils.ToRawText(lastRequestBody.ToArray());}
        return "";
      }
      else if(query.IsNamed("FullResponse")) {
        if(query.IsRead()) {
          // Rebuilds the full reply as status line, CRLF, headers, CRLF, then the body decoded as
          // UTF-8.
          return GetStatusLine() + "\r\n" + GetResponseHeaders() + "\r\n" + MailUtils.DecodeUtf8(GetResponseBody());}
        return "";
      }
      else if(query.IsNamed("URL")) {
        if(query.IsRead()) {
          return this.GetRequestUrl();}
        this.SetRequestUrl( query.GetValue() );
        return "";
      }
      else if(query.IsNamed("SignatureVersion")) {
        if(query.IsRead()) {
          return this.signatureVersion.GetText();}
        this.signatureVersion.SetText(query.GetValue());
        return "";
      }
      else if(query.IsNamed("Region")) {
        if(query.IsRead()) {
          return GetRegion();}
        this.SetRegion(query.GetValue());
        return "";
      }
      else if(query.IsNamed("NameOnlyQueryParams")) {
        if(query.IsRead()) {
          return this.nameOnlyQueryParams.GetText();}
        this.nameOnlyQueryParams.SetText( query.GetValue() );
        return "";
      }
      else if(query.IsNamed("XPath")) {
        // XPath and XText work on the JSON reader only: a write to XPath moves its cursor, and
        // XText reads the token at that cursor.
        if(query.IsRead()) {
          return jsonReader.GetPath();
        }
        jsonReader.MoveTo(query.GetValue());
        return "";
      }
      else if(query.IsNamed("XText")) {
        if(query.IsRead()) {
          return jsonReader.GetToken();
        }
      }
      return base.GetProperty(query);
    }

    public string GetServiceName() {
      return this.serviceName.GetText();
    }

    public string GetRegion() {
      return region.GetText();
    }

    public string GetResourcePath() {
      return resourcePath.GetText();
    }

    public string GetRequestVerb() {
      return this.requestVerb.GetText();
    }

    /// <summary>
    /// Stores the service name in lower case and rebuilds requestUrl. SetServiceNameQuiet does the
    /// same without touching the endpoint.
    /// </summary>
    public void SetServiceName(string value) {
      serviceName.SetText(value);
      serviceName.ToLower();
      this.UpdateEndpoint();
    }

    public void SetServiceNameQuiet(string value) {
      serviceName.SetText(value);
      serviceName.ToLower();
    }

    /// <summary>
    /// Stores the region and rebuilds requestUrl. SetRegionQuiet leaves the endpoint unchanged.
    /// </summary>
    public void SetRegion(string value) {
      region.SetText(value);
      this.UpdateEndpoint();
    }

    public void SetRegionQuiet(string value) {
      region.SetText(value);
    }

    public void SetResourcePath(string value) {
      resourcePath.SetText(value);
    }

    public void SetRequestVerb(string value) {
      requestVerb.SetText(value);
    }

    /// <summary>
    /// Builds requestUrl + resource path + "?" plus the query lists in their current order, then
    /// sends with reset and sign both off, which keeps the headers SignV4 added. For example, with
    /// NameOnlyQueryParams "acl", names [acl, x] and values ["", 1] give "?acl&amp;x=1".
    /// </summary>
    public void SendQueryRequest() {
      TextBuffer target = new TextBuffer();
      ParamList nameOnly = new ParamList();
      target.Append(this.GetRequestUrl());
      target.Append(GetResourcePath());
      SplitIntoList(this.nameOnlyQueryParams.GetText(), ",", nameOnly);
      if(queryNames.Count() > 0) {
        target.Append("?");
        for (int index = 0; index < queryNames.Count(); index++) {
          if (index > 0) {
            target.Append("&");
          }
          target.Append(queryNames.Get(index));
          if (nameOnly.IndexOf(queryNames.Get(index)) == -1) {
            target.AppendChar('=');
            target.Append(queryValues.Get(index));
          }
        }
      }
      this.SendRequest(GetRequestVerb(), false, false, target.GetText());
    }

    /// <summary>
    /// Matches name against the header list using CompareNames.
    /// </summary>
    private bool HasHeader(string name) {
      for (int index = 0; index < headerNames.Count(); index ++) {
        if (CompareNames(headerNames.Get(index), name) == 0) return true;
      }
      return false;
    }

    /// <summary>
    /// Both content checks search the first "Content-Type: " line of the reply headers for a
    /// substring.
    /// </summary>
    private bool IsJsonResponse() {
      TextBuffer contentType = new TextBuffer();
      GetHeaderValue("Content-Type", contentType);
      return contentType.Contains("/json");
    }

    private bool IsXmlResponse() {
      TextBuffer contentType = new TextBuffer();
      GetHeaderValue("Content-Type", contentType);
      return contentType.Contains("/xml");
    }

    /// <summary>
    /// Sets requestUrl to "&lt;service&gt;.&lt;region&gt;.amazonaws.com/" with no scheme. Derived
    /// clients may override this.
    /// </summary>
    protected internal virtual void UpdateEndpoint() {
      TextBuffer endpoint = new TextBuffer();
      endpoint.Append("");
      endpoint.Append(serviceName.GetText() );
      endpoint.Append(".");
      endpoint.Append(this. region.GetText());
      endpoint.Append(".amazonaws.com/");
      SetRequestUrl(endpoint.GetText());
    }

    protected internal void AppendHost(TextBuffer output) {
      TextBuffer host = new TextBuffer();
      host.SetText(this.GetRequestUrl());
      int schemeEnd = host.IndexOf("://");
      if(schemeEnd > 0) {
        host.RemoveStart(schemeEnd + 3);
      }
      int pathStart = host.IndexOf("/");
      if(pathStart > 0) {
        host.KeepRange(0, pathStart);
      }

      output.Append(host.GetText());
    }

    /// <summary>
    /// Sorts both query lists together by ordinal name, in place, with a pairwise exchange sort,
    /// then writes them as name=value joined by "&amp;" and ends with the newline the canonical
    /// request needs. Values are written as stored, with no extra encoding.
    /// </summary>
    void AppendCanonicalQuery(TextBuffer output) {
      TextBuffer firstName = new TextBuffer();
      TextBuffer secondName = new TextBuffer();
      TextBuffer firstValue = new TextBuffer();
      TextBuffer secondValue = new TextBuffer();
      for (int first = 0; first < this.queryNames.Count() - 1; first ++) {
        for (int second = first + 1; second < queryNames.Count(); second ++) {
          firstName.SetText(queryNames.Get(first));
          firstValue.SetText(queryValues.Get(first));
          secondName.SetText(queryNames.Get(second));
          secondValue.SetText(queryValues.Get(second));
          if(SignatureCalculator.CompareOrdinal(firstName.GetText(), secondName.GetText()) > 0) {
            queryNames.Set(first, secondName.GetText());
            queryNames.Set(second, firstName.GetText());
            queryValues.Set(first, secondValue.GetText());
            queryValues.Set(second, firstValue.GetText());
          }
        }
      }
      AppendSortedQuery(output);
      output.Append("\n");
    }

    protected internal void AppendSortedQuery(TextBuffer output) {
      for (int index = 0; index < queryNames.Count(); index ++) {
        if (index > 0) {
          output.Append("&");
        }
        output.Append(queryNames.Get(index));
        output.Append("=");
        output.Append(queryValues.Get(index));
      }
    }

    /// <summary>
    /// Sorts names in ascending ordinal order and swaps values along with them, so pairs stay
    /// aligned. For example, [x-amz-date, host, date] becomes [date, host, x-amz-date].
    /// </summary>
    void SortHeaders(ParamList names, ParamList values) {
      TextBuffer firstName = new TextBuffer();
      TextBuffer secondName = new TextBuffer();
      TextBuffer firstValue = new TextBuffer();
      TextBuffer secondValue = new TextBuffer();
      for (int first = 0; first < names.Count() - 1; first ++) {
        for (int second = first + 1; second < names.Count(); second ++) {
          firstName.SetText(names.Get(first));
          secondName.SetText(names.Get(second));
          firstValue.SetText(values.Get(first));
          secondValue.SetText(values.Get(second));
          if(SignatureCalculator.CompareOrdinal(firstName.GetText(), secondName.GetText()) > 0) {
            names.Set(first, secondName.GetText());
            names.Set(second, firstName.GetText());
            values.Set(first, secondValue.GetText());
            values.Set(second, firstValue.GetText());
          }
        }
      }
    }

    /// <summary>
    /// Writes the sorted header names joined by ";" to form the SignedHeaders value.
    /// </summary>
    void AppendSignedHeaders(TextBuffer output, ParamList names) {
      for (int index = 0; index < names.Count(); index ++) {
        if (index > 0) {
          output.Append(";");
        }
        output.Append(names.Get(index));
      }
    }

    /// <summary>
    /// Writes one "name:value" line for each header, each ending in a newline.
    /// </summary>
    void AppendCanonicalHeaders(TextBuffer output, ParamList names, ParamList values) {
      for (int index = 0; index < names.Count(); index ++) {
        output.Append(names.Get(index));
        output.Append(":");
        output.Append(values.Get(index));
        output.Append("\n");
      }
    }

    protected internal void ClearQueryParams() {
      queryNames.Clear();
      queryValues.Clear();
    }

    protected internal void ClearHeaders() {
      headerNames.Clear();
      headerValues.Clear();
    }

    protected internal void AddHeader(string name, string value) {
      headerNames.Add(name);
      headerValues.Add(value);
    }

    /// <summary>
    /// Copies the value of the first "name: " line in the reply headers into value. It is set only
    /// when a non-empty value is followed by CRLF, otherwise value is left unchanged.
    /// </summary>
    protected internal void GetHeaderValue(string name, TextBuffer value)  {
      TextBuffer prefix = new TextBuffer();
      TextBuffer headers = new TextBuffer();

      prefix.SetText(name);
      prefix.Append(": ");

      headers.SetText(GetResponseHeaders());
      int start = headers.IndexOf(prefix.GetText());
      if(start >= 0) {
        start += prefix.GetLength();
        int end = headers.IndexOf("\r\n", start);
        if (end > start) {
          headers.KeepRange(start, end);
          value.SetText(headers.GetText());
        }
      }
    }

    protected internal void SignV4(string payloadHash)  {
      this.ComputeV4Signature(payloadHash, true);
    }

    /// <summary>
    /// Adds AWS SigV4 headers for the current verb, path, query lists and header list. The Date and
    /// x-amz-date values come from one instant. Lower-cased headers plus host are sorted and used
    /// to build the canonical request, its SHA-256 is signed with a key derived by chained HMACs,
    /// and the Authorization header is appended last.
    /// </summary>
    protected internal void ComputeV4Signature(string payloadHash, bool decodeSlashes)  {
      TextBuffer authorization = new TextBuffer();
      TextBuffer dateHeader = new TextBuffer();
      TextBuffer amzDate = new TextBuffer();
      TextBuffer versionHeader = new TextBuffer();
      TextBuffer signedHeaders = new TextBuffer();
      TextBuffer host = new TextBuffer();


      SignatureCalculator.GetTimestamps(dateHeader, amzDate);

      this.AddHeader("Date", dateHeader.GetText());
      this.AddHeader("x-amz-date", amzDate.GetText());
      versionHeader.SetText("x-amz-");
      versionHeader.Append(this.serviceName.GetText());
      versionHeader.Append("-version");
      // The version header is added only when it is not already in the list, for example when
      // SendV4Request has added it.
      if (!HasHeader(versionHeader.GetText())) {
        AddHeader(versionHeader.GetText(), this.GetApiVersion());
      }
      ParamList names = new ParamList();
      ParamList values = new ParamList();
      TextBuffer lowerName = new TextBuffer();

      // Names are lower-cased into a separate list for signing, while headerNames keeps its
      // original case for sending.
      for (int index = 0; index < headerNames.Count(); index ++) {
        lowerName.SetText(headerNames.Get(index));
        lowerName.ToLower();
        names.Add(lowerName.GetText());
        values.Add(headerValues.Get(index));
      }
      this.AppendHost(host);
      names.Add("host");
      values.Add(host.GetText());
      this.SortHeaders(names, values);
      this.AppendSignedHeaders(signedHeaders, names);
      TextBuffer canonicalRequest = new TextBuffer();
      TextBuffer canonicalPath = new TextBuffer();
      canonicalRequest.Append(this.GetRequestVerb());
      canonicalRequest.Append("\n");
      canonicalPath.SetText(this.GetResourcePath());
      // An empty or relative path gets a leading "/", so "a/b" becomes "/a/b" and an empty path
      // becomes "/".
      if (canonicalPath.GetLength() == 0 || ! canonicalPath.StartsWith("/")) canonicalPath.SetFormatted("/%s", this.GetResourcePath());
      // When decodeSlashes is set, encoded "%2F" in the path is turned back into "/" before
      // signing.
      if (decodeSlashes) {
        canonicalPath.Replace("%2F", "/");
      }
      canonicalRequest.Append(canonicalPath.GetText());
      canonicalRequest.Append("\n");
      AppendCanonicalQuery(canonicalRequest);
      this.AppendCanonicalHeaders(canonicalRequest, names, values);
      canonicalRequest.Append("\n");
      canonicalRequest.Append(signedHeaders.GetText());
      canonicalRequest.Append("\n");
      canonicalRequest.Append(payloadHash);
      TextBuffer stringToSign = new TextBuffer();
      stringToSign.Append("AWS4-HMAC-SHA256\n");
      stringToSign.Append(amzDate.GetText());
      stringToSign.Append("\n");
      TextBuffer scope = new TextBuffer();
      TextBuffer dateStamp = new TextBuffer();
      // The first 8 characters of the yyyyMMddTHHmmssZ stamp give the yyyyMMdd date that the
      // credential scope and key derivation use.
      dateStamp.SetText(amzDate.GetText());
      dateStamp.KeepRange(0, 8);
      scope.SetText(dateStamp.GetText());
      scope.Append("/");
      scope.Append(this.region.GetText());
      scope.Append("/");
      scope.Append(this.serviceName.GetText());
      scope.Append("/aws4_request");
      stringToSign.Append(scope.GetText());
      stringToSign.Append("\n");
      TextBuffer requestHash = new TextBuffer();
      HashSha256(canonicalRequest, requestHash);
      stringToSign.Append(requestHash.GetText());
      TextBuffer signingKey = new TextBuffer();
      TextBuffer hmac = new TextBuffer();
      // The key chain starts from "AWS4" + secret and takes HMAC over date, region, service and
      // "aws4_request" in turn. Each raw digest, with its length kept, becomes the next key, and
      // the last key signs stringToSign.
      signingKey.Append("AWS4");
      signingKey.Append(this.GetSecretKey());
      ComputeHmacSha256(signingKey, dateStamp.GetText(), hmac);
      signingKey.SetText(hmac.GetText(), hmac.GetLength());
      ComputeHmacSha256(signingKey, this.region.GetText(), hmac);
      signingKey.SetText(hmac.GetText(), hmac.GetLength());
      ComputeHmacSha256(signingKey, this.serviceName.GetText(), hmac);
      signingKey.SetText(hmac.GetText(), hmac.GetLength());
      ComputeHmacSha256(signingKey, "aws4_request", hmac);
      signingKey.SetText(hmac.GetText(), hmac.GetLength());
      ComputeHmacSha256(signingKey, stringToSign.GetText(), hmac);
      TextBuffer signature = new TextBuffer();
      // EncodeHex appends, and signature starts empty, so it holds only this digest in hex.
      EncodeHex(hmac, signature);
      authorization.SetText("AWS4-HMAC-SHA256 Credential=");
      authorization.Append(this.GetAccessKeyId());
      authorization.Append("/");
      authorization.Append(scope.GetText());
      authorization.Append(",SignedHeaders=");
      authorization.Append(signedHeaders.GetText());
      authorization.Append(",Signature=");
      authorization.Append(signature.GetText());
      AddHeader("Authorization", authorization.GetText());
    }

    /// <summary>
    /// Returns the raw HMAC-SHA256 bytes in output, not Base64. The key is copied with its exact
    /// length so binary digests from earlier steps stay intact.
    /// </summary>
    protected internal void ComputeHmacSha256(TextBuffer key, string data, TextBuffer output)  {
      TextBuffer keyCopy = new TextBuffer();
      TextBuffer message = new TextBuffer();
      keyCopy.SetText(key.GetText(), key.GetLength());
      message.SetText(data);
      output.Clear();
      signatureCalculator.ComputeHmacCore(keyCopy, message, "SHA256", output, false);
    }

    protected internal void HashSha256(TextBuffer data, TextBuffer output) {
      HashWithAlgorithm(data, "sha-256", 1, output);
    }

    /// <summary>
    /// Digests the raw bytes of data. Encoding 0 stores raw bytes, 1 hex through EncodeHex, and 2
    /// through SetHex. Any other value leaves output empty. A digest failure becomes MailException
    /// 601 naming the algorithm.
    /// </summary>
    protected internal void HashWithAlgorithm(TextBuffer data, string algorithm, int encoding, TextBuffer output) {
      byte[] bytes = MailUtils.ToRawBytes(data.GetText());
      byte[] hash = new byte[0];
      try {
        hash = HmacProvider.Digest(algorithm, bytes);
      }
      catch(Exception) {
        throw new MailException(601, "Error when using hashing data with hash method '" + algorithm + "'.");
      }
      output.Clear();
      if (encoding == 0) {
        output.SetRawBytes(hash);}
      else if (encoding == 1) {
        TextBuffer raw = new TextBuffer();
        raw.SetRawBytes(hash);
        EncodeHex(raw, output);
      }
      else if (encoding == 2) {
        output.SetHex(hash, hash.Length);
      }
    }


      /// <summary>
      /// Appends, rather than replaces, the hex form of data's raw bytes, so output should start
      /// empty.
      /// </summary>
      protected internal void EncodeHex(TextBuffer data, TextBuffer output) {
      byte[] bytes = MailUtils.ToRawBytes(data.GetText());
      byte[] encoded = Base64Encoder.ToHex(bytes, false);
      output.Append(MailUtils.DecodeText(encoded, "US-ASCII"));
    }

    /// <summary>
    /// Writes every header in the list as "Name: value" plus CRLF, in insertion order, including
    /// those that ComputeV4Signature adds.
    /// </summary>
    protected internal override void WriteHeaders(HeaderWriter writer)  {
      for (int index = 0; index < headerNames.Count(); index ++) {
        writer.Write(headerNames.Get(index));
        writer.Write(": ");
        writer.Write(headerValues.Get(index));
        writer.Write("\r\n");
      }
    }
  }

  /// <summary>
  /// Collects the parameters for the query-string signature and signs them. It also supplies static
  /// timestamp, ordinal compare and HMAC helpers that AmazonClient uses for V4.
  /// </summary>
  sealed class SignatureCalculator : EngineRoot {
    /// <summary>
    /// Picks SHA256 when 1 and SHA1 otherwise. The constructor and ResetParameters set it to 0.
    /// </summary>
    private int hashMode;
    ParamList paramNames = new ParamList();
    ParamList paramValues = new ParamList();
    TextBuffer signingKey = new TextBuffer();


    public SignatureCalculator() : base(new object()) {
      this.hashMode = 0;
    }

    public int SetSigningKey(string key) {
      return this.signingKey.SetText(key);
    }

    public int AddParameter(string name, string value) {
      this.paramNames.Add(name);
      this.paramValues.Add(value);
      return 0;
    }

    /// <summary>
    /// Clears the parameters and the signing key together, so the key must be set again after each
    /// reset.
    /// </summary>
    public int ResetParameters() {
      this.paramNames.Clear();
      this.paramValues.Clear();
      this.signingKey.Clear();
      this.hashMode = 0;
      return 0;
    }

    public int ComputeHmacSignature(string url, string query, TextBuffer output, string method) {
      TextBuffer signature = new TextBuffer();
      TextBuffer stringToSign = new TextBuffer();
      TextBuffer host = new TextBuffer();
      TextBuffer path = new TextBuffer();
      host.SetText(url);
      int pos = host.IndexOf("://");
      if (pos > -1) {
        host.RemoveStart(pos + 3);
      }
      pos = host.IndexOf("/");
      if (pos > -1) {
        path.CopyFrom(host);
        path.RemoveStart(pos);
        host.KeepRange(0, pos);
      }
      if(path.GetLength() == 0) path.Append("/");
      stringToSign.SetText(method);
      stringToSign.Append("\n");
      stringToSign.Append(host.GetText());
      stringToSign.Append("\n");
      stringToSign.Append(path.GetText());
      stringToSign.Append("\n");
      stringToSign.Append(query);
      ComputeHmacBase64(this.signingKey, stringToSign, this.hashMode == 1 ? "SHA256" : "SHA1", signature);
      return output.SetText(signature.GetText());
    }

    public int ComputeHmacBase64(TextBuffer key, TextBuffer data, string algorithm, TextBuffer output) {
      return this.ComputeHmacCore(key, data, algorithm, output, true);
    }

    /// <summary>
    /// Computes HMAC with "hmac" + algorithm over the raw bytes of key and data. When encode is
    /// set, the digest is Base64-encoded, otherwise the raw bytes are kept as text. Any failure
    /// becomes MailException 602.
    /// </summary>
    public int ComputeHmacCore(TextBuffer key, TextBuffer data, string algorithm, TextBuffer output, bool encode) {
      TextBuffer result = new TextBuffer();
      try {
        if (encode) {
          result.SetText(MailUtils.ToRawText(MailUtils.Base64EncodeToBytes(HmacProvider.Hmac("hmac" + algorithm, key.GetRawBytes(), data.GetRawBytes()))));
        }
        else {
          result.SetText(MailUtils.ToRawText(HmacProvider.Hmac("hmac" + algorithm, key.GetRawBytes(), data.GetRawBytes())));
        }
      }
      catch(Exception) {
        throw new MailException(602, "Cryptographic packages not available, unable to compute HMAC");
      }
      return output.SetText(result.GetText(), result.GetLength());
    }

    /// <summary>
    /// Sorts both parameter lists together by ordinal name, in place, so a later BuildQueryString
    /// uses the same order. It then writes names with default percent-encoding and values with the
    /// table below, joined by "&amp;".
    /// </summary>
    int BuildCanonicalQuery(TextBuffer output)  {
      output.Clear();
      TextBuffer firstName = new TextBuffer();
      TextBuffer secondName = new TextBuffer();
      TextBuffer firstValue = new TextBuffer();
      TextBuffer secondValue = new TextBuffer();
      for (int first = 0; first < paramNames.Count() - 1; first ++) {
        for (int second = first + 1; second < paramNames.Count(); second ++) {
          firstName.SetText(paramNames.Get(first));
          firstValue.SetText(paramValues.Get(first));
          secondName.SetText(paramNames.Get(second));
          secondValue.SetText(paramValues.Get(second));
          if(CompareOrdinal(firstName.GetText(), secondName.GetText()) > 0) {
            paramNames.Set(first, secondName.GetText());
            paramNames.Set(second, firstName.GetText());
            paramValues.Set(first, secondValue.GetText());
            paramValues.Set(second, firstValue.GetText());
          }
        }
      }
      for (int index = 0; index < paramNames.Count(); index ++) {
        if (output.GetLength() > 0) {
          output.Append("&");
        }
        bool[] safeChars = new bool[] {
          false, false, false, false, false, false, false, false, false, false, false, false, false, true, true, 
          false, true, true, true, true, true, true, true, true, true, true, false, false, false, false, false, 
          false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, 
          true, true, true, true, true, true, true, true, true, true, true, false, false, false, false, true, 
          false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, 
          true, true, true, true, true, true, true, true, true, true, false, false, false, true, false
        };
        output.AppendPercentEncoded(paramNames.Get(index));
        output.Append("=");
        output.AppendPercentEncoded(paramValues.Get(index), safeChars);
      }
      return 0;
    }

    /// <summary>
    /// Appends the sorted query, then "&amp;Signature=" and the percent-encoded signature to
    /// output. The canonical query has to be built first because that step sorts the lists that
    /// BuildQueryString reads.
    /// </summary>
    public int SignQuery(string url, TextBuffer output, string method)  {
      TextBuffer canonicalQuery = new TextBuffer();
      TextBuffer signature = new TextBuffer();
      TextBuffer encodedSignature = new TextBuffer();
      TextBuffer query = new TextBuffer();
      this.BuildCanonicalQuery(canonicalQuery);
      this.ComputeHmacSignature(url, canonicalQuery.GetText(), signature, method);
      this.BuildQueryString(query);
      output.Append(query.GetText());
      encodedSignature.AppendPercentEncoded(signature.GetText());
      output.Append("&Signature=");
      output.Append(encodedSignature.GetText());
      return 0;
    }

    /// <summary>
    /// Writes the parameters in their current order with raw names and percent-encoded values,
    /// replacing any earlier output.
    /// </summary>
    public int BuildQueryString(TextBuffer output)  {
      output.Clear();
      for (int index = 0; index < paramNames.Count(); index ++) {
        if (output.GetLength() > 0) {
          output.Append("&");
        }
        TextBuffer name = new TextBuffer();
        TextBuffer value = new TextBuffer();
        name.SetText(paramNames.Get(index));
        value.SetText(paramValues.Get(index));
        output.Append(name.GetText());
        output.AppendChar('=');
        output.AppendPercentEncoded(value.GetText());
      }
      return 0;
    }

    public int AddTimestampParam() {
      TextBuffer timestamp = new TextBuffer();
      GetIso8601Timestamp(timestamp);
      this.paramNames.Add("Timestamp");
      this.paramValues.Add(timestamp.GetText());
      return 0;
    }

    /// <summary>
    /// Formats one UTC instant twice: as yyyyMMddTHHmmssZ in the invariant culture for x-amz-date,
    /// and in the "R" (RFC 1123) pattern for the Date header.
    /// </summary>
    public static int GetTimestamps(TextBuffer dateHeader, TextBuffer amzDate) {
      System.DateTime now = System.DateTime.UtcNow;
      amzDate.SetText(now.ToString("yyyyMMddTHHmmssZ", System.Globalization.CultureInfo.InvariantCulture));
      dateHeader.SetText(now.ToString("R"));
      return 0;
    }

    /// <summary>
    /// UTC time in ISO 8601 with milliseconds, formatted in the invariant culture.
    /// </summary>
    public static int GetIso8601Timestamp(TextBuffer output) {
      output.SetText(System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture));
      return 0;
    }

    public static int CompareOrdinal(string first, string second) {
      return MailUtils.CompareOrdinal(first, second);
    }

    /// <summary>
    /// Compares keys case-insensitively.
    /// </summary>
    public override int CompareKeys(string first, string second) {
      return MailUtils.CompareIgnoreCase(first, second);
    }

    /// <summary>
    /// Returns 0 when the first length characters of both keys are equal, and 1 otherwise, so it
    /// reports only equality and not order.
    /// </summary>
    public override int CompareKeysPrefix(string first, string second, int length) {
      return MailUtils.SubstringRange(first, 0, length).Equals(MailUtils.SubstringRange(second, 0, length)) ? 0 : 1;
    }
  }
}
