/*
 * Builds, signs and sends HTTP requests to a configurable endpoint, then parses the reply as JSON
 * or XML according to its Content-Type. There are two signing paths. In the first, SendV2Async
 * loads query parameters into the Query calculator, which signs the query string. In the second,
 * SendV4Async or a request with a body fills the parallel header and query lists and calls SignV4.
 * SignV4 adds an Authorization header from a canonical request and a chained HMAC-SHA256 key.
 * RunQueryAsync or the HTTP verb methods then send the request, and WriteHeaders emits the stored
 * headers. DispatchAsync turns a failed transfer into a code:message error read from the reply
 * body.
 */
using System;
using System.Threading.Tasks;

namespace GraphMail
{
  // Base class for Amazon cloud providers.
  internal partial class SignedHttpClient : AsyncHttpEngine
  {
    /// <summary>
    /// When false, PrepareRequestAsync refuses request data and sends unsigned URLs as they are.
    /// The constructor turns it on.
    /// </summary>
    protected internal bool SignCustomRequest;
    private TextBuffer accessKeyId = new TextBuffer(); /* AccessKeyId */
    private TextBuffer secretKey = new TextBuffer(); /* SecretKey */
    private TextBuffer version = new TextBuffer(); /* Version */
    private TextBuffer endpoint = new TextBuffer(); /* Endpoint */
    /// <summary>
    /// Path looked up by DispatchAsync in a JSON or XML error body. The value found becomes the
    /// part before the colon of the thrown message.
    /// </summary>
    private TextBuffer errorCodeKey = new TextBuffer(); /* Error code path */
    /// <summary>
    /// Path of the text that DispatchAsync places after the colon when it builds an error message.
    /// </summary>
    private TextBuffer errorMessageKey = new TextBuffer(); /* Error message path */
    /// <summary>
    /// Verb used by PrepareRequestAsync and set through the HTTPMethod property. When empty, a
    /// request with data is sent as POST and one without is sent as GET.
    /// </summary>
    protected internal TextBuffer requestMethod = new TextBuffer(); /* HTTP Method */
    /// <summary>
    /// PrepareRequestAsync sends through SendV4Async only when this is exactly "4". Any other
    /// value, empty included, takes SendV2Async.
    /// </summary>
    protected internal TextBuffer signatureVersion = new TextBuffer(); /* Signature Version */
    /// <summary>
    /// Comma-separated query names that RunQueryAsync writes without "=value".
    /// </summary>
    private TextBuffer nameOnlyQueryParams = new TextBuffer(); /* Name Only Query Params */
    protected internal AsyncXmlReplyReader XmlReply;
    protected internal AsyncJsonReplyReader JsonReply;
    /// <summary>
    /// Holds the parameters for query-string signing, and also provides the HMAC used by
    /// ComputeHmac.
    /// </summary>
    protected internal SignatureCalculator Query = new SignatureCalculator(); /* Amazon helper */
    /// <summary>
    /// Stays null unless the sender passed to the constructor is a ConnectionSettings.
    /// </summary>
    private ConnectionSettings settings = null;
    private TextBuffer serviceName = new TextBuffer(); /* ServiceName */
    private TextBuffer region = new TextBuffer(); /* Region */
    /// <summary>
    /// Path appended to the endpoint by RunQueryAsync and used as the canonical URI in SignV4. It
    /// may lack a leading slash.
    /// </summary>
    private TextBuffer resourcePath = new TextBuffer(); /* CanonicalURI */
    /// <summary>
    /// Verb written into the canonical request and used by RunQueryAsync. It is separate from
    /// requestMethod.
    /// </summary>
    private TextBuffer verb = new TextBuffer(); /* HTTP verb used for signing */
    /// <summary>
    /// headerNames and headerValues are parallel: index i of each is one header. AddHeader keeps
    /// them aligned, WriteHeaders sends them, and SignV4 signs lowercased copies of them.
    /// </summary>
    private ParamList headerNames = new ParamList(); /* SignedHeaders */
    private ParamList headerValues = new ParamList(); /* SignedHeaderValues */
    /// <summary>
    /// queryNames and queryValues are parallel in the same way. SignV4 sorts them in place, so
    /// later sends emit them in sorted order.
    /// </summary>
    private ParamList queryNames = new ParamList(); /* CanonicalQueryStringNs */
    private ParamList queryValues = new ParamList(); /* CanonicalQueryStringVs */
    private TextBuffer copySource = new TextBuffer();
    private bool started = false;
    /// <summary>
    /// Chooses which reader AppendValue reads. DispatchAsync clears it at the start of every call
    /// and sets it again from the reply's Content-Type.
    /// </summary>
    private bool isJsonContent = false; /* IsJsonContent */

    // Constructor.
    public SignedHttpClient(object sender, object arg) : base(sender, arg)
    {
      if (sender is ConnectionSettings)
        settings = (ConnectionSettings)sender;
      XmlReply = new AsyncXmlReplyReader(null, this);
      JsonReply = new AsyncJsonReplyReader(null, this);
      SignCustomRequest = true;
    }

    protected internal string GetEndpoint()
    {
      return endpoint.GetText();
    }

    protected internal string GetVersion()
    {
      return version.GetText();
    }

    public string GetAccessKeyId()
    {
      return accessKeyId.GetText();
    }

    public string GetSecretKey()
    {
      return secretKey.GetText();
    }

    protected internal int SetVersion(string sValue)
    {
      return version.SetText(sValue);
    }

    protected internal int SetEndpoint(string sValue)
    {
      return endpoint.SetText(sValue);
    }

    protected internal int SetErrorCodeKey(string sValue)
    {
      return errorCodeKey.SetText(sValue);
    }

    protected internal int SetErrorMessageKey(string sValue)
    {
      return errorMessageKey.SetText(sValue);
    }

    /// <summary>
    /// Returns 0 whatever SetText reports.
    /// </summary>
    public int SetSecretKey(string sValue) // SecretKey
    {
      int ret_code = 0;
      secretKey.SetText(sValue);
      secretKey.GetText();
      return ret_code;
    }

    public int SetAccessKeyId(string sValue) // AccessKeyId
    {
      int ret_code = 0;
      accessKeyId.SetText(sValue);
      accessKeyId.GetText();
      return ret_code;
    }

    /// <summary>
    /// Resets Query before adding the fixed parameters, the timestamp and the signing key.
    /// SendV2Async adds the URL's own parameters after this call, so calling it later would drop
    /// them.
    /// </summary>
    protected internal int BuildSignatureParams()
    {
      int ret_code = 0;
      Query.ResetParameters();
      Query.AddParameter("AWSAccessKeyId", accessKeyId.GetText());
      Query.AddParameter("Version", version.GetText());
      Query.AddParameter("SignatureVersion", "2");
      Query.AddParameter("SignatureMethod", "HmacSHA1");
      Query.AddTimestampParam();
      Query.SetSigningKey(GetSecretKey());
      return ret_code;
    }

    /// <summary>
    /// Restores the transfer defaults: no content type, start byte 0, 64000-byte chunks, redirect
    /// mode 1 and a GET override. It also clears the previous request and response and resets both
    /// readers. DispatchAsync calls it only when complete is true.
    /// </summary>
    protected internal int Run()
    {
      SetContentType("");
      this.SetStartByte(0);
      SetChunkSize(64000);
      this.SetRedirectMode(1);
      this.SetVerbOverride("GET");
      base.ClearRequestAndResponse();
      XmlReply.Reset();
      XmlReply.SetBuildTree(true);
      JsonReply.Reset();
      JsonReply.SetBuildTree(true);
      return 0;
    }

    protected internal void AppendUrlEncoded(string chars, TextBuffer val)
    {
      // UnreservedCharSet for URI "[^A-Za-z0-9_.~-]"
      bool[] ucs = {
        false,false,false,false,false,false,false,false,
        false,false,false,false,false,true,true,false,
        true,true,true,true,true,true,true,true,
        true,true,false,false,false,false,false,false,
        false,true,true,true,true,true,true,true,
        true,true,true,true,true,true,true,true,
        true,true,true,true,true,true,true,true,
        true,true,true,false,false,false,false,true,
        false,true,true,true,true,true,true,true,
        true,true,true,true,true,true,true,true,
        true,true,true,true,true,true,true,true,
        true,true,true,false,false,false,true,false
      };
      // The table is handed to AppendPercentEncoded with an empty third argument. The encoded text
      // is appended to val, not written over it.
      val.AppendPercentEncoded(chars, ucs, "");
    }

    protected internal void AppendParam(string name, string val, TextBuffer ss)
    {
      // An empty value adds nothing. For example, an empty timestamp leaves the buffer unchanged.
      if (((ICharsetProvider)this).LengthOf(val) == 0) return;
      // Separator rule: if ss holds "a=1", then name "b" with value "x" yields "a=1&b=x", after
      // the value has passed through AppendUrlEncoded.
      if (ss.GetLength() > 0)
        ss.Append("&");
      if (((ICharsetProvider)this).LengthOf(name) > 0)
      {
        ss.Append(name);
        ss.AppendChar('=');
        AppendUrlEncoded(val, ss);
      }
    }

    protected internal void AppendTimestamp(TextBuffer dt)
    {
      TextBuffer utc = new TextBuffer();
      // The timestamp comes from SignatureCalculator in ISO 8601 form and is added as the
      // Timestamp parameter.
      SignatureCalculator.GetIso8601Timestamp(utc);
      AppendParam("Timestamp", utc.GetText(), dt);
    }

    protected internal void AppendValue(string path, TextBuffer dest)
    {
      // dest is cleared first, so a path missing from the reply leaves it empty.
      dest.Clear();
      if (isJsonContent)
      {
        if (JsonReply.HasPath(path))
        {
          JsonReply.MoveTo(path);
          dest.SetText(JsonReply.GetToken());
          // A JSON null token is reported as an empty value.
          if (dest.EqualsText("null"))
            dest.Clear();
          // Surrounding quotes are dropped: the token "abc" in quotes (length 5) becomes
          // KeepRange(1, 4), which leaves abc.
          if (dest.StartsWith("\"") && dest.EndsWith("\""))
            dest.KeepRange(1, dest.GetLength() - 1);
        }
      }
      else 
      {
        if (XmlReply.HasPath(path))
        {
          XmlReply.MoveTo(path);
          dest.SetText(XmlReply.GetText());
        }
      }
    }

    protected internal void AppendMemberValue(string path, int index, string apath, TextBuffer dest)
    {
      TextBuffer _path = new TextBuffer();
      // The caller's index is zero-based and the path form is one-based. For example, path
      // "Items/Item", index 0 and apath "Name" give "Items/Item[1]/Name".
      index++;
      _path.SetText(path);
      _path.Append("[");
      _path.AppendInt(index);
      _path.Append("]/");
      _path.Append(apath);
      AppendValue(_path.GetText(), dest);
    }

    protected internal async Task<int> GetAsync()
    {
      // A full request: transfer settings are reset and a signed query string is appended.
      int ret_code = await SendRequestAsync("GET", true, true);
      return ret_code;
    }

    protected internal async Task<int> SendRequestAsync(string method, bool complete, bool ssUseExtended)
    {
      int ret_code = await DispatchAsync(method, complete, ssUseExtended, null);
      return ret_code;
    }

    protected internal async Task<int> DispatchAsync(string method, bool complete, bool ssUseExtended, string url)
    {
      int ret_code = 0;
      byte[] _b;
      isJsonContent = false;
      if (complete)
      {
        // Readers are reset below on every call, but the transfer settings are reset only when
        // complete is true. RunQueryAsync passes false to keep them.
        Run();
      }
      JsonReply.Reset();
      JsonReply.SetBuildTree(true);
      XmlReply.Reset();
      XmlReply.SetBuildTree(true);
      try
      {
        // A null or empty url falls back to the stored endpoint.
        if (!(url is object && ((ICharsetProvider)this).LengthOf(url) > 0))
          url = endpoint.GetText();

        TextBuffer _url = new TextBuffer();
        _url.Append(url);
        // A "?" is appended before SignQuery adds the signed parameters from Query. Those
        // parameters must be loaded beforehand, as BuildSignatureParams and SendV2Async do.
        if (ssUseExtended)
        {
          _url.Append("?");
          Query.SignQuery(endpoint.GetText(), _url, method);
        }

        TextBuffer _method = new TextBuffer();

        _method.SetText(method);
        if (_method.EqualsText("GET"))
        {
          await HttpGetAsync(_url.GetText());
        }
        else if (_method.EqualsText("POST"))
        {
          await HttpPostAsync(_url.GetText());
        }
        else if (_method.EqualsText("PUT"))
        {
          await HttpPutAsync(_url.GetText());
        }
        else if (_method.EqualsText("MOVE"))
        {
          await HttpPutAsync(_url.GetText());
        }
        else if (_method.EqualsText("DELETE"))
        {
          await HttpDeleteAsync(_url.GetText());
        }
        else if (_method.EqualsText("HEAD"))
        {
          await HttpHeadAsync(_url.GetText());
        }
      }
      catch(AsyncMailException e)
      {
        TextBuffer r = new TextBuffer();
        TextBuffer str = new TextBuffer();
        // On a failed transfer, the error body is inspected so the exception carries the service's
        // own code and message.
        _b = GetResponseBody();
        r.AppendRawBytes(_b);
        if (r.GetLength() > 0)
        {
          isJsonContent = IsJsonResponse();
          if (isJsonContent)
          {
            await JsonReply.ParseAsync(r.GetText());

            TextBuffer tmp = new TextBuffer();
            AppendValue(errorCodeKey.GetText(), tmp);
            // Example: code "Throttling" and message "Rate exceeded" give "Throttling:Rate
            // exceeded". With no code, only the message remains.
            if (tmp.GetLength() > 0)
            {
              str.SetText(tmp.GetText());
              str.AppendChar(':');
            }
            tmp.Clear();
            AppendValue(errorMessageKey.GetText(), tmp);
            str.Append(tmp.GetText());
          }
          else if (IsXmlResponse())
          {
            await XmlReply.ParseAsync(r.GetText());

            if (XmlReply.HasPath(errorCodeKey.GetText()))
            {
              XmlReply.MoveTo(errorCodeKey.GetText());
              str.SetText(XmlReply.GetText());
              str.AppendChar(':');
            }
            if (XmlReply.HasPath(errorMessageKey.GetText()))
            {
              XmlReply.MoveTo(errorMessageKey.GetText());
              str.Append(XmlReply.GetText());
            }
          }
        }
        // If neither reader found any text, the original exception is thrown again. Otherwise a
        // 601 error carries the built text.
        if (str.GetLength() == 0) throw e;
        throw new AsyncMailException(601, str.GetText());
      }
      // Parse data
      _b = GetResponseBody();
      isJsonContent = IsJsonResponse();
      if (isJsonContent)
      {
        await JsonReply.ParseAsync(MailUtils.DecodeUtf8(_b));
      }
      else if (IsXmlResponse())
      {
        await XmlReply.ParseAsync(MailUtils.DecodeUtf8(_b));
      }
      return ret_code;
    }

    protected internal int SetRequestBody(string val)
    {
      // The string is turned into raw bytes with MailUtils.ToRawBytes before it becomes the
      // request data.
      SetRequestData(MailUtils.ToRawBytes(val));
      return 0;
    }

    public override async Task InitializeAsync()
    {
      started = true;
      await base.InitializeAsync();
    }

    public virtual async Task<string> PrepareRequestAsync(string url, string requestData, string localFile)
    {
      // A non-null localFile is passed to SetOtherHeaders. SendV4Async later reads those headers
      // back and signs them.
      if (localFile is object) SetOtherHeaders(localFile);
      // Branch for a request with a body: it is always signed with SignV4, and only if
      // SignCustomRequest is on.
      if (requestData is object && ((ICharsetProvider)this).LengthOf(requestData) > 0)
      {
        if (!SignCustomRequest)
          throw new AsyncMailException(601, "This component only supports GETs. You cannot use this method to PUT custom requests containing RequestData.");
      
        TextBuffer mthd = new TextBuffer();
        TextBuffer rqh = new TextBuffer();
        TextBuffer hsh = new TextBuffer();
        if (requestMethod.GetLength() == 0)
          mthd.SetText("POST");
        else
          mthd.CopyFrom(requestMethod);
        // SetRegion also rebuilds the endpoint host from the service name and "us-east-1".
        if (region.GetLength() == 0)
          SetRegion("us-east-1");

        SetUrl(url);
        SetResourcePath(GetUrlPath());
        rqh.SetText(requestData);
        SetRequestBody(requestData);
        SetVerb(mthd.GetText());
        // Earlier headers are dropped before the body hash is added, so only this request's
        // headers are signed and sent.
        ClearHeaders();
        // The body's SHA-256 text is used both as the x-amz-content-sha256 header and as the
        // payload line of the canonical request.
        ComputeSha256(rqh, hsh);
        AddHeader("x-amz-content-sha256", hsh.GetText());
        SignWithHeaders(hsh.GetText());

        // A verb that RouteVerbAsync does not handle is sent as PUT.
        bool b = await RouteVerbAsync(mthd, url);
        if (!b)
          await HttpPutAsync(url);
      }
      else
      {
        TextBuffer elf = new TextBuffer();
        elf.SetText(url);
        // A URL that already contains "Signature=" is treated as pre-signed and sent without
        // adding a signature.
        if (elf.IndexOf("Signature=") == -1 && SignCustomRequest)
        {
          if (signatureVersion.EqualsText("4"))
            return await SendV4Async(url);
          return await SendV2Async(url);
        }

        // Unsigned path: an empty requestMethod, or a verb RouteVerbAsync does not handle, is sent
        // as GET.
        bool xsra_flag = requestMethod.GetLength() == 0;
        if (xsra_flag || !await RouteVerbAsync(requestMethod, url))
          await HttpGetAsync(url);
      }
      return MailUtils.DecodeUtf8(GetResponseBody());
    }

    private async Task<string> SendV2Async(string url)
    {
      TextBuffer _sps;
      TextBuffer _sphs;
      int index;
      KeyValueSplitter splits;

      // Must run before the loop below, because it resets Query.
      BuildSignatureParams();

      _sps = new TextBuffer();
      _sphs = new TextBuffer();

      _sps.SetText(url);
      _sphs.SetText(url);

      // The text before the first "?" becomes the endpoint, and the text after it is split into
      // pairs.
      index = _sps.IndexOf("?");
      if (index > -1)
      {
        _sphs.RemoveStart(index + 1);
        _sps.KeepRange(0, index);
      }

      splits = new KeyValueSplitter();
      SetEndpoint(_sps.GetText());
      splits.Split(_sphs.GetText(), "&");
      while (splits.HasMore())
      {
        KeyValueSplitter nv;

        nv = new KeyValueSplitter();
        nv.Split(splits.Next(), "=");

        string n = nv.NextOrEmpty();
        string v = nv.NextOrEmpty();

        // Pairs with an empty name or an empty value are skipped. With no "?", the whole URL is
        // split, and a piece without "=" is dropped this way.
        if (((ICharsetProvider)this).LengthOf(n) == 0 || ((ICharsetProvider)this).LengthOf(v) == 0)
          continue;

        Query.AddParameter(n, v);
      }

      // GetAsync appends the signed query to the endpoint and sends a GET.
      await GetAsync();

      return MailUtils.DecodeUtf8(GetResponseBody());
    }

    private async Task<string> SendV4Async(string url)
    {
      int index;
      TextBuffer _sps;
      TextBuffer _spsQuery;
      TextBuffer _ppPath;
      TextBuffer payactualpath;
      TextBuffer payqueryparam;
      TextBuffer postactualpath;
      TextBuffer reqpath;

      // Query pairs, headers, verb and path from any earlier request are cleared before this URL
      // is parsed.
      ClearParams();
      ClearHeaders();
      SetVerb("GET");
      SetResourcePath("");

      _sps = new TextBuffer();
      _spsQuery = new TextBuffer();
      _ppPath = new TextBuffer();

      _sps.SetText(url);

      // Parse query string first
      index = _sps.IndexOf("?");
      // The query is taken only when text follows the "?".
      if (index > -1 && index + 1 < _sps.GetLength())
      {
        _spsQuery.SetText(_sps.SubstringFrom(index + 1));
        _sps.KeepRange(0, index);
      }

      if (_spsQuery.GetLength() > 0)
        ParseQueryParams(_spsQuery.GetText());

      // Parse host and path
      index = _sps.IndexOf("://");
      if (index > 0)
      {
        int offset = index+3;

        _ppPath.SetText(_sps.SubstringFrom(offset));
        index = _ppPath.IndexOf("/");
        if (index > 0 && index + 1 < _ppPath.GetLength())
        {
          _ppPath.RemoveStart(index + 1);
          SetResourcePath(_ppPath.GetText());
          _sps.KeepRange(0, offset + index + 1);
        }
      }

      SetEndpoint(_sps.GetText());

      payactualpath = new TextBuffer();
      payqueryparam = new TextBuffer();
      postactualpath = new TextBuffer();
      reqpath = new TextBuffer();

      ClearHeaders();
      postactualpath.Append("x-amz-");
      postactualpath.Append(GetServiceName());
      postactualpath.Append("-version");

      // Adding the version header here stops SignV4 from adding it a second time.
      AddHeader(postactualpath.GetText(), GetVersion());
      // payactualpath is never filled, so this hashes an empty payload.
      ComputeSha256(payactualpath, payqueryparam);
      AddHeader("x-amz-content-sha256", payqueryparam.GetText());

      reqpath.SetText(GetOtherHeaders());

      // The extra headers are emptied after being read, and the parsed lines are added to the
      // signed header list instead.
      SetOtherHeaders("");

      if (reqpath.GetLength() > 0)
      {
        ParamList keys;
        ParamList vals;

        keys = new ParamList();
        vals = new ParamList();
        ParseHeaders(reqpath.GetText(), keys, vals);

        for (int i = 0; i < keys.Count(); i++)
          AddHeader(keys.Get(i), vals.Get(i));
      }

      SignWithHeaders(payqueryparam.GetText());

      // Sends using the endpoint, path and sorted query pairs, with the headers that SignV4 just
      // built.
      await RunQueryAsync();
      return MailUtils.DecodeUtf8(GetResponseBody());
    }

    public async Task<string> ReadValueAsync(string key)
    {
      // The response body is parsed as XML again on every call. The method returns null if the key
      // path is absent.
      XmlReply.SetBuildTree(true);
      await XmlReply.ParseAsync(MailUtils.DecodeUtf8(GetResponseBody()));
      if (XmlReply.HasPath(key))
      {
        XmlReply.MoveTo(key);
        return XmlReply.GetText();
      }
      return null;
    }

    public async Task<bool> RouteVerbAsync(TextBuffer m, string url)
    {
      // Only exact matches on DELETE, GET, HEAD, POST and PUT send anything. Otherwise the method
      // returns false so the caller can choose a fallback.
      if (m.EqualsText("DELETE"))
      {
        await HttpDeleteAsync(url);
        return true;
      }

      if (m.EqualsText("GET"))
      {
        await HttpGetAsync(url);
        return true;
      }

      if (m.EqualsText("HEAD"))
      {
        await HttpHeadAsync(url);
        return true;
      }

      if (m.EqualsText("POST"))
      {
        await HttpPostAsync(url);
        return true;
      }

      if (m.EqualsText("PUT"))
      {
        await HttpPutAsync(url);
        return true;
      }
      return false;
    }

    protected internal override async Task<string> GetPropertyAsync(AsyncConfigQuery cfg)
    {
      // Each named setting returns its value on read and an empty string after a write. Names not
      // handled here, and the writes of TransferredHeaders and XText, fall through to the base
      // class.
      if (cfg.IsNamed("TransferredData"))
      {
        if (cfg.IsRead())
          return MailUtils.DecodeUtf8(GetResponseBody());
        else
          return "";
      }

      if (cfg.IsNamed("TransferredHeaders"))
      {
        if (cfg.IsRead())
          return GetResponseHeaders();
      }
      else if (cfg.IsNamed("SignCustomRequest"))
      {
        if (cfg.IsRead())
          return SignCustomRequest ? "True" : "False";
        SignCustomRequest = cfg.GetBoolValue();
        return "";
      }
      else if (cfg.IsNamed("APIVersion"))
      {
        if (cfg.IsRead())
          return version.GetText();
        version.SetText(cfg.GetValue());
        return "";
      }
      else if (cfg.IsNamed("SentHeaders"))
      {
        // Both SentHeaders and FullRequest throw on read and on write unless TransferredRequest is
        // on.
        if (!IsTransferredRequestOn())
          throw new AsyncMailException(601, "You must set TransferredRequest to On first.");

        if (cfg.IsRead())
          return MailUtils.ToRawText(TransferredRequestHeaders);
        return "";
      }
      else if (cfg.IsNamed("HTTPMethod"))
      {
        if (cfg.IsRead())
          return requestMethod.GetText();
        requestMethod.SetText(cfg.GetValue());
        return "";
      }
      else if (cfg.IsNamed("FullRequest"))
      {
        if (!IsTransferredRequestOn())
          throw new AsyncMailException(601, "You must set TransferredRequest to On first.");

        if (cfg.IsRead())
          return String.Concat(MailUtils.ToRawText(TransferredRequestHeaders), MailUtils.ToRawText(TransferredRequestBody.ToArray()));
        return "";
      }
      else if (cfg.IsNamed("FullResponse"))
      {
        if (cfg.IsRead())
          return GetStatusLine() + "\r\n" + GetResponseHeaders() + "\r\n" + MailUtils.DecodeUtf8(GetResponseBody());
        return "";
      }
      else if (cfg.IsNamed("URL"))
      {
        if (cfg.IsRead())
          return GetEndpoint();
        // Writing URL replaces the endpoint directly. Writing Region instead rebuilds the endpoint
        // from the service name and the region.
        SetEndpoint(cfg.GetValue());
        return "";
      }
      else if (cfg.IsNamed("SignatureVersion"))
      {
        if (cfg.IsRead())
          return signatureVersion.GetText();
        signatureVersion.SetText(cfg.GetValue());
        return "";
      }
      else if (cfg.IsNamed("Region"))
      {
        if (cfg.IsRead())
          return GetRegionName();
        SetRegion(cfg.GetValue());
        return "";
      }
      else if (cfg.IsNamed("NameOnlyQueryParams"))
      {
        if (cfg.IsRead())
          return nameOnlyQueryParams.GetText();
        nameOnlyQueryParams.SetText(cfg.GetValue());
        return "";
      }
      else if (cfg.IsNamed("XPath"))
      {
        // XPath and XText always use the JSON reader, whatever the reply's content type.
        if (cfg.IsRead())
          return JsonReply.GetPath();
        JsonReply.MoveTo(cfg.GetValue());
        return "";
      }
      else if (cfg.IsNamed("XText"))
      {
        if (cfg.IsRead())
          return JsonReply.GetToken();
      }

      string val = await base.GetPropertyAsync(cfg);
      return val;
    }

    public string GetServiceName()
    {
      return serviceName.GetText();
    }

    /// <summary>
    /// Appends to the query lists without clearing them, so SendV4Async calls ClearParams first.
    /// Names and values are stored exactly as given.
    /// </summary>
    protected internal void ParseQueryParams(string query)
    {
      KeyValueSplitter nvs = new KeyValueSplitter();
      nvs.Split(query, "&");
      while (nvs.HasMore())
      {
        KeyValueSplitter nv = new KeyValueSplitter();
        nv.Split(nvs.Next(), "=");

        string n = nv.NextOrEmpty();
        string v = nv.NextOrEmpty();

        // Pairs with an empty name are skipped, but an empty value is kept; SendV2Async drops
        // those instead.
        if (((ICharsetProvider)this).LengthOf(n) == 0)
          continue;

        queryNames.Add(n);
        queryValues.Add(v);
      }
    }

    protected internal int ParseHeaders(string query, ParamList keys, ParamList vals)
    {
      int ret_code = 0;
      ParamList nvs = new ParamList();
      TextBuffer n = new TextBuffer();
      TextBuffer v = new TextBuffer();

      // Lines are split on CRLF, and empty lines are dropped.
      SplitInto(query, "\r\n", nvs);

      for (int i = 0; i < nvs.Count(); i++)
      {
        n.SetText(nvs.Get(i));
        v.SetText(nvs.Get(i));
        // Each line is split at its first colon, and both sides are trimmed: "X-Foo: bar" gives
        // "X-Foo" and "bar". A line without a colon is stored whole as both name and value.
        int index = n.IndexOf(':');
        if (index != -1)
        {
          n.KeepRange(0, index);
          v.RemoveStart(index+1);
          n.Trim();
          v.Trim();
        }
        keys.Add(n.GetText());
        vals.Add(v.GetText());
      }
      return ret_code;
    }

    public static void SplitInto(string query, string delims, ParamList nvs)
    {
      // nvs is cleared first, and empty pieces are dropped: "a,,b" gives a and b.
      nvs.Clear();

      string[] pairsArr = MailUtils.Split(query, delims);
      for (int i = 0; i < pairsArr.Length; i++)
      {
        if (pairsArr[i].Length <= 0) continue;
        nvs.Add(pairsArr[i]);
      }
    }

    public string GetRegionName()
    {
      return region.GetText();
    }

    public string GetResourcePath()
    {
      return resourcePath.GetText();
    }

    public string GetVerb()
    {
      return verb.GetText();
    }

    public void SetServiceName(string name)
    {
      serviceName.SetText(name);
      // The name is lowercased, and BuildEndpointHost replaces the endpoint. SetServiceNameOnly
      // leaves the endpoint alone.
      serviceName.ToLower();
      BuildEndpointHost();
    }

    public void SetServiceNameOnly(string name)
    {
      serviceName.SetText(name);
      serviceName.ToLower();
    }

    public void SetRegion(string regionName)
    {
      region.SetText(regionName);
      // Rebuilds the endpoint. SetRegionOnly changes only the region that SignV4 uses for the
      // scope.
      BuildEndpointHost();
    }

    public void SetRegionOnly(string regionName)
    {
      region.SetText(regionName);
    }

    public void SetResourcePath(string path)
    {
      resourcePath.SetText(path);
    }

    public void SetVerb(string verbName)
    {
      verb.SetText(verbName);
    }

    public async Task RunQueryAsync()
    {
      TextBuffer url = new TextBuffer();
      ParamList nameOnly = new ParamList();

      url.Append(GetEndpoint());
      url.Append(GetResourcePath());
      // Example: with pairs (list, "") and (max, 5) and nameOnlyQueryParams "list", the URL ends
      // "?list&max=5".
      SplitInto(nameOnlyQueryParams.GetText(), ",", nameOnly);
      if (queryNames.Count() > 0)
      {
        url.Append("?");
        for (int i = 0; i < queryNames.Count(); i++)
        {
          if (i > 0)
            url.Append("&");
          url.Append(queryNames.Get(i));
          if (nameOnly.IndexOf(queryNames.Get(i)) == -1)
          {
            url.AppendChar('=');
            url.Append(queryValues.Get(i));
          }
        }
      }

      // complete and ssUseExtended are both false, so the transfer settings are kept and no query
      // signature is added. Any signature must already be in the headers.
      await DispatchAsync(GetVerb(), false, false, url.GetText());
    }

    private bool HasHeader(string name)
    {
      for (int i = 0; i < headerNames.Count(); i++)
      {
        // A header counts as present when CompareNames returns 0 for its name.
        if (CompareNames(headerNames.Get(i), name) == 0) return true;
      }
      return false;
    }

    private bool IsJsonResponse()
    {
      TextBuffer contentType = new TextBuffer();
      AppendHeaderValue("Content-Type", contentType);
      // Matches any Content-Type containing "/json", such as "application/json; charset=utf-8".
      return contentType.Contains("/json");
    }

    private bool IsXmlResponse()
    {
      TextBuffer contentType = new TextBuffer();
      AppendHeaderValue("Content-Type", contentType);
      return contentType.Contains("/xml");
    }

    protected internal virtual void BuildEndpointHost()
    {
      TextBuffer epud = new TextBuffer();
      // Example: service "sqs" and region "us-east-1" give "sqs.us-east-1.amazonaws.com/", with no
      // scheme.
      epud.Append("");
      epud.Append(serviceName.GetText());
      epud.Append(".");
      epud.Append(region.GetText());
      epud.Append(".amazonaws.com/");
      SetEndpoint(epud.GetText());
    }

    protected internal void AppendHostName(TextBuffer vb)
    {
      TextBuffer _epu = new TextBuffer();

      _epu.SetText(GetEndpoint());
      int index = _epu.IndexOf("://");
      if (index > 0)
        _epu.RemoveStart(index+3);
      index = _epu.IndexOf("/");
      if (index > 0)
        _epu.KeepRange(0, index);
      vb.Append(_epu.GetText());
    }

    private void AppendCanonicalQuery(TextBuffer sigm)
    {
      TextBuffer nameX = new TextBuffer();
      TextBuffer valueX = new TextBuffer();
      TextBuffer nameY = new TextBuffer();
      TextBuffer valueY = new TextBuffer();

      // Sorts the query lists in place by ordinal name comparison, swapping values along with
      // names. The sorted order also affects the later RunQueryAsync URL. An empty list writes
      // just a newline.
      for (int i = 0; i < queryNames.Count() - 1; i++)
      {
        for (int j = i+1; j < queryNames.Count(); j++)
        {
          nameX.SetText(queryNames.Get(i));
          valueY.SetText(queryValues.Get(i));

          nameY.SetText(queryNames.Get(j));
          valueX.SetText(queryValues.Get(j));

          if (SignatureCalculator.CompareOrdinal(nameX.GetText(), nameY.GetText()) > 0) // Swap name and values
          {
            queryNames.Set(i, nameY.GetText());
            queryNames.Set(j, nameX.GetText());

            queryValues.Set(i, valueX.GetText());
            queryValues.Set(j, valueY.GetText());
          }
        }
      }

      AppendHeaderPairs(sigm);
      sigm.Append("\n");
    }

    /// <summary>
    /// Writes the query lists as name=value pairs joined by "&amp;". The values are not encoded
    /// here.
    /// </summary>
    protected internal void AppendHeaderPairs(TextBuffer query)
    {
      for (int i = 0; i < queryNames.Count(); i++)
      {
        if (i > 0)
          query.Append("&");
        query.Append(queryNames.Get(i));
        query.Append("=");
        query.Append(queryValues.Get(i));
      }
    }

    private void SortPairs(ParamList n, ParamList v)
    {
      TextBuffer nameX = new TextBuffer();
      TextBuffer valueX = new TextBuffer();
      TextBuffer nameY = new TextBuffer();
      TextBuffer valueY = new TextBuffer();

      // Same pairwise exchange sort as AppendCanonicalQuery, applied to the lists passed in.
      for (int i = 0; i < n.Count() - 1; i++)
      {
        for (int j = i+1; j < n.Count(); j++)
        {
          nameX.SetText(n.Get(i));
          valueY.SetText(v.Get(i));

          nameY.SetText(n.Get(j));
          valueX.SetText(v.Get(j));

          if (SignatureCalculator.CompareOrdinal(nameX.GetText(), nameY.GetText()) > 0) // Swap name and values
          {
            n.Set(i, nameY.GetText());
            n.Set(j, nameX.GetText());

            v.Set(i, valueX.GetText());
            v.Set(j, valueY.GetText());
          }
        }
      }
    }

    private void JoinHeaderNames(TextBuffer signedHeadersStr, ParamList signedHeaders)
    {
      for (int i = 0; i < signedHeaders.Count(); i++)
      {
        if (i > 0)
          signedHeadersStr.Append(";");
        // Example: host, x-amz-date give "host;x-amz-date".
        signedHeadersStr.Append(signedHeaders.Get(i));
      }
    }

    private void AppendCanonicalHeaders(TextBuffer canReqStr, ParamList canHeaders, ParamList canHeaderVals)
    {
      for (int i = 0; i < canHeaders.Count(); i++)
      {
        // Each header becomes "name:value" followed by a newline. Values are written as stored,
        // without trimming.
        canReqStr.Append(canHeaders.Get(i));
        canReqStr.Append(":");
        canReqStr.Append(canHeaderVals.Get(i));
        canReqStr.Append("\n");
      }
    }

    protected internal void ClearParams()
    {
      queryNames.Clear();
      queryValues.Clear();
    }

    protected internal void ClearHeaders()
    {
      headerNames.Clear();
      headerValues.Clear();
    }

    protected internal void AddHeader(string name, string val)
    {
      // Duplicate names are kept, and each copy is both sent and signed.
      headerNames.Add(name);
      headerValues.Add(val);
    }

    protected internal void AppendHeaderValue(string name, TextBuffer val)
    {
      TextBuffer _k = new TextBuffer();
      TextBuffer _h = new TextBuffer();

      _k.SetText(name);
      // The search is for the exact text "Name: ". The value runs up to the next CRLF:
      // "Content-Type: text/xml\r\n" gives "text/xml". val is changed only when a value of one or
      // more characters is found.
      _k.Append(": ");

      _h.SetText(GetResponseHeaders());

      int c = _h.IndexOf(_k.GetText());
      if (c >= 0)
      {
        c += _k.GetLength();

        int e = _h.IndexOf("\r\n", c);
        if (e > c)
        {
          _h.KeepRange(c, e);
          val.SetText(_h.GetText());
        }
      }
    }

    protected internal void SignWithHeaders(string payload)
    {
      // Signs with esc set, so "%2F" in the path is turned back into "/".
      SignV4(payload, true);
    }
    
    protected internal void SignV4(string payload, bool esc)
    {
      TextBuffer authHeader = new TextBuffer();
      TextBuffer datestr = new TextBuffer();
      TextBuffer utcstr = new TextBuffer();
      TextBuffer emulaheader = new TextBuffer();
      TextBuffer host = new TextBuffer();
      TextBuffer signedHeadersStr = new TextBuffer();

      SignatureCalculator.GetTimestamps(datestr, utcstr);
      // The date headers are added to the stored lists, so they are both signed and sent.
      this.AddHeader("Date", datestr.GetText());
      this.AddHeader("x-amz-date", utcstr.GetText());

      emulaheader.SetText("x-amz-");
      emulaheader.Append(serviceName.GetText());
      emulaheader.Append("-version");
      if (!HasHeader(emulaheader.GetText()))
        this.AddHeader(emulaheader.GetText(), this.GetVersion());

      ParamList kNames = new ParamList();
      ParamList kVals = new ParamList();
      TextBuffer tk;

      tk = new TextBuffer();
      // The lowercased copies are used only for signing. WriteHeaders sends the original names.
      for (int i = 0; i < headerNames.Count(); i++)
      {
        tk.SetText(headerNames.Get(i));
        tk.ToLower(); // Lower case
        kNames.Add(tk.GetText());
        kVals.Add(headerValues.Get(i));
      }

      AppendHostName(host);
      // host is signed but not added to the sent header list.
      kNames.Add("host");
      kVals.Add(host.GetText());

      SortPairs(kNames, kVals);
      JoinHeaderNames(signedHeadersStr, kNames);

      TextBuffer canReqStr;
      TextBuffer _absPath;

      canReqStr = new TextBuffer();
      _absPath = new TextBuffer();

      canReqStr.Append(GetVerb());
      canReqStr.Append("\n");
      _absPath.SetText(GetResourcePath());
      // An empty path becomes "/", and "a/b" becomes "/a/b".
      if (_absPath.GetLength() == 0 || !_absPath.StartsWith("/"))
        _absPath.SetFormatted("/%s", GetResourcePath());
      if (esc)
      {
        _absPath.Replace("%2F", "/");
      }
      canReqStr.Append(_absPath.GetText());
      canReqStr.Append("\n");
      // The canonical request is: verb, path, sorted query, one "name:value" line per header, a
      // blank line, the signed header names, and then the payload hash.
      AppendCanonicalQuery(canReqStr);
      AppendCanonicalHeaders(canReqStr, kNames, kVals);
      canReqStr.Append("\n");
      canReqStr.Append(signedHeadersStr.GetText());
      canReqStr.Append("\n");
      canReqStr.Append(payload);

      TextBuffer stringToSign;
      TextBuffer scope1;
      TextBuffer scope;

      stringToSign = new TextBuffer();

      stringToSign.Append("AWS4-HMAC-SHA256\n");
      stringToSign.Append(utcstr.GetText());
      stringToSign.Append("\n");

      scope1 = new TextBuffer();
      scope = new TextBuffer();

      scope1.SetText(utcstr.GetText());
      // The scope date is the first eight characters of the x-amz-date timestamp.
      scope1.KeepRange(0, 8);
      scope.SetText(scope1.GetText());
      scope.Append("/");
      scope.Append(region.GetText());
      scope.Append("/");
      scope.Append(serviceName.GetText());
      scope.Append("/aws4_request");

      stringToSign.Append(scope.GetText());
      stringToSign.Append("\n");

      TextBuffer hex_digest = new TextBuffer();
      ComputeSha256(canReqStr, hex_digest);
      stringToSign.Append(hex_digest.GetText());

      TextBuffer signedKey;
      TextBuffer temp;

      signedKey = new TextBuffer();
      temp = new TextBuffer();

      // Key chain: "AWS4" plus the secret is the HMAC key for the date. Each result then keys the
      // next HMAC over the region, the service and "aws4_request", and the last key signs
      // stringToSign.
      signedKey.Append("AWS4");
      signedKey.Append(GetSecretKey());
      ComputeHmac(signedKey, scope1.GetText(), temp);
      // The explicit length keeps every byte of the binary HMAC result when it becomes the next
      // key.
      signedKey.SetText(temp.GetText(), temp.GetLength());

      ComputeHmac(signedKey, region.GetText(), temp);
      signedKey.SetText(temp.GetText(), temp.GetLength());

      ComputeHmac(signedKey, serviceName.GetText(), temp);
      signedKey.SetText(temp.GetText(), temp.GetLength());

      ComputeHmac(signedKey, "aws4_request", temp);
      signedKey.SetText(temp.GetText(), temp.GetLength());

      ComputeHmac(signedKey, stringToSign.GetText(), temp);

      TextBuffer _sv = new TextBuffer();

      // The final signature text is produced by EncodeBase64 and placed after "Signature=".
      EncodeBase64(temp, _sv);

      authHeader.SetText("AWS4-HMAC-SHA256 Credential=");
      authHeader.Append(GetAccessKeyId());
      authHeader.Append("/");
      authHeader.Append(scope.GetText());
      authHeader.Append(",SignedHeaders=");
      authHeader.Append(signedHeadersStr.GetText());
      authHeader.Append(",Signature=");
      authHeader.Append(_sv.GetText());

      // Authorization is added last, after all other headers, so it is not part of the signed
      // header set.
      this.AddHeader("Authorization", authHeader.GetText());
    }

    protected internal void ComputeHmac(TextBuffer k, string msg, TextBuffer dest)
    {
      TextBuffer hmac;
      TextBuffer hmacMsg;

      hmac = new TextBuffer();
      hmacMsg = new TextBuffer();

      // The key is copied with its explicit length, and dest is cleared before
      // Query.ComputeHmacCore computes the SHA256 HMAC.
      hmac.SetText(k.GetText(), k.GetLength());
      hmacMsg.SetText(msg);

      dest.Clear();
      Query.ComputeHmacCore(hmac, hmacMsg, "SHA256", dest, false);
    }

    protected internal void ComputeSha256(TextBuffer payload, TextBuffer dest)
    {
      // The mode argument 1 selects the EncodeBase64 output form.
      ComputeHash(payload, "sha-256", 1, dest);
    }

    protected internal void ComputeHash(TextBuffer payload, string hash, int uppercase, TextBuffer dest)
    {
      byte[] _b = MailUtils.ToRawBytes(payload.GetText());
      byte[] _hashed = new byte[0];
      try
      {
        // Any failure from HmacProvider.Digest becomes a 601 error that names the hash method.
        _hashed = HmacProvider.Digest(hash, _b);
      }
      catch (Exception)
      {
        throw new AsyncMailException(601, "Error when using hashing data with hash method '" + hash + "'.");
      }
      dest.Clear();
      // Output form: 0 gives raw bytes, 1 gives EncodeBase64 text and 2 gives SetHex text. Any
      // other value leaves dest empty.
      if (uppercase == 0)
        dest.AppendRawBytes(_hashed);
      else if (uppercase == 1)
      {
        TextBuffer hex = new TextBuffer();
        hex.AppendRawBytes(_hashed);
        EncodeBase64(hex, dest);
      }
      else if (uppercase == 2)
        dest.SetHex(_hashed, _hashed.Length);
    }

    protected internal void EncodeBase64(TextBuffer src, TextBuffer dest)
    {
      // The buffer's text is turned into raw bytes, passed through AsyncBase64Encoder.ToHex, and
      // the US-ASCII result is appended to dest rather than written over it.
      byte[] bytes = MailUtils.ToRawBytes(src.GetText());
      byte[] hexBytes = AsyncBase64Encoder.ToHex(bytes, false);
      dest.Append(MailUtils.DecodeText(hexBytes, "US-ASCII"));
    }

    protected internal override void WriteHeaders(HeaderWriter s)
    {
      // Writes each stored header as "Name: value" and CRLF, in insertion order. This includes the
      // Authorization header added by SignV4.
      for (int i = 0; i < headerNames.Count(); i++)
      {
        s.Write(headerNames.Get(i));
        s.Write(": ");
        s.Write(headerValues.Get(i));
        s.Write("\r\n");
      }
    }
  }
}
