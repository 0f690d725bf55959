/*
 * Turns a zero-based uint into a one-based display string for one-way bindings, so 0 shows as "1"
 * and 4 as "5".
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace CyteNo.TrendX.VisualModel.UI
{
	internal sealed class KeyConverter : IValueConverter
	{
		public static readonly KeyConverter NormalConverter = new KeyConverter();

		object IValueConverter.Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			if( value == null )
			{
				return null;
			}

			// Unboxing throws unless value is a boxed uint.
			uint no = (uint)value;
			if( targetType != typeof( string ) )
			{
				return null;
			}

			no += 1;
			return no.ToString();
		}

		object IValueConverter.ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// Converting back is unsupported, so two-way bindings fail.
			throw new NotSupportedException();
		}
	}
}
