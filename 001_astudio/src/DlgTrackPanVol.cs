/*
 * Dialog that sets or scales the volume, or sets the left/right balance, of the tracks checked in
 * a list, and records all the changes as one multitrack undo step. ShowDlg fills the list with
 * track names keyed by track number. It then restores the checks from a static bit mask, which
 * NewSong resets to all bits set, and picks percent or constant mode from a stored registry bit.
 * The radio and slider handlers only refresh the caption through UpdateSliderLabel. CmdOK_Click
 * turns the slider value into either a gain multiplier or a 0 to 127 level, applies it to each
 * checked track, and saves the checks back into the mask for the next showing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AsBase;
using AsNative;

namespace astudio
{
    public class DlgTrackPanVol : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button CmdOK;
        private System.Windows.Forms.Button CmdCancel;
        private System.Windows.Forms.RadioButton radioVol;
        private System.Windows.Forms.RadioButton radioPan;
        private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button CmdSelAll;
		private System.Windows.Forms.CheckedListBox ClbTracks;
		private System.Windows.Forms.Button CmdClearAll;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton radioConstant;
        private System.Windows.Forms.RadioButton radioPercent;
        private System.Windows.Forms.Label LabelPercent;
        private System.Windows.Forms.TrackBar trackPercent;
		private System.ComponentModel.Container components = null;

        private Rectangle   m_rcBeat;
		private int			m_nlenTempoBeat;
        /// <summary>
        /// Static, so the checked tracks persist across dialog instances until NewSong runs; bit ii
        /// stands for list position ii, not for a track number.
        /// </summary>
        private static int  m_maskSelectedTracks;
		private bool		m_fIgnoreEvents;
		private bool		m_fCancel;

		public DlgTrackPanVol()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Stops focus moving onto the slider from raising validation on the control being
			// left.
			trackPercent.CausesValidation = false;
		}

        #region Dispose

		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion		// Dispose

		#region Component_Designer_generated_code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.radioVol = new System.Windows.Forms.RadioButton();
            this.CmdOK = new System.Windows.Forms.Button();
            this.CmdCancel = new System.Windows.Forms.Button();
            this.radioPan = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.CmdClearAll = new System.Windows.Forms.Button();
            this.CmdSelAll = new System.Windows.Forms.Button();
            this.ClbTracks = new System.Windows.Forms.CheckedListBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.LabelPercent = new System.Windows.Forms.Label();
            this.trackPercent = new System.Windows.Forms.TrackBar();
            this.radioConstant = new System.Windows.Forms.RadioButton();
            this.radioPercent = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackPercent)).BeginInit();
            this.SuspendLayout();
            // 
            // radioVol
            // 
            this.radioVol.AutoSize = true;
            this.radioVol.Location = new System.Drawing.Point(12, 12);
            this.radioVol.Name = "radioVol";
            this.radioVol.Size = new System.Drawing.Size(131, 17);
            this.radioVol.TabIndex = 0;
            this.radioVol.Text = "Change Track Volume";
            this.radioVol.UseVisualStyleBackColor = true;
            this.radioVol.Click += new System.EventHandler(this.PanVol_Click);
            // 
            // CmdOK
            // 
            this.CmdOK.Location = new System.Drawing.Point(246, 462);
            this.CmdOK.Name = "CmdOK";
            this.CmdOK.Size = new System.Drawing.Size(86, 27);
            this.CmdOK.TabIndex = 6;
            this.CmdOK.Text = "OK";
            this.CmdOK.UseVisualStyleBackColor = true;
            this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
            // 
            // CmdCancel
            // 
            this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CmdCancel.Location = new System.Drawing.Point(338, 462);
            this.CmdCancel.Name = "CmdCancel";
            this.CmdCancel.Size = new System.Drawing.Size(85, 27);
            this.CmdCancel.TabIndex = 7;
            this.CmdCancel.Text = "Cancel";
            this.CmdCancel.UseVisualStyleBackColor = true;
            this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
            // 
            // radioPan
            // 
            this.radioPan.AutoSize = true;
            this.radioPan.Location = new System.Drawing.Point(177, 12);
            this.radioPan.Name = "radioPan";
            this.radioPan.Size = new System.Drawing.Size(160, 17);
            this.radioPan.TabIndex = 11;
            this.radioPan.TabStop = true;
            this.radioPan.Text = "Change Track  L/R Balance";
            this.radioPan.UseVisualStyleBackColor = true;
            this.radioPan.Click += new System.EventHandler(this.PanVol_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.CmdClearAll);
            this.groupBox1.Controls.Add(this.CmdSelAll);
            this.groupBox1.Controls.Add(this.ClbTracks);
            this.groupBox1.Location = new System.Drawing.Point(12, 41);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(411, 303);
            this.groupBox1.TabIndex = 13;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select the tracks that are to be changed:";
            // 
            // CmdClearAll
            // 
            this.CmdClearAll.Location = new System.Drawing.Point(88, 271);
            this.CmdClearAll.Name = "CmdClearAll";
            this.CmdClearAll.Size = new System.Drawing.Size(76, 26);
            this.CmdClearAll.TabIndex = 13;
            this.CmdClearAll.Text = "Clear all";
            this.CmdClearAll.UseVisualStyleBackColor = true;
            this.CmdClearAll.Click += new System.EventHandler(this.CmdSelClearAll_Click);
            // 
            // CmdSelAll
            // 
            this.CmdSelAll.Location = new System.Drawing.Point(6, 271);
            this.CmdSelAll.Name = "CmdSelAll";
            this.CmdSelAll.Size = new System.Drawing.Size(76, 26);
            this.CmdSelAll.TabIndex = 12;
            this.CmdSelAll.Text = "Select all";
            this.CmdSelAll.UseVisualStyleBackColor = true;
            this.CmdSelAll.Click += new System.EventHandler(this.CmdSelClearAll_Click);
            // 
            // ClbTracks
            // 
            this.ClbTracks.CheckOnClick = true;
            this.ClbTracks.FormattingEnabled = true;
            this.ClbTracks.Location = new System.Drawing.Point(6, 19);
            this.ClbTracks.Name = "ClbTracks";
            this.ClbTracks.Size = new System.Drawing.Size(399, 244);
            this.ClbTracks.TabIndex = 11;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.LabelPercent);
            this.groupBox2.Controls.Add(this.trackPercent);
            this.groupBox2.Controls.Add(this.radioConstant);
            this.groupBox2.Controls.Add(this.radioPercent);
            this.groupBox2.Location = new System.Drawing.Point(12, 350);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(411, 106);
            this.groupBox2.TabIndex = 15;
            this.groupBox2.TabStop = false;
            // 
            // LabelPercent
            // 
            this.LabelPercent.Location = new System.Drawing.Point(220, 51);
            this.LabelPercent.Name = "LabelPercent";
            this.LabelPercent.Size = new System.Drawing.Size(120, 20);
            this.LabelPercent.TabIndex = 15;
            // 
            // trackPercent
            // 
            this.trackPercent.LargeChange = 10;
            this.trackPercent.Location = new System.Drawing.Point(7, 42);
            this.trackPercent.Maximum = 120;
            this.trackPercent.Name = "trackPercent";
            this.trackPercent.Size = new System.Drawing.Size(207, 45);
            this.trackPercent.SmallChange = 5;
            this.trackPercent.TabIndex = 14;
            this.trackPercent.TickFrequency = 10;
            this.trackPercent.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.trackPercent.Value = 100;
            this.trackPercent.Scroll += new System.EventHandler(this.trackPercent_Scroll);
            // 
            // radioConstant
            // 
            this.radioConstant.AutoSize = true;
            this.radioConstant.Location = new System.Drawing.Point(6, 19);
            this.radioConstant.Name = "radioConstant";
            this.radioConstant.Size = new System.Drawing.Size(126, 17);
            this.radioConstant.TabIndex = 13;
            this.radioConstant.TabStop = true;
            this.radioConstant.Text = "Set to constant value";
            this.radioConstant.UseVisualStyleBackColor = true;
            this.radioConstant.Click += new System.EventHandler(this.PercentConstant_Click);
            // 
            // radioPercent
            // 
            this.radioPercent.AutoSize = true;
            this.radioPercent.Location = new System.Drawing.Point(171, 19);
            this.radioPercent.Name = "radioPercent";
            this.radioPercent.Size = new System.Drawing.Size(142, 17);
            this.radioPercent.TabIndex = 12;
            this.radioPercent.Text = "Change by a percentage";
            this.radioPercent.UseVisualStyleBackColor = true;
            this.radioPercent.Click += new System.EventHandler(this.PercentConstant_Click);
            // 
            // DlgTrackPanVol
            // 
            this.AcceptButton = this.CmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CmdCancel;
            this.ClientSize = new System.Drawing.Size(430, 496);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.radioPan);
            this.Controls.Add(this.CmdCancel);
            this.Controls.Add(this.CmdOK);
            this.Controls.Add(this.radioVol);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgTrackPanVol";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Change Volume or L/R Balance for one or more tracks";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackPercent)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion		// Component_Designer_generated_code

        #region Handlers

        private void CmdOK_Click(object sender, EventArgs e) 
        {
            bool fVolume = this.radioVol.Checked;
			bool fPercent = this.radioPercent.Checked;
            // The percent/constant choice is saved before it is cleared for balance, so the next
            // showing restores what the user picked.
            RegUtilAs.SetRegBitTo(224, fPercent);
			if (!fVolume)
				fPercent = false;	// percentage only applies to volume

            int mskmidiEvent = (fVolume) 
                ? (int)midiEventKind.mcTrackVol
                : (int)midiEventKind.mcTrackPan;

            int nPercent = this.trackPercent.Value;
			float multiPercent = 0;
			// Slider value 60 is neutral and gives a multiplier of 1. Above 60 the gain rises
			// linearly to 4 at 120; for example, 72 gives 32*3/60 = 1.6. Below 60 the gain is
			// 60/((80-n)*3), so 48 gives 0.625 and 0 gives 0.25.
			if( fPercent )
			{
				if( nPercent > 60 )
					multiPercent = (float)(nPercent-40) * 3 * (1/60f);
				else
					multiPercent = 60f / ((80-nPercent) * 3);
			}
			else
			{ // - need the value in the range of 0 to 127 here
				// Maps the slider range 0 to 120 onto 0 to 127: 120 gives 127 and 60 gives 63.
				nPercent = nPercent * 127 / 120;
            }

            PageMgr.HourGlass(true);
			Undo.BeginMultitrackUndoRecord();
			// apply the change to the selected tracks
			m_maskSelectedTracks = 0;
			for (int ii = 0; ii < this.ClbTracks.Items.Count; ii++) 
            {
				if (UiCtrl.IsItemSelected(ClbTracks, ii)) 
                {
					m_maskSelectedTracks |= (1 << ii);
					// The list index is not the track number; the number is stored as item data.
					int nTrkNum = UiCtrl.ItemDataOfIndex(ClbTracks, ii);

                    string strMsg = (fVolume) ? "Vol" : "Balance";
					// Each track's state is captured before it is changed, so that one undo
					// restores all the tracks together.
					Undo.CaptureUndoTrack(nTrkNum, "Change track " + strMsg);
					if (fPercent) 
                    {
						TrkUtil.ChangeTrackVolByPercent(nTrkNum,multiPercent);
					}
					else 
                    {
						TrkUtil.SetTrackVolOrPan(nTrkNum, mskmidiEvent, nPercent, false);
					}
				}
			}
			Undo.EndMultitrackUndoRecord();
			PageMgr.HourGlass(false);
			// The mixer display is invalidated so it redraws with the new levels.
			Core.InvalidateMixrPict();
            this.Close();
        }

		private void CmdCancel_Click(object sender, EventArgs e) 
        {
            m_fCancel = true;
            this.Close();
        }

		private void trackPercent_Scroll(object sender, EventArgs e) 
        {
            UpdateSliderLabel();
        }

		private void CmdSelClearAll_Click(object sender, EventArgs e) 
        {
			// Select all checks every item and Clear all unchecks every item.
			bool fCheck = (sender == this.CmdSelAll);
			for (int ii = 0; ii < this.ClbTracks.Items.Count; ii++) 
            {
                // When ShowDlg calls this with a null sender, each check is taken from the saved
                // mask; list positions past 31 have no bit of their own and are always checked.
                if (sender == null)    // Showdlg() init case
                {
                    if (ii > 31)
                        fCheck = true;
					else
						fCheck = ((m_maskSelectedTracks & (1 << ii)) != 0);
                }
				this.ClbTracks.SetItemChecked(ii, fCheck);
			}
        }

		private void PercentConstant_Click(object sender, System.EventArgs e) {
			UpdateSliderLabel();
		}

		private void PanVol_Click(object sender, System.EventArgs e) {
			UpdateSliderLabel();
		}
        #endregion

        private void UpdateSliderLabel()
        {
            int nPercent = this.trackPercent.Value;
            string strCaption = "";

            bool fShown = false; // to hide other controls
            if (this.radioVol.Checked)
            {
                fShown = true;
                if (this.radioConstant.Checked)
                {
                    // Constant mode shows the level in user volume units, using the same 0 to 127
                    // scaling as CmdOK_Click.
                    nPercent = PageMgr.VolUserOfVol127((int)(nPercent * 127 / 120d));
                    strCaption = Convert.ToString(nPercent);
                }
                else
                {
                    // 60 is the neutral point. Above it each slider step shows 5%, so 72 reads "60%
                    // lounder". Below it the caption shows the reduction of the applied gain, so 48
                    // reads "37% quieter".
                    nPercent -= 60;
                    if (nPercent == 0)
                        strCaption = "no change";
                    else
                    {
                        strCaption = "lounder";
                        int nShown = nPercent * 5;
                        if (nPercent < 0)
                        {
                            strCaption = "quieter";
                            nShown = -nPercent * 100 / (20 - nPercent);
                        }
                        strCaption = Convert.ToString(nShown) + "% " + strCaption;
                    }
                }
            }
            // The percent and constant options apply only to volume, so for balance they are
            // hidden and the caption is left empty.
            this.radioConstant.Visible = fShown;
            this.radioPercent.Visible = fShown;
            UiCtrl.SetCtrlCaption(this.LabelPercent, strCaption);
        }
		#region Dlg_public_methods

		public static void NewSong() 
        {
			// Initialize module data for new song.
			m_maskSelectedTracks = -1;			// Select all tracks when dialog box is first shown.
		}

        // Returns FALSE if Song/Cancel pressed
		public bool ShowDlg(bool fDefaultToVol) 
        {
			m_fIgnoreEvents = true;
			MDI.CenterWindowInMDI(this);
			if (fDefaultToVol)
				this.radioVol.Checked = true;
			else
				this.radioPan.Checked = true;

			if (RegUtilAs.TestRegBit(224))
				this.radioPercent.Checked = true;
			else
				this.radioConstant.Checked = true;
			// Fill the track names into the list.
			this.ClbTracks.Items.Clear();
			// Track numbers run from g_fHideTrack1 + 1 to the track count, and each is added with
			// its number as item data.
			for (int ii = SeqMgr.g_fHideTrack1 + 1; ii <= g.Tracks.Count(); ii++) 
            {
				UiCtrl.CtrlAddItem(ClbTracks, TrkUtil.TrackName(ii), ii);
			}
            CmdSelClearAll_Click(null,null);
			// The slider starts at 60, the neutral point in percent mode. The caption is refreshed
			// here because setting Checked in code does not raise the Click handlers.
			this.trackPercent.Value = 60;
			UpdateSliderLabel();
            m_fIgnoreEvents = false;
			m_fCancel = false;
			// Show opens the dialog without waiting for it to close.
			this.Show();
			return (!m_fCancel);
		}

		#endregion		// Dlg_public_methods
	} // end class DlgTrackPanVol
} // end namespace
