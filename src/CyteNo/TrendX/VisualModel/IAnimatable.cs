using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// アニメーションを持つもの（要素やカメラ）を表します。
	/// </summary>
	public interface IAnimatable
	{
		/// <summary>持っているアニメーションの説明を加えます。</summary>
		/// <param name="descriptions">説明を加える一覧。</param>
		void GetDescriptions(List<AnimationDescription> descriptions);

		/// <summary>すべてのアニメーションを通して占める範囲を取得します。</summary>
		/// <param name="modifier">要素の操作修飾子。</param>
		/// <param name="isExact">正確な範囲を求める場合は <see langword="true"/>。</param>
		Rect3D GetWholeBounds(OperationElementModifier modifier, bool isExact);

		/// <summary>指定されたアニメーションの間に占める範囲を取得します。</summary>
		/// <param name="id">アニメーションの識別子。</param>
		/// <param name="modifier">要素の操作修飾子。</param>
		/// <param name="isExact">正確な範囲を求める場合は <see langword="true"/>。</param>
		Rect3D GetAnimationBounds(string id, OperationElementModifier modifier, bool isExact);

		/// <summary>指定されたアニメーションを指定された時刻の状態にします。</summary>
		/// <param name="id">アニメーションの識別子。</param>
		/// <param name="time">時刻（秒）。</param>
		void Update(string id, double time);

		/// <summary>アニメーションを始める前の状態を保存します。</summary>
		void Backup();

		/// <summary>保存した状態に戻します。</summary>
		void Restore();

		/// <summary>現在のアニメーションの状態を確定します。</summary>
		void Apply();
	}
}
