/*
 * Applies one tracker drag to a shape's geometry: an axis-parallel rectangle, a rotated rectangle,
 * or a text's alignment rectangle and font. Each method reads the drag from the operation and
 * converts it from section to element coordinates when the modifier supplies a matrix. It then
 * picks an edit by tracker type and by the tracker's tag minus baseTag: offsets 0 to 3 are
 * corners, 4 to 7 are edges, 8 is move and 9 is rotate. The rectangle methods change their ref
 * argument only when they return true, while the text method edits in place and clamps negative
 * sizes to zero. The overloads without baseTag forward with baseTag 0.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using System.ComponentModel;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    /// <summary>List of publicly available methods defined in TrackElementImplementer</summary>
    public static class Track2DElementImplementer
    {
        /// <summary>Tracks a axis-parallel rectangle with tags.<see cref="MoveToolOperation"/></summary>
        /// <param name="operation">info about the operation, such as tracker position</param>
        /// <param name="modifier">contains information needed to convert to section</param>
        /// <param name="baseTag">tag of TTagTracker corresponding to the top-left corner. the tags of the other trackers are baseTag+1(top-right),baseTag+2(bottom-right),baseTag+3(bottom-left),baseTag+4(top),baseTag+5(right),baseTag+6(bottom),baseTag+7(left). The tag of the move tracker is baseTag+8</param>
        /// <param name="rect">the rectangle. it is changed if true is returned</param>
        /// <returns>true if tracked</returns>
        public static bool TrackRect(TrackElementOperation operation,OperationElementModifier modifier,uint baseTag,ref Rect2D rect){
            // newRect is a working copy, so a refused deformation leaves the caller's rect
            // untouched; deformed records whether a corner or edge offset matched.
            Rect2D newRect=rect;bool deformed=false;
            Matrix2D? mat=modifier.GetSectionToElementMatrix2D();
            Vector2 vec=(Vector2)operation.Vector;
            // The drag is applied as a vector, without translation, so the rectangle is edited in
            // element coordinates; when mat is null, section and element coordinates are treated
            // as the same.
            if(mat!=null){vec.TransformVector(mat.Value);}
            switch(operation.Tracker.Type){
                case TrackerType.Corner:
                    // A corner tracker only reacts to offsets 0 to 3; any other offset leaves
                    // deformed false, so the call returns false.
                    switch(operation.Tracker.Tag-baseTag){
                        case 0://top-left
                            // The top-left corner moves the origin and shrinks the size by the
                            // same vector, so the bottom-right corner stays fixed. Example: origin
                            // (0,0), size (10,10) and drag (2,3) give origin (2,3), size (8,7).
                            newRect.Origin+=vec;
                            newRect.Size-=vec;
                            deformed=true;
                            break;
                        case 1://top-right
                            // Only the origin's Y follows the drag, so the bottom-left corner
                            // stays. Example: origin (0,0), size (10,10) and drag (2,3) give
                            // origin (0,3), size (12,7).
                            newRect.Origin.Y+=vec.Y;
                            newRect.Size.X+=vec.X;
                            newRect.Size.Y-=vec.Y;
                            deformed=true;
                            break;
                        case 2://bottom-right
                            newRect.Size+=vec;
                            deformed=true;
                            break;
                        case 3://bottom-left
                            // This mirrors the top-right case: only the origin's X follows the
                            // drag, so the top-right corner stays.
                            newRect.Origin.X+=vec.X;
                            newRect.Size.X-=vec.X;
                            newRect.Size.Y+=vec.Y;
                            deformed=true;
                            break;
                    }
                    break;
                case TrackerType.Edge:
                    switch(operation.Tracker.Tag-baseTag){
                        // Each edge offset changes one dimension; the top and left edges also
                        // shift the origin so the opposite edge keeps its place.
                        case 4://top
                            newRect.Origin.Y+=vec.Y;
                            newRect.Size.Y-=vec.Y;
                            deformed=true;
                            break;
                        case 5://right
                            newRect.Size.X+=vec.X;
                            deformed=true;
                            break;
                        case 6://bottom
                            newRect.Size.Y+=vec.Y;
                            deformed=true;
                            break;
                        case 7://left
                            newRect.Origin.X+=vec.X;
                            newRect.Size.X-=vec.X;
                            deformed=true;
                            break;
                    }
                    break;
                case TrackerType.Move://center
                    // The move tracker writes rect directly and skips the size checks, because
                    // translation leaves the size unchanged.
                    if(operation.Tracker.Tag-baseTag!=8)return false;
                    rect.Origin+=vec;
                    return true;
                // Rotate trackers and other types are not handled for axis-parallel rectangles.
                default:
                    return false;
            }
            if(!deformed)return false;
            // A width or height that RealType.IsTiny reports is refused, so rect keeps its
            // previous value and the call returns false.
            if(RealType.IsTiny(newRect.Size.X))return false;
            if(RealType.IsTiny(newRect.Size.Y))return false;
            rect=newRect;
            return true;
        }
        /// <summary>Tracks a possibly rotated rectangle with tags.<see cref="MoveToolOperation"/></summary>
        /// <param name="operation">info about the operation, such as tracker position</param>
        /// <param name="modifier">contains information needed to convert to section</param>
        /// <param name="baseTag">tag of TTagTracker corresponding to the top-left corner. the tags of the other trackers are baseTag+1(top-right),baseTag+2(bottom-right),baseTag+3(bottom-left),baseTag+4(top),baseTag+5(right),baseTag+6(bottom),baseTag+7(left). The tag of the move tracker is baseTag+8, the tag of the rotation tracker is baseTag+9</param>
        /// <param name="rotatedRect">the rectangle. it is changed if true is returned</param>
        /// <returns>true if tracked</returns>
        public static bool TrackRotatedRect(TrackElementOperation operation,OperationElementModifier modifier,uint baseTag,ref RotatedRect2D rotatedRect){
            Vector2 point,vector,nd;
            RotatedRect2D newRotRect=rotatedRect;bool deformed=false;
            Vector2 vector2;Vector2 center,corner;double rotation;
            Matrix2D? mat=modifier.GetSectionToElementMatrix2D();
            point=(Vector2)operation.Tracker.Point;vector=(Vector2)operation.Vector;
            if(mat!=null){
                // The tracker point is transformed as a point, with translation, because the
                // rotate case uses it as a position; the drag is transformed only as a direction.
                point.TransformPoint(mat.Value);
                vector.TransformVector(mat.Value);
            }
            nd=vector;
            // nd is the drag turned by minus the rectangle's angle, so its X runs along the width
            // and its Y along the height, the axes in which Size is measured. Example: at angle
            // π/2 a drag of (0,4) gives nd of about (4,0), a pure width change.
            nd.Rotate(-rotatedRect.Angle);
            switch(operation.Tracker.Type){
                case TrackerType.Corner:
                    switch(operation.Tracker.Tag-baseTag){
                        case 0://top-left
                            // The origin moves by the full drag while the size shrinks by the
                            // drag's local components, keeping the bottom-right corner in place.
                            newRotRect.Origin+=vector;
                            newRotRect.Size-=nd;
                            deformed=true;
                            break;
                        case 1://top-right
                            // The origin moves only along the height direction (the angle plus
                            // π/2) by nd.Y, so the bottom-left corner stays. At angle 0 with nd
                            // (2,3), vector2 is (0,3) and the width grows by 2.
                            vector2=Vector2.PolarVector(nd.Y, newRotRect.Angle+AngleType.Pi/2);
                            newRotRect.Origin+=vector2;
                            newRotRect.Size.X+=nd.X;
                            newRotRect.Size.Y-=nd.Y;
                            deformed=true;
                            break;
                        case 2://bottom-right
                            newRotRect.Size+=nd;
                            deformed=true;
                            break;
                        case 3://bottom-left
                            // The origin slides only along the width direction by nd.X, keeping
                            // the top-right corner in place.
                            vector2=Vector2.PolarVector(nd.X, newRotRect.Angle);
                            newRotRect.Origin+=vector2;
                            newRotRect.Size.X-=nd.X;
                            newRotRect.Size.Y+=nd.Y;
                            deformed=true;
                            break;
                    }
                    break;
                case TrackerType.Edge:
                    switch(operation.Tracker.Tag-baseTag){
                        case 4://top
                            // The top edge moves the origin along the height direction only,
                            // leaving the width unchanged.
                            vector2=Vector2.PolarVector(nd.Y, newRotRect.Angle+AngleType.Pi/2);
                            newRotRect.Origin+=vector2;
                            newRotRect.Size.Y-=nd.Y;
                            deformed=true;
                            break;
                        case 5://right
                            newRotRect.Size.X+=nd.X;
                            deformed=true;
                            break;
                        case 6://bottom
                            newRotRect.Size.Y+=nd.Y;
                            deformed=true;
                            break;
                        case 7://left
                            // The left edge moves the origin along the width direction only,
                            // leaving the height unchanged.
                            vector2=Vector2.PolarVector(nd.X, newRotRect.Angle);
                            newRotRect.Origin+=vector2;
                            newRotRect.Size.X-=nd.X;
                            deformed=true;
                            break;
                    }
                    break;
                case TrackerType.Move://center
                    if(operation.Tracker.Tag-baseTag!=8)return false;
                    // Translation changes no size, so the tiny-size checks are not needed.
                    rotatedRect.Origin+=vector;
                    return true;
                case TrackerType.Rotate:
                    if(operation.Tracker.Tag-baseTag!=9)return false;
                    center=rotatedRect.Center;
                    // corner is the dragged pointer position (tracker point plus drag) relative to
                    // the rectangle's center.
                    corner=point+vector-center;
                    // The rectangle turns by the pointer's angle minus the width direction's
                    // angle, so its width ends up pointing at the pointer. Example: with the width
                    // at angle 0 and the pointer at center plus (0,5), rotation is π/2.
                    rotation=corner.Angle-rotatedRect.WidthVector.Angle;
                    rotatedRect.RotateAt(rotation,center);
                    return true;
                default: return false;
            }
            if(!deformed)return false;
            // A width or height reported as tiny is refused, so rotatedRect keeps its old value
            // and the call returns false.
            if(RealType.IsTiny(newRotRect.Size.X))return false;
            if(RealType.IsTiny(newRotRect.Size.Y))return false;
            rotatedRect=newRotRect;
            return true;
        }
        /// <summary>Backward compatible overload</summary>
        /// <param name="operation">info about the operation, such as tracker position</param>
        /// <param name="modifier">contains information needed to convert to section</param>
        /// <param name="rect">the rectangle. it is changed if true is returned</param>
        /// <returns>true if tracked</returns>
        [Obsolete("TrackRect(operation,modifier,0,ref rect)")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool TrackRect(TrackElementOperation operation,OperationElementModifier modifier,ref Rect2D rect){
            // Forwards with baseTag 0, so tags are read as plain offsets 0 to 8.
            return TrackRect(operation,modifier,0,ref rect);
        }
        /// <summary>Backward compatible overload</summary>
        /// <param name="operation">info about the operation, such as tracker position</param>
        /// <param name="modifier">contains information needed to convert to section</param>
        /// <param name="rotatedRect">the rectangle. it is changed if true is returned</param>
        /// <returns>true if tracked</returns>
        [Obsolete("TrackRotatedRect(operation,modifier,0,ref rotatedRect)")][EditorBrowsable(EditorBrowsableState.Never)]
        public static bool TrackRotatedRect(TrackElementOperation operation,OperationElementModifier modifier,ref RotatedRect2D rotatedRect){
            // Forwards with baseTag 0, so tags are read as plain offsets 0 to 9.
            return TrackRotatedRect(operation,modifier,0,ref rotatedRect);
        }
        /// <summary>Tracks an alignment rectangle for a text element<see cref="MoveToolOperation"/></summary>
        /// <param name="operation">info about the operation, such as tracker position</param>
        /// <param name="modifier">contains information needed to convert to section</param>
        /// <param name="alignment">the alignment of the text</param>
        /// <param name="baseTag">tag of TTagTracker corresponding to the top-left corner. the tags of the other trackers are baseTag+1(top-right),baseTag+2(bottom-right),baseTag+3(bottom-left),baseTag+4(top),baseTag+5(right),baseTag+6(bottom),baseTag+7(left). The tag of the rotation tracker is baseTag+9</param>
        /// <param name="font">the vector font of the text. it is changed if true is returned</param>
        /// <param name="alignmentRect">the alignment rectangle of the text. it is changed if true is returned</param>
        /// <returns>true if tracked</returns>
        /// <remarks>the element is deformed to prevent width and height of rect from becoming negative</remarks>
        public static bool TrackText(TrackElementOperation operation,OperationElementModifier modifier,TextAlignment alignment,uint baseTag,
                                     ref Font font,ref RotatedRect2D alignmentRect){
            // Both directions are needed: sectToElem converts the drag, and elemToSect measures
            // the text axes as they appear in section coordinates.
            Matrix2D? sectToElem=modifier.GetSectionToElementMatrix2D();
            Matrix2D? elemToSect=modifier.GetElementToSectionMatrix2D();
            Vector2 origin=alignmentRect.Origin,u,vDir;
            // origin, u and vDir record the old rectangle's origin, width vector and height
            // vector; they give the fallback positions used when a size would become negative.
            alignmentRect.GetSizeVectors(out u,out vDir);
            // A unit rectangle at the text's angle gives the directions of the text axes.
            RotatedRect2D oldRect=new RotatedRect2D(0,0,1,1,alignmentRect.Angle);
            Vector2 width,height;
            if(elemToSect!=null){
                oldRect=TextUtility.Transform(oldRect,elemToSect.Value);
                oldRect.GetSizeVectors(out width,out height);
                Matrix2D inv=elemToSect.Value;inv.Invert();
                // With a transform, vDir is rebuilt from the section-space height axis scaled by
                // Size.Y and mapped back through the inverse matrix, replacing the value from
                // GetSizeVectors.
                vDir=height*alignmentRect.Size.Y;
                vDir.TransformVector(inv);
            }
            else{
                // Without a transform, the unit rectangle's axes are used directly.
                oldRect.GetSizeVectors(out width,out height);
            }

            Vector2 point=(Vector2)operation.Tracker.Point;
            Vector2 vector=(Vector2)operation.Vector;
            Vector2 delta=vector;
            // sizeDelta stays a separate copy in section coordinates, because it is later resolved
            // against the section-space axes width and height.
            Vector2 sizeDelta=delta;
            Vector2 widthDelta=width;
            widthDelta.Normalize();
            Vector2 heightDelta=new Vector2(-widthDelta.Y,widthDelta.X);
            // widthDelta and heightDelta split the drag into its part along the text's width
            // direction and its part along the perpendicular, which is the width direction turned
            // a quarter turn counterclockwise. Example: width (1,0) and drag (2,3) give widthDelta
            // (2,0) and heightDelta (0,3).
            widthDelta*=Vector2.DotProduct(delta,widthDelta);
            heightDelta*=Vector2.DotProduct(delta,heightDelta);
            // These three vectors are used on alignmentRect.Origin, so they are moved into element
            // coordinates; sizeDelta is not.
            if(sectToElem!=null){
                delta.TransformVector(sectToElem.Value);
                widthDelta.TransformVector(sectToElem.Value);
                heightDelta.TransformVector(sectToElem.Value);
            }
            // sizeDelta is re-expressed as components along width and height, so its X and Y
            // become changes to Size in the rectangle's units. With no transform and angle 0 those
            // axes are the unit axes, so the step is skipped.
            if(elemToSect!=null || alignmentRect.Angle!=0){
                Matrix2D toTextAxes=Matrix2D.FromInverseOriginAxes(Vector2.Zero,width,height);
                sizeDelta.TransformVector(toTextAxes);
            }

            switch(operation.Tracker.Type){
                case TrackerType.Corner:
                    switch(operation.Tracker.Tag-baseTag){
                        case 0://top-left
                            alignmentRect.Origin+=delta;
                            alignmentRect.Size-=sizeDelta;
                            // If both dimensions crossed zero, the rectangle collapses to a point
                            // at the old bottom-right corner and the method returns at once.
                            if(alignmentRect.Size.X<0 && alignmentRect.Size.Y<0){
                                alignmentRect.Origin=origin+u+vDir;
                                alignmentRect.Size=Vector2.Zero;
                                return true;
                            }
                            // If only the width crossed zero, the origin moves to the old right
                            // edge, shifted by the drag's perpendicular part, and the width is
                            // clamped to zero.
                            if(alignmentRect.Size.X<0){
                                alignmentRect.Origin=origin+u+heightDelta;
                                alignmentRect.Size.X=0;
                            }
                            // If only the height crossed zero, the origin moves to the old bottom
                            // edge, shifted along the width by the drag, and the height is clamped
                            // to zero.
                            if(alignmentRect.Size.Y<0){
                                alignmentRect.Origin=origin+vDir+widthDelta;
                                alignmentRect.Size.Y=0;
                            }
                            return true;
                        case 1://top-right
                            // Only the perpendicular part moves the origin, so the left edge
                            // stays; a negative width is therefore clamped without moving the
                            // origin.
                            alignmentRect.Origin+=heightDelta;
                            alignmentRect.Size.X+=sizeDelta.X;
                            alignmentRect.Size.Y-=sizeDelta.Y;
                            if(alignmentRect.Size.X<0){
                                alignmentRect.Size.X=0;
                            }
                            if(alignmentRect.Size.Y<0){
                                // A negative height collapses the rectangle onto the old bottom
                                // edge at the old left side.
                                alignmentRect.Origin=origin+vDir;
                                alignmentRect.Size.Y=0;
                            }
                            return true;
                        case 2://bottom-right
                            // The origin is the fixed corner here, so both negative sizes are
                            // simply clamped to zero.
                            alignmentRect.Size+=sizeDelta;
                            if(alignmentRect.Size.X<0){
                                alignmentRect.Size.X=0;
                            }
                            if(alignmentRect.Size.Y<0){
                                alignmentRect.Size.Y=0;
                            }
                            return true;
                        case 3://bottom-left
                            alignmentRect.Origin+=widthDelta;
                            alignmentRect.Size.X-=sizeDelta.X;
                            alignmentRect.Size.Y+=sizeDelta.Y;
                            if(alignmentRect.Size.X<0){
                                // A negative width collapses the rectangle onto the old right
                                // edge, at the old top.
                                alignmentRect.Origin=origin+u;
                                alignmentRect.Size.X=0;
                            }
                            if(alignmentRect.Size.Y<0){
                                alignmentRect.Size.Y=0;
                            }
                            return true;
                        case 10:
                            // A corner tracker at offset 10 moves the whole rectangle by the
                            // element-space drag without resizing it.
                            alignmentRect.Origin+=delta;
                            return true;
                        default:
                            break;
                    }
                    break;
                case TrackerType.Edge:
                    switch(operation.Tracker.Tag-baseTag){
                        case 4://top
                            // The top edge follows only the perpendicular part of the drag; a
                            // negative height places the origin on the old bottom edge.
                            alignmentRect.Origin+=heightDelta;
                            alignmentRect.Size.Y-=sizeDelta.Y;
                            if(alignmentRect.Size.Y<0){
                                alignmentRect.Origin=origin+vDir;
                                alignmentRect.Size.Y=0;
                            }
                            return true;
                        case 5://right
                            alignmentRect.Size.X+=sizeDelta.X;
                            if(alignmentRect.Size.X<0){
                                alignmentRect.Size.X=0;
                            }
                            return true;
                        case 6://bottom
                            alignmentRect.Size.Y+=sizeDelta.Y;
                            if(alignmentRect.Size.Y<0){
                                alignmentRect.Size.Y=0;
                            }
                            return true;
                        case 7://left
                            // The left edge follows only the width part of the drag; a negative
                            // width places the origin on the old right edge.
                            alignmentRect.Origin+=widthDelta;
                            alignmentRect.Size.X-=sizeDelta.X;
                            if(alignmentRect.Size.X<0){
                                alignmentRect.Origin=origin+u;
                                alignmentRect.Size.X=0;
                            }
                            return true;
                        default:
                            break;
                    }
                    break;
                case TrackerType.Move:
                    // Any move tracker with an offset from 0 to 8 moves the whole text; other
                    // offsets fall through to return false.
                    switch(operation.Tracker.Tag-baseTag){
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                            alignmentRect.Origin+=delta;
                            return true;
                    }
                    break;
                case TrackerType.Rotate:
                    if(operation.Tracker.Tag-baseTag!=9)return false;
                    // The pivot is the anchor point chosen by the alignment, moved into section
                    // coordinates so it matches point and vector.
                    Vector2 rotationCenter=TextUtility.GetAlignmentOrigin(alignmentRect,alignment);
                    if(elemToSect!=null){rotationCenter.TransformPoint(elemToSect.Value);}
                    Vector2 newPos=point+vector-rotationCenter;
                    // The increment is the pointer's direction about the pivot minus the text's
                    // current section-space angle; without a transform oldRect.Angle is just the
                    // text angle.
                    double angleIncrement=newPos.Angle-oldRect.Angle;
                    if((TextAlignment)(alignment & TextAlignment.HorizontalMask)==TextAlignment.Right){
                        // For right alignment a half turn is added. Example: with angle 0 and the
                        // pointer straight left of the pivot, newPos.Angle is π, so the increment
                        // is 2π and the text keeps its direction.
                        angleIncrement+=AngleType.Pi;
                    }
                    // The rotation is built in section coordinates and combined with both
                    // conversions, so it can act on the element-space font and rectangle.
                    Matrix2D mat=Matrix2D.RotationAt(angleIncrement,rotationCenter);
                    if(elemToSect!=null){mat=elemToSect.Value*mat;}
                    if(sectToElem!=null){mat*=sectToElem.Value;}
                    // The font is transformed first because it reads alignmentRect.Angle, which
                    // the next line replaces.
                    font=TextUtility.TransformFont(font,alignmentRect.Angle,mat);
                    alignmentRect=TextUtility.Transform(alignmentRect,mat,alignment);
                    return  true;
                default:
                    break;
            }
            // An unmatched type or offset reaches here with font and alignmentRect unchanged.
            return false;
        }
        /// <summary>Backward compatible overload</summary>
        [Obsolete("TrackText(operation,modifier,alignment,0,ref font,ref alignmentRect)")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool TrackText(TrackElementOperation operation,OperationElementModifier modifier,TextAlignment alignment,
                                     ref Font font,ref RotatedRect2D alignmentRect){
            // Forwards with baseTag 0, so tags are read as plain offsets.
            return TrackText(operation,modifier,alignment,0,ref font,ref alignmentRect);
        }
    }
}
