using System;
namespace GraphMail
{
	internal sealed class QueuedFileFilter : FileFilterBase
	{
		public bool IsQueued(FallbackHandler A, System.String B) {
			// Ordinal match: "x.QUEUED" or "x.queued.tmp" are not queued; null B throws.
			return B.EndsWith(".queued", System.StringComparison.Ordinal);
		}
	}
}
