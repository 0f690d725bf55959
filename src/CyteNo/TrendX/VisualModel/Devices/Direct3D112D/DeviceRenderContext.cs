/*
 * Creates, holds and releases one set of Direct3D 11, Direct3D 10.1 and Direct3D 9 devices
 * together with Direct2D, DirectWrite and WIC factories, and keeps per-context caches of
 * dash-pattern texture rows, Direct2D stroke styles and DirectWrite font faces. CreateResources
 * walks the adapters, preferred one first, and the feature level list. It skips pairs rejected by
 * IsUnsupportedAdapter, builds the three devices, checks them with
 * InteropBridge.CheckCompatibility and keeps the first pair that passes. Only after that does it
 * create the factories and the dash texture. Each cache is guarded by its own SpinLock through
 * LockUtility.Lock and is rebuilt on demand after DestroyResources. The static members
 * IsAvailable, Adapters, AdapterIndex and MaxFeatureLevel are shared by all instances; IsAvailable
 * and Adapters compute their value once and keep it.
 */
namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using CyteNo.TrendX.Framework;
    using CyteNo.TrendX.Graphics.Direct3D;
    using CyteNo.TrendX.Graphics.Direct3D9;

    /// <summary>
    /// Direct3D11-Direct2D混在描画の描画デバイスコンテキスト
    /// </summary>
    public sealed class DeviceRenderContext : DeviceRenderContextBase
    {
        /// <summary>
        /// 点線スタイルのテクスチャのサイズ
        /// </summary>
        private const int DashTextureWidth = 256;

        /// <summary>
        /// Each row of the dash texture holds one pattern. Row 0 is filled as a solid line by
        /// CreateDashStyleTextures, so rows 1 to 255 remain for patterns, and that count of 255 is
        /// the dash cache capacity.
        /// </summary>
        private const int DashTextureHeight = 256;

        /// <summary>
        /// ストロークスタイルキャッシュ設定件数
        /// </summary>
        private const int StrokeStyleCacheCount = 50;

        /// <summary>
        /// フォントフェイスキャッシュ設定件数
        /// </summary>
        private const int FontFaceCacheCount = 50;

        /// <summary>
        /// 使用を試みるDirect3D機能レベルの一覧（上位から順）
        /// </summary>
        internal static readonly FeatureLevelItem[] FeatureLevelItems = new FeatureLevelItem[]
            {
                new FeatureLevelItem((Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel)0xB100, ModelViewControlDirect3D112D.ConvertCharacters("", 17)),
                new FeatureLevelItem(Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Eleven, ModelViewControlDirect3D112D.ConvertCharacters("", 17)),
                new FeatureLevelItem(Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.TenOne, ModelViewControlDirect3D112D.ConvertCharacters("", 17)),
                new FeatureLevelItem(Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Ten, ModelViewControlDirect3D112D.ConvertCharacters("", 17)),
                new FeatureLevelItem(Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.NineThree, ModelViewControlDirect3D112D.ConvertCharacters("", 17)),
                new FeatureLevelItem(Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.NineTwo, ModelViewControlDirect3D112D.ConvertCharacters("", 17)),
            };

        /// <summary>
        /// Guards dashStyleCacheObject in GetDashTexture and DestroyDashStyleResources. SpinLock is
        /// a struct, so it has to stay a field and be passed by ref, as LockUtility.Lock takes it;
        /// a copy would not share the lock state. The false argument turns off owner-thread
        /// tracking.
        /// </summary>
        private SpinLock dashStyleLock = new SpinLock(false);

        /// <summary>
        /// 使用した点線スタイルをキャッシングして返すキャッシャー
        /// </summary>
        private ResourceCacher<FloatArrayKey, CachedEntry> dashStyleCacheObject;

        /// <summary>
        /// Guards strokeStyleCacheObject in CreateStrokeStyle and DestroyStrokeStyles; like every
        /// SpinLock it must be passed by ref.
        /// </summary>
        private SpinLock strokeStyleLock = new SpinLock(false);

        /// <summary>
        /// ストロークスタイルをキャッシングして返すキャッシャー
        /// </summary>
        private ResourceCacher<FloatArrayValue, StrokeStyleValue> strokeStyleCacheObject;

        /// <summary>
        /// Guards fontFaceCacheObject in GetFont and DestroyFontFaces; like every SpinLock it must
        /// be passed by ref.
        /// </summary>
        private SpinLock fontFaceLock = new SpinLock(false);

        /// <summary>
        /// フォントフェイスをキャッシングして返すキャッシャー
        /// </summary>
        private ResourceCacher<FontCacheKey, CachedFontFace> fontFaceCacheObject;

        /// <summary>
        /// 点線スタイルを保持するテクスチャ
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.Texture2D dashStyleTexture;

        /// <summary>
        /// 点線スタイルのリソースビュー。
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.ShaderResourceView dashStyleResourceView;

        /// <summary>
        /// 未使用のDashStyle専用テクスチャのY座標を保持するキュー
        /// </summary>
        private HashSet<int> unUsedDashStyleTextureYQueue;

        /// <summary>
        /// この描画コンテキストが使用可能かどうかのキャッシュ
        /// </summary>
        private static bool? isAvailable;

        /// <summary>
        /// Holds a boxed bool filled by LazyInitializer.EnsureInitialized in
        /// IsInsecureDirect2DClear. The field is typed object because EnsureInitialized needs a
        /// reference type, and null means the value has not been computed yet.
        /// </summary>
        private object isInsecureDirect2DClear;

        /// <summary>
        /// Holds a boxed bool filled by LazyInitializer.EnsureInitialized in IsInsecureGlyphRun;
        /// null means the value has not been computed yet.
        /// </summary>
        private object isInsecureGlyphRun;

        /// <summary>
        /// アダプター名の一覧のキャッシュ
        /// </summary>
        private static ReadOnlyCollection<string> adapterArray;

        /// <summary>
        /// Backing field of AdapterIndex. It starts at 0, so by default adapter 0 is tried first.
        /// </summary>
        private static int adapterIndex;

        /// <summary>
        /// Backing field of MaxFeatureLevel. Its default value means CreateResources tries the
        /// levels in FeatureLevelItems order.
        /// </summary>
        private static Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel maxFeatureLevel;

        /// <summary>
        /// 点線スタイルを保持するテクスチャのリソースビューを取得します。
        /// </summary>
        internal Microsoft.WindowsAPICodePack.DirectX.Direct3D11.ShaderResourceView DashStyleTexture
        {
            get
            {

                // This stays null until CreateDashStyleTextures has run, and
                // DestroyDashStyleTextures sets it back to null.
                return this.dashStyleResourceView;
            }
        }

        /// <summary>
        /// 指定したインデックスに点線スタイルのデータを書き込みます。
        /// </summary>
        /// <param name="texInfoValue">点線スタイルのテクスチャのインデックス</param>
        /// <param name="dataSource">データソース</param>
        private void WriteDataToDashStyleTexture(int texInfoValue, IEnumerable<byte> dataSource)
        {
            // The box covers one whole row: row texInfoValue, texels 0 to 255, with depth 1. For
            // example, texInfoValue 5 writes rows 5 to 6, exclusive, so only row 5.
            var destInfo =
                new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.Box
                {
                    Left = 0,
                    Right = DeviceRenderContext.DashTextureWidth,
                    Top = (uint)texInfoValue,
                    Bottom = (uint)(texInfoValue + 1),
                    Front = 0,
                    Back = 1,
                };

            // Every read of ImmediateContext wraps context11 in a new DeviceContextLock, which the
            // using block disposes right after the update.
            using (var dest = this.ImmediateContext) {

                // The row pitch is DashTextureWidth bytes because the R8UNorm format stores one
                // byte per texel, so dataSource must yield exactly 256 bytes. The depth pitch is 0
                // for a 2D texture.
                CyteNo.TrendX.Graphics.Direct3D11.ResourceUtility.UpdateSubresource<byte[]>(
                    dest.Context,
                    this.dashStyleTexture,
                    destInfo,
                    dataSource.ToArray(),
                    DeviceRenderContext.DashTextureWidth,
                    0u);
            }
        }

        /// <summary>
        /// 点線スタイルのリソースをインスタンスを作成します。
        /// </summary>
        /// <param name="curKey">キャッシュキー</param>
        /// <returns>点線スタイルのリソースインスタンスを作成できた場合は、そのインスタンス。失敗したら<see langword="null"/></returns>
        private CachedEntry CreateDashStyleInner(FloatArrayKey curKey)
        {
            // All 255 pattern rows are already taken, so no entry is created and the cacher
            // receives null.
            if (this.unUsedDashStyleTextureYQueue.Count == 0) {

                return null;
            }

            // Takes any free row from the set, since HashSet order is unspecified, and removes it
            // so no other pattern can be given the same row. The set and the row are both passed
            // to CachedEntry below.
            var index = this.unUsedDashStyleTextureYQueue.First();
            this.unUsedDashStyleTextureYQueue.Remove(index);
            // This is the centre of the row in normalized texture coordinates; width and height
            // are both 256, so dividing by the width gives the same result. Row 3, for example,
            // gives 3.5 / 256 ≈ 0.0137.
            float textureCenterX = ((float)index + 0.5f) / DeviceRenderContext.DashTextureWidth;

            // srcLen counts how many times the pattern is repeated. An odd-length pattern is
            // doubled so dashes and gaps keep alternating; for example, [3, 1, 2] gives dstLen 6
            // and srcLen 2. A pattern of 4 or fewer entries is then repeated further so the row
            // holds 8 entries; for example, [4, 2] gives srcLen 4 and [3] gives srcLen 2 × 4 = 8.
            int srcLen = 1;
            int dstLen = curKey.Values.Length;
            if (dstLen % 2 != 0) {
                srcLen *= 2;
                dstLen *= 2;
            }

            if (dstLen <= 4) {
                srcLen *= 8 / dstLen;
            }

            // The repeated pattern is followed by one extra 0, giving srcLen × Values.Length + 1
            // entries. For [4, 2] that is [4,2,4,2,4,2,4,2,0].
            var offsets = EnumerableUtility.Append(
                    Enumerable.Range(0, srcLen).SelectMany(_ => curKey.Values),
                    0f)
                .ToArray();

            // 先頭の線分の半分を末尾へ回し、線分の中央がテクスチャの開始位置になるようにする。
            var halfFirst = offsets[0] / 2f;
            // Continuing the [4, 2] example, halfFirst is 2, so the array becomes
            // [2,2,4,2,4,2,4,2,2].
            offsets[0] -= halfFirst;
            offsets[offsets.Length - 1] += halfFirst;

            // A running sum turns the segment lengths into cumulative end positions. In the
            // example the array becomes [2,4,8,10,14,16,20,22,24].
            for (int destIndex = 1; destIndex < offsets.Length; destIndex++) {
                offsets[destIndex] += offsets[destIndex - 1];
            }

            // The last entry is the total length of the row in pattern units: 24 in the example.
            // factor, 1/24, turns a length into a texture coordinate, and each texel covers 24 /
            // 256 = 0.09375 units.
            var lastInfo = offsets[offsets.Length - 1];
            var factor = 1f / lastInfo;
            var texelLength = lastInfo / DeviceRenderContext.DashTextureWidth;

            // Each texel centre is turned into a pattern position. FindIndex returns the first
            // boundary past that position, and an even index marks a dash (255) while an odd index
            // marks a gap (0). In the example, texel 0 sits at 0.047, gets index 0 and is a dash;
            // texel 30 sits at 2.86, gets index 1 and is a gap. The last centre, 255.5 ×
            // texelLength, is below the total, so a pattern with positive lengths always finds an
            // index.
            var dataArray = Enumerable.Range(0, DeviceRenderContext.DashTextureWidth)
                .Select(texIndex => (texIndex + 0.5f) * texelLength)
                .Select(ofsValue => Array.FindIndex(offsets, texOfs => texOfs > ofsValue))
                .Select(curIndex => curIndex % 2 == 0
                    ? (byte)255
                    : (byte)0);

            // The result is written into the row reserved above, and only this row changes.
            this.WriteDataToDashStyleTexture(
                    index,
                    dataArray);

            // The entry carries the free-row set, the row, the length-to-coordinate factor and the
            // row centre for the caller.
            return new CachedEntry(
                this.unUsedDashStyleTextureYQueue, index, factor, textureCenterX);
        }

        /// <summary>
        /// 点線スタイルのテクスチャリソースを作成します。
        /// </summary>
        private void CreateDashStyleTextures()
        {
            // Once the cache exists, later calls do nothing, so the texture and the free-row set
            // are built only once until DestroyDashStyleTextures clears them.
            if (this.dashStyleCacheObject != null) {

                return;
            }

            // The capacity of 255 equals the number of pattern rows, and on a cache miss the
            // cacher calls CreateDashStyleInner.
            this.dashStyleCacheObject = new ResourceCacher<FloatArrayKey, CachedEntry>(
                DeviceRenderContext.DashTextureHeight - 1,
                (FloatArrayKey curKey) =>
                    this.CreateDashStyleInner(curKey));

            // This needs D3d11Device, which is why CreateResources calls this only after a device
            // has been created.
            var device = this.D3d11Device;

            // The texture is 256×256 with one 8-bit channel, one mip level and no multisampling.
            // Shaders read it through dashStyleResourceView, and rows are written with
            // UpdateSubresource.
            this.dashStyleTexture =
                device.CreateTexture2D(
                new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.Texture2DDescription()
                {
                    Width = DeviceRenderContext.DashTextureWidth,
                    Height = DeviceRenderContext.DashTextureHeight,
                    MipLevels = 1,
                    ArraySize = 1,
                    Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R8UNorm,
                    SampleDescription = new Microsoft.WindowsAPICodePack.DirectX.Graphics.SampleDescription(1, 0),
                    BindingOptions = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.BindingOptions.ShaderResource,
                });

            this.dashStyleResourceView =
                device.CreateShaderResourceView(this.dashStyleTexture);

            // Row 0 is filled with 255 and is a solid line. It is never placed in the free set, so
            // no pattern can take it.
            this.WriteDataToDashStyleTexture(0, Enumerable.Repeat<byte>(byte.MaxValue, DeviceRenderContext.DashTextureWidth));

            // Rows 1 to 255 start out free, and CreateDashStyleInner takes rows from this set.
            var range = Enumerable.Range(1, DeviceRenderContext.DashTextureHeight - 1);

            this.unUsedDashStyleTextureYQueue = new HashSet<int>(range);
        } // private void CreateDashStyleTextures()

        /// <summary>
        /// 点線スタイルのテクスチャリソースを破棄します。
        /// </summary>
        private void DestroyDashStyleTextures()
        {
            // The view is released before the texture it was created from. Setting each member to
            // null lets this method run again and lets CreateDashStyleTextures start over.
            if ((object)this.dashStyleResourceView != null) {

                this.dashStyleResourceView.Dispose();
                this.dashStyleResourceView = null;
            }

            if ((object)this.dashStyleTexture != null) {

                this.dashStyleTexture.Dispose();
                this.dashStyleTexture = null;
            }

            if ((object)this.dashStyleCacheObject != null) {

                this.dashStyleCacheObject.Dispose();
                this.dashStyleCacheObject = null;
            }

            // Dropping the free-row set means the next CreateDashStyleTextures rebuilds every row
            // from scratch.
            this.unUsedDashStyleTextureYQueue = null;
        } // private void DestroyDashStyleTextures()

        /// <summary>
        /// 点線スタイルのリソースを作成します。
        /// </summary>
        private void CreateDashStyleResources()
        {
            this.CreateDashStyleTextures();
        }

        /// <summary>
        /// 点線スタイルのリソースを排他的に破棄します。
        /// </summary>
        private void DestroyDashStyleResources()
        {
            // This holds dashStyleLock, so teardown cannot overlap a GetDashTexture lookup on
            // another thread.
            LockUtility
            .Lock(ref this.dashStyleLock, () =>
            {
                this.DestroyDashStyleTextures();
            });
        }

        /// <summary>
        /// 点線スタイルを取得または作成後、そのスタイルを返します。
        /// </summary>
        /// <param name="dashes">点線スタイルの線分の長さ</param>
        /// <returns>点線スタイルを取得または作成できた場合は、そのスタイル。<paramref name="dashes"/>が<see langword="null"/>または空の場合は<see langword="null"/></returns>
        internal CachedEntry GetDashTexture(float[] dashes)
        {
            // A null or empty dash array returns null without taking the lock.
            if (dashes == null) {

                return null;
            }

            if (dashes.Length == 0) {

                return null;
            }

            // The lookup and any creation both run under dashStyleLock, so two threads cannot take
            // free rows at the same time. The result is null when every pattern row is in use.
            return
                LockUtility
            .Lock(ref this.dashStyleLock, () =>
                this.dashStyleCacheObject.GetValue(new FloatArrayKey(dashes)));
        }

        #region StrokeStyle

        /// <summary>
        /// ストロークスタイルのキャッシュを破棄します。
        /// </summary>
        private void DestroyStrokeStyles()
        {
            // After this, the next CreateStrokeStyle builds a new cache through
            // GetStrokeStyleInner.
            LockUtility
            .Lock(ref this.strokeStyleLock, () =>
            {
                if (this.strokeStyleCacheObject != null) {

                    this.strokeStyleCacheObject.Dispose();
                    this.strokeStyleCacheObject = null;
                }
            });
        }

        /// <summary>
        /// ストロークスタイルを作成します。
        /// </summary>
        /// <param name="curKey">キー</param>
        /// <returns>ストロークスタイル</returns>
        private StrokeStyleValue CreateStrokeStyleInner(FloatArrayValue curKey)
        {
            // A key with dash values becomes a Custom dash style offset by half the first dash,
            // the same half-dash shift that CreateDashStyleInner applies to texture rows. A key
            // with null Values becomes a Solid style with offset 0.
            Microsoft.WindowsAPICodePack.DirectX.Direct2D1.DashStyle dashStyle;
            float dashOffset;

            if (curKey.Values != null) {

                dashStyle = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.DashStyle.Custom;
                dashOffset = curKey.Values[0] / 2f;
            } else {

                dashStyle = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.DashStyle.Solid;
                dashOffset = 0f;
            }

            // Start, end and dash caps are all flat, and joins are mitred with a miter limit of
            // 10.
            var properties = new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.StrokeStyleProperties(
                Microsoft.WindowsAPICodePack.DirectX.Direct2D1.CapStyle.Flat,
                Microsoft.WindowsAPICodePack.DirectX.Direct2D1.CapStyle.Flat,
                Microsoft.WindowsAPICodePack.DirectX.Direct2D1.CapStyle.Flat,
                Microsoft.WindowsAPICodePack.DirectX.Direct2D1.LineJoin.Miter,
                10f,
                dashStyle,
                dashOffset);

            // curKey.Values is passed as the dash array, which is null for the solid case.
            var strokeStyle = this.D2dFactory.CreateStrokeStyle(properties, curKey.Values);
            return new StrokeStyleValue(strokeStyle);
        }

        /// <summary>
        /// キャッシュからストロークスタイルを取得します。
        /// </summary>
        /// <param name="dashes">点線スタイルの線分の長さ</param>
        /// <returns>ストロークスタイル</returns>
        private StrokeStyleValue GetStrokeStyleInner(float[] dashes)
        {
            // The cache is created on first use with room for 50 styles. The caller already holds
            // strokeStyleLock, so only one thread can create it.
            if (this.strokeStyleCacheObject == null) {

                this.strokeStyleCacheObject = new ResourceCacher<FloatArrayValue, StrokeStyleValue>(
                    DeviceRenderContext.StrokeStyleCacheCount,
                    (FloatArrayValue curKey) => this.CreateStrokeStyleInner(curKey));
            }

            var key = new FloatArrayValue(dashes);
            return this.strokeStyleCacheObject.GetValue(key);
        }

        /// <summary>
        /// ストロークスタイルを取得または作成後、そのスタイルを返します。
        /// </summary>
        /// <param name="dashes">点線スタイルの線分の長さ</param>
        /// <returns>ストロークスタイル。<paramref name="dashes"/>が<see langword="null"/>または空の場合は<see langword="null"/></returns>
        public StrokeStyleValue CreateStrokeStyle(float[] dashes)
        {
            // A null or empty dash array returns null without taking the lock.
            if (dashes == null) {

                return null;
            }

            if (dashes.Length == 0) {

                return null;
            }

            // The cache is created, looked up and filled under strokeStyleLock.
            return
                LockUtility
            .Lock(ref this.strokeStyleLock, () =>
                this.GetStrokeStyleInner(dashes));
        }

        #endregion

        /// <summary>
        /// Direct2Dのファクトリ
        /// </summary>
        internal Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory D2dFactory
        {
            get
            {
                return this.d2dFactory;
            }

            private set
            {
                this.d2dFactory = value;
            }
        }

        /// <summary>
        /// D2Dのファクトリを作成します。
        /// </summary>
        private void CreateD2DFactory()
        {
            // A Multithreaded factory lets Direct2D serialize calls made from several threads. The
            // debug layer is off.
            var factoryType = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactoryType.Multithreaded;
            var debugLevel = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.DebugLevel.None;

            var options = new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FactoryOptions(
                debugLevel);

            this.D2dFactory = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory.CreateFactory(factoryType, options);
        } // private void CreateD2DFactory()

        /// <summary>
        /// D2Dのファクトリを破棄します。
        /// </summary>
        private void DestroyD2DFactory()
        {
            // The cast to object makes this a reference comparison that does not depend on any ==
            // operator the type may overload; the other null checks in this class use the same
            // cast.
            if ((object)this.D2dFactory != null) {

                this.D2dFactory.Dispose();
                this.D2dFactory = null;
            }
        } // private void DestroyD2DFactory()

#region IsAvailable

        /// <summary>
        /// 対応しているOSかどうかを取得します。
        /// </summary>
        private static bool IsOperatingSystemSupported()
        {
            // The context needs Windows Vista or later; IsAvailable and CreateResources both stop
            // early on older systems.
            return TrendX.Framework.OperatingSystemUtility.IsVistaOver;
        }

        /// <summary>
        /// Tries each adapter with each feature level in FeatureLevelItems order, using temporary
        /// devices. It returns true on the first pair for which the Direct3D 11, 10.1 and 9 devices
        /// are all created and CheckCompatibility does not throw. Any exception is swallowed and
        /// the next pair is tried. Unlike CreateResources, it ignores AdapterIndex, MaxFeatureLevel
        /// and the Remote adapter flag.
        /// </summary>
        private static bool IsAvailableInner()
        {
            // The DXGI factory lists the adapters, while Direct3DEx and the null window are needed
            // to create the Direct3D 9 device.
            Microsoft.WindowsAPICodePack.DirectX.Graphics.Factory1 factory1 = null;
            Direct3DEx d3d9Ex = null;
            Win32Window win32Window = null;

            try {

                factory1 = Microsoft.WindowsAPICodePack.DirectX.Graphics.Factory1.Create();
                d3d9Ex = Direct3DEx.Create();
                win32Window = Win32Window.CreateNullWindow();

                var itemArr = DeviceRenderContext.FeatureLevelItems.Select(item => item.Value);

                // The same idx selects both the DXGI adapter and the Direct3DEx adapter passed to
                // CreateD3d9Device.
                for (int idx = 0; idx < factory1.Adapters.Count; idx++) {

                    foreach (var curFL in itemArr) {

                        var adapt = factory1.Adapters[idx];

                        if (DeviceRenderContext.IsUnsupportedAdapter(adapt, curFL)) {

                            continue;
                        }

                        Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice d3d11Device = null;
                        Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DDevice1 d3d10Device = null;
                        DeviceEx d3d9Device = null;

                        try {

                            d3d11Device = DeviceRenderContext.CreateD3d11Device(adapt, curFL);
                            d3d10Device = DeviceRenderContext.CreateD3d10Device(adapt, curFL);
                            // If any of these creations or the compatibility check throws, the
                            // empty catch lets the loop move on to the next pair.
                            d3d9Device = DeviceRenderContext.CreateD3d9Device(d3d9Ex, idx, win32Window);

                            InteropBridge.CheckCompatibility(d3d11Device, d3d9Device);
                            return true;
                        } catch {
                        } finally {

                            // The finally block disposes the temporary devices in reverse creation
                            // order on every path, including the return true above.
                            if (d3d9Device != null) {
                                d3d9Device.Dispose();
                            }

                            if (d3d10Device != null) {
                                d3d10Device.Dispose();
                            }

                            if (d3d11Device != null) {
                                d3d11Device.Dispose();
                            }
                        }
                    }
                }
            } finally {
                // The shared probe objects are disposed whether the probe returns true, returns
                // false or throws.
                if (win32Window != null) {
                    win32Window.Dispose();
                }

                if (d3d9Ex != null) {
                    d3d9Ex.Dispose();
                }

                if (factory1 != null) {
                    factory1.Dispose();
                }
            }

            return false;
        }

        /// <summary>
        /// この描画コンテキストが使用可能かどうかを取得します。
        /// </summary>
        internal static bool IsAvailable
        {
            get
            {
                // The first read runs the probe and stores the result in the static field; later
                // reads return the stored value.
                if (DeviceRenderContext.isAvailable.HasValue == false) {

                    bool flag;

                    // Before Windows Vista the result is false without any device probing.
                    if (DeviceRenderContext.IsOperatingSystemSupported() == false) {

                        flag = false;
                    } else {

                        flag = DeviceRenderContext.IsAvailableInner();
                    }

                    DeviceRenderContext.isAvailable = flag;
                }

                return DeviceRenderContext.isAvailable.Value;
            }
        }
#endregion

        /// <summary>
        /// 優先して使用するアダプターの番号。
        /// </summary>
        public static int AdapterIndex
        {
            get
            {

                // CreateResources tries this adapter first and the rest in their natural order. An
                // index with no matching adapter gives no preferred entry, so all adapters are
                // tried in order; for example, with 2 adapters and index 5 the order is 0, 1.
                return DeviceRenderContext.adapterIndex;
            }

            set
            {
                DeviceRenderContext.adapterIndex = value;
            }
        }

        /// <summary>
        /// 優先して使用するDirect3D機能レベルの上限。既定値の場合は上位から順に試します。
        /// </summary>
        public static Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel MaxFeatureLevel
        {
            get
            {

                // When this is not the default value, CreateResources tries the listed levels at
                // or below it first and the higher ones after them.
                return DeviceRenderContext.maxFeatureLevel;
            }

            set
            {

                DeviceRenderContext.maxFeatureLevel = value;
            }
        }

        /// <summary>
        /// 使用中のアダプター
        /// </summary>
        public Microsoft.WindowsAPICodePack.DirectX.Graphics.Adapter1 Adapter
        {
            get
            {

                // This is set only when CreateResources finds a working adapter and level, and it
                // is null before that.
                return this.adapter;
            }

            private set
            {

                this.adapter = value;
            }
        }

        /// <summary>
        /// Windows 7より前のOSで問題のあるアダプターかどうかを判定します。
        /// </summary>
        private static bool IsUnsupportedOnLegacyOs(Microsoft.WindowsAPICodePack.DirectX.Graphics.Adapter adapt, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel curFL)
        {
            // On Windows 7 or later this check never excludes an adapter.
            if (TrendX.Framework.OperatingSystemUtility.IsWin7Over) {

                return false;
            }

            // On older systems the adapter description is matched against two patterns, and a
            // match on either excludes the adapter.
            var adaptDesc = adapt.Description;
            var keyStr = adaptDesc.Description;

            if (Regex.Match(keyStr, ModelViewControlDirect3D112D.ConvertCharacters("", 12)).Success) {

                return true;
            }

            if (Regex.Match(keyStr, ModelViewControlDirect3D112D.ConvertCharacters("", 12)).Success) {

                return true;
            }

            return false;
        }

        /// <summary>
        /// 64ビットOS上の32ビットプロセスで問題のあるアダプターかどうかを判定します。
        /// </summary>
        private static bool IsUnsupportedOnWow64(Microsoft.WindowsAPICodePack.DirectX.Graphics.Adapter adapt, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel curFL)
        {
            // Only a 32-bit process (IntPtr.Size 4) on a 64-bit OS is checked; a 64-bit process,
            // for example, returns false at the next test.
            if (Environment.Is64BitOperatingSystem == false) {

                return false;
            }

            if (IntPtr.Size != 4) {

                return false;
            }

            // Feature levels Ten and above pass, so only the 9.x levels can be excluded here.
            if (curFL >= Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Ten) {

                return false;
            }

            var adaptDesc = adapt.Description;
            var keyStr = adaptDesc.Description;

            if (keyStr.Contains(ModelViewControlDirect3D112D.ConvertCharacters("", 12))) {

                return true;
            }

            if (keyStr.Contains(ModelViewControlDirect3D112D.ConvertCharacters("", 12))) {

                return true;
            }

            return false;
        }

        /// <summary>
        /// 機能レベル10.xで問題のあるアダプターかどうかを判定します。
        /// </summary>
        private static bool IsUnsupportedOnFeatureLevel10(Microsoft.WindowsAPICodePack.DirectX.Graphics.Adapter adapt, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel curFL)
        {
            // Only levels from Ten up to, but not including, Eleven are checked; all other levels
            // return false.
            if (curFL >= Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Eleven) {

                return false;
            }

            if (curFL < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Ten) {

                return false;
            }

            var adaptDesc = adapt.Description;
            var keyStr = adaptDesc.Description;

            // A substring match or a regex match on the adapter description excludes the pair.
            if (keyStr.Contains(ModelViewControlDirect3D112D.ConvertCharacters("", 10))) {

                return true;
            }

            return Regex.Match(keyStr, ModelViewControlDirect3D112D.ConvertCharacters("", 10)).Success;
        }

        /// <summary>
        /// 指定したアダプターと機能レベルの組み合わせを使用しないかどうかを判定します。
        /// </summary>
        private static bool IsUnsupportedAdapter(Microsoft.WindowsAPICodePack.DirectX.Graphics.Adapter adapt, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel curFL)
        {
            // The checks run in order and the first true wins. IsAvailableInner and
            // CreateResources call this for every adapter and level pair before creating any
            // device.
            if (DeviceRenderContext.IsUnsupportedOnLegacyOs(adapt, curFL)) {

                return true;
            }

            if (DeviceRenderContext.IsUnsupportedOnWow64(adapt, curFL)) {

                return true;
            }

            if (DeviceRenderContext.IsUnsupportedOnFeatureLevel10(adapt, curFL)) {

                return true;
            }

            return false;
        }

        /// <summary>
        /// このDeviceRenderContextのDirect3D描画でDirectWriteを使用するのが安全でないかどうか(Inner)
        /// </summary>
        private object IsInsecureGlyphRunInner()
        {
            // The value is boxed because LazyInitializer needs a reference type. Only feature
            // levels 10.0 and 10.1 can give true, and the method reads Adapter, so it needs a
            // successful CreateResources.
            if (this.FeatureLevel >= Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Eleven) {

                return false;
            }

            if (this.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Ten) {

                return false;
            }

            var adaptDesc = this.Adapter.Description;
            var keyStr = adaptDesc.Description;

            if (keyStr.Contains(ModelViewControlDirect3D112D.ConvertCharacters("", 3))) {

                return true;
            }

            if (keyStr.Contains(ModelViewControlDirect3D112D.ConvertCharacters("", 3))) {

                return true;
            }

            return false;
        } // private object IsInsecureGlyphRunInner()

        /// <summary>
        /// このDeviceRenderContextのDirect2Dのクリアが安全でないかどうか(Inner)
        /// </summary>
        private object IsInsecureDirect2DClearInner()
        {
            // The two description checks run at every feature level. The third runs only at TenOne
            // or below; for example, at Eleven the result is false unless one of the first two
            // matched.
            var adaptDesc = this.Adapter.Description;
            var keyStr = adaptDesc.Description;

            if (Regex.Match(keyStr, ModelViewControlDirect3D112D.ConvertCharacters("", 6)).Success) {

                return true;
            }

            if (keyStr.Contains(ModelViewControlDirect3D112D.ConvertCharacters("", 6))) {

                return true;
            }

            if (this.FeatureLevel > Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.TenOne) {

                return false;
            }

            return keyStr.Contains(ModelViewControlDirect3D112D.ConvertCharacters("", 6));
        } // private object IsInsecureDirect2DClearInner()

        /// <summary>
        /// このDeviceRenderContextのDirect2Dのクリアが安全でないかどうか
        /// </summary>
        internal bool IsInsecureDirect2DClear
        {
            get
            {
                // The factory method runs on the first read and the boxed result is kept for this
                // instance. DestroyResources does not reset the field. Under a race the method may
                // run more than once, but only one value is stored.
                return (bool)LazyInitializer.EnsureInitialized(ref this.isInsecureDirect2DClear, this.IsInsecureDirect2DClearInner);
            }
        }

        /// <summary>
        /// このDeviceRenderContextのDirect3D描画でDirectWriteを使用するのが安全でないかどうか
        /// </summary>
        internal bool IsInsecureGlyphRun
        {
            get
            {
                return (bool)LazyInitializer.EnsureInitialized(ref this.isInsecureGlyphRun, this.IsInsecureGlyphRunInner);
            }
        }

        /// <summary>
        /// 内部リソースを作成するメソッド
        /// </summary>
        public override void CreateResources()
        {
            // On an unsupported OS nothing is created or attached, and every device member stays
            // null.
            if (DeviceRenderContext.IsOperatingSystemSupported() == false) {

                return;
            }

            // The context is attached before device creation, so it stays attached even when no
            // adapter works; DestroyResources detaches it.
            RenderTargetDirect3D112D.AttachContext(this);

            var created = false;

            using (var factory = Microsoft.WindowsAPICodePack.DirectX.Graphics.Factory1.Create()) {

                // The preferred adapter comes first and the rest follow in order. For example,
                // with 3 adapters and AdapterIndex 2 the order is 2, 0, 1.
                var preferredIndex = DeviceRenderContext.AdapterIndex;
                var adaptList = Enumerable.Range(0, factory.Adapters.Count);
                adaptList = adaptList.Where(index => index == preferredIndex)
                    .Concat(adaptList.Where(index => index != preferredIndex));

                // With a limit set, levels at or below it keep their list order and the higher
                // ones follow. For example, with TenOne the order is TenOne, Ten, NineThree,
                // NineTwo, then the two higher entries in list order.
                var featureLevelList = DeviceRenderContext.FeatureLevelItems.Select(item => item.Value);
                var maxLevel = DeviceRenderContext.MaxFeatureLevel;

                if (maxLevel != default(Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel)) {

                    featureLevelList = featureLevelList.Where(level => level <= maxLevel)
                        .Concat(featureLevelList.Where(level => level > maxLevel));
                }

                foreach (var adaptIndex in adaptList) {

                    foreach (var curFL in featureLevelList) {

                        // Adapters flagged Remote are skipped at every feature level.
                        var adapt = factory.Adapters[adaptIndex];
                        var curAdaptFlags = adapt.Description1.Options;

                        if ((curAdaptFlags & Microsoft.WindowsAPICodePack.DirectX.Graphics.AdapterOptions.Remote) != 0) {

                            continue;
                        }

                        if (DeviceRenderContext.IsUnsupportedAdapter(adapt, curFL)) {

                            continue;
                        }

                        // The Direct3D 11, 10.1 and 9 devices are created in that order and then
                        // checked together. If any step throws, the catch destroys all three,
                        // since each Destroy method skips null members, and the next level or
                        // adapter is tried.
                        try {

                            this.InitializeD3d11Device(adapt, curFL);
                            this.InitializeD3d10Device(adapt, curFL);
                            this.InitializeD3d9Device(adaptIndex);

                            InteropBridge.CheckCompatibility(this.D3d11Device, this.D3d9Device);

                            // Adapter is recorded only on success. The break leaves the level
                            // loop, and created then leaves the adapter loop.
                            this.Adapter = adapt;
                            created = true;
                            break;
                        } catch {

                            this.DestroyD3d9Device();
                            this.DestroyD3d10Device();
                            this.DestroyD3d11Device();
                        }
                    }

                    if (created) {

                        break;
                    }
                }
            }

            // Without a working device, no factory or cache is created; the members stay null and
            // the context stays attached.
            if (created == false) {

                return;
            }

            // The factories come next, and the dash texture comes last because it needs
            // D3d11Device.
            this.CreateIWICImagingFactory();
            this.CreateDWriteFactory();
            this.CreateD2DFactory();
            this.CreateDashStyleResources();
        } // public override void CreateResources()

        /// <summary>
        /// 内部リソースを解放するメソッド
        /// </summary>
        public override void DestroyResources()
        {
            // The caches are released first, then the factories, then the Direct3D 10.1, 11 and 9
            // devices, and the context is detached last. Each Destroy method skips null members,
            // so this also runs after a CreateResources that stopped early.
            this.DestroyFontFaces();
            this.DestroyStrokeStyles();
            this.DestroyDashStyleResources();
            this.DestroyD2DFactory();
            this.DestroyDWriteFactory();
            this.DestroyIWICImagingFactory();
            this.DestroyD3d10Device();
            this.DestroyD3d11Device();
            this.DestroyD3d9Device();
            RenderTargetDirect3D112D.DetachContext(this);
        }

        /// <summary>
        /// 対応しているDirect3D11アダプター名の列挙得る
        /// </summary>
        public static ReadOnlyCollection<string> Adapters
        {
            get
            {
                // The list is built once per process and then reused. It names every DXGI adapter,
                // without the IsUnsupportedAdapter filter.
                if (DeviceRenderContext.adapterArray != null) {

                    return DeviceRenderContext.adapterArray;
                }

                string[] array;

                try {

                    using (var factory = Microsoft.WindowsAPICodePack.DirectX.Graphics.Factory1.Create()) {

                        array =
                        factory
                        .Adapters
                        .Select(adapt => adapt.Description.Description)
                        .ToArray();
                    }
                } catch {

                    // If enumeration throws, an empty list is stored and returned, and later reads
                    // return it as well.
                    array = new string[0];
                }

                return DeviceRenderContext.adapterArray = new ReadOnlyCollection<string>(array);
            }
        }
        #region DirectWriteリソース

        /// <summary>
        /// Direct2DウィンドウレンダーターゲットのImagingFactory
        /// </summary>
        internal Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent.ImagingFactory ImagingFactory
        {
            get
            {

                return this.iWICImagingFactory;
            }

            private set
            {

                this.iWICImagingFactory = value;
            }
        }

        /// <summary>
        /// ImagingFactoryを作成します。
        /// </summary>
        private void CreateIWICImagingFactory()
        {

            this.ImagingFactory = Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent.ImagingFactory.Create();
        } // private void CreateIWICImagingFactory()

        /// <summary>
        /// ImagingFactoryを破棄します。
        /// </summary>
        private void DestroyIWICImagingFactory()
        {

            if ((object)this.ImagingFactory != null) {

                this.ImagingFactory.Dispose();
                this.ImagingFactory = null;
            }
        } // private void DestroyIWICImagingFactory()

        /// <summary>
        /// Direct2DウィンドウレンダーターゲットのDirectWriteFactory
        /// </summary>
        internal Microsoft.WindowsAPICodePack.DirectX.DirectWrite.DWriteFactory DWriteFactory
        {
            get
            {

                return this.dWriteFactory;
            }

            private set
            {

                this.dWriteFactory = value;
            }
        }

        /// <summary>
        /// DWriteFactoryを作成します。
        /// </summary>
        private void CreateDWriteFactory()
        {

            this.DWriteFactory = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.DWriteFactory.CreateFactory();
        }

        /// <summary>
        /// DWriteFactoryを破棄します。
        /// </summary>
        private void DestroyDWriteFactory()
        {

            if ((object)this.DWriteFactory != null) {

                this.DWriteFactory.Dispose();
                this.DWriteFactory = null;
            }
        } // private void DestroyDWriteFactory()

        /// <summary>
        /// すべての使用したフォントフェイスのキャッシュを削除します。
        /// </summary>
        private void DestroyFontFaces()
        {

            // After this, the next GetFont builds a new cache through GetFontInner.
            LockUtility
            .Lock(ref this.fontFaceLock, () =>
            {

                if ((object)this.fontFaceCacheObject != null) {

                    this.fontFaceCacheObject.Dispose();
                    this.fontFaceCacheObject = null;
                }
            });
        }

        /// <summary>
        /// フォントフェイスを生成します。見つからないフォント名の場合は、システムフォントの先頭を使用します。
        /// </summary>
        /// <param name="curKey">キー</param>
        /// <returns>フォントフェイス</returns>
        private CachedFontFace CreateFontFaceInner(FontCacheKey curKey)
        {
            var collection = this.DWriteFactory.SystemFontFamilyCollection;
            // IndexOf returns -1 for an unknown family name, and that case falls back to index 0,
            // the first system family.
            var globalIndex = collection.IndexOf(curKey.FamilyName);

            if (globalIndex == -1) {

                globalIndex = 0;
            }

            var family = collection[globalIndex];

            // The matching font is disposed once its font face has been created, and the face is
            // wrapped in CachedFontFace.
            using (var font = family.GetFirstMatchingFont(curKey.Weight, curKey.Stretch, curKey.Style)) {

                var seed = font.CreateFontFace();
                return new CachedFontFace(seed);
            }
        }

        /// <summary>
        /// キャッシュからフォントフェイスを取得します。
        /// </summary>
        /// <param name="fontName">名称</param>
        /// <param name="fontWeight">フォントの太さ</param>
        /// <param name="fontStretch">文字の横幅修正量</param>
        /// <param name="fontStyle">フォントのスタイル</param>
        /// <returns>フォントフェイス</returns>
        private CachedFontFace GetFontInner(
            string fontName,
            Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontWeight fontWeight,
            Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStretch fontStretch,
            Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStyle fontStyle)
        {

            // The cache is created on first use with room for 50 faces; the caller already holds
            // fontFaceLock.
            if ((object)this.fontFaceCacheObject == null) {

                this.fontFaceCacheObject = new ResourceCacher<FontCacheKey, CachedFontFace>(
                    DeviceRenderContext.FontFaceCacheCount,
                    (FontCacheKey curKey) => this.CreateFontFaceInner(curKey));
            }

            // The name, weight, stretch and style together form the cache key.
            var fontfetchingKey = new FontCacheKey(fontName, fontWeight, fontStretch, fontStyle);
            return this.fontFaceCacheObject.GetValue(fontfetchingKey);
        }

        /// <summary>
        /// 名称とフォントプロファイルからフォントフェイスを取得します。
        /// </summary>
        /// <param name="fontName">名称</param>
        /// <param name="fontWeight">フォントの太さ</param>
        /// <param name="fontStretch">文字の横幅修正量</param>
        /// <param name="fontStyle">フォントのスタイル</param>
        /// <returns>フォントフェイス</returns>
        internal CachedFontFace GetFont(
            string fontName,
            Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontWeight fontWeight,
            Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStretch fontStretch,
            Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStyle fontStyle)
        {
            // The cache is created, looked up and filled under fontFaceLock.
            return
                LockUtility
            .Lock(ref this.fontFaceLock, () =>
            {
                return
                    this.GetFontInner(
                       fontName,
                       fontWeight,
                       fontStretch,
                       fontStyle);
            });
        }
        #endregion

#region D3d9Device
        /// <summary>
        /// Direct3D9デバイス
        /// </summary>
        internal DeviceEx D3d9Device
        {
            get { return this.d3d9Device; }
            private set
            {
                this.d3d9Device = value;
            }
        }

        /// <summary>
        /// 指定したアダプタ番号を使用してDirect3D9デバイスを作成します。
        /// </summary>
        /// <param name="direct3DEx">Direct3DEx</param>
        /// <param name="adaptIndex">アダプタ番号</param>
        /// <param name="nullWindow">nullウィンドウ</param>
        /// <returns>Direct3D9デバイスExインスタンス</returns>
        private static DeviceEx CreateD3d9Device(Direct3DEx direct3DEx, int adaptIndex, Win32Window nullWindow)
        {

            // adaptIndex selects the Direct3D 9 adapter; the callers pass the same index they use
            // for the DXGI adapter.
            var adapt = direct3DEx.Adapters[adaptIndex];

            var deviceType = DeviceType.Hardware;
            var deviceCaps = adapt.GetDeviceCaps(deviceType).DeviceCaps;

            // FpuPreserve stops Direct3D 9 from changing the FPU precision. Multithreaded makes
            // the device serialize calls from several threads. Vertex processing runs on hardware,
            // and PureDevice is added only when the caps report it.
            var adaptCreateFlags = CreateFlags.FpuPreserve | CreateFlags.Multithreaded | CreateFlags.HardwareVertexProcessing;

            if ((deviceCaps & DeviceCaps.PureDevice) != 0) {

                adaptCreateFlags |= CreateFlags.PureDevice;
            }

            // The device is windowed on the null window with a minimal 1×1 X8R8G8B8 back buffer.
            var presParams = new PresentationParameters();
            presParams.IsWindowed = true;
            presParams.BackBufferFormat = CyteNo.TrendX.Graphics.Direct3D9.Format.X8R8G8B8;
            presParams.BackBufferHeight = presParams.BackBufferWidth = 1;
            presParams.SwapEffect = SwapEffect.Discard;
            var result = new DeviceEx(
               direct3DEx, adapt, deviceType, nullWindow, adaptCreateFlags, presParams);

            return result;
        }

        /// <summary>
        /// Direct3D9デバイスを作成します。
        /// </summary>
        /// <param name="adaptIndex">アダプタ番号</param>
        private void InitializeD3d9Device(int adaptIndex)
        {

            // Direct3DEx and the null window are stored in fields first. If device creation then
            // throws, DestroyD3d9Device in the CreateResources catch still disposes them.
            this.d3d9Ex = Direct3DEx.Create();
            this.d3d9Win32Window = Win32Window.CreateNullWindow();
            this.D3d9Device = DeviceRenderContext.CreateD3d9Device(this.d3d9Ex, adaptIndex, this.d3d9Win32Window);
        }

        /// <summary>
        /// Direct3D9デバイスを破棄します。
        /// </summary>
        private void DestroyD3d9Device()
        {
            // The device is released before the window and the Direct3DEx it was created from.
            if ((object)this.D3d9Device != null) {

                this.D3d9Device.Dispose();
                this.D3d9Device = null;
            }

            if ((object)this.d3d9Win32Window != null) {

                this.d3d9Win32Window.Dispose();
                this.d3d9Win32Window = null;
            }

            if ((object)this.d3d9Ex != null) {

                this.d3d9Ex.Dispose();
                this.d3d9Ex = null;
            }
        }
#endregion

#region D3d11Device
        /// <summary>
        /// Direct3D11デバイス
        /// </summary>
        internal Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice D3d11Device
        {
            get
            {

                return this.d3d11Device;
            }

            private set
            {

                this.d3d11Device = value;
            }
        }

        /// <summary>
        /// Event query created in InitializeD3d11Device and released in DestroyD3d11Device.
        /// </summary>
        internal Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DQuery D3d11Query
        {
            get
            {

                return this.d3d11Query;
            }

            private set
            {
                this.d3d11Query = value;
            }
        }

        /// <summary>
        /// Direct3D11のデバイスコンテキスト
        /// </summary>
        /// <remarks>
        /// 必ずusingして使用してください。
        /// </remarks>
        internal DeviceContextLock ImmediateContext
        {
            get
            {

                // Each read creates a new lock object around context11;
                // WriteDataToDashStyleTexture, for example, disposes it with using.
                return new DeviceContextLock(this.context11);
            }
        }

        /// <summary>
        /// 使用中機能レベル
        /// </summary>
        public Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel FeatureLevel
        {
            // This is read back from the device after creation, and IsInsecureGlyphRunInner and
            // IsInsecureDirect2DClearInner test it.
            get
            {
                return this.featureLevel;
            }
            private set
            {
                this.featureLevel = value;
            }
        }

        /// <summary>
        /// Direct3Dテクスチャの横・縦の最大サイズ
        /// </summary>
        internal int MaxTextureSize
        {
            get
            {
                // This is set in InitializeD3d11Device from the feature level, and it stays 0 for
                // a level not handled there.
                return this.maxTextureSize;
            }

            private set
            {

                this.maxTextureSize = value;
            }
        }

        /// <summary>
        /// 指定したアダプター、機能レベルでD3D11デバイスを作成します。
        /// </summary>
        /// <param name="adapt">アダプター</param>
        /// <param name="level">機能レベル</param>
        /// <returns>Direct3dDeviceインスタンス</returns>
        private static Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice CreateD3d11Device(Microsoft.WindowsAPICodePack.DirectX.Graphics.Adapter adapt, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel level)
        {
            // When an adapter is given, Direct3D 11 requires the Unknown driver type. BGRA support
            // is needed for Direct2D interop. A one-element level array makes creation succeed
            // only at exactly that level, while the calling loops step through the levels.
            var dt = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.DriverType.Unknown;
            var createDeviceFlags =
                Microsoft.WindowsAPICodePack.DirectX.Direct3D11.CreateDeviceOptions.SupportBgra;

            var DestArray = new[] { level };

            createDeviceFlags |= Microsoft.WindowsAPICodePack.DirectX.Direct3D11.CreateDeviceOptions.PreventInternalThreadingOptimizations;

            var device
                = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice.CreateDevice(adapt, dt, null, createDeviceFlags, DestArray);

            return device;
        }

        /// <summary>
        /// Direct3D11デバイスを作成します。
        /// </summary>
        /// <param name="adapt">アダプター</param>
        /// <param name="level">機能レベル</param>
        private void InitializeD3d11Device(Microsoft.WindowsAPICodePack.DirectX.Graphics.Adapter adapt, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel level)
        {
            // The device, query, immediate context, feature level and texture size limit are set
            // in that order.
            this.D3d11Device = DeviceRenderContext.CreateD3d11Device(adapt, level);

            var desc = default(Microsoft.WindowsAPICodePack.DirectX.Direct3D11.QueryDescription);
            desc.Query = Microsoft.WindowsAPICodePack.DirectX.Direct3D11.Query.Event;
            this.D3d11Query = this.D3d11Device.CreateQuery(desc);

            this.context11 = this.D3d11Device.ImmediateContext;

            this.FeatureLevel = this.D3d11Device.DeviceFeatureLevel;

            var featureLevel = this.FeatureLevel;

            // Levels 0xB100 and Eleven get the Direct3D 11 limit, levels 10.x the Direct3D 10
            // limit, NineThree 4096, and NineTwo and NineOne 2048. Any other level leaves
            // MaxTextureSize unchanged.
            switch (featureLevel) {

                case (Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel)0xB100:
                case Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Eleven:
                    this.MaxTextureSize = CyteNo.TrendX.Graphics.Direct3D11.Direct3DConstants.ReqTexture2DUOrVDimension;
                    return;
                case Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.TenOne:
                case Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.Ten:
                    this.MaxTextureSize = CyteNo.TrendX.Graphics.Direct3D10.Direct3DConstants.ReqTexture2DUOrVDimension;
                    return;
                case Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.NineThree:
                    this.MaxTextureSize = 4096;
                    return;
                case Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.NineTwo:
                case Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.NineOne:
                    this.MaxTextureSize = 2048;
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Direct3D11デバイスを破棄します。
        /// </summary>
        private void DestroyD3d11Device()
        {
            // The context's bindings are cleared and pending commands flushed before the context,
            // the query and finally the device are released.
            if ((object)this.context11 != null) {

                this.context11.ClearState();
                this.context11.Flush();
            }

            if ((object)this.context11 != null) {

                this.context11.Dispose();
                this.context11 = null;
            }

            if ((object)this.D3d11Query != null) {

                this.D3d11Query.Dispose();
                this.D3d11Query = null;
            }

            if ((object)this.D3d11Device != null) {

                this.D3d11Device.Dispose();
                this.D3d11Device = null;
            }
        }
#endregion

#region D3d10Device
        /// <summary>
        /// Direct3D10デバイス。
        /// </summary>
        internal Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DDevice1 D3d10Device
        {
            get
            {
                return this.d3d10Device;
            }

            private set
            {

                this.d3d10Device = value;
            }
        }

        /// <summary>
        /// 指定したアダプター、機能レベルでD3D10.1デバイスを作成します。機能レベルは10.1が上限です。
        /// </summary>
        /// <param name="adapt">アダプター</param>
        /// <param name="level">機能レベル</param>
        /// <returns>Direct3D10.1デバイスインスタンス</returns>
        private static Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DDevice1 CreateD3d10Device(Microsoft.WindowsAPICodePack.DirectX.Graphics.Adapter adapt, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel level)
        {

            var dt = Microsoft.WindowsAPICodePack.DirectX.Direct3D10.DriverType.Hardware;
            var createDeviceFlags = Microsoft.WindowsAPICodePack.DirectX.Direct3D10.CreateDeviceOptions.SupportBgra;
            createDeviceFlags |= Microsoft.WindowsAPICodePack.DirectX.Direct3D10.CreateDeviceOptions.PreventInternalThreadingOptimizations;

            // Direct3D 10.1 cannot go above level 10.1, so higher levels are capped; for example,
            // Eleven becomes TenOne, while NineThree passes through unchanged.
            if (level > Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.TenOne) {

                level = Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.TenOne;
            }

            var device1 = Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DDevice1.CreateDevice1(
                adapt, dt, null, createDeviceFlags, level);

            return device1;
        }

        /// <summary>
        /// Direct3D10デバイスを作成します。
        /// </summary>
        /// <param name="adapt">アダプター</param>
        /// <param name="level">機能レベル</param>
        private void InitializeD3d10Device(Microsoft.WindowsAPICodePack.DirectX.Graphics.Adapter adapt, Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel level)
        {
            this.D3d10Device = DeviceRenderContext.CreateD3d10Device(adapt, level);

            var desc = default(Microsoft.WindowsAPICodePack.DirectX.Direct3D10.QueryDescription);
            desc.Query = Microsoft.WindowsAPICodePack.DirectX.Direct3D10.Query.Event;
            // FlushAndWaitForQuery uses this event query to wait for the GPU.
            this.d3d10Query = this.D3d10Device.CreateQuery(desc);
        }

        /// <summary>
        /// Direct3D10デバイスを破棄します。
        /// </summary>
        private void DestroyD3d10Device()
        {
            // The query is released before the device that created it.
            if ((object)this.d3d10Query != null) {

                this.d3d10Query.Dispose();
                this.d3d10Query = null;
            }

            if ((object)this.D3d10Device != null) {

                this.D3d10Device.Dispose();
                this.D3d10Device = null;
            }
        }

        /// <summary>
        /// D3D10デバイスのコマンドをフラッシュし、完了するまで待機します。
        /// </summary>
        internal void FlushAndWaitForQuery()
        {
            // The method needs a successful CreateResources. It flushes the Direct3D 10.1
            // commands, ends the event query, then polls GetData every millisecond until it
            // returns true, blocking the calling thread until then.
            this.D3d10Device.Flush();

            this.d3d10Query.End();

            while (!this.d3d10Query.GetData(IntPtr.Zero, 0, 0)) {

                Thread.Sleep(1);
            }
        }
#endregion

        /// <summary>
        /// Direct3D9のDirect3DEx。
        /// </summary>
        private Direct3DEx d3d9Ex;

        /// <summary>
        /// Direct3D9デバイス用のnullウィンドウ。
        /// </summary>
        private Win32Window d3d9Win32Window;

        /// <summary>
        /// Direct3D9デバイス。
        /// </summary>
        private DeviceEx d3d9Device;

        /// <summary>
        /// Direct3D11デバイス。
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DDevice d3d11Device;
        /// <summary>
        /// Event query for the Direct3D 11 device; it is created and released together with the
        /// device.
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.D3DQuery d3d11Query;
        /// <summary>
        /// Feature level of the created Direct3D 11 device; it keeps its default value until
        /// InitializeD3d11Device runs.
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel featureLevel;

        /// <summary>
        /// 描画アダプタ
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.Graphics.Adapter1 adapter;
        /// <summary>
        /// WIC（Windows Imaging Component）ImagingFactory。
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent.ImagingFactory iWICImagingFactory;

        /// <summary>
        /// DirectWrite Factory。
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.DirectWrite.DWriteFactory dWriteFactory;

        /// <summary>
        /// Direct3D11テクスチャの横サイズ、縦サイズの最大値
        /// </summary>
        private int maxTextureSize;

        /// <summary>
        /// Direct3D11のデバイスコンテキスト
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.DeviceContext context11;

        /// <summary>
        /// Direct2D1のファクトリ
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory d2dFactory;

        /// <summary>
        /// Direct3D10デバイス。
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DDevice1 d3d10Device;

        /// <summary>
        /// Event query for the Direct3D 10.1 device, used by FlushAndWaitForQuery.
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DQuery d3d10Query;
    }
}
