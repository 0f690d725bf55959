/*
 * Exports a section's model to a binary file. Export first walks the section's elements to find
 * the model, element and per-layer bounds, builds an export context from the model bounds, and
 * then calls WriteFile. WriteFile writes a header and a zero-filled offset table, then the
 * application info, index data, surface and geometry blocks, and finally goes back and fills the
 * table with each block's start offset and the file length. Shape and material records go to
 * in-memory buffers through their own writers, while the main writer targets the file. On a failed
 * write the partial file is deleted; Export passes IO and format errors through unchanged and
 * turns any other exception into a FileFormatException.
 */
namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{
    using CyteNo.TrendX.Collections.Extended;
    using CyteNo.TrendX.Controls;
    using CyteNo.TrendX.Framework;
    using CyteNo.TrendX.Math.Geometry2D;
    using CyteNo.TrendX.Math.Geometry3D;
    using CyteNo.TrendX.VisualModel;
    using CyteNo.TrendX.VisualModel.Base3D;
    using CyteNo.TrendX.VisualModel.Elements.Materials;
    using CyteNo.TrendX.VisualModel.Elements.Standard3D;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;

    public sealed partial class ArenaX3DModelExporter
    {
        /// <summary>
        /// Only the author and organization names are stored here; Section must be assigned before
        /// Export, because ComputeBounds and the Model property both read through it.
        /// </summary>
        public ArenaX3DModelExporter(string author, string organization)
        {
            this.AuthorName = author;
            this.OrganizationName = organization;
        }

        /// <summary>
        /// Passes straight through to CurrentSection, so changing it between exports changes which
        /// model ComputeBounds walks.
        /// </summary>
        public Section Section
        {
            get
            {
                return this.CurrentSection;
            }
            set
            {
                this.CurrentSection = value;
            }
        }

        /// <summary>
        /// Always read from the current section; it is evaluated each time, not cached.
        /// </summary>
        private Model Model
        {
            get
            {
                return this.Section.Model;
            }
        }

        /// <summary>
        /// Returns null when the item is not a LinkRecord, so the caller can tell the item was not
        /// handled. Otherwise it writes the link's appearance first and then an ElementRecord
        /// holding the target id into the material buffer, and returns result code 16.
        /// </summary>
        private ExportResult? ExportLinkRecord(ExportItem item)
        {
            LinkRecord link = item as LinkRecord;
            if (link == null)
            {
                return null;
            }
            uint targetId = link.TargetId;
            this.WriteAppearance(link.Appearance);
            ElementRecord record = new ElementRecord {
                Value = targetId
            };
            WriteStruct<ElementRecord>(this.MaterialWriter, record);
            return (ExportResult) 16;
        }

        /// <summary>
        /// Tile types 1 to 4 map to Normals, Uvs, NormalsAndUvs and Colors, and any other value
        /// keeps None2. If the low bit of state is set, 16 is ORed into the result: tile type 3
        /// with state 1 gives NormalsAndUvs with bit 16 added, and tile type 7 with state 0 stays
        /// None2.
        /// </summary>
        private static ShadingFlags ResolveTextureKind(TextureTileType tileType, ToggleState state)
        {
            ShadingFlags kind = ShadingFlags.None2;
            switch (tileType)
            {
                case (TextureTileType) 1:
                    kind = ShadingFlags.Normals;
                    break;

                case (TextureTileType) 2:
                    kind = ShadingFlags.Uvs;
                    break;

                case (TextureTileType) 3:
                    kind = ShadingFlags.NormalsAndUvs;
                    break;

                case (TextureTileType) 4:
                    kind = ShadingFlags.Colors;
                    break;
            }
            // Only bit 0 of the toggle state is tested; all other bits are ignored.
            if (((byte) state & 1) != 0)
            {
                kind = (ShadingFlags) ((byte) kind | 16);
            }
            return kind;
        }

        /// <summary>
        /// Handles CachedTexture items and returns null for anything else. The image key is turned
        /// into a 16-bit index, and the appearance is written before the ShapeRecord. Note that the
        /// texture's alpha byte is stored in the record's Kind field and the resolved shading flags
        /// in Flags. Returns result code 32.
        /// </summary>
        private ExportResult? ExportGeometryRecord(ExportItem item)
        {
            CachedTexture texture = item as CachedTexture;
            if (texture == null)
            {
                return null;
            }
            // The index comes back as a ushort, so the record can only refer to images within that
            // range.
            ushort imageIndex = this.LookupIndex(texture.ImageKey);
            byte alpha = texture.Alpha;
            TextureTileType tileType = texture.TileType;
            ToggleState flags = texture.Flags;
            ShadingFlags kind = ResolveTextureKind(tileType, flags);
            this.WriteAppearance(texture.Appearance);
            ShapeRecord record = new ShapeRecord {
                Id = imageIndex,
                Kind = alpha,
                Flags = kind
            };
            WriteStruct<ShapeRecord>(this.MaterialWriter, record);
            return (ExportResult) 32;
        }

        /// <summary>
        /// Never returns; it always throws. When extraInfo is given, only its runtime type name is
        /// added to the message, between decoded separators, and the object itself is not attached
        /// to the thrown exception.
        /// </summary>
        private static void ThrowFormatError(string message, object extraInfo = null)
        {
            message = message + Module.DecodeString("", 1);
            if (extraInfo != null)
            {
                string typeName = extraInfo.GetType().Name;
                message = message + Module.DecodeString("", 1) + typeName + Module.DecodeString("", 1);
            }
            throw new FileFormatException(message);
        }

        /// <summary>
        /// Elements without features give None3, which ComputeBounds skips. Bit 1 wins over bit 2,
        /// so features 3 also give None3, features 2 give Append, and features 0 give Replace.
        /// Append elements add only to the model bounds, while Replace elements add to both the
        /// model and element bounds.
        /// </summary>
        private static FeatureKind GetFeatureKind(Element element)
        {
            IFeaturedElement3D featured = element as IFeaturedElement3D;
            if (featured == null)
            {
                return FeatureKind.None3;
            }
            ElementFeatures3D features = featured.Features;
            if (((int) features & 1) != 0)
            {
                return FeatureKind.None3;
            }
            if (((int) features & 2) != 0)
            {
                return FeatureKind.Append;
            }
            return FeatureKind.Replace;
        }

        /// <summary>
        /// Returns null when the bounds operation reports failure for the part. Otherwise it starts
        /// from the operation's result, and if the part's parent is animatable, it also unites the
        /// parent's whole bounds over the part's items, so animated extents are included.
        /// </summary>
        private static Rect3D? GetElementBounds(BoundsVisitor part, GetBoundsElementOperation opp)
        {
            if (!part.Op(opp, true))
            {
                return null;
            }
            Rect3D bounds = opp.ResultBounds.Value;
            IAnimatable parent = part.Parent as IAnimatable;
            if (parent != null)
            {
                bounds.Unite(parent.GetWholeBounds(part.Items, true));
            }
            return bounds;
        }

        /// <summary>
        /// Makes two passes over the same walker. The first pass builds ModelBounds and
        /// ElementBounds. The second pass, which runs only for a non-empty model, splits the
        /// model's Z extent into five equal slabs and unites the XY footprint of each element into
        /// every slab it touches.
        /// </summary>
        private void ComputeBounds()
        {
            // This one operation object is reused for every element in both passes.
            GetBoundsElementOperation operation = new GetBoundsElementOperation(this.Model, (View) null, (ElementBoundsType) 0x12);
            ElementWalker description = new ElementWalker(this.Section);
            // Both bounds are reset to Empty so that the first Unite defines them, and so earlier
            // exports leave nothing behind.
            this.ModelBounds = this.ElementBounds = Rect3D.Empty;
            foreach (BoundsVisitor part in (IEnumerable<BoundsVisitor>) description)
            {
                FeatureKind kind = GetFeatureKind(part.Parent);
                if (kind == FeatureKind.None3)
                {
                    continue;
                }
                Rect3D? nullable = GetElementBounds(part, operation);
                if (!nullable.HasValue)
                {
                    continue;
                }
                Rect3D bounds = nullable.Value;
                this.ModelBounds.Unite(bounds);
                if (kind == FeatureKind.Replace)
                {
                    this.ElementBounds.Unite(bounds);
                }
            }
            if (!this.ModelBounds.IsEmpty)
            {
                // Five empty slabs, so the first element that falls into a slab sets its extent.
                this.LayerBounds = Enumerable.ToArray<Rect3D>(Enumerable.Repeat<Rect3D>(Rect3D.Empty, 5));
                double z = this.ModelBounds.Origin.Z;
                // For example, a model with origin Z 0 and size Z 10 gives a step of 2, so slab 2
                // spans Z 4 to 6.
                double step = this.ModelBounds.Size.Z / 5d;
                foreach (BoundsVisitor part in (IEnumerable<BoundsVisitor>) description)
                {
                    FeatureKind kind = GetFeatureKind(part.Parent);
                    if (kind == FeatureKind.None3)
                    {
                        continue;
                    }
                    Rect3D? nullable = GetElementBounds(part, operation);
                    if (!nullable.HasValue)
                    {
                        continue;
                    }
                    Rect3D bounds = nullable.Value;
                    for (int index = 0; index < 5; index++)
                    {
                        double layerBottom = z + (step * index);
                        double layerTop = z + (step * (index + 1));
                        // An element counts for a slab when its Top is at or above the slab's
                        // bottom and its Bottom is at or below the slab's top. This means one
                        // element can contribute to several slabs.
                        if ((bounds.Top >= layerBottom) && (bounds.Bottom <= layerTop))
                        {
                            // Keeps the element's X and Y extent but replaces its Z range with the
                            // slab's full height, so each layer rect spans exactly one slab
                            // vertically.
                            Rect3D item = new Rect3D(bounds.Origin.X, bounds.Origin.Y, layerBottom, bounds.Size.X, bounds.Size.Y, step);
                            this.LayerBounds[index].Unite(item);
                        }
                    }
                }
            }
            else
            {
                // With nothing measurable, a cube from -1 to 1 on each axis is used, and all five
                // layers take that same cube.
                this.ModelBounds = new Rect3D(-1.0, -1.0, -1.0, 2.0, 2.0, 2.0);
                this.LayerBounds = Enumerable.ToArray<Rect3D>(Enumerable.Repeat<Rect3D>(this.ModelBounds, 5));
            }
            // When no Replace element contributed, the element bounds fall back to the whole model
            // bounds.
            if (this.ElementBounds.IsEmpty)
            {
                this.ElementBounds = this.ModelBounds;
            }
        }

        /// <summary>
        /// FileMode.Create replaces any existing file. The block order matters: the header must
        /// come first, and the table placeholder must follow it so that its offset is known and not
        /// zero. Each block writer returns its own start offset, and those offsets are collected
        /// for the final table rewrite.
        /// </summary>
        private void WriteFile(string fname)
        {
            try
            {
                FileStream output = new FileStream(fname, FileMode.Create);
                this.writer = new BinaryWriter(output);
                this.ShapeBuffer = new MemoryStream();
                this.MaterialBuffer = new MemoryStream();
                this.ShapeWriter = new BinaryWriter(this.ShapeBuffer);
                this.MaterialWriter = new BinaryWriter(this.MaterialBuffer);
                this.ExportScope = new global::ExportScope();
                this.WriteHeader();
                // The zero-filled table reserves the space; the returned value is the position
                // where the table begins.
                uint tableOffset = this.WriteTableEntry(0, 0, 0, 0, 0, 0);
                uint applicationInfoStart = this.WriteApplicationInfo();
                uint indexDataStart = this.IndexDataSource();
                uint surfaceStart = this.WriteSurfaceBlock();
                uint geometryStart = this.WriteGeometryBlock();
                // Flushing first makes the stream position include every buffered byte, so the
                // recorded length is the full file size.
                this.writer.Flush();
                uint length = (uint) this.writer.BaseStream.Position;
                // This rewrites the placeholder in place with the same struct type, so it covers
                // exactly the reserved bytes and leaves the following blocks intact.
                this.WriteTableEntry(tableOffset, applicationInfoStart, indexDataStart, surfaceStart, geometryStart, length);
            }
            catch
            {
                // The file writer is disposed before the delete, so the file handle is closed when
                // deletion is attempted.
                if (this.writer != null)
                {
                    this.writer.Dispose();
                    this.writer = null;
                }
                // A failed delete is ignored so that the original exception, rather than the
                // delete error, is what propagates.
                try
                {
                    File.Delete(fname);
                }
                catch
                {
                }
                throw;
            }
            finally
            {
                // This runs after both success and failure; on success, disposing the main writer
                // here is what closes the output file.
                if (this.ExportScope != null)
                {
                    this.ExportScope.Dispose();
                    this.ExportScope = null;
                }
                if (this.ShapeWriter != null)
                {
                    this.ShapeWriter.Dispose();
                    this.ShapeWriter = null;
                }
                if (this.MaterialWriter != null)
                {
                    this.MaterialWriter.Dispose();
                    this.MaterialWriter = null;
                }
                if (this.writer != null)
                {
                    this.writer.Dispose();
                    this.writer = null;
                }
                this.ShapeBuffer = null;
                this.MaterialBuffer = null;
            }
        }

        /// <summary>
        /// Bounds must be computed before the context is built, because the context takes
        /// ModelBounds. IOException and FileFormatException propagate unchanged, and any other
        /// exception is rethrown as a FileFormatException that carries only its type name.
        /// </summary>
        public void Export(string path)
        {
            this.ComputeBounds();
            this.ExportState = new global::ExportContext(this.Section, this.ModelBounds);
            try
            {
                this.WriteFile(path);
            }
            catch (IOException)
            {
                throw;
            }
            catch (FileFormatException)
            {
                throw;
            }
            catch (Exception exception)
            {
                ThrowFormatError(Module.DecodeString("", 12), exception);
            }
        }

        /// <summary>
        /// Starts in the last folder saved in settings, or in the user's Personal folder when none
        /// is stored. Returns null when the dialog is cancelled or closed; otherwise it saves the
        /// chosen file's directory for next time and returns the full file path.
        /// </summary>
        public string ShowFileDialog(Window ownderWindow, string fileName)
        {
            Properties.Settings settings = Properties.Settings.Default;
            string activeFolder = settings.FileDirectory;
            string filter = string.Format(Module.DecodeString("", 15), FileFilterName, FileExtension);
            if (string.IsNullOrEmpty(activeFolder))
            {
                activeFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            SaveFileDialog dialog = new SaveFileDialog {
                Title = DialogTitle,
                InitialDirectory = activeFolder,
                FileName = fileName,
                Filter = filter,
                DereferenceLinks = true,
                RestoreDirectory = true
            };
            bool? selectedPath = dialog.ShowDialog(ownderWindow);
            // ShowDialog can return false or null, and GetValueOrDefault treats both as
            // cancellation.
            if (!selectedPath.GetValueOrDefault())
            {
                return null;
            }
            string folderName = dialog.FileName;
            settings.FileDirectory = Path.GetDirectoryName(folderName);
            settings.Save();
            return folderName;
        }

        /// <summary>
        /// Called first by WriteFile, so the header lands at the start of the new file. The tag is
        /// filled through WriteFixedString, and the second version field is always zero.
        /// </summary>
        private void WriteHeader()
        {
            HeaderFormat data = new HeaderFormat();
            Type type = data.GetType();
            WriteFixedString(Module.DecodeString("", 0), type, Module.DecodeString("", 0), out data.Tag);
            data.FormatVersion = formatVersion;
            data.FormatVersion0100010d = 0;
            WriteStruct<HeaderFormat>(this.writer, data);
        }

        /// <summary>
        /// Flushes and records the current position, then returns it. A tableOffset of zero means
        /// the table is written at the current position; any other value seeks back there first.
        /// The struct fields hold, in order, the application info start, the index data start, the
        /// surface start, the geometry start and the total length, whatever their names suggest.
        /// After a rewrite, the writer is left just after the table.
        /// </summary>
        private uint WriteTableEntry(uint tableOffset, uint applicationInfoStart, uint indexDataStart, uint surfaceStart, uint geometryStart, uint length)
        {
            this.writer.Flush();
            uint offset = (uint) this.writer.BaseStream.Position;
            if (tableOffset != 0)
            {
                // The cast to int limits table offsets to the positive int range.
                this.writer.Seek((int) tableOffset, SeekOrigin.Begin);
            }
            HeaderBlock info = new HeaderBlock {
                Version = applicationInfoStart,
                Count = indexDataStart,
                Offset = surfaceStart,
                Size = geometryStart,
                Flags = length
            };
            WriteStruct<HeaderBlock>(this.writer, info);
            return offset;
        }

        /// <summary>
        /// Pairs the list with an array holding each node's target Order, in node order. The
        /// selector delegates are created on first use and kept in static fields.
        /// </summary>
        private static IndexGroup<ModelNodeList<Geometry2>, int[]> ProjectModelIndices(ModelNodeList<Geometry2> lef)
        {
            ModelNode<Geometry2>[] nodes = lef.Nodes;
            if (SelectModelNode == null)
            {
                SelectModelNode = new Func<ModelNode<Geometry2>, Geometry2>(GetLinkedModel);
            }
            IEnumerable<Geometry2> models = Enumerable.Select<ModelNode<Geometry2>, Geometry2>(nodes, SelectModelNode);
            if (ModelOrderKey == null)
            {
                ModelOrderKey = new Func<Geometry2, int>(GetModelOrder);
            }
            return new IndexGroup<ModelNodeList<Geometry2>, int[]>(lef, Enumerable.ToArray<int>(Enumerable.Select<Geometry2, int>(models, ModelOrderKey)));
        }

        private static IEnumerable<int> ExtractModelIndices(IndexGroup<ModelNodeList<Geometry2>, int[]> lef)
        {
            return lef.Indices;
        }

        private static Geometry2 GetLinkedModel(ModelNode<Geometry2> lnk)
        {
            return lnk.Target;
        }

        private static int GetModelOrder(Geometry2 cls)
        {
            return cls.Order;
        }

        /// <summary>
        /// The element sequence is a deferred Select, so it runs again each time it is enumerated;
        /// PartitionElements enumerates it three times.
        /// </summary>
        private static ElementGroup<ModelNodeList<ModelPart>, IEnumerable<ModelPart>> ProjectElements(ModelNodeList<ModelPart> lef)
        {
            ModelNode<ModelPart>[] nodes = lef.Nodes;
            if (SelectElementNode == null)
            {
                SelectElementNode = new Func<ModelNode<ModelPart>, ModelPart>(GetLinkedElement);
            }
            return new ElementGroup<ModelNodeList<ModelPart>, IEnumerable<ModelPart>>(lef, Enumerable.Select<ModelNode<ModelPart>, ModelPart>(nodes, SelectElementNode));
        }

        /// <summary>
        /// Splits the parts into three order arrays: visible and unselected, visible and selected,
        /// and hidden and selected. Parts that are neither visible nor selected appear in none of
        /// them. Example: A (visible, unselected, order 4), B (visible, selected, 7), C (hidden,
        /// selected, 2) and D (hidden, unselected, 9) give [4], [7] and [2], and D is dropped.
        /// </summary>
        private static ElementPartition<ModelNodeList<ModelPart>, int[], int[], int[]> PartitionElements(ElementGroup<ModelNodeList<ModelPart>, IEnumerable<ModelPart>> itm)
        {
            ModelNodeList<ModelPart> key = itm.Key;
            if (IsVisibleElement == null)
            {
                IsVisibleElement = new Func<ModelPart, bool>(IsVisibleElementInfo);
            }
            IEnumerable<ModelPart> visible = Enumerable.Where<ModelPart>(itm.Elements, IsVisibleElement);
            if (VisibleElementOrderKey == null)
            {
                VisibleElementOrderKey = new Func<ModelPart, int>(GetVisibleElementOrder);
            }
            int[] visibleOrders = Enumerable.ToArray<int>(Enumerable.Select<ModelPart, int>(visible, VisibleElementOrderKey));
            if (IsSelectedElement == null)
            {
                IsSelectedElement = new Func<ModelPart, bool>(IsSelectedElementInfo);
            }
            IEnumerable<ModelPart> selected = Enumerable.Where<ModelPart>(itm.Elements, IsSelectedElement);
            if (SelectedElementOrderKey == null)
            {
                SelectedElementOrderKey = new Func<ModelPart, int>(GetSelectedElementOrder);
            }
            int[] selectedOrders = Enumerable.ToArray<int>(Enumerable.Select<ModelPart, int>(selected, SelectedElementOrderKey));
            if (IsUnselectedElement == null)
            {
                IsUnselectedElement = new Func<ModelPart, bool>(IsUnselectedElementInfo);
            }
            IEnumerable<ModelPart> unselected = Enumerable.Where<ModelPart>(itm.Elements, IsUnselectedElement);
            if (UnselectedElementOrderKey == null)
            {
                UnselectedElementOrderKey = new Func<ModelPart, int>(GetUnselectedElementOrder);
            }
            return new ElementPartition<ModelNodeList<ModelPart>, int[], int[], int[]>(key, visibleOrders, selectedOrders, Enumerable.ToArray<int>(Enumerable.Select<ModelPart, int>(unselected, UnselectedElementOrderKey)));
        }

        /// <summary>
        /// Combines the three arrays with EnumerableUtility.Append, first Visible with Selected and
        /// then that result with Unselected. With the example above, the combined order is 4, 7, 2.
        /// </summary>
        private static IEnumerable<int> ConcatPartitions(ElementPartition<ModelNodeList<ModelPart>, int[], int[], int[]> lef)
        {
            return EnumerableUtility.Append<int>(EnumerableUtility.Append<int>((IEnumerable<int>) lef.Visible, (IEnumerable<int>) lef.Selected), (IEnumerable<int>) lef.Unselected);
        }

        private static ModelPart GetLinkedElement(ModelNode<ModelPart> lnk)
        {
            return lnk.Target;
        }

        /// <summary>
        /// True only for parts that are visible but not selected; the three predicates never match
        /// the same part.
        /// </summary>
        private static bool IsVisibleElementInfo(ModelPart elm)
        {
            if (!elm.IsVisible)
            {
                return false;
            }
            return !elm.IsSelected;
        }

        private static int GetVisibleElementOrder(ModelPart elm)
        {
            return elm.Order;
        }

        private static bool IsSelectedElementInfo(ModelPart elm)
        {
            if (elm.IsVisible)
            {
                return elm.IsSelected;
            }
            return false;
        }

        private static int GetSelectedElementOrder(ModelPart elm)
        {
            return elm.Order;
        }

        /// <summary>
        /// True only for parts that are hidden and selected, despite the method's name.
        /// </summary>
        private static bool IsUnselectedElementInfo(ModelPart elm)
        {
            if (!elm.IsVisible)
            {
                return elm.IsSelected;
            }
            return false;
        }

        private static int GetUnselectedElementOrder(ModelPart elm)
        {
            return elm.Order;
        }

        /// <summary>
        /// Pairs a block type with its index.
        /// </summary>
        private static IndexedPair<BlockType, int> CreateIndexPair(BlockType cid, int idx)
        {
            return new IndexedPair<BlockType, int>(cid, idx);
        }
    }
}
