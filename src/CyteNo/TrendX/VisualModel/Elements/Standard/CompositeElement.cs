using System;

namespace CyteNo.TrendX.VisualModel.Elements.Standard {
	/// <summary>
	/// 自分に属する要素を全部（纏めずに）さらけ出すエレメントです。
	/// </summary>
	public class CompositeElement : Element {
		/// <summary>
		/// 派生先のクラスから呼び出します。
		/// </summary>
		/// <param name="factory">このエレメントを構築した要素ファクトリです。</param>
		/// <param name="states">エレメントに初期設定する状態です。</param>
		/// <param name="header">このエレメントの要素状態ヘッダ情報です。</param>
		protected CompositeElement(ElementFactory factory, ElementStates states, ElementHeader header)
			: base(factory, states, header) {
		}

		/// <summary>
		/// 派生先のクラスから呼び出します。
		/// </summary>
		/// <param name="factory">このエレメントを構築した要素ファクトリです。</param>
		protected CompositeElement(ElementFactory factory)
			: base(factory) {
		}

		/// <summary>
		/// 共有ファクトリから入手したこのエレメントの型を派生先でインスタンスを構築して初期化します。
		/// </summary>
		public CompositeElement()
			: this(CompositeElementFactory.Instance) {
		}

		/// <summary>
		/// このエレメントをコピーした新しいエレメントを構築します。
		/// </summary>
		/// <returns>ファクトリを使って初期化された新しいエレメントが返却されます。</returns>
		protected override Element CloneCore() {
			// The copy is built from this element's factory, states and header.
			return new CompositeElement(Factory, States, Header);
		}

		/// <summary>
		/// 要素を分解する要素操作に対してこのエレメントの要素分解作業を行います。
		/// </summary>
		/// <param name="operation">要素を分解する要素操作です。</param>
		/// <param name="modifier">要素に適用する要素属性の修正です。操作の間だけ有効です。</param>
		/// <returns>継続するには true を返却、継続しないには false を返却します。</returns>
		protected bool OperateCore(
			DisassembleElementOperation operation,
			OperationElementModifier modifier)
		{
			// With ClonesStandardElement set, a copy is added so later changes to the result leave
			// this element untouched; otherwise this instance itself is added.
			Element element = (operation.ClonesStandardElement) ? Clone() : this;

			operation.AddElement(element);

			// The element is never split further and disassembly always continues; the modifier is
			// not applied.
			return true;
		}

		/// <summary>
		/// 要素を分解する要素操作に対してこのエレメントの要素分解作業を行います。
		/// 古いコードをビルドするためにビルド結果に残っています。
		/// なるべく早くなくす予定ですので利用しないでください。
		/// </summary>
		/// <param name="operation">要素を分解する要素操作です。</param>
		/// <param name="modifier">要素に適用する要素属性の修正です。操作の間だけ有効です。</param>
		/// <returns>継続するには true を返却、継続しないには false を返却します。</returns>
		[Obsolete(nameof(OperateCore) + "(" + nameof(DisassembleElementOperation) + "," + nameof(OperationElementModifier)+" )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(
			DisassembleElementOperation operation,
			OperationElementModifier modifier) {
			return OperateCore(operation, modifier);
		}

		/// <summary>
		/// このエレメントに要素操作を実行するように要求します。
		/// </summary>
		/// <param name="operation">要素に実行させる要素操作です。</param>
		/// <param name="modifier">要素に適用する要素属性の修正です。操作の間だけ有効です。</param>
		/// <returns>継続するには true を返却、継続しないには false を返却します。</returns>
		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier) {
			// Overloads are chosen by the static type, so a disassembly operation arriving as
			// ElementOperation would reach the base handling unless it is tested for here.
			DisassembleElementOperation decomposer = operation as DisassembleElementOperation;

			if (decomposer != null)
				return OperateCore(decomposer, modifier);

			return base.OperateCore(operation, modifier);
		}
	}
}
