using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// Common parameters used when conversion is done is defined.
    /// </summary>
    public partial class ConverterParameters
    {
        /// <summary>
        /// This becomes the default to indicate that it is not in use.
        /// </summary>
        public const UInt32 NOTINUSENUM = 0xFFFFFFFF;

        /// <summary>
        /// Handling method of Key or Value conflict on the MapTable
        /// </summary>
        public enum ConversionType : byte
        {
            ///<summary>
            ///Register now. overwrite of distilling
            ///</summary>
            DefaultOnly = 0x00,
            ///<summary>
            ///Register now. suck up all information
            ///</summary>
            AppendAll = 0x01,
            ///<summary>
            ///Register now. Restore smaller value as information (And unifies while conflicting). 
            ///</summary>
            AppendIfFewer = 0x02,
            ///<summary>
            ///Registration to MAP is skipped
            ///</summary>
            Overload = 0x03,
            ///<summary>
            ///The choice (usually UI designation). 
            ///</summary>
            Choice = 0x04,
            /// <summary>
            /// For internal use.
            /// </summary>
            Backward = 0x05,
            /// <summary>
            /// In appended information throwing away an existing information (main information of one information is served). 
            /// </summary>
            AppendOne = 0x06,
            /// <summary>
            /// Not inheritance.
            /// </summary>
            None = 0x07
        }
        /// <summary>
        /// The path starts empty rather than null, so TargetFileType can compare it with "" without
        /// a null check.
        /// </summary>
        private string m_target_path = "";  // Read-write file paths of the objects
        private string m_target_version = "";   // The version number of the file to accommodate
        private dcModel m_model;    // Model data, or import / export (everything is put together) 
        // Dictionary containing the layer information explored from the file
        // Key = SCADEA   Value = AutoCAD DXF
        private Dictionary<UInt32, UInt32> m_layers_map = new Dictionary<uint, uint>(),
            m_layers_index = new Dictionary<uint, uint>();
        private NavigateConvertingSituation m_nav_func;
        private bool m_is_under_exchange_lscale;   // Convert a pen is used whether the true color
        private Dictionary<UInt32, ConvertInfoBase> m_layers = new Dictionary<uint, ConvertInfoBase>();
        private ConversionType m_layer_conv = ConversionType.DefaultOnly,
            m_pen_color_conv = ConversionType.DefaultOnly,
            m_linetype_conv = ConversionType.DefaultOnly,
            m_pt_conv = ConversionType.DefaultOnly;
        /// <summary>
        /// There is no initializer, so the default layer key is zero until set.
        /// </summary>
        UInt32 m_layer_default_key;
        UInt32 m_pen_color_default_key;
        /// <summary>
        /// The offset starts at zero; the constructor sets it to zero again.
        /// </summary>
        private uint
            m_layer_number_offset = 0;
        // Exchange PenNo and exchange PenColor, LineType, there are List and Dictionary structures for Thickness, respectively. 

        // Dictionary containing the color information explored from the file
        // Key = SCADEA   Value = AutoCAD DXF
        private Dictionary<UInt32, UInt32> m_pen_colors_map = new Dictionary<uint, uint>(),
            m_pen_colors_index = new Dictionary<uint, uint>();
        private Dictionary<UInt32, ConvertInfoBase> m_pen_colors = new Dictionary<uint, ConvertInfoBase>();

        // Dictionary containing the Line-Type information explored from the file
        // Key = SCADEA   Value = AutoCAD DXF
        private Dictionary<UInt32, UInt32> m_linetypes_map = new Dictionary<uint, uint>(),
            m_linetypes_index = new Dictionary<uint, uint>();
        private Dictionary<UInt32, ConvertInfoBase> m_linetypes = new Dictionary<uint, ConvertInfoBase>();

        // Dictionary containing information of pen thickness explored from file
        // Key = SCADEA   Value = AutoCAD DXF
        private Dictionary<UInt32, UInt32> m_pt_map = new Dictionary<uint, uint>(),
            m_pt_index = new Dictionary<uint, uint>();
        private Dictionary<UInt32, ConvertInfoBase> m_pt = new Dictionary<uint, ConvertInfoBase>();

        /// <summary>
        /// Defines information about images explored from the file
        /// </summary>
        public List<ConverterImageInfo> Images = new List<ConverterImageInfo>();

        /// <summary>
        /// Defines information about rasters explored from the file
        /// </summary>
        public List<ConverterRasterInfo> Rasters = new List<ConverterRasterInfo>();

        /// <summary>
        /// The scale starts at 1.0, meaning no change; the constructor sets it to 1.0 again.
        /// </summary>
        private double m_scaled = 1.0;

        /// <summary>
        /// Defines a two-dimensional rectangle of the conversion of two-dimensional I / F
        /// To facilitate the use and understanding, I chose to use a structure. 
        /// </summary>
        public class Arena2DConversionInfo
        {
            /// <summary>
            /// Native definition parameters range
            /// </summary>
            public struct NativeObjectRange
            {
                /// <summary>
                /// Layer minimum definition range of an integer
                /// </summary>
                public short Min;
                /// <summary>
                /// Layer maximum defined range of an integer
                /// </summary>
                public short Max;
            }
            /// <summary>
            /// Defines the ends of the process
            /// </summary>
            public struct LineTermData
            {
                /// <summary>
                /// Defines the radius of, if in 0, is not run
                /// </summary>
                public double Radius;                      // Radius
                /// <summary>
                /// Length defined, if in 0, is not run
                /// </summary>
                public double Length;                      // Length
                /// <summary>
                /// Defines the angle, if a 0, does not run
                /// </summary>
                public double Angle;                      // Angle
                /// <summary>
                /// Defines the distance, if a 0, does not run
                /// </summary>
                public double Distance;                    // Distance
            }
            /// <summary>
            /// Layer number range
            /// </summary>
            public NativeObjectRange Layer;
            /// <summary>
            /// Defines a range of line width
            /// </summary>
            public NativeObjectRange PenNo;
            /// <summary>
            /// Defines the ends of the information structure
            /// </summary>
            public LineTermData LineTermInfo;

            /// <summary>
            /// Layer name conversion table
            /// </summary>
            public Dictionary<int, string> LayerNameMap;

            /// <summary>
            /// Initialization
            /// </summary>
            public Arena2DConversionInfo()
            {
                // NOTINUSENUM is 0xFFFFFFFF, so the unchecked cast to short keeps only the low 16
                // bits and gives -1; Min and Max both start at -1 to mark the range as unset
                // rather than a real layer or pen number.
                Layer.Min = PenNo.Min = unchecked((short)NOTINUSENUM);   // Invalid as an initial offset
                Layer.Max = PenNo.Max = unchecked((short)NOTINUSENUM);
                // All four line end values start at zero, which by the field rules means none of
                // the end processing runs until a caller sets a non-zero value.
                LineTermInfo.Distance = LineTermInfo.Angle = LineTermInfo.Length = LineTermInfo.Radius = 0.0f;
            }
        }

        /// <summary>
        /// Dimension limits conversion is performed.<br/>
        /// </summary>
        /// <remarks>Values may be combined with bit-OR.</remarks>
        [Flags]
        public enum DimensionConversionType : ushort
        {
            /// <summary>
            /// Break all
            /// </summary>
            BreakAll = 0x0,
            /// <summary>
            /// Radius dimension as a single dimension
            /// </summary>
            Radius = 0x02,
            /// <summary>
            /// Diameter dimension as a single dimension
            /// </summary>
            Diameter = 0x04,
            /// <summary>
            /// Arc dimension as a single dimension
            /// </summary>
            Arc = 0x08,
            /// <summary>
            /// Take in as much as possible dimension
            /// </summary>
            AsPossible = 0xFFFF,
        }
        /// <summary>
        /// Arena2D conversion information for the exporter
        /// </summary>
        public Arena2DConversionInfo ExporterConversion = new Arena2DConversionInfo();

        /// <summary>
        /// Destination when a conversion is performed
        /// </summary>
        public string TargetPath
        {
            get
            {
                return m_target_path;
            }
            set
            {
                m_target_path = value;
            }
        }

        /// <summary>
        /// Version of the conversion destination
        /// </summary>
        public string TargetVersion
        {
            get
            {
                return m_target_version;
            }
            set
            {
                m_target_version = value;
            }
        }

        /// <summary>
        /// Destination model data (either import or export)
        /// </summary>
        public dcModel Model
        {
            get
            {
                return m_model;
            }
            set
            {
                m_model = value;

                // In order to connect the information together to reset the Layer
                m_layers_index.Clear();
                m_layers_map.Clear();
                m_pen_colors_map.Clear();
                m_pen_colors_index.Clear();
                m_linetypes_map.Clear();
                m_linetypes_index.Clear();
                m_pt_index.Clear();
                m_pt_map.Clear();
                // With no model there is nothing to index, and the tables stay empty; TargetRect
                // and ApplyRenderOrder still dereference the model and need one set first.
                if (m_model == null) return;
                dcLayerMap layers = m_model.LayerMap;
                // Keys are sorted ascending, so each index maps a model key to its position in
                // that order: for layer keys 3, 7 and 10 the index becomes 3→0, 7→1, 10→2. This
                // position is what the GUI list rows refer to.
                UInt32[] layer_keys = (from KeyValuePair<UInt32, dcLayerItem> atom in layers
                                       orderby atom.Key
                                       select atom.Key).ToArray();
                // The counter is UInt32 so it matches the value type of the index dictionaries
                // without a cast; keys come from a dictionary and are distinct, so Add never sees
                // a duplicate.
                for (UInt32 i = 0; i < layer_keys.Length; ++i)
                    m_layers_index.Add(layer_keys[i], i);

                // Pen colours, dash styles and pen thicknesses are indexed in the same
                // sorted-position way as layers, each into its own index table.
                dcPenColorMap pc = m_model.PenColorMap;
                UInt32[] pc_keys = (from KeyValuePair<UInt32, dcPenColorItem> atom in pc
                                    orderby atom.Key
                                    select atom.Key).ToArray();
                for (UInt32 i = 0; i < pc_keys.Length; ++i)
                    m_pen_colors_index.Add(pc_keys[i], i);

                dcPenDashStyleMap pds = m_model.PenDashStyleMap;
                UInt32[] pds_keys = (from KeyValuePair<UInt32, dcPenDashStyleItem> atom in pds
                                     orderby atom.Key
                                     select atom.Key).ToArray();
                for (UInt32 i = 0; i < pds_keys.Length; ++i)
                    m_linetypes_index.Add(pds_keys[i], i);

                dcPenThicknessMap pts = m_model.PenThicknessMap;
                UInt32[] pt_keys = (from KeyValuePair<UInt32, dcPenThicknessItem> atom in pts
                                       orderby atom.Key
                                       select atom.Key).ToArray();
                for (UInt32 i = 0; i < pt_keys.Length; ++i)
                    m_pt_index.Add(pt_keys[i], i);
            }
        }

        /// <summary>
        /// Scaled<br/>
        /// Used to modify the scale
        /// </summary>
        public double Scaled
        {
            get
            {
                return m_scaled;
            }
            set
            {
                m_scaled = value;
            }
        }

        private double[] m_target_rect = null;
        /// <summary>
        /// Target area of the I / F conversion, as an array of four values (x, y, width, height)
        /// </summary>
        /// <remarks>
        /// If not set, the home area of the model is used.
        /// </remarks>
        public double[] TargetRect
        {
            get
            {
                // The home area is read only on first access while no rectangle is stored, and the
                // result is cached; later changes to the model's home area are not picked up
                // unless TargetRect is set back to null. Reading this with no model set throws.
                if (m_target_rect == null)
                    m_target_rect = new double[4] { Model.HomeArea.Rect.Origin.X,
                                                    Model.HomeArea.Rect.Origin.Y,
                                                    Model.HomeArea.Rect.Size.X,
                                                    Model.HomeArea.Rect.Size.Y };
                return m_target_rect;
            }
            set
            {
                m_target_rect = value;
            }
        }

        private DimensionConversionType m_dimension_convert;
        /// <summary>
        /// How dimensions are converted
        /// </summary>
        public DimensionConversionType DimensionConvert
        {
            get
            {
                return m_dimension_convert;
            }
            set
            {
                m_dimension_convert = value;
            }
        }

        private bool m_is_hidden_finish_message_box;
        /// <summary>
        /// Whether the message box at the end of the conversion is hidden
        /// </summary>
        public bool IsHiddenFinishMessageBox
        {
            get
            {
                return m_is_hidden_finish_message_box;
            }
            set
            {
                m_is_hidden_finish_message_box = value;
            }
        }

        private bool m_is_jww_export_as_sxf_style;
        /// <summary>
        /// Whether the Jww file is exported in SXF style
        /// </summary>
        public bool IsJwwExportAsSxfStyle
        {
            get
            {
                return m_is_jww_export_as_sxf_style;
            }
            set
            {
                m_is_jww_export_as_sxf_style = value;
            }
        }

        private bool m_is_jww_over_effective_area;
        /// <summary>
        /// Whether the Jww data goes beyond the effective area
        /// </summary>
        public bool IsJwwOverEffectiveArea
        {
            get
            {
                return m_is_jww_over_effective_area;
            }
            set
            {
                m_is_jww_over_effective_area = value;
            }
        }

        private bool m_is_use_predefined_jww_layer_name;
        /// <summary>
        /// Whether the predefined Jww layer names are used
        /// </summary>
        public bool IsUsePredefinedJwwLayerName
        {
            get
            {
                return m_is_use_predefined_jww_layer_name;
            }
            set
            {
                m_is_use_predefined_jww_layer_name = value;
            }
        }

        private bool m_is_jww_aux_element_exportable;
        /// <summary>
        /// Whether auxiliary elements are exported to the Jww file
        /// </summary>
        public bool IsJwwAuxElementExportable
        {
            get
            {
                return m_is_jww_aux_element_exportable;
            }
            set
            {
                m_is_jww_aux_element_exportable = value;
            }
        }

        /// <summary>
        /// Sixteen groups of sixteen layers each give 256 layer slots, the range
        /// PlaceInTheLayerRelationships packs converted numbers into.
        /// </summary>
        private ConverterLayerGroupInfo[] m_layer_groups = new ConverterLayerGroupInfo[16];

        /// <summary>
        /// Specifies the group information Layer to be imported. 
        /// </summary>
        public ConverterLayerGroupInfo[] LayerGroups
        {
            get
            {
                return m_layer_groups;
            }
        }

        /// <summary>
        /// Layer group to be read (or write) how to handle
        /// </summary>
        private ImportItemType m_layer_group_imp_conv = ImportItemType.Ignore;

        /// <summary>
        /// Layer group to be read (or write) how to handle
        /// </summary>
        public ImportItemType LayerGroupImportConversion
        {
            get
            {
                return m_layer_group_imp_conv;
            }
            set
            {
                m_layer_group_imp_conv = value;
            }
        }

        /// <summary>
        /// Returns the value if it is below the upper limit, otherwise the upper limit minus one.
        /// </summary>
        /// <param name="value"> Value to examine as a target </param>
        /// <param name="upper"> Upper limit value </param>
        /// <returns> The upper limit value or value to be examined </returns>
        private ushort selectedvalue_or_upper(int value, ushort upper)
        {
            // Values at or above the limit collapse to upper - 1, so for upper = 16 any input of
            // 16 or more returns 15. Negative input is not caught here; the cast to ushort wraps
            // it to a large number.
            return value < upper ? (ushort)value : (ushort)(upper - 1);
        }

        /// <summary>
        /// Layer number and port name relationships to be read.
        /// </summary>
        /// <param name="originalLayerNo">layer no of read data.</param>
        /// <param name="convertedLayerNo">layer no after converting.</param>
        /// <remarks>
        /// convertedLayerNo is required show like (0x0FF) for JWW.
        /// </remarks>
        public void PlaceInTheLayerRelationships(UInt32 originalLayerNo, ushort convertedLayerNo)
        {
            // Layers are packed sixteen per group, so the converted number splits into group = n /
            // 16 and slot = n % 16; for example 0x2B (43) lands in group 2, slot 11. A quotient of
            // 16 or more is clamped to group 15, so every number from 0xF0 upward falls into the
            // last group instead of indexing past the sixteen-element array.
            ushort group = selectedvalue_or_upper(convertedLayerNo / 16, 16);
            // The remainder of a division by 16 is always below 16, so this clamp never changes
            // the slot; it only keeps both halves going through the same helper.
            ushort layerno = selectedvalue_or_upper(convertedLayerNo % 16, 16);
            // Adding the same original layer number twice to one group's LayerAlign throws if it
            // is a dictionary, so each source layer should be placed only once per group.
            LayerGroups[group].LayerAlign.Add(originalLayerNo, layerno);
        }

        private bool m_is_jww_read_hidden_layer = false;

        /// <summary>
        /// Invisible layer read in the JWD, Layer or the color information that you specify whether to add in the Model I
        /// </summary>
        /// <remarks>
        /// In the JWD, because including the phrase all their layers to read rather than the actual number of layers used,
        /// These kind of layer information which is hidden is not used generally. Consequently, then, it should to be noted
        /// that the superfluous information, in whether or not that should have been added to the Model.
        /// </remarks>
        public bool IsJwwReadInvisibleLayer
        {
            get
            {
                return m_is_jww_read_hidden_layer;
            }
            set
            {
                m_is_jww_read_hidden_layer = value;
            }
        }

        /// <summary>
        /// Create a color information field with applying render order for arena2d files. 
        /// </summary>
        /// <param name="inf">Color field from arena2d files. Key is color no, and Value is ordering.</param>
        public void ApplyRenderOrder(Dictionary<uint, uint> inf)
        {
            // An empty table returns at once; a null table throws on Count.
            if (inf.Count <= 0) return;

            foreach (KeyValuePair<uint, uint> atom in inf)
            {
                // A colour number not yet in the user layer map gets a new visible, snappable and
                // searchable entry carrying only the render order; an existing entry keeps its
                // other settings and has just its render order replaced.
                if (!m_model.UserLayer0Map.ContainsKey(atom.Key))
                {
                    dcLayerItem item = new dcLayerItem();
                    item.RenderOrder = atom.Value;
                    item.IsVisible = true;
                    item.IsSnappable = true;
                    item.IsSearchable = true;
                    m_model.UserLayer0Map.Add(atom.Key, item);
                    // Skips the assignment below, since the new item already holds the render
                    // order.
                    continue;
                }
                m_model.UserLayer0Map[atom.Key].RenderOrder = atom.Value;
            }
        }

        private double m_convert_scale;

        /// <summary>
        /// Scale factor of (usually 1 / 2,500), etc.
        /// </summary>
        public double ConvertScale
        {
            get
            {
                return m_convert_scale;
            }
            set
            {
                m_convert_scale = value;
            }
        }

        private double[] m_effective_area_2d_rect;
        /// <summary>
        /// 2 dimension effective area of JWW
        /// this is "x1,y1,width,height" array.
        /// </summary>
        public double[] EffectiveArea2DRect
        {
            get
            {
                return m_effective_area_2d_rect;
            }
            set
            {
                m_effective_area_2d_rect = value;
            }
        }

        private bool m_is_metaelements_export_ignored = false;
        /// <summary>
        /// Output processing for the meta elements variables.
        /// </summary>
        public bool IsMetaElementIgnored
        {
            get
            {
                return m_is_metaelements_export_ignored;
            }
            set
            {
                m_is_metaelements_export_ignored = value;
            }
        }

        /// <summary>
        /// Two decimal places is the default rounding for dimension lengths, and the constructor
        /// sets it again.
        /// </summary>
        private short m_dimension_accuracy = 2;  // 2-digit decimal
        /// <summary>
        /// Accuracy rounding off to dimansion length (mm / 10)
        /// </summary>
        /// <remarks>
        /// (not affected by the scale factor)
        /// Since there is a case where perfect coincidence or not be precise in the rounding.
        /// </remarks>
        public short DimensionAccuracy
        {
            get { return m_dimension_accuracy; }
            set { m_dimension_accuracy = value; }
        }

        /// <summary>
        /// Dimension angles default to zero decimal places, that is, they are rounded to whole
        /// units.
        /// </summary>
        private short m_dim_angle_accuracy = 0;  // 0-digit decimal
        /// <summary>
        /// Round error border of dimensional angle
        /// </summary>
        public short DimAngleAccuracy
        {
            get
            {
                return m_dim_angle_accuracy;
            }
            set
            {
                m_dim_angle_accuracy = value;
            }
        }

        /// <summary>
        /// For read in the template
        /// </summary>
        private bool m_as_template = false;

        /// <summary>
        /// For read in the template
        /// </summary>
        public bool IsReadAsTemplate
        {
            get
            {
                return m_as_template;
            }
            set
            {
                m_as_template = value;
            }
        }

        /// <summary>
        /// Write data in the Jww file which made in the "Write area".
        /// </summary>
        private bool m_preserved_write_on_jww = false;

        /// <summary>
        /// Write data in the Jww file which made in the "Write area".
        /// </summary>
        public bool IsAdjustLayer
        {
            get
            {
                return m_preserved_write_on_jww;
            }
            set
            {
                m_preserved_write_on_jww = value;
            }
        }

        private bool m_is_takeon_terminalinfo = false;

        /// <summary>
        /// Terminal information
        /// </summary>
        public bool IsTakeOnTerminalInfo
        {
            get
            {
                return m_is_takeon_terminalinfo;
            }
            set
            {
                m_is_takeon_terminalinfo = value;
            }
        }

        /// <summary>
        /// Constructor implemented by the necessary initialization
        /// </summary>
        public ConverterParameters() : this(null) { }

        /// <summary>
        /// Constructor with a function notified of the conversion progress
        /// </summary>
        /// <param name="func">Function notified of the conversion progress</param>
        public ConverterParameters(NavigateConvertingSituation func)
        {
            Scaled = 1.0;
            // Setting TargetRect to null here makes the first read fall back to the model's home
            // area, which is only reachable once Model has been assigned.
            TargetRect = null;
            m_nav_func = func;
            IsJwwOverEffectiveArea = false;
            // Every one of the sixteen groups is created up front with an empty name, so
            // PlaceInTheLayerRelationships can index any group without a null check.
            for (int i = 0; i < m_layer_groups.Length; ++i)
            {
                m_layer_groups[i] = new ConverterLayerGroupInfo();
                m_layer_groups[i].Name = "";
            }
            // Meta elements are ignored by default; this overrides nothing but repeats the field
            // initializer.
            IsMetaElementIgnored = true;
            DimensionAccuracy = 2;
            DimAngleAccuracy = 0;
            IsReadAsTemplate = false;
            IsTakeOnTerminalInfo = false;
            IsJwwReadInvisibleLayer = false;
            IsJwwAuxElementExportable = true;
            ConvertScale = 1.0;
            LayerGroupImportConversion = ImportItemType.Ignore;
            HideDwgProgress = false;
            // This is the last step of construction, so the object is complete only once the
            // constructor returns.
            LayerNumberOffset = 0;
        }

        private bool m_is_dwg_progress_hidden = false;
        /// <summary>
        /// To hide on the progress display (because unusable Cancel)
        /// If true bottom will not be displayed progress display.
        /// </summary>
        public bool HideDwgProgress
        {
            get
            {
                return m_is_dwg_progress_hidden;
            }
            set
            {
                m_is_dwg_progress_hidden = value;
            }
        }

        /// <summary>
        /// Offset applied to the layer numbers when determining the position in the layer groups
        /// </summary>
        public uint LayerNumberOffset
        {
            get
            {
                return m_layer_number_offset;
            }
            set
            {
                m_layer_number_offset = value;
            }
        }

        /// <summary>
        /// Type of the target file
        /// </summary>
        public string TargetFileType
        {
            get
            {
                // An empty path gives an empty type instead of calling Path.GetExtension; the
                // extension keeps its leading dot and is lower-cased, for example ".dxf".
                return TargetPath == "" ? "" : Path.GetExtension(this.TargetPath).ToLower();
            }
        }

        /// <summary>
        /// Check the progress status
        /// </summary>
        /// <returns> End of the conversion, of which you want a notification function when it is canceled </returns>
        public bool ExecuteNavigator()
        {
            // With no progress callback the result is always false, so a caller treating true as a
            // cancel request will never see one.
            return m_nav_func == null ? false : m_nav_func(this);
        }

        /// <summary>
        /// Layer conversion testing
        /// </summary>
        public ConversionType LayerConversion
        {
            get
            {
                return m_layer_conv;
            }
            set
            {
                m_layer_conv = value;
            }
        }

        /// <summary>
        /// Pen width switching
        /// </summary>
        public ConversionType PenThicknessConversion
        {
            get
            {
                return m_pt_conv;
            }
            set
            {
                m_pt_conv = value;
            }
        }

        /// <summary>
        /// Transport for efficient Yes / No
        /// </summary>
        public bool IsTransportMode
        {
            get
            {
                // The backing field is declared at the end of the class; it has no initializer and
                // defaults to false.
                return m_is_transport_mode;
            }
            set
            {
                m_is_transport_mode = value;
            }
        }

        /// <summary>
        /// LayersMap
        /// GUI link the layer lune SCADEA side (UInt32)
        /// To Key = SCADEA
        /// Value = UInt32
        /// DXF
        /// </summary>
        public Dictionary<UInt32, UInt32> LayersMap
        {
            get { return m_layers_map; }
        }

        /// <summary>
        /// Reverse LayersMap
        /// Key = stack number from the Index
        /// Value = the number of layers of reference
        /// </summary>
        public Dictionary<UInt32, UInt32> LayersIndex
        {
            get { return m_layers_index; }
        }

        /// <summary>
        /// Layers
        /// GUI link layer information to name SCADEA side (UInt32)
        /// Key = SCADEA
        /// Value = ConvertInfo (SCADEA and can store other information)
        /// </summary>
        public Dictionary<UInt32, ConvertInfoBase> Layers
        {
            get { return m_layers; }
        }

        /// <summary>
        /// Default layer number
        /// </summary>
        public UInt32 LayerDefaultKey
        {
            get { return m_layer_default_key; }
            set { m_layer_default_key = value; }
        }

        /// <summary>
        /// Pen color conversion
        /// </summary>
        public ConversionType PenColorConversion
        {
            get { return m_pen_color_conv; }
            set { m_pen_color_conv = value; }
        }

        /// <summary>
        /// Transport for pen color reverse MAP
        /// Transport from the SCADEA side
        /// Key = SCADEA
        /// Value = DXF
        /// </summary>
        public Dictionary<UInt32, UInt32> PenColorsMap
        {
            get { return m_pen_colors_map; }
        }

        /// <summary>
        /// Inverse PenColorsMap
        /// Key = stack number from the Index
        /// Value = Value of pen color
        /// </summary>
        public Dictionary<UInt32, UInt32> PenColorsIndex
        {
            get { return m_pen_colors_index; }
        }

        /// <summary>
        /// Pen color the default key
        /// </summary>
        public UInt32 PenColorDefaultKey
        {
            get { return m_pen_color_default_key; }
            set { m_pen_color_default_key = value; }
        }

        /// <summary>
        /// Pen color for registration
        /// Key = SCADEA
        /// Value = Convert
        /// </summary>
        public Dictionary<UInt32, ConvertInfoBase> PenColors
        {
            get { return m_pen_colors; }
        }

        /// <summary>
        /// Pen type conversion
        /// </summary>
        public ConversionType LinetypeConversion
        {
            get { return m_linetype_conv; }
            set { m_linetype_conv = value; }
        }

        /// <summary>
        /// Pen kind Register the reverse MAP
        /// Transport from the SCADEA side
        /// </summary>
        public Dictionary<UInt32, UInt32> LinetypesMap
        {
            get { return m_linetypes_map; }
        }

        /// <summary>
        /// Pen variable register MAP
        /// Transport from the SCADEA side
        /// </summary>
        public Dictionary<UInt32, UInt32> LinetypesIndex
        {
            get { return m_linetypes_index; }
        }

        /// <summary>
        /// Pen style register (variable name SCADEA side)
        /// Transport from the SCADEA side
        /// </summary>
        public Dictionary<UInt32, ConvertInfoBase> Linetypes
        {
            get { return m_linetypes; }
        }

        /// <summary>
        /// Transport for pen width reverse MAP
        /// Transport from the SCADEA side
        /// Key = SCADEA
        /// Value = DXF
        /// </summary>
        public Dictionary<UInt32, UInt32> PenWidthsMap
        {
            get { return m_pt_map; }
        }

        /// <summary>
        /// Inverse PenWidthsMap
        /// Key = stack number from the Index
        /// Value = Value of pen width
        /// </summary>
        public Dictionary<UInt32, UInt32> PenWidthsIndex
        {
            get { return m_pt_index; }
        }

        /// <summary>
        /// Pen width for registration
        /// Key = SCADEA
        /// Value = Convert
        /// </summary>
        public Dictionary<UInt32, ConvertInfoBase> PenWidths
        {
            get { return m_pt; }
        }

        /// <summary>
        /// Transport for that to the existing true color.
        /// </summary>
        public bool IsUseTrueColor
        {
            get
            {
                // IsUseTrueColor is stored in the field named m_is_under_exchange_lscale; the two
                // names refer to the same flag.
                return m_is_under_exchange_lscale;
            }
            set
            {
                m_is_under_exchange_lscale = value;
            }
        }

        private bool m_is_transport_mode;
    }
}
