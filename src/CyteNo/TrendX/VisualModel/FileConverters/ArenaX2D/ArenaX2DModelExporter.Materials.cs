/*
 * Serializes a visual-model material into a binary record with a header in front of it.
 * ExportMaterialBytes first writes a placeholder header at the start of the stream. WriteMaterial
 * then hands the material to the first writer that accepts its runtime type, and
 * ExportMaterialBytes rewrites the header with the body length and the returned kind. The solid,
 * gradient and texture writers return null for types they do not handle, and return EdgeKind.None,
 * before writing anything, when the material would draw nothing. The gradient and texture writers
 * measure shape bounds in a frame rotated against the material direction and map the results back
 * to world coordinates.
 */
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using System;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry;
using System.IO;
using System.Runtime.InteropServices;
using CyteNo.TrendX.Framework;
using System.Windows.Media.Imaging;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
	public sealed partial class ArenaX2DModelExporter
	{
		/// <summary>
		/// Order matters only for which writer claims the material first; a null result means the
		/// writer does not handle this type, while a non-null result, even None, ends the search.
		/// </summary>
		private EdgeKind WriteMaterial(Material material, BoundsGetter getBounds)
		{
			EdgeKind? _result = WriteSolidMaterial(material, getBounds);
			if (_result.HasValue) return _result.Value;
			_result = WriteGradientMaterial(material, getBounds);
			if (_result.HasValue) return _result.Value;
			_result = WriteTextureMaterial(material, getBounds);
			if (_result.HasValue) return _result.Value;
			_result = ExportPattern2DMaterial(material, getBounds);
			if (_result.HasValue) return _result.Value;
			_result = ExportSymbolMaterial(material, getBounds);
			if (_result.HasValue) return _result.Value;
			_result = ExportLines2DMaterial(material, getBounds);
			if (_result.HasValue) return _result.Value;

			return EdgeKind.None;
		}

		private byte[] ExportMaterialBytes(Material material, BoundsGetter getBounds)
		{
			ColorRecord _header = default(ColorRecord);
			// Rewinding puts the header at offset 0, so that offset can be overwritten once the
			// body length is known.
			writer2.Seek(0, SeekOrigin.Begin);
			Write(writer2, _header);
			writer2.Flush();

			// The body length is the difference in materialStream's position around WriteMaterial,
			// so the writers must write through writer2 into this stream.
			var position = materialStream.Position;
			var _kind = WriteMaterial(material, getBounds);
			if (_kind == EdgeKind.None)
			{
				// The header bytes for the empty case never change, so they are built once and
				// reused by later calls.
				if (blankBytes == null) blankBytes = ToBytes(_header);
				return blankBytes;
			}
			writer2.Flush();

			var newPosition = materialStream.Position;
			long textureSize = newPosition - position;
			if (textureSize > uint.MaxValue) ReportWarning("Material materialMap too large.", material);

			// With a header of H bytes and a 24-byte body, the position goes from H to H+24, so 24
			// is stored here and H+24 bytes are copied below.
			_header.Color = (uint)textureSize;
			_header.Brush = _kind;
			writer2.Seek(0, SeekOrigin.Begin);
			Write(writer2, _header);
			writer2.Flush();
			// GetBuffer returns the whole backing array, which can be longer than this call's data
			// and can hold bytes left by earlier, longer materials, so only the header plus body
			// are copied.
			byte[] data1 = materialStream.GetBuffer();
			textureSize += (uint)Marshal.SizeOf(_header);

			var data2 = new byte[textureSize];
			Array.Copy(data1, data2, textureSize);
			return data2;
		}

		private EdgeKind? WriteSolidMaterial(Material material, BoundsGetter getBounds)
		{
			var materialMap = material as SolidMaterial;
			if (materialMap == null) return null;

			var _color = materialMap.Color;
			// The top byte of the 32-bit colour is tested as alpha: 0x00FF0000 returns None, while
			// 0x80FF0000 is written.
			if ((_color & 0xFF000000u) == 0u) return EdgeKind.None;
			var _colorMaterial = default(SolidColorRecord);
			_colorMaterial.Value = _color;
			Write(writer2, _colorMaterial);
			return EdgeKind.Single;
		}

		private static GradientKind MapGradientType(Gradient2DMaterialType gradientType)
		{
			switch (gradientType)
			{
				case Gradient2DMaterialType.Linear: return GradientKind.None;
				case Gradient2DMaterialType.Radial: return GradientKind.Marked;
			}
			return GradientKind.None;
		}

		private EdgeKind? WriteGradientMaterial(Material material, BoundsGetter getBounds)
		{
			var materialMap2 = material as Gradient2DMaterial;
			if (materialMap2 == null) return null;
			var _baseColor = materialMap2.BaseColor;
			var _peakColor = materialMap2.PeakColor;
			// The gradient is skipped only when both end colours have zero alpha.
			if ((_baseColor & 0xFF000000u) == 0u && (_peakColor & 0xFF000000u) == 0u) return EdgeKind.None;

			var _gradientType = MapGradientType(materialMap2.GradientType);
			double _direction = 0;
			materialMap2.GetDrawParameters2D(this.Model, null, out _direction);
			_direction += materialMap2.Direction;
			// Bounds are measured after rotating by minus the direction, so the gradient axis runs
			// along local X; the points found are rotated back by the direction.
			var _inverseMatrix = Matrix2D.Rotation(-_direction);
			var _rotationMatrix = Matrix2D.Rotation(_direction);
			var _rect0 = getBounds(_inverseMatrix);
			if (_rect0.Size.IsTiny) return EdgeKind.None;

			Vector2 _v1, _d1X = default(Vector2);
			if (materialMap2.GradientType == Gradient2DMaterialType.Radial)
			{
				var _peakPosition = materialMap2.PeakPosition;
				_v1 = _rect0.Center;
				// Radial case: the centre moves along X by half the width times PeakPosition. For
				// a 10×4 box and a peak of 0.5, it moves 2.5 to the right.
				_v1.X = _v1.X + _rect0.Size.X * _peakPosition / 2d;
				_v1.TransformPoint(_rotationMatrix);
				var _materialSize = _rect0.Size / 2d;
				// The radius is the half-size diagonal with X stretched by 1+|peak|; for the same
				// box, (5,2) becomes (7.5,2), giving a length of about 7.76. The vector stays
				// along X and is not rotated.
				_materialSize.X = _materialSize.X * (1f + System.Math.Abs(_peakPosition));
				_d1X.X = _materialSize.Length;
				_d1X.Y = 0d;
			}
			else
			{
				var _peakPosition = materialMap2.PeakPosition;
				var _center = (_rect0.Bottom + _rect0.Top) / 2d;

				var _left = new Vector2(_rect0.Left, _center);
				var _right = new Vector2(_rect0.Right, _center);

				// Linear case: a peak of -1 maps to the left edge, 0 to the middle and 1 to the
				// right edge. With Left 0, Right 10 and a peak of 0.2, the point is at x=6.
				_v1 = _left + (_peakPosition / 2f + 0.5) * (_right - _left);
				// The vector points from the peak towards the far side, left unless the peak is
				// negative; in the example above it is (-6,0).
				var _end = _peakPosition < 0f ? _right : _left;
				_d1X = _end - _v1;
				_v1.TransformPoint(_rotationMatrix);
				_d1X.TransformVector(_rotationMatrix);
			}

			var _gradientMaterial2 = default(GradientRecord2);
			_gradientMaterial2.Origin = ToArenaPoint(_v1);
			_gradientMaterial2.Size = ToArenaPoint(_d1X);
			_gradientMaterial2.Start = _baseColor;
			_gradientMaterial2.Length = _peakColor;
			_gradientMaterial2.Kind = _gradientType;
			Write(writer2, _gradientMaterial2);
			return EdgeKind.SingleAlt;
		}

		private static FillKind MapTileMode(TextureTileType tileType, bool transparent)
		{
			var _parameter = FillKind.None;
			switch (tileType)
			{
				case TextureTileType.Tile:
				_parameter = FillKind.Solid;
				break;

				case TextureTileType.FlipX:
				_parameter = FillKind.Hatched;
				break;

				case TextureTileType.FlipY:
				_parameter = FillKind.Gradient;
				break;

				case TextureTileType.FlipXY:
				_parameter = FillKind.Image;
				break;
			}
			// The transparency flag is combined with the tile mode rather than replacing it.
			if (transparent) _parameter |= (FillKind)8;
			return _parameter;
		}

		private EdgeKind? WriteTextureMaterial(Material material, BoundsGetter getBounds)
		{
			var materialMap2 = material as TextureMaterial;
			if (materialMap2 == null) return null;
			var _alpha = materialMap2.Alpha;
			if (_alpha == 0) return EdgeKind.None;
			// ushort.MaxValue is the not-found result of the image lookup, so a texture with no
			// indexed image is dropped.
			var _key = FindShortIndex(materialMap2.ImageKey);
			if (_key == ushort.MaxValue) return EdgeKind.None;
			var _bitmap = Model.ImageMap[materialMap2.ImageKey];

			var _transparent = _alpha != 255 || BitmapUtility.IsTransparent(_bitmap.Source);
			var _tileType = MapTileMode(materialMap2.TileType, _transparent);
			double _direction = 0, _parameter = 0, _scale = 0;
			materialMap2.GetDrawParameters2D(this.Model, null, out _direction, out _parameter, out _scale);
			_direction += materialMap2.Direction;

			Vector2 _center, _squareSize;
			// Bounds are needed only when the origin or the size is relative. In the other branch,
			// a zero centre and a unit size make the relative formulas below leave values
			// unchanged.
			if (materialMap2.SizeUnits != MaterialUnits.World || materialMap2.OriginUnits != MaterialUnits.World)
			{
				var _rotationMatrix = Matrix2D.Rotation(-_direction);
				var _rect = getBounds(_rotationMatrix);
				if (_rect.Size.IsTiny) return EdgeKind.None;
				_center = _rect.Center;
				_squareSize = _rect.Size;
			}
			else
			{
				_center = Vector2.Zero;
				_squareSize = new Vector2(1d, 1d);
			}

			var origin = materialMap2.Origin;
			var originType = materialMap2.OriginUnits;
			if (originType != MaterialUnits.World)
			{
				// The origin is measured from the centre of the rotated bounds in bounds-size
				// units, so (0,0) is the shape centre; it is then rotated back into world space.
				origin.X = _center.X + _squareSize.X * origin.X;
				origin.Y = _center.Y + _squareSize.Y * origin.Y;
				origin.Rotate(_direction);
			}

			var _size = materialMap2.Size;
			var sizeType = materialMap2.SizeBase;
			// With a Width base, Size.Y is a multiplier of Size.X, and the Height base is the
			// mirror case.
			switch (sizeType)
			{
				case TextureMaterialSizeBase.Width:
				_size.Y = _size.Y * _size.X;
				break;

				case TextureMaterialSizeBase.Height:
				_size.X = _size.X * _size.Y;
				break;
			}

			Vector2 _factor;
			if (materialMap2.SizeUnits != MaterialUnits.World) _factor = _squareSize;
			else _factor = new Vector2(1d, 1d);

			// The dependent axis follows the bitmap's aspect ratio. For a 20-wide box, a 100×50
			// image and Size (0.5,1) with a Width base, the size becomes (10,5).
			if (materialMap2.SizeBase == TextureMaterialSizeBase.Width) _factor.Y = _factor.X * _bitmap.SourceSize.Y / _bitmap.SourceSize.X;
			else if (materialMap2.SizeBase == TextureMaterialSizeBase.Height) _factor.X = _factor.Y * _bitmap.SourceSize.X / _bitmap.SourceSize.Y;

			_size.X = _size.X * _factor.X;
			_size.Y = _size.Y * _factor.Y;
			// Only world-sized textures take the drawing scale; relative sizes already follow the
			// bounds.
			if (materialMap2.SizeUnits == MaterialUnits.World) _size *= _scale;

			var _textureMaterial = default(DashRecord);
			_textureMaterial.Start = ToArenaPoint(origin);
			_textureMaterial.End = ToArenaPoint(_size);
			_textureMaterial.Length = ToFloat(_direction);
			_textureMaterial.Count = _key;
			_textureMaterial.Kind = _alpha;
			_textureMaterial.Flags = _tileType;
			Write(writer2, _textureMaterial);
			return EdgeKind.Double;
		}

		private int CountTiles(Rect2D area, Vector2 tileSize, Vector2 center, double angle, Vector2 step)
		{
			// Rotating the area about the grid centre by minus the angle lines the grid up with
			// the axes.
			var _matrix = Matrix2D.RotationAt(-angle, center);
			var _bounds = area.GetTransformedBounds(_matrix);
			// Inflating by half a tile counts tiles whose centres lie just outside but still
			// overlap the area.
			_bounds.Inflate(tileSize / 2d);
			int _countX, _countY;
			int _endInd0, _endInd1;

			// These give the first and last grid indices from the centre. With Left -12, Right 12,
			// centre 0 and step 5, they are ceil(-2.4)=-2 and floor(2.4)=2, so there are 5
			// columns.
			_countX = (int)System.Math.Ceiling((_bounds.Left - center.X) / step.X);
			_endInd0 = (int)System.Math.Floor((_bounds.Right - center.X) / step.X);
			_countY = (int)System.Math.Ceiling((_bounds.Bottom - center.Y) / step.Y);
			_endInd1 = (int)System.Math.Floor((_bounds.Top - center.Y) / step.Y);
			int _countV, _countH;

			// A span holding no grid index gives 0, for example Left 1, Right 2 and step 5 give
			// 0−1+1.
			_countV = _endInd0 - _countX + 1;
			_countH = _endInd1 - _countY + 1;
			return _countV * _countH;
		}
	}
}
