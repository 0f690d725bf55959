using System;
using System.IO;
using System.Xml;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using Xunit;

namespace CyteNo.TrendX.Tests.VisualModel
{
	/// <summary>
	/// The model document saved to XML and loaded back through DocumentStorer, DocumentLoader and
	/// ModelSerializer. Saving and loading elements needs concrete elements, so the element tests cover it.
	/// </summary>
	public class DocumentTests
	{
		private static string Save(Model model)
		{
			var text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text)) {
				writer.WriteStartDocument();
				new DocumentStorer(new ModelSerializer(model)).Save(writer);
				writer.WriteEndDocument();
			}
			return text.ToString();
		}

		private static void Load(Model model, string xml)
		{
			using (XmlReader reader = XmlReader.Create(new StringReader(xml))) {
				reader.Read();
				new DocumentLoader(new ModelSerializer(model)).Load(reader);
			}
		}

		[Fact]
		public void SavedDocumentNamesItsFormatAndVersionAndLoadsIntoAnotherModel()
		{
			var model = new Model();
			model.ApplicationInformation.DocumentFormatVersion = 3;
			string xml = Save(model);

			var document = new XmlDocument();
			document.LoadXml(xml);
			Assert.Equal("model", document.DocumentElement.Name);
			Assert.Equal("TrendX.NET", document.DocumentElement.GetAttribute("format"));
			Assert.Equal("3", document.DocumentElement.GetAttribute("version"));

			var loaded = new Model();
			loaded.ApplicationInformation.DocumentFormatVersion = 3;
			Load(loaded, xml);
			Assert.False(loaded.ElementBlocks.Main.HasElements);
		}

		[Fact]
		public void DocumentOfAnotherFormatOrRootIsRefused()
		{
			var model = new Model();
			Assert.Throws<FormatException>(() => Load(model, "<model format=\"Other\" version=\"0\"/>"));
			Assert.Throws<FormatException>(() => Load(model, "<symbols format=\"TrendX.NET\" version=\"0\"/>"));
			Assert.Throws<FormatException>(() => Load(model, "<model format=\"TrendX.NET\"/>"));
		}

		[Fact]
		public void NewerVersionIsRefusedOnlyWhileTheVersionIsValidated()
		{
			const string newer = "<model format=\"TrendX.NET\" version=\"5\"><main/></model>";
			var model = new Model();
			model.ApplicationInformation.DocumentFormatVersion = 4;
			Assert.Throws<FormatException>(() => Load(model, newer));

			model.ApplicationInformation.ValidatesDocumentFormatVersion = false;
			Load(model, newer);
		}

		[Fact]
		public void ElementWhoseNameHasNoFactoryIsSkipped()
		{
			var model = new Model();
			Load(model, "<model format=\"TrendX.NET\" version=\"0\"><main><NoSuchElement layer=\"2\"/></main></model>");
			Assert.False(model.ElementBlocks.Main.HasElements);
		}

		[Fact]
		public void MaterialIsSavedUnderItsTypeAndLoadedBackWithFrameAndFeel()
		{
			var material = new SystemSolidMaterial(0xff112233u) { FrameIsVisible = false, Feel = new MaterialFeel { DiffuseRatio = 0.5f, Reflective = 0.25f } };
			var storer = new DocumentStorer(new ModelSerializer(new Model()));
			XmlElement root = storer.Document.CreateElement("element");
			storer.Document.AppendChild(root);
			material.Save(storer, root, "material");

			var loader = new DocumentLoader(new ModelSerializer(new Model()));
			var loaded = (SystemSolidMaterial)Material.Load(loader, (XmlElement)root.FirstChild);
			Assert.Equal(0xff112233u, loaded.Color);
			Assert.False(loaded.FrameIsVisible);
			Assert.Equal(0.5f, loaded.Feel.DiffuseRatio);
			Assert.Equal(0.25f, loaded.Feel.Reflective);
			Assert.Equal(1f, loaded.Feel.AmbientRatio);
			Assert.True(loaded.IsApplicationSpecific);

			((XmlElement)root.FirstChild).SetAttribute("type", "CyteNo.TrendX.VisualModel.NoSuchMaterial");
			Assert.Null(Material.Load(loader, (XmlElement)root.FirstChild));
		}

		[Fact]
		public void TextParameterTakesTheLegacyMultilineInsertMethodAsItsMultilineInputMethod()
		{
			var loader = new DocumentLoader(new ModelSerializer(new Model()));
			XmlElement element = loader.Document.CreateElement("text");
			element.SetAttribute("MultilineInsertMethod", "Baseline");
			var parameter = new Text2DCommandParameter();
			parameter.Load(loader, element);
			Assert.Equal(TextInputMethod.Baseline, parameter.MultilineInputMethod);
			Assert.Equal("文字列を入力してください。", parameter.SingleLineText);
		}

		[Fact]
		public void TitleGoesThroughTheDocumentAndItsEditsAreUndone()
		{
			var model = new Model();
			model.BeginEdit("title");
			model.Title = new ModelTitle { DrawingTitle = "plan", DrawingYear = 2024 };
			model.EndEdit();
			model.BeginEdit("rename");
			model.Title.DrawingTitle = "elevation";
			model.EndEdit();

			var loaded = new Model();
			Load(loaded, Save(model));
			Assert.Equal("elevation", loaded.Title.DrawingTitle);
			Assert.Equal(2024, loaded.Title.DrawingYear);
			Assert.Equal("", loaded.Title.ProjectName);

			model.UndoManager.Undo();
			Assert.Equal("plan", model.Title.DrawingTitle);
			model.UndoManager.Undo();
			Assert.Null(model.Title);
			model.UndoManager.Redo();
			Assert.Equal("plan", model.Title.DrawingTitle);
		}
	}
}
