using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;

/// <summary>
/// The lighting of a material in an ArenaX 3D file: its colour, and the ambient, diffuse, emissive and
/// (white) specular colours that the material's feel gives it, with the specular power.
/// </summary>
internal sealed class AppearanceSource
{
	public AppearanceSource(Vector4 color, MaterialFeel feel)
	{
		if (feel == null)
			feel = new MaterialFeel();
		this.Color = color;
		this.Ambient = Scale(color, feel.AmbientRatio);
		this.Diffuse = Scale(color, feel.DiffuseRatio);
		this.Emissive = Scale(color, feel.EmissiveRatio);
		this.Specular = Scale(new Vector4(1, 1, 1, color.W), feel.SpecularRatio);
		this.Shininess = feel.SpecularPower;
	}

	public Vector4 Color { get; private set; }

	public Vector4 Ambient { get; private set; }

	public Vector4 Diffuse { get; private set; }

	public Vector4 Specular { get; private set; }

	public Vector4 Emissive { get; private set; }

	public double Shininess { get; private set; }

	/// <summary>The colour's red, green and blue times the ratio; its alpha stays.</summary>
	private static Vector4 Scale(Vector4 color, double ratio)
	{
		return new Vector4(color.X * ratio, color.Y * ratio, color.Z * ratio, color.W);
	}

	public override bool Equals(object obj)
	{
		var other = obj as AppearanceSource;
		return other != null && this.Color.Equals(other.Color) && this.Ambient.Equals(other.Ambient) && this.Diffuse.Equals(other.Diffuse)
			&& this.Specular.Equals(other.Specular) && this.Emissive.Equals(other.Emissive) && this.Shininess == other.Shininess;
	}

	public override int GetHashCode()
	{
		return this.Color.GetHashCode() ^ this.Diffuse.GetHashCode() ^ this.Shininess.GetHashCode();
	}
}
