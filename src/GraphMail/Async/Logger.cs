using System;
using System.Threading;
using System.Threading.Tasks;

namespace GraphMail
{
	/// <summary>
	/// The charset of event text and a null-safe length, as the async components ask for them.
	/// </summary>
	internal interface ICharsetProvider
	{
		string v();

		int A(string value);
	}

	/// <summary>
	/// The SSL settings the async components read: SSLAcceptServerCert, SSLCert, SSLServerCert and
	/// SSLProvider. The engine has members of these short names that mean other things, hence the interface.
	/// </summary>
	internal interface ISslConfig
	{
		CertificateCore sL();

		CertificateCore sz();

		CertificateCore ju();

		int jP();
	}

	/// <summary>
	/// Marks the async components and engines; nothing calls through it.
	/// </summary>
	internal interface IConfigurable
	{
	}

	/// <summary>
	/// The HTTP base of the async engines: the sync engine (IStatusProvider). Requests run on the sync transport in a worker thread, so the tasks complete when
	/// the request has. A token handed over with SetCancellationToken interrupts the request that
	/// is running when it is cancelled.
	/// </summary>
	internal class Logger : IStatusProvider, ICharsetProvider, ISslConfig
	{
		private CancellationToken cancellation = CancellationToken.None;

		private CancellationTokenRegistration cancellationRegistration;

		public Logger(object owner, object context) : base(owner, context)
		{
		}

		/// <summary>
		/// Authorization: the whole header value ("Bearer ...").
		/// </summary>
		public virtual void SetResponseFormat(string value)
		{
			d(value);
		}

		public virtual string GetResponseFormat()
		{
			return u();
		}

		/// <summary>
		/// Sends a new Authorization value from now on, without changing the field a subclass
		/// keeps for the value its caller set.
		/// </summary>
		public void rK(string value)
		{
			d(value);
		}

		/// <summary>
		/// Takes the caller's token for the operation that follows; CancellationToken.None ends
		/// it.
		/// </summary>
		public void s(CancellationToken token)
		{
			cancellationRegistration.Dispose();
			cancellation = token;
			cancellationRegistration = token.Register(KY);
		}

		internal CancellationToken GetCancellationToken()
		{
			return cancellation;
		}

		/// <summary>
		/// Takes an exception thrown by an event handler (the sync n()).
		/// </summary>
		public void G(CloudMailException2 error)
		{
			n(error);
		}

		public object J()
		{
			return M();
		}

		public void R(object syncRoot)
		{
			KY(syncRoot);
		}

		public Task<string> Config(string configurationString)
		{
			return GetPropertyAsync(new RequestContext(configurationString));
		}

		/// <summary>
		/// The config virtual; the base answers the HTTP settings of the sync engine.
		/// </summary>
		protected internal virtual Task<string> GetPropertyAsync(RequestContext query)
		{
			return Task.FromResult(GetProperty(query));
		}

		public virtual Task InitializeAsync()
		{
			return Task.CompletedTask;
		}

		public void Log(int level, string message, string logType)
		{
			FireLog(level, message, logType);
		}

		/// <summary>
		/// Firewall: a view of the engine's settings, so changes made through it reach the engine.
		/// </summary>
		public FirewallCore jF()
		{
			FirewallSettings settings = gK();
			return settings == null ? null : new FirewallCore(settings);
		}

		public void gD(FirewallCore value)
		{
			fL(value == null ? null : value.Unwrap());
		}

		public ProxyCore sC()
		{
			return su();
		}

		public void bj(ProxyCore value)
		{
			bm(value);
		}

		public void Jf(CertificateCore value)
		{
			hk(value);
		}

		public void JL(CertificateCore value)
		{
			hs(value);
		}

		public void JY(int value)
		{
			hn(value);
		}

		CertificateCore ISslConfig.sL() { return JH(); }

		CertificateCore ISslConfig.sz() { return gM(); }

		CertificateCore ISslConfig.ju() { return gv(); }

		int ISslConfig.jP() { return gg(); }

		string ICharsetProvider.v() { return ((IEngineConfig)this).y(); }

		int ICharsetProvider.A(string value) { return v(value); }

		/// <summary>
		/// URL-encodes a value (the sync TC).
		/// </summary>
		protected internal string d(string value, bool queryPart) { return TC(value, queryPart); }

		protected internal void bH(string url) { bC(url); }

		protected internal void bz(string contentType) { be(contentType); }

		protected internal void BF(string headers) { gU(headers); }

		protected internal string BZ() { return gY(); }

		protected internal void bT(byte[] body) { base.bH(body); }

		protected internal void q(byte[] buffer, int offset, int length) { k(buffer, offset, length); }

		/// <summary>
		/// The verb bm(2) sends instead of POST (the sync dQ(verb)); dH writes a warning.
		/// </summary>
		protected internal new void dC(string verb) { dQ(verb); }

		protected internal void dH(string message) { base.dC(message); }

		protected internal void dQ(int value) { dY(value); }

		protected internal void Aq(int value) { GX(value); }

		protected internal void dp(int value) { df(value); }

		protected internal byte[] jP() { return sn(); }

		protected internal string js() { return sz(); }

		protected internal string sq() { return st(); }

		protected internal bool sh() { return sA(); }

		protected internal string sK() { return sW(); }

		protected internal byte[] dac { get { return imo; } }

		protected internal BufferWriter dad { get { return imp; } }

		protected internal static int T(string first, string second) { return YK(first, second); }

		/// <summary>
		/// Sends with a verb code: 1 GET, 2 POST (or the verb set in its place), 5 PUT, 6 DELETE.
		/// </summary>
		protected internal Task bm(int verb) { return Run(() => bW(verb)); }

		protected internal Task bi(int verb) { return Run(() => bu(verb)); }

		public new Task k(string url) { return Run(() => base.k(url)); }

		public new Task L(string url) { return Run(() => base.L(url)); }

		public new Task f(string url) { return Run(() => base.f(url)); }

		public Task BC(string url) { return Run(() => xJ(url)); }

		public new Task s(string url) { return Run(() => base.s(url)); }

		/// <summary>
		/// A request not yet started when the token is cancelled is not sent. The sync engine's
		/// errors come out as CloudMailException2.
		/// </summary>
		private Task Run(Action request)
		{
			CancellationToken token = cancellation;
			return Task.Run(() =>
			{
				token.ThrowIfCancellationRequested();
				try
				{
					request();
				}
				catch (MailException error)
				{
					throw CloudMailException2.From(error);
				}
			});
		}
	}
}
