/*
 * Defines the fixed binary record shapes the ArenaX3D exporter works with. The structs are
 * blittable and their byte layout comes from field order plus explicit padding fields. Most enums
 * are byte-backed so they fill one-byte slots inside those records. Small helper classes advance a
 * build cursor and rebase local indices. Records nest one another, so NormalVector,
 * TextureCoordinate, BoundsBox, Quaternion and Matrix4F determine the sizes of most larger
 * records. Inline arrays carry ByValArray sizes so that marshaling writes fixed-length blocks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D {
    #region Structs
    #pragma warning disable 169
    public sealed partial class ArenaX3DModelExporter
    {

        private sealed partial class BuildState
        {
            /// <summary>
            /// Advances Position by one per entry and returns the new end, which is the index just
            /// past the appended run. For example, with Position at 10 and four entries the result
            /// is 14. The entries are only counted, never read, and a null list throws when Count
            /// is accessed.
            /// </summary>
            public uint AddEdges(List<LightEntry> entries)
            {
                Position += (uint)entries.Count;
                return Position;
            }
        }

        /// <summary>
        /// Pairs a build cursor with a base offset so that indices local to one face block can be
        /// turned into absolute ones by adding Base.
        /// </summary>
        private sealed class FaceContext
        {
            public BuildState Cursor;
            public uint Base;

            /// <summary>
            /// Plain uint addition: in the default unchecked context a sum past uint.MaxValue wraps
            /// around instead of throwing.
            /// </summary>
            public uint Resolve(uint value)
            {
                return Base + value;
            }

            /// <summary>
            /// Keeps only the low 16 bits in the default unchecked context, so results above 65535
            /// wrap: Base 65530 plus 10 gives 65540, which is stored as 4.
            /// </summary>
            public ushort ResolveShort(uint value)
            {
                return (ushort)(Base + value);
            }
        }

        /// <summary>
        /// Uses the same rebasing logic as FaceContext but is a separate type; ResolveShort
        /// truncates to 16 bits in the same way.
        /// </summary>
        private sealed class IndexOffset
        {
            public BuildState Cursor;
            public uint Base;

            public uint Resolve(uint value)
            {
                return Base + value;
            }

            public ushort ResolveShort(uint value)
            {
                return (ushort)(Base + value);
            }
        }

        /// <summary>
        /// None and TriggerAction both equal 0, so TriggerAlways, which follows the explicit 0,
        /// becomes 1. A stored 0 cannot tell the two zero names apart.
        /// </summary>
        public enum AnimationOptions : byte {
            None,
            TriggerAction = 0,
            TriggerAlways
        }

        /// <summary>
        /// Holds four inline byte arrays of 64, 32, 64 and 64 bytes, followed by a four-byte flag
        /// word, for 228 bytes when marshaled. Text has to be converted to bytes before it can fill
        /// these fields.
        /// </summary>
        private struct DescriptionFormat
        {

            [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x40)]
            public byte[]  ApplicationName;
            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x20)]
            public byte[]  ApplicationVersion;
            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x40)]
            public byte[]  Author;
            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x40)]
            public byte[]  Organization;
            public ContentFlags Contents;
        }
        /// <summary>
        /// A 32-byte tag, two four-byte version words and 88 reserved bytes make this a 128-byte
        /// block.
        /// </summary>
        private struct HeaderFormat
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x20)]
            public byte[] Tag;
            public uint FormatVersion;
            public uint FormatVersion0100010d;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x58)]
            private byte[] pad0;
        }
        /// <summary>
        /// Six uint fields give a 24-byte record with no padding.
        /// </summary>
        private struct ChunkLayout
        {	
            public uint Start;	
            public uint Length;	
            public uint Count;	
            public uint Stride;	
            public uint Offset;
            public uint Size;
        }
        /// <summary>
        /// IsRoundTrip is the only nonzero value, so the options byte is either 0 or 1.
        /// </summary>
        public enum MotionOptions : byte {
            None,
            IsRoundTrip = 1
        }
        /// <summary>
        /// Values cluster by high nibble: 0x80 to 0x82 for the scaling members and 0x90 to 0x93 for
        /// the rotation members, with 0x40 and 0xA0 standing alone. The decimal 130 and 160 equal
        /// 0x82 and 0xA0.
        /// </summary>
        public enum MotionSequenceOptions : byte {
            None,
            TypeVisibility = 0x40,
            TypeScalingCenter = 0x80,
            TypeScalingRotation = 0x81,
            TypeScaling = 130,
            TypeRotationCenter = 0x90,
            TypeRotationAxis = 0x91,
            TypeAxisRotation = 0x92,
            TypeQuaternionRotation = 0x93,
            TypeTranslation = 160
        }



        /// <summary>
        /// Each Index16 member equals its Index32 counterpart plus 4, so bit 0x04 separates the two
        /// index widths while the low two bits run from 0 to 3 across the pairs. For example,
        /// Vertex2Index16 is 2 | 4 = 6.
        /// </summary>
        public enum VertexType : byte
        {
            Vertex0Index32,
            Vertex0Index16 = 4,
            Vertex1Index32 = 1,
            Vertex1Index16 = 5,
            Vertex2Index32 = 2,
            Vertex2Index16 = 6,
            Vertex3Index32 = 3,
            Vertex3Index16 = 7
        }
        /// <summary>
        /// Eight bytes: a 32-bit id, a 16-bit kind and a reserved half-word that keeps the record
        /// four-byte aligned.
        /// </summary>
        private struct EntryRef
        {
            public uint Id;
            public ushort Kind;
            private ushort reserved;
        }
        /// <summary>
        /// Offsets are 0, 2, 4, 8, 12 and 14, with Options at 16. The three padding bytes after
        /// Options bring the record to 20 bytes, so arrays of it stay four-byte aligned.
        /// </summary>
        private struct AnimationKey
        {
            public ushort TrackIndex;  
            private ushort reserved;
            public float Start;
            public float Duration;	
            public ushort TargetId;  
            public ushort Channel;  
            public AnimationOptions Options;  
            private byte padding1;	
            private byte padding2;	
            private byte padding3;
        }
        /// <summary>
        /// A 12-byte normal, two 8-byte UV pairs and a material index padded by a half-word make 32
        /// bytes.
        /// </summary>
        private struct FaceRecord
        {
            public NormalVector Normal;
            public TextureCoordinate Uv0;
            public TextureCoordinate Uv1;
            public ushort MaterialIndex;
            private ushort padding1;
        }
        private struct FaceEntry
        {
            public NormalVector Min;
            public NormalVector Max;
        }
        private struct ChunkTable { 
            	
            public uint Count;	
            public uint Offset;	
            public uint Stride;	
            public uint Flags;	
            public uint Extra; 
        }
        private struct NormalVector
        {
            public float X;
            public float Y;
            public float Z;
        }
        private struct IndexRange
        {
            public uint Start;
            public uint Length;
        }
        /// <summary>
        /// The six ushorts place Scale at offset 12, which keeps it four-byte aligned; the record
        /// is 20 bytes.
        /// </summary>
        private struct ExportHeader2
        {
            public ushort Width;
            public ushort Height;
            public ushort Depth;
            public ushort Columns;
            public ushort Rows;
            public ushort Layers;
            public float Scale;
            public ushort Flags;
            public ushort Level;
        }
        /// <summary>
        /// BoundsBox is two NormalVectors, so Edge takes 24 bytes and the index pair follows at
        /// offset 24, for 32 bytes in total.
        /// </summary>
        private struct EdgeRecord
        {
            public BoundsBox Edge;
            public uint StartIndex;
            public uint EndIndex;
        }
        /// <summary>
        /// Several names alias: None4, Unset, Plain and Standard are all 0, and PrimaryAndSecondary
        /// is Primary | Secondary. A zero member has no bits, so HasFlag with it is true for every
        /// value; test for those with equality instead.
        /// </summary>
        [Flags]
        private enum BackgroundFlags : byte
        {
            None4 = 0,
            Unset = 0,
            Primary = 1,
            Secondary = 2,
            PrimaryAndSecondary = 3,
            Plain = 0,
            Compressed = 8,
            Tiled = 0x10,
            Standard = 0,
            Indexed = 0x20,
            Shared = 0x40
        }
        /// <summary>
        /// Kind and Mode are single bytes, so Index lands at offset 6 and Bounds at offset 8,
        /// giving 32 bytes.
        /// </summary>
        private struct MaterialRecord
        {
            public uint Id;
            public byte Kind;
            public ChunkCode Mode;
            public ushort Index;
            public BoundsBox Bounds;
        }
        /// <summary>
        /// Repeat and Clamp sit on separate bits, 0x10 and 0x20, so both can be set in one byte.
        /// </summary>
        private enum ExportResult : byte
        {
            None5,
            Repeat = 0x10,
            Clamp = 0x20
        }
        private struct ChunkHeader
        {
            public uint Count;
            public ExportResult Wrap;
            public global::AccessMode Range;
            private byte padding1;
            private byte padding2;
        }
        /// <summary>
        /// Five four-float Quaternions plus one trailing float make 84 bytes.
        /// </summary>
        private struct AffineTransform
        {
            public Quaternion M11;
            public Quaternion M12;
            public Quaternion M21;
            public Quaternion M22;
            public Quaternion Dx;
            public float Dy;
        }
        /// <summary>
        /// The position sits at offset 0, the UV at 12 and Index at 20, followed by the one-byte
        /// flags at 22 and one padding byte, for 24 bytes.
        /// </summary>
        private struct CameraEntry
        {
            public NormalVector Position;
            public TextureCoordinate Uv;
            public ushort Index;
            public CameraControlKind Flags;
            private byte padding1;
        }
        /// <summary>
        /// Three uint indices, a ushort group id, a one-byte options field and one padding byte
        /// make 16 bytes.
        /// </summary>
        private struct SkinRecord
        {
            public uint VertexIndex;	
            public uint NormalIndex;	
            public uint UvIndex;	
            public ushort GroupId;
            public ImportOptions Options;	
            private byte padding1;
        }
        private struct EdgeEntry
        {
            public NormalVector Position;
            public TextureCoordinate Uv;
        }
        private struct RectF2
        {
            public TextureCoordinate Uv0;
            public TextureCoordinate Uv1;
        }
        /// <summary>
        /// Unlike the other enums here, this one keeps the default int backing, so it would take
        /// four bytes inside a record.
        /// </summary>
        private enum FeatureKind
        {
            None3,
            Append,
            Replace
        }
        /// <summary>
        /// Five four-byte fields are followed by a one-byte flag set and three padding bytes, for
        /// 24 bytes.
        /// </summary>
        private struct BackgroundData
        {
            public uint Id;  
            public uint ParentId;  
            public uint Count;  	
            public float Time;  
            public float Speed;  
            public BackgroundFlags Flags;  		
            private byte padding1;
            private byte padding2;
            private byte padding3;
        }
        private struct IndexPair
        {
            public uint First;
            public uint Second;
        }
        private struct ElementRecord
        {
            public uint Value;
        }
        /// <summary>
        /// Two uints, a ushort and a one-byte kind padded by one byte make 12 bytes.
        /// </summary>
        private struct IndexBufferHeader
        {
            public uint Index0;	
            public uint Index1;	
            public ushort Flags;
            public VertexFlags Kind;
            private byte padding1;
        }
        /// <summary>
        /// None6 and Default both alias 0, so Enabled is the only bit.
        /// </summary>
        [Flags]
        private enum CameraControlKind : byte
        {
            None6,
            Default = 0,
            Enabled = 1
        }
        /// <summary>
        /// Sixteen floats make 64 bytes, with the field order running M11 to M14 before M21.
        /// </summary>
        private struct Matrix4F
        {
            public float M11;  
            public float M12;  
            public float M13;  	
            public float M14;  
            public float M21;  
            public float M22;  
            public float M23;  
            public float M24;  	
            public float M31;  
            public float M32;  	
            public float M33;  
            public float M34;  
            public float M41;  
            public float M42;  
            public float M43;  
            public float M44;
        }
        private struct GeometryHeader
        {
            public ushort Width;
            public ushort Height;
        }
        private struct LightEntry
        {
            public NormalVector Position;
            public NormalVector Normal;
            public TextureCoordinate Uv;	
        }
        /// <summary>
        /// Five header words (20 bytes) plus 27 reserved uints (108 bytes) give 128 bytes, the same
        /// size as HeaderFormat.
        /// </summary>
        private struct HeaderBlock
        {
            public uint Version;  
            public uint Count;  
            public uint Offset;  
            public uint Size;  
            public uint Flags;  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=0x1b)]
            private uint[] reserved;
        }
        /// <summary>
        /// None7 and Default both equal 0, so Enabled is the only bit.
        /// </summary>
        [Flags]
        private enum ImportOptions : byte
        {
            None7,
            Default = 0,
            Enabled = 1
        }
        private struct ByteRange
        {
            public uint Start;
            public uint Length;
        }
        /// <summary>
        /// Has the same field types as ChunkHeader, but Count comes last, after the padding bytes,
        /// instead of first.
        /// </summary>
        private struct MeshChunk
        {
            public ExportResult Mode;
            public global::AccessMode Range;
            private byte padding1;
            private byte padding2;
            public uint Count;
        }
        /// <summary>
        /// Two uints and a one-byte option padded by three bytes make 12 bytes.
        /// </summary>
        private struct MotionKey
        {
            public uint Start;	
            public uint End;	
            public MotionSequenceOptions Options; 
            private byte padding1;
            private byte padding2;
            private byte padding3;
        }
        /// <summary>
        /// None8 and Default are both 0, and Primary and Secondary are independent bits that can be
        /// combined into 3.
        /// </summary>
        [Flags]
        private enum EdgeFlags : byte
        {
            None8,
            Default = 0,
            Primary = 1,
            Secondary = 2
        }
        /// <summary>
        /// Two three-float points make 24 bytes; this box is the geometric part of several edge,
        /// material and command records.
        /// </summary>
        private struct BoundsBox
        {
            public NormalVector Start;
            public NormalVector End;
        }
        /// <summary>
        /// Transform fills the first 64 bytes and the two uints follow at 64 and 68. The three
        /// ushorts and two padding bytes bring the total to 80.
        /// </summary>
        private struct MaterialRef
        {
            public Matrix4F Transform;  		
            public uint Offset;  
            
            public uint Length;  	
            public ushort Bone;  
            public ushort Parent;  
            public ushort Level;  
            private byte padding1;
            private byte padding2;
        }
        private struct FaceRecord2
        {
            public NormalVector Position;
        }
        /// <summary>
        /// Has the same field layout as EdgeSegment, 40 bytes: Line at 0 to 23, Length at 24, the
        /// indices at 28 and 32, and the flags at 36.
        /// </summary>
        private struct SegmentEdge
        {
            public BoundsBox Line;
            public float Length;
            public uint StartIndex;
            public uint EndIndex;
            public EdgeFlags Flags;
            private byte padding1;
            private byte padding2;
            private byte padding3;
        }
        /// <summary>
        /// A four-byte time followed by a 16-byte rotation gives 20 bytes.
        /// </summary>
        private struct Keyframe
        {
            public float Time;  
            public Quaternion Rotation;
        }
        /// <summary>
        /// Bounds is followed by four vertex indices at 24, 28, 32 and 36, plus a reserved uint,
        /// for 44 bytes.
        /// </summary>
        private struct MaterialEntry2
        {
            public BoundsBox Bounds;
            public uint Vertex0;
            public uint Vertex1;
            public uint Vertex2;
            public uint Vertex3;
            private uint padding1;
        }
        /// <summary>
        /// NormalsAndUvs is Normals | Uvs, and Tangents jumps to 0x10, which leaves 0x08
        /// unassigned.
        /// </summary>
        [Flags]
        private enum ShadingFlags : byte
        {
            None2,
            Default = 0,
            Normals = 1,
            Uvs = 2,
            NormalsAndUvs = 3,
            Colors = 4,
            Tangents = 0x10
        }
        private struct EdgeSegment
        {
            public BoundsBox Line;
            public float Length;
            public uint StartIndex;
            public uint EndIndex;
            public EdgeFlags Flags;
            private byte padding1;
            private byte padding2;
            private byte padding3;
        }
        /// <summary>
        /// Three ushorts plus a padding half-word place Count at offset 8, giving 16 bytes.
        /// </summary>
        private struct ExportHeader
        {
            public ushort Index0;
            public ushort Index1;
            public ushort Index2;
            private ushort padding1;
            public uint Count;
            public ushort Flags;
            private ushort padding2;
        }
        /// <summary>
        /// The 24-byte box is followed by three ushorts and one padding half-word, for 32 bytes.
        /// </summary>
        private struct ModelHeader
        {
            public BoundsBox Edge;
            public ushort Index0;
            public ushort Index1;
            public ushort Index2;
            private ushort padding1;
        }
        /// <summary>
        /// The values share bit patterns: Extended 0xC4 is Padding 0xC0 plus 0x04, and Marker 0x84
        /// is Body 0x80 plus 0x04. The decimal Footer 130 and Trailer 160 are 0x82 and 0xA0.
        /// </summary>
        private enum BlockType : byte
        {	
            None9, 
            Header = 0x40, 
            Body = 0x80, 
            Footer = 130, 
            Extended = 0xc4, 
            Marker = 0x84, 
            Trailer = 160, 
            Padding = 0xc0
        }
        /// <summary>
        /// A 16-bit value padded out to four bytes.
        /// </summary>
        private struct ImageRecord
        {
            public ushort Value;

            private ushort padding1;
        }
        /// <summary>
        /// Textured 0xA4 and Animated 0xB0 are Solid 0xA0 with 0x04 and 0x10 added respectively.
        /// </summary>
        private enum ChunkCode : byte
        {
            None10,	
            Solid = 160, 
            Textured = 0xa4, 
            Animated = 0xb0
        }
        private struct TextureCoordinate
        {
            public float X;
            public float Y;
        }
        /// <summary>
        /// Four ushort version parts followed by two uints make 16 bytes.
        /// </summary>
        private struct ExtendedHeader
        {
            public ushort Major;  
            public ushort Minor;  
            public ushort Patch;  
            public ushort Build;  
            public uint Size;  
            public uint Offset;
        }
        /// <summary>
        /// Three uints, a ushort material and a one-byte kind padded by one byte make 16 bytes.
        /// </summary>
        private struct IndexedFace
        {
            public uint Start;	
            public uint Count;	
            public uint Offset;	
            public ushort Material;
            public VertexFlags Kind;	
            private byte padding1;
        }
        /// <summary>
        /// A uint-backed flag set whose only member is zero; it fills the four-byte word at the end
        /// of DescriptionFormat.
        /// </summary>
        [Flags]
        private enum ContentFlags : uint
        {
            None11,
        }
        /// <summary>
        /// The 16-byte UV pair is followed by fields at 16, 18, 20, 24 and 26, for 28 bytes.
        /// </summary>
        private struct CurveRecord
        {
            public RectF2 Pair;
            public ushort Id;
            private ushort padding1;
            public float Weight;
            public ushort Kind;
            public ushort Count;
        }
        /// <summary>
        /// The two padding bytes after Id place Duration at offset 4. Start and End then sit at 8
        /// and 10, and Options plus three padding bytes bring the record to 16 bytes.
        /// </summary>
        private struct MotionRecord
        {
            public ushort Id;
            private byte padding1;
            private byte padding2;
            public float Duration;
            public ushort Start;
            public ushort End;
            public MotionOptions Options;
            private byte padding3;
            private byte padding4;
            private byte padding5;
        }
        /// <summary>
        /// Position 1, Normal 2 and Color 4 are the bits, and every other nonzero member is their
        /// OR: for example, NormalColor 6 is 2 | 4, and All is 7.
        /// </summary>
        [Flags]
        private enum VertexFlags : byte
        {
            None12,
            Default = 0,
            Color = 4,
            Position = 1,
            PositionColor = 5,
            Normal = 2,
            NormalColor = 6,
            PositionNormal = 3,
            All = 7
        }
        /// <summary>
        /// A ushort id plus two one-byte fields make a four-byte record.
        /// </summary>
        private struct ShapeRecord
        {
            public ushort Id;
            public byte Kind;
            public ShadingFlags Flags;
        }
        /// <summary>
        /// Four floats in X, Y, Z, W order make 16 bytes.
        /// </summary>
        private struct Quaternion
        {
            public float X;  
            public float Y;  
            public float Z;  	
            public float W;  
        }
        /// <summary>
        /// Points is marshaled inline as exactly five BoundsBox values, 120 bytes, after the two
        /// 24-byte boxes. Kind and three padding bytes then bring the record to 172 bytes.
        /// </summary>
        private struct CommandTableHeader
        {
            public BoundsBox First;
            public BoundsBox Second;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=5)]
            public BoundsBox[] Points;
            public byte Kind;
            private byte padding1;
            private byte padding2;
            private byte padding3;
        }
}
	#pragma warning restore 169
	#endregion Structs
}
