using System;

namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// <see cref="Tree{T}"/>に格納できる項目を表します。
	/// </summary>
	/// <remarks>
	/// 複写される時には<see cref="ICloneable.Clone"/>で複製されます。
	/// </remarks>
	public interface ITreeItem : ICloneable {
		/// <summary>
		/// 項目が保持しているリソースを破棄します。
		/// </summary>
		/// <param name="completely"><c>true</c>の場合、項目が二度と使われないものとして完全に破棄します。</param>
		void DisposeResource( bool completely );
	}
}
