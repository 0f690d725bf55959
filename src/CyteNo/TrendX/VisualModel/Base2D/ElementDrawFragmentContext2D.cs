/*
 * Keeps the device-coordinate state of one 2D drawing pass and uses it to cut geometry down to
 * what can be drawn there. A SetViewport overload must run before any query, because every other
 * member reads the scales, matrices and viewport bounds it stores; the overloads cover full setup,
 * a matrix-only update, setup from a View2D, and plain scaling for dumb rendering. GetSafeLine,
 * GetSafeArc and GetSafePolyline return a shape unchanged when dumb mode is on or when it is small
 * enough in device pixels. Otherwise they clip it against the viewport bounds widened by half the
 * pen thickness, returning the remaining pieces, or null when nothing is left. The adjustPenCore
 * method raises pens too thin to show to a minimum width, scaling their dash arrays to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Collections.Tree;
using CyteNo.TrendX.Data.UndoManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{

    using pg = ElementPenFragment2D;

    /// <summary>描画コンテキストの、デバイス座標系に関する情報を保持します。</summary>
    public abstract class ElementDrawFragmentContext2D:ElementDrawFragmentContext
    {

        /// <summary>ルート要素のスケールを設定または取得を行います。</summary>
        public double RootScale { get; private set; }

        /// <summary>描画デバイスのピクセル幅を設定または取得を行います。</summary>
        public int DevicePixelWidth { get; private set; }

        /// <summary>描画デバイスのピクセル高さを設定または取得を行います。</summary>
        public int DevicePixelHeight { get; private set; }

        /// <summary>描画デバイスの大きさを設定または取得します。</summary>
        public Vector2 DeviceSize { get; private set; }

        /// <summary>描画されるセグメントの観測範囲を設定または取得を行います。</summary>
        public RotatedRect2D ViewportRect { get; private set; }

        /// <summary>描画されるセグメントの観測範囲の境界を設定または取得を行います。</summary>
        public Rect2D ViewportBounds { get; private set; }

        /// <summary>描画されるセグメントの座標を描画デバイスの座標へ変換する行列を設定または取得を行います。</summary>
        public Matrix2D SectionToDeviceMatrix { get; private set; }
        
        /// <summary>描画デバイスの座標をセグメントの座標へ変換する行列を設定または取得を行います。</summary>
        public Matrix2D DeviceToSectionMatrix { get; private set; }

        /// <summary>セグメントの座標から描画デバイスの座標への拡大率を設定または取得を行います。</summary>
        public double SectionToDeviceScaling { get; private set; }

        /// <summary>描画デバイスの座標からセグメントの座標への拡大率を設定または取得を行います。</summary>
        public double DeviceToSectionScaling { get; private set; }

        /// <summary>描画デバイスの座標から元メディアの座標への拡大率を設定または取得を行います。</summary>
        public double MediaToSectionScaling { get; private set; }

        /// <summary>ペンの太さの最大値を設定または取得を行います。</summary>
        public double MaxPenThickness { get; private set; }

        /// <summary>線終端の形状の如何に関わらず、前方長めを適用するかを設定または取得を行います。(点線などに影響します)</summary>
        public bool CapsPenDashStyle { get; private set; }

        /// <summary>
        /// Print rectangle handed in through SetViewport; it is null unless a rectangle was given,
        /// and the dumb-render setup always clears it.
        /// </summary>
        protected Rect2D? PrintRectSource { get; private set; }
        #region 設定

        /// <summary>ビューポート関連の情報を設定します。</summary>
        /// <param name="rootScale">ルート要素のスケール。</param>
        /// <param name="deviceSize">描画デバイスの大きさ。</param>
        /// <param name="viewportRect">描画されるセグメントの観測範囲。</param>
        /// <param name="sectionToDeviceMatrix">描画されるセグメントの座標を描画デバイスの座標へ変換する行列。</param>
        /// <param name="deviceToSectionMatrix">描画デバイスの座標をセグメントの座標へ変換する行列。</param>
        /// <param name="sectionToDeviceScaling">セグメントの座標から描画デバイスの座標への拡大率。</param>
        /// <param name="deviceToSectionScaling">描画デバイスの座標からセグメントの座標への拡大率。</param>
        /// <param name="maxPenThickness">ペンの太さの最大値。</param>
        /// <param name="capsPenDashStyle">線終端の形状の如何に関わらず、前方長めを適用するか。</param>
        /// <param name="printRect">印刷矩形。印刷する場合のみ。そうでなければ<c>null</c>。</param>
        protected void SetViewport
            (double rootScale,Vector2 deviceSize,RotatedRect2D viewportRect
            ,Matrix2D sectionToDeviceMatrix,Matrix2D deviceToSectionMatrix
            ,double sectionToDeviceScaling,double deviceToSectionScaling,double mediaToSectionScaling
            ,double maxPenThickness,bool capsPenDashStyle,Rect2D? printRect)
        {
            // Stores each argument as given; the only derived values are the rounded pixel size
            // and ViewportBounds, which are computed here so later calls need not recompute them.
            this.RootScale = rootScale;
            // Ceiling rounds a fractional device size up so the last partial pixel is counted,
            // e.g. a width of 640.3 gives 641 pixels.
            this.DevicePixelWidth = (int)System.Math.Ceiling(deviceSize.X);
            this.DevicePixelHeight = (int)System.Math.Ceiling(deviceSize.Y);
            this.DeviceSize = deviceSize;
            this.ViewportRect = viewportRect;
            this.ViewportBounds = viewportRect.Bounds;
            this.SectionToDeviceMatrix = sectionToDeviceMatrix;
            this.DeviceToSectionMatrix = deviceToSectionMatrix;
            this.SectionToDeviceScaling = sectionToDeviceScaling;
            this.DeviceToSectionScaling = deviceToSectionScaling;
            this.MediaToSectionScaling = mediaToSectionScaling;
            this.MaxPenThickness = maxPenThickness;
            this.CapsPenDashStyle = capsPenDashStyle;
            this.PrintRectSource = printRect;
        }

        /// <summary>ビューポートに関連するいくつかの行列を更新します。<c>DeviceSize</c>, <c>RootScale</c>，<c>DevicePixelWidth</c>，<c>DevicePixelHeight</c>，<c>SectionToDeviceScaling</c>, <c>DeviceToSectionScaling</c>, <c>MaxPenThickness</c>, <c>CapsPenDashStyle</c> は変更されません。</summary>
        /// <param name="viewportRect">ビューポートの観測範囲を表す回転矩形を指定します。</param>
        /// <param name="sectionToDeviceMatrix">セグメントの座標を描画デバイスの座標へ変換する行列を指定します。</param>
        /// <param name="deviceToSectionMatrix">描画デバイスの座標をセグメントの座標へ変換する行列を指定します。</param>
        protected void SetViewport(RotatedRect2D viewportRect,Matrix2D sectionToDeviceMatrix,Matrix2D deviceToSectionMatrix)
        {
            // Changes only the view geometry; ViewportBounds is recomputed alongside ViewportRect
            // so the clipping helpers, which read the bounds, stay consistent with the new
            // rectangle.
            this.ViewportRect = viewportRect;
            this.ViewportBounds = viewportRect.Bounds;
            this.SectionToDeviceMatrix = sectionToDeviceMatrix;
            this.DeviceToSectionMatrix = deviceToSectionMatrix;
        }

        /// <summary>直接描画のため、ビューポート情報を設定します。</summary>
        /// <param name="rootScale">ルート要素のスケール。</param>
        /// <param name="deviceWidth">描画デバイスのピクセル幅。</param>
        /// <param name="deviceHeight">描画デバイスのピクセル高さ。</param>
        /// <param name="scale">拡大率。</param>
        /// <param name="maxPenThickness">ペンの太さの最大値。</param>
        /// <param name="capsPenDashStyle">線終端の形状の如何に関わらず、前方長めを適用するか。</param>
        protected void SetViewportForDumbRender(double rootScale,int deviceWidth,int deviceHeight,double scale,double maxPenThickness,bool capsPenDashStyle)
        {
            // Builds an unrotated viewport at the origin with no translation, so both matrices are
            // pure scalings; e.g. 800x600 pixels at scale 2 gives a 400x300 section viewport,
            // section-to-device scaling 2 and device-to-section scaling 0.5.
            var deviceSize=new Vector2(deviceWidth,deviceHeight);
            var viewportRect=new RotatedRect2D(0,0,deviceWidth,deviceHeight);
            viewportRect.Size/=scale;
            var sectionToDeviceScaling=scale;
            var deviceToSectionScaling=1/scale;
            var sectionToDeviceMatrix=Matrix2D.Scaling(sectionToDeviceScaling);
            var deviceToSectionMatrix=Matrix2D.Scaling(deviceToSectionScaling);
            this.RootScale=rootScale;
            this.DevicePixelWidth=deviceWidth;
            this.DevicePixelHeight=deviceHeight;
            this.DeviceSize=deviceSize;
            this.ViewportRect=viewportRect;
            this.ViewportBounds=viewportRect.Bounds;
            this.SectionToDeviceMatrix=sectionToDeviceMatrix;
            this.DeviceToSectionMatrix=deviceToSectionMatrix;
            this.SectionToDeviceScaling=sectionToDeviceScaling;
            this.DeviceToSectionScaling=deviceToSectionScaling;
            // Reads the DeviceToSectionScaling property assigned two lines above, so
            // MediaToSectionScaling equals 1/scale here (0.5 in the example above).
            this.MediaToSectionScaling=DeviceToSectionScaling;
            this.MaxPenThickness=maxPenThickness;
            this.CapsPenDashStyle=capsPenDashStyle;
            // A dumb render has no print rectangle.
            this.PrintRectSource=null;
        }

        /// <summary>ビューポート情報を表すインスタンスから、ビューポートの情報を設定します。</summary>
        /// <param name="view">ビューポート情報。</param>
        protected void SetViewport(View2D view)
        {
            // The root scale and the largest pen thickness come from the view's model; the rest
            // comes from the view itself.
            var model=view.Model;
            // Only the X component of the view's section-to-device scaling is used, and
            // capsPenDashStyle becomes true only when the view's dash representation is Print.
            SetViewport
                (model.FigureMap.RootScale,view.DeviceSize,view.ViewportRect
                ,view.SectionToDeviceMatrix,view.DeviceToSectionMatrix
                ,view.SectionToDeviceScaling.X,view.DeviceToSectionScaling,view.MediaToSectionScaling
                ,model.PenThicknessMap.MaxThickness,view.PenDashStyleRepresentation==PenDashStyleRepresentation.Print,view.EnabledPrintRect);
        }
        #endregion



        /// <summary>新しい 2次元描画のための描画状態を初期化します。</summary>
        /// <param name="drawsDumbly">ダムな描画モードにするか。</param>
        protected ElementDrawFragmentContext2D(bool drawsDumbly)
        {
            // Sets the starting mode; the push/pop stack is created only when PushDrawsDumbly is
            // first called.
            this.DrawsDumbly=drawsDumbly;
        }

        #region DrawsDumbly プロパティ

        /// <summary>
        /// Holds the earlier DrawsDumbly values, one per PushDrawsDumbly call, so each
        /// PopDrawsDumbly restores the mode in effect before the matching push.
        /// </summary>
        private Stack<bool> drawsDumblyStack;

       /// <summary>ダムな描画モードかどうかを設定または取得します。</summary>
        public bool DrawsDumbly { get; private set; }

        /// <summary>ダムな描画モードかどうかをプッシュして、新しいモードを指定します。</summary>
        public void PushDrawsDumbly(bool value)
        {
            // The stack is created on first use, so contexts that never push don't allocate one.
            if(drawsDumblyStack==null) drawsDumblyStack=new Stack<bool>();
            drawsDumblyStack.Push(this.DrawsDumbly);
            this.DrawsDumbly=value;
        }

        /// <summary>ダムな描画モードを前に戻します。</summary>
        public void PopDrawsDumbly()
        {
            // Restores the value saved by the most recent push, which means pops must pair with
            // earlier pushes.
            this.DrawsDumbly=this.drawsDumblyStack.Pop();
        }
        #endregion


        /// <summary>安全に描画できる範囲かどうかを取得します。</summary>
        /// <param name="size">矩形の寸法。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        /// <returns>安全に描画できる場合は<c>true</c>、そうでなければ<c>false</c>。</returns>
        protected bool IsSafeSize(Vector2 size,double safeSize)
        {
            // In dumb mode every size counts as safe, so callers skip clipping entirely.
            if(this.DrawsDumbly) return true;
            // A rectangle of the given size at the origin is mapped to device space and its rough
            // bounds are measured; because only the extent matters, the translation in the matrix
            // has no effect on the result.
            var sectionRect=new Rect2D(Vector2.Zero,size);
            var deviceRect=sectionRect.GetTransformedRoughBounds(this.SectionToDeviceMatrix);
            // Both device extents must be within safeSize; e.g. size 100x50 at scaling 2 gives
            // 200x100, which fails against a safeSize of 150 because 200 exceeds it. Written as
            // !(x<=safe), a NaN extent also counts as unsafe.
            if(!(deviceRect.Size.X<=safeSize)) return false;
            return deviceRect.Size.Y<=safeSize;
        }

        /// <summary>安全に描画できる範囲かどうかを取得します。</summary>
        /// <param name="size">矩形の寸法。横と縦の長さは同じです。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        /// <returns>安全に描画できる場合は<c>true</c>、そうでなければ<c>false</c>。</returns>
        protected bool IsSafeSize(double size,double safeSize)
        {
            // Treats the value as a square of that side; an arc's diameter is checked this way.
            if(this.DrawsDumbly) return true;
            var sizeXY=new Vector2(size,size);
            return this.IsSafeSize(sizeXY,safeSize);
        }

        /// <summary>実質ペンの太さを取得します。</summary>
        /// <param name="pen">ペン。<c>null</c>可。</param>
        /// <returns>ペンが<c>null</c>でなければ<c>pen.Thickness</c>、<c>null</c>なら<c>0</c>。</returns>
        double GetPenThicknessFromPen(pg pen)
        {
            // A missing pen counts as zero thickness, which makes the clip rectangle the bare
            // viewport bounds.
            return pen!=null?pen.Thickness:0;
        }

        /// <summary>観測範囲から外側にペンの太さ×0.5の分だけ広げた領域を取得します。ペンの太さに<c>0</c>が指定された場合は、<c>ViewportBounds</c>が返ります。<c>DrawsDumbly</c>=<c>true</c>の場合は<c>null</c>が返ります。</summary>
        /// <param name="penThickness">ペンの太さ。</param>
        /// <returns>観測範囲から外側にペンの太さ×0.5の分だけ広げた領域。ペンの太さに<c>0</c>が指定された場合は、<c>ViewportBounds</c>。<c>DrawsDumbly</c>=<c>true</c>の場合は<c>null</c>。</returns>
        #region GetViewportClipRect (オーバーロード)
        public Rect2D? GetViewportClipRect(double penThickness)
        {
            // Null means no clipping; the helpers that take a clip rect then return their input
            // unchanged.
            if(this.DrawsDumbly) return null;
            // Rect2D is a value type, so r is a copy and inflating it leaves ViewportBounds
            // unchanged.
            var r=this.ViewportBounds;
            if(penThickness==0) return r;
            // Widens each side by half the thickness, so a stroke centred on a line just outside
            // the viewport can still reach into it; e.g. thickness 4 adds 2 on every side.
            r.Inflate(penThickness/2);
            return r;
        }

        /// <summary>観測範囲から外側にペンの太さ×0.5の分だけ広げた領域を取得します。ペンが<c>null</c>なら<c>ViewportBounds</c>が返ります。<c>DrawsDumbly</c>=<c>true</c>の場合は<c>null</c>が返ります。</summary>
        /// <param name="pen">ペン。<c>null</c>可。</param>
        /// <returns>観測範囲から外側にペンの太さ×0.5の分だけ広げた領域。ペンに<c>null</c>指定された場合は、<c>ViewportBounds</c>。<c>DrawsDumbly</c>=<c>true</c>の場合は<c>null</c>。</returns>
        public Rect2D? GetViewportClipRect(pg pen)
        {
            // Passes on the pen's thickness, with a null pen counting as 0.
            var penThickness=GetPenThicknessFromPen(pen);
            return this.GetViewportClipRect(penThickness);
        }
        #endregion


        /// <summary>線の安全な表示を行います。試行の結果、最終的に採用された線を返します。</summary>
        /// <param name="line">安全な描画にチェックする線。</param>
        /// <param name="viewportClipRect">切り抜く矩形。<c>null</c>可。</param>
        /// <returns>切り抜く矩形が<c>null</c>なら入力した線。そうでなければ矩形で切り抜いて、切り抜いた部分があればその線を返します。切り取った結果が線でなければ、<c>null</c>。</returns>
        #region GetSafeLine(オーバーロード)
        private Line2D? GetSafeLine(Line2D line,Rect2D? viewportClipRect)
        {
            // Without a clip rectangle the line is kept whole.
            if(viewportClipRect==null) return line;
            var clipResult=Line2D.Clip(line,viewportClipRect.Value);
            // Only the first remaining segment is used; a line clipped by a rectangle leaves at
            // most one piece. No remaining piece means the line lies outside and null is returned.
            if(clipResult.Remains.Count!=0) return clipResult.Remains[0];
            return default(Line2D?);
        }

        #region SafeLine(オーバーロード)
        /// <param name="line">安全な描画にチェックする線。</param>
        /// <param name="penThickness">ペンの太さ。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        protected Line2D? GetSafeLine(Line2D line,double penThickness,double safeSize)
        {
            // Lines are kept whole in dumb mode or when their bounds fit within safeSize in device
            // pixels; only larger lines are clipped.
            if(this.DrawsDumbly) return new Line2D?(line);
            if(this.IsSafeSize(line.Bounds.Size,safeSize)) return new Line2D?(line);
            var viewportClipRect=this.GetViewportClipRect(penThickness);
            // Dumb mode has already returned above, so the clip rectangle is present here and
            // Value can be read.
            return GetSafeLine(line,viewportClipRect.Value);
        }

        /// <param name="line">安全な描画にチェックする線。</param>
        /// <param name="pen">ペン。<c>null</c>可。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        public Line2D? GetSafeLine(Line2D line,pg pen,double safeSize)
        {
            // Resolves the pen to a thickness, 0 for null, and passes on to the overload that
            // takes a thickness.
            var penThickness=GetPenThicknessFromPen(pen);
            return this.GetSafeLine(line,penThickness,safeSize);
        }
        #endregion
        #endregion
        


        /// <summary>円弧の安全な表示を行います。</summary>
        #region SafeArc(オーバーロード)
        /// <param name="arc">安全な描画にチェックする円弧。</param>
        /// <param name="penThickness">ペンの太さ。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        /// <returns>安全な円弧の表示情報。円弧が観測範囲に入らなければ<c>null</c>。</returns>
        public ElementDrawFragmentContext2D.SafeArc GetSafeArc(Arc2D arc,double penThickness,double safeSize)
        {
            // A null Trims in the result means the whole arc is to be drawn.
            if(DrawsDumbly) return new SafeArc(arc,null);
            // The size test uses the full circle's diameter, not the arc's actual extent, so a
            // short arc on a huge circle is still clipped.
            if(IsSafeSize(arc.Radius*2,safeSize)) return new SafeArc(arc,null);
            var viewportClipRect=GetViewportClipRect(penThickness);
            if(viewportClipRect==null) return new SafeArc(arc,null);
            // The clip result lists the angle ranges of the arc that stay inside the widened
            // viewport.
            var clipResult=Arc2D.Clip(arc,viewportClipRect.Value);
            // No angle range is left inside, so the whole result is null and callers draw nothing.
            if(clipResult.Remains.Count==0) return null;
            // If all of the arc stays inside, the result reports the arc whole rather than
            // splitting it into pieces.
            if(clipResult.AllRemains) return new SafeArc(arc,null);
            // Since the empty case returned above, Trims here always holds at least one range.
            var trims=clipResult.Remains.ToArray();
            return new SafeArc(arc,trims);
        }

        /// <param name="circle">円。</param>
        /// <param name="penThickness">ペンの太さ。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        /// <returns>安全な円弧の表示情報。</returns>
        public ElementDrawFragmentContext2D.SafeArc GetSafeArc(Circle2D circle,double penThickness,double safeSize)
        {
            // A circle becomes an arc from 0 to 2π so it can share the arc clipping path.
            var arc=new Arc2D(circle,0,AngleType.Pi*2);
            return this.GetSafeArc(arc,penThickness,safeSize);
        }

        /// <param name="arc">安全な描画にチェックする円弧。</param>
        /// <param name="pen">ペン。<c>null</c>可。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        /// <returns>安全な円弧の表示情報。</returns>
        public ElementDrawFragmentContext2D.SafeArc GetSafeArc(Arc2D arc,pg pen,double safeSize)
        {
            // Resolves the pen to a thickness, with null counting as 0, then clips as for an
            // explicit thickness.
            var penThickness=GetPenThicknessFromPen(pen);
            return this.GetSafeArc(arc,penThickness,safeSize);
        }

        /// <param name="circle">円。</param>
        /// <param name="pen">ペン。<c>null</c>可。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        /// <returns>安全な円弧の表示情報。</returns>
        public ElementDrawFragmentContext2D.SafeArc GetSafeArc(Circle2D circle,pg pen,double safeSize)
        {
            // Resolves the pen to a thickness and goes through the circle overload, which turns
            // the circle into a full arc.
            var penThickness=GetPenThicknessFromPen(pen);
            return this.GetSafeArc(circle,penThickness,safeSize);
        }

        #region SafeArc クラス
        /// <summary>安全な領域内の円弧の表示情報を表します。</summary>
        public sealed class SafeArc
        {

            /// <summary>元の円弧。</summary>
            public Arc2D Arc;

            /// <summary>安全な領域内に残った角度範囲。<c>null</c>の場合は全て。</summary>
            public AngleRange[] Trims;

            /// <summary>SafeArc のインスタンスを初期化します。</summary>
            /// <param name="arc">元の円弧。</param>
            /// <param name="trims">安全な領域内に残った角度範囲。<c>null</c>の場合は全て。</param>
            internal SafeArc(Arc2D arc,AngleRange[] trims)
            {
                // Keeps the source arc next to the ranges so each remaining piece can be rebuilt
                // on the arc's centre and radius.
                this.Arc=arc;
                this.Trims=trims;
            }

            /// <summary>円弧の元となる円を取得します。</summary>
            public Circle2D Circle
            {
                get
                {
                    // Rebuilds the full circle of the arc, ignoring both the arc's own trim and
                    // Trims.
                    return Arc.GetCircle();
                }
            }

            /// <summary>安全な領域内に残った円弧の列を取得します。</summary>
            public IEnumerable<Arc2D> Arcs
            {
                get
                {
                    // Each remaining angle range becomes its own arc on the current centre and
                    // radius, so a Translate call made earlier is reflected here.
                    return from trim in Trims select new Arc2D(Arc.Center,Arc.Radius,trim);
                }
            }

            /// <summary>境界を取得します。おおまかな境界になる可能性があります。</summary>
            public Rect2D Bounds
            {
                get
                {
                    // With no Trims the whole arc is drawn; an arc spanning at least 2π gets the
                    // exact circle bounds, while any shorter arc gets its rough bounds.
                    if(this.Trims==null)
                    {
                        if(this.Arc.Trim.Size>=AngleType.Pi*2)
                        {
                            var circle=this.Arc.GetCircle();
                            return circle.Bounds;
                        }
                        return this.Arc.RoughBounds;
                    }
                    // With Trims, the result is the union of each piece's rough bounds; Aggregate
                    // has no seed, and it relies on Trims being non-empty, as GetSafeArc
                    // guarantees.
                    var arcBounds=from arc in this.Arcs select arc.RoughBounds;
                    return arcBounds.Aggregate(delegate(Rect2D result,Rect2D bounds){return Rect2D.Unite(result,bounds);});
                }
            }

            /// <summary>円弧を平行移動させます。</summary>
            /// <param name="translation">平行移動の座標。</param>
            public void Translate(Vector2 translation)
            {
                // Only the centre moves; the trim ranges are angles about the centre, so they need
                // no change.
                this.Arc.Center+=translation;
            }

        }
        #endregion
        #endregion
        


        /// <summary>線の集まった多角形の安全な表示を行います。</summary>
        #region SafePolyline(オーバーロード)
        private SafePolyline GetSafePolyline(Vector2[] points,bool closes,Vector2 size,IEnumerable<Line2D> edges,double penThickness,double safeSize)
        {
            // A null array or fewer than 2 points cannot form an edge, so there is nothing to draw
            // and null is returned.
            if(points==null) return null;
            if(points.Length<2) return null;
            if(DrawsDumbly) return new SafePolyline(points,closes,null);
            // The size passed in is the shape's rough bounds size, so a shape whose bounds fit
            // within safeSize is drawn whole.
            if(IsSafeSize(size,safeSize)) return new SafePolyline(points,closes,null);
            var viewportClipRect=GetViewportClipRect(penThickness);
            // Every edge, including one whose own bounds are still too large, is clipped against
            // the viewport.
            var safeEdges=from edge in edges select GetSafeLine(edge,viewportClipRect);
            // Edges lying wholly outside the clip rectangle come back as null and are dropped;
            // those that remain keep their order.
            var filteredSafeEdges=from edge in safeEdges where edge!=null select edge.Value;
            // The clipped edges are drawn as separate lines in place of the point list, so gaps
            // where edges were cut away are not joined up.
            var safeArea=filteredSafeEdges.ToArray();
            // If any edge stays inside, the clipped edges are returned; if none does, the result
            // is null and nothing is drawn.
            if(safeArea.Length!=0) return new SafePolyline(points,closes,safeArea);
            return null;
        }
        
        /// <param name="polyline">折れ線</param>
        /// <param name="penThickness">ペンの太さ。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        /// <returns>安全な線をつなげたものの表示情報。</returns>
        public ElementDrawFragmentContext2D.SafePolyline GetSafePolyline(Polyline2D polyline,double penThickness,double safeSize)
        {
            // An open polyline: no closing edge is implied, and its Edges supply the segments to
            // clip.
            return GetSafePolyline(polyline.Points,false,polyline.RoughBounds.Size,polyline.Edges,penThickness,safeSize);
        }
        
        /// <param name="polygon">閉じた折れ線の多角形。</param>
        /// <param name="penThickness">ペンの太さ。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        /// <returns>安全な線をつなげたものの表示情報。</returns>
        public ElementDrawFragmentContext2D.SafePolyline GetSafePolyline(Polygon2D polygon,double penThickness,double safeSize)
        {
            // A closed polygon: closes is true, and Bounds later uses polygon bounds when no edges
            // were clipped.
            return GetSafePolyline(polygon.Points,true,polygon.RoughBounds.Size,polygon.Edges,penThickness,safeSize);
        }

        /// <summary>線の集まった多角形の安全な表示を行います。</summary>
        /// <param name="polyline">折れ線</param>
        /// <param name="pen">ペン。<c>null</c>可。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        /// <returns>安全な線をつなげたものの表示情報。</returns>
        public ElementDrawFragmentContext2D.SafePolyline GetSafePolyline(Polyline2D polyline,pg pen,double safeSize)
        {
            // Resolves the pen to a thickness, with null counting as 0.
            var penThickness=GetPenThicknessFromPen(pen);
            return this.GetSafePolyline(polyline,penThickness,safeSize);
        }

        /// <summary>線の集まった多角形の安全な表示を行います。</summary>
        /// <param name="polygon">折れ線</param>
        /// <param name="pen">ペン。<c>null</c>可。</param>
        /// <param name="safeSize">安全域のデバイスの解像度でのサイズ。</param>
        /// <returns>安全な線をつなげたものの表示情報。</returns>
        public ElementDrawFragmentContext2D.SafePolyline GetSafePolyline(Polygon2D polygon,pg pen,double safeSize)
        {
            // Resolves the pen to a thickness, with null counting as 0.
            var penThickness=GetPenThicknessFromPen(pen);
            return this.GetSafePolyline(polygon,penThickness,safeSize);
        }

        #region SafePolyline クラス
        /// <summary>安全な領域内の線の集まった多角形の表示情報を表します。</summary>
        public sealed class SafePolyline
        {
            
            /// <summary><c>null</c>を除いた、安全な領域内の線。<c>null</c>の場合は全て。</summary>
            public Line2D[] Edges;
            
            /// <summary>
            /// The source points are kept for the unclipped case; Polyline and Polygon wrap them as
            /// they stand, so moving them also moves what those properties return.
            /// </summary>
            readonly Vector2[] points;
            readonly bool closes;
            
            /// <summary>SafePolyline のインスタンスを初期化します。</summary>
            /// <param name="points">線をつなげた座標の列。</param>
            /// <param name="closes">閉じるか。</param>
            /// <param name="edges"><c>null</c>を除いた、安全な領域内の線。<c>null</c>の場合は、全て。</param>
            public SafePolyline(Vector2[] points,bool closes,Line2D[] edges)
            {
                // The array references are stored directly, not copied.
                this.points=points;
                this.closes=closes;
                this.Edges=edges;
            }

            /// <summary>折れ線を設定または取得を行います。</summary>
            public Polyline2D Polyline
            {
                get
                {
                    // Wraps the stored points as an open polyline whether or not the shape was
                    // built as closed.
                    return new Polyline2D(points);
                }
            }

            /// <summary>多角形を設定または取得を行います。</summary>
            public Polygon2D Polygon
            {
                get
                {
                    // Wraps the stored points as a polygon whether or not the shape was built as
                    // closed.
                    return new Polygon2D(points);
                }
            }



            /// <summary>境界を取得します。おおまかな境界になる可能性があります。</summary>
            public Rect2D Bounds
            {
                get
                {
                    // Without clipped edges the bounds come from the stored points, treated as a
                    // polygon or polyline depending on closes.
                    if(this.Edges==null)
                    {
                        if(this.closes)
                        {
                            var polygon=Polygon;
                            return polygon.RoughBounds;
                        }
                        var polyline=this.Polyline;
                        return polyline.RoughBounds;
                    }
                    // With clipped edges, the result is the union of their rough bounds; the
                    // constructor is only called from GetSafePolyline with a non-empty array here,
                    // so the unseeded Aggregate has input.
                    var edgeBounds=from edge in this.Edges select edge.RoughBounds;
                    return edgeBounds.Aggregate(delegate(Rect2D result,Rect2D bounds){return Rect2D.Unite(result,bounds);});
                }
            }

            /// <summary>線をつなげたものを平行移動させます。</summary>
            /// <param name="translation">平行移動の座標。</param>
            public void Translate(Vector2 translation)
            {
                // Moves only the form that will be drawn: clipped edges when they exist, otherwise
                // the point array. Line2D and Vector2 are value types, so the indexed += updates
                // array elements in place.
                if(Edges!=null)
                    for(var n=0;n<Edges.Length;Edges[n].Origin+=translation,n++);
                else
                    for(var n=0;n<points.Length;points[n]+=translation,n++);
            }
            
        }
        #endregion
        #endregion
        


        /// <summary>ピクセルの位相差を取得します。デバイスが 1 ピクセル進む間に起こりうるセグメント座標の位相差です。</summary>
        public double PseudoDifference
        {
            get
            {
                // The reciprocal of the section-to-device scaling; e.g. scaling 4 means one device
                // pixel spans 0.25 section units.
                return 1/this.SectionToDeviceScaling;
            }
        }

        /// <summary>セグメントの座標上でピクセル未満の分解能を使用するかどうかを設定または取得を行います。</summary>
        protected bool CanDrawSubPixel { get; set; }     



        #region AdjustPen
        /// <summary>
        /// Raises a visible but very thin pen to a minimum width and reports whether anything
        /// changed. Thickness is in section units, so device-pixel amounts are converted through
        /// the scaling factors.
        /// </summary>
        bool adjustPenCore(ref double thickness,ref double[] dashStyle,bool trimsDashStyle,bool capsDashStyle)
        {
            bool dashStyleHasChanged;
            double originalThickness
                ,tinyThickness
                ,minVisibilityThickness
                ,addition;
            int n;

            // A thickness that RealType.IsTiny reports as tiny is left alone, along with its dash
            // array, and false is returned.
            if(RealType.IsTiny(thickness)) return false;
            dashStyleHasChanged=false;
            originalThickness=thickness;
            if(this.CanDrawSubPixel)
            {
                // In sub-pixel mode the floor is 0.1 of a media unit, converted to section units
                // through MediaToSectionScaling.
                minVisibilityThickness=0.1*this.MediaToSectionScaling;
                if(thickness<minVisibilityThickness)
                {
                    dashStyleHasChanged=true;
                    thickness=minVisibilityThickness;
                }
                if(capsDashStyle)
                {
                    // When capsDashStyle is set, one device pixel, in section units, is always
                    // added to the thickness, even if it was already above the floor.
                    addition=1*this.DeviceToSectionScaling;
                    dashStyleHasChanged=true;
                    thickness+=addition;
                }
            }
            else
            {
                // Without sub-pixel drawing the floor is one device pixel; e.g. with
                // DeviceToSectionScaling 0.5, a thickness of 0.2 is raised to 0.5.
                tinyThickness=1*this.DeviceToSectionScaling;
                if(thickness<tinyThickness)
                {
                    dashStyleHasChanged=true;
                    thickness=tinyThickness;
                }
            }
            if(!dashStyleHasChanged) return false;
            // With capsDashStyle the dash array is left unscaled even though the thickness
            // changed.
            if(capsDashStyle) return true;
            if(dashStyle==null) return true;
            if(dashStyle.Length==0) return true;
            // When trimsDashStyle is true, the array is cloned first and the clone goes back
            // through the ref parameter, so the caller's original array is not modified; when it
            // is false, the caller's array is scaled in place.
            if(trimsDashStyle) dashStyle=(double[])dashStyle.Clone();
            // Each dash entry is multiplied by old/new thickness so that entry times thickness
            // stays the same; e.g. 0.2 raised to 0.5 gives coeff 0.4, turning a dash array of
            // [4,2] into [1.6,0.8].
            var coeff=originalThickness/thickness;
            for(n=0;n<dashStyle.Length;n++)
                dashStyle[n]*=coeff;
            return true;
        }

        /// <summary>ペンの設定値を内部のインスタンスに適用します。</summary>
        public void AdjustPen(ref double thickness,ref double[] dashStyle)
        {
            // Public path: capsDashStyle is off and the dash array is cloned before scaling, so
            // the caller receives a new array instead of having theirs altered.
            adjustPenCore(ref thickness,ref dashStyle,true,false);
        }
        
        /// <summary>ペンの設定値を内部のインスタンスに適用します。</summary>
        public void AdjustPen(ref double thickness)
        {
            // A null dash array makes adjustPenCore adjust only the thickness.
            double[] dashStyle=null;
            this.AdjustPen(ref thickness,ref dashStyle);
        }

        /// <summary>
        /// Internal path: the dash array is passed by value, so any scaling is applied in place to
        /// the caller's array. The return value says whether the thickness changed.
        /// </summary>
        internal bool AdjustTinyPenThickness(ref double thickness,double[] dashStyle,bool capsDashStyle)
        {
            return adjustPenCore(ref thickness,ref dashStyle,false,capsDashStyle);
        }
        #endregion

    }

}
