/*
 * Builds two binary tables for the export stream. The first holds encoded bitmaps taken from the
 * model's image map and from part thumbnails, with byte-identical images merged. The second holds
 * entry references plus null-terminated name strings. Both writers emit a count header, reserve a
 * UInt32 end-offset table, write the payloads, then seek back to fill in the offsets.
 * CollectImageBytes and BuildMaterialLists also fill the keyToSlot, faceCountById, imageIndices
 * and layerIndices dictionaries, so FindLayerIndex finds entries only after BuildMaterialLists has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Media.Media3D;
using CyteNo.TrendX.VisualModel.Elements.Standard3D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{
    public sealed partial class ArenaX3DModelExporter
    {
        /// <summary>
        /// Gives ids to layer keys and thumbnails and encodes each one. It then merges duplicates
        /// so identical bytes are stored once while every referring key keeps a valid id.
        /// </summary>
        void CollectImageBytes(out Byte[][] imageData)
        {
            var indexer = new ImageIndexer();
            indexer.owner = this;
            var parts = this.ExportState.Parts;

            var lays = parts.Select(GetSortedKeys)
                .Where(HasKeys)
                .SelectMany(PassThroughKeys)
                .Distinct();

            indexer.Images = parts.Select(GetThumbnail).Where(HasThumbnail).ToArray();

            this.imageCount = indexer.Images.Length;
            this.faceCount = 0;
            // The counter is reset before the two index assignments below, which run eagerly
            // through ToDictionary in this order.
            indexer.nextIndex = 0;

            this.keyToSlot = lays.Select(indexer.AssignUintIndex).ToDictionary(GetUintKey, GetIntIndex);

            this.faceCountById = indexer.Images.Select(indexer.AssignImageIndex).ToDictionary(GetIntKey, GetIntValue);

            var imagesWithId = (from pair in this.keyToSlot
                                select new KeyValuePair<Int32, Byte[]>(pair.Value, EncodeBitmap(this.Model.ImageMap[pair.Key].Source, false)))
                               .Where(HasByteData);

            var deferredImages = this.faceCountById.Select(indexer.EncodeImage).Where(HasByteDataEntry);

            var imageIdPairs = imagesWithId.Concat(deferredImages);
            // ToDictionary throws if a key slot and a thumbnail id ever coincide, so the two id
            // ranges must not overlap.
            var imageDictionary = imageIdPairs.ToDictionary(GetDataKey, GetDataBytes);

            var imageDataWithIds = imageDictionary.ToArray();

            // Pairwise byte comparison, quadratic in image count. For images A, B and C where C
            // equals A, C is blanked, removed from the dictionary, and every keyToSlot or
            // faceCountById entry holding C's id is redirected to A's id.
            for (Int32 idx1 = 0; idx1 < imageDataWithIds.Length; ++idx1)
            {
                var val1 = imageDataWithIds[idx1].Value; if (val1 == null) { continue; }
                for (Int32 idx2 = idx1 + 1; idx2 < imageDataWithIds.Length; ++idx2)
                {
                    var pair2 = imageDataWithIds[idx2]; if (pair2.Value == null) { continue; }
                    if (val1.SequenceEqual(pair2.Value))
                    {
                        // Blanking the later copy makes both loops skip it, so a third identical
                        // copy is still matched against the first and redirected to it.
                        imageDataWithIds[idx2] = new KeyValuePair<Int32, Byte[]>(0, null);
                        imageDictionary.Remove(pair2.Key);

                        // Snapshot to an array because the dictionary is written while it is
                        // scanned, which would invalidate a live enumerator.
                        var pairs = this.keyToSlot.ToArray();
                        for (Int32 idx3 = 0; idx3 < pairs.Length; ++idx3)
                        {
                            if (pairs[idx3].Value == pair2.Key) { this.keyToSlot[pairs[idx3].Key] = imageDataWithIds[idx1].Key; }
                        }

                        var pairs2 = this.faceCountById.ToArray();
                        for (Int32 idx4 = 0; idx4 < pairs2.Length; ++idx4)
                        {
                            if (pairs2[idx4].Value == pair2.Key) { this.faceCountById[pairs2[idx4].Key] = imageDataWithIds[idx1].Key; }
                        }
                    }
                }
            }

            // Keeps the image count within what the UInt16 header can hold, with 0xffff excluded.
            if (imageDictionary.Count > 0xfffe) { ThrowFormatError("", null); }

            this.imageIndices = imageDictionary.Select(CreateIndexedEntry).ToDictionary(GetEntryKey, GetEntryValue);

            // Images are emitted in the dictionary's enumeration order, the same dictionary
            // imageIndices was built from.
            imageData = imageDictionary.Select(GetPairBytes).ToArray();
        }

        void WriteImageTable()
        {
            /* Syntax
             *      {
             *          UInt16      length
             *          UInt32      end offsets      (uint32[length])  
             *          byte *      image data       (byte[]      [length])            
             *      } 
             */
            
            var imageData = new Byte[0][];

            this.CollectImageBytes(out imageData);

            var length = imageData.Length;
            // The cast is in range because CollectImageBytes rejects more than 0xfffe images.
            var header = new ImageRecord { Value = (UInt16)length };

            WriteStruct(writer, header);

            // Flushing first makes BaseStream.Position include the header before it is recorded as
            // the offset table start.
            this.writer.Flush();

            var absBasePos = this.writer.BaseStream.Position;           
            var lengthOfAbsSeek = sizeof(uint);

            // Reserves length times 4 bytes for the offset table, which is filled in once all
            // image sizes are known.
            this.writer.Seek(lengthOfAbsSeek * length, SeekOrigin.Current);

            var absOffsets = new UInt32[length];
            var absOffsetPtr = 0;
            var absOffset = (UInt32)0;

            foreach (var png in imageData)
            {
                // Offsets are cumulative ends counted from the first image byte: if WriteArray
                // returns 10 and 20 for two images, the offsets are 10 and 30.
                absOffset += WriteArray(writer, png);
                absOffsets[absOffsetPtr++] = absOffset;
            }

            this.writer.Flush();

            var restorePos = this.writer.BaseStream.Position;

            // Seeks back to the reserved space, writes the offsets, then returns to the end so
            // later output follows the image data.
            this.writer.Seek((Int32)absBasePos, SeekOrigin.Begin);
            WriteArray(writer, absOffsets);
            this.writer.Seek((Int32)restorePos, SeekOrigin.Begin);
        }

        UInt16 FindLayerIndex(UInt32 value)
        {
            UInt16 id;

            if (this.layerIndices.TryGetValue(value, out id))
            {
                return id;
            }
            else
            {
                // UInt16.MaxValue marks a value absent from layerIndices.
                return UInt16.MaxValue;
            }
        }       

        /// <summary>
        /// Collects the distinct parts' entries that have a layer, sorted by layer id, and gives
        /// each the index of its name in a shared, deduplicated name list.
        /// </summary>
        void BuildMaterialLists(out ImageEntry[] namedAssetRefs, out String[] arenaPaths)
        {            
            var allref = this.ExportState.Parts.Select(GetElementId).Distinct().Select(lay => ImageEntry.FromLayer(lay, this.Model));
            var nonmipRef = allref.Where(HasLayer);
            namedAssetRefs = nonmipRef.OrderBy(GetLayerId).ToArray();

            // Entry count is capped at 1023 before the UInt16 header cast in WriteGeometryTable.
            if (namedAssetRefs.Length > 1023) { ThrowFormatError("", null); }

            this.layerIndices = namedAssetRefs.Select(CreateLayerIndex).ToDictionary(GetLayerIndexKey, GetLayerIndexValue);

            var _paths = namedAssetRefs.Select(GetLayerName).Where(HasName).Distinct();
            var paths = _paths.Select(CreateNamedIndex).ToDictionary(GetNamedIndexName, GetNamedIndexValue);

            if (paths.Count > 0xfffe) { ThrowFormatError("", null); }

            foreach (var assRef in namedAssetRefs)
            {
                // Entries that share a name get the same index, so that name is stored only once.
                assRef.Index = paths[assRef.Name];
            }

            // Names are ordered by the ushort value assigned to each, so the output order follows
            // those values.
            arenaPaths = paths.OrderBy(GetNameUshortValue).Select(GetNameKey).ToArray();                    
        }

        void WriteGeometryTable()
        {
            /* Syntax
             *      {
             *          UInt16      key length
             *          UInt16      path length
             *          EntryRef    key[key length]
             *          UInt32      end offsets      (UInt32[path length])  
             *          byte *      path data        (byte[]  [path length])            
             *      } 
            */
            ImageEntry[] assetRefs;
            String[] assetPaths;

            this.BuildMaterialLists(out assetRefs, out assetPaths);
            
            // Both casts are in range because BuildMaterialLists caps the counts at 1023 and
            // 0xfffe.
            var mapKey = new GeometryHeader { Width = (UInt16)assetRefs.Length, Height = (UInt16)assetPaths.Length };

            WriteStruct(writer, mapKey);

            foreach (var assetRef in assetRefs)
            {
                // Kind carries the entry's name index into the string table written below.
                var key = new EntryRef { Id = assetRef.LayerKey, Kind = assetRef.Index };
                WriteStruct(writer, key);
            }

            this.writer.Flush();

            var absBasePos = this.writer.BaseStream.Position;
            var length = assetPaths.Length;
            var lengthOfAbsSeek = sizeof(UInt32);

            // Same reserve, write and backfill pattern as the image table, here over
            // null-terminated strings.
            this.writer.Seek(lengthOfAbsSeek * length, SeekOrigin.Current);

            var absOffsets = new UInt32[length];
            var absOffsetPtr = 0;
            var absOffset = (UInt32)0;

            foreach (var path in assetPaths)
            {
                // Each end offset adds the byte count WriteNullTerminatedString returns, so two
                // consecutive offsets bound one string.
                absOffset += this.WriteNullTerminatedString(path);
                absOffsets[absOffsetPtr++] = absOffset;
            }

            this.writer.Flush();

            var restorePos = this.writer.BaseStream.Position;
            
            this.writer.Seek((Int32)absBasePos, SeekOrigin.Begin);
            WriteArray(writer, absOffsets);
            this.writer.Seek((Int32)restorePos, SeekOrigin.Begin);
        }

        static Byte[] EncodeImageData(FloorRecord x)
        {
            // Returns null for a record without an image, so the result needs a null check before
            // use.
            var sourceBitmap = x.ImageData.Image; if (sourceBitmap == null) { return null; }
            return EncodeBitmap(sourceBitmap, false);
        }
    }
}
