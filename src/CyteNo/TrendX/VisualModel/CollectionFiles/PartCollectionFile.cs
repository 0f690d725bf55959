/*
 * Stores groups and parts in a SQL Server Compact file through LINQ to SQL, using the Connection
 * and Transaction held by the CollectionFile base. CreateTables lays down the Groups and Parts
 * tables and records a version row. Every other method opens a short-lived PartCollection context
 * over the same Connection, reads or changes entities, and commits them with the base
 * SubmitChanges. Readers first try the PartCollection mapping; if that throws for any reason they
 * retry with PartCollection01, and if the retry also fails the first exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Data.SqlServerCe;
using System.IO;
using System.Data.Linq;

using CyteNo.TrendX.Converter;
using CyteNo.TrendX.VisualModel.CollectionFiles.Database.Part;

namespace CyteNo.TrendX.VisualModel.CollectionFiles
{
    public sealed class PartCollectionFile : CollectionFile
    {
        #region コンストラクタ


        //*************************************************************************


        public PartCollectionFile(string path) : base(path)
        {
        }


        #endregion


        #region CreateTables


        // テーブルを作成します。
        protected override void CreateTables()
        {
            // 作成するテーブルを作る SQL 文を作成します。
            var commands
                = from text in
                  new string[]
                  {
                      @"CREATE TABLE [Groups] ([GroupId] [int] IDENTITY,[Name] [nvarchar](100) NOT NULL)",
                      @"CREATE TABLE [Parts] ([PartId] [int] IDENTITY,[GroupId] [int] NOT NULL,[Name] [nvarchar](256) NOT NULL,[Description] [nvarchar](1000) NULL,[Thumbnail] [varbinary](max) NULL,[Data] [nvarchar] NULL)",
                  }
                  select new SqlCeCommand(text, Connection, Transaction);

            // バージョン情報をセットする SQL 文を作成します。
            var command
                = new SqlCeCommand(@"INSERT INTO [CreationInformation] ([Version]) VALUES(@tais_version)", Connection, Transaction);
            // The command query above is lazy, so each CREATE TABLE SqlCeCommand is only built
            // when the foreach below enumerates it. The version is bound as an nvarchar parameter
            // rather than spliced into the SQL text. This insert runs only after both tables have
            // been created, so a failure creating either table stops before any version row is
            // written.
            var parameter = command.Parameters.Add(@"tais_version", System.Data.SqlDbType.NVarChar);
            parameter.Value = Information.VERSION;

            // 各 SQL 文を実行します。
            foreach (var item in commands)
                item.ExecuteNonQuery();
            // バージョン SQL　文を実行します。
            command.ExecuteNonQuery();
        }


        #endregion


        #region CheckDatabaseCore


        // ファイルにグループが存在するか検査します。
        protected override bool CheckDatabaseCore()
        {
            // Count forces each table query to actually run against the file. Any exception, such
            // as a missing table or a column that does not fit the PartCollection mapping, becomes
            // false rather than escaping to the caller.
            try
            {
                // LinqToSql のデータベースを作成します。
                using (var database = new PartCollection(Connection))
                {
                    database.Group.Count();
                    database.Part.Count();
                    return true;
                }
            }
            catch
            {
                // 例外が発生したら false を返します。
                return false;
            }
        }


        #endregion


        #region AddGroupCore


        // グループを追加します。
        protected override int AddGroupCore(CollectionFile.GroupInformation info)
        {
            // LinqToSql のデータベースを作成します。
            using (var database = new PartCollection(Connection))
            {
                // グループを作成します。
                var group = new Database.Part.Group();
                group.Name = info.Name;
                database.Group.InsertOnSubmit(group);
                // SubmitChanges is the base helper. GroupId is read only after it, because the
                // IDENTITY column value is assigned by the database on insert.
                SubmitChanges(database);
                return group.GroupId;
            }
        }


        #endregion


        #region DeleteGroupCore


        // 識別子コレクションに対応するグループを削除します。
        protected override void DeleteGroupsCore(IEnumerable<int> ids)
        {
            // LinqToSql のデータベースを作成します。
            using (var database = new PartCollection(Connection))
            {
                // 削除するグループを順に取得します。
                foreach (var id in ids)
                {
                    // 削除するグループを取得します。
                    var group = database.Group.Where(x => x.GroupId == id).FirstOrDefault();
                    // 取得できたら削除を行います。
                    if (group != null)
                    {
                        // グループの全てのパートを取得します。
                        var parts = group.Part;
                        // パートを削除します。
                        database.Part.DeleteAllOnSubmit(parts);
                        // グループを削除します。
                        database.Group.DeleteOnSubmit(group);
                    }
                }
                // All deletions are committed in a single SubmitChanges after the loop. Ids with
                // no matching group are skipped silently, and an empty id sequence submits
                // nothing. Each group's parts are queued for deletion before the group itself.
                SubmitChanges(database);
            }
        }


        #endregion


        #region SetGroupCore


        // グループを設定します。
        protected override void SetGroupCore(CollectionFile.GroupInformation info)
        {
            // LinqToSql のデータベースを作成します。
            using (var database = new PartCollection(Connection))
            {
                // 設定するグループを取得します。
                var group = database.Group.Where(x => x.GroupId == info.Id).FirstOrDefault();
                // グループが null ならグループが存在しないのでエラーになります。
                if (group == null)
                    throw new ApplicationException(@"データベースに存在しないグループを操作しようとしました。");
                // LinqToSql でグループの情報を編集してデータベースを更新します。
                group.Name = info.Name;
                SubmitChanges(database);
                // A missing group throws before anything is submitted. Otherwise info.Id is
                // written back with the same value it was looked up by.
                info.Id = group.GroupId;
            }
        }


        #endregion


        #region GetGroupsCore


        /// <summary>
        /// Reads every group through the PartCollection mapping. ToArray runs the query before the
        /// context is disposed, so the returned array stays usable afterwards.
        /// </summary>
        private CollectionFile.GroupInformation[] GetGroupsCore0()
        {
            using (var database = new PartCollection(Connection))
            {
                return database.Group.Select(x => new CollectionFile.GroupInformation(x.GroupId, x.Name)).ToArray();
            }
        }


        /// <summary>
        /// Same projection through the PartCollection01 mapping, whose tables are exposed as Groups
        /// and Parts; it is used only as the fallback below.
        /// </summary>
        private CollectionFile.GroupInformation[] GetGroupsCore1()
        {
            using (var database = new PartCollection01(Connection))
            {
                return database.Groups.Select(x => new CollectionFile.GroupInformation(x.GroupId, x.Name)).ToArray();
            }
        }


        // 全グループの情報を取得します。
        protected override CollectionFile.GroupInformation[] GetGroupsCore()
        {
            // If the primary read throws, the PartCollection01 read is tried instead. That second
            // read's own exception is swallowed by the empty catch, so a caller only ever sees the
            // exception from the first attempt.
            try
            {
                return GetGroupsCore0();
            }
            catch
            {
                try
                {
                    return GetGroupsCore1();
                }
                catch { }
                // Reached only when both reads failed; a bare throw here rethrows the exception
                // caught by the outer catch, not the inner one.
                throw;
            }
        }


        #endregion


        #region SetItemInformation


        // アイテムの色々を設定します。
        public int SetItemInformation(CollectionFile.ItemInformation info)
        {
            // トランザクションが開始されていなければエラーになります。
            if (Transaction == null)
                throw new InvalidOperationException();

            // LinqToSql のデータベースを作成します。
            using (var database = new PartCollection(Connection))
            {
                // 設定するアイテムを取得します。
                var item = database.Part.Where(x => x.PartId == info.Id).FirstOrDefault();
                // アイテムが null ならアイテムが存在しないのでエラーになります。
                if (item == null)
                    throw new ApplicationException(@"データベースに存在しないグループを操作しようとしました。");
                // LinqToSql でアイテムの情報を編集してデータベースを更新します。
                item.Name = info.Name;
                // Only Name and Description change; Thumbnail, Data and GroupId are left as
                // stored.
                item.Description = info.Description;
                SubmitChanges(database);
                info.Id = item.PartId;
                // Returns the part's group, so the caller learns which group the edited item
                // belongs to without passing it in.
                return item.GroupId;
            }
        }


        #endregion


        #region SetItemDetail


        // アイテムの詳細を設定します。
        public int SetItemDetail(int groupId, CollectionFile.ItemInformation info, string dataPath)
        {
            // トランザクションが開始されていなければエラーになります。
            if (Transaction == null)
                throw new InvalidOperationException();

            // LinqToSql のデータベースを作成します。
            using (var database = new PartCollection(Connection))
            {
                Database.Part.Part model;
                // The value -1 selects update mode; any other groupId inserts a new part into that
                // group. For example, groupId 3 inserts a part and returns 3, while groupId -1
                // with info.Id 7 rewrites part 7 and returns whatever group part 7 already had.
                if (groupId != -1)
                {
                    // 新しいアイテムを作成します。
                    model = new Database.Part.Part()
                    {
                        GroupId = groupId,
                        Name = info.Name,
                        Description = info.Description,
                        Thumbnail = (System.Data.Linq.Binary)info.ThumbnailSource,
                        Data = dataPath.ToBinary(),
                    };
                    database.Part.InsertOnSubmit(model);
                }
                else
                {
                    // 既存のアイテムを取得します。
                    model = database.Part.Where(x => x.PartId == info.Id).FirstOrDefault();
                    // The update path replaces every field, including thumbnail and data, unlike
                    // SetItemInformation which touches only name and description.
                    if (model == null)
                        throw new ApplicationException(@"データベースに存在しないアイテムを操作しようとしました。");
                    model.Name = info.Name;
                    model.Description = info.Description;
                    model.Thumbnail = (System.Data.Linq.Binary)info.ThumbnailSource;
                    model.Data = dataPath.ToBinary();
                }
                SubmitChanges(database);
                // For an insert, PartId is only known after SubmitChanges, so assigning info.Id
                // here hands the caller the new identifier.
                info.Id = model.PartId;
                return model.GroupId;
            }
        }


        #endregion


        #region GetItemDetailCore


        // 識別子で指定したアイテムの詳細を取得します。
        private void GetItemDetailCore0(int id, string dataPath)
        {
            using (var database = new PartCollection(Connection))
            {
                var item = database.Part.Where(x => x.PartId == id).FirstOrDefault();
                // null ならエラーが存在します。
                if (item == null)
                    throw new ApplicationException(@"データベースに存在しないアイテムを操作しようとしました。");
                // WriteToFile is an extension from the converter namespace. It runs inside the
                // using block so that the stored Data is written before the context is disposed.
                item.Data.WriteToFile(dataPath);
            }
        }


        // 識別子で指定したアイテムの詳細を取得します。
        private void GetItemDetailCore1(int id, string dataPath)
        {
            // In the PartCollection01 mapping Data is a string. It is copied through a
            // StringReader into a StreamWriter, which creates or overwrites the file at dataPath.
            using (PartCollection01 database = new PartCollection01(Connection))
            {
                var item = database.Parts.Where(x => x.PartId == id).FirstOrDefault();
                // null ならエラーが存在します。
                if (item == null)
                    throw new ApplicationException("データベースに存在しないアイテムを操作しようとしました。");
                // データをファイルに書き出します。
                using (var reader = new StringReader(item.Data))
                using (var writer = new StreamWriter(dataPath))
                {
                    // Copies in 1024-character chunks. Read returns 0 only at the end of the
                    // string, which ends the loop, and count limits each write to the characters
                    // actually read. For example, 2500 characters are written as 1024, 1024 and
                    // 452.
                    var buffer = new char[1024];
                    int count;
                    while ((count = reader.Read(buffer, 0, buffer.Length)) != 0)
                        writer.Write(buffer, 0, count);
                }
            }
        }


        // 識別子で指定したアイテムの詳細を取得します。
        public void GetItemDetail(int id, string dataPath)
        {
            try
            {
                GetItemDetailCore0(id, dataPath);
            }
            catch
            {
                try
                {
                    GetItemDetailCore1(id, dataPath);
                    // This return is required; without it, control would leave the inner try and
                    // reach the rethrow below even after the fallback succeeded.
                    return;
                }
                catch { }
                throw;
            }
        }


        #endregion


        #region DeleteItemsCore


        // アイテムの識別子コレクションで指定したアイテムを削除します。
        protected override void DeleteItemsCore(IEnumerable<int> ids)
        {
            // LinqToSql のデータベースを作成します。
            using (var database = new PartCollection(Connection))
            {
                // 削除するアイテムを順に取得します。
                foreach (var id in ids)
                {
                    // 削除するアイテムを取得します。
                    var item = database.Part.Where(x => x.PartId == id).FirstOrDefault();
                    // 取得できたら削除を行います。
                    if (item != null)
                    {
                        // アイテムを削除します。
                        database.Part.DeleteOnSubmit(item);
                    }
                }
                // Every found part is queued and the batch is committed once. Ids without a
                // matching part are ignored rather than raising.
                SubmitChanges(database);
            }
        }


        #endregion


        #region GetGroupItemsCore


        /// <summary>
        /// Returns the parts of one group as ItemInformation, copying the thumbnail into a byte
        /// array or passing null when the column is null. A group with no parts, or an unknown
        /// groupId, yields an empty array.
        /// </summary>
        private CollectionFile.ItemInformation[] GetGroupItemsCore0(int groupId)
        {
            using (var database = new PartCollection(Connection))
            {
                return database.Part.Where(x => x.GroupId == groupId).Select(x =>
                    new ItemInformation(x.PartId, x.Name, x.Description, (x.Thumbnail == null ? null : x.Thumbnail.ToArray()))).ToArray();
            }
        }


        /// <summary>
        /// Same query over the PartCollection01 mapping, used only as the fallback below.
        /// </summary>
        private CollectionFile.ItemInformation[] GetGroupItemsCore1(int groupId)
        {
            // 全アイテム情報を返します。
            using (var database = new PartCollection01(Connection))
            {
                return database.Parts.Where(x => x.GroupId == groupId).Select(x =>
                    new ItemInformation(x.PartId, x.Name, x.Description, (x.Thumbnail == null ? null : x.Thumbnail.ToArray()))).ToArray();
            }
        }


        // 識別子で指定したグループのアイテム情報を取得します。
        protected override CollectionFile.ItemInformation[] GetGroupItemsCore(int groupId)
        {
            // Same fallback as GetGroupsCore: when both mappings fail, the exception from the
            // PartCollection attempt is the one rethrown.
            try
            {
                return GetGroupItemsCore0(groupId);
            }
            catch
            {
                try
                {
                    return GetGroupItemsCore1(groupId);
                }
                catch { }
                throw;
            }
        }


        #endregion


        #region GetItemCore


        // 識別子で指定したアイテムの情報を取得します。
        private CollectionFile.ItemInformation GetItemCore0(int id)
        {
            using (var database = new PartCollection(Connection))
            {
                // Looks up the part by PartId; a missing part throws ApplicationException instead
                // of returning null.
                var item = database.Part.Where(x => x.PartId == id).FirstOrDefault();
                // null ならエラーが存在します。
                if (item == null)
                    throw new ApplicationException(@"データベースに存在しないアイテムを操作しようとしました。");
                return new CollectionFile.ItemInformation(item.PartId, item.Name, item.Description, (item.Thumbnail == null ? null : item.Thumbnail.ToArray()));
            }
        }


        // 識別子で指定したアイテムの情報を取得します。
        private CollectionFile.ItemInformation GetItemCore1(int id)
        {
            using (var database = new PartCollection01(Connection))
            {
                var item = database.Parts.Where(x => x.PartId == id).FirstOrDefault();
                // null ならエラーが存在します。
                if (item == null)
                    throw new ApplicationException(@"データベースに存在しないアイテムを操作しようとしました。");
                return new CollectionFile.ItemInformation(item.PartId, item.Name, item.Description, (item.Thumbnail == null ? null : item.Thumbnail.ToArray()));
            }
        }


        // 識別子で指定したアイテムの情報を取得します。
        protected override CollectionFile.ItemInformation GetItemCore(int id)
        {
            // A missing item makes both attempts throw. GetItemCore0's ApplicationException
            // triggers the PartCollection01 lookup, which throws its own exception. That second
            // exception is discarded, and the first one reaches the caller.
            try
            {
                return GetItemCore0(id);
            }
            catch
            {
                try
                {
                    return GetItemCore1(id);
                }
                catch { }
                throw;
            }
        }


        #endregion
    }
}
