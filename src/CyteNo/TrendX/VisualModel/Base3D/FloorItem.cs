namespace CyteNo.TrendX.VisualModel.Base3D
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 3D モデルの階（名前と平面上の範囲）を表します。
	/// </summary>
	public sealed class FloorItem : MapItemBase<FloorItem>, ISimpleUndoItem, IDebuggee
	{
		private string _name;
		private Rect2D _bounds;
		// BitmapImageData は WPF の画像を持つので、WPF のない環境でも階を読み込めるように object で持つ。
		private object _imageData;

		/// <summary>階の名前を取得または設定します。</summary>
		public string Name
		{
			get { return this._name; }
			set
			{
				if (this._name == value) { return; }

				this.BeginChange(null, false);
				try
				{
					this._name = value;
				}
				finally
				{
					this.EndChange();
				}
			}
		}

		/// <summary>階の平面上の範囲を取得または設定します。</summary>
		public Rect2D Bounds
		{
			get { return this._bounds; }
			set
			{
				if (this._bounds.Origin.X == value.Origin.X && this._bounds.Origin.Y == value.Origin.Y &&
					this._bounds.Size.X == value.Size.X && this._bounds.Size.Y == value.Size.Y) { return; }

				this.BeginChange(null, true);
				try
				{
					this._bounds = value;
				}
				finally
				{
					this.EndChange();
				}
			}
		}

		/// <summary>階の平面図の画像を取得または設定します。画像がない場合は <see langword="null"/>。</summary>
		public BitmapImageData ImageData
		{
			get { return (BitmapImageData)this._imageData; }
			set
			{
				if (this._imageData == value) { return; }

				this.BeginChange(null, true);
				try
				{
					this._imageData = value;
				}
				finally
				{
					this.EndChange();
				}
			}
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			if (id == null)
			{
				data.Add(this._name);
				data.Add(this._bounds);
				data.Add(this._imageData);
				return true;
			}
			return false;
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id == null)
			{
				this.Name = (string)data[index++];
				this.Bounds = (Rect2D)data[index++];
				this.ImageData = (BitmapImageData)data[index++];
				return true;
			}
			return false;
		}

		void IDebuggee.OutputDocument(DebuggeeDocumentator documentator)
		{
			documentator.BeginSection("Floor");
			documentator.AddParagraph("Name:<{0}>", this._name);
			documentator.AddParagraph("Bounds:<{0}>", this._bounds);
			documentator.EndSection();
		}

		internal void Export(DocumentStorer storer, XmlElement node, string name, uint key)
		{
			var map = storer.Document.CreateElement(name);
			node.AppendChild(map);

			map.SetAttribute("key", key.ToString());
			if (!String.IsNullOrEmpty(this._name))
			{
				map.SetAttribute("name", this._name);
			}
			map.SetAttribute("bounds", this._bounds.ToString());
			var image = this.ImageData;
			if (image != null && image.Bits != null)
			{
				map.SetAttribute("image", Convert.ToBase64String(image.Bits));
			}
		}

		internal uint Import(DocumentLoader loader, XmlElement node)
		{
			var key = default(uint);

			this.Name = null;
			this.Bounds = default(Rect2D);
			this.ImageData = null;

			var attribute_key = loader.GetAtomizedName("key");
			var attribute_name = loader.GetAtomizedName("name");
			var attribute_bounds = loader.GetAtomizedName("bounds");
			var attribute_image = loader.GetAtomizedName("image");

			foreach (XmlAttribute attribute in node.Attributes)
			{
				var name = attribute.Name;
				var value = attribute.Value;

				if (name == attribute_key)
				{
					uint number;
					if (UInt32.TryParse(value, out number)) { key = number; }
				}
				else if (name == attribute_name)
				{
					this.Name = value;
				}
				else if (name == attribute_bounds)
				{
					Rect2D rect;
					if (Rect2D.TryParse(value, out rect)) { this.Bounds = rect; }
				}
				else if (name == attribute_image)
				{
					try
					{
						this.ImageData = new BitmapImageData(Convert.FromBase64String(value));
					}
					catch (FormatException)
					{
					}
				}
			}

			return key;
		}
	}
}
