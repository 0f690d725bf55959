/*
 * Holds a text font as a plain value (family name, size, style, stretch, spacing, line spacing,
 * orientation and pen color) that can be written to and read from XML attributes, dumped for
 * debugging, and compared field by field. At render time CreateTypefaces turns the value into a
 * WPF Typeface with its GlyphTypeface. It tries the stored family name first, then a name mapped
 * through a cached dictionary, then the default family. The dictionary maps requested names to
 * system family sources. It is loaded lazily from application settings under a shared lock and
 * written back in one dispatcher pass at idle priority after it changes. Values equal to their
 * defaults are left out when saving and are reset to defaults before loading.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    /// <summary>
    /// Being a struct, each assignment copies all eight fields, and == compares them one by one
    /// through IsNotChanged.
    /// </summary>
    public struct Font
    {
        /// <summary>
        /// Assigned once in the static constructor; it is both the fallback returned by
        /// GetActualFamilyName and a name that IsReducibleFamilyName treats as the default.
        /// </summary>
        public static readonly string DefaultFamilyName;

        public const double DefaultStretch = 1.0;

        /// <summary>
        /// Guards loading and saving of fontNameDictionary; GetFontName runs under it when reached
        /// through GetFontNameAndLoadDictionary.
        /// </summary>
        private static object sync;

        /// <summary>
        /// Stays null until the first LoadFontNameDictionary call. Each key is a requested family
        /// name, and each value is the resolved family source, or null when no system typeface
        /// matched; null values stay in memory but are dropped when saved.
        /// </summary>
        private static Dictionary<string, string> fontNameDictionary;

        /// <summary>
        /// Non-null while a save is queued, so further changes don't queue a second one.
        /// </summary>
        private static DispatcherOperation savingFontNameDictionaryOperation;

        // kept as object, as the views keep their WPF objects: Mono can't load a type with a field of PresentationCore
        private static object _defaultFamily;

        /// <summary>
        /// Settings store the dictionary as one flat list alternating key and value, so
        /// ["A","B","C","D"] gives A→B and C→D. An odd count, an empty list or a null collection
        /// all yield an empty dictionary. A repeated key keeps its last value. The early return
        /// means settings are read at most once per process.
        /// </summary>
        private static void LoadFontNameDictionary()
        {
            if (fontNameDictionary != null) return;

            Properties.Settings settings = Properties.Settings.Default;
            StringCollection collection = settings.FontNameDictionary;

            int c = collection != null ? collection.Count : 0;
            if (c != 0 && c % 2 == 0)
            {
                fontNameDictionary = new Dictionary<string, string>(c);
                for (int i = 0; i < c / 2; ++i)
                {
                    string key = collection[2 * i];
                    string value = collection[2 * i + 1];
                    fontNameDictionary[key] = value;
                }
            }
            else
            {
                fontNameDictionary = new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Runs on the dispatcher. The pending operation is cleared first, so a change made after
        /// this point queues a fresh save. Pairs are flattened back into the alternating list with
        /// null-valued entries skipped, so names that failed to resolve are searched again after a
        /// restart.
        /// </summary>
        private static void SaveFontNameDictionary()
        {
            lock (sync)
            {
                savingFontNameDictionaryOperation = null;

                Properties.Settings settings = Properties.Settings.Default;
                string[] array =
                    (from pair in fontNameDictionary where pair.Value != null select new[] { pair.Key, pair.Value }).
                        SelectMany(x => x).ToArray();
                StringCollection collection = new StringCollection();
                collection.AddRange(array);
                settings.FontNameDictionary = collection;
                settings.Save();
            }
        }

        /// <summary>
        /// Needs Application.Current to exist. Queuing at ApplicationIdle lets several lookups in a
        /// burst share one settings write.
        /// </summary>
        private static void RequestSavingFontNameDictionary()
        {
            if (savingFontNameDictionaryOperation == null)
            {
                savingFontNameDictionaryOperation =
                    Application.Current.Dispatcher.BeginInvoke((Action)SaveFontNameDictionary,
                        DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// Drops a cached mapping so that the next GetFontName call for that key searches the
        /// system typefaces again, then schedules a save.
        /// </summary>
        private void RemoveFontName(string fontName)
        {
            fontNameDictionary.Remove(fontName);
            RequestSavingFontNameDictionary();
        }

        /// <summary>
        /// The caller must have loaded the dictionary and should hold sync. A cached entry is
        /// returned as is, including a cached null.
        /// </summary>
        private static string GetFontName(string fontName)
        {
            {
                string returnValue;
                if (fontNameDictionary.TryGetValue(fontName, out returnValue)) return returnValue;
            }
            // The System.Drawing.FontFamily constructor throws for a name it cannot find. In that
            // case null is returned and nothing is cached, so the same name is checked again next
            // time.
            try
            {
                new System.Drawing.FontFamily(fontName);
            }
            catch
            {
                return null;
            }
            // Scans the system typefaces in parallel for one whose glyph typeface lists fontName
            // among its family names in any language, and takes that typeface's FontFamily.Source.
            string returnValue_ = System.Windows.Media.Fonts.SystemTypefaces.AsParallel()
                .Where(tf =>
                {
                    GlyphTypeface glyphTypeface;
                    if (!tf.TryGetGlyphTypeface(out glyphTypeface)) return false;
                    return glyphTypeface.FamilyNames.Values.Contains(fontName);
                })
                .Select(tf => tf.FontFamily.Source).FirstOrDefault();
            // The key is absent here because TryGetValue just failed under the same lock; a null
            // result is cached too, so the parallel scan is not repeated for that name.
            fontNameDictionary.Add(fontName, returnValue_);
            RequestSavingFontNameDictionary();
            return returnValue_;
        }

        /// <summary>
        /// The entry point for name resolution: it takes the lock, loads the dictionary on first
        /// use and then resolves the name.
        /// </summary>
        private static string GetFontNameAndLoadDictionary(string fontName)
        {
            lock (sync)
            {
                LoadFontNameDictionary();
                return GetFontName(fontName);
            }
        }

        /// <summary>
        /// Returns null only when even the default family has no glyph typeface. Example: the name
        /// "X" has no glyph typeface, and the dictionary maps "X" to "Y"; if "Y" has one, the "Y"
        /// typeface is returned; otherwise RemoveFontName is called and the default family is
        /// tried.
        /// </summary>
        private Typefaces CreateTypefaces(string familyName)
        {
            System.Windows.FontStyle fontStyle;
            FontWeight fontWeight;
            // Only the Italic and Bold flags of Style are read; any other flag does not change the
            // typeface.
            if ((Style & FontStyle.Italic) == 0)
            {
                fontStyle = FontStyles.Normal;
            }
            else
            {
                fontStyle = FontStyles.Italic;
            }
            if ((Style & FontStyle.Bold) == 0)
            {
                fontWeight = FontWeights.Normal;
            }
            else
            {
                fontWeight = FontWeights.Bold;
            }
            // The Stretch field is not used here: the typeface is always built with normal
            // stretch.
            FontStretch fontStretch = FontStretches.Normal;
            var result = new Typefaces();
            // A null or empty name skips the lookup and goes straight to the default family, which
            // is how GetDefaultTypefaces works.
            if (!string.IsNullOrEmpty(familyName))
            {
                result.typeface = new Typeface(new FontFamily(familyName), fontStyle, fontWeight, fontStretch);
                if (result.Typeface.TryGetGlyphTypeface(out result.glyphTypeface)) return result;
                familyName = GetFontNameAndLoadDictionary(familyName);
                if (familyName != null)
                {
                    result.typeface = new Typeface(new FontFamily(familyName), fontStyle, fontWeight, fontStretch);
                    if (result.Typeface.TryGetGlyphTypeface(out result.glyphTypeface)) return result;
                    RemoveFontName(familyName);
                }
            }
            result.typeface = new Typeface(DefaultFamily, fontStyle, fontWeight, fontStretch);
            if (result.Typeface.TryGetGlyphTypeface(out result.glyphTypeface)) return result;
            return null;
        }

        /// <summary>
        /// Uses this font's style flags but ignores FamilyName, and may return null.
        /// </summary>
        internal Typefaces GetDefaultTypefaces()
        {
            return CreateTypefaces(null);
        }

        /// <summary>
        /// このオブジェクトが表すフォントと、それに対応するグリフのセットを返します。
        /// </summary>
        /// <returns>フォントとグリフのセット</returns>
        public Typefaces GetTypefaces()
        {
            // May return null when no glyph typeface can be found, not even for the default
            // family.
            return CreateTypefaces(FamilyName);
        }

        /// <summary>
        /// このオブジェクトが表すフォントに対応するグリフを取得します。
        /// </summary>
        /// <returns>グリフを表すオブジェクト</returns>
        [Obsolete]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public GlyphTypeface GetGlyphTypeface()
        {
            Typefaces typefaces = CreateTypefaces(FamilyName);
            return typefaces.GlyphTypeface;
        }

        /// <summary>
        /// 指定されていないフォントに対応するグリフを取得します。
        /// </summary>
        /// <returns>グリフを表すオブジェクト</returns>
        [Obsolete]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GlyphTypeface GetDefaultGlyphTypeface()
        {
            Typefaces typefaces = CreateTypefaces(null);
            return typefaces.GlyphTypeface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("DefaultFamily")]
        public static FontFamily DefaultFontFamily
        {
            get
            {
                return DefaultFamily;
            }
        }

        public static FontFamily DefaultFamily
        {
            get
            {
                // Created on first access and cached in the object field, then cast back on every
                // read.
                return (FontFamily)(_defaultFamily ?? (_defaultFamily = new FontFamily(DefaultFamilyName)));
            }
        }

        /// <summary>
        /// Compares the raw fields, so two fonts that render alike but store different forms (such
        /// as Stretch 0 and Stretch 1) are not equal.
        /// </summary>
        public static bool operator ==(Font font0, Font font1)
        {
            return font0.IsNotChanged(font1);
        }

        public static bool operator !=(Font font0, Font font1)
        {
            return !(font0 == font1);
        }

        public string FamilyName;

        public double Size;

        public FontStyle Style;

        public double Stretch;

        public double Spacing;

        public double LineSpacing;

        public double Orientation;

        public UInt32 PenColor;

        /// <summary>
        /// A null name, an empty name and DefaultFamilyName all mean the default family.
        /// </summary>
        private static bool IsReducibleFamilyName(string familyName)
        {
            return string.IsNullOrEmpty(familyName) || familyName == DefaultFamilyName;
        }

        /// <summary>
        /// GetActualFamilyName(null) returns DefaultFamilyName, while
        /// GetOmittedFamilyName(DefaultFamilyName) returns null; any other name passes through both
        /// unchanged.
        /// </summary>
        public static string GetActualFamilyName(string familyName)
        {
            if (!string.IsNullOrEmpty(familyName)) return familyName;
            return DefaultFamilyName;
        }
        public static string GetOmittedFamilyName(string familyName)
        {
            if (IsReducibleFamilyName(familyName)) return null;
            return familyName;
        }

        public string ActualFamilyName
        {
            get
            {
                return GetActualFamilyName(FamilyName);
            }
        }

        public string OmittedFamilyName
        {
            get
            {
                return GetOmittedFamilyName(FamilyName);
            }
        }

        /// <summary>
        /// A stretch of 0 means unset and acts like 1.
        /// </summary>
        private static bool IsReducibleStretch(double stretch)
        {
            return stretch == 0 || stretch == 1;
        }

        /// <summary>
        /// Examples: GetActualStretch(0) is 1, GetOmittedStretch(1) is 0, and 1.5 passes through
        /// both unchanged.
        /// </summary>
        public static double GetActualStretch(double stretch)
        {
            if (stretch != 0) return stretch;
            return 1;
        }

        public static double GetOmittedStretch(double stretch)
        {
            if (IsReducibleStretch(stretch)) return 0;
            return stretch;
        }

        public double ActualStretch
        {
            get
            {
                return GetActualStretch(Stretch);
            }
        }

        public double OmittedStretch
        {
            get
            {
                return GetOmittedStretch(Stretch);
            }
        }

        /// <summary>
        /// Appends a child element called name and writes only the attributes whose values differ
        /// from their defaults. Attribute names come from ElementsDrawer2D.TargetName with the same
        /// index pairs that Load matches, so the two methods must change together.
        /// </summary>
        public void Save(
            DocumentStorer storer, XmlElement element, string name, bool isMultiline)
        {
            var document = storer.Document;
            var newElement = document.CreateElement(name);
            element.AppendChild(newElement);
            const int n = 0;
            if (IsReducibleFamilyName(FamilyName))
            {
            }
            else
            {
                newElement.SetAttribute(ElementsDrawer2D.TargetName(n, 23), FamilyName);
            }
            if (Size == 0)
            {
            }
            else
            {
                newElement.SetAttribute(ElementsDrawer2D.TargetName(n, 24), DoubleType.ToString(Size));
            }
            if (Style == 0)
            {
            }
            else
            {
                // Load reads this back with Enum.TryParse, which accepts the names or number that
                // ToString produces.
                newElement.SetAttribute(ElementsDrawer2D.TargetName(n, 25), Style.ToString());
            }
            if (IsReducibleStretch(Stretch))
            {
            }
            else
            {
                newElement.SetAttribute(ElementsDrawer2D.TargetName(n, 26), DoubleType.ToString(Stretch));
            }
            if (Spacing == 0)
            {
            }
            else
            {
                newElement.SetAttribute(ElementsDrawer2D.TargetName(n, 29), DoubleType.ToString(Spacing));
            }
            // Line spacing is written only for multiline text; for single-line text it is dropped
            // even when non-zero.
            if (isMultiline)
            {
                if (LineSpacing == 0)
                {
                }
                else
                {
                    newElement.SetAttribute(ElementsDrawer2D.TargetName(n, 34), DoubleType.ToString(LineSpacing));
                }
            }
            else
            {
            }
            if (Orientation == 0)
            {
            }
            else
            {
                newElement.SetAttribute(ElementsDrawer2D.TargetName(n, 33), AngleType.ToString(Orientation));
            }
            if (PenColor == 0)
            {
            }
            else
            {
                // Written as a decimal number, which UInt32.TryParse in Load reads back.
                newElement.SetAttribute(ElementsDrawer2D.TargetName(n, 32), PenColor.ToString());
            }
        }

        [Obsolete("Save(DocumentStorer,XmlElement,string,bool)")]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void Save(
            DocumentStorer storer, XmlElement element, string name)
        {
            Save(storer, element, name, false);
        }

        /// <summary>
        /// Every field is reset before the attributes are read, so any attribute that is missing
        /// leaves its default value.
        /// </summary>
        public void Load(DocumentLoader loader, XmlElement element)
        {
            FamilyName = DefaultFamilyName;
            Size = 0;
            Style = FontStyle.None;
            Stretch = 0;
            Spacing = 0;
            LineSpacing = 0;
            Orientation = 0.0;
            PenColor = 0;
            const int n = 0;
            // Attributes are matched by reference equality, so this relies on GetAtomizedName
            // returning the same string instance the element's name table holds; an equal but
            // separately allocated string would not match.
            object atomFamilyName = loader.GetAtomizedName(ElementsDrawer2D.TargetName(n, 23));
            object atomSize = loader.GetAtomizedName(ElementsDrawer2D.TargetName(n, 24));
            object atomStyle = loader.GetAtomizedName(ElementsDrawer2D.TargetName(n, 25));
            object atomStretch = loader.GetAtomizedName(ElementsDrawer2D.TargetName(n, 26));
            object atomSpacing = loader.GetAtomizedName(ElementsDrawer2D.TargetName(n, 29));
            object atomLineSpacing = loader.GetAtomizedName(ElementsDrawer2D.TargetName(n, 34));
            object atomOrientation = loader.GetAtomizedName(ElementsDrawer2D.TargetName(n, 33));
            object atomPenColor = loader.GetAtomizedName(ElementsDrawer2D.TargetName(n, 32));
            foreach (XmlAttribute attribute in element.Attributes)
            {
                object name = attribute.Name;
                string value = attribute.Value;
                if (object.ReferenceEquals(name, atomFamilyName))
                {
                    // Normalized so that an attribute carrying the default name is stored as null.
                    FamilyName = GetOmittedFamilyName(value);
                }
                else if (object.ReferenceEquals(name, atomSize))
                {
                    double size = 0;
                    // A value that fails to parse is skipped and the field keeps its reset
                    // default.
                    if (!DoubleType.TryParse(value, ref size)) continue;
                    Size = size;
                }
                else if (object.ReferenceEquals(name, atomStyle))
                {
                    FontStyle style;
                    if (!Enum.TryParse(value, out style)) continue;
                    Style = style;
                }
                else if (object.ReferenceEquals(name, atomStretch))
                {
                    double stretch = 0;
                    if (!DoubleType.TryParse(value, ref stretch)) continue;
                    // Normalized so that a stored 1 becomes 0, the same form an unsaved default
                    // has.
                    Stretch = GetOmittedStretch(stretch);
                }
                else if (object.ReferenceEquals(name, atomSpacing))
                {
                    double spacing = 0;
                    if (!DoubleType.TryParse(value, ref spacing)) continue;
                    Spacing = spacing;
                }
                else if (object.ReferenceEquals(name, atomLineSpacing))
                {
                    double lineSpacing = 0;
                    if (!DoubleType.TryParse(value, ref lineSpacing)) continue;
                    LineSpacing = lineSpacing;
                }
                else if (object.ReferenceEquals(name, atomOrientation))
                {
                    double orientation;
                    if (!AngleType.TryParse(value, out orientation)) continue;
                    Orientation = orientation;
                }
                else if (object.ReferenceEquals(name, atomPenColor))
                {
                    uint penColor;
                    if (!UInt32.TryParse(value, out penColor)) continue;
                    PenColor = penColor;
                }
            }
        }

        /// <summary>
        /// Writes the raw field values in four paragraphs, without normalizing name or stretch.
        /// </summary>
        public void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            const int n = 0;
            documentator.AddParagraph(
                ElementsDrawer2D.TargetName(n, 23),
                FamilyName,
                Size);
            documentator.AddParagraph(
                ElementsDrawer2D.TargetName(n, 25),
                Style);
            documentator.AddParagraph(
                ElementsDrawer2D.TargetName(n, 26),
                Stretch,
                Spacing,
                LineSpacing,
                AngleType.ToString(Orientation));
            documentator.AddParagraph(
                ElementsDrawer2D.TargetName(n, 32),
                PenColor);
        }

        /// <summary>
        /// Doubles are compared exactly, so a field holding NaN never matches, and two fonts with a
        /// NaN field are unequal.
        /// </summary>
        private bool IsNotChanged(Font font)
        {
            if (FamilyName != font.FamilyName) return false;
            if (Size != font.Size) return false;
            if (Style != font.Style) return false;
            if (Stretch != font.Stretch) return false;
            if (Spacing != font.Spacing) return false;
            if (LineSpacing != font.LineSpacing) return false;
            if (Orientation != font.Orientation) return false;
            if (PenColor != font.PenColor) return false;
            return true;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Font)) return false;
            Font font = (Font)obj;
            return this.IsNotChanged(font);
        }

        /// <summary>
        /// Because this throws, a Font cannot be used as a key in a Dictionary or HashSet.
        /// </summary>
        public override int GetHashCode()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Creates sync before any lock can use it, and fixes DefaultFamilyName for the whole
        /// process.
        /// </summary>
        static Font()
        {
            const int n = 0;
            sync = new object();
            DefaultFamilyName = ElementsDrawer2D.TargetName(n, 30);
        }

        /// <summary>
        /// Pairs a Typeface with its GlyphTypeface. The fields are internal so that CreateTypefaces
        /// can pass glyphTypeface as an out argument, which a property does not allow.
        /// </summary>
        public sealed class Typefaces
        {
            internal Typeface typeface;
            internal GlyphTypeface glyphTypeface;

            public Typeface Typeface
            {
                get
                {
                    return typeface;
                }
            }
            public GlyphTypeface GlyphTypeface
            {
                get
                {
                    return glyphTypeface;
                }
            }
        }
    }
}
