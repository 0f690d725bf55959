/*
 * Defines a 2D material that fills an element by repeating a symbol from the model's symbol map in
 * a grid set by pitch, shift ratio, direction and origin. Drawing goes through the public
 * CreateBrush, which normalizes size, resolves the origin and picks a per-device overload; each
 * overload records the symbol's drawing into a render target and wraps the fragments in a
 * repeating brush. Disassemble builds a private SymbolBrushParameter so the same path returns a
 * plain SymbolBrush, whose values it expands into one placed symbol per visible grid cell. The
 * eight pattern values are copied in the same order by Clone, Backup and Restore, and stored as
 * XML attributes by SaveCore and LoadCore.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using Framework = CyteNo.TrendX.Framework;
using Geometry = CyteNo.TrendX.Math.Geometry;
using Geometry2D = CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Materials {
  using Geometry = CyteNo.TrendX.Math.Geometry;
  public sealed class Symbol2DMaterial : Material {
    static readonly uint _shapeSize = 1082163328u;
    bool _isWorldScale;
    /// <summary>
    /// uint.MaxValue marks "no symbol": the constructor maps a null key to it, and SaveCore omits
    /// the attribute when it holds this value.
    /// </summary>
    uint _symbolKey = uint.MaxValue;
    double _symbolSize;
    Geometry.Vector2 _pitch;
    double _shiftRatio;
    double _direction;
    /// <summary>
    /// Relative means Origin is a fraction of the element bounds from their center; World means a
    /// point in element coordinates.
    /// </summary>
    MaterialUnits _originUnits = MaterialUnits.Relative;
    Geometry.Vector2 _origin;
    double _symbolRotation;
    /// <summary>
    /// Core constructor: the material is built with false as the base's first flag, and the frame
    /// flag and feel are passed through.
    /// </summary>
    Symbol2DMaterial(
        bool frameIsVisible, MaterialFeel feel,
        bool isWorldScale, uint? symbolKey,
        double symbolSize, Geometry.Vector2 pitch, double shiftRatio,
        double direction, MaterialUnits originUnits,
        Geometry.Vector2 origin
    )
        : base(false, frameIsVisible, feel) {
      this.IsWorldScale = isWorldScale;
      this.SymbolKey = symbolKey.HasValue ? symbolKey.GetValueOrDefault() : uint.MaxValue;
      this.SymbolSize = symbolSize;
      this.Pitch = pitch;
      this.ShiftRatio = shiftRatio;
      this.Direction = direction;
      this.OriginUnits = originUnits;
      this.Origin = origin;
    }

    /// <summary>
    /// Public form: the frame is visible and there is no feel.
    /// </summary>
    public Symbol2DMaterial(
        bool isWorldScale, uint? symbolKey,
        double symbolSize, Geometry.Vector2 pitch, double shiftRatio,
        double direction, MaterialUnits originUnits, Geometry.Vector2 origin
    )
        : this(true, null, isWorldScale, symbolKey, symbolSize, pitch, shiftRatio, direction, originUnits, origin) {
    }

    /// <summary>
    /// Leaves the field defaults: no symbol, zero size and pitch, relative origin at the bounds
    /// center.
    /// </summary>
    public Symbol2DMaterial()
        : base(false, true, null) {
    }

    [Obsolete("Symbol2DMaterial(bool,MaterialFeel,bool,uint?,double,Vector2,double,double,MaterialUnits,Vector2)"), EditorBrowsable(EditorBrowsableState.Never)]
    Symbol2DMaterial(
        bool frameIsVisible, MaterialFeel feel,
        bool isWorldScale, uint? symbolKey,
        double symbolSize, double symbolRotation, Geometry.Vector2 pitch, double shiftRatio,
        double direction, MaterialUnits originUnits,
        Geometry.Vector2 origin
        )
        : this(frameIsVisible, feel, isWorldScale, symbolKey, symbolSize, pitch, shiftRatio, direction, originUnits, origin) {
    }

    [Obsolete("Symbol2DMaterial(bool,uint?,double,Vector2,double,double,MaterialUnits,Vector2)"), EditorBrowsable(EditorBrowsableState.Never)]
    public Symbol2DMaterial(
        bool isWorldScale, uint? symbolKey,
        double symbolSize, double symbolRotation, Geometry.Vector2 pitch, double shiftRatio,
        double direction, MaterialUnits originUnits,
        Geometry.Vector2 origin
        ) : this(isWorldScale, symbolKey, symbolSize, pitch, shiftRatio, direction, originUnits, origin) {
    }

    public bool IsWorldScale {
      get { return _isWorldScale; }
      set { _isWorldScale = value; }
    }
    public uint SymbolKey {
      get { return _symbolKey; }
      set { _symbolKey = value; }
    }
    public double SymbolSize {
      get { return _symbolSize; }
      set { _symbolSize = value; }
    }
    public Geometry.Vector2 Pitch {
      get { return _pitch; }
      set { _pitch = value; }
    }
    public double ShiftRatio {
      get { return _shiftRatio; }
      set { _shiftRatio = value; }
    }
    public double Direction {
      get { return _direction; }
      set { _direction = value; }
    }
    public MaterialUnits OriginUnits {
      get { return _originUnits; }
      set { _originUnits = value; }
    }
    public Geometry.Vector2 Origin {
      get { return _origin; }
      set { _origin = value; }
    }
    [Obsolete, EditorBrowsable(EditorBrowsableState.Never)]
    public double SymbolRotation {
      get { return _symbolRotation; }
      set { _symbolRotation = value; }
    }

    /// <summary>
    /// Goes through the private constructor, so the frame flag and a cloned feel are kept; the uint
    /// key passes through the nullable parameter and arrives unchanged.
    /// </summary>
    public override Material Clone() {
      return new Symbol2DMaterial(
          this.FrameIsVisible, this.Feel != null ? this.Feel.Clone() : null,
          this.IsWorldScale, this.SymbolKey, this.SymbolSize, this.Pitch,
          this.ShiftRatio, this.Direction, this.OriginUnits, this.Origin
      );
    }
    /// <summary>
    /// Appends eight values only for the null id; Restore must read them back in exactly this order
    /// and with these types, or its casts fail.
    /// </summary>
    protected override bool Backup(object id, bool reserved, List<object> data) {
      if( id == null ) {
        data.Add(this.IsWorldScale);
        data.Add(this.SymbolKey);
        data.Add(this.SymbolSize);
        data.Add(this.Pitch);
        data.Add(this.ShiftRatio);
        data.Add(this.Direction);
        data.Add(this.OriginUnits);
        data.Add(this.Origin);
        return true;
      }
      return false;
    }
    /// <summary>
    /// Reads the eight values from index onward and advances index past them, so the next reader
    /// starts at the following entry.
    /// </summary>
    protected override bool Restore(object id, bool reserved, object[] data, ref int index) {
      if( id == null ) {
        this.IsWorldScale = (bool)data[index++];
        this.SymbolKey = (uint)data[index++];
        this.SymbolSize = (double)data[index++];
        this.Pitch = (Geometry.Vector2)data[index++];
        this.ShiftRatio = (double)data[index++];
        this.Direction = (double)data[index++];
        this.OriginUnits = (MaterialUnits)data[index++];
        this.Origin = (Geometry.Vector2)data[index++];
        return true;
      }
      return false;
    }
    /// <summary>
    /// Yields exactly one key, even uint.MaxValue, so SetSymbolKeys takes exactly one entry back.
    /// </summary>
    public override IEnumerable<uint> GetSymbolKeys() {
      yield return this.SymbolKey;
    }
    /// <summary>
    /// Consumes the head of the shared list and removes it, so materials that follow in the same
    /// pass read their own keys in the order GetSymbolKeys produced them.
    /// </summary>
    protected override void SetSymbolKeys(IList<uint> symbolKeys) {
      this.SymbolKey = symbolKeys[0];
      symbolKeys.RemoveAt(0);
    }

    /// <summary>
    /// Returns null when there is no model or the key is not in its symbol map.
    /// </summary>
    string GetSymbolName(Model model) {
      if( model != null ) {
        var symbolMap = model.SymbolMap;
        SymbolItem symbol;
        if( symbolMap.TryGetValue(this.SymbolKey, out symbol) ) {
          return symbol.Name;
        }
      }
      return null;
    }
    protected override void OutputDebugDocument(DebuggeeDocumentator documentator) {
      base.OutputDebugDocument(documentator);
      var symbolName = this.GetSymbolName(documentator.Model);
      documentator.AddParagraph("(IsWorldScale)\n{0}", this.IsWorldScale);
      // Prints the key with its resolved name; the name part is empty when the key is not found.
      documentator.AddParagraph("(SymbolKey)\n{0}:{1}", this.SymbolKey, symbolName);
      documentator.AddParagraph("(SymbolSize)\n{0}", this.SymbolSize);
      documentator.AddParagraph("(Pitch, ShiftRatio)\n{0}, {1}", this.Pitch, this.ShiftRatio);
      documentator.AddParagraph("(Direction)\n{0}", Geometry.AngleType.ToString(this.Direction));
      documentator.AddParagraph("(OriginUnits, Origin)\n{0}, {1}", this.OriginUnits, this.Origin);
    }
    /// <summary>
    /// Gives "Face" alone or, when the symbol resolves to a non-empty name, e.g. "Face + Dots".
    /// </summary>
    public override string GetLabel(Model model) {
      var result = "Face";
      var symbolName = this.GetSymbolName(model);
      if( !string.IsNullOrEmpty(symbolName) ) {
        result += string.Format(" + {0}", symbolName);
      }
      return result;
    }
    protected override GetMaterialElementOperationContent CreateGetElementOperationContent(
        GetMaterialElementOperation operation) {
      return new GetSymbol2DMaterialElementOperationContent(operation);
    }
    public override bool IsWorldScale2D {
      get { return this.IsWorldScale; }
    }
    /// <summary>
    /// An iterator, so no brush is built until the result is enumerated. The private
    /// SymbolBrushParameter matches none of the device types in CreateBrush and reaches the
    /// SymbolBrush branch, which carries the key, normalized size, resolved origin, scaled pitch
    /// and total direction.
    /// </summary>
    public override IEnumerable<Material.DisassembledDrawing2D> Disassemble(
        Model model, OperationElementModifier modifier,
        Material.GetElementBounds2D getElementBounds, Geometry.Matrix2D? disassembleMatrix
    ) {
      var drawContext = new Base2D.ElementDrawContext2D(model, ElementDrawMethod.Disassemble);
      var brushParameter = new SymbolBrushParameter(drawContext, modifier, getElementBounds);
      var brush = (SymbolBrush)this.CreateBrush(brushParameter);
      // Nothing is produced when the key has no symbol in the map.
      if( brush == null || brush.Item == null ) {
        yield break;
      }
      // SymbolBrush stores the origin in Pitch3, the pitch in Origin7 and the direction in
      // ShiftRatio3, so these reads put each value back in its right variable.
      var origin = brush.Pitch3;
      var pitch = brush.Origin7;
      var direction = brush.ShiftRatio3;
      // A zero or negative pitch component would give no usable grid, so nothing is produced.
      if( pitch.X <= Geometry.RealType.TinyValue || pitch.Y <= Geometry.RealType.TinyValue ) {
        yield break;
      }
      int fragmentCount;
      TileGrid.GridCell[] fragments;
      TileGrid.BuildDigitPattern(this.ShiftRatio, out fragmentCount, out fragments);
      // The grid is one pitch wide and fragmentCount pitches tall; gridOffset centers it on the
      // cell. With pitch.Y = 2 and three fragments, gridSize.Y is 6 and the offset is -3 + 1 = -2.
      var gridSize = new Geometry.Vector2(pitch.X, pitch.Y * fragmentCount);
      var gridOffset = new Geometry.Vector2(0, -gridSize.Y / 2 + pitch.Y / 2);
      Geometry.Vector2 startVector, step, stepOffset;
      IEnumerable<Geometry.Vector2> positions;
      TileGrid.ComputeVisibleTiles(
          gridOffset, gridSize, origin, pitch, direction,
          matrix => Material.GetElementBounds(modifier, matrix, getElementBounds),
          disassembleMatrix, out startVector, out positions, out step, out stepOffset
      );
      var symbolKey = brush.Key;
      var symbolSize = brush.Size;
      var symbolRotation = direction;
      // World-scale symbols follow the figure map's root scale, so a root scale of 2 doubles a
      // size of 0.5 to 1.
      if( this.IsWorldScale ) {
        symbolSize *= model.FigureMap.RootScale;
      }
      // The steps come back without units and are scaled by the pitch here, before any transform,
      // so that the transform sees true lengths.
      step = step * pitch.X;
      stepOffset = stepOffset * pitch.Y;
      // The direction is carried through the matrix as a unit polar vector and read back as an
      // angle, so skews and mirrors turn the symbols the same way they turn the grid steps.
      if( disassembleMatrix.HasValue ) {
        var rotationVector = Geometry.Vector2.PolarVector(1, symbolRotation);
        rotationVector.TransformVector(disassembleMatrix.Value);
        symbolRotation = rotationVector.Angle;
        step.TransformVector(disassembleMatrix.Value);
        stepOffset.TransformVector(disassembleMatrix.Value);
      }
      // Each fragment is a column/row offset inside one grid cell; the weighted sum is divided by
      // 10 and then added to every visible tile position, so the output holds fragmentCount times
      // the number of positions.
      for( var fragmentIndex = 0; fragmentIndex < fragmentCount; fragmentIndex++ ) {
        var fragment = fragments[fragmentIndex];
        var elementCenter = (step * fragment.Column + stepOffset * fragment.Row) / 10;
        foreach( var position in positions ) {
          yield return new Material.DisassembledSymbol2D(null, symbolKey, elementCenter + position, symbolSize, symbolRotation);
        }
      }
    }
    /// <summary>
    /// Bounds center of the symbol's drawing times the scale factor; an empty drawing gives the
    /// zero vector.
    /// </summary>
    internal Geometry.Vector2 GetSymbolCenter(SymbolItem symbol, double iconScale) {
      var elementBounds = symbol.GetElementBounds(this.SymbolKey);
      if( elementBounds.IsEmpty ) {
        return Geometry.Vector2.Zero;
      }
      else {
        return (Geometry.Vector2)elementBounds.Center * iconScale;
      }
    }
    /// <summary>
    /// Shared core of every brush: finds the symbol, works out direction, origin, size and pitch,
    /// then passes them to the matching device overload. A tiny SymbolSize skips the lookup, so
    /// symbol stays null and the device overloads fall back to a solid brush.
    /// </summary>
    ElementBrush CreateBrush(
        Base2D.ElementBrushParameter2D parameter, Model model, Base2D.View2D view,
        bool usePreview, Geometry.Vector2 originPoint, double? zoomFactor
    ) {
      SymbolItem symbol = null;
      if( this.SymbolSize > Geometry.RealType.TinyValue ) {
        model.SymbolMap.TryGetValue(this.SymbolKey, out symbol);
      }
      // The preview has no solid fallback and gives no brush when the symbol is missing.
      if( usePreview && symbol == null ) {
        return null;
      }
      double direction, unusedScale, scale;
      parameter.GetDrawParameters2D(this, out direction, out unusedScale, out scale);
      var zoom = 1.0;
      // A zoom factor, used by the preview, replaces the scale reported by the parameter.
      if( zoomFactor.HasValue ) {
        zoom = zoomFactor.Value;
        scale = 1;
      }
      direction += this.Direction;
      var elementToSection = parameter.ElementToSectionMatrix;
      // World origins only need to be moved into section space.
      if( this.OriginUnits == MaterialUnits.World ) {
        if( elementToSection.HasValue ) {
          originPoint.TransformPoint(elementToSection.Value);
        }
      }
      else {
        var boundsMatrix = Geometry.Matrix2D.Rotation(-direction);
        if( elementToSection.HasValue ) {
          boundsMatrix = elementToSection.Value * boundsMatrix;
        }
        var elementBounds = parameter.GetElementBounds(boundsMatrix);
        var center = elementBounds.Center;
        var size = elementBounds.Size;
        originPoint.X = center.X + size.X * originPoint.X;
        originPoint.Y = center.Y + size.Y * originPoint.Y;
        originPoint.Rotate(direction);
      }
      // Dividing by the larger side of the symbol's bounds turns SymbolSize into a scale factor
      // for the drawing: size 10 with bounds 4 by 2 gives 2.5. Tiny sides are not divided by.
      var symbolSize = this.SymbolSize;
      if( symbol != null ) {
        var symbolBounds = symbol.GetElementBounds(this.SymbolKey);
        if( !symbolBounds.IsEmpty ) {
          if( symbolBounds.Size.X >= symbolBounds.Size.Y ) {
            if( !Geometry.RealType.IsTiny(symbolBounds.Size.X) ) {
              symbolSize /= symbolBounds.Size.X;
            }
          }
          else {
            if( !Geometry.RealType.IsTiny(symbolBounds.Size.Y) ) {
              symbolSize /= symbolBounds.Size.Y;
            }
          }
        }
      }
      var scaledSymbolSize = symbolSize * zoom * scale;
      var pitch = this.Pitch * zoom * scale;

      // The four device parameter types get the zoomed and scaled size; SymbolBrush keeps the size
      // without them, while its pitch is already scaled.
      if( parameter is ElementBrushParameterDirect3D112D ) {
        return this.CreateBrush((ElementBrushParameterDirect3D112D)parameter, model, view, symbol, scaledSymbolSize, originPoint, pitch, direction);
      }
      if( parameter is ElementBrushParameterDirect2D1 ) {
        return this.CreateBrush((ElementBrushParameterDirect2D1)parameter, model, view, symbol, scaledSymbolSize, originPoint, pitch, direction);
      }
      if( parameter is ElementBrushParameterWpf2D ) {
        return this.CreateBrush((ElementBrushParameterWpf2D)parameter, model, view, symbol, scaledSymbolSize, originPoint, pitch, direction);
      }
      if( parameter is ElementBrushParameterGdi2D ) {
        return this.CreateBrush((ElementBrushParameterGdi2D)parameter, model, view, symbol, scaledSymbolSize, originPoint, pitch, direction);
      }
      if( parameter is SymbolBrushParameter ) {
        return new SymbolBrush(this.SymbolKey, symbol, symbolSize, originPoint, pitch, direction);
      }
      return null;
    }
    /// <summary>
    /// Only 2D parameters produce a brush; the stored Origin is the starting point and no zoom is
    /// applied.
    /// </summary>
    public override ElementBrush CreateBrush(ElementBrushParameter parameter) {
      var context = parameter.Context;
      var model = context.Model;
      var view = context.View as Base2D.View2D;
      if( parameter is Base2D.ElementBrushParameter2D ) {
        return this.CreateBrush((Base2D.ElementBrushParameter2D)parameter, model, view, false, this.Origin, null);
      }
      return null;
    }
    /// <summary>
    /// Draws into a unit-sized print-style view. The zoom makes SymbolSize one fifth of the
    /// preview's shorter side: a 100 by 50 preview with SymbolSize 2 gives 50 / 2 / 5 = 5, so the
    /// symbol spans 10.
    /// </summary>
    public override ElementPreviewBrush CreatePreviewBrush(Model model, System.Windows.Size size) {
      if( this.SymbolSize <= Geometry.RealType.TinyValue ) {
        return null;
      }
      var view = new Base2D.View2D();
      var deviceSize = new Geometry.Vector2(1, 1);
      view.DeviceSize = deviceSize;
      view.Camera = new Base2D.Camera2D(Geometry.Vector2.Zero, 0, deviceSize);
      view.PenThicknessRepresentation = Base2D.PenThicknessRepresentation.Print;
      view.PenDashStyleRepresentation = Base2D.PenDashStyleRepresentation.Print;
      var originPoint = this.Origin;
      double zoomFactor;
      if( size.Height >= size.Width ) {
        zoomFactor = size.Width / this.SymbolSize;
      }
      else {
        zoomFactor = size.Height / this.SymbolSize;
      }
      zoomFactor /= 5;
      // A world origin has no meaning in the preview, so the grid is anchored at its center;
      // relative origins keep their fractions.
      if( this.OriginUnits == MaterialUnits.World ) {
        originPoint.X = size.Width / 2;
        originPoint.Y = size.Height / 2;
      }
      var previewRect = new Geometry2D.Rect2D(Geometry.Vector2.Zero, (Geometry.Vector2)size);
      // The bounds callback returns the preview rectangle, transformed when a matrix is given, so
      // relative origins resolve against the preview area.
      var parameter = new ElementBrushParameterWpf2D(
          null, null, ElementStates.None, 0u,
          matrix => matrix.HasValue ? previewRect.GetTransformedBounds(matrix.Value) : previewRect
      );
      var brush = this.CreateBrush(parameter, model, view, true, originPoint, zoomFactor);
      if( brush == null ) {
        return null;
      }
      return ((ElementBrushFragmentWpf2D)brush).CreatePreviewBrush(model);
    }
    /// <summary>
    /// Direct2D overload: records the symbol through a recording render target, using the view's
    /// resolution or 0 without a view, and repeats the fragments as a tile. With no symbol it
    /// returns a solid brush in the state color.
    /// </summary>
    ElementBrush CreateBrush(
        ElementBrushParameterDirect2D1 parameter,
        Model model, Base2D.View2D view, SymbolItem symbol,
       double symbolSize, Geometry.Vector2 originPoint,
       Geometry.Vector2 pitch, double direction
       ) {
      var context = parameter.Context;
      var stateColor = ((Base2D.ElementBrushParameter2D)parameter).StateColor;

      if( symbol != null ) {
        var d2dRenderTarget = context.D2dRenderTarget;
        DumbRenderTargetDirect2D1 dumbRenderTarget;
        if( view != null ) {
          var deviceResolution = view.RenderTarget.DeviceResolution;
          dumbRenderTarget = new DumbRenderTargetDirect2D1(d2dRenderTarget, deviceResolution);
        }
        else {
          var deviceResolution = 0d;
          dumbRenderTarget = new DumbRenderTargetDirect2D1(d2dRenderTarget, deviceResolution);
        }
        // The target is disposed even if drawing throws; its fragments are read afterwards.
        try {
          symbol.Draw(this.SymbolKey, model, view, dumbRenderTarget, symbolSize, false);
        }
        finally {
          if( dumbRenderTarget != null ) {
            dumbRenderTarget.Dispose();
          }
        }
        var fragments = dumbRenderTarget.Fragments.ToArray();
        // A symbol that draws nothing gives no brush rather than an empty tile.
        if( fragments.Length != 0 ) {
          // The symbol's scaled center is passed so the tile can place the symbol around its own
          // center.
          var originVectorDirected = this.GetSymbolCenter(symbol, symbolSize);
          return new TiledBrushFragment2(
              stateColor, originVectorDirected, fragments, originPoint, pitch, direction, this.ShiftRatio
          );
        }
        return null;
      }
      return new SolidElementBrushFragmentDirect2D1(stateColor, _shapeSize);
    }
    /// <summary>
    /// GDI overload, following the Direct2D steps; the target needs no device object, and the
    /// fragments are wrapped in a RepeatedBrushFragment.
    /// </summary>
    ElementBrush CreateBrush(
        ElementBrushParameterGdi2D parameter, 
        Model model, Base2D.View2D view, SymbolItem symbol,
       double symbolSize, Geometry.Vector2 originPoint,
       Geometry.Vector2 pitch, double direction
       )
    {
      var context = parameter.Context;
      var stateColor = ((Base2D.ElementBrushParameter2D)parameter).StateColor;

      if( symbol != null ) {
        DumbRenderTargetGdi2D dumbRenderTarget;
        if( view != null ) {
          var deviceResolution = view.RenderTarget.DeviceResolution;
          dumbRenderTarget = new DumbRenderTargetGdi2D(deviceResolution);
        }
        else {
          var deviceResolution = 0d;
          dumbRenderTarget = new DumbRenderTargetGdi2D(deviceResolution);
        }
        try {
          symbol.Draw(this.SymbolKey, model, view, dumbRenderTarget, symbolSize, false);
        }
        finally {
          if( dumbRenderTarget != null ) {
            dumbRenderTarget.Dispose();
          }
        }
        var fragments = dumbRenderTarget.Fragments.ToArray();
        if( fragments.Length != 0 ) {
          var originVectorDirected = this.GetSymbolCenter(symbol, symbolSize);
          return new RepeatedBrushFragment(stateColor, originVectorDirected, fragments, originPoint, pitch, direction, this.ShiftRatio);
        }
        return null;
      }
      return new SolidElementBrushFragmentGdi2D(stateColor, _shapeSize);
    }
    /// <summary>
    /// WPF overload; without a view render target it records at resolution 1 instead of 0.
    /// </summary>
    ElementBrush CreateBrush(
        ElementBrushParameterWpf2D parameter, 
        Model model, Base2D.View2D view, SymbolItem symbol,
       double symbolSize, Geometry.Vector2 originPoint,
       Geometry.Vector2 pitch, double direction) {
      var context = parameter.Context;
      var stateColor = ((Base2D.ElementBrushParameter2D)parameter).StateColor;
      // True when the parameter carries no draw context; it is passed as the last argument of
      // Draw, where the other overloads pass false.
      var state = context == null;

      if( symbol != null ) {
        Base2D.RenderTarget2D d2dRenderTarget = view != null ? view.RenderTarget : null;
        DumbRenderTargetWpf2D dumbRenderTarget;
        if( d2dRenderTarget != null ) {
          var deviceResolution = d2dRenderTarget.DeviceResolution;
          dumbRenderTarget = new DumbRenderTargetWpf2D(deviceResolution);
        }
        else {
          var deviceResolution = 1d;
          dumbRenderTarget = new DumbRenderTargetWpf2D(deviceResolution);
        }
        try {
          symbol.Draw(this.SymbolKey, model, view, dumbRenderTarget, symbolSize, state);
        }
        finally {
          if( dumbRenderTarget != null ) {
            dumbRenderTarget.Dispose();
          }
        }
        var fragments = dumbRenderTarget.Fragments.ToArray();
        if( fragments.Length != 0 ) {
          var originVectorDirected = this.GetSymbolCenter(symbol, symbolSize);
          return new TiledBrushFragment(stateColor, originVectorDirected, fragments, originPoint, pitch, direction, this.ShiftRatio);
        }
        return null;
      }
      return new SolidElementBrushFragmentWpf2D(stateColor, _shapeSize);
    }
    /// <summary>
    /// Direct3D 11 overload; it follows the Direct2D steps with its own target and fragment types.
    /// </summary>
    ElementBrush CreateBrush(
        ElementBrushParameterDirect3D112D parameter, 
        Model model, Base2D.View2D view, SymbolItem symbol,
       double symbolSize, Geometry.Vector2 originPoint,
       Geometry.Vector2 pitch, double direction
       ) {
      var context = parameter.Context;
      var stateColor = ((Base2D.ElementBrushParameter2D)parameter).StateColor;

      if( symbol != null ) {
        var d2dRenderTarget = context.D2dRenderTarget;
        DumbRenderTargetDirect3D112D dumbRenderTarget;
        if( view != null ) {
          var deviceResolution = view.RenderTarget.DeviceResolution;
          dumbRenderTarget = new DumbRenderTargetDirect3D112D(d2dRenderTarget, deviceResolution);
        }
        else {
          var deviceResolution = 0d;
          dumbRenderTarget = new DumbRenderTargetDirect3D112D(d2dRenderTarget, deviceResolution);
        }
        try {
          symbol.Draw(this.SymbolKey, model, view, dumbRenderTarget, symbolSize, false);
        }
        finally {
          if( dumbRenderTarget != null ) {
            dumbRenderTarget.Dispose();
          }
        }
        var fragments = dumbRenderTarget.Fragments.ToArray();
        if( fragments.Length != 0 ) {
          var originVectorDirected = this.GetSymbolCenter(symbol, symbolSize);
          return new TiledBrushFragment3(stateColor, originVectorDirected, fragments, originPoint, pitch, direction, this.ShiftRatio);
        }
        return null;
      }
      return new SolidElementBrushFragmentDirect3D112D(stateColor, _shapeSize);
    }
    /// <summary>
    /// Adapts the pattern to a new coordinate system: size and pitch scale by sy only, the rotation
    /// dr adds to the direction, and only world origins are transformed, since relative fractions
    /// hold in any frame.
    /// </summary>
    public override void ChangeCoordinateSystem2D(OperationElementModifier modifier, Geometry2D.CoordinateSystem2D coordinateSystem) {
      base.ChangeCoordinateSystem2D(modifier, coordinateSystem);
      double dr = 0, sx = 0, sy = 0;
      var symbolMatrix = this.GetChangeCoordinateSysetemMatrix(modifier, coordinateSystem);
      this.GetParameters2D(symbolMatrix, ref dr, ref sx, ref sy);
      var origin = this.Origin;
      var originUnits = this.OriginUnits;
      if( originUnits == MaterialUnits.World ) {
        if( symbolMatrix != null ) {
          origin.TransformPoint(symbolMatrix.GetValueOrDefault());
        }
      }
      this.SymbolSize *= sy;
      this.Pitch *= sy;
      this.Direction += dr;
      this.Origin = origin;
    }

    /// <summary>
    /// Used only by Disassemble, with no states and a zero value passed to the base, so CreateBrush
    /// answers with a SymbolBrush.
    /// </summary>
    private sealed class SymbolBrushParameter : Base2D.ElementBrushParameter2D {
      public SymbolBrushParameter(
          Base2D.ElementDrawContext2D context, OperationElementModifier modifier, Material.GetElementBounds2D getElementBounds
      ) : base(context, modifier, ElementStates.None, 0u, getElementBounds) {
      }
    }
    /// <summary>
    /// Plain holder of the values CreateBrush resolved for Disassemble; see the constructor for
    /// which value lands in which field.
    /// </summary>
    private sealed class SymbolBrush : ElementBrush {
      public readonly uint Key;
      public readonly SymbolItem Item;
      public readonly double Size;
      public readonly Geometry.Vector2 Pitch3;
      public readonly Geometry.Vector2 Origin7;
      public readonly double ShiftRatio3;
      public SymbolBrush(
          uint symbolKey,
          SymbolItem symbol,
          double symbolSize,
          Geometry.Vector2 origin,
          Geometry.Vector2 pitch,
          double direction) {
        this.Key = symbolKey;
        this.Item = symbol;
        this.Size = symbolSize;
        this.Pitch3 = origin;
        this.Origin7 = pitch;
        this.ShiftRatio3 = direction;
      }
    }

    /// <summary>
    /// Attributes that still hold their defaults are omitted, apart from SymbolSize and Pitch,
    /// which are always written; LoadCore restores the omitted ones from its own defaults.
    /// </summary>
    protected override void SaveCore(DocumentStorer storer, System.Xml.XmlElement element) {
      base.SaveCore(storer, element);
      var serializer = storer.Serializer;
      if( this.IsWorldScale ) {
        element.SetAttribute("IsWorldScale", this.IsWorldScale.ToString());
      }
      if( this.SymbolKey != uint.MaxValue ) {
        element.SetAttribute("SymbolKey", this.SymbolKey.ToString());
      }
      element.SetAttribute("SymbolSize", Framework.DoubleType.ToString(this.SymbolSize));
      element.SetAttribute("Pitch", this.Pitch.ToString());
      if( this.ShiftRatio != 0 ) {
        element.SetAttribute("ShiftRatio", Framework.DoubleType.ToString(this.ShiftRatio));
      }
      if( this.Direction != 0 ) {
        element.SetAttribute("Direction", Geometry.AngleType.ToString(this.Direction));
      }
      if( this.OriginUnits != MaterialUnits.Relative ) {
        element.SetAttribute("OriginUnits", this.OriginUnits.ToString());
      }
      if( this.Origin.X != 0 || this.Origin.Y != 0 ) {
        element.SetAttribute("Origin", this.Origin.ToString());
      }
    }
    protected override void LoadCore(DocumentLoader loader, System.Xml.XmlElement element) {
      base.LoadCore(loader, element);
      var serializer = loader.Serializer;

      // Resetting first makes a missing attribute mean its default rather than whatever value the
      // object held before.
      this.IsWorldScale = false;
      this.SymbolKey = uint.MaxValue;
      this.SymbolSize = 0;
      this.Pitch = Geometry.Vector2.Zero;
      this.ShiftRatio = 0;
      this.Direction = 0;
      this.OriginUnits = MaterialUnits.Relative;
      this.Origin = Geometry.Vector2.Zero;
      var IsWorldScaleName = loader.GetAtomizedName("IsWorldScale");
      var SymbolKeyName = loader.GetAtomizedName("SymbolKey");
      var SymbolSizeName = loader.GetAtomizedName("SymbolSize");
      var PitchName = loader.GetAtomizedName("Pitch");
      var ShiftRatioName = loader.GetAtomizedName("ShiftRatio");
      var DirectionName = loader.GetAtomizedName("Direction");
      var OriginUnitsName = loader.GetAtomizedName("OriginUnits");
      var OriginName = loader.GetAtomizedName("Origin");
      // Each attribute is matched by name; a value that fails to parse goes through the other name
      // checks without a match and leaves its field at the default. Unknown attributes are
      // ignored.
      foreach( System.Xml.XmlAttribute attribute in element.Attributes ) {
        var name = attribute.Name;
        var value = attribute.Value;
        if( name == IsWorldScaleName ) {
          bool b;
          if( bool.TryParse(value, out b) ) {
            this.IsWorldScale = b;
            continue;
          }
        }
        if( name == SymbolKeyName ) {
          uint u;
          if( uint.TryParse(value, out u) ) {
            this.SymbolKey = u;
            continue;
          }
        }
        if( name == SymbolSizeName ) {
          double f = 0;
          if( Framework.DoubleType.TryParse(value, ref f) ) {
            this.SymbolSize = f;
            continue;
          }
        }
        if( name == PitchName ) {
          Geometry.Vector2 v;
          if( Geometry.Vector2.TryParse(value, out v) ) {
            this.Pitch = v;
            continue;
          }
        }
        if( name == ShiftRatioName ) {
          double f = 0;
          if( Framework.DoubleType.TryParse(value, ref f) ) {
            this.ShiftRatio = f;
            continue;
          }
        }
        if( name == DirectionName ) {
          double f;
          if( Geometry.AngleType.TryParse(value, out f) ) {
            this.Direction = f;
            continue;
          }
        }
        if( name == OriginUnitsName ) {
          MaterialUnits e;
          if( Enum.TryParse(value, out e) ) {
            this.OriginUnits = e;
            continue;
          }
        }
        if( name == OriginName ) {
          Geometry.Vector2 v;
          if( Geometry.Vector2.TryParse(value, out v) ) {
            this.Origin = v;
            continue;
          }
        }
      }
    }
  }
}
