/*
 * Produces trackers for rectangles, rotated rectangles and text boxes by sending positions and
 * numeric tags to a GetTrackersElementOperation through AddTracker. Every public path ends in one
 * private helper. That helper takes four corner points, optionally passes them through a Matrix2D,
 * derives the edge midpoints and the center, and adds them with tags at fixed offsets from a
 * caller-chosen baseTag. The modifier overloads only turn an OperationElementModifier into a
 * nullable element-to-section matrix and delegate to the matrix overloads. Obsolete wrappers at
 * the end forward older names, some with baseTag fixed at 0.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	public static class GetTrackers2DElementImplementer
	{
		/// <summary>
		/// Tags relative to baseTag: corners 0 to 3 keep their array index, edge midpoints take 4
		/// (corners 0-1), 5 (1-2), 6 (2-3) and 7 (3-0), the center 8 and the outer tracker 9.
		/// cornerPoints needs at least four entries or indexing throws IndexOutOfRangeException.
		/// outerIndex 0 adds no outer tracker, 1 and 2 choose the shift direction, and any other
		/// nonzero value adds it unshifted.
		/// </summary>
		static void AddFrameAndCenterAndMidPoints( GetTrackersElementOperation operation,Matrix2D? matrix,TrackerType frameType,TrackerType verticesType,Vector2[] cornerPoints,int outerIndex,Vector2 outerPoint,uint baseTag )
		{
			// The matrix step runs on the corners and the outer point before any midpoint or the
			// center is derived, so derived points come from the same coordinates as the corners;
			// a null matrix leaves the points as given.
			if( matrix.HasValue )
			{
				cornerPoints[0].TransformPoint( matrix.Value );
				cornerPoints[1].TransformPoint( matrix.Value );
				cornerPoints[2].TransformPoint( matrix.Value );
				cornerPoints[3].TransformPoint( matrix.Value );
				outerPoint.TransformPoint( matrix.Value );
			}
			// Example with corners (0,0), (4,0), (4,2), (0,2): p01=(2,0), p12=(4,1), p23=(2,2),
			// p30=(0,1). The center is the midpoint of diagonal 0-2, giving (2,1).
			Vector2 p01=(cornerPoints[0]+cornerPoints[1])/2;
			Vector2 p12=(cornerPoints[1]+cornerPoints[2])/2;
			Vector2 p23=(cornerPoints[2]+cornerPoints[3])/2;
			Vector2 p30=(cornerPoints[3]+cornerPoints[0])/2;
			Vector2 pc=(cornerPoints[0]+cornerPoints[2])/2;
			// Keeps the position before the shift; it is passed with the outer tracker as its Line
			// reference, tying the moved tracker to where it started.
			Vector2 outerReference=outerPoint;
			// The shift is a quarter of the vector between the midpoints of edges 1-2 and 3-0.
			// With the corners above and outer point (2,1), index 2 adds (1,0) giving (3,1), and
			// index 1 adds (-1,0) giving (1,1).
			switch( outerIndex )
			{
			case 1:
				outerPoint+=(p30-p12)/4;
				break;
			case 2:
				outerPoint+=(p12-p30)/4;
				break;
			}
			TrackerType type;
			type=frameType;
			operation.AddTracker( type,cornerPoints[2],baseTag+2 );
			operation.AddTracker( type,cornerPoints[3],baseTag+3 );
			operation.AddTracker( type,cornerPoints[1],baseTag+1 );
			operation.AddTracker( type,cornerPoints[0],baseTag+0 );

			type=verticesType;
			operation.AddTracker( type,p23,baseTag+6 );
			operation.AddTracker( type,p12,baseTag+5 );
			operation.AddTracker( type,p30,baseTag+7 );
			operation.AddTracker( type,p01,baseTag+4 );

			type=TrackerType.Center;
			operation.AddTracker( type,pc,baseTag+8 );

			if( outerIndex!=0 )
			{
				type=TrackerType.OuterAuxiliary;
				operation.AddTracker( type,outerPoint,baseTag+9,outerReference,TrackerReferenceType.Line );
			}
		}

		/// <summary>
		/// outerIndex 0 means the Vector2.Zero outer point is never added, so a Rect2D gets nine
		/// trackers, tags baseTag+0 to baseTag+8.
		/// </summary>
		public static void AddRectTrackers( GetTrackersElementOperation operation,Matrix2D? matrix,Rect2D rect,uint baseTag )
		{
			AddFrameAndCenterAndMidPoints( operation,matrix,TrackerType.PointFraming,TrackerType.Point,rect.Points,0,Vector2.Zero,baseTag );
		}
		public static void AddRotatedRectTrackers( GetTrackersElementOperation operation,Matrix2D? matrix,RotatedRect2D rotatedRect,uint baseTag )
		{
			// Starting from rotatedRect.Center with outerIndex 2 gives center+(p12-p30)/4. When
			// Center lies midway between p12 and p30, that is halfway from the center to the
			// midpoint of edge 1-2.
			AddFrameAndCenterAndMidPoints( operation,matrix,TrackerType.PointFraming,TrackerType.Point,rotatedRect.Points,2,rotatedRect.Center,baseTag );
		}
		public static void AddRectTrackers( GetTrackersElementOperation operation,OperationElementModifier modifier,Rect2D rect,uint baseTag )
		{
			// A null matrix from GetElementToSectionMatrix2D flows on and leaves the corners
			// untransformed.
			Matrix2D? matrix=OperationElementModifier.GetElementToSectionMatrix2D( modifier );
			AddRectTrackers( operation,matrix,rect,baseTag );
		}
		public static void AddRotatedRectTrackers( GetTrackersElementOperation operation,OperationElementModifier modifier,RotatedRect2D rotatedRect,uint baseTag )
		{
			Matrix2D? matrix=OperationElementModifier.GetElementToSectionMatrix2D( modifier );
			AddRotatedRectTrackers( operation,matrix,rotatedRect,baseTag );
		}
		#region Text---------------------------------------------
		public static void AddTextTrackers( GetTrackersElementOperation operation,Matrix2D? matrix,RotatedRect2D alignmentRect,bool fitsAlignmentRect,TextAlignment alignment,uint baseTag )
		{
			TrackerType frameType,verticesType;
			int outerIndex;
			// When the text fits its alignment rectangle, corners and edge midpoints are all added
			// as TrackerType.Center instead of PointFraming and Point.
			if( fitsAlignmentRect )
			{
				frameType=TrackerType.Center;
				verticesType=TrackerType.Center;
			}
			else
			{
				frameType=TrackerType.PointFraming;
				verticesType=TrackerType.Point;
			}
			// The byte cast and mask keep only the two low bits, so higher bits do not affect the
			// choice. A masked value equal to Right gives outerIndex 1 and every other value gives
			// 2, so text always gets an outer tracker.
			TextAlignment renewedAlignment=( TextAlignment )( ( byte )alignment&3 );
			switch( renewedAlignment )
			{
			case TextAlignment.Right:
				outerIndex=1;
				break;
			default:
				outerIndex=2;
				break;
			}
			// The outer tracker starts at the alignment origin rather than the rectangle center.
			// It is then moved a quarter span toward edge 3-0 for Right, or toward edge 1-2
			// otherwise.
			Vector2 origin=TextUtility.GetAlignmentOrigin( alignmentRect,alignment );
			AddFrameAndCenterAndMidPoints( operation,matrix,frameType,verticesType,alignmentRect.Points,outerIndex,origin,baseTag );
		}
		/// <summary>
		/// One tracker at the alignment origin with tag baseTag+10, just past the offsets
		/// AddTextTrackers uses, so both can share a baseTag. The matrix goes to an AddTracker
		/// overload instead of being applied here.
		/// </summary>
		public static void AddTextOriginTracker( GetTrackersElementOperation operation,Matrix2D? matrix,RotatedRect2D alignmentRect,TextAlignment alignment,uint baseTag )
		{
			TrackerType type=TrackerType.PointFraming;
			Vector2 origin=TextUtility.GetAlignmentOrigin( alignmentRect,alignment );
			operation.AddTracker( matrix,type,origin,baseTag+10 );
		}
		public static void AddTextTrackers( GetTrackersElementOperation operation,OperationElementModifier modifier,RotatedRect2D alignmentRect,bool fitsAlignmentRect,TextAlignment alignment,uint baseTag )
		{
			Matrix2D? matrix=OperationElementModifier.GetElementToSectionMatrix2D( modifier );
			AddTextTrackers( operation,matrix,alignmentRect,fitsAlignmentRect,alignment,baseTag );
		}
		public static void AddTextOriginTracker( GetTrackersElementOperation operation,OperationElementModifier modifier,RotatedRect2D alignmentRect,TextAlignment alignment,uint baseTag )
		{
			Matrix2D? matrix=OperationElementModifier.GetElementToSectionMatrix2D( modifier );
			AddTextOriginTracker( operation,matrix,alignmentRect,alignment,baseTag );
		}
		#endregion

		#region 旧メソッド---------------------------------------------
		/// <summary>
		/// These wrappers forward unchanged to the Add methods; the ones without a baseTag
		/// parameter pass 0.
		/// </summary>
		[Obsolete( "AddRectTrackers(operation,matrix,rect,baseTag)" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static void GetRectTrackers( GetTrackersElementOperation operation,Matrix2D? matrix,Rect2D rect,uint baseTag )
		{
			AddRectTrackers( operation,matrix,rect,baseTag );
		}

		[Obsolete( "AddRectTrackers(operation,matrix,rotatedRect,baseTag)" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static void GetRotatedRectTrackers( GetTrackersElementOperation operation,Matrix2D? matrix,RotatedRect2D rotatedRect,uint baseTag )
		{
			// Forwards to AddRotatedRectTrackers, so the shifted outer tracker is included.
			AddRotatedRectTrackers( operation,matrix,rotatedRect,baseTag );
		}
		[Obsolete( "AddRectTrackers(operation,modifier,rect,baseTag)" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static void GetRectTrackers( GetTrackersElementOperation operation,OperationElementModifier modifier,Rect2D rect,uint baseTag )
		{
			AddRectTrackers( operation,modifier,rect,baseTag );
		}
		[Obsolete( "AddRotatedRectTrackers(operation,modifier,rotatedRect,baseTag)" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static void GetRotatedRectTrackers( GetTrackersElementOperation operation,OperationElementModifier modifier,RotatedRect2D rotatedRect,uint baseTag )
		{
			AddRotatedRectTrackers( operation,modifier,rotatedRect,baseTag );
		}
		[Obsolete( "AddRectTrackers(operation,modifier,rect,0)" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static void GetRectTrackers( GetTrackersElementOperation operation,OperationElementModifier modifier,Rect2D rect )
		{
			AddRectTrackers( operation,modifier,rect,0 );
		}
		[Obsolete( "AddRotatedRectTrackers(operation,modifier,rotatedRect,0)" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static void GetRotatedRectTrackers( GetTrackersElementOperation operation,OperationElementModifier modifier,RotatedRect2D rotatedRect )
		{
			AddRotatedRectTrackers( operation,modifier,rotatedRect,0 );
		}
		#region Text
		[Obsolete( "AddTextTrackers(operation,modifier,alignmentRect,fitsAlignmentRect,alignment,baseTag)" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static void GetTextTrackers( GetTrackersElementOperation operation,OperationElementModifier modifier,RotatedRect2D alignmentRect,bool fitsAlignmentRect,TextAlignment alignment,uint baseTag )
		{
			AddTextTrackers( operation,modifier,alignmentRect,fitsAlignmentRect,alignment,baseTag );
		}
		[Obsolete( "AddTextOriginTracker(operation,modifier,alignmentRect,alignment,baseTag)" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static void GetTextOriginTracker( GetTrackersElementOperation operation,OperationElementModifier modifier,RotatedRect2D alignmentRect,TextAlignment alignment,uint baseTag )
		{
			AddTextOriginTracker( operation,modifier,alignmentRect,alignment,baseTag );
		}
		[Obsolete( "GetTextTrackers(operation,modifier,alignmentRect,fitsAlignmentRect,alignment,0)" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static void GetTextTrackers( GetTrackersElementOperation operation,OperationElementModifier modifier,RotatedRect2D alignmentRect,bool fitsAlignmentRect,TextAlignment alignment )
		{
			// Calls AddTextTrackers directly with baseTag 0, so tags run from 0 to 9.
			AddTextTrackers( operation,modifier,alignmentRect,fitsAlignmentRect,alignment,0 );
		}
		[Obsolete( "AddTextOriginTracker(operation,modifier,alignmentRect,alignment,0)" )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public static void GetTextOriginTracker( GetTrackersElementOperation operation,OperationElementModifier modifier,RotatedRect2D alignmentRect,TextAlignment alignment )
		{
			AddTextOriginTracker( operation,modifier,alignmentRect,alignment,0 );
		}
		#endregion
		#endregion
	}
}
