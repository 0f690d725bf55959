using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.IO;

namespace CyteNo.TrendX.Graphics.Gdi
{
	/// <summary>
	/// Represents the metafile utility.
	/// </summary>
	public static class MetafileUtility
	{
        [DllImport("gdi32")]
        private static extern UInt32 GetEnhMetaFileBits(IntPtr hemf, UInt32 cbBuffer, byte[] lpbBuffer);

        [DllImport("gdi32")]
        private static extern bool DeleteEnhMetaFile(IntPtr hemf);

        /// <summary>
        /// Saves this metafile to the specified stream.
        /// </summary>
        /// <param name="metafile">The <see cref="Metafile"/>.</param>
        /// <param name="stream">The stream.</param>
        public static void Save(Metafile metafile, Stream stream)
        {
            // After GetHenhmetafile the Metafile object is no longer valid for drawing or saving.
            var header = metafile.GetHenhmetafile();
            try
            {
                // Called with a null buffer first to get the size in bytes, then called again to fill
                // the buffer.
                var length = GetEnhMetaFileBits(header, 0, null);
                var pixels = new byte[length];
                GetEnhMetaFileBits(header, length, pixels);
                stream.Write(pixels, 0, (int)length);
            }
            finally
            {
                DeleteEnhMetaFile(header);
            }
        }

        /// <summary>
        /// Saves this metafile to the specified file path.
        /// </summary>
        /// <param name="metafile">The <see cref="Metafile"/>.</param>
        /// <param name="path">The file path.</param>
        public static void Save(Metafile metafile, string path)
        {
            // File.Create replaces an existing file at the path.
            using (var stream = File.Create(path))
                Save(metafile, stream);
        }
	}
}
