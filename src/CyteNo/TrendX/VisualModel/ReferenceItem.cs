using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml;
using CyteNo.TrendX.Data.UndoManager;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素のまとまりを名前で参照できるようにする項目（部品、記号）の基本クラスを表します。
	/// 項目の要素は、<see cref="ReferenceMap{T}"/> の要素ブロックに項目のキーで置かれます。
	/// </summary>
	/// <typeparam name="T">項目の型。</typeparam>
	public abstract class ReferenceItem<T> : MapItemBase<T>, ISimpleUndoItem where T : ReferenceItem<T>
	{
		string name;
		byte[] thumbnailSource;

		/// <summary>項目の名前を取得または設定します。</summary>
		public string Name
		{
			get { return this.name; }
			set
			{
				if (this.name == value)
					return;
				this.BeginChange(isMajor: true);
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

		/// <summary>項目の縮小画像（画像ファイルの内容）を取得または設定します。ない場合は <see langword="null"/>。</summary>
		public byte[] ThumbnailSource
		{
			get { return this.thumbnailSource; }
			set
			{
				if (this.thumbnailSource == value)
					return;
				this.BeginChange();
				try
				{
					this.thumbnailSource = value;
				}
				finally
				{
					this.EndChange();
				}
			}
		}

		/// <summary>縮小画像を作成します。</summary>
		/// <returns>縮小画像。縮小画像がない場合は <see langword="null"/>。</returns>
		public BitmapSource CreateThumbnail()
		{
			if (this.thumbnailSource == null || this.thumbnailSource.Length == 0)
				return null;

			using (var stream = new MemoryStream(this.thumbnailSource))
			{
				var frame = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
				frame.Freeze();
				return frame;
			}
		}

		internal void Store(XmlElement element)
		{
			if (this.name != null)
				element.SetAttribute("name", this.name);
			if (this.thumbnailSource != null)
				element.SetAttribute("thumbnail", Convert.ToBase64String(this.thumbnailSource));
		}

		internal void Load(XmlElement element)
		{
			this.name = element.HasAttribute("name") ? element.GetAttribute("name") : null;
			this.thumbnailSource = element.HasAttribute("thumbnail") ? Convert.FromBase64String(element.GetAttribute("thumbnail")) : null;
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.name);
			data.Add(this.thumbnailSource);
			return true;
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			this.Name = (string)data[index++];
			this.ThumbnailSource = (byte[])data[index++];
			return true;
		}
	}
}
