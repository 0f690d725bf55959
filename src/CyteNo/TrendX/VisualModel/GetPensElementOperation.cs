namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// 要素のペン (太さ、線種、色の番号) を集める操作です。番号は渡された集まり (ない場合は集めません) に加え、
	/// それぞれの値がすべての要素で等しいかを <see cref="Thickness"/>、<see cref="DashStyle"/>、
	/// <see cref="Color"/> に表します。
	/// </summary>
	public class GetPensElementOperation : ElementOperation
	{
		private readonly ICollection<uint> thicknesses;
		private readonly ICollection<uint> dashStyles;
		private readonly ICollection<uint> colors;
		private readonly bool abortsIfPlural;
		private readonly UniformValue<uint> thickness = new UniformValue<uint>();
		private readonly UniformValue<uint> dashStyle = new UniformValue<uint>();
		private readonly UniformValue<uint> color = new UniformValue<uint>();

		/// <summary>番号を加える集まりを指定して操作を初期化します。</summary>
		/// <param name="thicknesses">太さの番号を加える集まり。ない場合は null。</param>
		/// <param name="dashStyles">線種の番号を加える集まり。ない場合は null。</param>
		/// <param name="colors">色の番号を加える集まり。ない場合は null。</param>
		/// <param name="abortsIfPlural">三つの値がどれも異なるものを持った時点で走査を止めるとき true。</param>
		public GetPensElementOperation(ICollection<uint> thicknesses, ICollection<uint> dashStyles, ICollection<uint> colors, bool abortsIfPlural)
			: base(false, false, false)
		{
			this.thicknesses = thicknesses;
			this.dashStyles = dashStyles;
			this.colors = colors;
			this.abortsIfPlural = abortsIfPlural;
		}

		/// <summary>集めた太さの番号を取得します。</summary>
		public UniformValue<uint> Thickness
		{
			get { return this.thickness; }
		}

		/// <summary>集めた線種の番号を取得します。</summary>
		public UniformValue<uint> DashStyle
		{
			get { return this.dashStyle; }
		}

		/// <summary>集めた色の番号を取得します。</summary>
		public UniformValue<uint> Color
		{
			get { return this.color; }
		}

		/// <summary>ペンの値を加えます。null の値は加えません。</summary>
		public void Add(uint? thickness, uint? dashStyle, uint? color)
		{
			if (thickness.HasValue)
				this.AddThickness(thickness.Value);
			if (dashStyle.HasValue)
				this.AddDashStyle(dashStyle.Value);
			if (color.HasValue)
				this.AddColor(color.Value);
		}

		/// <summary>太さの番号を加えます。</summary>
		public void AddThickness(uint thickness)
		{
			this.thickness.Add(thickness);
			Add(this.thicknesses, thickness);
			this.CheckAborts();
		}

		/// <summary>線種の番号を加えます。</summary>
		public void AddDashStyle(uint dashStyle)
		{
			this.dashStyle.Add(dashStyle);
			Add(this.dashStyles, dashStyle);
			this.CheckAborts();
		}

		/// <summary>色の番号を加えます。</summary>
		public void AddColor(uint color)
		{
			this.color.Add(color);
			Add(this.colors, color);
			this.CheckAborts();
		}

		private static void Add(ICollection<uint> collection, uint value)
		{
			if (collection != null && !collection.Contains(value))
				collection.Add(value);
		}

		private void CheckAborts()
		{
			if (this.abortsIfPlural && this.thickness.IsPlural && this.dashStyle.IsPlural && this.color.IsPlural)
				this.Aborts = true;
		}

		protected override void Reset()
		{
			base.Reset();
			this.thickness.Reset();
			this.dashStyle.Reset();
			this.color.Reset();
		}
	}
}
