/*
 * Holds a partial update for a 2D symbol material and applies it in UpdateMaterial. A nullable
 * field left null keeps the material's current value, and a set one overwrites the matching
 * property. Feel has its own SetsFeel flag because null is itself a value that can be assigned.
 * Pitch and origin are read as vectors, changed per component and written back. The material
 * passed by reference is replaced with a new Symbol2DMaterial when it is null or its runtime type
 * differs from the requested type.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
    using System;

    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.VisualModel.Elements;

    /// <summary>
    /// Instances are fixed once built: the constructor sets every field and the rest of the class
    /// only reads them.
    /// </summary>
    public sealed class SetSymbol2DMaterialElementOperationContent : SetMaterialElementOperationContent
    {
        readonly bool? frameIsVisible;

        /// <summary>
        /// Works with feel: when true, feel is assigned even if it is null, which clears the
        /// material's feel; when false, the material's feel is left as it is.
        /// </summary>
        readonly bool setsFeel;

        readonly MaterialFeel feel;

        readonly bool? isWorldScale;

        readonly uint? symbolKey;

        readonly double? symbolSize;

        readonly double? pitchX;

        readonly double? pitchY;

        readonly double? shiftRatio;

        readonly double? direction;

        readonly MaterialUnits? originUnits;

        readonly double? originX;

        readonly double? originY;

        public SetSymbol2DMaterialElementOperationContent(
            bool? frameIsVisible, bool setsFeel, MaterialFeel feel, bool? isWorldScale, uint? symbolKey,
            double? symbolSize, double? pitchX, double? pitchY,
            double? shiftRatio, double? direction,
            MaterialUnits? originUnits, double? originX, double? originY)
        {
            this.frameIsVisible = frameIsVisible;

            this.setsFeel = setsFeel;
            this.feel = feel;

            this.isWorldScale = isWorldScale;

            this.symbolKey = symbolKey;
            this.symbolSize = symbolSize;

            this.pitchX = pitchX;
            this.pitchY = pitchY;
            this.shiftRatio = shiftRatio;
            this.direction = direction;

            this.originUnits = originUnits;
            this.originX = originX;
            this.originY = originY;
        }

        /// <summary>
        /// Takes symbolRotation but drops it and forwards every other argument to the main
        /// constructor.
        /// </summary>
        [Obsolete(
            "SetSymbol2DMaterialElementOperationContent(bool?,bool,MaterialFeel,bool?,uint?,double?,double?,double?,double?,double?,MaterialUnits?,double?,double?)")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public SetSymbol2DMaterialElementOperationContent(
            bool? frameIsVisible, bool setsFeel, MaterialFeel feel, bool? isWorldScale, uint? symbolKey,
            double? symbolSize, double? symbolRotation, double? pitchX, double? pitchY,
            double? shiftRatio, double? direction,
            MaterialUnits? originUnits, double? originX, double? originY)
            : this(
                frameIsVisible, setsFeel, feel, isWorldScale, symbolKey, symbolSize, pitchX, pitchY, shiftRatio, direction, originUnits, originX,
                originY)
        {
        }

        public bool? FrameIsVisible
        {
            get { return this.frameIsVisible; }
        }

        public bool SetsFeel
        {
            get { return this.setsFeel; }
        }

        public MaterialFeel Feel
        {
            get { return this.feel; }
        }

        public bool? IsWorldScale
        {
            get { return this.isWorldScale; }
        }

        public uint? SymbolKey
        {
            get { return this.symbolKey; }
        }

        public double? SymbolSize
        {
            get { return this.symbolSize; }
        }

        public double? PitchX
        {
            get { return this.pitchX; }
        }

        public double? PitchY
        {
            get { return this.pitchY; }
        }

        public double? ShiftRatio
        {
            get { return this.shiftRatio; }
        }

        public double? Direction
        {
            get { return this.direction; }
        }

        public MaterialUnits? OriginUnits
        {
            get { return this.originUnits; }
        }

        public double? OriginX
        {
            get { return this.originX; }
        }

        public double? OriginY
        {
            get { return this.originY; }
        }

        [Obsolete]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public double? SymbolRotation
        {
            // Always null, since no rotation value is kept by any constructor.
            get { return null; }
        }

        protected override void UpdateMaterial(ref Material material, Type materialType)
        {
            // The existing material is reused only when its runtime type equals materialType
            // exactly; otherwise the update starts from a default Symbol2DMaterial.
            if (material == null || material.GetType() != materialType) { material = new Symbol2DMaterial(); }
            Symbol2DMaterial typedMat = (Symbol2DMaterial)material;

            if (this.FrameIsVisible.HasValue) { typedMat.FrameIsVisible = this.FrameIsVisible.Value; }

            // Assigns a Clone of the stored feel rather than the stored instance itself; with
            // SetsFeel true and Feel null, the material's feel becomes null.
            if (this.SetsFeel) { typedMat.Feel = this.Feel != null ? this.Feel.Clone() : null; }

            if (this.IsWorldScale.HasValue) { typedMat.IsWorldScale = this.IsWorldScale.Value; }

            if (this.SymbolKey.HasValue) { typedMat.SymbolKey = this.SymbolKey.Value; }
            if (this.SymbolSize.HasValue) { typedMat.SymbolSize = this.SymbolSize.Value; }

            // Pitch is read, patched per axis and assigned back so one axis can change alone: a
            // current pitch of (4, 6) with only PitchX = 2 becomes (2, 6).
            Vector2 pitch = typedMat.Pitch;
            if (this.PitchX.HasValue) { pitch.X = this.PitchX.Value; }
            if (this.PitchY.HasValue) { pitch.Y = this.PitchY.Value; }
            typedMat.Pitch = pitch;
            if (this.ShiftRatio.HasValue) { typedMat.ShiftRatio = this.ShiftRatio.Value; }

            if (this.Direction.HasValue) { typedMat.Direction = this.Direction.Value; }

            // Units are set apart from the coordinates below, so changing only the units leaves
            // the origin's X and Y numbers unchanged.
            if (this.OriginUnits.HasValue) { typedMat.OriginUnits = this.OriginUnits.Value; }
            Vector2 origin = typedMat.Origin;
            if (this.OriginX.HasValue) { origin.X = this.OriginX.Value; }
            if (this.OriginY.HasValue) { origin.Y = this.OriginY.Value; }
            typedMat.Origin = origin;

            // Writes back through the reference so the caller sees the replacement material when
            // one was created above.
            material = typedMat;
        }
    }
}
