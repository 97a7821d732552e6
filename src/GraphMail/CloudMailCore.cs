using System;
using System.Globalization;

using nsoftware.async;

using nsoftware.CloudMail;
#pragma warning disable 1591

namespace GraphMail {
  internal class IEngineCredentials : IStatusProvider {
    protected internal TextResponseReader textReader;
    protected internal XmlResponseReader xmlReader;
    bool disposed;
    bool isJsonResponse;
    protected internal bool signCustomRequests;
    TextBuffer accessKeyId = new TextBuffer();
    TextBuffer secretKey = new TextBuffer();
    TextBuffer apiVersion = new TextBuffer();
    TextBuffer requestUrl = new TextBuffer();
    TextBuffer errorCodePath = new TextBuffer();
    TextBuffer errorMessagePath = new TextBuffer();
    protected internal TextBuffer httpMethod = new TextBuffer();
    protected internal TextBuffer signatureVersion = new TextBuffer();
    TextBuffer nameOnlyQueryParams = new TextBuffer();
    protected internal SignatureCalculator signatureCalculator = new SignatureCalculator();
    OwnerClient ownerClient = null;
    TextBuffer serviceName = new TextBuffer();
    TextBuffer region = new TextBuffer();
    TextBuffer resourcePath = new TextBuffer();
    TextBuffer requestVerb = new TextBuffer();
    ParamList headerNames = new ParamList();
    ParamList headerValues = new ParamList();
    ParamList queryNames = new ParamList();
    ParamList queryValues = new ParamList();

    public IEngineCredentials(object owner, object context) : base(owner, context) {
      if(owner is OwnerClient) ownerClient = (OwnerClient)owner;
      textReader = new TextResponseReader(null, this);
      xmlReader = new XmlResponseReader(null, this);
      this.signCustomRequests = true;

      disposed = false;

      isJsonResponse = false;
    }

    protected internal string GetRequestUrl() {
      return this.requestUrl.s();
    }

    protected internal string GetApiVersion() {
      return this.apiVersion.s();
    }

    public string GetAccessKeyId() {
      return this.accessKeyId.s();
    }

    public string GetSecretKey() {
      return this.secretKey.s();
    }

    protected internal int SetApiVersion(string value)  {
      return this.apiVersion.v(value);
    }

    protected internal int SetRequestUrl(string value)  {
      return this.requestUrl.v(value);
    }

    protected internal int SetErrorCodePath(string value)  {
      return this.errorCodePath.v(value);
    }

    protected internal int SetErrorMessagePath(string value)  {
      return this.errorMessagePath.v(value);
    }

    public int ResetSecretKey(string value) {
      this.secretKey.v(value);
      this.secretKey.b();
      return 0;
    }

    public int ResetAccessKeyId(string value) {
      this.accessKeyId.v(value);
      this.accessKeyId.b();
      return 0;
    }

    public new string u() { return GetAccessKeyId(); }
    public int M(string value) { return ResetAccessKeyId(value); }
    public string A() { return GetSecretKey(); }
    public int b(string value) { return ResetSecretKey(value); }
    public string k(string url, string data, string headers) { return SendSignedRequest(url, data, headers); }

    protected internal int AddSignatureParameters()  {
      signatureCalculator.ResetParameters();
      this.signatureCalculator.AddParameter("AWSAccessKeyId", this.accessKeyId.s());
      this.signatureCalculator.AddParameter("Version", this.apiVersion.s());
      this.signatureCalculator.AddParameter("SignatureVersion", "2");
      this.signatureCalculator.AddParameter("SignatureMethod", "HmacSHA1");
      this.signatureCalculator.AddTimestampParam();
      this.signatureCalculator.SetCanonicalString(this.GetSecretKey());
      return 0;
    }

    protected internal int ResetRequestState() {
      this.be("");
      this.dY(0);
      this.GX(64000);
      this.df(1);
      this.dQ("GET");
      base.s();
      ClearHeaders();
      textReader.ss();
      textReader.L(true);
      xmlReader.u();
      xmlReader.A(true);
      return 0;
    }

    protected internal void UrlEncodeValue(string value, TextBuffer output)  {
      bool[] safeChars = new bool[] {
        false, false, false, false, false, false, false, false, false, false, false, false, false, true, true, 
        false, true, true, true, true, true, true, true, true, true, true, false, false, false, false, false, 
        false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, 
        true, true, true, true, true, true, true, true, true, true, true, false, false, false, false, true, 
        false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, 
        true, true, true, true, true, true, true, true, true, true, false, false, false, true, false
      };
      output.O(value, safeChars, "");
    }

    protected internal void AppendQueryParam(string name, string value, TextBuffer query)  {
      if(v(value) == 0) return;
      if(query.A() > 0) query.u("&");
      if(v(name) > 0) {
        query.u(name);
        query.I('=');
        this.UrlEncodeValue(value, query);
      }
    }

    protected internal void AddTimestamp(TextBuffer query)  {
      TextBuffer timestamp = new TextBuffer();
      SignatureCalculator.GetIso8601Timestamp(timestamp);
      this.AppendQueryParam("Timestamp", timestamp.s(), query);
    }

    protected internal void ReadResponseValue(string path, TextBuffer value)  {
      value.u();
      if(isJsonResponse) {
        if(xmlReader.sP(path)) {
          xmlReader.ss(path);
          value.v(xmlReader.af());
          if(value.JJ("null")) {
            value.u();
          }
          if(value.Ju("\"") && value.JT("\"")) {
            value.X(1, value.A() - 1);
          }
        }
      } else {
        if(textReader.sP(path)) {
          textReader.sj(path);
          value.v(textReader.su());
        }
      }
    }

    protected internal void ReadListItem(string listPath, int index, string field, TextBuffer value)  {
      TextBuffer itemPath = new TextBuffer();
      index++;
      itemPath.v(listPath);
      itemPath.u("[");
      itemPath.H(index);
      itemPath.u("]/");
      itemPath.u(field);
      ReadResponseValue(itemPath.s(), value);
    }

    protected internal int ExecuteGet() {
      return ExecuteRequest("GET", true, true);
    }

    protected internal int ExecuteRequest(string method, bool reset, bool sign) {
      return SendRequest(method, reset, sign, null);
    }

    protected internal int SendRequest(string method, bool reset, bool sign, string url) {
      isJsonResponse = false;
      if(reset) {
        ResetRequestState();
      }
      xmlReader.u();
      xmlReader.A(true);

      textReader.ss();
      textReader.L(true);

      try {
      TextBuffer target = new TextBuffer();
      target.u((url == null || v(url) <= 0) ? requestUrl.s() : (url));
      if(sign) {
        target.u("?");
        signatureCalculator.SignQuery(requestUrl.s(), target, method);
      }
      TextBuffer verb = new TextBuffer();
      verb.v(method);
      if(verb.JJ("GET")) {
        k(target.s() );
        }
      else if(verb.JJ("POST")) {
        L(target.s());
        }
      else if(verb.JJ("PUT")) {
        f(target.s());
        }
      else if(verb.JJ("MOVE")) {
        f(target.s());
        }
      else if(verb.JJ("DELETE")) {
        xJ(target.s());
        }
      else if(verb.JJ("HEAD")) {
        s(target.s());
        }
      }
      catch(MailException ex) {
        TextBuffer response = new TextBuffer();
        TextBuffer errorText = new TextBuffer();
        response.s(sn());
        if(response.A() != 0) {
          isJsonResponse = this.IsJsonResponse();
          if(isJsonResponse) {
            xmlReader.sW(response.s());
            TextBuffer part = new TextBuffer();
            this.ReadResponseValue(errorCodePath.s(), part);
            if(part.A() > 0) {
              errorText.v(part.s());
              errorText.I(':');
            }
            part.u();
            ReadResponseValue(errorMessagePath.s(), part);
            errorText.u(part.s());
          }
          else if(IsXmlResponse()) {
            textReader.X(response.s());
            if(textReader.sP(errorCodePath.s())) {
              textReader.sj(errorCodePath.s());
              errorText.v(textReader.su());
              errorText.I(':');
            }
            if(textReader.sP(errorMessagePath.s())) {
              textReader.sj(errorMessagePath.s());
              errorText.u(textReader.su());
            }
          }
        }
        if(errorText.A() == 0) {
          throw ex;}
        throw new MailException(601, errorText.s());
      }
      isJsonResponse = this.IsJsonResponse();
      if(isJsonResponse) {
        xmlReader.sW(MailUtils.JO(sn()));
      }
      else if(IsXmlResponse()) {
        textReader.X(MailUtils.JO(sn()));
      }
      return 0;
    }

    protected internal int SendBody(string body)  {
      bH(MailUtils.JN(body));
      return 0;
    }

    public override void Dispose()  {
      disposed = true;
      base.Dispose();
    }

    public virtual string SendSignedRequest(string url, string body, string headers) {
      if(headers != null) {
        this.gU(headers);
      }
      if(body != null && v(body) > 0) {
        if(!signCustomRequests) {
          throw new MailException(601, "This component only supports GETs. You cannot use this method to PUT custom requests containing RequestData.");}
        TextBuffer verb = new TextBuffer();
        TextBuffer payload = new TextBuffer();
        TextBuffer payloadHash = new TextBuffer();
        if(httpMethod.A() == 0) {
          verb.v("POST");}
        else
        {
          verb.JH(httpMethod);}
        if(region.A() == 0) {
          this.SetRegion("us-east-1");}
        bC(url);
        SetResourcePath(sW());
        payload.v(body);
        this.SendBody(body);
        this.SetRequestVerb(verb.s());
        ClearQueryParams();
        ClearHeaders();
        HashSha256(payload, payloadHash);
        this.AddHeader("x-amz-content-sha256", payloadHash.s());
        this.SignV4(payloadHash.s());
        if(!this.DispatchByMethod(verb, url)) {
          this.f(url);}
        } else
      {
        TextBuffer target = new TextBuffer();
        target.v(url);
        if(target.JM("Signature=") == -1 && signCustomRequests)
{
          if(signatureVersion.JJ("4")) {
            return this.SendV4Request(url);}
          return this.SendV2Request(url);}
        if(httpMethod.A() == 0 || ! this.DispatchByMethod(httpMethod, url)) {
          k(url);}
      }
      return MailUtils.JO(this.sn());
    }

    private string SendV2Request(string url)  {
      AddSignatureParameters();
      TextBuffer baseUrl = new TextBuffer();
      TextBuffer query = new TextBuffer();
      baseUrl.v(url);
      query.v(url);
      int queryStart = baseUrl.JM("?");
      if(queryStart > -1) {
        query.Ja(queryStart + 1);
        baseUrl.X(0, queryStart);
      }
      KeyValueSplitter pairs = new KeyValueSplitter();
      SetRequestUrl(baseUrl.s());
      pairs.I(query.s(), "&");
      while(pairs.v()) {
        KeyValueSplitter pair = new KeyValueSplitter();
        pair.I(pairs.q(), "=");
        string name = pair.A();
        string value = pair.A();
        if(v(name) == 0 || v(value) == 0)
        {}
        else signatureCalculator.AddParameter(name, value);
      }
      ExecuteGet();
      return MailUtils.JO(sn());
    }

    private string SendV4Request(string url)  {
      ClearQueryParams();
      ClearHeaders();
      SetRequestVerb("GET");
      SetResourcePath("");
      TextBuffer baseUrl = new TextBuffer();
      TextBuffer query = new TextBuffer();
      TextBuffer hostAndPath = new TextBuffer();
      baseUrl.v(url);
      int pos = baseUrl.JM("?");
      if(pos > -1 && pos + 1 < baseUrl.A()) {
        query.v(baseUrl.JL(pos + 1) );
        baseUrl.X(0, pos);
      }
      if(query.A() > 0) {
        ParseQueryString(query.s());}
      pos = baseUrl.JM("://");
      int hostStart;
      if(pos > 0) {
        hostStart = pos + 3;
        hostAndPath.v(baseUrl.JL(hostStart));
        pos = hostAndPath.JM("/");
        if(pos > 0 && pos + 1 < hostAndPath.A()) {
          hostAndPath.Ja(pos + 1);
          SetResourcePath(hostAndPath.s());
          baseUrl.X(0, hostStart + pos + 1);
        }
      }
      SetRequestUrl(baseUrl.s());
      TextBuffer emptyPayload = new TextBuffer();
      TextBuffer payloadHash = new TextBuffer();
      TextBuffer versionHeader = new TextBuffer();
      TextBuffer customHeaders = new TextBuffer();
      ClearHeaders();
      versionHeader.u("x-amz-");
      versionHeader.u(GetServiceName());
      versionHeader.u("-version");
      AddHeader(versionHeader.s(), this.GetApiVersion());
      HashSha256(emptyPayload, payloadHash);
      AddHeader("x-amz-content-sha256", payloadHash.s());
      customHeaders.v(gY());
      gU("");
      if(customHeaders.A() > 0) {
        ParamList names = new ParamList();
        ParamList values = new ParamList();
        ParseHeaders(customHeaders.s(), names, values);
        for (int index = 0; index < names.s(); index++) {
          AddHeader(names.u(index), values.u(index));
        }
      }
      SignV4(payloadHash.s());
      SendQueryRequest();
      return MailUtils.JO(sn());
    }

    protected internal void ParseQueryString(string query)  {
      KeyValueSplitter pairs = new KeyValueSplitter();
      pairs.I(query, "&");
      while(pairs.v()) {
        KeyValueSplitter pair = new KeyValueSplitter();
        pair.I(pairs.q(), "=");
        string name = pair.A();
        string value = pair.A();
        if(v(name) == 0) {
        }
        else {
          queryNames.c(name);
          queryValues.c(value);
        }
      }
    }

    protected internal int ParseHeaders(string text, ParamList names, ParamList values)  {
      ParamList lines = new ParamList();
      TextBuffer name = new TextBuffer();
      TextBuffer value = new TextBuffer();
      SplitIntoList(text, "\r\n", lines);
      for (int index = 0; index < lines.s(); index ++) {
        name.v(lines.u(index));
        value.v(lines.u(index) );
        int colon = name.JP(':');
        if (colon == -1) {}
        else
        {
          name.X(0, colon);
          value.Ja(colon + 1);
          name.M();
          value.M();
        }
        names.c(name.s());
        values.c(value.s());
      }
      return 0;
    }

    public static void SplitIntoList(string text, string separator, ParamList list) {
      list.j();
      string[] parts = MailUtils.bd(text, separator);
      for (int index = 0; index < parts.Length; index ++) {
        if (parts[index].Length > 0) {
          list.c(parts[index]);
        }
      }
    }

    public string GetResponseText(string path) {
      textReader.L(true);
      textReader.X(MailUtils.JO(sn()));
      if(textReader.sP(path)) {
        textReader.sj(path);
        return textReader.su();
      }
      return null;
    }

    public bool DispatchByMethod(TextBuffer method, string url) {
      if(method.JJ("DELETE")) {
        xJ(url);
        return true;
      }
      else if(method.JJ("GET")) {
        k(url);
        return true;
      }
      else if(method.JJ("HEAD")) {
        this.s(url);
        return true;
      }
      else if(method.JJ("POST")) {
        this.L(url);
        return true;
      }
      else if(method.JJ("PUT")) {
        f(url);
        return true;
      }
      else {
        return false;
      }
    }

    protected internal override string GetProperty(ConfigQuery query)  {
      if(query.s("TransferredData")) {
        if(query.u()) {
          return MailUtils.JO(sn());
        }
        else {
          return "";
        }
      }
      else if(query.s("TransferredHeaders")) {
        if(query.u()) {
          return sz();}
      }
      else if(query.s("SignCustomRequest")) {
        if(query.u()) {
          return signCustomRequests ? "True" : "False";}
        signCustomRequests = query.X();
        return "";
      }
      else if(query.s("APIVersion")) {
        if(query.u()) {
          return apiVersion.s();}
        apiVersion.v( query.b() );
        return "";
      }
      else if(query.s("SentHeaders")) {
        if(!sA()) {
          throw new MailException(601, "You must set TransferredRequest to On first.");
        }
        if(query.u()) {
          return MailUtils.JP(imo);}
        return "";
      }
      else if(query.s("HTTPMethod")) {
        if(query.u()) {
          return httpMethod.s();}
        httpMethod.v( query.b() );
        return "";
      }
      else if(query.s("FullRequest")) {
        if(!sA()) {
          throw new MailException(601, "You must set TransferredRequest to On first.");
        }
        if(query.u()) {
          return MailUtils.JP(imo) + MailUtils.JP(imp.j());}
        return "";
      }
      else if(query.s("FullResponse")) {
        if(query.u()) {
          return st() + "\r\n" + sz() + "\r\n" + MailUtils.JO(sn());}
        return "";
      }
      else if(query.s("URL")) {
        if(query.u()) {
          return this.GetRequestUrl();}
        this.SetRequestUrl( query.b() );
        return "";
      }
      else if(query.s("SignatureVersion")) {
        if(query.u()) {
          return this.signatureVersion.s();}
        this.signatureVersion.v(query.M());
        return "";
      }
      else if(query.s("Region")) {
        if(query.u()) {
          return GetRegion();}
        this.SetRegion(query.b());
        return "";
      }
      else if(query.s("NameOnlyQueryParams")) {
        if(query.u()) {
          return this.nameOnlyQueryParams.s();}
        this.nameOnlyQueryParams.v( query.b() );
        return "";
      }
      else if(query.s("XPath")) {
        if(query.u()) {
          return xmlReader.aP();
        }
        xmlReader.ss(query.M());
        return "";
      }
      else if(query.s("XText")) {
        if(query.u()) {
          return xmlReader.af();
        }
      }
      return base.GetProperty(query);
    }

    public string GetServiceName() {
      return this.serviceName.s();
    }

    public string GetRegion() {
      return region.s();
    }

    public string GetResourcePath() {
      return resourcePath.s();
    }

    public string GetRequestVerb() {
      return this.requestVerb.s();
    }

    public void SetServiceName(string value) {
      serviceName.v(value);
      serviceName.X();
      this.UpdateEndpoint();
    }

    public void SetServiceNameQuiet(string value) {
      serviceName.v(value);
      serviceName.X();
    }

    public void SetRegion(string value) {
      region.v(value);
      this.UpdateEndpoint();
    }

    public void SetRegionQuiet(string value) {
      region.v(value);
    }

    public void SetResourcePath(string value) {
      resourcePath.v(value);
    }

    public void SetRequestVerb(string value) {
      requestVerb.v(value);
    }

    public void SendQueryRequest() {
      TextBuffer target = new TextBuffer();
      ParamList nameOnly = new ParamList();
      target.u(this.GetRequestUrl());
      target.u(GetResourcePath());
      SplitIntoList(this.nameOnlyQueryParams.s(), ",", nameOnly);
      if(queryNames.s() > 0) {
        target.u("?");
        for (int index = 0; index < queryNames.s(); index++) {
          if (index > 0) {
            target.u("&");
          }
          target.u(queryNames.u(index));
          if (nameOnly.y(queryNames.u(index)) == -1) {
            target.I('=');
            target.u(queryValues.u(index));
          }
        }
      }
      this.SendRequest(GetRequestVerb(), false, false, target.s());
    }

    private bool HasHeader(string name) {
      for (int index = 0; index < headerNames.s(); index ++) {
        if (YK(headerNames.u(index), name) == 0) return true;
      }
      return false;
    }

    private bool IsJsonResponse() {
      TextBuffer contentType = new TextBuffer();
      GetHeaderValue("Content-Type", contentType);
      return contentType.JD("/json");
    }

    private bool IsXmlResponse() {
      TextBuffer contentType = new TextBuffer();
      GetHeaderValue("Content-Type", contentType);
      return contentType.JD("/xml");
    }

    protected internal virtual void UpdateEndpoint() {
      TextBuffer endpoint = new TextBuffer();
      endpoint.u("");
      endpoint.u(serviceName.s() );
      endpoint.u(".");
      endpoint.u(this. region.s());
      endpoint.u(".amazonaws.com/");
      SetRequestUrl(endpoint.s());
    }

    protected internal void AppendHost(TextBuffer output) {
      TextBuffer host = new TextBuffer();
      host.v(this.GetRequestUrl());
      int schemeEnd = host.JM("://");
      if(schemeEnd > 0) {
        host.Ja(schemeEnd + 3);
      }
      int pathStart = host.JM("/");
      if(pathStart > 0) {
        host.X(0, pathStart);
      }

      output.u(host.s());
    }

    void AppendCanonicalQuery(TextBuffer output) {
      TextBuffer firstName = new TextBuffer();
      TextBuffer secondName = new TextBuffer();
      TextBuffer firstValue = new TextBuffer();
      TextBuffer secondValue = new TextBuffer();
      for (int first = 0; first < this.queryNames.s() - 1; first ++) {
        for (int second = first + 1; second < queryNames.s(); second ++) {
          firstName.v(queryNames.u(first));
          firstValue.v(queryValues.u(first));
          secondName.v(queryNames.u(second));
          secondValue.v(queryValues.u(second));
          if(SignatureCalculator.CompareOrdinal(firstName.s(), secondName.s()) > 0) {
            queryNames.n(first, secondName.s());
            queryNames.n(second, firstName.s());
            queryValues.n(first, secondValue.s());
            queryValues.n(second, firstValue.s());
          }
        }
      }
      AppendSortedQuery(output);
      output.u("\n");
    }

    protected internal void AppendSortedQuery(TextBuffer output) {
      for (int index = 0; index < queryNames.s(); index ++) {
        if (index > 0) {
          output.u("&");
        }
        output.u(queryNames.u(index));
        output.u("=");
        output.u(queryValues.u(index));
      }
    }

    void SortHeaders(ParamList names, ParamList values) {
      TextBuffer firstName = new TextBuffer();
      TextBuffer secondName = new TextBuffer();
      TextBuffer firstValue = new TextBuffer();
      TextBuffer secondValue = new TextBuffer();
      for (int first = 0; first < names.s() - 1; first ++) {
        for (int second = first + 1; second < names.s(); second ++) {
          firstName.v(names.u(first));
          secondName.v(names.u(second));
          firstValue.v(values.u(first));
          secondValue.v(values.u(second));
          if(SignatureCalculator.CompareOrdinal(firstName.s(), secondName.s()) > 0) {
            names.n(first, secondName.s());
            names.n(second, firstName.s());
            values.n(first, secondValue.s());
            values.n(second, firstValue.s());
          }
        }
      }
    }

    void AppendSignedHeaders(TextBuffer output, ParamList names) {
      for (int index = 0; index < names.s(); index ++) {
        if (index > 0) {
          output.u(";");
        }
        output.u(names.u(index));
      }
    }

    void AppendCanonicalHeaders(TextBuffer output, ParamList names, ParamList values) {
      for (int index = 0; index < names.s(); index ++) {
        output.u(names.u(index));
        output.u(":");
        output.u(values.u(index));
        output.u("\n");
      }
    }

    protected internal void ClearQueryParams() {
      queryNames.j();
      queryValues.j();
    }

    protected internal void ClearHeaders() {
      headerNames.j();
      headerValues.j();
    }

    protected internal void AddHeader(string name, string value) {
      headerNames.c(name);
      headerValues.c(value);
    }

    protected internal void GetHeaderValue(string name, TextBuffer value)  {
      TextBuffer prefix = new TextBuffer();
      TextBuffer headers = new TextBuffer();

      prefix.v(name);
      prefix.u(": ");

      headers.v(sz());
      int start = headers.JM(prefix.s());
      if(start >= 0) {
        start += prefix.A();
        int end = headers.O("\r\n", start);
        if (end > start) {
          headers.X(start, end);
          value.v(headers.s());
        }
      }
    }

    protected internal void SignV4(string payloadHash)  {
      this.ComputeV4Signature(payloadHash, true);
    }

    protected internal void ComputeV4Signature(string payloadHash, bool decodeSlashes)  {
      TextBuffer authorization = new TextBuffer();
      TextBuffer dateHeader = new TextBuffer();
      TextBuffer amzDate = new TextBuffer();
      TextBuffer versionHeader = new TextBuffer();
      TextBuffer signedHeaders = new TextBuffer();
      TextBuffer host = new TextBuffer();


      SignatureCalculator.GetTimestamps(dateHeader, amzDate);

      this.AddHeader("Date", dateHeader.s());
      this.AddHeader("x-amz-date", amzDate.s());
      versionHeader.v("x-amz-");
      versionHeader.u(this.serviceName.s());
      versionHeader.u("-version");
      if (!HasHeader(versionHeader.s())) {
        AddHeader(versionHeader.s(), this.GetApiVersion());
      }
      ParamList names = new ParamList();
      ParamList values = new ParamList();
      TextBuffer lowerName = new TextBuffer();

      for (int index = 0; index < headerNames.s(); index ++) {
        lowerName.v(headerNames.u(index));
        lowerName.X();
        names.c(lowerName.s());
        values.c(headerValues.u(index));
      }
      this.AppendHost(host);
      names.c("host");
      values.c(host.s());
      this.SortHeaders(names, values);
      this.AppendSignedHeaders(signedHeaders, names);
      TextBuffer canonicalRequest = new TextBuffer();
      TextBuffer canonicalPath = new TextBuffer();
      canonicalRequest.u(this.GetRequestVerb());
      canonicalRequest.u("\n");
      canonicalPath.v(this.GetResourcePath());
      if (canonicalPath.A() == 0 || ! canonicalPath.Ju("/")) canonicalPath.j("/%s", this.GetResourcePath());
      if (decodeSlashes) {
        canonicalPath.f("%2F", "/");
      }
      canonicalRequest.u(canonicalPath.s());
      canonicalRequest.u("\n");
      AppendCanonicalQuery(canonicalRequest);
      this.AppendCanonicalHeaders(canonicalRequest, names, values);
      canonicalRequest.u("\n");
      canonicalRequest.u(signedHeaders.s());
      canonicalRequest.u("\n");
      canonicalRequest.u(payloadHash);
      TextBuffer stringToSign = new TextBuffer();
      stringToSign.u("AWS4-HMAC-SHA256\n");
      stringToSign.u(amzDate.s());
      stringToSign.u("\n");
      TextBuffer scope = new TextBuffer();
      TextBuffer dateStamp = new TextBuffer();
      dateStamp.v(amzDate.s());
      dateStamp.X(0, 8);
      scope.v(dateStamp.s());
      scope.u("/");
      scope.u(this.region.s());
      scope.u("/");
      scope.u(this.serviceName.s());
      scope.u("/aws4_request");
      stringToSign.u(scope.s());
      stringToSign.u("\n");
      TextBuffer requestHash = new TextBuffer();
      HashSha256(canonicalRequest, requestHash);
      stringToSign.u(requestHash.s());
      TextBuffer signingKey = new TextBuffer();
      TextBuffer hmac = new TextBuffer();
      signingKey.u("AWS4");
      signingKey.u(this.GetSecretKey());
      ComputeHmacSha256(signingKey, dateStamp.s(), hmac);
      signingKey.p(hmac.s(), hmac.A());
      ComputeHmacSha256(signingKey, this.region.s(), hmac);
      signingKey.p(hmac.s(), hmac.A());
      ComputeHmacSha256(signingKey, this.serviceName.s(), hmac);
      signingKey.p(hmac.s(), hmac.A());
      ComputeHmacSha256(signingKey, "aws4_request", hmac);
      signingKey.p(hmac.s(), hmac.A());
      ComputeHmacSha256(signingKey, stringToSign.s(), hmac);
      TextBuffer signature = new TextBuffer();
      EncodeBase64Digest(hmac, signature);
      authorization.v("AWS4-HMAC-SHA256 Credential=");
      authorization.u(this.GetAccessKeyId());
      authorization.u("/");
      authorization.u(scope.s());
      authorization.u(",SignedHeaders=");
      authorization.u(signedHeaders.s());
      authorization.u(",Signature=");
      authorization.u(signature.s());
      AddHeader("Authorization", authorization.s());
    }

    protected internal void ComputeHmacSha256(TextBuffer key, string data, TextBuffer output)  {
      TextBuffer keyCopy = new TextBuffer();
      TextBuffer message = new TextBuffer();
      keyCopy.p(key.s(), key.A());
      message.v(data);
      output.u();
      signatureCalculator.ComputeHmacCore(keyCopy, message, "SHA256", output, false);
    }

    protected internal void HashSha256(TextBuffer data, TextBuffer output) {
      HashWithAlgorithm(data, "sha-256", 1, output);
    }

    protected internal void HashWithAlgorithm(TextBuffer data, string algorithm, int encoding, TextBuffer output) {
      byte[] bytes = MailUtils.JN(data.s());
      byte[] hash = new byte[0];
      try {
        hash = HmacProvider.v(algorithm, bytes);
      }
      catch(Exception) {
        throw new MailException(601, "Error when using hashing data with hash method '" + algorithm + "'.");
      }
      output.u();
      if (encoding == 0) {
        output.s(hash);}
      else if (encoding == 1) {
        TextBuffer raw = new TextBuffer();
        raw.s(hash);
        EncodeBase64Digest(raw, output);
      }
      else if (encoding == 2) {
        output.M(hash, hash.Length);
      }
    }


      protected internal void EncodeBase64Digest(TextBuffer data, TextBuffer output) {
      byte[] bytes = MailUtils.JN(data.s());
      byte[] encoded = Base64Encoder.b(bytes, false);
      output.u(MailUtils.bY(encoded, "US-ASCII"));
    }

    protected internal override void WriteHeaders(HeaderWriter writer)  {
      for (int index = 0; index < headerNames.s(); index ++) {
        writer.gN(headerNames.u(index));
        writer.gN(": ");
        writer.gN(headerValues.u(index));
        writer.gN("\r\n");
      }
    }
  }

  sealed class SignatureCalculator : IEngineConfig {
    private int hashMode;
    ParamList paramNames = new ParamList();
    ParamList paramValues = new ParamList();
    TextBuffer signingKey = new TextBuffer();


    public SignatureCalculator() : base(new object()) {
      this.hashMode = 0;
    }

    public int SetCanonicalString(string key) {
      return this.signingKey.v(key);
    }

    public int AddParameter(string name, string value) {
      this.paramNames.c(name);
      this.paramValues.c(value);
      return 0;
    }

    public int ResetParameters() {
      this.paramNames.j();
      this.paramValues.j();
      this.signingKey.u();
      this.hashMode = 0;
      return 0;
    }

    public int ComputeHmacSignature(string url, string query, TextBuffer output, string method) {
      TextBuffer signature = new TextBuffer();
      TextBuffer stringToSign = new TextBuffer();
      TextBuffer host = new TextBuffer();
      TextBuffer path = new TextBuffer();
      host.v(url);
      int pos = host.JM("://");
      if (pos > -1) {
        host.Ja(pos + 3);
      }
      pos = host.JM("/");
      if (pos > -1) {
        path.JH(host);
        path.Ja(pos);
        host.X(0, pos);
      }
      if(path.A() == 0) path.u("/");
      stringToSign.v(method);
      stringToSign.u("\n");
      stringToSign.u(host.s());
      stringToSign.u("\n");
      stringToSign.u(path.s());
      stringToSign.u("\n");
      stringToSign.u(query);
      ComputeHmacBase64(this.signingKey, stringToSign, this.hashMode == 1 ? "SHA256" : "SHA1", signature);
      return output.v(signature.s());
    }

    public int ComputeHmacBase64(TextBuffer key, TextBuffer data, string algorithm, TextBuffer output) {
      return this.ComputeHmacCore(key, data, algorithm, output, true);
    }

    public int ComputeHmacCore(TextBuffer key, TextBuffer data, string algorithm, TextBuffer output, bool encode) {
      TextBuffer result = new TextBuffer();
      try {
        if (encode) {
          result.v(MailUtils.JP(MailUtils.O(HmacProvider.s("hmac" + algorithm, key.j(), data.j()))));
        }
        else {
          result.v(MailUtils.JP(HmacProvider.s("hmac" + algorithm, key.j(), data.j())));
        }
      }
      catch(Exception) {
        throw new MailException(602, "Cryptographic packages not available, unable to compute HMAC");
      }
      return output.p(result.s(), result.A());
    }

    int BuildCanonicalQuery(TextBuffer output)  {
      output.u();
      TextBuffer firstName = new TextBuffer();
      TextBuffer secondName = new TextBuffer();
      TextBuffer firstValue = new TextBuffer();
      TextBuffer secondValue = new TextBuffer();
      for (int first = 0; first < paramNames.s() - 1; first ++) {
        for (int second = first + 1; second < paramNames.s(); second ++) {
          firstName.v(paramNames.u(first));
          firstValue.v(paramValues.u(first));
          secondName.v(paramNames.u(second));
          secondValue.v(paramValues.u(second));
          if(CompareOrdinal(firstName.s(), secondName.s()) > 0) {
            paramNames.n(first, secondName.s());
            paramNames.n(second, firstName.s());
            paramValues.n(first, secondValue.s());
            paramValues.n(second, firstValue.s());
          }
        }
      }
      for (int index = 0; index < paramNames.s(); index ++) {
        if (output.A() > 0) {
          output.u("&");
        }
        bool[] safeChars = new bool[] {
          false, false, false, false, false, false, false, false, false, false, false, false, false, true, true, 
          false, true, true, true, true, true, true, true, true, true, true, false, false, false, false, false, 
          false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, 
          true, true, true, true, true, true, true, true, true, true, true, false, false, false, false, true, 
          false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, 
          true, true, true, true, true, true, true, true, true, true, false, false, false, true, false
        };
        output.Jg(paramNames.u(index));
        output.u("=");
        output.z(paramValues.u(index), safeChars);
      }
      return 0;
    }

    public int SignQuery(string url, TextBuffer output, string method)  {
      TextBuffer canonicalQuery = new TextBuffer();
      TextBuffer signature = new TextBuffer();
      TextBuffer encodedSignature = new TextBuffer();
      TextBuffer query = new TextBuffer();
      this.BuildCanonicalQuery(canonicalQuery);
      this.ComputeHmacSignature(url, canonicalQuery.s(), signature, method);
      this.BuildQueryString(query);
      output.u(query.s());
      encodedSignature.Jg(signature.s());
      output.u("&Signature=");
      output.u(encodedSignature.s());
      return 0;
    }

    public int BuildQueryString(TextBuffer output)  {
      output.u();
      for (int index = 0; index < paramNames.s(); index ++) {
        if (output.A() > 0) {
          output.u("&");
        }
        TextBuffer name = new TextBuffer();
        TextBuffer value = new TextBuffer();
        name.v(paramNames.u(index));
        value.v(paramValues.u(index));
        output.u(name.s());
        output.I('=');
        output.Jg(value.s());
      }
      return 0;
    }

    public int AddTimestampParam() {
      TextBuffer timestamp = new TextBuffer();
      GetIso8601Timestamp(timestamp);
      this.paramNames.c("Timestamp");
      this.paramValues.c(timestamp.s());
      return 0;
    }

    public static int GetTimestamps(TextBuffer dateHeader, TextBuffer amzDate) {
      System.DateTime now = System.DateTime.UtcNow;
      amzDate.v(now.ToString("yyyyMMddTHHmmssZ", System.Globalization.CultureInfo.InvariantCulture));
      dateHeader.v(now.ToString("R"));
      return 0;
    }

    public static int GetIso8601Timestamp(TextBuffer output) {
      output.v(System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture));
      return 0;
    }

    public static int CompareOrdinal(string first, string second) {
      return MailUtils.bL(first, second);
    }

    public override int CompareKeys(string first, string second) {
      return MailUtils.bo(first, second);
    }

    public override int CompareKeysPrefix(string first, string second, int length) {
      return MailUtils.q(first, 0, length).Equals(MailUtils.q(second, 0, length)) ? 0 : 1;
    }
  }
}
