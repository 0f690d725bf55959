/*
 * Implements a camera whose view, projection and render projection are plain matrices set from
 * outside, which the base camera reads back through the protected getters. Each matrix setter
 * raises the change notification with a null argument, so every assignment notifies listeners,
 * including the ones made inside animation and fitting. Animation backup and restore cover only
 * the view matrix. FitToSheetRect rescales both projection matrices to fit a rectangle.
 */
namespace CyteNo.TrendX.VisualModel.Base3D {
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Math.Geometry2D;
    using System;

    /// <summary>
    /// CameraをMatrixで表現する具象実装で、setアクセサを介して任意のView・Projection・RenderProjectionMatrixを
    /// 設定できる。
    /// </summary>
    public class MatrixCamera3D : Camera3D {

        Matrix4 viewMatrix;

        Matrix4 projectionMatrix;

        Matrix4 renderProjectionMatrix;

        /// <summary>
        /// Holds the view matrix stored by the last AnimationBackup call, for AnimationRestore to
        /// put back.
        /// </summary>
        Matrix4 backupViewMatrix;

#pragma warning disable 1591

        /// <summary>
        /// Passes a fixed focal length of 1.0 to the base. The matrices are stored in the fields
        /// directly, so no change notification is raised here.
        /// </summary>
        public MatrixCamera3D(bool isPerspective, Matrix4 viewMatrix, Matrix4 projectionMatrix, Matrix4 renderProjectionMatrix, Vector2 screenSize) :
                base(isPerspective, screenSize, 1.0) {
            this.viewMatrix = viewMatrix;
            this.projectionMatrix = projectionMatrix;
            this.renderProjectionMatrix = renderProjectionMatrix;
        }

        /// <summary>
        /// Starts all three matrices at identity. Screen size and focal length come from this
        /// overload of the base constructor.
        /// </summary>
        public MatrixCamera3D(bool isPerspective) :
                base(isPerspective) {
            viewMatrix = projectionMatrix = renderProjectionMatrix = Matrix4.Identity;
        }

#pragma warning restore 1591

        /// <summary>
        /// ViewMatrixを取得・設定する。
        /// </summary>
        public Matrix4 ViewMatrix {
            get {
                return this.viewMatrix;
            }
            set {
                this.viewMatrix = value;
                this.RaiseChanged(((UpdateRenderContent)(null)));
            }
        }

        /// <summary>
        /// ProjectionMatrixを取得・設定する。
        /// </summary>
        public Matrix4 ProjectionMatrix {
            get {
                return this.projectionMatrix;
            }
            set {
                this.projectionMatrix = value;
                this.RaiseChanged(((UpdateRenderContent)(null)));
            }
        }

        /// <summary>
        /// RenderProjectionMatrixを取得・設定する。RenderProjectionMatrixは内部の計算に使われるMatrixの辻つまりの関係で
        /// ProjectionMatrixと異なることがある。
        /// </summary>
        public Matrix4 RenderProjectionMatrix {
            get {
                return this.renderProjectionMatrix;
            }
            set {
                this.renderProjectionMatrix = value;
                this.RaiseChanged(((UpdateRenderContent)(null)));
            }
        }

        /// <summary>
        /// &lt;see cref="Camera3D.Clone"/&gt;を参照
        /// </summary>
        /// <returns>&lt;see cref="Camera3D.Clone"/&gt;を参照</returns>
        public override Camera Clone() {
            // Copies the perspective flag, the three matrices and the screen size. The backed-up
            // view matrix is not carried over, and the copy gets the fixed focal length 1.0 of
            // that constructor.
            return new global::CyteNo.TrendX.VisualModel.Base3D.MatrixCamera3D(this.IsPerspective, this.ViewMatrix, this.ProjectionMatrix, this.RenderProjectionMatrix, base.ScreenSize);
        }

        /// <summary>
        /// &lt;see cref="Camera3D.GetViewMatrix"/&gt;を参照
        /// </summary>
        /// <returns>&lt;see cref="Camera3D.GetViewMatrix"/&gt;を参照</returns>
        protected override Matrix4 GetViewMatrix() {
            return this.viewMatrix;
        }

        /// <summary>
        /// &lt;see cref="Camera3D.GetProjectionMatrix"/&gt;を参照
        /// </summary>
        /// <returns>&lt;see cref="Camera3D.GetProjectionMatrix"/&gt;を参照</returns>
        protected override Matrix4 GetProjectionMatrix() {
            return this.projectionMatrix;
        }

        /// <summary>
        /// &lt;see cref="Camera3D.GetRenderProjectionMatrix"/&gt;を参照
        /// </summary>
        /// <returns>&lt;see cref="Camera3D.GetRenderProjectionMatrix"/&gt;を参照</returns>
        protected override Matrix4 GetRenderProjectionMatrix() {
            return this.renderProjectionMatrix;
        }

        /// <summary>
        /// &lt;see cref="Camera3D.AnimationBackup"/&gt;を参照
        /// </summary>
        public override void AnimationBackup() {
            this.backupViewMatrix = this.ViewMatrix;
        }

        /// <summary>
        /// &lt;see cref="Camera3D.AnimationRestore"/&gt;を参照
        /// </summary>
        public override void AnimationRestore() {
            // Assigns through the ViewMatrix setter, so restoring also raises a change
            // notification. The projection matrices are left as they are.
            this.ViewMatrix = this.backupViewMatrix;
        }

        /// <summary>
        /// &lt;see cref="Camera3D.AnimationTransform"/&gt;を参照
        /// </summary>
        /// <param name="transform">&lt;see cref="Camera3D.AnimationTransform"/&gt;を参照</param>
        public override void AnimationTransform(Matrix4 transform) {
            // Maps the zero point and the X and Z unit vectors through transform, then rebuilds
            // the view matrix from that position and those two directions with Matrix4.Look. The
            // image of the Y axis under transform is not used.
            var vector = Vector3.TransformPoint(Vector3.Zero, transform);
            var a = Vector3.TransformVector(Vector3.UnitX, transform);
            var b = Vector3.TransformVector(Vector3.UnitZ, transform);
            this.ViewMatrix = Matrix4.Look(vector, a, b);
        }

        /// <summary>
        /// &lt;see cref="Camera.SheetRect"/&gt;を参照
        /// </summary>
        public override Rect2D SheetRect {
            get {
                // The sheet rectangle is the screen size centered on the 2D origin and does not
                // depend on the matrices.
                return Rect2D.FromCenterSize(global::CyteNo.TrendX.Math.Geometry.Vector2.Zero, base.ScreenSize);
            }
        }

        /// <summary>
        /// &lt;see cref="Camera3D.FitToSheetRect"/&gt;を参照
        /// </summary>
        /// <param name="rect">&lt;see cref="Camera3D.FitToSheetRect"/&gt;を参照</param>
        protected override void FitToSheetRect(Rect2D rect) {
            // Compares aspect ratios by cross-multiplying instead of dividing. If the screen is at
            // least as wide for its height as rect, width decides the factor; otherwise height
            // does. For an 800x600 screen and a 400x600 rect, 800*600 >= 600*400, so f = 400/800 =
            // 0.5.
            double f;
            if (((base.ScreenSize.X * rect.Size.Y) >= (base.ScreenSize.Y * rect.Size.X))) {
                f = (rect.Size.X / base.ScreenSize.X);
            }
            else {
                f = (rect.Size.Y / base.ScreenSize.Y);
            }
            var d = this.ProjectionMatrix;
            var c = this.RenderProjectionMatrix;
            // Scales X and Y by f and leaves Z at 1. Both matrices get the same factor so they
            // stay consistent, and each property assignment below raises its own change
            // notification.
            var b = Matrix4.Scaling(f, f, 1.0);
            d = (d * b);
            c = (c * b);
            this.ProjectionMatrix = d;
            this.RenderProjectionMatrix = c;
        }
    }
}
