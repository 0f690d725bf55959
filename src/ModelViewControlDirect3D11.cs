/// <summary>
/// The Direct3D 11 device's hidden-string helpers (shader and effect variable names). They decode
/// nothing: each hands back the text it was given.
/// </summary>
internal static class ModelViewControlDirect3D11
{
	internal static string b(string text, int key)
	{
		return text;
	}

	internal static string s(string text, int key)
	{
		return text;
	}

	internal static string GetString(string text, int key)
	{
		return text;
	}
}
