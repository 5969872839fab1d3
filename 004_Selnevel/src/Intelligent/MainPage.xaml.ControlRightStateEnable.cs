/*
 * Implements the control-right state used while this client holds camera control, as a state
 * machine nested inside a state. The outer ControlRightStateEnable forwards every IControlRight
 * call to one of three inner states chosen from the preset data: no valid preset, manual control,
 * or preset control. The inner states enable different sets of controls, switch among themselves
 * through changeInnterState when the camera is fixed or unfixed, and leave the outer state by
 * asking MainPage to switch to ControlRightStateDisable. Inner switches run no Enter or Leave;
 * only MainPage's outer transition calls Enter, which the outer state passes to whichever inner
 * state is current.
 */
using System;
using Selnevel.Intelligent.Model;

namespace Selnevel.Intelligent
{
    public partial class MainPage
    {
        /// <summary>
        /// 監視操作権が付与されている状態
        /// </summary>
        private class ControlRightStateEnable : AbstractMainPageState, IControlRight
        {
            /// <summary>
            /// インナーステートの内部クラス
            /// </summary>
            private IControlRight innerState;

            public ControlRightStateEnable(MainPage mainPage)
                : base(mainPage)
            {
                // The inner state is chosen while the object is built, so it is ready before
                // MainPage calls Enter on it; this reads App.AllParameters, which must already
                // hold a preset manager and a rule manager.
                setInitialInnerState();
            }

            /// <summary>
            /// GUI制御を実施
            /// </summary>
            public void ControlGuiComponents()
            {
                if (this.innerState == null)
                {
                    throw new InvalidOperationException("this.innerState is null.");
                }
                this.innerState.ControlGuiComponents();
            }

            /// <summary>
            /// インナーステートの初期化
            /// </summary>
            private void setInitialInnerState()
            {
                // Picks the inner state from the valid preset count and the rule's preset number.
                // For example 0 valid presets gives StatePresetNothing; 3 valid presets with rule
                // preset 0 gives StateManualControl; 3 valid presets with rule preset 2, where
                // preset 2 exists and is valid, gives StatePresetControl; if preset 2 is absent or
                // invalid it falls back to manual control.
                IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
                IntelligentPresetManager presetList = allParameters.PresetManager;
                IntelligentRuleManager ruleInfo = allParameters.RuleManager;

                int validCount = presetList.GetListCountOfValidAllPreset();

                if (validCount == 0)
                {
                    changeInnterState(new StatePresetNothing(mainPage, this));
                }
                else if (validCount > 0)
                {
                    if (ruleInfo.Preset == 0)
                    {
                        changeInnterState(new StateManualControl(mainPage, this));
                    }
                    else
                    {
                        IntelligentPresetInfo tmpPreset = presetList.GetByPresetNo(ruleInfo.Preset);
                        if (tmpPreset != null && tmpPreset.IsValid)
                        {
                            changeInnterState(new StatePresetControl(mainPage, this));
                            // Only this path marks the video control as camera-fixed directly,
                            // because reaching preset control here runs no Enter on the inner
                            // state.
                            mainPage.Control_UserControl_Video.IsCameraFixed = true;
                        }
                        else
                        {
                            changeInnterState(new StateManualControl(mainPage, this));
                        }
                    }
                }
                else
                {
                    // A negative count is treated as impossible and stops with an exception.
                    throw new InvalidProgramException("preset < 0");
                }
            }

            /// <summary>
            /// 状態変遷させるメソッド
            /// </summary>
            /// <param name="nextState">変えるステート</param>
            private void changeInnterState(IControlRight nextState)
            {
                // Replaces the inner state without calling Leave or Enter on either one, so any
                // display change that belongs with the new inner state is the caller's job.
                this.innerState = nextState;
            }

            /// <summary>
            /// Delegated like every other call; all three inner states ignore a claim because
            /// control right is already held.
            /// </summary>
            public void ClaimControlRight()
            {
                this.innerState.ClaimControlRight();
            }

            /// <summary>
            /// インナクラスに外側を渡して、UIのイベント処理を委譲する
            /// </summary>
            public void YieldControlRight()
            {
                this.innerState.YieldControlRight();
            }

            /// <summary>
            /// インナクラスに外側を渡して、UIのイベント処理を委譲する
            /// </summary>
            public void FixCamera()
            {
                this.innerState.FixCamera();
            }

            /// <summary>
            /// インナクラスに外側を渡して、UIのイベント処理を委譲する
            /// </summary>
            public void UnFixCamera()
            {
                this.innerState.UnFixCamera();
            }

            public void Enter()
            {
                this.innerState.Enter();
            }

            public void Leave()
            {
                this.innerState.Leave();
            }

            /// <summary>
            /// Used after the settings are read again from the camera: the inner state is
            /// recomputed from the new preset data, the matching controls are enabled, and then the
            /// new inner state does its own reset, which only StatePresetNothing acts on.
            /// </summary>
            public void ReloadPreset()
            {
                this.setInitialInnerState();
                this.ControlGuiComponents();
                this.innerState.ReloadPreset();
            }

            /// <summary>
            /// インナーステートの抽象内部クラス
            /// </summary>
            private abstract class AbstractControlRightInnerState : AbstractMainPageState
            {
                /// <summary>
                /// Inner states keep the outer state so they can switch it to a sibling inner
                /// state; a switch to ControlRightStateDisable goes through MainPage instead.
                /// </summary>
                protected ControlRightStateEnable outerState;

                public AbstractControlRightInnerState(MainPage mainPage, ControlRightStateEnable outerState)
                    : base(mainPage)
                {
                    this.outerState = outerState;
                }
            }

            /// <summary>
            /// インナーステートの有効プリセット無し状態
            /// </summary>
            private class StatePresetNothing : AbstractControlRightInnerState, IControlRight
            {
                public StatePresetNothing(MainPage mainPage, ControlRightStateEnable outerState)
                    : base(mainPage, outerState)
                {
                }

                /// <summary>
                /// GUI制御を実施
                /// </summary>
                public void ControlGuiComponents()
                {
                    // With no valid preset there is nothing to fix the camera to, so the preset
                    // checkbox and home-preset list are off while the PTZ controls stay usable.
                    this.mainPage.SetEnable_Control_CheckBox_SpecifiedPreset(false);
                    this.mainPage.SetEnable_Control_ComboBox_HomePreset(false);
                    this.mainPage.SetEnable_ControlRightCtrl(true);
                    this.mainPage.SetEnable_PTZ_Ctrls(true);
                }

                public void ClaimControlRight()
                {
                    // 空実装
                }

                public void YieldControlRight()
                {
                    // Yielding leaves the enable state entirely: MainPage runs Leave on the outer
                    // state, which reaches this inner state's Leave, and then Enter on the new
                    // disable state.
                    mainPage.changeControlRightState(new ControlRightStateDisable(mainPage));
                }

                public void FixCamera()
                {
                    // 空実装
                }

                public void UnFixCamera()
                {
                    // 空実装
                }

                public void Enter()
                {
                    mainPage.Control_UserControl_Video.CameraFixed(false /*fixCamera*/, true /*isControlRightExisted*/);
                }

                public void Leave()
                {
                }

                public void ReloadPreset()
                {
                    // No valid preset exists after the reload, so any camera-fixed display is
                    // cleared while control right is kept.
                    mainPage.ResetCameraFix(true);
                }
            }

            /// <summary>
            /// インナーステートのマニュアル制御状態
            /// </summary>
            private class StateManualControl : AbstractControlRightInnerState, IControlRight
            {
                public StateManualControl(MainPage mainPage, ControlRightStateEnable outerState)
                    : base(mainPage, outerState)
                {
                }

                /// <summary>
                /// GUI制御を実施
                /// </summary>
                public void ControlGuiComponents()
                {
                    // Manual control enables the preset checkbox so the camera can be fixed, but
                    // keeps the home-preset list off until that happens.
                    this.mainPage.SetEnable_Control_CheckBox_SpecifiedPreset(true);
                    this.mainPage.SetEnable_Control_ComboBox_HomePreset(false);
                    this.mainPage.SetEnable_ControlRightCtrl(true);
                    this.mainPage.SetEnable_PTZ_Ctrls(true);
                }

                public void ClaimControlRight()
                {
                    // 空実装
                }

                public void YieldControlRight()
                {
                    mainPage.changeControlRightState(new ControlRightStateDisable(mainPage));

                    // 監視操作権が無効になった場合は、＋アイコンは表示しない
                    if (System.Windows.Input.Cursors.Cross == mainPage.Control_UserControl_Video.GetCursor())
                    {
                        mainPage.Control_UserControl_Video.SetCursor(System.Windows.Input.Cursors.Arrow);
                    }
                }

                public void FixCamera()
                {
                    // Fixing moves to preset control within the same outer state; since this
                    // switch runs no Enter, the video's fixed display is set by the caller,
                    // MainPage.cameraFixEnable.
                    outerState.changeInnterState(new StatePresetControl(mainPage, outerState));
                }

                public void UnFixCamera()
                {
                    return;
                }

                public void Enter()
                {
                    mainPage.Control_UserControl_Video.CameraFixed(false /*fixCamera*/, true /*isControlRightExisted*/);
                }

                public void Leave()
                {
                }

                public void ReloadPreset()
                {
                }
            }

            /// <summary>
            /// インナーステートのプリセット制御状態
            /// </summary>
            private class StatePresetControl : AbstractControlRightInnerState, IControlRight
            {

                public StatePresetControl(MainPage mainPage, ControlRightStateEnable outerState)
                    : base(mainPage, outerState)
                {
                }

                /// <summary>
                /// GUI制御を実施
                /// </summary>
                public void ControlGuiComponents()
                {
                    // While held at a preset, the home-preset list is usable and the PTZ controls
                    // are off.
                    this.mainPage.SetEnable_Control_CheckBox_SpecifiedPreset(true);
                    this.mainPage.SetEnable_Control_ComboBox_HomePreset(true);
                    this.mainPage.SetEnable_ControlRightCtrl(true);
                    this.mainPage.SetEnable_PTZ_Ctrls(false);
                }

                public void ClaimControlRight()
                {
                    // 空実装
                }

                public void YieldControlRight()
                {
                    mainPage.changeControlRightState(new ControlRightStateDisable(mainPage));
                }

                public void FixCamera()
                {
                }

                public void UnFixCamera()
                {
                    // Unfixing returns to manual control in the same outer state;
                    // MainPage.cameraFixDisable updates the video display itself.
                    outerState.changeInnterState(new StateManualControl(mainPage, outerState));
                }

                public void Enter()
                {
                    mainPage.Control_UserControl_Video.CameraFixed(true /*fixCamera*/, true /*isControlRightExisted*/);
                }

                public void Leave()
                {
                }

                public void ReloadPreset()
                {
                }
            }
        }
    }
}
