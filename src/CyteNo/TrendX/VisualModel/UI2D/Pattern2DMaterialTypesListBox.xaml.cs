/*
 * Shows 2D pattern material types as preview tiles and exposes the selected type and its label.
 * Types given to ItemsSource are wrapped in TypeView items. SelectedValue maps between the
 * selection and a type. Each selection change updates the SelectedLabel dependency property.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;
	using System.Windows.Media;
	using System.Linq;
	using System.Collections.Generic;
	using CyteNo.TrendX.VisualModel.Elements.Materials;

	internal sealed partial class Pattern2DMaterialTypesListBox : ListBox
	{
		public static readonly DependencyProperty ColumnsProperty;
		public static readonly DependencyProperty SelectedLabelProperty;

		public Pattern2DMaterialTypesListBox()
		{
			InitializeComponent();

			SelectionChanged += this_SelectionChanged;
		}

		public int Columns
		{
			get { return (int)GetValue(ColumnsProperty); }
			set { SetValue(ColumnsProperty, value); }
		}
		public Pattern2DMaterialType SelectedValue
		{
			get
			{
				var selectedItem = (TypeView)SelectedItem;

				if (selectedItem == null)
					return null;

				return selectedItem.Type;
			}
			set
			{
				// Counts the items before the first match. For items [A, B, C], B gives 1. A type
				// not in the list gives Items.Count, which becomes -1 and clears the selection.
				int selectedIndex = Items.Cast<TypeView>().TakeWhile(view => view.Type != value).Count();

				if (selectedIndex >= Items.Count)
					selectedIndex = -1;

				SelectedIndex = selectedIndex;
			}
		}
		public string SelectedLabel
		{
			get { return (string)GetValue(SelectedLabelProperty); }
			set { SetValue(SelectedLabelProperty, value); }
		}
		public IEnumerable<Pattern2DMaterialType> ItemsSource
		{
			set
			{
				// SelectedValue casts every item to TypeView, so items have to be supplied through
				// this setter.
				var items = value.Select(curType => new TypeView(curType))
					.ToArray();

				base.ItemsSource = items;
			}
		}

		private void this_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var type = SelectedValue;

			// The label follows the selection and becomes null when nothing is selected.
			if (type == null)
				SelectedLabel = null;
			else
				SelectedLabel = Pattern2DMaterialType.GetActualLabel(type);
		}

		static Pattern2DMaterialTypesListBox()
		{
			ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(Pattern2DMaterialTypesListBox));
			SelectedLabelProperty = DependencyProperty.Register("SelectedLabel", typeof(string), typeof(Pattern2DMaterialTypesListBox));
		}

		private sealed class TypeView
		{
			private readonly Pattern2DMaterialType type;

			public TypeView(Pattern2DMaterialType type) => this.type = type;

			public Pattern2DMaterialType Type => type;

			public string Label => Pattern2DMaterialType.GetActualLabel(Type);

			public double Size => 70;

			/// <summary>
			/// Flips the preview vertically about the centre (35, 35) of the 70-unit tile.
			/// </summary>
			public Transform Transform => new ScaleTransform(1, -1, Size / 2, Size / 2);

			public Brush Brush
			{
				get
				{
					var previewSize = new Size(Size, Size);

					// Builds a new preview brush on every read. Only its first brush is used, and
					// a null preview is passed on as null.
					var curBrush = type.CreatePreviewBrush(previewSize);

					if (curBrush == null)
						return null;

					else
						return curBrush.Brushes.First();
				}
			}
		}
	}
}
