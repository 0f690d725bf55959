namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// The standard elements' hidden-string helper (036's shader, effect-variable and semantic
	/// names and debug texts). It decodes nothing: it hands back the text it was given.
	/// </summary>
	internal static class SectionElement
	{
		internal static string b(string text, int key)
		{
			return text;
		}
	}
}
