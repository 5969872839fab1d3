using System.Drawing.Imaging;
using System.IO.IsolatedStorage;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Selnevel.AdminTool.AdminViewer.Behavior;
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.Data;
using Selnevel.AdminTool.AdminViewer.h264;
using Selnevel.AdminTool.AdminViewer.Keyboard;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer
{
    /// <summary>
    /// The main page.
    /// </summary>
    public partial class MainPage : Page
	{
		/// <summary>
		/// Initializes a new instance of the MainPage class.
		/// </summary>
		public MainPage()
		{
			// Required to initialize variables
            this.isConstructor = true;

			// Initialize the user interface
			this.InitializeComponent();
		}
	}
}
