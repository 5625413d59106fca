/*
 * Shows a modal dialog that lets the user save to a new WAV file and/or delete each part of an
 * audio wave: the audio left of the cursor or selection, the selection itself, and the audio to
 * its right. ShowDlg works out from the sample positions which parts exist and shows one group box
 * per part, left to right, before blocking in ShowDialog. The click handlers read a box index from
 * each control's Tag and use it to reach the parallel control arrays built in AfterConstructed.
 * CmdOK_Click fills the path array and delete mask, which ShowDlg then hands back through its ref
 * parameters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AsBase;


using asUiCtrls;

namespace astudio
{
    public class DlgSplitAudio : System.Windows.Forms.Form
	{
		private UiFrame1 FrameSection_2;
		private System.Windows.Forms.CheckBox CheckSave_2;
		private System.Windows.Forms.TextBox TextPath_2;
		private System.Windows.Forms.Button CmdBrowse_2;
		private System.Windows.Forms.CheckBox CheckDelete_2;
		private System.Windows.Forms.Label LabelPath_2;
		private UiFrame1 FrameSection_1;
		private System.Windows.Forms.CheckBox CheckSave_1;
		private System.Windows.Forms.TextBox TextPath_1;
		private System.Windows.Forms.Button CmdBrowse_1;
		private System.Windows.Forms.CheckBox CheckDelete_1;
		private System.Windows.Forms.Label LabelPath_1;
		private System.Windows.Forms.Button CmdCancel;
		private System.Windows.Forms.Button CmdOK;
		private UiFrame1 FrameSection_0;
		private System.Windows.Forms.CheckBox CheckDelete_0;
		private System.Windows.Forms.Button CmdBrowse_0;
		private System.Windows.Forms.TextBox TextPath_0;
		private System.Windows.Forms.CheckBox CheckSave_0;
		private System.Windows.Forms.Label LabelPath_0;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Parallel arrays indexed by on-screen box position 0 to 2, so a handler can reach a box's
		/// controls from the index stored in its Tag.
		/// </summary>
		System.Windows.Forms.GroupBox[] m_rgFrameSection;
		System.Windows.Forms.TextBox[] m_rgTextPath;
		System.Windows.Forms.Button[] m_rgCmdBrowse;
		System.Windows.Forms.CheckBox[] m_rgCheckDelete;
		System.Windows.Forms.CheckBox[] m_rgCheckSave;
		System.Windows.Forms.Label[] m_rgLabelPath;

		/// <summary>
		/// Result paths, built only by CmdOK_Click and null until then. They are indexed by part (0
		/// left, 1 selection, 2 right), not by box position.
		/// </summary>
		string[] m_rgStrPath;

        bool m_fCancel;
        bool m_fIgnoreEvents;

        /// <summary>
        /// Set by ShowDlg to record which parts are shown. CmdOK_Click reads them to work out which
        /// box position holds each part.
        /// </summary>
        bool m_fLeft;
        bool m_fSelection;
        bool m_fRight;

		/// <summary>
		/// Bit 1 means delete the left part, 2 the selection and 4 the right part.
		/// </summary>
		int m_maskDelete;

		public DlgSplitAudio()
		{

			// If construction fails, the base form is disposed before the exception is rethrown,
			// so a half-built window is not left behind.
			try{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
				// Must run after InitializeComponent, because the arrays it builds hold the
				// designer-created controls, which are null before that.
				AfterConstructed();
			}catch{
				base.Dispose( true );
				throw;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		private void DisposeComponents()
		{
			if( components != null )
				components.Dispose();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.FrameSection_2 = new UiFrame1();
            this.CheckSave_2 = new System.Windows.Forms.CheckBox();
            this.TextPath_2 = new System.Windows.Forms.TextBox();
            this.CmdBrowse_2 = new System.Windows.Forms.Button();
            this.CheckDelete_2 = new System.Windows.Forms.CheckBox();
            this.LabelPath_2 = new System.Windows.Forms.Label();
            this.FrameSection_1 = new UiFrame1();
            this.CheckSave_1 = new System.Windows.Forms.CheckBox();
            this.TextPath_1 = new System.Windows.Forms.TextBox();
            this.CmdBrowse_1 = new System.Windows.Forms.Button();
            this.CheckDelete_1 = new System.Windows.Forms.CheckBox();
            this.LabelPath_1 = new System.Windows.Forms.Label();
            this.CmdCancel = new System.Windows.Forms.Button();
            this.CmdOK = new System.Windows.Forms.Button();
            this.FrameSection_0 = new UiFrame1();
            this.CheckDelete_0 = new System.Windows.Forms.CheckBox();
            this.CmdBrowse_0 = new System.Windows.Forms.Button();
            this.TextPath_0 = new System.Windows.Forms.TextBox();
            this.CheckSave_0 = new System.Windows.Forms.CheckBox();
            this.LabelPath_0 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // FrameSection_2
            // 
            this.FrameSection_2.Controls.Add(this.CheckSave_2);
            this.FrameSection_2.Controls.Add(this.TextPath_2);
            this.FrameSection_2.Controls.Add(this.CmdBrowse_2);
            this.FrameSection_2.Controls.Add(this.CheckDelete_2);
            this.FrameSection_2.Controls.Add(this.LabelPath_2);
            this.FrameSection_2.Location = new System.Drawing.Point(453, 8);
            this.FrameSection_2.Name = "FrameSection_2";
            this.FrameSection_2.Size = new System.Drawing.Size(228, 130);
            this.FrameSection_2.TabIndex = 14;
            this.FrameSection_2.Text = "Audio to the left of the cursor";
            this.FrameSection_2.Visible = false;
            // 
            // CheckSave_2
            // 
            this.CheckSave_2.Location = new System.Drawing.Point(8, 16);
            this.CheckSave_2.Name = "CheckSave_2";
            this.CheckSave_2.Size = new System.Drawing.Size(203, 17);
            this.CheckSave_2.TabIndex = 18;
            this.CheckSave_2.Tag = ((int)(2));
            this.CheckSave_2.Text = "Save to a new .WAV file";
            this.CheckSave_2.Click += new System.EventHandler(this.CheckSave_Click);
            // 
            // TextPath_2
            // 
            this.TextPath_2.Location = new System.Drawing.Point(40, 49);
            this.TextPath_2.Name = "TextPath_2";
            this.TextPath_2.ReadOnly = true;
            this.TextPath_2.Size = new System.Drawing.Size(179, 19);
            this.TextPath_2.TabIndex = 17;
            this.TextPath_2.Text = "";
            this.TextPath_2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TextPath_2.Visible = false;
            // 
            // CmdBrowse_2
            // 
            this.CmdBrowse_2.Location = new System.Drawing.Point(40, 68);
            this.CmdBrowse_2.Name = "CmdBrowse_2";
            this.CmdBrowse_2.Size = new System.Drawing.Size(179, 25);
            this.CmdBrowse_2.TabIndex = 16;
            this.CmdBrowse_2.Tag = ((int)(2));
            this.CmdBrowse_2.Text = "Browse...";
            this.CmdBrowse_2.Visible = false;
            this.CmdBrowse_2.Click += new System.EventHandler(this.CmdBrowse_Click);
            // 
            // CheckDelete_2
            // 
            this.CheckDelete_2.Location = new System.Drawing.Point(8, 105);
            this.CheckDelete_2.Name = "CheckDelete_2";
            this.CheckDelete_2.Size = new System.Drawing.Size(211, 17);
            this.CheckDelete_2.TabIndex = 15;
            this.CheckDelete_2.Text = "Delete this part from this file";
            // 
            // LabelPath_2
            // 
            this.LabelPath_2.Location = new System.Drawing.Point(26, 32);
            this.LabelPath_2.Name = "LabelPath_2";
            this.LabelPath_2.Size = new System.Drawing.Size(66, 17);
            this.LabelPath_2.TabIndex = 19;
            this.LabelPath_2.Text = "Filename:";
            this.LabelPath_2.Visible = false;
            // 
            // FrameSection_1
            // 
            this.FrameSection_1.Controls.Add(this.CheckSave_1);
            this.FrameSection_1.Controls.Add(this.TextPath_1);
            this.FrameSection_1.Controls.Add(this.CmdBrowse_1);
            this.FrameSection_1.Controls.Add(this.CheckDelete_1);
            this.FrameSection_1.Controls.Add(this.LabelPath_1);
            this.FrameSection_1.Location = new System.Drawing.Point(227, 8);
            this.FrameSection_1.Name = "FrameSection_1";
            this.FrameSection_1.Size = new System.Drawing.Size(228, 130);
            this.FrameSection_1.TabIndex = 8;
            this.FrameSection_1.Text = "Audio to the left of the cursor";
            this.FrameSection_1.Visible = false;
            // 
            // CheckSave_1
            // 
            this.CheckSave_1.Location = new System.Drawing.Point(8, 16);
            this.CheckSave_1.Name = "CheckSave_1";
            this.CheckSave_1.Size = new System.Drawing.Size(203, 17);
            this.CheckSave_1.TabIndex = 12;
            this.CheckSave_1.Tag = ((int)(1));
            this.CheckSave_1.Text = "Save to a new .WAV file";
            this.CheckSave_1.Click += new System.EventHandler(this.CheckSave_Click);
            // 
            // TextPath_1
            // 
            this.TextPath_1.Location = new System.Drawing.Point(40, 49);
            this.TextPath_1.Name = "TextPath_1";
            this.TextPath_1.ReadOnly = true;
            this.TextPath_1.Size = new System.Drawing.Size(179, 19);
            this.TextPath_1.TabIndex = 11;
            this.TextPath_1.Text = "";
            this.TextPath_1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TextPath_1.Visible = false;
            // 
            // CmdBrowse_1
            // 
            this.CmdBrowse_1.Location = new System.Drawing.Point(40, 68);
            this.CmdBrowse_1.Name = "CmdBrowse_1";
            this.CmdBrowse_1.Size = new System.Drawing.Size(179, 25);
            this.CmdBrowse_1.TabIndex = 10;
            this.CmdBrowse_1.Tag = ((int)(1));
            this.CmdBrowse_1.Text = "Browse...";
            this.CmdBrowse_1.Visible = false;
            this.CmdBrowse_1.Click += new System.EventHandler(this.CmdBrowse_Click);
            // 
            // CheckDelete_1
            // 
            this.CheckDelete_1.Location = new System.Drawing.Point(8, 105);
            this.CheckDelete_1.Name = "CheckDelete_1";
            this.CheckDelete_1.Size = new System.Drawing.Size(211, 17);
            this.CheckDelete_1.TabIndex = 9;
            this.CheckDelete_1.Text = "Delete this part from this file";
            // 
            // LabelPath_1
            // 
            this.LabelPath_1.Location = new System.Drawing.Point(26, 32);
            this.LabelPath_1.Name = "LabelPath_1";
            this.LabelPath_1.Size = new System.Drawing.Size(66, 17);
            this.LabelPath_1.TabIndex = 13;
            this.LabelPath_1.Text = "Filename:";
            this.LabelPath_1.Visible = false;
            // 
            // CmdCancel
            // 
            this.CmdCancel.Location = new System.Drawing.Point(599, 146);
            this.CmdCancel.Name = "CmdCancel";
            this.CmdCancel.Size = new System.Drawing.Size(82, 25);
            this.CmdCancel.TabIndex = 6;
            this.CmdCancel.Text = "Cancel";
            this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
            // 
            // CmdOK
            // 
            this.CmdOK.Location = new System.Drawing.Point(510, 146);
            this.CmdOK.Name = "CmdOK";
            this.CmdOK.Size = new System.Drawing.Size(82, 25);
            this.CmdOK.TabIndex = 5;
            this.CmdOK.Text = "OK";
            this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
            // 
            // FrameSection_0
            // 
            this.FrameSection_0.Controls.Add(this.CheckDelete_0);
            this.FrameSection_0.Controls.Add(this.CmdBrowse_0);
            this.FrameSection_0.Controls.Add(this.TextPath_0);
            this.FrameSection_0.Controls.Add(this.CheckSave_0);
            this.FrameSection_0.Controls.Add(this.LabelPath_0);
            this.FrameSection_0.Location = new System.Drawing.Point(0, 8);
            this.FrameSection_0.Name = "FrameSection_0";
            this.FrameSection_0.Size = new System.Drawing.Size(228, 130);
            this.FrameSection_0.TabIndex = 0;
            this.FrameSection_0.Text = "Audio to the left of the cursor";
            this.FrameSection_0.Visible = false;
            // 
            // CheckDelete_0
            // 
            this.CheckDelete_0.Location = new System.Drawing.Point(8, 105);
            this.CheckDelete_0.Name = "CheckDelete_0";
            this.CheckDelete_0.Size = new System.Drawing.Size(211, 17);
            this.CheckDelete_0.TabIndex = 7;
            this.CheckDelete_0.Text = "Delete this part from this file";
            // 
            // CmdBrowse_0
            // 
            this.CmdBrowse_0.Location = new System.Drawing.Point(40, 68);
            this.CmdBrowse_0.Name = "CmdBrowse_0";
            this.CmdBrowse_0.Size = new System.Drawing.Size(179, 25);
            this.CmdBrowse_0.TabIndex = 4;
            this.CmdBrowse_0.Tag = ((int)(0));
            this.CmdBrowse_0.Text = "Browse...";
            this.CmdBrowse_0.Visible = false;
            this.CmdBrowse_0.Click += new System.EventHandler(this.CmdBrowse_Click);
            // 
            // TextPath_0
            // 
            this.TextPath_0.Location = new System.Drawing.Point(40, 49);
            this.TextPath_0.Name = "TextPath_0";
            this.TextPath_0.ReadOnly = true;
            this.TextPath_0.Size = new System.Drawing.Size(179, 19);
            this.TextPath_0.TabIndex = 2;
            this.TextPath_0.Text = "";
            this.TextPath_0.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TextPath_0.Visible = false;
            // 
            // CheckSave_0
            // 
            this.CheckSave_0.Location = new System.Drawing.Point(8, 16);
            this.CheckSave_0.Name = "CheckSave_0";
            this.CheckSave_0.Size = new System.Drawing.Size(203, 17);
            this.CheckSave_0.TabIndex = 1;
            this.CheckSave_0.Tag = ((int)(0));
            this.CheckSave_0.Text = "Save to a new .WAV file";
            this.CheckSave_0.Click += new System.EventHandler(this.CheckSave_Click);
            // 
            // LabelPath_0
            // 
            this.LabelPath_0.Location = new System.Drawing.Point(26, 32);
            this.LabelPath_0.Name = "LabelPath_0";
            this.LabelPath_0.Size = new System.Drawing.Size(66, 17);
            this.LabelPath_0.TabIndex = 3;
            this.LabelPath_0.Text = "Filename:";
            this.LabelPath_0.Visible = false;
            // 
            // DlgSplitAudio
            // 
            this.AcceptButton = this.CmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CmdCancel;
            this.ClientSize = new System.Drawing.Size(685, 175);
            this.Controls.Add(this.FrameSection_2);
            this.Controls.Add(this.FrameSection_1);
            this.Controls.Add(this.CmdCancel);
            this.Controls.Add(this.CmdOK);
            this.Controls.Add(this.FrameSection_0);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSplitAudio";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Save parts of this song to new Audio .WAV file(s), and / or delete parts of th" +
                "is song";
            this.CheckSave_2.ResumeLayout(false);
            this.TextPath_2.ResumeLayout(false);
            this.CmdBrowse_2.ResumeLayout(false);
            this.CheckDelete_2.ResumeLayout(false);
            this.LabelPath_2.ResumeLayout(false);
            this.FrameSection_2.ResumeLayout(false);
            this.CheckSave_1.ResumeLayout(false);
            this.TextPath_1.ResumeLayout(false);
            this.CmdBrowse_1.ResumeLayout(false);
            this.CheckDelete_1.ResumeLayout(false);
            this.LabelPath_1.ResumeLayout(false);
            this.FrameSection_1.ResumeLayout(false);
            this.CheckDelete_0.ResumeLayout(false);
            this.CmdBrowse_0.ResumeLayout(false);
            this.TextPath_0.ResumeLayout(false);
            this.CheckSave_0.ResumeLayout(false);
            this.LabelPath_0.ResumeLayout(false);
            this.FrameSection_0.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

		void AfterConstructed()
		{
            LocalizeGen.LocalizeForm(this);

            m_rgFrameSection = new System.Windows.Forms.GroupBox[]
            {
                FrameSection_0,
                FrameSection_1,
                FrameSection_2
            };

            m_rgTextPath = new System.Windows.Forms.TextBox[]
            {
                TextPath_0,
                TextPath_1,
                TextPath_2
            };

            m_rgCmdBrowse = new System.Windows.Forms.Button[]
            {
                CmdBrowse_0,
                CmdBrowse_1,
                CmdBrowse_2
            };

            m_rgCheckDelete = new System.Windows.Forms.CheckBox[]
            {
                CheckDelete_0,
                CheckDelete_1,
                CheckDelete_2,
            };

            m_rgCheckSave = new System.Windows.Forms.CheckBox[]
            {
                CheckSave_0,
                CheckSave_1,
                CheckSave_2
            };

            m_rgLabelPath = new System.Windows.Forms.Label[]
            {
                LabelPath_0,
                LabelPath_1,
                LabelPath_2
            };
        }

		/// <summary>
		/// Example: start 100, end 100, 1000 samples. There is no selection, so the captions say
		/// "cursor". The left part exists because 100 &gt; 0 and takes box 0, and the right part
		/// exists because 100 &lt; 1000 and takes box 1.
		/// </summary>
		public bool ShowDlg(int lSampleSelStart, int lSampleSelEnd, int cSamplesInWave, ref string[] rgStrPath, ref int maskDelete)
		{

			m_fLeft = false;
			m_fSelection = false;
			m_fRight = false;

			int iSection = 0;
			string s1 = "cursor";

			if( lSampleSelEnd > lSampleSelStart ) {
				m_fSelection = true;
				s1 = "selection";
				}

			if( lSampleSelStart > 0 ) {
				m_fLeft = true;
                UiCtrl.SetCtrlCaption(m_rgFrameSection[0], "Audio to the left of the " + s1);
				m_rgFrameSection[0].Visible = true;
				iSection = 1;
				}

			if( m_fSelection ) {
                UiCtrl.SetCtrlCaption(m_rgFrameSection[iSection], "Audio selected");
				m_rgFrameSection[iSection].Visible = true;
				iSection++;
				}

			if( lSampleSelEnd < cSamplesInWave ) {
				m_fRight = true;
                UiCtrl.SetCtrlCaption(m_rgFrameSection[iSection], "Audio to the right of the " + s1);
				m_rgFrameSection[iSection].Visible = true;
				iSection++;
				}

			// No part exists, for example start 0, end 0 and an empty wave. Then false is returned
			// without showing the dialog, and the ref arguments are left untouched.
			if( iSection < 1 )
				return false;

			// Setup the OK and Cancel buttons so they look good
			// based on the number of audio sections to be displayed
			int left = m_rgFrameSection[iSection-1].Left;
			// Buttons line up under the last visible box. In the two-box example, box 1 has Left
			// 227, so OK goes to 283, Cancel to 371, and the width becomes 464.
			CmdOK.Left = left + 56;
			CmdCancel.Left = CmdOK.Left + 88;
			Width = CmdCancel.Left + 93;

			m_fCancel = false;
			ShowDialog();

			// After ShowDialog()
			rgStrPath = m_rgStrPath;
			maskDelete = m_maskDelete;
			
			// The dialog closes only through Cancel, or through OK with every checked Save given a
			// path, so true means OK was accepted.
			return !m_fCancel;
		}

		private void CheckSave_Click(object sender, System.EventArgs e)
		{

			var	control = (System.Windows.Forms.CheckBox) sender;
            // Tag holds the box position, not the part. Only the Save checkboxes and Browse
            // buttons have a Tag set.
            int iSection = (int)control.Tag;

            bool fCheck = UiCtrl.TestCheckBox(control);

            m_rgLabelPath[iSection].Visible = fCheck;
            m_rgTextPath[iSection].Visible = fCheck;
            m_rgCmdBrowse[iSection].Visible = fCheck;
		}

		private void CmdBrowse_Click(object sender, System.EventArgs e)
		{
			var	control = (System.Windows.Forms.Button) sender;
			int iSection = (int) control.Tag;

			string strPath = m_rgTextPath[iSection].Text;

            int maskType = BaseFileUtil.NoDereferenceLinks | BaseFileUtil.OverwritePrompt;
			if( PageMgr.FileOpen1(true, ref strPath, PageMgr.SZ_wav, "Audio WAV|*.wav|All files|*.*",
								  "Give a name to the file where the audio data is to be saved", (BaseFileUtil.HideReadOnly | maskType))
                != DialogResult.Cancel)
            {
                m_rgTextPath[iSection].Text = strPath;
                // Puts the caret at the end so the read-only, right-aligned box shows the
                // file-name end of a long path.
                m_rgTextPath[iSection].SelectionStart = strPath.Length;
            }
		}

		private void CmdCancel_Click(object sender, System.EventArgs e)
		{
			m_fCancel = true;
			Close();
		}

		private void CmdOK_Click(object sender, System.EventArgs e)
		{	
			int	iSection = 0;
            bool fElementsEmpty = false;

            // Reset on each OK press, so values from an earlier press that was rejected with a
            // warning do not carry over.
            m_rgStrPath = new string[] { "", "", "" };

			m_maskDelete = 0;

			// For all sections
			// if Save is checked, copy the relevant name to the returned array
			// if Delete is checked, set the bit in the mask

            if (m_fLeft)
            {
                // When the left part exists it is always in box 0.
                if (UiCtrl.TestCheckBox(m_rgCheckSave[0]))
                {
                    m_rgStrPath[0] = m_rgTextPath[0].Text;
                    if( string.IsNullOrEmpty(m_rgStrPath[0]) )
                        fElementsEmpty = true;
                }

                if(UiCtrl.TestCheckBox(m_rgCheckDelete[0]))
                    m_maskDelete |= 1;

				iSection = 1;
				}

			if( m_fSelection ) {

                if (UiCtrl.TestCheckBox(m_rgCheckSave[iSection]))
                {
                    // The path goes to slot 1 whatever the box position is, which is 0 or 1
                    // depending on whether a left box comes first.
                    m_rgStrPath[1] = m_rgTextPath[iSection].Text;
                    if (string.IsNullOrEmpty(m_rgStrPath[1]))
                        fElementsEmpty = true;
                }

                if(UiCtrl.TestCheckBox(m_rgCheckDelete[iSection]))
                    m_maskDelete |= 2;

				iSection++;
				}

			if( m_fRight ) {
                if (UiCtrl.TestCheckBox(m_rgCheckSave[iSection]))
                {
                    m_rgStrPath[2] = m_rgTextPath[iSection].Text;
                    if (string.IsNullOrEmpty(m_rgStrPath[2]))
                        fElementsEmpty = true;
                }

                if(UiCtrl.TestCheckBox(m_rgCheckDelete[iSection]))
                    m_maskDelete |= 4;
				}
			
            // The dialog stays open so the user can browse for the missing path. m_fCancel stays
            // false.
            if (fElementsEmpty)
            {
                ErrMgr.MsgWarning0("If Save is checked, you must click Browse to indicate where the file is to be saved.");
            }
            else
            {
			    Close();
            }
		}

		/// <summary>
		/// Releases the designer components when disposing explicitly, and always calls the base
		/// Dispose, even if that release throws.
		/// </summary>
		protected override void Dispose( bool b )
		{
			try{
				if( b ){
					DisposeComponents();
				}
			}
			finally{
				base.Dispose( b );
			}
		}

	} // class DlgSplitAudio
} // namespace astudio
