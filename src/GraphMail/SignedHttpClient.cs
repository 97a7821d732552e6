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
    protected internal ResponseReader Reader;
    protected internal XmlNavigator Xml;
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
      Reader = new ResponseReader(null, this);
      Xml = new XmlNavigator(null, this);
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
      secretKey.L();
      return ret_code;
    }

    public int SetAccessKeyId(string sValue) // AccessKeyId
    {
      int ret_code = 0;
      accessKeyId.b(sValue);
      accessKeyId.L();
      return ret_code;
    }

    protected internal int BuildSignatureParams()
    {
      int ret_code = 0;
      Query.M();
      Query.s("AWSAccessKeyId", accessKeyId.b());
      Query.s("Version", version.b());
      Query.s("SignatureVersion", "2");
      Query.s("SignatureMethod", "HmacSHA1");
      Query.k();
      Query.M(GetSecretKey());
      return ret_code;
    }

    protected internal int Run()
    {
      bz("");
      this.dQ(0);
      Aq(64000);
      this.dp(1);
      this.dC("GET");
      base.s();
      Reader.sW();
      Reader.TK(true);
      Xml.u();
      Xml.q(true);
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
      val.d(chars, ucs, "");
    }

    protected internal void AppendParam(string name, string val, TextBuffer ss)
    {
      if (((ICharsetProvider)this).A(val) == 0) return;
      if (ss.s() > 0)
        ss.s("&");
      if (((ICharsetProvider)this).A(name) > 0)
      {
        ss.s(name);
        ss.X('=');
        AppendUrlEncoded(val, ss);
      }
    }

    protected internal void AppendTimestamp(TextBuffer dt)
    {
      TextBuffer utc = new TextBuffer();
      QuerySigner.b(utc);
      AppendParam("Timestamp", utc.b(), dt);
    }

    protected internal void AppendValue(string path, TextBuffer dest)
    {
      dest.k();
      if (isJsonContent)
      {
        if (Xml.il(path))
        {
          Xml.ik(path);
          dest.b(Xml.sb());
          if (dest.t("null"))
            dest.k();
          if (dest.L("\"") && dest.v("\""))
            dest.I(1, dest.s() - 1);
        }
      }
      else 
      {
        if (Reader.TJ(path))
        {
          Reader.Te(path);
          dest.b(Reader.sC());
        }
      }
    }

    protected internal void AppendMemberValue(string path, int index, string apath, TextBuffer dest)
    {
      TextBuffer _path = new TextBuffer();
      index++;
      _path.b(path);
      _path.s("[");
      _path.u(index);
      _path.s("]/");
      _path.s(apath);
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
      Xml.u();
      Xml.q(true);
      Reader.sW();
      Reader.TK(true);
      try
      {
        if (!(url is object && ((ICharsetProvider)this).A(url) > 0))
          url = endpoint.b();

        TextBuffer _url = new TextBuffer();
        _url.s(url);
        if (ssUseExtended)
        {
          _url.s("?");
          Query.s(endpoint.b(), _url, method);
        }

        TextBuffer _method = new TextBuffer();

        _method.b(method);
        if (_method.t("GET"))
        {
          await k(_url.b());
        }
        else if (_method.t("POST"))
        {
          await L(_url.b());
        }
        else if (_method.t("PUT"))
        {
          await f(_url.b());
        }
        else if (_method.t("MOVE"))
        {
          await f(_url.b());
        }
        else if (_method.t("DELETE"))
        {
          await BC(_url.b());
        }
        else if (_method.t("HEAD"))
        {
          await s(_url.b());
        }
      }
      catch(CloudMailException2 e)
      {
        TextBuffer r = new TextBuffer();
        TextBuffer str = new TextBuffer();
        _b = jP();
        r.M(_b);
        if (r.s() > 0)
        {
          isJsonContent = IsJsonResponse();
          if (isJsonContent)
          {
            await Xml.@if(r.b());

            TextBuffer tmp = new TextBuffer();
            AppendValue(errorCodeKey.b(), tmp);
            if (tmp.s() > 0)
            {
              str.b(tmp.b());
              str.X(':');
            }
            tmp.k();
            AppendValue(errorMessageKey.b(), tmp);
            str.s(tmp.b());
          }
          else if (IsXmlResponse())
          {
            await Reader.p(r.b());

            if (Reader.TJ(errorCodeKey.b()))
            {
              Reader.Te(errorCodeKey.b());
              str.b(Reader.sC());
              str.X(':');
            }
            if (Reader.TJ(errorMessageKey.b()))
            {
              Reader.Te(errorMessageKey.b());
              str.s(Reader.sC());
            }
          }
        }
        if (str.s() == 0) throw e;
        throw new CloudMailException2(601, str.b());
      }
      // Parse data
      _b = jP();
      isJsonContent = IsJsonResponse();
      if (isJsonContent)
      {
        await Xml.@if(StringHelper.DD(_b));
      }
      else if (IsXmlResponse())
      {
        await Reader.p(StringHelper.DD(_b));
      }
      return ret_code;
    }

    protected internal int SetRequestBody(string val)
    {
      bT(StringHelper.DP(val));
      return 0;
    }

    public override async Task InitializeAsync()
    {
      started = true;
      await base.InitializeAsync();
    }

    public virtual async Task<string> PrepareRequestAsync(string url, string requestData, string localFile)
    {
      if (localFile is object) BF(localFile);
      if (requestData is object && ((ICharsetProvider)this).A(requestData) > 0)
      {
        if (!SignCustomRequest)
          throw new CloudMailException2(601, "This component only supports GETs. You cannot use this method to PUT custom requests containing RequestData.");
      
        TextBuffer mthd = new TextBuffer();
        TextBuffer rqh = new TextBuffer();
        TextBuffer hsh = new TextBuffer();
        if (requestMethod.s() == 0)
          mthd.b("POST");
        else
          mthd.ss(requestMethod);
        if (region.s() == 0)
          SetRegion("us-east-1");

        bH(url);
        SetResourcePath(sK());
        rqh.b(requestData);
        SetRequestBody(requestData);
        SetVerb(mthd.b());
        ClearHeaders();
        ComputeSha256(rqh, hsh);
        AddHeader("x-amz-content-sha256", hsh.b());
        SignWithHeaders(hsh.b());

        bool b = await RouteVerbAsync(mthd, url);
        if (!b)
          await f(url);
      }
      else
      {
        TextBuffer elf = new TextBuffer();
        elf.b(url);
        if (elf.n("Signature=") == -1 && SignCustomRequest)
        {
          if (signatureVersion.t("4"))
            return await SendV4Async(url);
          return await SendV2Async(url);
        }

        bool xsra_flag = requestMethod.s() == 0;
        if (xsra_flag || !await RouteVerbAsync(requestMethod, url))
          await k(url);
      }
      return StringHelper.DD(jP());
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

      index = _sps.n("?");
      if (index > -1)
      {
        _sphs.y(index + 1);
        _sps.I(0, index);
      }

      splits = new Tokenizer();
      SetEndpoint(_sps.b());
      splits.s(_sphs.b(), "&");
      while (splits.d())
      {
        Tokenizer nv;

        nv = new Tokenizer();
        nv.s(splits.I(), "=");

        string n = nv.n();
        string v = nv.n();

        if (((ICharsetProvider)this).A(n) == 0 || ((ICharsetProvider)this).A(v) == 0)
          continue;

        Query.s(n, v);
      }

      await GetAsync();

      return StringHelper.DD(jP());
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
      index = _sps.n("?");
      if (index > -1 && index + 1 < _sps.s())
      {
        _spsQuery.b(_sps.sC(index + 1));
        _sps.I(0, index);
      }

      if (_spsQuery.s() > 0)
        ParseQueryParams(_spsQuery.b());

      // Parse host and path
      index = _sps.n("://");
      if (index > 0)
      {
        int offset = index+3;

        _ppPath.b(_sps.sC(offset));
        index = _ppPath.n("/");
        if (index > 0 && index + 1 < _ppPath.s())
        {
          _ppPath.y(index + 1);
          SetResourcePath(_ppPath.b());
          _sps.I(0, offset + index + 1);
        }
      }

      SetEndpoint(_sps.b());

      payactualpath = new TextBuffer();
      payqueryparam = new TextBuffer();
      postactualpath = new TextBuffer();
      reqpath = new TextBuffer();

      ClearHeaders();
      postactualpath.s("x-amz-");
      postactualpath.s(GetServiceName());
      postactualpath.s("-version");

      AddHeader(postactualpath.b(), GetVersion());
      ComputeSha256(payactualpath, payqueryparam);
      AddHeader("x-amz-content-sha256", payqueryparam.b());

      reqpath.b(BZ());

      BF("");

      if (reqpath.s() > 0)
      {
        QueryParameterList keys;
        QueryParameterList vals;

        keys = new QueryParameterList();
        vals = new QueryParameterList();
        ParseHeaders(reqpath.b(), keys, vals);

        for (int i = 0; i < keys.s(); i++)
          AddHeader(keys.f(i), vals.f(i));
      }

      SignWithHeaders(payqueryparam.b());

      await RunQueryAsync();
      return StringHelper.DD(jP());
    }

    public async Task<string> ReadValueAsync(string key)
    {
      Reader.TK(true);
      await Reader.p(StringHelper.DD(jP()));
      if (Reader.TJ(key))
      {
        Reader.Te(key);
        return Reader.sC();
      }
      return null;
    }

    public async Task<bool> RouteVerbAsync(TextBuffer m, string url)
    {
      if (m.t("DELETE"))
      {
        await BC(url);
        return true;
      }

      if (m.t("GET"))
      {
        await k(url);
        return true;
      }

      if (m.t("HEAD"))
      {
        await s(url);
        return true;
      }

      if (m.t("POST"))
      {
        await L(url);
        return true;
      }

      if (m.t("PUT"))
      {
        await f(url);
        return true;
      }
      return false;
    }

    protected internal override async Task<string> GetPropertyAsync(RequestContext cfg)
    {
      if (cfg.M("TransferredData"))
      {
        if (cfg.d())
          return StringHelper.DD(jP());
        else
          return "";
      }

      if (cfg.M("TransferredHeaders"))
      {
        if (cfg.d())
          return js();
      }
      else if (cfg.M("SignCustomRequest"))
      {
        if (cfg.d())
          return SignCustomRequest ? "True" : "False";
        SignCustomRequest = cfg.A();
        return "";
      }
      else if (cfg.M("APIVersion"))
      {
        if (cfg.d())
          return version.b();
        version.b(cfg.e());
        return "";
      }
      else if (cfg.M("SentHeaders"))
      {
        if (!sh())
          throw new CloudMailException2(601, "You must set TransferredRequest to On first.");

        if (cfg.d())
          return StringHelper.Dh(dac);
        return "";
      }
      else if (cfg.M("HTTPMethod"))
      {
        if (cfg.d())
          return requestMethod.b();
        requestMethod.b(cfg.e());
        return "";
      }
      else if (cfg.M("FullRequest"))
      {
        if (!sh())
          throw new CloudMailException2(601, "You must set TransferredRequest to On first.");

        if (cfg.d())
          return String.Concat(StringHelper.Dh(dac), StringHelper.Dh(dad.k()));
        return "";
      }
      else if (cfg.M("FullResponse"))
      {
        if (cfg.d())
          return sq() + "\r\n" + js() + "\r\n" + StringHelper.DD(jP());
        return "";
      }
      else if (cfg.M("URL"))
      {
        if (cfg.d())
          return GetEndpoint();
        SetEndpoint(cfg.e());
        return "";
      }
      else if (cfg.M("SignatureVersion"))
      {
        if (cfg.d())
          return signatureVersion.b();
        signatureVersion.b(cfg.X());
        return "";
      }
      else if (cfg.M("Region"))
      {
        if (cfg.d())
          return GetRegionName();
        SetRegion(cfg.e());
        return "";
      }
      else if (cfg.M("NameOnlyQueryParams"))
      {
        if (cfg.d())
          return nameOnlyQueryParams.b();
        nameOnlyQueryParams.b(cfg.e());
        return "";
      }
      else if (cfg.M("XPath"))
      {
        if (cfg.d())
          return Xml.sA();
        Xml.ik(cfg.X());
        return "";
      }
      else if (cfg.M("XText"))
      {
        if (cfg.d())
          return Xml.sb();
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
      nvs.s(query, "&");
      while (nvs.d())
      {
        Tokenizer nv = new Tokenizer();
        nv.s(nvs.I(), "=");

        string n = nv.n();
        string v = nv.n();

        if (((ICharsetProvider)this).A(n) == 0)
          continue;

        queryNames.G(n);
        queryValues.G(v);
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
        n.b(nvs.f(i));
        v.b(nvs.f(i));
        int index = n.z(':');
        if (index != -1)
        {
          n.I(0, index);
          v.y(index+1);
          n.f();
          v.f();
        }
        keys.G(n.b());
        vals.G(v.b());
      }
      return ret_code;
    }

    public static void SplitInto(string query, string delims, QueryParameterList nvs)
    {
      nvs.j();

      string[] pairsArr = StringHelper.Gs(query, delims);
      for (int i = 0; i < pairsArr.Length; i++)
      {
        if (pairsArr[i].Length <= 0) continue;
        nvs.G(pairsArr[i]);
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
      serviceName.p();
      BuildEndpointHost();
    }

    public void SetServiceNameOnly(string name)
    {
      serviceName.b(name);
      serviceName.p();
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

      url.s(GetEndpoint());
      url.s(GetResourcePath());
      SplitInto(nameOnlyQueryParams.b(), ",", nameOnly);
      if (queryNames.s() > 0)
      {
        url.s("?");
        for (int i = 0; i < queryNames.s(); i++)
        {
          if (i > 0)
            url.s("&");
          url.s(queryNames.f(i));
          if (nameOnly.b(queryNames.f(i)) == -1)
          {
            url.X('=');
            url.s(queryValues.f(i));
          }
        }
      }

      await DispatchAsync(GetVerb(), false, false, url.b());
    }

    private bool HasHeader(string name)
    {
      for (int i = 0; i < headerNames.s(); i++)
      {
        if (T(headerNames.f(i), name) == 0) return true;
      }
      return false;
    }

    private bool IsJsonResponse()
    {
      TextBuffer contentType = new TextBuffer();
      AppendHeaderValue("Content-Type", contentType);
      return contentType.sj("/json");
    }

    private bool IsXmlResponse()
    {
      TextBuffer contentType = new TextBuffer();
      AppendHeaderValue("Content-Type", contentType);
      return contentType.sj("/xml");
    }

    protected internal virtual void BuildEndpointHost()
    {
      TextBuffer epud = new TextBuffer();
      epud.s("");
      epud.s(serviceName.b());
      epud.s(".");
      epud.s(region.b());
      epud.s(".amazonaws.com/");
      SetEndpoint(epud.b());
    }

    protected internal void AppendHostName(TextBuffer vb)
    {
      TextBuffer _epu = new TextBuffer();

      _epu.b(GetEndpoint());
      int index = _epu.n("://");
      if (index > 0)
        _epu.y(index+3);
      index = _epu.n("/");
      if (index > 0)
        _epu.I(0, index);
      vb.s(_epu.b());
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
          nameX.b(queryNames.f(i));
          valueY.b(queryValues.f(i));

          nameY.b(queryNames.f(j));
          valueX.b(queryValues.f(j));

          if (QuerySigner.u(nameX.b(), nameY.b()) > 0) // Swap name and values
          {
            queryNames.k(i, nameY.b());
            queryNames.k(j, nameX.b());

            queryValues.k(i, valueX.b());
            queryValues.k(j, valueY.b());
          }
        }
      }

      AppendHeaderPairs(sigm);
      sigm.s("\n");
    }

    protected internal void AppendHeaderPairs(TextBuffer query)
    {
      for (int i = 0; i < queryNames.s(); i++)
      {
        if (i > 0)
          query.s("&");
        query.s(queryNames.f(i));
        query.s("=");
        query.s(queryValues.f(i));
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
          nameX.b(n.f(i));
          valueY.b(v.f(i));

          nameY.b(n.f(j));
          valueX.b(v.f(j));

          if (QuerySigner.u(nameX.b(), nameY.b()) > 0) // Swap name and values
          {
            n.k(i, nameY.b());
            n.k(j, nameX.b());

            v.k(i, valueX.b());
            v.k(j, valueY.b());
          }
        }
      }
    }

    private void JoinHeaderNames(TextBuffer signedHeadersStr, QueryParameterList signedHeaders)
    {
      for (int i = 0; i < signedHeaders.s(); i++)
      {
        if (i > 0)
          signedHeadersStr.s(";");
        signedHeadersStr.s(signedHeaders.f(i));
      }
    }

    private void AppendCanonicalHeaders(TextBuffer canReqStr, QueryParameterList canHeaders, QueryParameterList canHeaderVals)
    {
      for (int i = 0; i < canHeaders.s(); i++)
      {
        canReqStr.s(canHeaders.f(i));
        canReqStr.s(":");
        canReqStr.s(canHeaderVals.f(i));
        canReqStr.s("\n");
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
      headerNames.G(name);
      headerValues.G(val);
    }

    protected internal void AppendHeaderValue(string name, TextBuffer val)
    {
      TextBuffer _k = new TextBuffer();
      TextBuffer _h = new TextBuffer();

      _k.b(name);
      _k.s(": ");

      _h.b(js());

      int c = _h.n(_k.b());
      if (c >= 0)
      {
        c += _k.s();

        int e = _h.w("\r\n", c);
        if (e > c)
        {
          _h.I(c, e);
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

      QuerySigner.j(datestr, utcstr);
      this.AddHeader("Date", datestr.b());
      this.AddHeader("x-amz-date", utcstr.b());

      emulaheader.b("x-amz-");
      emulaheader.s(serviceName.b());
      emulaheader.s("-version");
      if (!HasHeader(emulaheader.b()))
        this.AddHeader(emulaheader.b(), this.GetVersion());

      QueryParameterList kNames = new QueryParameterList();
      QueryParameterList kVals = new QueryParameterList();
      TextBuffer tk;

      tk = new TextBuffer();
      for (int i = 0; i < headerNames.s(); i++)
      {
        tk.b(headerNames.f(i));
        tk.p(); // Lower case
        kNames.G(tk.b());
        kVals.G(headerValues.f(i));
      }

      AppendHostName(host);
      kNames.G("host");
      kVals.G(host.b());

      SortPairs(kNames, kVals);
      JoinHeaderNames(signedHeadersStr, kNames);

      TextBuffer canReqStr;
      TextBuffer _absPath;

      canReqStr = new TextBuffer();
      _absPath = new TextBuffer();

      canReqStr.s(GetVerb());
      canReqStr.s("\n");
      _absPath.b(GetResourcePath());
      if (_absPath.s() == 0 || !_absPath.L("/"))
        _absPath.u("/%s", GetResourcePath());
      if (esc)
      {
        _absPath.f("%2F", "/");
      }
      canReqStr.s(_absPath.b());
      canReqStr.s("\n");
      AppendCanonicalQuery(canReqStr);
      AppendCanonicalHeaders(canReqStr, kNames, kVals);
      canReqStr.s("\n");
      canReqStr.s(signedHeadersStr.b());
      canReqStr.s("\n");
      canReqStr.s(payload);

      TextBuffer stringToSign;
      TextBuffer scope1;
      TextBuffer scope;

      stringToSign = new TextBuffer();

      stringToSign.s("AWS4-HMAC-SHA256\n");
      stringToSign.s(utcstr.b());
      stringToSign.s("\n");

      scope1 = new TextBuffer();
      scope = new TextBuffer();

      scope1.b(utcstr.b());
      scope1.I(0, 8);
      scope.b(scope1.b());
      scope.s("/");
      scope.s(region.b());
      scope.s("/");
      scope.s(serviceName.b());
      scope.s("/aws4_request");

      stringToSign.s(scope.b());
      stringToSign.s("\n");

      TextBuffer hex_digest = new TextBuffer();
      ComputeSha256(canReqStr, hex_digest);
      stringToSign.s(hex_digest.b());

      TextBuffer signedKey;
      TextBuffer temp;

      signedKey = new TextBuffer();
      temp = new TextBuffer();

      signedKey.s("AWS4");
      signedKey.s(GetSecretKey());
      ComputeHmac(signedKey, scope1.b(), temp);
      signedKey.v(temp.b(), temp.s());

      ComputeHmac(signedKey, region.b(), temp);
      signedKey.v(temp.b(), temp.s());

      ComputeHmac(signedKey, serviceName.b(), temp);
      signedKey.v(temp.b(), temp.s());

      ComputeHmac(signedKey, "aws4_request", temp);
      signedKey.v(temp.b(), temp.s());

      ComputeHmac(signedKey, stringToSign.b(), temp);

      TextBuffer _sv = new TextBuffer();

      EncodeBase64(temp, _sv);

      authHeader.b("AWS4-HMAC-SHA256 Credential=");
      authHeader.s(GetAccessKeyId());
      authHeader.s("/");
      authHeader.s(scope.b());
      authHeader.s(",SignedHeaders=");
      authHeader.s(signedHeadersStr.b());
      authHeader.s(",Signature=");
      authHeader.s(_sv.b());

      this.AddHeader("Authorization", authHeader.b());
    }

    protected internal void ComputeHmac(TextBuffer k, string msg, TextBuffer dest)
    {
      TextBuffer hmac;
      TextBuffer hmacMsg;

      hmac = new TextBuffer();
      hmacMsg = new TextBuffer();

      hmac.v(k.b(), k.s());
      hmacMsg.b(msg);

      dest.k();
      Query.M(hmac, hmacMsg, "SHA256", dest, false);
    }

    protected internal void ComputeSha256(TextBuffer payload, TextBuffer dest)
    {
      ComputeHash(payload, "sha-256", 1, dest);
    }

    protected internal void ComputeHash(TextBuffer payload, string hash, int uppercase, TextBuffer dest)
    {
      byte[] _b = StringHelper.DP(payload.b());
      byte[] _hashed = new byte[0];
      try
      {
        _hashed = HmacProvider.C(hash, _b);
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
        dest.JM(_hashed, _hashed.Length);
    }

    protected internal void EncodeBase64(TextBuffer src, TextBuffer dest)
    {
      byte[] bytes = StringHelper.DP(src.b());
      byte[] hexBytes = SessionContext.VP(bytes, false);
      dest.s(StringHelper.Gc(hexBytes, "US-ASCII"));
    }

    protected internal override void WriteHeaders(HeaderWriter s)
    {
      for (int i = 0; i < headerNames.s(); i++)
      {
        s.DY(headerNames.f(i));
        s.DY(": ");
        s.DY(headerValues.f(i));
        s.DY("\r\n");
      }
    }
  }
}
