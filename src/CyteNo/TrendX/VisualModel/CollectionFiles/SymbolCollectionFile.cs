/*
 * Stores groups and their symbols in a SQL Server Compact database through the base
 * CollectionFile. Each operation opens its own SymbolCollection context on the shared Connection
 * and commits it with SubmitChanges. Symbols carry a name, a description, a thumbnail and a binary
 * payload that is copied from or to a file path. All command text and error messages come from
 * DecodeString.
 */
namespace CyteNo.TrendX.VisualModel.CollectionFiles
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Linq;
	using System.Data.SqlServerCe;
	using System.Linq;
	using CyteNo.TrendX.Converter;
	using CyteNo.TrendX.VisualModel.CollectionFiles.Database.Symbol;

	public sealed class SymbolCollectionFile : CollectionFile
	{
		public SymbolCollectionFile(string path) : base(path)
		{
		}

		/// <summary>
		/// Runs the two statements in the array in order, then a third statement with one NVarChar
		/// parameter. All three are bound to the base Connection and Transaction.
		/// </summary>
		protected override void CreateTables()
		{
			string[] source = new string[2]
			{
				DecodeString("", 15),
				DecodeString("", 15)
			};
			Func<string, SqlCeCommand> selector = text => new SqlCeCommand(text, this.Connection, this.Transaction);
			foreach (SqlCeCommand command in source.Select(selector))
			{
				command.ExecuteNonQuery();
			}

			string commandText = DecodeString("", 15);
			SqlCeCommand sqlCeCommand = new SqlCeCommand(commandText, this.Connection, this.Transaction);
			SqlCeParameter sqlCeParameter = sqlCeCommand.Parameters.Add(DecodeString("", 15), SqlDbType.NVarChar);
			sqlCeParameter.Value = DecodeString("", 15);
			sqlCeCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// Count forces each query to execute, so a missing or unreadable table throws. Any
		/// exception is reported as false instead of being propagated.
		/// </summary>
		protected override bool CheckDatabaseCore()
		{
			try
			{
				using (SymbolCollection ctx = new SymbolCollection(this.Connection))
				{
					ctx.Group.Count();
					ctx.Symbol.Count();
					return true;
				}
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The generated GroupId exists only after SubmitChanges writes the row, which is why it is
		/// read afterwards.
		/// </summary>
		protected override int AddGroupCore(GroupInformation info)
		{
			using (SymbolCollection ctx = new SymbolCollection(this.Connection))
			{
				Group group = new Group();
				group.Name = info.Name;
				ctx.Group.InsertOnSubmit(group);
				SubmitChanges(ctx);
				return group.GroupId;
			}
		}

		/// <summary>
		/// Ids with no matching group are skipped. All deletions are queued and written in one
		/// SubmitChanges at the end.
		/// </summary>
		protected override void DeleteGroupsCore(IEnumerable<int> ids)
		{
			using (SymbolCollection ctx = new SymbolCollection(this.Connection))
			{
				foreach (int id in ids)
				{
					int groupId = id;
					Group group = ctx.Group.Where(g => g.GroupId == groupId).FirstOrDefault();
					if (group != null)
					{
						// The group's symbols are queued for deletion with it, so a group is
						// removed together with its items.
						EntitySet<Symbol> symbols = group.Symbol;
						ctx.Symbol.DeleteAllOnSubmit(symbols);
						ctx.Group.DeleteOnSubmit(group);
					}
				}

				SubmitChanges(ctx);
			}
		}

		/// <summary>
		/// Unlike deletion, a missing group here throws ApplicationException and nothing is
		/// written.
		/// </summary>
		protected override void SetGroupCore(GroupInformation info)
		{
			using (SymbolCollection ctx = new SymbolCollection(this.Connection))
			{
				Group group = ctx.Group.FirstOrDefault(g => g.GroupId == info.Id);
				if (group == null)
				{
					throw new ApplicationException(DecodeString("", 7));
				}

				group.Name = info.Name;
				SubmitChanges(ctx);
				info.Id = group.GroupId;
			}
		}

		private GroupInformation[] GetGroupsInternal()
		{
			using (SymbolCollection ctx = new SymbolCollection(this.Connection))
			{
				return ctx.Group.Select(g => new GroupInformation(g.GroupId, g.Name)).ToArray();
			}
		}

		protected override GroupInformation[] GetGroupsCore()
		{
			return GetGroupsInternal();
		}

		/// <summary>
		/// Changes only the name and description and returns the symbol's group; the thumbnail and
		/// data are left as they are.
		/// </summary>
		public int SetItemInformation(ItemInformation info)
		{
			// Callers must hold an open Transaction, or this throws before touching the database.
			if (this.Transaction == null)
			{
				throw new InvalidOperationException();
			}

			using (SymbolCollection ctx = new SymbolCollection(this.Connection))
			{
				Symbol symbol = ctx.Symbol.FirstOrDefault(s => s.SymbolId == info.Id);
				if (symbol == null)
				{
					throw new ApplicationException(DecodeString("", 9));
				}

				symbol.Name = info.Name;
				symbol.Description = info.Description;
				SubmitChanges(ctx);
				info.Id = symbol.SymbolId;
				return symbol.GroupId;
			}
		}

		public int SetItemDetail(int groupId, ItemInformation info, string dataPath)
		{
			if (this.Transaction == null)
			{
				throw new InvalidOperationException();
			}

			using (SymbolCollection ctx = new SymbolCollection(this.Connection))
			{
				Symbol symbol;
				// A groupId of -1 means update: the symbol with info.Id is found and all four
				// fields are overwritten. Any other value inserts a new symbol; for example,
				// groupId 3 adds a row to group 3.
				if (groupId == -1)
				{
					symbol = ctx.Symbol.FirstOrDefault(s => s.SymbolId == info.Id);
					if (symbol == null)
					{
						throw new ApplicationException(DecodeString("", 15));
					}

					symbol.Name = info.Name;
					symbol.Description = info.Description;
					symbol.Thumbnail = (Binary)info.ThumbnailSource;
					symbol.Data = dataPath.ToBinary();
				}
				else
				{
					symbol = new Symbol();
					symbol.GroupId = groupId;
					symbol.Name = info.Name;
					symbol.Description = info.Description;
					symbol.Thumbnail = (Binary)info.ThumbnailSource;
					symbol.Data = dataPath.ToBinary();
					ctx.Symbol.InsertOnSubmit(symbol);
				}

				SubmitChanges(ctx);
				// For an insert, SymbolId is assigned only by SubmitChanges, so it is written back
				// to info.Id here for the caller.
				info.Id = symbol.SymbolId;
				return symbol.GroupId;
			}
		}

		/// <summary>
		/// An unknown id throws before any file is written to dataPath.
		/// </summary>
		private void GetItemDetailInternal(int id, string dataPath)
		{
			using (SymbolCollection ctx = new SymbolCollection(this.Connection))
			{
				Symbol symbol = ctx.Symbol.FirstOrDefault(s => s.SymbolId == id);
				if (symbol == null)
				{
					throw new ApplicationException(DecodeString("", 14));
				}

				symbol.Data.WriteToFile(dataPath);
			}
		}

		public void GetItemDetail(int id, string dataPath)
		{
			GetItemDetailInternal(id, dataPath);
		}

		protected override void DeleteItemsCore(IEnumerable<int> ids)
		{
			using (SymbolCollection ctx = new SymbolCollection(this.Connection))
			{
				foreach (int id in ids)
				{
					int symbolId = id;
					Symbol symbol = ctx.Symbol.Where(s => s.SymbolId == symbolId).FirstOrDefault();
					if (symbol != null)
					{
						ctx.Symbol.DeleteOnSubmit(symbol);
					}
				}

				SubmitChanges(ctx);
			}
		}

		private ItemInformation[] GetGroupItemsInternal(int groupId)
		{
			using (SymbolCollection ctx = new SymbolCollection(this.Connection))
			{
				// A null thumbnail stays null rather than becoming an array.
				return ctx.Symbol
					.Where(s => s.GroupId == groupId)
					.Select(s => new ItemInformation(s.SymbolId, s.Name, s.Description, (s.Thumbnail == null ? null : s.Thumbnail.ToArray())))
					.ToArray();
			}
		}

		protected override ItemInformation[] GetGroupItemsCore(int groupId)
		{
			return GetGroupItemsInternal(groupId);
		}

		private ItemInformation GetItemInternal(int id)
		{
			using (SymbolCollection ctx = new SymbolCollection(this.Connection))
			{
				Symbol symbol = ctx.Symbol.FirstOrDefault(s => s.SymbolId == id);
				if (symbol == null)
				{
					throw new ApplicationException(DecodeString("", 8));
				}

				return new CollectionFile.ItemInformation(symbol.SymbolId, symbol.Name, symbol.Description, (symbol.Thumbnail == null ? null : symbol.Thumbnail.ToArray()));
			}
		}

		protected override ItemInformation GetItemCore(int id)
		{
			return GetItemInternal(id);
		}

		/// <summary>
		/// For each char, the low byte is XORed with the key and the high byte with the next key
		/// value, and the two results are swapped into the new char. The key grows by two per char,
		/// so with seed 15 the first char uses the base plus 15 and plus 16. Only the low 8 bits
		/// count after the byte casts.
		/// </summary>
		internal static string DecodeString(string value, int seed)
		{
			char[] chars = value.ToCharArray();
			int key = 755544022 + seed;
			for (int i = 0; i < chars.Length; i++)
			{
				short code = (short)chars[i];
				byte low = (byte)((code & 255) ^ key++);
				byte high = (byte)((code >> 8) ^ key++);
				chars[i] = (char)(low << 8 | high);
			}

			// Interning makes repeated calls with the same input return one shared instance.
			return string.Intern(new string(chars));
		}
	}
}
