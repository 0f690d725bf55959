/*
 * Holds one camera's floor key, name, position, yaw, pitch and control type, and passes that state
 * to the undo engine, a debug document and XML. Each setter returns early on an unchanged value
 * and otherwise wraps the assignment in BeginChange/EndChange, passing isMajor: true only for
 * position, direction and control type. Backup and Restore exchange the six values as a flat list
 * in one fixed order. Store skips default values, and Load first resets every property to those
 * same defaults.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Data.UndoManager;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// 3次元空間でのカメラの位置を表す項目を表します。
	/// </summary>
	public sealed class CameraItem : MapItemBase<CameraItem>, ISimpleUndoItem, IDebuggee
	{
		/// <summary>
		/// 現在のカメラが存在する階層を表す値を設定または取得します。
		/// </summary>
		public UInt32 FloorKey
		{
			set
			{
				// An equal value returns without BeginChange, so assigning the same floor key
				// again starts no change.
				if (floorKey != value)
				{
					BeginChange();
					try
					{
						floorKey = value;
					}
					finally
					{
						EndChange();
					}
				}
			}
			get
			{
				return floorKey;
			}
		}
		private UInt32 floorKey;

		/// <summary>
		/// カメラの名前を設定または取得します。
		/// </summary>
		public String Name
		{
			set
			{
				if (name != value)
				{
					BeginChange();
					try
					{
						name = value;
					}
					finally
					{
						EndChange();
					}
				}
			}
			get
			{
				return name;
			}
		}
		private String name;

		/// <summary>
		/// カメラの位置を設定、または取得します。
		/// </summary>
		public Vector3 Origin
		{
			set
			{
				// Compares each component, so assigning a vector with equal X, Y and Z starts no
				// change.
				if (origin.X != value.X || origin.Y != value.Y || origin.Z != value.Z)
				{
					BeginChange(isMajor: true);
					try
					{
						origin = value;
					}
					finally
					{
						EndChange();
					}
				}
			}
			get
			{
				return origin;
			}
		}
		private Vector3 origin;

		/// <summary>
		/// カメラの左右の向きを設定、または取得します。
		/// </summary>
		public Double Yaw
		{
			set
			{
				if (yaw != value)
				{
					BeginChange(isMajor: true);
					try
					{
						yaw = value;
					}
					finally
					{
						EndChange();
					}
				}
			}
			get
			{
				return yaw;
			}
		}
		private Double yaw;

		/// <summary>
		/// カメラの上下の向きを設定、または取得します。
		/// </summary>
		public Double Pitch
		{
			set
			{
				if (pitch != value)
				{
					BeginChange(isMajor: true);
					try
					{
						pitch = value;
					}
					finally
					{
						EndChange();
					}
				}
			}
			get
			{
				return pitch;
			}
		}
		private Double pitch;

		/// <summary>
		/// カメラがマウス入力およびキーボード入力に対してどのように反応するかを表す値を設定または取得します。
		/// </summary>
		public CameraControlType ControlType
		{
			set
			{
				if (controlType != value)
				{
					BeginChange(isMajor: true);
					try
					{
						controlType = value;
					}
					finally
					{
						EndChange();
					}
				}
			}
			get
			{
				return controlType;
			}
		}
		private CameraControlType controlType;

		/// <summary>
		/// このオブジェクトと等しいカメラ情報を持つ新しいオブジェクトを作成します。
		/// </summary>
		/// <returns>複製されたオブジェクト</returns>
		public CameraItem Clone()
		{
			// Copies through the public setters, so on the copy each value that differs from its
			// default goes through BeginChange/EndChange.
			CameraItem ins = new CameraItem();
			ins.FloorKey = FloorKey;
			ins.Name = Name;
			ins.Origin = Origin;
			ins.Yaw = Yaw;
			ins.Pitch = Pitch;
			ins.ControlType = ControlType;
			return ins;
		}

		bool ISimpleUndoItem.Backup(Object id, Boolean reserved, List<Object> data)
		{
			// Only the null id is handled; any other id returns false and adds nothing. The six
			// values are appended in the order Restore reads them back.
			if (id == null)
			{
				data.Add(FloorKey);
				data.Add(Name);
				data.Add(Origin);
				data.Add(Yaw);
				data.Add(Pitch);
				data.Add(ControlType);
				return true;
			}
			return false;
		}

		bool ISimpleUndoItem.Restore(Object id, Boolean reserved, Object[] data, ref Int32 index)
		{
			if (id == null)
			{
				// Reads in exactly the Backup order and advances index past each value, so the
				// next reader of the same array starts at the right slot.
				FloorKey = (UInt32)data[index++];
				Name = (String)data[index++];
				Origin = (Vector3)data[index++];
				Yaw = (Double)data[index++];
				Pitch = (Double)data[index++];
				ControlType = (CameraControlType)data[index++];
				return true;
			}
			return false;
		}

		void IDebuggee.OutputDocument(DebuggeeDocumentator documentator)
		{
			DebuggeeDocumentator d = documentator;
			d.BeginSection("3d.camera");
			d.AddParagraph("floor", new Object[] { FloorKey });
			d.AddParagraph("name", new Object[] { Name });
			d.AddParagraph("origin", new Object[] { Origin });
			d.AddParagraph("direction", new Object[] { Yaw, Pitch });
			d.AddParagraph("controltype", new Object[] { ControlType });
			d.EndSection();
		}

		internal void Store(DocumentStorer context, XmlElement root, String name, UInt32 key)
		{
			System.Xml.XmlDocument dom = context.Document;
			System.Xml.XmlElement xel_item = dom.CreateElement(name);
			root.AppendChild(xel_item);
			// The key is always written, but each attribute below is skipped when it equals the
			// default Load assigns; a camera on floor 0 at the zero origin, with yaw and pitch 0
			// and Observe control, is stored with only its key.
			xel_item.SetAttribute("key", key.ToString());
			if (FloorKey != 0)
			{
				xel_item.SetAttribute("floor", FloorKey.ToString());
			}
			// An empty name is not written, so it comes back from Load as null.
			if (String.IsNullOrEmpty(Name) == false)
			{
				xel_item.SetAttribute("name", Name);
			}
			if (Origin.IsZero == false)
			{
				xel_item.SetAttribute("origin", Origin.ToString());
			}
			if (Yaw != 0d)
			{
				xel_item.SetAttribute("yaw", DoubleType.ToString(Yaw));
			}
			if (Pitch != 0d)
			{
				xel_item.SetAttribute("pitch", DoubleType.ToString(Pitch));
			}
			if (ControlType != CameraControlType.Observe)
			{
				xel_item.SetAttribute("controltype", ControlType.ToString());
			}
		}

		internal UInt32 Load(DocumentLoader context, XmlElement element)
		{
			UInt32 key = 0;
			// Resetting first means a missing attribute yields the default rather than the value
			// held before loading.
			FloorKey = 0;
			Name = null;
			Origin = Vector3.Zero;
			Yaw = 0;
			Pitch = 0;
			ControlType = CameraControlType.Observe;
			Object _key = context.GetAtomizedName("key");
			Object _floor = context.GetAtomizedName("floor");
			Object _name = context.GetAtomizedName("name");
			Object _origin = context.GetAtomizedName("origin");
			Object _yaw = context.GetAtomizedName("yaw");
			Object _pitch = context.GetAtomizedName("pitch");
			Object _controltype = context.GetAtomizedName("controltype");
			foreach (XmlAttribute attr in element.Attributes)
			{
				Object a = attr.Name;
				String v = attr.Value;
				// Attribute names are compared by reference against the objects GetAtomizedName
				// returned, not by string content; unmatched attributes are ignored.
				if (a == _key)
				{
					UInt32 value;
					// An unparsable key is ignored, so the returned key stays 0 when the attribute
					// is missing or invalid.
					if (UInt32.TryParse(v, out value))
					{
						key = value;
					}
				}
				else if (a == _floor)
				{
					UInt32 value;
					if (UInt32.TryParse(v, out value))
					{
						FloorKey = value;
					}
				}
				else if (a == _name)
				{
					Name = v;
				}
				else if (a == _origin)
				{
					Vector3 value;
					if (Vector3.TryParse(v, out value))
					{
						Origin = value;
					}
				}
				else if (a == _yaw)
				{
					Double value;
					if (DoubleType.TryParse(v, null, out value))
					{
						Yaw = value;
					}
				}
				else if (a == _pitch)
				{
					Double value;
					if (DoubleType.TryParse(v, null, out value))
					{
						Pitch = value;
					}
				}
				else if (a == _controltype)
				{
					CameraControlType value;
					// As with the other values, a control type that fails to parse leaves the
					// Observe default in place.
					if (Enum.TryParse(v, out value))
					{
						ControlType = value;
					}
				}
			}
			return key;
		}
	}
}
