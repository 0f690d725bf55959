namespace CyteNo.TrendX.ApplicationFramework
{
	using System.Reflection;
	using System.Windows;

	/// <summary>
	/// Application-wide services of the programs built on the framework.
	/// </summary>
	public static class TrendXApplication
	{
		/// <summary>
		/// Shows a message box over <paramref name="owner"/>, titled with the application's product name.
		/// </summary>
		public static MessageBoxResult MessageBox(Window owner, string text, MessageBoxButton button, MessageBoxImage icon)
		{
			return MessageBox(owner, text, button, icon, MessageBoxResult.None);
		}

		/// <summary>
		/// Shows a message box over <paramref name="owner"/> with <paramref name="defaultResult"/> as the default button.
		/// </summary>
		public static MessageBoxResult MessageBox(Window owner, string text, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
		{
			string caption = Caption;
			if (owner == null)
			{
				return System.Windows.MessageBox.Show(text, caption, button, icon, defaultResult);
			}
			return System.Windows.MessageBox.Show(owner, text, caption, button, icon, defaultResult);
		}

		/// <summary>
		/// Gets the product name of the running program (its assembly name when it has none).
		/// </summary>
		private static string Caption
		{
			get
			{
				var assembly = Assembly.GetEntryAssembly() ?? typeof(TrendXApplication).Assembly;
				var product = (AssemblyProductAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
				return product != null && !string.IsNullOrEmpty(product.Product) ? product.Product : assembly.GetName().Name;
			}
		}
	}
}
