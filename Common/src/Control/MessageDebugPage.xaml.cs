using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Selnevel.Common.Tools;

namespace Selnevel.Common.Control
{
    /// <summary>
    /// The page of the message launch mode: it lists every message of the program, and shows the
    /// selected one (code = index + 1) with the selected status text through ShowMessage.
    /// </summary>
    public partial class MessageDebugPage : Page
    {
        public delegate MessageBoxResult ShowMessageDelegate(MessageBoxEx msgBoxEx, int msgCode, string statusMessage);

        /// <summary>The program's way to show a message of a code.</summary>
        public event ShowMessageDelegate ShowMessage;

        private readonly MessageBoxEx msgBoxEx;

        public MessageDebugPage(MessageBoxEx msgBoxEx, string[] messageList, string[] statusMessageList)
        {
            InitializeComponent();
            this.msgBoxEx = msgBoxEx;
            Control_ListBox_Message.ItemsSource = messageList;
            Control_ComboBox_Status.ItemsSource = statusMessageList;
            Control_StackPanel_Status.IsEnabled = messageList != null;
        }

        private void Control_Button_Show_Click(object sender, RoutedEventArgs e)
        {
            if ((ShowMessage == null) || (Control_ListBox_Message.SelectedIndex < 0))
            {
                return;
            }
            MessageBoxResult result = ShowMessage(msgBoxEx, Control_ListBox_Message.SelectedIndex + 1, (string)Control_ComboBox_Status.SelectedItem ?? string.Empty);
            Control_Label_Result.Content = result.ToString();
        }

        private void Control_ListBox_Message_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Control_Button_Show_Click(sender, e);
        }
    }
}
