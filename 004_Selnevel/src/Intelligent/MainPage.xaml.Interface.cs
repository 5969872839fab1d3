namespace Selnevel.Intelligent
{
    public partial class MainPage
    {
        /// <summary>
        /// Which section was copied last. Non means nothing is copied.
        /// </summary>
        private enum CopyType
        {
            Non = 0,
            AreaCopy = 1,
            DetectCopy = 2,
            ActionCopy = 3
        }

        /// <summary>
        /// 操作権の状態を表すインターフェース。
        /// </summary>
        internal interface IControlRight
        {
            void ControlGuiComponents();
            /// <summary>
            /// 操作権を取得した時のイベント
            /// </summary>
            void ClaimControlRight();

            /// <summary>
            /// 操作権を放棄した時のイベント
            /// </summary>
            void YieldControlRight();
            /// <summary>
            /// カメラを固定した時のイベント
            /// </summary>
            void FixCamera();

            /// <summary>
            /// カメラの固定を解除した時のイベント
            /// </summary>
            void UnFixCamera();

            /// <summary>
            /// 状態遷移時のイベント
            /// </summary>
            void Enter();

            /// <summary>
            /// 状態遷移時のイベント
            /// </summary>
            void Leave();

            /// <summary>
            /// プリセット関連のリセット処理
            /// </summary>
            void ReloadPreset();
        }

        /// <summary>
        /// A frame-drawing state, either running or rebooting, plus the display-mode changes passed
        /// to its inner state.
        /// </summary>
        internal interface IDrawArea
        {
            /// <summary>
            /// 状態遷移時のイベント。
            /// </summary>
            void Enter();

            /// <summary>
            /// 状態遷移時のイベント。
            /// </summary>
            void Leave();

            void DrawAreaSelected();

            void DrawAreaAll();

            void DrawAreaSameKind();

            void DrawAreaNothing();

            /// <summary>
            /// 画像を描画する。
            /// </summary>
            /// <param name="data">画像データ。</param>
            void Draw(byte[] data);

            void ViewDetectEvent();
        }
    }
}
