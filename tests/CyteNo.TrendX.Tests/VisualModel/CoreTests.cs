using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using Xunit;

namespace CyteNo.TrendX.Tests.VisualModel
{
	/// <summary>
	/// The parts of the core that run without a concrete element: the modifier's matrices, the debug
	/// document and the model's edit and update brackets.
	/// </summary>
	public class CoreTests
	{
		[Fact]
		public void TransformGivenInTheWorldActsOnTheElementWhereItStands()
		{
			// The element's origin stands at (10, 0, 0) in the world; scaling by 2 about the world
			// origin moves the element's origin to (20, 0, 0), which is (10, 0, 0) in its own frame.
			var modifier = new OperationElementModifier(MatrixPair4.FromLocalToWorld(Matrix4.Translation(10, 0, 0)), null, false);
			Matrix4 matrix = OperationElementModifier.GetTransformMatrix3D(modifier, Matrix4.Scaling(2), null);
			var origin = new Vector3(0, 0, 0);
			origin.TransformPoint(matrix);
			Assert.Equal(10, origin.X, 9);

			// Against a base frame shifted by (10, 0, 0), the same scaling leaves the element in place.
			matrix = OperationElementModifier.GetTransformMatrix3D(modifier, Matrix4.Scaling(2), MatrixPair4.FromLocalToWorld(Matrix4.Translation(10, 0, 0)));
			origin = new Vector3(0, 0, 0);
			origin.TransformPoint(matrix);
			Assert.Equal(0, origin.X, 9);
			Assert.Null(OperationElementModifier.GetElementToWorldMatrix3D(null));
		}

		[Fact]
		public void DebugDocumentIndentsSectionsAndFormatsParagraphs()
		{
			var documentator = new DebuggeeDocumentator();
			documentator.BeginSection("layer");
			documentator.AddParagraph("Key: {0}", 3u);
			documentator.AddParagraph("pens", 1u, new[] { 2, 3 }, null);
			documentator.EndSection();
			Assert.Equal("[layer]\n\tKey: 3\n\tpens: 1, {2, 3}, (null)\n", documentator.ToString());
			Assert.Throws<InvalidOperationException>(() => documentator.EndSection());

			// A command parameter names the part its key stands for.
			var model = new Model();
			var parameter = new Part2DCommandParameter { PartKey = model.PartMap.Add(new PartItem { Name = "door" }) };
			documentator = new DebuggeeDocumentator(model);
			documentator.Add(parameter);
			Assert.Contains("パーツ 識別子: " + parameter.PartKey + " (door)\n", documentator.ToString());
		}

		[Fact]
		public void UpdateBracketsNestAndUnbalancedEndIsRefused()
		{
			var model = new Model();
			model.BeginUpdate();
			model.BeginUpdate();
			model.EndUpdate();
			Assert.True(model.IsUpdating);
			model.EndUpdate(false);
			Assert.False(model.IsUpdating);
			Assert.Throws<InvalidOperationException>(() => model.EndUpdate());
		}

		[Fact]
		public void ResourceContextMatchesItsRenderTargetTypeAndNullMatchesAll()
		{
			var context = new ResourceDisposeContext(typeof(ArgumentNullException));
			Assert.True(ResourceDisposeContext.Matches(context, typeof(ArgumentException)));
			Assert.False(ResourceDisposeContext.Matches(context, typeof(FormatException)));
			Assert.False(ResourceDisposeContext.MatchesAll(context));
			Assert.True(ResourceDisposeContext.Matches(null, typeof(FormatException)));
			Assert.True(ResourceDisposeContext.MatchesAll(null));
		}
	}
}
