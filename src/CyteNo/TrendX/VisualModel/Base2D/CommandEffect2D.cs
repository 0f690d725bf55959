/*
 * Gives 2D command effects shortcuts to the command's 2D tool, its 2D support object and the
 * model's 2D extension, and implements element insertion and cursor drawing on top of them.
 * Insertion builds a new iterator over the main element block, lets the support's insert parameter
 * seek the insertion point for the current input section, then hands off to the base overload that
 * inserts as a sibling. Cursor drawing turns each geometry into an element with CreateElement and
 * passes the elements to the manager with the insert parameter's optional figure matrix.
 * CheckElementBounds reports failure through the command state and manager rather than by
 * throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Data;
using CyteNo.TrendX.Data.UndoManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;

using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>コマンド効果のベースを提供します。</summary>
	public abstract class CommandEffect2D : CommandEffect
	{
		/// <summary>実行先がデフォルト出力ビューの場合、すべてのパーツの入力受付を行います。</summary>
		private Boolean _supportsView3DInput;

		/// <summary>実行先がデフォルト出力ビューの場合、実行するセクション識別子を取得または設定します。</summary>
		private UInt32? _view3DInputSectionKey;


		/// <summary>図形への処理の実行を支示す値を取得または設定します。</summary>
		private Boolean _supportsFigureDependent;

		/// <summary>図形から独立した処理の実行を支示す値を取得または設定します。</summary>
		private Boolean _supportsFigureIndependent;



		protected CommandEffect2D()
		{
		}


		/// <summary>ツールを取得します。</summary>
		protected Command2DTool Command2DTool
		{
			// The command is cast to ICommand2D, so reading this on an effect whose command does
			// not implement that interface throws InvalidCastException.
			get { return ((ICommand2D)base.Command).Tool; }
		}

		/// <summary>コマンドの補助装置を取得します。</summary>
		protected CommandSupport2D Support2D
		{
			get { return base.GetSupport<CommandSupport2D>(); }
		}

		/// <summary>2次元モデルを取得します。</summary>
		protected ModelExtension2D ModelExtension2D
		{
			get { return base.Model.GetExtension<ModelExtension2D>(); }
		}


		/// <summary>入力サポートを切り替える値を取得または設定します。</summary>
		protected internal Boolean SupportsView3DInput
		{
			get { return this._supportsView3DInput; }
			set { this._supportsView3DInput = value; }
		}

		/// <summary>入力サポートセクションキーを取得または設定します。</summary>
		protected internal UInt32? View3DInputSectionKey
		{
			get { return this._view3DInputSectionKey; }
			set { this._view3DInputSectionKey = value; }
		}


		/// <summary>図形への処理の実行を支示す値を取得または設定します。</summary>
		protected internal Boolean SupportsFigureDependent
		{
			get { return this._supportsFigureDependent; }
			set { this._supportsFigureDependent = value; }
		}

		/// <summary>図形から独立した処理の実行を支示す値を取得または設定します。</summary>
		protected internal Boolean SupportsFigureIndependent
		{
			get { return this._supportsFigureIndependent; }
			set { this._supportsFigureIndependent = value; }
		}




		/// <summary>2Dパーツの範囲の整合性を確認します。</summary>
		/// <param name="bounds">範囲を指定します。</param>
		protected Boolean CheckElementBounds(Rect2D bounds)
		{
			// The bounds are tested against the effective area of the state's current input
			// section, not of the whole model.
			if (base.Model.BoundsAreInEffectiveArea(
				base.State.InputSection, bounds))
			{
				return true;
			}
			else
			{
				// The result and the standard error message are both set before returning false,
				// so a caller only needs to stop and return.
				base.State.Result = CommandResult.InvalidParameter;
				base.Manager.StandardErrorMessage = StandardCommandErrorMessage.InvalidPartBounds;
				return false;
			}
		}


		/// <summary>要素を挿入します。</summary>
		/// <param name="geometry">形状を指定します。</param>
		public override void InsertElement(Object geometry)
		{
			CommandSupport2D support = base.GetSupport<CommandSupport2D>();

			Insert2DCommandParameter param = support.InsertParameter;
			ElementIterator iterator = new ElementIterator(base.Model.ElementBlocks.Main);
			// Whether the tool actually supports figures decides how SeekPosition picks the
			// position, so the same input section can yield different insertion points per tool.
			Boolean supportfigure = this.Command2DTool.ActuallySupportsFigure;

			// The iterator must be positioned before the insert call, because the new element goes
			// in as a sibling at wherever the iterator points.
			param.SeekPosition(iterator, base.State.InputSection, supportfigure);
			this.InsertElement(geometry, iterator, ElementRelationship.Sibling);
		}

		/// <summary>
		/// Does the same as InsertElement but inserts all geometries at the single position sought
		/// once.
		/// </summary>
		public override void InsertElements(IEnumerable geometries)
		{
			CommandSupport2D support = base.GetSupport<CommandSupport2D>();

			Insert2DCommandParameter param = support.InsertParameter;
			ElementIterator iterator = new ElementIterator(base.Model.ElementBlocks.Main);
			Boolean supportfigure = this.Command2DTool.ActuallySupportsFigure;

			param.SeekPosition(iterator, base.State.InputSection, supportfigure);
			this.InsertElements(geometries, iterator, ElementRelationship.Sibling);
		}


		/// <summary>範囲を表示します。この操作は破壊的です。</summary>
		/// <param name="geometry">表示する形状を指定します。</param>
		public virtual void DrawCursor(Object geometry)
		{
			CommandSupport2D support = base.GetSupport<CommandSupport2D>();

			Insert2DCommandParameter iparam = support.InsertParameter;

			// The figure matrix may be null and is passed to the manager unchanged.
			MatrixPair2D? fpair = iparam.GetFigureMatrix();
			Element elm = this.CreateElement(geometry);

			// A geometry that CreateElement cannot turn into an element aborts with
			// InvalidOperationException instead of drawing nothing.
			if (elm == null)
			{
				throw new InvalidOperationException();
			}

			base.Manager.DrawCursor(elm, fpair);
		}

		/// <summary>範囲を表示します。この操作は破壊的です。</summary>
		/// <param name="geometries">表示する形状を指定します。</param>
		public virtual void DrawCursors(IEnumerable geometries)
		{
			CommandSupport2D support = base.GetSupport<CommandSupport2D>();

			Insert2DCommandParameter iparam = support.InsertParameter;

			MatrixPair2D? fpair = iparam.GetFigureMatrix();

			// The non-generic sequence is cast to Object so each geometry goes through
			// CreateElement.
			IEnumerable<Element> elms = geometries.Cast<Object>().Select(geom => this.CreateElement(geom));
			// One null element is enough to throw before the manager is asked to draw any cursor.
			if (elms.Any(elm => elm == null))
			{
				throw new InvalidOperationException();
			}

			base.Manager.DrawCursors(elms, fpair);
		}




	}
}
