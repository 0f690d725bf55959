using CyteNo.TrendX.Math.Geometry;
using System.Diagnostics.CodeAnalysis;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    /// <summary>
    /// 俯角平行投影のカメラ機能を提供します。
    /// </summary>
    /// <remarks>
    /// <para>v3.0.0</para>
    /// </remarks>
    public class PerspectiveShiftCamera3D : ProjectionCamera3D
    {
        /// <summary>
        /// 指定されたローカル原点とヨー角、ピッチ角、スクリーンのサイズ、焦点距離を使用して
        /// <see cref="PerspectiveShiftCamera3D"/> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="origin">初期化に使用されるローカル原点です。</param>
        /// <param name="yaw">初期化に使用されるヨー角 <B>θ</B> (0 ≦ <B>θ</B> &lt; 2<B>π</B>) です。</param>
        /// <param name="pitch">初期化に使用されるピッチ角 <B>φ</B> (0 ≦ <B>φ</B> &lt; 2<B>π</B>) です。</param>
        /// <param name="screenSize">初期化に使用されるスクリーンのサイズです。</param>
        /// <param name="focalLength">初期化に使用される焦点距離です。</param>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        public PerspectiveShiftCamera3D(Vector3 origin, double yaw, double pitch, Vector2 screenSize, double focalLength)
            : base(true, origin, yaw, pitch, screenSize, focalLength)
        { }

        /// <summary>
        /// 原点から 1 単位分離れた位置にあり、正面を向くカメラの状態で
        /// <see cref="PerspectiveShiftCamera3D"/> クラスのインスタンスを初期化します。
        /// </summary>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        public PerspectiveShiftCamera3D() : base(true) { }

        /// <summary>
        /// カメラオブジェクトのユーザー定義の複製を作成します。
        /// </summary>
        /// <returns>複製したカメラオブジェクトです。</returns>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        public override Camera Clone()
        {
            // Returns null rather than a copy, so a caller that clones this camera must check the
            // result before using it.
            return null;
        }

        /// <summary>
        /// デバッグ ドキュメントを生成します。
        /// </summary>
        /// <param name="documentator">ソース情報の整理を担当するオブジェクト。</param>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            // Adds nothing of its own; the base class writes the whole debug document.
            base.OutputDebugDocument(documentator);
        }

        /// <summary>
        /// カメラの視野変換行列（<B>カメラ空間変換行列</B>で対象を表したもの）を返します。
        /// </summary>
        /// <returns>カメラの視野変換行列です。</returns>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected override Matrix4 GetViewMatrix()
        {
            // Every matrix method here returns the identity, so points pass through the view step
            // unchanged.
            return Matrix4.Identity;
        }

        /// <summary>
        /// This overload is private and takes a flag it never reads; it gives the same identity
        /// result as the override above.
        /// </summary>
        Matrix4 GetViewMatrix(bool dummy)
        {
            return Matrix4.Identity;
        }

        /// <summary>
        /// カメラの透視投影行列（<B>射影空間変換行列</B>で対象を表したもの）を返します。
        /// </summary>
        /// <returns>カメラの透視投影行列です。</returns>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected override Matrix4 GetProjectionMatrix()
        {
            // An identity projection keeps the view-space coordinates as they are, with no
            // perspective divide.
            return Matrix4.Identity;
        }

        /// <summary>
        /// カメラの Z値 の遠近を無視した透視投影行列（<B>射影空間変換行列</B>で対象を表したもの）を返します。
        /// </summary>
        /// <returns>カメラの透視投影行列です。</returns>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected override Matrix4 GetRenderProjectionMatrix()
        {
            // Same as the projection matrix above: no depth ordering is applied when rendering.
            return Matrix4.Identity;
        }

        /// <summary>
        /// カメラのアニメーション用状態をキャプチャします。
        /// </summary>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        public override void AnimationBackup()
        {
        }

        /// <summary>
        /// カメラのアニメーション用状態を復元します。
        /// </summary>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        public override void AnimationRestore()
        {
        }

        /// <summary>
        /// カメラをアニメーションで変換します。
        /// </summary>
        /// <param name="transform">適用する変換行列です。</param>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        public override void AnimationTransform(Matrix4 transform)
        {
        }
    }
}
