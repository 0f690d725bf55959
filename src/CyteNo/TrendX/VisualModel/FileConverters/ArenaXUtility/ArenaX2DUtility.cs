/*
 * Extracts an embedded preview image from a byte record and optionally rescales it. The record
 * starts with a fixed RecordHeader, then a PreviewHeader whose flags say whether a preview exists,
 * then a PreviewInfo giving the image byte count and aspect ratio, then the image bytes
 * themselves. GetPreview runs TryReadPreview and then Resize, and returns null when any check
 * fails. Both GetPreview and FormatVersion re-parse the stored array from its start on every call,
 * so the instance keeps no parsed state.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Windows.Media;
namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaXUtility
{
    /// <summary>
    /// ArenaXに挿入されているPARファイルのプレビューを取得するメソッドを定義しています。
    /// </summary>
    public class ArenaX2DUtility
    {
        /// <summary>
        /// ARN-X レコードフォーマットのバジョンインデックス
        /// </summary>
        public const uint formatVersion = (2 << 24) | (1 << 16);

        /// <summary>
        /// Versions are compared as plain unsigned integers, so higher bytes dominate: this value
        /// (0x01010003) is below formatVersion (0x02010000).
        /// </summary>
        private const uint minimumPreviewFormatVersion = (1 << 24) | (1 << 8) | 3;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">プレビューデータを含めたARN-X レコードデータの array byte </param>
        public ArenaX2DUtility(byte[] source)
        {
            // Only the reference is kept, so later changes the caller makes to the array are seen
            // by every later read.
            record = source;
        }
        private readonly byte[] record;
        /// <summary>
        /// Reads exactly Marshal.SizeOf(T) bytes and marshals them into a new T; the buffer is
        /// pinned so its address stays fixed while PtrToStructure copies from it.
        /// </summary>
        private static T ReadStruct<T>(BinaryReader r)
        {
            var t = typeof(T);
            var d = Marshal.SizeOf(t);
            var b = new Byte[d];
            r.Read(b, 0, b.Length);
            var h = GCHandle.Alloc(b, GCHandleType.Pinned);
            try
            {
                var p = h.AddrOfPinnedObject();
                var a = Marshal.PtrToStructure(p, t);
                return (T)a;
            }
            finally
            {
                h.Free();
            }
        }
        /// <summary>
        /// Returns false, leaving result null and ratio 1, when the version is below the minimum,
        /// OffsetEnd equals OffsetBase, the HasPreview flag is clear, or the declared length
        /// exceeds the bytes left in the stream.
        /// </summary>
        private static bool TryReadPreview(byte[] source, out byte[] result, out float ratio)
        {
            result = null;
            ratio = 1;
            using (var r = new BinaryReader(new MemoryStream(source, false)))
            {
                var header = ReadStruct<RecordHeader>(r);
                if (header.Version < minimumPreviewFormatVersion) return false;
                var o = header.OffsetBase;
                // Unsigned subtraction; only the zero case is checked here.
                var s = header.OffsetEnd - o;
                if (s == 0) return false;
                // The preview header is read directly after the 256-byte record header, not at
                // OffsetBase.
                var i = ReadStruct<PreviewHeader>(r);
                if ((i.Flags & PreviewFlags.HasPreview) == 0) return false;
                var d = ReadStruct<PreviewInfo>(r);
                var remaining = r.BaseStream.Length - r.BaseStream.Position;
                if (d.Length > remaining) return false;
                result = new byte[d.Length];
                ratio = d.Ratio;
                r.Read(result, 0, result.Length);
            }
            return true;
        }
        /// <summary>
        /// Ratio is height over width. With a ratio of 2 and a size of 400, h = 400 and w = 200;
        /// with a ratio of 0.5 and a size of 400, w = 400 and h = 200. A size of 0 or less keeps
        /// the decoded height or width as the fixed axis.
        /// </summary>
        private static byte[] Resize(byte[] data, float ratio, int size) 
        {
            // A ratio of exactly 1 returns the original bytes untouched, so size has no effect in
            // that case.
            if(ratio != 1)
            {
                var image =null as BitmapSource;
                using (var s = new MemoryStream(data, false))
                {
                    // OnLoad decodes fully before the stream is disposed, and Freeze lets the
                    // frame outlive it.
                    var decoder = BitmapDecoder.Create(s, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    image = decoder.Frames[0];
                    image.Freeze();
                }
                var width = image.PixelWidth;
                var height = image.PixelHeight;
                double w, h;
                if(ratio > 1) 
                {
                    h = size > 0 ? size : height;
                    w = (h / ratio);
                }
                else 
                {
                    w = size > 0 ? size : width;
                    h = w * ratio;
                }
                // Per-axis scale factors stretch the decoded pixels to the target box, so the
                // decoded aspect ratio is not preserved if it differs from the stored ratio.
                var scale = new ScaleTransform(w / width, h / height);
                image = new TransformedBitmap(image, scale);
                // Re-encoded output is always JPEG at quality 100, whatever the input format was.
                var ev = new JpegBitmapEncoder();
                ev.QualityLevel = 100;
                var frame = BitmapFrame.Create(image);
                ev.Frames.Add(frame);
                using (var s = new MemoryStream())
                {
                    ev.Save(s);
                    return s.ToArray();
                }
            }
            return data;
        }
        /// <summary>
        /// ARN-X レコードからPARプレビューを取得します。
        /// </summary>
        /// <param name="size">画像サイズを取得するとき、希望する長軸の長さを指定することができます。0以下では記録されている画素数を使用します。</param>
        /// <returns>PAR プレビューのjpeg image byte 配列</returns>
        public byte[] GetPreview(int size = 0) 
        {
            if(!TryReadPreview(record, out var r, out var ratio))
            {
                return null;
            }
            return Resize(r, ratio, size);
        }
        /// <summary>
        /// ARN-X レコードフォーマットヘッダーのデータ長を取得します。
        /// </summary>
        public static int HeaderFormatLength => Marshal.SizeOf(typeof(RecordHeader));
        /// <summary>
        /// ARN-X レコードのフォーマットバージョンを取得します。
        /// </summary>
        public uint FormatVersion
        {
            get 
            {
                // Each access re-reads the header from the start of the record.
                using (var r = new BinaryReader(new MemoryStream(record, false)))
                {
                    var header = ReadStruct<RecordHeader>(r);
                    return header.Version;
                }
            }
        }
        /// <summary>
        /// ARN-X レコードのフォーマットが対応しているバージョンか否かを取得します。
        /// </summary>
        public bool FormatVersionIsLatest => FormatVersion >= formatVersion;
        /// <summary>
        /// The field order and sizes must match the record bytes exactly, because ReadStruct copies
        /// them in sequence.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        struct RecordHeader
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Identifier;
            public uint Version;
            /// <summary>
            /// flags
            /// </summary>
            public uint Flags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 88)]
            byte[] Reserved1;
            /// <summary>
            /// offset base
            /// </summary>
            public uint OffsetBase;
            /// <summary>
            /// offset base + length
            /// </summary>
            public uint OffsetEnd;
            public uint Value1;
            public uint Value2;
            public uint Value3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 27)]
            uint[] Reserved2;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        struct PreviewInfo
        {
            public uint Length;
            public float Ratio;
        }
        [Flags]
        enum PreviewFlags : uint
        {
            None = 0,
            HasPreview = 1,
        }
        /// <summary>
        /// 64+32+64+64+4 = 228 bytes, read immediately after RecordHeader.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        struct PreviewHeader
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] Data1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Data2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] Data3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] Data4;
            public PreviewFlags Flags;
        }

    }
    /// <summary>
    /// 該当機能は、廃止されました。 <see cref="ArenaX2DUtility"/>を使用してください。
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete(nameof(ArenaX2DUtility))]
    public sealed class ArenaX2DTool : ArenaX2DUtility
    {
        /// <summary>
        /// Only forwards the source array to the base constructor and adds no behaviour.
        /// </summary>
        public ArenaX2DTool(byte[] source) : base(source)
        {
        }
    }
}
