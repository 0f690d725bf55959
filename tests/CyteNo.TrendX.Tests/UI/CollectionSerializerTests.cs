using System.IO;
using System.Xml;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Common;
using Xunit;
using SymbolUseElement = CyteNo.TrendX.Tests.UI.ReferenceMapTests.SymbolUseElement;

namespace CyteNo.TrendX.Tests.UI
{
	/// <summary>
	/// The part collection's item files (042 PartCollectionDialog: SaveData/LoadData): a part saved with the
	/// elements under its root and read back into a block of its own, then fitted to the model.
	/// </summary>
	public class CollectionSerializerTests
	{
		[Fact]
		public void PartIsSavedWithItsElementsAndReadBackIntoAUserBlock()
		{
			var model = new Model();
			model.LayerMap.Add(3, new LayerItem { Name = "walls" });
			uint key = model.PartMap.Add(new PartItem { Name = "door", ThumbnailSource = new byte[] { 1, 2 } });
			ElementIterator first = model.PartMap.GetElementsRoot(key).Clone();
			var outer = new SymbolUseElement { Key = 1 };
			outer.Header.Layer = 3;
			first.Insert(outer, ElementRelationship.Children);
			var inner = new SymbolUseElement { Key = 2 };
			inner.Header.Layer = 7;
			first.Clone().Insert(inner, ElementRelationship.Children);
			var next = new SymbolUseElement { Key = 3 };
			next.Header.Layer = 3;
			first.Insert(next, ElementRelationship.Next);

			var text = new StringWriter();
			var saving = new PartSerializer(model.PartMap.GetElementsRoot(key)) { PartItem = model.PartMap[key] };
			using (XmlWriter writer = XmlWriter.Create(text))
			{
				writer.WriteStartDocument();
				new DocumentStorer(saving).Save(writer);
				writer.WriteEndDocument();
			}

			using (var block = new UserElementBlock(model, "PART_ELEMENT_BLOCK_VERSION"))
			{
				var loading = new PartSerializer(block);
				using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
				{
					reader.Read();
					new DocumentLoader(loading).Load(reader);
				}
				loading.Regulate();

				Assert.Equal("door", loading.PartItem.Name);
				Assert.Equal(new byte[] { 1, 2 }, loading.PartItem.ThumbnailSource);
				var iterator = new ElementIterator(block);
				var read = new System.Collections.Generic.List<string>();
				while (iterator.SeekNext())
					read.Add(iterator.Depth + ":" + iterator.Element.Header.Layer);
				// the element on a layer that the model has keeps it; the one on a missing layer goes to layer 0
				Assert.Equal(new[] { "1:3", "2:0", "1:3" }, read);
			}
		}
	}
}
