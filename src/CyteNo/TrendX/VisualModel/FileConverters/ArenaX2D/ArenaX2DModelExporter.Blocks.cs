/*
 * Writes several blocks of the exporter's binary output through writer3 and reports where each
 * begins. WriteDescription emits application name, version, author and organization followed by a
 * rendered thumbnail. WriteLayers emits section elements grouped by layer render order.
 * WriteElementTypes emits a header, an id list and a size table that is back-patched after each
 * sub-block is written. ConfigureOperations and ReleaseOperations bracket element writing,
 * creating and then dropping the per-pass operations and memory buffers, while the two index
 * helpers return 65535 when a lookup fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
	public sealed partial class ArenaX2DModelExporter
	{
		/// <summary>
		/// Each axis becomes the largest power of two not above its size, capped at 1024; roundUp
		/// doubles it once if the source is larger and the cap is not reached. Example: width 600
		/// gives 512, or 1024 with roundUp; width 2000 gives 1024 either way.
		/// </summary>
		private static byte[] EncodeBitmap(BitmapSource bitmapSource, bool roundUp = false)
		{
			if (bitmapSource == null)
			{
				return null;
			}
			int width = bitmapSource.PixelWidth;
			int height = bitmapSource.PixelHeight;
			int targetWidth = 1;
			int targetHeight = 1;
			int limit = 1024;
			int size = 1;
			while (size <= limit && size <= width)
			{
				targetWidth = size;
				size <<= 1;
			}
			size = 1;
			while (size <= limit && size <= height)
			{
				targetHeight = size;
				size <<= 1;
			}
			if (roundUp)
			{
				if (targetWidth < limit && targetWidth < width)
				{
					targetWidth <<= 1;
				}
				if (targetHeight < limit && targetHeight < height)
				{
					targetHeight <<= 1;
				}
			}
			// Axes are scaled independently, so 600x400 without roundUp becomes 512x256 with
			// factors of about 0.853 and 0.64.
			if (targetWidth != width || targetHeight != height)
			{
				ScaleTransform transform = new ScaleTransform((double)targetWidth / (double)width, (double)targetHeight / (double)height);
				bitmapSource = new TransformedBitmap(bitmapSource, transform);
			}
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// PNG is tried only when JPEG encoding reports failure; if both fail,
				// ThrowFormatError is called before the stream is read.
				if (!BitmapUtility.SaveAsJpeg(bitmapSource, memoryStream) && !BitmapUtility.SaveAsPng(bitmapSource, memoryStream))
				{
					ThrowFormatError(global::Module.DecryptString("", 10), null);
				}
				return memoryStream.ToArray();
			}
		}

		/// <summary>
		/// Flushing first makes Position include buffered bytes, so the returned offset marks the
		/// exact start of the block. The thumbnail is written straight after the description
		/// record, so this block spans both.
		/// </summary>
		private uint WriteDescription()
		{
			writer3.Flush();
			uint position = (uint)writer3.BaseStream.Position;
			ApplicationInformation applicationInformation = this.Model.ApplicationInformation;
			string name = applicationInformation.Name;
			string text = applicationInformation.Version;
			if (name == null)
			{
				// Only a missing name is rejected here; version, author and organization go to
				// ConvertStringToByteArray as they are.
				throw new InvalidOperationException(global::Module.DecryptString("", 19));
			}
			ContentKind contents = ContentKind.Contents2;
			DescriptionFormat contents2 = default(DescriptionFormat);
			Type type = contents2.GetType();
			ConvertStringToByteArray(name, type, global::Module.DecryptString("", 19), out contents2.ApplicationName);
			ConvertStringToByteArray(text, type, global::Module.DecryptString("", 19), out contents2.ApplicationVersion);
			ConvertStringToByteArray(this.author, type, global::Module.DecryptString("", 19), out contents2.Author);
			ConvertStringToByteArray(this.organization, type, global::Module.DecryptString("", 19), out contents2.Organization);
			contents2.Contents = contents;
			Write(writer3, contents2);
			this.WriteThumbnail();
			return position;
		}

		/// <summary>
		/// The temporary view must sit in Model.Views to render, and the finally block removes it
		/// and disposes its render target even if the snapshot throws, leaving the model's view
		/// list unchanged.
		/// </summary>
		private BitmapSource RenderSnapshot()
		{
			View2D view2D = new View2D();
			view2D.RenderTarget = new ControlRenderTargetWpf2D();
			view2D.DeviceSize = new Vector2(1024.0, 1024.0);
			view2D.SectionKey = new uint?(this.Section.Key);
			view2D.ElementRenderOrder = this.ElementRenderOrder;
			view2D.Camera = new Camera2D();
			this.Model.Views.Add(view2D);
			BitmapSource result;
			try
			{
				result = view2D.CreateSnapshotBitmap(1024);
			}
			finally
			{
				this.Model.Views.Remove(view2D);
				view2D.RenderTarget.Dispose();
			}
			return result;
		}

		/// <summary>
		/// The ImagePreview record stores the encoded byte count in Flags and the snapshot's
		/// height-to-width ratio in Scale, and the encoded bytes follow it directly. The ratio
		/// comes from the snapshot before power-of-two scaling, so it keeps the original aspect.
		/// </summary>
		private void WriteThumbnail()
		{
			BitmapSource bitmapSource = this.RenderSnapshot();
			byte[] array = ArenaX2DModelExporter.EncodeBitmap(bitmapSource, true);
			uint num = (uint)array.Length;
			double ratioOfHeightToWidth = (double)bitmapSource.PixelHeight / (double)bitmapSource.PixelWidth;
			writer3.Flush();
			ImagePreview contents = default(ImagePreview);
			contents.Flags = num;
			contents.Scale = ToFloat(ratioOfHeightToWidth);
			Write(writer3, contents);
			Write(writer3, array);
		}

		/// <summary>
		/// The bounds operation and both buffers with their writers are created on every call,
		/// while the other operations depend on the flags. Each call needs a matching
		/// ReleaseOperations.
		/// </summary>
		private void ConfigureOperations(bool vertexColorEnabled, bool includeOutlineElement)
		{
			if (vertexColorEnabled)
			{
				this.isPrepared = true;
			}
			if (includeOutlineElement)
			{
				CoordinateSystem2D coordinateSystem = CoordinateSystem2D.Identity;
				List<Material> list = new List<Material>();
				this.changeCoordinateSystemOperation = new ChangeCoordinateSystem2DElementOperation(coordinateSystem, null);
				this.materialOperation = new GetMaterial2DElementOperation(list, false);
			}
			this.boundsOperation = new GetBoundsElementOperation(this.Model, null, ElementBoundsType.TransparentOrSelectRect);
			this.buffer = new MemoryStream();
			this.materialStream = new MemoryStream();
			this.writer = new BinaryWriter(this.buffer);
			this.writer2 = new BinaryWriter(this.materialStream);
		}

		/// <summary>
		/// Disposing the BinaryWriters also closes buffer and materialStream, and clearing every
		/// field leaves nothing from this pass for the next one.
		/// </summary>
		private void ReleaseOperations()
		{
			this.writer.Dispose();
			this.writer2.Dispose();
			this.isPrepared = false;
			this.changeCoordinateSystemOperation = null;
			this.materialOperation = null;
			this.boundsOperation = null;
			this.materialStream = null;
			this.buffer = null;
			this.writer2 = null;
			this.writer = null;
		}

		/// <summary>
		/// Each key getter is created once and cached in a field for later exports.
		/// </summary>
		private void WriteLayerElements()
		{
			ElementRenderOrder renderOrder = this.ElementRenderOrder;
			LayerMap layerMap = null;
			Func<ElementIterator, uint?> layerKeyGetter = null;
			switch (renderOrder)
			{
			case ElementRenderOrder.Layer:
				layerMap = this.Model.LayerMap;
				if (orderKeyGetterFirst == null)
				{
					orderKeyGetterFirst = new Func<ElementIterator, uint?>(GetActualLayer);
				}
				layerKeyGetter = orderKeyGetterFirst;
				break;
			case ElementRenderOrder.UserLayer0:
				layerMap = this.Model.UserLayer0Map;
				if (orderKeyGetterSecond == null)
				{
					orderKeyGetterSecond = new Func<ElementIterator, uint?>(GetActualUserLayer0);
				}
				layerKeyGetter = orderKeyGetterSecond;
				break;
			case ElementRenderOrder.UserLayer1:
				layerMap = this.Model.UserLayer1Map;
				if (orderKeyGetterThird == null)
				{
					orderKeyGetterThird = new Func<ElementIterator, uint?>(GetActualUserLayer1);
				}
				layerKeyGetter = orderKeyGetterThird;
				break;
			}
			// Without a map or a render order, every element is written once in iteration order.
			if (layerMap == null || !layerMap.HasRenderOrder)
			{
				renderOrder = ElementRenderOrder.Default;
			}
			SectionElements elements = new SectionElements(this.Section, false);
			uint currentOrder = 0u;
			// Each pass writes elements whose order equals currentOrder and finds the smallest
			// larger order; it stops when none remains. Example: orders 0, 3, 3, 7 take four
			// passes that write one, two, one and no elements, ending when no order above 7 is
			// found.
			while (true)
			{
				uint? nextOrder = null;
				foreach (ElementOperationRunner runner in elements)
				{
					if (renderOrder == ElementRenderOrder.Default)
					{
						this.WriteElement(writer3, runner.Iterator, runner.CurrentElement, true);
						continue;
					}
					uint? layerKey = layerKeyGetter(runner.Iterator);
					// Elements without a layer key, or whose lookup yields null, are ranked as
					// order 0 and written in the first pass.
					LayerItem layerItem = layerKey.HasValue ? layerMap[layerKey.Value] : null;
					uint order = (layerItem != null) ? layerItem.RenderOrder : 0u;
					if (order > currentOrder && (!nextOrder.HasValue || order < nextOrder.Value))
					{
						nextOrder = new uint?(order);
					}
					if (order == currentOrder)
					{
						this.WriteElement(writer3, runner.Iterator, runner.CurrentElement, true);
					}
				}
				if (!nextOrder.HasValue)
				{
					return;
				}
				currentOrder = nextOrder.Value;
			}
		}

		private uint WriteLayers()
		{
			writer3.Flush();
			uint position = (uint)writer3.BaseStream.Position;
			// The finally block makes sure the buffers and operations are released even when
			// element writing throws.
			try
			{
				this.ConfigureOperations(true, true);
				WriteLayerElements();
			}
			finally
			{
				ReleaseOperations();
			}
			return position;
		}

		/// <summary>
		/// The block is laid out as a header, one byte per ElementId, a table with one uint size
		/// per id, and then each id's sub-block.
		/// </summary>
		private uint WriteElementTypes()
		{
			writer3.Flush();
			uint position = (uint)writer3.BaseStream.Position;
			uint backgroundArgb = ColorType.ToArgb(this.Model.Background.Color);
			ElementId[] elementIds = (ElementId[])Enum.GetValues(typeof(ElementId));
			uint[] sizes = new uint[elementIds.Length];
			if (selectKeyFunc == null)
			{
				selectKeyFunc = new Func<ElementId, int, IndexedItem<ElementId, int>>(CreateIndexedItem);
			}
			if (keySelectorFunc == null)
			{
				keySelectorFunc = new Func<IndexedItem<ElementId, int>, ElementId>(GetItemId);
			}
			if (valueSelectorFunc == null)
			{
				valueSelectorFunc = new Func<IndexedItem<ElementId, int>, int>(GetItemIndex);
			}
			// The map gives each ElementId its position in the value array, which is the slot its
			// size fills in the table.
			Dictionary<ElementId, int> indices = Enumerable.ToDictionary(Enumerable.Select(elementIds, selectKeyFunc), keySelectorFunc, valueSelectorFunc);
			ColorHeader header = default(ColorHeader);
			header.Id = backgroundArgb;
			header.Segment = ConvertRect(bounds);
			// The id count is stored in a single byte.
			header.Mode = (byte)elementIds.Length;
			Write(writer3, header);
			if (byteSelectorFunc == null)
			{
				byteSelectorFunc = new Func<ElementId, byte>(GetElementIdByte);
			}
			Write(writer3, Enumerable.ToArray(Enumerable.Select(elementIds, byteSelectorFunc)));
			writer3.Flush();
			long tablePosition = writer3.BaseStream.Position;
			// The table is first filled with zeros to reserve its space; the real sizes are only
			// known after the sub-blocks are written.
			Write(writer3, sizes);
			foreach (ElementId elementId in elementIds)
			{
				writer3.Flush();
				long start = writer3.BaseStream.Position;
				// Ids without a case here write nothing and keep a size of 0.
				switch (elementId)
				{
				case ElementId.Circle:
					WriteFile();
					break;
				case ElementId.Square:
					WriteScaleTable();
					break;
				case ElementId.SquareAlt:
					WritePenData();
					break;
				case ElementId.Triangle:
					WritePalette();
					break;
				case ElementId.Diamond:
					WriteTexts();
					break;
				case ElementId.Cross:
					WriteArchive();
					break;
				case ElementId.Star:
					WriteSymbols();
					break;
				}
				writer3.Flush();
				long end = writer3.BaseStream.Position;
				// Each size is the byte count between flushed positions taken before and after its
				// sub-block.
				sizes[indices[elementId]] = (uint)(end - start);
			}
			writer3.Flush();
			long current = writer3.BaseStream.Position;
			// Seek takes an int offset, so the table position must fit in int; returning to
			// current afterwards lets later blocks append at the end.
			writer3.Seek((int)tablePosition, SeekOrigin.Begin);
			Write(writer3, sizes);
			writer3.Seek((int)current, SeekOrigin.Begin);
			return position;
		}

		/// <summary>
		/// The key is mapped to an int index and then to a ushort; a miss at either step yields
		/// 65535.
		/// </summary>
		private ushort FindShortIndex(uint key)
		{
			int index;
			if (!this.indexByKey.TryGetValue(key, out index))
			{
				return 65535;
			}
			ushort result;
			if (this.shortIndexByInt.TryGetValue(index, out result))
			{
				return result;
			}
			return 65535;
		}

		/// <summary>
		/// The cursor advances on every call, even when the lookup misses and 65535 is returned, so
		/// results depend on call order; once imageCount calls have been made, further calls throw.
		/// </summary>
		private ushort AllocateIndex()
		{
			if (this.imageCursor >= this.imageCount)
			{
				throw new ArgumentOutOfRangeException();
			}
			int cursor = this.imageCursor++;
			int index;
			if (!this.indexByImageKey.TryGetValue(cursor, out index))
			{
				return 65535;
			}
			ushort result;
			if (this.shortIndexByInt.TryGetValue(index, out result))
			{
				return result;
			}
			return 65535;
		}
	}
}
