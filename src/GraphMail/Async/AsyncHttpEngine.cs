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
		string GetCharset();

		int LengthOf(string value);
	}

	/// <summary>
	/// The SSL settings the async components read: SSLAcceptServerCert, SSLCert, SSLServerCert and
	/// SSLProvider. The engine has members of these short names that mean other things, hence the interface.
	/// </summary>
	internal interface ISslConfig
	{
		CertificateHandle GetSslAcceptServerCert();

		CertificateHandle GetSslCert();

		CertificateHandle GetSslServerCert();

		int GetSslProvider();
	}

	/// <summary>
	/// Marks the async components and engines; nothing calls through it.
	/// </summary>
	internal interface IConfigurable
	{
	}

	/// <summary>
	/// The HTTP base of the async engines: the sync engine (HttpEngine). Requests run on the sync transport in a worker thread, so the tasks complete when
	/// the request has. A token handed over with SetCancellationToken interrupts the request that
	/// is running when it is cancelled.
	/// </summary>
	internal class AsyncHttpEngine : HttpEngine, ICharsetProvider, ISslConfig
	{
		private CancellationToken cancellation = CancellationToken.None;

		private CancellationTokenRegistration cancellationRegistration;

		public AsyncHttpEngine(object owner, object context) : base(owner, context)
		{
		}

		/// <summary>
		/// Authorization: the whole header value ("Bearer ...").
		/// </summary>
		public virtual void SetAuthorization(string value)
		{
			base.SetAuthorization(value);
		}

		public virtual string GetAuthorization()
		{
			return base.GetAuthorization();
		}

		/// <summary>
		/// Takes the caller's token for the operation that follows; CancellationToken.None ends
		/// it.
		/// </summary>
		public void SetCancellationToken(CancellationToken token)
		{
			cancellationRegistration.Dispose();
			cancellation = token;
			cancellationRegistration = token.Register(Interrupt);
		}

		internal CancellationToken GetCancellationToken()
		{
			return cancellation;
		}

		public Task<string> Config(string configurationString)
		{
			return GetPropertyAsync(new AsyncConfigQuery(configurationString));
		}

		/// <summary>
		/// The config virtual; the base answers the HTTP settings of the sync engine.
		/// </summary>
		protected internal virtual Task<string> GetPropertyAsync(AsyncConfigQuery query)
		{
			return Task.FromResult(GetProperty(query));
		}

		public virtual Task InitializeAsync()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Firewall: a view of the engine's settings, so changes made through it reach the engine.
		/// </summary>
		public FirewallCore GetFirewall()
		{
            FirewallSettings settings = base.GetFirewall();
			return settings == null ? null : new FirewallCore(settings);
		}

		public void SetFirewall(FirewallCore value)
		{
			SetFirewall(value == null ? null : value.Unwrap());
		}

		CertificateHandle ISslConfig.GetSslAcceptServerCert() { return GetSslAcceptServerCert(); }

		CertificateHandle ISslConfig.GetSslCert() { return GetSslCert(); }

		CertificateHandle ISslConfig.GetSslServerCert() { return GetSslServerCert(); }

		int ISslConfig.GetSslProvider() { return GetSslProvider(); }

		string ICharsetProvider.GetCharset() { return this.GetCharsetName(); }

		int ICharsetProvider.LengthOf(string value) { return LengthOf(value); }

		protected internal byte[] TransferredRequestHeaders { get { return lastRequestHead; } }

		protected internal BinaryBuffer TransferredRequestBody { get { return lastRequestBody; } }

		/// <summary>
		/// Sends with a verb code: 1 GET, 2 POST (or the verb set in its place), 5 PUT, 6 DELETE.
		/// </summary>
		protected internal Task HttpSendAsync(int verb) { return Run(() => Send(verb)); }

		protected internal Task HttpSendCodeAsync(int verb) { return Run(() => Send(verb)); }

		public Task HttpGetAsync(string url) { return Run(() => base.HttpGet(url)); }

		public Task HttpPostAsync(string url) { return Run(() => base.HttpPost(url)); }

		public Task HttpPutAsync(string url) { return Run(() => base.HttpPut(url)); }

		public Task HttpDeleteAsync(string url) { return Run(() => HttpDelete(url)); }

		public Task HttpHeadAsync(string url) { return Run(() => base.HttpHead(url)); }

		/// <summary>
		/// A request not yet started when the token is cancelled is not sent. The sync engine's
		/// errors come out as AsyncMailException.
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
					throw AsyncMailException.From(error);
				}
			});
		}
	}
}
