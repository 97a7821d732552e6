namespace GraphMail
{
	internal partial class SignedHttpClient
	{
	}
}
