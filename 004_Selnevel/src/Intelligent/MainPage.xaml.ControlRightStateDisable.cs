/*
 * Implements the control-right state used while this client does not hold camera control. It
 * switches off the preset, control-right and PTZ controls, and on a claim hands MainPage a new
 * ControlRightStateEnable through changeControlRightState, which runs this state's Leave and then
 * the new state's Enter. Yield and unfix are ignored while FixCamera throws, so callers must check
 * control right before fixing the camera.
 */
using Selnevel.Intelligent.Model;

namespace Selnevel.Intelligent
{
    public partial class MainPage
    {
        private class ControlRightStateDisable : AbstractMainPageState, IControlRight
        {
            public ControlRightStateDisable(MainPage mainPage)
                : base(mainPage)
            {
            }

            /// <summary>
            /// GUI制御を実施
            /// </summary>
            public void ControlGuiComponents()
            {
                this.mainPage.SetEnable_Control_CheckBox_SpecifiedPreset(false);
                this.mainPage.SetEnable_Control_ComboBox_HomePreset(false);
                this.mainPage.SetEnable_ControlRightCtrl(false);
                this.mainPage.SetEnable_PTZ_Ctrls(false);
            }

            public void ClaimControlRight()
            {
                mainPage.changeControlRightState(new ControlRightStateEnable(mainPage));
            }

            /// <summary>
            /// 空実装
            /// </summary>
            public void YieldControlRight()
            {
            }

            /// <summary>
            /// waring.<br />
            /// このメソッドの実行は不正な動作であることを警告する。
            /// </summary>
            public void FixCamera()
            {
                throw new System.InvalidOperationException("ControlRightStateDisable can't execute FixCamera()");
            }

            /// <summary>
            /// 空実装
            /// </summary>
            public void UnFixCamera()
            {
            }

            /// <summary>
            /// 状態変遷時のイベント
            /// </summary>
            public void Enter()
            {
                // Entering this state shows the video as neither camera-fixed nor under control
                // right; both flags passed are false.
                mainPage.Control_UserControl_Video.CameraFixed(false, false);
            }

            /// <summary>
            /// 空実装
            /// </summary>
            public void Leave()
            {
            }

            /// <summary>
            /// 有効なプリセットが無い場合、カメラ固定を解除する。
            /// </summary>
            public void ReloadPreset()
            {
                // Without loaded parameters or a preset manager there is nothing to check, so the
                // camera-fixed display is left as it is.
                if (((App)System.Windows.Application.Current).AllParameters == null
                    || ((App)System.Windows.Application.Current).AllParameters.PresetManager == null)
                {
                    return;
                }
                // A count below 1, i.e. zero valid presets, means no camera fixing can stay in
                // effect: the preset checkbox is cleared and the camera and video controls are
                // reset with control right false.
                if (1 > ((App)System.Windows.Application.Current).AllParameters.PresetManager.GetListCountOfValidAllPreset())
                {
                    mainPage.ResetCameraFix(false);
                }
            }
        }
    }
}
