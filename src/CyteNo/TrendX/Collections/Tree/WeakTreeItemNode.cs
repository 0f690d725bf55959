/*
 * Holds a TreeItemNode through a weak reference, so that holding it here does not keep the node
 * alive. Equality and hashing always work on the node currently reachable, compared by reference.
 * A target that was never set or has been collected reads as null, and such an instance equals
 * null.
 */
using System;

namespace CyteNo.TrendX.Collections.Tree {
	/// <summary>
	/// 弱参照する<see cref="TreeItemNode{T}"/>を表します。
	/// </summary>
	public sealed class WeakTreeItemNode<T> : IEquatable<WeakTreeItemNode<T>> where T : class, ITreeItem {
		/// <summary>
		/// Stays null until a non-null Target is first assigned. After that it is reused, and its
		/// Target is overwritten, including with null.
		/// </summary>
		WeakReference _weakReference;

		/// <summary>
		/// <see cref="WeakTreeItemNode{T}"/>の新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="target"><see cref="Target"/>の初期値</param>
		public WeakTreeItemNode(TreeItemNode<T> target) {
			this.Target = target;
		}

		/// <summary>
		/// <see cref="WeakTreeItemNode{T}"/>の新しいインスタンスを初期化します。
		/// </summary>
		public WeakTreeItemNode() {
		}

		/// <summary>
		/// 弱参照している<see cref="TreeItemNode{T}"/>を強参照として取得または設定します。
		/// </summary>
		public TreeItemNode<T> Target {
			get {
				if (null == this._weakReference) return null;
				// Yields null once the node has been garbage-collected.
				return (TreeItemNode<T>)_weakReference.Target;
			}
			set {
				if (null == this._weakReference) {
					if (null != value) this._weakReference = new WeakReference(value);
				} else {
					this._weakReference.Target = value;
				}
			}
		}

		/// <summary>
		/// 指定したオブジェクトが現在のオブジェクトと等しいかどうかを判断します。
		/// </summary>
		public override bool Equals(object obj) {
			// A null argument matches when the target is empty or collected.
			if (null == obj) return this.Target == null;
			TreeItemNode<T> target = obj as TreeItemNode<T>;
			if (null != target) return this.Equals(target);
			WeakTreeItemNode<T> weakTarget = obj as WeakTreeItemNode<T>;
			if (null != weakTarget) return this.Equals(weakTarget);
			return false;
		}

		/// <summary>
		/// 既定のハッシュ関数として機能します。
		/// </summary>
		public override int GetHashCode() {
			var target = this.Target;
			// The hash follows the live target, so it drops to 0 once the node is collected.
			if (null == target) return 0;
			return target.GetHashCode();
		}
		#region Implementation of IEquatable<WeakTreeItemNode<T>>

		/// <summary>
		/// 指定した<see cref="TreeItemNode{T}"/>が現在の<see cref="TreeItemNode{T}"/>と等しいかどうかを判断します。
		/// </summary>
		public bool Equals(TreeItemNode<T> other) {
			return object.ReferenceEquals(Target, other);
		}

		/// <summary>
		/// 指定した<see cref="WeakTreeItemNode{T}"/>が現在の<see cref="WeakTreeItemNode{T}"/>と等しいかどうかを判断します。
		/// </summary>
		public bool Equals(WeakTreeItemNode<T> other) {
			if (null == other) return Target == null;
			return object.ReferenceEquals(Target, other.Target);
		}
		#endregion
	}
}
