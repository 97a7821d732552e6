namespace GraphMail
{
	/// <summary>
	/// Lets the designer ask a settings object which properties describe it and whether it is
	/// worth serializing.
	/// </summary>
	internal interface IDescriptiveProps
	{
		string[] GetDescriptiveProps();

		bool GetShouldSerialize();
	}
}
