namespace CyteNo.TrendX.Controls
{
	using System.ComponentModel;
	using System.Windows.Media;

	/// <summary>
	/// The entry of a <see cref="ColorComboBox"/> that lets the user choose any colour in the
	/// system's colour dialog. It keeps the colour last chosen (or set) that is not on the lists.
	/// </summary>
	public class CustomColorName : INotifyPropertyChanged
	{
		private Color? color;

		/// <summary>Gets or sets the colour the entry stands for; null until one is chosen.</summary>
		public Color? Color
		{
			get { return this.color; }
			set
			{
				this.color = value;
				var handler = this.PropertyChanged;
				if (handler != null)
				{
					handler(this, new PropertyChangedEventArgs("Color"));
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
