using System.Diagnostics;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// ビューの断面にある要素ブロックの要素を、描画コンテキストを通して少しずつ描画します。
	/// </summary>
	/// <remarks>
	/// <see cref="Draw"/> は 1 回の呼び出し（分割）で <see cref="InstallmentCount"/> 個または <see cref="InstallmentTime"/> ミリ秒まで描き、
	/// 続きがあればそれを結果で知らせます。派生クラスは <see cref="Rewind"/> で同じ要素をもう一度（別の条件で）描けます。
	/// </remarks>
	public class ElementsDrawer
	{
		/// <summary>要素ブロックを描く描画コンテキストを取得するメソッドを表します。</summary>
		/// <param name="block">描く要素ブロック。</param>
		public delegate ElementDrawContext GetContextCallback(ElementBlock block);

		readonly View view;
		ElementBlock[] blocks;
		int blockIndex;
		ElementIterator iterator;
		ElementDrawContext context;
		bool isRunning;
		bool isRewound;
		GetBoundsElementOperation boundsOperation;

		/// <summary>描くビューを指定して、新しいインスタンスを初期化します。</summary>
		/// <param name="view">描くビュー。</param>
		public ElementsDrawer(View view)
		{
			this.view = view;
			this.Filter = ElementIteratorFilter.ElementVisible | ElementIteratorFilter.LayerVisible;
			this.EnablesSelection = true;
		}

		#region プロパティ

		/// <summary>描くビューを取得します。</summary>
		public View View
		{
			get { return this.view; }
		}

		/// <summary>描くモデルを取得します。</summary>
		public Model Model
		{
			get { return this.view.Model; }
		}

		/// <summary>描く断面を取得します。</summary>
		public Section Section
		{
			get { return this.view.Section; }
		}

		/// <summary>要素ブロックの描画コンテキストを取得するメソッドを取得または設定します。</summary>
		public GetContextCallback GetContext { get; set; }

		/// <summary>描く要素ブロックを取得または設定します。<see langword="null"/> ならモデルの主ブロックです。</summary>
		public ElementBlock[] Blocks
		{
			get { return this.blocks; }
			set { this.blocks = value; }
		}

		/// <summary>描く範囲（断面座標系）を取得または設定します。<see langword="null"/> ならビュー全体です。</summary>
		public Rect3D? ClipRect { get; set; }

		/// <summary>描く要素を選ぶ条件を取得または設定します。</summary>
		public ElementIteratorFilter Filter { get; set; }

		/// <summary>要素の選択状態を描くかどうかを取得または設定します。</summary>
		public bool EnablesSelection { get; set; }

		/// <summary>描く要素を選ぶ操作を取得または設定します。設定されている場合、すべての操作を受け付けた要素だけを描きます。</summary>
		public ElementOperation[] Operations { get; set; }

		/// <summary>1 回の <see cref="Draw"/> で描く時間（ミリ秒）を取得または設定します。0 以下なら制限しません。</summary>
		public int InstallmentTime { get; set; }

		/// <summary>1 回の <see cref="Draw"/> で描く要素の数を取得または設定します。0 以下なら制限しません。</summary>
		public int InstallmentCount { get; set; }

		/// <summary>要素を描く順序を問わないかどうかを取得または設定します。</summary>
		public bool IsUnorderable { get; set; }

		/// <summary>描いている要素ブロックの描画コンテキストを取得します。</summary>
		protected ElementDrawContext Context
		{
			get { return this.context; }
		}

		/// <summary>描いている要素を指す反復子を取得します。</summary>
		protected ElementIterator Iterator
		{
			get { return this.iterator; }
		}

		#endregion

		#region 描画

		/// <summary>次の分割を描きます。</summary>
		/// <returns>描画の結果。</returns>
		public ElementsDrawerResult Draw()
		{
			if (this.Model == null || this.GetContext == null)
				return ElementsDrawerResult.Suspended;

			if (this.blocks == null)
				this.blocks = new[] { this.Model.ElementBlocks.Main };

			if (!this.isRunning)
			{
				this.isRunning = true;
				this.blockIndex = 0;
				this.OnBegin();
			}

			var watch = Stopwatch.StartNew();
			var count = 0;
			this.OnBeginInstallment();
			try
			{
				while (true)
				{
					if (this.iterator == null)
					{
						if (this.blockIndex >= this.blocks.Length)
						{
							this.OnEnd();
							if (!this.isRewound)
							{
								this.isRunning = false;
								return ElementsDrawerResult.Completed;
							}

							this.isRewound = false;
							this.OnBegin();
							continue;
						}

						if (!this.StartBlock(this.blocks[this.blockIndex]))
						{
							this.blockIndex++;
							continue;
						}
					}

					if (!this.iterator.SeekNext())
					{
						this.OnEndBlock();
						this.iterator = null;
						this.context = null;
						this.blockIndex++;
						continue;
					}

					if (!this.FilterElement())
						continue;

					this.DrawElement();
					count++;

					if (this.InstallmentCount > 0 && count >= this.InstallmentCount)
						return ElementsDrawerResult.ContinueDrawing;
					if (this.InstallmentTime > 0 && watch.ElapsedMilliseconds >= this.InstallmentTime)
						return ElementsDrawerResult.Interrupt;
				}
			}
			finally
			{
				this.OnEndInstallment();
			}
		}

		bool StartBlock(ElementBlock block)
		{
			var context = this.GetContext(block);
			if (context == null)
				return false;

			context.ReferentialBlock = block;
			context.ClipRect = this.ClipRect;
			this.context = context;

			var iterator = new ElementIterator(block);
			iterator.Section = this.Section;
			iterator.Filter = this.Filter;
			this.iterator = iterator;

			this.OnBeginBlock();
			return true;
		}

		void DrawElement()
		{
			this.iterator.Draw(this.context, this.EnablesSelection);

			switch (this.context.Method)
			{
				case ElementDrawMethod.Drawing:
				case ElementDrawMethod.HighlightedDrawing:
				case ElementDrawMethod.AssistantDrawing:
					// 画面へ直接描いた要素は、後で消すためにその範囲を記録する。
					this.context.AddDrawnBounds(this.iterator.Element, this.iterator.GetOperationModifier());
					break;
			}
		}

		/// <summary>すべての要素ブロックを最初から描き直します。<see cref="OnEnd"/> の中で呼び出すと、続けてもう一度描きます。</summary>
		protected void Rewind()
		{
			this.blockIndex = 0;
			this.iterator = null;
			this.context = null;
			this.isRewound = true;
		}

		/// <summary>要素を描くかどうかを決めます。既定では描く範囲と <see cref="Operations"/> で選びます。</summary>
		/// <returns>描く場合は <see langword="true"/>。</returns>
		protected virtual bool FilterElement()
		{
			var operations = this.Operations;
			if (operations != null)
			{
				foreach (var operation in operations)
					if (!this.iterator.Operate(operation))
						return false;
			}

			var clipRect = this.ClipRect;
			if (clipRect.HasValue)
			{
				if (this.boundsOperation == null)
					this.boundsOperation = new GetBoundsElementOperation(this.Model, this.View, ElementBoundsType.DrawBounds);
				if (this.iterator.Operate(this.boundsOperation))
				{
					var bounds = this.boundsOperation.ResultDrawBounds;
					if (bounds.HasValue && !this.View.IntersectsWithViewport(bounds.Value, clipRect))
						return false;
				}
			}

			return true;
		}

		/// <summary>描き始める（最初の要素ブロックの前）ときに呼び出されます。</summary>
		protected virtual void OnBegin()
		{
		}

		/// <summary>すべての要素ブロックを描き終えたときに呼び出されます。</summary>
		protected virtual void OnEnd()
		{
		}

		/// <summary>要素ブロックを描き始めるときに呼び出されます。</summary>
		protected virtual void OnBeginBlock()
		{
		}

		/// <summary>要素ブロックを描き終えたときに呼び出されます。</summary>
		protected virtual void OnEndBlock()
		{
		}

		/// <summary>分割を描き始めるときに呼び出されます。</summary>
		protected virtual void OnBeginInstallment()
		{
		}

		/// <summary>分割を描き終えたときに呼び出されます。</summary>
		protected virtual void OnEndInstallment()
		{
		}

		#endregion
	}
}
