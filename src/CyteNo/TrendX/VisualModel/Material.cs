/*
 * Defines the abstract base for materials that fill a surface. It holds whether the surface frame
 * is drawn and an optional 3D feel. It gives derived materials default answers, mostly empty, for
 * the pens, images and symbols they use and for breaking a pattern into lines and symbols. Save
 * writes a child element with the runtime type's full name and calls SaveCore. Load finds that
 * type among the loaded assemblies, creates it with its public parameterless constructor and calls
 * LoadCore, so each override pair must read what it writes. Undo and debug output go through
 * explicit interface members that forward to protected virtuals.
 */
namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 面を塗るマテリアル (塗りつぶし、線の模様、記号の模様、グラデーションなど) の基底クラスです。
	/// マテリアルは要素が持ち、要素とともに文書に保存され、複製されます。
	/// </summary>
	public abstract partial class Material : ISimpleUndoItem, IDebuggee
	{
		/// <summary>
		/// Set only by the constructor and never written by Save or read by Load, so a loaded
		/// material gets whatever value its parameterless constructor passes.
		/// </summary>
		private readonly bool isSystem;

		/// <summary>
		/// マテリアルを初期化します。
		/// </summary>
		/// <param name="isSystem">システムが描くため (選択の表示など) のマテリアルのとき true。</param>
		/// <param name="frameIsVisible">面の枠を描くとき true。</param>
		/// <param name="feel">三次元での質感。ない場合は null。</param>
		protected Material(bool isSystem, bool frameIsVisible, MaterialFeel feel)
		{
			this.isSystem = isSystem;
			this.FrameIsVisible = frameIsVisible;
			this.Feel = feel;
		}

		/// <summary>要素の範囲を、指定した行列 (要素の座標から求める座標へ、ない場合は要素の座標のまま) で求めます。</summary>
		public delegate Rect2D GetElementBounds2D(Matrix2D? matrix);

		/// <summary>
		/// アプリケーションが自身のために持つ (システムが描く) マテリアルかどうかを取得します。マテリアルのコレクションは
		/// これを並べず、保存しません。
		/// </summary>
		public bool IsApplicationSpecific
		{
			get { return this.isSystem; }
		}

		/// <summary>面の枠を描くかどうかを取得または設定します。</summary>
		public bool FrameIsVisible { get; set; }

		/// <summary>三次元での質感を取得または設定します。ない場合は null。</summary>
		public MaterialFeel Feel { get; set; }

		/// <summary>模様の大きさがワールド (図面) の縮尺に従うかどうかを取得します。既定では false。</summary>
		public virtual bool IsWorldScale2D
		{
			get { return false; }
		}

		/// <summary>同じ設定のマテリアルを作ります。</summary>
		public abstract Material Clone();

		/// <summary>派生クラスで、マテリアルの見本を描くブラシを、指定した大きさ (装置に依らない単位) で作ります。</summary>
		public abstract ElementPreviewBrush CreatePreviewBrush(Model model, System.Windows.Size size);

		/// <summary>マテリアルの種類を表す名前を返します。既定では型の名前です。</summary>
		public virtual string GetLabel(Model model)
		{
			// Uses the runtime type, so a derived class that does not override this gets its own
			// class name, not Material.
			return this.GetType().Name;
		}

		/// <summary>マテリアルが使うペンの色の番号を返します。既定ではありません。</summary>
		public virtual IEnumerable<uint> GetPenColors()
		{
			// Returns an empty sequence rather than null, so callers can enumerate any material's
			// keys without checks. The other key and pen defaults here do the same.
			return Enumerable.Empty<uint>();
		}

		/// <summary>マテリアルが使うペンの線種の番号を返します。既定ではありません。</summary>
		public virtual IEnumerable<uint> GetPenDashStyles()
		{
			return Enumerable.Empty<uint>();
		}

		/// <summary>マテリアルが使うペンの太さの番号を返します。既定ではありません。</summary>
		public virtual IEnumerable<uint> GetPenThicknesses()
		{
			return Enumerable.Empty<uint>();
		}

		/// <summary>マテリアルが描くのに使うモデルの画像の番号を返します。既定ではありません。</summary>
		public virtual IEnumerable<uint> GetImageKeys()
		{
			return Enumerable.Empty<uint>();
		}

		/// <summary>マテリアルが使う記号の番号を返します。既定ではありません。</summary>
		public virtual IEnumerable<uint> GetSymbolKeys()
		{
			return Enumerable.Empty<uint>();
		}

		/// <summary>派生クラスで、マテリアルが使う記号の番号を置き換えます。既定では何もしません。</summary>
		protected virtual void SetSymbolKeys(IList<uint> symbolKeys)
		{
		}

		/// <summary>
		/// 要素の座標系を変えたとき、模様が面に付いて動くように模様の向きや位置を直します。既定では何もしません。
		/// </summary>
		public virtual void ChangeCoordinateSystem2D(OperationElementModifier modifier, CoordinateSystem2D coordinateSystem)
		{
		}

		/// <summary>
		/// 模様を要素 (線、記号) に分解します。既定では分解するものはありません。
		/// </summary>
		/// <param name="model">要素のモデル。</param>
		/// <param name="modifier">要素の修正。</param>
		/// <param name="getElementBounds">要素の範囲を求めるもの。</param>
		/// <param name="disassembleMatrix">分解したものに掛ける行列。ない場合は null。</param>
		public virtual IEnumerable<DisassembledDrawing2D> Disassemble(Model model, OperationElementModifier modifier, GetElementBounds2D getElementBounds, Matrix2D? disassembleMatrix)
		{
			// A material with no pattern yields nothing to disassemble.
			return Enumerable.Empty<DisassembledDrawing2D>();
		}

		/// <summary>
		/// 座標系の変更が要素の座標に掛ける行列 (要素からセクションへ、それから座標系の外から内へ) を返します。
		/// どちらもなければ null。
		/// </summary>
		protected Matrix2D? GetChangeCoordinateSysetemMatrix(OperationElementModifier modifier, CoordinateSystem2D coordinateSystem)
		{
			// An identity coordinate system passes null, so only the modifier's element-to-section
			// matrix applies. Otherwise the world-to-local matrix follows it.
			return OperationElementModifier.GetElementToSectionMatrix2D(modifier, coordinateSystem.IsIdentity ? (Matrix2D?)null : coordinateSystem.WorldToLocalMatrix);
		}

		/// <summary>行列が X 軸を回す角度を返します。行列がなければ 0。</summary>
		protected void GetParameters2D(Matrix2D? matrix, out double angle)
		{
			// The scale results are computed and then dropped, and only the angle is passed out.
			double scaleX = 1, scaleY = 1;
			angle = 0;
			this.GetParameters2D(matrix, ref angle, ref scaleX, ref scaleY);
		}

		/// <summary>
		/// 行列が X 軸を回す角度と、X 軸と Y 軸を伸ばす倍率を返します。行列がなければ 0、1、1。
		/// Y 軸の倍率は、行列が裏返すとき負です。
		/// </summary>
		protected void GetParameters2D(Matrix2D? matrix, ref double angle, ref double scaleX, ref double scaleY)
		{
			// With no matrix there is no transform, giving angle 0 and unit scales.
			if (!matrix.HasValue) {
				angle = 0;
				scaleX = scaleY = 1;
				return;
			}
			// Maps the unit X and Y axes through the matrix. The mapped X axis gives the angle and
			// the X scale, and the mapped Y axis gives the Y scale.
			Vector2 axisX = Vector2.TransformVector(new Vector2(1, 0), matrix.Value);
			Vector2 axisY = Vector2.TransformVector(new Vector2(0, 1), matrix.Value);
			angle = axisX.Angle;
			scaleX = axisX.Length;
			// The Z component of the cross product of the mapped axes is negative when the matrix
			// mirrors. For example, a mirror in the X axis maps X to (1, 0) and Y to (0, -1), so
			// cross is 1 × -1 − 0 × 0 = -1, scaleY is -1 and scaleX is 1.
			double cross = axisX.X * axisY.Y - axisX.Y * axisY.X;
			scaleY = cross < 0 ? -axisY.Length : axisY.Length;
		}

		/// <summary>
		/// 要素の範囲を、セクションの座標に指定した行列を続けた座標で返します。
		/// </summary>
		/// <param name="modifier">要素の修正 (要素からセクションへの行列)。</param>
		/// <param name="matrix">セクションから求める座標への行列。ない場合はセクションの座標。</param>
		/// <param name="getElementBounds">要素の範囲を求めるもの。</param>
		public static Rect2D GetElementBounds(OperationElementModifier modifier, Matrix2D? matrix, GetElementBounds2D getElementBounds)
		{
			// Applies the modifier's element-to-section matrix first and matrix after it, then
			// lets the caller's delegate compute the bounds in that combined space.
			return getElementBounds(OperationElementModifier.GetElementToSectionMatrix2D(modifier, matrix));
		}

		/// <summary>
		/// マテリアルを、指定した名前の XML 要素として親の XML 要素の末尾に保存します。型の名前は "type" 属性に書きます。
		/// </summary>
		public void Save(DocumentStorer storer, XmlElement parent, string name)
		{
			// The element is attached before SaveCore runs, so overrides add to a node already in
			// the document. Because the full type name is stored, renaming or moving a material
			// class stops saved documents from loading it.
			XmlElement element = storer.Document.CreateElement(name);
			parent.AppendChild(element);
			element.SetAttribute("type", this.GetType().FullName);
			this.SaveCore(storer, element);
		}

		/// <summary>
		/// XML 要素の "type" 属性の型のマテリアルを作り、内容を読み込みます。
		/// </summary>
		/// <returns>型が見つからないか、マテリアルでないときは null。</returns>
		public static Material Load(DocumentLoader loader, XmlElement element)
		{
			Type type = FindType(element.GetAttribute("type"));
			// Returns null instead of throwing when the type name is missing or unknown, when the
			// type is abstract or not a Material, or when it has no public parameterless
			// constructor, which Activator needs.
			if (type == null || type.IsAbstract || !typeof(Material).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
				return null;
			var material = (Material)Activator.CreateInstance(type);
			// The base LoadCore resets FrameIsVisible and Feel on the new instance from the
			// element.
			material.LoadCore(loader, element);
			return material;
		}

		private static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			// Assemblies are searched in the order the domain lists them, and the first match
			// wins. GetType with false returns null instead of throwing when the name is absent.
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				Type type = assembly.GetType(name, false);
				if (type != null)
					return type;
			}
			return null;
		}

		/// <summary>枠の表示と質感を保存します。</summary>
		protected virtual void SaveCore(DocumentStorer storer, XmlElement element)
		{
			// frameVisible is written only when false, so a saved element without it means a
			// visible frame, and LoadCore reads it back the same way.
			if (!this.FrameIsVisible)
				element.SetAttribute("frameVisible", "false");
			if (this.Feel != null) {
				XmlElement feel = storer.Document.CreateElement("feel");
				element.AppendChild(feel);
				this.Feel.Store(feel);
			}
		}

		/// <summary>枠の表示と質感を読み込みます。</summary>
		protected virtual void LoadCore(DocumentLoader loader, XmlElement element)
		{
			// Any value other than "false", including a missing attribute, gives true.
			this.FrameIsVisible = element.GetAttribute("frameVisible") != "false";
			// Feel is reset first, so the result does not depend on an earlier Feel. If several
			// feel children exist, the last one wins.
			this.Feel = null;
			object feelName = loader.GetAtomizedName("feel");
			foreach (XmlNode child in element.ChildNodes) {
				var feel = child as XmlElement;
				// Names are compared by reference, so this relies on GetAtomizedName returning the
				// same string instance the document uses for element names.
				if (feel != null && object.ReferenceEquals(feel.Name, feelName))
					this.Feel = MaterialFeel.Load(feel);
			}
		}

		/// <summary>派生クラスで、元に戻すために値を記録します。既定では記録しません。</summary>
		protected virtual bool Backup(object id, bool reserved, List<object> data)
		{
			// Returns false and leaves data untouched. Overrides record their own values here and
			// give them back in Restore.
			return false;
		}

		/// <summary>派生クラスで、記録した値に戻します。既定では戻しません。</summary>
		protected virtual bool Restore(object id, bool reserved, object[] data, ref int index)
		{
			return false;
		}

		/// <summary>デバッグ用の文書に、枠の表示と質感を書き出します。</summary>
		protected virtual void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			documentator.AddParagraph("FrameIsVisible", this.FrameIsVisible);
			// Feel's six values are written as one paragraph, and only when a feel is present.
			if (this.Feel != null)
				documentator.AddParagraph("Feel", this.Feel.AmbientRatio, this.Feel.DiffuseRatio, this.Feel.EmissiveRatio, this.Feel.SpecularRatio, this.Feel.SpecularPower, this.Feel.Reflective);
		}

		/// <summary>
		/// The explicit implementations keep Backup and Restore off the public surface. They
		/// forward to the protected virtuals, which derived classes override.
		/// </summary>
		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			return this.Backup(id, reserved, data);
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			return this.Restore(id, reserved, data, ref index);
		}

		void IDebuggee.OutputDocument(DebuggeeDocumentator documentator)
		{
			// The section is named after the runtime type, and derived OutputDebugDocument
			// overrides write inside it.
			documentator.BeginSection(this.GetType().Name);
			this.OutputDebugDocument(documentator);
			documentator.EndSection();
		}

		/// <summary>模様を分解した一つの描画です。</summary>
		public abstract class DisassembledDrawing2D
		{
		}

		/// <summary>模様を分解した線です。</summary>
		public sealed class DisassembledLine2D : DisassembledDrawing2D
		{
			/// <summary>ペンと線を指定して初期化します。</summary>
			public DisassembledLine2D(uint penThickness, uint penDashStyle, uint penColor, Line2D line)
			{
				// All four values are set only here, so a disassembled line does not change after
				// it is created.
				this.PenThickness = penThickness;
				this.PenDashStyle = penDashStyle;
				this.PenColor = penColor;
				this.Line = line;
			}

			/// <summary>ペンの太さの番号を取得します。</summary>
			public uint PenThickness { get; private set; }

			/// <summary>ペンの線種の番号を取得します。</summary>
			public uint PenDashStyle { get; private set; }

			/// <summary>ペンの色の番号を取得します。</summary>
			public uint PenColor { get; private set; }

			/// <summary>線を取得します。</summary>
			public Line2D Line { get; private set; }
		}

		/// <summary>模様を分解した記号です。</summary>
		public sealed class DisassembledSymbol2D : DisassembledDrawing2D
		{
			/// <summary>記号の置き方を指定して初期化します。</summary>
			/// <param name="penColor">記号を描くペンの色の番号。記号の色のままなら null。</param>
			/// <param name="symbolKey">記号の番号。</param>
			/// <param name="position">記号を置く位置。</param>
			/// <param name="size">記号の大きさ。</param>
			/// <param name="angle">記号の向き (ラジアン)。</param>
			public DisassembledSymbol2D(uint? penColor, uint symbolKey, Vector2 position, double size, double angle)
			{
				this.PenColor = penColor;
				this.SymbolKey = symbolKey;
				this.Position = position;
				this.Size = size;
				this.Angle = angle;
			}

			/// <summary>記号を描くペンの色の番号を取得します。記号の色のままなら null。</summary>
			public uint? PenColor { get; private set; }

			/// <summary>記号の番号を取得します。</summary>
			public uint SymbolKey { get; private set; }

			/// <summary>記号を置く位置を取得します。</summary>
			public Vector2 Position { get; private set; }

			/// <summary>記号の大きさを取得します。</summary>
			public double Size { get; private set; }

			/// <summary>記号の向き (ラジアン) を取得します。</summary>
			public double Angle { get; private set; }
		}
	}
}
