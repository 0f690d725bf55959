using CyteNo.TrendX.VisualModel.Elements.Materials;

/// <summary>
/// A material of one colour in an ArenaX 3D file; <see cref="TargetId"/> is the colour (0xAARRGGBB).
/// </summary>
internal sealed class LinkRecord : ExportItem
{
	public readonly uint TargetId;

	private LinkRecord(SolidMaterial material, AccessMode access)
		: base(material, access)
	{
		this.TargetId = material.Color;
	}

	/// <summary>The item of a solid material; null when it is fully transparent.</summary>
	public static LinkRecord FromMaterial(SolidMaterial material)
	{
		byte alpha = (byte)(material.Color >> 24);
		if (alpha == 0)
			return null;
		return new LinkRecord(material, GetAccess(alpha));
	}

	public override int GetHashCode2()
	{
		return base.GetHashCode2() ^ this.TargetId.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		return base.Equals(obj) && ((LinkRecord)obj).TargetId == this.TargetId;
	}
}
