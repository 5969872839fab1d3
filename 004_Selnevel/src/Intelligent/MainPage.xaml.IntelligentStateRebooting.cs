/*
 * Image state used while the camera's frames mark it as starting up. Each frame is shown under an
 * update label with all detection indicators off, no object overlay is drawn, and the auto-setting
 * mask and congestion threshold are cleared. The state object comes from
 * IntelligentStateFlyweightFactory, and MainPage.drawImage swaps between it and the running state
 * frame by frame from a JPEG header check.
 */
using Selnevel.Common.Tools;
using Selnevel.Intelligent.Model;
using System.Windows.Media;

namespace Selnevel.Intelligent
{
	public partial class MainPage
	{
		/// <summary>
		/// 初期起動中、または再起動中状態
		/// </summary>
		internal class IntelligentStateRebooting : AbstractIntelligentState, IDrawArea
		{
			public IntelligentStateRebooting(MainPage mainPage)
				: base(mainPage)
			{
				// nothing.
			}

			public void Enter()
			{
                #region 検知のクリア
                // Entering the state sets all 15 detection indicator images to the Off picture.
                for (int i = 0; i < 15 ; i++)
				{
					EventControl.IntelligentDetectionState state = EventControl.IntelligentDetectionState.Off;

                    mainPage.Control_UserControl_Camera.EventControl.IntelligentImageDetectionStatusImages[i].Source
	                = EventControl.INTELLIGENT_DETECTION_STATE_IMAGE[(int)state];
				}
                #endregion
            }

			public void Leave()
			{
				//nothing.
			}

			public void Draw(byte[] data)
			{
				// The label text comes from the Other_Update resource with a newline as its format
				// argument.
				mainPage.Control_UserControl_Video.Control_Label_Initialize.Content = string.Format((string)System.Windows.Application.Current.FindResource("Other_Update"), "\n");
				mainPage.Control_UserControl_Video.Control_Label_Initialize.Visibility = System.Windows.Visibility.Visible;

				byte[] decodedData = GetJpegImage(data);

				// Clearing the mask makes the auto-setting button report that nothing is detected
				// until a running frame supplies a new mask.
				mainPage.objectIdMask = null;
                mainPage.Control_UserControl_Video.Control_Congestion.ThresholdValue = 0;

                IntelligentAllParameters allParameters = ((App)System.Windows.Application.Current).AllParameters;
				if (null == allParameters)
				{
					return;
				}

                IntelligentRuleManager ruleManager = allParameters.RuleManager;
				if (null == ruleManager)
				{
					return;
				}

                IntelligentRuleParameter rule = ruleManager.GetByRuleNo(mainPage.Control_UserControl_Rule.SelectedRuleNo);

				DrawDetectArea(rule, decodedData);

				mainPage.setImageToVideoControl(decodedData);
			}

            public void ViewDetectEvent()
            {
                try
                {
                    int selectedRuleNo = mainPage.Control_UserControl_Rule.SelectedRuleNo;
                    #region 検知のクリア
                    IntelligentRuleManager ruleManager = ((App)System.Windows.Application.Current).AllParameters.RuleManager;

                    // Indicator indexes 0 to 14 map to rule numbers 1 to 15. The selected rule's
                    // name comes from the edited rule list and is drawn in the selected color; the
                    // others come from the camera's rule list in white, and every indicator gets
                    // image 0; any exception is discarded.
                    for (int i = 0; i < 15; ++i)
                    {
                        uint ruleNumber = (uint)(i + 1);

                        IntelligentRuleParameter ruleInfo = null;

                        System.Windows.Media.Color color = System.Windows.Media.Colors.White;

                        if (selectedRuleNo == ruleNumber)
                        {
                            ruleInfo = ruleManager.Get(i);
                            color = EventControl.EventSelectedColor;
                        }
                        else
                        {
                            ruleInfo = ruleManager.GetFromCameraRuleList(i);
                        }

                        mainPage.Control_UserControl_Camera.EventControl.IntelligentImageDetectionStatusImages[i].Source
                            = EventControl.INTELLIGENT_DETECTION_STATE_IMAGE[0];
                        mainPage.Control_UserControl_Camera.EventControl.SetDetectionName(ruleInfo, i);
                        mainPage.Control_UserControl_Camera.EventControl.SetDetectionNameColor(i, color);
                    }
                    #endregion
                }
                catch (System.Exception)
                {
                }
            }
        }
	}
}
