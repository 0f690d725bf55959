using System;
using System.Collections.Generic;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 挿入する要素の素材の設定を表します。素材の型ごとに最後に使った素材を覚えています。
	/// </summary>
	public sealed class MaterialCommandParameter : CommandParameter
	{
		private readonly Dictionary<Type, Material> materials2D = new Dictionary<Type, Material>();
		private readonly Dictionary<Type, Material> materials3D = new Dictionary<Type, Material>();
		private Type materialType2D;
		private Type materialType3D;

		/// <summary>コマンドマネージャを指定して、新しい設定を初期化します。</summary>
		public MaterialCommandParameter(CommandManager manager)
			: base(manager)
		{
		}

		/// <summary>新しい設定を初期化します。</summary>
		public MaterialCommandParameter()
			: this(null)
		{
		}

		/// <summary>2D の要素に使う素材の型を取得します。素材を使わない場合は <see langword="null"/>。</summary>
		public Type MaterialType2D
		{
			get { return this.materialType2D; }
		}

		/// <summary>3D の要素に使う素材の型を取得します。素材を使わない場合は <see langword="null"/>。</summary>
		public Type MaterialType3D
		{
			get { return this.materialType3D; }
		}

		static Material Get(Dictionary<Type, Material> materials, Type type)
		{
			if (type == null)
				return null;

			Material material;
			if (!materials.TryGetValue(type, out material))
			{
				material = (Material)Activator.CreateInstance(type);
				materials.Add(type, material);
			}
			return material.Clone();
		}

		/// <summary>2D の要素に使う、指定された型の素材（最後に使ったもの、なければ新しいもの）の複製を取得します。</summary>
		/// <param name="type">素材の型。</param>
		public Material GetMaterial2D(Type type)
		{
			return Get(this.materials2D, type);
		}

		/// <summary>3D の要素に使う、指定された型の素材（最後に使ったもの、なければ新しいもの）の複製を取得します。</summary>
		/// <param name="type">素材の型。</param>
		public Material GetMaterial3D(Type type)
		{
			return Get(this.materials3D, type);
		}

		/// <summary>2D の要素に使う素材（<see cref="MaterialType2D"/> の最後に使ったもの）の複製を取得します。素材を使わない場合は <see langword="null"/>。</summary>
		public Material GetMaterial2D()
		{
			return this.GetMaterial2D(this.materialType2D);
		}

		/// <summary>3D の要素に使う素材（<see cref="MaterialType3D"/> の最後に使ったもの）の複製を取得します。素材を使わない場合は <see langword="null"/>。</summary>
		public Material GetMaterial3D()
		{
			return this.GetMaterial3D(this.materialType3D);
		}

		/// <summary>2D の要素に使う素材を設定します。<see langword="null"/> なら素材を使いません。</summary>
		/// <param name="material">素材。</param>
		public void SetMaterial2D(Material material)
		{
			this.materialType2D = material != null ? material.GetType() : null;
			if (material != null)
				this.materials2D[this.materialType2D] = material.Clone();
			this.RaiseChanged(nameof(MaterialType2D));
		}

		/// <summary>3D の要素に使う素材を設定します。<see langword="null"/> なら素材を使いません。</summary>
		/// <param name="material">素材。</param>
		public void SetMaterial3D(Material material)
		{
			this.materialType3D = material != null ? material.GetType() : null;
			if (material != null)
				this.materials3D[this.materialType3D] = material.Clone();
			this.RaiseChanged(nameof(MaterialType3D));
		}

		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("2D: {0}", this.materialType2D);
			documentator.AddParagraph("3D: {0}", this.materialType3D);
		}
	}
}
