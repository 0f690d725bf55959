/*
 * Gathers the images an exported section uses, encodes each to bytes, merges byte-identical
 * encodings and writes them as an indexed archive. CollectImageData pulls image keys from the
 * section's elements and their materials, keeps only keys found in the model's image map, numbers
 * them through a shared ExportContext, then deduplicates and rewrites the index maps. WriteArchive
 * calls it and writes a count header, an offset table and the image bytes in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
	#region Exporter Class

	public sealed partial class ArenaX2DModelExporter
	{
		#region Private Methods and Constructors

		private void CollectImageData(out byte[][] imageValues)
		{
			#region Get Resource Keys

			var imageContext = new ExportContext();
			imageContext.exporter = this;
			var group = new SectionElements(this.Section, true);
			var imageKeys = new HashSet<uint>();
			var materials = new List<Material>();
			var imageOp = new GetImageKeysElementOperation(imageKeys);
			var materialOp = new GetMaterial2DElementOperation(materials, false);
			// Two separate passes: one collects image keys directly, the other gathers materials
			// whose own image keys are merged in below.
			foreach (var element in group)
				element.Run(imageOp, false);
			foreach (var element in group)
				element.Run(materialOp, false);
			imageKeys.UnionWith(
				materials.
				Where(HasMaterial).
				SelectMany(GetMaterialImageKeys));
			// Keys absent from the model's image map are dropped, so the ImageMap lookup during
			// encoding cannot miss.
			var availableKeys = from key in imageKeys where this.Model.ImageMap.ContainsKey(key) select key;
			imageKeys = new HashSet<uint>(availableKeys);
			imageContext.images = group
				.Select(AsImageElement)
				.Where(HasImage)
				.Select(GetImageSource)
				.ToArray();
			this.imageCount = imageContext.images.Length;
			this.imageCursor = 0;
			// The counter is reset before both index maps are built from the same context.
			imageContext.counter = 0;

			#endregion

			#region Create Resource <=> Index Maps

			this.indexByKey = imageKeys
				.Select(imageContext.NextKey)
				.ToDictionary(GetUintItemKey, GetUintItemIndex);

			this.indexByImageKey = imageContext.images
				.Select(imageContext.NextImageKey)
				.ToDictionary(GetIntItemKey, GetIntItemIndex);

			#endregion

			#region Load Image Data

			// Encodings without data are skipped; ToDictionary throws if two entries share an
			// index.
			var imageValueMap = this.indexByKey
				.Select(pair => new KeyValuePair<int, byte[]>(
					pair.Value,
					EncodeBitmap(this.Model.ImageMap[pair.Key].Source, false)))
				.Where(PairHasData)
				.Concat(
					this.indexByImageKey
					.Select(imageContext.EncodeImage)
					.Where(PairHasBytes))
				.ToDictionary(GetPairKey, GetPairValue);

			// A snapshot array lets entries be removed from the map while this loop walks the
			// copy.
			var distinctList = (from pair in imageValueMap
			             select pair).
			             ToArray();

			// Remove Duplicates.
			for (var index = 0; index < distinctList.Length; index ++)
			{
				var dictItem = distinctList[index];
				for (int subIndex = index + 1; subIndex < distinctList.Length; subIndex ++)
				{
					var item = distinctList[subIndex];
					// If indices 0 and 3 hold equal bytes, 3 is removed and every map entry
					// pointing at 3 is redirected to 0.
					if (dictItem.Value.SequenceEqual(item.Value))
					{
						imageValueMap.Remove(item.Key);

						foreach (var pair in this.indexByKey.ToArray())
							if (pair.Value == item.Key)
								this.indexByKey[pair.Key] = dictItem.Key;
						foreach (var pair in this.indexByImageKey.ToArray())
							if (pair.Value == item.Key)
								this.indexByImageKey[pair.Key] = dictItem.Key;
					}
				}
			}
			// The image count is later written as a ushort, so it must stay below that range.
			if (imageValueMap.Count >= 65535)
				ReportError("", null);

			this.shortIndexByInt = imageValueMap.Select(CreateIndexedPair).ToDictionary(GetIndexedPairKey, GetIndexedPairIndex);

			#endregion

			imageValues = imageValueMap.Select(GetPairBytes).ToArray();
		}

		private void WriteArchive()
		{
			#region Collect Image Data

			var writer = this.writer3;
			byte[][] imageValues;
			this.CollectImageData(out imageValues);
			var imageCount = imageValues.Length;
			var imageTable = new FileHeader()
			{
				Value = (ushort)imageCount,
			};
			Write(writer, imageTable);
			writer.Flush();
			var arrayPosition = writer.BaseStream.Position;
			var oftTableSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(UInt32));
			// Reserves the offset table, four bytes per image; three images skip twelve bytes.
			writer.Seek(oftTableSize * imageCount, SeekOrigin.Current);
			var imageOfts = new uint[imageCount];
			var imageIndex = 0;
			var currentOffset = (uint)0;
			foreach (var byteArray in imageValues)
			{
				currentOffset += Write<byte>(writer, byteArray);
				// Each entry is the running total after that image, so sizes 10 and 20 give
				// offsets 10 and 30.
				imageOfts[imageIndex++] = currentOffset;
			}
			writer.Flush();
			var currentPos = writer.BaseStream.Position;
			writer.Seek((int)arrayPosition, SeekOrigin.Begin);
			Write<uint>(writer, imageOfts);
			// Returns to the end of the image data so later writes follow it.
			writer.Seek((int)currentPos, SeekOrigin.Begin);

			#endregion
		}

		private ushort GetImageIndex(uint imageKey)
		{
			#region Get Image ID

			return this.context[imageKey];

			#endregion
		}

		#endregion
	}

	#endregion
}
