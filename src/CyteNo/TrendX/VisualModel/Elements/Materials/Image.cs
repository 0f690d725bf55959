namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System.Collections.Generic;
	using System.Windows.Media.Imaging;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// モデルの画像の一覧 (<see cref="ImageMap"/>) にある、名前の付いた画像です。テクスチャのマテリアルが番号で指します。
	/// 描画先ごとの画像は、派生クラスが求められたときに作って持ちます。
	/// </summary>
	public abstract class Image : MapItemBase<Image>, ISimpleUndoItem, System.IDisposable
	{
		/// <summary>元に戻すときの、名前の変更の識別子です。</summary>
		private const string NameChange = "Name";

		private string name;

		/// <summary>名前を指定して初期化します。</summary>
		protected Image(string name)
		{
			this.name = name;
		}

		/// <summary>名前を取得または設定します。</summary>
		public string Name
		{
			get { return this.name; }
			set
			{
				if (this.name == value)
					return;
				this.BeginChange(NameChange, true);
				try
				{
					this.name = value;
				}
				finally
				{
					this.EndChange();
				}
			}
		}

		/// <summary>画像を取得します。画像がなければ null。</summary>
		public abstract BitmapSource Source { get; }

		/// <summary>画像の大きさ (ピクセル) を取得します。</summary>
		public abstract Vector2 SourceSize { get; }

		/// <summary>同じ名前と内容の画像を作ります。</summary>
		public abstract Image Clone();

		/// <summary>名前と内容が同じ画像かどうかを返します。</summary>
		public abstract bool ContentsEquals(Image obj);

		/// <summary>
		/// 描画の文脈に合う、描画先の画像を返します。描画先の型ごとに一度だけ作られ、画像が変わるか資源が解放されるまで使われます。
		/// </summary>
		/// <typeparam name="T">描画先の画像の型。</typeparam>
		/// <returns>描画先に合う画像がなければ null。</returns>
		public DeviceImageResource<T> GetDeviceImage<T>(ElementDrawContext context) where T : DeviceImage
		{
			return this.GetDeviceImageCore<T>(context) as DeviceImageResource<T>;
		}

		/// <summary>見本の表示 (WPF) に使う画像を返します。</summary>
		public abstract DeviceImageResource GetPreviewDeviceImage();

		/// <summary>派生クラスで、描画の文脈に合う描画先の画像を返します。</summary>
		protected abstract DeviceImageResource GetDeviceImageCore<T>(ElementDrawContext context) where T : DeviceImage;

		/// <summary>派生クラスで、指定した描画先 (null はすべて) のために作った画像を解放します。既定では何もしません。</summary>
		protected virtual void DisposeResource(ResourceDisposeContext context)
		{
		}

		/// <summary>すべての描画先のために作った画像を解放します。</summary>
		public void Dispose()
		{
			this.DisposeResource(null);
		}

		/// <summary>名前を保存します。</summary>
		protected virtual void SaveCore(DocumentStorer storer, XmlElement element)
		{
			if (this.name != null)
				element.SetAttribute("Name", this.name);
		}

		/// <summary>名前を読み込みます。</summary>
		protected virtual void LoadCore(DocumentLoader loader, XmlElement element)
		{
			this.name = element.HasAttribute("Name") ? element.GetAttribute("Name") : null;
		}

		/// <summary>元に戻すために名前を記録します。</summary>
		protected virtual bool Backup(object id, bool reserved, List<object> data)
		{
			if (id != null && !NameChange.Equals(id))
				return false;
			data.Add(this.name);
			return true;
		}

		/// <summary>記録した名前に戻します。</summary>
		protected virtual bool Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null && !NameChange.Equals(id))
				return false;
			this.name = (string)data[index++];
			return true;
		}

		/// <summary>デバッグ用の文書に名前を書き出します。</summary>
		protected virtual void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			documentator.AddParagraph("(Name)\n{0}", this.name);
		}

		internal void Save(DocumentStorer storer, XmlElement element)
		{
			this.SaveCore(storer, element);
		}

		internal void Load(DocumentLoader loader, XmlElement element)
		{
			this.LoadCore(loader, element);
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			return this.Backup(id, reserved, data);
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			return this.Restore(id, reserved, data, ref index);
		}
	}
}
