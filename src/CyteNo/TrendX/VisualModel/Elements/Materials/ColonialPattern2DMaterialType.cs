using System;
using System.Windows;
using System.Windows.Media;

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
    /// Represents a material related to 2-dimensional pattern which drawing grounds appears.
    /// </summary>
    /// <threadsafety static="true"/>
    public sealed class ColonialPattern2DMaterialType : DrawingPattern2DMaterialType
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
        /// <param name="width">The width of the unit.</param>
        /// <param name="height">The height of the unit.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="originUnits">The type which indicates by which length unit the origin is measured.</param>
        /// <param name="origin">The origin vector.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="penThickness"/> is out of range.</para>
        /// <para><paramref name="penDashStyle"/> is an invalid type.</para>
        /// <para><paramref name="width"/> and <paramref name="height"/> describe an invalid length.</para>
        /// <para><paramref name="originUnits"/> is an invalid type.</para>
        /// </exception>
        public Pattern2DMaterial CreateMaterial(bool isWorldScale,
            uint penThickness, uint penDashStyle, uint penColor,
            double width, double height, double direction,
            MaterialUnits originUnits, Vector2 origin)
        {
            // Width and height take the same two slots that GetWidth and GetHeight read back as
            // Parameter0 and Parameter1.
            return new Pattern2DMaterial(isWorldScale, this,
                penThickness, penDashStyle, penColor,
                0, 0, 0, width, height, 0, 0, direction,
                originUnits, origin);
        }

        /// <summary>
        /// Gets the value of the Width attached property for a specified object.
        /// </summary>
        /// <param name="material">The object from which the property value is read.</param>
        /// <returns>The value of the Width attached property for the specified object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="material"/> is <b>null</b>.</exception>
        public static double GetWidth(Pattern2DMaterial material)
        {
            return material.Parameter0;
        }

        /// <summary>
        /// Gets the value of the Height attached property for a specified object.
        /// </summary>
        /// <param name="material">The object from which the property value is read.</param>
        /// <returns>The value of the Height attached property for the specified object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="material"/> is <b>null</b>.</exception>
        public static double GetHeight(Pattern2DMaterial material)
        {
            return material.Parameter1;
        }

        /// <summary>
        /// Sets the value of the Width attached property to a specified object.
        /// </summary>
        /// <param name="material">The object to which the Width attached property is written.</param>
        /// <param name="value">The value of the attached property to write to the specified object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="material"/> is <b>null</b>.</exception>
        public static void SetWidth(Pattern2DMaterial material, double value)
        {
            material.Parameter0 = value;
        }

        /// <summary>
        /// Sets the value of the Height attached property to a specified object.
        /// </summary>
        /// <param name="material">The object to which the Height attached property is written.</param>
        /// <param name="value">The value of the attached property to write to the specified object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="material"/> is <b>null</b>.</exception>
        public static void SetHeight(Pattern2DMaterial material, double value)
        {
            material.Parameter1 = value;
        }

        internal override double GetBasePitch(Pattern2DMaterial material)
        {
            // The base pitch is half the tile height, because the unit tile is two high. A height
            // of 200 gives a pitch of 100.
            return GetHeight(material) / 2;
        }

        internal override void ResetParameter(Pattern2DMaterial material, Pattern2DMaterialBaseParameter baseParameter)
        {
            // The base parameter is ignored here. Every reset gives the fixed 400 by 200 unit,
            // keeping the two to one ratio of the unit tile drawing.
            SetWidth(material, 400);
            SetHeight(material, 200);
        }

        internal override void ConvertParameter(Pattern2DMaterial material, bool convertsToSheet)
        {
            double width = GetWidth(material);
            double height = GetHeight(material);

            // Going to sheet scale multiplies by WorldParameterScale, and going back divides by
            // it. Width and height must both be converted in the same direction, or the unit's
            // aspect ratio changes. A round trip gives back the original values apart from
            // floating point rounding.
            if (convertsToSheet)
            {
                width *= WorldParameterScale;
                height *= WorldParameterScale;
            }
            else
            {
                width /= WorldParameterScale;
                height /= WorldParameterScale;
            }

            // Both values are read before either is written, so each conversion uses the original
            // pair.
            SetWidth(material, width);
            SetHeight(material, height);
        }

        internal override d.BrushSource CreateBrushSource(double dashStyleLength, double param0, double param1, double param2, double param3)
        {
            // The strokes are laid out in a unit space one wide and two high, with two rows at y 0
            // and y 2 bordering a middle band. GetBrushScale later stretches this space by the
            // stored width and height.
            object[] source = new object[] {
                    new Line2D(0, 0, 0.15, 0),
                    new Line2D(0.25, 0, 0.75, 0),
                    new Line2D(0, 1, 0.65, 0),
                    new Line2D(0.75, 1, 0.25, 0),
                    new Line2D(0.25, 0, 0, 0.8),
                    new Line2D(0.75, 1, 0, 0.8),
                    new Line2D(0, 2, 0.15, 0),
                    new Line2D(0.25, 2, 0.75, 0),
                };
            // Round caps are used, so the short strokes keep rounded ends when they are scaled up.
            return new d.BrushSource(false, 1, 2, 0.25, 0, PenLineCap.Round, source, 2);
        }

        internal override Vector2 GetBrushScale(Pattern2DMaterial material)
        {
            // The scale comes from width and half the height, as the source space is two high. A
            // 400 by 200 unit maps the one by two source space to those sizes on each axis.
            double x = GetWidth(material);
            double y = GetHeight(material) / 2;
            return new Vector2(x, y);
        }

        internal override void LoadObsoleteParameter(string value, Pattern2DMaterial material, int index)
        {
            switch (index)
            {
                // Only index 2 has an obsolete meaning, the direction. Every other index is
                // ignored.
                case 2:
                    double direction;
                    // A value that fails to parse as an angle leaves the material's direction
                    // unchanged instead of throwing.
                    if (AngleType.TryParse(value, out direction))
                        material.Direction = direction;

                    break;
            }
        }
    }
}
