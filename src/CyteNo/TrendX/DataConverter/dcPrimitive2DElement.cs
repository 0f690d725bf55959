using System;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// 2次元基本要素：点
    /// </summary>
    [Serializable]
    public class dcDot2DElement : dcElement
    {
        /// <summary>
        /// PenColor
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 点の座標
        /// </summary>
        public dcVector2 Point;

        /// <summary>
        /// 点の描画方法
        /// </summary>
        public dcMarkerType MarkerType = dcMarkerType.Cross;
    }

    /// <summary>
    /// 2次元基本要素：マーカー
    /// </summary>
    [Serializable]
    public class dcMarker2DElement : dcElement
    {
        /// <summary>
        /// マーカーの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// マーカーの挿入座標
        /// </summary>
        public dcVector2 Point;

        /// <summary>
        /// マーカーの大きさ[px]
        /// </summary>
        public double Size;

        /// <summary>
        /// マーカーの方向[rad]
        /// </summary>
        public double Angle;

        /// <summary>
        /// マーカーの種類
        /// </summary>
        public dcMarkerType MarkerType = dcMarkerType.Cross;
    }

    /// <summary>
    /// 2次元基本要素：直線
    /// </summary>
    [Serializable]
    public class dcLine2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 2次元直線
        /// </summary>
        public dcLine2D Line;
    }

    /// <summary>
    /// 2次元基本要素：弧
    /// </summary>
    [Serializable]
    public class dcArc2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 2次元円弧
        /// </summary>
        public dcArc2D Arc;
    }

    /// <summary>
    /// 2次元基本要素：円
    /// </summary>
    [Serializable]
    public class dcCircle2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 図形の内部をどのように塗りつぶすか
        /// </summary>
        public dcMaterial Material;

        /// <summary>
        /// 2次元円
        /// </summary>
        public dcCircle2D Circle;
    }

    /// <summary>
    /// 2次元基本要素：楕円
    /// </summary>
    [Serializable]
    public class dcEllipse2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 図形の内部をどのように塗りつぶすか
        /// </summary>
        public dcMaterial Material;

        /// <summary>
        /// 2次元楕円
        /// </summary>
        public dcEllipse2D Ellipse;
    }

    /// <summary>
    /// 2次元基本要素：楕円弧
    /// </summary>
    [Serializable]
    public class dcEllipticalArc2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 2次元楕円弧
        /// </summary>
        public dcEllipticalArc2D EllipticalArc;
    }

    /// <summary>
    /// 2次元基本要素：長方形
    /// </summary>
    [Serializable]
    public class dcRect2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 図形の内部をどのように塗りつぶすか
        /// </summary>
        public dcMaterial Material;

        /// <summary>
        /// 2次元長方形
        /// </summary>
        public dcRect2D Rect;
    }

    /// <summary>
    /// 2次元基本要素：傾斜を持つ長方形
    /// </summary>
    [Serializable]
    public class dcRotatedRect2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 図形の内部をどのように塗りつぶすか
        /// </summary>
        public dcMaterial Material;

        /// <summary>
        /// 2次元傾斜長方形
        /// </summary>
        public dcRotatedRect2D RotatedRect;
    }

    /// <summary>
    /// 2次元基本要素：ベジエ曲線
    /// </summary>
    [Serializable]
    public class dcBezier2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 2次元ベジエ曲線
        /// </summary>
        public dcBezier2D Bezier;
    }

    /// <summary>
    /// 2次元基本要素：文字列
    /// </summary>
    [Serializable]
    public class dcText2DElement : dcElement
    {
        /// <summary>
        /// 文字列の描画に用いるフォント
        /// </summary>
        public dcFont Font;

        /// <summary>
        /// 記録されている文字列
        /// </summary>
        public string Text;

        /// <summary>
        /// 文字を整列矩形の幅に合わせて自動的に調整するか否か
        /// </summary>
        public bool FitsAlignmentRect;

        /// <summary>
        /// 文字の整列に用いる格子上での位置
        /// </summary>
        public dcTextAlignment Alignment;

        /// <summary>
        /// 文字の整列基準となる矩形
        /// </summary>
        public dcRotatedRect2D AlignmentRect;
    }

    /// <summary>
    /// 2次元基本要素：折れ線
    /// </summary>
    [Serializable]
    public class dcPolyline2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 2次元折れ線
        /// </summary>
        public dcPolyline2D Polyline;
    }

    /// <summary>
    /// 2次元多角形
    /// </summary>
    [Serializable]
    public class dcPolygon2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 図形の内部をどのように塗りつぶすか
        /// </summary>
        public dcMaterial Material;

        /// <summary>
        /// 2次元多角形
        /// </summary>
        public dcPolygon2D Polygon;
    }

    /// <summary>
    /// 2次元基本要素：連続ベジエ曲線
    /// </summary>
    [Serializable]
    public class dcPolyBezier2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 2次元連続ベジエ曲線
        /// </summary>
        public dcPolyBezier2D PolyBezier;
    }

    /// <summary>
    /// 2次元基本要素：連続ベジエ曲線で境界線描画される面
    /// </summary>
    [Serializable]
    public class dcPolyBezierArea2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 図形の内部をどのように塗りつぶすか
        /// </summary>
        public dcMaterial Material;

        /// <summary>
        /// 2次元連続ベジエ曲線の囲む面（先頭端点と末尾端点は一致しなければならない）
        /// </summary>
        public dcPolyBezierArea2D PolyBezierArea;
    }

    /// <summary>
    /// 2次元基本要素：等曲率弧連続曲線
    /// </summary>
    [Serializable]
    public class dcPolyCurve2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 2次元等曲率弧連続曲線
        /// </summary>
        public dcPolyCurve2D PolyCurve;
    }

    /// <summary>
    /// 2次元基本要素：弧で境界線描画される面
    /// </summary>
    [Serializable]
    public class dcPolyCurveArea2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 図形の内部をどのように塗りつぶすか
        /// </summary>
        public dcMaterial Material;

        /// <summary>
        /// 2次元等曲率弧連続曲線の囲む面（先頭端点と末尾端点は一致しなければならない）
        /// </summary>
        public dcPolyCurveArea2D PolyCurveArea;
    }

    /// <summary>
    /// 2次元基本要素：寸法線
    /// </summary>
    [Serializable]
    public abstract class dcDimension2DElement : dcElement
    {
        /// <summary>
        /// 要素の構成部品
        /// </summary>
        public dcDimensionComponents2D Component = dcDimensionComponents2D.Standard;

        /// <summary>
        /// 寸法線の用途
        /// </summary>
        public dcDimensionPurpose Purpose;

        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected dcDimension2DElement()
        {
        }
    }

    /// <summary>
    /// 2次元寸法線要素：直線型寸法線
    /// </summary>
    [Serializable]
    public class dcLineDimension2DElement : dcDimension2DElement
    {
        /// <summary>
        /// 描画基準線
        /// </summary>
        public dcLine2D Line;

        /// <summary>
        /// 描画基準線の始点端をどのように描画するか
        /// </summary>
        public dcDimensionTerminal2DElementComponent Terminal0;

        /// <summary>
        /// 描画基準線の終点端をどのように描画するか
        /// </summary>
        public dcDimensionTerminal2DElementComponent Terminal1;

        /// <summary>
        /// 描画基準線の始点寄り余りはみ出し部
        /// </summary>
        public dcDimensionReference2DElementComponent Reference0;

        /// <summary>
        /// 描画基準線の終点寄り余りはみ出し部
        /// </summary>
        public dcDimensionReference2DElementComponent Reference1;

        /// <summary>
        /// 描画基準線の中点付近の文字枠
        /// </summary>
        public dcText2DElementComponent Text;
    }

    /// <summary>
    /// 2次元寸法線要素：円弧型寸法線
    /// </summary>
    [Serializable]
    public class dcArcDimension2DElement : dcDimension2DElement
    {
        /// <summary>
        /// 描画基準線
        /// </summary>
        public dcEllipticalArc2D EllipticalArc;

        /// <summary>
        /// 描画基準線の始点端をどのように描画するか
        /// </summary>
        public dcDimensionTerminal2DElementComponent Terminal0;

        /// <summary>
        /// 描画基準線の終点端をどのように描画するか
        /// </summary>
        public dcDimensionTerminal2DElementComponent Terminal1;

        /// <summary>
        /// 描画基準線の始点寄り余りはみ出し部
        /// </summary>
        public dcDimensionReference2DElementComponent Reference0;

        /// <summary>
        /// 描画基準線の終点寄り余りはみ出し部
        /// </summary>
        public dcDimensionReference2DElementComponent Reference1;

        /// <summary>
        /// 描画基準線の中点付近の文字枠
        /// </summary>
        public dcText2DElementComponent Text;
    }

    /// <summary>
    /// 2次元寸法線要素：引き出し寸法線
    /// </summary>
    [Serializable]
    public class dcLeaderDimension2DElement : dcDimension2DElement
    {
        /// <summary>
        /// 描画基準線　表示値の原点を端点とする
        /// </summary>
        public dcPolyline2D Polyline;

        /// <summary>
        /// 描画基準線の原点側端点をどのように描画するか
        /// </summary>
        public dcDimensionTerminal2DElementComponent Terminal;

        /// <summary>
        /// 文字枠線
        /// </summary>
        public dcDimensionTextFrame2DElementComponent TextFrame;

        /// <summary>
        /// 文字枠内表示文字列
        /// </summary>
        public dcText2DElementComponent Text;
    }

    /// <summary>
    /// 2次元基本要素：穴あり多角形
    /// </summary>
    [Serializable]
    public class dcHoledPolyCurveArea2DElement : dcElement
    {
        /// <summary>
        /// 2次元穴列線描画パラメータ
        /// </summary>
        public struct HolePen
        {
            /// <summary>
            /// 穴の境界線を表示するか否か
            /// </summary>
            private bool _isVisible;

            /// <summary>
            /// 穴の境界線を表示するか否か
            /// </summary>
            public bool IsVisible
            {
                get { return _isVisible; }
                set { _isVisible = value; }
            }

            /// <summary>
            /// 描画に用いるペンの太さ[px]
            /// </summary>
            private uint _thickness;

            /// <summary>
            /// 描画に用いるペンの太さ[px]
            /// </summary>
            public uint Thickness
            {
                get { return _thickness; }
                set { _thickness = value; }
            }

            /// <summary>
            /// 描画に用いるペンの点線種別
            /// </summary>
            private uint _dashStyle;

            /// <summary>
            /// 描画に用いるペンの点線種別
            /// </summary>
            public uint DashStyle
            {
                get { return _dashStyle; }
                set { _dashStyle = value; }
            }

            /// <summary>
            /// 描画に用いるペンの色
            /// </summary>
            private uint _color;

            /// <summary>
            /// 描画に用いるペンの色
            /// </summary>
            public uint Color
            {
                get { return _color; }
                set { _color = value; }
            }
        }

        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 図形の内部をどのように塗りつぶすか
        /// </summary>
        public dcMaterial Material;

        /// <summary>
        /// 2次元穴列線描画パラメータ
        /// </summary>
        public HolePen[] HolePens;

        /// <summary>
        /// 2次元等曲率弧連続曲線の1つが囲む領域（先頭端点と末尾端点は一致しなければならない）
        /// </summary>
        public dcHoledPolyCurveArea2D HoledPolyCurveArea;
    }
}
