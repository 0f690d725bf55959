/*
 * Records an insert position as a section key plus a weakly held tree node and replays it onto an
 * element iterator. SeekPosition moves the iterator to the node recorded by SetPosition, falling
 * back to preparing an element in the stored section when the sections disagree.
 */
namespace CyteNo.TrendX.VisualModel.Base3D
{
	using System;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;
	using CyteNo.TrendX.Collections.Tree;

	/// (ja-JP)挿入コマンドのパラメータです。
	/// (en-US)This Insert3DCommand parameter.
	/// <language>C#</language>
	public sealed class Insert3DCommandParameter : CommandParameter
	{
		public Insert3DCommandParameter( CommandManager manager ) : base( manager )
		{
		}

		public Insert3DCommandParameter() : this( null )
		{
		}

		protected override void SaveCore( DocumentStorer storer , XmlElement element )
		{
			base.SaveCore( storer , element );
		}

		protected override void LoadCore( DocumentLoader loader , XmlElement element )
		{
			base.LoadCore( loader , element );
		}

		protected override void OutputDebugDocument( DebuggeeDocumentator documentator )
		{
			base.OutputDebugDocument( documentator );
			documentator.AddParagraph( "挿入位置セクション=[{0}]" , this.SectionKey );
		}

		public void SetPosition( ElementIterator iterator )
		{
			// Held through a WeakReference, so the recorded position does not keep the node alive.
			this.m_Iterator.Target = iterator.Node;

			this.RaiseChanged( null );
		}

		public void SeekPosition( ElementIterator iterator )
		{
			// Cloned first so the caller's original position can be restored on a section
			// mismatch.
			var prevIterator = iterator.Clone();
			var iteratorNode = (TreeItemNode<Element>)this.m_Iterator.Target;

			// A null Target leaves the iterator at its own position.
			if( iteratorNode != null )
			{
				iterator.Seek( iteratorNode );
			}

			var current = iterator.GetSectionKey( ElementRelationship.Root );

			// For example, with stored key 3 and the iterator's root section 5, the iterator goes
			// back and an element is prepared in section 3.
			if( current != this.SectionKey )
			{
				iterator.Seek( prevIterator );

				var support = this.Manager.GetSupport<CommandSupport>();
				var parameter = support.GetParameter<InsertCommandParameter>();
				var section = iterator.Model.SectionMap[ this.SectionKey ];

				parameter.PrepareSectionElement( iterator , section );
			}
		}

		public uint SectionKey
		{
			get
			{
				return this.m_SectionKey;
			}
			
			set
			{
				const string p = "SectionKey";

				// Equal values return early so no change event fires.
				if( this.m_SectionKey == value )
				{
					return;
				}

				this.m_SectionKey = value;

				this.RaiseChanged( p );
			}
		}

		public Section Section
		{
			get
			{
				var module = this.Manager.Model;
				var section = module.SectionMap[ this.SectionKey ];

				return section;
			}
		}

		private uint m_SectionKey;

		private readonly WeakReference m_Iterator = new WeakReference( null );
	}
}
