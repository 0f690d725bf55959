/*
 * Holds the per-model uniform and locked display colors and redraws the matching 2D views when
 * either one changes. Each setter brackets the assignment in BeginChange/EndChange and then
 * redraws only the views whose ColorRepresentationKey uses that color. SaveCore writes a color
 * attribute only when the color differs from its default. LoadCore resets both colors to their
 * defaults before it reads the attributes. Backup and Restore handle only the null id, passing the
 * two colors in a fixed order.
 */
using System;
using System.Collections;
using System.Windows.Media;
using System.Xml;
using CyteNo.TrendX.Data.UndoManager;
using System.Collections.Generic;
using CyteNo.TrendX.Framework;
using System.Linq;

namespace CyteNo.TrendX.VisualModel.Base2D;

public sealed class ModelExtension2D : ModelExtensionBase, ISimpleUndoItem
{
    public static readonly Color DefaultUniformColor;

    public static readonly Color DefaultLockedColor;

    /// <summary>
    /// These predicates are filled in on first use by the setters, so each setter reuses one
    /// delegate instead of building a new one on every change.
    /// </summary>
    private static Predicate<View2D> _uniformViewMatch;

    private static Predicate<View2D> _lockedViewMatch;

    private Color _uniformColor = DefaultUniformColor;

    private Color _lockedColor = DefaultLockedColor;

    public Color UniformColor
    {
        get
        {
            return _uniformColor;
        }
        set
        {
            // If the value is unchanged, the setter returns here: no change is begun and no view
            // is redrawn.
            if (_uniformColor == value)
                return;
            BeginChange(null);
            try
            {
                _uniformColor = value;
            }
            finally
            {
                // EndChange sits in finally, so a change that was begun is always closed.
                EndChange();
            }
            // Only views that show the uniform color representation are redrawn. Views with any
            // other key are left as they are.
            UpdateRender(_uniformViewMatch ?? (_uniformViewMatch = IsUniformView), UpdateRenderContent.Element);
        }
    }

    public Color LockedColor
    {
        get
        {
            return _lockedColor;
        }
        set
        {
            if (_lockedColor == value)
                return;
            BeginChange(null);
            try
            {
                _lockedColor = value;
            }
            finally
            {
                EndChange();
            }
            UpdateRender(_lockedViewMatch ?? (_lockedViewMatch = IsLockedView), UpdateRenderContent.Element);
        }
    }

    protected override void SaveCore(DocumentStorer storer, XmlElement element)
    {
        base.SaveCore(storer, element);
        // A color equal to its default is not written. When the attribute is missing, LoadCore
        // falls back to the default.
        if (UniformColor != DefaultUniformColor)
            element.SetAttribute("uniformColor", ColorType.ToString(UniformColor));
        if (LockedColor != DefaultLockedColor)
            element.SetAttribute("lockedColor", ColorType.ToString(LockedColor));
    }

    protected override void LoadCore(DocumentLoader loader, XmlElement element)
    {
        checked
        {
            base.LoadCore(loader, element);
            // The colors are reset first so that a missing attribute yields the default and not
            // the earlier value. These calls go through the setters, so each may begin a change
            // and redraw views.
            UniformColor = DefaultUniformColor;
            LockedColor = DefaultLockedColor;
            // Matching below compares these names with attribute names by reference, not by string
            // equality. This depends on the loader returning the same name instances the document
            // uses.
            object obj = loader.GetAtomizedName("uniformColor");
            object atomizedName = loader.GetAtomizedName("lockedColor");
            IEnumerator enumerator = element.Attributes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    XmlAttribute xmlAttribute = (XmlAttribute)enumerator.Current;
                    object name = xmlAttribute.Name;
                    string value = xmlAttribute.Value;
                    Color color;
                    if (obj == name)
                    {
                        // If the value cannot be parsed, it is ignored and the default set above
                        // stays in place.
                        if (ColorType.TryParse(value, out color))
                            UniformColor = color;
                    }
                    else if (atomizedName == name && ColorType.TryParse(value, out color))
                        LockedColor = color;
                }
            }
            finally
            {
                if (enumerator is IDisposable disposable)
                    disposable.Dispose();
            }
        }
    }

    public void UpdateRender(Predicate<View2D> match, UpdateRenderContent content)
    {
        if (Model == null)
            return;
        // Model.Views entries that are not View2D are skipped. A null match keeps all of them.
        IEnumerable<View2D> views = ((IEnumerable)Model.Views).OfType<View2D>();
        if (match != null)
            views = views.Where(view => match(view));
        foreach (View2D view in views)
        {
            view.UpdateRender(content);
        }
    }

    public void UpdateRender(UpdateRenderContent content)
    {
        // The cast picks the predicate overload, which with null redraws every 2D view.
        UpdateRender((Predicate<View2D>)null, content);
    }

    protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
    {
        base.OutputDebugDocument(documentator);
        DebuggeeDocumentator debuggeeDocumentator1 = documentator;
        string format1 = "UniformColor: {0}";
        object[] args1 = new object[1] { UniformColor as object };
        debuggeeDocumentator1.AddParagraph(format1, args1);
        DebuggeeDocumentator debuggeeDocumentator2 = documentator;
        string format2 = "LockedColor: {0}";
        object[] args2 = new object[1] { LockedColor as object };
        debuggeeDocumentator2.AddParagraph(format2, args2);
    }

    protected override bool Backup(
        object id,
        bool reserved,
        List<object> data)
    {
        if (id == null)
        {
            // The order must match Restore: the uniform color first, then the locked color.
            data.Add(UniformColor as object);
            data.Add(LockedColor as object);
            return true;
        }

        // Any other id is not handled here; data is left untouched and false is returned.
        return false;
    }

    protected override bool Restore(
        object id,
        bool reserved,
        object[] data,
        ref int index)
    {
        if (id == null)
        {
            object[] objArray1 = data;
            int num;
            // The colors are read at index and index + 1, and index is left just past them. For
            // example, if index starts at 3, data[3] and data[4] are read and index ends at 5.
            index = (num = index) + 1;
            // Restoring through the setters means each restored color that differs also begins a
            // change and redraws its views.
            UniformColor = (Color)objArray1[num];
            object[] objArray2 = data;
            index = (num = index) + 1;
            LockedColor = (Color)objArray2[num];
            return true;
        }

        return false;
    }

    private static bool IsUniformView(View2D view)
    {
        return view.ColorRepresentationKey == ColorRepresentationKey.Uniform;
    }

    private static bool IsLockedView(View2D view)
    {
        return view.ColorRepresentationKey == ColorRepresentationKey.Locked;
    }

    /// <summary>
    /// Static field initialization runs before any instance is created, so the instance field
    /// initializers copy these values.
    /// </summary>
    static ModelExtension2D()
    {
        DefaultUniformColor = ColorType.FromArgb(4278190080U);
        DefaultLockedColor = ColorType.FromArgb(3231752352U);
    }
}
