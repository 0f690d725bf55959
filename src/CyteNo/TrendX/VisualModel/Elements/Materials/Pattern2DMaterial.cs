namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Xml;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;
	using CyteNo.TrendX.VisualModel.Base2D;

	/// <summary>
	/// 線の模様 (平行線、格子、レンガなど) で面を塗る二次元のマテリアルです。模様の形は
	/// <see cref="PatternType"/> が決め、二本のペンと四つのパラメーターの意味も種類ごとに決まります。
	/// </summary>
	public sealed class Pattern2DMaterial : Material
	{
		private bool isWorldScale;
		private Pattern2DMaterialType patternType;
		private uint pen0Thickness, pen0DashStyle, pen0Color;
		private uint pen1Thickness, pen1DashStyle, pen1Color;
		private double parameter0, parameter1, parameter2, parameter3;
		private double direction;
		private MaterialUnits originUnits = MaterialUnits.Relative;
		private Vector2 origin;

		/// <summary>ペン、パラメーター、向き、原点をすべて指定して初期化します。</summary>
		public Pattern2DMaterial(bool isWorldScale, Pattern2DMaterialType patternType,
			uint pen0Thickness, uint pen0DashStyle, uint pen0Color,
			uint pen1Thickness, uint pen1DashStyle, uint pen1Color,
			double parameter0, double parameter1, double parameter2, double parameter3,
			double direction, MaterialUnits originUnits, Vector2 origin)
			: base(false, true, null)
		{
			if (patternType == null)
				throw new ArgumentNullException("patternType");
			this.isWorldScale = isWorldScale;
			this.patternType = patternType;
			this.pen0Thickness = pen0Thickness;
			this.pen0DashStyle = pen0DashStyle;
			this.pen0Color = pen0Color;
			this.pen1Thickness = pen1Thickness;
			this.pen1DashStyle = pen1DashStyle;
			this.pen1Color = pen1Color;
			this.parameter0 = parameter0;
			this.parameter1 = parameter1;
			this.parameter2 = parameter2;
			this.parameter3 = parameter3;
			this.direction = direction;
			this.originUnits = originUnits;
			this.origin = origin;
		}

		/// <summary>
		/// 種類の既定のパラメーターと、番号 0 のペンで初期化します。
		/// </summary>
		public Pattern2DMaterial(bool isWorldScale, Pattern2DMaterialType patternType, double direction, MaterialUnits originUnits, Vector2 origin)
			: this(isWorldScale, patternType, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, direction, originUnits, origin)
		{
			patternType.ResetParameter(this, null);
		}

		/// <summary>平行線の既定の模様で初期化します。文書から読み込むときに使います。</summary>
		public Pattern2DMaterial()
			: this(false, Pattern2DMaterialTypes.Lines, 0.0, MaterialUnits.Relative, Vector2.Zero)
		{
		}

		/// <summary>模様の大きさが図面の縮尺に従う (実寸) かどうかを取得または設定します。</summary>
		public bool IsWorldScale
		{
			get { return this.isWorldScale; }
			set { this.isWorldScale = value; }
		}

		/// <summary>模様の種類を取得または設定します。</summary>
		public Pattern2DMaterialType PatternType
		{
			get { return this.patternType; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				this.patternType = value;
			}
		}

		/// <summary>一つ目のペンの太さの番号を取得または設定します。</summary>
		public uint Pen0Thickness
		{
			get { return this.pen0Thickness; }
			set { this.pen0Thickness = value; }
		}

		/// <summary>一つ目のペンの線種の番号を取得または設定します。</summary>
		public uint Pen0DashStyle
		{
			get { return this.pen0DashStyle; }
			set { this.pen0DashStyle = value; }
		}

		/// <summary>一つ目のペンの色の番号を取得または設定します。</summary>
		public uint Pen0Color
		{
			get { return this.pen0Color; }
			set { this.pen0Color = value; }
		}

		/// <summary>二つ目のペンの太さの番号を取得または設定します。</summary>
		public uint Pen1Thickness
		{
			get { return this.pen1Thickness; }
			set { this.pen1Thickness = value; }
		}

		/// <summary>二つ目のペンの線種の番号を取得または設定します。</summary>
		public uint Pen1DashStyle
		{
			get { return this.pen1DashStyle; }
			set { this.pen1DashStyle = value; }
		}

		/// <summary>二つ目のペンの色の番号を取得または設定します。</summary>
		public uint Pen1Color
		{
			get { return this.pen1Color; }
			set { this.pen1Color = value; }
		}

		/// <summary>一つ目のパラメーターを取得または設定します。</summary>
		public double Parameter0
		{
			get { return this.parameter0; }
			set { this.parameter0 = value; }
		}

		/// <summary>二つ目のパラメーターを取得または設定します。</summary>
		public double Parameter1
		{
			get { return this.parameter1; }
			set { this.parameter1 = value; }
		}

		/// <summary>三つ目のパラメーターを取得または設定します。</summary>
		public double Parameter2
		{
			get { return this.parameter2; }
			set { this.parameter2 = value; }
		}

		/// <summary>四つ目のパラメーターを取得または設定します。</summary>
		public double Parameter3
		{
			get { return this.parameter3; }
			set { this.parameter3 = value; }
		}

		/// <summary>模様全体の向き (ラジアン) を取得または設定します。</summary>
		public double Direction
		{
			get { return this.direction; }
			set { this.direction = value; }
		}

		/// <summary>原点を測る単位を取得または設定します。</summary>
		public MaterialUnits OriginUnits
		{
			get { return this.originUnits; }
			set { this.originUnits = value; }
		}

		/// <summary>
		/// 模様の原点を取得または設定します。<see cref="OriginUnits"/> が <see cref="MaterialUnits.Relative"/> のときは、
		/// 要素の範囲の中心からの、範囲の大きさに対する比率です。
		/// </summary>
		public Vector2 Origin
		{
			get { return this.origin; }
			set { this.origin = value; }
		}

		/// <inheritdoc/>
		public override bool IsWorldScale2D
		{
			get { return this.IsWorldScale; }
		}

		/// <summary>実寸と用紙の上の大きさとを切り替えたとき、長さのパラメーターを直します。</summary>
		/// <param name="convertsToSheet">用紙の上の大きさに直すとき true、実寸に直すとき false。</param>
		public void ConvertParameter(bool convertsToSheet)
		{
			this.PatternType.ConvertParameter(this, convertsToSheet);
		}

		/// <summary>次の種類へ引き継ぐ基本の寸法を、引数に書き込みます。</summary>
		public void GetBaseParameter(Pattern2DMaterialBaseParameter baseParameter)
		{
			if (baseParameter == null)
				throw new ArgumentNullException("baseParameter");
			this.PatternType.GetBaseParameter(this, baseParameter);
		}

		/// <summary>パラメーターを今の種類の既定の値にします。引き継ぐ寸法があればそれに合わせます。</summary>
		/// <param name="baseParameter">前の種類から引き継ぐ寸法。ない場合は null。</param>
		public void ResetParameter(Pattern2DMaterialBaseParameter baseParameter)
		{
			this.PatternType.ResetParameter(this, baseParameter);
		}

		/// <summary>種類の設定で長さを表すパラメーターに倍率を掛けます。</summary>
		internal void ScaleLengthParameters(double scale)
		{
			var settings = this.GetParameterSettings();
			if (IsLength(settings[0]))
				this.Parameter0 *= scale;
			if (IsLength(settings[1]))
				this.Parameter1 *= scale;
			if (IsLength(settings[2]))
				this.Parameter2 *= scale;
			if (IsLength(settings[3]))
				this.Parameter3 *= scale;
		}

		private Pattern2DMaterialParameterSetting[] GetParameterSettings()
		{
			var type = this.PatternType;
			return new[] { type.Parameter0, type.Parameter1, type.Parameter2, type.Parameter3 };
		}

		private static bool IsLength(Pattern2DMaterialParameterSetting setting)
		{
			return setting != null && setting.IsLength;
		}

		/// <inheritdoc/>
		public override Material Clone()
		{
			var material = new Pattern2DMaterial(this.IsWorldScale, this.PatternType,
				this.Pen0Thickness, this.Pen0DashStyle, this.Pen0Color,
				this.Pen1Thickness, this.Pen1DashStyle, this.Pen1Color,
				this.Parameter0, this.Parameter1, this.Parameter2, this.Parameter3,
				this.Direction, this.OriginUnits, this.Origin);
			material.FrameIsVisible = this.FrameIsVisible;
			material.Feel = this.Feel != null ? this.Feel.Clone() : null;
			return material;
		}

		/// <inheritdoc/>
		public override string GetLabel(Model model)
		{
			return Pattern2DMaterialType.GetActualLabel(this.PatternType);
		}

		/// <summary>種類が使う一つ目と二つ目のペンの太さの番号を返します。</summary>
		public override IEnumerable<uint> GetPenThicknesses()
		{
			return this.GetPens(pen => pen.ThicknessIsEnabled, this.Pen0Thickness, this.Pen1Thickness);
		}

		/// <summary>種類が使う一つ目と二つ目のペンの線種の番号を返します。</summary>
		public override IEnumerable<uint> GetPenDashStyles()
		{
			return this.GetPens(pen => pen.DashStyleIsEnabled, this.Pen0DashStyle, this.Pen1DashStyle);
		}

		/// <summary>種類が使う一つ目と二つ目のペンの色の番号を返します。</summary>
		public override IEnumerable<uint> GetPenColors()
		{
			return this.GetPens(pen => pen.ColorIsEnabled, this.Pen0Color, this.Pen1Color);
		}

		private IEnumerable<uint> GetPens(Func<Pattern2DMaterialPenSetting, bool> isEnabled, uint pen0, uint pen1)
		{
			var type = this.PatternType;
			if (type.Pen0 != null && isEnabled(type.Pen0))
				yield return pen0;
			if (type.Pen1 != null && isEnabled(type.Pen1))
				yield return pen1;
		}

		/// <inheritdoc/>
		protected override GetMaterialElementOperationContent CreateGetElementOperationContent(GetMaterialElementOperation operation)
		{
			return new GetPattern2DMaterialElementOperationContent(operation);
		}

		/// <inheritdoc/>
		public override ElementBrush CreateBrush(ElementBrushParameter parameter)
		{
			var parameter2D = parameter as ElementBrushParameter2D;
			return parameter2D != null ? this.PatternType.CreateBrush(this, parameter2D) : null;
		}

		/// <inheritdoc/>
		public override ElementPreviewBrush CreatePreviewBrush(Model model, System.Windows.Size size)
		{
			return this.PatternType.CreatePreviewBrush(this, model, size);
		}

		/// <summary>
		/// 模様を、要素の範囲を覆う区画ごとの線に分解します。線は種類の一つ目と二つ目のペンで描かれます。
		/// </summary>
		public override IEnumerable<DisassembledDrawing2D> Disassemble(Model model, OperationElementModifier modifier,
			GetElementBounds2D getElementBounds, Matrix2D? disassembleMatrix)
		{
			var context = new ElementDrawContext2D(model, ElementDrawMethod.Disassemble);
			var parameter = new Pattern2DBrushParameter(context, modifier, getElementBounds);
			var brush = this.PatternType.CreateBrush(this, parameter) as Pattern2DBrush;
			if (brush == null)
				yield break;

			var source = brush.PatternType.CreateBrushSource(brush.DashStyleLength,
				this.Parameter0, this.Parameter1, this.Parameter2, this.Parameter3);
			if (source == null)
				yield break;
			// 区画が潰れていると範囲を覆う区画の数が限りなくなるので、何も分解しません。
			if (brush.Scale.X <= RealType.TinyValue || brush.Scale.Y <= RealType.TinyValue ||
				source.FirstOffset.X <= RealType.TinyValue || source.FirstOffset.Y <= RealType.TinyValue)
				yield break;

			Vector2 topLeft, dx, dy, axisX, axisY;
			IEnumerable<Vector2> positions;
			PatternTiling.ComputeTiling(source, brush.Origin, brush.Angle, brush.Scale,
				matrix => GetElementBounds(modifier, matrix, getElementBounds), disassembleMatrix,
				out topLeft, out positions, out dx, out dy, out axisX, out axisY);
			if (disassembleMatrix.HasValue)
			{
				axisX.TransformVector(disassembleMatrix.Value);
				axisY.TransformVector(disassembleMatrix.Value);
			}

			var pens = new[] {
				new { Setting = this.PatternType.Pen0, Thickness = this.Pen0Thickness, DashStyle = this.Pen0DashStyle, Color = this.Pen0Color, Segments = source.GetFirstSegments(false) },
				new { Setting = this.PatternType.Pen1, Thickness = this.Pen1Thickness, DashStyle = this.Pen1DashStyle, Color = this.Pen1Color, Segments = source.GetSecondSegments(false) },
			};
			foreach (var position in positions)
			{
				foreach (var pen in pens)
				{
					if (pen.Setting == null || pen.Segments == null)
						continue;
					foreach (var line in pen.Segments.OfType<Line2D>())
					{
						// 区画の中の座標 (x, y) は、区画の左下の位置から x 軸と y 軸の向きに進んだ点です。
						var start = position + axisX * line.Origin.X + axisY * line.Origin.Y;
						var vector = axisX * line.Vector.X + axisY * line.Vector.Y;
						yield return new DisassembledLine2D(pen.Thickness, pen.DashStyle, pen.Color, new Line2D(start, vector));
					}
				}
			}
		}

		/// <summary>
		/// 要素の座標系を変えたとき、模様が面に付いて動くように、向き、原点と長さのパラメーターを直します。
		/// </summary>
		public override void ChangeCoordinateSystem2D(OperationElementModifier modifier, CoordinateSystem2D coordinateSystem)
		{
			base.ChangeCoordinateSystem2D(modifier, coordinateSystem);

			Matrix2D? matrix = this.GetChangeCoordinateSysetemMatrix(modifier, coordinateSystem);
			double rotate = 0.0, scaleX = 0.0, scaleY = 0.0;
			this.GetParameters2D(matrix, ref rotate, ref scaleX, ref scaleY);

			Vector2 newOrigin = this.Origin;
			if (this.OriginUnits == MaterialUnits.World && matrix.HasValue)
				newOrigin.TransformPoint(matrix.Value);

			this.ScaleLengthParameters(System.Math.Abs(scaleY));
			this.Direction += rotate;
			this.Origin = newOrigin;
		}

		/// <inheritdoc/>
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			if (this.IsWorldScale)
				element.SetAttribute("IsWorldScale", "true");
			element.SetAttribute("PatternType", Pattern2DMaterialTypes.GetName(this.PatternType));
			SetPen(element, "Pen0Thickness", this.Pen0Thickness);
			SetPen(element, "Pen0DashStyle", this.Pen0DashStyle);
			SetPen(element, "Pen0Color", this.Pen0Color);
			SetPen(element, "Pen1Thickness", this.Pen1Thickness);
			SetPen(element, "Pen1DashStyle", this.Pen1DashStyle);
			SetPen(element, "Pen1Color", this.Pen1Color);
			element.SetAttribute("Parameter0", DoubleType.ToString(this.Parameter0));
			element.SetAttribute("Parameter1", DoubleType.ToString(this.Parameter1));
			element.SetAttribute("Parameter2", DoubleType.ToString(this.Parameter2));
			element.SetAttribute("Parameter3", DoubleType.ToString(this.Parameter3));
			element.SetAttribute("Direction", AngleType.ToString(this.Direction));
			if (this.OriginUnits != MaterialUnits.Relative)
				element.SetAttribute("OriginUnits", this.OriginUnits.ToString());
			if (this.Origin.X != 0 || this.Origin.Y != 0)
				element.SetAttribute("Origin", this.Origin.ToString());
		}

		private static void SetPen(XmlElement element, string name, uint value)
		{
			if (value != 0)
				element.SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// 保存された設定を読み込みます。向きを持たない古い文書では、パラメーターの値を種類に渡して読み直させます。
		/// </summary>
		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);

			this.IsWorldScale = false;
			this.PatternType = Pattern2DMaterialTypes.Lines;
			this.Pen0Thickness = this.Pen0DashStyle = this.Pen0Color = 0;
			this.Pen1Thickness = this.Pen1DashStyle = this.Pen1Color = 0;
			this.Parameter0 = this.Parameter1 = this.Parameter2 = this.Parameter3 = 0;
			this.Direction = 0;
			this.OriginUnits = MaterialUnits.Relative;
			this.Origin = Vector2.Zero;

			var parameterTexts = new string[4];
			bool hasDirection = false;
			foreach (XmlAttribute attribute in element.Attributes)
			{
				string value = attribute.Value;
				uint number;
				double real;
				switch (attribute.Name)
				{
					case "IsWorldScale":
						bool flag;
						if (bool.TryParse(value, out flag))
							this.IsWorldScale = flag;
						break;
					case "PatternType":
						var type = Pattern2DMaterialTypes.GetPatternType(value);
						if (type != null)
							this.PatternType = type;
						break;
					case "Pen0Thickness":
						if (uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
							this.Pen0Thickness = number;
						break;
					case "Pen0DashStyle":
						if (uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
							this.Pen0DashStyle = number;
						break;
					case "Pen0Color":
						if (uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
							this.Pen0Color = number;
						break;
					case "Pen1Thickness":
						if (uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
							this.Pen1Thickness = number;
						break;
					case "Pen1DashStyle":
						if (uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
							this.Pen1DashStyle = number;
						break;
					case "Pen1Color":
						if (uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
							this.Pen1Color = number;
						break;
					case "Parameter0":
					case "Parameter1":
					case "Parameter2":
					case "Parameter3":
						int index = attribute.Name[attribute.Name.Length - 1] - '0';
						parameterTexts[index] = value;
						real = 0;
						if (DoubleType.TryParse(value, ref real))
							this.SetParameter(index, real);
						break;
					case "Direction":
						if (AngleType.TryParse(value, out real))
						{
							this.Direction = real;
							hasDirection = true;
						}
						break;
					case "OriginUnits":
						MaterialUnits units;
						if (Enum.TryParse(value, out units))
							this.OriginUnits = units;
						break;
					case "Origin":
						Vector2 vector;
						if (Vector2.TryParse(value, out vector))
							this.Origin = vector;
						break;
				}
			}

			if (!hasDirection)
			{
				for (int index = 0; index < parameterTexts.Length; index++)
				{
					if (parameterTexts[index] != null)
						this.PatternType.LoadObsoleteParameter(parameterTexts[index], this, index);
				}
			}
		}

		private void SetParameter(int index, double value)
		{
			switch (index)
			{
				case 0: this.Parameter0 = value; break;
				case 1: this.Parameter1 = value; break;
				case 2: this.Parameter2 = value; break;
				default: this.Parameter3 = value; break;
			}
		}

		/// <inheritdoc/>
		protected override bool Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.IsWorldScale);
			data.Add(this.PatternType);
			data.Add(new[] { this.Pen0Thickness, this.Pen0DashStyle, this.Pen0Color, this.Pen1Thickness, this.Pen1DashStyle, this.Pen1Color });
			data.Add(new[] { this.Parameter0, this.Parameter1, this.Parameter2, this.Parameter3 });
			data.Add(this.Direction);
			data.Add(this.OriginUnits);
			data.Add(this.Origin);
			return true;
		}

		/// <inheritdoc/>
		protected override bool Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			this.IsWorldScale = (bool)data[index++];
			this.PatternType = (Pattern2DMaterialType)data[index++];
			var pens = (uint[])data[index++];
			this.Pen0Thickness = pens[0];
			this.Pen0DashStyle = pens[1];
			this.Pen0Color = pens[2];
			this.Pen1Thickness = pens[3];
			this.Pen1DashStyle = pens[4];
			this.Pen1Color = pens[5];
			var parameters = (double[])data[index++];
			this.Parameter0 = parameters[0];
			this.Parameter1 = parameters[1];
			this.Parameter2 = parameters[2];
			this.Parameter3 = parameters[3];
			this.Direction = (double)data[index++];
			this.OriginUnits = (MaterialUnits)data[index++];
			this.Origin = (Vector2)data[index++];
			return true;
		}

		/// <inheritdoc/>
		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("(IsWorldScale, PatternType)\n{0}, {1}", this.IsWorldScale, Pattern2DMaterialTypes.GetName(this.PatternType));
			documentator.AddParagraph("(Pen0)\n{0}, {1}, {2}", this.Pen0Thickness, this.Pen0DashStyle, this.Pen0Color);
			documentator.AddParagraph("(Pen1)\n{0}, {1}, {2}", this.Pen1Thickness, this.Pen1DashStyle, this.Pen1Color);
			documentator.AddParagraph("(Parameters)\n{0}, {1}, {2}, {3}", this.Parameter0, this.Parameter1, this.Parameter2, this.Parameter3);
			documentator.AddParagraph("(Direction)\n{0}", AngleType.ToString(this.Direction));
			documentator.AddParagraph("(OriginUnits, Origin)\n{0}, {1}", this.OriginUnits, this.Origin);
		}

		/// <summary>模様を分解するためだけに、ブラシの値を求めるときの描画のパラメーターです。</summary>
		internal sealed class Pattern2DBrushParameter : ElementBrushParameter2D
		{
			public Pattern2DBrushParameter(ElementDrawContext2D context, OperationElementModifier modifier, GetElementBounds2D getElementBounds)
				: base(context, modifier, ElementStates.None, 0u, getElementBounds)
			{
			}
		}

		/// <summary>模様を分解するためのブラシの値 (点線の長さ、原点、区画の倍率と向き) です。</summary>
		internal sealed class Pattern2DBrush : ElementBrush
		{
			public readonly DrawingPattern2DMaterialType PatternType;
			public readonly double DashStyleLength;
			public readonly Vector2 Origin;
			public readonly Vector2 Scale;
			public readonly double Angle;

			public Pattern2DBrush(DrawingPattern2DMaterialType patternType, double dashStyleLength, Vector2 origin, Vector2 scale, double angle)
			{
				this.PatternType = patternType;
				this.DashStyleLength = dashStyleLength;
				this.Origin = origin;
				this.Scale = scale;
				this.Angle = angle;
			}
		}
	}
}
