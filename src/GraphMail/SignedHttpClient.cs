using System;
using System.Threading.Tasks;

namespace GraphMail
{
  // Base class for Amazon cloud providers.
  internal partial class SignedHttpClient : Logger
  {
    protected internal bool SignCustomRequest;
    private TextBuffer accessKeyId = new TextBuffer(); /* AccessKeyId */
    private TextBuffer secretKey = new TextBuffer(); /* SecretKey */
    private TextBuffer version = new TextBuffer(); /* Version */
    private TextBuffer endpoint = new TextBuffer(); /* Endpoint */
    private TextBuffer errorCodeKey = new TextBuffer(); /* Error code path */
    private TextBuffer errorMessageKey = new TextBuffer(); /* Error message path */
    protected internal TextBuffer requestMethod = new TextBuffer(); /* HTTP Method */
    protected internal TextBuffer signatureVersion = new TextBuffer(); /* Signature Version */
    private TextBuffer nameOnlyQueryParams = new TextBuffer(); /* Name Only Query Params */
    protected internal ResponseReader XmlReply;
    protected internal XmlNavigator JsonReply;
    protected internal QuerySigner Query = new QuerySigner(); /* Amazon helper */
    private ClientSettings settings = null;
    private TextBuffer serviceName = new TextBuffer(); /* ServiceName */
    private TextBuffer region = new TextBuffer(); /* Region */
    private TextBuffer resourcePath = new TextBuffer(); /* CanonicalURI */
    private TextBuffer verb = new TextBuffer(); /* HTTP verb used for signing */
    private QueryParameterList headerNames = new QueryParameterList(); /* SignedHeaders */
    private QueryParameterList headerValues = new QueryParameterList(); /* SignedHeaderValues */
    private QueryParameterList queryNames = new QueryParameterList(); /* CanonicalQueryStringNs */
    private QueryParameterList queryValues = new QueryParameterList(); /* CanonicalQueryStringVs */
    private TextBuffer copySource = new TextBuffer();
    private bool started = false;
    private bool isJsonContent = false; /* IsJsonContent */

    // Constructor.
    public SignedHttpClient(object sender, object arg) : base(sender, arg)
    {
      if (sender is ClientSettings)
        settings = (ClientSettings)sender;
      XmlReply = new ResponseReader(null, this);
      JsonReply = new XmlNavigator(null, this);
      SignCustomRequest = true;
    }

    protected internal string GetEndpoint()
    {
      return endpoint.b();
    }

    protected internal string GetVersion()
    {
      return version.b();
    }

    public string GetAccessKeyId()
    {
      return accessKeyId.b();
    }

    public string GetSecretKey()
    {
      return secretKey.b();
    }

    protected internal int SetVersion(string sValue)
    {
      return version.b(sValue);
    }

    protected internal int SetEndpoint(string sValue)
    {
      return endpoint.b(sValue);
    }

    protected internal int SetErrorCodeKey(string sValue)
    {
      return errorCodeKey.b(sValue);
    }

    protected internal int SetErrorMessageKey(string sValue)
    {
      return errorMessageKey.b(sValue);
    }

    public int SetSecretKey(string sValue) // SecretKey
    {
      int ret_code = 0;
      secretKey.b(sValue);
      secretKey.b();
      return ret_code;
    }

    public int SetAccessKeyId(string sValue) // AccessKeyId
    {
      int ret_code = 0;
      accessKeyId.b(sValue);
      accessKeyId.b();
      return ret_code;
    }

    protected internal int BuildSignatureParams()
    {
      int ret_code = 0;
      Query.ResetParameters();
      Query.AddParameter("AWSAccessKeyId", accessKeyId.b());
      Query.AddParameter("Version", version.b());
      Query.AddParameter("SignatureVersion", "2");
      Query.AddParameter("SignatureMethod", "HmacSHA1");
      Query.AddTimestampParam();
      Query.SetCanonicalString(GetSecretKey());
      return ret_code;
    }

    protected internal int Run()
    {
      be("");
      this.dY(0);
      GX(64000);
      this.df(1);
      this.dQ("GET");
      base.s();
      XmlReply.ss();
      XmlReply.L(true);
      JsonReply.u();
      JsonReply.A(true);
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
      val.O(chars, ucs, "");
    }

    protected internal void AppendParam(string name, string val, TextBuffer ss)
    {
      if (((ICharsetProvider)this).LengthOf(val) == 0) return;
      if (ss.A() > 0)
        ss.u("&");
      if (((ICharsetProvider)this).LengthOf(name) > 0)
      {
        ss.u(name);
        ss.I('=');
        AppendUrlEncoded(val, ss);
      }
    }

    protected internal void AppendTimestamp(TextBuffer dt)
    {
      TextBuffer utc = new TextBuffer();
      QuerySigner.GetIso8601Timestamp(utc);
      AppendParam("Timestamp", utc.b(), dt);
    }

    protected internal void AppendValue(string path, TextBuffer dest)
    {
      dest.k();
      if (isJsonContent)
      {
        if (JsonReply.sP(path))
        {
          JsonReply.ss(path);
          dest.b(JsonReply.af());
          if (dest.JJ("null"))
            dest.k();
          if (dest.Ju("\"") && dest.JT("\""))
            dest.X(1, dest.A() - 1);
        }
      }
      else 
      {
        if (XmlReply.sP(path))
        {
          XmlReply.sj(path);
          dest.b(XmlReply.su());
        }
      }
    }

    protected internal void AppendMemberValue(string path, int index, string apath, TextBuffer dest)
    {
      TextBuffer _path = new TextBuffer();
      index++;
      _path.b(path);
      _path.u("[");
      _path.H(index);
      _path.u("]/");
      _path.u(apath);
      AppendValue(_path.b(), dest);
    }

    protected internal async Task<int> GetAsync()
    {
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
        Run();
      }
      JsonReply.u();
      JsonReply.A(true);
      XmlReply.ss();
      XmlReply.L(true);
      try
      {
        if (!(url is object && ((ICharsetProvider)this).LengthOf(url) > 0))
          url = endpoint.b();

        TextBuffer _url = new TextBuffer();
        _url.u(url);
        if (ssUseExtended)
        {
          _url.u("?");
          Query.SignQuery(endpoint.b(), _url, method);
        }

        TextBuffer _method = new TextBuffer();

        _method.b(method);
        if (_method.JJ("GET"))
        {
          await HttpGetAsync(_url.b());
        }
        else if (_method.JJ("POST"))
        {
          await HttpPostAsync(_url.b());
        }
        else if (_method.JJ("PUT"))
        {
          await HttpPutAsync(_url.b());
        }
        else if (_method.JJ("MOVE"))
        {
          await HttpPutAsync(_url.b());
        }
        else if (_method.JJ("DELETE"))
        {
          await HttpDeleteAsync(_url.b());
        }
        else if (_method.JJ("HEAD"))
        {
          await HttpHeadAsync(_url.b());
        }
      }
      catch(CloudMailException2 e)
      {
        TextBuffer r = new TextBuffer();
        TextBuffer str = new TextBuffer();
        _b = sn();
        r.M(_b);
        if (r.A() > 0)
        {
          isJsonContent = IsJsonResponse();
          if (isJsonContent)
          {
            await JsonReply.ParseAsync(r.b());

            TextBuffer tmp = new TextBuffer();
            AppendValue(errorCodeKey.b(), tmp);
            if (tmp.A() > 0)
            {
              str.b(tmp.b());
              str.I(':');
            }
            tmp.k();
            AppendValue(errorMessageKey.b(), tmp);
            str.u(tmp.b());
          }
          else if (IsXmlResponse())
          {
            await XmlReply.ParseAsync(r.b());

            if (XmlReply.sP(errorCodeKey.b()))
            {
              XmlReply.sj(errorCodeKey.b());
              str.b(XmlReply.su());
              str.I(':');
            }
            if (XmlReply.sP(errorMessageKey.b()))
            {
              XmlReply.sj(errorMessageKey.b());
              str.u(XmlReply.su());
            }
          }
        }
        if (str.A() == 0) throw e;
        throw new CloudMailException2(601, str.b());
      }
      // Parse data
      _b = sn();
      isJsonContent = IsJsonResponse();
      if (isJsonContent)
      {
        await JsonReply.ParseAsync(StringHelper.BytesToString(_b));
      }
      else if (IsXmlResponse())
      {
        await XmlReply.ParseAsync(StringHelper.BytesToString(_b));
      }
      return ret_code;
    }

    protected internal int SetRequestBody(string val)
    {
      bH(StringHelper.Latin1Bytes(val));
      return 0;
    }

    public override async Task InitializeAsync()
    {
      started = true;
      await base.InitializeAsync();
    }

    public virtual async Task<string> PrepareRequestAsync(string url, string requestData, string localFile)
    {
      if (localFile is object) gU(localFile);
      if (requestData is object && ((ICharsetProvider)this).LengthOf(requestData) > 0)
      {
        if (!SignCustomRequest)
          throw new CloudMailException2(601, "This component only supports GETs. You cannot use this method to PUT custom requests containing RequestData.");
      
        TextBuffer mthd = new TextBuffer();
        TextBuffer rqh = new TextBuffer();
        TextBuffer hsh = new TextBuffer();
        if (requestMethod.A() == 0)
          mthd.b("POST");
        else
          mthd.JH(requestMethod);
        if (region.A() == 0)
          SetRegion("us-east-1");

        bC(url);
        SetResourcePath(sW());
        rqh.b(requestData);
        SetRequestBody(requestData);
        SetVerb(mthd.b());
        ClearHeaders();
        ComputeSha256(rqh, hsh);
        AddHeader("x-amz-content-sha256", hsh.b());
        SignWithHeaders(hsh.b());

        bool b = await RouteVerbAsync(mthd, url);
        if (!b)
          await HttpPutAsync(url);
      }
      else
      {
        TextBuffer elf = new TextBuffer();
        elf.b(url);
        if (elf.JM("Signature=") == -1 && SignCustomRequest)
        {
          if (signatureVersion.JJ("4"))
            return await SendV4Async(url);
          return await SendV2Async(url);
        }

        bool xsra_flag = requestMethod.A() == 0;
        if (xsra_flag || !await RouteVerbAsync(requestMethod, url))
          await HttpGetAsync(url);
      }
      return StringHelper.BytesToString(sn());
    }

    private async Task<string> SendV2Async(string url)
    {
      TextBuffer _sps;
      TextBuffer _sphs;
      int index;
      Tokenizer splits;

      BuildSignatureParams();

      _sps = new TextBuffer();
      _sphs = new TextBuffer();

      _sps.b(url);
      _sphs.b(url);

      index = _sps.JM("?");
      if (index > -1)
      {
        _sphs.Ja(index + 1);
        _sps.X(0, index);
      }

      splits = new Tokenizer();
      SetEndpoint(_sps.b());
      splits.I(_sphs.b(), "&");
      while (splits.v())
      {
        Tokenizer nv;

        nv = new Tokenizer();
        nv.I(splits.q(), "=");

        string n = nv.A();
        string v = nv.A();

        if (((ICharsetProvider)this).LengthOf(n) == 0 || ((ICharsetProvider)this).LengthOf(v) == 0)
          continue;

        Query.AddParameter(n, v);
      }

      await GetAsync();

      return StringHelper.BytesToString(sn());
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

      ClearParams();
      ClearHeaders();
      SetVerb("GET");
      SetResourcePath("");

      _sps = new TextBuffer();
      _spsQuery = new TextBuffer();
      _ppPath = new TextBuffer();

      _sps.b(url);

      // Parse query string first
      index = _sps.JM("?");
      if (index > -1 && index + 1 < _sps.A())
      {
        _spsQuery.b(_sps.JL(index + 1));
        _sps.X(0, index);
      }

      if (_spsQuery.A() > 0)
        ParseQueryParams(_spsQuery.b());

      // Parse host and path
      index = _sps.JM("://");
      if (index > 0)
      {
        int offset = index+3;

        _ppPath.b(_sps.JL(offset));
        index = _ppPath.JM("/");
        if (index > 0 && index + 1 < _ppPath.A())
        {
          _ppPath.Ja(index + 1);
          SetResourcePath(_ppPath.b());
          _sps.X(0, offset + index + 1);
        }
      }

      SetEndpoint(_sps.b());

      payactualpath = new TextBuffer();
      payqueryparam = new TextBuffer();
      postactualpath = new TextBuffer();
      reqpath = new TextBuffer();

      ClearHeaders();
      postactualpath.u("x-amz-");
      postactualpath.u(GetServiceName());
      postactualpath.u("-version");

      AddHeader(postactualpath.b(), GetVersion());
      ComputeSha256(payactualpath, payqueryparam);
      AddHeader("x-amz-content-sha256", payqueryparam.b());

      reqpath.b(gY());

      gU("");

      if (reqpath.A() > 0)
      {
        QueryParameterList keys;
        QueryParameterList vals;

        keys = new QueryParameterList();
        vals = new QueryParameterList();
        ParseHeaders(reqpath.b(), keys, vals);

        for (int i = 0; i < keys.s(); i++)
          AddHeader(keys.u(i), vals.u(i));
      }

      SignWithHeaders(payqueryparam.b());

      await RunQueryAsync();
      return StringHelper.BytesToString(sn());
    }

    public async Task<string> ReadValueAsync(string key)
    {
      XmlReply.L(true);
      await XmlReply.ParseAsync(StringHelper.BytesToString(sn()));
      if (XmlReply.sP(key))
      {
        XmlReply.sj(key);
        return XmlReply.su();
      }
      return null;
    }

    public async Task<bool> RouteVerbAsync(TextBuffer m, string url)
    {
      if (m.JJ("DELETE"))
      {
        await HttpDeleteAsync(url);
        return true;
      }

      if (m.JJ("GET"))
      {
        await HttpGetAsync(url);
        return true;
      }

      if (m.JJ("HEAD"))
      {
        await HttpHeadAsync(url);
        return true;
      }

      if (m.JJ("POST"))
      {
        await HttpPostAsync(url);
        return true;
      }

      if (m.JJ("PUT"))
      {
        await HttpPutAsync(url);
        return true;
      }
      return false;
    }

    protected internal override async Task<string> GetPropertyAsync(RequestContext cfg)
    {
      if (cfg.s("TransferredData"))
      {
        if (cfg.u())
          return StringHelper.BytesToString(sn());
        else
          return "";
      }

      if (cfg.s("TransferredHeaders"))
      {
        if (cfg.u())
          return sz();
      }
      else if (cfg.s("SignCustomRequest"))
      {
        if (cfg.u())
          return SignCustomRequest ? "True" : "False";
        SignCustomRequest = cfg.X();
        return "";
      }
      else if (cfg.s("APIVersion"))
      {
        if (cfg.u())
          return version.b();
        version.b(cfg.M());
        return "";
      }
      else if (cfg.s("SentHeaders"))
      {
        if (!sA())
          throw new CloudMailException2(601, "You must set TransferredRequest to On first.");

        if (cfg.u())
          return StringHelper.Latin1String(TransferredRequestHeaders);
        return "";
      }
      else if (cfg.s("HTTPMethod"))
      {
        if (cfg.u())
          return requestMethod.b();
        requestMethod.b(cfg.M());
        return "";
      }
      else if (cfg.s("FullRequest"))
      {
        if (!sA())
          throw new CloudMailException2(601, "You must set TransferredRequest to On first.");

        if (cfg.u())
          return String.Concat(StringHelper.Latin1String(TransferredRequestHeaders), StringHelper.Latin1String(TransferredRequestBody.j()));
        return "";
      }
      else if (cfg.s("FullResponse"))
      {
        if (cfg.u())
          return st() + "\r\n" + sz() + "\r\n" + StringHelper.BytesToString(sn());
        return "";
      }
      else if (cfg.s("URL"))
      {
        if (cfg.u())
          return GetEndpoint();
        SetEndpoint(cfg.M());
        return "";
      }
      else if (cfg.s("SignatureVersion"))
      {
        if (cfg.u())
          return signatureVersion.b();
        signatureVersion.b(cfg.M());
        return "";
      }
      else if (cfg.s("Region"))
      {
        if (cfg.u())
          return GetRegionName();
        SetRegion(cfg.M());
        return "";
      }
      else if (cfg.s("NameOnlyQueryParams"))
      {
        if (cfg.u())
          return nameOnlyQueryParams.b();
        nameOnlyQueryParams.b(cfg.M());
        return "";
      }
      else if (cfg.s("XPath"))
      {
        if (cfg.u())
          return JsonReply.aP();
        JsonReply.ss(cfg.M());
        return "";
      }
      else if (cfg.s("XText"))
      {
        if (cfg.u())
          return JsonReply.af();
      }

      string val = await base.GetPropertyAsync(cfg);
      return val;
    }

    public string GetServiceName()
    {
      return serviceName.b();
    }

    protected internal void ParseQueryParams(string query)
    {
      Tokenizer nvs = new Tokenizer();
      nvs.I(query, "&");
      while (nvs.v())
      {
        Tokenizer nv = new Tokenizer();
        nv.I(nvs.q(), "=");

        string n = nv.A();
        string v = nv.A();

        if (((ICharsetProvider)this).LengthOf(n) == 0)
          continue;

        queryNames.c(n);
        queryValues.c(v);
      }
    }

    protected internal int ParseHeaders(string query, QueryParameterList keys, QueryParameterList vals)
    {
      int ret_code = 0;
      QueryParameterList nvs = new QueryParameterList();
      TextBuffer n = new TextBuffer();
      TextBuffer v = new TextBuffer();

      SplitInto(query, "\r\n", nvs);

      for (int i = 0; i < nvs.s(); i++)
      {
        n.b(nvs.u(i));
        v.b(nvs.u(i));
        int index = n.JP(':');
        if (index != -1)
        {
          n.X(0, index);
          v.Ja(index+1);
          n.M();
          v.M();
        }
        keys.c(n.b());
        vals.c(v.b());
      }
      return ret_code;
    }

    public static void SplitInto(string query, string delims, QueryParameterList nvs)
    {
      nvs.j();

      string[] pairsArr = StringHelper.Split(query, delims);
      for (int i = 0; i < pairsArr.Length; i++)
      {
        if (pairsArr[i].Length <= 0) continue;
        nvs.c(pairsArr[i]);
      }
    }

    public string GetRegionName()
    {
      return region.b();
    }

    public string GetResourcePath()
    {
      return resourcePath.b();
    }

    public string GetVerb()
    {
      return verb.b();
    }

    public void SetServiceName(string name)
    {
      serviceName.b(name);
      serviceName.X();
      BuildEndpointHost();
    }

    public void SetServiceNameOnly(string name)
    {
      serviceName.b(name);
      serviceName.X();
    }

    public void SetRegion(string regionName)
    {
      region.b(regionName);
      BuildEndpointHost();
    }

    public void SetRegionOnly(string regionName)
    {
      region.b(regionName);
    }

    public void SetResourcePath(string path)
    {
      resourcePath.b(path);
    }

    public void SetVerb(string verbName)
    {
      verb.b(verbName);
    }

    public async Task RunQueryAsync()
    {
      TextBuffer url = new TextBuffer();
      QueryParameterList nameOnly = new QueryParameterList();

      url.u(GetEndpoint());
      url.u(GetResourcePath());
      SplitInto(nameOnlyQueryParams.b(), ",", nameOnly);
      if (queryNames.s() > 0)
      {
        url.u("?");
        for (int i = 0; i < queryNames.s(); i++)
        {
          if (i > 0)
            url.u("&");
          url.u(queryNames.u(i));
          if (nameOnly.y(queryNames.u(i)) == -1)
          {
            url.I('=');
            url.u(queryValues.u(i));
          }
        }
      }

      await DispatchAsync(GetVerb(), false, false, url.b());
    }

    private bool HasHeader(string name)
    {
      for (int i = 0; i < headerNames.s(); i++)
      {
        if (YK(headerNames.u(i), name) == 0) return true;
      }
      return false;
    }

    private bool IsJsonResponse()
    {
      TextBuffer contentType = new TextBuffer();
      AppendHeaderValue("Content-Type", contentType);
      return contentType.JD("/json");
    }

    private bool IsXmlResponse()
    {
      TextBuffer contentType = new TextBuffer();
      AppendHeaderValue("Content-Type", contentType);
      return contentType.JD("/xml");
    }

    protected internal virtual void BuildEndpointHost()
    {
      TextBuffer epud = new TextBuffer();
      epud.u("");
      epud.u(serviceName.b());
      epud.u(".");
      epud.u(region.b());
      epud.u(".amazonaws.com/");
      SetEndpoint(epud.b());
    }

    protected internal void AppendHostName(TextBuffer vb)
    {
      TextBuffer _epu = new TextBuffer();

      _epu.b(GetEndpoint());
      int index = _epu.JM("://");
      if (index > 0)
        _epu.Ja(index+3);
      index = _epu.JM("/");
      if (index > 0)
        _epu.X(0, index);
      vb.u(_epu.b());
    }

    private void AppendCanonicalQuery(TextBuffer sigm)
    {
      TextBuffer nameX = new TextBuffer();
      TextBuffer valueX = new TextBuffer();
      TextBuffer nameY = new TextBuffer();
      TextBuffer valueY = new TextBuffer();

      for (int i = 0; i < queryNames.s() - 1; i++)
      {
        for (int j = i+1; j < queryNames.s(); j++)
        {
          nameX.b(queryNames.u(i));
          valueY.b(queryValues.u(i));

          nameY.b(queryNames.u(j));
          valueX.b(queryValues.u(j));

          if (QuerySigner.CompareOrdinal(nameX.b(), nameY.b()) > 0) // Swap name and values
          {
            queryNames.n(i, nameY.b());
            queryNames.n(j, nameX.b());

            queryValues.n(i, valueX.b());
            queryValues.n(j, valueY.b());
          }
        }
      }

      AppendHeaderPairs(sigm);
      sigm.u("\n");
    }

    protected internal void AppendHeaderPairs(TextBuffer query)
    {
      for (int i = 0; i < queryNames.s(); i++)
      {
        if (i > 0)
          query.u("&");
        query.u(queryNames.u(i));
        query.u("=");
        query.u(queryValues.u(i));
      }
    }

    private void SortPairs(QueryParameterList n, QueryParameterList v)
    {
      TextBuffer nameX = new TextBuffer();
      TextBuffer valueX = new TextBuffer();
      TextBuffer nameY = new TextBuffer();
      TextBuffer valueY = new TextBuffer();

      for (int i = 0; i < n.s() - 1; i++)
      {
        for (int j = i+1; j < n.s(); j++)
        {
          nameX.b(n.u(i));
          valueY.b(v.u(i));

          nameY.b(n.u(j));
          valueX.b(v.u(j));

          if (QuerySigner.CompareOrdinal(nameX.b(), nameY.b()) > 0) // Swap name and values
          {
            n.n(i, nameY.b());
            n.n(j, nameX.b());

            v.n(i, valueX.b());
            v.n(j, valueY.b());
          }
        }
      }
    }

    private void JoinHeaderNames(TextBuffer signedHeadersStr, QueryParameterList signedHeaders)
    {
      for (int i = 0; i < signedHeaders.s(); i++)
      {
        if (i > 0)
          signedHeadersStr.u(";");
        signedHeadersStr.u(signedHeaders.u(i));
      }
    }

    private void AppendCanonicalHeaders(TextBuffer canReqStr, QueryParameterList canHeaders, QueryParameterList canHeaderVals)
    {
      for (int i = 0; i < canHeaders.s(); i++)
      {
        canReqStr.u(canHeaders.u(i));
        canReqStr.u(":");
        canReqStr.u(canHeaderVals.u(i));
        canReqStr.u("\n");
      }
    }

    protected internal void ClearParams()
    {
      queryNames.j();
      queryValues.j();
    }

    protected internal void ClearHeaders()
    {
      headerNames.j();
      headerValues.j();
    }

    protected internal void AddHeader(string name, string val)
    {
      headerNames.c(name);
      headerValues.c(val);
    }

    protected internal void AppendHeaderValue(string name, TextBuffer val)
    {
      TextBuffer _k = new TextBuffer();
      TextBuffer _h = new TextBuffer();

      _k.b(name);
      _k.u(": ");

      _h.b(sz());

      int c = _h.JM(_k.b());
      if (c >= 0)
      {
        c += _k.A();

        int e = _h.O("\r\n", c);
        if (e > c)
        {
          _h.X(c, e);
          val.b(_h.b());
        }
      }
    }

    protected internal void SignWithHeaders(string payload)
    {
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

      QuerySigner.GetTimestamps(datestr, utcstr);
      this.AddHeader("Date", datestr.b());
      this.AddHeader("x-amz-date", utcstr.b());

      emulaheader.b("x-amz-");
      emulaheader.u(serviceName.b());
      emulaheader.u("-version");
      if (!HasHeader(emulaheader.b()))
        this.AddHeader(emulaheader.b(), this.GetVersion());

      QueryParameterList kNames = new QueryParameterList();
      QueryParameterList kVals = new QueryParameterList();
      TextBuffer tk;

      tk = new TextBuffer();
      for (int i = 0; i < headerNames.s(); i++)
      {
        tk.b(headerNames.u(i));
        tk.X(); // Lower case
        kNames.c(tk.b());
        kVals.c(headerValues.u(i));
      }

      AppendHostName(host);
      kNames.c("host");
      kVals.c(host.b());

      SortPairs(kNames, kVals);
      JoinHeaderNames(signedHeadersStr, kNames);

      TextBuffer canReqStr;
      TextBuffer _absPath;

      canReqStr = new TextBuffer();
      _absPath = new TextBuffer();

      canReqStr.u(GetVerb());
      canReqStr.u("\n");
      _absPath.b(GetResourcePath());
      if (_absPath.A() == 0 || !_absPath.Ju("/"))
        _absPath.j("/%s", GetResourcePath());
      if (esc)
      {
        _absPath.f("%2F", "/");
      }
      canReqStr.u(_absPath.b());
      canReqStr.u("\n");
      AppendCanonicalQuery(canReqStr);
      AppendCanonicalHeaders(canReqStr, kNames, kVals);
      canReqStr.u("\n");
      canReqStr.u(signedHeadersStr.b());
      canReqStr.u("\n");
      canReqStr.u(payload);

      TextBuffer stringToSign;
      TextBuffer scope1;
      TextBuffer scope;

      stringToSign = new TextBuffer();

      stringToSign.u("AWS4-HMAC-SHA256\n");
      stringToSign.u(utcstr.b());
      stringToSign.u("\n");

      scope1 = new TextBuffer();
      scope = new TextBuffer();

      scope1.b(utcstr.b());
      scope1.X(0, 8);
      scope.b(scope1.b());
      scope.u("/");
      scope.u(region.b());
      scope.u("/");
      scope.u(serviceName.b());
      scope.u("/aws4_request");

      stringToSign.u(scope.b());
      stringToSign.u("\n");

      TextBuffer hex_digest = new TextBuffer();
      ComputeSha256(canReqStr, hex_digest);
      stringToSign.u(hex_digest.b());

      TextBuffer signedKey;
      TextBuffer temp;

      signedKey = new TextBuffer();
      temp = new TextBuffer();

      signedKey.u("AWS4");
      signedKey.u(GetSecretKey());
      ComputeHmac(signedKey, scope1.b(), temp);
      signedKey.p(temp.b(), temp.A());

      ComputeHmac(signedKey, region.b(), temp);
      signedKey.p(temp.b(), temp.A());

      ComputeHmac(signedKey, serviceName.b(), temp);
      signedKey.p(temp.b(), temp.A());

      ComputeHmac(signedKey, "aws4_request", temp);
      signedKey.p(temp.b(), temp.A());

      ComputeHmac(signedKey, stringToSign.b(), temp);

      TextBuffer _sv = new TextBuffer();

      EncodeBase64(temp, _sv);

      authHeader.b("AWS4-HMAC-SHA256 Credential=");
      authHeader.u(GetAccessKeyId());
      authHeader.u("/");
      authHeader.u(scope.b());
      authHeader.u(",SignedHeaders=");
      authHeader.u(signedHeadersStr.b());
      authHeader.u(",Signature=");
      authHeader.u(_sv.b());

      this.AddHeader("Authorization", authHeader.b());
    }

    protected internal void ComputeHmac(TextBuffer k, string msg, TextBuffer dest)
    {
      TextBuffer hmac;
      TextBuffer hmacMsg;

      hmac = new TextBuffer();
      hmacMsg = new TextBuffer();

      hmac.p(k.b(), k.A());
      hmacMsg.b(msg);

      dest.k();
      Query.ComputeHmacCore(hmac, hmacMsg, "SHA256", dest, false);
    }

    protected internal void ComputeSha256(TextBuffer payload, TextBuffer dest)
    {
      ComputeHash(payload, "sha-256", 1, dest);
    }

    protected internal void ComputeHash(TextBuffer payload, string hash, int uppercase, TextBuffer dest)
    {
      byte[] _b = StringHelper.Latin1Bytes(payload.b());
      byte[] _hashed = new byte[0];
      try
      {
        _hashed = HmacProvider.v(hash, _b);
      }
      catch (Exception)
      {
        throw new CloudMailException2(601, "Error when using hashing data with hash method '" + hash + "'.");
      }
      dest.k();
      if (uppercase == 0)
        dest.M(_hashed);
      else if (uppercase == 1)
      {
        TextBuffer hex = new TextBuffer();
        hex.M(_hashed);
        EncodeBase64(hex, dest);
      }
      else if (uppercase == 2)
        dest.M(_hashed, _hashed.Length);
    }

    protected internal void EncodeBase64(TextBuffer src, TextBuffer dest)
    {
      byte[] bytes = StringHelper.Latin1Bytes(src.b());
      byte[] hexBytes = SessionContext.b(bytes, false);
      dest.u(StringHelper.Decode(hexBytes, "US-ASCII"));
    }

    protected internal override void WriteHeaders(HeaderWriter s)
    {
      for (int i = 0; i < headerNames.s(); i++)
      {
        s.DY(headerNames.u(i));
        s.DY(": ");
        s.DY(headerValues.u(i));
        s.DY("\r\n");
      }
    }
  }
}
