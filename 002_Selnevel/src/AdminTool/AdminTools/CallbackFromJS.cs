using System;
using System.Runtime.InteropServices;

namespace Selnevel.AdminTool.AdminTools
{
	/// <summary>
	/// Exposed to COM so page script can call back into the frame; the owner may be null, in which
	/// case every callback does nothing.
	/// </summary>
	[ComVisible(true)]
	public class CallbackFromJS
	{
		private MainPage ownerPage;

		public CallbackFromJS(MainPage owner)
		{
			this.ownerPage = owner;
		}

		public void SetLangMode(string langMode)
		{
			if (this.ownerPage != null)
			{
				// Marshalled to the page's dispatcher because script callbacks may arrive off the
				// UI thread.
				this.ownerPage.Dispatcher.BeginInvoke(new Action(delegate
				{
					this.ownerPage.SetDisplayLang(langMode);
				}), new object[0]);
			}
		}

		public void KeepLangMode(string langMode)
		{
			if (this.ownerPage != null)
			{
				this.ownerPage.KeepLangMode(langMode);
			}
		}

		public void SetWindowTitle(string langMode)
		{
			if (this.ownerPage != null)
			{
				this.ownerPage.Dispatcher.BeginInvoke(new Action(delegate
				{
					this.ownerPage.SetWindowTitle(langMode);
				}), new object[0]);
			}
		}
	}
}
