/*
 * Turns camera, plan, floor and layer items of a model into small flat records for export, and
 * sets up the exporter's static file-dialog and command settings. Each record type has a static
 * factory that looks its item up by ID in the matching model map, returns null when the lookup
 * yields nothing or the item is unusable, and passes the item's name through TruncateGraphemes. A
 * tolerance-based Vector3 comparer is kept in the shared planeCache field. Four helpers expose
 * record lists as plain enumerables.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D
{
    public sealed partial class ArenaX3DModelExporter
    {
        #region 内部クラス

        /// <summary>
        /// 視点情報を管理するクラス
        /// </summary>
        private sealed class CameraRecord
        {
            /// <summary>
            /// ID
            /// </summary>
            public uint CameraKey;

            /// <summary>
            /// フロアキー
            /// </summary>
            public uint FloorKey;

            /// <summary>
            /// 名前
            /// </summary>
            public string Name;

            /// <summary>
            /// 原点座標
            /// </summary>
            public Vector3 Origin;

            /// <summary>
            /// 視線方向
            /// </summary>
            public Vector2 Rotation;

            /// <summary>
            /// 視点属性
            /// </summary>
            public CameraControlKind ControlKind;

            /// <summary>
            /// フラグ
            /// </summary>
            public ushort Flags;

            /// <summary>
            /// インスタンス作成を伴う視点情報の作成処理
            /// </summary>
            /// <param name="ID">視点インスタンスID</param>
            /// <param name="model">モデル</param>
            /// <returns>視点情報のインスタンス</returns>
            public static CameraRecord FromCamera(uint ID, ModelExtension3D model)
            {
                // A null result from the camera map lookup means there is nothing to export for
                // this ID, so the factory returns null instead of throwing.
                var cameraItem = ((MapBase<CameraItem>)model.CameraMap)[ID];
                if ((object)cameraItem == null)
                {
                    return null;
                }
                // A camera is only exported when its FloorKey names an existing floor in the
                // model's FloorMap; a camera pointing at a missing floor falls through to the null
                // return at the end.
                if (((ObservableDictionary<uint, FloorItem>)model.FloorMap).ContainsKey(cameraItem.FloorKey))
                {
                    string name = ArenaX3DModelExporter.TruncateGraphemes(cameraItem.Name, "");
                    // The control kind starts at CameraControlKind.None6 and only gains flags, so
                    // any control type other than azimuth-and-elevation keeps exactly None6.
                    CameraControlKind attribute = CameraControlKind.None6;
                    switch (cameraItem.ControlType)
                    {
                        case CameraControlType.ControlAzimuthOnly:
                            {
                                break;
                            }
                        // Azimuth-and-elevation ORs the Default flag onto the None6 starting value
                        // rather than replacing it, so both sets of bits are present in the
                        // result.
                        case CameraControlType.ControlAzimuthAndElevation:
                            {
                                attribute |= CameraControlKind.Default;
                                break;
                            }
                    }
                    // Yaw and pitch are packed into a Vector2 as (X = yaw, Y = pitch); Flags is
                    // not set here and keeps its default of zero.
                    return new CameraRecord
                    {
                        CameraKey = ID,
                        FloorKey = cameraItem.FloorKey,
                        Name = name,
                        Origin = cameraItem.Origin,
                        Rotation = new Vector2(cameraItem.Yaw, cameraItem.Pitch),
                        ControlKind = attribute
                    };
                }
                // Reached only when the camera's floor key is not in FloorMap.
                return null;
            }
        }

        /// <summary>
        /// 平面情報を定義する内部クラス
        /// </summary>
        private sealed class PlanRecord
        {
            /// <summary>
            /// ID
            /// </summary>
            public uint PlanKey;

            /// <summary>
            /// 名前
            /// </summary>
            public string Name;

            /// <summary>
            /// 原点座標
            /// </summary>
            public Vector3 Origin;

            /// <summary>
            /// 図形の方向ベクトル
            /// </summary>
            public Vector2 Rotation;

            /// <summary>
            /// 図形のサイズ
            /// </summary>
            public Vector2 Range;

            /// <summary>
            /// 図形の向き（壁であれば1、床・天井であれば0）
            /// </summary>
            public int Orientation;

            /// <summary>
            /// フラグ
            /// </summary>
            public ushort Flags;

            /// <summary>
            /// インスタンス作成を伴う生成処理
            /// </summary>
            /// <param name="ID">平面アイテムのID</param>
            /// <param name="model">モデル</param>
            /// <returns>平面情報</returns>
            public static PlanRecord FromPlan(uint ID, ModelExtension3D model)
            {
                // Plans whose lookup is null, or whose width or height is tiny per
                // RealType.IsTiny, are dropped by returning null, so callers must skip null
                // records.
                var planItem = ((MapBase<PlanItem>)model.PlanMap)[ID];
                if ((object)planItem == null)
                {
                    return null;
                }
                if (RealType.IsTiny(planItem.Range.X))
                {
                    return null;
                }
                if (RealType.IsTiny(planItem.Range.Y))
                {
                    return null;
                }
                string name = ArenaX3DModelExporter.TruncateGraphemes(planItem.Name, "");
                // The 45 degree threshold is converted to radians because Pitch is compared in
                // radians below.
                double epsilon = AngleType.ToRadian(45.0);
                int orientation;
                // A pitch strictly inside ±45 degrees (about ±0.785 rad) gives orientation 1,
                // otherwise 0. Example: pitch 0.3 rad gives 1, while pitch π/2 (about 1.571 rad)
                // or exactly 0.785 rad or more gives 0.
                if (planItem.Pitch > -epsilon && planItem.Pitch < epsilon)
                {
                    orientation = 1;
                }
                else
                {
                    orientation = 0;
                }
                // Rotation packs yaw into X and pitch into Y, the same layout as the camera
                // record.
                return new PlanRecord
                {
                    PlanKey = ID,
                    Name = name,
                    Origin = planItem.Origin,
                    Rotation = new Vector2(planItem.Yaw, planItem.Pitch),
                    Range = planItem.Range,
                    Orientation = orientation
                };
            }
        }

        /// <summary>
        /// フロアアイテム情報
        /// </summary>
        private sealed class FloorRecord
        {
            /// <summary>
            /// ID
            /// </summary>
            public uint FloorKey;

            /// <summary>
            /// 名前
            /// </summary>
            public string Name;

            /// <summary>
            /// 矩形範囲
            /// </summary>
            public Rect2D Bounds;

            /// <summary>
            /// ビットマップイメージのデータ
            /// </summary>
            public BitmapImageData ImageData;

            public ushort Depth;

            public ushort Level;

            public ushort Tag2;

            /// <summary>
            /// 縦横比
            /// </summary>
            public double AspectRatio
            {
                get
                {
                    // With no image data the ratio defaults to 1.0.
                    if ((object)this.ImageData == null)
                    {
                        return 1.0;
                    }
                    // The ratio is image height over width. Example: a 200 by 100 image (X = 200,
                    // Y = 100) gives 0.5.
                    return this.ImageData.ImageSize.Y / this.ImageData.ImageSize.X;
                }
            }

            /// <summary>
            /// 生成
            /// </summary>
            /// <param name="ID">フロアアイテムのID</param>
            /// <param name="model">モデル</param>
            /// <returns>生成情報</returns>
            public static FloorRecord FromFloor(uint ID, ModelExtension3D model)
            {
                // Unlike the camera factory, a floor needs no other item to exist; only a null
                // lookup returns null.
                var floorItem = ((MapBase<FloorItem>)model.FloorMap)[ID];
                if ((object)floorItem == null)
                {
                    return null;
                }
                string name = ArenaX3DModelExporter.TruncateGraphemes(floorItem.Name, "");
                Rect2D bounds = floorItem.Bounds;
                BitmapImageData imageData = floorItem.ImageData;
                // A floor whose bounds are empty or have a tiny width or height is still exported,
                // but with its bounds reset to Rect2D.Empty and its image replaced.
                if (bounds.IsEmpty
                    || RealType.IsTiny(bounds.Size.X)
                    || RealType.IsTiny(bounds.Size.Y))
                {
                    bounds = Rect2D.Empty;
                    // The image is swapped for a BitmapImageData built from a null byte array, so
                    // ImageData stays non-null and AspectRatio then reads that object's ImageSize
                    // instead of taking the 1.0 default.
                    imageData = new BitmapImageData((byte[])null);
                }
                return new FloorRecord
                {
                    FloorKey = ID,
                    Name = name,
                    Bounds = bounds,
                    ImageData = imageData
                };
            }
        }

        /// <summary>
        /// レイヤー情報を定義する内部クラス
        /// </summary>
        private sealed class ImageEntry
        {
            /// <summary>
            /// ID
            /// </summary>
            public uint LayerKey;

            /// <summary>
            /// 名前
            /// </summary>
            public string Name;

            /// <summary>
            /// インデックス
            /// </summary>
            public ushort Index;

            /// <summary>
            /// 生成
            /// </summary>
            /// <param name="ID">レイヤーアイテムのID</param>
            /// <param name="model">モデル</param>
            /// <returns>生成情報</returns>
            public static ImageEntry FromLayer(uint ID, Model model)
            {
                // This factory takes a plain Model rather than ModelExtension3D because it only
                // needs LayerMap.
                var layerItem = ((MapBase<LayerItem>)model.LayerMap)[ID];
                if ((object)layerItem == null)
                {
                    return null;
                }
                string name = ArenaX3DModelExporter.TruncateGraphemes(layerItem.Name, "");
                // Index is left at zero here.
                return new ImageEntry
                {
                    LayerKey = ID,
                    Name = name
                };
            }
        }

        /// <summary>
        /// Vector3用の IEqualityComparer実装 クラス
        /// </summary>
        private sealed class PlaneCache : IEqualityComparer<Vector3>
        {
            /// <summary>
            /// Vector3を比較するための許容誤差
            /// </summary>
            private static readonly double Epsilon = 1.0E-6f;

            #region IEqualityComparer<Vector3> メンバー

            /// <summary>
            /// Two vectors are equal when every component of b - a is within about 1e-6. Example:
            /// (1, 2, 3) and (1.0000005, 2, 3) compare equal, but (1, 2, 3) and (1.00001, 2, 3) do
            /// not.
            /// </summary>
            bool IEqualityComparer<Vector3>.Equals(Vector3 a, Vector3 b)
            {
                Vector3 vector = b - a;
                // The tolerance check uses <=, so a difference of exactly Epsilon still counts as
                // equal.
                if (System.Math.Abs(vector.X) <= Epsilon
                    && System.Math.Abs(vector.Y) <= Epsilon
                    && System.Math.Abs(vector.Z) <= Epsilon)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The hash XORs the three component hashes, so vectors whose components are the same
            /// values in a different order, such as (1, 2, 3) and (3, 2, 1), get the same hash.
            /// </summary>
            int IEqualityComparer<Vector3>.GetHashCode(Vector3 vec)
            {
                return vec.X.GetHashCode() ^ vec.Y.GetHashCode() ^ vec.Z.GetHashCode();
            }

            #endregion
        }

        #endregion

        #region 静的メソッド

        /// <summary>
        /// 頂点リストを列挙可能な形で返す
        /// </summary>
        /// <param name="vtx">頂点のリスト</param>
        /// <returns>頂点の列挙</returns>
        private static IEnumerable<FaceRecord2> ToVertexEnumerable(List<FaceRecord2> vtx)
        {
            // The list is returned as is, typed as IEnumerable; the same holds for the three
            // helpers below.
            return vtx;
        }

        /// <summary>
        /// 面リストを列挙可能な形で返す
        /// </summary>
        /// <param name="vtx">面のリスト</param>
        /// <returns>面の列挙</returns>
        private static IEnumerable<FaceEntry> ToFaceEnumerable(List<FaceEntry> vtx)
        {
            return vtx;
        }

        /// <summary>
        /// 辺リストを列挙可能な形で返す
        /// </summary>
        /// <param name="vtx">辺のリスト</param>
        /// <returns>辺の列挙</returns>
        private static IEnumerable<EdgeEntry> ToEdgeEnumerable(List<EdgeEntry> vtx)
        {
            return vtx;
        }

        /// <summary>
        /// 三角形リストを列挙可能な形で返す
        /// </summary>
        /// <param name="vtx">三角形のリスト</param>
        /// <returns>三角形の列挙</returns>
        private static IEnumerable<LightEntry> ToTriangleEnumerable(List<LightEntry> vtx)
        {
            return vtx;
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// インスタンスを初期化する静的コンストラクタ
        /// </summary>
        static ArenaX3DModelExporter()
        {
            // The static constructor runs once before the type is first used, creating the single
            // comparer stored in planeCache.
            planeCache = new PlaneCache();
            // The filter string uses the "description|pattern" form that file dialogs expect, and
            // FileExtension matches the *.dae pattern.
            FileFilterName = "ArenaX3D file format (.dae)|*.dae";
            FileExtension = ".dae";
            DialogTitle = "ArenaX3DModelExport";
            // The command uses the dialog title as its name and ArenaX3DModelExporter as its owner
            // type, and its display text is the Japanese string given here.
            Command = new RoutedUICommand("ArenaX3Dモデルをエクスポートします", DialogTitle, typeof(ArenaX3DModelExporter));
        }

        #endregion
    }
}
