using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// The images the trackers are drawn with, one a <see cref="TrackerType"/>. The devices stack
	/// them into one texture (each <see cref="ImageSize"/> square, 32-bit BGRA) or cache one bitmap
	/// a type. The images are not in the tree: each is a blank (transparent) placeholder.
	/// </summary>
	internal static class TrackerImages
	{
		/// <summary>The width and height of each image, in pixels.</summary>
		internal const int ImageSize = 16;

		/// <summary>The number of images: one for each tracker type.</summary>
		internal static readonly int ItemCount = Enum.GetValues(typeof(TrackerType)).Length;

		/// <summary>The number of images, as the Direct3D drawers hand it to their shaders.</summary>
		internal static readonly int bz = ItemCount;

		/// <summary>The number of tracker types that have an image; trackers of other types are not drawn.</summary>
		internal static readonly int 生成トラック種類数 = ItemCount;

		private static readonly BitmapSource[] images = new BitmapSource[ItemCount];

		/// <summary>
		/// Gets the image of a tracker type, made once and frozen so any thread may draw it; null for a
		/// value outside the types.
		/// </summary>
		internal static BitmapSource GetImage(TrackerType type)
		{
			var index = (int)type;
			if (index < 0 || index >= ItemCount)
				return null;
			lock (images) {
				if (images[index] == null) {
					var stride = ImageSize * 4;
					var image = BitmapSource.Create(ImageSize, ImageSize, 96, 96, PixelFormats.Bgra32, null, new byte[stride * ImageSize], stride);
					image.Freeze();
					images[index] = image;
				}
				return images[index];
			}
		}
	}
}
