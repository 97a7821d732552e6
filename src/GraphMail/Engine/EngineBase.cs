using System;
using System.Threading;

namespace GraphMail
{
	/// <summary>
	/// Engine base for configuration, operation state, Interrupt, Timeout and errors reported from
	/// event handlers.
	///
	/// An operation runs from BeginOperation() to EndOperation(). BeginOperation() starts it: it
	/// clears the interrupt flag and any handler error, marks the engine busy and starts the
	/// Timeout clock. Interrupt() and an error reported with ReportHandlerError() cancel the
	/// running operation's token. ThrowHandlerError() raises the error a handler reported, if any.
	/// </summary>
	internal abstract class EngineBase : EngineRoot
	{
		private readonly object gate = new object();
		private CancellationTokenSource operation = new CancellationTokenSource();
		private bool running = false;
		private bool interrupted = false;
		private MailException pendingError = null;
		private int timeout = 0;
		private string localHost = "";

		protected EngineBase(object syncRoot) : base(syncRoot)
		{
		}

		/// <summary>
		/// Config entry point: "Name" reads, "Name=value" writes, "Name[i]" addresses an index.
		/// </summary>
		public string Configure(string configurationString)
		{
			return Configure(new ConfigQuery(configurationString));
		}

		/// <summary>
		/// The config virtual. The root knows no names: a read answers "" and a write is ignored.
		/// </summary>
		protected internal virtual string Configure(ConfigQuery query)
		{
			return "";
		}

		public virtual void FireError(int code, string description)
		{
		}

		/// <summary>
		/// Ends a running operation, which then fails as interrupted.
		/// </summary>
		public virtual void Dispose()
		{
			Interrupt();
		}

		/// <summary>
		/// Takes an exception thrown by a user event handler. It does not throw here: the running
		/// operation is cancelled and fails with this error once control is back in the engine.
		/// Outside an operation the error is dropped.
		/// </summary>
		public void ReportHandlerError(MailException error)
		{
			lock (gate)
			{
				if (!running) return;
				pendingError = error;
				operation.Cancel();
			}
		}

		/// <summary>
		/// Interrupt: the running operation ends with the interrupt error. Callable from any thread
		/// and from an event handler during the operation; without a running operation it does
		/// nothing.
		/// </summary>
		public void Interrupt()
		{
			lock (gate)
			{
				if (!running) return;
				interrupted = true;
				operation.Cancel();
			}
		}

		public void SetSyncRoot(object syncRoot)
		{
			syncLock = syncRoot;
		}

		/// <summary>
		/// Timeout in seconds for one operation; 0 or a negative value means none.
		/// </summary>
		public int GetOperationTimeout()
		{
			return timeout;
		}

		public void SetOperationTimeout(int seconds)
		{
			timeout = seconds;
		}

		/// <summary>
		/// LocalHost: the local interface (name or address) connections are made from; "" lets the
		/// system choose.
		/// </summary>
		public string GetLocalHost()
		{
			return localHost;
		}

		public void SetLocalHost(string value)
		{
			localHost = value ?? "";
		}

		/// <summary>
		/// DoEvents. Requests run on the caller's thread and fire their events there, so nothing
		/// waits to be processed; the thread only yields.
		/// </summary>
		public void DoEvents()
		{
			Thread.Yield();
		}

		/// <summary>
		/// Begins an operation.
		/// </summary>
		protected internal void BeginOperation()
		{
			lock (gate)
			{
				operation.Dispose();
				operation = new CancellationTokenSource();
				if (timeout > 0) operation.CancelAfter(TimeSpan.FromSeconds(timeout));
				interrupted = false;
				pendingError = null;
				running = true;
			}
		}

		/// <summary>
		/// Ends an operation.
		/// </summary>
		protected internal void EndOperation()
		{
			lock (gate)
			{
				running = false;
			}
		}

		/// <summary>
		/// Raises, once, the error an event handler reported with ReportHandlerError() during the operation.
		/// </summary>
		protected internal void ThrowHandlerError()
		{
			MailException error;
			lock (gate)
			{
				error = pendingError;
				pendingError = null;
			}

			if (error != null) throw error;
		}

		/// <summary>
		/// The default action (action code 0): DoEvents.
		/// </summary>
		protected internal virtual void DefaultAction()
		{
			DoEvents();
		}

		/// <summary>
		/// Token of the current operation; cancelled by Interrupt, Timeout or a handler error.
		/// </summary>
		protected CancellationToken OperationToken
		{
			get { lock (gate) { return operation.Token; } }
		}

		protected bool Running
		{
			get { lock (gate) { return running; } }
		}

		protected bool Interrupted
		{
			get { lock (gate) { return interrupted; } }
		}
	}
}
