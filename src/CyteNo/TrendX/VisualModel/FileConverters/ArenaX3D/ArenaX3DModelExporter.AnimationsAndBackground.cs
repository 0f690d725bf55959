/*
 * Flattens each part's animations into linked tables (animation to motions to sequences to
 * keyframes) and writes them to the output stream, followed by a table of animation names; it also
 * writes the background record and resolves image indices by key or by sequential slot.
 * CollectTables fills the tables, resets the material name map and resets the counters itemLimit
 * and currentIndex, and WriteModel2 consumes its result. A child range is recorded as a start
 * index plus an element count, and 65535 marks "none" throughout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Elements.Standard3D;
using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{
	public sealed partial class ArenaX3DModelExporter
	{
		/// <summary>
		/// アニメーションのテーブルを収集します。
		/// </summary>
		void CollectTables(out AnimationKey[] animationKeys, out MotionRecord[] motionRecords, out MotionKey[] motionKeys, out Keyframe[] keyframes, out string[] animationNames)
		{
			var animations = this.ExportState.Parts
				.Select(AsCompositeElement)
				.Where(HasElement)
				.Where(HasItems)
				.Select(SelectAnimationLabels)
				.ToArray();

			// Each distinct non-empty label text gets the next index in first-seen order, so
			// ordering by that index below rebuilds the names in the same order.
			var animationNameMap = animations
				.SelectMany(PassThroughLabels)
				.Select(GetLabelText)
				.Where(IsNamePresent)
				.Distinct()
				.Select(CreateNameIndex)
				.ToDictionary(GetNameOfIndex, GetIndexAsUshort);

			// 65535は特殊です
			if (animationNameMap.Count > 65534)
				ThrowFormatError("", null);

			animationNames = animationNameMap.OrderBy(GetUshortValue).Select(GetPairKey).ToArray();

			// Reset on every call, so target ids are numbered from 0 in the order they are first
			// met.
			this.materialIndexByName = new Dictionary<string, ushort>();

			var headers = new List<AnimationKey>();
			var motionHeaders = new List<MotionRecord>();
			var motionSequenceHeaders = new List<MotionKey>();
			var keyframeHeaders = new List<Keyframe>();

			foreach (var animationsPerModel in animations)
			{
				foreach (var animation in animationsPerModel)
				{
					var motion = animation.u_;
					var name = animation.v_;

					// Captured before this animation's motions are appended, so the animation's
					// AnimationKey can point at the first of its records.
					int motionHeadersBegin = motionHeaders.Count;

					foreach (var motion_seq in motion.Motions)
					{
						int motionSequenceHeadersBegin = motionSequenceHeaders.Count;
						foreach (var motionBlock in motion_seq.Sequences)
						{
							int keyframeHeadersBegin = keyframeHeaders.Count;
							foreach (var keyframe in motionBlock.Keyframes)
							{
								var time = keyframe.Time;
								var keyframeValue = this.ToVector4(keyframe.Value);

								keyframeHeaders.Add(new Keyframe { Time = (float)time, Rotation = ToVector4F(keyframeValue) });
							}

							// For example, two sequences with 3 and 4 keyframes give Start 0, End
							// 3 and then Start 3, End 4, with End holding a count.
							motionSequenceHeaders.Add(new MotionKey
							{
								Start = (uint)keyframeHeadersBegin,
								End = (uint)motionBlock.Keyframes.Length,
								Options = GetMotionSequenceOptions(motionBlock),
							});
						}

						var targetId = motion_seq.TargetId;
						ushort nameIndex;
						if (!string.IsNullOrEmpty(targetId))
						{
							if (!this.materialIndexByName.TryGetValue(targetId, out nameIndex))
							{
								nameIndex = (ushort)this.materialIndexByName.Count;
								this.materialIndexByName.Add(targetId, nameIndex);
							}
						}
						else
						{
							// An empty or null target id gets 65535 and is not added to the map.
							nameIndex = 65535;
						}

						motionHeaders.Add(new MotionRecord
						{
							Id = nameIndex,
							Duration = (float)motion_seq.Duration,
							Start = (ushort)motionSequenceHeadersBegin,
							End = (ushort)motion_seq.Sequences.Length,
							Options = GetMotionOptions(motion_seq),
						});
					}

					// The motion range is stored as TargetId for the start and Channel for the
					// count of motions.
					headers.Add(new AnimationKey
					{
						TrackIndex = animationNameMap[name],
						Start = (float)motion.InitialTime,
						Duration = (float)motion.Duration,
						TargetId = (ushort)motionHeadersBegin,
						Channel = (ushort)motion.Motions.Length,
						Options = this.GetAnimationOptions(motion),
					});
				}
			}

			// These limits are checked only after all tables are built, because the values were
			// already cast to ushort when the records were created.
			if (this.materialIndexByName.Count > 65535)
				ThrowFormatError("", null);

			if (headers.Count > 65535)
				ThrowFormatError("", null);

			if (motionHeaders.Count > 65535)
				ThrowFormatError("", null);

			if (motionSequenceHeaders.Count > 65535)
				ThrowFormatError("", null);

			animationKeys = headers.ToArray();
			motionRecords = motionHeaders.ToArray();
			motionKeys = motionSequenceHeaders.ToArray();
			keyframes = keyframeHeaders.ToArray();

			// Records how many animation entries exist and restarts the counter at the first one.
			this.itemLimit = (ushort)animationKeys.Length;
			this.currentIndex = 0;
		}

		void WriteModel2()
		{
			AnimationKey[] headers;
			MotionRecord[] motionHeaders;
			MotionKey[] motionSequenceHeaders;
			Keyframe[] keyframeHeaders;
			string[] animationNames;

			this.CollectTables(out headers, out motionHeaders, out motionSequenceHeaders, out keyframeHeaders, out animationNames);

			// The header stores the length of each table so that a reader can split the arrays
			// that follow in this same order.
			var fileHeader = new ExportHeader
			{
				Index0 = (ushort)headers.Length,
				Index1 = (ushort)motionHeaders.Length,
				Index2 = (ushort)motionSequenceHeaders.Length,
				Count = (uint)keyframeHeaders.Length,
				Flags = (ushort)animationNames.Length,
			};

			// ヘッダー出力
			WriteStruct<ExportHeader>(this.writer, fileHeader);
			WriteArray<AnimationKey>(this.writer, headers);
			WriteArray<MotionRecord>(this.writer, motionHeaders);
			WriteArray<MotionKey>(this.writer, motionSequenceHeaders);
			WriteArray<Keyframe>(this.writer, keyframeHeaders);

			this.writer.Flush();

			// Remembers where the name offset table starts; the writer skips one uint per name for
			// now and fills the table in after the strings are written.
			long offsetForAnimationNameHeaders = this.writer.BaseStream.Position;

			int animationNameTableSize = animationNames.Length;
			const int SIZE_OF_UINT = sizeof(uint);
			this.writer.Seek(SIZE_OF_UINT * animationNameTableSize, SeekOrigin.Current);

			var animeNameHeaders = new uint[animationNameTableSize];

			int animeNameHeadersIndex = 0;
			uint nameTableSize = 0;
			foreach (var name in animationNames)
			{
				// Each entry is the running total of the values returned so far, so if the calls
				// return 3 and 2, the table holds 3 and 5.
				nameTableSize += this.WriteNullTerminatedString(name);
				animeNameHeaders[animeNameHeadersIndex++] = nameTableSize;
			}

			this.writer.Flush();
			long offsetAfterNameSet = this.writer.BaseStream.Position;

			// Goes back to the reserved space, writes the offsets there, then returns to the end
			// so the next data is appended after the strings.
			this.writer.Seek((int)offsetForAnimationNameHeaders, SeekOrigin.Begin);
			WriteArray<uint>(this.writer, animeNameHeaders);

			this.writer.Seek((int)offsetAfterNameSet, SeekOrigin.Begin);
		}

		static BackgroundFlags GetBackgroundFlags(CyteNo.TrendX.VisualModel.Base3D.Background3D background)
		{
			var bg = BackgroundFlags.None4;
			var shape = background.ShapeType;

			// A texture background with a linear shape is encoded as radial.
			if (background.Type == Background3DType.Texture && shape == Background3DShapeType.Linear)
				shape = Background3DShapeType.Radial;

			switch (background.Type)
			{
				default:
				case Background3DType.Solid:
					break;
				case Background3DType.Gradient:
					bg |= BackgroundFlags.Primary;
					break;
				case Background3DType.Texture:
					bg |= BackgroundFlags.Secondary;
					break;
				// Value 3 has no named member here; it sets both the primary and secondary bits.
				case (Background3DType)3:
					bg |= BackgroundFlags.PrimaryAndSecondary;
					break;
			}

			// Shapes other than linear or radial, and tile types other than Tile or Mirror, add no
			// bits.
			if (shape == Background3DShapeType.Linear)
				bg |= BackgroundFlags.Plain;
			else if (shape == Background3DShapeType.Radial)
				bg |= BackgroundFlags.Compressed;

			if (background.TileType == Background3DTileType.Tile)
				bg |= BackgroundFlags.Indexed;
			else if (background.TileType == Background3DTileType.Mirror)
				bg |= BackgroundFlags.Shared;

			return bg;
		}

		/// <summary>
		/// 背景データを書き出します。
		/// </summary>
		void WriteBackground()
		{
			var extension = this.Model.GetExtension<ModelExtension3D>();
			// With no extension or no background, the defaults below are written: zero colours, no
			// image, stretch 1 and direction 0.
			var Bg = extension != null ? extension.Background : null;
			uint c0 = 0;
			uint c1 = 0;
			byte[] image = null;
			uint dataSize = 0;
			double stretchRate = 1.0;
			double directionRate = 0.0;
			var flags = BackgroundFlags.None4;

			if (Bg != null)
			{
				if (Bg.Type != Background3DType.Solid)
				{
					c0 = ColorType.ToArgb(Bg.Color0);
					c1 = ColorType.ToArgb(Bg.Color1);
					directionRate = Bg.Direction;

					if (Bg.Image != null)
					{
						image = EncodeBitmap(Bg.Image, false);

						dataSize = (uint)image.Length;

						// Height divided by width, so a 200 by 100 image gives 0.5.
						stretchRate = Bg.ImageData.ImageSize.Y / Bg.ImageData.ImageSize.X;
					}
				}
				else
				{
					// A solid background takes its single colour from the model's own background,
					// not from the extension.
					c0 = ColorType.ToArgb(this.Model.Background.Color);
				}

				flags = GetBackgroundFlags(Bg);
			}

			this.writer.Flush();

			var bgHeader = new BackgroundData
			{
				Id = c0,
				ParentId = c1,
				Count = dataSize,
				Time = ToSingle(stretchRate),
				Speed = ToSingle(directionRate),
				Flags = flags,
			};

			// The header is written before the image bytes, so the byte count it carries is
			// dataSize from the encode step.
			WriteStruct<BackgroundData>(this.writer, bgHeader);

			if (image != null)
			{
				bgHeader.Count = WriteArray<byte>(this.writer, image);
			}
		}

		/// <summary>
		/// Maps a key to a slot and the slot to an image index, and returns 65535 if either lookup
		/// misses.
		/// </summary>
		ushort LookupIndex(uint key)
		{
			int slot;
			if (!keyToSlot.TryGetValue(key, out slot))
				return 65535;

			ushort index;
			if (imageIndices.TryGetValue(slot, out index))
				return index;

			return 65535;
		}

		ushort AllocateSlot()
		{
			// Slots are handed out in sequence until faceCount reaches imageCount, and any call
			// past that throws.
			if (faceCount >= imageCount)
				throw new ArgumentOutOfRangeException();

			// The counter moves forward even when the lookups below miss, so a miss still uses up
			// a position.
			int i = faceCount++;

			int slot;
			if (!faceCountById.TryGetValue(i, out slot))
				return 65535;

			ushort index;
			if (imageIndices.TryGetValue(slot, out index))
				return index;

			return 65535;
		}
	}
}
