/*
 * Defines a 2D gradient material that turns a base colour, a peak colour, a peak position and a
 * direction into a linear or radial brush for whichever 2D device the brush parameter belongs to.
 * The public CreateBrush entry point takes the parameter's state and opacity into account when
 * resolving colours, then hands off to the linear builder (CreateBrush2D) or the radial builder
 * (the three-argument CreateBrush). Each builder measures the element's bounds in a frame rotated
 * by the direction and then maps the result back. SaveCore and LoadCore write and read the five
 * gradient settings as XML attributes, leaving out default values, while Backup and Restore push
 * and pop the same five values in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Xml;

using System.Windows.Media;


using CyteNo.TrendX.Framework;


using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

using CyteNo.TrendX.VisualModel.Base2D;

using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
    public sealed class Gradient2DMaterial : Material
    {
        /// <summary>
        /// Folds a coordinate-system change into the gradient: after the base class has done its
        /// part, the rotation angle is pulled out of the change matrix and added to the current
        /// direction, so the gradient turns with the element.
        /// </summary>
        public override void ChangeCoordinateSystem2D(OperationElementModifier modifier,CoordinateSystem2D coordinateSystem)
        {
            base.ChangeCoordinateSystem2D(modifier,coordinateSystem);
            Matrix2D? matrix=base.GetChangeCoordinateSysetemMatrix(modifier,coordinateSystem);

            double angle;
            base.GetParameters2D(matrix,out angle);

            // Goes through the Angle property, which simply forwards to Direction.
            Angle+=angle;
        }
        /// <summary>
        /// Builds a linear gradient across the element's full extent along the effective direction:
        /// the material's own Direction plus the extra direction the parameter supplies. Returns
        /// null when the bounds have no extent along that axis or the device parameter type is not
        /// recognised.
        /// </summary>
        private ElementBrush CreateBrush2D(ElementBrushParameter2D parameter,Color baseColor,Color peakColor)
        {
            //2次元専用パラメータ
            Matrix2D matrix2D;
            double direction;
            parameter.GetDrawParameters2D(this,out direction);
            // The material's direction and the drawing context's direction are combined, then
            // passed through AngleType.Regulate before any test or rotation uses them.
            direction=AngleType.Regulate(this.Direction+direction);
            Matrix2D? sectionMatrix=parameter.ElementToSectionMatrix;


            //描画
            Vector2 p1,p2;

            if(!AngleType.IsTinyDirection(direction))
            {
                // Rotating by the negative direction moves the element into a frame where the
                // gradient axis is horizontal, so an axis-aligned bounding box in that frame gives
                // the true extent along the gradient.
                matrix2D=Matrix2D.Rotation(-direction);
                if(sectionMatrix!=null)
                {
                    // The section transform is applied first, then the un-rotation, so bounds are
                    // measured in section space seen from the rotated frame.
                    matrix2D=sectionMatrix.Value*matrix2D;
                }

                Rect2D area=parameter.GetElementBounds(matrix2D);

                // The endpoints lie on the horizontal midline of the rotated bounds, so rotating
                // them back keeps the gradient line running through the middle of the element.
                double y=(area.Bottom+area.Top)/2;

                p1=new Vector2(area.Left,y);
                p2=new Vector2(area.Right,y);

                // Rotating by the positive direction maps both endpoints back into the unrotated
                // section space that the brush is drawn in.
                matrix2D=Matrix2D.Rotation(direction);
                p1.TransformPoint(matrix2D);
                p2.TransformPoint(matrix2D);
            }
            else
            {
                // For an effectively horizontal direction no rotation is needed. The y coordinate
                // is left at 0 because a horizontal gradient's colour does not depend on y. For
                // example, bounds running from Left 10 to Right 110 give endpoints (10,0) and
                // (110,0).
                Rect2D bounds=parameter.GetElementBounds(sectionMatrix);

                p1=new Vector2(bounds.Left,0);
                p2=new Vector2(bounds.Right,0);
            }

            Vector2 delta=p2-p1;

            // A zero-width extent, such as empty bounds, would give a degenerate gradient line, so
            // no brush is produced.
            if(delta.IsTiny)
            {
                return null;
            }

            uint stateColor=parameter.StateColor;

            // Device dispatch: the concrete parameter type decides which brush fragment is built,
            // and each one gets the same endpoints and peak position.
            if(parameter is ElementBrushParameterGdi2D)
            {
                return new LinearBlendGradientFragmentGdi2D(stateColor,baseColor,peakColor,p1,p2,PeakPosition);
            }
            else if(parameter is ElementBrushParameterWpf2D)
            {
                return new LinearGradientFragmentWpf2D(stateColor,baseColor,peakColor,p1,p2,PeakPosition);
            }
            else if(parameter is ElementBrushParameterDirect2D1)
            {
                return new LinearGradientBrushFragment2(stateColor,baseColor,peakColor,p1,p2,PeakPosition);
            }
            else if(parameter is ElementBrushParameterDirect3D112D)
            {
                return new LinearGradientBrushFragment(stateColor,baseColor,peakColor,p1,p2,PeakPosition);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Builds a radial gradient whose centre is shifted along the gradient direction by the
        /// peak position and whose single radius covers the shifted bounds.
        /// </summary>
        private ElementBrush CreateBrush(ElementBrushParameter2D parameter,Color baseColor,Color peakColor)
        {
            Rect2D area;

            Vector2 center;
            double radiusHeight;

            Matrix2D matrix2D;


            double direction;
            parameter.GetDrawParameters2D(this,out direction);

            direction=AngleType.Regulate(this.Direction+direction);

            float peakPosition=PeakPosition;


            Matrix2D? sectionMatrix=parameter.ElementToSectionMatrix;

            if(AngleType.IsTinyDirection(direction))
            {
                area=parameter.GetElementBounds(sectionMatrix);

                //グラデーションの中心位置
                center=area.Center;

                // The centre moves by half the width times the peak position. For example, a width
                // of 100 with a peak position of 0.5 moves the centre 25 to the right of the
                // middle, and a negative value moves it left.
                center.X+=area.Size.X*peakPosition/2;
            }
            else
            {
                //現在の回転角度で回転したローカル座標系上に変換
                matrix2D=Matrix2D.Rotation(-direction);

                if(sectionMatrix!=null)
                {
                    matrix2D=sectionMatrix.Value*matrix2D;
                }

                area=parameter.GetElementBounds(matrix2D);

                center=area.Center;
                center.X+=area.Size.X*peakPosition/2;

                // Only the centre is rotated back. The radius below is a length, so it stays the
                // same under rotation.
                matrix2D=Matrix2D.Rotation(direction);

                center.TransformPoint(matrix2D);
            }

            //半径の縦幅
            Vector2 radius=area.Size/2;
            // The horizontal half-extent grows by |peakPosition| to make up for the shifted
            // centre, and the radius is the length of the half-extent vector, so it reaches the
            // corners. For example, a size of (100,60) with a peak position of 0.5 gives (50,30),
            // then (75,30), then a radius of about 80.8. With a peak position of 0 it gives about
            // 58.3, exactly the distance from the centre to a corner.
            radius.X*=(1+System.Math.Abs(peakPosition));
            radiusHeight=radius.Length;

            uint stateColor=parameter.StateColor;


            if(parameter is ElementBrushParameterGdi2D)
            {
                return new PathGradientFragmentGdi2D(stateColor,baseColor,peakColor,center,radiusHeight);
            }
            else if(parameter is ElementBrushParameterWpf2D)
            {
                return new RadialGradientFragmentWpf2D(stateColor,baseColor,peakColor,center,radiusHeight);
            }
            else if(parameter is ElementBrushParameterDirect2D1)
            {
                return new RadialGradientBrushFragment(stateColor,baseColor,peakColor,center,radiusHeight);
            }
            else if(parameter is ElementBrushParameterDirect3D112D)
            {
                return new RadialGradientBrushFragment2(stateColor,baseColor,peakColor,center,radiusHeight);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Resolves the base and peak colours through the drawing context, using the element's
        /// states and the opacity derived from them, then picks the builder that matches
        /// GradientType.
        /// </summary>
        private ElementBrush CreateBrush(ElementBrushParameter2D parameter)
        {
            Gradient2DMaterialType gradientType=GradientType;

            ElementDrawContext2D drawContext=parameter.Context;

            ElementStates states=parameter.States;

            double opacity=drawContext.GetBrushOpacity(states);

            Color baseColor=drawContext.GetBrushColor(states,BaseColor,opacity);
            Color peakColor=drawContext.GetBrushColor(states,PeakColor,opacity);

            // When both resolved colours are fully transparent the gradient would draw nothing, so
            // no brush is created at all.
            if(baseColor.A==0 && peakColor.A==0)
            {
                return null;
            }

            switch(gradientType)
            {
                //オブジェクトに沿った線形グラデーション
                case Gradient2DMaterialType.Linear:
                {
                    return CreateBrush2D(parameter,baseColor,peakColor);
                }
                //オブジェクトに沿った平面放射状グラデーション
                case Gradient2DMaterialType.Radial:
                {
                    return CreateBrush(parameter,baseColor,peakColor);
                }
                // Gradient types other than Linear and Radial produce no brush.
                default:
                break;
            }

            return null;
        }
        /// <summary>
        /// Only 2D brush parameters are supported, and any other parameter kind returns null.
        /// </summary>
        public override ElementBrush CreateBrush(ElementBrushParameter parameter)
        {
            if(parameter is ElementBrushParameter2D)
            {
                return CreateBrush((ElementBrushParameter2D)parameter);
            }
            
            return null;
        }
        /// <summary>
        /// Builds a preview brush over a rectangle of the requested size. The colours are converted
        /// straight from the stored ARGB values, without any state or opacity adjustment.
        /// </summary>
        public override ElementPreviewBrush CreatePreviewBrush(Model model,System.Windows.Size size)
        {
            Color baseColor=ColorType.ArgbToColor(BaseColor);
            Color peakColor=ColorType.ArgbToColor(PeakColor);

            if(baseColor.A==0 && peakColor.A==0)
            {
                return null;
            }

            Rect2D bounds=new Rect2D(Vector2.Zero,(Vector2)size);

            ElementBrush brush=null;

            // The bounds callback stands in for an element: it returns the preview rectangle
            // unchanged, or its transformed bounding box when a matrix is given, which is what the
            // builders' rotated measurement needs.
            ElementBrushParameterWpf2D parameter=new ElementBrushParameterWpf2D(null,null,0,0,delegate(Matrix2D? matrix)
            {
                if(matrix==null)
                {
                    return bounds;
                }

                return bounds.GetTransformedBounds(matrix.Value);
            });

            switch(GradientType)
            {
                //オブジェクトに沿った線形グラデーション
                case Gradient2DMaterialType.Linear:
                {
                    brush=CreateBrush2D(parameter,baseColor,peakColor);
                    break;
                }
                //オブジェクトに沿った平面放射状グラデーション
                case Gradient2DMaterialType.Radial:
                {
                    brush=CreateBrush(parameter,baseColor,peakColor);
                    break;
                }
            }

            // Only a WPF fragment can supply a preview brush. Any other result, including null
            // from a degenerate or unknown gradient, gives no preview.
            if(brush is ElementBrushFragmentWpf2D)
            {
                ElementBrushFragmentWpf2D brushWpf2D=brush as ElementBrushFragmentWpf2D;
                
                return brushWpf2D.CreatePreviewBrush(model);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Shared by the public constructor and Clone, so a clone keeps the frame visibility and
        /// feel of its source. The first base argument is always false here.
        /// </summary>
        private Gradient2DMaterial(bool frameIsVisible,MaterialFeel feel,Gradient2DMaterialType gradientType,uint baseColor,uint peakColor,float peakPosition,double direction)
        :base(false,frameIsVisible,feel)
        {
            this.gradientType=gradientType;

            this.baseColor=baseColor;
            this.peakColor=peakColor;

            this.peakPosition=peakPosition;

            this.angle=direction;
        }

        /// <summary>
        /// New materials get a visible frame and no feel.
        /// </summary>
        public Gradient2DMaterial(Gradient2DMaterialType gradientType,uint baseColor,uint peakColor,float peakPosition,double direction)
        :this(true,null,gradientType,baseColor,peakColor,peakPosition,direction)
        {


        }

        /// <summary>
        /// Parameterless constructor: every gradient field keeps its type's default value.
        /// </summary>
        public Gradient2DMaterial()
        :base(false,true,null)
        {


        }

        private Gradient2DMaterialType gradientType;
        public Gradient2DMaterialType GradientType
        {
            get
            {
                return gradientType;
            }
            set
            {
                gradientType=value;
            }
        }

        private uint baseColor;
        public uint BaseColor
        {
            get
            {
                return baseColor;
            }
            set
            {
                baseColor=value;
            }
        }

        private uint peakColor;
        public uint PeakColor
        {
            get
            {
                return peakColor;
            }
            set
            {
                peakColor=value;
            }
        }

        private float peakPosition;
        /// <summary>
        /// The peak position shifts the radial centre by a fraction of half the width and scales
        /// the radial radius. For linear gradients it is passed on to the device fragment.
        /// </summary>
        public float PeakPosition
        {
            get
            {
                return peakPosition;
            }
            set
            {
                peakPosition=value;
            }
        }

        private double angle;
        public double Direction
        {
            get
            {
                return angle;
            }
            set
            {
                angle=value;
            }
        }

        /// <summary>
        /// Legacy alias for Direction, hidden from editors. It is still the XML attribute name that
        /// SaveCore writes the direction under.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Direction")]
        public double Angle
        {
            get
            {
                return Direction;
            }
            set
            {
               Direction=value;
            }
        }




        public override Material Clone()
        {
           // Feel is cloned when present so the copy does not share it. The remaining settings are
           // value types passed across directly.
           return new Gradient2DMaterial(FrameIsVisible,Feel!=null?Feel.Clone():null,GradientType,BaseColor,PeakColor,PeakPosition,Direction);
        }

        protected override void SaveCore(DocumentStorer storer,XmlElement element)
        {
            base.SaveCore(storer,element);

            // Each setting is written only when it differs from the default that LoadCore resets
            // to, so an omitted attribute reads back as the same value.
            if(GradientType!=Gradient2DMaterialType.Linear)
            {
                element.SetAttribute(nameof(GradientType),GradientType.ToString());
            }
            if(BaseColor!=0)
            {
                element.SetAttribute(nameof(BaseColor),ColorType.ArgbToString(BaseColor));
            }
            if(PeakColor!=0)
            {
                element.SetAttribute(nameof(PeakColor),ColorType.ArgbToString(PeakColor));
            }
            if(PeakPosition!=0)
            {
                element.SetAttribute(nameof(PeakPosition),SingleType.ToString(PeakPosition));
            }
            if(Direction!=0)
            {
                // The direction is stored under the attribute name Angle. LoadCore accepts both
                // Angle and Direction.
                element.SetAttribute(nameof(Angle),AngleType.ToString(Direction));
            }
        }

        
        


        protected override void LoadCore(DocumentLoader loader,XmlElement element)
        {
            base.LoadCore(loader,element);

            // Resetting to defaults first is what lets SaveCore leave out default-valued
            // attributes. It also means a value that fails to parse falls back to its default.
            GradientType=Gradient2DMaterialType.Linear;
            PeakColor=BaseColor=0;
            PeakPosition=0;
            Direction=0;

            // The names are compared with == as objects, which is a reference comparison. A match
            // therefore depends on GetAtomizedName returning the same string instance the XML
            // document uses for its attribute names.
            object name_GradientType=loader.GetAtomizedName(nameof(GradientType));
            object name_BaseColor=loader.GetAtomizedName(nameof(BaseColor));
            object name_PeakColor=loader.GetAtomizedName(nameof(PeakColor));
            object name_PeakPosition=loader.GetAtomizedName(nameof(PeakPosition));
            object name_Angle=loader.GetAtomizedName(nameof(Angle));
            object name_Direction=loader.GetAtomizedName(nameof(Direction));

            foreach(XmlAttribute attribute in element.Attributes)
            {
                object name=attribute.Name;
                string input=attribute.Value;


                if(name==name_GradientType)
                {
                    Gradient2DMaterialType gradientType;

                    // An unparsable value is skipped and the reset default stays in place.
                    // Attributes that match none of the names are ignored in the same way.
                    if(!Enum.TryParse(input,out gradientType))
                    {
                        continue;
                    }

                    GradientType=gradientType;
                }
                else if(name==name_BaseColor)
                {
                    uint color=0;

                    if(!ColorType.ArgbTryParse(input,ref color))
                    {
                        continue;
                    }

                    BaseColor=color;
                }
                else if(name==name_PeakColor)
                {
                    uint color=0;

                    if(!ColorType.ArgbTryParse(input,ref color))
                    {
                        continue;
                    }

                    PeakColor=color;
                }
                else if(name==name_PeakPosition)
                {
                    float y;

                    if(!SingleType.TryParse(input,out y))
                    {
                        continue;
                    }

                    PeakPosition=y;
                }
                else if(name==name_Angle || name==name_Direction)
                {
                    double angle;

                    if(!AngleType.TryParse(input,out angle))
                    {
                        continue;
                    }

                    Direction=angle;
                }
            }
        }

        /// <summary>
        /// Pushes exactly five values in the order type, base colour, peak colour, peak position,
        /// direction. Restore must read them back in the same order, with matching types. Only the
        /// null id is handled here.
        /// </summary>
        protected override bool Backup(object id,bool reserved,List<object> data)
        {
            if(id==null)
            {
                data.Add(GradientType);

                data.Add(BaseColor);
                data.Add(PeakColor);

                data.Add(PeakPosition);

                data.Add(Direction);

                return true;
            }

            return false;
        }
        protected override bool Restore(object id,bool reserved,object[] data,ref int index)
        {
            if(id==null)
            {
                // Each cast unboxes, so the boxed values must have exactly the types Backup added.
                // The index moves past all five values so that later readers start at the right
                // place.
                GradientType=(Gradient2DMaterialType)data[index++];

                BaseColor=(uint)data[index++];
                PeakColor=(uint)data[index++];

                PeakPosition=(float)data[index++];

                Direction=(double)data[index++];

                return true;
            }

            return false;
        }


        protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);

            documentator.AddParagraph(nameof(GradientType),GradientType);

            documentator.AddParagraph(nameof(BaseColor)+" "+nameof(PeakColor),ColorType.ArgbToColor(BaseColor),ColorType.ArgbToColor(PeakColor));
            documentator.AddParagraph(nameof(PeakPosition)+" "+nameof(Direction),PeakPosition,AngleType.ToString(Direction));
        }

        /// <summary>
        /// Chooses a localised name for the gradient type and places it in the general gradient
        /// label format. An unrecognised type formats with a null name.
        /// </summary>
        public override string GetLabel(Model model)
        {
            string label=null;

            switch(GradientType)
            {
                case Gradient2DMaterialType.Linear:
                {
                    label=LanguageResources.LinearGradient2DMaterial;
                    break;
                }
                case Gradient2DMaterialType.Radial:
                {
                    label=LanguageResources.RadialGradient2DMaterial;
                    break;
                }
            }

            return string.Format(LanguageResources.Gradient2DMaterialType,label);
        }





        protected override GetMaterialElementOperationContent CreateGetElementOperationContent(GetMaterialElementOperation operation)
        {
            return new GetGradient2DMaterialElementOperationContent(operation);
        }
    }
}
