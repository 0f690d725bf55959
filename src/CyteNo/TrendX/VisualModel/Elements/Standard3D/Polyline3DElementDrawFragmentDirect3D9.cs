/*
 * Draws one polyline element with Direct3D 9 by handing a shared type resource the element's own
 * resource, an ARGB-packed color and a transform. Keep and unkeep requests go only to the element
 * resource, never to the type resource.
 */
using System;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using ColorType = CyteNo.TrendX.Framework.ColorType;
using Matrix4 = CyteNo.TrendX.Math.Geometry.Matrix4;
using System.ComponentModel;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D{
   //自由多線要素専用の定義
   [EditorBrowsable(EditorBrowsableState.Never)]
   [Obsolete("Polyline3DElementTypeResourceDirect3D9")]
   public sealed class FreePolyline3DElementDrawFragmentResourceDirect3D9 : Polyline3DElementTypeResourceDirect3D9{
   };

   public sealed class Polyline3DElementDrawFragmentDirect3D9 : ElementDrawFragmentDirect3D9{
      private readonly Polyline3DElementTypeResourceDirect3D9 typeResource;
      private readonly Polyline3DElementResourceDirect3D9 resource;
      private readonly uint color;
      private readonly Matrix4? matrix;
      public Polyline3DElementDrawFragmentDirect3D9(Polyline3DElementTypeResourceDirect3D9 typeResource, Polyline3DElementResourceDirect3D9 resource, System.Windows.Media.Color color, Matrix4? matrix){
         this.typeResource = typeResource;
         this.resource = resource;
         // Packed to a uint once here so every Draw reuses the same ARGB value.
         this.color = ColorType.ToArgb(color);
         this.matrix = matrix;
      }

      public override bool KeepResources(){
         return resource.Keep();
      }

      public override void UnkeepResources(){
         resource.Unkeep();
      }
      
      public override void Draw(ElementDrawFragmentContextDirect3D9 context){
         // A null matrix means no transform, so the identity is passed instead.
         Matrix4 m = (this.matrix == null? Matrix4.Identity : (Matrix4)this.matrix);

         // Setup prepares the context through the type resource before its Draw uses it.
         typeResource.Setup(context);
         typeResource.Draw(Condition, resource, color, m);
      }
   }
}
