namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 要素の資源を解放する描画先を表します。描画先の型の資源だけを解放するときに渡し、
	/// null はすべての描画先の資源を表します。
	/// </summary>
	public sealed class ResourceDisposeContext
	{
		private readonly Type renderTargetType;

		/// <summary>指定した型の描画先の資源を解放する文脈を初期化します。</summary>
		public ResourceDisposeContext(Type renderTargetType)
		{
			if (renderTargetType == null)
				throw new ArgumentNullException("renderTargetType");
			this.renderTargetType = renderTargetType;
		}

		/// <summary>資源を解放する描画先の型を取得します。</summary>
		public Type RenderTargetType
		{
			get { return this.renderTargetType; }
		}

		/// <summary>
		/// 文脈が指定した型の描画先の資源を解放するかどうかを返します。null の文脈はすべてに合います。
		/// </summary>
		public static bool Matches(ResourceDisposeContext context, Type renderTargetType)
		{
			return context == null || renderTargetType.IsAssignableFrom(context.renderTargetType);
		}

		/// <summary>文脈がすべての描画先の資源を解放するもの (null) かどうかを返します。</summary>
		public static bool MatchesAll(ResourceDisposeContext context)
		{
			return context == null;
		}
	}
}
