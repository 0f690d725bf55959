namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Windows.Controls;

	/// <summary>
	/// A date picker whose chosen day is <see cref="SelectedDay"/>.
	/// </summary>
	public class DateTimePicker : DatePicker
	{
		/// <summary>
		/// Gets or sets the chosen day; null when none is chosen.
		/// </summary>
		public DateTime? SelectedDay
		{
			get { return this.SelectedDate; }
			set { this.SelectedDate = value; }
		}
	}
}
