/*
 * Dot2DElement holds one 2D point with a pen color and a marker type, and it answers the
 * operations that the element pipeline sends it. Draw checks which of four device contexts it was
 * given and forwards to the matching private OperateCore. Each of those builds a thin solid pen,
 * places the point and its marker radius in section space through TryConvertPoint and Radius, and
 * adds a marker fragment to the context. The public OperateCore(ElementOperation) tests the
 * operation's type against a fixed list and forwards it to a typed overload that reads or changes
 * PenColor, MarkerType or Point; any other operation goes to the base class. SaveCore and LoadCore
 * store the three fields as XML attributes, and LoadCore resets the defaults that SaveCore leaves
 * out. The obsolete Operate methods at the end only forward to the matching OperateCore.
 */
using System;
using System.ComponentModel;
using System.Xml;

using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 点を表します。
	/// </summary>
	public class Dot2DElement : Element
	{
		/// <summary>
		/// 点のペンの色。
		/// </summary>
		public uint PenColor;

		/// <summary>
		/// 点の座標値。
		/// </summary>
		public Vector2 Point;

		/// <summary>
		/// 点のマーカー タイプ。
		/// </summary>
		public MarkerType MarkerType = MarkerType.Dot;

		/// <summary>
		/// 指定した引数で初期化します。
		/// </summary>
		/// <param name="factory">エレメント生成者。</param>
		/// <param name="states">エレメントの状態。</param>
		/// <param name="header">ヘッダー情報。</param>
		/// <param name="penColor">点のペンの色。</param>
		/// <param name="markerType">点のマーカー タイプ。</param>
		/// <param name="point">点の座標値。</param>
		protected
		Dot2DElement( ElementFactory factory, ElementStates states, ElementHeader header, uint penColor, MarkerType markerType, Vector2 point )
		:
		base( factory, states, header )
		{
			// The base constructor has already stored the factory, states and header, so this body
			// only assigns the three fields. CloneCore relies on this constructor to carry every
			// field into the copy.
			this.PenColor = penColor;
			this.MarkerType = markerType;
			this.Point = point;
		}

		/// <summary>
		/// 指定した引数で初期化します。
		/// </summary>
		/// <param name="factory">エレメント生成者。</param>
		protected
		Dot2DElement( ElementFactory factory )
		:
		base( factory )
		{}

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		public
		Dot2DElement()
		:
		this( Dot2DElementFactory.Instance )
		{}

		/// <summary>
		/// Returns the marker radius in section units: a base size, chosen by marker type,
		/// multiplied by the view's media-to-section scaling. A result of 0.0 is how callers learn
		/// that no 2D view is available.
		/// </summary>
		private
		double Radius( View view )
		{
			var _view = view as View2D;

			// Any view that is not a View2D, null included, has no scaling to apply, so the result
			// is 0.0. TryConvertPoint then skips drawing, and GetBounds passes 0.0 on to
			// MarkerUtility.GetRoughBounds.
			if ( _view == null )
			{
				return 0.0;
			}

			double result;

			// A plain dot is drawn smaller than the other marker types; every non-Dot marker
			// shares the 2.0 base.
			if ( this.MarkerType == MarkerType.Dot )
			{
				result = 0.5;
			}
			else
			{
				result = 2.0;
			}

			// Example: with MediaToSectionScaling = 4, a Dot gets 0.5 × 4 = 2.0 and any other
			// marker gets 2.0 × 4 = 8.0 section units.
			result *= _view.MediaToSectionScaling;

			return result;
		}

		/// <summary>
		/// Gives the point and radius that all four drawing backends share. It returns false when
		/// the radius is 0.0, which means the view is not 2D, and in that case the caller adds no
		/// fragment.
		/// </summary>
		private
		bool TryConvertPoint( ElementDrawContext2D context, OperationElementModifier modifier, out Vector2 point, out double radius )
		{
			var view = context.View;

			point = this.Point;
			radius = this.Radius( view );

			// This tests for exactly 0.0, the value Radius returns for a non-2D view. A scaling
			// that produces some other small radius still draws.
			if ( radius == 0.0 )
			{
				return false;
			}

			// The matrix maps element coordinates to section coordinates through the modifier
			// chain. When it is null, the stored point is used as it is.
			var matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );

			if ( matrix != null )
			{
				point.TransformPoint( matrix.Value );
			}

			return true;
		}

		/// <summary>
		/// Direct3D 11 backend. It runs only when Draw has matched an
		/// ElementDrawContextDirect3D112D. The pen comes from the element's States and PenColor, so
		/// any state the context applies through States affects the pen.
		/// </summary>
		private
		void OperateCore( ElementDrawContextDirect3D112D context, OperationElementModifier modifier )
		{
			var pen = context.CreateThinSolidPen( this.States, this.PenColor );

			// The context may return no pen for these states and color. In that case the dot is
			// not drawn at all, and TryConvertPoint is not called.
			if ( pen == null )
			{
				return;
			}

			Vector2 point;
			double radius;

			if ( !this.TryConvertPoint( context, modifier, out point, out radius ) )
			{
				return;
			}

			// The fragment gets the pen, the marker type, the section-space point and the radius,
			// followed by a trailing 0.0. The other three backends build their fragments from the
			// same arguments.
			var fragment = new MarkerElementDrawFragmentDirect3D112D(
				pen,
				this.MarkerType,
				point,
				radius,
				0.0
			);

			context.AddFragment( fragment );
		}

		/// <summary>
		/// GDI backend. Its steps are the same as the Direct3D 11 overload; only the context type
		/// and the fragment class differ.
		/// </summary>
		private
		void OperateCore( ElementDrawContextGdi2D context, OperationElementModifier modifier )
		{
			var pen = context.CreateThinSolidPen( this.States, this.PenColor );

			if ( pen == null )
			{
				return;
			}

			Vector2 point;
			double radius;

			if ( !this.TryConvertPoint( context, modifier, out point, out radius ) )
			{
				return;
			}

			var fragment = new MarkerElementDrawFragmentGdi2D(
				pen,
				this.MarkerType,
				point,
				radius,
				0.0
			);

			context.AddFragment( fragment );
		}

		/// <summary>
		/// WPF backend. Its steps are the same as the other backends: get a pen, convert the point,
		/// then add a MarkerElementDrawFragmentWpf2D.
		/// </summary>
		private
		void OperateCore( ElementDrawContextWpf2D context, OperationElementModifier modifier )
		{
			var pen = context.CreateThinSolidPen( this.States, this.PenColor );

			if ( pen == null )
			{
				return;
			}

			Vector2 point;
			double radius;

			if ( !this.TryConvertPoint( context, modifier, out point, out radius ) )
			{
				return;
			}

			var fragment = new MarkerElementDrawFragmentWpf2D(
				pen,
				this.MarkerType,
				point,
				radius,
				0.0
			);

			context.AddFragment( fragment );
		}

		/// <summary>
		/// Direct2D backend. Its steps are the same as the other backends. Draw checks for this
		/// context second, right after Direct3D 11.
		/// </summary>
		private
		void OperateCore( ElementDrawContextDirect2D1 context, OperationElementModifier modifier )
		{
			var pen = context.CreateThinSolidPen( this.States, this.PenColor );

			if ( pen == null )
			{
				return;
			}

			Vector2 point;
			double radius;

			if ( !this.TryConvertPoint( context, modifier, out point, out radius ) )
			{
				return;
			}

			var fragment = new MarkerElementDrawFragmentDirect2D1(
				pen,
				this.MarkerType,
				point,
				radius,
				0.0
			);

			context.AddFragment( fragment );
		}

		/// <summary>
		/// 要素の複製を作成します。
		/// </summary>
		/// <returns>複製によって作成された要素。</returns>
		protected
		override
		Element
		CloneCore()
		{
			// The clone reuses the same factory, States and Header and copies the pen color,
			// marker type and point. It passes through the protected full constructor so that all
			// three fields match the source.
			return new Dot2DElement( base.Factory, this.States, this.Header, this.PenColor, this.MarkerType, this.Point );
		}

		/// <summary>
		/// 要素の内容を XML 要素に保存します。
		/// </summary>
		/// <param name="storer">ドキュメントの保存者。</param>
		/// <param name="element">保存先の XML 要素。</param>
		protected
		override
		void
		SaveCore( DocumentStorer storer, XmlElement element )
		{
			// The base data is written first, so the attributes below are added to the same
			// element after it.
			base.SaveCore( storer, element );

			// A pen color of 0 is left out. LoadCore resets PenColor to 0 before reading, so a
			// missing attribute loads back as the same value.
			if ( this.PenColor != 0u )
			{
				element.SetAttribute( "", this.PenColor.ToString() );
			}

			// The default Dot marker is left out for the same reason. Other markers are written by
			// enum name and read back by Enum.TryParse.
			if ( this.MarkerType != MarkerType.Dot )
			{
				element.SetAttribute( "", this.MarkerType.ToString() );
			}

			// The point is always written, even when it is zero, and its text must be in a form
			// that Vector2.TryParse in LoadCore accepts.
			element.SetAttribute( "", this.Point.ToString() );
		}

		/// <summary>
		/// XML 要素から要素の内容を読み込みます。
		/// </summary>
		/// <param name="loader">ドキュメントの読込者。</param>
		/// <param name="element">読込元の XML 要素。</param>
		protected
		override
		void
		LoadCore( DocumentLoader loader, XmlElement element )
		{
			// The base data is read first. The three fields are then set to the same defaults that
			// SaveCore leaves out, so values from an earlier load do not survive.
			base.LoadCore( loader, element );

			this.PenColor = 0u;
			this.MarkerType = MarkerType.Dot;
			this.Point = Vector2.Zero;

			// Names are compared by reference against atomized names from the loader. This works
			// only if attribute names come from the same atomized name table; a name that is equal
			// as a string but not atomized there would not match.
			var markerTypeName = loader.GetAtomizedName( "" );
			var penColorName = loader.GetAtomizedName( "" );
			var pointName = loader.GetAtomizedName( "" );

			// Attributes may come in any order. Unknown attributes are ignored, and if one name
			// occurs twice, the last value that parses wins.
			foreach ( XmlAttribute attribute in element.Attributes )
			{
				object name = attribute.Name;
				string value = attribute.Value;

				if ( object.ReferenceEquals( name, penColorName ) )
				{
					uint penColor;

					// A value that does not parse as an unsigned integer leaves the pen color at 0
					// instead of failing the whole load.
					if ( uint.TryParse( value, out penColor ) )
					{
						this.PenColor = penColor;
					}
				}
				else if ( object.ReferenceEquals( name, markerTypeName ) )
				{
					MarkerType markerType;

					// This Enum.TryParse overload is case-sensitive and accepts member names as
					// well as numeric strings. Unparseable text keeps the Dot default.
					if ( Enum.TryParse<MarkerType>( value, out markerType ) )
					{
						this.MarkerType = markerType;
					}
				}
				else if ( object.ReferenceEquals( name, pointName ) )
				{
					Vector2 point;

					// An unparseable point keeps Vector2.Zero, so a bad value puts the dot at the
					// origin instead of throwing.
					if ( Vector2.TryParse( value, out point ) )
					{
						this.Point = point;
					}
				}
			}
		}

		/// <summary>
		/// デバッグ用のドキュメントを出力します。
		/// </summary>
		/// <param name="documentator">ドキュメントの出力先。</param>
		public
		override
		void
		OutputDebugDocument( DebuggeeDocumentator documentator )
		{
			// The base output comes first, then one paragraph each for pen color, marker type and
			// point, in that order.
			base.OutputDebugDocument( documentator );

			documentator.AddParagraph( "", new object[] { this.PenColor } );
			documentator.AddParagraph( "", new object[] { this.MarkerType } );
			documentator.AddParagraph( "", new object[] { this.Point } );
		}

		/// <summary>
		/// 図形要素を描画します。
		/// </summary>
		/// <param name="context">描画コンテキスト。</param>
		/// <param name="modifier">コンテキストに適用するエレメント ツリーを構成する要素。</param>
		public
		override
		void
		Draw( ElementDrawContext context, OperationElementModifier modifier )
		{
			// The base Draw runs before any marker fragment is added, so whatever it does comes
			// before this element's own drawing.
			base.Draw( context, modifier );

			// The context types are tested in a fixed order: Direct3D 11, Direct2D, WPF, GDI. The
			// first match wins and returns at once, so a context that fits more than one of these
			// types is drawn only by the earliest check.
			var d3d11Context = context as ElementDrawContextDirect3D112D;

			if ( d3d11Context != null )
			{
				this.OperateCore( d3d11Context, modifier );
				return;
			}

			var d2d1Context = context as ElementDrawContextDirect2D1;

			if ( d2d1Context != null )
			{
				this.OperateCore( d2d1Context, modifier );
				return;
			}

			var wpfContext = context as ElementDrawContextWpf2D;

			if ( wpfContext != null )
			{
				this.OperateCore( wpfContext, modifier );

				return;
			}

			var gdiContext = context as ElementDrawContextGdi2D;

			// If the context matches none of the four types, nothing beyond the base Draw happens
			// for this element.
			if ( gdiContext != null )
			{
				this.OperateCore( gdiContext, modifier );
				return;
			}
		}

		/// <summary>
		/// 図形境界を取得する演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( GetBoundsElementOperation operation, OperationElementModifier modifier )
		{
			// Bounds are computed for the point after the operation's matrix for this modifier,
			// when there is one, so they are in the operation's target space and not in element
			// coordinates.
			var point = this.Point;
			var matrix = operation.GetMatrix2D( modifier );

			if ( matrix != null )
			{
				point.TransformPoint( matrix.Value );
			}

			// These two purposes are the ones where the marker's drawn size matters, so they get a
			// bounds box that includes the marker radius.
			const ElementBoundsPurpose concerningPurpose =
				ElementBoundsPurpose.Matrix |
				ElementBoundsPurpose.View;

			// The purpose sent with the zero-size box is the constant's bit set with the Matrix
			// and View bits cleared. This means those two purposes are never answered by a bare
			// point here.
			var purpose = ( ElementBoundsPurpose )( 0x1000FL & ~( long )concerningPurpose );
			// A Rect2D with zero size at the point. For purposes that ignore marker size, the dot
			// counts as a single location.
			var bounds = new Rect2D( point, Vector2.Zero );

			operation.SetBounds( bounds, purpose, true, false );

			// The marker's size is computed only when the caller asks for Matrix or View. If the
			// view is not 2D, Radius returns 0.0, and MarkerUtility.GetRoughBounds gets that zero
			// radius.
			if ( ( operation.RequiredPurpose & concerningPurpose ) != 0 )
			{
				var radius = this.Radius( operation.View );
				var roughBounds = MarkerUtility.GetRoughBounds( this.MarkerType, point, radius );

				operation.SetBounds( roughBounds, concerningPurpose, true, false );
			}

			return true;
		}

		/// <summary>
		/// 利用されているペンの色を取得します．
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( GetPensElementOperation operation, OperationElementModifier modifier )
		{
			// Reports this element's single pen color, 0 included, and lets the pipeline continue.
			operation.AddColor( this.PenColor );

			return true;
		}

		/// <summary>
		/// 利用されているペンの色を設定します．
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( SetPenElementOperation operation, OperationElementModifier modifier )
		{
			// PenColor is passed by reference, so the operation can read and replace the stored
			// color in place.
			operation.ApplyColor( ref this.PenColor );

			return true;
		}

		/// <summary>
		/// 利用されるマーカー形式を取得します．
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( GetMarkerTypeElementOperation operation, OperationElementModifier modifier )
		{
			// Forwards the current marker type to the shared implementer, whose return value
			// decides whether the pipeline continues.
			return GetMarkerTypeElementImplementer.Operate( operation, this.MarkerType );
		}

		/// <summary>
		/// 利用されるマーカー形式を設定します．
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( SetMarkerTypeElementOperation operation, OperationElementModifier modifier )
		{
			// MarkerType is passed by reference, so the shared implementer can overwrite it. Its
			// return value controls the pipeline.
			return SetMarkerTypeElementImplementer.Operate( operation, ref this.MarkerType );
		}

		/// <summary>
		/// 図形要素が含む2次元の描画プリミティブ要素を列挙する処理を行います．
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier )
		{
			// The enumeration gets the modifier and the point in element coordinates; any mapping
			// to another space is left to the operation.
			return operation.Act( modifier, this.Point );
		}

		/// <summary>
		/// 指定した点と与えられた引数を入力として当たり判定を行うための演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( HitTestElementOperation operation, OperationElementModifier modifier )
		{
			// Hit testing is delegated with the whole element, so the shared 2D implementer can
			// read Point, MarkerType and the other state it needs.
			return HitTest2DElementImplementer.Operate( operation, modifier, this );
		}

		/// <summary>
		/// 座標系を変更するための演算を実行します（2次元）．
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier )
		{
			var actualMatrix = operation.GetActualMatrix( modifier );

			if ( actualMatrix == null )
			{
				// Without a matrix the point is left unchanged and false is returned, which stops
				// the pipeline.
				return false;
			}

			var matrix = actualMatrix.Value;

			// The stored point is changed in place and stays in its new coordinate system
			// afterward.
			this.Point.TransformPoint( matrix );

			return true;
		}

		/// <summary>
		/// 平行移動する処理を行うのに必要な演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( TranslateElementOperation operation, OperationElementModifier modifier )
		{
			var translationVector = operation.GetTranslationVector2D( modifier );

			// Example: a translation vector of (3, -2) moves a point at (10, 10) to (13, 8).
			this.Point += translationVector;

			return true;
		}

		/// <summary>
		/// 拡大縮小する処理を行うのに必要な演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( ScaleElementOperation operation, OperationElementModifier modifier )
		{
			// The scaling matrix for this modifier is applied straight to the stored point, so the
			// center of the scale is whatever the operation builds into the matrix.
			var matrix = operation.GetScalingMatrix2D( modifier );

			this.Point.TransformPoint( matrix );

			return true;
		}

		/// <summary>
		/// 回転する処理を行うのに必要な演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( Transform2DElementOperation operation, OperationElementModifier modifier )
		{
			// Rotation and other general transforms go through the matrix given by the operation
			// for this modifier, and the point changes in place.
			var matrix = operation.GetActualMatrix( modifier );
			this.Point.TransformPoint( matrix );

			return true;
		}

		/// <summary>
		/// 編集可能な位置情報を取得します.
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( GetGeometriesElementOperation operation, OperationElementModifier modifier )
		{
			// Adds exactly one entry, the point in element coordinates.
			// SetGeometriesElementOperation reads back the same single entry.
			operation.Geometries.Add( this.Point );

			return true;
		}

		/// <summary>
		/// 編集された位置情報を適用します.
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( SetGeometriesElementOperation operation, OperationElementModifier modifier )
		{
			// The list is treated as a queue shared by the elements it passes through. This
			// element takes exactly one entry from the front, so the list must hold at least one,
			// and the next element starts at the entry after it.
			object geometry = operation.Geometries[ 0 ];

			operation.Geometries.RemoveAt( 0 );

			// An entry that is not a Vector2 is still removed from the list, but the point is left
			// unchanged and false stops the pipeline.
			if (geometry is Vector2)
			{
				this.Point = ( Vector2 ) geometry;
				return true;
			}
			return false;
		}

		/// <summary>
		/// 追跡点を取得します。
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( GetTrackersElementOperation operation, OperationElementModifier modifier )
		{
			// One translation tracker is added at the point in element coordinates, together with
			// the element-to-section matrix, which may be null, so the operation can place the
			// tracker in section space.
			var matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );

			const TrackerType type = TrackerType.Translation;
			var point = this.Point;

			operation.AddTracker( matrix, type, point, 0u );

			return true;
		}

		/// <summary>
		/// 追跡点の移動量に従って点の位置を移動します。
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( TrackElementOperation operation, OperationElementModifier modifier )
		{
			// The operation's vector is cast to Vector2, so it must hold a Vector2; any other type
			// makes the cast throw.
			var vector = ( Vector2 ) operation.Vector;

			var matrix = OperationElementModifier.GetSectionToElementMatrix2D( modifier );
			if ( matrix != null )
			{
				// The drag is measured in section space and turned into an element-space offset
				// with TransformVector. Example: with a section-to-element scale of 0.5, a drag of
				// (10, 4) moves the point by (5, 2).
				vector.TransformVector( matrix.Value );
			}

			this.Point += vector;

			return true;
		}

		/// <summary>
		/// 要素を分解する処理を行います。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( DisassembleElementOperation operation, OperationElementModifier modifier )
		{
			// Depending on ClonesStandardElement, the operation gets either a copy or this same
			// instance. In the second case, later changes to the added element also change this
			// one.
			var element = operation.ClonesStandardElement ? this.Clone() : this;

			operation.AddElement( element );

			return true;
		}

		/// <summary>
		/// 情報を取得する処理を行うのに必要な演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		bool
		OperateCore( GetInformationElementOperation operation, OperationElementModifier modifier )
		{
			// X and Y are formatted with the notation for the Elements purpose, so their look
			// follows that notation's settings and not the default numeric format.
			var notation = operation.GetNotation( NotationPurpose.Elements );

			var x = notation.ToString( Point.X );
			var y = notation.ToString( Point.Y );

			// Entries are added in a fixed order: a leading entry, layer, figure, pen color, then
			// X and Y.
			operation.AddInformation( "", "" );
			operation.AddLayerInformation( this.Header.Layer );
			operation.AddFigureInformation( modifier );
			operation.AddPenColorInformation( this.PenColor );
			operation.AddInformation( "", x );
			operation.AddInformation( "", y );

			return true;
		}

		/// <summary>
		/// 図形要素を動かす処理を行います。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		protected
		override
		bool OperateCore( ElementOperation operation, OperationElementModifier modifier )
		{
			// Each supported operation type is tested in turn, and the first match returns the
			// typed overload's result. A new operation type needs its own check here, placed
			// before the base fallback.
			var op0 = operation as GetBoundsElementOperation;

			if ( op0 != null )
			{
				return this.OperateCore( op0, modifier );
			}

			var op1a = operation as GetPensElementOperation;

			if ( op1a != null )
			{
				return this.OperateCore( op1a, modifier );
			}

			var op1b = operation as SetPenElementOperation;

			if ( op1b != null )
			{
				return this.OperateCore( op1b, modifier );
			}

			var op1c = operation as GetMarkerTypeElementOperation;

			if ( op1c != null )
			{
				return this.OperateCore( op1c, modifier );
			}

			var op1d = operation as SetMarkerTypeElementOperation;

			if ( op1d != null )
			{
				return this.OperateCore( op1d, modifier );
			}

			var op2 = operation as EnumeratePrimitives2DElementOperation;

			if ( op2 != null )
			{
				return this.OperateCore( op2, modifier );
			}

			var op3 = operation as HitTestElementOperation;

			if ( op3 != null )
			{
				return this.OperateCore( op3, modifier );
			}

			var op4 = operation as ChangeCoordinateSystem2DElementOperation;

			if ( op4 != null )
			{
				return this.OperateCore( op4, modifier );
			}

			var op5a = operation as TranslateElementOperation;

			if ( op5a != null )
			{
				return this.OperateCore( op5a, modifier );
			}

			var op5b = operation as ScaleElementOperation;

			if ( op5b != null )
			{
				return this.OperateCore( op5b, modifier );
			}

			var op5c = operation as Transform2DElementOperation;

			if ( op5c != null )
			{
				return this.OperateCore( op5c, modifier );
			}

			var op6a = operation as GetGeometriesElementOperation;

			if ( op6a != null )
			{
				return this.OperateCore( op6a, modifier );
			}

			var op6b = operation as SetGeometriesElementOperation;

			if ( op6b != null )
			{
				return this.OperateCore( op6b, modifier );
			}

			var op7a = operation as GetTrackersElementOperation;

			if ( op7a != null )
			{
				return this.OperateCore( op7a, modifier );
			}

			var op7b = operation as TrackElementOperation;

			if ( op7b != null )
			{
				return this.OperateCore( op7b, modifier );
			}

			var op8 = operation as DisassembleElementOperation;

			if ( op8 != null )
			{
				return this.OperateCore( op8, modifier );
			}

			var op9 = operation as GetInformationElementOperation;

			if ( op9 != null )
			{
				return this.OperateCore( op9, modifier );
			}

			// Operations this element does not handle, drawing-related ones included, go to the
			// base class, which decides the result.
			return base.OperateCore( operation, modifier );
		}

		#region  互換性のための旧メソッド

		/// <summary>
		/// 図形境界を取得する演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.Obsolete( "OperateCore(GetBoundsElementOperation,OperationElementModifier )" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		protected
		bool
		Operate( GetBoundsElementOperation operation, OperationElementModifier modifier )
		{
			// Each Operate in this region is hidden from the editor, marked obsolete, and only
			// returns the result of the matching OperateCore, so behavior changes belong in the
			// OperateCore overloads.
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 利用されているペンの色を取得します．
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.Obsolete( "OperateCore(GetPensElementOperation,OperationElementModifier )" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		protected
		bool
		Operate( GetPensElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 利用されているペンの色を設定します．
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.Obsolete( "OperateCore(SetPenElementOperation,OperationElementModifier )" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		protected
		bool
		Operate( SetPenElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 利用されるマーカー形式を取得します．
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.Obsolete( "OperateCore(GetMarkerTypeElementOperation,OperationElementModifier )" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		protected
		bool
		Operate( GetMarkerTypeElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 利用されるマーカー形式を設定します．
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[System.Obsolete( "OperateCore(SetMarkerTypeElementOperation,OperationElementModifier )" )]
		protected
		bool
		Operate( SetMarkerTypeElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 図形要素が含む2次元の描画プリミティブ要素を列挙する処理を行います．
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.Obsolete( "OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		protected
		bool
		Operate( EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 指定した点と与えられた引数を入力として当たり判定を行うための演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.Obsolete( "OperateCore(HitTestElementOperation,OperationElementModifier )" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		protected
		bool
		Operate( HitTestElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 座標系を変更するための演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.Obsolete( "OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		protected
		bool
		Operate( ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 平行移動する処理を行うのに必要な演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[System.Obsolete( "OperateCore(TranslateElementOperation,OperationElementModifier )" )]
		protected
		bool
		Operate( TranslateElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 拡大縮小する処理を行うのに必要な演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.Obsolete( "OperateCore(ScaleElementOperation,OperationElementModifier )" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		protected
		bool
		Operate( ScaleElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 回転する処理を行うのに必要な演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[System.Obsolete( "OperateCore(Transform2DElementOperation,OperationElementModifier )" )]
		protected
		bool
		Operate( Transform2DElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 編集可能な位置情報を取得します.
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.Obsolete( "OperateCore(GetGeometriesElementOperation,OperationElementModifier )" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		protected
		bool
		Operate( GetGeometriesElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 編集された位置情報を適用します.
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[System.Obsolete( "OperateCore(SetGeometriesElementOperation,OperationElementModifier )" )]
		protected
		bool
		Operate( SetGeometriesElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 追跡点を取得します。
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[System.Obsolete( "OperateCore(GetTrackersElementOperation,OperationElementModifier )" )]
		protected
		bool
		Operate( GetTrackersElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 追跡点の移動量に従って点の位置を移動します。
		/// </summary>
		/// <param name="operation">演算を表すオブジェクト。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[System.Obsolete( "OperateCore(TrackElementOperation,OperationElementModifier )" )]
		protected
		bool
		Operate( TrackElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 要素を分解する処理を行います。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.Obsolete( "OperateCore(DisassembleElementOperation,OperationElementModifier )" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		protected
		bool
		Operate( DisassembleElementOperation operation, OperationElementModifier modifier )
		{
			return this.OperateCore( operation, modifier );
		}

		/// <summary>
		/// 情報を取得する処理を行うのに必要な演算を実行します。
		/// </summary>
		/// <param name="operation">要求される演算。</param>
		/// <param name="modifier">エレメント ツリーのルート要素からこのエレメントへのパス上の親エレメント。</param>
		/// <returns>要求した演算を実行後にパイプラインを続行させる場合は true．パイプラインを中断させる場合は false 。</returns>
		[System.Obsolete( "OperateCore(GetInformationElementOperation,OperationElementModifier )" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		protected
		bool
		Operate( GetInformationElementOperation operation, OperationElementModifier modifier )
		{
			// This wrapper also returns the OperateCore result unchanged, so the information it
			// yields is the same as when the dispatcher handles a GetInformationElementOperation.
			return this.OperateCore( operation, modifier );
		}

		#endregion
	}
}
