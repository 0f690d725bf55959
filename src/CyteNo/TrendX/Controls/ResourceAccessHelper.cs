namespace CyteNo.TrendX.Controls
{
	using System;
	using System.IO;
	using System.IO.Packaging;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	/// <summary>
	/// Reads images that the assemblies hold as WPF resources.
	/// </summary>
	public static class ResourceAccessHelper
	{
		private static ImageSource placeholder;

		/// <summary>
		/// Gets the image resource at <paramref name="path"/> (relative to the assembly root) in the
		/// assembly of <paramref name="type"/>. An image that the assembly does not hold is a blank placeholder.
		/// </summary>
		public static ImageSource GetResourceImageSource(Type type, string path)
		{
			// Touching PackUriHelper registers the pack:// scheme.
			string scheme = PackUriHelper.UriSchemePack;
			string assemblyName = type.Assembly.GetName().Name;
			var uri = new Uri(scheme + "://application:,,,/" + assemblyName + ";component/" + path.TrimStart('/'), UriKind.Absolute);
			try
			{
				var info = Application.GetResourceStream(uri);
				if (info != null)
				{
					using (info.Stream)
					{
						return BitmapFrame.Create(info.Stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
					}
				}
			}
			catch (IOException)
			{
			}
			return Placeholder;
		}

		/// <summary>
		/// Gets the blank 16 x 16 image that stands for a missing one.
		/// </summary>
		private static ImageSource Placeholder
		{
			get
			{
				if (placeholder == null)
				{
					var bitmap = BitmapSource.Create(16, 16, 96.0, 96.0, PixelFormats.Bgra32, null, new byte[16 * 16 * 4], 16 * 4);
					bitmap.Freeze();
					placeholder = bitmap;
				}
				return placeholder;
			}
		}
	}
}
