using System;
using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using Xunit;

namespace CyteNo.TrendX.Tests.VisualModel
{
	/// <summary>
	/// The rules of the element operations that run without a concrete element: what each gathers from
	/// the values an element hands it, and what it writes back into an element's fields.
	/// </summary>
	public class OperationTests
	{
		[Fact]
		public void TextGoesOnlyToElementsOfItsLineKindWhileAlignmentGoesToAll()
		{
			var get = new GetTextElementOperation(null);
			get.Add("one", true, TextAlignment.TopLeft, false);
			get.Add("two\nlines", TextAlignment.Center, true);
			Assert.Equal("one", get.SingleLineText.Value);
			Assert.Equal("two\nlines", get.MultilineText.Value);
			Assert.True(get.Alignment.IsPlural);

			var set = new SetTextElementOperation(true, "new", null, TextAlignment.BottomRight, false);
			string text = "old";
			bool fits = true;
			TextAlignment alignment = TextAlignment.Center;
			Assert.True(set.Apply(ref text, ref fits, ref alignment, true));
			Assert.Equal("old", text);
			Assert.Equal(TextAlignment.BottomRight, alignment);
			Assert.True(fits);
			set.Apply(ref text, ref alignment, false);
			Assert.Equal("new", text);

			var nothing = new SetTextElementOperation(false, "ignored", null, null, false);
			Assert.False(nothing.Apply(ref text, ref alignment, false));
		}

		[Fact]
		public void PensAreCollectedOnceAndStopWhenAllDiffer()
		{
			var colors = new List<uint>();
			var operation = new GetPensElementOperation(null, null, colors, true);
			operation.Add(1, 2, 5);
			operation.Add(1, null, 5);
			Assert.Equal(new uint[] { 5 }, colors);
			Assert.True(operation.Thickness.IsSingular);
			Assert.Equal(1, operation.DashStyle.Count);

			operation.Add(2, 3, 6);
			Assert.True(operation.Aborts);
		}

		[Fact]
		public void MaterialTypeIsGatheredAndSetReplacesOrRemovesTheMaterial()
		{
			var collected = new List<Material>();
			var get = new GetMaterial2DElementOperation(collected, false);
			get.AddMaterial(new SystemSolidMaterial(0xff112233));
			get.AddMaterial(null);
			Assert.Single(collected);
			Assert.Equal(typeof(SystemSolidMaterial), get.MaterialType.Value);
			Assert.Equal(0xff112233u, ((SystemSolidMaterial)get.CreateMaterial()).Color);

			var withNone = new GetMaterial3DElementOperation(true);
			withNone.AddMaterial(new SystemSolidMaterial());
			withNone.AddMaterial(null);
			Assert.True(withNone.MaterialType.IsPlural);
			Assert.Null(withNone.CreateMaterial());

			Material material = null;
			new SetMaterial2DElementOperation(typeof(SystemSolidMaterial), null).UpdateMaterial(ref material);
			Assert.IsType<SystemSolidMaterial>(material);
			new SetMaterial2DElementOperation(null, null).UpdateMaterial(ref material);
			Assert.Null(material);
			Assert.Throws<ArgumentException>(() => new SetMaterial3DElementOperation(typeof(string), null));
		}

		[Fact]
		public void MoveAndScaleActWhereTheElementStands()
		{
			// The element's frame is turned by a quarter turn: a move along the section's X runs along
			// the element's -Y, and scaling about a section point keeps that point.
			var modifier = new OperationElementModifier(null, MatrixPair2D.FromLocalToWorld(Matrix2D.Rotation(AngleType.Pi / 2)), false);
			Vector2 move = new TranslateElementOperation(new Vector3(3, 0, 0)).GetTranslationVector2D(modifier);
			Assert.Equal(0, move.X, 9);
			Assert.Equal(-3, move.Y, 9);

			Matrix2D scaling = new ScaleElementOperation(new Vector3(2, 2, 1), new Vector3(0, 5, 0)).GetScalingMatrix2D(modifier);
			var fixedPoint = new Vector2(5, 0);
			fixedPoint.TransformPoint(scaling);
			Assert.Equal(5, fixedPoint.X, 9);
			Assert.Equal(0, fixedPoint.Y, 9);
		}

		[Fact]
		public void EditDimensionsAreCarriedToTheSectionAndRefuseValuesTheyCantTake()
		{
			var operation = new GetEditDimensionsElementOperation();
			Matrix2D toSection = Matrix2D.Translation(10, 0);
			operation.AddLineDimension(DimensionPurpose.Length, null, 4, false, false, 0, toSection, new Vector2(0, 0), new Vector2(2, 0), -4, new Vector2(0, 1));
			operation.AddArcDimension(DimensionPurpose.Arc, null, 1, -AngleType.Pi, AngleType.Pi, false, 1, null, new Arc2D(new Vector2(0, 0), 2, new AngleRange(0, 1)));

			var line = Assert.IsType<LineEditDimension>(operation.Dimensions[0]);
			Assert.Equal(10, line.Line.Origin.X, 9);
			Assert.Equal(6, line.Line.End.X, 9);
			Assert.Equal(-4, line.Length, 9);
			Assert.False(line.IsAngle);
			Assert.Throws<ArgumentException>(() => new EditDimensionElementOperation(line, EditDimensionHitTestResult.End, -1));
			Assert.Throws<ArgumentException>(() => new EditDimensionElementOperation(line, EditDimensionHitTestResult.End, 0));
			Assert.Equal(3, new EditDimensionElementOperation(line, EditDimensionHitTestResult.End, 3).EditedValue);

			var arc = Assert.IsType<ArcEditDimension>(operation.Dimensions[1]);
			Assert.True(arc.IsAngle);
			Assert.Equal(1u, arc.Tag);
			Assert.NotNull(new EditDimensionElementOperation(arc, EditDimensionHitTestResult.Value, -1));
			Assert.Throws<ArgumentException>(() => new EditDimensionElementOperation(arc, EditDimensionHitTestResult.Value, 4));
		}

		[Fact]
		public void GeometryQueriesDoNotNest()
		{
			var model = new Model();
			var state = default(GeometryQueryState);
			Assert.Throws<InvalidOperationException>(() => model.EndGeometryQuery(ref state));
			model.BeginGeometryQuery(null, new Rect2DGeometryQueryRange(new Rect2D(0, 0, 1, 1)), state);
			Assert.Throws<InvalidOperationException>(() => model.BeginGeometryQuery(null, new Rect2DGeometryQueryRange(new Rect2D(0, 0, 1, 1)), state));
			model.EndGeometryQuery(ref state);
			Assert.Throws<InvalidOperationException>(() => model.EndGeometryQuery(ref state));
		}
	}
}
