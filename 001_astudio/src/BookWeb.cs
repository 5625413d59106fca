/*
 * Hosts a web browser that fills this tool window and filters every navigation through PageMgr.
 * web_Navigating cancels by default: URLs with a -ZZ marker open a studio page instead, help URLs
 * open in a new window, and others proceed while the previous URL and the book history are
 * tracked. web_PreviewKeyDown passes browser key presses to PageMgr and drops a repeat of the same
 * key within 100 ms.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using AsBase;

namespace astudio
{
	public class BookWeb : IAddins.IAsEditForm
	{
		public WebBrowser web;
		private CtrlFocus CtrlFocusIgnore;

		private System.ComponentModel.Container components;
		private static System.Resources.ResourceManager m_rsmgrHtml;

		/// <summary>
		/// Last URL allowed to load; a new URL containing it as a substring skips all bookkeeping
		/// below.
		/// </summary>
		private string m_strUrlPrev;
		/// <summary>
		/// Set when a page loads while PageMgr.BookHasExtLinks is true; while set, each new URL is
		/// added to the book history until ResetIsExtPage clears it.
		/// </summary>
		private bool m_fIsExtPage;

		public BookWeb()
		{
			// b stays false if InitializeComponent throws, so the finally block disposes the
			// half-built form.
			bool b = false;
			try
			{
				m_strUrlPrev = "";
				m_fIsExtPage = false;
				InitializeComponent();
				b = true;
			}
			finally
			{
				if (!b)
					base.Dispose(true);
			}
		}

 		private void DisposeComponents()
		{
			if (components != null)
				components.Dispose();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			web = new WebBrowser();
			this.CtrlFocusIgnore = new CtrlFocus();
			this.SuspendLayout();
			// 
			// CtrlFocusIgnore
			// 
			this.CtrlFocusIgnore.BackColor = System.Drawing.Color.Black;
			this.CtrlFocusIgnore.Location = new System.Drawing.Point(0, 0);
			this.CtrlFocusIgnore.Name = "CtrlFocusIgnore";
			this.CtrlFocusIgnore.Size = new System.Drawing.Size(1, 1);
			this.CtrlFocusIgnore.TabIndex = 0;
			// 
			// web
			// 
			this.web.Location = new System.Drawing.Point(0, 0);
			this.web.Name = "web";
			this.web.Size = new System.Drawing.Size(250, 250);
			this.web.TabStop = false;
			this.web.ScriptErrorsSuppressed = true;
			this.web.AllowWebBrowserDrop = false;
			this.web.IsWebBrowserContextMenuEnabled = false;
			this.web.WebBrowserShortcutsEnabled = false;
			this.web.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(web_PreviewKeyDown);
			this.web.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.web_Navigating);
			this.web.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.web_Navigated);
			// 
			// BookWeb
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 264);
			this.ControlBox = false;
			this.Controls.Add(this.CtrlFocusIgnore);
			this.Controls.Add(this.web);
			this.BackColor = SystemColors.Menu;
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BookWeb";
			this.StartPosition = FormStartPosition.Manual;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		public void ResetIsExtPage()
		{
			m_fIsExtPage = false;
		}

		override public bool ShowHide(int flags)
		{
			// The flags are tested separately, so with both bits set the form is shown and then
			// hidden again.
			if ((flags & ShowHideMessage.ShowOnly) != 0)
			{
				Visible = true;
				// Focus goes to the 1x1 control rather than to the browser.
				ActiveControl = CtrlFocusIgnore;
			}
			if ((flags & ShowHideMessage.HideOnly) != 0)
			{
				Visible = false;
			}

			return true;
		}

		// ===========================================
		public override void Resized()
		{
			if (this.Width > 0)
			{
				web.Size = this.ClientSize;
			}
		}

		public void web_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
		{
			Profile.FuncEnter(Profile.R_BookWeb_Nav2);
			PageMgr.BookNavigateComplete();
			if (PageMgr.HelpWebVisible())
			{
				MDI.UpdateAllInvalidRegions();
				web.Visible = true;			// Weird fix that stops the browser from hanging otherwise!
			}
			Profile.FuncExit(Profile.R_BookWeb_Nav2);
		}
		public void web_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
		{
			string strUrl;
			// Navigation is cancelled unless a branch below clears this.
			bool fCancel = true;

			strUrl = e.Url.ToString();

			Profile.FuncEnter(Profile.R_BookWeb_Nav);
			LogUtil1.LogEntryCoded((int)LogUtil1.LogCode.WebStartNavigate);
			// astudio://Astudio.htm#ZZOpt
			if (strUrl.IndexOf("-ZZCat") >= 0)
			{
				PageMgr.ShowHtmlHelpInNewWindow("Catalog");
			}
			else
				if (strUrl.IndexOf("-ZZRec") >= 0)
			{
				PageMgr.BookLinkToPage(PageMgr.PAGEINDEX_Record);
			}
			else
				if (strUrl.IndexOf("-ZZSyn") >= 0)
			{
				PageMgr.BookLinkToPage(PageMgr.PageOfCaption(PageMgr.PAGENAME_Synths));
			}
			else
				if (strUrl.IndexOf("-ZZOpt") >= 0)
			{
				PageMgr.BookLinkToPage(PageMgr.PAGEINDEX_Options);
			}
			else 
			{
				// For example, with previous "a.htm" and new "a.htm#x", the new URL contains the
				// previous one, so it loads without updating history or m_strUrlPrev.
				if (string.IsNullOrEmpty(strUrl) || string.IsNullOrEmpty(m_strUrlPrev) || strUrl.IndexOf(m_strUrlPrev) < 0)
				{
					// Compares the last 11 characters case-sensitively.
					if (StrUtl.Right(strUrl, 11) == "astudio.htm"
						|| strUrl == AsK.G_STR_Upgrade3
						|| strUrl == AsK.G_STR_IndexU)
					{
						PageMgr.ShowHtmlHelpInNewWindow(strUrl);
					}
					else
					{
						if (m_fIsExtPage)
						{
							PageMgr.BookAddHistory(PageMgr.BookEntryOfHistory0(), strUrl);
						}
						else
						{
							if (PageMgr.BookHasExtLinks())
								m_fIsExtPage = true;
						}
						m_strUrlPrev = strUrl;
						fCancel = false;
					}
				}
				else
				{
					fCancel = false;
				}
			}
			if (fCancel)
				e.Cancel = true;
			Profile.FuncExit(Profile.R_BookWeb_Nav);
		}

		public void web_HandleCreated(object sender, System.EventArgs e)
		{
		}

		public void web_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs pkde)
		{
			// Had a problem with double key messages for backspace from the Web browser control
			// so do something about it...
			int iKeystamp = Environment.TickCount;
			int iKeycode = (int)(pkde.KeyCode);
			int iShift;
			// Example: the same key at 50 ms is dropped, while a different key passes at once. The
			// stamp is updated on every call, so repeats less than 100 ms apart stay suppressed.
			if (iKeystamp - Module1.g_iKeystampPrevPreview > 100 || iKeycode != Module1.g_iKeycodePrevPreview)
			{
				iShift = UiCtrl.GetShiftAltCtrlAsync();
				switch(iKeycode)
				{
					case (int)VirtualKey.Left:
					case (int)VirtualKey.Right:
					case (int)VirtualKey.Up:
					case (int)VirtualKey.Down:
					case (int)VirtualKey.Tab:
						break;
					default:
						// Arrow and Tab keys keep their flags; all others are also marked KeyUp.
						iShift |= (int)KMASK.KeyUp;
						break;
				}
				PageMgr.HandleKeyEvent(iKeycode, iShift);
				Module1.g_iKeycodePrevPreview = iKeycode;
			}
			Module1.g_iKeystampPrevPreview = iKeystamp;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
