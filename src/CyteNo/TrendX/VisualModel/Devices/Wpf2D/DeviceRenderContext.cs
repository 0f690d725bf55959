/*
 * Hands out frozen SolidColorBrush values cached by color, guarding the cache with a spin lock.
 * CreateSolidColorBrush takes the lock and creates the cache on first use. DestroyResources takes
 * the same lock, disposes the cache and clears the field, so a later request builds a fresh cache.
 * CreateResources does nothing.
 */
using System.Windows.Media;
using System.Threading;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
    /// <summary>
    /// WPF2D用デバイスレンダリングコンテキスト。
    /// </summary>
    public sealed class DeviceRenderContext : DeviceRenderContextBase
    {

        /// <summary>
        /// WPF2D用デバイスレンダリングコンテキストを初期化する。
        /// </summary>
        public DeviceRenderContext()
        {
            // Passing false turns off thread-owner tracking for the spin lock.
            _spinLock = new SpinLock(false);
        }

        /// <summary>
        /// SpinLock is a mutable struct passed by ref, so this field must stay non-readonly and
        /// must never be copied, or callers would lock a copy.
        /// </summary>
        private SpinLock _spinLock;

        ResourceCacher<Color, SolidColorBrushValue> _brushCache;

        /// <summary>
        /// リソースを作成する。
        /// </summary>
        public override void CreateResources()
        {

        }

        /// <summary>
        /// リソースを破棄する。
        /// </summary>
        public override void DestroyResources()
        {
            // Despite its name, LockResources runs the cache teardown while holding the spin lock.
            LockResources();
        }

        static SolidColorBrushValue CreateSolidColorBrushCore(Color color)
        {
            var brush = new SolidColorBrush(color);
            // Freezing makes the brush immutable, so it can be shared across threads.
            brush.Freeze();

            return new SolidColorBrushValue(brush);
        }

        void DestroyResourcesCore()
        {
            if (_brushCache != null)
            {
                _brushCache.Dispose();
                _brushCache = null;
            }
        }

        SolidColorBrushValue GetSolidColorBrushCore(Color color)
        {
            // Runs only under the spin lock, so two callers cannot both create the cache; the
            // cache is rebuilt lazily after DestroyResources nulls it.
            if (_brushCache == null)
            {
                //Create cache.
                _brushCache = new ResourceCacher<Color, SolidColorBrushValue>(10, curKey =>
                {

                    return CreateSolidColorBrushCore(curKey);
                });
            }

            return _brushCache.GetValue(color, null);
        }

        void LockResources()
        {
            LockUtility.Lock(ref _spinLock,
            DestroyResourcesCore);
        }

        /// <summary>
        /// Created object must disposed.　
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public SolidColorBrushValue CreateSolidColorBrush(Color color)
        {
            return LockUtility.Lock(ref _spinLock, () =>
            {
                return GetSolidColorBrushCore(color);
            });
        }

    }
}
