/*
 * Converts between a rotated rectangle and the anchor point named by an Alignment, and carries
 * rectangles and lengths through a 2D matrix while keeping them rectangular. Everything is
 * measured against the image of the rectangle's own width direction: width follows that direction,
 * and height is the part perpendicular to it, so shear does not skew the result.
 * TransformOrthogonallyCore does the mapping, and the public overloads choose the origin shift
 * from the vertical alignment. The ref overload adds one of three behaviors: mirror repair, an
 * optional half turn for angles in a given range, or keeping the shape and moving only the anchor.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using System;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    /// <summary>
    /// Rect2D情報ユーティリティを表します。
    /// </summary>
    public static class RectUtility
    {
        /// <summary>
        /// Each axis has two alignment bits. When neither bit of an axis is set, no offset is
        /// applied on that axis, so the origin corner stands for the left or bottom side.
        /// </summary>
        private const Alignment HorizontalAlignmentMask = Alignment.HorizontalCenter | Alignment.Right;
        private const Alignment VerticalAlignmentMask = Alignment.VerticalCenter | Alignment.Top;

        /// <summary>
        /// Re-exposes TransformUtility.DefaultDirectionAdjustRange for callers of AdjustDirection
        /// and the ref TransformOrthogonally overload.
        /// </summary>
        public static readonly AngleRange DefaultDirectionAdjustRange = TransformUtility.DefaultDirectionAdjustRange;

        /// <summary>
        /// Rect2D情報から配置原点を算出します。
        /// </summary>
        /// <param name="alignmentRect">配置Rect2D情報を指定します。</param>
        /// <param name="alignment">配置方法を指定します。</param>
        /// <returns>配置原点座標が返されます。</returns>
        public static Vector2 GetAlignmentOrigin(RotatedRect2D alignmentRect, Alignment alignment)
        {
            var origin = alignmentRect.Origin;
            var alignmentH = (Alignment)(alignment & HorizontalAlignmentMask);
            // Offsets follow the rectangle's rotated edge vectors, so the anchor is found in world
            // space. For example, origin (0,0), width vector (4,0) and height vector (0,2) with
            // Top and HorizontalCenter give (2,2).
            switch (alignment & VerticalAlignmentMask)
            {
                case Alignment.VerticalCenter:
                    origin += alignmentRect.HeightVector / 2;
                    break;
                case Alignment.Top:
                    origin += alignmentRect.HeightVector;
                    break;
            }
            switch (alignmentH)
            {
                case Alignment.HorizontalCenter:
                    origin += alignmentRect.WidthVector / 2;
                    break;
                case Alignment.Right:
                    origin += alignmentRect.WidthVector;
                    break;
            }
            return origin;
        }

        /// <summary>
        /// 配置原点情報からRect2D情報を算出します。
        /// </summary>
        /// <param name="origin">配置原点を指定します。</param>
        /// <param name="size">サイズを指定します。</param>
        /// <param name="angle">角度を指定します。</param>
        /// <param name="alignment">配置方法を指定します。</param>
        /// <returns>RotatedRect2D情報が返されます。</returns>
        public static RotatedRect2D GetAlignmentRect(Vector2 origin, Vector2 size, double angle, Alignment alignment)
        {
            var rect = new RotatedRect2D(origin, size);
            // This is the inverse of GetAlignmentOrigin: the anchor is first subtracted in
            // unrotated axes. For example, origin (10,10), size (4,2), Top and Right give a corner
            // at (6,8).
            switch (alignment & VerticalAlignmentMask)
            {
                case Alignment.VerticalCenter:
                    rect.Origin.Y -= size.Y / 2;
                    break;
                case Alignment.Top:
                    rect.Origin.Y -= size.Y;
                    break;
            }
            switch (alignment & HorizontalAlignmentMask)
            {
                case Alignment.HorizontalCenter:
                    rect.Origin.X -= size.X / 2;
                    break;
                case Alignment.Right:
                    rect.Origin.X -= size.X;
                    break;
            }
            // Rotating about the anchor keeps that anchor fixed at the given origin, whatever the
            // angle.
            rect.RotateAt(angle, origin);
            return rect;
        }

        /// <summary>
        /// 指定された長さをオルソ性を保って変換した時のサイズを算出します。
        /// </summary>
        /// <param name="width">変換される長さを指定します。</param>
        /// <param name="angle">変換時の基準となる角度を指定します。</param>
        /// <param name="matrix">変換を指定します。</param>
        /// <returns>変換後の長さが返されます。</returns>
        public static double TransformWidthOrthogonally(double width, double angle, Matrix2D matrix)
        {
            if (width == 0)
            {
                return 0.0;
            }
            // A zero angle uses an exact (1,0)-axis vector instead of a polar one. The result is
            // the length of the mapped width, so width 5 under a 2x horizontal scale gives 10.
            var w = angle == 0
                ? new Vector2(width, 0.0)
                : Vector2.PolarVector(width, angle);
            w.TransformVector(matrix);
            return w.Length;
        }

        /// <summary>
        /// 指定された長さをオルソ性を保って変換した時のサイズを算出します。
        /// </summary>
        /// <param name="height">変換される長さを指定します。</param>
        /// <param name="angle">変換時の基準となる角度を指定します。</param>
        /// <param name="matrix">変換を指定します。</param>
        /// <returns>変換後の長さが返されます。</returns>
        public static double TransformHeightOrthogonally(double height, double angle, Matrix2D matrix)
        {
            if (height == 0)
            {
                return 0.0;
            }
            // Height is measured perpendicular to the mapped width direction, not as the mapped
            // vector's length. Under the shear x' = x + y, a height of 10 maps to (10,10), yet the
            // result stays 10 instead of about 14.1.
            var h = angle == 0
                ? new Vector2(0.0, height)
                : Vector2.PolarVector(height, angle + AngleType.Pi / 2);
            var direction = Vector2.UnitX;
            if (angle != 0)
            {
                direction = Vector2.PolarVector(1.0, angle);
            }
            h.TransformVector(matrix);
            direction.TransformVector(matrix);
            direction.Normalize();
            var orthogonalDirection = new Vector2(-direction.Y, direction.X);
            var length = Vector2.DotProduct(h, orthogonalDirection);
            // The absolute value makes a mirroring matrix still yield a positive length.
            return System.Math.Abs(length);
        }

        /// <summary>
        /// Rect2DをオルソナルでMatrix2Dにより変換します。
        /// </summary>
        /// <param name="rotatedRect">変換対象のRect2D情報を指定します。</param>
        /// <param name="matrix">変換Matrix2D情報を指定します。</param>
        /// <param name="adjustFlag">角度調整面を指定します。</param>
        internal static RotatedRect2D TransformOrthogonallyCore(RotatedRect2D rotatedRect, Matrix2D matrix, int adjustFlag)
        {
            // 原点、長さを変換する
            var origin = rotatedRect.Origin;
            Vector2 width, height;
            rotatedRect.GetSizeVectors(out width, out height);
            origin.TransformPoint(matrix);
            width.TransformVector(matrix);
            height.TransformVector(matrix);

            // 縦横比を再計算する
            var defaultDirection = Vector2.UnitX;
            // This is the direction of the rectangle's width. Its mapped, normalized form fixes
            // the new angle and the axis pair used to split the mapped height.
            if (rotatedRect.Angle != 0.0)
            {
                defaultDirection = Vector2.PolarVector(1.0, rotatedRect.Angle);
            }
            defaultDirection.TransformVector(matrix);
            defaultDirection.Normalize();
            var defaultDirectionOrthogonal = new Vector2(
                -defaultDirection.Y, defaultDirection.X);
            // transformedWidth holds the part of the mapped height vector that lies along the new
            // width direction, which is the shear. transformedHeight is the signed perpendicular
            // part, and it is negative when the matrix mirrors.
            double transformedWidth =
                Vector2.DotProduct(height, defaultDirection);
            double transformedHeight =
                Vector2.DotProduct(height, defaultDirectionOrthogonal);

            // 角度調整面が指定されている場合は原点を調整する
            switch (adjustFlag)
            {
                // Flag 0 keeps the mapped bottom-left corner. Flag 1 moves the origin by half the
                // shear, so the mid-height line starts where it mapped. Flag 2 moves it by the
                // full shear, so origin plus the new height vector lands on the mapped top-left
                // corner.
                case 1:
                    origin += defaultDirection * transformedWidth / 2;
                    break;

                case 2:
                    origin += defaultDirection * transformedWidth;
                    break;
            }
            // The mapped width vector lies along defaultDirection, so its length is the new width.
            // The height stays signed so callers can repair a mirror.
            return new RotatedRect2D(
                origin,
                new Vector2(width.Length, transformedHeight),
                defaultDirection.Angle);
        }

        /// <summary>
        /// Rect2DをオルソナルでMatrix2Dにより変換します。
        /// </summary>
        /// <param name="rotatedRect">変換対象のRectを指定します。</param>
        /// <param name="matrix">変換Matrix2D情報を指定します。</param>
        /// <param name="alignment">角度調整面を指定します。</param>
        /// <returns>変換後のRect2D情報が返されます。</returns>
        public static RotatedRect2D TransformOrthogonally(
            RotatedRect2D rotatedRect,
            Matrix2D matrix,
            Alignment alignment)
        {
            // Only the vertical alignment matters here; bottom or unset vertical bits give flag 0
            // and no origin shift.
            int adjustFlag = 0;
            switch (alignment & VerticalAlignmentMask)
            {
                case Alignment.VerticalCenter:
                    adjustFlag = 1;
                    break;

                case Alignment.Top:
                    adjustFlag = 2;
                    break;
            }
            return TransformOrthogonallyCore(rotatedRect, matrix, adjustFlag);
        }

        /// <summary>
        /// Rect2DをオルソナルでMatrix2Dにより変換します。
        /// </summary>
        /// <param name="rotatedRect">変換対象のRect2D情報を指定します。</param>
        /// <param name="matrix">変換Matrix2D情報を指定します。</param>
        /// <returns>変換後のRect2D情報が返されます。</returns>
        public static RotatedRect2D TransformOrthogonally(
            RotatedRect2D rotatedRect,
            Matrix2D matrix)
        {
            return TransformOrthogonallyCore(rotatedRect, matrix, 0);
        }

        /// <summary>
        /// 指定したRect2D情報から、Rect2D情報が反転している要素を算出し、
        /// 反転していた場合は、Rect2D情報、配置方向の情報を反転します。
        /// </summary>
        /// <param name="rotatedRect">Rect2D情報を指定します。</param>
        /// <param name="alignment">配置方向情報を指定します。</param>
        /// <param name="adjustRange">画像の角度調整可能な範囲情報が指定されます。</param>
        public static void AdjustDirection(
            ref RotatedRect2D rotatedRect,
            ref Alignment alignment,
            AngleRange adjustRange)
        {
            adjustRange.Origin += AngleType.ToRadian(0.1);
            // A matching angle is turned by a half turn about the center. The origin moves to the
            // opposite corner and the angle gains π, so the same area is covered. Flipping the
            // alignment on both axes names the same physical anchor: the old bottom-left origin
            // becomes the new top-right.
            if (adjustRange.Contains(rotatedRect.Angle))
            {
                Vector2 widthVector, heightVector;
                rotatedRect.GetSizeVectors(out widthVector, out heightVector);
                rotatedRect.Origin += widthVector + heightVector;
                rotatedRect.Angle = AngleType.Regulate(rotatedRect.Angle + AngleType.Pi);
                alignment = AlignmentUtility.FlipHorizontal(alignment);
                alignment = AlignmentUtility.FlipVertical(alignment);
            }
        }

        private static bool TransformOrthogonallyWithFlip(
            ref RotatedRect2D rotatedRect, Matrix2D matrix, Alignment alignment)
        {
            rotatedRect = TransformOrthogonally(rotatedRect, matrix, alignment);
            // A mirrored result has negative height, and the repair keeps the covered area.
            // Returning true tells the caller that left and right have swapped, because the origin
            // moved to the other end of the width.
            if (rotatedRect.Size.Y < 0.0)
            {
                rotatedRect.Origin += rotatedRect.WidthVector;
                rotatedRect.Size.Y = -rotatedRect.Size.Y;
                rotatedRect.Angle = AngleType.Regulate(rotatedRect.Angle + AngleType.Pi);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rect2DをオルソナルでMatrix2Dにより変換します。
        /// </summary>
        /// <param name="rotatedRect">変換対象のRect情報を指定します。</param>
        /// <param name="alignment">配置方向情報を指定します。</param>
        /// <param name="matrix">変換Matrix2D情報を指定します。</param>
        /// <param name="transformMethod">変換方法を指定します。</param>
        /// <param name="adjustRange">画像の角度調整可能な範囲情報を指定します。
        /// この値が画像の変形でのみ使用されます。</param>
        public static void TransformOrthogonally(
            ref RotatedRect2D rotatedRect,
            ref Alignment alignment,
            Matrix2D matrix,
            DirectionTransformMethod transformMethod,
            AngleRange adjustRange)
        {
            // Adjust and the default both map the rectangle and swap the alignment horizontally
            // after a mirror repair. Adjust also applies the half turn for angles in adjustRange,
            // which is the only place that range is used.
            switch (transformMethod)
            {
                case DirectionTransformMethod.Adjust:
                    if (TransformOrthogonallyWithFlip(ref rotatedRect, matrix, alignment))
                    {
                        alignment = AlignmentUtility.FlipHorizontal(alignment);
                    }
                    AdjustDirection(ref rotatedRect, ref alignment, adjustRange);
                    break;

                case DirectionTransformMethod.Fix:
                    // Fix keeps the size and angle and moves only the anchor point through the
                    // matrix, then rebuilds the rectangle around it with the unchanged alignment.
                    var origin = GetAlignmentOrigin(rotatedRect, alignment);
                    origin.TransformPoint(matrix);
                    rotatedRect = GetAlignmentRect(
                        origin, rotatedRect.Size, rotatedRect.Angle, alignment);
                    break;

                default:
                    if (TransformOrthogonallyWithFlip(ref rotatedRect, matrix, alignment))
                    {
                        alignment = AlignmentUtility.FlipHorizontal(alignment);
                    }
                    break;
            }
        }
    }
}
