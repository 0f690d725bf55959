namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;

	/// <summary>
	/// 要素が表示するモデルの画像の番号を集める操作です。画像を番号で表示する要素が <see cref="Keys"/> に加えます。
	/// </summary>
	public class GetImageKeysElementOperation : ElementOperation
	{
		private readonly ISet<uint> keys;

		/// <summary>番号を加える集まりを指定して操作を初期化します。</summary>
		public GetImageKeysElementOperation(ISet<uint> keys)
			: base(false, false, false)
		{
			if (keys == null)
				throw new System.ArgumentNullException("keys");
			this.keys = keys;
		}

		/// <summary>集めた画像の番号を取得します。</summary>
		public ISet<uint> Keys
		{
			get { return this.keys; }
		}
	}
}
