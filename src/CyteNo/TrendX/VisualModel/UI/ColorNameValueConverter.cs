/*
 * Turns a packed ARGB color held as a uint into a display name for one-way WPF bindings. A static
 * dictionary is filled once from the application's list of named colors and maps each color's ARGB
 * value to its name. Convert looks the value up there and falls back to hexadecimal text when no
 * name matches.
 */
#pragma warning disable 1591

#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Diagnostics.CodeAnalysis;

using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Controls;

#endregion

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// 色名の取得用コンバータ
	/// </summary>
	[ValueConversion(typeof(uint), typeof(string))]
	public class ColorNameValueConverter :
		System.Windows.Data.IValueConverter
	{
		#region

		/// <summary>
		/// 共通利用する色名コンバータ
		/// </summary>
		public static readonly ColorNameValueConverter NormalConverter = new ColorNameValueConverter();

		/// <summary>
		/// 色の名称とブラシの辞書
		/// </summary>
		static readonly Dictionary<uint, string> _ColorNameCashe;

		/// <summary>
		/// ブラシの変換用
		/// </summary>
		static Func<ColorNameItem, uint> _BrushToUintTransitConverter = (col) => col.Color.ToArgb();

		static Func<ColorNameItem, string> _BrushToHexStringTransitConverter = (col) => col.ColorName;

		#endregion

		#region constructor

		/// <summary>
		/// スタティックコンストラクタ
		/// </summary>
		static ColorNameValueConverter()
		{
			// Runs on first use of the type, so Application.Current must exist and the resource
			// must be an ArrayList of ColorNameItem; otherwise the type fails to initialize.
			var colnamelist = (ArrayList)System.Windows.Application.Current.FindResource(ColorComboBox.NormalColorsKey);

			var clist = colnamelist.Cast<ColorNameItem>();
			// ToDictionary throws on two items with the same ARGB value, so each color in the list
			// must be distinct.
			_ColorNameCashe = clist.ToDictionary(_BrushToUintTransitConverter, _BrushToHexStringTransitConverter);
		}

		#endregion

		#region public functions

		public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			if(targetType == typeof(string))
			{
				// The boxed value must be exactly a uint; an int or a null fails here.
				var tcolor = (uint)value;

				string colname;

				// Unnamed colors come back as eight uppercase hex digits, so 0xFF123456 yields
				// "FF123456".
				if(_ColorNameCashe.TryGetValue(tcolor, out colname) == true)
					return colname;
				else
					return tcolor.ToString("X8");
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "culture")]
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "targetType")]
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "parameter")]
		public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
