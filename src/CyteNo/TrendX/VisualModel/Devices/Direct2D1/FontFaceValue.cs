/*
 * Cache entry holding a DirectWrite font face. Disposing with disposing true releases the face and
 * clears Value; with false, the face is left untouched.
 */
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public sealed class FontFaceValue : ResourceCacherValue
	{
		private FontFace eFontFace;

		internal FontFaceValue( FontFace fontFace )
		{
			this.Value = fontFace;
		}

		public FontFace Value
		{
			get
			{
				return this.eFontFace;
			}
			private set
			{
				this.eFontFace = value;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( ( this.Value != null ) && disposing )
			{
				this.Value.Dispose();
				this.Value = null;
			}
		}
	}
}
