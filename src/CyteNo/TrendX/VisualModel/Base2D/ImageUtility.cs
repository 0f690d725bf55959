/*
 * Fits an image of a given aspect inside a rotated alignment rectangle, and carries rotated
 * rectangles through a matrix, turning a mirrored result back to positive height.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    /// <summary>
    /// 画像描写ユーティリティーを表します。
    /// </summary>
    public static class ImageUtility
    {
        /// <summary>
        /// 表示される画像のアスペクトを保持して画像の矩形を取得します。
        /// </summary>
        /// <param name="alignmentRect">描写される矩形を指定します。</param>
        /// <param name="imageAspect">表示される画像のアスペクトを指定します。</param>
        /// <returns>変換した画像の矩形が返されます。</returns>
        public static RotatedRect2D GetImageRect(
            RotatedRect2D alignmentRect, Vector2 imageAspect)
        {
            var size = alignmentRect.Size;
            // The aspect test is cross-multiplied, so it needs no division. With size (200,100)
            // and aspect (1,1), 100 < 200, so the width shrinks to 100; with size (100,200), the
            // height shrinks to 100. Center and angle are kept, so the fitted image stays
            // centered.
            if (imageAspect.X * size.Y < imageAspect.Y * size.X)
            {
                size.X = size.Y * imageAspect.X / imageAspect.Y;
            }
            else
            {
                size.Y = size.X * imageAspect.Y / imageAspect.X;
            }
            return RotatedRect2D.FromCenterSizeAngle(
                alignmentRect.Center, size, alignmentRect.Angle);
        }

        /// <summary>
        /// Rect2DをオルソナルでMatrix2Dにより変換します。
        /// </summary>
        /// <param name="rotatedRect">変換対象のRect情報を指定します。</param>
        /// <param name="matrix">変換Matrix2D情報を指定します。</param>
        /// <returns>変換後のRect2D情報が返されます。</returns>
        public static RotatedRect2D Transform(
            RotatedRect2D rotatedRect, Matrix2D matrix)
        {
            rotatedRect = RectUtility.TransformOrthogonallyCore(rotatedRect, matrix, 1);
            // A negative height means the matrix mirrored the rectangle. Moving the origin along
            // the width and adding a half turn gives the same area with positive height.
            if (rotatedRect.Size.Y < 0.0)
            {
                rotatedRect.Origin += rotatedRect.WidthVector;
                rotatedRect.Size.Y = -rotatedRect.Size.Y;
                rotatedRect.Angle = AngleType.Regulate(rotatedRect.Angle + AngleType.Pi);
            }
            return rotatedRect;
        }
    }
}
