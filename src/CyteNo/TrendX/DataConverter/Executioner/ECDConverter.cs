/*
 * Reads an ECD-family or AVY drawing into a VisualModel through an import command loaded by class
 * name. ReadData picks the command class from the file extension using PathUtility.QuerySourceFile
 * and hands off to ReadCore. ReadCore builds ConverterParameters from the configuration and
 * rebuilds the model's layer map from a layer-name file. It then streams the imported elements
 * into a DerivedStorage and commits them to the model. After the commit it copies the effective
 * area, home area, root scale and raster images onto the model, and a failure returns a negative
 * code for the stage that was running.
 */
using System;
using System.Collections.Generic;
using CyteNo.TrendX.VisualModel.Elements.Standard;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.DataConverter.Derived.Data;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D;
using System.IO;

namespace CyteNo.TrendX.DataConverter.Executioner
{
    /// <summary>
    /// Holds no state of its own; all reading is done by the static ReadCore, so ReadData only
    /// chooses the command class.
    /// </summary>
    class ECDConverter:iCadDataConverter 
    {
        #region プライベートメソッド

        /// <summary>
        /// 	test入力用データ読込
        /// </summary>
        /// <param name="model">VisualModel</param>
        /// <param name="errorStr">エラー時に返されるエラー文字列</param>
        /// <param name="inputPath">ECD ファイル名(フルパス)</param>
        /// <returns>正常ならば NOERROR</returns>
        [System.Reflection.Obfuscation(Feature = "virtualization", Exclude = false)]
        private static int ReadCore(VisualModel.Model model, string inputPath,
                                    string commandAssemblyWithoutDll, string commandClassName, ConverterConfiguration config, 
                                    ref string errorStr)
        {
            // step is raised before each risky stage and the catch returns its current value. An
            // exception inside stg.Commit yields -107, and one thrown before -102 is set yields
            // -101.
            int step = -101;
            errorStr = "";
            try
            {
                // Imported elements collect here first and reach the model only when Commit runs
                // at step -107.
                DerivedStorage stg = new DerivedStorage(model);

                // ECDファイル読込設定
                ConverterParameters parameters = new ConverterParameters(null);
                parameters.LayerConversion = ConverterParameters.ConversionType.AppendAll;
                parameters.LinetypeConversion = ConverterParameters.ConversionType.AppendAll;
                parameters.PenColorConversion = ConverterParameters.ConversionType.AppendAll;
                parameters.DimensionConvert = ConverterParameters.DimensionConversionType.AsPossible;
                parameters.TargetPath = inputPath;
                parameters.Model = stg;
                parameters.IsTransportMode = true;
                parameters.IsMetaElementIgnored = false;
                stg.IsRegisterReferedToLevel = true;

                // The configured minimum and maximum values bound the layer numbers and pen
                // numbers that the exporter accepts.
                parameters.ExporterConversion.Layer.Min = config.MinLayer;
                parameters.ExporterConversion.Layer.Max = config.MaxLayer;
                parameters.ExporterConversion.PenNo.Min = config.MinPenNo;
                parameters.ExporterConversion.PenNo.Max = config.MaxPenNo;
                parameters.IsAdjustLayer = true;
                // True only for the Tcd command class, which ReadData uses for .ecd, .rcd and .tcd
                // files. It controls the layer renumbering and the terminal-info import below.
                bool isAvyFile = commandClassName.Equals("CyteNo.TrendX.DataConverter.Command.TcdImportCommand");
                // レイヤ名を設定
                parameters.ExporterConversion.LayerNameMap = new Dictionary<int, string>();
                LayerDataParser ldp = new LayerDataParser();
                ldp.ReadLayerNames(parameters.ExporterConversion.LayerNameMap, config.ConvertAttributePath);
                // The model's existing layers are discarded, so the map afterwards holds only
                // names read from config.ConvertAttributePath.
                model.LayerMap.Clear();
                foreach (KeyValuePair<int, string> p in parameters.ExporterConversion.LayerNameMap)
                {
                    if (!model.LayerMap.ContainsKey((uint)p.Key))
                    {
                        LayerItem li = new LayerItem();
                        li.Name = p.Value;
                        // With the Tcd command, keys are shifted down by one and key 0 is dropped,
                        // so a name entry 5 becomes LayerMap[4]. With any other command the keys
                        // are copied unchanged.
                        if (parameters.IsAdjustLayer == true && isAvyFile != false)
                        {
                            if (p.Key != 0)
                            {
                                model.LayerMap.Add((uint)(p.Key - 1), li);
                            }
                        }
                        else
                        {
                            model.LayerMap.Add((uint)p.Key, li);
                        }

                    }
                }


                // Terminal info is taken on only for the Tcd command, but the LineTermInfo values
                // below are set in both cases.
                if (isAvyFile)
                {
                    parameters.IsTakeOnTerminalInfo = true;
                }
                // 端子情報を設定
                parameters.ExporterConversion.LineTermInfo.Angle = config.LineTermAngle;
                parameters.ExporterConversion.LineTermInfo.Distance = config.LineTermDistance;
                parameters.ExporterConversion.LineTermInfo.Length = config.LineTermLength;
                parameters.ExporterConversion.LineTermInfo.Radius = config.LineTermRadius;

                // ECDファイル読込を実行
                ConverterPackage import = new ConverterPackage();
                step = -102;
                import.CreateCommand(
                        commandAssemblyWithoutDll + ".dll",
                        commandClassName,
                        null);
                step = -103; 
                // The early returns -104 and -105 leave the using block directly, so the import
                // tools are still disposed and the catch is not involved.
                using (ImportTools import_tools = import.ExecuteImport(parameters))
                {
                    if (import_tools == null)
                    {
                        return -104;
                    }

                    // 読み出しの実行
                    if (!import_tools.Open())
                    {
                        return -105;
                    }
                    step = -106; 
                    // Every element the importer yields is registered in storage, and Close runs
                    // only after enumeration finishes.
                    foreach (dcElement el in import_tools.Elements())
                    {
                        stg.Register(el);
                    }
                    import_tools.Close();
                }

              
                // データの入れ替えを実行
                step = -107; 
                // parameters.Model is stg itself, so this commits everything registered above into
                // the model given to the DerivedStorage constructor.
                stg.Commit(parameters.Model);

                step = -108;
                // ReadData can only pass one of these two class names, so this post-processing
                // runs after every successful commit reached through ReadData.
                if (commandClassName.Equals("CyteNo.TrendX.DataConverter.Command.TcdImportCommand") 
                    || commandClassName.Equals("CyteNo.TrendX.DataConverter.Command.AvyImportCommand"))
                {
                    // The home area becomes the bounds of the main element block in section 0. The
                    // effective area is built from the four EffectiveArea2DRect values, taken in
                    // two pairs with each pair given a Z of 0.
                    Math.Geometry3D.Rect3D rect3 = model.ElementBlocks.Main.GetBounds(model.SectionMap[0], VisualModel.ElementBoundsType.Default, null);
                    Math.Geometry3D.Rect3D effect = new Math.Geometry3D.Rect3D(parameters.EffectiveArea2DRect[0], parameters.EffectiveArea2DRect[1], 0.0, parameters.EffectiveArea2DRect[2], parameters.EffectiveArea2DRect[3], 0.0);


                    model.EffectiveArea = effect;
                    model.HomeArea.Rect = rect3;
                    // The root scale comes from parameters.Model, which is the storage the
                    // importer filled.
                    model.FigureMap.RootScale = parameters.Model.FigureMap.RootScale;
                    if (parameters.Rasters.Count > 0)
                    {
                        // ラスターイメージ
                        ElementIterator it = new ElementIterator(model.ElementBlocks.Main);
                        // One iterator over the main block is shared by all rasters, and each
                        // image keeps its raster's placement, layer and user layer.
                        foreach (ConverterRasterInfo info in parameters.Rasters)
                        {
                            Image2DElement image = new Image2DElement();
                            image.AlignmentRect.Angle = info.Placement.Angle;
                            image.AlignmentRect.Origin.X = info.Placement.Origin.X;
                            image.AlignmentRect.Origin.Y = info.Placement.Origin.Y;
                            image.AlignmentRect.Size.X = info.Placement.Size.X;
                            image.AlignmentRect.Size.Y = info.Placement.Size.Y;
                            image.Header.Layer = info.Layer;
                            image.Header.UserLayer0 = info.UserLayer0;
							// ConvertImageData returns null when the blob can't be decoded or
							// encoded, and then Bits is left null.
							image.Bits = ImageUtility.ConvertImageData( info.Blob );
                            it.Insert(image, ElementRelationship.Next);
                        }
                    }

                }
            }
            catch (Exception excp)
            {
                // The message and stack trace are joined with CRLF so the caller receives both in
                // errorStr.
                errorStr = excp.Message + "\r\n" + excp.StackTrace;
                return step;
            }

            return ConverterExecuteErrorInfo.NOERROR;

        }
        #endregion

        #region iCADDataConverterの実装
        /// <summary>
        /// Returns -1 without touching the model for any extension other than .ecd, .rcd, .tcd or
        /// .avy. Otherwise it returns ReadCore's result.
        /// </summary>
        public int ReadData(string path, VisualModel.Model model,
                            ConverterConfiguration config, ref string errorStr)
        {
            SourceFileType type = PathUtility.QuerySourceFile(path);
            string commandClass = "";
            if (type == SourceFileType.ecd)
            {
                commandClass = "CyteNo.TrendX.DataConverter.Command.TcdImportCommand";
            }
            else if (type == SourceFileType.avy)
            {
                commandClass = "CyteNo.TrendX.DataConverter.Command.AvyImportCommand";
            }
            else
            {
                return -1;
            }
            // Both command classes are loaded from the same assembly, whose name gets ".dll"
            // appended in ReadCore.
            int ret = ReadCore(model, path,
                                "CyteNo.TrendX.DataConverter.Command.Tcd",
                                commandClass,
                                config, ref errorStr);
            return ret;

        }

        /// <summary>
        /// Always returns false without reading col.
        /// </summary>
        public bool AppliedPredefinedLayerSetting(ConverterParameters col)
        {
            bool blnRet = false;

            return blnRet;
        }
        #endregion
    }
}
