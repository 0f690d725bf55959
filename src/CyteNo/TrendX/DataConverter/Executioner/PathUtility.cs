/*
 * Derives output file paths from an input path and classifies input files by extension; it also
 * declares the SourceFileType values and the iCadDataConverter contract that the converters
 * implement.
 */
using System.IO;
using CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D;

namespace CyteNo.TrendX.DataConverter.Executioner
{
    public class PathUtility
    {
        /// <summary>
        /// Appends the ArenaX2D extension unless the path already has it, comparing
        /// case-insensitively, so "a.jww" becomes "a.jww." followed by that extension.
        /// </summary>
        public static string CreateArena2DPath(string orgPath)
        {
            string ext = Path.GetExtension(orgPath).ToLower();
            string arenaExt = "." + ArenaX2DModelExporter.FileExtension;

            string outPath = orgPath;
            if (!ext.Equals(arenaExt.ToLower()))
            {
                outPath += arenaExt;
            }
            return outPath;
        }

        /// <summary>
        /// Any other path gets ".jpg" appended, so "a.jww" becomes "a.jww.jpg". A path already
        /// carrying the ArenaX2D extension has that extension replaced by ".jpg".
        /// </summary>
        public static string CreateJpegPath(string orgPath)
        {
            string ext = Path.GetExtension(orgPath).ToLower();
            string arenaExt = "." + ArenaX2DModelExporter.FileExtension;

            string outPath = orgPath;
            if (!ext.Equals(arenaExt.ToLower()))
            {
                outPath += ".jpg";
            }
            else
            {
                outPath = Path.ChangeExtension(outPath,".jpg");
            }
            return outPath;
        }

        /// <summary>
        /// Matching ignores case, and several extensions map to one type. A missing or unlisted
        /// extension gives unknown, which ECDConverter.ReadData rejects with -1.
        /// </summary>
        static public SourceFileType QuerySourceFile(string inputPath)
        {
            SourceFileType type = SourceFileType.unknown;

            string ext = Path.GetExtension(inputPath).ToLower();
            switch (ext)
            {
                case ".ecd":
                case ".rcd":
                case ".tcd":
                    type = SourceFileType.ecd;
                    break;

                case ".avy":
                    type = SourceFileType.avy;
                    break;

                case ".jw":
                case ".jww":
                case ".jwc":
                    type = SourceFileType.jww;
                    break;

                case ".dxf":
                case ".dwg":
                    type = SourceFileType.dwg;
                    break;
            }

            return (type);
        }
    }

    public enum SourceFileType
    {
        unknown,
        ecd,
        avy,
        jww,
        dwg
    }

    /// <summary>
    /// The converters shown return ConverterExecuteErrorInfo.NOERROR on success or a negative code
    /// on failure, with exception details in errorStr.
    /// </summary>
    public interface iCadDataConverter
    {
        int ReadData(string path, CyteNo.TrendX.VisualModel.Model model,
                            ConverterConfiguration config, ref string errorStr);

        bool AppliedPredefinedLayerSetting(ConverterParameters col);
    }
}
