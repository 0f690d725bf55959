/*
 * Defines a 2D material that fills an element with up to four sets of parallel hatch lines, each
 * with its own pen, origin, direction and spacing. The material keeps the lines plus a shared
 * direction and origin, saves and loads them as XML attributes and child elements, and supports
 * clone, undo backup/restore and coordinate-system changes. When drawing, CreateBrush resolves
 * each line's pen indices into a PenStyle and then calls the inner CreateBrush2D. That method
 * turns each visible line into a DrawnLine in section space and wraps the DrawnLines in a brush
 * chosen by the type of the parameter. Disassemble and CreatePreviewBrush reuse that path with
 * their own parameter types.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System;
  using CyteNo.TrendX.Math.Geometry;
  using CyteNo.TrendX.Collections.Extended;

  using System.Diagnostics.CodeAnalysis;
  using System.Windows;
  using System.Xml;
  using System.Collections.Generic;
  using System.Linq;
  using System.ComponentModel;
  using CyteNo.TrendX.Framework;
  using CyteNo.TrendX.VisualModel.Base2D;
  using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
  using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
  using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
  using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
  using CyteNo.TrendX.Math.Geometry2D;

  public sealed class Lines2DMaterial : Material
  {
    /// <summary>
    /// Cap on how many entries of Lines take part in drawing, saving, debug output and pen queries;
    /// the Lines array itself may hold more.
    /// </summary>
    public static readonly int LinesMaxCount;

    static Lines2DMaterial()
    {
      LinesMaxCount = 4;
    }
    /// <summary>
    /// One line after placement, in the section space passed to the brush; Index points back into
    /// Lines so Disassemble can recover the line's pen indices.
    /// </summary>
    internal struct DrawnLine
    {
      public readonly int Index;
      public readonly double Thickness;
      public readonly double[] DashStyle;
      public readonly uint Color;
      public readonly Vector2 Origin3;
      public readonly double Direction2;
      public readonly Vector2 Position;

      public DrawnLine(int index, PenStyle penStyle, Vector2 origin, double direction, Vector2 position)
      {
        Index = index;
        Thickness = penStyle.Thickness;
        DashStyle = penStyle.DashStyles;
        Color = penStyle.Color;
        Origin3 = origin;
        Direction2 = direction;
        Position = position;
        // The dash array is cloned so the brush does not share the array held by the PenStyle; a
        // null or empty array is kept as it is.
        if (DashStyle != null && DashStyle.Length != 0)
        {
          DashStyle = (double[])DashStyle.Clone();
        }
      }
    }
    /// <summary>
    /// Marker parameter: when CreateBrush2D receives it, it returns a LinesBrush holding the raw
    /// DrawnLines instead of a device brush; the base gets default states and zero for its uint
    /// argument.
    /// </summary>
    private sealed class LinesBrushParameter : ElementBrushParameter2D
    {

      public LinesBrushParameter(ElementDrawContext2D context, OperationElementModifier modifier, 
        Material.GetElementBounds2D getElementBounds)
        : base(context, modifier, default(ElementStates), 0u, getElementBounds)
      {
      }
    }
    private sealed class LinesBrush : ElementBrush
    {
      public readonly DrawnLine[] Items;
      public LinesBrush(DrawnLine[] items) { Items = items; }
    }

    /// <summary>
    /// Pen fields are indices resolved through the model's pen maps, not literal values; Origin is
    /// in line units and is scaled by pitch scale at draw time, and Pitch is the spacing between
    /// parallel copies.
    /// </summary>
    public struct Line
    {
      private uint penThickness;
      private uint penDashStyle;
      private uint penColor;
      private Vector2 origin;
      private double direction;
      private double pitch;
      public Line(uint penThickness, uint penDashStyle, uint penColor, 
        Vector2 origin, double direction, double pitch)
      {
        this.penThickness = penThickness;
        this.penDashStyle = penDashStyle;
        this.penColor = penColor;
        this.origin = origin;
        this.direction = direction;
        this.pitch = pitch;
      }

      public uint PenThickness
      {
        get { return penThickness; }
        set { penThickness = value; }
      }

      public uint PenDashStyle
      {
        get { return penDashStyle; }
        set { penDashStyle = value; }
      }

      public uint PenColor
      {
        get { return penColor; }
        set { penColor = value; }
      }

      public Vector2 Origin
      {
        get { return origin; }
        set { origin = value; }
      }

      public double Direction
      {
        get { return direction; }
        set { direction = value; }
      }

      public double Pitch
      {
        get { return pitch; }
        set { pitch = value; }
      }


      /// <summary>
      /// Kept as an alias that reads and writes Direction; LoadXml also accepts a separate
      /// attribute name and stores it into Direction.
      /// </summary>
      [Obsolete("Direction")]
      [EditorBrowsable(EditorBrowsableState.Never)]
      public double Angle
      {
        get { return Direction; }
        set { Direction = value; }
      }

      /// <summary>
      /// Writes one child element and sets an attribute only when the value differs from the
      /// default LoadXml restores (zero pens, zero origin and direction, pitch 1), so defaults are
      /// absent from the XML.
      /// </summary>
      internal void SaveXml(DocumentStorer storer, 
        XmlElement parent, string name)
      {
        var document = storer.Document;
        var element = document.CreateElement(name);

        parent.AppendChild(element);

        var key = 0;

        if (PenThickness != 0u)
        {
          element.SetAttribute(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), PenThickness.ToString());
        }

        if (PenDashStyle != 0u)
        {
          element.SetAttribute(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), PenDashStyle.ToString());
        }

        if (PenColor != 0u)
        {
          element.SetAttribute(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), PenColor.ToString());
        }

        if (Origin.X != 0d || Origin.Y != 0d)
        {
          element.SetAttribute(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), Origin.ToString());
        }

        if (Direction != 0d)
        {
          element.SetAttribute(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), AngleType.ToString(Direction));
        }

        if (Pitch != 1d)
        {
          element.SetAttribute(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), DoubleType.ToString(Pitch));
        }

      }

      /// <summary>
      /// All fields are reset to defaults before the attributes are read, so a missing attribute or
      /// one that fails to parse leaves the default in place rather than an earlier value.
      /// </summary>
      internal void LoadXml(DocumentLoader loader,
          XmlElement element)
      {
        var key = 11;
        var number = 0u;
        var real = 0.0;
        var vector = new Vector2();
        object name;
        string value;
        PenThickness = 0u;
        PenDashStyle = 0u;
        PenColor = 0u;
        Origin = Vector2.Zero;
        Direction = 0d;
        Pitch = 1d;
        object penThicknessName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
        object penDashStyleName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
        object penColorName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
        object originName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
        object directionName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
        object pitchName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
        object angleName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));

        // Names are compared with == on object, which is reference equality, so a match needs the
        // very same instance the loader handed out as the atomized name.
        foreach (XmlAttribute attribute in element.Attributes)
        {
          name = attribute.Name;
          value = attribute.Value;
          if (name == penThicknessName)
          {
            if (!uint.TryParse(value, out number))
            {
              continue;
            }
            PenThickness = number;
          }
          else if (name == penDashStyleName)
          {
            if (!uint.TryParse(value, out number))
            {
              continue;
            }
            PenDashStyle = number;
          }
          else if (name == penColorName)
          {
            if (!uint.TryParse(value, out number))
            {
              continue;
            }
            PenColor = number;
          }
          else if (name == originName)
          {
            if (!Vector2.TryParse(value, out vector))
            {
              continue;
            }
            Origin = vector;
          }
          else if (name == directionName || name == angleName)
          {
            if (!AngleType.TryParse(value, out real))
            {
              continue;
            }
            Direction = real;
          }
          else if (name == pitchName)
          {
            if (!DoubleType.TryParse(value, ref real))
            {
              continue;
            }
            Pitch = real;
          }
        }

      }

      /// <summary>
      /// Writes two debug paragraphs: the three pen indices, then origin, direction as an angle
      /// string, and pitch.
      /// </summary>
      internal void OutputDebug(DebuggeeDocumentator documentator)
      {
        var key = 10;
        documentator.AddParagraph(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), PenThickness, PenDashStyle, PenColor);
        documentator.AddParagraph(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), Origin, AngleType.ToString(Direction), Pitch);
      }

      /// <summary>
      /// Compares arrays element by element: pen indices must match exactly and the doubles must
      /// differ by a tiny amount only. Two nulls are equal, one null is not, and different lengths
      /// are not.
      /// </summary>
      public sealed class ObviousEqualityComparer : IEqualityComparer<Line[]>
      {
        bool IEqualityComparer<Line[]>.Equals(Line[] x, Line[] y)
        {
          var index = 0;
          var left = default(Line);
          var right = default(Line);
          var difference = 0L;
          var delta = 0.0;

          if (x == null)
          {
            return y == null;
          }
          else if (y == null)
          {
            return false;
          }
          else if (x.Length != y.Length)
          {
            return false;
          }

          for (index = 0 ; index < x.Length ; index++)
          {
            left = x[index];
            right = y[index];
            // The uint subtraction runs before widening to long, so it wraps, but it is still zero
            // exactly when the two values are equal.
            difference = left.PenThickness - right.PenThickness;
            if (difference != 0L)
            {
              return false;
            }
            difference = left.PenDashStyle - right.PenDashStyle;
            if (difference != 0L)
            {
              return false;
            }
            difference = left.PenColor - right.PenColor;
            if (difference != 0L)
            {
              return false;
            }
            delta = left.Origin.X - right.Origin.X;
            if (!RealType.IsTiny(delta))
            {
              return false;
            }
            delta = left.Origin.Y - right.Origin.Y;
            if (!RealType.IsTiny(delta))
            {
              return false;
            }
            delta = left.Direction - right.Direction;
            if (!RealType.IsTiny(delta))
            {
              return false;
            }
            delta = left.Pitch - right.Pitch;
            if (!RealType.IsTiny(delta))
            {
              return false;
            }
          }
          return true;
        }

        /// <summary>
        /// Hashing is not supported, so this comparer works for direct Equals calls but not as the
        /// comparer of a hashed collection.
        /// </summary>
        int IEqualityComparer<Line[]>.GetHashCode(Line[] obj)
        {
          throw new NotSupportedException();
        }
      }
    }

    /// <summary>
    /// Backing fields: bv is IsWorldScale, bw is Lines, bu is OriginUnits (default Relative), bx is
    /// Direction, bz is Origin.
    /// </summary>
    private bool bv;
    private Line[] bw;
    private MaterialUnits bu = MaterialUnits.Relative;
    private double bx;
    private Vector2 bz;
    /// <summary>
    /// Full constructor used by Clone so that the frame visibility and feel copied from the source
    /// reach the base class.
    /// </summary>
    private Lines2DMaterial(
      bool frameIsVisible,
      MaterialFeel feel,
      bool isWorldScale,
      Line[] lines,
      double direction,
      MaterialUnits originUnits,
      Vector2 origin)
      : base(false, frameIsVisible, feel)
    {
      IsWorldScale = isWorldScale;
      Lines = lines;
      Direction = direction;
      OriginUnits = originUnits;
      Origin = origin;
    }

    /// <summary>
    /// Public constructor: the frame is visible and there is no feel.
    /// </summary>
    public Lines2DMaterial(
      bool isWorldScale,
      Line[] lines,
      double direction,
      MaterialUnits originUnits,
      Vector2 origin)
      : this(true, null, isWorldScale, lines, direction, originUnits, origin)
    {
    }
    
    /// <summary>
    /// Leaves Lines null, Direction 0, OriginUnits Relative and Origin zero, matching the defaults
    /// LoadCore restores.
    /// </summary>
    public Lines2DMaterial()
      : base(false, true, null)
    {
    }

    /// <summary>
    /// Older signature without a direction; it forwards with direction 0.
    /// </summary>
    [Obsolete(@"Lines2DMaterial(bool,Line[],double,MaterialUnits,Vector2)")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Lines2DMaterial(
      bool isWorldScale,
      Line[] lines,
      MaterialUnits originUnits,
      Vector2 origin)
      : this(isWorldScale, lines, 0.0, originUnits, origin)
    {
    }

    public bool IsWorldScale
    {
      get { return bv; }
      set { bv = value; }
    }

    public Line[] Lines
    {
      get { return bw; }
      set { bw = value; }
    }
    public bool HasLines
    {
      get { return Lines != null && Lines.Length > 0; }
    }

    /// <summary>
    /// Number of lines actually used: for example, six lines give 4 and a null or empty array gives
    /// 0. The preview and brush loops rely on it to stay within both Lines and the cap.
    /// </summary>
    public int ActualLinesCount
    {
      get { return HasLines ? Math.Min(Lines.Length, Lines2DMaterial.LinesMaxCount) : 0; }
    }

    public IEnumerable<Line> ActualLines
    {
      get { return HasLines ? Lines.Take(Lines2DMaterial.LinesMaxCount) : Enumerable.Empty<Line>(); }
    }

    public double Direction
    {
      get { return bx; }
      set { bx = value; }
    }

    public MaterialUnits OriginUnits
    {
      get{return this.bu ;}
      set{this.bu =value ;}
    }

    public Vector2 Origin
    {
      get { return bz; }
      set { bz = value; }
    }

    /// <summary>
    /// The feel and the Lines array are copied, so edits to the copy's Line structs do not reach
    /// the original; an empty Lines array comes back as null.
    /// </summary>
    public override Material Clone()
    {
      var feel = null as MaterialFeel;
      
      if (this.Feel != null)
      {
        feel = this.Feel.Clone();
      }
      Line[] lines;
      if (HasLines)
      {
        lines = (Line[])Lines.Clone();
      }
      else
      {
        lines=null;
      }
      return new Lines2DMaterial(this.FrameIsVisible, feel, this.IsWorldScale, lines, this.Direction, this.OriginUnits, this.Origin);
    }

    /// <summary>
    /// Attributes are written only when non-default, mirroring the reset in LoadCore; only
    /// ActualLines are written, so lines past the cap are dropped on save.
    /// </summary>
    protected override void SaveCore(DocumentStorer storer, XmlElement element)
    {
      base.SaveCore(storer, element);
      int key = 2;

      if (this.IsWorldScale)
      {
        element.SetAttribute(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), this.IsWorldScale.ToString());
      }
      if (this.Direction != 0)
      {
        element.SetAttribute(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key),AngleType.ToString(this.Direction));
      }
      if (this.OriginUnits != MaterialUnits.Relative)
      {
        element.SetAttribute(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), this.OriginUnits.ToString());
      }
      if (this.Origin.X != 0d || this.Origin.Y != 0d)
      {
        element.SetAttribute(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), this.Origin.ToString());
      }
      foreach (Line li in this.ActualLines)
      {
        li.SaveXml(storer, element, TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
      }
    }

    /// <summary>
    /// Properties are reset to defaults before reading, so absent or unparsable attributes give
    /// defaults.
    /// </summary>
    protected override void LoadCore(DocumentLoader loader, XmlElement element)
    {
      var key = 14;
      var isWorldScale = false;
      var direction = 0.0;
      var origin = new Vector2();
      MaterialUnits originUnits;
      object name;
      string value;
      var lines = default(List<Line>);
      var child = default(XmlElement);
      Line line;
      
      base.LoadCore(loader, element);

      this.IsWorldScale = false;
      this.Lines = null;
      this.Direction = 0d;
      this.OriginUnits = MaterialUnits.Relative;
      this.Origin = Vector2.Zero;

      object isWorldScaleName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
      object lineName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
      object directionName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
      object originUnitsName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
      object originName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
      object originUnitsAlternateName = loader.GetAtomizedName(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));

      foreach (XmlAttribute attribute in element.Attributes)
      {
        name = attribute.Name;
        value = attribute.Value;
        if (name == isWorldScaleName)
        {
          if (!bool.TryParse(value, out isWorldScale))
          {
            continue;
          }
          this.IsWorldScale = isWorldScale;
        }
        else if (name == directionName)
        {
          if (!AngleType.TryParse(value, out direction))
          {
            continue;
          }
          this.Direction = direction;
        }
        else if (name == originUnitsName || name == originUnitsAlternateName)
        {
          if (!Enum.TryParse<MaterialUnits>(value, out originUnits))
          {
            continue;
          }
          this.OriginUnits = originUnits;
        }
        else if (name == originName)
        {
          if (!Vector2.TryParse(value, out origin))
          {
            continue;
          }
          this.Origin = origin;
        }
      }

      // Every matching child element becomes a Line, with no cap here. Lines stays null when there
      // is none, so HasLines is false rather than seeing an empty array.
      lines = null;
      foreach (XmlNode node in element.ChildNodes)
      {
        if (node.NodeType != XmlNodeType.Element)
        {
          continue;
        }
        child = (XmlElement)node;
        name = child.Name;
        if (name != lineName)
        {
          continue;
        }
        line = new Line();
        line.LoadXml(loader, child);

        if (lines == null)
        {
          lines = new List<Line>();
        }
        lines.Add(line);
      }

      if (lines != null)
      {
        Lines = lines.ToArray();
      }
    }

    /// <summary>
    /// Only the null id is handled. The five values are pushed in the exact order Restore reads
    /// them, so any new field must be added at the same place in both methods. Lines is copied so
    /// later edits do not change the snapshot.
    /// </summary>
    protected override bool Backup(object id, bool reserved, List<object> data)
    {
      if (id == null)
      {
        data.Add(this.IsWorldScale);
        data.Add(this.Lines == null ? null : (Line[])this.Lines.Clone());
        data.Add(this.Direction);
        data.Add(this.OriginUnits);
        data.Add(this.Origin);
          
        return true;
      }
      return false;
    }

    /// <summary>
    /// Reads back the five values Backup pushed, advancing index past them for the next
    /// participant.
    /// </summary>
    protected override bool Restore(object id, bool reserved, object[] data, ref int index)
    {
      if (id == null)
      {
        this.IsWorldScale = (bool)data[index++];
        this.Lines = (Line[])data[index++];
        this.Direction = (double)data[index++];
        this.OriginUnits = (MaterialUnits)data[index++];
        this.Origin = (Vector2)data[index++];
        
        return true;
      }
      return false;
    }

    /// <summary>
    /// The lines are listed as one section holding a nested section per line; each BeginSection has
    /// its EndSection.
    /// </summary>
    protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
    {
      base.OutputDebugDocument(documentator);
      var key = 12;

      documentator.AddParagraph(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), this.IsWorldScale);
      documentator.BeginSection(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));

      foreach (var line in this.ActualLines)
      {
        documentator.BeginSection(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key));
        line.OutputDebug(documentator);
        documentator.EndSection();
      }

      documentator.EndSection();
      documentator.AddParagraph(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), AngleType.ToString(this.Direction));
      documentator.AddParagraph(TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", key), this.OriginUnits,this.Origin);

    }

    public override string GetLabel(Model model)
    {
      return TextureMaterialSamplerStateTypeResourceDirect3D11.TransformString("", 14);
    }

    /// <summary>
    /// The three pen queries cover only ActualLines, so pens of lines past the cap are not
    /// reported.
    /// </summary>
    public override IEnumerable<uint> GetPenThicknesses()
    {
      return this.ActualLines.Select(lin => lin.PenThickness);
    }

    public override IEnumerable<uint> GetPenDashStyles()
    {
      return this.ActualLines.Select(lin => lin.PenDashStyle);
    }

    public override IEnumerable<uint> GetPenColors()
    {
      return this.ActualLines.Select(lin => lin.PenColor);
    }

    protected override GetMaterialElementOperationContent CreateGetElementOperationContent(GetMaterialElementOperation operation)
    {
      return new GetLines2DMaterialElementOperationContent(operation);
    }

    public override bool IsWorldScale2D
    {
      get { return IsWorldScale; }
    }

    /// <summary>
    /// penStyles is parallel to Lines: entry i styles Lines[i], so its length must not exceed
    /// Lines.Length. A non-null previewScale replaces the drawn scale: scale becomes 1 and
    /// actualScale equals previewScale.
    /// </summary>
    private ElementBrush CreateBrush2D(ElementBrushParameter2D parameter,
      PenStyle[] penStyles,
      Vector2 origin,
      double? previewScale)
    {
      double angle;
      double boundsScale;
      double scale;
      var pitchScale = 1d;

      parameter.GetDrawParameters2D(this, out angle, out boundsScale, out scale);

      if (previewScale.HasValue)
      {
        pitchScale = previewScale.Value;
        scale = 1d;
      }

      // The material direction plus the angle from the draw parameters rotates all lines; each
      // line's own direction is added on top later.
      var direction = this.Direction + angle;
      var actualScale = scale * pitchScale;

      // Relative and other non-World origins are fractions of the element size from its center.
      // For example, bounds 100x50 centered at (0,0) with boundsScale 1 and origin (0.5,0) give
      // (50,0).
      if (this.OriginUnits != MaterialUnits.World)
      {
        var bounds = parameter.GetElementBounds(null);
        var size = bounds.Size * boundsScale;

        origin.X = bounds.Center.X + size.X * origin.X;
        origin.Y = bounds.Center.Y + size.Y * origin.Y;
      }

      var matrix = parameter.ElementToSectionMatrix;
      if (matrix.HasValue)
      {
        origin.TransformPoint(matrix.Value);
      }

      var count = 0;
      DrawnLine[] drawnLines = null;

      // Lines whose stroke is invisible, or whose stroke offset is tiny in either axis, are
      // skipped. count then counts only the drawn lines, and null is returned when none remain.
      for (int i = 0 ; i < penStyles.Length ; i++)
      {
        var penStyle = penStyles[i];
        var line = this.Lines[i];
        if (!penStyle.HasVisibleStroke)
        {
          continue;
        }

        // The offset's Y is |pitch| times actualScale. For example, pitch 2 and scale 5 put copies
        // 10 units apart; the sign of pitch does not matter.
        var offset = penStyle.GetStrokeOffset(System.Math.Abs(line.Pitch) * actualScale);
        if (!offset.HasValue)
        {
          continue;
        }

        // Each line's origin is rotated by the combined direction and scaled before it is added to
        // the material origin, so a line's origin turns with the material.
        var lineOrigin = Vector2.Rotate(line.Origin, direction);
        var lineDirection = line.Direction;

        lineOrigin = origin + lineOrigin * actualScale;
        lineDirection = direction + lineDirection;

        var drawnLine = new DrawnLine(i, penStyle, lineOrigin, lineDirection, offset.Value);
        if (drawnLines == null)
        {
          drawnLines = new DrawnLine[penStyles.Length];
        }
        drawnLines[count++] = drawnLine;
      }

      if (count == 0)
      {
        return null;
      }

      var color = parameter.StateColor;

      // The brush type follows the parameter type, and one not listed here yields null.
      if (parameter is ElementBrushParameterDirect3D112D)
      {
        return new global::LineBrush(color, drawnLines);
      }
      else if (parameter is ElementBrushParameterDirect2D1)
      {
        return new global::LineBrushFragment(color, drawnLines);
      }
      else if (parameter is ElementBrushParameterWpf2D)
      {
        return new global::LinePatternFragmentWpf2D(color, drawnLines);
      }
      else if (parameter is ElementBrushParameterGdi2D)
      {
        return new global::ElementBrushFragment(color, drawnLines);
      }
      else if (parameter is LinesBrushParameter)
      {
        return new LinesBrush(drawnLines);
      }
      return null;
    }
    /// <summary>
    /// Resolves each used line's pen indices through the context for the current states, folding
    /// the brush opacity into the color, then builds the brush at the material origin with no
    /// preview scale.
    /// </summary>
    private ElementBrush CreateBrush2D(ElementBrushParameter2D parameter)
    {
      ElementDrawContext2D context;
      ElementStates states;
      int count;
      Line line;
      double thickness;
      double[] dashStyle;
      uint color;
      double opacity;
      context = parameter.Context;
      states = parameter.States;
      count = ActualLinesCount;

      if (count == 0)
      {
        return null;
      }

      var penStyles = new PenStyle[count];
      opacity = context.GetBrushOpacity(states);
      for (var i = 0 ; i < count ; i++)
      {
        line = Lines[i];
        thickness = context.GetPenThickness(states,
          line.PenThickness);
        dashStyle = context.GetPenDashStyle(states,
          line.PenDashStyle, thickness);
        color = ColorType.ToArgb(context.GetPenColor(states, line.PenColor, opacity));
        penStyles[i] = new PenStyle(thickness, dashStyle, color);
      }
      return this.CreateBrush2D(parameter, penStyles, Origin, null);
    }

    public override ElementBrush CreateBrush(ElementBrushParameter parameter)
    {
      var parameter2D = parameter as ElementBrushParameter2D;
      if (parameter2D != null)
      {
        return this.CreateBrush2D(parameter2D);
      }
      return null;
    }

    /// <summary>
    /// Builds a preview sized to the given area: lines with a tiny pitch are left out of the scale
    /// choice, and null is returned when all are tiny.
    /// </summary>
    public override ElementPreviewBrush CreatePreviewBrush(Model model, System.Windows.Size size)
    {
      var count = ActualLinesCount;
      if (count == 0)
      {
        return null;
      }

      var pitchedLines = this.ActualLines.Where(item => !RealType.IsTiny(item.Pitch)).ToArray();
      if (pitchedLines.Length == 0)
      {
        return null;
      }

      var origin = Origin;
      // A World origin is meaningless for a preview, so it is replaced with the center of the
      // preview area; relative origins are kept and resolved against the preview bounds.
      if (OriginUnits == MaterialUnits.World)
      {
        origin.X = size.Width / 2d;
        origin.Y = size.Height / 2d;
      }

      var bounds = new Rect2D(Vector2.Zero, (Vector2)size);
      // Target spacing is a seventh of the smaller side, clamped to 1..20. For a 70x140 area it is
      // 10, and with a smallest |pitch| of 2 the scale is 5, so the tightest line repeats every 10
      // units.
      var pitch = System.Math.Min(size.Width, size.Height) / 7d;
      if (pitch < 1d)
      {
        pitch = 1d;
      }
      else if (pitch > 20d)
      {
        pitch = 20d;
      }

      var minPitch = pitchedLines.Min(item => System.Math.Abs(item.Pitch));
      var scale = pitch / minPitch;
      var penStyles = new PenStyle[count];

      for (var i = 0; i < count; i++)
      {
        var line = Lines[i];
        var thickness = model.PenThicknessMap.GetThickness(line.PenThickness);
        var dashStyle = model.PenDashStyleMap.GetDashStyle(line.PenDashStyle);
        var color = model.PenColorMap.GetColor(line.PenColor);
        // Pens come straight from the model maps without state, and the thickness is adjusted for
        // preview use.
        thickness = PenThicknessMap.GetPreviewThickness(thickness);
        penStyles[i] = new PenStyle(thickness, dashStyle, color);
      }

      var parameter = new ElementBrushParameterWpf2D(null, null,
        default(ElementStates), 0u, new Material.GetElementBounds2D(matrix =>
        {
          return matrix.HasValue ? bounds.GetTransformedBounds(matrix.Value) : bounds;
        }));

      var brush = this.CreateBrush2D(parameter, penStyles, origin, scale);
      if (brush == null)
      {
        return null;
      }

      // The parameter is WPF, so the brush comes from the WPF branch of CreateBrush2D and is cast
      // to the WPF fragment type to produce the preview.
      var fragment = (ElementBrushFragmentWpf2D)brush;
      return fragment.CreatePreviewBrush(model);
    }

    /// <summary>
    /// Turns the hatch into explicit 2D line segments. LinesBrushParameter makes CreateBrush2D
    /// return the raw DrawnLines, and each one is expanded across the element bounds into grid
    /// lines. The iterator is lazy and runs only when it is enumerated.
    /// </summary>
    public override IEnumerable<DisassembledDrawing2D> Disassemble(
      Model model,
      OperationElementModifier modifier,
      Material.GetElementBounds2D getElementBounds,
      Matrix2D? disassembleMatrix)
    {
      var context = new ElementDrawContext2D(model, ElementDrawMethod.Normal);
      var parameter = new LinesBrushParameter(context, modifier, getElementBounds);

      var brush = (LinesBrush)this.CreateBrush2D(parameter);

      if (brush == null)
      {
        yield break;
      }

      foreach (var drawnLine in brush.Items)
      {
        Vector2 origin;
        IEnumerable<Line2D> gridLines;
        Vector2 offset;
        Vector2 extent;

        global::LineGridBuilder.BuildGridLines(drawnLine.Origin3, drawnLine.Position, drawnLine.Direction2,
          matrix => Material.GetElementBounds(modifier, matrix, getElementBounds),
          disassembleMatrix, out origin, out gridLines, out offset, out extent);

        // The DrawnLine's Index maps back to the source Line, so the segments carry the stored pen
        // indices rather than the resolved styles.
        var line = this.Lines[drawnLine.Index];
        var disassembled = from gridLine in gridLines
                           select
          new DisassembledLine2D(
            line.PenThickness,
            line.PenDashStyle,
            line.PenColor, gridLine);

        foreach (var item in disassembled)
        {
          yield return item;
        }
      }
    }

    /// <summary>
    /// Line origins and pitches are scaled but not rotated: the rotation is added to Direction and
    /// each line's direction, and drawing rotates line origins by the combined direction. The
    /// material origin is transformed only in World units, since relative origins follow the
    /// element bounds.
    /// </summary>
    public override void ChangeCoordinateSystem2D(
      OperationElementModifier modifier,
      CoordinateSystem2D coordinateSystem)
    {
      Matrix2D? matrix;
      double rotate = 0.0;
      double aspect = 0.0;
      double scale = 0.0;
      int count = 0;
      Line line;
      Vector2 origin;

      base.ChangeCoordinateSystem2D(modifier, coordinateSystem);

      matrix = this.GetChangeCoordinateSysetemMatrix(modifier,
        coordinateSystem);

      this.GetParameters2D(matrix, ref rotate, ref aspect, ref scale);

      origin = this.Origin;

      if (this.OriginUnits == MaterialUnits.World)
      {
        if (matrix.HasValue)
        {
          origin.TransformPoint(matrix.Value);
        }
      }

      // All lines are updated, including any past the cap, so they stay consistent if the array is
      // later shortened.
      for (count = 0 ; Lines != null && count < Lines.Length; count++)
      {
        line = Lines[count];
        line.Origin *= scale;
        line.Direction += rotate;
        line.Pitch *= scale;
        Lines[count] = line;
      }

      Direction += rotate;
      Origin = origin;
    }

    internal struct PenStyle
    {
      public readonly double Thickness;
      public readonly double[] DashStyles;
      public readonly uint Color;

      public PenStyle(double thickness, double[] dashStyles, uint color)
      {
        Thickness = thickness;
        DashStyles = dashStyles;
        Color = color;
      }
      /// <summary>
      /// Visible only when the thickness is non-zero, the dash array is null (solid) or non-empty,
      /// and the alpha byte of the ARGB color is non-zero.
      /// </summary>
      public bool HasVisibleStroke
      {
        get { return Thickness != 0.0 && (DashStyles == null || DashStyles.Length != 0) && (Color & 0xFF000000u) != 0u; }
      }
      /// <summary>
      /// Y is the spacing between copies. X is the repeat length along the line: the dash pattern
      /// length times the thickness, or the pitch for a solid pen. For example, dashes summing to 4
      /// at thickness 2 give X = 8. Null is returned when either component is tiny.
      /// </summary>
      public Vector2? GetStrokeOffset(double pitch)
      {
        var offset = new Vector2(0.0, pitch);
        if (DashStyles != null)
        {
          offset.X = PenDashStyleItem.GetDashStyleLength(DashStyles) * Thickness;
        }
        else
        {
          offset.X = pitch;
        }
        if (RealType.IsTiny(offset.X) || RealType.IsTiny(offset.Y))
        {
          return null;
        }
        return offset;
      }
    }
  }
}
