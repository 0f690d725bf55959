using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using CyteNo.TrendX.VisualModel.CollectionFiles;
using Xunit;

namespace CyteNo.TrendX.Tests.CollectionFiles
{
	// Collection files are SQL Server Compact databases on disk (the stand-in keeps them as SQLite
	// files). The tables the part and symbol files' given SQL makes don't match their LINQ to SQL
	// classes, so each stops where its SQL stops. Items stop under Mono in any case: CollectionFile.ItemInformation
	// holds a WPF BitmapSource, so the class doesn't load without PresentationCore.
	public class CollectionFileTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "collection-files-" + Guid.NewGuid().ToString("N"));

		public CollectionFileTests()
		{
			Directory.CreateDirectory(this.folder);
		}

		public void Dispose()
		{
			Directory.Delete(this.folder, true);
		}

		string PathOf(string name)
		{
			return Path.Combine(this.folder, name);
		}

		static void Execute(string path, params string[] statements)
		{
			using (var connection = new SqlCeConnection("Data Source = \"" + path + "\"")) {
				connection.Open();
				foreach (string statement in statements)
					new SqlCeCommand(statement, connection, null).ExecuteNonQuery();
			}
		}

		static long Count(string path, string table)
		{
			using (var connection = new SqlCeConnection("Data Source = \"" + path + "\"")) {
				connection.Open();
				return Convert.ToInt64(new SqlCeCommand("SELECT COUNT(*) FROM " + table, connection, null).ExecuteScalar());
			}
		}

		// A database with the tables that the part file's LINQ to SQL classes (Group, Part) map.
		static void CreateMappedPartFile(string path)
		{
			using (var engine = new SqlCeEngine("Data Source = \"" + path + "\""))
				engine.CreateDatabase();
			Execute(path,
				"CREATE TABLE [Group] ([GroupId] [int] IDENTITY,[Name] [nvarchar](50) NOT NULL)",
				"CREATE TABLE [Part] ([PartId] [int] IDENTITY,[GroupId] [int] NOT NULL,[Name] [nvarchar](50) NOT NULL,[Description] [nvarchar](100) NULL,[Thumbnail] [image] NULL,[Data] [image] NULL)");
		}

		// The part file's SQL makes [Groups] and [Parts], then inserts its version into
		// [CreationInformation], which it never creates: Create fails and deletes the file.
		[Fact]
		public void CreatingAPartFileStopsAtTheMissingCreationInformationTable()
		{
			var file = new PartCollectionFile(this.PathOf("parts.sdf"));

			var e = Assert.Throws<SqlCeException>(() => file.Create());

			Assert.Contains("CreationInformation", e.Message);
			Assert.False(File.Exists(this.PathOf("parts.sdf")));
			Assert.False(file.CheckDatabase());
		}

		// The symbol file's SQL is hidden (DecodeString("", n) gives empty statements).
		[Fact]
		public void CreatingASymbolFileStopsAtItsHiddenSql()
		{
			var file = new SymbolCollectionFile(this.PathOf("symbols.sdf"));

			Assert.Throws<InvalidOperationException>(() => file.Create());

			Assert.False(File.Exists(this.PathOf("symbols.sdf")));
		}

		// The material file's SQL makes [group] and [material] as its classes map them.
		[Fact]
		public void AMaterialFileIsCreatedReopenedAndAddsAndDeletesGroups()
		{
			string path = this.PathOf("materials.sdf");
			var file = new MaterialCollectionFile(path);

			file.Create();
			Assert.True(file.CheckDatabase());

			using (var reopened = new MaterialCollectionFile(path)) {
				Assert.True(reopened.CheckDatabase());
				reopened.Open(true);
				reopened.AddGroup(new CollectionFile.GroupInformation("Floors"));
				int walls = reopened.AddGroup(new CollectionFile.GroupInformation("Walls"));
				reopened.Close();
				Execute(path, "INSERT INTO [material] ([GroupId],[name]) VALUES (" + walls + ",'Brick')");

				reopened.Open(true);
				reopened.DeleteGroups(new[] { walls });
				Assert.Equal(new[] { "Floors" }, reopened.GetGroups().Select(g => g.Name));
			}
			Assert.Equal(0, Count(path, "[material]"));
		}

		// In a file laid out as its classes map, the part file's group jobs run through LINQ to SQL.
		// As in 042's CollectionDialog, the file is opened with a transaction and closed without
		// committing it: what each SubmitChanges committed stays.
		[Fact]
		public void APartFileInTheLayoutOfItsClassesAddsRenamesAndDeletesGroups()
		{
			string path = this.PathOf("mapped.sdf");
			CreateMappedPartFile(path);
			var file = new PartCollectionFile(path);
			// creating over the existing file fails and leaves the file as it was
			Assert.Throws<SqlCeException>(() => file.Create());
			Assert.True(file.CheckDatabase());

			file.Open();
			Assert.Throws<InvalidOperationException>(() => file.AddGroup(new CollectionFile.GroupInformation("Doors")));
			file.Close();

			file.Open(true);
			int doors = file.AddGroup(new CollectionFile.GroupInformation("Doors"));
			int windows = file.AddGroup(new CollectionFile.GroupInformation("Windows"));
			file.SetGroup(new CollectionFile.GroupInformation(doors, "Doors and gates"));
			Assert.Throws<ApplicationException>(() => file.SetGroup(new CollectionFile.GroupInformation(99, "None")));
			file.Close();

			Execute(path,
				"INSERT INTO [Part] ([GroupId],[Name]) VALUES (" + doors + ",'Door')",
				"INSERT INTO [Part] ([GroupId],[Name]) VALUES (" + windows + ",'Sash')",
				"INSERT INTO [Part] ([GroupId],[Name]) VALUES (" + windows + ",'Casement')");

			using (var reopened = new PartCollectionFile(path)) {
				reopened.Open();
				Assert.Equal(new[] { "Doors and gates", "Windows" }, reopened.GetGroups().OrderBy(g => g.Id).Select(g => g.Name));
				reopened.Close();

				reopened.Open(true);
				reopened.DeleteItems(new[] { 1 });
				reopened.DeleteGroups(new[] { windows });
				reopened.Close();

				reopened.Open();
				Assert.Equal(new[] { doors }, reopened.GetGroups().Select(g => g.Id));
			}
			// the deleted group's parts went with it
			Assert.Equal(0, Count(path, "[Part]"));
		}

		// A file of the earlier layout ([Groups], [Parts] with text data) fails the check, but its
		// groups and item data are read through the fallback classes.
		[Fact]
		public void AnEarlierPartFileIsReadThroughTheFallbackLayout()
		{
			string path = this.PathOf("earlier.sdf");
			using (var engine = new SqlCeEngine("Data Source = \"" + path + "\""))
				engine.CreateDatabase();
			Execute(path,
				"CREATE TABLE [Groups] ([GroupId] [int] IDENTITY,[Name] [nvarchar](100) NOT NULL)",
				"CREATE TABLE [Parts] ([PartId] [int] IDENTITY,[GroupId] [int] NOT NULL,[Name] [nvarchar](256) NOT NULL,[Description] [nvarchar](1000) NULL,[Thumbnail] [varbinary](max) NULL,[Data] [nvarchar] NULL)",
				"INSERT INTO [Groups] ([Name]) VALUES ('Stairs')",
				"INSERT INTO [Parts] ([GroupId],[Name],[Data]) VALUES (1,'Spiral','<part/>')");
			var file = new PartCollectionFile(path);
			string dataPath = this.PathOf("data.xml");

			Assert.False(file.CheckDatabase());
			file.Open();
			var groups = file.GetGroups();
			file.GetItemDetail(1, dataPath);
			file.Close();

			Assert.Equal("Stairs", groups.Single().Name);
			Assert.Equal("<part/>", File.ReadAllText(dataPath));
		}
	}
}
