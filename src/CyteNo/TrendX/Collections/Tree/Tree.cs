#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace CyteNo.TrendX.Collections.Tree
{
    /// <summary>
    /// An n-ary tree implementation.
    /// See http://en.wikipedia.org/wiki/N-ary_tree
    /// </summary>
    /// <remarks>Doesn't remove hierarchical structure gap when remove tree items, re-cycles automatically.</remarks>
    public class Tree<T> : IDisposable where T : class, ITreeItem
    {
        #region Internal fields.

        /// <summary>
        /// Stays null when undo is off; every recording helper checks for null and then does
        /// nothing.
        /// </summary>
        readonly TreeUndoEngine<T>? undoEngine;
        /// <summary>
        /// The dummy root closes the node list into a ring. Root.Next is the first item and
        /// Root.Previous the last, and an empty tree has Root.Next == Root.
        /// </summary>
        TreeItemNode<T>? root = null;
        bool isOperating = false;
        bool disposed = false;           // IDisposable.
        /// <summary>
        /// Watchers are held weakly, so registering does not keep a watcher alive. Slots set to
        /// null are reused by AddWatcher.
        /// </summary>
        List<WeakReference>? watchers;
        /// <summary>
        /// Lowest index from which AddWatcher searches for a null slot to reuse.
        /// </summary>
        int freeWatcherIndex;
        /// <summary>
        /// Counts watcher add and remove calls; dead references are swept only after more than 20
        /// calls.
        /// </summary>
        int cleanupCount = 0;
        /// <summary>
        /// Counts only available items. Nodes flagged removed but kept for undo are not counted.
        /// </summary>
        int itemsCount = 0;
        object? tag;

        #endregion

        #region Construction / Destruction.

        /// <summary>
        /// Constructs the tree supporting undo or not.
        /// </summary>
        /// <param name="supportsUndo">When it sets true, the tree supports undo.</param>
        public Tree(bool supportsUndo)
        {
            // Without this engine, UndoManager is null and IsRecording is always false. Removals
            // then unlink nodes for good.
            if (supportsUndo) undoEngine = new TreeUndoEngine<T>(this);
        }

        /// <summary>
        /// Constructs the tree with undo supported.
        /// </summary>
        public Tree()
            : this(true)
        {
        }

        #endregion

        #region Tree encapsulation.

        /// <summary>
        /// <para>Returns vertical dummy root for roots in this tree.</para>
        /// <para>Creates it when it doesn't exist yet.</para>
        /// </summary>
        public TreeItemNode<T> Root
        {
            get
            {
                // Created lazily, so the ring exists before the first insert or iteration.
                if (root == null)
                {
                    root = TreeItemNode<T>.CreateRoot();
                }
                return root;
            }
        }

        /// <summary>
        /// Gets count of the available items in the tree.
        /// </summary>
        public int ItemsCount
        {
            get { return itemsCount; }
            internal set { itemsCount = value; }
        }

        /// <summary>
        /// However this tree has item(s), not considering removed item(s), returns true.
        /// When no item exists, returns false.
        /// </summary>
        public bool HasItems
        {
            // Uses the item count, not the list, so nodes still linked but flagged removed make
            // this false.
            get { return ItemsCount != 0x00; }
        }

        /// <summary>
        /// <para>If a editing operation on the tree item is mutable in progress, it returns True.</para>
        /// <para>When returning True, you can't delete/move tree items.</para>
        /// </summary>
        internal bool IsOperating
        {
            get { return isOperating; }
            set { isOperating = value; }
        }

        /// <summary>
        /// <para>Gets or sets tag data to relate this tree with another tree.</para>
        /// <para>Hardly works in the tree.</para>
        /// </summary>
        public object? Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        #endregion

        #region Operation supports.

        /// <summary>
        /// Handles all availabe tree items to set removed.
        /// </summary>
        /// <param name="undo">State passed to each node.</param>
        internal void SetAllRemoved(TreeItemStates undo)
        {
            for (TreeItemIterator<T> iterator = new TreeItemIterator<T>(this); iterator.SeekNext(); )
            {
                // Every node the iterator yields gets the same state, with false for removed.
                iterator.Node!.SetStates(undo, false);
            }
        }

        /// <summary>
        /// Handles all availabe tree items to set available.
        /// </summary>
        /// <param name="undo">State passed to each node.</param>
        internal void SetAllAvailable(TreeItemStates undo)
        {
            for (TreeItemIterator<T> iterator = new TreeItemIterator<T>(this);
              iterator.SeekNext(); ) iterator.Node!.SetStates(undo, true);
        }

        /// <summary>
        /// Clears the undo marks of all items, so that only the nodes of the edit being undone
        /// carry them afterwards.
        /// </summary>
        internal void PrepareUndo()
        {
            SetAllRemoved(TreeItemStates.Undoing);
        }

        /// <summary>
        /// <para>Disposes resources of the items in the tree.</para>
        /// </summary>
        /// <param name="completely">
        /// <para>When this param sets true, the resources are disposed completely.</para>
        /// </param>
        public void DisposeResource(bool completely)
        {
            TreeItemIterator<T> iterator = new TreeItemIterator<T>(this);
            iterator.DisposeResource(completely);
        }

        /// <summary>
        /// Helps to check the tree whether no tree hazard exists.
        /// </summary>
        [Conditional("DEBUG")]
        void VerifyTree()
        {
            // Only counts available nodes. The total is not compared with ItemsCount here.
            int count = 0x00;
            TreeItemIterator<T> iterator;
            for (iterator = new TreeItemIterator<T>(this); iterator.SeekNext(); )
            {
                if (iterator.IsRemoved) continue;
                ++count;
            }
        }

        /// <summary>
        /// Disposes resources in this tree.
        /// </summary>
        /// <param name="disposing">
        /// <para>When the method is called in Dispose method, this sets true.</para>
        /// </param>
        void Dispose(bool disposing)
        {
            // Always disposes item resources completely, whatever disposing says.
            this.DisposeResource(true);
        }

        /// <summary>
        /// <para>Performs application-defined tasks associated with freeing, 
        /// releasing, or resetting unmanaged resources.</para>
        /// </summary>
        public void Dispose()
        {
            // The flag is set before disposing, so a second call does nothing even if the first
            // one throws.
            if (disposed) return; disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns node list of child nodes.
        /// </summary>
        IEnumerable<TreeItemNode<T>> ChildNodes
        {
            get { return GetNodes(TreeItemsRange.Children); }
        }

        /// <summary>
        /// Returns node list of descendant nodes.
        /// </summary>
        IEnumerable<TreeItemNode<T>> DescendantNodes
        {
            get { return GetNodes(TreeItemsRange.Descendants); }
        }

        /// <summary>
        /// Returns node list of 0-depth node and child nodes.
        /// </summary>
        IEnumerable<TreeItemNode<T>> CurrentAndChildNodes
        {
            get { return GetNodes(TreeItemsRange.CurrentAndChildren); }
        }

        /// <summary>
        /// Returns node list of 0-depth node and descendant nodes.
        /// </summary>
        IEnumerable<TreeItemNode<T>> CurrentAndDescendantNodes
        {
            get { return GetNodes(TreeItemsRange.CurrentAndDescendants); }
        }

        /// <summary>
        /// Returns item list of child nodes' item.
        /// </summary>
        IEnumerable<T> ChildItems
        {
            get { return GetItems(TreeItemsRange.Children); }
        }

        /// <summary>
        /// Returns item list of descendant nodes' item.
        /// </summary>
        IEnumerable<T> DescendantItems
        {
            get { return GetItems(TreeItemsRange.Descendants); }
        }

        /// <summary>
        /// Returns item list of 0-depth node's item and child nodes' item.
        /// </summary>
        IEnumerable<T> CurrentAndChildItems
        {
            get { return GetItems(TreeItemsRange.CurrentAndChildren); }
        }

        /// <summary>
        /// Returns item list of 0-depth node's item and descendant nodes' item.
        /// </summary>
        IEnumerable<T> CurrentAndDescendantItems
        {
            get { return GetItems(TreeItemsRange.CurrentAndDescendants); }
        }

        /// <summary>
        /// Returns the iterator node list of the range.
        /// </summary>
        IEnumerable<TreeItemNode<T>> GetNodes(TreeItemsRange range)
        {
            return new TreeItemEnumerable<T>(this, range);
        }

        /// <summary>
        /// Returns the iterator item list of the range.
        /// </summary>
        IEnumerable<T> GetItems(TreeItemsRange range)
        {
            // Lazy, so items are read when enumerated, not when this is called.
            return GetNodes(range).Select(node => node.Item);
        }

        /// <summary>
        /// Returns the outer node in the tree.
        /// </summary>
        bool GetOuterNodes(out TreeItemNode<T> first, out TreeItemNode<T> last)
        {
            first = Root.Next;
            last = Root.Previous;
            // False only when the ring holds just the root, so first and last are the root itself.
            return first != Root;
        }

        /// <summary>
        /// <para>Returns previous node at same depth, or null
        /// if a shallower node comes before it.</para>
        /// </summary>
        static TreeItemNode<T>? FindPreviousSibling(TreeItemNode<T> node)
        {
            // The walk ends only when it meets a node of equal or smaller depth. The ring passes
            // through the root, which callers rely on to stop it.
            int actualDepth = node.Depth;
            while (true)
            {
                node = node.Previous;
                if (node.Depth < actualDepth) { return null; }
                if (node.Depth == actualDepth) { return node; }
            }
        }

        /// <summary>
        /// <para>Returns next node at same depth, or null
        /// if a shallower node comes after it.</para>
        /// </summary>
        static TreeItemNode<T>? FindNextSibling(TreeItemNode<T> node)
        {
            int actualDepth = node.Depth;
            while (true)
            {
                node = node.Next;
                if (node.Depth < actualDepth) { return null; }
                if (node.Depth == actualDepth) { return node; }
            }
        }

        /// <summary>
        /// <para>Returns the parent node, which is the nearest
        /// previous node of smaller depth.</para>
        /// </summary>
        static TreeItemNode<T> FindParent(TreeItemNode<T> node)
        {
            // Shortcut: a previous sibling shares the parent. This assumes that sibling's Parent
            // is already set, which holds when RelinkSiblings visits nodes in list order.
            TreeItemNode<T> previousSibling = node.PreviousSibling;
            if (previousSibling != null) return previousSibling.Parent;
            int actualDepth = node.Depth;
            while (true)
            {
                node = node.Previous;
                // The nearest earlier shallower node is the parent, or the root for top-level
                // nodes.
                if (node.Depth < actualDepth) return node;
                if (node.Depth == actualDepth) return node.Parent;
            }
        }

        /// <summary>
        /// Links or unlinks the range in the sibling chain. See remarks.
        /// </summary>
        /// <remarks>
        /// <para>When linking, fills Sibling and Parent properties in each nodes
        /// in the range and joins the outer siblings to the range.</para>
        /// <para>When unlinking, joins the outer siblings to each other.</para>
        /// </remarks>
        static void RelinkSiblings(bool linking,
          TreeItemNode<T> firstNode, TreeItemNode<T> lastNode)
        {
            // Finds the last node in the range at the first node's depth. For depths 2,3,2,3 that
            // is the third node, and its NextSibling is the outer sibling after the range.
            TreeItemNode<T> lastInDepth = firstNode;
            for (TreeItemNode<T> node = firstNode.Next; node != lastNode.Next; node = node.Next)
            {
                if (node.Depth == firstNode.Depth) lastInDepth = node;
            }
            if (linking)
            {
                // Goes in list order so FindParent can reuse the parent of an earlier sibling
                // already linked in this pass.
                for (TreeItemNode<T> node = firstNode; node != lastNode.Next; node = node.Next)
                {
                    node.PreviousSibling = FindPreviousSibling(node);
                    node.NextSibling = FindNextSibling(node);
                    node.Parent = FindParent(node);
                }
                if (firstNode.PreviousSibling != null)
                { firstNode.PreviousSibling.NextSibling = firstNode; }
                if (lastInDepth.NextSibling != null)
                { lastInDepth.NextSibling.PreviousSibling = lastInDepth; }
            }
            else
            {
                // Unlinking only joins the outer siblings. The range's own sibling fields are left
                // as they are until linked again.
                if (firstNode.PreviousSibling != null)
                { firstNode.PreviousSibling.NextSibling = lastInDepth.NextSibling; }
                if (lastInDepth.NextSibling != null)
                { lastInDepth.NextSibling.PreviousSibling = firstNode.PreviousSibling; }
            }
        }

        /// <summary>
        /// <para>Creates new nodes after the previous node at the depth
        /// and returns the first of them.</para>
        /// </summary>
        static TreeItemNode<T>? InsertNodes(TreeItemNode<T> previous, int depth, int count)
        {
            // Kept before any relinking so the new nodes are spliced between previous and its old
            // successor.
            TreeItemNode<T> end = previous.Next;
            switch (count)
            {
                case 0:
                    return null;
                case 1:
                    TreeItemNode<T> single = new TreeItemNode<T>();
                    previous.Next = single;
                    end.Previous = single;
                    single.Next = end;
                    single.Previous = previous;
                    single.Depth = depth;
                    RelinkSiblings(true, single, single);
                    return single;
            }
            // The general path needs count >= 2, because next starts at nodes[1].
            TreeItemNode<T>[] nodes = new TreeItemNode<T>[count];
            // Creates each node.
            for (int i = 0; i < count; nodes[i++] = new TreeItemNode<T>());
            TreeItemNode<T> curr = previous, next = nodes[1];
            // Sets elements modifying link.
            for (int i = 0; i < count; i++)
            {
                TreeItemNode<T> node = nodes[i];
                curr.Next = node;
                next.Previous = node;
                node.Next = next;
                node.Previous = curr;
                node.Depth = depth;
                curr = node;
                // For count 3: node0 gets next = nodes[1], node1 gets nodes[2], node2 gets end.
                // Each step wires next.Previous ahead of the node that will overwrite it.
                next = (i + 2 < count) ? nodes[i + 2] : end;
            }
            // Relinks siblings.
            RelinkSiblings(true, previous.Next, end.Previous);
            return nodes[0];
        }

        /// <summary>
        /// Performs final remove element method.
        /// </summary>
        static void FinalRemove(TreeItemNode<T> first, TreeItemNode<T> last)
        {
            // Relinks.
            RelinkSiblings(false, first, last);
            for (TreeItemNode<T> node = first; node != last.Next; node = node.Next)
            {
                node.IsRemoved = true; node.Item = default!;
            }
            // The removed nodes keep their own Next/Previous, but the ring no longer reaches them.
            first.Previous.Next = last.Next; last.Next.Previous = first.Previous;
        }

        /// <summary>
        /// Records the operation on the node.
        /// </summary>
        internal void RecordOperation(TreeUndoEvent operation, TreeItemNode<T> node)
        {
            if (UndoEngine == null) { return; }
            UndoEngine.RecordEdit(operation, node);
        }

        void RecordNode(TreeItemNode<T> node)
        {
            if (UndoEngine == null) return;
            UndoEngine.BackupIfChanged(node);
        }
        
        /// <summary>
        /// <para>Adds an element and increments tree items count.</para>
        /// </summary>
        internal TreeItemNode<T> AddNode(TreeItemNode<T> previous, int depth, T item)
        {
            // Watchers are flagged before the change, even if the insert below throws.
            NotifyWatchers();
            item.DisposeResource(false);
            // count is 1, so InsertNodes never returns null here.
            TreeItemNode<T> newNode = Tree<T>.InsertNodes(previous, depth, 0x01)!;
            ++ItemsCount; newNode.Item = item;
            this.RecordOperation(TreeUndoEvent.Inserted, newNode);
            return newNode;
        }

        /// <summary>
        /// Adds elements and returns the top of new added one.
        /// </summary>
        internal TreeItemNode<T>? AddNodes(TreeItemNode<T> node, int depth, IEnumerable<T> items)
        {
            NotifyWatchers();
            // Adds items.
            var array = items.ToArray();
            foreach (T element in array) element.DisposeResource(false);
            // Null when items is empty. Both loops then run zero times and null is returned.
            TreeItemNode<T>? added = Tree<T>.InsertNodes(node, depth, array.Length);
            ItemsCount += array.Length;
            // Stores added one to tree.
            TreeItemNode<T>? ptr = added;
            for (int i = 0x0; i < array.Length; i++)
            {
                ptr!.Item = array[i];
                ptr = ptr.Next;
            }
            // Items are all stored before any operation is recorded, so each record sees its item
            // in place.
            ptr = added;
            for (int i = 0x0; i < array.Length; i++)
            {
                this.RecordOperation(TreeUndoEvent.Inserted, ptr!);
                ptr = ptr!.Next;
            }
            return added;
        }

        /// <summary>
        /// Performs remove element method.
        /// </summary>
        /// <param name="completely">Disposes item resources completely; forced when not recording.</param>
        /// <returns>Returns the node before the range.</returns>
        internal TreeItemNode<T> RemoveNodes(TreeItemNode<T> range1,
          TreeItemNode<T> range2, bool completely)
        {
            NotifyWatchers();
            // Captured before any unlinking. It is what the caller gets back as the new position.
            var previous = range1.Previous;
            // Nothing can be restored without recording, so item resources are released for good.
            if (!IsRecording) completely = true;
            for (TreeItemNode<T> ptr = range1; ptr != range2.Next; ptr = ptr.Next)
            {
                if (ptr.Item != null)
                {
                    T element = ptr.Item; element.DisposeResource(completely);
                }
            }
            if (!IsRecording)
            {
                // Without recording, nodes are physically unlinked. Already-removed nodes are
                // still unlinked but not counted again.
                for (TreeItemNode<T> ptr = range1; ptr != range2.Next; ptr = ptr.Next)
                {
                    RecordNode(ptr);
                    if (ptr.IsRemoved) continue;
                    --ItemsCount;
                }
                Tree<T>.FinalRemove(range1, range2);
            }
            else
            {
                // While recording, nodes stay in the list and each removal is logged. Skipping
                // already-removed nodes keeps ItemsCount from dropping twice.
                for (TreeItemNode<T> ptr = range1; ptr != range2.Next; ptr = ptr.Next)
                {
                    if (ptr.IsRemoved) continue;
                    this.RecordOperation(TreeUndoEvent.Removed, ptr); --ItemsCount;
                }
            }
            return previous;
        }

        /// <summary>
        /// Performs move element method.
        /// </summary>
        /// <returns>Returns the node before the original position of the range,
        /// or the last node of the range when it stays in place.</returns>
        internal TreeItemNode<T> MoveNodes(TreeItemNode<T> range1,
          TreeItemNode<T> range2, TreeItemNode<T> ins, int depth, Tree<T> destination)
        {
            NotifyWatchers();
            // Both trees are flagged, since the source loses nodes and the destination gains them.
            destination.NotifyWatchers();
            TreeItemNode<T> nodeIns = ins.Next;
            for (TreeItemNode<T> ptr = range1; ptr != range2.Next; ptr = ptr.Next)
            {
                if (ptr.Item != null) ptr.Item.DisposeResource(false);
            }
            // Recalculates the depths.
            int baseDepth = range1.Depth;
            for (TreeItemNode<T> ptr = range1; ; ptr = ptr.Next)
            {
                // Shifts the whole branch by the same amount. Depths 3,4,4 moved to depth 1 become
                // 1,2,2.
                ptr.Depth = depth + ptr.Depth - baseDepth;
                if (ptr == range2) break;
            }
            // True when the range already sits right after ins, so splicing would not change the
            // order.
            bool staysInPlace = range1 == nodeIns || range1.Previous == ins;
            TreeItemNode<T> result = staysInPlace ? range2 : range1.Previous;
            // When ins or its successor is an end of the range, the range is not spliced. Only
            // sibling links are rebuilt for the new depths, and item counts stay unchanged.
            if (ins == range2 || nodeIns == range1)
            {
                Tree<T>.RelinkSiblings(false, range1, range2);
                Tree<T>.RelinkSiblings(true, range1, range2);
                return result;
            }
            int count = 0x00;
            for (TreeItemNode<T> ptr = range1; ptr != range2.Next; ptr = ptr.Next)
            {
                // Removed nodes travel with the range but do not count toward either tree.
                if (ptr.IsRemoved == true) continue;
                ++count;
            }
            ItemsCount -= count; destination.ItemsCount += count;
            // Sibling links must be cut while the range is still in its old place, because
            // unlinking reads the outer siblings.
            Tree<T>.RelinkSiblings(false, range1, range2);
            // Closes the gap at the old position before the range is spliced after ins.
            range1.Previous.Next = range2.Next; range2.Next.Previous = range1.Previous;
            range1.Previous = ins; range2.Next = nodeIns;
            ins.Next = range1; nodeIns.Previous = range2;
            // Relinks siblings.
            Tree<T>.RelinkSiblings(true, range1, range2);
            // Only the destination records the move as additions. The source records nothing here.
            if (destination.IsRecording)
            {
                for (TreeItemNode<T> ptr = range1; ; ptr = ptr.Next)
                {
                    if (!ptr.IsRemoved) destination.RecordOperation(TreeUndoEvent.Inserted, ptr);
                    if (ptr == range2) break;
                }
            }
            return result;
        }

        /// <summary>
        /// Performs copy element method.
        /// </summary>
        /// <returns>Returns head of the insertion.</returns>
        internal TreeItemNode<T> CopyNodes(TreeItemNode<T> range1,
          TreeItemNode<T> range2, TreeItemNode<T> ins, int depth, Tree<T> destination)
        {
            destination.NotifyWatchers();
            TreeItemNode<T> nodeIns = ins.Next;
            // Counts the available items in the range.
            int count = 0x00;
            // Removed nodes are not copied, so the copy is compact. Ranges 2,x,3 with x removed
            // give two nodes.
            for (TreeItemNode<T> ptr = range1; ptr != range2.Next; ptr = ptr.Next)
            {
                if (ptr.IsRemoved == true) continue;
                ++count;
            }
            if (count == 0x00) return ins;
            // Creates copy elements.
            var array = new TreeItemNode<T>[count];
            for (int i = 0x00; i < count; array[i++] = new TreeItemNode<T>());
            for (int i = 0x00; i < count; i++)
            {
                // Ends are left null until the chain is spliced between ins and nodeIns below.
                array[i].Previous = i - 0x01 >= 0 ? array[i - 0x01] : null!;
                array[i].Next = i + 0x01 < array.Length ? array[i + 0x01] : null!;
            }
            destination.ItemsCount += count;
            int baseDepth = range1.Depth;
            // tail follows the last node actually filled, which is where nodeIns is attached.
            TreeItemNode<T> head = array[0], tail = head, copy = head;
            for (TreeItemNode<T> ptr = range1; ptr != range2.Next; ptr = ptr.Next)
            {
                if (ptr.IsRemoved == true) continue;
                tail = copy;
                copy.Depth = depth + ptr.Depth - baseDepth;
                // States are copied along with depth, ahead of linking, so sibling linking sees
                // final depths.
                copy.States = ptr.States;
                copy = copy.Next;
            }
            // Inserts copied elements.
            head.Previous = ins; tail.Next = nodeIns;
            ins.Next = head; nodeIns.Previous = tail;
            // Relinks siblings.
            Tree<T>.RelinkSiblings(true, head, tail);
            // Items are cloned only after the copy is linked into the destination.
            copy = head;
            for (TreeItemNode<T> ptr = range1; ; ptr = ptr.Next)
            {
                if (ptr.IsRemoved == false)
                {
                    // Each available item is cloned, so source and copy never share item
                    // instances.
                    copy.Item = (T)ptr.Item.Clone();
                    copy = copy.Next;
                }
                if (ptr == range2) break;
            }
            if (destination.IsRecording)
            {
                for (TreeItemNode<T> ptr = head; ; ptr = ptr.Next)
                {
                    if (!ptr.IsRemoved) destination.RecordOperation(TreeUndoEvent.Inserted, ptr);
                    if (ptr == tail) break;
                }
            }
            return head;
        }

        #endregion

        #region Tree interface.

        /// <summary>
        /// Adds element in the tree.
        /// </summary>
        public void Add(T item)
        {
            TreeItemIterator<T> iterator = new TreeItemIterator<T>(this);
            iterator.Insert(item, TreeItemRelationship.LastChild);
        }

        /// <summary>
        /// <para>Removes all of this tree's contents.</para>
        /// </summary>
        public void RemoveAll()
        {
            if(this.GetOuterNodes(out var first, out var last) == false) return;
            this.RemoveNodes(first, last, false);
        }

        /// <summary>
        /// <para>Moves all of this tree's contents to destination.</para>
        /// </summary>
        public void MoveAll(TreeItemIterator<T> destination, TreeItemRelationship relationship)
        {
            // While recording, a move is done as a copy and then a remove, so both halves go
            // through the undo records.
            if (IsRecording)
            {
                CopyAll(destination, relationship);
                RemoveAll();
                return;
            }
            if (this.GetOuterNodes(out var first, out var last) == false) return;
            // Resolves the destination position: the node to insert after and the depth for the
            // top of the moved branch.
            destination.GetInsertPosition(relationship, out TreeItemNode<T> endRelBegin, out int endRelDep);
            this.MoveNodes(first, last, endRelBegin, endRelDep, destination.Tree);
        }

        /// <summary>
        /// <para>Performs copy all nodes in this tree into destination.</para>
        /// </summary>
        public void CopyAll(TreeItemIterator<T> destination, TreeItemRelationship relationship)
        {
            if (this.GetOuterNodes(out var first, out var last) == false) return;
            destination.GetInsertPosition(relationship, out TreeItemNode<T> endRelBegin, out int endRelDep);
            this.CopyNodes(first, last, endRelBegin, endRelDep, destination.Tree);
        }

        /// <summary>
        /// <para>Performs move all nodes in this tree into destination.</para>
        /// </summary>
        public void MoveAll(Tree<T> destination, TreeItemRelationship relationship)
        {
            TreeItemIterator<T> iterator = new TreeItemIterator<T>(destination);
            MoveAll(iterator, relationship);
        }

        /// <summary>
        /// <para>Performs copy all nodes in this tree into destination.</para>
        /// </summary>
        public void CopyAll(Tree<T> destination, TreeItemRelationship relationship)
        {
            TreeItemIterator<T> iterator = new TreeItemIterator<T>(destination);
            CopyAll(iterator, relationship);
        }


        // For debug purpose.
        #region Debug purpose.

        /// <summary>
        /// Trace elements for node collection.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        internal void TraceNodes(string label, TreeItemNode<T> markedNode)
        {
            StringBuilder output = new StringBuilder();
            for (TreeItemIterator<T> iterator = new TreeItemIterator<T>(this);
              iterator.SeekNext(); )
            {
                output.Length = 0;
                output.Append((iterator.Node == markedNode) ? '★' : '☆');
                for (int i = 0x01; i < iterator.Depth; output.Append('○'), i++) ;
                if (iterator.Item == null) continue;
                output.Append(iterator.Item.GetType().Name);
            }
        }

        /// <summary>
        /// <para>Trace elements for node collection.</para>
        /// <para>It is traced in the environment that can trace with DEBUG programming symbol.</para>
        /// </summary>
        [Conditional("DEBUG")]
        public void TraceElements(string label, TreeItemIterator<T> referentialIterator)
        {
        }

        /// <summary>
        /// <para>Trace elements for node collection.</para>
        /// <para>It is traced in the environment that can trace with DEBUG programming symbol.</para>
        /// </summary>
        [Conditional("DEBUG")]
        public void TraceElements(string label)
        {
        }

        /// <summary>
        /// <para>Trace elements for node collection.</para>
        /// <para>It is traced in the environment that can trace with DEBUG programming symbol.</para>
        /// </summary>
        [Conditional("DEBUG")]
        internal void TraceNode(TreeItemNode<T> node)
        {
        }

        /// <summary>
        /// <para>Trace elements for node collection.</para>
        /// <para>It is traced in the environment that can trace with DEBUG programming symbol.</para>
        /// </summary>
        [Conditional("DEBUG")]
        public void TraceElements(TreeItemIterator<T> referentialIterator)
        {
        }

        /// <summary>
        /// <para>Trace elements for node collection.</para>
        /// <para>It is traced in the environment that can trace with DEBUG programming symbol.</para>
        /// </summary>
        [Conditional("DEBUG")]
        public void TraceElements()
        {
        }

        #endregion

        #endregion

        #region UndoManager integration.

        /// <summary>
        /// Returns the engine of undo.
        /// </summary>
        public TreeUndoEngine<T>? UndoEngine
        { get { return undoEngine; } }

        /// <summary>
        /// Returns the manager of undo.
        /// </summary>
        public global::CyteNo.TrendX.Data.UndoManager.UndoManager? UndoManager
        { get { if (UndoEngine == null) return null; return UndoEngine.Manager; } }

        /// <summary>
        /// <para>Returns true in editing_state that can cache operation.</para>
        /// </summary>
        public bool IsRecording
        {
            get { if (UndoManager == null) return false; return UndoManager.IsRecording; }
        }

        /// <summary>
        /// <para>Allows to record operations.</para>
        /// </summary>
        public void BeginEdit(bool records, string label)
        {
            if (UndoManager == null)
            {
                return;
            }
            UndoManager.BeginEdit(records, label);
        }

        /// <summary>
        /// <para>Allows to record operations.</para>
        /// </summary>
        public void BeginEdit(string label)
        {
            if (UndoManager == null) return;
            UndoManager.BeginEdit(label);
        }

        /// <summary>
        /// <para>Allows to record operation.</para>
        /// </summary>
        public void BeginUnrecordingEdit()
        {
            if (UndoManager == null) return;
            UndoManager.BeginUnrecordingEdit();
        }

        /// <summary>
        /// <para>Closes record and undo/redo mode.</para>
        /// </summary>
        public void EndEdit()
        {
            if (UndoManager == null) return;
            UndoManager.EndEdit();
        }

        /// <summary>
        /// <para>Discards the operations in editing.</para>
        /// </summary>
        public void DiscardEdit()
        {
            if (UndoManager == null) return;
            UndoManager.DiscardEdit();
        }

        #endregion

        #region Watching function.

        /// <summary>
        /// Cleanup dead references when this method has been called more than 20 times.
        /// </summary>
        void CleanupWatchers()
        {
            // Sweeps only on the 21st call and then resets, so frequent add and remove calls stay
            // cheap.
            if (++cleanupCount <= 20) return;
            cleanupCount = 0;
            for (int i = 0x00; i < watchers!.Count; i++)
            {
                WeakReference reference = watchers[i];
                if (reference == null) continue;
                if (reference.IsAlive) continue;
                // Dead slots are nulled for reuse, and freeWatcherIndex moves down to the lowest
                // one.
                watchers[i] = null!;
                if (i < freeWatcherIndex) freeWatcherIndex = i;
            }
            int removeIndex = int.MaxValue;
            // Finds the last live slot at or after freeWatcherIndex. If none is found, removeIndex
            // stays int.MaxValue and nothing is trimmed.
            for (int i = watchers.Count - 1; i >= freeWatcherIndex; i--)
            {
                if (watchers[i] == null) continue;
                removeIndex = i + 1;
                break;
            }
            if (removeIndex >= watchers.Count) return;
            // Only trailing null slots are dropped, so indexes of live watchers never shift.
            watchers.RemoveRange(removeIndex, watchers.Count - removeIndex);
            watchers.TrimExcess();
        }

        /// <summary>
        /// Adds watcher for being notified.
        /// </summary>
        public void AddWatcher(TreeWatcher watcher)
        {
            if (watchers == null) watchers = new List<WeakReference>();
            this.CleanupWatchers();
            var reference = new WeakReference(watcher);
            // Reuses the first null slot from freeWatcherIndex on. Otherwise the watcher is
            // appended and the index points past the end.
            for (int i = freeWatcherIndex; i < watchers.Count; i++)
            {
                if (watchers[i] == null)
                {
                    watchers[i] = reference; freeWatcherIndex = i + 0x01;
                    reference = null!; break;
                }
            }
            if (reference != null)
            {
                watchers.Add(reference); freeWatcherIndex = watchers.Count;
            }
        }

        /// <summary>
        /// Removes watcher for not being notified.
        /// </summary>
        public void RemoveWatcher(TreeWatcher watcher)
        {
            if (watchers == null) return;
            for (int i = 0x0; i < watchers.Count; i++)
            {
                var reference = watchers[i];
                if (reference == null) continue;
                // Compares references, so only the same watcher instance is removed, and only its
                // first slot.
                if (reference.Target != watcher) continue;
                watchers[i] = null!; break;
            }
            this.CleanupWatchers();
        }

        /// <summary>
        /// Tell watchers that there are newer change in the tree.
        /// </summary>
        internal void NotifyWatchers()
        {
            if (watchers == null) return;
            // Skips null slots, collected targets and watchers already flagged. Watchers are only
            // flagged, never called, and clearing IsChanged is left to them.
            foreach (TreeWatcher watcher in watchers.Where(refer => refer != null).Select(refer=>refer.Target)
              .Cast<TreeWatcher>().Where(watcher => watcher != null).Where(watcher => !watcher.IsChanged))
            {
                watcher.IsChanged = true;
            }
        }

        #endregion
    }
}
