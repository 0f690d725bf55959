/*
 * An orthographic 3D camera: input operations change its Origin, Yaw, Pitch and ScreenSize, and
 * projection matrices are built from those values and the scene's depth range. OperateCore routes
 * each CameraOperation by OperationParameter.Mode to one of two handlers, which call pan, rotate,
 * zoom, fit and shift helpers. Each helper moves the camera through MoveScreenCenter or a direct
 * property change, then calls ConformToEffectiveArea. That call clamps the visible rectangle into
 * the model's effective area, so each finished operation leaves the view inside it.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using System.Windows;
using System;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    public class OrthogonalCamera3D : ProjectionCamera3D
    {
        #region コンストラクタ

        public OrthogonalCamera3D(Vector3 origin, double yaw, double pitch, Vector2 screenSize)
            : base(false, origin, yaw, pitch, screenSize, 1d)
        {
        }

        public OrthogonalCamera3D()
            : base(false)
        {
        }

        #endregion

        public override Camera Clone()
        {
            // The copy is built from only these four values, so any other state held by the
            // original is not passed to the constructor.
            return new OrthogonalCamera3D(Origin, Yaw, Pitch, ScreenSize);
        }

        /// <summary>
        /// 表示範囲を有効領域に収める．
        /// </summary>
        public override void ConformToEffectiveArea()
        {
            // Works in view space: the effective area is projected with WorldToViewMatrix, and the
            // visible rectangle is centred on the view origin with the current ScreenSize.
            var bounds = (Rect2D)View.Model.EffectiveArea.GetTransformedBounds(WorldToViewMatrix);
            var zoomRange = View.Model.EffectiveAreaZoomRange;
            var screen = new Rect2D(-ScreenSize / 2, ScreenSize);
            // The visible size may shrink to the area size divided by the zoom range and grow to
            // the full area size. With an area 100 wide and a zoom range of 10, the width is kept
            // between 10 and 100.
            var minSize = bounds.Size / zoomRange;
            var maxSize = bounds.Size;

            if (screen.Size.X < minSize.X)
            {
                // Moving the origin by half the size change keeps the centre fixed. With origin
                // -60 and width 120 against a maximum of 100, the origin becomes -50 and the
                // centre stays at 0.
                screen.Origin.X += (screen.Size.X - minSize.X) / 2;
                screen.Size.X = minSize.X;
            }
            else if (screen.Size.X > maxSize.X)
            {
                screen.Origin.X += (screen.Size.X - maxSize.X) / 2;
                screen.Size.X = maxSize.X;
            }

            if (screen.Size.Y < minSize.Y)
            {
                screen.Origin.Y += (screen.Size.Y - minSize.Y) / 2;
                screen.Size.Y = minSize.Y;
            }
            else if (screen.Size.Y > maxSize.Y)
            {
                screen.Origin.Y += (screen.Size.Y - maxSize.Y) / 2;
                screen.Size.Y = maxSize.Y;
            }

            // Once the size is fixed, the rectangle is slid so that its left edge is not before
            // bounds.Left and its right edge not past bounds.Right. The first branch wins if the
            // rectangle is wider than the area.
            if (screen.Origin.X < bounds.Left)
            {
                screen.Origin.X = bounds.Left;
            }
            else if (screen.Origin.X > bounds.Right - screen.Size.X)
            {
                screen.Origin.X = bounds.Right - screen.Size.X;
            }

            // The Y clamp uses Bottom as the lower limit and Top as the upper one, so view Y rises
            // from Bottom to Top.
            if (screen.Origin.Y < bounds.Bottom)
            {
                screen.Origin.Y = bounds.Bottom;
            }
            else if (screen.Origin.Y > bounds.Top - screen.Size.Y)
            {
                screen.Origin.Y = bounds.Top - screen.Size.Y;
            }

            // The clamped rectangle's centre, taken back through ViewToWorldMatrix, becomes the
            // new Origin, so the camera moves within its own view plane.
            var newOrigin = (Vector3)screen.Center;

            newOrigin.TransformPoint(ViewToWorldMatrix);
            Origin = newOrigin;
            ScreenSize = screen.Size;
        }

        /// <summary>
        /// ビュー行列を取得する．
        /// </summary>
        /// <returns>ビュー行列</returns>
        protected override Matrix4 GetViewMatrix()
        {
            return Matrix4.Look(Origin, Yaw, Pitch);
        }

        #region 射影行列関連

        /// <summary>
        /// 射影行列を取得する．
        /// </summary>
        /// <returns>射影行列</returns>
        protected override Matrix4 GetProjectionMatrix()
        {
            return CalcProjection(false);
        }

        /// <summary>
        /// 表示用の射影行列を取得する．
        /// </summary>
        /// <returns>表示用射影行列</returns>
        protected override Matrix4 GetRenderProjectionMatrix()
        {
            return CalcProjection(true);
        }
        
        /// <summary>
        /// requireMarginArea only pulls the far value in by one more margin. The render matrix
        /// therefore covers a slightly thinner depth slab than the plain projection matrix.
        /// </summary>
        private Matrix4 CalcProjection(bool requireMarginArea)
        {
            var depthBounds = View.GetDepthBounds(WorldToViewMatrix);

            // With depth bounds Bottom -50 and Top -10, near is 50 and far is 10. The margin is 1%
            // of the depth size, 0.4, so near becomes 50.4, far 9.6, and 9.2 for rendering.
            var near = -depthBounds.Bottom;
            var far = -depthBounds.Top;

            // If the depth range is empty or inverted, near is forced 10 above far so the
            // projection still has a non-zero depth.
            if (near <= far)
            {
                near = far + 10;
            }

            var margin = depthBounds.Size.Z * 0.01;

            near += margin;
            far -= margin;

            if (requireMarginArea)
            {
                far -= margin;
            }

            // far is passed before near, in the order OrthogonalProjection takes its parameters.
            return Matrix4.OrthogonalProjection(ScreenSize, far, near);
        }
        #endregion

        #region カメラ移動

        /// <summary>
        /// relDelta is a fraction of the viewport size. With a viewport 200 wide and relDelta.X
        /// 0.1, the origin moves 20 units along the view's X axis, turned into a world direction by
        /// ViewToWorldMatrix.
        /// </summary>
        private void MoveScreenCenter(Vector2 relDelta)
        {
            var deviceSize = View.ViewportSize;
            var x = Vector3.UnitX * deviceSize.X * relDelta.X;
            var y = Vector3.UnitY * deviceSize.Y * relDelta.Y;

            x.TransformVector(ViewToWorldMatrix);
            y.TransformVector(ViewToWorldMatrix);
            
            Origin += x + y;
        }
        #endregion

        #region 回転

        private void Rotate(double deltaYaw, double deltaPitch)
        {
            // The reference point is the pivot, and the right vector is captured before Yaw and
            // Pitch change, so the pitch turn uses the axis of the old orientation.
            var origin = OperationParameter.ReferencePoint;
            var o = Origin;
            var right = RightVector;
            var capturedYaw = Yaw;
            var capturedPitch = Pitch;

            Yaw += deltaYaw;
            Pitch += deltaPitch;

            // The deltas are recomputed from the properties after assignment, so the origin orbits
            // by exactly the angle Yaw and Pitch actually changed.
            deltaYaw = Yaw - capturedYaw;
            deltaPitch = Pitch - capturedPitch;

            o.RotateAt(right, deltaPitch, origin);
            o.RotateZAt(deltaYaw, origin);

            Origin = o;
        }
        #endregion

        #region ズーム

        private double GetZoomMultiplier(CameraOperation operation, double ratio)
        {
            // ZoomIn adds one step toward enlarging and ZoomOut one step toward shrinking. If both
            // flags are set they cancel out.
            if (operation.HasFlag(CameraOperation.ZoomIn))
            {
                ratio--;
            }

            if (operation.HasFlag(CameraOperation.ZoomOut))
            {
                ratio++;
            }

            //倍率の取得
            var factor = OperationParameter.GetZoomRatio(operation);
            var result = 1d;

            // Negative steps enlarge by factor raised to the step count, positive steps shrink by
            // it, and zero leaves 1. With factor 1.25 and ratio -2 the result is 1.5625, and
            // ScreenSize is divided by it.
            if (ratio < 0)
            {
                result *= System.Math.Pow(factor, -ratio);
            }
            else if (ratio > 0)
            {
                result /= System.Math.Pow(factor, ratio);
            }

            return result;
        }
        #endregion

        #region オペレーション

        private void MoveCenter(CameraOperation operation)
        {
            var screenSize = View.ViewportSize;
            // Scaling by the shorter side makes one step the same absolute distance on both axes.
            // With a 400×200 viewport and ratio 0.1, rel is (0.05, 0.1), and both give 20 units in
            // MoveScreenCenter.
            var min = System.Math.Min(screenSize.X, screenSize.Y);
            var ratio = OperationParameter.GetShiftRatio(operation);
            var rel = new Vector2(min / screenSize.X * ratio, min / screenSize.Y * ratio);
            var relDelta = Vector2.Zero;

            if (operation.HasFlag(CameraOperation.Up))
            {
                relDelta.Y -= rel.Y;
            }

            if (operation.HasFlag(CameraOperation.Down))
            {
                relDelta.Y += rel.Y;
            }

            if (operation.HasFlag(CameraOperation.Left))
            {
                relDelta.X -= rel.X;
            }

            if (operation.HasFlag(CameraOperation.Right))
            {
                relDelta.X += rel.X;
            }

            MoveScreenCenter(relDelta);

            ConformToEffectiveArea();
        }

        private void Rotate(CameraOperation operation)
        {
            var angle = OperationParameter.RotationAngle;
            // Opposite flags cancel: Up with Down leaves pitch at 0, and Right with Left leaves
            // yaw at 0.
            double yaw = 0, pitch = 0;

            if (operation.HasFlag(CameraOperation.Up))
            {
                pitch += angle;
            }

            if (operation.HasFlag(CameraOperation.Down))
            {
                pitch -= angle;
            }

            if (operation.HasFlag(CameraOperation.Right))
            {
                yaw += angle;
            }

            if (operation.HasFlag(CameraOperation.Left))
            {
                yaw -= angle;
            }

            Rotate(yaw, pitch);

            ConformToEffectiveArea();
        }

        private void Zoom(CameraOperation operation, double ratio = 0)
        {
            var projRatio = GetZoomMultiplier(operation, ratio);

            // A multiplier above 1 makes the visible area smaller, which shows the scene larger,
            // and the screen centre stays where it was.
            ScreenSize /= projRatio;

            ConformToEffectiveArea();
        }

        private void Zoom(CameraOperation operation, Vector2 point, double ratio)
        {
            var projRatio = GetZoomMultiplier(operation, ratio);
            var deviceSize = View.DeviceSize; 
            var center = deviceSize / 2;

            if (Camera.WheelOperationType == CameraWheelOperationType.Deviate)
            {
                // In Deviate mode the cursor's offset from centre is first scaled. It shrinks by 1
                // - projRatio when zooming out and doubles when zooming in, which changes how far
                // the view drifts toward the cursor.
                point = center + (point - center) * (projRatio < 1 ? 1 - projRatio : 2);
            }

            // This keeps the point under the cursor fixed. With centre (200,100), point (300,100)
            // and projRatio 2, point becomes 250 and relDelta is (-50,0). After scaling by the
            // 400-wide device this gives 0.125 of the viewport width.
            point += (center - point) / projRatio;

            var relDelta = center - point;

            // X and Y are flipped in opposite directions, so device coordinates and view
            // coordinates run opposite ways on one axis.
            relDelta = new Vector2(-relDelta.X / deviceSize.X, relDelta.Y / deviceSize.Y);

            MoveScreenCenter(relDelta);

            ScreenSize /= projRatio;

            ConformToEffectiveArea();
        }

        private void Zoom(CameraOperation operation, Vector2 point, Vector2 size)
        {
            // A zero-size rectangle, such as a click without a drag, falls back to a single
            // zoom-out step.
            if (size.X == 0 && size.Y == 0)
            {
                Zoom(CameraOperation.ZoomOut);
                return;
            }

            var deviceSize = View.DeviceSize;
            var center = deviceSize / 2;
            // The rectangle's centre becomes the new screen centre. This still works when the
            // rectangle was dragged up or left and its size is negative.
            var relDelta = (point + (size / 2)) - center;

            relDelta.X = relDelta.X / deviceSize.X;
            relDelta.Y = relDelta.Y / -deviceSize.Y;

            MoveScreenCenter(relDelta);

            var scale = View.ViewportSize;

            // The new ScreenSize is the viewport size scaled by the rectangle's share of the
            // device. Abs keeps the size positive for a reverse drag.
            scale.X *= System.Math.Abs(size.X) / deviceSize.X;
            scale.Y *= System.Math.Abs(size.Y) / deviceSize.Y;

            ScreenSize = scale;

            ConformToEffectiveArea();
        }

        private void Shift(CameraOperation operation, Vector2 point, Vector2 direction, double ratio)
        {
            // A ratio of 0 means a pure drag: the view moves against the drag vector so the
            // content follows the pointer.
            if (ratio == 0)
            {
                var deviceSize = View.DeviceSize;

                direction = new Vector2(direction.X / deviceSize.X, -direction.Y / deviceSize.Y);

                MoveScreenCenter(-direction);
            }
            else
            {
                var deviceSize = View.DeviceSize;
                var center = deviceSize / 2;
                // Otherwise ratio divides ScreenSize directly, not through GetZoomMultiplier. The
                // view zooms about point first and then pans by the drag.
                var delta = point - center - (point - center) / ratio;

                delta = new Vector2(delta.X / deviceSize.X, -delta.Y / deviceSize.Y);
                direction = new Vector2(direction.X / deviceSize.X, -direction.Y / deviceSize.Y);

                MoveScreenCenter(delta);

                ScreenSize /= ratio;

                MoveScreenCenter(-direction);
            }

            ConformToEffectiveArea();
        }

        private void ZoomFit(CameraOperation operation)
        {
            Rect3D bounds;
            Vector3 center;

            if (operation.HasFlag(CameraOperation.ZoomFit))
            {
                bounds = GetHomeAreaBounds(WorldToViewMatrix);
                // The margin is one twentieth of the smaller side. Bounds of 200×100 grow by 5 on
                // each side.
                var margin = System.Math.Min(bounds.Size.X, bounds.Size.Y) / 20;

                //境界線そのままだと物体が切れるからちょっと広げとく．
                bounds.Inflate(margin);

                center = GetHomeAreaCenter();
            }
            else if (operation.HasFlag(CameraOperation.UseRect))
            {
                bounds = View.Model.EffectiveArea.GetTransformedBounds(WorldToViewMatrix);
                center = View.Model.EffectiveArea.Center;
            }
            else
            {
                return;
            }

            // X and Y are the bounds' centre, and Z is the face at Origin.Z + Size.Z, so the whole
            // box lies on one side of the new camera position.
            var newOrigin = new Vector3(
                 bounds.Origin.X + bounds.Size.X / 2,
                 bounds.Origin.Y + bounds.Size.Y / 2,
                 bounds.Origin.Z + bounds.Size.Z);

            newOrigin.TransformPoint(ViewToWorldMatrix);
            Origin = newOrigin;
            ScreenSize = (Vector2)bounds.Size;

            // The fitted area's centre becomes the pivot for later rotations through Rotate.
            OperationParameter.ReferencePoint = center;

            ConformToEffectiveArea();
        }

        private void PanWithinDyadic(CameraOperation operation, Vector2 relDelta)
        {
            var deviceSize = View.DeviceSize;

            // A drag across the full device width changes yaw by AngleType.Pi, and a drag across
            // the full height changes pitch by the same amount.
            var yaw = -relDelta.X / deviceSize.X * AngleType.Pi;
            var pitch = -relDelta.Y / deviceSize.Y * AngleType.Pi;

            Rotate(yaw, pitch);

            ConformToEffectiveArea();
        }

        /// <summary>
        /// Camera origin was moved so that the point becomes the screen center.
        /// </summary>
        private void Pan(CameraOperation operation, Vector2 point)
        {
            var deviceSize = View.DeviceSize;
            var viewPointFromCenter = deviceSize / 2 - point;
            // With a 400×200 device and point (300,100), viewPointFromCenter is (-100,0) and
            // relDelta is (0.25,0). This shifts the view a quarter of the viewport toward the
            // clicked side.
            var relDelta = new Vector2(-viewPointFromCenter.X / deviceSize.X, viewPointFromCenter.Y / deviceSize.Y);
    
            MoveScreenCenter(relDelta);
            ConformToEffectiveArea();
        }
        #endregion

        #region 入力
        
        private bool OperateWithMouse(CameraOperation operation, Point point, Vector vector, double ratio)
        {
            var result = false;

            // Each flag group is tested on its own, so one call can run several operations in this
            // order. Each operation clamps to the effective area when it finishes.
            if (operation.HasFlag(CameraOperation.Left) || operation.HasFlag(CameraOperation.Right) ||
                operation.HasFlag(CameraOperation.Up) || operation.HasFlag(CameraOperation.Down))
            {
                MoveCenter(operation);
                result = true;
            }

            if (operation.HasFlag(CameraOperation.ZoomOut) || operation.HasFlag(CameraOperation.ZoomIn))
            {
                Zoom(operation);
                result = true;
            }

            if (operation.HasFlag(CameraOperation.ZoomFit) || operation.HasFlag(CameraOperation.UseRect))
            {
                ZoomFit(operation);
                result = true;
            }

            if (operation.HasFlag(CameraOperation.MiddleMouse))
            {
                // Wheel handling depends on Camera.WheelOperationType. Center zooms about the
                // screen centre, while Cursor and Deviate zoom about the pointer. Any other type
                // changes nothing but still reports the operation as handled.
                switch (Camera.WheelOperationType)
                {
                    case CameraWheelOperationType.Center:
                        Zoom(operation, ratio);
                        break;

                    case CameraWheelOperationType.Cursor:
                    case CameraWheelOperationType.Deviate:
                        Zoom(operation, (Vector2)point, ratio);
                        break;
                }

                result = true;
            }

            if (operation.HasFlag(CameraOperation.Pan))
            {
                Pan(operation, (Vector2)point);
                result = true;
            }

            if (operation.HasFlag(CameraOperation.Manipulation))
            {
                Shift(operation, (Vector2)point, (Vector2)vector, ratio);
                result = true;
            }

            if (operation.HasFlag(CameraOperation.ZoomRect))
            {
                Zoom(operation, (Vector2)point, (Vector2)vector);
                result = true;
            }

            return result;
        }

        private bool OperateWithMouse2(CameraOperation operation, Point point, Vector vector, double ratio, out bool isOrbiting)
        {
            var result = false;
            isOrbiting = false;

            if (operation.HasFlag(CameraOperation.Left) || operation.HasFlag(CameraOperation.Right) ||
                operation.HasFlag(CameraOperation.Up) || operation.HasFlag(CameraOperation.Down))
            {
                // In Observation mode, arrow flags rotate the camera, or pan it when ControlKey is
                // set. In Screen mode they always pan.
                if (operation.HasFlag(CameraOperation.ControlKey))
                {
                    MoveCenter(operation);
                }
                else
                {
                    Rotate(operation);
                }

                result = true;
            }

            if (operation.HasFlag(CameraOperation.ZoomOut) || operation.HasFlag(CameraOperation.ZoomIn))
            {
                Zoom(operation);
                result = true;
            }

            if (operation.HasFlag(CameraOperation.ZoomFit) || operation.HasFlag(CameraOperation.UseRect))
            {
                ZoomFit(operation);
                result = true;
            }

            if (operation.HasFlag(CameraOperation.MiddleMouse))
            {
                switch (Camera.WheelOperationType)
                {
                    case CameraWheelOperationType.Center:
                        Zoom(operation, ratio);
                        break;

                    case CameraWheelOperationType.Cursor:
                    case CameraWheelOperationType.Deviate:
                        Zoom(operation, (Vector2)point, ratio);
                        break;
                }

                result = true;
            }

            // Only Orbit sets isOrbiting, so it reports whether this call rotated through
            // PanWithinDyadic.
            if (operation.HasFlag(CameraOperation.Orbit))
            {
                PanWithinDyadic(operation, (Vector2)vector);
                isOrbiting = true;
                result = true;
            }

            if (operation.HasFlag(CameraOperation.Manipulation))
            {
                Shift(operation, (Vector2)point, (Vector2)vector, ratio);
                result = true;
            }

            if (operation.HasFlag(CameraOperation.Pan))
            {
                Pan(operation, (Vector2)point);
                result = true;
            }

            if (operation.HasFlag(CameraOperation.ZoomRect))
            {
                Zoom(operation, (Vector2)point, (Vector2)vector);
                result = true;
            }

            return result;
        }

        protected override bool OperateCore(
            CameraOperation operation, Point point, Vector vector, double ratio)
        {
            bool result = false, isOrbiting = false;

            // A mode other than Screen or Observation handles nothing and returns false.
            switch (OperationParameter.Mode)
            {
                case CameraOperationMode3D.Screen:
                    result = OperateWithMouse(operation, point, vector, ratio);
                    break;

                case CameraOperationMode3D.Observation:
                    result = OperateWithMouse2(operation, point, vector, ratio, out isOrbiting);
                    break;
            }

            // IsOrbiting is rewritten on every call, so it is true only right after an Orbit in
            // Observation mode.
            IsOrbiting = isOrbiting;

            return result;
        }
        #endregion
    }
}
