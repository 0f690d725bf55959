using System.IO;
using CyteNo.TrendX.VisualModel.FileConverters.ArenaXUtility;
using Xunit;

namespace CyteNo.TrendX.Tests.FileConverters
{
	public class ArenaX2DUtilityTests
	{
		// An ARN-X record as the 2D exporter lays it out: the 256-byte header (identifier, version,
		// flags, offsets of the description and of what follows it), then the description (application,
		// version, author, organization, contents flags) and the preview (length, height/width ratio, bytes).
		static byte[] Record(uint version, uint offsetBase, uint offsetEnd, uint contents, byte[] preview, uint? length = null)
		{
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream)) {
				writer.Write(new byte[32]);
				writer.Write(version);
				writer.Write(0u);
				writer.Write(new byte[88]);
				writer.Write(offsetBase);
				writer.Write(offsetEnd);
				writer.Write(new byte[3 * 4 + 27 * 4]);
				writer.Write(new byte[64 + 32 + 64 + 64]);
				writer.Write(contents);
				writer.Write(length ?? (uint)preview.Length);
				writer.Write(1.0f);
				writer.Write(preview);
				writer.Flush();
				return stream.ToArray();
			}
		}

		// A record with a preview hands it back through Resize, whose body holds WPF bitmaps: that
		// part needs PresentationCore and does not run under Mono.
		[Fact]
		public void ReadsTheVersionOfARecord()
		{
			var utility = new ArenaX2DUtility(Record(ArenaX2DUtility.formatVersion, 256, 500, 1, new byte[] { 1, 2, 3 }));

			Assert.Equal(256, ArenaX2DUtility.HeaderFormatLength);
			Assert.Equal(ArenaX2DUtility.formatVersion, utility.FormatVersion);
			Assert.True(utility.FormatVersionIsLatest);
		}

		[Fact]
		public void FindsNoPreviewWhereTheRecordHoldsNone()
		{
			var preview = new byte[] { 1, 2, 3 };
			// Older than 1.0.1.3
			var old = new ArenaX2DUtility(Record(0x01000102, 256, 500, 1, preview));
			Assert.Null(old.GetPreview());
			Assert.False(old.FormatVersionIsLatest);
			// No payload between the offsets, no preview flag, a length past the record's end.
			Assert.Null(new ArenaX2DUtility(Record(ArenaX2DUtility.formatVersion, 256, 256, 1, preview)).GetPreview());
			Assert.Null(new ArenaX2DUtility(Record(ArenaX2DUtility.formatVersion, 256, 500, 0, preview)).GetPreview());
			Assert.Null(new ArenaX2DUtility(Record(ArenaX2DUtility.formatVersion, 256, 500, 1, preview, 4)).GetPreview());
		}
	}
}
