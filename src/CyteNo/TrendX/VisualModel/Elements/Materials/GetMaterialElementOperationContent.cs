namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System.Collections.Generic;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// <see cref="GetMaterialElementOperation"/> が集めた同じ種類のマテリアルの設定です。
	/// 設定ごとに、値が一つにそろうか、ばらばらかを持ちます。種類ごとの派生クラスが、その種類の設定を集めます。
	/// </summary>
	public abstract class GetMaterialElementOperationContent
	{
		private static readonly IEqualityComparer<MaterialFeel> FeelComparer = new ObviousMaterialFeelEqualityComparer();

		private readonly GetMaterialElementOperation operation;
		private readonly UniformValue<bool> frameIsVisible = new UniformValue<bool>();
		private readonly UniformValue<bool> hasFeel = new UniformValue<bool>();
		private readonly UniformValue<MaterialFeel> feel = new UniformValue<MaterialFeel>(FeelComparer);

		/// <summary>設定を集める操作を指定して初期化します。</summary>
		protected GetMaterialElementOperationContent(GetMaterialElementOperation operation)
		{
			this.operation = operation;
		}

		/// <summary>設定を集める操作を取得します。</summary>
		public GetMaterialElementOperation Operation
		{
			get { return this.operation; }
		}

		/// <summary>面の枠を描くかどうかを取得します。</summary>
		public UniformValue<bool> FrameIsVisible
		{
			get { return this.frameIsVisible; }
		}

		/// <summary>質感を持つかどうかを取得します。</summary>
		public UniformValue<bool> HasFeel
		{
			get { return this.hasFeel; }
		}

		/// <summary>質感を取得します。同じ値の質感は一つにそろいます。</summary>
		public UniformValue<MaterialFeel> Feel
		{
			get { return this.feel; }
		}

		/// <summary>マテリアルの設定を加えます。操作が、同じ種類のマテリアルごとに呼びます。</summary>
		internal void Add(Material material)
		{
			this.frameIsVisible.Add(material.FrameIsVisible);
			this.hasFeel.Add(material.Feel != null);
			this.feel.Add(material.Feel);
			this.AddMaterial(material);
		}

		/// <summary>派生クラスで、種類ごとの設定を加えます。</summary>
		protected abstract void AddMaterial(Material material);
	}
}
