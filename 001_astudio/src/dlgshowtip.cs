using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using AsBase;

namespace astudio
{
	/// <summary>
	/// Summary description for tips dialog
	/// </summary>
	public partial class DlgShowTip : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button CmdClose;
		private System.Windows.Forms.Button CmdHelp;
		private System.Windows.Forms.TextBox TextTip;
		private System.Windows.Forms.Button CmdNeverAgain;

		private int					m_widthCtrl;                // trigger control's width
		private int					m_heightCtrl;               // trigger control's height
		private bool				m_fRightAdjust;				// we have right adjusted the dialog
		private string				m_strHtmlHelp;				// help file reference
		static int					m_msecLastTip;				// tick count of last time we showed a tip

		static bool					m_fNeverShowAgain=false;	// user never wants to see the tips again
		static bool					m_fShowTipOnStack=false;	// a tip is being shown 
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		//-------------------------------------------------------------
		public DlgShowTip()
		{
			// If InitializeComponent throws, the half-built form is disposed here so its controls
			// are not left alive.
			bool fClean = false;
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();     
				fClean = true;
			}
			finally
			{
				if(!fClean)
					Dispose(true);
			}
		}

		//---------------------------------------------------------------
		private void DisposeComponents() 
		{ 
			if( components != null )
				components.Dispose();
		}
		// Initializes the dialog
		private void InitializeComponent()
		{
			this.CmdClose = new System.Windows.Forms.Button();
			this.CmdHelp = new System.Windows.Forms.Button();
			this.TextTip = new System.Windows.Forms.TextBox();
			this.CmdNeverAgain = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// CmdClose
			// 
			this.CmdClose.Location = new System.Drawing.Point(89, 178);
			this.CmdClose.Name = "CmdClose";
			this.CmdClose.Size = new System.Drawing.Size(74, 25);
			this.CmdClose.TabIndex = 3;
			this.CmdClose.Text = "Close";
			this.CmdClose.Click += new System.EventHandler(this.CmdClose_Click);
			// 
			// CmdHelp
			// 
			this.CmdHelp.Location = new System.Drawing.Point(8, 178);
			this.CmdHelp.Name = "CmdHelp";
			this.CmdHelp.Size = new System.Drawing.Size(74, 25);
			this.CmdHelp.TabIndex = 2;
			this.CmdHelp.Text = "Help...";
			this.CmdHelp.Click += new System.EventHandler(this.CmdHelp_Click);
			// 
			// TextTip
			// 
			this.TextTip.Location = new System.Drawing.Point(8, 32);
			this.TextTip.Name = "TextTip";
			this.TextTip.Size = new System.Drawing.Size(292, 139);
			this.TextTip.TabIndex = 1;
			this.TextTip.Text = "";
			this.TextTip.Multiline = true;
			this.TextTip.ReadOnly = true;
			// 
			// CmdNeverAgain
			// 
			this.CmdNeverAgain.Location = new System.Drawing.Point(170, 178);
			this.CmdNeverAgain.Name = "CmdNeverAgain";
			this.CmdNeverAgain.Size = new System.Drawing.Size(130, 25);
			this.CmdNeverAgain.TabIndex = 0;
			this.CmdNeverAgain.Text = "Never Show This Again";
			this.CmdNeverAgain.Click += new System.EventHandler(this.CmdNeverAgain_Click);
			// 
			// DlgShowTip
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 13);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.CmdClose,
																		  this.CmdHelp,
																		  this.TextTip,
																		  this.CmdNeverAgain});
			this.Name = "DlgShowTip";
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ControlBox = false;
			this.Text = "";
			this.ClientSize = new System.Drawing.Size(306, 209);
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TextTip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		//-------------------------------------------------------------
		// The pointer-line to the helped control is drawn on the client area.
		protected override void OnPaint(PaintEventArgs epaint)
		{
			base.OnPaint(epaint);

			int						xp;				// xpos of end  of point line
			Pen						pen;			// pen for drawing the point line
			Graphics				g=epaint.Graphics; // graphics context

			//---------- draw pointer line to the item we are helping ------
			if (m_fRightAdjust)
			{
				// A control narrower than 23 pixels gets the arrow a fixed 17 scaled pixels from
				// the right edge. A wider one gets it at its middle, so a 40 pixel control puts
				// the arrow at Width-20.
				if (m_widthCtrl<23)
					xp=Width-MDI.ScaleX(17);
				else
					xp=Width-m_widthCtrl/2;
			}
			else
				xp=m_widthCtrl/2;
			pen=new Pen(Color.Red, 3);
			// The arrow reaches scaled y 27, just above TextTip at y 32, so it never overlaps the
			// text.
			g.DrawLine(pen, xp, MDI.ScaleY(1), xp, MDI.ScaleY(27));
			g.DrawLine(pen, xp, MDI.ScaleY(1), xp+MDI.ScaleX(10), MDI.ScaleY(11));
			g.DrawLine(pen, xp, MDI.ScaleY(1), xp-MDI.ScaleX(10), MDI.ScaleY(11));
			//-------------
		}

		//-------------------------------------------------------------
		// Show the tip.
		public static void ShowTip(string strTip, string strHtmlHelp, Control ctrl, int iRegbit, System.Drawing.Size sizeText, bool fHighlightCtrl)
		{
			// Show tip only if this setting is enabled, the studio window is focussed,
			// not in a dialog, etc.

			if (iRegbit >= 0 && RegUtilAs.TestRegBit(iRegbit))
				return;

			if (g.State()!= (int)astate.ON ||
										MDI.InModalDialog				||
										PageMgr.g_InMyDoEvents			||
										RegUtilAs.TestRegBit((int)regbit.DONTSHOWTIPS) ||
										m_fShowTipOnStack				||
										RecPlay.IsPlayingOrRecording()	||
										WaveConv.IsRecSndCardMixActive() ||
										WaveConv.IsExportSndCardMix()	||
										RegUtilAs.TestRegBit((int)BitsHelp.State.SHOW_TIP))
				return;

            // for now: we only pop one tip every minute at the most.
            int msecTip = Environment.TickCount;
            // Unchecked int subtraction keeps this difference right even after
            // Environment.TickCount wraps past int.MaxValue.
            if(msecTip - m_msecLastTip < 60000)
                return;

            // The minute is taken before placement, so a tip dropped for lack of room still blocks
            // the next one.
            m_msecLastTip = msecTip;
            // This flag stops a second tip from starting while the modal loop below is running.
            m_fShowTipOnStack = true;

            DlgShowTip		dlg = new DlgShowTip();
            dlg.ShowDlg(strTip, strHtmlHelp, ctrl, sizeText, fHighlightCtrl, iRegbit);
		    m_fShowTipOnStack = false;
		}

        //---------------------------------------------------
        // User clicked "Never show again" on the dialog.
        private bool NeverShowAgain()
        {
            return m_fNeverShowAgain;
        }
        //---------------------------------------------------
        // Selects a place for the dialog, displays tips, and writes bits if
        // necessary, if user hits never show again.
        private void ShowDlg(string strTip, string strHtmlHelp, Control ctrl, System.Drawing.Size sizeText, bool fHighlightCtrl, int iRegbit)
        {
            Point					point;          // for picking where to put dialog

            // where to put this dialog
            point=new Point(0, ctrl.Height);
            // This is the control's bottom-left corner in screen coordinates, which becomes the
            // dialog's top-left.
            point=ctrl.PointToScreen(point);
            m_widthCtrl=ctrl.Width;
            m_heightCtrl=ctrl.Height;

            //----- fix the size of the dialog controls ---------------
            // use main window for toolbar buttons
            if (CastUtil.FormOfObj(ctrl.Parent)==null)
                m_widthCtrl=Width;

            // make sure the text is at least the minimum width
            int cxMin=MDI.ScaleX(280);
            // sizeText is a struct copy, so this clamp does not change the caller's value.
            if (sizeText.Width<cxMin)
                sizeText.Width=cxMin;

            TextTip.Width=sizeText.Width;
            TextTip.Height=sizeText.Height;
            Width=sizeText.Width+MDI.ScaleX(20);
            // At 100% scale, a 280x139 text gives a 300x215 dialog. The 76 covers the arrow strip
            // above the text and the button row below it.
            Height=sizeText.Height+MDI.ScaleY(76);

            CmdNeverAgain.Visible=iRegbit >= 0;
            // 32 for the text top plus 7 for the gap: with 139 high text, the buttons sit at 178,
            // matching the designer.
            CmdNeverAgain.Top=sizeText.Height+MDI.ScaleY(39);
            CmdClose.Top=CmdNeverAgain.Top;
            CmdHelp.Top=CmdNeverAgain.Top;
            // The buttons are laid out right to left from the text's right edge with 3 pixel gaps.
            // The hidden button still reserves its slot.
            CmdNeverAgain.Left=TextTip.Right-CmdNeverAgain.Width;
            CmdClose.Left=CmdNeverAgain.Left-MDI.ScaleX(3)-CmdClose.Width;
            CmdHelp.Left=CmdClose.Left-MDI.ScaleX(3)-CmdHelp.Width;

            //----------- Get the screen rectangle --------
            Rectangle rectScreen = AsBase.UiCtrl.RcScreens();

            //----------- Figure out where to put dialog on screen
            if (point.Y + Height <= rectScreen.Bottom)
            {
                m_fRightAdjust=false;

                // Ok, we can put dialog below the triggering control
                if (point.X+Width>rectScreen.Right)
                {
                    // We dont have room to put the dialog in the usual 
                    // place so shift it to the left
                    point.X=rectScreen.Right-Width;
                    // A dialog wider than the screen gives a negative X, and then nothing is
                    // shown.
                    if (point.X>=0 && point.X+Width <= rectScreen.Right)
                        m_fRightAdjust=true;
                    else
                        goto ExitNow;
                }
                // adjust if too close to the MDI window
                if (Width+point.X>g.MDI.Right)
                {
                    point.X=g.MDI.Right-Width;
                    if (point.X>=0 && Width+point.X <= g.MDI.Right)
                        m_fRightAdjust=true;
                    else
                        goto ExitNow;
                }


                // Moving the dialog up may cover the triggering control. Vertical moves leave the
                // arrow side unchanged.
                if (Height+point.Y>g.MDI.Bottom)
                {
                    point.Y=g.MDI.Bottom-Height;
                    if (point.Y>=0 && Height+point.Y<=g.MDI.Bottom)
                    {
                        // fine, use this one.
                    }
                    else
                        goto ExitNow;
                }

                Location=point;
                TextTip.Text=strTip;
                // Without this, the text could show up selected when the dialog opens.
                TextTip.SelectionLength=0;
                m_strHtmlHelp=strHtmlHelp;
                CmdHelp.Visible=!String.IsNullOrEmpty(strHtmlHelp);

                //------------ Highlight the triggering control ----------
                if (fHighlightCtrl)
                {
                    Color colorBack=Color.Cyan;
                    ctrl.BackColor=colorBack;
                    Button btn=CastUtil.ButtonOfObj(ctrl);
                }

                //------------ log the display of this tip -----------
                LogUtil1.LogEntryCoded((int)logcode.result, (int)result.ALBEDEX, (int)asop.SHOW_TIP, iRegbit, point.X, point.Y, Width, Height);
                Color colorClose=Color.Cyan;
                CmdClose.BackColor=colorClose;

                // ---- show the dialog modal to this studio window --------
                bool fOldState=MDI.InModalDialog;
                // The field is static, so a choice from an earlier tip must not carry over.
                m_fNeverShowAgain=false;
                MDI.UpdateAllInvalidRegions();
                // ShowTip tests both this flag and the SHOW_TIP bit, so no other tip can open
                // while this one is up.
                MDI.InModalDialog=true;
                RegUtilAs.SetRegBit((int)BitsHelp.State.SHOW_TIP);
                BringToFront();
                ShowDialog();
                RegUtilAs.ClearRegBit((int)BitsHelp.State.SHOW_TIP);
                // The old value is restored rather than cleared, so an enclosing dialog keeps its
                // state.
                MDI.InModalDialog=fOldState;

                //------------ put everything back ------------------
                if (fHighlightCtrl)
                {
                    // The control gets SystemColors.Window back, not whatever color it had before.
                    Color colorBack=SystemColors.Window;
                    ctrl.BackColor=colorBack;
                    Button btn=CastUtil.ButtonOfObj(ctrl);
                    if (btn != null)
                        btn.UseVisualStyleBackColor=true;
                }
                
                // set "never show this" bit.
                if (m_fNeverShowAgain) 
                    RegUtilAs.SetRegBit(iRegbit);
            }

            //------ kill the dialog
            ExitNow: Close();
        }

        //------ user selected "never show this again" ---
        private void CmdNeverAgain_Click(object sender, System.EventArgs e)
        {
            // ShowDlg reads this static after ShowDialog returns.
            m_fNeverShowAgain=true;
            Close();	
        }

        //------ user  clicked close ---
        private void CmdClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        //------ user selected help ---
        private void CmdHelp_Click(object sender, System.EventArgs e)
        {
            PageMgr.ShowHtmlHelpInNewWindow(m_strHtmlHelp);
        }

        //---------------------------------------------------------------
        protected override void Dispose( bool disposing) 
        {
            // Without disposing, only the base class runs.
            if (disposing)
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
                base.Dispose(false);
        }

	}
}
