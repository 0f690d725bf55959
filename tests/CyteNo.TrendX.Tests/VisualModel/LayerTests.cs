using System.IO;
using System.Linq;
using System.Xml;
using CyteNo.TrendX.VisualModel;
using Xunit;

namespace CyteNo.TrendX.Tests.VisualModel
{
	/// <summary>
	/// The model's layer settings: edited under the model's undo manager and carried by the document.
	/// </summary>
	public class LayerTests
	{
		[Fact]
		public void LayersAddedAndChangedInAnEditAreUndoneAndRedone()
		{
			var model = new Model();
			model.BeginEdit("layers");
			model.LayerMap.Add(2, new LayerItem { Name = "walls" });
			model.EndEdit();

			model.BeginEdit("hide");
			model.LayerMap[2].IsVisible = false;
			model.LayerMap[2].RenderOrder = 4;
			model.EndEdit();
			Assert.True(model.LayerMap.HasRenderOrder);

			model.UndoManager.Undo();
			Assert.True(model.LayerMap[2].IsVisible);
			Assert.False(model.LayerMap.HasRenderOrder);
			model.UndoManager.Undo();
			Assert.False(model.LayerMap.ContainsKey(2));

			model.UndoManager.Redo();
			model.UndoManager.Redo();
			Assert.Equal("walls", model.LayerMap[2].Name);
			Assert.False(model.LayerMap[2].IsVisible);
		}

		[Fact]
		public void LayersOfTheThreeMapsGoThroughTheDocument()
		{
			var model = new Model();
			model.LayerMap.Add(0, new LayerItem { Name = "base", IsSearchable = false, Purpose = LayerPurpose.Assistant });
			model.LayerMap.Add(7, new LayerItem { Color = 0xff00ff00u, IsVisible = false, RegularPenThickness = 3, RenderOrder = 2 });
			model.UserLayer1Map.Add(1, new LayerItem { Name = "user", IsSnappable = false });

			var text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text))
				new DocumentStorer(new ModelSerializer(model)).Save(writer);
			var loaded = new Model();
			loaded.LayerMap.Add(9, new LayerItem { Name = "replaced" });
			using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString()))) {
				reader.Read();
				new DocumentLoader(new ModelSerializer(loaded)).Load(reader);
			}

			Assert.Equal(new uint[] { 0, 7 }, loaded.LayerMap.Select(pair => pair.Key).OrderBy(key => key));
			LayerItem baseLayer = loaded.LayerMap[0], hidden = loaded.LayerMap[7], user = loaded.UserLayer1Map[1];
			Assert.Equal("base", baseLayer.Name);
			Assert.False(baseLayer.IsSearchable);
			Assert.True(baseLayer.IsVisible);
			Assert.Equal(LayerPurpose.Assistant, baseLayer.Purpose);
			Assert.Equal(0xff00ff00u, hidden.Color);
			Assert.False(hidden.IsVisible);
			Assert.Equal(3u, hidden.RegularPenThickness);
			Assert.Equal(2u, hidden.RenderOrder);
			Assert.Equal("user", user.Name);
			Assert.False(user.IsSnappable);
			Assert.Empty(loaded.UserLayer0Map);
		}
	
		[Fact]
		public void LayerSetsAreUndoneWithTheirLayersAndGoThroughTheDocument()
		{
			var model = new Model();
			model.BeginEdit("sets");
			var set = new LayerSet("plan");
			model.LayerSets.Add(set);
			set.Items.Add(new LayerSetItem(2));
			set.Items.Add(new LayerSetItem(5));
			model.EndEdit();

			model.BeginEdit("edit");
			set.Name = "renamed";
			set.Items.RemoveAt(0);
			model.EndEdit();
			model.UndoManager.Undo();
			Assert.Equal("plan", model.LayerSets[0].Name);
			Assert.Equal(new uint[] { 2, 5 }, model.LayerSets[0].Items.Select(item => item.Layer));

			model.BeginEdit("remove");
			model.LayerSets.RemoveAt(0);
			model.EndEdit();
			model.UndoManager.Undo();
			Assert.Equal(new uint[] { 2, 5 }, model.LayerSets[0].Items.Select(item => item.Layer));

			var text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text))
				new DocumentStorer(new ModelSerializer(model)).Save(writer);
			var loaded = new Model();
			using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString()))) {
				reader.Read();
				new DocumentLoader(new ModelSerializer(loaded)).Load(reader);
			}
			Assert.Equal("plan", loaded.LayerSets.Single().Name);
			Assert.Equal(new uint[] { 2, 5 }, loaded.LayerSets[0].Items.Select(item => item.Layer));
		}
	}
}
