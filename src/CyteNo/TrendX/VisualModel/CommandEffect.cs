using System;
using System.Collections;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// コマンドがモデルへ加える変更（要素の作成と挿入）を表します。効果はコマンドの <see cref="VisualModel.Command.Effect"/> として作られます。
	/// </summary>
	public abstract class CommandEffect
	{
		Command command;

		internal void Attach(Command command)
		{
			this.command = command;
		}

		/// <summary>効果を持つコマンドを取得します。</summary>
		public Command Command
		{
			get { return this.command; }
		}

		/// <summary>コマンドマネージャを取得します。</summary>
		public CommandManager Manager
		{
			get { return this.command.Manager; }
		}

		/// <summary>変更するモデルを取得します。</summary>
		public Model Model
		{
			get { return this.command.Model; }
		}

		/// <summary>コマンドの状態を取得します。</summary>
		public CommandState State
		{
			get { return this.command.State; }
		}

		/// <summary>コマンド補助機能を取得します。</summary>
		/// <typeparam name="T">補助機能の型。</typeparam>
		public T GetSupport<T>() where T : CommandSupportBase
		{
			return this.Manager.GetSupport<T>();
		}

		/// <summary>派生クラスで、形状から要素を作成します。</summary>
		/// <param name="geometry">要素の形状。</param>
		/// <returns>作成した要素。形状から要素を作れない場合は <see langword="null"/>。</returns>
		protected abstract Element CreateElement(object geometry);

		/// <summary>形状から要素を作成し、主ブロックの最後に挿入します。</summary>
		/// <param name="geometry">要素の形状。</param>
		public virtual void InsertElement(object geometry)
		{
			this.InsertElement(geometry, new ElementIterator(this.Model.ElementBlocks.Main), ElementRelationship.Children);
		}

		/// <summary>形状の並びから要素を作成し、主ブロックの最後に順に挿入します。</summary>
		/// <param name="geometries">要素の形状の並び。</param>
		public virtual void InsertElements(IEnumerable geometries)
		{
			this.InsertElements(geometries, new ElementIterator(this.Model.ElementBlocks.Main), ElementRelationship.Children);
		}

		/// <summary>形状から要素を作成し、反復子の位置に挿入します。</summary>
		/// <param name="geometry">要素の形状。</param>
		/// <param name="iterator">挿入する位置。挿入の後は挿入した要素を指します。</param>
		/// <param name="relationship">位置に対する挿入先の関係。</param>
		protected void InsertElement(object geometry, ElementIterator iterator, ElementRelationship relationship)
		{
			var element = this.CreateElement(geometry);
			if (element == null)
				throw new InvalidOperationException();

			iterator.Insert(element, relationship);
		}

		/// <summary>形状の並びから要素を作成し、反復子の位置に順に挿入します。</summary>
		/// <param name="geometries">要素の形状の並び。</param>
		/// <param name="iterator">挿入する位置。</param>
		/// <param name="relationship">位置に対する最初の要素の挿入先の関係。2 つ目からは前の要素の次に挿入します。</param>
		protected void InsertElements(IEnumerable geometries, ElementIterator iterator, ElementRelationship relationship)
		{
			foreach (var geometry in geometries)
			{
				this.InsertElement(geometry, iterator, relationship);
				relationship = ElementRelationship.Next;
			}
		}
	}
}
