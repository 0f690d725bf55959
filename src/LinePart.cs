using System.Collections.Generic;

/// <summary>Lines of one colour.</summary>
internal sealed class LinePart : ModelPart
{
	public LinePart(LineObject lines, uint styleIndex)
	{
		this.Lines = lines;
		this.StyleIndex = styleIndex;
	}

	public LineObject Lines { get; private set; }

	/// <summary>The lines' colour (0xAARRGGBB).</summary>
	public uint StyleIndex { get; private set; }

	public override IEnumerable<LineObject> MorphLines()
	{
		yield return this.Lines;
	}
}
