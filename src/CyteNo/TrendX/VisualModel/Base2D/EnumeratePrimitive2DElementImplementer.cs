/*
 * Offers one static Operate overload for each 2D primitive kind, plus OperateAsText, and each
 * hands its arguments unchanged to the matching method on the
 * EnumeratePrimitives2DElementOperation and returns that method's bool. No state is kept here and
 * nothing is checked or transformed, so the result, any side effects and any exception come from
 * the operation object. All overloads share one name, so the compiler picks the target from the
 * static type of the primitive argument. For closed shapes it also looks at whether an
 * EnumeratedPrimitive2DArea or a Material comes last. Every member is marked Obsolete and hidden
 * from editor completion, and the attribute text names the direct call on the operation.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// The class has no fields, so calls through it share no state beyond the operation instance
	/// each caller passes in.
	/// </summary>
	[Obsolete]
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public static class EnumeratePrimitive2DElementImplementer
	{
		#region Point---------------------------------------------
		[Obsolete("operation.Act(...)")]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Vector2 point )
		{
			// The modifier is passed through as given, so any element transform it describes is
			// applied, if at all, inside Act; replacing this call with operation.Act gives the
			// same result.
			return operation.Act( modifier,point );
		}
		#endregion
		#region Line2D---------------------------------------------
		/// <summary>
		/// A bounded segment gets its own overload apart from InfiniteLine2D below, because the Act
		/// form is chosen by static type and the two line kinds must not share one.
		/// </summary>
		[Obsolete("operation.Act(...)")]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Line2D line )
		{
			return operation.Act( modifier,line );
		}
		#endregion
		#region InfiniteLine2D---------------------------------------------
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,InfiniteLine2D infiniteLine )
		{
			return operation.Act( modifier,infiniteLine );
		}
		#endregion
		#region Rect2D---------------------------------------------
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Rect2D rect,bool hasStroke,EnumeratedPrimitive2DArea area )
		{
			// For closed shapes, hasStroke and the fill argument go to Act in this order without
			// being combined or checked, so a false hasStroke with any area reaches Act unchanged.
			return operation.Act( modifier,rect,hasStroke,area );
		}
		/// <summary>
		/// Differs from the overload above only in the last parameter; passing a Material instead
		/// of an EnumeratedPrimitive2DArea is what selects the Material form of Act.
		/// </summary>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Rect2D rect,bool hasStroke,Material material )
		{
			return operation.Act( modifier,rect,hasStroke,material );
		}
		#endregion
		#region RotatedRect2D---------------------------------------------
		/// <summary>
		/// RotatedRect2D is a separate static type, so a rotated rectangle reaches its own Act form
		/// rather than the axis-aligned Rect2D one.
		/// </summary>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,RotatedRect2D rotatedRect,bool hasStroke,EnumeratedPrimitive2DArea area )
		{
			return operation.Act( modifier,rotatedRect,hasStroke,area );
		}
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,RotatedRect2D rotatedRect,bool hasStroke,Material material )
		{
			return operation.Act( modifier,rotatedRect,hasStroke,material );
		}
		#endregion
		#region Circle2D---------------------------------------------
		/// <summary>
		/// Circle2D and Ellipse2D follow the same area-or-material pairing as the rectangles.
		/// </summary>
		[Obsolete("operation.Act(...)")]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Circle2D circle,bool hasStroke,EnumeratedPrimitive2DArea area )
		{
			return operation.Act( modifier,circle,hasStroke,area );
		}
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Circle2D circle,bool hasStroke,Material material )
		{
			return operation.Act( modifier,circle,hasStroke,material );
		}
		#endregion
		#region Ellipse2D---------------------------------------------
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Ellipse2D ellipse,bool hasStroke,EnumeratedPrimitive2DArea area )
		{
			return operation.Act( modifier,ellipse,hasStroke,area );
		}
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Ellipse2D ellipse,bool hasStroke,Material material )
		{
			return operation.Act( modifier,ellipse,hasStroke,material );
		}
		#endregion
		#region Arc2D---------------------------------------------
		/// <summary>
		/// Open curves such as arcs take neither hasStroke nor a fill argument; only the modifier
		/// and the shape reach Act.
		/// </summary>
		[Obsolete("operation.Act(...)")]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Arc2D arc )
		{
			return operation.Act( modifier,arc );
		}
		#endregion
		#region EllipticalArc2D---------------------------------------------
		[Obsolete("operation.Act(...)")]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,EllipticalArc2D ellipticalArc )
		{
			return operation.Act( modifier,ellipticalArc );
		}
		#endregion
		#region Bezier2D---------------------------------------------
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Bezier2D bezier )
		{
			return operation.Act( modifier,bezier );
		}
		#endregion
		#region Polyline2D---------------------------------------------
		/// <summary>
		/// The polyline goes to the open-curve Act form with no fill, while Polygon2D below carries
		/// hasStroke and a fill argument.
		/// </summary>
		[Obsolete("operation.Act(...)")]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Polyline2D polyline )
		{
			return operation.Act( modifier,polyline );
		}
		#endregion
		#region PolyBezier2D---------------------------------------------
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,PolyBezier2D polyBezier )
		{
			return operation.Act( modifier,polyBezier );
		}
		#endregion
		#region PolyCurve2D---------------------------------------------
		[Obsolete("operation.Act(...)")]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,PolyCurve2D polyCurve )
		{
			return operation.Act( modifier,polyCurve );
		}
		#endregion
		#region Polygon2D---------------------------------------------
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Polygon2D polygon,bool hasStroke,EnumeratedPrimitive2DArea area )
		{
			return operation.Act( modifier,polygon,hasStroke,area );
		}
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,Polygon2D polygon,bool hasStroke,Material material )
		{
			return operation.Act( modifier,polygon,hasStroke,material );
		}
		#endregion
		#region PolyBezierArea2D---------------------------------------------
		/// <summary>
		/// The area forms of PolyBezier2D and PolyCurve2D are distinct types and take the
		/// closed-shape signature, unlike their open counterparts above.
		/// </summary>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,PolyBezierArea2D polyBezierArea,bool hasStroke,EnumeratedPrimitive2DArea area )
		{
			return operation.Act( modifier,polyBezierArea,hasStroke,area );
		}
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,PolyBezierArea2D polyBezierArea,bool hasStroke,Material material )
		{
			return operation.Act( modifier,polyBezierArea,hasStroke,material );
		}
		#endregion
		#region PolyCurveArea2D---------------------------------------------
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,PolyCurveArea2D polyCurveArea,bool hasStroke,EnumeratedPrimitive2DArea area )
		{
			return operation.Act( modifier,polyCurveArea,hasStroke,area );
		}
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.Act(...)")]
		public static bool Operate( EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier,PolyCurveArea2D polyCurveArea,bool hasStroke,Material material )
		{
			return operation.Act( modifier,polyCurveArea,hasStroke,material );
		}
		#endregion
		#region Text---------------------------------------------
		/// <summary>
		/// Both rectangles share the type RotatedRect2D, so only position tells them apart:
		/// alignmentRect goes first and textRect second, and swapping them at a call site would
		/// still compile. Unlike every Operate overload, no modifier is taken.
		/// </summary>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		[Obsolete("operation.ActAsAlignedContent( alignmentRect, textRect )")]
		public static bool OperateAsText( EnumeratePrimitives2DElementOperation operation,RotatedRect2D alignmentRect,RotatedRect2D textRect )
		{
			return operation.ActAsAlignedContent( alignmentRect,textRect );
		}
		#endregion
	}
}
