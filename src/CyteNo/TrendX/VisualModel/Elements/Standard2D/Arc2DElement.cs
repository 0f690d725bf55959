/*
 * Represents a circular arc drawn with a single pen, keeping its state in four public fields: pen
 * thickness, dash style and color as uint codes, and the Arc2D geometry. SaveCore and LoadCore
 * persist that state as XML attributes. Draw picks one of four device contexts and queues a
 * fragment carrying a pen, the element-to-section matrix and the arc. OperateCore routes each
 * element operation by runtime type to a typed overload that reads or edits the fields in place,
 * or that leaves this element untouched and hands back an EllipticalArc2DElement through
 * ConvertedElement.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using XmlElement = System.Xml.XmlElement;
using XmlAttribute = System.Xml.XmlAttribute;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
	/// <summary>
	/// 標準の 2D 円弧要素を実現するクラスです。
	/// </summary>
	public class Arc2DElement : Element {
		#region データ修飾コンストラクタ

		/// <summary>
		/// データを修飾して初期化します。
		/// </summary>
		/// 
		/// <param name="factory">
		/// 要素のファクトリ。
		/// </param>
		/// 
		/// <param name="states">
		/// 要素状態。
		/// </param>
		/// 
		/// <param name="header">
		/// 要素ヘッダー。
		/// </param>
		/// 
		/// <param name="penThickness">
		/// ペンの太さ。
		/// </param>
		/// 
		/// <param name="penDashStyle">
		/// ペンの破線パターン。
		/// </param>
		/// 
		/// <param name="penColor">
		/// ペンの色。
		/// </param>
		/// 
		/// <param name="arc">
		/// 円弧。
		/// </param>
		/// 
		protected Arc2DElement(ElementFactory factory, ElementStates states, ElementHeader header, uint penThickness, uint penDashStyle, uint penColor, Arc2D arc)
			: base(factory, states, header) {
			// Stores every value as given, after the base constructor has taken the factory,
			// states and header; CloneCore relies on this overload to rebuild an equal element.
			this.PenThickness = penThickness;
			this.PenDashStyle = penDashStyle;
			this.PenColor = penColor;
			Arc = arc; }

		#endregion
		#region データなしコンストラクタ
		
		/// <summary>
		/// データなしで初期化します。
		/// </summary>
		/// 
		/// <param name="factory">
		/// 要素のファクトリ。
		/// </param>
		/// 
		protected Arc2DElement(ElementFactory factory)
			: base(factory) { }

		#endregion
		#region コンストラクタ

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		/// 
		public Arc2DElement()
			: this(Arc2DElementFactory.Instance) { }
		
		#endregion
		#region 複製

		/// <summary>
		/// インスタンスの複製を作成して返します。
		/// </summary>
		/// 
		/// <returns>
		/// インスタンスの複製。
		/// </returns>
		/// 
		protected override Element CloneCore() {
			// Passes the current field values to the data constructor. Arc2D is a value type (the
			// code uses it through Nullable), so the clone gets its own copy of the arc and later
			// edits to either element do not reach the other.
			return new Arc2DElement(Factory, States, Header, PenThickness, PenDashStyle, PenColor, Arc); }

		#endregion
		#region 保存・取得

		/// <summary>
		/// 指定された XML 要素にインスタンスのデータを保存します。
		/// </summary>
		/// 
		/// <param name="storer">
		/// 要素データ保存のコンテキスト。
		/// </param>
		/// 
		/// <param name="element">
		/// 保存先の XML 要素。
		/// </param>
		/// 
		protected override void SaveCore(DocumentStorer storer, XmlElement element) {
			// The base attributes are written first. Each pen code is written only when non-zero,
			// which works because LoadCore resets all three to zero before reading. Arc is always
			// written, as text that LoadCore reads back with Arc2D.TryParse.
			base.SaveCore(storer, element);
			if (PenThickness != 0) {
				element.SetAttribute("PenThickness", PenThickness.ToString()); }
			if (PenDashStyle != 0) {
				element.SetAttribute("PenDashStyle", PenDashStyle.ToString()); }
			if (PenColor != 0) {
				element.SetAttribute("PenColor", PenColor.ToString()); }
			element.SetAttribute("Arc", Arc.ToString()); }

		/// <summary>
		/// 指定された XML 要素からインスタンスのデータを取得します。
		/// </summary>
		/// 
		/// <param name="loader">
		/// 要素データ取得のコンテキスト。
		/// </param>
		/// 
		/// <param name="element">
		/// 取得元の XML 要素。
		/// </param>
		/// 
		protected override void LoadCore(DocumentLoader loader, XmlElement element) {
			base.LoadCore(loader, element);

			// Resets the fields to their defaults before scanning, so an attribute that is absent
			// (a pen code saved as zero) or unparsable leaves zero or a default Arc2D rather than
			// whatever the instance held before.
			PenColor = PenDashStyle = PenThickness = 0;
			Arc = new Arc2D();

			// The names are fetched once from the loader and then matched by reference, not by
			// string comparison. A match needs the attribute's Name to be the same string instance
			// the loader returns, so an equal but separately built string would be ignored.
			object namePenThickness = loader.GetAtomizedName("PenThickness");
			object namePenDashStyle = loader.GetAtomizedName("PenDashStyle");
			object namePenColor = loader.GetAtomizedName("PenColor");
			object nameArc = loader.GetAtomizedName("Arc");

			// Attributes with any other name are skipped, and so are values that fail to parse.
			// For example, PenThickness="-1" fails uint.TryParse and the field stays 0.
			foreach (XmlAttribute attribute in element.Attributes) {
				object name = attribute.Name;
				string value = attribute.Value;

				Arc2D arc;
				uint code;

				if (object.ReferenceEquals(name, namePenThickness)) {
					if (!uint.TryParse(value, out code)) {
						continue; }
					PenThickness = code; }

				else if (object.ReferenceEquals(name, namePenDashStyle)) {
					if (!uint.TryParse(value, out code)) {
						continue; }
					PenDashStyle = code; }

				else if (object.ReferenceEquals(name, namePenColor)) {
					if (!uint.TryParse(value, out code)) {
						continue; }
					PenColor = code; }

				else if (object.ReferenceEquals(name, nameArc)) {
					if (!Arc2D.TryParse(value, out arc)) {
						continue; }
					Arc = arc; } } }

		#endregion
		#region 情報化

		/// <summary>
		/// インスタンスをデバッグ文書化します。
		/// </summary>
		/// 
		/// <param name="documentator">
		/// デバッグ文書化のコンテキスト。
		/// </param>
		/// 
		public override void OutputDebugDocument(DebuggeeDocumentator documentator) {
			// Writes the base entries first. The x8 format prints PenColor as eight hex digits, so
			// a value of 255 appears as 000000ff.
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("PenThickness = {0}, PenDashStyle = {1}, PenColor = {2:x8}",
				PenThickness, PenDashStyle, PenColor);
			documentator.AddParagraph("Arc = {0}",
				Arc); }

		#endregion
		#region 描画

		/// <summary>
		/// 指定された描画コンテキストにインスタンスの描画モデルを適用します。
		/// </summary>
		/// 
		/// <param name="context">
		/// 要素描画のコンテキスト。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		public override void Draw(ElementDrawContext context, OperationElementModifier modifier) {
			// The base draw runs first. The context types are then tested in a fixed order and the
			// first match handles the arc and returns; a context of any other type gets nothing
			// from this element.
			base.Draw(context, modifier);

			if (context is ElementDrawContextDirect3D112D) {
				DrawCore((ElementDrawContextDirect3D112D)context, modifier);
				return; }

			if (context is ElementDrawContextDirect2D1) {
				DrawCore((ElementDrawContextDirect2D1)context, modifier);
				return; }

			if (context is ElementDrawContextGdi2D) {
				DrawCore((ElementDrawContextGdi2D)context, modifier);
				return; }

			if (context is ElementDrawContextWpf2D) {
				DrawCore((ElementDrawContextWpf2D)context, modifier);
				return; } }

		/// <summary>
		/// If the context returns no pen for these states and pen codes, the element draws nothing.
		/// Otherwise the element-to-section matrix from the modifier and the current Arc go into a
		/// fragment, which is queued on the context rather than drawn at once.
		/// </summary>
		private void DrawCore(ElementDrawContextDirect3D112D context, OperationElementModifier modifier) {
			var pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (pen == null) {
				return; }

			var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			var fragment = new ArcElementDrawFragmentDirect3D112D(pen, matrix, Arc);

			context.AddFragment(fragment); }

		/// <summary>
		/// Follows the same steps as the Direct3D112D path, using the Direct2D1 pen and fragment
		/// types.
		/// </summary>
		private void DrawCore(ElementDrawContextDirect2D1 context, OperationElementModifier modifier) {
			var pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (pen == null) {
				return; }

			var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			var fragment = new ArcElementDrawFragmentDirect2D1(pen, matrix, Arc);

			context.AddFragment(fragment); }

		/// <summary>
		/// Follows the same steps again, using the GDI pen and fragment types.
		/// </summary>
		private void DrawCore(ElementDrawContextGdi2D context, OperationElementModifier modifier) {
			var pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (pen == null) {
				return; }

			var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			var fragment = new ArcElementDrawFragmentGdi2D(pen, matrix, Arc);

			context.AddFragment(fragment); }

		/// <summary>
		/// Follows the same steps again, using the WPF pen and fragment types.
		/// </summary>
		private void DrawCore(ElementDrawContextWpf2D context, OperationElementModifier modifier) {
			var pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (pen == null) {
				return; }

			var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			var fragment = new ArcElementDrawFragmentWpf2D(pen, matrix, Arc);

			context.AddFragment(fragment); }

		#endregion
		#region 操作

		/// <summary>
		/// インスタンスに指定された要素操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される要素操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier) {
			// Tries each known operation type with "as" in a fixed order and returns the first
			// typed overload's result. Any other operation goes to the base class. The order only
			// matters if one listed operation type derives from another.
			Debug.Assert(operation != null);

			var operateGetBounds = operation as GetBoundsElementOperation;
			if (operateGetBounds != null) {
				return OperateCore(operateGetBounds, modifier); }

			var operateGetPens = operation as GetPensElementOperation;
			if (operateGetPens != null) {
				return OperateCore(operateGetPens, modifier); }

			var operateSetPen = operation as SetPenElementOperation;
			if (operateSetPen != null) {
				return OperateCore(operateSetPen, modifier); }

			var operateEnumeratePrimitives2D = operation as EnumeratePrimitives2DElementOperation;
			if (operateEnumeratePrimitives2D != null) {
				return OperateCore(operateEnumeratePrimitives2D, modifier); }

			var operateHitTest = operation as HitTestElementOperation;
			if (operateHitTest != null) {
				return OperateCore(operateHitTest, modifier); }

			var operateChangeCoordinateSystem2D = operation as ChangeCoordinateSystem2DElementOperation;
			if (operateChangeCoordinateSystem2D != null) {
				return OperateCore(operateChangeCoordinateSystem2D, modifier); }

			var operateTranslate = operation as TranslateElementOperation;
			if (operateTranslate != null) {
				return OperateCore(operateTranslate, modifier); }

			var operateScale = operation as ScaleElementOperation;
			if (operateScale != null) {
				return OperateCore(operateScale, modifier); }

			var operateTransform2D = operation as Transform2DElementOperation;
			if (operateTransform2D != null) {
				return OperateCore(operateTransform2D, modifier); }

			var operateGetGeometries = operation as GetGeometriesElementOperation;
			if (operateGetGeometries != null) {
				return OperateCore(operateGetGeometries, modifier); }

			var operateSetGeometries = operation as SetGeometriesElementOperation;
			if (operateSetGeometries != null) {
				return OperateCore(operateSetGeometries, modifier); }

			var operateGetTrackers = operation as GetTrackersElementOperation;
			if (operateGetTrackers != null) {
				return OperateCore(operateGetTrackers, modifier); }

			var operateTrack = operation as TrackElementOperation;
			if (operateTrack != null) {
				return OperateCore(operateTrack, modifier); }

			var operateGetEditDimensions = operation as GetEditDimensionsElementOperation;
			if (operateGetEditDimensions != null) {
				return OperateCore(operateGetEditDimensions, modifier); }

			var operateEditDimension = operation as EditDimensionElementOperation;
			if (operateEditDimension != null) {
				return OperateCore(operateEditDimension, modifier); }

			var operateDisassemble = operation as DisassembleElementOperation;
			if (operateDisassemble != null) {
				return OperateCore(operateDisassemble, modifier); }

			var operateGetInformation = operation as GetInformationElementOperation;
			if (operateGetInformation != null) {
				return OperateCore(operateGetInformation, modifier); }

			return base.OperateCore(operation, modifier); }

		/// <summary>
		/// インスタンスに指定された構成要素範囲取得操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される構成要素範囲取得操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// A null matrix means no transform is applied. RequiresExact chooses between the
			// precise bounds of the arc and its cheaper rough bounds, with the same choice made
			// for the transformed variants.
			var matrix = operation.GetMatrix2D(modifier);
			var requiresExact = operation.RequiresExact;

			var arc = Arc;

			var bounds = (
				(matrix == null) ?
					(requiresExact ? arc.Bounds : arc.RoughBounds) :
					(requiresExact ? arc.GetTransformedBounds(matrix.Value) : arc.GetTransformedRoughBounds(matrix.Value)));

			// The envelope is the arc's box widened to include the center point, transformed the
			// same way as the arc. For example, an arc box of (7,0)-(10,7) with its center at
			// (0,0) gives an envelope of (0,0)-(10,7).
			var roughBounds = bounds;

			roughBounds.Unite(matrix == null ? arc.Center : Vector2.TransformPoint(arc.Center, matrix.Value));

			// The corps and invisible-primitive purposes get the box of the arc alone, while the
			// envelope purpose gets the box widened by the center.
			operation.SetBounds(
				bounds, ElementBoundsPurpose.Corps | ElementBoundsPurpose.InvisiblePrimitives, requiresExact, false);

			operation.SetBounds(
				roughBounds, ElementBoundsPurpose.Envelope, requiresExact, false);

			return true; }

		/// <summary>
		/// インスタンスに指定されたペン取得操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用されるペン取得操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// Each arc has exactly one pen, so exactly one entry is added.
			operation.Add(PenThickness, PenDashStyle, PenColor);

			return true; }

		/// <summary>
		/// インスタンスに指定されたペン設定操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用されるペン設定操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// The three pen values are passed by ref so the operation can overwrite any of them
			// directly. This only compiles because they are fields: C# cannot pass a property by
			// ref.
			operation.Apply(ref PenThickness, ref PenDashStyle, ref PenColor);

			return true; }

		/// <summary>
		/// インスタンスに指定された 2D 基本図形列拳操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される 2D 基本図形列拳操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// The operation receives the modifier and a copy of the arc, and its Act result is
			// returned unchanged.
			return operation.Act(modifier, Arc); }

		/// <summary>
		/// インスタンスに指定された命中テスト操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される命中テスト操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// Hit testing is handed to the shared 2D implementer together with this element, so
			// this class adds no arc-specific test here.
			return HitTest2DElementImplementer.Operate(operation, modifier, this); }

		/// <summary>
		/// インスタンスに指定された水平面座標系変更操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される水平面座標系変更操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// With no matrix the operation ends with false and nothing changes.
			var matrix = operation.GetActualMatrix(modifier);

			if (matrix == null) {
				return false; }

			Arc2D arc;
			EllipticalArc2D ellipticalArc;

			// TransformSuitably reports the result through a code. Code 0 means the transformed
			// shape is still a circular arc, which replaces Arc. Code 1 means it became
			// elliptical: this element is left unchanged, and a new EllipticalArc2DElement with
			// the same states, header and pen values is handed back through ConvertedElement. For
			// any other code nothing changes, yet the method still returns true.
			var code = Arc2D.TransformSuitably(Arc, matrix.Value, out arc, out ellipticalArc);

			switch (code) {
				case 0: {
					Arc = arc;
					break; }

				case 1: {
					operation.ConvertedElement = new EllipticalArc2DElement() {
						States = States,
						Header = Header,
						PenThickness = PenThickness,
						PenDashStyle = PenDashStyle,
						PenColor = PenColor,
						
						EllipticalArc = ellipticalArc };

					break; } }

			return true; }

		/// <summary>
		/// インスタンスに指定された平行移動操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される平行移動操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// Only the center moves, so the radius and trim angles stay as they were.
			var vector = operation.GetTranslationVector2D(modifier);

			Arc.Center += vector;

			return true; }

		/// <summary>
		/// インスタンスに指定された拡大縮小操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される拡大縮小操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// TransformOrthogonally is applied to the Arc field in place, so the element stays an
			// Arc2D and a scale never converts it to another element type.
			var matrix = operation.GetScalingMatrix2D(modifier);

			Arc.TransformOrthogonally(matrix);

			return true; }

		/// <summary>
		/// インスタンスに指定された 2D 変換操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される 2D 変換操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// The matrix is used without a null check here, unlike in the coordinate-system
			// change.
			var matrix = operation.GetActualMatrix(modifier);

			Arc2D arc;
			EllipticalArc2D ellipticalArc;

			// When conversion is allowed, the method follows the same code 0 / code 1 rules as the
			// coordinate-system change. When it is not, the arc is transformed orthogonally in
			// place and stays an Arc2D. Every branch returns true.
			if (operation.AllowsConvertElement) {
				switch (Arc2D.TransformSuitably(Arc, matrix, out arc, out ellipticalArc)) {
					case 0: {
						 Arc = arc;
						break; }

					case 1: {
						operation.ConvertedElement = new EllipticalArc2DElement() {
							States = States,
							Header = Header,
							PenThickness = PenThickness,
							PenDashStyle = PenDashStyle,
							PenColor = PenColor,
							
							EllipticalArc = ellipticalArc }; break; } } }

			else {
				Arc.TransformOrthogonally(matrix); }
			
			return true; }

		/// <summary>
		/// インスタンスに指定された構成要素列挙操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される構成要素列挙操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// The element contributes exactly one geometry. That count is what lets SetGeometries
			// take exactly one entry back from the front of the list.
			operation.Geometries.Add(Arc);

			return true; }

		/// <summary>
		/// インスタンスに指定された構成要素適用操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される構成要素適用操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// The first entry is removed even when it is not an Arc2D, so the list stays aligned
			// for whatever consumes the next entry. On a type mismatch Arc is left unchanged and
			// false is returned.
			var geometry = operation.Geometries[0];
			operation.Geometries.RemoveAt(0);

			if (geometry is Arc2D) {
				Arc = (Arc2D)geometry;
				return true; }

			return false; }

		/// <summary>
		/// インスタンスに指定されたトラッカー列挙操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用されるトラッカー列挙操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// The center and the start, end and pass points are computed in element space, then
			// moved into section space when the modifier supplies a matrix.
			var center = Arc.Center;

			Vector2 start, end, pass;
			Arc.GetStartEndPass(out start, out end, out pass);

			var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

			if (matrix != null) {
				center.TransformPoint(matrix.Value);
				start.TransformPoint(matrix.Value);
				end.TransformPoint(matrix.Value);
				pass.TransformPoint(matrix.Value); }

			// Tags identify the trackers for TrackElementOperation: 0 is the start dot, 1 is the
			// end dot and 2 is the pass-point diamond. The roller also uses tag 0, and the track
			// code checks the Roller type before it reads any tag. Both dots carry the center as
			// an extra point and share the same extension label.
			var startCenter = new Tracker(
				TrackerType.Dot, start, (uint)0, true, start, center) {

				ExtensionLabel = Loc.Arc2D_EndTrackerExtensionLabel,
			};

			var endCenter = new Tracker(
				TrackerType.Dot, end, (uint)1, true, end, center) {
			
				ExtensionLabel = Loc.Arc2D_EndTrackerExtensionLabel,
			};

			operation.AddTracker(startCenter);
			operation.AddTracker(endCenter);
			// The pass-point diamond is the only tracker here that sets IsSnappableRestricted to
			// false.
			operation.AddTracker(new Tracker(
				TrackerType.Diamond, pass, (uint)2, true) {	IsSnappableRestricted = false });
			operation.AddTracker(TrackerType.Roller, center, (uint)0);

			return true; }

		/// <summary>
		/// インスタンスに指定されたトラック操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用されるトラック操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// The tracker point and the drag vector arrive in section space and are brought back
			// with the inverse matrix: the point with TransformPoint and the vector with
			// TransformVector, which leaves out translation. newPoint is the dragged location in
			// element space.
			var point = (Vector2)operation.Tracker.Point;
			var vector = (Vector2)operation.Vector;
			var matrix = OperationElementModifier.GetSectionToElementMatrix2D(modifier);

			if (matrix != null) {
				point.TransformPoint(matrix.Value);
				vector.TransformVector(matrix.Value); }

			var newPoint = point + vector;

			// Dragging the roller moves the whole arc by the drag vector and cannot fail.
			if (operation.Tracker.Type == TrackerType.Roller) {
				Arc.Center += vector;
				return true; }

			var tag = operation.Tracker.Tag;

			// In free mode the tracker's tag picks which defining point is replaced by newPoint,
			// and the arc is rebuilt from the three points. A null result rejects the drag.
			if (!operation.Restricts) {
				Vector2 start, end, pass;
				Arc.GetStartEndPass(out start, out end, out pass);

				switch (tag) {
					case 0: {
						start = newPoint;
						break; }

					case 1: {
						end = newPoint;
						break; }

					case 2: {
						pass = newPoint;
						break; } }

				var newArc = Arc2D.FromStartEndPass(start, end, pass);

				if (newArc == null) {
					return false; }

				// size is the chord between the start and end points. The radius must be under a
				// million times that chord; for a chord of 2 that means a radius below 2,000,000,
				// which rejects nearly straight results. Writing the test as !(a < b) also rejects
				// a NaN radius, because every comparison with NaN is false.
				var size = (end - start).Length;

				if (!(newArc.Value.Radius < size * 1e+06)) {
					return false; }

				Arc = newArc.Value;
				return true; }

			// In restricted mode the work happens on a copy, so Arc only changes when the edit is
			// accepted at the end. direction is the angle of newPoint as the arc sees it.
			var arc = Arc;
			var flag = false;

			var direction = arc.GetDirection(newPoint);

			switch (operation.Tracker.Type) {
				case TrackerType.Dot: {
					// Dragging tag 0 moves the start angle and recomputes Size from End, so the
					// end stays fixed. Dragging tag 1 keeps Start fixed. Size is then regulated,
					// and 2π is subtracted when Extends disagrees with the arc's original sign.
					// For example, with Start 0 and a drag to π/2, Size becomes π/2 (if Regulate
					// leaves π/2 as it is). If Extends is true and the original Size was
					// non-negative, Size becomes π/2 − 2π = −3π/2.
					var negative = arc.Trim.Size < 0;

					switch (tag) {
						case 0: {
							arc.Trim.Size = arc.Trim.End - direction;
							arc.Trim.Origin = direction;
							break; }

						case 1: {
							arc.Trim.Size = direction - arc.Trim.Start;
							break; } }

					arc.Trim.Size = AngleType.Regulate(arc.Trim.Size);

					if (operation.Extends != negative) {
						arc.Trim.Size -= AngleType.Pi * 2; }

					flag = true;
					break; }

				case TrackerType.Diamond: {
					// A pass point dragged outside the current trim flips the arc to its
					// complement by moving Size 2π toward the other sign, so π/2 becomes −3π/2. A
					// pass point dragged inside changes nothing.
					if (!arc.Trim.Contains(direction)) {
						arc.Trim.Size += (arc.Trim.Size >= 0) ? -AngleType.Pi * 2 : +AngleType.Pi * 2;
						flag = true; }

					break; } }

			// The edit is rejected, leaving Arc untouched, when nothing was applied (a diamond
			// inside the trim, or a tracker type other than Dot or Diamond) or when the resulting
			// Size is tiny.
			if (!flag || AngleType.IsTiny(arc.Trim.Size)) {
				return false; }

			Arc = arc;
			return true; }

		/// <summary>
		/// インスタンスに指定された編寸項目取得操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される編寸項目取得操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(GetEditDimensionsElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// The radius line runs from the center toward the start point and is moved into
			// section space before its normal is taken. That is why the radius dimension passes a
			// null matrix, while the start and arc dimensions pass the matrix themselves.
			var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

			var org = new Line2D() {
				Origin = Arc.Center,
				Vector = Arc.Start - Arc.Center };

			if (matrix != null) {
				org.Transform(matrix.Value); }

			// The offset is the radius direction turned a quarter turn, with the turn's sense set
			// by the sign of Size. For example, a radius vector (1,0) gives (0,-1) when Size ≥ 0
			// and (0,1) when Size is negative.
			var vector = Arc.Trim.Size >= 0 ?
				new Vector2(+org.Vector.Y, -org.Vector.X) :
				new Vector2(-org.Vector.Y, +org.Vector.X);

			operation.AddLineDimension(
				DimensionPurpose.Radius, null, Arc.Radius, false, false, 0, null, org, vector);

			operation.AddPointDimension(
				DimensionPurpose.Start, Loc.ArcElementStartDimensionLabel, Arc.Trim.Start, true, true, 0, matrix, Arc.Start, Arc.Start - Arc.Center);

			// The arc dimension accepts sizes from −2π to +2π, so a signed full turn in either
			// direction is allowed.
			operation.AddArcDimension(
				DimensionPurpose.Arc, Loc.ArcElementArcDimensionLabel, Arc.Trim.Size, -AngleType.Pi * 2, +AngleType.Pi * 2, false, 0, matrix, Arc);

			return true; }

		/// <summary>
		/// インスタンスに指定された編寸項目編集操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される編寸項目編集操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(EditDimensionElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// For the arc dimension, Head shifts Origin by the whole change so that Origin + Size
			// stays put, while Tail shifts it by half so the arc's middle stays put. Any other hit
			// keeps Origin. For example, with Origin 0, Size π/2 and an edited value of π: Head
			// gives Origin −π/2, and Tail gives Origin −π/4.
			switch (operation.Dimension.Purpose) {
				case DimensionPurpose.Arc: {
					var result = operation.HitTestResult;

					switch (result) {
						case EditDimensionHitTestResult.Head: {
							Arc.Trim.Origin -= (operation.EditedValue - Arc.Trim.Size);
							break; }

						case EditDimensionHitTestResult.Tail: {
							Arc.Trim.Origin -= (operation.EditedValue - Arc.Trim.Size) / 2;
							break; } }

					Arc.Trim.Size = operation.EditedValue;
					break; }

				// Changing the start sets Origin and keeps Size, so the whole arc turns about its
				// center. The radius edit keeps the angles. An unrecognised purpose changes
				// nothing but still returns true.
				case DimensionPurpose.Start: {
					Arc.Trim.Origin = operation.EditedValue;
					break; }

				case DimensionPurpose.Radius: {
					Arc.Radius = operation.EditedValue;
					break; } }

			return true; }

		/// <summary>
		/// インスタンスに指定された構成要素分解操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される構成要素分解操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// The arc is already a single standard element, so it adds either itself or a clone,
			// as the operation's ClonesStandardElement flag requests.
			operation.AddElement(operation.ClonesStandardElement ? Clone() : this);

			return true; }

		/// <summary>
		/// インスタンスに指定された文書情報抽出操作を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 適用される文書情報抽出操作。
		/// </param>
		/// 
		/// <param name="modifier">
		/// この要素の属する文書の適用側要素のモディファイア。
		/// </param>
		/// 
		/// <returns>
		/// <paramref name="operation"/> のサブクラスで正しく実装された操作が実際に適用された場合は true、
		/// インスタンスになんらかの変更を加えずに <paramref name="operation"/> を終了した場合は false。
		/// </returns>
		/// 
		protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier) {
			Debug.Assert(operation != null);

			// Lengths, the radius, the start angle and the swept size each use their own notation.
			// The swept size uses Angle2, so it can be formatted apart from the start angle.
			var length = operation.GetNotation(Data.NotationManager.NotationPurpose.Length);
			var radius = operation.GetNotation(Data.NotationManager.NotationPurpose.Radius);
			var angle = operation.GetNotation(Data.NotationManager.NotationPurpose.Angle);
			var angle2 = operation.GetNotation(Data.NotationManager.NotationPurpose.Angle2);

			var pcx = length.ToString(Arc.Center.X);
			var pcy = length.ToString(Arc.Center.Y);
			var r = radius.ToString(Arc.Radius);
			var ps = angle.ToString(Arc.Trim.Start);
			var pr = angle2.ToString(Arc.Trim.Size);

			// The rows are added in this order, and the center appears twice under the same label:
			// X first, then Y.
			operation.AddInformation(Loc.Arc2DElementName, Loc.Arc2DElementName);
			operation.AddLayerInformation(Header.Layer);
			operation.AddFigureInformation(modifier);
			operation.AddPenThicknessInformation(PenThickness);
			operation.AddPenDashStyleInformation(PenDashStyle);
			operation.AddPenColorInformation(PenColor);
			operation.AddInformation(Loc.Arc2DPropertyNameCenter, pcx);
			operation.AddInformation(Loc.Arc2DPropertyNameCenter, pcy);
			operation.AddInformation(Loc.Arc2DPropertyNameRadius, r);
			operation.AddInformation(Loc.Arc2DPropertyNameStartAngle, ps);
			operation.AddInformation(Loc.Arc2DPropertyNameSizeAngle, pr);

			return true; }

		#endregion
		#region 旧形式の操作

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(GetBoundsElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier) {
			// Each obsolete Operate overload does nothing but forward to the matching OperateCore,
			// so any change in behavior belongs in the OperateCore methods.
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(GetPensElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(SetPenElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(EnumeratePrimitives2DElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(HitTestElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(ChangeCoordinateSystem2DElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(TranslateElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(ScaleElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(Transform2DElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(GetGeometriesElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(SetGeometriesElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(GetTrackersElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(TrackElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(GetEditDimensionsElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(GetEditDimensionsElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetEditDimensionsElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(EditDimensionElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(EditDimensionElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(EditDimensionElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(DisassembleElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier) {
			return OperateCore(operation, modifier); }

		/// <summary>
		/// 互換性のために残されています。<see cref="OperateCore(GetInformationElementOperation, OperationElementModifier)"/> を使用してください。
		/// </summary>
		[Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier) {
			// Like the other wrappers, this one adds no logic and returns the OperateCore result
			// as it is.
			return OperateCore(operation, modifier); }

		#endregion
		#region インスタンス変数

		/// <summary>
		/// ペンの太さを表す値を取得または設定します。
		/// </summary>
		public uint PenThickness;

		/// <summary>
		/// ペンの破線パターンを取得または設定します。
		/// </summary>
		/// 
		/// <value>
		/// このインスタンスの PenDashStyle プロパティの値。
		/// </value>
		/// 
		public uint PenDashStyle;

		/// <summary>
		/// ペンの色を表す値を取得または設定します。
		/// </summary>
		public uint PenColor;

		/// <summary>
		/// 円弧を表す値を取得または設定します。
		/// </summary>
		/// 
		/// <value>
		/// このインスタンスの Arc プロパティの値。
		/// </value>
		/// 
		public Arc2D Arc;

		#endregion
	}
}
