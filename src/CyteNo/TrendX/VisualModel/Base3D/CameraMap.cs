/*
 * Keeps a keyed collection of CameraItem objects along with an initial camera direction, and saves
 * it to and loads it from one XML element. In this class only InitialDirection takes part in undo:
 * its setter records the map with the undo engine before assigning, and Backup/Restore carry that
 * one value. Load rebuilds the map from scratch, adding each item child under the key its Load
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Data.UndoManager;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// 自動で作成されるカメラ情報。
	/// </summary>
	public sealed class CameraMap : MapBase<CameraItem>, ISimpleUndoItem
	{
		/// <summary>
		/// Set once in the static constructor; Store and Load treat it as the value that needs no
		/// attribute.
		/// </summary>
		private static readonly Double DefaultInitialDirection;

		internal CameraMap(ModelExtension3D owner)
			: base(owner.UndoEngine)
		{
		}

		/// <summary>
		/// 初期表示時のカメラの向きを設定、または取得します。
		/// </summary>
		public Double InitialDirection
		{
			set
			{
				if (initialDirection != value)
				{
					// The undo record is made before the new value is stored, and OnChanged in
					// finally raises the change notification.
					RecordUndo((String)null);
					try
					{
						initialDirection = value;
					}
					finally
					{
						OnChanged();
					}
				}
			}
			get
			{
				return initialDirection;
			}
		}
		private Double initialDirection = DefaultInitialDirection;

		private void RecordUndo(String group)
		{
			UndoEngine.RecordItem(this, group);
		}

		private void OnChanged()
		{
			RaiseChanged();
		}

		bool ISimpleUndoItem.Backup(Object id, Boolean reserved, List<Object> data)
		{
			if (id == null)
			{
				data.Add(InitialDirection);
				return true;
			}
			return false;
		}

		bool ISimpleUndoItem.Restore(Object id, Boolean reserved, Object[] data, ref Int32 index)
		{
			if (id == null)
			{
				InitialDirection = (Double)data[index++];
				return true;
			}
			return false;
		}

		internal void Store(DocumentStorer context, XmlElement root, String name)
		{
			System.Xml.XmlDocument dom = context.Document;
			System.Xml.XmlElement xel_category = dom.CreateElement(name);
			root.AppendChild(xel_category);
			// The direction is omitted when it equals the default, and each entry becomes an item
			// child carrying its own key attribute.
			if (InitialDirection != DefaultInitialDirection)
			{
				xel_category.SetAttribute("direction", DoubleType.ToString(InitialDirection));
			}
			if (Count >= 1)
			{
				foreach (var item in this)
				{
					item.Value.Store(context, xel_category, "item", item.Key);
				}
			}
		}

		internal void Load(DocumentLoader context, XmlElement element)
		{
			// Resetting the direction and emptying the map first means an element with no
			// attributes or items yields the default state.
			InitialDirection = DefaultInitialDirection;
			Clear();
			Object _direction = context.GetAtomizedName("direction");
			Object _item = context.GetAtomizedName("item");
			foreach (XmlAttribute attr in element.Attributes)
			{
				Object a = attr.Name;
				String v = attr.Value;
				if (a == _direction)
				{
					Double direction;
					if (DoubleType.TryParse(v, null, out direction))
					{
						InitialDirection = direction;
					}
				}
			}
			foreach (XmlNode child in element.ChildNodes)
			{
				// Text, comments and other non-element nodes are skipped, and elements with other
				// names are ignored.
				if (child.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				XmlElement e = (XmlElement)child;
				Object n = e.Name;
				if (n == _item)
				{
					CameraItem item = new CameraItem();
					UInt32 key = item.Load(context, e);
					Add(key, item);
				}
			}
		}

		static CameraMap()
		{
			DefaultInitialDirection = AngleType.ToRadian(60.0);
		}
	}
}
