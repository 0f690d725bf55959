/*
 * Stores material items and their groups in a SQL Server Compact database and serves create, read,
 * update and delete requests for them. On a new file, CreateTables builds the schema inside the
 * base class's transaction. Each operation opens a short-lived MaterialCollection context on the
 * shared Connection and writes through the base SubmitChanges. Each read first tries the
 * MaterialCollection mapping, then the MaterialCollection01 mapping. If both fail, it rethrows the
 * first error. SetItemInformation and SetItemDetail require an open Transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SD = System.Data;

using CyteNo.TrendX.Converter;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.CollectionFiles.Database.Material;

namespace CyteNo.TrendX.VisualModel.CollectionFiles
{
	using Material = Database.Material.Material;

	public sealed class MaterialCollectionFile
		: CollectionFile
	{
		#region コンストラクタ

		public MaterialCollectionFile(string path)
			: base(path)
		{
		}

		#endregion

		#region table construction

		protected override void CreateTables()
		{
			/*
			 * 新しいコレクションを作成するときにだけ呼び出される。
			 * このメソッド内では、TransactionとConnectionにアクセスできる。
			 * 終了時にすべての更改はコミットされる。
			 */
			string[] texts = new[]
			{
				// group
				// group id
				// name
				@"
				CREATE TABLE [group]
				(
					GroupId INT NOT NULL
					IDENTITY (1, 1),

					Name NVARCHAR (50) NOT NULL,

					constraint group_pk
					PRIMARY KEY(GroupId)
				)
				",

				// material
				// material id
				// group id
				// name
				// description
				// thumbnail
				// data
				@"
				CREATE TABLE material
				(
					MaterialId INT NOT NULL
					IDENTITY (1, 1),

					GroupId INT NOT NULL,

					name NVARCHAR (100) NOT NULL,

					description NTEXT,

					Thumbnail IMAGE,

					data IMAGE,
				CONSTRAINT material_pk PRIMARY KEY (MaterialId),
				CONSTRAINT material_fk FOREIGN KEY (GroupId)
				REFERENCES [group] (GroupId)
				)
				",
			};

			// Select is lazy, so each command is only built as the foreach reaches it, all on the
			// same connection and transaction.
			var commands = texts.Select(text => new SD::SqlServerCe.SqlCeCommand(text, Connection, Transaction));
			foreach (var command in commands)
			{
				command.ExecuteNonQuery();
			}

			#region *以下は過去データのために埋めておく*

			// <IdSettings>
			// tableId
			// nextId
			{
				string text = @"
				CREATE TABLE IdSettings
				(
					tableId INT NOT NULL,

					nextId INT NOT NULL
				)";
				var c = new SD::SqlServerCe.SqlCeCommand(text, Connection, Transaction);
				var p = c.Parameters.Add(@"tableId", SD::SqlDbType.NVarChar);
				p.Value = @"material";
				c.ExecuteNonQuery();
			}
			// </IdSettings>

			#endregion
		}

		#endregion

		#region コレクション

		// データベースに対する処理はここに記述する。
		// 接続を利用するようにクラスを設計しているならば、
		// 接続プロパティを使用すると簡単になります。

		#region synchronous

		protected override bool CheckDatabaseCore()
		{
			// Counting both tables forces a real query against each one. A missing table or a
			// mapping mismatch throws, which is reported as false rather than propagated. The
			// counts themselves are discarded.
			try
			{
				using (MaterialCollection collection = new MaterialCollection(Connection))
				{
					int groupCount = collection.Group.Count();
					int materialCount = collection.Material.Count();

					return true;
				}
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Updates only the name and description of an existing material and returns the group it
		/// belongs to. An unknown info.Id throws ApplicationException. The thumbnail and data are
		/// left untouched.
		/// </summary>
		public int SetItemInformation(ItemInformation info)
		{
			if (Transaction == null) throw new InvalidOperationException();

			MaterialCollection collection = null;
			int groupId;
			try
			{
				collection = new MaterialCollection(Connection);

				var item = collection.Material.FirstOrDefault(m => m.MaterialId == info.Id);
				if (item == null) throw new ApplicationException("");

				item.Name = info.Name;
				item.Description = info.Description;

				SubmitChanges(collection);
				// MaterialId and GroupId are read after submitting, so they come from the
				// committed entity.
				info.Id = item.MaterialId;
				groupId = item.GroupId;
			}
			finally
			{
				if (collection != null) collection.Dispose();
			}
			return groupId;
		}

		/// <summary>
		/// A groupId of -1 means update the material whose id is info.Id, replacing every field
		/// including the file data. Any other value inserts a new material into that group. For
		/// example, groupId 3 inserts a row, sets info.Id to the generated MaterialId and returns
		/// 3.
		/// </summary>
		public int SetItemDetail(int groupId, ItemInformation info, string dataPath)
		{
			if (Transaction == null) throw new InvalidOperationException();

			MaterialCollection collection = null;
			int newGroupId;
			try
			{
				collection = new MaterialCollection(Connection);

				Material m;
				if (groupId == -1)
				{
					m = collection.Material.FirstOrDefault(t => t.MaterialId == info.Id);
					if (m == null) throw new ApplicationException("");

					m.Name = info.Name;
					m.Description = info.Description;
					m.Thumbnail = (System.Data.Linq.Binary)info.ThumbnailSource;
					// The file at dataPath is converted to binary and stored in the data column.
					m.Data = dataPath.ToBinary();
				}
				else
				{
					m = new Material();
					m.GroupId = groupId;

					m.Name = info.Name;
					m.Description = info.Description;
					m.Thumbnail = (System.Data.Linq.Binary)info.ThumbnailSource;
					m.Data = dataPath.ToBinary();

					collection.Material.InsertOnSubmit(m);
				}
				SubmitChanges(collection);
				// For an insert, MaterialId is only known after SubmitChanges lets the database
				// assign the identity value. Reading it earlier would give 0.
				info.Id = m.MaterialId;
				newGroupId = m.GroupId;
			}
			finally
			{
				if (collection != null) collection.Dispose();
			}
			return newGroupId;
		}

		/// <summary>
		/// Writes the binary data column of material id to the file at dataPath. An unknown id
		/// throws ApplicationException.
		/// </summary>
		private void GetItemDetailFromDictionary(int id, string dataPath)
		{
			try
			{
				MaterialCollection collection = null;
				using (collection = new MaterialCollection(Connection))
				{
					Material m =
						(from t in collection.Material
						 where t.MaterialId == id
						 select t).FirstOrDefault();
					if (m == null) throw new ApplicationException("");

					m.Data.WriteToFile(dataPath);
				}
			}
			catch { throw; }
		}

		/// <summary>
		/// Reads through the MaterialCollection01 mapping, where Data is a string. It is copied to
		/// the file in chunks of up to 1024 characters. StreamWriter creates or overwrites the file
		/// and writes UTF-8 by default.
		/// </summary>
		private void GetItemDetailFromFile(int id, string dataPath)
		{
			try
			{
				MaterialCollection01 collection = null;
				using (collection = new MaterialCollection01(Connection))
				{
					Materials m =
						(from t in collection.Materials
						 where t.MaterialId == id
						 select t).FirstOrDefault();
					if (m == null) throw new ApplicationException("");

					using (StringReader sr = new StringReader(m.Data))
					using (StreamWriter sw = new StreamWriter(dataPath))
					{
						char[] buffer = new char[1024];
						int sc = 0;
						while ((sc = sr.Read(buffer, 0, buffer.Length)) != 0)
						{
							sw.Write(buffer, 0, sc);
						}
					}
				}
			}
			catch { throw; }
		}


		/// <summary>
		/// The bare throw inside the outer catch rethrows the exception from
		/// GetItemDetailFromDictionary. The fallback's own exception is swallowed, so callers see
		/// the first error when both reads fail.
		/// </summary>
		public void GetItemDetail(int id, string dataPath)
		{
			try
			{
				GetItemDetailFromDictionary(id, dataPath);
			}
			catch
			{
				try
				{
					GetItemDetailFromFile(id, dataPath);
					return;
				}
				catch { }
				throw;
			}
		}

		/// <summary>
		/// Ids with no matching material are skipped silently. All deletions go to the database in
		/// a single SubmitChanges call, so either none or all are applied within it.
		/// </summary>
		protected override void DeleteItemsCore(IEnumerable<int> ids)
		{
			MaterialCollection collection = null;
			try
			{
				collection = new MaterialCollection(Connection);
				foreach (var id in ids)
				{
					Material m =
						(from t in collection.Material
						 where t.MaterialId == id
						 select t).FirstOrDefault();
					if (m == null) continue;

					collection.Material.DeleteOnSubmit(m);
				}
				SubmitChanges(collection);
			}
			finally
			{
				if (collection != null) collection.Dispose();
			}
		}



		private ItemInformation[] GetGroupItemsFromDictionary(int groupId)
		{
			ItemInformation[] items;
			try
			{
				MaterialCollection collection = null;
				using (collection = new MaterialCollection(Connection))
				{
					items =
						(from m in collection.Material
						 where m.GroupId == groupId
						 select new ItemInformation(m.MaterialId, m.Name, m.Description, (m.Thumbnail == null ? null : m.Thumbnail.ToArray()))
						).ToArray();
				}
			}
			catch { throw; }
			return items;
		}

		private ItemInformation[] GetGroupItemsFromFiles(int groupId)
		{
			ItemInformation[] items;
			try
			{
				MaterialCollection01 collection = null;
				using (collection = new MaterialCollection01(Connection))
				{
					items =
						(from m in collection.Materials
						 where m.GroupId == groupId
						 select new ItemInformation(m.MaterialId, m.Name, m.Description, (m.Thumbnail == null ? null : m.Thumbnail.ToArray()))
						).ToArray();
				}
			}
			catch { throw; }
			return items;
		}

		/// <summary>
		/// Same fallback as GetItemDetail. An empty result from the first mapping is a success, so
		/// the second mapping is only tried after an exception.
		/// </summary>
		protected override ItemInformation[] GetGroupItemsCore(int groupId)
		{
			ItemInformation[] items;
			try
			{
				items = GetGroupItemsFromDictionary(groupId);
			}
			catch
			{
				try
				{
					items = GetGroupItemsFromFiles(groupId);
					return items;
				}
				catch { }
				throw;
			}

			return items;
		}



		private ItemInformation GetItemFromDictionary(int id)
		{
			ItemInformation item;
			try
			{
				MaterialCollection collection = null;
				using (collection = new MaterialCollection(Connection))
				{
					var m =
						(from t in collection.Material
						 where t.MaterialId == id
						 select t).FirstOrDefault();
					if (m == null) throw new ApplicationException("");
					item = new ItemInformation(m.MaterialId, m.Name, m.Description, (m.Thumbnail == null ? null : m.Thumbnail.ToArray()));
				}
			}
			catch { throw; }
			return item;
		}

		private ItemInformation GetItemFromFile(int id)
		{
			ItemInformation item;
			try
			{
				MaterialCollection01 collection = null;
				using (collection = new MaterialCollection01(Connection))
				{
					var m =
						(from t in collection.Materials
						 where t.MaterialId == id
						 select t).FirstOrDefault();
					if (m == null) throw new ApplicationException("");
					item = new ItemInformation(m.MaterialId, m.Name, m.Description, (m.Thumbnail == null ? null : m.Thumbnail.ToArray()));
				}
			}
			catch { throw; }
			return item;
		}

		/// <summary>
		/// An unknown id throws in the first mapping and then in the second. The caller therefore
		/// gets the ApplicationException from GetItemFromDictionary.
		/// </summary>
		protected override ItemInformation GetItemCore(int id)
		{
			ItemInformation item;
			try
			{
				item = GetItemFromDictionary(id);
			}
			catch
			{
				try
				{
					item = GetItemFromFile(id);
					return item;
				}
				catch { }
				throw;
			}
			return item;
		}



		/// <summary>
		/// Creates a group with only a name and returns its database-assigned id, which is read
		/// after submit because of the IDENTITY column. The first group on a fresh file gets 1.
		/// </summary>
		protected override int AddGroupCore(GroupInformation info)
		{
			MaterialCollection collection = null;
			int id;
			try
			{
				collection = new MaterialCollection(Connection);

				Group g = new Group();
				g.Name = info.Name;
				collection.Group.InsertOnSubmit(g);
				SubmitChanges(collection);

				id = g.GroupId;
			}
			finally
			{
				if (collection != null) collection.Dispose();
			}
			return id;
		}

		/// <summary>
		/// Ids with no matching group are skipped. A group's materials are queued for deletion
		/// together with the group, so material_fk does not block removing the group row.
		/// Everything is committed in one submit.
		/// </summary>
		protected override void DeleteGroupsCore(IEnumerable<int> ids)
		{
			MaterialCollection collection = null;
			try
			{
				collection = new MaterialCollection(Connection);
				foreach (var id in ids)
				{
					Group g =
						(from m in collection.Group
						 where m.GroupId == id
						 select m).FirstOrDefault();
					if (g == null) continue;

					var ms = g.Material;
					collection.Material.DeleteAllOnSubmit(ms);

					collection.Group.DeleteOnSubmit(g);
				}
				SubmitChanges(collection);
			}
			finally
			{
				if (collection != null) collection.Dispose();
			}
		}

		/// <summary>
		/// Renames an existing group. An unknown info.Id throws ApplicationException, and nothing
		/// is written.
		/// </summary>
		protected override void SetGroupCore(GroupInformation info)
		{
			MaterialCollection collection = null;
			try
			{
				collection = new MaterialCollection(Connection);
				var g =
					(from t in collection.Group
					 where t.GroupId == info.Id
					 select t).FirstOrDefault();
				if (g == null) throw new ApplicationException("");

				g.Name = info.Name;

				SubmitChanges(collection);

				info.Id = g.GroupId;
			}
			finally
			{
				if (collection != null) collection.Dispose();
			}
		}



		private GroupInformation[] GetGroupsFromDictionary()
		{
			GroupInformation[] groups;
			try
			{
				MaterialCollection c = null;
				using (c = new MaterialCollection(Connection))
				{
					groups =
						(from t in c.Group
						 select new GroupInformation(t.GroupId, t.Name)
					 ).ToArray();
				}
			}
			catch { throw; }
			return groups;
		}

		private GroupInformation[] GetGroupsFromFiles()
		{
			GroupInformation[] groups;
			try
			{
				MaterialCollection01 c = null;
				using (c = new MaterialCollection01(Connection))
				{
					groups =
						(from t in c.Groups
						 select new GroupInformation(t.GroupId, t.Name)
						).ToArray();
				}
			}
			catch { throw; }
			return groups;
		}

		/// <summary>
		/// Returns every group with no ordering. The fallback rules match GetGroupItemsCore: an
		/// empty array counts as success, and if both mappings fail, the first exception is
		/// rethrown.
		/// </summary>
		protected override GroupInformation[] GetGroupsCore()
		{
			GroupInformation[] groups;
			try
			{
				groups = GetGroupsFromDictionary();
			}
			catch
			{
				try
				{
					groups = GetGroupsFromFiles();
					return groups;
				}
				catch { }
				throw;
			}
			return groups;
		}

		#endregion

		#endregion
	}
}
