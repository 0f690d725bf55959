/*
 * Holds one 3D motion keyframe: a time and a variable-length array of doubles, built from raw
 * values or from Vector3/Vector4 components. Keyframes are written to XML as attributes on a new
 * child element, and Load reads them back by creating an empty keyframe with the internal
 * constructor and then filling it through Deserialize. Clone gives a copy with its own array, and
 * Dump writes both fields to a debug document.
 */
namespace CyteNo.TrendX.VisualModel.Base3D
{
	using System.Diagnostics.CodeAnalysis;
	using System.Xml;
	using CyteNo.TrendX.Collections.Tree;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.VisualModel;

	/// <summary>
	/// 3D運動のキーフレームをあらわします。
	/// </summary>
	public sealed class MotionKeyframe3D
	{
		/// <summary>
		/// <see cref="MotionKeyframe3D"/>を表す自明なZeroを取得します。
		/// </summary>
		public static readonly MotionKeyframe3D InitialZero;
		/// <summary>
		/// <see cref="MotionKeyframe3D"/>を表す自明なOneを取得します。
		/// </summary>
		public static readonly MotionKeyframe3D InitialOne;
		/// <summary>
		/// <see cref="MotionKeyframe3D"/>を表す自明なZを取得します。
		/// </summary>
		public static readonly MotionKeyframe3D InitialZ;
		/// <summary>
		/// Builds three shared keyframes at time zero, each with four components whose fourth
		/// component is 0.
		/// </summary>
		static MotionKeyframe3D()
		{
			double double1 = 0.0;
			InitialZero = new MotionKeyframe3D(double1, new double[] { 0, 0, 0, 0 });
			InitialOne = new MotionKeyframe3D(double1, new double[] { 1, 1, 1, 0 });
			InitialZ = new MotionKeyframe3D(double1, new double[] { 0, 0, 1, 0 });
		}

		/// <summary>
		/// Leaves Time at 0 and Value null; Load uses this constructor before Deserialize sets the
		/// fields.
		/// </summary>
		internal MotionKeyframe3D()
		{
		}

		/// <summary>
		/// パラメータを受け取ってオブジェクトを初期化します。
		/// </summary>
		/// <param name="time">規定値の時間を取得または設定します。</param>
		/// <param name="value">規定値の値を取得または設定します。規定値は可変長で多値予定。</param>
		public MotionKeyframe3D(double time, params double[] value)
			: this()
		{
			// The array is stored by reference, not copied, so later changes to a caller's array
			// show through Value. A null array gives a null Value. The Vector overloads fill 3 or
			// 4 slots: for example, a Vector3 (1,2,3) with 5 gives {1,2,3,5}.
			this.Time = time;
			this.Value = value;
		}

		/// <summary>
		/// パラメータを受け取ってオブジェクトを初期化します。
		/// </summary>
		/// <remarks><see cref="Time"/><see cref="Value"/>を割り当てます。</remarks>
		public MotionKeyframe3D(double time, Vector3 value)
			: this(time, new double[] { value.X, value.Y, value.Z })
		{
		}

		/// <summary>
		/// パラメータを受け取ってオブジェクトを初期化します。
		/// </summary>
		/// <remarks><see cref="Time"/><see cref="Value"/>を割り当てます。</remarks>
		public MotionKeyframe3D(double time, Vector3 value0, double value1)
			: this(time, new double[] { value0.X, value0.Y, value0.Z, value1 })
		{
		}

		/// <summary>
		/// パラメータを受け取ってオブジェクトを初期化します。
		/// </summary>
		/// <remarks><see cref="Time"/><see cref="Value"/>を割り当てます。</remarks>
		public MotionKeyframe3D(double time, Vector4 value)
			: this(time, new double[] { value.X, value.Y, value.Z, value.W })
		{
		}

		private double time;
		private double[] value;

		/// <summary>
		/// 規定値の時間を取得します。
		/// </summary>
		public double Time
		{
			get
			{
				return this.time;
			}
			private set
			{
				this.time = value;
			}
		}

		/// <summary>
		/// 規定値の値を取得します。
		/// </summary>
		public double[] Value
		{
			get
			{
				return this.value;
			}
			private set
			{
				this.value = value;
			}
		}

		internal MotionKeyframe3D Clone()
		{
			double[] value;
			if (this.Value != null)
			{
				// Copies the array so the clone and the original can change their values
				// separately; a shallow Array.Clone is enough for doubles.
				value = (double[])this.Value.Clone();
			}
			else
			{
				value = null;
			}
			return new MotionKeyframe3D(this.Time, value);
		}

		/// <summary>
		/// A single keyframe ends at its own time.
		/// </summary>
		internal double GetEndTime()
		{
			return this.Time;
		}

		internal void Dump(DebuggeeDocumentator p)
		{
			p.AddParagraph(DepthBoundsChangedEventArgs.b("NNPJDNPPLNPM", 5), Time);
			// Without values, only the time line is written.
			if (Value == null)
			{
				return;
			}
			p.AddParagraph(DepthBoundsChangedEventArgs.b("NNPJEOPMONPM", 5), DoubleCollectionType.ToString(Value));
		}

		internal void Save(DocumentStorer p, XmlElement parent, string name)
		{
			XmlElement xmlElement = p.Document.CreateElement(name);
			parent.AppendChild(xmlElement);
			// A zero time and a null value are left out of the element; Deserialize starts from
			// these same defaults, so an absent attribute reads back as 0 or null.
			if (Time != 0)
			{
				xmlElement.SetAttribute(DepthBoundsChangedEventArgs.b("NNPGEKOBHNPM", 17), DoubleType.ToString(Time));
			}
			if (Value != null)
			{
				xmlElement.SetAttribute(DepthBoundsChangedEventArgs.b("NNPGEKOCHNPM", 17), DoubleCollectionType.ToString(Value));
			}
		}

		private void Deserialize(DocumentLoader p, XmlElement xmlElement)
		{
			// Resetting first means attributes missing from the element leave the defaults rather
			// than any earlier state.
			Time = 0.0;
			Value = null;
			object nameAtom = p.GetAtomizedName(DepthBoundsChangedEventArgs.b("NNPGEKOBHNPM", 9));
			object nameAtom2 = p.GetAtomizedName(DepthBoundsChangedEventArgs.b("NNPHEKOCHNPM", 9));
			foreach (XmlAttribute xmlAttribute in xmlElement.Attributes)
			{
				string name = xmlAttribute.Name;
				string value = xmlAttribute.Value;
				// Names are compared by reference, so a match needs GetAtomizedName to return the
				// same string instance the XML document holds for that attribute name. Attributes
				// matching neither name are ignored.
				if (object.ReferenceEquals(name, nameAtom))
				{
					double num3;
					// A value that fails to parse is skipped, leaving the field at its default.
					if (DoubleType.TryParse(value, null, out num3))
					{
						Time = num3;
					}
				}
				else if (object.ReferenceEquals(name, nameAtom2))
				{
					double[] value2;
					if (DoubleCollectionType.TryParse(value, null, out value2))
					{
						Value = value2;
					}
				}
			}
		}

		internal static MotionKeyframe3D Load(DocumentLoader loader, XmlElement xmlElement)
		{
			MotionKeyframe3D motionKeyframe3D = new MotionKeyframe3D();
			motionKeyframe3D.Deserialize(loader, xmlElement);
			return motionKeyframe3D;
		}
	}
}
