/*
 * Lists pen thickness choices sorted ascending by their value, and exposes the selection as a
 * nullable uint.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// ペンの厚みを選択するリストボックスです。
	/// </summary>
	public partial class PenThicknessListBox : ListBox
	{
		/// <summary>
		/// PenThicknessListBox クラスのインスタンスを初期化します。
		/// </summary>
		public PenThicknessListBox( )
		{
			this.InitializeComponent( );
			// Built after InitializeComponent, so the sort key is whatever SelectedValuePath that
			// call set.
			var desc = new SortDescription( this.SelectedValuePath , ListSortDirection.Ascending );
			this.Items.SortDescriptions.Add( desc );

		}

		/// <summary>
		/// 選択されている項目の値を取得または設定します。
		/// </summary>
		public new uint? SelectedValue
		{
			get
			{
				// Null when nothing is selected; a non-uint value makes the cast throw
				// InvalidCastException.
				return ( uint? )base.SelectedValue;
			}
			set
			{
				base.SelectedValue = value;
			}
		}
	}
}
