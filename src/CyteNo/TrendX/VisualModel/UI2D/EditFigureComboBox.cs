/*
 * Figure combo box that resizes and moves the section's elements onto the chosen figure when the
 * user picks an entry. UpdateState keeps the shown entry in line with the command support's
 * selected figure, except while the box has keyboard focus. A user selection runs one undoable
 * edit: it selects the affected elements, cancels if any of them is uneditable, and measures their
 * bounds. It then moves each element relative to the target position, scaling it with a matrix
 * from CalculateMatrix applied through Scale. Selection changes that the control makes itself are
 * ignored through IsChangingInternally.
 */
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Collections.Tree;
using CyteNo.TrendX.VisualModel.Base2D;
using System.Windows.Controls;
namespace CyteNo.TrendX.VisualModel.UI2D {
    public sealed class EditFigureComboBox : CommandFigureComboBox {
        /// <summary>
        /// The base constructor registers its own Loaded handler as well; this one only sets the
        /// tooltip.
        /// </summary>
        public EditFigureComboBox() {
            this.Loaded+=
                new System.Windows.RoutedEventHandler(this_Loaded);
            this.SelectionChanged+=
                new System.Windows.Controls.SelectionChangedEventHandler(
                this_SelectionChanged);
        }
        /// <summary>
        /// Shows the command support's figure when it is singular and otherwise clears the box with
        /// index -1. Callers wrap it in IsChangingInternally so that the change does not start an
        /// edit.
        /// </summary>
        private void UpdateContentsCore() {
            CommandSupport support = this.CommandSupport;
            if (support.SelectedFigure.IsSingular) {
                this.SelectedValue = support.SelectedFigure.SingularValue;
            } else {
                this.SelectedIndex = -1;
            }
            return;
        }
        protected override void UpdateState() {
            base.UpdateState();
            // Leaves the box alone while the user is working in it, so a pending choice is not
            // overwritten by the current selection.
            if (this.IsKeyboardFocusWithin) {
                return;
            }
            this.UpdateContentsCore();
            return;
        }
        private void this_Loaded(object sender,
            System.Windows.RoutedEventArgs e) {
            // Builds the tooltip from literal title and description text and the 18.png resource
            // found through this type.
            SuperToolTip tooltip = new SuperToolTip();
            tooltip.Title = "拡大/縮小";
            tooltip.Image = ResourceAccessHelper.GetResourceImageSource(
                this.GetType(), "18.png");
            tooltip.Content = "共通の外形に合わせて拡大または縮小します。";
            this.FigureToolTip = tooltip;
            return;
        }
        /// <summary>
        /// Pushes a unit X segment at origin through each matrix; a null matrix leaves its segment
        /// as it is. The scale is the matrix1 length divided by the matrix2 length, and the shift
        /// is the gap between the two transformed origins. With both matrices null, both lengths
        /// are 1, the ratio is 1 and the shift is zero, so null is returned.
        /// </summary>
        private static Matrix2D? CalculateMatrix(Matrix2D? matrix1,
            Matrix2D? matrix2, Vector2 origin) {
            Line2D line = new Line2D(origin, Vector2.UnitX);
            Line2D reference = line;
            if (matrix2 != null) {
                line.Transform(matrix2.Value);
            }
            if (matrix1 != null) {
                reference.Transform(matrix1.Value);
            }
            double length1 = line.Vector.Length;
            double length2 = reference.Vector.Length;
            double length;
            // A near-zero target length would make the division blow up, so the scale falls back
            // to 1.
            if (RealType.IsTiny(length1)) {
                length = 1.0;
            } else {
                length = length2/length1;
            }
            Vector2 move = reference.Origin-line.Origin;
            // Null tells Scale to move the element without transforming it.
            if (RealType.IsTiny(length-1.0) && move.IsTiny) {
                return null;
            }
            // Composes a translation by -line.Origin, the uniform scale and a translation by
            // line.Origin + move, which equals reference.Origin.
            return(Matrix2D.Translation(-line.Origin)*Matrix2D.Scaling(length)*
                Matrix2D.Translation(line.Origin+move));
        }
        /// <summary>
        /// Moves the element at iterator relative to lastIterator as an External relationship and
        /// returns the node it now occupies. When a matrix is given, a clone of iterator is placed
        /// on that node and the transform is applied there, together with the section's coordinate
        /// system matrix.
        /// </summary>
        private TreeItemNode<Element> Scale(ElementIterator iterator,
            ElementIterator lastIterator, Matrix2D? matrix) {
            TreeItemNode<Element> node = iterator.Move(lastIterator,
                ElementRelationship.External);
            if (matrix == null) {
                return node;
            }
            Matrix2D temp = matrix.Value;
            Transform2DElementOperation operation = new
                Transform2DElementOperation(temp, false,
                new System.Nullable<MatrixPair4>(this.Section.
                CoordinateSystem.Matrix));
            ElementIterator iterator2 = iterator.Clone();
            iterator2.Seek(node);
            iterator2.Operate(operation);
            return node;
        }
        private void this_SelectionChanged(object sender,
            SelectionChangedEventArgs args) {
            // Selection changes made by UpdateContentsCore or by the state hooks must not start an
            // edit.
            if (this.IsChangingInternally) {
                return;
            }
            CommandSupportBase support = this.CommandSupport2D;
            Insert2DCommandParameter parameter =
                support.GetParameter<Insert2DCommandParameter>();
            if (this.SelectedIndex == -1) {
                return;
            }
            // A null value means no figure entry. In that case isSurface stays true and
            // figureMatrix stays null, so CalculateMatrix leaves the target side untransformed.
            System.Nullable<uint> value = this.SelectedValue;
            bool isSurface = true;
            Matrix2D? figureMatrix = null;
            if (value.HasValue) {
                MapBase<FigureItem> figureMap = this.Model.FigureMap;
                FigureItem item = figureMap[value.Value];
                // isSurface decides below whether the target is deselected during the walk or
                // drawn at the end.
                isSurface = item.IsVisible;
                CoordinateSystem2D system = item.CoordinateSystem;
                figureMatrix = new Matrix2D?(system.LocalToWorldMatrix);
            }
            TimeLogger logger = new TimeLogger(@"拡大/縮小");
            logger.Start();
            // BeginUpdate and BeginEdit are always closed by the finally below, including after
            // DiscardEdit.
            this.Model.BeginUpdate();
            this.Model.BeginEdit(@"拡大/縮小");
            bool isCanceled = false;
            try {
                try {
                    ElementIterator iterator = new
                        ElementIterator(this.Model.ElementBlocks.Main);
                    iterator.OperationUnit = ElementOperationUnit.Element;
                    // iterator marks the insertion target for this section and value; every moved
                    // element is placed relative to it.
                    parameter.SeekPosition(iterator, this.Section, value);
                    // First pass: selects each matched element at the level just below its figure
                    // top, then skips that element's subtree. For example, a match at depth 5
                    // whose figure top is at depth 2 is climbed up to depth 3 before it is
                    // selected.
                    ElementIterator lastIterator = iterator.Clone();
                    lastIterator.Filter = ElementIteratorFilter.Internal;
                    lastIterator.OperationUnit = ElementOperationUnit.Element;
                    lastIterator.SeekSectionTop();
                    ElementIterator topIterator = lastIterator.Clone();
                    lastIterator.SetScope();
                    while (lastIterator.SeekNext()) {
                        topIterator.Seek(lastIterator);
                        topIterator.SeekFigureTop();
                        while (lastIterator.Depth > topIterator.Depth+1) {
                            lastIterator.SeekParent();
                        }
                        lastIterator.Select(true);
                        lastIterator.SeekLastDescendant();
                    }
                    lastIterator.ResetScope();
                    if (!iterator.IsRoot) {
                        iterator.Select(false);
                    }
                    // Any uneditable element cancels the whole command. The edit is discarded, the
                    // error message is set, and isCanceled leaves the logger unstopped.
                    if (this.Section.HasUneditableSelections()) {
                        this.CommandManager.StandardErrorMessage =
                            StandardCommandErrorMessage.UneditableElementSelected;
                        this.Model.DiscardEdit();
                        isCanceled = true;
                    } else {
                        lastIterator.SeekSectionTop();
                        lastIterator.SetScope();
                        // Second pass: unites the bounds of the matched elements that are neither
                        // figures nor on the target's path. The centre of this rectangle is the
                        // scaling origin for those same elements in the third pass.
                        Rect2D boundingRect = Rect2D.Empty;
                        lastIterator.Filter = ElementIteratorFilter.None;
                        while (lastIterator.SeekNext()) {
                            // Nodes equal to, above or below the target are skipped with their
                            // subtrees, so the target never moves into itself.
                            if (value.HasValue && (lastIterator == iterator ||
                                lastIterator.IsAncestorOf(iterator) ||
                                lastIterator.IsDescendantOf(iterator))) {
                                lastIterator.SeekLastDescendant();
                                continue;
                            }
                            if (lastIterator.Element is IFigureElement) {
                                lastIterator.SeekLastDescendant();
                                continue;
                            }
                            // The filter switches to Internal only to test IsMatched, then back to
                            // None so that the walk still reaches every node.
                            lastIterator.Filter = ElementIteratorFilter.Internal;
                            bool isMatched = lastIterator.IsMatched;
                            lastIterator.Filter = ElementIteratorFilter.None;
                            if (isMatched) {
                                boundingRect.Unite((Rect2D)lastIterator.GetBounds(
                                    ElementBoundsType.RenderOption, this.View));
                            }
                        }
                        Vector2 center = boundingRect.Center;
                        TreeItemNode<Element> movedNode = null;
                        lastIterator.Filter = ElementIteratorFilter.None;
                        // Third pass: moves and scales the elements. movedNode remembers the first
                        // relocated node.
                        while (lastIterator.SeekNext()) {
                            Model.FlushDispatchedRender();
                            if (value.HasValue) {
                                if (lastIterator == iterator ||
                                    lastIterator.IsAncestorOf(iterator) ||
                                    lastIterator.IsDescendantOf(iterator)) {
                                    lastIterator.SeekLastDescendant();
                                    continue;
                                }
                            } else if (lastIterator.Equals(movedNode)) {
                                break;
                            }
                            IFigureElement figure =
                                lastIterator.Element as IFigureElement;
                            if (figure != null) {
                                CoordinateSystem2D system =
                                    figure.CoordinateSystem;
                                // Read before the children move, because CalculateMatrix needs the
                                // figure's own placement as its source.
                                Matrix2D localToWorldMatrix =
                                    system.LocalToWorldMatrix;
                                Rect2D figureRect = Rect2D.Empty;
                                // PushScope limits the walk to this figure's subtree, and
                                // PopScope(depth) returns the outer walk to the figure.
                                int depth = lastIterator.PushScope();
                                lastIterator.Filter = ElementIteratorFilter.Internal;
                                while (lastIterator.SeekNext()) {
                                    lastIterator.Filter = ElementIteratorFilter.None;
                                    figureRect.Unite((Rect2D)lastIterator.GetBounds(
                                        ElementBoundsType.RenderOption, this.View));
                                    lastIterator.Filter = ElementIteratorFilter.Internal;
                                }
                                lastIterator.Filter = ElementIteratorFilter.None;
                                lastIterator.PopScope(depth);
                                if (!figureRect.IsEmpty) {
                                    // The centre of the figure's matched contents, converted into
                                    // the figure's local coordinates, is the origin that
                                    // CalculateMatrix uses.
                                    Vector2 origin = figureRect.Center;
                                    CoordinateSystem2D system2 =
                                        figure.CoordinateSystem;
                                    origin.TransformPoint(system2.WorldToLocalMatrix);
                                    System.Nullable<Matrix2D> matrix2 =
                                        CalculateMatrix(new System.Nullable<Matrix2D>(
                                        localToWorldMatrix), figureMatrix, origin);
                                    depth = lastIterator.PushScope();
                                    lastIterator.Filter = ElementIteratorFilter.Internal;
                                    while (lastIterator.SeekNext()) {
                                        Model.FlushDispatchedRender();
                                        lastIterator.Filter = ElementIteratorFilter.None;
                                        // Each matched child goes through Erase and then Scale,
                                        // which moves it relative to the target and applies
                                        // matrix2.
                                        lastIterator.Erase();
                                        TreeItemNode<Element> node = Scale(
                                            lastIterator, iterator, matrix2);
                                        if (movedNode == null) {
                                            movedNode = node;
                                        }
                                        lastIterator.Filter = ElementIteratorFilter.Internal;
                                    }
                                    lastIterator.Filter = ElementIteratorFilter.None;
                                    lastIterator.PopScope(depth);
                                }
                                // A figure that the moves have emptied is removed from the tree.
                                if (!lastIterator.HasChildren) {
                                    lastIterator.Remove();
                                }
                            } else {
                                lastIterator.Filter = ElementIteratorFilter.Internal;
                                bool isMatched = lastIterator.IsMatched;
                                lastIterator.Filter = ElementIteratorFilter.None;
                                if (isMatched) {
                                    lastIterator.Erase();
                                    // Elements outside figures scale about the common centre from
                                    // the second pass, with no source matrix.
                                    System.Nullable<Matrix2D> matrix =
                                        CalculateMatrix(null, figureMatrix, center);
                                    TreeItemNode<Element> node = Scale(
                                        lastIterator, iterator, matrix);
                                    if (movedNode == null) {
                                        movedNode = node;
                                    }
                                }
                            }
                            // An invisible target is deselected again after each step.
                            if (!isSurface) {
                                iterator.Select(false);
                            }
                        }
                        lastIterator.ResetScope();
                        if (isSurface) {
                            iterator.Draw();
                        }
                    }
                } catch {
                    // Any failure discards the edit before rethrowing, and the finally still ends
                    // both the edit and the update.
                    this.Model.DiscardEdit();
                    throw;
                }
            } finally {
                this.Model.EndEdit();
                this.Model.EndUpdate(false);
            }
            if (!isCanceled) {
                logger.Stop();
            }
            // Resyncs the box with the command support's selection. The flag stops this change
            // from re-entering the handler.
            this.IsChangingInternally = true;
            try {
                this.UpdateContentsCore();
            } finally {
                this.IsChangingInternally = false;
            }
            this.CommandManager.RefreshCommand();
            return;
        }
    }
}
