/*
 * Describes an animated motion of the target named by TargetId, built from MotionSequence3D
 * sequences, and turns a time value into visibility and a transform matrix. GetState folds the
 * time into one period, lets every sequence write its settings into a shared Entry, then turns
 * those settings into one Matrix4. Duration and ActualDuration are worked out on first read and
 * cached, which holds because Sequences is set only while the object is built. Save writes the
 * object to XML and Load reads it back; Read resets every value first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Base3D
{
  /// <summary>
  /// モーションを表現します。
  /// </summary>
  public sealed class Motion3D
  {
    /// <summary>
    /// Starts at 1 so an instance made by the parameterless constructor and filled by Read is never
    /// left at zero repeats.
    /// </summary>
    private byte repeatCount = 1;
    /// <summary>
    /// Both caches stay null until first read; nothing clears them, so they stay right only because
    /// Sequences never changes after the object is built.
    /// </summary>
    double? duration;
    double? actualDuration;
    string targetId;
    bool isRoundTrip;
    MotionSequence3D[] sequences;

    internal Motion3D() { }

    /// <summary>
    /// モーションを初期化します。
    /// </summary>
    public Motion3D(string targetId, bool isRoundTrip, byte repeatCount, params MotionSequence3D[] sequences)
    {
      this.TargetId = targetId;
      this.IsRoundTrip = isRoundTrip;
      this.RepeatCount = repeatCount;
      this.Sequences = sequences;
    }

    /// <summary>
    /// モーションを初期化します。
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never),
     Obsolete("Motion3D(string,bool,byte,params MotionSequence3D[])")]
    public Motion3D(string targetId, params MotionSequence3D[] sequences)
      : this(targetId, false, 1, sequences)
    {
    }

    /// <summary>
    /// 設計情報と利用者定義の情報を関連付けるための識別子を取得します。
    /// </summary>
    public string TargetId
    {
      get { return this.targetId; }
      private set { this.targetId = value; }
    }

    /// <summary>
    /// モーションが往復運動であるかどうかを取得します。
    /// </summary>
    public bool IsRoundTrip
    {
      get { return this.isRoundTrip; }
      private set { this.isRoundTrip = value; }
    }

    /// <summary>
    /// モーションの繰り返し回数を取得します。
    /// </summary>
    public byte RepeatCount
    {
      get { return this.repeatCount; }
      // 無値である場合は初期化忘れとみなし，かならず 1 以上の値とする．
      private set { this.repeatCount = value == 0 ? (byte)1 : value; }
    }

    /// <summary>
    /// 状態推移の最大経過時間を取得します。
    /// </summary>
    public double Duration
    {
      // Uses the latest end time of any sequence, or 0 when there are no sequences; for ends of 3
      // and 5 the value is 5.
      get
      {
        if (!this.duration.HasValue)
          this.duration = this.Sequences == null
            ? 0
            : this.Sequences.Max(seq => seq.GetEndTime());
        return this.duration.Value;
      }
    }

    /// <summary>
    /// 順往復運動と繰り返し回数による調整を加えた持続時間を取得します。
    /// </summary>
    internal double ActualDuration
    {
      get
      {
        if (!this.actualDuration.HasValue)
        {
          // With a period of 5, round trip and RepeatCount 3, the value is 5 × 2 × 3 = 30.
          var value = this.Duration;
          // 順往復は持続時間を 2 倍とし，かつ繰り返し回数によるさらなる調整を加える．
          if (this.IsRoundTrip)
            value *= 2;
          value *= this.repeatCount;
          this.actualDuration = value;
        }
        return this.actualDuration.Value;
      }
    }

    /// <summary>
    /// 各モーションシーケンスを取得します。
    /// </summary>
    public MotionSequence3D[] Sequences
    {
      get { return this.sequences; }
      private set { this.sequences = value; }
    }

    /// <summary>
    /// Copies each sequence through its own Clone and keeps a null array as null; the new object
    /// works out its cached durations again.
    /// </summary>
    internal Motion3D Clone()
    {
      var sequences = this.Sequences == null ? null : this
        .Sequences
        .Select(seq => seq.Clone())
        .ToArray();
      return new Motion3D(this.TargetId, this.IsRoundTrip, this.RepeatCount, sequences);
    }

    /// <summary>
    /// Reverses each sequence but keeps the target, round-trip flag and repeat count unchanged.
    /// </summary>
    internal Motion3D Reverse()
    {
      var sequences = this.Sequences == null ? null : this
        .Sequences
        .Select(seq => seq.Reverse())
        .ToArray();
      return new Motion3D(this.TargetId, this.IsRoundTrip, this.RepeatCount, sequences);
    }

    /// <summary>
    /// Unclamped position of time within from..to; time 3 in 2..6 gives 0.25. Callers compare from
    /// and to first, so the divisor is never zero here.
    /// </summary>
    static double CalcRatio(double time, double from, double to)
    {
      return (time - from) / (to - from);
    }

    /// <summary>
    /// 指定時刻での状態を演算・取得します。
    /// </summary>
    public AnimationState3D GetState(double time)
    {
      if (this.Sequences == null)
        return null;

      // One-way example with period 4: time 10 becomes 2, while time 4 itself stays 4 so the end
      // state holds. Round-trip example: time 6 becomes 6 % 8 = 6, which is past 4, so it folds
      // back to 8 − 6 = 2.
      var period = this.Duration;
      if (this.IsRoundTrip)
      {
        // 往路の後は時間を折り返して復路とする．
        time %= period * 2;
        if (time > period)
          time = period * 2 - time;
      }
      else if (time > period)
        time %= period;

      // Each sequence, in array order, writes what applies at this time into the one Entry.
      var options = new MotionSequence3D.Entry();
      foreach (var seq in this.Sequences)
        seq.Apply(options, time);

      var isVisibilitySpecified = false;
      var isTransformed = false;
      var isVisible = true;
      var transform = Matrix4.Identity;

      // visibility
      if (options.VisibilityMode == 1)
      {
        isVisible = options.Visible;
        isVisibilitySpecified = true;
      }

      // scale
      if (options.ScalingMode == 1)
      {
        var axis = options.ScalingRotationAxis;
        // An axis too small to define a direction falls back to the Z axis.
        if (axis.IsTiny)
          axis = Vector3.UnitZ;
        var scale = options.ScalingBegin;
        // With equal begin and end times the begin value is used as is, which avoids dividing by
        // zero.
        if (options.ScalingBeginTime != options.ScalingEndTime)
          scale = Vector3.Lerp(scale, options.ScalingEnd,
            CalcRatio(time, options.ScalingBeginTime, options.ScalingEndTime));
        var center = options.ScalingCenter;
        var rotation = Quaternion.Rotation(axis, options.ScalingRotationAngle);
        // Steps are multiplied onto the right of the total, so the parts combine in the order
        // scale, rotate, translate, direction, position.
        transform *= Matrix4.Translation(-center);
        // Wrapping the scale between the inverse rotation and the rotation makes the factors act
        // along the rotated axes, with the center as the fixed point.
        transform *= Matrix4.Rotation(-rotation);
        transform *= Matrix4.Scaling(scale);
        transform *= Matrix4.Rotation(rotation);
        transform *= Matrix4.Translation(center);
        isTransformed = true;
      }

      // rotate
      switch (options.RotationMode)
      {
        // Mode 1 turns about one fixed axis and blends the angle in a straight line between the
        // begin and end angles.
        case 1:
          {
            var axis = options.RotationAxis;
            if (axis.IsTiny)
              axis = Vector3.UnitZ;
            var angle = options.RotationBeginAngle;
            if (options.RotationBeginTime != options.RotationEndTime)
              angle = RealType.Lerp(angle, options.RotationEndAngle,
                CalcRatio(time, options.RotationBeginTime, options.RotationEndTime));
            var center = options.RotationCenter;
            var rotation = Quaternion.Rotation(axis, angle);
            transform *= Matrix4.Translation(-center);
            transform *= Matrix4.Rotation(rotation);
            transform *= Matrix4.Translation(center);
            isTransformed = true;
            break;
          }
        // Mode 2 builds quaternions for the begin and end axis-angle pairs and blends them with
        // Slerp, so the axis can change during the motion.
        case 2:
          {
            var fromAxis = options.RotationAxis;
            var toAxis = options.RotationEndAxis;
            if (fromAxis.IsTiny)
              fromAxis = Vector3.UnitZ;
            if (toAxis.IsTiny)
              toAxis = Vector3.UnitZ;
            var rotation = Quaternion.Rotation(fromAxis, options.RotationBeginAngle);
            if (options.RotationBeginTime != options.RotationEndTime)
            {
              var ratio = CalcRatio(time, options.RotationBeginTime, options.RotationEndTime);
              var target = Quaternion.Rotation(toAxis, options.RotationEndAngle);
              rotation = Quaternion.Slerp(rotation, target, ratio);
            }
            var center = options.RotationCenter;
            transform *= Matrix4.Translation(-center);
            transform *= Matrix4.Rotation(rotation);
            transform *= Matrix4.Translation(center);
            isTransformed = true;
            break;
          }
      }

      // translate
      if (options.TranslationMode == 1)
      {
        var translation = options.TranslationBegin;
        if (options.TranslationBeginTime != options.TranslationEndTime)
          translation = Vector3.Lerp(translation, options.TranslationEnd,
            CalcRatio(time, options.TranslationBeginTime, options.TranslationEndTime));
        transform *= Matrix4.Translation(translation);
        isTransformed = true;
      }

      // euler rotate
      if (options.DirectionSplineMode == 1)
      {
        var angles = options.DirectionSplineBegin;
        // Catmull-Rom spline through the previous, begin, end and next keys, using the ratio
        // within the begin to end span.
        if (options.DirectionSplineBeginTime != options.DirectionSplineEndTime)
          angles = Vector3.CatmullRom(options.DirectionSplinePrevious, angles, options.DirectionSplineEnd, options.DirectionSplineNext,
            CalcRatio(time, options.DirectionSplineBeginTime, options.DirectionSplineEndTime));
        // Angle Z goes to the X rotation, the negated Y to the Y rotation, and X to the Z
        // rotation.
        transform *= Matrix4.RotationX(angles.Z)
                   * Matrix4.RotationY(-angles.Y)
                   * Matrix4.RotationZ(angles.X);
        isTransformed = true;
      }

      // path
      if (options.PositionSplineMode == 1)
      {
        var position = options.PositionSplineBegin;
        if (options.PositionSplineBeginTime != options.PositionSplineEndTime)
          position = Vector3.CatmullRom(options.PositionSplinePrevious, position, options.PositionSplineEnd, options.PositionSplineNext,
            CalcRatio(time, options.PositionSplineBeginTime, options.PositionSplineEndTime));
        transform *= Matrix4.Translation(position);
        isTransformed = true;
      }

      // Null means no sequence set visibility or a transform; a state with a null matrix means
      // only visibility was set.
      if (!isVisibilitySpecified && !isTransformed)
        return null;

      return new AnimationState3D(isVisible, isTransformed ? new Matrix4?(transform) : null);
    }

    /// <summary>
    /// デバッグ用の文書にモーションの内容を出力します。
    /// </summary>
    internal void OutputDebugDocument(DebuggeeDocumentator documentator)
    {
      // Writes the target, then the round-trip flag and repeat count, then each sequence in its
      // own section.
      documentator.AddParagraph("", new object[] { this.TargetId });
      documentator.AddParagraph("", new object[] { this.IsRoundTrip, this.RepeatCount });
      if (this.Sequences == null)
        return;
      foreach (var seq in this.Sequences)
      {
        documentator.BeginSection("");
        seq.Dump(documentator);
        documentator.EndSection();
      }
    }

    /// <summary>
    /// モーションを XML 要素として保存します。
    /// </summary>
    internal void Save(DocumentStorer storer, XmlElement parent, string name)
    {
      var document = storer.Document;
      var element = document.CreateElement(name);
      parent.AppendChild(element);

      // Attributes at their default values (no target, one-way, one repeat) are left out; Read
      // starts from those same defaults, so the values come back unchanged.
      if (this.TargetId != null)
        element.SetAttribute("", this.TargetId);
      if (this.IsRoundTrip)
        element.SetAttribute("", this.IsRoundTrip.ToString());
      if (this.RepeatCount != 1)
        element.SetAttribute("", this.RepeatCount.ToString());

      if (this.Sequences == null)
        return;
      foreach (var seq in this.Sequences)
        seq.Save(storer, element, "");
    }

    void Read(DocumentLoader loader, XmlElement element)
    {
      // Resets to defaults so that any attribute left out, or one that fails to parse, keeps its
      // default value.
      this.TargetId = null;
      this.IsRoundTrip = false;
      this.RepeatCount = 1;
      this.Sequences = null;

      var sequences = new List<MotionSequence3D>();
      var targetIdName = loader.GetAtomizedName("");
      var isRoundTripName = loader.GetAtomizedName("");
      var repeatCountName = loader.GetAtomizedName("");
      var sequenceName = loader.GetAtomizedName("");

      foreach (XmlAttribute attribute in element.Attributes)
      {
        var name = attribute.Name;
        var value = attribute.Value;
        // Reference comparison works only if GetAtomizedName returns the same string instance the
        // document uses for that name; an attribute spelled the same but not atomized would not
        // match.
        if (object.ReferenceEquals(name, targetIdName))
          this.TargetId = value;
        else if (object.ReferenceEquals(name, isRoundTripName))
        {
          bool isRoundTrip;
          if (bool.TryParse(value, out isRoundTrip))
            this.IsRoundTrip = isRoundTrip;
        }
        else if (object.ReferenceEquals(name, repeatCountName))
        {
          byte repeatCount;
          // A parsed 0 becomes 1 through the RepeatCount setter; text outside 0 to 255 fails to
          // parse and leaves 1.
          if (byte.TryParse(value, out repeatCount))
            this.RepeatCount = repeatCount;
        }
      }

      foreach (XmlNode node in element.ChildNodes)
      {
        // Text, comment and other non-element nodes are skipped.
        if (node.NodeType != XmlNodeType.Element)
          continue;
        var child = (XmlElement)node;
        if (object.ReferenceEquals(child.Name, sequenceName))
          sequences.Add(MotionSequence3D.Load(loader, child));
      }

      // With no sequence elements, Sequences stays null, so Duration is 0 and GetState returns
      // null.
      if (sequences.Count != 0)
        this.Sequences = sequences.ToArray();
    }

    /// <summary>
    /// XML 要素からモーションを読み込みます。
    /// </summary>
    internal static Motion3D Load(DocumentLoader loader, XmlElement element)
    {
      // The parameterless constructor leaves every value empty, and Read fills them all in.
      var motion = new Motion3D();
      motion.Read(loader, element);
      return motion;
    }
  }
}
