using System;
using System.ComponentModel;
using System.Windows;

using Media3D = System.Windows.Media.Media3D;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
    using d = DrawingPattern2DMaterialType;

    /// <summary>
    /// Represents a material related to 2-dimensional pattern which drawing bridges appears.
    /// </summary>
    /// <threadsafety static="true"/>
    public sealed class AlternateLinesPattern2DMaterialType : DrawingPattern2DMaterialType
    {
        /// <summary>
        /// Creates a <see cref="Pattern2DMaterial"/> value.
        /// </summary>
        /// <param name="isWorldScale">Indicates whether the pattern size is a world scale or not.</param>
        /// <param name="penThickness">The pen thickness of the pattern.
        /// The range of the value is between <see cref="Pattern2DMaterialType.MinPenThickness"/> and <see cref="Pattern2DMaterialType.MaxPenThickness"/>.</param>
        /// <param name="penDashStyle">The pen dash style of the pattern.
        /// The range of the value is between <see cref="Pattern2DMaterialType.MinPenDashStyle"/> and <see cref="Pattern2DMaterialType.MaxPenDashStyle"/>.</param>
        /// <param name="penColor">The pen color of the pattern.
        /// The range of the value is between <see cref="Pattern2DMaterialType.MinPenColor"/> and <see cref="Pattern2DMaterialType.MaxPenColor"/>.</param>
        /// <param name="pitch">The pitch of the lines.</param>
        /// <param name="lineDirection">The direction of the scanning lines.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="originUnits">The type which indicates by which length unit the origin is measured.</param>
        /// <param name="origin">The origin vector.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="penThickness"/> is out of range.</para>
        /// <para><paramref name="penDashStyle"/> is an invalid type.</para>
        /// <para><paramref name="pitch"/> is out of range.</para>
        /// <para><paramref name="originUnits"/> is an invalid type.</para>
        /// </exception>
        public Pattern2DMaterial CreateMaterial(bool isWorldScale,
            uint penThickness, uint penDashStyle, uint penColor,
            double pitch, double lineDirection, double direction,
            MaterialUnits originUnits, Vector2 origin)
        {
            // The pitch and lineDirection values fill the two slots after the three leading zeros.
            // GetPitch and GetDirection read them back as Parameter0 and Parameter1, so this
            // argument order must stay matched with those accessors.
            return new Pattern2DMaterial(isWorldScale, this,
                penThickness, penDashStyle, penColor,
                0, 0, 0, pitch, lineDirection, 0, 0, direction,
                originUnits, origin);
        }

        /// <summary>
        /// Creates a <see cref="Pattern2DMaterial"/> value.
        /// </summary>
        /// <param name="isWorldScale">Indicates whether the pattern size is a world scale or not.</param>
        /// <param name="penThickness">The pen thickness of the pattern.
        /// The range of the value is between <see cref="Pattern2DMaterialType.MinPenThickness"/> and <see cref="Pattern2DMaterialType.MaxPenThickness"/>.</param>
        /// <param name="penDashStyle">The pen dash style of the pattern.
        /// The range of the value is between <see cref="Pattern2DMaterialType.MinPenDashStyle"/> and <see cref="Pattern2DMaterialType.MaxPenDashStyle"/>.</param>
        /// <param name="penColor">The pen color of the pattern.
        /// The range of the value is between <see cref="Pattern2DMaterialType.MinPenColor"/> and <see cref="Pattern2DMaterialType.MaxPenColor"/>.</param>
        /// <param name="pitch">The pitch of the lines.</param>
        /// <param name="lineDirection">The direction of the scanning lines.</param>
        /// <param name="originUnits">The type which indicates by which length unit the origin is measured.</param>
        /// <param name="origin">The origin vector.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="penThickness"/> is out of range.</para>
        /// <para><paramref name="penDashStyle"/> is an invalid type.</para>
        /// <para><paramref name="pitch"/> is out of range.</para>
        /// <para><paramref name="originUnits"/> is an invalid type.</para>
        /// </exception>
        /// <remarks>
        /// This method is incompatible with a version 1.*.
        /// </remarks>
        [Obsolete("CreateMaterial(bool,uint,uint,uint,double,double,double,MaterialUnits,Vector2)"), EditorBrowsable(EditorBrowsableState.Never)]
        public Pattern2DMaterial CreateMaterial(bool isWorldScale,
            uint penThickness, uint penDashStyle, uint penColor,
            double pitch, double lineDirection, 
            MaterialUnits originUnits, Vector2 origin)
        {
            // The overload without a direction always passes 0 for the direction. Old callers
            // therefore get an unrotated material.
            return CreateMaterial(isWorldScale, penThickness, penDashStyle, penColor,
                pitch, lineDirection, 0, originUnits, origin);
        }

        /// <summary>
        /// Gets the value of the Pitch attached property for a specified object.
        /// </summary>
        /// <param name="material">The object from which the property value is read.</param>
        /// <returns>The value of the Pitch attached property for the specified object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="material"/> is <b>null</b>.</exception>
        public static double GetPitch(Pattern2DMaterial material)
        {
            return material.Parameter0;
        }

        /// <summary>
        /// Gets the value of the Direction attached property for a specified object.
        /// </summary>
        /// <param name="material">The object from which the property value is read.</param>
        /// <returns>The value of the Direction attached property for the specified object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="material"/> is <b>null</b>.</exception>
        public static double GetDirection(Pattern2DMaterial material)
        {
            return material.Parameter1;
        }

        /// <summary>
        /// Sets the value of the Pitch attached property to a specified object.
        /// </summary>
        /// <param name="material">The object to which the Pitch attached property is written.</param>
        /// <param name="value">The value of the attached property to write to the specified object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="material"/> is <b>null</b>.</exception>
        public static void SetPitch(Pattern2DMaterial material, double value)
        {
            material.Parameter0 = value;
        }

        /// <summary>
        /// Sets the value of the Direction attached property to a specified object.
        /// </summary>
        /// <param name="material">The object to which the Direction attached property is written.</param>
        /// <param name="value">The value of the attached property to write to the specified object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="material"/> is <b>null</b>.</exception>
        public static void SetDirection(Pattern2DMaterial material, double value)
        {
            material.Parameter1 = value;
        }

        internal override double GetBasePitch(Pattern2DMaterial material)
        {
            // The pitch used for the base parameter is simply the stored line pitch.
            return GetPitch(material);
        }

        internal override void GetBaseParameter(Pattern2DMaterial material, Pattern2DMaterialBaseParameter baseParameter)
        {
            // Pitch and line direction are copied into the shared base parameter. A material
            // switched to another pattern type can then keep its spacing and scan direction.
            baseParameter.Pitch = GetPitch(material);
            baseParameter.LineDirection = GetDirection(material);
        }

        internal override void ResetParameter(Pattern2DMaterial material, Pattern2DMaterialBaseParameter baseParameter)
        {
            double pitch, lineDirection;
            // A null base parameter means nothing is carried over, so the shared defaults apply.
            if (baseParameter == null)
            {
                pitch = Pattern2DMaterialBaseParameter.DefaultPitch;
                lineDirection = Pattern2DMaterialBaseParameter.DefaultLineDirection;
            }
            else
            {
                pitch = baseParameter.Pitch;
                lineDirection = baseParameter.LineDirection;
            }

            // Both values are written through the attached-property setters, so they land in
            // Parameter0 and Parameter1, the same slots the getters read.
            SetPitch(material, pitch);
            SetDirection(material, lineDirection);
        }

        internal override d.BrushSource CreateBrushSource(double dashStyleLength, double param0, double param1, double param2, double param3)
        {
            // AdjustValue takes the pitch by reference, so the tile geometry below is always
            // derived from the value as Parameter0 adjusts it, not from the raw argument.
            Parameter0.AdjustValue(ref param0);
            double pitch = param0;
            // One tile holds two lines, so it spans twice the pitch. For pitch 5, the tile is 10
            // and the lines fall at 2.5 and 7.5, which keeps them exactly one pitch apart.
            double tile = pitch * 2;
            // The drawn height comes from GetSuitableSize, based on the dash style length and the
            // tile. It is kept apart from the tile so the strokes can run along it.
            double wholeHeight = d.GetSuitableSize(dashStyleLength, tile);

            double tileStart = wholeHeight * 0 / 1;
            double tileEnd = wholeHeight * 1 / 1;
            // The quarter and three-quarter points centre each line in its half of the tile. This
            // leaves an equal gap of half a pitch above the first line and below the second.
            double lineStart = tile * 1 / 4;
            double lineEnd = tile * 3 / 4;

            // The offset of minus lineStart (minus 2.5 for pitch 5) moves the pattern by the
            // position of the first line. The two single-line arrays are passed as separate
            // groups, one for each alternating line.
            return new d.BrushSource(true, wholeHeight, tile, 0, -lineStart,
                new object[] { new Line2D(tileStart, lineStart, tileEnd, 0) },
                new object[] { new Line2D(tileStart, lineEnd, tileEnd, 0) },
                0, 0);
        }

        internal override double GetBrushDirection(Pattern2DMaterial material)
        {
            // The brush is rotated by the Direction attached property stored in Parameter1, which
            // is the scan line direction.
            return GetDirection(material);
        }
    }
}
