/*
 * Shows a modal message or text-entry dialog whose visible buttons, editability, font handling and
 * input method are chosen by a bit-flag word. A caller builds an instance (directly or through the
 * static helpers), appends text, optionally adds up to five custom buttons or a prompt, then calls
 * a Show method. The Show method lays out the buttons right to left, picks an owner window and
 * blocks until a click handler stores a reply and closes the form. After showing, the reply comes
 * back as the return value, and GetText and DontShowAgainPressed report what the user entered or
 * ticked.
 */
using AsBase;
using IAddins;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace astudio
{
	public partial class DlgMsg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button CmdYes;
		private System.Windows.Forms.Button CmdNo;
		private System.Windows.Forms.Button CmdFontButton;
		private System.Windows.Forms.Button CmdCopy;
		private System.Windows.Forms.Button CmdEmail;
		private System.Windows.Forms.Button CmdUser0;
		private System.Windows.Forms.Button CmdUser1;
		private System.Windows.Forms.Button CmdUser2;
		private System.Windows.Forms.Button CmdUser3;
		private System.Windows.Forms.Button CmdUser4;

		private System.Windows.Forms.Button CmdCancel;
		private System.Windows.Forms.Button CmdOK;
		private System.Windows.Forms.CheckBox DontShowAgainCheck;
		private System.Windows.Forms.TextBox TextMsg;
		private System.Windows.Forms.Label Prompt;

		private System.ComponentModel.Container components;

        /// <summary>
        /// Tag values that make a custom button run an action instead of closing; pass them as the
        /// second argument of AddButtonModal.
        /// </summary>
        public static int TAG_UserBtn_WvmChangeDriverSamplerateCallback = 20;
        public static int TAG_UserBtn_ShowHistoryHtm = 21;

        /// <summary>
        /// These equal 10 plus the button index, the default tags assigned in AfterConstructed, so
        /// a plain custom button returns its tag as the dialog reply.
        /// </summary>
        public static int TAG_UserBtn0 = 10;
        public static int TAG_UserBtn1 = 11;
        public static int TAG_UserBtn2 = 12;
        public static int TAG_UserBtn3 = 13;
        public static int TAG_UserBtn4 = 14;
        static int COUNT_USER_BTNS = 5;
        static int HEIGHT_CAPTION = 20;

		/// <summary>
		/// Starts as DialogResult.None (0) and is what the Show methods return if the form closes
		/// without any handler setting a reply.
		/// </summary>
		System.Windows.Forms.DialogResult m_iReply = new System.Windows.Forms.DialogResult();   // User's response
		System.Windows.Forms.Button[] m_rgCmdUser = new System.Windows.Forms.Button[COUNT_USER_BTNS];

		IFontAttrs m_fa;
		bool m_fDontShowAgain;
		string m_text;
		/// <summary>
		/// Only stored by EnableButtons; it is read when the form is shown and by the key and click
		/// handlers, so it can change until the dialog is displayed.
		/// </summary>
		int m_flags;
		string m_strRegFontKeyPrefix;
		/// <summary>
		/// Once this is nonzero, the standard buttons all stay hidden and LayoutUserButtons
		/// positions the form instead; Clear does not reset it.
		/// </summary>
		int m_cCmdUser;  // number of user buttons added

		public DlgMsg(int flags)
		{
			// Required for Win Form Designer support
			InitializeComponent();

			// AfterConstructed ends with Clear, which calls EnableButtons(0), so EnableButtons
			// must follow it or the requested flags would be overwritten.
			AfterConstructed();
			EnableButtons(flags);
		}

	    public DlgMsg()
		{

			// Required for Win Form Designer support
			InitializeComponent();

			AfterConstructed();
			EnableButtons(0);	 // by default, no extra buttons
		}

		// Clean up any resources being used.
		private void DisposeComponents()
		{
			IContainer cmps = components;
			if( cmps != null)
			{
				cmps.Dispose();
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.CmdYes = new System.Windows.Forms.Button();
            this.CmdNo = new System.Windows.Forms.Button();
            this.CmdFontButton = new System.Windows.Forms.Button();
            this.CmdCopy = new System.Windows.Forms.Button();
            this.CmdEmail = new System.Windows.Forms.Button();
            this.CmdCancel = new System.Windows.Forms.Button();
            this.CmdOK = new System.Windows.Forms.Button();
            this.CmdUser0 = new System.Windows.Forms.Button();
            this.CmdUser1 = new System.Windows.Forms.Button();
            this.CmdUser2 = new System.Windows.Forms.Button();
            this.CmdUser3 = new System.Windows.Forms.Button();
            this.CmdUser4 = new System.Windows.Forms.Button();
            this.DontShowAgainCheck = new System.Windows.Forms.CheckBox();
            this.TextMsg = new System.Windows.Forms.TextBox();
            this.Prompt = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // CmdYes
            // 
            this.CmdYes.Location = new System.Drawing.Point(356, 251);
            this.CmdYes.Name = "CmdYes";
            this.CmdYes.Size = new System.Drawing.Size(96, 25);
            this.CmdYes.TabIndex = 2;
            this.CmdYes.Text = "Yes";
            this.CmdYes.Click += new System.EventHandler(this.CmdYes_Click);
            // 
            // CmdNo
            // 
            this.CmdNo.Location = new System.Drawing.Point(469, 251);
            this.CmdNo.Name = "CmdNo";
            this.CmdNo.Size = new System.Drawing.Size(96, 25);
            this.CmdNo.TabIndex = 7;
            this.CmdNo.Text = "No";
            this.CmdNo.Click += new System.EventHandler(this.CmdNo_Click);
            // 
            // CmdFontButton
            // 
            this.CmdFontButton.Location = new System.Drawing.Point(194, 251);
            this.CmdFontButton.Name = "CmdFontButton";
            this.CmdFontButton.Size = new System.Drawing.Size(58, 25);
            this.CmdFontButton.TabIndex = 5;
            this.CmdFontButton.Text = "Font...";
            this.CmdFontButton.Click += new System.EventHandler(this.CmdFontButton_Click);
            // 
            // CmdCopy
            // 
            this.CmdCopy.Location = new System.Drawing.Point(259, 251);
            this.CmdCopy.Name = "CmdCopy";
            this.CmdCopy.Size = new System.Drawing.Size(114, 25);
            this.CmdCopy.TabIndex = 4;
            this.CmdCopy.Text = "Copy this message";
            this.CmdCopy.Click += new System.EventHandler(this.CmdCopy_Click);
            // 
            // CmdEmail
            // 
            this.CmdEmail.Location = new System.Drawing.Point(259, 251);
            this.CmdEmail.Name = "CmdEmail";
            this.CmdEmail.Size = new System.Drawing.Size(240, 25);
            this.CmdEmail.TabIndex = 4;
            this.CmdEmail.Text = "Email this to support@vendor.example";
            this.CmdEmail.Click += new System.EventHandler(this.CmdEmail_Click);
            // 
            // DontShowAgainCheck
            // 
            this.DontShowAgainCheck.Location = new System.Drawing.Point(8, 257);
            this.DontShowAgainCheck.Name = "DontShowAgainCheck";
            this.DontShowAgainCheck.Size = new System.Drawing.Size(200, 17);
            this.DontShowAgainCheck.TabIndex = 3;
            this.DontShowAgainCheck.Text = "Don\'t show this message again.";
            this.DontShowAgainCheck.Click += new System.EventHandler(this.DontShowAgainCheck_Click);
            // 
            // CmdCancel
            // 
            this.CmdCancel.Location = new System.Drawing.Point(485, 251);
            this.CmdCancel.Name = "CmdCancel";
            this.CmdCancel.Size = new System.Drawing.Size(96, 25);
            this.CmdCancel.TabIndex = 8;
            this.CmdCancel.Text = "Cancel";
            this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
            // 
            // CmdOK
            // 
            this.CmdOK.Location = new System.Drawing.Point(380, 251);
            this.CmdOK.Name = "OK";
            this.CmdOK.Size = new System.Drawing.Size(96, 25);
            this.CmdOK.TabIndex = 1;
            this.CmdOK.Text = "OK";
            this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
            // 
            // TextMsg
            // 
            this.TextMsg.BackColor = System.Drawing.SystemColors.Control;
            this.TextMsg.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TextMsg.Location = new System.Drawing.Point(7, 7);
            this.TextMsg.Multiline = true;
            this.TextMsg.Name = "TextMsg";
            this.TextMsg.Size = new System.Drawing.Size(572, 230);
            this.TextMsg.TabIndex = 0;
            this.TextMsg.TextChanged += new System.EventHandler(this.TextMsg_TextChanged);
            this.TextMsg.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextMsg_KeyDown);
            // 
            // Prompt
            // 
            this.Prompt.AutoSize = true;
            this.Prompt.Location = new System.Drawing.Point(7, 243);
            this.Prompt.Name = "Prompt";
            this.Prompt.Size = new System.Drawing.Size(0, 13);
            this.Prompt.TabIndex = 6;
            this.Prompt.Visible = false;
            // 
            // DlgMsg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(323, 267);
            this.ControlBox = false;
            this.Controls.Add(this.CmdYes);
            this.Controls.Add(this.CmdNo);
            this.Controls.Add(this.CmdFontButton);
            this.Controls.Add(this.CmdCopy);
            this.Controls.Add(this.CmdEmail);
            this.Controls.Add(this.DontShowAgainCheck);
            this.Controls.Add(this.CmdCancel);
            this.Controls.Add(this.CmdOK);
            this.Controls.Add(this.TextMsg);
            this.Controls.Add(this.Prompt);
            this.Controls.Add(this.CmdUser0);
            this.Controls.Add(this.CmdUser1);
            this.Controls.Add(this.CmdUser2);
            this.Controls.Add(this.CmdUser3);
            this.Controls.Add(this.CmdUser4);
            this.CancelButton = this.CmdCancel;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgMsg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		protected override bool ProcessDialogKey( System.Windows.Forms.Keys keyData)
		{
			// Shift+Enter inserts a line break at the caret, except when the text is editable and
			// plain Enter would accept. The caret then moves past the two inserted characters.
			if( (keyData & Keys.KeyCode) == Keys.Return &&
				(keyData & Keys.Modifiers) == Keys.Shift)
			{
				// single-line editable text keeps no line breaks, so the key is ignored
				if( (m_flags & (8 | 64)) == 8)
					return true;
				// Example: text "ab" with the caret at 1 becomes "a\r\nb" and the caret moves to
				// 3.
				int iSelectionStart = TextMsg.SelectionStart;
				string strText = TextMsg.Text;
				TextMsg.Text = StrUtl.Left(strText, iSelectionStart) + "\r\n" + StrUtl.Skip(strText, iSelectionStart);
				TextMsg.Select(iSelectionStart + 2, 0);
                return true;
			}
			else
			{
				// else just call inherited method
				return base.ProcessDialogKey(keyData);
			}
		}

		/// <summary>
		/// KeyPreview is on, so this sees keys before the focused control does.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			int iKeyCode = (int)e.KeyCode;
			bool fIsY = (iKeyCode == (int)Keys.Y || iKeyCode == (int)Keys.Y + 32);	// lower-case is 32 higher
			bool fIsN = (iKeyCode == ((int)Keys.N) || iKeyCode == ((int)Keys.N) + 32);

			// Y or N closes with Yes or No only while Alt is held or a button has focus, so typing
			// those letters in an editable text box is not taken as an answer.
			if( e.Alt || (CastUtil.ButtonOfObj(ActiveControl) != null))
			{
				// Alt-Fast key or button active: is Y or N
				if( CmdYes.Visible && fIsY)
				{
					m_iReply = System.Windows.Forms.DialogResult.Yes;
					this.Close();
				}
				if( CmdNo.Visible && fIsN)
				{
					m_iReply = System.Windows.Forms.DialogResult.No;
					this.Close();
				}
			}
			base.OnKeyDown(e);
		}
		

		public static string InputBox(string strPrompt) { return InputBox(strPrompt, ""); }

		// Display multi-line message box
		public static System.Windows.Forms.DialogResult ShowDlgMsg( string strPrompt, int flags)
		{
			// Flags bits as read by this class: 1 Cancel, 2 don't-show-again box, 4 Copy, 8
			// editable text, 16 OK captioned Retry with no accept button, 32 Font button plus
			// saving the font under the registry prefix, 64 Enter does not accept, 128 Yes/No
			// instead of OK, 256 OK captioned Retry, 4096 font from theme index 3, 8192 IME on,
			// 16384 Email.
			DlgMsg frm = new DlgMsg(flags);
			frm.AddText(strPrompt);
			System.Windows.Forms.DialogResult result = frm.ShowFormCentered();
			PageMgr.Dispose(frm);
			return result;
		}

		// Display multi-line message box - backwards compatible legacy
		public static System.Windows.Forms.DialogResult ShowDlgMsg( string strPrompt, System.Windows.Forms.MessageBoxButtons buttons)
		{
			// normalize up: get only the lower 3 bits, btn mask
			buttons &= (System.Windows.Forms.MessageBoxButtons)(7);
			// Values 0 (OK) and 2 (AbortRetryIgnore) match no branch and fall back to flags 0, an
			// OK-only dialog.
			int flags = 0;
			if( buttons == MessageBoxButtons.OKCancel)
			{
				flags = 1;		// OK + Cancel
			}
			if( buttons == MessageBoxButtons.YesNo)
			{
				flags = 128;	// Yes + No
			}
			if( buttons == MessageBoxButtons.YesNoCancel)
			{
				flags = 129;	// Yes + No + Cancel
			}
			if( buttons == MessageBoxButtons.RetryCancel)
			{
				flags = 257;	// Retry + Cancel
			}

			// A hidden MDI window is made visible so that ShowFormAt can use it as the owner.
			if( g.MDI != null && !g.MDI.Visible)
			{
				g.MDI.Visible = true;
			}

			return DlgMsg.ShowDlgMsg(strPrompt, flags);
		}

		/// <summary>
		/// On Cancel, strText and rgbFontEncoded come back null and fontCharSet is 1; font bytes
		/// are produced only when the entered text is non-empty.
		/// </summary>
		public static void PromptTextDecor( ref string strText, ref byte[] rgbFontEncoded, ref byte fontCharSet, ref bool fUnicode)
		{
			string fontName = null;

			strText = null;
			rgbFontEncoded = null;
			fontCharSet = (byte)1;

			// Cancel, editable text, save font in registry, IME on
			DlgMsg msg = new DlgMsg(8233);
			msg.SetFontFromReg(AsK.SZ_SheetTextFont, AsK.SZ_Arial, 10.0F, fontCharSet);

			msg.SetPrompt("Enter text\r\n");
			if (msg.ShowFormCentered() != DialogResult.Cancel)
			{
				string strText2;
				strText2 = msg.GetText();
				strText = strText2;

				if (!string.IsNullOrEmpty(strText2))
				{
					fontName = "";
					float fontSize = 0.0F;
					FontStyle fontStyle = FontStyle.Regular;
					msg.GetFont(ref fontName, ref fontSize, ref fontStyle, ref fontCharSet);
					rgbFontEncoded = UnicodeUtl.EncodeFont(fontName, fontSize, fontStyle, fontCharSet, ref fUnicode);
				}
			}
		}


		/// <summary>
		/// Resets the flags to 0, so a caller reusing the dialog must call EnableButtons again
		/// afterwards.
		/// </summary>
		public void Clear()
		{
			TextMsg.Text = "";
			EnableButtons(0);		// by default, no extra buttons
		}

		public void AddText(string t)
		{
			TextMsg.Text = TextMsg.Text + t;
		}

		public void AddLine(string t)
		{
			AddText(t + "\r\n");
		}

		public void AddRsrc(int ids)
		{
			AddText(RsrcUtl.StringRsrc0(ids));
		}

		public void AddLineRsrc(int ids)
		{
			AddLine(RsrcUtl.StringRsrc0(ids));
		}

		public void AddButton(string strCaption)
		{
			AddButtonModal(strCaption, -1);
		}

		/// <summary>
		/// At most five custom buttons are taken; further calls are silently ignored. A negative
		/// tag keeps the default 10 + index set in AfterConstructed.
		/// </summary>
		public void AddButtonModal( string strCaption, int iTagModalCallback)
		{
			if( m_cCmdUser < COUNT_USER_BTNS)
			{
				System.Windows.Forms.Button cmdUser = m_rgCmdUser[m_cCmdUser++];
				cmdUser.Text = strCaption;
				cmdUser.Font = TextMsg.Font;

				// *TAG* on button use as return code, unless TAG indicates that modal form should be 
				// presented instead.
				if( iTagModalCallback >= 0)
					cmdUser.Tag = iTagModalCallback;
			}
		}

		public void EnableButtons( int flags)
		{
			m_flags = flags;
			// The prompt is cleared here, so SetPrompt has to be called after the constructor has
			// run.
			Prompt.Text = "";

			bool fEditable = (m_flags & 8) != 0;
			TextMsg.ReadOnly = !fEditable;
			// Read-only text is given the form's background colour so it looks like a label rather
			// than an input field.
			System.Drawing.Color c = ( fEditable ? Color.White : BackColor);
			TextMsg.BackColor=c;
			TextMsg.TabStop = fEditable;
			TextMsg.Focus();

			DontShowAgainCheck.Visible = (m_flags & 2) != 0;
		}

		public void SetFont( string strRegFontKeyPrefix, string fontName, string fontNameDefault, float fontSize, System.Drawing.FontStyle fontStyle, byte fontCharSet)
		{
			m_strRegFontKeyPrefix = strRegFontKeyPrefix;

			if( m_fa == null)
			{
				m_fa = new FontAttrs();
			}

			m_fa.Name = fontName;
			if( string.IsNullOrEmpty(m_fa.Name))
			{
				m_fa.Name = fontNameDefault;
			}
			m_fa.Size = fontSize;
			m_fa.Style = fontStyle;
			m_fa.CharSet = fontCharSet;

			SetMsgFont();
		}

		public void SetFontFromReg( string strRegFontKeyPrefix, string fontNameDefault, float fontSizeDefault, byte fontCharSet)
		{
			FontStyle fontStyle;
			fontStyle = System.Drawing.FontStyle.Regular;

			if( RegUtilAs.GetRegSetting(strRegFontKeyPrefix + "B") == PageMgr.SZ_True)
			{
				fontStyle = System.Drawing.FontStyle.Bold;
			}

			if( RegUtilAs.GetRegSetting(strRegFontKeyPrefix + "I") == PageMgr.SZ_True)
			{
				fontStyle = System.Drawing.FontStyle.Italic;
			}

			// The size default is cast to int first, so a default of 10.5 is passed as 10.
			SetFont(
				strRegFontKeyPrefix,
				RegUtilAs.GetRegSetting(strRegFontKeyPrefix + "N"),
				fontNameDefault,
				(float)RegUtilAs.GetRegSettingDbl(strRegFontKeyPrefix + "S", (int)fontSizeDefault),
				fontStyle,
				(byte)RegUtilAs.GetRegSettingLong(strRegFontKeyPrefix + "C", (int)fontCharSet));
		}
     
		public void GetFont( ref string fontName, ref float fontSize, ref System.Drawing.FontStyle fontStyle, ref byte fontCharSet)
		{
			IFontAttrs fa = m_fa;
			if( fa != null)
			{
				fontName = fa.Name;
				fontSize = m_fa.Size;
				fontStyle = m_fa.Style;
				fontCharSet = m_fa.CharSet;
			}
		}

		public void SetPrompt( string strPrompt)
		{
			UiCtrl.SetCtrlCaption(Prompt, strPrompt);
		}

		public System.Windows.Forms.DialogResult ShowForm() { return ShowFormAt(Location.X, Location.Y); }
		public System.Windows.Forms.DialogResult ShowFormCentered() { return ShowFormAt(-1, 0); }


		/// <summary>
		/// The form is centred on screen unless the MDI window is ready and visible; then X = -1
		/// centres in the MDI window, X = -2 uses the MDI-relative placement below, and any other
		/// point is clamped to the screens.
		/// </summary>
		public System.Windows.Forms.DialogResult ShowFormAt(
			Point locationForm, Size clientSizeForm)
		{
			int iBase;
			System.Windows.Forms.IWin32Window wnd = null;

			m_fDontShowAgain=false;
			StartPosition=FormStartPosition.CenterScreen;
			Location=new Point(0,0);
			ClientSize = clientSizeForm;

			try
			{
				// If fetching the splash form or its handle throws, wnd becomes null and the
				// dialog is shown without an owner.
				wnd = MDI.GetSplashForm();
				IntPtr hWnd = wnd.Handle;

				// Use the MDI form as owner when it is showing
				if (g.State() == (int)BrightWaveState.Ready && g.MDI != null && g.MDI.Visible)
				{
					wnd = g.MDI;
					if (g.MDI.WindowState == FormWindowState.Minimized)
						g.MDI.WindowState = FormWindowState.Normal;

					StartPosition = FormStartPosition.Manual;

					if ( locationForm.X == -1)
					{
						// Center form relative to the MDI window
						MDI.CenterWindowInMDI(this);
					}
					else
					{
						// Example: MDI at Left 100, Top 50, 800 wide and 600 high with a 300 by
						// 200 form gives X = 100 + 250 = 350 and Y = 600 + 50 - 200 = 450, the
						// form's bottom level with the MDI's bottom.
						if(locationForm.X == -2)
						{
							//center relative to the parent window
							int iRight = (g.MDI.Width - this.Width) / 2;
							locationForm.X = g.MDI.Left + iRight;
							int iBottom = g.MDI.Top - this.Height;
							locationForm.Y = g.MDI.Height + iBottom;
						}
						else
						{
							// Example: X = 900 with a 340-wide form on screens 1024 wide moves X
							// to 684; the Y clamp also keeps 20 pixels clear at the bottom.
							if (locationForm.X + Width > UiCtrl.ScreensWidth())
								locationForm.X = UiCtrl.ScreensWidth() - Width;
							if (locationForm.Y + Height > UiCtrl.ScreensHeight())
								locationForm.Y = (UiCtrl.ScreensHeight() - 20) - Height;
						}

						if (locationForm.X < 0)
							locationForm.X = 0;
						if (locationForm.Y < 0)
							locationForm.Y = 0;

						Location = locationForm;
					}
				}
			}
			catch (System.Exception)
			{
				wnd = null;
			}


			// The theme font is loaded only here, so it overrides any font set earlier through
			// SetFont.
			if( (m_flags & 4096) != 0)
			{
				if( m_fa == null)
				{
					m_fa = new FontAttrs();
				}
				RegUtilAs1.GetRegFontAttrs(3, ref m_fa);
				SetMsgFont();
			}

			int flags = m_flags;

			// With Enter handled by the text box (64) or custom buttons present, no accept button
			// is set; otherwise Yes, OK or nothing becomes the accept button.
			if (((flags & 64) == 0) && (m_cCmdUser <= 0))
			{
				if ((flags & 128) != 0)
				{
					AcceptButton = CmdYes;
				}
				else if ((flags & 16) != 0)
				{
					Localize1.SetCtrlCaptionIds(CmdOK, (int)AsUiSz.AsUiSz_Retry);
					AcceptButton = null;
					CmdOK.UseVisualStyleBackColor = true;
					Color c = Color.Cyan;
					CmdOK.BackColor=c;
				}
				else if ((flags & 256) != 0)
				{
					// Only the caption changes here; AcceptButton keeps whatever value it already
					// has.
					CmdOK.Text = "Retry";
				}
				else
				{
					Localize1.SetCtrlCaptionIds(CmdOK, (int)AsUiSz.AsUiSz_OK);
					AcceptButton = CmdOK;
				}
			}
            else
            {
				AcceptButton = null;
            }

			TextMsg.Select(0,0);

			CmdOK.Visible = false;
			CmdCancel.Visible = false;
			CmdYes.Visible = false;
			CmdNo.Visible = false;
			CmdCopy.Visible = false;
			CmdEmail.Visible = false;
			CmdFontButton.Visible = false;

			int cxCmdRight;
			int ixOffsetChk;

			if (m_cCmdUser == 0)
			{
				// Places visible buttons from the right edge leftwards, then widens the form if
				// they would overlap the check box or the left margin, and repeats the pass.
				// Example: 318 available, Cancel and OK leave 126; with the check box (Right 208)
				// the limit is 213, so Width grows by 87 and the next pass stops at 213.
				while (true)
				{
					cxCmdRight = UiCtrl.ClientWidth(this)-5;

					if ((flags & 1) != 0)
					{
						cxCmdRight = cxCmdRight-(CmdCancel.Width);
						CmdCancel.Left = cxCmdRight;
						CmdCancel.Visible = true;
					}
					if ((flags & 128) != 0)
					{
						cxCmdRight = cxCmdRight-(CmdNo.Width);
						CmdNo.Left = cxCmdRight;
						CmdNo.Visible = true;

						cxCmdRight = cxCmdRight-(CmdYes.Width);
						CmdYes.Left = cxCmdRight;
						CmdYes.Visible = true;
					}
					else
					{
						cxCmdRight = cxCmdRight-(CmdOK.Width);
						CmdOK.Left = cxCmdRight;
						CmdOK.Visible = true;
					}

					if ((flags & 4) != 0)
					{
						cxCmdRight = cxCmdRight-(CmdCopy.Width);
						CmdCopy.Left = cxCmdRight;
						CmdCopy.Visible = true;
					}

					if ((flags & 16384) != 0)
					{
						cxCmdRight = cxCmdRight-(CmdEmail.Width);
						CmdEmail.Left = cxCmdRight;
						CmdEmail.Visible = true;
					}

					if ((flags & (32 | 4096)) != 0)
					{
						cxCmdRight = cxCmdRight-(CmdFontButton.Width);
						CmdFontButton.Left = cxCmdRight;
						CmdFontButton.Visible = true;
					}

					ixOffsetChk=20;
					if ((flags & 2) != 0)
					{
						ixOffsetChk = DontShowAgainCheck.Right+5;
					}

					if (cxCmdRight >= ixOffsetChk)
						break;

					Width += ixOffsetChk - cxCmdRight;
					LogUtil1.LogEntryCoded(139, 15539, Width, ixOffsetChk);
				}
			}

			if (!string.IsNullOrEmpty(Prompt.Text))
			{
				Prompt.Visible = true;
				Prompt.Top = 7;
				Prompt.Left = 7;				
				TextMsg.Top = Prompt.Height + 17;
			}
			else
			{
				Prompt.Visible = false;
				TextMsg.Top = 7;
			}

			UiCtrl.SetCheckBox(DontShowAgainCheck, false);
			PageMgr.CheckCursor(DontShowAgainCheck);

			if (m_cCmdUser == 0)
			{
				// With a client height of 267 the buttons sit at 237, the check box at 245, and
				// the text box gets 237 - 7 - 5 = 225 pixels of height.
				cxCmdRight = ClientSize.Height-CmdEmail.Height-5;
				iBase = cxCmdRight;
				CmdOK.Top = iBase;
				CmdCancel.Top = iBase;
				CmdYes.Top = iBase;
				CmdNo.Top = iBase;
				CmdCopy.Top = iBase;
				CmdEmail.Top = iBase;
				CmdFontButton.Top = iBase;
				DontShowAgainCheck.Top = iBase+8;

				ixOffsetChk = iBase - TextMsg.Top - 5;
				if (ixOffsetChk < 0)
					ixOffsetChk = 0;
				TextMsg.Size = new Size( ClientSize.Width-11, ixOffsetChk);
			}
			else
				LayoutUserButtons();

			// input method editor is off unless requested
			TextMsg.ImeMode = ((flags & 8192) != 0) ? ImeMode.On : ImeMode.Off;

			LogUtil1.LogEntryCoded(134, TextMsg.Text);

			if ((flags & 8) != 0)
			{
				TextMsg.Focus();
			}

			// Bring up the dialog
			bool fSaveModal = MDI.InModalDialog;
			TrkWave.HideTopMostWindows();
			MDI.InModalDialog=true;
			ShowDialog(wnd);
			MDI.UpdateAllInvalidRegions();
			MDI.InModalDialog=fSaveModal;

			return m_iReply;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool DontShowAgainPressed() { return m_fDontShowAgain; }

		/// <summary>
		/// Returns the text saved by the OK handler once and then resets it to ""; it is null if OK
		/// was never pressed.
		/// </summary>
		public string GetText()
		{
			string text = m_text;
			m_text = "";
			return text;
		}


		// Perform tasks common to all constructors
		private void AfterConstructed()
		{
			// Initialize localizable ctrls for form
			LocalizeGen.LocalizeForm(this);

			m_cCmdUser = 0;

			// Easy access to the array of user buttons
			m_rgCmdUser[0] = CmdUser0;
			m_rgCmdUser[1] = CmdUser1;
			m_rgCmdUser[2] = CmdUser2;
			m_rgCmdUser[3] = CmdUser3;
			m_rgCmdUser[4] = CmdUser4;

			int iUserBtn;
			// The tag is 10 + index, matching TAG_UserBtn0 to TAG_UserBtn4; CmdUser_Click casts it
			// to the reply.
			for ( iUserBtn=0; iUserBtn < COUNT_USER_BTNS; ++iUserBtn)
			{
				System.Windows.Forms.Button cmd = m_rgCmdUser[iUserBtn];
				cmd.TabIndex = iUserBtn;
				cmd.Tag = (iUserBtn+10);	// Tag used for index
				cmd.Visible = false;
				cmd.Click += new System.EventHandler(CmdUser_Click);
			}

			// Set to default font
			IFontAttrs fa = g.Fa.Clone();
			// Example: a 9-point application font becomes 12.6 points for the message text.
			fa.Size = fa.Size*1.4F;
			TextMsg.Font = fa.Font;

			// Clear runs EnableButtons(0), putting the text box and check box into a defined state
			// before any flags arrive.
			Clear();		// make sure this resets buttons
		}


		//==== Control Events
		
		private void CmdCancel_Click(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(CmdCancel);
			m_iReply = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}

		private void CmdUser_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Button button = (System.Windows.Forms.Button)sender;
			int tag;
			tag = (int)button.Tag;
			// The reply is set before the action branches, so an action button that does not close
			// still leaves its tag as the pending reply.
			m_iReply = (System.Windows.Forms.DialogResult)tag;

			if (tag == TAG_UserBtn_WvmChangeDriverSamplerateCallback)
			{
				Wvm.CmdChangeDriverSettingsCallback();
				button.Text = "Close this window";
				// After the callback has run, the next click takes the else branch and closes the
				// dialog with reply -1.
				button.Tag = -1;	// removes TAG
			}
			else if (tag == TAG_UserBtn_ShowHistoryHtm)
			{
				string strHistory;
				strHistory = AsK.G_STR_WWW_LONG + "history.htm";
				PageMgr.ShowHtmlHelpInNewWindow(strHistory);
			}
			else
			{
				Close();
			}
		}

		private void CmdCopy_Click(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(CmdCopy);
			ClipUtl.CopyTextToClipboard(TextMsg.Text);
		}

		private void CmdEmail_Click(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(CmdEmail);
			string text = TextMsg.Text;
			int ich = text.Length;
			// Example: 2000 characters become the first 600, five dots and the last 600, 1205 in
			// total, before URI escaping for the mail link.
			if (ich > 1200)
			{
				// if longer than 1200 chars, truncate from middle
				text = text.Substring(0, 600) + "....." + text.Substring(ich-600);
			}
			PageMgr.ShowUrlInNewWindow("mailto:" + AsK.G_STR_EMAIL + "?subject=Error&Body=" + Uri.EscapeDataString(text));
		}

		private void CmdFontButton_Click(object sender, System.EventArgs e)
		{
			IFontAttrs fa = m_fa;
			if( fa != null)
			{
				if( fa.ShowFontDialog())
				{
					SetMsgFont();
				}
			}
		}

		private void CmdYes_Click(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(CmdYes);
			m_iReply =  DialogResult.Yes;
			Close();
		}

		private void CmdNo_Click(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(CmdNo);
			m_iReply = System.Windows.Forms.DialogResult.No;
			Close();
		}

		private void CmdOK_Click(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(CmdOK);
			// Save text, even after we clear form
			m_text = TextMsg.Text;

			if( (m_flags & 32) != 0)
			{
				if( String.IsNullOrEmpty(m_strRegFontKeyPrefix))
				{
					ErrMgr.DebugAssertFalseUlc(1480);
				}
				else
				{
					RegUtilAs.SetRegSetting(m_strRegFontKeyPrefix + "N", m_fa.Name);
					RegUtilAs.SetRegSettingDbl( m_strRegFontKeyPrefix + "S", (double)m_fa.Size);
					byte fB = ((m_fa.Style) & System.Drawing.FontStyle.Bold) == System.Drawing.FontStyle.Bold ? (byte)1 : (byte)0;
					RegUtilAs.SetRegSettingBool(m_strRegFontKeyPrefix + "B", fB != 0);
					byte fI = ((m_fa.Style) & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic ? (byte)1 : (byte)0;
					RegUtilAs.SetRegSettingBool(m_strRegFontKeyPrefix + "I", fI!= 0);
					RegUtilAs.SetRegSettingLong(m_strRegFontKeyPrefix + "C", m_fa.CharSet);
				}
			}

			if( (m_flags & 4096) != 0)
			{
				// Also save in preferences Themes array
				if (m_fa != null)
				{
					RegUtilAs1.SetRegFontAttrs(3, m_fa);
				}
			}

			m_iReply =  DialogResult.OK;
			Close();
		}

		private void DontShowAgainCheck_Click(object sender, System.EventArgs e)
		{
			m_fDontShowAgain = UiCtrl.TestCheckBox(DontShowAgainCheck);
		}

		private void SetMsgFont()
		{
			IFontAttrs fa = m_fa;
			if( fa != null)
			{
				TextMsg.Font = fa.Font;
			}
		}

		private void TextMsg_TextChanged(object sender, System.EventArgs e)
		{
			// Applies only to editable text without the Enter-does-not-accept flag: text is cut at
			// the first line break, so pasted multi-line text keeps only its first line. Setting
			// Text raises this event again, and that second pass finds no break and stops.
			if( (m_flags & (8 | 64)) == 8)
			{
				// strip returns if not multiline or need to handle <Enter> as this
				int iCr=TextMsg.Text.IndexOf("\r\n");

				if (iCr >= 0)
				{
					TextMsg.Text=StrUtl.Left(TextMsg.Text, iCr);
				}
			}
		}

		private void TextMsg_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// On <Enter>, accept as the default OK button
			if (e.KeyCode == Keys.Return && ((m_flags & 64) == 0))
			{
				CmdOK_Click(null, null);
			}
		}

		// Clean up any resources being used.
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool b)
		{
			// Only an explicit Dispose releases the component container; in both branches the base
			// form is still disposed.
			if( b)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

	}
}
