using System;
namespace GraphMail
{
	internal sealed class QueuedFileFilter : IFileNameFilter
	{
		public bool Accept(FileHandle dir, string name) {
			// Ordinal match: "x.QUEUED" or "x.queued.tmp" are not queued; a null name throws.
			return name.EndsWith(".queued", StringComparison.Ordinal);
		}
	}
}
