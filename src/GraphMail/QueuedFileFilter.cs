using System;
namespace GraphMail
{
	internal sealed class QueuedFileFilter : FileFilterBase
	{
		public bool Accept(FallbackHandler dir, string name) {
			// Ordinal match: "x.QUEUED" or "x.queued.tmp" are not queued; a null name throws.
			return name.EndsWith(".queued", StringComparison.Ordinal);
		}
	}
}
