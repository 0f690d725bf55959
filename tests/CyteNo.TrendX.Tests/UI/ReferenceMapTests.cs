using System.Collections.Generic;
using System.IO;
using System.Xml;
using CyteNo.TrendX.VisualModel;
using Xunit;

namespace CyteNo.TrendX.Tests.UI
{
	/// <summary>
	/// The model's part and symbol maps (ReferenceMap): an item's elements under its root in the part or
	/// symbol block, copies of them, the keys that elements use, undo and the model document.
	/// </summary>
	public class ReferenceMapTests
	{
		/// <summary>An element that uses a symbol by its key, as the symbol elements do.</summary>
		public sealed class SymbolUseElement : Element, ISymbolElement
		{
			public SymbolUseElement() : base(SymbolUseElementFactory.Instance) { }

			public uint Key { get; set; }

			protected override Element CloneCore()
			{
				return new SymbolUseElement { Key = this.Key };
			}
		}

		public sealed class SymbolUseElementFactory : ElementFactory
		{
			private static readonly SymbolUseElementFactory instance = new SymbolUseElementFactory();

			public static SymbolUseElementFactory Instance
			{
				get { return instance; }
			}

			public override Element CreateElement()
			{
				return new SymbolUseElement();
			}
		}

		private static List<KeyValuePair<int, uint>> Tree(ElementIterator iterator)
		{
			var result = new List<KeyValuePair<int, uint>>();
			int depth = iterator.Depth;
			iterator.SetScope();
			while (iterator.SeekNext())
				result.Add(new KeyValuePair<int, uint>(iterator.Depth - depth, ((IReferenceElement)iterator.Element).Key));
			iterator.ResetScope();
			return result;
		}

		private static uint AddPartWithElements(Model model)
		{
			uint key = model.PartMap.Add(new PartItem { Name = "door" });
			ElementIterator root = model.PartMap.GetElementsRoot(key);
			ElementIterator first = root.Clone();
			first.Insert(new SymbolUseElement { Key = 1 }, ElementRelationship.Children);
			ElementIterator child = first.Clone();
			child.Insert(new SymbolUseElement { Key = 2 }, ElementRelationship.Children);
			first.Insert(new SymbolUseElement { Key = 3 }, ElementRelationship.Next);
			return key;
		}

		[Fact]
		public void PartElementsAreCopiedWithTheirStructureAndGoWithThePart()
		{
			var model = new Model();
			uint key = AddPartWithElements(model);

			var target = new ElementIterator(model.ElementBlocks.Main);
			target.Insert(new SymbolUseElement { Key = 9 }, ElementRelationship.Children);
			model.PartMap.CopyElements(key, target, ElementRelationship.Children);

			Assert.Equal(9u, ((IReferenceElement)target.Element).Key);
			Assert.Equal(new[] { Pair(1, 1), Pair(2, 2), Pair(1, 3) }, Tree(target));
			Assert.Equal(Tree(model.PartMap.GetElementsRoot(key)), Tree(target));

			Assert.True(model.PartMap.Remove(key));
			Assert.Null(model.PartMap.GetElementsRoot(key));
			Assert.False(model.ElementBlocks.Part.HasElements);
			Assert.Throws<KeyNotFoundException>(() => model.PartMap.CopyElements(key, target, ElementRelationship.Children));
		}

		[Fact]
		public void KeysInUseAreThoseThatTheModelsSymbolElementsName()
		{
			var model = new Model();
			uint used = model.SymbolMap.Add(new SymbolItem { Name = "used" });
			uint inPart = model.SymbolMap.Add(new SymbolItem { Name = "in a part" });
			model.SymbolMap.Add(new SymbolItem { Name = "unused" });

			new ElementIterator(model.ElementBlocks.Main).Insert(new SymbolUseElement { Key = used }, ElementRelationship.Children);
			uint part = model.PartMap.Add(new PartItem());
			model.PartMap.GetElementsRoot(part).Insert(new SymbolUseElement { Key = inPart }, ElementRelationship.Children);

			Assert.Equal(new HashSet<uint> { used, inPart }, model.SymbolMap.GetKeys());
			Assert.Empty(model.PartMap.GetKeys());
		}

		[Fact]
		public void AddingAndRenamingAreUndone()
		{
			var model = new Model();
			model.BeginEdit("add");
			uint key = AddPartWithElements(model);
			model.EndEdit();
			model.BeginEdit("rename");
			model.PartMap[key].Name = "window";
			model.EndEdit();

			model.UndoManager.Undo();
			Assert.Equal("door", model.PartMap[key].Name);
			model.UndoManager.Undo();
			Assert.Empty(model.PartMap);
			Assert.False(model.ElementBlocks.Part.HasElements);
		}

		[Fact]
		public void PartsAndTheirElementsAreSavedWithTheModel()
		{
			var model = new Model();
			uint key = AddPartWithElements(model);
			model.PartMap[key].ThumbnailSource = new byte[] { 1, 2, 3 };

			var text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text))
			{
				writer.WriteStartDocument();
				new DocumentStorer(new ModelSerializer(model)).Save(writer);
				writer.WriteEndDocument();
			}
			var loaded = new Model();
			using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
			{
				reader.Read();
				new DocumentLoader(new ModelSerializer(loaded)).Load(reader);
			}

			Assert.Equal("door", loaded.PartMap[key].Name);
			Assert.Equal(new byte[] { 1, 2, 3 }, loaded.PartMap[key].ThumbnailSource);
			Assert.Equal(new[] { 1, 2, 1 }, Tree(loaded.PartMap.GetElementsRoot(key)).ConvertAll(pair => pair.Key));
		}

		private static KeyValuePair<int, uint> Pair(int depth, uint key)
		{
			return new KeyValuePair<int, uint>(depth, key);
		}
	}
}
