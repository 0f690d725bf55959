/*
 * Holds three tuning ratios for 2D camera moves and turns a CameraOperation flag set into the
 * factor for one shift or zoom step. Each setter rejects out-of-range input with ArgumentException
 * before storing it. GetShiftRatio picks the normal or drag shift ratio and scales it by the
 * inverse flags, while GetZoomRatio squares or roots the zoom ratio. Both read the properties on
 * every call, so a ratio changed through its setter applies to the next step.
 */
using System;
using CyteNo.TrendX.Data.Core;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    public sealed class CameraOperationParameter2D
    {
        public Double NormalShiftRatio
        {
            get
            {
                return normalShiftRatio;
            }
            set
            {
                if( value <= 0.0 )
                {
                    throw new ArgumentException();
                }
                
                normalShiftRatio = value;
            }
        }

        public Double DragShiftRatio
        {
            get
            {
                return dragShiftRatio;
            }
            set
            {
                if( value <= 0.0 )
                {
                    throw new ArgumentException();
                }
                
                dragShiftRatio = value;
            }
        }

        public Double ZoomRatio
        {
            get
            {
                return zoomRatio;
            }
            set
            {
                // A value of 1.0 or less is rejected so that squaring or rooting in GetZoomRatio
                // still gives a factor above 1.
                if( value <= 1.0 )
                {
                    throw new ArgumentException();
                }

                zoomRatio = value;
            }
        }

        private Double normalShiftRatio = 0.25;
        private Double dragShiftRatio   = 0.1;
        private Double zoomRatio        = 1.25;

        /// <summary>
        /// Writes the two shift ratios under one label and the zoom ratio under a second.
        /// </summary>
        internal void OutputDebugDocument( DebuggeeDocumentator documentator )
        {
            documentator.AddParagraph( "NR", normalShiftRatio, dragShiftRatio );
            documentator.AddParagraph( "ZR", zoomRatio );
        }

        /// <summary>
        /// For example, Drag with DragInverse gives 1.0 * 0.1 / 2 = 0.05, and NormalInverse without
        /// Drag gives 0.25 * 2 = 0.5. When both inverse flags are set, the halving and doubling
        /// cancel.
        /// </summary>
        public Double GetShiftRatio( CameraOperation operation )
        {
            var ratio = 1.0;
            
            ratio *= !operation.HasFlag( CameraOperation.Drag )
                ? NormalShiftRatio
                : DragShiftRatio;

            if( operation.HasFlag( CameraOperation.DragInverse ) )
            {
                ratio /= 2.0;
            }

            if( operation.HasFlag( CameraOperation.NormalInverse ) )
            {
                ratio *= 2.0;
            }
            
            return ratio;
        }

        /// <summary>
        /// With the default 1.25, DragInverse gives 1.5625 and NormalInverse alone gives about
        /// 1.118. With both flags, the root undoes the square and returns 1.25.
        /// </summary>
        public Double GetZoomRatio( CameraOperation operation )
        {
            var ratio = ZoomRatio;
            
            if( operation.HasFlag( CameraOperation.DragInverse ) )
            {
                ratio *= ratio;
            }

            if( operation.HasFlag( CameraOperation.NormalInverse ) )
            {
                ratio = System.Math.Sqrt( ratio );
            }
            
            return ratio;
        }
    }
}
