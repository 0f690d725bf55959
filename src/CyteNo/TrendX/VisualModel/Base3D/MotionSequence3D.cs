/*
 * Holds one typed animation track, a list of keyframes, and turns it into values on an Entry for a
 * given time. Apply finds the keyframes around that time through DetermineStateFrame. GetState
 * supplies an initial keyframe for times before the first one. Depending on the track type, Apply
 * then copies into the Entry either the current values, a begin/end pair with their times, or a
 * four-keyframe spline window. Save writes the type and keyframes as XML, and Load reads them back
 * through a fresh instance, while Clone and Reverse build new sequences with copied keyframe
 * values. Several sequences can write into the same Entry, so the order in which they are applied
 * decides any shared fields.
 */
namespace CyteNo.TrendX.VisualModel.Base3D {
	using System;
	using System.Linq;
	using System.Collections.Generic;

	using System.Xml;

	using CyteNo.TrendX.Math.Geometry;

	public sealed class MotionSequence3D {
		MotionSequenceType3D type;
		/// <summary>
		/// Expected in ascending Time order, which DetermineStateFrame relies on; a null or empty
		/// array makes Apply do nothing.
		/// </summary>
		MotionKeyframe3D[] keyframes;
		
		internal MotionSequence3D() { }

		/// <summary>
		/// The params array is stored as given, not copied, so a caller that later changes that
		/// array changes this sequence too.
		/// </summary>
		public MotionSequence3D(MotionSequenceType3D type, params MotionKeyframe3D[] keyframes) {
			Type = type;

			Keyframes = keyframes;
		}

		public MotionSequenceType3D Type {
			get { return type; }

			private set { type = value; }
		}

		public MotionKeyframe3D[] Keyframes {
			get { return keyframes; }

			private set { keyframes = value; }
		}

		/// <summary>
		/// Each keyframe is replaced by the result of its own Clone, and a null list stays null.
		/// </summary>
		internal MotionSequence3D Clone() {
			var keyframes = Keyframes == null ? null : Keyframes.Select(kfm=>kfm.Clone()).ToArray();

			return new MotionSequence3D(Type, keyframes);
		}

		/// <summary>
		/// Returns the sequence played backwards: the keyframes in reverse order, each at the time
		/// left until the end of the sequence.
		/// </summary>
		internal MotionSequence3D Reverse() {
			if (Keyframes == null) return new MotionSequence3D(Type, null);

			// Example: with keyframes at times 0, 1 and 3 and an end of 3, the result lists them
			// in reverse with times 0, 2 and 3, so the reversed list is still in ascending order.
			var end = GetEndTime();

			return new MotionSequence3D(Type, Enumerable.Reverse(Keyframes).Select(kfm=>new MotionKeyframe3D(end - kfm.Time, kfm.Value == null ? null : (double[])kfm.Value.Clone())).ToArray());
		}

		/// <summary>
		/// Takes the largest keyframe end time over all keyframes rather than the last keyframe's;
		/// a null or empty list gives 0.
		/// </summary>
		internal double GetEndTime() {
			if (Keyframes == null || Keyframes.Length == 0) return 0;

			return Keyframes.Max(kfm=>kfm.GetEndTime());
		}

		/// <summary>
		/// Finds the keyframe at or before time (begin), the one after it (end), and one neighbour
		/// on each side for the spline cases. Index -1 stands for the initial state that GetState
		/// substitutes.
		/// </summary>
		void DetermineStateFrame(double time, out int beginFrame, out int endFrame, out int previousFrame, out int nextFrame) {
			int begin, end;

			var last = Keyframes.Length - 1;

			// Counts the leading keyframes at or before time. TakeWhile stops at the first later
			// keyframe, so this is the last keyframe not after time only while the list is sorted
			// by Time.
			var temporary = Keyframes.TakeWhile(kfm=>kfm.Time <= time).Count() - 1;

			// Time is before the first keyframe: begin refers to the initial state and end to
			// keyframe 0.
			if (temporary == -1) {
				begin = -1;
				end = 0;
			}
			else if (temporary < last) {
				begin = temporary;
				end = temporary + 1;
			}
			else {
				begin = last;
				end = last;
			}

			beginFrame = begin;
			endFrame = end;
			// Neighbours are clamped instead of running off the ends. Example with times 0, 1, 2:
			// time 1.5 gives begin 1, end 2, previous 0, next 2; time -1 gives -1, 0, -1, 1; time
			// 5 gives 2, 2, 1, 2.
			previousFrame = begin > 0 ? begin - 1 : begin;
			nextFrame = end < last ? end + 1 : last;
		}

		/// <summary>
		/// Only index -1 returns the caller's initial keyframe; any other index reads Keyframes
		/// directly and must be in range.
		/// </summary>
		MotionKeyframe3D GetState(int index, MotionKeyframe3D initial) {
			if (index == -1) return initial;

			return Keyframes[index];
		}

		/// <summary>
		/// Writes into the caller's Entry, so results from several sequences accumulate in one
		/// object. Each case first checks that every keyframe it uses has enough values and returns
		/// before writing anything if one falls short, leaving that part of data as it was. A Type
		/// that matches no case, such as None, writes nothing.
		/// </summary>
		internal void Apply(Entry data, double time) {
			if (Keyframes == null || Keyframes.Length == 0) return;

			int begin, end, previous, next;

			this.DetermineStateFrame(time, out begin, out end, out previous, out next);

			var targetted = data;

			switch (Type) {
				// A step value: only the keyframe at or before time counts, and any nonzero first
				// value means visible.
				case MotionSequenceType3D.Visibility: {
					var currentKeyframe = GetState(begin, MotionKeyframe3D.InitialOne);

					if (currentKeyframe.Value == null) return;
					if (currentKeyframe.Value.Length < 1) return;

					targetted.VisibilityMode = 1;
					targetted.Visible = currentKeyframe.Value[0] != 0;

					break;
				}
				// Like the other single-keyframe cases, only the current keyframe's values are
				// copied, with no times and no look at the next keyframe.
				case MotionSequenceType3D.ScalingCenter: {
					var currentKeyframe = GetState(begin, MotionKeyframe3D.InitialZero);

					if (currentKeyframe.Value == null) return;
					if (currentKeyframe.Value.Length < 3) return;

					targetted.ScalingCenter.X = currentKeyframe.Value[0];
					targetted.ScalingCenter.Y = currentKeyframe.Value[1];
					targetted.ScalingCenter.Z = currentKeyframe.Value[2];

					break;
				}
				case MotionSequenceType3D.ScalingRotation: {
					var currentKeyframe = GetState(begin, MotionKeyframe3D.InitialZ);

					if (currentKeyframe.Value == null) return;
					if (currentKeyframe.Value.Length < 4) return;

					targetted.ScalingRotationAxis.X = currentKeyframe.Value[0];
					targetted.ScalingRotationAxis.Y = currentKeyframe.Value[1];
					targetted.ScalingRotationAxis.Z = currentKeyframe.Value[2];
					targetted.ScalingRotationAngle = currentKeyframe.Value[3];

					break;
				}
				// Copies the bracketing pair together with both times. Before the first keyframe,
				// the begin side and its Time come from the initial keyframe.
				case MotionSequenceType3D.Scaling: {
					var currentKeyframe = GetState(begin, MotionKeyframe3D.InitialOne);
					var nextKeyframe = GetState(end, MotionKeyframe3D.InitialOne);

					if (currentKeyframe.Value == null) return;
					if (currentKeyframe.Value.Length < 3) return;
					if (nextKeyframe.Value == null) return;
					if (nextKeyframe.Value.Length < 3) return;

					// Set to 1 only here; a fresh Entry keeps 0.
					targetted.ScalingMode = 1;
					targetted.ScalingBeginTime = currentKeyframe.Time;
					targetted.ScalingEndTime = nextKeyframe.Time;
					targetted.ScalingBegin.X = currentKeyframe.Value[0];
					targetted.ScalingBegin.Y = currentKeyframe.Value[1];
					targetted.ScalingBegin.Z = currentKeyframe.Value[2];
					targetted.ScalingEnd.X = nextKeyframe.Value[0];
					targetted.ScalingEnd.Y = nextKeyframe.Value[1];
					targetted.ScalingEnd.Z = nextKeyframe.Value[2];

					break;
				}
				case MotionSequenceType3D.RotationCenter: {
					var currentKeyframe = GetState(begin, MotionKeyframe3D.InitialZero);

					if (currentKeyframe.Value == null) return;
					if (currentKeyframe.Value.Length < 3) return;

					targetted.RotationCenter.X = currentKeyframe.Value[0];
					targetted.RotationCenter.Y = currentKeyframe.Value[1];
					targetted.RotationCenter.Z = currentKeyframe.Value[2];

					break;
				}
				case MotionSequenceType3D.RotationAxis: {
					var currentKeyframe = GetState(begin, MotionKeyframe3D.InitialZ);

					if (currentKeyframe.Value == null) return;
					if (currentKeyframe.Value.Length < 3) return;

					targetted.RotationAxis.X = currentKeyframe.Value[0];
					targetted.RotationAxis.Y = currentKeyframe.Value[1];
					targetted.RotationAxis.Z = currentKeyframe.Value[2];

					break;
				}
				// AxisRotation and QuaternionRotation write the same RotationMode, times and
				// angles, using mode 1 and mode 2, so whichever sequence is applied last decides
				// them.
				case MotionSequenceType3D.AxisRotation: {
					var currentKeyframe = GetState(begin, MotionKeyframe3D.InitialZero);
					var nextKeyframe = GetState(end, MotionKeyframe3D.InitialZero);

					if (currentKeyframe.Value == null) return;
					if (currentKeyframe.Value.Length < 1) return;
					if (nextKeyframe.Value == null) return;
					if (nextKeyframe.Value.Length < 1) return;

					targetted.RotationMode = 1;
					targetted.RotationBeginTime = currentKeyframe.Time;
					targetted.RotationEndTime = nextKeyframe.Time;
					targetted.RotationBeginAngle = currentKeyframe.Value[0];
					targetted.RotationEndAngle = nextKeyframe.Value[0];

					break;
				}
				case MotionSequenceType3D.QuaternionRotation: {
					var currentKeyframe = GetState(begin, MotionKeyframe3D.InitialZ);
					var nextKeyframe = GetState(end, MotionKeyframe3D.InitialZ);

					if (currentKeyframe.Value == null) return;
					if (currentKeyframe.Value.Length < 4) return;
					if (nextKeyframe.Value == null) return;
					if (nextKeyframe.Value.Length < 4) return;

					targetted.RotationMode = 2;
					targetted.RotationBeginTime = currentKeyframe.Time;
					targetted.RotationEndTime = nextKeyframe.Time;
					// This case also overwrites RotationAxis, which the RotationAxis case sets as
					// well; the order of application decides which value survives.
					targetted.RotationAxis.X = currentKeyframe.Value[0];
					targetted.RotationAxis.Y = currentKeyframe.Value[1];
					targetted.RotationAxis.Z = currentKeyframe.Value[2];
					targetted.RotationBeginAngle = currentKeyframe.Value[3];
					targetted.RotationEndAxis.X = nextKeyframe.Value[0];
					targetted.RotationEndAxis.Y = nextKeyframe.Value[1];
					targetted.RotationEndAxis.Z = nextKeyframe.Value[2];
					targetted.RotationEndAngle = nextKeyframe.Value[3];

					break;
				}
				case MotionSequenceType3D.Translation: {
					var currentKeyframe = GetState(begin, MotionKeyframe3D.InitialZero);
					var nextKeyframe = GetState(end, MotionKeyframe3D.InitialZero);

					if (currentKeyframe.Value == null) return;
					if (currentKeyframe.Value.Length < 3) return;
					if (nextKeyframe.Value == null) return;
					if (nextKeyframe.Value.Length < 3) return;

					targetted.TranslationMode = 1;
					targetted.TranslationBeginTime = currentKeyframe.Time;
					targetted.TranslationEndTime = nextKeyframe.Time;
					targetted.TranslationBegin.X = currentKeyframe.Value[0];
					targetted.TranslationBegin.Y = currentKeyframe.Value[1];
					targetted.TranslationBegin.Z = currentKeyframe.Value[2];
					targetted.TranslationEnd.X = nextKeyframe.Value[0];
					targetted.TranslationEnd.Y = nextKeyframe.Value[1];
					targetted.TranslationEnd.Z = nextKeyframe.Value[2];

					break;
				}
				// Adds the keyframes just outside the pair, previous before begin and next after
				// end. Because DetermineStateFrame clamps them, they repeat an end keyframe or the
				// initial state at the edges.
				case MotionSequenceType3D.DirectionSpline: {
					var currentKeyframe = GetState(begin, MotionKeyframe3D.InitialZero);
					var nextKeyframe = GetState(end, MotionKeyframe3D.InitialZero);
					var currentPrevious = GetState(previous, MotionKeyframe3D.InitialZero);
					var currentNext = GetState(next, MotionKeyframe3D.InitialZero);

					if (currentKeyframe.Value == null) return;
					if (currentKeyframe.Value.Length < 3) return;
					if (nextKeyframe.Value == null) return;
					if (nextKeyframe.Value.Length < 3) return;
					if (currentPrevious.Value == null) return;
					if (currentPrevious.Value.Length < 3) return;
					if (currentNext.Value == null) return;
					if (currentNext.Value.Length < 3) return;

					targetted.DirectionSplineMode = 1;
					targetted.DirectionSplineBeginTime = currentKeyframe.Time;
					targetted.DirectionSplineEndTime = nextKeyframe.Time;
					targetted.DirectionSplineBegin.X = currentKeyframe.Value[0];
					targetted.DirectionSplineBegin.Y = currentKeyframe.Value[1];
					targetted.DirectionSplineBegin.Z = currentKeyframe.Value[2];
					targetted.DirectionSplineEnd.X = nextKeyframe.Value[0];
					targetted.DirectionSplineEnd.Y = nextKeyframe.Value[1];
					targetted.DirectionSplineEnd.Z = nextKeyframe.Value[2];
					targetted.DirectionSplinePrevious.X = currentPrevious.Value[0];
					targetted.DirectionSplinePrevious.Y = currentPrevious.Value[1];
					targetted.DirectionSplinePrevious.Z = currentPrevious.Value[2];
					targetted.DirectionSplineNext.X = currentNext.Value[0];
					targetted.DirectionSplineNext.Y = currentNext.Value[1];
					targetted.DirectionSplineNext.Z = currentNext.Value[2];

					break;
				}
				// Uses the same four-keyframe window as DirectionSpline, written to the position
				// fields.
				case MotionSequenceType3D.PositionSpline: {
					var currentKeyframe = GetState(begin, MotionKeyframe3D.InitialZero);
					var nextKeyframe = GetState(end, MotionKeyframe3D.InitialZero);
					var currentPrevious = GetState(previous, MotionKeyframe3D.InitialZero);
					var currentNext = GetState(next, MotionKeyframe3D.InitialZero);

					if (currentKeyframe.Value == null) return;
					if (currentKeyframe.Value.Length < 3) return;
					if (nextKeyframe.Value == null) return;
					if (nextKeyframe.Value.Length < 3) return;
					if (currentPrevious.Value == null) return;
					if (currentPrevious.Value.Length < 3) return;
					if (currentNext.Value == null) return;
					if (currentNext.Value.Length < 3) return;

					targetted.PositionSplineMode = 1;
					targetted.PositionSplineBeginTime = currentKeyframe.Time;
					targetted.PositionSplineEndTime = nextKeyframe.Time;
					targetted.PositionSplineBegin.X = currentKeyframe.Value[0];
					targetted.PositionSplineBegin.Y = currentKeyframe.Value[1];
					targetted.PositionSplineBegin.Z = currentKeyframe.Value[2];
					targetted.PositionSplineEnd.X = nextKeyframe.Value[0];
					targetted.PositionSplineEnd.Y = nextKeyframe.Value[1];
					targetted.PositionSplineEnd.Z = nextKeyframe.Value[2];
					targetted.PositionSplinePrevious.X = currentPrevious.Value[0];
					targetted.PositionSplinePrevious.Y = currentPrevious.Value[1];
					targetted.PositionSplinePrevious.Z = currentPrevious.Value[2];
					targetted.PositionSplineNext.X = currentNext.Value[0];
					targetted.PositionSplineNext.Y = currentNext.Value[1];
					targetted.PositionSplineNext.Z = currentNext.Value[2];

					break;
				}
			}
		}

		/// <summary>
		/// Writes the type as a paragraph, then each keyframe inside its own "print" section, in
		/// array order.
		/// </summary>
		internal void Dump(DebuggeeDocumentator dst) {
			var dest = dst;

			dest.AddParagraph("{0}", Type);

			if (Keyframes != null) {
				var keyframes = Keyframes;

				for (var i = 0; i < keyframes.Length; i++) {
					var keyframe = keyframes[i];

					dest.BeginSection("print");
					keyframe.Dump(dst);
					dest.EndSection();
				}
			}
		}

		/// <summary>
		/// Appends a new element named xmlTagName under destParent. The type attribute is left out
		/// for None, which Load reads back as None. Each keyframe becomes a "child" element in
		/// array order.
		/// </summary>
		internal void Save(DocumentStorer dst, XmlElement destParent, string xmlTagName) {
			var dest = dst;

			var xmlDoc = dest.Document;

			var xmlThis = xmlDoc.CreateElement(xmlTagName);

			destParent.AppendChild(xmlThis);

			if (Type != MotionSequenceType3D.None)
				xmlThis.SetAttribute("type", Type.ToString());

			// A null list and an empty array both produce no children, so both load back as a null
			// list.
			if (Keyframes != null) {
				var keyframes = Keyframes;

				for (var i = 0; i < keyframes.Length; i++) {
					var keyframe = keyframes[i];

					keyframe.Save(dest, xmlThis, "child");
				}
			}
		}

		/// <summary>
		/// Resets both properties first, so anything missing from the element ends up as None or
		/// null.
		/// </summary>
		void LoadFrom(DocumentLoader dst, XmlElement xmlThis) {
			Type = MotionSequenceType3D.None;
			Keyframes = null;

			var keyframes = new List<MotionKeyframe3D>();

			var srcEle = xmlThis;

			// Names are compared by reference below, so a match happens only when GetAtomizedName
			// returns the same string instance the document uses for that name.
			var attriTypeAtom = dst.GetAtomizedName("type");
			var childAtom = dst.GetAtomizedName("child");

			foreach (var x in srcEle.Attributes)
			{
				var attr = (XmlAttribute)x;
				var name = attr.Name;
				var value = attr.Value;
				if (object.ReferenceEquals(name, attriTypeAtom))
				{
					MotionSequenceType3D mst;
					// Enum.TryParse without the ignoreCase flag is case-sensitive and also accepts
					// numeric text; text it cannot parse leaves Type at None.
					if (Enum.TryParse<MotionSequenceType3D>(value, out mst))
					{
						Type = mst;
					}
				}
			}

			foreach (var x in srcEle.ChildNodes)
			{
				var childNode = (XmlNode)x;
				// Text, comments and other non-element nodes are skipped, as are elements with any
				// name other than "child".
				if(childNode.NodeType!=XmlNodeType.Element)continue;
				var childEle = (XmlElement)childNode;

				var tagName = childEle.Name;
				if(!object.ReferenceEquals(tagName,childAtom))continue;

				var child = 
					MotionKeyframe3D.Load(dst, childEle);
				keyframes.Add(child);
			}

			// Keyframes stays null when no child element was found.
			if (keyframes.Count != 0)
				Keyframes = keyframes.ToArray();
	
		}

		/// <summary>
		/// Uses the internal parameterless constructor so that LoadFrom alone sets the type and
		/// keyframes.
		/// </summary>
		internal static MotionSequence3D Load(DocumentLoader dst, XmlElement xmlThis) {
			var result = new MotionSequence3D();
			
			result.LoadFrom(dst, xmlThis);

			return result;
		}

		/// <summary>
		/// A mutable record that Apply fills in. Each field keeps its initializer value until a
		/// sequence of the matching type writes it, and the Mode fields stay 0 until then.
		/// </summary>
		internal sealed class Entry {
			public int VisibilityMode;
			public double ScalingRotationAngle;

			public bool Visible = true;

			public Vector3 ScalingCenter = Vector3.Zero;

			public Vector3 ScalingRotationAxis = Vector3.UnitZ;

			public Vector3 RotationCenter = Vector3.Zero;
			public int ScalingMode;
			public int RotationMode;

			public int TranslationMode;
			public double ScalingBeginTime;

			public double ScalingEndTime;
			public double RotationBeginTime;
			public double RotationEndTime;

			public double TranslationBeginTime;
			public double TranslationEndTime;
			public Vector3 ScalingBegin = Vector3.One;
			public Vector3 ScalingEnd = Vector3.One;
			public Vector3 RotationAxis = Vector3.UnitZ;
			public Vector3 RotationEndAxis = Vector3.UnitZ;
		
			public double RotationBeginAngle;

			public double RotationEndAngle;
			public Vector3 TranslationBegin = Vector3.Zero;
			public Vector3 TranslationEnd = Vector3.Zero;
			public int DirectionSplineMode;
			public int PositionSplineMode;
			public double DirectionSplineBeginTime;

			public double DirectionSplineEndTime;
			public Vector3 DirectionSplineBegin = Vector3.Zero;
			public Vector3 DirectionSplineEnd = Vector3.Zero;
			public double PositionSplineBeginTime;
			public double PositionSplineEndTime;

			public Vector3 DirectionSplinePrevious = Vector3.Zero;
			public Vector3 DirectionSplineNext = Vector3.Zero;
			public Vector3 PositionSplineBegin = Vector3.Zero;
			public Vector3 PositionSplineEnd = Vector3.Zero;
			public Vector3 PositionSplinePrevious = Vector3.Zero;
			public Vector3 PositionSplineNext = Vector3.Zero;
		}
	}
}
