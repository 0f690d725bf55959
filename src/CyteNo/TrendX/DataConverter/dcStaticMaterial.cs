using System;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// 単色プリセット
    /// </summary>
    [Serializable]
    public sealed class dcSolidMaterial : dcMaterial
    {
        /// <summary>
        /// ＡＡＲＲＧＧＢＢ形式
        /// </summary>
        private uint _color = 0xFF808080;

        /// <summary>
        /// コンストラクタ  
        /// </summary>
        public dcSolidMaterial()
        {
        }

        /// <summary>
        /// コンストラクタ  
        /// </summary>
        /// <param name="color">ＡＡＲＲＧＧＢＢ形式</param>
        public dcSolidMaterial(uint color)
            : base(true)
        {
            _color = color;
        }

        /// <summary>
        /// ＡＡＲＲＧＧＢＢ形式 
        /// </summary>
        public uint Color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    /// <summary>
    /// 傾斜プリセット
    /// </summary>
    [Serializable]
    public sealed class dcGradient2DMaterial : dcMaterial
    {
        /// <summary>
        /// 傾斜の種別
        /// </summary>
        private dcGradient2DMaterialType _gradientType;

        /// <summary>
        /// 基準色　不透明度は表現されない
        /// </summary>
        private uint _baseColor = 0;

        /// <summary>
        /// 基準色　不透明度は表現されない
        /// </summary>
        public uint BaseColor
        {
            get { return _baseColor; }
            set { _baseColor = value; }
        }

        /// <summary>
        /// 頂点色　不透明度は表現されない
        /// </summary>
        private uint _peakColor = 0;

        /// <summary>
        /// 頂点色　不透明度は表現されない
        /// </summary>
        public uint PeakColor
        {
            get { return _peakColor; }
            set { _peakColor = value; }
        }

        /// <summary>
        /// 傾斜頂点位置　0f &lt;= PeakPosition &lt;= 1f の値をとる
        /// </summary>
        private float _peakPosition;

        /// <summary>
        /// 傾斜頂点位置　0f &lt;= PeakPosition &lt;= 1f の値をとる
        /// </summary>
        public float PeakPosition
        {
            get { return _peakPosition; }
            set { _peakPosition = value; }
        }

        /// <summary>
        /// 傾斜方向[rad]　正と負の軸について右手系で考える
        /// </summary>
        private double _direction = 0;

        /// <summary>
        /// 傾斜方向[rad]　正と負の軸について右手系で考える
        /// </summary>
        public double Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public dcGradient2DMaterial()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="gradientType"></param>
        /// <param name="baseColor"></param>
        /// <param name="peakColor"></param>
        /// <param name="peakPosition"></param>
        /// <param name="direction"></param>
        public dcGradient2DMaterial(dcGradient2DMaterialType gradientType, uint baseColor, uint peakColor, float peakPosition, double direction)
            : base(true)
        {
            _gradientType = gradientType;
            _baseColor = baseColor;
            _peakColor = peakColor;
            _peakPosition = peakPosition;
            _direction = direction;
        }

        /// <summary>
        /// 傾斜の種別
        /// </summary>
        public dcGradient2DMaterialType GradientType
        {
            get { return _gradientType; }
            set { _gradientType = value; }
        }
    }

    /// <summary>
    /// 周期プリセット・直線プリセット
    /// </summary>
    [Serializable]
    public sealed class dcLines2DMaterial : dcMaterial
    {
        /// <summary>
        /// 直線・周期を定義する構造体
        /// </summary>
        [Serializable]
        public struct Line
        {
            /// <summary>
            /// ペンの太さ
            /// </summary>
            private uint _penThickness;

            /// <summary>
            /// ペンの太さ
            /// </summary>
            public uint PenThickness
            {
                get { return _penThickness; }
                set { _penThickness = value; }
            }

            /// <summary>
            /// 点線種別
            /// </summary>
            private uint _penDashStyle;

            /// <summary>
            /// 点線種別
            /// </summary>
            public uint PenDashStyle
            {
                get { return _penDashStyle; }
                set { _penDashStyle = value; }
            }

            /// <summary>
            /// ペンの色　不透明度は表現されない
            /// </summary>
            private uint _penColor;

            /// <summary>
            /// ペンの色　不透明度は表現されない
            /// </summary>
            public uint PenColor
            {
                get { return _penColor; }
                set { _penColor = value; }
            }

            /// <summary>
            /// 原点
            /// </summary>
            private dcVector2 _origin;

            /// <summary>
            /// 原点
            /// </summary>
            public dcVector2 Origin
            {
                get { return _origin; }
                set { _origin = value; }
            }

            /// <summary>
            /// 主傾斜方向[rad] 正と負の軸について右手系で考える
            /// </summary>
            private double _direction;

            /// <summary>
            /// 主傾斜方向[rad] 正と負の軸について右手系で考える
            /// </summary>
            public double Direction
            {
                get { return _direction; }
                set { _direction = value; }
            }

            /// <summary>
            /// ピッチ[m] 0.0であれば直線を描画 鉛直方向に平行移動した線を重ね書きする
            /// </summary>
            private double _pitch;

            /// <summary>
            /// ピッチ[m] 0.0であれば直線を描画、鉛直方向に平行移動した線を重ね書きする
            /// </summary>
            public double Pitch
            {
                get { return _pitch; }
                set { _pitch = value; }
            }
        }

        /// <summary>
        /// 図面の世界に予め釣り合った拡大率で描画するか
        /// </summary>
        private bool _isWorldScale;

        /// <summary>
        /// 図面の世界に予め釣り合った拡大率で描画するか
        /// </summary>
        public bool IsWorldScale
        {
            get { return _isWorldScale; }
            set { _isWorldScale = value; }
        }

        /// <summary>
        /// 直線・周期を定義する構造体
        /// </summary>
        private Line[] _lines;

        /// <summary>
        /// 直線・周期を定義する構造体
        /// </summary>
        public Line[] Lines
        {
            get { return _lines; }
            set { _lines = value; }
        }

        /// <summary>
        /// 主傾斜方向[rad] 正と負の軸について右手系で考える
        /// </summary>
        private double _direction;

        /// <summary>
        /// 主傾斜方向[rad] 正と負の軸について右手系で考える
        /// </summary>
        public double Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        /// <summary>
        /// 原点の参照系
        /// </summary>
        private dcMaterialUnits _originUnits = dcMaterialUnits.Relative;

        /// <summary>
        /// 原点
        /// </summary>
        private dcVector2 _origin;

        /// <summary>
        /// 原点の参照系
        /// </summary>
        public dcMaterialUnits OriginUnits
        {
            get { return _originUnits; }
            set { _originUnits = value; }
        }

        /// <summary>
        /// 原点
        /// </summary>
        public dcVector2 Origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isWorldScale"></param>
        /// <param name="lines"></param>
        /// <param name="direction"></param>
        /// <param name="originUnits"></param>
        /// <param name="origin"></param>
        public dcLines2DMaterial(bool isWorldScale, dcLines2DMaterial.Line[] lines, double direction, dcMaterialUnits originUnits, dcVector2 origin)
            : base(true)
        {
            IsWorldScale = isWorldScale;
            Lines = lines;
            Direction = direction;
            OriginUnits = originUnits;
            Origin = origin;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public dcLines2DMaterial()
        {
        }
    }
}
