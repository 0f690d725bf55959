/*
 * Offers a dialog window and seven static lookup lists. Each list holds ten values, 0 to 9 times a
 * fixed step: 10000, 1000, 100, 10 and 1 as integers, and 0.1 and 0.01 as doubles. Each list is
 * built the first time its property is read, and that same instance is returned on every later
 * read. The window closes with DialogResult true in two cases: a right mouse press anywhere in it,
 * or OK once ValidationCheckHelper.Validate succeeds.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.CollectionFiles;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Media;

namespace CyteNo.TrendX.VisualModel.UI
{
	internal partial class OffsetLib : Window
	{
	//--------
	// Fields

		private static List<int> _thousands;

		private static List<int> _hundreds;

		private static List<int> _tens;

		private static List<int> _ones;

		private static List<int> _tenstenths;

		private static List<double> _Hundredths;

		private static List<double> _thousandths;

		
//--------
		// Properties

		public static List<int> Thousands
		{
			// Index i holds i × 10000, so Thousands[3] is 30000.
			get
			{
				// The null check creates the list once per process, so any caller that adds to or
				// removes from it changes what every later reader of the property sees.
				if( _thousands == null )
				{
					_thousands = new List<int>();
					_thousands.Add(0);
					_thousands.Add(10000);
					_thousands.Add(20000);
					_thousands.Add(30000);
					_thousands.Add(40000);
					_thousands.Add(50000);
					_thousands.Add(60000);
					_thousands.Add(70000);
					_thousands.Add(80000);
					_thousands.Add(90000);


				}


				return _thousands;
			}
		}

		/// <summary>
		/// Index i holds i × 1000, so Hundreds[7] is 7000.
		/// </summary>
		public static List<int> Hundreds
		{
			get
			{
				if( _hundreds == null )
				{
					_hundreds = new List<int>();
					_hundreds.Add(0);
					_hundreds.Add(1000);
					_hundreds.Add(2000);
					_hundreds.Add(3000);
					_hundreds.Add(4000);
					_hundreds.Add(5000);
					_hundreds.Add(6000);
					_hundreds.Add(7000);
					_hundreds.Add(8000);
					_hundreds.Add(9000);


				}



				return _hundreds;
			}
		}

		/// <summary>
		/// Index i holds i × 100, so Tens[4] is 400.
		/// </summary>
		public static List<int> Tens
		{
			get
			{
				if( _tens == null )
				{
					_tens = new List<int>();
					_tens.Add(0);
					_tens.Add(100);
					_tens.Add(200);
					_tens.Add(300);
					_tens.Add(400);
					_tens.Add(500);
					_tens.Add(600);
					_tens.Add(700);
					_tens.Add(800);
					_tens.Add(900);


				}



				return _tens;
			}
		}

		/// <summary>
		/// Index i holds i × 10, so Ones[5] is 50.
		/// </summary>
		public static List<int> Ones
		{
			get
			{
				if( _ones == null )
				{
					_ones = new List<int>();
					_ones.Add(0);
					_ones.Add(10);
					_ones.Add(20);
					_ones.Add(30);
					_ones.Add(40);
					_ones.Add(50);
					_ones.Add(60);
					_ones.Add(70);
					_ones.Add(80);
					_ones.Add(90);



				}



				return _ones;
			}
		}
		
		/// <summary>
		/// Each value equals its index, from 0 to 9.
		/// </summary>
		public static List<int> TenTenths
		{
			get
			{
				if( _tenstenths == null )
				{
					_tenstenths = new List<int>();
					_tenstenths.Add(0);
					_tenstenths.Add(1);
					_tenstenths.Add(2);
					_tenstenths.Add(3);
					_tenstenths.Add(4);
					_tenstenths.Add(5);
					_tenstenths.Add(6);
					_tenstenths.Add(7);
					_tenstenths.Add(8);
					_tenstenths.Add(9);



				}



				return _tenstenths;
			}
		}
	

		/// <summary>
		/// Index i holds i × 0.1 as a double, so Hundredths[3] is 0.3, stored as the nearest binary
		/// double rather than an exact decimal.
		/// </summary>
		public static List<double> Hundredths
		{
			get
			{
				if( _Hundredths == null )
				{
					_Hundredths = new List<double>();
					_Hundredths.Add(0);
					_Hundredths.Add(0.1);
					_Hundredths.Add(0.2);
					_Hundredths.Add(0.3);
					_Hundredths.Add(0.4);
					_Hundredths.Add(0.5);
					_Hundredths.Add(0.6);
					_Hundredths.Add(0.7);
					_Hundredths.Add(0.8);
					_Hundredths.Add(0.9);



				}



				return _Hundredths;
			}
		}
	

		/// <summary>
		/// Index i holds i × 0.01 as a double, so Thousandths[4] is 0.04.
		/// </summary>
		public static List<double> Thousandths
		{
			get
			{
				if( _thousandths == null )
				{
					_thousandths = new List<double>();
					_thousandths.Add(0);
					_thousandths.Add(0.01);
					_thousandths.Add(0.02);
					_thousandths.Add(0.03);
					_thousandths.Add(0.04);
					_thousandths.Add(0.05);
					_thousandths.Add(0.06);
					_thousandths.Add(0.07);
					_thousandths.Add(0.08);
					_thousandths.Add(0.09);



				}



				return _thousandths;
			}
		}

		public OffsetLib()
		{
			this.InitializeComponent();

			// PreviewMouseRightButtonDown tunnels from the window down, so a right click over any
			// child control reaches this handler before the child handles it.
			this.PreviewMouseRightButtonDown += this_PreviewMouseRightButtonDown;
		}

		void this_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}

	//--------
	// Event handlers

		void btnOk_Click(object sender, RoutedEventArgs e)
		{
			// When validation fails the handler returns early, leaving DialogResult unset and the
			// dialog open.
			if( !ValidationCheckHelper.Validate(this, true) )
			{
				return;
			}
			this.DialogResult = true;
		}
				
	}
}
