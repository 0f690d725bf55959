/*
 * Holds the tuning values for interactive camera operations (mode, shift ratios, zoom ratio, move
 * step, rotation angle and a reference point) and turns a set of operation flags into the ratio to
 * apply. The setters reject zero and negative values, and reject a zoom ratio at or below 1.
 * GetShiftRatio and GetZoomRatio check the mode first. Only in Screen mode do the Shift and
 * Control flags change the base value.
 */
namespace CyteNo.TrendX.VisualModel.Base3D {
    using CyteNo.TrendX.Math.Geometry;
    using System;

    public sealed class CameraOperationParameter3D {
        CameraOperationMode3D mode;

        Vector3 referencePoint;

        public CameraOperationMode3D Mode {
            get {
                return this.mode;
            }
            set {
                this.mode = value;
            }
        }

        /// <summary>
        /// The setter rejects zero and negative values. The field starts at 0.25 through its
        /// initializer, which does not pass through this check.
        /// </summary>
        public double NormalShiftRatio {
            get {
                return (this.normalShiftRatio);
            }
            set {
                if ((value <= 0)) {
                    throw new ArgumentException();
                }
                this.normalShiftRatio = value;
            }
        }

        public double DragShiftRatio {
            get {
                return (this.dragShiftRatio);
            }
            set {
                if ((value <= 0)) {
                    throw new ArgumentException();
                }
                this.dragShiftRatio = value;
            }
        }

        /// <summary>
        /// Must stay strictly above 1 (the default is 1.25). This also keeps the square root taken
        /// in GetZoomRatio above 1.
        /// </summary>
        public double ZoomRatio {
            get {
                return (this.zoomRatio);
            }
            set {
                if ((value <= 1)) {
                    throw new ArgumentException();
                }
                this.zoomRatio = value;
            }
        }

        public double MoveStep {
            get {
                return (this.moveStep);
            }
            set {
                if ((value <= 0)) {
                    throw new ArgumentException();
                }
                this.moveStep = value;
            }
        }

        public double RotationAngle {
            get {
                return (this.rotationAngle);
            }
            set {
                if ((value <= 0)) {
                    throw new ArgumentException();
                }
                this.rotationAngle = value;
            }
        }

        public Vector3 ReferencePoint {
            get {
                return (this.referencePoint);
            }
            set {
                this.referencePoint = value;
            }
        }

        double normalShiftRatio = 0.25;

        double dragShiftRatio = 0.1;

        double zoomRatio = 1.25;

        double moveStep = 100;

        /// <summary>
        /// Stored in radians as 5 degrees converted once at construction. OutputDebugDocument
        /// converts it back to degrees for display.
        /// </summary>
        double rotationAngle = AngleType.ToRadian(5);

        /// <summary>
        /// Writes one paragraph per setting in this order: mode, the normal and drag shift ratios
        /// together, zoom, move step, rotation in degrees, and reference point.
        /// </summary>
        internal void OutputDebugDocument(DebuggeeDocumentator documentator) {
            documentator.AddParagraph(DepthBoundsChangedEventArgs.b("", 3), Mode);
            documentator.AddParagraph(DepthBoundsChangedEventArgs.b("", 3), normalShiftRatio, dragShiftRatio);
            documentator.AddParagraph(DepthBoundsChangedEventArgs.b("", 3), zoomRatio);
            documentator.AddParagraph(DepthBoundsChangedEventArgs.b("", 3), moveStep);
            documentator.AddParagraph(DepthBoundsChangedEventArgs.b("", 3), AngleType.ToDegree(RotationAngle));
            documentator.AddParagraph(DepthBoundsChangedEventArgs.b("", 3), referencePoint);
        }

        /// <summary>
        /// The Drag flag picks the base ratio, and outside Screen mode that ratio is returned as
        /// is. In Screen mode Shift halves it and Control doubles it. With the defaults, Drag|Shift
        /// gives 0.1/2 = 0.05, and Shift|Control returns the base ratio unchanged.
        /// </summary>
        public double GetShiftRatio(CameraOperation operation) {
            double d;
            if (((operation & CameraOperation.Drag) == CameraOperation.Drag)) {
                d = DragShiftRatio;
            }
            else {
                d = NormalShiftRatio;
            }
            if ((this.mode != CameraOperationMode3D.Screen)) {
                return d;
            }
            if (((operation & CameraOperation.Shift) == CameraOperation.Shift)) {
                d = (d / 2);
            }
            if (((operation & CameraOperation.Control) == CameraOperation.Control)) {
                d = (d * 2);
            }
            return d;
        }

        /// <summary>
        /// Outside Screen mode the configured ratio is returned unchanged. In Screen mode Shift
        /// takes the square root (1.25 becomes about 1.118) and Control squares it (1.25 becomes
        /// 1.5625). With both flags the root is squared back to about 1.25.
        /// </summary>
        public double GetZoomRatio(CameraOperation operation) {
            var c = ZoomRatio;
            if ((this.mode != CameraOperationMode3D.Screen)) {
                return c;
            }
            if (((operation & CameraOperation.Shift) == CameraOperation.Shift)) {
                c = System.Math.Sqrt(c);
            }
            if (((operation & CameraOperation.Control) == CameraOperation.Control)) {
                c = (c * c);
            }
            return c;
        }
    }
}
