/*
 * Holds a group of 3D animations and passes each operation on to every item. A null Items array
 * stands for an empty group, and every method checks for it first. GetState combines each item's
 * state through AnimationState3D.Merge. Save and Load convert the group to and from XML. Load uses
 * the private constructor and then LoadProc.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	public sealed class Animations3D
	{
		internal Animations3D()
		{
		}
		/// <summary>
		/// 指定されたコレクションとアニメーションの集合を作成します。
		/// </summary>
		public Animations3D(params Animation3D[] items)
		{
			// The params array is stored as given, so calling with no arguments gives an empty
			// array, not null.
			this.Items = items;
		}

		private Animation3D[] items;
		/// <summary>
		/// 集合要素です。
		/// </summary>
		public Animation3D[] Items
		{
			get
			{
				return items ;
			}
			private set
			{
				items = value ;
			}
		}

		/// <summary>
		/// アニメーションの集合を複製します。
		/// </summary>
		public Animations3D Clone()
		{
			// A null Items stays null in the clone, so the empty-by-null state carries over;
			// otherwise each item is cloned on its own.
			Animation3D[] t =
				this.Items == null ? null :
				this.Items.Select<Animation3D, Animation3D>(anm => anm.Clone()).ToArray();

			return new Animations3D(t);
		}

		/// <summary>
		/// アニメーションの説明オブジェクトを取得し、リストに追加します。
		/// </summary>
		public void GetDescriptions(List<AnimationDescription> descriptions)
		{
			if (this.Items == null) return;

			IEnumerable<AnimationDescription> query =
				from anm in this.Items
				let dsc = anm.GetDescription()
				where dsc != null
				select dsc
				;

			// Animations whose GetDescription returns null add nothing to the list.
			descriptions.AddRange(query);
		}
		/// <summary>
		/// アニメーションの現在の再生時間を指定した実時間に設定します。
		/// </summary>
		public void SetCurrentTime(string animationId, double time)
		{
			if (this.Items == null) return;

			foreach (Animation3D animation in this.Items)
			{
				// Every item with a matching id gets the time, not only the first one.
				if (animation.Id == animationId)
				{
					animation.CurrentTime = time;
				}
			}
		}

		/// <summary>
		/// アニメーションが動作を持つかどうかを調べます。
		/// </summary>
		public bool HasMotion(string animationId, string targetId)
		{
			if (this.Items == null) return false;

			// This is true only when some animation with this id has motion for the target, so an
			// unknown id gives false.
			return this.Items.
				Where(anm => anm.Id == animationId).
				Any(anm => anm.HasMotion(targetId));
		}

		/// <summary>
		/// 対象要素の状態をアニメーション集合から取得します。
		/// </summary>
		public AnimationState3D GetState(string targetId)
		{
			AnimationState3D result = null ;
			if (this.Items != null)
			{
				foreach (Animation3D animation in this.Items)
				{
					AnimationState3D state = animation.GetState(targetId);
					// The result starts as null and is merged with each item in turn. With three
					// items it becomes Merge(Merge(Merge(null, s1), s2), s3). When Items is null
					// the method returns null.
					result = AnimationState3D.Merge(result, state);
				}
			}
			return result ;
		}
		/// <summary>
		/// 対象のアニメーション集合を、実際の値に反映します。
		/// </summary>
		public void Apply()
		{
			if (this.Items == null) return;

			foreach (Animation3D anm in this.Items)
			{
				anm.Apply();
			}
		}
		/// <summary>
		/// 対象のアニメーション集合を、実際の値から消去します。
		/// </summary>
		public void Restore()
		{
			if (this.Items == null) return;

			foreach (Animation3D anm in this.Items)
			{
				anm.Restore();
			}
		}

		/// <summary>
		/// アニメーションのデバッグ情報を出力します。
		/// </summary>
		public void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			if (this.Items == null) return;
			foreach (Animation3D animation in this.Items)
			{
				// Each animation's output is wrapped in its own unnamed section.
				documentator.BeginSection("");
				{
					animation.OutputDebugDocument(documentator);
				}
				documentator.EndSection();
			}
		}

		/// <summary>
		/// 要素にアニメーション群情報を格納します。
		/// </summary>
		public void Save(DocumentStorer storer, XmlElement element, string name)
		{
			XmlDocument document = storer.Document;
			XmlElement animationsElement = document.CreateElement(name);
			// The container element is added before the null check, so an empty group still writes
			// an element with no children, which LoadProc reads back as null Items.
			element.AppendChild(animationsElement);

			if (this.Items == null) return;

			{
				foreach (var item in this.Items)
				{
					item.Save(storer, animationsElement, "");
				}
			}
		}
		/// <summary>
		/// 要素からアニメーション群情報を読み取ります。
		/// </summary>
		private void LoadProc(DocumentLoader loader, XmlElement element)
		{
			// Items is cleared before reading, so a failed or empty read does not keep earlier
			// items.
			this.Items = null;
			List<Animation3D> list = new List<Animation3D>();
			object atomizedName = loader.GetAtomizedName("Animation");
			foreach (XmlNode node in element.ChildNodes)
			{
				if (node.NodeType != XmlNodeType.Element) continue;
				{
					XmlElement itemElement = (XmlElement)node;
					string xmlName = itemElement.Name;
					// Names are compared by reference, which relies on the loader's atomized name
					// being the same string instance the XML document uses for element names.
					if (object.ReferenceEquals(xmlName, atomizedName))
					{
						Animation3D item = Animation3D.Load(loader, itemElement);
						list.Add(item);
					}
				}
			}
			// When no Animation child is found, Items stays null rather than an empty array.
			if (list.Count != 0)
			{
				this.Items = list.ToArray();
			}
		}

		public static Animations3D Load(DocumentLoader loader, XmlElement element)
		{
			Animations3D result = new Animations3D();
			result.LoadProc(loader, element);
			return result;
		}
	}
}
