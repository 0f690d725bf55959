/*
 * Holds the per-fragment 3D viewport state that drawing code reads: device pixel size, the device,
 * render, view, inverse-view and projection matrices, a perspective flag, a 2D screen-to-device
 * matrix, a light vector and a clip area. All of it is public read-only, and only subclasses write
 * it, through one of two SetViewport overloads. The full overload sets every value and rounds the
 * device size up to whole pixels. The short overload replaces only the matrices and the
 * perspective flag, so pixel size, light and clip area keep whatever the last full call stored.
 */
using System;

using CyteNo.TrendX.Collections.Tree;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Data.UndoManager;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    public abstract class ElementDrawFragmentContext3D : ElementDrawFragmentContext
    {
        private int _DevicePixelWidth;
        public int DevicePixelWidth
        {
            get { return this._DevicePixelWidth; }
            private set { this._DevicePixelWidth = value; }
        }

        private int _DevicePixelHeight;
        public int DevicePixelHeight
        {
            get { return this._DevicePixelHeight; }
            private set { this._DevicePixelHeight = value; }
        }

        private Matrix4 _DeviceMatrix;
        public Matrix4 DeviceMatrix
        {
            get { return this._DeviceMatrix; }
            private set { this._DeviceMatrix = value; }
        }

        private Matrix4 _RenderMatrix;
        public Matrix4 RenderMatrix
        {
            get { return this._RenderMatrix; }
            private set { this._RenderMatrix = value; }
        }

        private Matrix4 _ViewMatrix;
        public Matrix4 ViewMatrix
        {
            get { return this._ViewMatrix; }
            private set { this._ViewMatrix = value; }
        }
        /// <summary>
        /// Stored exactly as passed; nothing here checks that it really is the inverse of
        /// ViewMatrix, so callers must keep the two consistent.
        /// </summary>
        private Matrix4 _InverseViewMatrix;
        public Matrix4 InverseViewMatrix
        {
            get { return this._InverseViewMatrix; }
            private set { this._InverseViewMatrix = value; }
        }

        private Matrix4 _ProjectionMatrix;
        public Matrix4 ProjectionMatrix
        {
            get { return this._ProjectionMatrix; }
            private set { this._ProjectionMatrix = value; }
        }

        /// <summary>
        /// Kept apart from ProjectionMatrix and set by the caller, so it is not derived from the
        /// matrix contents.
        /// </summary>
        private bool _IsPerspective;
        public bool IsPerspective
        {
            get { return this._IsPerspective; }
            private set { this._IsPerspective = value; }
        }

        private Matrix2D _ScreenToDeviceMatrix;
        public Matrix2D ScreenToDeviceMatrix
        {
            get { return this._ScreenToDeviceMatrix; }
            private set { this._ScreenToDeviceMatrix = value; }
        }

        private Vector3 _LightVector;
        public Vector3 LightVector
        {
            get { return this._LightVector; }
            private set { this._LightVector = value; }
        }

        private ClipArea _ClipAreas;
        public ClipArea ClipArea
        {
            get { return this._ClipAreas; }
            private set { this._ClipAreas = value; }
        }

        /// <summary>
        /// Sets every viewport value at once, and is the only place that sets pixel size, light
        /// vector and clip area.
        /// </summary>
        protected void SetViewport(Vector2 deviceSize,
            Matrix4 deviceMatrix, Matrix4 renderMatrix, Matrix4 viewMatrix, Matrix4 inverseViewMatrix, Matrix4 projectionMatrix, bool isPerspective,
            Matrix2D screenToDeviceMatrix, Vector3 lightVector, ClipArea clipArea)
        {
            // Ceiling makes a partial pixel count as a whole one before the int cast: a device
            // size of 640.2 by 479.5 gives 641 by 480 pixels.
            this.DevicePixelWidth = (int)System.Math.Ceiling(deviceSize.X);
            this.DevicePixelHeight = (int)System.Math.Ceiling(deviceSize.Y);
            this.DeviceMatrix = deviceMatrix;
            this.RenderMatrix = renderMatrix;
            this.ViewMatrix = viewMatrix;
            this.InverseViewMatrix = inverseViewMatrix;
            this.ProjectionMatrix = projectionMatrix;
            this.IsPerspective = isPerspective;
            this.ScreenToDeviceMatrix = screenToDeviceMatrix;
            this.LightVector = lightVector;
            this.ClipArea = clipArea;
        }

        /// <summary>
        /// Swaps only the transforms and perspective flag; DevicePixelWidth, DevicePixelHeight,
        /// LightVector and ClipArea keep the values of the last full SetViewport call, or their
        /// defaults if there was none.
        /// </summary>
        protected void SetViewport(
            Matrix4 deviceMatrix, Matrix4 renderMatrix, Matrix4 viewMatrix, Matrix4 inverseViewMatrix, Matrix4 projectionMatrix, bool isPerspective,
            Matrix2D screenToDeviceMatrix)
        {
            this.DeviceMatrix = deviceMatrix;
            this.RenderMatrix = renderMatrix;
            this.ViewMatrix = viewMatrix;
            this.InverseViewMatrix = inverseViewMatrix;
            this.ProjectionMatrix = projectionMatrix;
            this.IsPerspective = isPerspective;
            this.ScreenToDeviceMatrix = screenToDeviceMatrix;
        }
    }
}
