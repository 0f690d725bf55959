/*
 * Plain data carriers for converting imported drawing data: keyed records for layers, line types,
 * pen colors and pen thicknesses, plus records for images and raster buffers. ConvertInfoBase
 * stores an import kind and a uint key, and the obsolete ReferenceIndex reads and writes that same
 * key. ConverterImageInfo is the only class here with behavior. Given optional
 * ConverterParameters, ResolveLayer remaps its Layer through the parameters' LayersMap, and
 * AbsolutePath resolves its Path against a base file or directory. ConverterRasterInfo just
 * carries an image buffer, its placement and its flags.
 */
using System;

namespace CyteNo.TrendX.DataConverter {
    /// <summary>
    /// 変換用情報基底クラス
    /// </summary>
    public class ConvertInfoBase {
        ImportItemType _type;
        /// <summary>
        /// 取込み種類
        /// </summary>
        public ImportItemType ImportType {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Single backing field for both ReferenceKey and the obsolete ReferenceIndex.
        /// </summary>
        uint _ref;
        /// <summary>
        /// 参照インデックス
        /// </summary>
        [System.Obsolete("このメンバーはindexベースの処理用に作成されましたが、今後KeyValuePairのKeyベースに変更されるため非推奨とします。")]
        public uint ReferenceIndex {
            // Forwarding through ReferenceKey keeps one stored value, so setting ReferenceIndex to
            // 5 makes ReferenceKey return 5.
            get { return ReferenceKey; }
            set { ReferenceKey = value; }
        }

        /// <summary>
        /// 参照用キー。インデックスと等価ですが、今後はこちらを使ってください。
        /// </summary>
        public uint ReferenceKey {
            get { return _ref; }
            set { _ref = value; }
        }
    }

    /// <summary>
    /// レイヤー情報
    /// </summary>
    public class ConverterLayerInfo : ConvertInfoBase {
        dcLayerItem _layer;
        /// <summary>
        /// レイヤー
        /// </summary>
        public dcLayerItem Layer {
            get { return _layer; }
            set { _layer = value; }
        }

        /// <summary>
        /// Stays group 0 until a caller assigns one.
        /// </summary>
        ushort _group = 0;
        /// <summary>
        /// レイヤーグループ インデックス
        /// </summary>
        public ushort LayerGroupIndex {
            get { return _group; }
            set { _group = value; }
        }
    }

    /// <summary>
    /// 線種情報
    /// </summary>
    public class ConverterLinetypeInfo : ConvertInfoBase {
        dcPenDashStyleItem _pds;
        /// <summary>
        /// 線種
        /// </summary>
        public dcPenDashStyleItem Linetype {
            get { return _pds; }
            set { _pds = value; }
        }

        string _name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name {
            get { return _name; }
            set { _name = value; }
        }
    }

    /// <summary>
    /// ペン色情報
    /// </summary>
    public class ConverterPenColorInfo : ConvertInfoBase {
        uint _color;
        /// <summary>
        /// ペン色
        /// </summary>
        public uint Color {
            get { return _color; }
            set { _color = value; }
        }
    }

    /// <summary>
    /// ペン太さ情報
    /// </summary>
    public class ConverterPenThicknessInfo : ConvertInfoBase {
        dcPenThicknessItem _thick;
        /// <summary>
        /// ペン太さ
        /// </summary>
        public dcPenThicknessItem PenThickness {
            get { return _thick; }
            set { _thick = value; }
        }
    }

    /// <summary>
    /// 画像取込みで使用する共有クラス(データのやり取りのみを行う)
    /// </summary>
    public class ConverterImageInfo {
        /// <summary>
        /// パラメーターを保持する
        /// </summary>
        protected ConverterParameters param = null;

        /// <summary>
        /// 画像の絶対パス
        /// </summary>
        public string Path = "";
        /// <summary>
        /// レイヤー
        /// </summary>
        public uint Layer;
        /// <summary>
        /// アライメント座標
        /// </summary>
        public dcRotatedRect2D AlignmentRect = new dcRotatedRect2D();

        /// <summary>
        /// 明るさ
        /// </summary>
        public int Brightness = 50;
        /// <summary>
        /// コントラスト
        /// </summary>
        public int Contrast = 50;
        /// <summary>
        /// ボケ
        /// </summary>
        public int Blur = 90;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ConverterImageInfo() {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="prm">パラメーター</param>
        public ConverterImageInfo(ConverterParameters prm) {
            // prm may be null, in which case ResolveLayer leaves Layer unchanged.
            param = prm;
        }

        /// <summary>
        /// レイヤー番号がパラメーターのレイヤー対応表にある場合、対応するレイヤー番号に置き換える。
        /// </summary>
        public void ResolveLayer() {
            // Layer is replaced only when parameters exist and LayersMap has Layer as a key. With
            // a map of 3→7, Layer 3 becomes 7 and Layer 4 stays 4. Each call does one lookup, so
            // calling again remaps 7 if 7 is itself a key.
            Layer = (param != null && param.LayersMap.ContainsKey(Layer))
                ? param.LayersMap[Layer]
                : Layer;
        }

        /// <summary>
        /// 画像ファイルの絶対パスを解決する。
        /// </summary>
        /// <param name="basePath">相対パスを解決するための基点となるパス</param>
        /// <returns>取得した絶対パス</returns>
        public string AbsolutePath(string basePath) {

            // Works on a local copy, so the Path field is never changed by this method.
            string p = Path;
            Uri bp = null;
            bool combine = false;

            // p が絶対パスの場合はそのまま、相対パスの場合は basePath を基点にパスを解決する
            if (!System.IO.Path.IsPathRooted(p)) {
                string dir;
                // An existing directory is used as the base directly. Any other value is treated
                // as a file path and its containing directory is taken, whether or not that file
                // exists.
                if (System.IO.Directory.Exists(basePath)) {
                    // ディレクトリの場合はそのまま
                    dir = basePath;
                } else {
                    // ファイルの場合はディレクトリ情報を取得
                    dir = System.IO.Path.GetDirectoryName(basePath);
                }

                string separator = System.IO.Path.DirectorySeparatorChar.ToString();
                // The trailing separator matters because Uri resolution replaces the last segment
                // of the base. Base C:\data with a.png would give C:\a.png, while C:\data\ gives
                // C:\data\a.png.
                bp = new Uri(dir + (dir.EndsWith(separator) ? "" : separator));

                // A bare file name such as a.png has no directory part and is simply joined to the
                // base directory.
                if (System.IO.Path.GetFileName(p) == p) {
                    // ファイル名のみの場合は基点パスと結合
                    combine = true;
                } else {
                    // Paths with directory parts, such as img\a.png or ..\a.png, are parsed
                    // without forcing a kind. Relative results are combined below, and that Uri
                    // resolution also collapses "..".
                    Uri up = new Uri(p, UriKind.RelativeOrAbsolute);
                    // For an absolute UNC Uri, resolving against bp yields that UNC location
                    // itself, returned as its local path.
                    if (up.IsAbsoluteUri && up.IsUnc) {
                        p = new Uri(bp, up).LocalPath;
                    } else {
                        combine = true;
                    }
                }

                if (combine) {
                    p = new Uri(bp, p).LocalPath;
                }
            }
            // Rooted paths skip all of the above and come back exactly as stored in Path.
            return p;
        }
    }

    /// <summary>
    /// ラスタ情報の共有クラス(データのやり取りのみを行う)
    /// </summary>
    public class ConverterRasterInfo {
        /// <summary>
        /// 画像種類
        /// </summary>
        public string ImageType = "";
        /// <summary>
        /// バッファー
        /// </summary>
        public byte[] Blob = null;

        /// <summary>
        /// 配置座標
        /// </summary>
        public dcRotatedRect2D Placement = new dcRotatedRect2D();

        /// <summary>
        /// 透明画像かどうか
        /// </summary>
        public bool IsTransparent = false;
        /// <summary>
        /// 単一色画像かどうか
        /// </summary>
        public bool IsUniColor = false;
        /// <summary>
        /// レイヤー
        /// </summary>
        public uint Layer;
        /// <summary>
        /// ユーザーレイヤー
        /// </summary>
        public uint UserLayer0 = 0;
    }
}
