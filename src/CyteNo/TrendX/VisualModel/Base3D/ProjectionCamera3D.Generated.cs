/*
 * Implements a camera placed by a world-space origin and turned by yaw and pitch angles, leaving
 * the matrices to subclasses. Each setter raises a change notification, and Pitch clamps its value
 * to plus or minus 90 degrees. Animation support saves and restores all three values, and
 * AnimationTransform derives them from a matrix. FitToSheetRect fits by changing ScreenSize, not
 * any angle or position.
 */
namespace CyteNo.TrendX.VisualModel.Base3D {
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Math.Geometry2D;

    /// <summary>
    /// 視点座標とYaw・Pitchでviewを記述する
    /// Cameraの抽象実装です。カメラの移動はOrigin、
    /// 回転はYaw・Pitchで行う
    /// </summary>
    public abstract class ProjectionCamera3D : Camera3D {

        Vector3 origin;

        double yaw;

        double pitch;

        /// <summary>
        /// The backup fields are written only by AnimationBackup and read only by AnimationRestore,
        /// so a restore brings back the values of the most recent backup.
        /// </summary>
        Vector3 backupOrigin;

        double backupYaw;

        double backupPitch;

#pragma warning disable 1591

        /// <summary>
        /// Stores the angles in the fields directly, so a pitch outside plus or minus 90 degrees
        /// passed here is not clamped and no notification is raised.
        /// </summary>
        protected ProjectionCamera3D(bool isPerspective, Vector3 origin, double yaw, double pitch, Vector2 screenSize, double focalLength) :
                base(isPerspective, screenSize, focalLength) {
            this.origin = origin;
            this.yaw = yaw;
            this.pitch = pitch;
        }

        /// <summary>
        /// Default pose is origin at the unit Z point, yaw 0, and pitch -90 degrees converted to
        /// radians. These are assigned to the fields directly, so no notification is raised.
        /// </summary>
        protected ProjectionCamera3D(bool isPerspective) :
                base(isPerspective) {
            origin = Vector3.UnitZ;
            this.yaw = 0.0;
            this.pitch = AngleType.ToRadian(-90.0);
        }

#pragma warning restore 1591

        /// <summary>
        /// カメラの視点座標を取得・設定する。ワールド座標系で表される。
        /// </summary>
        public Vector3 Origin {
            get {
                return (this.origin);
            }
            set {
                this.origin = value;
                this.RaiseChanged(((UpdateRenderContent)(null)));
            }
        }

        /// <summary>
        /// カメラの視線ベクトルのx-y平面への射影が成す、x軸との角度（ラジアン）を取得・設定する
        /// </summary>
        public double Yaw {
            get {
                return this.yaw;
            }
            set {
                this.yaw = value;
                this.RaiseChanged(((UpdateRenderContent)(null)));
            }
        }

        /// <summary>
        /// カメラの視線ベクトルのx-y平面への射影と、視線ベクトルが成す角度（ラジアン）を取得・設定。
        /// 上下は180°反転せず、±90°で制限される
        /// </summary>
        public double Pitch {
            get {
                return (this.pitch);
            }
            set {
                {
                    // Clamps to the range from -π/2 to π/2. Setting 2.0 stores about 1.5708, and
                    // values inside the range pass unchanged. The notification below is raised
                    // even when the value was clamped.
                    var c = (CyteNo.TrendX.Math.Geometry.AngleType.Pi / 2);
                    if ((value < -c)) {
                        this.pitch = -c;
                    }
                    else {
                        if ((value > c)) {
                            this.pitch = c;
                        }
                        else {
                            this.pitch = value;
                        }
                    }
                }
                this.RaiseChanged(((UpdateRenderContent)(null)));
            }
        }

        /// <summary>
        /// カメラの表示デバイスの中心点が写っている、カメラから焦点距離だけ離れた
        /// ワールド座標系での位置を取得する。（読み取り専用）
        /// </summary>
        public Vector3 Focus {
            get {
                // Steps FocalLength units away from Origin, opposite to EyeVector, so the result
                // follows whatever the base class reports for those two values.
                return (this.Origin - (this.EyeVector * this.FocalLength));
            }
        }

        /// <summary>
        /// &lt;see cref="Camera3D.AnimationBackup"/&gt;を参照
        /// </summary>
        public override void AnimationBackup() {
            this.backupOrigin = this.Origin;
            this.backupYaw = this.Yaw;
            this.backupPitch = this.Pitch;
        }

        /// <summary>
        /// &lt;see cref="Camera3D.AnimationRestore"/&gt;を参照
        /// </summary>
        public override void AnimationRestore() {
            // Assigns through the setters, so a restore raises three change notifications, one per
            // property, in the order origin, yaw, pitch.
            this.Origin = this.backupOrigin;
            this.Yaw = this.backupYaw;
            this.Pitch = this.backupPitch;
        }

        /// <summary>
        /// &lt;see cref="Camera3D.AnimationTransform"/&gt;を参照
        /// </summary>
        /// <param name="transform">&lt;see cref="Camera3D.AnimationTransform"/&gt;を参照</param>
        public override void AnimationTransform(Matrix4 transform) {
            // The transformed zero point becomes the camera position, and the transformed X axis
            // gives the direction. Its spherical angles become yaw and pitch, while the first
            // output is discarded. Pitch still passes through the clamping setter.
            var vector = Vector3.TransformPoint(Vector3.Zero, transform);
            var a = Vector3.TransformVector(Vector3.UnitX, transform);
            double num;
            double num2;
            double num3;
            a.GetSphericalPolarVector(out num, out num2, out num3);
            this.Origin = vector;
            this.Yaw = num2;
            this.Pitch = num3;
        }

        /// <summary>
        /// &lt;see cref="Camera3D.OutputDebugDocument"/&gt;を参照
        /// </summary>
        /// <param name="documentator">&lt;see cref="Camera3D.OutputDebugDocument"/&gt;を参照</param>
        protected override void OutputDebugDocument(DebuggeeDocumentator documentator) {
            // Appends the origin, then the raw yaw and pitch in radians, after the base class's
            // paragraphs.
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph(DepthBoundsChangedEventArgs.b("", 0), this.Origin);
            documentator.AddParagraph(DepthBoundsChangedEventArgs.b("", 0), this.Yaw, this.Pitch);
        }

        /// <summary>
        /// &lt;see cref="Camera.SheetRect"/&gt;を参照
        /// </summary>
        public override Rect2D SheetRect {
            get {
                return Rect2D.FromCenterSize(Vector2.Zero, base.ScreenSize);
            }
        }

        /// <summary>
        /// &lt;see cref="Camera3D.FitToSheetRect"/&gt;を参照
        /// </summary>
        /// <param name="rect">&lt;see cref="Camera3D.FitToSheetRect"/&gt;を参照</param>
        protected override void FitToSheetRect(Rect2D rect) {
            // Both branches leave ScreenSize equal to rect's size, up to rounding in the
            // multiply-then-divide. For an 800x600 screen and a 1600x600 rect, 800*600 < 600*1600,
            // so Y = 600 and X = 600*1600/600 = 1600.
            var a = base.ScreenSize;
            if ((((a.X * rect.Size.Y)) < (a.Y * rect.Size.X))) {
                a.Y = rect.Size.Y;
                a.X = ((a.Y * rect.Size.X) / rect.Size.Y);
            }
            else {
                a.X = rect.Size.X;
                a.Y = ((a.X * rect.Size.Y) / rect.Size.X);
            }
            base.ScreenSize = a;
        }
    }
}
