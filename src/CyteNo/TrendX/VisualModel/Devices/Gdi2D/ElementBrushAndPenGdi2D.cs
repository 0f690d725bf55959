using System;
using System.Diagnostics;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
    /// <summary>
    /// GDI を基にした要素の描画で使用されるブラシとペンを結合して表します。
    /// このクラスは継承できません。
    /// </summary>
    [DebuggerDisplay ( "Brush = {Brush}, Pen = {Pen}" )]
    public sealed class ElementBrushAndPenGdi2D : IDisposable
    {
        private bool disposed = false;
        private ElementBrushGdi2D brush = null;
        private ElementPenGdi2D pen = null;

        /// <summary>
        /// 新しい <see cref="ElementBrushAndPenGdi2D"/> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="brush">要素の描画に使用される GDI の <see cref="ElementBrushGdi2D"/> です。</param>
        /// <param name="pen">要素の描画に使用される GDI の <see cref="ElementPenGdi2D"/> です。</param>
        internal ElementBrushAndPenGdi2D ( ElementBrushGdi2D brush, ElementPenGdi2D pen )
        {
            this.Brush = brush;
            this.Pen = pen;
        }

        /// <summary>
        /// 要素の描画に使用される GDI の <see cref="ElementBrushGdi2D"/> を取得します。
        /// </summary>
        public ElementBrushGdi2D Brush
        {
            get
            {
                return brush;
            }
            private set
            {
                brush = value;
            }
        }

        /// <summary>
        /// 要素の描画に使用される GDI の <see cref="ElementPenGdi2D"/> を取得します。
        /// </summary>
        public ElementPenGdi2D Pen
        {
            get
            {
                return pen;
            }
            private set
            {
                pen = value;
            }
        }

        /// <summary>
        /// このクラスによって使用されるリソースを解放します。
        /// </summary>
        /// <param name="disposing">マネージリソースの解放中には true です。マネージリソースの解放中以外は false です。</param>
        private void Dispose ( bool disposing )
        {
            // Brush and pen are managed wrappers, so nothing is freed on a finalizer path.
            if ( disposing == false )
            {
                return;
            }

            // ブラシ
            {
                if ( this.Brush != null )
                {
                    this.Brush.Dispose();
                    this.Brush = null;
                }
            }

            // ペン
            {
                // The pen is disposed after the brush, and each is nulled so that it is never
                // disposed twice.
                if ( this.Pen != null )
                {
                    this.Pen.Dispose();
                    this.Pen = null;
                }
            }
        }

        /// <summary>
        /// このクラスのインスタンスによって使用されるすべてのリソースを解放し、
        /// <see cref="ElementBrushGdi2D.Dispose()"/> と <see cref="ElementPenGdi2D.Dispose()"/> メソッド
        /// が呼び出された状態になります。
        /// </summary>
        public void Dispose ()
        {
            // The flag makes repeated Dispose calls harmless.
            if ( this.disposed == false )
            {
                this.disposed = true;
                this.Dispose ( true );
                GC.SuppressFinalize ( this );
            }
        }
    }
}
