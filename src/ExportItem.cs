using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Materials;

/// <summary>
/// A material as the ArenaX 3D exporter writes it: how it is blended (<see cref="Access"/>: read for
/// translucent, write for at least half opaque) and its lighting. Equal items are written once.
/// </summary>
internal abstract class ExportItem
{
	protected ExportItem(Material material, AccessMode access)
	{
		this.Access = access;
		this.Appearance = new AppearanceSource(GetBaseColor(material), material.Feel);
	}

	public AccessMode Access { get; private set; }

	public AppearanceSource Appearance { get; private set; }

	/// <summary>
	/// The item of a material: a solid colour (<see cref="LinkRecord"/>) or a texture (<see cref="CachedTexture"/>);
	/// null for a material the format can't hold or that draws nothing.
	/// </summary>
	public static ExportItem FromMaterial(Material material, ExportContext context)
	{
		var texture = material as TextureMaterial;
		if (texture != null)
			return CachedTexture.CreateFromMaterial(texture, context);
		var solid = material as SolidMaterial;
		if (solid != null)
			return LinkRecord.FromMaterial(solid);
		return null;
	}

	/// <summary>Read when the alpha is under 255 (translucent), write when it is 128 or more.</summary>
	public static AccessMode GetAccess(byte alpha)
	{
		AccessMode access = AccessMode.None;
		if (alpha != 0xff)
			access |= AccessMode.Read;
		if (alpha >= 0x80)
			access |= AccessMode.Write;
		return access;
	}

	/// <summary>The colour that the lighting scales: a solid material's colour, white at the texture's alpha.</summary>
	private static Vector4 GetBaseColor(Material material)
	{
		var solid = material as SystemSolidMaterial;
		if (solid != null) {
			uint argb = solid.Color;
			return new Vector4(((argb >> 16) & 0xff) / 255d, ((argb >> 8) & 0xff) / 255d, (argb & 0xff) / 255d, (argb >> 24) / 255d);
		}
		var texture = material as TextureMaterial;
		return new Vector4(1, 1, 1, texture != null ? texture.Alpha / 255d : 1);
	}

	public virtual int GetHashCode2()
	{
		return this.Access.GetHashCode() ^ this.Appearance.GetHashCode();
	}

	public override int GetHashCode()
	{
		return this.GetHashCode2();
	}

	public override bool Equals(object obj)
	{
		var other = obj as ExportItem;
		return other != null && other.GetType() == this.GetType() && other.Access == this.Access && other.Appearance.Equals(this.Appearance);
	}

	/// <summary>The key of the image the item shows; null when it shows none.</summary>
	public virtual uint? GetImageKey()
	{
		return null;
	}
}
