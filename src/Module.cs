/// <summary>
/// The project's hidden-string helpers. They decode nothing: each hands back the text it was given.
/// </summary>
internal partial class Module
{
	internal static string DecryptString(string text, int key)
	{
		return text;
	}

	internal static string DecodeString(string text, int key)
	{
		return text;
	}
}
