/*
 * Pen fragment that turns its background and optional foreground stroke settings into a Direct2D
 * element pen, or into null when nothing would show.
 */
using System;
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public sealed class ElementPenFragmentDirect2D1 : ElementPenFragment2D
	{
		internal ElementPenFragmentDirect2D1( Double backThickness, Double[] dashStyle, Color backColor) :
			base( backThickness, dashStyle, backColor )
		{
		}
		internal ElementPenFragmentDirect2D1( Double backThickness, Double foreThickness, Double[] dashStyle, Color backColor, Color foreColor) :
			base( backThickness, foreThickness, dashStyle, backColor, foreColor )
		{
		}

		private ElementPenFragmentDirect2D1( Double backThickness, Double[] dashStyle, Color backColor, Boolean fake ) :
			base( backThickness, dashStyle, backColor, fake )
		{
		}

		/// <summary>
		/// This factory goes through the private constructor, passing true for the base class's
		/// fake parameter.
		/// </summary>
		internal static ElementPenFragmentDirect2D1 Create(
			Double backThickness, Double[] dashStyle, Color backColor )
		{
			return new ElementPenFragmentDirect2D1( backThickness, dashStyle, backColor, true );
		}

		internal ElementPenDirect2D1 CreatePen()
		{
			// A non-null but empty dash array yields no pen, while a null array is let through.
			if( ( this.DashStyle != null ) && ( this.DashStyle.Length == 0 ) )
			{
				return null;
			}

			// A stroke counts only if its thickness is non-zero and the top, alpha byte of its
			// ARGB colour is non-zero. For example, a thickness of 2 with colour 0x00FF0000 still
			// counts as no stroke.
			Boolean background =
				( this.BackgroundThickness != 0.0 ) &&
					( ( this.BackgroundColor & 0xFF000000u ) != 0 );
			Boolean foreground =
				( this.ForegroundThickness != 0.0 ) &&
					( ( this.ForegroundColor & 0xFF000000u ) != 0 );

            if( background || foreground )
            {
                return new ElementPenDirect2D1(this.BackgroundThickness, this.ForegroundThickness, this.DashStyle, this.BackgroundColor, this.ForegroundColor);
            }
			return null;
		}
	}
}
