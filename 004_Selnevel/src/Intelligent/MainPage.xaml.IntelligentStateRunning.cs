/*
 * Image state for normal operation. Each frame is resized, overlaid with detected-object outlines
 * and tracks when the preset position counts as valid, painted with the selected rule's area
 * blocks and shown; ViewDetectEvent then lights the 15 detection indicators from the service's
 * trigger flags. Which rules' outlines are drawn depends on a drawing sub-state kept in
 * AbstractIntelligentState's static innerState: the selected rule only, all enabled rules, rules
 * of the same detection type, or none. The sub-state classes replace that static field themselves
 * when a DrawArea call asks for another mode.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Selnevel.Common.Tools;
using Selnevel.Intelligent.Model;
using Selnevel.Intelligent.View;

namespace Selnevel.Intelligent
{

	public partial class MainPage
	{
		/// <summary>
		/// 通常稼働中の状態
		/// </summary>
		internal class IntelligentStateRunning : AbstractIntelligentState , IDrawArea
		{
			public IntelligentStateRunning(MainPage mainPage)
				: base(mainPage)
			{
				// Every construction resets the shared sub-state to selected-rule mode.
				innerState = new DetectedStateSelected(this.mainPage, this);
			}

			public void Enter()
			{
			}

			public void Leave()
			{
			}

			public void Draw(byte[] data)
			{
				// Hiding the start-up label is the only step taken before the sub-state draws.
				mainPage.Control_UserControl_Video.Control_Label_Initialize.Visibility = System.Windows.Visibility.Hidden;
				innerState.Draw(data);
			}

            public void ViewDetectEvent()
            {
                try
                {
                    IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
                    if (allParameters == null)
                    {
                        return;
                    }
                    int selectedRuleNo = mainPage.Control_UserControl_Rule.SelectedRuleNo;
                    // The trigger flag for the selected rule is read at index 0, while every other
                    // rule is looked up by its rule number from 1 to 15.
                    bool isTriggerd = mainPage.intelligentService.IsRuleTriggerd(0);

                    IntelligentRuleManager ruleManager = allParameters.RuleManager;
                    // isValid is true when the preset checkbox is off or the rule's preset is
                    // unknown; otherwise the camera position must lie within the preset's margins,
                    // and false keeps every indicator Off.
                    bool isValid = mainPage.IsPresetPosValid(ruleManager.Preset);

                    for (int i = 0; i < 15; ++i)
                    {
                        uint ruleNumber = (uint)(i + 1);

                        IntelligentRuleParameter ruleInfo = null;

                        EventControl.IntelligentDetectionState state;

                        System.Windows.Media.Color color = System.Windows.Media.Colors.White;

                        // For example, with rule 4 selected, index 3 turns On only if flag 0 is
                        // set, the position is valid and rule 4 is enabled, and its name takes the
                        // selected color; index 5 turns On when flag 6 is set and the position is
                        // valid.
                        if (selectedRuleNo == ruleNumber)
                        {
                            ruleInfo = ruleManager.Get(i);
                            bool isEnable = ruleInfo.IsEnable;
                            if (isTriggerd && isValid && isEnable)
                            {
                                state = EventControl.IntelligentDetectionState.On;
                            }
                            else
                            {
                                state = EventControl.IntelligentDetectionState.Off;
                            }
                            color = EventControl.EventSelectedColor;
                        }
                        else
                        {
                            if (mainPage.intelligentService.IsRuleTriggerd(ruleNumber) && isValid)
                            {
                                state = EventControl.IntelligentDetectionState.On;
                            }
                            else
                            {
                                state = EventControl.IntelligentDetectionState.Off;
                            }
                            ruleInfo = ruleManager.GetFromCameraRuleList(i);
                        }

                        mainPage.Control_UserControl_Camera.EventControl.IntelligentImageDetectionStatusImages[i].Source
                            = EventControl.INTELLIGENT_DETECTION_STATE_IMAGE[(int)state];
                        mainPage.Control_UserControl_Camera.EventControl.SetDetectionName(ruleInfo, i);
                        mainPage.Control_UserControl_Camera.EventControl.SetDetectionNameColor(i, color);
                    }
                }
                catch (System.Exception)
                {
                }
            }

			/// <summary>
			/// 通常の状態
			/// </summary>
			private abstract class AbstractDetectedAreaState : AbstractMainPageState
			{
				protected IntelligentStateRunning outerState;

				public AbstractDetectedAreaState(MainPage mainPage, IntelligentStateRunning outerState)
					: base(mainPage)
				{
					this.outerState = outerState;
				}

				public virtual void Enter()
				{
				}

				public virtual void Leave()
				{
				}

				public virtual void DrawAreaSelected()
				{
					// Each mode change builds a new sub-state into the static field; the subclass
					// for the current mode overrides its own method with nothing, so choosing that
					// mode again keeps the instance.
					innerState = new DetectedStateSelected(mainPage, outerState);
				}

				public virtual void DrawAreaAll()
				{
					innerState = new DetectedAreaStateAll(mainPage, outerState);
				}

				public virtual void DrawAreaSameKind()
				{
					innerState = new DetectedAreaStateSameKind(mainPage, outerState);
				}

				public virtual void DrawAreaNothing()
				{
					innerState = new DetedtedAreaStateNothing(mainPage, outerState);
				}

				public virtual void Draw(byte[] data)
				{
					byte[] decodedData = outerState.GetJpegImage(data);

					IntelligentAllParameters allParameters;
					IntelligentRuleManager ruleManager;
					bool isValid = false;
					IntelligentRuleParameter rule = null;

                    // While the admin controller is still starting up no parameters are read: rule
                    // stays null and isValid false, so only the plain resized frame is shown.
                    if (!mainPage.networkController.IsStartUp)
                    {
                        allParameters = ((App)System.Windows.Application.Current).AllParameters;
                        if (allParameters == null)
                        {
                            return;
                        }
                        ruleManager = allParameters.RuleManager;
                        isValid = mainPage.IsPresetPosValid(ruleManager.Preset);
                        rule = ruleManager.GetByRuleNo(mainPage.Control_UserControl_Rule.SelectedRuleNo);
                    }

					// FrameMetaDataからObjectID情報を取得する
					if (isValid && !mainPage.networkController.IsStartUp)
					{
						// Detection data is decoded from the raw frame, not the resized one; a
						// null mask means nothing is overlaid for this frame, and that null also
						// becomes the mask seen by auto setting.
						byte[] decodedFrameMetadataImageData = mainPage.intelligentService.GetDetectedData(data);

                        mainPage.objectIdMask = mainPage.intelligentService.GetObjectIdMask(decodedFrameMetadataImageData);
						if (mainPage.objectIdMask != null)
						{
							List<ViewRuleInfo> viewRuleList;
							DrawBlockyOutlinesInfo(out viewRuleList);

							mainPage.drawDetectedBlock.Image = decodedData;

							// 検知オブジェクト、オブジェクト種別を取得し描画する
                            DetectProgressControl.DrawBlockyOutlinesEx(mainPage.intelligentService,
                                                                             viewRuleList,
                                                                             mainPage.Control_UserControl_Video.ShowObject,
                                                                             mainPage.objectIdMask,
                                                                             mainPage.drawDetectedBlock);
							// int.MinValue stands for no crossing position; only a
							// passing-detection rule hands its PositionOfPassingCriteria to
							// DrawTrack.
							int positionOfPassingCriteria = int.MinValue;

							if (rule != null &&
								IntelligentSettingToolValue.RuleType.PassingDetection == rule.Detection)
							{
								positionOfPassingCriteria = rule.PositionOfPassingCriteria;
							}

							// 検知Trackを取得する
                            DetectProgressControl.DrawTrack(mainPage.intelligentService,
															viewRuleList,
															mainPage.Control_UserControl_Video.ShowObject,
															mainPage.drawDetectedBlock,
							                                 positionOfPassingCriteria
															);
						}
					}

					// 検知領域のブロックを書く
                    outerState.DrawDetectArea(rule, decodedData);

					// 描画の実行
                    mainPage.setImageToVideoControl(decodedData);
				}

                public void ViewDetectEvent()
                {
                }

				/// <summary>
				/// Builds the list of rules whose outlines are drawn. The first entry is always the
				/// preview entry from setPreviewOutLineInfo; then each enabled camera rule other
				/// than the selected one is offered to setCameraRuleInfoOutLineInfo, which the base
				/// leaves empty, so selected-rule mode draws the preview entry alone.
				/// </summary>
				protected void DrawBlockyOutlinesInfo(out List<ViewRuleInfo> viewRuleList)
				{
					viewRuleList = new List<ViewRuleInfo>();

					int selectedRuleNo = mainPage.Control_UserControl_Rule.SelectedRuleNo;
                    IntelligentRuleParameter ruleInfo = ((App)System.Windows.Application.Current).AllParameters.RuleManager.GetByRuleNo(selectedRuleNo);
					setPreviewOutLineInfo(viewRuleList, ruleInfo);

					IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;
					int listSize = ruleManager.GetListSize();
					for (int i = 0; i < listSize; ++i)
					{
						IntelligentRuleParameter cameraRuleInfo = ruleManager.GetByRuleNoFromCameraRuleList(i + 1);
						if (null != cameraRuleInfo
							&& cameraRuleInfo.IsEnable)
						{
							if (null == ruleInfo || ruleInfo.RuleNo != cameraRuleInfo.RuleNo)
							{
								setCameraRuleInfoOutLineInfo(viewRuleList, ruleInfo, cameraRuleInfo);
							}
						}
					}
				}

				protected virtual void setPreviewOutLineInfo(List<ViewRuleInfo> viewRuleList, IntelligentRuleParameter ruleInfo)
				{
					ViewRuleInfo vari = null;
					// No selected rule, or one whose draw mode is not None and that has no region
					// yet, gets a white enabled entry numbered 0; otherwise the rule's own color
					// and enable flag are used.
					if (null == ruleInfo)
					{
                        vari = new ViewRuleInfo(System.Windows.Media.Colors.White, true, 0);

					}
					else if (IntelligentSettingToolValue.DrawMode.None == ruleInfo.SettingToolInfo 
						|| null != ruleInfo.Region)
					{
						vari = new ViewRuleInfo(ViewConverter.ToColor(ruleInfo.Color, ruleInfo.RuleNo), ruleInfo.IsEnable, 0);
					}
					else
					{
                        vari = new ViewRuleInfo(System.Windows.Media.Colors.White, true, 0);
					}
					viewRuleList.Add(vari);
				}

				protected virtual void setCameraRuleInfoOutLineInfo(List<ViewRuleInfo> viewRuleList, IntelligentRuleParameter ruleInfo, IntelligentRuleParameter cameraRuleInfo)
				{
				}
			}

			private class DetectedStateSelected : AbstractDetectedAreaState, IDrawArea
			{
				public DetectedStateSelected(MainPage mainPage, IntelligentStateRunning outerState)
					: base(mainPage, outerState)
				{
				}

				public override void DrawAreaSelected()
				{
					//nothing.
				}
			}

			private class DetectedAreaStateAll : AbstractDetectedAreaState, IDrawArea
			{
				public DetectedAreaStateAll(MainPage mainPage, IntelligentStateRunning outerState)
					: base(mainPage, outerState)
				{
				}

				public override void DrawAreaAll()
				{
					//nothing.
				}

				/// <summary>
				/// DrawBlockyOutlinesInfo only offers enabled rules, so every offered rule is added
				/// with its own color and number.
				/// </summary>
				protected override void setCameraRuleInfoOutLineInfo(List<ViewRuleInfo> viewRuleList, IntelligentRuleParameter ruleInfo, IntelligentRuleParameter cameraRuleInfo)
				{
					if (cameraRuleInfo.IsEnable)
					{
                        ViewRuleInfo vari = new ViewRuleInfo(ViewConverter.ToColor(cameraRuleInfo.Color, cameraRuleInfo.RuleNo), cameraRuleInfo.IsEnable, cameraRuleInfo.RuleNo);
						viewRuleList.Add(vari);
					}
				}
			}

			private class DetectedAreaStateSameKind : AbstractDetectedAreaState, IDrawArea
			{
				public DetectedAreaStateSameKind(MainPage mainPage, IntelligentStateRunning outerState)
					: base(mainPage, outerState)
				{
				}

				public override void DrawAreaSameKind()
				{
					//nothing.
				}

				protected override void setCameraRuleInfoOutLineInfo(List<ViewRuleInfo> viewRuleList, IntelligentRuleParameter ruleInfo, IntelligentRuleParameter cameraRuleInfo)
				{
					// Compares detection types with the selected rule; without a selected rule
					// nothing beyond the preview entry is added. For example, with a
					// passing-detection rule selected, only other enabled passing-detection rules
					// join the list.
					if (null == ruleInfo)
					{
						return;
					}
					if (ruleInfo.Detection == cameraRuleInfo.Detection)
					{
                        ViewRuleInfo vari = new ViewRuleInfo(ViewConverter.ToColor(cameraRuleInfo.Color, cameraRuleInfo.RuleNo), cameraRuleInfo.IsEnable, cameraRuleInfo.RuleNo);
						viewRuleList.Add(vari);
					}
				}
			}

			private class DetedtedAreaStateNothing: AbstractDetectedAreaState, IDrawArea
			{
				public DetedtedAreaStateNothing(MainPage mainPage, IntelligentStateRunning outerState)
					: base(mainPage, outerState)
				{
				}

				public override void DrawAreaNothing()
				{
					// nothing.
				}

				/// <summary>
				/// Still adds one white entry numbered 0 and ignores the selected rule; other rules
				/// are offered as usual, but the inherited base method adds none.
				/// </summary>
				protected override void setPreviewOutLineInfo(List<ViewRuleInfo> viewRuleList, IntelligentRuleParameter ruleInfo)
				{
                    ViewRuleInfo vari = new ViewRuleInfo(System.Windows.Media.Colors.White, true, 0);
					viewRuleList.Add(vari);
				}
			}
		}
	}
}
