/*
 * Holds a timed set of motions that are evaluated together to give per-target visibility and
 * transform states at a point in time. The playback position is InitialTime plus CurrentTime,
 * clamped to the duration. Apply commits that position into InitialTime, and Restore discards the
 * pending CurrentTime. GetState merges the states of every motion aimed at one target. Save and
 * Load round-trip the trigger, the initial time and the motions through XML, writing no attribute
 * for a value that is at its default and reading a missing attribute back as that default.
 */
namespace CyteNo.TrendX.VisualModel.Base3D
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Xml;
	using CyteNo.TrendX.Framework;

	public sealed class Animation3D
	{
		private string _id;
		/// <summary>
		/// Null until Duration is first read, then holds the cached result.
		/// </summary>
		private double? _duration;
		private AnimationTrigger3D _trigger;
		private double _initialTime;
		private double _currentTime;
		private Motion3D[] _motions;

		/// <summary>
		/// Used only by Load, which fills every member through LoadCore.
		/// </summary>
		internal
		Animation3D()
		: base()
		{
		}

		public
		Animation3D(string id, AnimationTrigger3D trigger, double initialTime, params Motion3D[] motions)
		: base()
		{
			this.Id           = id;
			this.Trigger      = trigger;
			this.InitialTime  = initialTime;
			this.Motions      = motions;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Animation3D(string,AnimationTrigger3D,double,params Motion3D[])")]
		public
		Animation3D(string id, bool isRoundTrip, byte repeatCount, AnimationTrigger3D trigger, double initialTime, params Motion3D[] motions)
		: this(id, trigger, initialTime, motions)
		{
		}

		public string
		Id {get {return this._id;} private set {this._id = ((string.IsNullOrEmpty(value)) ? (null) : (value));}}

		public AnimationTrigger3D
		Trigger {get {return this._trigger;} private set {this._trigger = value;}}

		public double
		InitialTime {get {return this._initialTime;} private set {this._initialTime = value;}}

		public double
		CurrentTime {get {return this._currentTime;} set {this._currentTime = value;}}

		/// <summary>
		/// Clamps InitialTime plus CurrentTime into the range 0 to Duration: with InitialTime 1.5,
		/// CurrentTime 2 and Duration 3 the result is 3; with InitialTime 1 and CurrentTime -2 it
		/// is 0.
		/// </summary>
		private double
		ActualTime
		{
			get
			{
				var time     = this.InitialTime+this.CurrentTime;
				var duration = this.Duration;
				if (time <  0.0) {return 0.0;}
				if (time >  duration) {return duration;}
				return time;
			}
		}

		public double
		Duration
		{
			get
			{
				if (!this._duration.HasValue)
				{
					// The longest ActualDuration among the motions, or 0 when there are none; it
					// is computed once and then reused.
					this._duration = (((this.Motions!=null)&&(this.Motions.Length>0)) ? (this.Motions.Max(w => w.ActualDuration)) : (0.0));
				}
				return this._duration.Value;
			}
		}

		public Motion3D[]
		Motions {get {return this._motions;} private set {this._motions = value;}}

		public Animation3D
		Clone()
		{
			Motion3D[] motions = null;
			// The motions are cloned one by one rather than shared, so the copy's motions are
			// distinct objects; CurrentTime is copied after construction because the constructor
			// does not take it.
			if (this.Motions!=null) {motions = this.Motions.Select(w => w.Clone()).ToArray();}
			var result = new Animation3D(this.Id, this.Trigger, this.InitialTime, motions);
			result.CurrentTime = this.CurrentTime;
			return result;
		}

		public AnimationDescription
		GetDescription()
		{
			// Reading Duration here computes and caches it if it has not been read yet.
			var result = default(AnimationDescription);
			{
				result             = new AnimationDescription();
				result.Id          = this.Id;
				result.Duration    = this.Duration;
				result.InitialTime = this.InitialTime;
			}
			return result;
		}

		public bool
		HasMotion(string targetId)
		{
			if (this.Motions==null)
			{
				return false;
			}
			else
			{
				// Compares ids with string equality, so a null targetId matches motions whose
				// TargetId is null.
				return this.Motions.Any(w => w.TargetId==targetId);
			}
		}

		public AnimationState3D
		GetState(string targetId)
		{
			// Stays null when there are no motions or none targets targetId.
			var result           = default(AnimationState3D);
			if (this.Motions!=null)
			{
				var time     = this.ActualTime;
				var duration = this.Duration;
				if (time > duration) {time = (time%duration);}
				for (int i=0; i<this.Motions.Length; i++)
				{
					var motion = this.Motions[i];
					if (motion.TargetId==targetId)
					{
						var state = motion.GetState(time);
						// States are folded in array order, and that order fixes the order of the
						// transform multiplication in Merge.
						result = AnimationState3D.Merge(result, state);
					}
				}
			}
			return result;
		}

		public void
		Apply()
		{
			// ActualTime must be read before CurrentTime is zeroed, since it depends on
			// CurrentTime; the committed value is the clamped position.
			this.InitialTime    = this.ActualTime;
			this.CurrentTime    = 0.0;
		}

		public void
		Restore()
		{
			this.CurrentTime    = 0.0;
		}

		public void
		OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			{
				documentator.AddParagraph(Source.c(363, 3, 7), new []{this.Id});
				documentator.AddParagraph(Source.c(444, 3, 7), new object[]{this.Trigger});
				documentator.AddParagraph(Source.c(527, 3, 7), new object[]{this.InitialTime, this.CurrentTime});
				if (this.Motions!=null)
				{
					var motions = this.Motions;
					for (int i=0; i<motions.Length; i++)
					{
						var motion = motions[i];
						documentator.BeginSection(Source.c(612, 4, 8));
						motion.OutputDebugDocument(documentator);
						documentator.EndSection();
					}
				}
			}
		}

		public void
		Save(DocumentStorer storer, XmlElement element, string name)
		{
			var document = storer.Document;
			var node = document.CreateElement(name);
			element.AppendChild(node);
			// Attributes at their default value are omitted, and LoadCore resets every member to
			// its default before reading, so an omitted attribute reads back unchanged;
			// CurrentTime is never written.
			if (this.Id!=null)
			{
				node.SetAttribute(Source.c(687, 8, 3), this.Id);
			}
			if (this.Trigger!=default(AnimationTrigger3D))
			{
				node.SetAttribute(Source.c(687, 8, 28), this.Trigger.ToString());
			}
			if (this.InitialTime!=0.0)
			{
				node.SetAttribute(Source.c(687, 8, 31), DoubleType.ToString(this.InitialTime));
			}
			if (this.Motions!=null)
			{
				var motions = this.Motions;
				for (int i=0; i<motions.Length; i++)
				{
					var motion = motions[i];
					motion.Save(storer, node, Source.c(687, 8, 33));
				}
			}
		}

		private void
		LoadCore(DocumentLoader loader, XmlElement element)
		{
			{this.Id = default(string); this.Trigger = default(AnimationTrigger3D); this.InitialTime = default(double); this.CurrentTime = default(double); this.Motions = default(Motion3D[]);}
			var motions          = new List<Motion3D>();
			var idName           = loader.GetAtomizedName(Source.c(363, 3, 7));
			var triggerName      = loader.GetAtomizedName(Source.c(444, 3, 7));
			var initialTimeName  = loader.GetAtomizedName(Source.c(527, 3, 7));
			var motionName       = loader.GetAtomizedName(Source.c(526, 3, 6));
			// Names are compared by reference, so this relies on the loader returning the same
			// string instances the document's name table gives to attribute and element names.
			foreach (XmlAttribute attribute in element.Attributes)
			{
				var attributeName  = attribute.Name;
				var attributeValue = attribute.Value;
				if (object.ReferenceEquals(attributeName, idName))
				{
					this.Id = attributeValue;
				}
				else if (object.ReferenceEquals(attributeName, triggerName))
				{
					var trigger = default(AnimationTrigger3D);
					if (Enum.TryParse(attributeValue, out trigger))
					{
						this.Trigger = trigger;
					}
				}
				else if (object.ReferenceEquals(attributeName, initialTimeName))
				{
					double initialTime = 0.0;
					if (DoubleType.TryParse(attributeValue, ref initialTime))
					{
						this.InitialTime = initialTime;
					}
				}
			}
			foreach (XmlNode child in element.ChildNodes)
			{
				if (child.NodeType==XmlNodeType.Element)
				{
					var childElement = (XmlElement)child;
					var childName    = childElement.Name;
					if (object.ReferenceEquals(childName, motionName))
					{
						var motion = Motion3D.Load(loader, childElement);
						motions.Add(motion);
					}
				}
			}
			// With no motion children Motions stays null rather than an empty array, matching
			// Save, which writes nothing for null.
			if (motions.Count!=0)
			{
				this.Motions = motions.ToArray();
			}
		}

		public static Animation3D
		Load(DocumentLoader loader, XmlElement element)
		{
			var result = new Animation3D();
			result.LoadCore(loader, element);
			return result;
		}
	}
}
