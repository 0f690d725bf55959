/*
 * Builds and writes the binary export of a model's plans, floors and cameras, taken from its
 * ModelExtension3D. CollectExportTables turns the extension's maps into sorted record arrays,
 * links each floor to a run of cameras, gives every name a ushort index into one shared label
 * table and converts each floor to a byte array. WriteBinaryFile then writes a header of counts,
 * the fixed-size records, and two blobs that each start with an offset table. Records and header
 * refer to each other by array position, so the orders fixed during collection must be kept when
 * writing. AllocateIndex hands out sequential keys from a counter and maps them through indexMap.
 */
namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{
    using CyteNo.TrendX.VisualModel.Base3D;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    public sealed partial class ArenaX3DModelExporter
    {
        /// <summary>
        /// Fills all six tables in one pass; later steps rely on earlier ones, since floors come
        /// from the sorted cameras and label indices are written back into every record.
        /// </summary>
        private void CollectExportTables(out PlanRecord[] zeroKindPlans, out PlanRecord[] oneKindPlans, out FloorRecord[] floors, out CameraRecord[] cameras, out string[] labels, out byte[][] floorImages)
        {
            ExportContext2 context = new ExportContext2();
            context.Extension = this.Model.GetExtension<ModelExtension3D>();
            // With no extension every table is empty, so WriteBinaryFile writes all-zero counts
            // and an initial floor index of 0.
            if (context.Extension == null)
            {
                zeroKindPlans = new PlanRecord[0];
                oneKindPlans = new PlanRecord[0];
                floors = new FloorRecord[0];
                cameras = new CameraRecord[0];
                labels = new string[0];
                floorImages = new byte[0][];
                return;
            }

            IEnumerable<PlanRecord> source = context.Extension.PlanMap.Keys.Select<uint, PlanRecord>(new Func<uint, PlanRecord>(context.CreatePlan));
            // Each delegate field is created on first use and reused on later calls.
            if (hasMaterialName == null)
            {
                hasMaterialName = new Func<PlanRecord, bool>(HasEntry);
            }
            // plans is a deferred query, so each of the two ToArray calls below enumerates
            // PlanMap.Keys and calls context.CreatePlan again; a plan that is neither kind zero
            // nor kind one is left out of both arrays.
            IEnumerable<PlanRecord> plans = source.Where<PlanRecord>(hasMaterialName);

            if (hasMaterialColor == null)
            {
                hasMaterialColor = new Func<PlanRecord, bool>(IsKindZero);
            }
            IEnumerable<PlanRecord> zeroKind = plans.Where<PlanRecord>(hasMaterialColor);
            if (planSortKey == null)
            {
                planSortKey = new Func<PlanRecord, uint>(GetZeroKindLayer);
            }
            zeroKindPlans = zeroKind.OrderBy<PlanRecord, uint>(planSortKey).ToArray<PlanRecord>();

            if (hasMaterialTexture == null)
            {
                hasMaterialTexture = new Func<PlanRecord, bool>(IsKindOne);
            }
            IEnumerable<PlanRecord> oneKind = plans.Where<PlanRecord>(hasMaterialTexture);
            if (secondPlanSortKey == null)
            {
                secondPlanSortKey = new Func<PlanRecord, uint>(GetOneKindLayer);
            }
            oneKindPlans = oneKind.OrderBy<PlanRecord, uint>(secondPlanSortKey).ToArray<PlanRecord>();

            // 0x100 is 256, the most plans of either kind, cameras or floors accepted.
            if (zeroKindPlans.Length > 0x100 || oneKindPlans.Length > 0x100)
            {
                ThrowFormatError(Module.DecodeString("", 4), null);
            }

            IEnumerable<CameraRecord> cameraSource = context.Extension.CameraMap.Keys.Select<uint, CameraRecord>(new Func<uint, CameraRecord>(context.CreateCamera));
            if (cameraFilter == null)
            {
                cameraFilter = new Func<CameraRecord, bool>(HasCamera);
            }
            IEnumerable<CameraRecord> validCameras = cameraSource.Where<CameraRecord>(cameraFilter);
            if (cameraSortKey == null)
            {
                cameraSortKey = new Func<CameraRecord, uint>(GetCameraId);
            }
            IOrderedEnumerable<CameraRecord> byId = validCameras.OrderBy<CameraRecord, uint>(cameraSortKey);
            if (cameraYawKey == null)
            {
                cameraYawKey = new Func<CameraRecord, double>(GetCameraY);
            }
            // Cameras sort by id, then by Y descending, then by X ascending; two cameras with
            // equal id and Y of 2.0 and 1.0 come out as the 2.0 one first.
            IOrderedEnumerable<CameraRecord> byY = byId.ThenByDescending<CameraRecord, double>(cameraYawKey);
            if (cameraPitchKey == null)
            {
                cameraPitchKey = new Func<CameraRecord, double>(GetCameraX);
            }
            cameras = byY.ThenBy<CameraRecord, double>(cameraPitchKey).ToArray<CameraRecord>();
            if (cameras.Length > 0x100)
            {
                ThrowFormatError(Module.DecodeString("", 4), null);
            }

            if (cameraFloorSelector == null)
            {
                cameraFloorSelector = new Func<CameraRecord, uint>(GetCameraKey);
            }
            // Floors come only from the floor keys of exported cameras, so a floor no camera
            // refers to is not exported; Distinct keeps each key once.
            IEnumerable<FloorRecord> floorSource = cameras.Select<CameraRecord, uint>(cameraFloorSelector).Distinct<uint>().Select<uint, FloorRecord>(new Func<uint, FloorRecord>(context.CreateFloor));
            if (floorFilter == null)
            {
                floorFilter = new Func<FloorRecord, bool>(HasFloorItem);
            }
            IEnumerable<FloorRecord> validFloors = floorSource.Where<FloorRecord>(floorFilter);
            if (floorSortKey == null)
            {
                floorSortKey = new Func<FloorRecord, uint>(GetFloorLevel);
            }
            floors = validFloors.OrderBy<FloorRecord, uint>(floorSortKey).ToArray<FloorRecord>();
            if (floors.Length > 0x100)
            {
                ThrowFormatError(Module.DecodeString("", 4), null);
            }

            // FloorRecord must be a reference type, because a member of a foreach variable is
            // assigned below, so these writes reach the elements of floors.
            foreach (FloorRecord floor in floors)
            {
                CameraSearchContext search = new CameraSearchContext();
                search.factory = context;
                search.floor = floor;
                int first = Array.FindIndex<CameraRecord>(cameras, new Predicate<CameraRecord>(search.MatchesFloor));
                int end;
                if (first != -1)
                {
                    // The search for the end starts at first, so only the run of matching cameras
                    // that begins at the first match is counted.
                    end = Array.FindIndex<CameraRecord>(cameras, first, new Predicate<CameraRecord>(search.DoesNotMatchFloor));
                }
                else
                {
                    end = -1;
                }
                // When the run reaches the end of the array, end becomes cameras.Length; for 5
                // cameras with matches at 3 and 4, first is 3, end is 5 and the count is 2.
                if (first != -1 && end == -1)
                {
                    end = cameras.Length;
                }
                // With no matching camera, first and end are both -1, so Level becomes 0xFFFF and
                // Tag2 becomes 0.
                search.floor.Level = (ushort) first;
                search.floor.Tag2 = (ushort) (end - first);
            }

            if (planNameSelector == null)
            {
                planNameSelector = new Func<PlanRecord, string>(GetEntryName);
            }
            IEnumerable<string> names = zeroKindPlans.Select<PlanRecord, string>(planNameSelector);
            if (secondPlanNameSelector == null)
            {
                secondPlanNameSelector = new Func<PlanRecord, string>(GetEntryLabel);
            }
            names = names.Concat<string>(oneKindPlans.Select<PlanRecord, string>(secondPlanNameSelector));
            if (floorNameSelector == null)
            {
                floorNameSelector = new Func<FloorRecord, string>(GetFloorName);
            }
            names = names.Concat<string>(floors.Select<FloorRecord, string>(floorNameSelector));
            if (cameraNameSelector == null)
            {
                cameraNameSelector = new Func<CameraRecord, string>(GetCameraLabel);
            }
            names = names.Concat<string>(cameras.Select<CameraRecord, string>(cameraNameSelector));
            if (isValidName == null)
            {
                isValidName = new Func<string, bool>(HasLabelName);
            }
            // Names are gathered in the order zero-kind plans, one-kind plans, floors, cameras;
            // Distinct keeps the first occurrence, which fixes each name's position.
            IEnumerable<string> distinctNames = names.Where<string>(isValidName).Distinct<string>();
            if (nameIndexSelector == null)
            {
                nameIndexSelector = new Func<string, int, Couple<string, int>>(CreateLabelIndex);
            }
            IEnumerable<Couple<string, int>> indexedNames = distinctNames.Select<string, Couple<string, int>>(nameIndexSelector);
            if (nameSelector == null)
            {
                nameSelector = new Func<Couple<string, int>, string>(GetLabelIndexName);
            }
            if (nameIndexValue == null)
            {
                nameIndexValue = new Func<Couple<string, int>, ushort>(GetLabelIndexValue);
            }
            // Distinct ensures ToDictionary never meets a duplicate key.
            Dictionary<string, ushort> labelIndices = indexedNames.ToDictionary<Couple<string, int>, string, ushort>(nameSelector, nameIndexValue);
            // Label indices are stored as ushort, so the table is capped at 65534 entries.
            if (labelIndices.Count > 65534)
            {
                ThrowFormatError(Module.DecodeString("", 4), null);
            }

            // Each record's Name is looked up in labelIndices; a Name that is not a key makes the
            // indexer throw KeyNotFoundException.
            foreach (PlanRecord plan in zeroKindPlans)
            {
                plan.Flags = labelIndices[plan.Name];
            }
            foreach (PlanRecord plan in oneKindPlans)
            {
                plan.Flags = labelIndices[plan.Name];
            }
            foreach (FloorRecord floor in floors)
            {
                floor.Depth = labelIndices[floor.Name];
            }
            foreach (CameraRecord camera in cameras)
            {
                camera.Flags = labelIndices[camera.Name];
            }

            if (entryIndexKey == null)
            {
                entryIndexKey = new Func<KeyValuePair<string, ushort>, ushort>(GetLabelValue);
            }
            IOrderedEnumerable<KeyValuePair<string, ushort>> orderedLabels = labelIndices.OrderBy<KeyValuePair<string, ushort>, ushort>(entryIndexKey);
            if (entryNameSelector2 == null)
            {
                entryNameSelector2 = new Func<KeyValuePair<string, ushort>, string>(GetLabelKey);
            }
            // labels is ordered by index value, so labels[i] is the name whose index is i.
            labels = orderedLabels.Select<KeyValuePair<string, ushort>, string>(entryNameSelector2).ToArray<string>();

            if (floorBytesSelector == null)
            {
                floorBytesSelector = new Func<FloorRecord, byte[]>(ConvertFloorData);
            }
            // floorImages lines up with floors, one byte array per floor.
            floorImages = floors.Select<FloorRecord, byte[]>(floorBytesSelector).ToArray<byte[]>();
        }

        private void WriteBinaryFile()
        {
            PlanRecord[] zeroKindPlans;
            PlanRecord[] oneKindPlans;
            FloorRecord[] floors;
            CameraRecord[] cameras;
            string[] labels;
            byte[][] floorImages;
            FloorIdMatcher matcher = new FloorIdMatcher();
            ModelExtension3D extension = this.Model.GetExtension<ModelExtension3D>();
            this.CollectExportTables(out zeroKindPlans, out oneKindPlans, out floors, out cameras, out labels, out floorImages);
            // Without an extension the key is 0; if no exported floor matches the key, index 0 is
            // used.
            matcher.floorKey = extension != null ? extension.FloorMap.InitialKey : 0u;
            int initialFloorIndex = Array.FindIndex<FloorRecord>(floors, new Predicate<FloorRecord>(matcher.MatchesKey));
            double initialDirection = extension != null ? extension.CameraMap.InitialDirection : 0.0;
            if (initialFloorIndex == -1)
            {
                initialFloorIndex = 0;
            }

            ExportHeader2 header = new ExportHeader2();
            // Counts are cast to ushort; the caps checked during collection keep the record counts
            // at 256 or fewer and the label count at 65534 or fewer.
            header.Width = (ushort) zeroKindPlans.Length;
            header.Height = (ushort) oneKindPlans.Length;
            header.Depth = (ushort) floors.Length;
            header.Columns = (ushort) cameras.Length;
            header.Rows = (ushort) initialFloorIndex;
            header.Scale = ToSingle(initialDirection);
            header.Flags = (ushort) labels.Length;
            header.Level = (ushort) floorImages.Length;
            WriteStruct<ExportHeader2>(this.writer, header);

            // Zero-kind faces are written before one-kind faces with nothing between them; only
            // the Width and Height counts in the header split the two.
            foreach (PlanRecord plan in zeroKindPlans.Concat<PlanRecord>(oneKindPlans))
            {
                FaceRecord record = new FaceRecord();
                record.MaterialIndex = plan.Flags;
                record.Normal = ToVector3F(plan.Origin);
                record.Uv0 = ToVector2F(plan.Rotation);
                record.Uv1 = ToVector2F(plan.Range);
                WriteStruct<FaceRecord>(this.writer, record);
            }

            foreach (FloorRecord floor in floors)
            {
                CurveRecord record = new CurveRecord();
                record.Pair = ToRectF2(floor.Bounds);
                record.Id = floor.Depth;
                record.Weight = ToSingle(floor.AspectRatio);
                // Kind and Count give the start and length of this floor's run in the camera
                // records written next.
                record.Kind = floor.Level;
                record.Count = floor.Tag2;
                WriteStruct<CurveRecord>(this.writer, record);
            }

            foreach (CameraRecord camera in cameras)
            {
                CameraEntry entry = new CameraEntry();
                entry.Position = ToVector3F(camera.Origin);
                entry.Uv = ToVector2F(camera.Rotation);
                // Index is the camera name's position in the label table written after the
                // records.
                entry.Index = camera.Flags;
                entry.Flags = camera.ControlKind;
                WriteStruct<CameraEntry>(this.writer, entry);
            }

            // Flushing first makes BaseStream.Position include everything written through the
            // writer.
            this.writer.Flush();
            long labelTableStart = this.writer.BaseStream.Position;
            int labelCount = labels.Length;
            int labelEntrySize = Marshal.SizeOf(typeof(uint));
            // Skips 4 bytes per label to reserve the offset table, which is filled in once the
            // strings have been written.
            this.writer.Seek(labelEntrySize * labelCount, SeekOrigin.Current);
            uint[] labelOffsets = new uint[labelCount];
            int labelIndex = 0;
            uint labelOffset = 0;
            foreach (string label in labels)
            {
                // Each stored offset is the running total after its string, which is the end of
                // that string; if the calls return 3 and 2, the offsets are 3 and 5, counted from
                // the end of the offset table.
                labelOffset += this.WriteNullTerminatedString(label);
                labelOffsets[labelIndex++] = labelOffset;
            }
            this.writer.Flush();
            long labelEnd = this.writer.BaseStream.Position;
            // Goes back to write the reserved table, then returns to the end so later writes
            // follow the strings.
            this.writer.Seek((int) labelTableStart, SeekOrigin.Begin);
            WriteArray<uint>(this.writer, labelOffsets);
            this.writer.Seek((int) labelEnd, SeekOrigin.Begin);

            this.writer.Flush();
            // The floor image blob uses the same layout: a table of 4-byte end offsets, then the
            // bytes of each image in floor order.
            long imageTableStart = this.writer.BaseStream.Position;
            int imageCount = floorImages.Length;
            int imageEntrySize = Marshal.SizeOf(typeof(uint));
            this.writer.Seek(imageEntrySize * imageCount, SeekOrigin.Current);
            uint[] imageOffsets = new uint[imageCount];
            int imageIndex = 0;
            uint imageOffset = 0;
            foreach (byte[] image in floorImages)
            {
                // WriteArray's return value is added to the running offset, so with images of 10
                // and 4 bytes the table holds 10 and 14.
                imageOffset += WriteArray<byte>(this.writer, image);
                imageOffsets[imageIndex++] = imageOffset;
            }
            this.writer.Flush();
            long imageEnd = this.writer.BaseStream.Position;
            this.writer.Seek((int) imageTableStart, SeekOrigin.Begin);
            WriteArray<uint>(this.writer, imageOffsets);
            this.writer.Seek((int) imageEnd, SeekOrigin.Begin);
        }

        private uint AllocateIndex()
        {
            // Once maxIndex reaches indexLimit every call throws ArgumentOutOfRangeException.
            if (this.maxIndex >= this.indexLimit)
            {
                throw new ArgumentOutOfRangeException();
            }
            // The counter advances on every call that passes the limit check, even when the key
            // has no entry in indexMap.
            uint key = this.maxIndex++;
            uint value;
            if (this.indexMap.TryGetValue(key, out value))
            {
                return value;
            }
            // A key with no entry in indexMap returns uint.MaxValue.
            return uint.MaxValue;
        }
    }
}
