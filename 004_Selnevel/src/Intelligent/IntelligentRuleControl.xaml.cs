/*
 * Code-behind for a WPF user control that lists detection rules and shows the selected rule's
 * settings for editing. Rules come from the application-wide IntelligentAllParameters:
 * UpdateRuleList fills the list view with ListViewData rows, and UpdateTabControl loads one
 * IntelligentRuleParameter into the detail controls. Edits either write straight into the rule
 * found by the selected row's No, or are passed to the owner through the public events.
 * SetEnableRuleControl then works out which parts are enabled. Public methods that may be called
 * off the UI thread move themselves onto the dispatcher with Invoke before touching controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Selnevel.Common.Control;
using Selnevel.Common.Tools;
using Selnevel.Intelligent.Model;
using Selnevel.Intelligent.Util;
using Selnevel.Intelligent.View;
using ViewLanguage = Selnevel.Common.Tools.ViewLanguage;

namespace Selnevel.Intelligent
{
	public partial class IntelligentRuleControl : UserControl
	{
		/// <summary>
		/// Raised after this control has written a change into the selected rule, so the owner can
		/// treat the rules as modified. Most of the other events pass on the sender and arguments
		/// of the matching WPF control event unchanged, and this control does no work of its own
		/// for them.
		/// </summary>
		public event EventHandler<EventArgs> RuleModifyEvent;

		/// <summary>
		/// Raised with true when the specified-preset box is checked or the preset choice changes
		/// while it is checked, and with false when the box is unchecked.
		/// </summary>
		public event EventHandler<CameraFixEventArgs> CameraFixEventHandler;

		public event EventHandler<EventArgs> DeleteRuleEventHandler;

		public event EventHandler<EventArgs> RuleSelectionChangedEventHandler;

		public event EventHandler<RoutedEventArgs> IncludeRectCheckedEventHandler;

		public event EventHandler<RoutedEventArgs> IncludePolygonCheckedEventHandler;

		public event EventHandler<RoutedEventArgs> OnClickAutoSettingEventHandler;

		public event EventHandler<RoutedEventArgs> OnClickRegionClearEventHandler;

		public event EventHandler<RoutedPropertyChangedEventArgs<double>> ObjectSizeSlider_ValueChangedEventHandler;

		public event EventHandler<MouseButtonEventArgs> Control_Slider_PreviewMouseLeftButtonDownEventHandler;

		public event EventHandler<MouseButtonEventArgs> Control_Slider_PreviewMouseLeftButtonUpEventHandler;

		public event EventHandler<KeyEventArgs> Control_Slider_PreviewKeyDownEventHandler;

		public event EventHandler<KeyEventArgs> Control_Slider_PreviewKeyUpEventHandler;

		public event EventHandler<KeyboardFocusChangedEventArgs> ObjectSizeNumericTextBox_LostKeyboardFocusEventHandler;

		public event EventHandler<KeyboardFocusChangedEventArgs> DetectTimeNumericTextBox_LostKeyboardFocusEventHandler;

		public event EventHandler<KeyboardFocusChangedEventArgs> Control_TextBox_RegionCovered_LostKeyboardFocusEventHandler;

		public event EventHandler<RoutedPropertyChangedEventArgs<double>> RegionCoveredSlider_ValueChangedEventHandler;

		public event EventHandler<EventArgs> ChangeColorEventHandler;

		public event EventHandler<RoutedEventArgs> ControlCheckBoxValidCheckedEventHandler;

		public event EventHandler<RoutedEventArgs> ControlCheckBoxValidUncheckedEventHandler;

		public event EventHandler<RoutedEventArgs> DirectionOfPassingSettingEventHandler;

		public event EventHandler<RoutedEventArgs> PositionOfPassingCriteriaEventHandler;

		public event EventHandler<KeyboardFocusChangedEventArgs> Control_TextBox_TrackSize_LostKeyboardFocusEventHandler;

		public event EventHandler<RoutedPropertyChangedEventArgs<double>> TrackSizeValueChangedEventHandler;

		/// <summary>
		/// Callback the owner sets to open the add-rule flow; AddRule only raises the
		/// openAddRuleDialog flag when this is set.
		/// </summary>
		public Action SetMainPageAddRule;

		/// <summary>
		/// Optional callback run at the end of SetEnableRuleControl so the owner can update its
		/// context menu to match the new enabled state.
		/// </summary>
		public Action SetEnableContextMenu;

		public bool isChangeRule;

		/// <summary>
		/// Set by AddRule when the add-rule callback is invoked, cleared by CancelRuleList, and
		/// read through OpenAddRuleDialog.
		/// </summary>
		public bool openAddRuleDialog;

		/// <summary>
		/// Set by a mouse wheel over the preset combo box so the next selection change puts back
		/// the index saved in MouseWheelPresetNo; arrow keys and a left button release clear it.
		/// </summary>
		private bool isPresetMouseWheel;

		private int MouseWheelPresetNo;

		/// <summary>
		/// Preset numbers in the same order as the rows of the preset combo box, so a combo index
		/// maps straight to a preset number. Filled only by SetPresetList; it stays null until that
		/// runs.
		/// </summary>
		private int[] presetNumberTable;

		/// <summary>
		/// While true, RuleUtfNameEdit_TextChanged marks the event handled and returns before the
		/// length check and the write-back.
		/// </summary>
		private bool isAdjustingText;

		private bool isMouseDown;

		private bool isMouseMove;

		private bool isObjectSizeSlider;

		/// <summary>
		/// False while an input method composition is in progress on the Unicode name box, so the
		/// 64-element length limit is not applied to half-composed text.
		/// </summary>
		private bool textChangeFlag = true;

		/// <summary>
		/// The number of the rule in the selected list row, or -1 when no row is selected.
		/// </summary>
		public int SelectedRuleNo
		{
			get
			{
				return this.GetSelectedRuleNo();
			}
		}

		public MainPage ParentPage
		{
			get;
			set;
		}

		/// <summary>
		/// Builds the control: picks the UI language, hides the Unicode name field when that
		/// language is not accepted, fills both device output combo boxes, clears the detail area
		/// and hooks text composition events on the Unicode name box.
		/// </summary>
		public IntelligentRuleControl()
		{
			this.InitializeComponent();
			string text = ViewLanguage.EN;
			try
			{
				// The culture lookup sits in an empty catch, so any failure leaves the language as
				// ViewLanguage.EN.
				text = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
			}
			catch
			{
			}
			if (!ViewLanguage.IsGlobalModelTwoLetterExceptEN(text))
			{
				this.Control_Grid_UtfName.Visibility = System.Windows.Visibility.Collapsed;
			}
            // One two-row table of localized labels feeds both device output combo boxes. Its row
            // index plus one is the value stored in DeviceOutputOnEvent and DeviceOutputOffEvent,
            // for example row 1 is stored as 2.
            DataTable dataSource = new DataTable("OutputList");
            dataSource.Columns.Add("Member", typeof(string));
            dataSource.Rows.Add(new object[]
			{
				(string)base.FindResource("Other_Output1On")
			});
            dataSource.Rows.Add(new object[]
			{
				(string)base.FindResource("Other_Output1Off")
			});
			// IListSource.GetList on a DataTable returns its default DataView, whose rows expose
			// the Member column named in DisplayMemberPath.
			this.Control_ComboBox_OnEventDevOutput.ItemsSource = ((IListSource)dataSource).GetList();
			this.Control_ComboBox_OnEventDevOutput.DisplayMemberPath = "Member";
			this.Control_ComboBox_OnEventDevOutput.SelectedIndex = 0;
			this.Control_ComboBox_OffEventDevOutput.ItemsSource = ((IListSource)dataSource).GetList();
			this.Control_ComboBox_OffEventDevOutput.DisplayMemberPath = "Member";
			this.Control_ComboBox_OffEventDevOutput.SelectedIndex = 0;
			// Passing null runs ClearTabControl, so the detail area starts empty with only the
			// common drawing-mode controls visible.
			this.UpdateTabControl(null);
			this.Control_ListView_Rule.Focusable = true;
			// Final input sets textChangeFlag, starting a composition clears it, and a composition
			// update with empty text sets it again.
			TextCompositionManager.AddPreviewTextInputHandler(this.Control_TextBox_UtfName, new TextCompositionEventHandler(this.OnPreviewTextInput));
			TextCompositionManager.AddPreviewTextInputStartHandler(this.Control_TextBox_UtfName, new TextCompositionEventHandler(this.OnPreviewTextInputStart));
			TextCompositionManager.AddPreviewTextInputUpdateHandler(this.Control_TextBox_UtfName, new TextCompositionEventHandler(this.OnPreviewTextInputUpdate));
		}

		private enum FocusMode
		{
			Auto,
			Infinity,
			Dome,
			Manual
		}

		private enum WhiteBalanceMode
		{
			Auto,
			WvhttpAuto,
			Manual,
			FluorescentL,
			FluorescentH,
			FluorescentW,
			Sodium,
			Halogen,
			Mercury
		}

		private enum CameraInfoParameter
		{
			ControlRight
		}

		/// <summary>
		/// Enables or disables the whole control; when IntelligentAllParameters.IsPTEnabled is
		/// false it also hides the preset section through RuleControlGuiControl.
		/// </summary>
		public void RuleBaseLock(bool isEnable)
		{
			if (this.Dispatcher.Thread != Thread.CurrentThread)
			{
				this.Dispatcher.Invoke(new Action<bool>(this.RuleBaseLock), new object[]
				{
					isEnable
				});
				return;
			}
			base.IsEnabled = isEnable;
			if (!IntelligentAllParameters.IsPTEnabled())
			{
				this.RuleControlGuiControl();
			}
		}

		/// <summary>
		/// Rebuilds the preset combo box and presetNumberTable side by side from the preset
		/// manager, with the home position first when it is valid and then every valid preset. Each
		/// preset adds exactly one row and one number, which is what keeps combo indexes and table
		/// indexes aligned for GetSelectedPreset and SetPresetNumber.
		/// </summary>
		public void SetPresetList(object sender, EventArgs e)
		{
			if (this.Dispatcher.Thread != Thread.CurrentThread)
			{
				this.Dispatcher.Invoke(new EventHandler(this.SetPresetList), new object[]
				{
					this,
					EventArgs.Empty
				});
				return;
			}
			List<int> list = new List<int>();
			IntelligentPresetManager presetManager = ((App)Application.Current).AllParameters.PresetManager;
			string @default = "Preset";
			string text = "Home position";
			try
			{
				// Falls back to the literal title when the resource cannot be found or cast.
				text = (string)base.FindResource("Other_HomePositionTitle");
			}
			catch
			{
			}
			DataTable dataTable = new DataTable("PresetList");
			dataTable.Columns.Add("Member", typeof(string));
			if (presetManager.HomePosition.IsValid)
			{
				dataTable.Rows.Add(new object[]
				{
					text
				});
				list.Add(presetManager.HomePosition.PresetNumber);
			}
			List<IntelligentPresetInfo> listOfValidPreset = presetManager.GetListOfValidPreset();
			foreach (IntelligentPresetInfo current in listOfValidPreset)
			{
				list.Add(current.PresetNumber);
				string ascii = ViewLanguage.EN;
				try
				{
					ascii = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
				}
				catch
				{
				}
				// Name choice for each preset: PresetNameML when the UI language is accepted and
				// that name is set, otherwise PresetName, otherwise a bracketed default built from
				// the number, for example preset 3 shows "(Preset3)".
				if (ViewLanguage.IsGlobalModelTwoLetterExceptEN(ascii) && !string.IsNullOrEmpty(current.PresetNameML))
				{
					dataTable.Rows.Add(new object[]
					{
						current.PresetNameML
					});
				}
				else if (!string.IsNullOrEmpty(current.PresetName))
				{
					dataTable.Rows.Add(new object[]
					{
						current.PresetName
					});
				}
				else
				{
					dataTable.Rows.Add(new object[]
					{
						"(" + @default + current.PresetNumber + ")"
					});
				}
			}
			this.presetNumberTable = list.ToArray();
			this.Control_ComboBox_HomePreset.ItemsSource = ((IListSource)dataTable).GetList();
			this.Control_ComboBox_HomePreset.DisplayMemberPath = "Member";
		}

		/// <summary>
		/// Shows the rule manager's preset in the combo box. int.MinValue leaves everything
		/// unchanged. 0 selects the first row and unchecks the specified-preset box when presets
		/// exist. Other negative values than -1 are ignored. For -1 or a positive value the number
		/// is looked up in presetNumberTable.
		/// </summary>
		public void SetPresetNumber(object sender, EventArgs e)
		{
			if (this.Dispatcher.Thread != Thread.CurrentThread)
			{
				this.Dispatcher.Invoke(new EventHandler(this.SetPresetNumber), new object[]
				{
					this,
					EventArgs.Empty
				});
				return;
			}
			int preset = ((App)Application.Current).AllParameters.RuleManager.Preset;
			if (int.MinValue == preset)
			{
				return;
			}
			if (preset == 0)
			{
				if (this.presetNumberTable != null && 0 < this.presetNumberTable.Length)
				{
					this.Control_CheckBox_SpecifiedPreset.IsChecked = new bool?(false);
				}
				this.Control_ComboBox_HomePreset.SelectedIndex = 0;
				return;
			}
			if (preset <= 0 && -1 != preset)
			{
				return;
			}
			// Without a preset table nothing can be matched, so the combo box is left with no
			// selection.
			if (this.presetNumberTable == null || this.presetNumberTable.Length == 0)
			{
				this.Control_ComboBox_HomePreset.SelectedIndex = -1;
				return;
			}
			int num = this.presetNumberTable.Length;
			int selectedIndex = -1;
			for (int i = 0; i < num; i++)
			{
				if (preset == this.presetNumberTable[i])
				{
					selectedIndex = i;
					break;
				}
			}
			// Example with presetNumberTable {1, 3, 5}: preset 3 selects row 1 and checks the box;
			// preset 4 is not found, so row 0 is selected and the box keeps its state.
			if (-1 != selectedIndex)
			{
				this.Control_CheckBox_SpecifiedPreset.IsChecked = new bool?(true);
			}
			else
			{
				selectedIndex = 0;
			}
			this.Control_ComboBox_HomePreset.SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// Hides the preset label, borders, check box and combo box, and moves the rule borders up
		/// to fixed margins. Hidden, unlike Collapsed, keeps the space these elements take in
		/// layout.
		/// </summary>
		public void RuleControlGuiControl()
		{
			this.Control_Border_Preset.Visibility = System.Windows.Visibility.Hidden;
			this.Control_Border_SelectPreset.Visibility = System.Windows.Visibility.Hidden;
			this.Control_Label_Preset.Visibility = System.Windows.Visibility.Hidden;
			this.Control_CheckBox_SpecifiedPreset.Visibility = System.Windows.Visibility.Hidden;
			this.Control_ComboBox_HomePreset.Visibility = System.Windows.Visibility.Hidden;
			this.Control_Border_Rule.Margin = new Thickness(0.0, 4.0, 0.0, 0.0);
			this.Control_Border_RuleList.Margin = new Thickness(0.0, 29.0, 0.0, 0.0);
			this.Control_Border_RuleInfo.Margin = new Thickness(0.0, 161.0, 0.0, 0.0);
		}

		private void Control_CheckBox_SpecifiedPreset_Checked(object sender, RoutedEventArgs e)
		{
			if (this.CameraFixEventHandler != null)
			{
				CameraFixEventArgs args = new CameraFixEventArgs(true);
				this.CameraFixEventHandler(this, args);
			}
		}

		private void Control_CheckBox_SpecifiedPreset_Unchecked(object sender, RoutedEventArgs e)
		{
			if (this.CameraFixEventHandler != null)
			{
				CameraFixEventArgs args = new CameraFixEventArgs(false);
				this.CameraFixEventHandler(this, args);
			}
		}

		/// <summary>
		/// Enables the specified-preset box only when at least one preset exists, and enables the
		/// combo box only when that box is checked and isEnable is true. presetNumberTable must
		/// already be filled by SetPresetList, because its Length is read without a null check.
		/// </summary>
		public void SetPresetEnable(bool isEnable)
		{
			if (this.presetNumberTable.Length < 1)
			{
				this.Control_CheckBox_SpecifiedPreset.IsEnabled = false;
			}
			else
			{
				this.Control_CheckBox_SpecifiedPreset.IsEnabled = isEnable;
			}
			if (this.Control_CheckBox_SpecifiedPreset.IsChecked.Value)
			{
				if (isEnable)
				{
					this.Control_ComboBox_HomePreset.IsEnabled = true;
					return;
				}
			}
			this.Control_ComboBox_HomePreset.IsEnabled = false;
		}

		/// <summary>
		/// Returns the preset number for the selected row, or int.MinValue when no row is selected
		/// or the specified-preset box is not checked. Example: table {0, 2, 7}, row 2 selected and
		/// box checked returns 7.
		/// </summary>
		public int GetSelectedPreset()
		{
			int result = -2147483648;
			int selectedIndex = this.Control_ComboBox_HomePreset.SelectedIndex;
			if (selectedIndex >= 0)
			{
				bool? isChecked = this.Control_CheckBox_SpecifiedPreset.IsChecked;
				if (isChecked.GetValueOrDefault() && isChecked.HasValue)
				{
					result = this.presetNumberTable[selectedIndex];
				}
			}
			return result;
		}

		/// <summary>
		/// During the parent page's first load the change is ignored and no event is raised.
		/// </summary>
		private void PresetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.ParentPage.IsFirstLoaded)
			{
				return;
			}
			// A wheel-driven change puts the index saved by the PreviewMouseWheel handler back. If
			// that index differs, the change caused by putting it back enters this handler again
			// with the flag already cleared and goes on to the camera-fix check below.
			if (this.isPresetMouseWheel)
			{
				this.isPresetMouseWheel = false;
				this.Control_ComboBox_HomePreset.SelectedIndex = this.MouseWheelPresetNo;
				return;
			}
			if (UtilConverter.ConvertToBool(this.Control_CheckBox_SpecifiedPreset.IsChecked) && this.CameraFixEventHandler != null)
			{
				CameraFixEventArgs args = new CameraFixEventArgs(true);
				this.CameraFixEventHandler(this, args);
			}
		}

		/// <summary>
		/// Calls the owner's add-rule callback when one is set, then refreshes the enabled state,
		/// which includes the 15-rule limit on the add button.
		/// </summary>
		private void AddRule(object sender, RoutedEventArgs e)
		{
			if (this.SetMainPageAddRule != null)
			{
				this.openAddRuleDialog = true;
				this.SetMainPageAddRule();
			}
			this.SetEnableRuleControl();
		}

		public void CancelRuleList()
		{
			this.openAddRuleDialog = false;
		}

		public bool OpenAddRuleDialog()
		{
			return this.openAddRuleDialog;
		}

		private void DeleteRule(object sender, RoutedEventArgs e)
		{
			if (this.DeleteRuleEventHandler != null)
			{
				this.DeleteRuleEventHandler(sender, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Moves the selection to a neighbour before removing the row: for three rows, removing
		/// selected row 2 selects row 1, and removing row 0 or 1 selects the next row. With one row
		/// left nothing is reselected, and the list becomes empty.
		/// </summary>
		public void DeleteListView(ListViewData listViewData)
		{
			if (this.Control_ListView_Rule.Items.Count > 1)
			{
				int selectedIndex = this.Control_ListView_Rule.SelectedIndex;
				if (selectedIndex == this.Control_ListView_Rule.Items.Count - 1)
				{
					this.Control_ListView_Rule.SelectedIndex = selectedIndex - 1;
				}
				else
				{
					this.Control_ListView_Rule.SelectedIndex = selectedIndex + 1;
				}
			}
			this.Control_ListView_Rule.Items.Remove(listViewData);
			this.Control_ListView_Rule.Items.Refresh();
			this.Control_ListView_Rule.ScrollIntoView(this.Control_ListView_Rule.SelectedItem);
		}

		/// <summary>
		/// Forwards only while the check box has focus, so IsChecked changes made from code, such
		/// as UpdateTabControl loading a rule, are not passed on.
		/// </summary>
		private void Control_CheckBox_Valid_Checked(object sender, RoutedEventArgs e)
		{
			if (!this.Control_CheckBox_Valid.IsFocused)
			{
				return;
			}
			if (this.ControlCheckBoxValidCheckedEventHandler != null)
			{
				this.ControlCheckBoxValidCheckedEventHandler(sender, e);
			}
		}

		private void Control_CheckBox_Valid_Unchecked(object sender, RoutedEventArgs e)
		{
			if (!this.Control_CheckBox_Valid.IsFocused)
			{
				return;
			}
			if (this.ControlCheckBoxValidUncheckedEventHandler != null)
			{
				this.ControlCheckBoxValidUncheckedEventHandler(sender, e);
			}
		}

		/// <summary>
		/// Writes the ASCII name into the selected rule on every keystroke. RuleModifyEvent is
		/// raised even when no row is selected.
		/// </summary>
		private void RuleNameEdit_TextChanged(object sender, TextChangedEventArgs e)
		{
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData != null)
			{
				IntelligentRuleParameter byRuleNo = ((App)Application.Current).AllParameters.RuleManager.GetByRuleNo(listViewData.No);
				byRuleNo.NameAscii = this.Control_TextBox_Name.Text;
			}
			if (this.RuleModifyEvent != null)
			{
				this.RuleModifyEvent(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Cuts the Unicode name down to 64 text elements when needed, then writes it into the
		/// selected rule. Text elements count a surrogate pair or a base character with combining
		/// marks as one, so the limit is on what the user sees rather than on UTF-16 code units.
		/// </summary>
		private void RuleUtfNameEdit_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (this.isAdjustingText)
			{
				e.Handled = true;
				return;
			}
			// Outside input method composition, a name more than 64 elements long is trimmed. The
			// trim itself runs later through the dispatcher, so this pass still writes the longer
			// text into the rule.
			if (this.textChangeFlag)
			{
				int maxLength = 64;
				string text = this.Control_TextBox_UtfName.Text;
				StringInfo stringInfo = new StringInfo(text);
				int num = stringInfo.LengthInTextElements - maxLength;
				if (num >= 1)
				{
					this.AdjustText(text, maxLength);
				}
			}
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData != null)
			{
				IntelligentRuleParameter byRuleNo = ((App)Application.Current).AllParameters.RuleManager.GetByRuleNo(listViewData.No);
				byRuleNo.NameUnicode = this.Control_TextBox_UtfName.Text;
				if (this.RuleModifyEvent != null)
				{
					this.RuleModifyEvent(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Queues a trim that removes the extra text elements just before the caret, keeps
		/// everything after it and places the caret at the end of the kept prefix. isAdjustingText
		/// is set and cleared around the BeginInvoke call, while the queued delegate runs later on
		/// the dispatcher.
		/// </summary>
		protected void AdjustText(string ruleName, int maxLength)
		{
			this.isAdjustingText = true;
			base.Dispatcher.BeginInvoke(new Action(delegate
			{
				try
				{
					StringInfo stringInfo = new StringInfo(ruleName);
					int num = stringInfo.LengthInTextElements - maxLength;
					int selectionStart = this.Control_TextBox_UtfName.SelectionStart;
					// The caret position counts UTF-16 code units, so the text before it is
					// measured again in text elements before the cut is made.
					StringInfo stringInfo2 = new StringInfo(ruleName.Substring(0, selectionStart));
					int lengthInTextElements = stringInfo2.LengthInTextElements;
					// Example with maxLength 64, a 66-element name and the caret after element 30:
					// num is 2, so elements 0 to 27 are kept, then elements 30 to 65 are added,
					// giving 64 elements with the caret after element 28.
					string text = stringInfo.SubstringByTextElements(0, lengthInTextElements - num);
					stringInfo2 = new StringInfo(text);
					string text2 = "";
					// When the kept prefix alone already reaches the limit, the text after the
					// caret is dropped instead of added.
					if (stringInfo2.LengthInTextElements < maxLength)
					{
						text2 = stringInfo.SubstringByTextElements(lengthInTextElements);
					}
					this.Control_TextBox_UtfName.Text = text + text2;
					this.Control_TextBox_UtfName.SelectionStart = text.Length;
				}
				catch
				{
				}
			}), new object[0]);
			this.isAdjustingText = false;
		}

		private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			this.textChangeFlag = true;
		}

		private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
		{
			this.textChangeFlag = false;
		}

		/// <summary>
		/// A composition update with empty text means the composition was removed, so the length
		/// check is allowed again.
		/// </summary>
		private void OnPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
		{
			if (e.TextComposition.CompositionText.Length == 0)
			{
				this.textChangeFlag = true;
				return;
			}
		}

		/// <summary>
		/// Forwards the rectangle drawing-mode choice to the owner, then reports the rule as
		/// modified.
		/// </summary>
		private void IncludeRectChecked(object sender, RoutedEventArgs e)
		{
			if (this.IncludeRectCheckedEventHandler != null)
			{
				this.IncludeRectCheckedEventHandler(sender, e);
			}
			if (this.RuleModifyEvent != null)
			{
				this.RuleModifyEvent(this, EventArgs.Empty);
			}
		}

		private void IncludePolygonChecked(object sender, RoutedEventArgs e)
		{
			if (this.IncludePolygonCheckedEventHandler != null)
			{
				this.IncludePolygonCheckedEventHandler(sender, e);
			}
			if (this.RuleModifyEvent != null)
			{
				this.RuleModifyEvent(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Sets the polygon Clear button and the line Clear button to the same enabled state.
		/// </summary>
		public void ControlButtonClearEnabled(bool isEnabled)
		{
			this.Control_Button_Clear.IsEnabled = (this.Control_Button_LineClear.IsEnabled = isEnabled);
		}

		public void RegionClear(object sender, RoutedEventArgs e)
		{
			if (this.OnClickRegionClearEventHandler != null)
			{
				this.OnClickRegionClearEventHandler(sender, e);
			}
		}

		/// <summary>
		/// Forwards only while the user is working with the combo box, either focused or with its
		/// drop-down open, so setting SelectedIndex from UpdateTabControl does not raise a colour
		/// change.
		/// </summary>
		private void Control_ComboBox_Color_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.Control_ComboBox_Color.IsFocused || this.Control_ComboBox_Color.IsDropDownOpen)
			{
				if (this.ChangeColorEventHandler != null)
				{
					this.ChangeColorEventHandler(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Set to true on a left button press over any slider that uses this handler. This control
		/// only sets isMouseDown, isMouseMove and isObjectSizeSlider to true; resetting them to
		/// false happens through these public properties.
		/// </summary>
		public bool IsMouseDown
		{
			get
			{
				return this.isMouseDown;
			}
			set
			{
				this.isMouseDown = value;
			}
		}

		public bool IsMouseMove
		{
			get
			{
				return this.isMouseMove;
			}
			set
			{
				this.isMouseMove = value;
			}
		}

		public bool IsObjectSizeSlider
		{
			get
			{
				return this.isObjectSizeSlider;
			}
			set
			{
				this.isObjectSizeSlider = value;
			}
		}

		/// <summary>
		/// The flag is set before the owner's handler runs, so the handler already sees IsMouseDown
		/// as true; IsObjectSizeSlider is set only afterwards.
		/// </summary>
		private void Control_Slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.isMouseDown = true;
			if (this.Control_Slider_PreviewMouseLeftButtonDownEventHandler != null)
			{
				this.Control_Slider_PreviewMouseLeftButtonDownEventHandler(sender, e);
			}
			if (sender == this.Control_Slider_ObjectSize)
			{
				this.isObjectSizeSlider = true;
			}
		}

		/// <summary>
		/// Marks a drag only while the button is held down, so other code can tell a drag apart
		/// from a simple click.
		/// </summary>
		private void Control_Slider_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.isMouseDown)
			{
				this.isMouseMove = true;
			}
		}

		private void Control_Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (this.Control_Slider_PreviewMouseLeftButtonUpEventHandler != null)
			{
				this.Control_Slider_PreviewMouseLeftButtonUpEventHandler(sender, e);
			}
		}

		/// <summary>
		/// Key events are forwarded only for the arrow keys, Page Up and Page Down;
		/// IsKeyDenyBySlider screens out every other key.
		/// </summary>
		private void Control_Slider_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (IntelligentRuleControl.IsKeyDenyBySlider(e))
			{
				return;
			}
			if (this.Control_Slider_PreviewKeyDownEventHandler != null)
			{
				this.Control_Slider_PreviewKeyDownEventHandler(sender, e);
			}
		}

		private void Control_Slider_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (IntelligentRuleControl.IsKeyDenyBySlider(e))
			{
				return;
			}
			if (this.Control_Slider_PreviewKeyUpEventHandler != null)
			{
				this.Control_Slider_PreviewKeyUpEventHandler(sender, e);
			}
		}

		/// <summary>
		/// Returns true for every key except Left, Right, Up, Down, Next (Page Down) and Prior
		/// (Page Up).
		/// </summary>
		private static bool IsKeyDenyBySlider(KeyEventArgs e)
		{
			return e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Next && e.Key != Key.Prior;
		}

		private void ObjectSizeNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (this.ObjectSizeNumericTextBox_LostKeyboardFocusEventHandler != null)
			{
				this.ObjectSizeNumericTextBox_LostKeyboardFocusEventHandler(sender, e);
			}
		}

		private void ObjectSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (this.ObjectSizeSlider_ValueChangedEventHandler != null)
			{
				this.ObjectSizeSlider_ValueChangedEventHandler(sender, e);
			}
		}

		private void DetectTimeNumericTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (this.DetectTimeNumericTextBox_LostKeyboardFocusEventHandler != null)
			{
				this.DetectTimeNumericTextBox_LostKeyboardFocusEventHandler(sender, e);
			}
		}

		/// <summary>
		/// Snaps the slider to whole seconds and stores the value in the selected rule as frames
		/// through ViewConverter.SecondToFrame. With no row selected nothing is written and the
		/// slider keeps its fractional value.
		/// </summary>
		private void DetectTimeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData != null)
			{
				// The cast truncates, for example 3.7 becomes 3. Setting Value here enters this
				// handler again with 3; setting 3 a second time changes nothing and raises no
				// further event.
				this.Control_Slider_DetectTime.Value = (double)((int)e.NewValue);
				IntelligentAllParameters allParameters = ((App)Application.Current).AllParameters;
				IntelligentRuleParameter byRuleNo = allParameters.RuleManager.GetByRuleNo(listViewData.No);
				byRuleNo.ExistenceTimeMin = ViewConverter.SecondToFrame((int)this.Control_Slider_DetectTime.Value);
				this.SetEnableRuleControl();
				if (this.RuleModifyEvent != null)
				{
					this.RuleModifyEvent(this, EventArgs.Empty);
				}
			}
		}

		private void Control_TextBox_RegionCovered_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (this.Control_TextBox_RegionCovered_LostKeyboardFocusEventHandler != null)
			{
				this.Control_TextBox_RegionCovered_LostKeyboardFocusEventHandler(sender, e);
			}
		}

		private void RegionCoveredSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (this.RegionCoveredSlider_ValueChangedEventHandler != null)
			{
				this.RegionCoveredSlider_ValueChangedEventHandler(sender, e);
			}
		}

		/// <summary>
		/// Copies the three action check boxes into the selected rule. .Value is read on each one,
		/// so none of them may be in the indeterminate state.
		/// </summary>
		private void ActionSetting(object sender, RoutedEventArgs e)
		{
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData != null)
			{
				IntelligentAllParameters allParameters = ((App)Application.Current).AllParameters;
				IntelligentRuleParameter byRuleNo = allParameters.RuleManager.GetByRuleNo(listViewData.No);
				byRuleNo.IsOnEventActionEnable = this.Control_CheckBox_OnEventAction.IsChecked.Value;
				byRuleNo.IsOffEventActionEnable = this.Control_CheckBox_OffEventAction.IsChecked.Value;
				byRuleNo.IsDetectActionEnable = this.Control_CheckBox_ContinuousMotionAction.IsChecked.Value;
				bool? isChecked = this.Control_CheckBox_OnEventAction.IsChecked;
				// When all three actions are off, mail and upload are also unchecked and switched
				// off in the rule, because SetEnableActionSetting will disable those boxes and
				// they would otherwise keep a setting the user can no longer change.
				if (!isChecked.GetValueOrDefault() && isChecked.HasValue)
				{
					bool? isChecked2 = this.Control_CheckBox_OffEventAction.IsChecked;
					if (!isChecked2.GetValueOrDefault() && isChecked2.HasValue)
					{
						bool? isChecked3 = this.Control_CheckBox_ContinuousMotionAction.IsChecked;
						if (!isChecked3.GetValueOrDefault() && isChecked3.HasValue)
						{
							this.Control_CheckBox_Mail.IsChecked = new bool?(false);
							this.Control_CheckBox_Upload.IsChecked = new bool?(false);
							byRuleNo.IsSendMailEnable = false;
							byRuleNo.IsVideoRecordingEnable = false;
						}
					}
				}
				this.SetEnableRuleControl();
				if (this.RuleModifyEvent != null)
				{
					this.RuleModifyEvent(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Stores the mail check box into the selected rule, then refreshes the enabled state and
		/// reports the change.
		/// </summary>
		private void MailCheckBox_Click(object sender, RoutedEventArgs e)
		{
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData != null)
			{
				IntelligentAllParameters allParameters = ((App)Application.Current).AllParameters;
				IntelligentRuleParameter byRuleNo = allParameters.RuleManager.GetByRuleNo(listViewData.No);
				byRuleNo.IsSendMailEnable = this.Control_CheckBox_Mail.IsChecked.Value;
				this.SetEnableRuleControl();
				if (this.RuleModifyEvent != null)
				{
					this.RuleModifyEvent(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Stores the upload check box in IsVideoRecordingEnable of the selected rule, then
		/// refreshes the enabled state and reports the change.
		/// </summary>
		private void UploadCheckBox_Click(object sender, RoutedEventArgs e)
		{
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData != null)
			{
				IntelligentAllParameters allParameters = ((App)Application.Current).AllParameters;
				IntelligentRuleParameter byRuleNo = allParameters.RuleManager.GetByRuleNo(listViewData.No);
				byRuleNo.IsVideoRecordingEnable = this.Control_CheckBox_Upload.IsChecked.Value;
				this.SetEnableRuleControl();
				if (this.RuleModifyEvent != null)
				{
					this.RuleModifyEvent(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Recomputes which parts of the control are enabled from the list and the selected row. It
		/// does nothing while the parent page is in its first load or a reload.
		/// </summary>
		public void SetEnableRuleControl()
		{
			if (this.Dispatcher.Thread != Thread.CurrentThread)
			{
				this.Dispatcher.Invoke(new Action(this.SetEnableRuleControl), new object[0]);
				return;
			}
			if (this.ParentPage.IsFirstLoaded || this.ParentPage.IsReloaded)
			{
				return;
			}
			// At 15 or more listed rules the add button is disabled.
			if (this.Control_ListView_Rule.Items.Count >= 15)
			{
				this.Control_Button_AddRule.IsEnabled = false;
			}
			else
			{
				this.Control_Button_AddRule.IsEnabled = true;
			}
			bool flag = false;
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData == null)
			{
				this.Control_Button_DeleteRule.IsEnabled = false;
				this.Control_Grid_RuleNo.IsEnabled = false;
				this.Control_Grid_RuleType.IsEnabled = false;
				this.Control_Grid_Active.IsEnabled = false;
				flag = false;
			}
			else
			{
				this.Control_Button_DeleteRule.IsEnabled = true;
				this.Control_Grid_RuleNo.IsEnabled = true;
				this.Control_Grid_RuleType.IsEnabled = true;
				this.Control_Grid_Active.IsEnabled = true;
				// The detail and action areas are enabled only when the row's Active text equals
				// the localized valid label. If that resource cannot be read, the empty catch
				// leaves them disabled.
				try
				{
					if (listViewData.Active == (string)Application.Current.FindResource("Other_ValidLabel"))
					{
						flag = true;
					}
					else
					{
						flag = false;
					}
				}
				catch
				{
				}
			}
			this.Control_Grid_DetectSetting.IsEnabled = flag;
			if (listViewData != null)
			{
				IntelligentRuleParameter byRuleNo = ((App)Application.Current).AllParameters.RuleManager.GetByRuleNo(listViewData.No);
				if (byRuleNo != null)
				{
					// Tamper detection rules cannot change drawing mode. When the selected row's
					// number has no rule, the drawing-mode state is left as it was.
					if (byRuleNo.Detection == IntelligentSettingToolValue.RuleType.TamperDetection)
					{
						this.Control_Grid_DrawingMode.IsEnabled = false;
					}
					else
					{
						this.Control_Grid_DrawingMode.IsEnabled = true;
					}
				}
			}
			this.Control_Grid_ActionSetting.IsEnabled = flag;
			this.SetEnableActionSetting();
			this.SetEnableOutputSetting();
			if (this.SetEnableContextMenu != null)
			{
				this.SetEnableContextMenu();
			}
		}

		/// <summary>
		/// Mail and upload are enabled only when a row is selected, the rule is marked valid, and
		/// at least one of the on-event, off-event or continuous actions is checked.
		/// </summary>
		public void SetEnableActionSetting()
		{
			bool isEnabled = false;
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData == null)
			{
				isEnabled = false;
			}
			else
			{
				if (this.Control_CheckBox_OnEventAction.IsChecked.Value || this.Control_CheckBox_OffEventAction.IsChecked.Value || this.Control_CheckBox_ContinuousMotionAction.IsChecked.Value)
				{
					if (this.Control_CheckBox_Valid.IsChecked.Value)
					{
						isEnabled = true;
					}
				}
			}
			this.Control_CheckBox_Mail.IsEnabled = isEnabled;
			this.Control_CheckBox_Upload.IsEnabled = isEnabled;
		}

		/// <summary>
		/// Each device output combo box is enabled only when a row is selected and its own check
		/// box is checked.
		/// </summary>
		public void SetEnableOutputSetting()
		{
			bool isEnabled = false;
			bool isEnabled2 = false;
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData == null)
			{
				isEnabled2 = (isEnabled = false);
			}
			else
			{
				isEnabled = UtilConverter.ConvertToBool(this.Control_CheckBox_OnEventDevOutput.IsChecked);
				isEnabled2 = UtilConverter.ConvertToBool(this.Control_CheckBox_OffEventDevOutput.IsChecked);
			}
			this.Control_ComboBox_OnEventDevOutput.IsEnabled = isEnabled;
			this.Control_ComboBox_OffEventDevOutput.IsEnabled = isEnabled2;
		}

		/// <summary>
		/// Saves the current index before the wheel changes it, so PresetComboBox_SelectionChanged
		/// can put it back and the wheel does not change the preset.
		/// </summary>
		private void Control_ComboBox_HomePreset_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			this.isPresetMouseWheel = true;
			this.MouseWheelPresetNo = this.Control_ComboBox_HomePreset.SelectedIndex;
		}

		private void Control_ComboBox_HomePreset_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.isPresetMouseWheel = false;
			this.MouseWheelPresetNo = 0;
		}

		/// <summary>
		/// Arrow keys are marked handled, so they cannot step through presets, and any pending
		/// wheel restore is dropped. Other keys pass through.
		/// </summary>
		private void Control_ComboBox_HomePreset_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Up && e.Key != Key.Down)
			{
				return;
			}
			e.Handled = true;
			this.isPresetMouseWheel = false;
			this.MouseWheelPresetNo = 0;
		}

		/// <summary>
		/// Invoke blocks the calling thread until the UI thread has read the selection. The result
		/// is -1 when nothing is selected.
		/// </summary>
		public int GetSelectedRuleNo()
		{
			if (base.Dispatcher.Thread != Thread.CurrentThread)
			{
				return (int)base.Dispatcher.Invoke(new Func<int>(this.GetSelectedRuleNo), null);
			}
			ListViewData listViewData = this.Control_ListView_Rule.SelectedItem as ListViewData;
			if (listViewData == null)
			{
				return -1;
			}
			return listViewData.No;
		}

		/// <summary>
		/// Rebuilds the list from the rule manager in the event arguments, adding only rules whose
		/// type is valid and which are marked to show. When the arguments carry no parameters or no
		/// rule manager, the old rows are kept.
		/// </summary>
		public void UpdateRuleList(object sender, AdminGetEventArgs e)
		{
			if (this.Dispatcher.Thread != Thread.CurrentThread)
			{
				this.Dispatcher.Invoke(new EventHandler<AdminGetEventArgs>(this.UpdateRuleList), new object[]
				{
					this,
					e
				});
				return;
			}
			IntelligentAllParameters allParameters = e.AllParameters;
			if (allParameters == null || allParameters.RuleManager == null)
			{
				return;
			}
			// Clearing the items removes the selection, and that passes through ChangeRule like
			// any other selection change.
			this.Control_ListView_Rule.Items.Clear();
			IntelligentRuleManager ruleManager = allParameters.RuleManager;
			int listSize = ruleManager.GetListSize();
			for (int i = 0; i < listSize; i++)
			{
				IntelligentRuleParameter intelligentRuleParameter = ruleManager.Get(i);
				if (intelligentRuleParameter.IsRuleTypeValid && intelligentRuleParameter.CanShow)
				{
					this.addListView(intelligentRuleParameter);
				}
			}
			this.Control_ListView_Rule.Items.Refresh();
			this.Control_ListView_Rule.ScrollIntoView(this.Control_ListView_Rule.SelectedItem);
		}

		/// <summary>
		/// Selects the row for ruleNo or, if that rule is missing, the nearest existing lower
		/// number. An empty list or a ruleNo of zero or less selects index 0.
		/// </summary>
		public void SelectRule(int ruleNo)
		{
			if (this.Dispatcher.Thread != Thread.CurrentThread)
			{
				this.Dispatcher.Invoke(new Action<int>(this.SelectRule), new object[]
				{
					ruleNo
				});
				return;
			}
			if (this.Control_ListView_Rule.Items.Count == 0 || 0 >= ruleNo)
			{
				this.Control_ListView_Rule.SelectedIndex = 0;
				return;
			}
			IntelligentRuleManager ruleManager = ((App)Application.Current).AllParameters.RuleManager;
			bool isExist = false;
			int num = ruleNo;
			int ruleNo2 = 0;
			// Steps down from ruleNo at most as many times as there are rows. Example with three
			// rows and rules 1, 2 and 4: ruleNo 5 checks 5 and finds 4. With only rule 1 it checks
			// 5, 4 and 3, finds nothing and uses the first row's number.
			for (int i = 0; i < this.Control_ListView_Rule.Items.Count; i++)
			{
				isExist = ruleManager.IsRuleExist(num);
				if (isExist)
				{
					ruleNo2 = num;
					break;
				}
				num--;
			}
			if (!isExist)
			{
				ruleNo2 = ((ListViewData)this.Control_ListView_Rule.Items[0]).No;
			}
			// The loop does not break, so if several rows share the number the last one is
			// selected. If the number found has no row, the selection stays as it was.
			for (int j = 0; j < this.Control_ListView_Rule.Items.Count; j++)
			{
				if (ruleNo2 == ((ListViewData)this.Control_ListView_Rule.Items[j]).No)
				{
					this.Control_ListView_Rule.SelectedIndex = j;
				}
			}
		}

		/// <summary>
		/// Builds one list row with the rule number, the localized valid or invalid label, the type
		/// label and a brush from the rule's colour. A missing resource stops the filling at that
		/// point, but the row is still added.
		/// </summary>
		private void addListView(IntelligentRuleParameter rule)
		{
			ListViewData listViewData = new ListViewData();
			listViewData.No = rule.RuleNo;
			try
			{
				if (rule.IsEnable)
				{
					listViewData.Active = (string)Application.Current.FindResource("Other_ValidLabel");
				}
				else
				{
					listViewData.Active = (string)Application.Current.FindResource("Other_InvalidLabel");
				}
				switch (rule.Detection)
				{
				case IntelligentSettingToolValue.RuleType.ObjectPresence:
					listViewData.Type = (string)Application.Current.FindResource("Other_PresenceDetectLabel");
					break;
				case IntelligentSettingToolValue.RuleType.AbandonedObject:
					listViewData.Type = (string)Application.Current.FindResource("Other_AbandoneDetectLabel");
					break;
				case IntelligentSettingToolValue.RuleType.ObjectRemoval:
					listViewData.Type = (string)Application.Current.FindResource("Other_RemovalDetectLabel");
					break;
				case IntelligentSettingToolValue.RuleType.TamperDetection:
					listViewData.Type = (string)Application.Current.FindResource("Other_TamperDetectLabel");
					break;
				case IntelligentSettingToolValue.RuleType.PassingDetection:
					listViewData.Type = (string)Application.Current.FindResource("Other_PassingDetectionLabel");
					break;
				}
				listViewData.Color = new SolidColorBrush(ViewConverter.ToColor(rule.Color, rule.RuleNo));
			}
			catch (ResourceReferenceKeyNotFoundException)
			{
			}
			this.Control_ListView_Rule.Items.Add(listViewData);
		}

		/// <summary>
		/// When the list still has rows and a change only removed the selection, for example a
		/// Ctrl+click on the selected row, the removed row is selected again and no event is
		/// raised. When the list becomes empty the change is passed on.
		/// </summary>
		public void ChangeRule(object sender, SelectionChangedEventArgs e)
		{
			if (this.Control_ListView_Rule.Items.Count > 0 && e.AddedItems.Count == 0 && 1 <= e.RemovedItems.Count)
			{
				this.Control_ListView_Rule.SelectedItem = e.RemovedItems[0];
				e.Handled = true;
				return;
			}
			if (this.RuleSelectionChangedEventHandler != null)
			{
				this.RuleSelectionChangedEventHandler(sender, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Loads one rule into the detail area, or clears it for null. Setting texts, check states
		/// and combo indexes here also runs their change handlers where they exist, and those
		/// handlers can write the shown values back into the selected rule and raise
		/// RuleModifyEvent.
		/// </summary>
		public void UpdateTabControl(IntelligentRuleParameter rule)
		{
			this.LayoutRuleTabCommon();
			if (rule == null)
			{
				this.ClearTabControl();
				return;
			}
			this.Control_Label_RuleNoDisp.Content = rule.RuleNo.ToString();
			this.Control_Label_RuleTypeDisp.Content = this.getRuleTypeDispString(rule.Detection);
			this.Control_CheckBox_Valid.IsChecked = new bool?(rule.IsEnable);
			this.Control_TextBox_Name.Text = rule.NameAscii;
			this.Control_TextBox_UtfName.Text = rule.NameUnicode;
			// Rectangle mode always disables the polygon Clear button. Polygon mode enables it
			// only when CheckInvalidDrawSetting reports the drawn region as not invalid.
			if (rule.SettingToolInfo == IntelligentSettingToolValue.DrawMode.Rect)
			{
				this.Control_RadioButton_Rect.IsChecked = new bool?(true);
				this.Control_Button_Clear.IsEnabled = false;
			}
			else
			{
				this.Control_RadioButton_Polygon.IsChecked = new bool?(true);
				this.Control_Button_Clear.IsEnabled = !rule.CheckInvalidDrawSetting();
			}
			this.Control_ComboBox_Color.SelectedIndex = ViewConverter.CheckRegionColor(rule.Color, rule.RuleNo);
			// Each rule type shows its own set of detection controls and hides the others. Any
			// other type leaves the type-specific controls as they were.
			switch (rule.Detection)
			{
			case IntelligentSettingToolValue.RuleType.ObjectPresence:
				this.ShowTabObjectPresence(rule);
				break;
			case IntelligentSettingToolValue.RuleType.AbandonedObject:
				this.ShowTabAbandonedObject(rule);
				break;
			case IntelligentSettingToolValue.RuleType.ObjectRemoval:
				this.ShowTabObjectRemoval(rule);
				break;
			case IntelligentSettingToolValue.RuleType.TamperDetection:
				this.ShowTabTamperDetection(rule);
				break;
			case IntelligentSettingToolValue.RuleType.PassingDetection:
				this.ShowTabPassingDetection(rule);
				break;
			}
			this.Control_CheckBox_OnEventAction.IsChecked = new bool?(rule.IsOnEventActionEnable);
			this.Control_CheckBox_OffEventAction.IsChecked = new bool?(rule.IsOffEventActionEnable);
			this.Control_CheckBox_ContinuousMotionAction.IsChecked = new bool?(rule.IsDetectActionEnable);
			this.Control_CheckBox_Mail.IsChecked = new bool?(rule.IsSendMailEnable);
			// Device output values start at 1, and 0 or less means off. A value n selects combo
			// row n-1, for example 2 selects row 1, the reverse of the +1 used when storing.
			if (0 < rule.DeviceOutputOnEvent)
			{
				this.Control_CheckBox_OnEventDevOutput.IsChecked = new bool?(true);
				this.Control_ComboBox_OnEventDevOutput.SelectedIndex = rule.DeviceOutputOnEvent - 1;
			}
			else
			{
				this.Control_CheckBox_OnEventDevOutput.IsChecked = new bool?(false);
			}
			if (0 < rule.DeviceOutputOffEvent)
			{
				this.Control_CheckBox_OffEventDevOutput.IsChecked = new bool?(true);
				this.Control_ComboBox_OffEventDevOutput.SelectedIndex = rule.DeviceOutputOffEvent - 1;
			}
			else
			{
				this.Control_CheckBox_OffEventDevOutput.IsChecked = new bool?(false);
			}
			this.Control_CheckBox_Upload.IsChecked = new bool?(rule.IsVideoRecordingEnable);
		}

		/// <summary>
		/// Places the drawing-mode, line-clear and detection-detail grids using integer margins
		/// from resources. A missing key makes FindResource throw.
		/// </summary>
		private void LayoutRuleTabCommon()
		{
			this.Control_Grid_DrawingMode.Margin = new Thickness((double)((int)base.FindResource("RuleTabCommonGridDrawingMode_Pos_Margin_Left")), (double)((int)base.FindResource("RuleTabCommonGridDrawingMode_Pos_Margin_Top")), (double)((int)base.FindResource("RuleTabCommonGridDrawingMode_Pos_Margin_Right")), (double)((int)base.FindResource("RuleTabCommonGridDrawingMode_Pos_Margin_Bottom")));
			this.Control_Grid_LineClear.Margin = new Thickness((double)((int)base.FindResource("RuleTabCommonGridLineClear_Pos_Margin_Left")), (double)((int)base.FindResource("RuleTabCommonGridLineClear_Pos_Margin_Top")), (double)((int)base.FindResource("RuleTabCommonGridLineClear_Pos_Margin_Right")), (double)((int)base.FindResource("RuleTabCommonGridLineClear_Pos_Margin_Bottom")));
			this.Control_Grid_DetectionDetail.Margin = new Thickness((double)((int)base.FindResource("RuleTabCommonGridDetectionDetail_Pos_Margin_Left")), (double)((int)base.FindResource("RuleTabCommonGridDetectionDetail_Pos_Margin_Top")), (double)((int)base.FindResource("RuleTabCommonGridDetectionDetail_Pos_Margin_Right")), (double)((int)base.FindResource("RuleTabCommonGridDetectionDetail_Pos_Margin_Bottom")));
		}

		/// <summary>
		/// Object presence shows the object-size controls only. "this.Visibility" makes shown parts
		/// follow the control's own visibility instead of forcing Visible.
		/// </summary>
		private void ShowTabObjectPresence(IntelligentRuleParameter rule)
		{
			this.Control_Grid_DetectionDetail.Visibility = this.Visibility;
			this.Control_Grid_ObjectSize.Visibility = this.Visibility;
			this.Control_Slider_ObjectSize.Value = (double)rule.OverlayRatioMin;
			// The ratio is shown in hundredths, for example an OverlayRatioMin of 35 is passed on
			// as 0.35 before formatting.
			this.Control_TextBox_ObjectSize.Text = DoubleForVBAdminTools.ConvertString((double)rule.OverlayRatioMin / 100.0, true);
			this.Control_Grid_DetectTime.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_RegionCovered.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Label_DrawingMode.Visibility = this.Visibility;
			this.Control_RadioButton_Rect.Visibility = this.Visibility;
			this.Control_RadioButton_Polygon.Visibility = this.Visibility;
			this.Control_Button_AutoSetting.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DirectionOfPassing.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_PositionOfPassingCriteria.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_TrackSize.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DrawingMode.Visibility = this.Visibility;
			this.Control_Grid_LineClear.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_ComboBox_Color.Margin = new Thickness((double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Left")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Top")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Right")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Bottom")));
		}

		/// <summary>
		/// Abandoned-object rules show both object size and detection time. The time is stored in
		/// frames and shown in seconds through FrameToSecond.
		/// </summary>
		private void ShowTabAbandonedObject(IntelligentRuleParameter rule)
		{
			this.Control_Grid_DetectionDetail.Visibility = this.Visibility;
			this.Control_Grid_ObjectSize.Visibility = this.Visibility;
			this.Control_Grid_DetectTime.Visibility = this.Visibility;
			this.Control_Slider_ObjectSize.Value = (double)rule.OverlayRatioMin;
			this.Control_TextBox_ObjectSize.Text = DoubleForVBAdminTools.ConvertString((double)rule.OverlayRatioMin / 100.0, true);
			this.Control_Slider_DetectTime.Value = (double)ViewConverter.FrameToSecond(rule.ExistenceTimeMin);
			this.Control_Grid_RegionCovered.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Label_DrawingMode.Visibility = this.Visibility;
			this.Control_RadioButton_Rect.Visibility = this.Visibility;
			this.Control_RadioButton_Polygon.Visibility = this.Visibility;
			this.Control_Button_AutoSetting.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DirectionOfPassing.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_PositionOfPassingCriteria.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_TrackSize.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DrawingMode.Visibility = this.Visibility;
			this.Control_Grid_LineClear.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_ComboBox_Color.Margin = new Thickness((double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Left")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Top")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Right")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Bottom")));
		}

		/// <summary>
		/// Object removal shows detection time and the auto-setting button but no object size.
		/// </summary>
		private void ShowTabObjectRemoval(IntelligentRuleParameter rule)
		{
			this.Control_Grid_DetectionDetail.Visibility = this.Visibility;
			this.Control_Grid_ObjectSize.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DetectTime.Visibility = this.Visibility;
			this.Control_Slider_DetectTime.Value = (double)ViewConverter.FrameToSecond(rule.ExistenceTimeMin);
			this.Control_Grid_RegionCovered.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Label_DrawingMode.Visibility = this.Visibility;
			this.Control_RadioButton_Rect.Visibility = this.Visibility;
			this.Control_RadioButton_Polygon.Visibility = this.Visibility;
			this.Control_Button_AutoSetting.Visibility = this.Visibility;
			this.Control_Grid_DirectionOfPassing.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_PositionOfPassingCriteria.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_TrackSize.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DrawingMode.Visibility = this.Visibility;
			this.Control_Grid_LineClear.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_ComboBox_Color.Margin = new Thickness((double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Left")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Top")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Right")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Bottom")));
		}

		/// <summary>
		/// Tamper detection shows only the covered-region ratio, given in hundredths the same way
		/// as object size.
		/// </summary>
		private void ShowTabTamperDetection(IntelligentRuleParameter rule)
		{
			this.Control_Grid_DetectionDetail.Visibility = this.Visibility;
			this.Control_Grid_ObjectSize.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DetectTime.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_RegionCovered.Visibility = this.Visibility;
			this.Control_Slider_RegionCovered.Value = (double)rule.RegionCoveredMin;
			this.Control_TextBox_RegionCovered.Text = DoubleForVBAdminTools.ConvertString((double)rule.RegionCoveredMin / 100.0, true);
			this.Control_Label_DrawingMode.Visibility = this.Visibility;
			this.Control_RadioButton_Rect.Visibility = this.Visibility;
			this.Control_RadioButton_Polygon.Visibility = this.Visibility;
			this.Control_Button_AutoSetting.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DirectionOfPassing.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_PositionOfPassingCriteria.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_TrackSize.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DrawingMode.Visibility = this.Visibility;
			this.Control_Grid_LineClear.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_ComboBox_Color.Margin = new Thickness((double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Left")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Top")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Right")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Bottom")));
		}

		/// <summary>
		/// Passing detection swaps the rectangle/polygon drawing controls for the line clear area
		/// and shows direction, crossing position and track size. The colour combo box moves to its
		/// own resource margins.
		/// </summary>
		private void ShowTabPassingDetection(IntelligentRuleParameter rule)
		{
			this.Control_Grid_DetectionDetail.Visibility = this.Visibility;
			this.Control_Grid_ObjectSize.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DetectTime.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_RegionCovered.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Label_DrawingMode.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_RadioButton_Rect.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_RadioButton_Polygon.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Button_AutoSetting.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DirectionOfPassing.Visibility = this.Visibility;
			this.SetDirectionOfPassingValue(rule.DirectionOfPassing);
			this.Control_Grid_PositionOfPassingCriteria.Visibility = this.Visibility;
			this.SetPositionOfPassingCriteria(rule.PositionOfPassingCriteria);
			this.Control_Grid_TrackSize.Visibility = this.Visibility;
			this.Control_Slider_TrackSize.Value = (double)rule.TrackSize;
			this.Control_TextBox_TrackSize.Text = DoubleForVBAdminTools.ConvertString((double)rule.TrackSize / 100.0, true);
			this.Control_Grid_DrawingMode.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_LineClear.Visibility = this.Visibility;
			this.Control_UserControl_Rule.Control_Button_LineClear.IsEnabled = !rule.CheckInvalidDrawSetting();
			this.Control_ComboBox_Color.Margin = new Thickness((double)((int)base.FindResource("PassingDetectionColor_Pos_Margin_Left")), (double)((int)base.FindResource("PassingDetectionColor_Pos_Margin_Top")), (double)((int)base.FindResource("PassingDetectionColor_Pos_Margin_Right")), (double)((int)base.FindResource("PassingDetectionColor_Pos_Margin_Bottom")));
		}

		/// <summary>
		/// Resets every detail control to an empty or unchecked state and shows only the common
		/// drawing-mode controls. Used when UpdateTabControl receives no rule.
		/// </summary>
		private void ClearTabControl()
		{
			this.Control_CheckBox_Valid.IsChecked = new bool?(false);
			this.Control_TextBox_Name.Text = string.Empty;
			this.Control_TextBox_UtfName.Text = string.Empty;
			this.Control_RadioButton_Rect.IsChecked = new bool?(true);
			this.Control_Label_RuleNoDisp.Content = string.Empty;
			this.Control_Label_RuleTypeDisp.Content = string.Empty;
			this.Control_ComboBox_Color.SelectedIndex = -1;
			this.Control_Grid_ObjectSize.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_DetectTime.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_RegionCovered.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Button_AutoSetting.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_LineClear.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Label_DrawingMode.Visibility = this.Visibility;
			this.Control_RadioButton_Rect.Visibility = this.Visibility;
			this.Control_RadioButton_Polygon.Visibility = this.Visibility;
			this.Control_Grid_DrawingMode.Visibility = this.Visibility;
			this.Control_ComboBox_Color.Margin = new Thickness((double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Left")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Top")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Right")), (double)((int)base.FindResource("OtherDetectionColor_Pos_Margin_Bottom")));
			this.Control_CheckBox_OnEventAction.IsChecked = new bool?(false);
			this.Control_CheckBox_OffEventAction.IsChecked = new bool?(false);
			this.Control_CheckBox_ContinuousMotionAction.IsChecked = new bool?(false);
			this.Control_CheckBox_Mail.IsChecked = new bool?(false);
			this.Control_CheckBox_Upload.IsChecked = new bool?(false);
			this.Control_CheckBox_OnEventDevOutput.IsChecked = new bool?(false);
			this.Control_ComboBox_OnEventDevOutput.SelectedIndex = 0;
			this.Control_CheckBox_OffEventDevOutput.IsChecked = new bool?(false);
			this.Control_ComboBox_OffEventDevOutput.SelectedIndex = 0;
			this.Control_Grid_DirectionOfPassing.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_PositionOfPassingCriteria.Visibility = System.Windows.Visibility.Collapsed;
			this.Control_Grid_TrackSize.Visibility = System.Windows.Visibility.Collapsed;
		}

		/// <summary>
		/// Returns the localized label for a rule type, or an empty string for any other type or
		/// when the resource cannot be read.
		/// </summary>
		private string getRuleTypeDispString(IntelligentSettingToolValue.RuleType ruleType)
		{
			string result = string.Empty;
			try
			{
				switch (ruleType)
				{
				case IntelligentSettingToolValue.RuleType.ObjectPresence:
					result = (string)Application.Current.FindResource("Other_PresenceDetectLabel");
					break;
				case IntelligentSettingToolValue.RuleType.AbandonedObject:
					result = (string)Application.Current.FindResource("Other_AbandoneDetectLabel");
					break;
				case IntelligentSettingToolValue.RuleType.ObjectRemoval:
					result = (string)Application.Current.FindResource("Other_RemovalDetectLabel");
					break;
				case IntelligentSettingToolValue.RuleType.TamperDetection:
					result = (string)Application.Current.FindResource("Other_TamperDetectLabel");
					break;
				case IntelligentSettingToolValue.RuleType.PassingDetection:
					result = (string)Application.Current.FindResource("Other_PassingDetectionLabel");
					break;
				}
			}
			catch
			{
			}
			return result;
		}

		public void SetCheckBoxSpecifiedPresetChecked(bool check)
		{
			if (base.Dispatcher.Thread != Thread.CurrentThread)
			{
				base.Dispatcher.Invoke(new Action<bool>(this.SetCheckBoxSpecifiedPresetChecked), new object[]
				{
					check
				});
				return;
			}
			this.Control_CheckBox_SpecifiedPreset.IsChecked = new bool?(check);
		}

		/// <summary>
		/// Reads the specified-preset check state on the UI thread; .Value is read without a null
		/// check, so the box must not be in the indeterminate state.
		/// </summary>
		public bool GetCheckBoxSpecifiedPresetChecked()
		{
			if (base.Dispatcher.Thread != Thread.CurrentThread)
			{
				return (bool)base.Dispatcher.Invoke(new Func<bool>(this.GetCheckBoxSpecifiedPresetChecked), new object[0]);
			}
			return this.Control_CheckBox_SpecifiedPreset.IsChecked.Value;
		}

		public void SetEnable_Control_CheckBox_SpecifiedPreset(bool enable)
		{
			if (base.Dispatcher.Thread != Thread.CurrentThread)
			{
				base.Dispatcher.Invoke(new Action<bool>(this.SetEnable_Control_CheckBox_SpecifiedPreset), new object[]
				{
					enable
				});
				return;
			}
			this.Control_CheckBox_SpecifiedPreset.IsEnabled = enable;
		}

		public void SetEnable_Control_ComboBox_HomePreset(bool enable)
		{
			if (base.Dispatcher.Thread != Thread.CurrentThread)
			{
				base.Dispatcher.Invoke(new Action<bool>(this.SetEnable_Control_ComboBox_HomePreset), new object[]
				{
					enable
				});
				return;
			}
			this.Control_ComboBox_HomePreset.IsEnabled = enable;
		}

		public void SetEnable_Control_ListView_Rule(bool enable)
		{
			if (base.Dispatcher.Thread != Thread.CurrentThread)
			{
				base.Dispatcher.Invoke(new Action<bool>(this.SetEnable_Control_ListView_Rule), new object[]
				{
					enable
				});
				return;
			}
			this.Control_ListView_Rule.IsEnabled = enable;
		}

		/// <summary>
		/// Gives keyboard focus to the rule list only when a row is selected. The list is first
		/// made a focus scope, so it keeps its own logical focus.
		/// </summary>
		public void SetFocus_Control_ListView_Rule()
		{
			if (base.Dispatcher.Thread != Thread.CurrentThread)
			{
				base.Dispatcher.Invoke(new Action(this.SetFocus_Control_ListView_Rule), new object[0]);
				return;
			}
			int selectedIndex = this.Control_ListView_Rule.SelectedIndex;
			if (-1 < selectedIndex)
			{
				FocusManager.SetIsFocusScope(this.Control_ListView_Rule, true);
				Keyboard.Focus(this.Control_ListView_Rule);
			}
		}

		/// <summary>
		/// Stores the selected device output into the rule when the box is checked (combo index +
		/// 1, so row 0 becomes 1) and 0 when it is unchecked. With no row selected only the combo
		/// box is disabled.
		/// </summary>
		private void Control_CheckBox_OnEventDevOutput_Click(object sender, RoutedEventArgs e)
		{
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData == null)
			{
				this.Control_ComboBox_OnEventDevOutput.IsEnabled = false;
				return;
			}
			IntelligentAllParameters allParameters = ((App)Application.Current).AllParameters;
			IntelligentRuleParameter byRuleNo = allParameters.RuleManager.GetByRuleNo(listViewData.No);
			if (!UtilConverter.ConvertToBool(this.Control_CheckBox_OnEventDevOutput.IsChecked))
			{
				byRuleNo.DeviceOutputOnEvent = 0;
			}
			else
			{
				byRuleNo.DeviceOutputOnEvent = this.Control_ComboBox_OnEventDevOutput.SelectedIndex + 1;
			}
			this.Control_ComboBox_OnEventDevOutput.IsEnabled = UtilConverter.ConvertToBool(this.Control_CheckBox_OnEventDevOutput.IsChecked);
			if (this.RuleModifyEvent != null)
			{
				this.RuleModifyEvent(this, EventArgs.Empty);
			}
		}

		private void Control_CheckBox_OffEventDevOutput_Click(object sender, RoutedEventArgs e)
		{
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData == null)
			{
				this.Control_ComboBox_OffEventDevOutput.IsEnabled = false;
				return;
			}
			IntelligentAllParameters allParameters = ((App)Application.Current).AllParameters;
			IntelligentRuleParameter byRuleNo = allParameters.RuleManager.GetByRuleNo(listViewData.No);
			if (!UtilConverter.ConvertToBool(this.Control_CheckBox_OffEventDevOutput.IsChecked))
			{
				byRuleNo.DeviceOutputOffEvent = 0;
			}
			else
			{
				byRuleNo.DeviceOutputOffEvent = this.Control_ComboBox_OffEventDevOutput.SelectedIndex + 1;
			}
			this.Control_ComboBox_OffEventDevOutput.IsEnabled = UtilConverter.ConvertToBool(this.Control_CheckBox_OffEventDevOutput.IsChecked);
			if (this.RuleModifyEvent != null)
			{
				this.RuleModifyEvent(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Writes the new index plus one into the rule even while the on-event output box is
		/// unchecked. With no selection the combo box writes -1 + 1 = 0.
		/// </summary>
		private void Control_ComboBox_OnEventDevOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData != null)
			{
				IntelligentAllParameters allParameters = ((App)Application.Current).AllParameters;
				IntelligentRuleParameter byRuleNo = allParameters.RuleManager.GetByRuleNo(listViewData.No);
				byRuleNo.DeviceOutputOnEvent = this.Control_ComboBox_OnEventDevOutput.SelectedIndex + 1;
				if (this.RuleModifyEvent != null)
				{
					this.RuleModifyEvent(this, EventArgs.Empty);
				}
			}
		}

		private void Control_ComboBox_OffEventDevOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListViewData listViewData = (ListViewData)this.Control_ListView_Rule.SelectedItem;
			if (listViewData != null)
			{
				IntelligentAllParameters allParameters = ((App)Application.Current).AllParameters;
				IntelligentRuleParameter byRuleNo = allParameters.RuleManager.GetByRuleNo(listViewData.No);
				byRuleNo.DeviceOutputOffEvent = this.Control_ComboBox_OffEventDevOutput.SelectedIndex + 1;
				if (this.RuleModifyEvent != null)
				{
					this.RuleModifyEvent(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Maps the stored direction to a radio button: 0 both directions, 1 left to right, 2 right
		/// to left. Any other value leaves the buttons as they are.
		/// </summary>
		private void SetDirectionOfPassingValue(int value)
		{
			int num = value;
			if (num == 0)
			{
				this.Control_RadioButton_DirectionOfPassing_Both.IsChecked = new bool?(true);
				return;
			}
			switch (num)
			{
			case 1:
				this.Control_RadioButton_DirectionOfPassing_LeftToRight.IsChecked = new bool?(true);
				return;
			case 2:
				this.Control_RadioButton_DirectionOfPassing_RightToLeft.IsChecked = new bool?(true);
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Maps the stored crossing position to a radio button: 0 centre, 1 top, 2 right, 3 bottom,
		/// 4 left line centre. Any other value leaves the buttons as they are.
		/// </summary>
		private void SetPositionOfPassingCriteria(int value)
		{
			int num = value;
			if (num == 0)
			{
				this.Control_RadioButton_PositionOfPassingCriteria_Center.IsChecked = new bool?(true);
				return;
			}
			switch (num)
			{
			case 1:
				this.Control_RadioButton_PositionOfPassingCriteria_TopLine_Center.IsChecked = new bool?(true);
				return;
			case 2:
				this.Control_RadioButton_PositionOfPassingCriteria_RightLine_Center.IsChecked = new bool?(true);
				return;
			case 3:
				this.Control_RadioButton_PositionOfPassingCriteria_BottomLine_Center.IsChecked = new bool?(true);
				return;
			case 4:
				this.Control_RadioButton_PositionOfPassingCriteria_LeftLine_Center.IsChecked = new bool?(true);
				return;
			default:
				return;
			}
		}

		private void DirectionOfPassingSetting(object sender, RoutedEventArgs e)
		{
			if (this.DirectionOfPassingSettingEventHandler != null)
			{
				this.DirectionOfPassingSettingEventHandler(sender, e);
			}
		}

		private void PositionOfPassingCriteria(object sender, RoutedEventArgs e)
		{
			if (this.PositionOfPassingCriteriaEventHandler != null)
			{
				this.PositionOfPassingCriteriaEventHandler(sender, e);
			}
		}

		private void Control_TextBox_TrackSize_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (this.Control_TextBox_TrackSize_LostKeyboardFocusEventHandler != null)
			{
				this.Control_TextBox_TrackSize_LostKeyboardFocusEventHandler(sender, e);
			}
		}

		private void Control_Slider_TrackSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (this.TrackSizeValueChangedEventHandler != null)
			{
				this.TrackSizeValueChangedEventHandler(sender, e);
			}
		}

		/// <summary>
		/// Focuses the list item at index. ContainerFromIndex returns null when no container has
		/// been generated for that index yet, and then nothing happens.
		/// </summary>
		public void SelectListViewIndex(int index)
		{
			ListBoxItem listBoxItem = this.Control_ListView_Rule.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
			if (listBoxItem != null)
			{
				listBoxItem.Focus();
			}
		}

		/// <summary>
		/// Passes the auto-setting button click to the owner. This button is shown only for object
		/// removal rules.
		/// </summary>
		private void AutoSetting(object sender, RoutedEventArgs e)
		{
			if (this.OnClickAutoSettingEventHandler != null)
			{
				this.OnClickAutoSettingEventHandler(sender, e);
			}
		}
	}
}
