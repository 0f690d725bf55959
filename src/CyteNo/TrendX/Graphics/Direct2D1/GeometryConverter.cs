/*
 * Converts the library's Vector2, Matrix2D and Rect2D values to Direct2D float structures by
 * casting each component to float, so any precision beyond float is lost.
 */
namespace CyteNo.TrendX.Graphics.Direct2D1
{
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;
	using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

	/// <summary>DirectX実装に依存しないジオメトリ構造体とDirect2DのジオメトリF構造体を相互変換する機能を提供します。</summary>
	public static class GeometryConverter
	{
		/// <summary>指定されたVectorの値をDirect2Dのpoint-float構造体に変換します。</summary>
		/// <param name="value">変換元となるVector2の値。</param>
		/// <returns>Vector2からの値に対応するPoint2F。</returns>
		public static Point2F ToDirect2D(this Vector2 value)
		{
			return new Point2F((float)value.X, (float)value.Y);
		}

		/// <summary>指定されたVectorの値をDirect2Dのsize-float構造体に変換します。</summary>
		/// <param name="value">変換元となるVector2の値。</param>
		/// <returns>Vector2からの値に対応するSizeF。</returns>
		public static SizeF ToDirect2DSize(this Vector2 value)
		{
			// Uses the same components as ToDirect2D, read as width and height instead of a point.
			return new SizeF((float)value.X, (float)value.Y);
		}

		/// <summary>指定されたマトリックスの値をDirect2Dのマトリックス構造体に変換します。</summary>
		/// <param name="value">変換元となるマトリックスの値。</param>
		/// <returns>マトリックスからの値に対応するMatrix3x2F。</returns>
		public static Matrix3x2F ToDirect2D(this Matrix2D value)
		{
			// Components are passed in the order M11, M12, M21, M22, M31, M32; in Matrix3x2F, M31
			// and M32 hold the translation.
			return new Matrix3x2F((float)value.M11, (float)value.M12, (float)value.M21, (float)value.M22, (float)value.M31, (float)value.M32);
		}

		/// <summary>指定されたRect2Dの値をDirect2Dの矩形構造体に変換します。</summary>
		/// <param name="value">変換元となるRect2Dの値。</param>
		/// <returns>RECT2Dからの値に対応するRectF。</returns>
		public static RectF ToDirect2D(this Rect2D value)
		{
			return new RectF((float)value.Left, (float)value.Bottom, (float)value.Right, (float)value.Top);
		}
	}
}
