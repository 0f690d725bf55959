using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
    /// <summary>
    /// Owns the lazily built marker and line-end path caches. Both are created on first request and
    /// disposed together by DestroyResources.
    /// </summary>
    public sealed class DeviceRenderContext : DeviceRenderContextBase
    {
        /// <summary>
        /// Stays null until the first GetMarkerDeviceGeometry call and returns to null after
        /// ReleaseCachedResources.
        /// </summary>
        private MarkerPathCache markerPathCache = null;
        private TerminalPathCache terminalPathCache = null;
        /// <summary>
        /// <see cref="markerPathCache"/> と <see cref="terminalPathCache"/>
        /// に対する遅延初期化時の同期的なアクセスのためのオブジェクトです。
        /// </summary>
        private object syncRoot = new object();
        /// <summary>
        /// <see cref="markerPathCache"/>
        /// に対する遅延初期化時の同期的なアクセスのためのフラグです。
        /// </summary>
        private bool markerPathCacheInitialized = false;
        /// <summary>
        /// <see cref="terminalPathCache"/>
        /// に対する遅延初期化時の同期的なアクセスのためのフラグです。
        /// </summary>
        private bool terminalPathCacheInitialized = false;

        /// <summary>
        /// 描画に使用されるリソースを作成します。
        /// </summary>
        public override void CreateResources()
        {
        }

        /// <summary>
        /// <see cref="CreateResources"/> メソッドで作成されたリソースを破棄します。
        /// </summary>
        public override void DestroyResources()
        {
            // CreateResources allocates nothing, so the only resources to free are the lazily
            // initialised caches.
            this.ReleaseCachedResources();
        }

        /// <summary>
        /// 遅延初期化で生成したリソースを解放します。
        /// </summary>
        private void ReleaseCachedResources()
        {
            // The lock is the same syncRoot that EnsureInitialized uses, so a release cannot
            // interleave with a lazy initialisation.
            lock (syncRoot)
            {
                if (markerPathCache != null)
                {
                    markerPathCache.Dispose();
                    markerPathCache = null;
                }

                if (terminalPathCache != null)
                {
                    terminalPathCache.Dispose();
                    terminalPathCache = null;
                }

                // The flags must be cleared as well, or EnsureInitialized would treat the nulled
                // fields as already built and never recreate them.
                terminalPathCacheInitialized = markerPathCacheInitialized = false;
            }
        }

        /// <summary>
        /// 指定された事前定義済みマーカーのデバイス依存のジオメトリを取得します。
        /// </summary>
        /// <param name="type">マーカーの種類です。</param>
        /// <returns></returns>
        public GraphicsPath GetMarkerDeviceGeometry ( MarkerType type )
        {
            // EnsureInitialized with a flag and a lock builds the cache exactly once across
            // threads, using its parameterless constructor.
            LazyInitializer.EnsureInitialized ( ref markerPathCache, ref markerPathCacheInitialized, ref syncRoot );
            return markerPathCache.GetMarkerPath ( type );
        }

        /// <summary>
        /// 事前定義済みの終端記号のデバイス依存のジオメトリを取得します。
        /// </summary>
        /// <param name="type">終端記号の種類です。</param>
        /// <param name="clips">線がこの終端記号と重なる部分をヌキ取るかどうかを取得するための変数です。</param>
        /// <param name="fills">この終端記号が線の端部かどうかを取得するための変数です。</param>
        /// <returns></returns>
        public GraphicsPath GetTerminalDeviceGeometry ( TerminalType type, out bool clips, out bool fills )
        {
            // Builds the terminal cache on first use, independently of the marker cache, with the
            // same lock.
            LazyInitializer.EnsureInitialized ( ref terminalPathCache, ref terminalPathCacheInitialized, ref syncRoot );
            return terminalPathCache.GetTerminalPath ( type, out clips, out fills );
        }

        /// <summary>
        /// 指定された色で塗りつぶすためのブラシを作成します。
        /// </summary>
        /// <param name="color">ブラシの色です。</param>
        /// <returns></returns>
        private static SolidBrushValue CreateSolidBrushCore ( Color color )
        {
            // A new GDI+ brush is created on every call. The caller owns it through the returned
            // SolidBrushValue and must dispose that wrapper.
            SolidBrush brush = new SolidBrush ( color );
            return new SolidBrushValue ( brush );
        }

        /// <summary>
        /// 指定された色で塗りつぶすためのブラシを作成します。
        /// </summary>
        /// <param name="color">ブラシの色です。</param>
        /// <returns></returns>
        public SolidBrushValue CreateSolidBrush ( Color color )
        {
            return CreateSolidBrushCore ( color );
        }
    }

    /// <summary>
    /// <see cref="SolidBrush"/> を保持するリソースキャシャを操作するメソッドを提供します。
    /// </summary>
    public sealed class SolidBrushValue : ResourceCacherValue
    {
        /// <summary>
        /// 指定された <see cref="SolidBrush"/> からリソース値を初期化し、新しいインスタンスを作成します。
        /// </summary>
        /// <param name="value"></param>
        internal SolidBrushValue ( SolidBrush value )
        {
            Value = value;
        }

        /// <summary>
        /// 内部に保持された <see cref="SolidBrush"/> を取得します。
        /// </summary>
        public SolidBrush Value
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
        /// 保持された <see cref="SolidBrush"/> リソースを解放します。
        /// </summary>
        /// <param name="disposing">マネージリソースの解放中に YES です。マネージリソース解放中以外に NO です。</param>
        protected override void Dispose ( bool disposing )
        {
            // The brush is disposed only on an explicit dispose. It is nulled so that a second
            // call does nothing.
            if ( disposing && null != this.Value )
            {
                this.Value.Dispose();
                this.Value = null;
            }
        }

        /// <summary>
        /// 保持された <see cref="SolidBrush"/> を表すフィールドです。
        /// </summary>
        private SolidBrush brush;
    }
}
