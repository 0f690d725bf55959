namespace CyteNo.TrendX.Framework
{
	using System.Windows.Media;

	/// <summary>
	/// 色を色相 (H: 0 以上 360 未満の度)、彩度 (S: 0～1)、明度 (V: 0～1) と不透明度で表します。
	/// </summary>
	public struct HsvColor
	{
		/// <summary>色相 (度) です。</summary>
		public float H;

		/// <summary>彩度です。</summary>
		public float S;

		/// <summary>明度です。</summary>
		public float V;

		/// <summary>不透明度 (0～255) です。</summary>
		public byte A;

		/// <summary>RGB の色を HSV で表します。</summary>
		public static HsvColor FromColor(Color color)
		{
			float r = color.R / 255f, g = color.G / 255f, b = color.B / 255f;
			float max = System.Math.Max(r, System.Math.Max(g, b));
			float min = System.Math.Min(r, System.Math.Min(g, b));
			float delta = max - min;
			float h = 0f;
			if (delta > 0f) {
				if (max == r)
					h = 60f * ((g - b) / delta);
				else if (max == g)
					h = 60f * ((b - r) / delta + 2f);
				else
					h = 60f * ((r - g) / delta + 4f);
				if (h < 0f)
					h += 360f;
			}
			return new HsvColor { H = h, S = max > 0f ? delta / max : 0f, V = max, A = color.A };
		}

		/// <summary>RGB の色を取得します。範囲の外の彩度、明度は範囲に収めます。</summary>
		public Color ToColor()
		{
			float s = Clamp(this.S), v = Clamp(this.V);
			float h = this.H % 360f;
			if (h < 0f)
				h += 360f;
			float c = v * s;
			float x = c * (1f - System.Math.Abs(h / 60f % 2f - 1f));
			float m = v - c;
			float r, g, b;
			switch ((int)(h / 60f)) {
				case 0: r = c; g = x; b = 0f; break;
				case 1: r = x; g = c; b = 0f; break;
				case 2: r = 0f; g = c; b = x; break;
				case 3: r = 0f; g = x; b = c; break;
				case 4: r = x; g = 0f; b = c; break;
				default: r = c; g = 0f; b = x; break;
			}
			return Color.FromArgb(this.A, ToByte(r + m), ToByte(g + m), ToByte(b + m));
		}

		private static float Clamp(float value)
		{
			return value < 0f ? 0f : value > 1f ? 1f : value;
		}

		private static byte ToByte(float value)
		{
			return (byte)System.Math.Round(Clamp(value) * 255f);
		}
	}
}
