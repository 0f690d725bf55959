using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.UI2D
{
	/// <summary>
	/// 断面の図形（図形マップの項目）を並べるリスト ボックスです。先頭は根の図形（キーを持ちません）です。
	/// </summary>
	public class FigureListBox : ListBox
	{
		readonly ObservableCollection<ItemView> views = new ObservableCollection<ItemView>();
		Model model;
		HashSet<uint> keysInUse;

		/// <summary>空のリスト ボックスを初期化します。</summary>
		public FigureListBox()
		{
			this.ItemsSource = this.views;
			this.DisplayMemberPath = "Name";
			this.SelectionMode = SelectionMode.Extended;
		}

		/// <summary>選ばれている図形のキーを取得または設定します。根の図形か、選ばれていない場合は <see langword="null"/>。</summary>
		public uint? SelectedKey
		{
			get
			{
				var view = this.SelectedItem as ItemView;
				return view != null ? view.Key : null;
			}
			set { this.SelectedItem = this.views.FirstOrDefault(view => view.Key == value); }
		}

		/// <summary>モデルの、断面にある図形を並べます。</summary>
		/// <param name="model">図形マップを持つモデル。</param>
		/// <param name="section">図形を並べる断面。</param>
		public void SetModel(Model model, Section section)
		{
			this.model = model;
			this.keysInUse = null;
			this.views.Clear();
			var root = new FigureItem { Name = FigureItem.RootName, IsVisible = model.FigureMap.RootIsVisible };
			this.views.Add(new ItemView(null, root));
			uint sectionKey = section != null ? section.Key : 0;
			foreach (var pair in model.FigureMap.Where(pair => pair.Value.SectionKey == sectionKey).OrderBy(pair => pair.Key))
				this.views.Add(new ItemView(pair.Key, pair.Value));
		}

		/// <summary>図形をリストの終わりに加えます。</summary>
		/// <param name="key">図形のキー。</param>
		/// <param name="item">図形。</param>
		/// <returns>図形を表す項目。</returns>
		public ItemView CreateItemView(uint key, FigureItem item)
		{
			var view = new ItemView(key, item);
			this.views.Add(view);
			return view;
		}

		/// <summary>キーの図形をリストから外します。</summary>
		/// <param name="key">外す図形のキー。</param>
		public void InvalidateItem(uint key)
		{
			var view = this.views.FirstOrDefault(v => v.Key == key);
			if (view != null)
				this.views.Remove(view);
		}

		/// <summary>図形がモデルの要素（<see cref="IFigureElement"/>）に使われているかどうかを調べます。</summary>
		/// <param name="key">図形のキー。</param>
		public bool IsInUse(uint key)
		{
			if (this.keysInUse == null)
			{
				this.keysInUse = new HashSet<uint>();
				var blocks = this.model.ElementBlocks;
				foreach (var block in new[] { blocks.Main, blocks.Part, blocks.Symbol })
				{
					var iterator = new ElementIterator(block);
					while (iterator.SeekNext())
					{
						var figure = iterator.Element as IFigureElement;
						if (figure != null)
							this.keysInUse.Add(figure.Key);
					}
				}
			}
			return this.keysInUse.Contains(key);
		}

		/// <summary>
		/// リストの 1 つの図形を表します。値を変えると図形が変わります。
		/// </summary>
		public sealed class ItemView : INotifyPropertyChanged
		{
			readonly uint? key;
			readonly FigureItem item;

			internal ItemView(uint? key, FigureItem item)
			{
				this.key = key;
				this.item = item;
			}

			/// <summary>値が変わったときに発生します。</summary>
			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>図形のキーを取得します。根の図形は <see langword="null"/>。</summary>
			public uint? Key
			{
				get { return this.key; }
			}

			/// <summary>図形を取得します。</summary>
			public FigureItem Item
			{
				get { return this.item; }
			}

			/// <summary>図形の名前を取得または設定します。</summary>
			public string Name
			{
				get { return this.item.Name; }
				set { this.item.Name = value; this.RaiseChanged("Name"); }
			}

			/// <summary>図形が見えるかどうかを取得または設定します。</summary>
			public bool IsVisible
			{
				get { return this.item.IsVisible; }
				set { this.item.IsVisible = value; this.RaiseChanged("IsVisible"); }
			}

			/// <summary>図形の座標系の種類を取得または設定します。</summary>
			public FigureCoordinateSystemType CoordinateSystemType
			{
				get { return this.item.CoordinateSystemType; }
				set { this.item.CoordinateSystemType = value; this.RaiseChanged("CoordinateSystemType"); }
			}

			/// <summary>図形の座標系の原点の X 座標を取得または設定します。</summary>
			public double OriginX
			{
				get { return this.item.CoordinateSystem.Origin.X; }
				set { this.Change(cs => { cs.Origin = new Vector2(value, cs.Origin.Y); return cs; }, "OriginX"); }
			}

			/// <summary>図形の座標系の原点の Y 座標を取得または設定します。</summary>
			public double OriginY
			{
				get { return this.item.CoordinateSystem.Origin.Y; }
				set { this.Change(cs => { cs.Origin = new Vector2(cs.Origin.X, value); return cs; }, "OriginY"); }
			}

			/// <summary>図形の座標系の角度（ラジアン）を取得または設定します。</summary>
			public double Angle
			{
				get { return this.item.CoordinateSystem.Angle; }
				set { this.Change(cs => { cs.Angle = value; return cs; }, "Angle"); }
			}

			/// <summary>図形の座標系の X 方向の倍率を取得または設定します。</summary>
			public double ScalingX
			{
				get { return this.item.CoordinateSystem.Scaling.X; }
				set { this.Change(cs => { cs.Scaling = new Vector2(value, cs.Scaling.Y); return cs; }, "ScalingX"); }
			}

			/// <summary>図形の座標系の Y 方向の倍率を取得または設定します。</summary>
			public double ScalingY
			{
				get { return this.item.CoordinateSystem.Scaling.Y; }
				set { this.Change(cs => { cs.Scaling = new Vector2(cs.Scaling.X, value); return cs; }, "ScalingY"); }
			}

			void Change(System.Func<CoordinateSystem2D, CoordinateSystem2D> edit, string propertyName)
			{
				this.item.CoordinateSystem = edit(this.item.CoordinateSystem);
				this.RaiseChanged(propertyName);
			}

			void RaiseChanged(string propertyName)
			{
				var handler = this.PropertyChanged;
				if (handler != null)
					handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
