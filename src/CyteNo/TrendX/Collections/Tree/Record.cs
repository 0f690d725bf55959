namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// <see cref="TreeUndoEngine{T}"/>が記録の木に格納する項目です。
	/// </summary>
	internal abstract class Record : ITreeItem {
		public object Clone( ) {
			return this.MemberwiseClone( );
		}

		/// <summary>
		/// 記録は参照だけを保持するので、破棄するリソースはありません。
		/// </summary>
		public void DisposeResource( bool completely ) {
		}
	}
}
