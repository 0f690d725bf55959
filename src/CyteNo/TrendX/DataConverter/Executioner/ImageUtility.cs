/*
 * Re-encodes raster image bytes and turns the rasters collected during an import into image
 * elements in a model's main block. InsertImageElement creates one Image2DElement for each raster
 * info and fills its bits through ConvertImageData, which decodes the image and encodes it again
 * in its source container format.
 */
using System;
using System.Collections.ObjectModel;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CyteNo.TrendX.DataConverter.Executioner
{
	class ImageUtility
	{
		/// <summary>
		/// Only the first frame is kept, and it is encoded again with the decoder's container
		/// format and color contexts. Any exception, including one from null or undecodable input,
		/// makes the method return null.
		/// </summary>
		public static byte[] ConvertImageData( byte[] orgSource )
		{
			byte[] res = null;

			try
			{
				BitmapSource orgBmpSrc = null;
				Guid orgFmt;
				ReadOnlyCollection<ColorContext> orgClrCtxts;
				using ( MemoryStream orgStm = new MemoryStream( orgSource ) )
				{
					// OnLoad caches the pixels at load time, so the frozen frame stays usable
					// after the memory stream is disposed at the end of this block.
					var dec = BitmapUtility.CreateDecoder( orgStm, BitmapCreateOptions.None, BitmapCacheOption.OnLoad );
					orgFmt = dec.CodecInfo.ContainerFormat;
					orgClrCtxts = dec.ColorContexts;
					orgBmpSrc = dec.Frames[0];
					orgBmpSrc.Freeze();
				}
				var orgFrm = BitmapFrame.Create(orgBmpSrc,null,null,orgClrCtxts);


				var _enc=BitmapEncoder.Create( orgFmt );
				_enc.Frames.Add(orgFrm );
				using ( MemoryStream out_stm = new MemoryStream() )
				{
					_enc.Save( out_stm );
					res = out_stm.ToArray();
				}
			}
			catch
			{
				return ( null );
			}

			return ( res );
		}

		internal static void InsertImageElement( Model model , ConverterParameters param )
		{
			// When there are no rasters the model is left unchanged. When conversion fails, an
			// element is still inserted with null Bits.
			if ( param.Rasters.Count > 0 )
			{
				ElementIterator it = new ElementIterator( model.ElementBlocks.Main );
				foreach ( var info in param.Rasters )
				{
					Image2DElement image = new Image2DElement();
					image.AlignmentRect.Angle = info.Placement.Angle;
					image.AlignmentRect.Origin.X = info.Placement.Origin.X;
					image.AlignmentRect.Origin.Y = info.Placement.Origin.Y;

					image.AlignmentRect.Size.X = info.Placement.Size.X;
					image.AlignmentRect.Size.Y = info.Placement.Size.Y;
					image.Header.Layer = info.Layer;
					image.Header.UserLayer0 = info.UserLayer0;
					image.Bits = ImageUtility.ConvertImageData( info.Blob );
					it.Insert( image , ElementRelationship.Next );
				}
			}
		}
	}
}
