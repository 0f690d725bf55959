using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.Tests.Elements2D
{
	/// <summary>
	/// One element made by its factory in a model's main block, with the operations a program runs on it
	/// through an element iterator: bounds, hit tests and trackers in a 2D view, moves and scaling as
	/// recorded edits.
	/// </summary>
	internal sealed class ElementBench
	{
		public readonly Model Model = new Model();
		public readonly View2D View = new View2D();
		public readonly ElementIterator Iterator;

		public ElementBench(Element element)
		{
			// A 100 by 100 pixel view of the section's 100 by 100 units around the origin.
			this.View.DeviceSize = new Vector2(100, 100);
			this.View.Camera = new Camera2D(new Vector2(0, 0), 0, new Vector2(100, 100));
			this.Iterator = new ElementIterator(this.Model.ElementBlocks.Main);
			this.Iterator.Insert(element, ElementRelationship.Children);
		}

		/// <summary>The element now at the iterator (an undo puts the recorded one back).</summary>
		public T Get<T>() where T : Element
		{
			return (T)this.Iterator.Element;
		}

		public Rect3D Bounds()
		{
			var operation = new GetBoundsElementOperation(this.Model, this.View, ElementBoundsType.Element);
			this.Iterator.Operate(operation);
			return operation.ResultBounds.Value;
		}

		public bool Hits(double x, double y, double range = 0.1)
		{
			var operation = new HitTestElementOperation(this.View, new PointHitTestParameter(new Vector2(x, y), range));
			this.Iterator.Operate(operation);
			return operation.IsMatched;
		}

		public bool Edit(string label, ElementOperation operation)
		{
			this.Model.BeginEdit(label);
			try {
				return this.Iterator.Operate(operation);
			} finally {
				this.Model.EndEdit();
			}
		}

		public bool Translate(double x, double y)
		{
			return this.Edit("move", new TranslateElementOperation(new Vector3(x, y, 0)));
		}

		public bool Scale(double scale, double originX, double originY)
		{
			return this.Edit("scale", new ScaleElementOperation(new Vector3(scale, scale, 1), new Vector3(originX, originY, 0)));
		}

		public IList<Tracker> Trackers()
		{
			var operation = new GetTrackersElementOperation(this.View);
			this.Iterator.Operate(operation);
			return operation.Trackers;
		}

		public bool Track(Tracker tracker, double x, double y, bool restricts = false)
		{
			return this.Edit("track", new TrackElementOperation(tracker, new Vector2(x, y), restricts));
		}

		public void Undo()
		{
			this.Model.UndoManager.Undo();
		}

		public void Redo()
		{
			this.Model.UndoManager.Redo();
		}
	}
}
