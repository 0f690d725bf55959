using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using CyteNo.TrendX.VisualModel.CollectionFiles.Properties;

namespace CyteNo.TrendX.VisualModel.CollectionFiles
{
	/// <summary>
	/// 種類ごとのコレクション ファイルの設定（使うファイルの一覧、選ばれているファイルとグループ）を表します。
	/// 設定は利用者の設定（<see cref="Settings"/> の「種類名 + Files」「CurrentFile」「CurrentGroup」）に保存されます。
	/// </summary>
	public abstract class CollectionFileSetting
	{
		const char Separator = '|';

		readonly CollectionFileType collectionFileType;
		readonly List<File> files = new List<File>();

		/// <summary>コレクション ファイルの種類を指定して、空の設定を初期化します。</summary>
		/// <param name="collectionFileType">コレクション ファイルの種類。</param>
		protected CollectionFileSetting(CollectionFileType collectionFileType)
		{
			this.collectionFileType = collectionFileType;
		}

		/// <summary>コレクション ファイルの種類を取得します。</summary>
		public CollectionFileType CollectionFileType
		{
			get { return this.collectionFileType; }
		}

		/// <summary>コレクションの種類の表示名を取得します。</summary>
		public string Label
		{
			get
			{
				switch (this.collectionFileType)
				{
					case CollectionFileType.Material2D:
						return "2次元マテリアル";
					case CollectionFileType.Material3D:
						return "3次元マテリアル";
					case CollectionFileType.Symbol:
						return "記号";
					default:
						return "部品";
				}
			}
		}

		/// <summary>コレクション ファイルを選ぶときの、ファイル名のパターンを取得します。</summary>
		public string FileExtension
		{
			get { return "*.sdf"; }
		}

		/// <summary>使うファイルの一覧を、並び順に取得します。</summary>
		public File[] Files
		{
			get { return this.files.ToArray(); }
		}

		/// <summary>選ばれているファイルの位置を取得または設定します。ない場合は -1。</summary>
		public int CurrentFileIndex { get; set; }

		/// <summary>選ばれているグループの位置を取得または設定します。</summary>
		public int CurrentGroupIndex { get; set; }

		/// <summary>ファイルを指定した位置に挿入します。</summary>
		/// <param name="index">挿入する位置。</param>
		/// <param name="name">ファイルの表示名。</param>
		/// <param name="path">ファイルのパス。</param>
		public void InsertFile(int index, string name, string path)
		{
			this.files.Insert(index, new File(name, path));
		}

		/// <summary>ファイルを一覧から外します。</summary>
		/// <param name="file">外すファイル。</param>
		/// <returns>外したファイルがあった位置。一覧になかった場合は -1。</returns>
		public int RemoveFile(File file)
		{
			int index = this.files.IndexOf(file);
			if (index >= 0)
				this.files.RemoveAt(index);
			return index;
		}

		/// <summary>一覧を指定したファイルの並びで置き換えます。</summary>
		/// <param name="files">新しい一覧。</param>
		public void SetFiles(IEnumerable<File> files)
		{
			var list = files.ToList();
			this.files.Clear();
			this.files.AddRange(list);
		}

		/// <summary>新しいファイルを置く既定のフォルダを取得します。種類の既定のフォルダがない場合は利用者のドキュメント フォルダです。</summary>
		public string GetActualDefaultFolder()
		{
			return this.GetDefaultFolder() ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
		}

		/// <summary>利用者の設定から一覧と選ばれている位置を読み込みます。</summary>
		public void Load()
		{
			var settings = Settings.Default;
			string name = this.collectionFileType.GetName();
			var entries = (StringCollection)settings[name + "Files"];

			this.files.Clear();
			if (entries != null)
			{
				foreach (string entry in entries)
				{
					int separator = entry.IndexOf(Separator);
					if (separator >= 0)
						this.files.Add(new File(entry.Substring(0, separator), entry.Substring(separator + 1)));
				}
			}
			this.CurrentFileIndex = (int)settings[name + "CurrentFile"];
			this.CurrentGroupIndex = (int)settings[name + "CurrentGroup"];
		}

		/// <summary>一覧と選ばれている位置を利用者の設定に保存します。</summary>
		public void Save()
		{
			var settings = Settings.Default;
			string name = this.collectionFileType.GetName();
			var entries = new StringCollection();
			foreach (var file in this.files)
				entries.Add(file.Name + Separator + file.Path);

			settings[name + "Files"] = entries;
			settings[name + "CurrentFile"] = this.CurrentFileIndex;
			settings[name + "CurrentGroup"] = this.CurrentGroupIndex;
			settings.Save();
		}

		/// <summary>派生クラスで、新しいファイルを置く種類の既定のフォルダを取得します。ない場合は <see langword="null"/>。</summary>
		protected abstract string GetDefaultFolder();

		/// <summary>派生クラスで、一覧のファイルを開くコレクション ファイルを作成します。</summary>
		/// <param name="file">開くファイル。</param>
		public abstract CollectionFile CreateCollection(File file);

		/// <summary>
		/// 一覧の 1 つのファイル（表示名とパス）を表します。
		/// </summary>
		public sealed class File
		{
			/// <summary>表示名とパスを指定して初期化します。</summary>
			public File(string name, string path)
			{
				this.Name = name;
				this.Path = path;
			}

			/// <summary>ファイルの表示名を取得または設定します。</summary>
			public string Name { get; set; }

			/// <summary>ファイルのパスを取得または設定します。</summary>
			public string Path { get; set; }
		}
	}
}
