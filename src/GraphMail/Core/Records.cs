using System;

namespace GraphMail
{
	/// <summary>
	/// Base of the small field records (message fields, credentials, summaries, attachment info).
	/// </summary>
	internal class DataRecord
	{
	}

	/// <summary>
	/// Cloneable base; the default Clone is a shallow copy.
	/// </summary>
	internal class CopyableBase : ICloneable
	{
		public virtual object Clone()
		{
			return MemberwiseClone();
		}
	}
}
