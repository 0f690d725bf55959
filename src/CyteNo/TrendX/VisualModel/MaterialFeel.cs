namespace CyteNo.TrendX.VisualModel
{
	using System.Globalization;
	using System.Xml;

	/// <summary>
	/// マテリアルの三次元での質感 (光の受け方) です。各比率は光源の色に掛ける割合です。
	/// </summary>
	public sealed class MaterialFeel
	{
		/// <summary>光源の向きによらない光 (環境光) を返す割合です。既定は 1 です。</summary>
		public float AmbientRatio = 1f;

		/// <summary>光源から受けた光を散らす (拡散光) 割合です。既定は 1 です。</summary>
		public float DiffuseRatio = 1f;

		/// <summary>自ら光る (放射光) 割合です。既定は 0 です。</summary>
		public float EmissiveRatio;

		/// <summary>光源の光を照り返す (鏡面光) 割合です。既定は 0 です。</summary>
		public float SpecularRatio;

		/// <summary>照り返しの鋭さです。</summary>
		public float SpecularPower;

		/// <summary>周りを映し込む割合です。既定は 0 です。</summary>
		public float Reflective;

		/// <summary>同じ質感を作ります。</summary>
		public MaterialFeel Clone()
		{
			return (MaterialFeel)this.MemberwiseClone();
		}

		internal void Store(XmlElement element)
		{
			element.SetAttribute("ambient", this.AmbientRatio.ToString("R", CultureInfo.InvariantCulture));
			element.SetAttribute("diffuse", this.DiffuseRatio.ToString("R", CultureInfo.InvariantCulture));
			element.SetAttribute("emissive", this.EmissiveRatio.ToString("R", CultureInfo.InvariantCulture));
			element.SetAttribute("specular", this.SpecularRatio.ToString("R", CultureInfo.InvariantCulture));
			element.SetAttribute("specularPower", this.SpecularPower.ToString("R", CultureInfo.InvariantCulture));
			element.SetAttribute("reflective", this.Reflective.ToString("R", CultureInfo.InvariantCulture));
		}

		internal static MaterialFeel Load(XmlElement element)
		{
			var feel = new MaterialFeel();
			feel.AmbientRatio = Read(element, "ambient", feel.AmbientRatio);
			feel.DiffuseRatio = Read(element, "diffuse", feel.DiffuseRatio);
			feel.EmissiveRatio = Read(element, "emissive", feel.EmissiveRatio);
			feel.SpecularRatio = Read(element, "specular", feel.SpecularRatio);
			feel.SpecularPower = Read(element, "specularPower", feel.SpecularPower);
			feel.Reflective = Read(element, "reflective", feel.Reflective);
			return feel;
		}

		private static float Read(XmlElement element, string name, float initial)
		{
			float value;
			return float.TryParse(element.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : initial;
		}
	}
}
