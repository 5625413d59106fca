/*
 * Modal track-properties dialog that edits a track's swing setting and whether triplet, quintuplet
 * and septuplet notes are enabled, optionally for a whole range of tracks. ShowDlg loads the check
 * boxes from the given track and shows the form. After OK it writes the settings back through
 * TrkUtil, records the three tuplet choices through RegUtilAs, and refreshes the TrkCompose and
 * TrkStaff forms if they are visible. CmdOK_Click refuses tuplet kinds that the current
 * ticks-per-quarter-note value cannot divide evenly before it lets the form close.
 */
using AsBase;
using AsNative;
using Microsoft.VisualC;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace astudio
{
    public class DlgTrkProp : Form
    {
        private CheckBox checkAllTracks;
        private CheckBox checkEnableQuintuplets;
        private CheckBox checkEnableSeptuplets;
        private CheckBox checkEnableTriplets;
        private CheckBox checkSwing;
        private Button CmdCancel;
        private Button CmdOK;
        private Container components = null;
        private bool m_fCancel;

        public DlgTrkProp()
        {
            bool fInitDone = false;
            try
            {
                this.InitializeComponent();
                fInitDone = true;
            }
            finally
            {
                if (!fInitDone)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            Container components = this.components;
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void CmdCancel_Click(object sender, EventArgs e)
        {
            this.m_fCancel = true;
            base.Close();
        }

        private void CmdOK_Click(object sender, EventArgs e)
        {
            // Set when any tuplet box is unchecked here; the dialog then stays open so the user
            // sees the change and can press OK again.
            bool fBoxCleared = false;
            int ticksPerQNote = SeqMgr.TicksPerQNote();
            // t != (t / 3) * 3 is a divisibility test using integer division. With 480 ticks, 480
            // / 3 * 3 = 480 passes; for septuplets, 480 / 7 * 7 = 476 fails.
            if (UiCtrl.TestCheckBox(this.checkEnableTriplets) && (ticksPerQNote != ((ticksPerQNote / 3) * 3)))
            {
                PageMgr.WarningIfBadTicksPerQNote(14, -1);
                UiCtrl.SetCheckBox(this.checkEnableTriplets, false);
                fBoxCleared = true;
            }
            if (UiCtrl.TestCheckBox(this.checkEnableQuintuplets) && (ticksPerQNote != ((ticksPerQNote / 5) * 5)))
            {
                PageMgr.WarningIfBadTicksPerQNote(20, -1);
                UiCtrl.SetCheckBox(this.checkEnableQuintuplets, false);
                fBoxCleared = true;
            }
            // The else binds to this test, so the form closes only when this test does not clear
            // the septuplet box and no earlier test cleared a box. A second OK press, with the
            // offending boxes now unchecked, passes every test and closes.
            if (UiCtrl.TestCheckBox(this.checkEnableSeptuplets) && (ticksPerQNote != ((ticksPerQNote / 7) * 7)))
            {
                PageMgr.WarningIfBadTicksPerQNote(26, -1);
                UiCtrl.SetCheckBox(this.checkEnableSeptuplets, false);
            }
            else if (!fBoxCleared)
            {
                base.Close();
            }
        }

        protected override void Dispose(bool b)
        {
            if (b)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(b);
            }
        }

        private void InitializeComponent()
        {
            this.checkSwing = new CheckBox();
            this.checkEnableQuintuplets = new CheckBox();
            this.checkEnableTriplets = new CheckBox();
            this.CmdOK = new Button();
            this.CmdCancel = new Button();
            this.checkAllTracks = new CheckBox();
            this.checkEnableSeptuplets = new CheckBox();
            base.SuspendLayout();
            this.checkSwing.AutoSize = true;
            this.checkSwing.Location = new Point(12, 0x51);
            this.checkSwing.Name = "checkSwing";
            this.checkSwing.Size = new Size(0xa8, 0x11);
            this.checkSwing.TabIndex = 0;
            this.checkSwing.Text = "Play track with a swing rhythm";
            this.checkSwing.UseVisualStyleBackColor = true;
            this.checkEnableQuintuplets.AutoSize = true;
            this.checkEnableQuintuplets.Location = new Point(12, 0x23);
            this.checkEnableQuintuplets.Name = "checkEnableQuintuplets";
            this.checkEnableQuintuplets.Size = new Size(200, 0x11);
            this.checkEnableQuintuplets.TabIndex = 1;
            this.checkEnableQuintuplets.Text = "Enable Quintuplet notes on this track";
            this.checkEnableQuintuplets.UseVisualStyleBackColor = true;
            this.checkEnableTriplets.AutoSize = true;
            this.checkEnableTriplets.Location = new Point(12, 12);
            this.checkEnableTriplets.Name = "checkEnableTriplets";
            this.checkEnableTriplets.Size = new Size(0xb5, 0x11);
            this.checkEnableTriplets.TabIndex = 2;
            this.checkEnableTriplets.Text = "Enable Triplet notes on this track";
            this.checkEnableTriplets.UseVisualStyleBackColor = true;
            this.CmdOK.Location = new Point(0x43, 0x8f);
            this.CmdOK.Name = "CmdOK";
            this.CmdOK.Size = new Size(0x56, 0x17);
            this.CmdOK.TabIndex = 3;
            this.CmdOK.Text = "OK";
            this.CmdOK.UseVisualStyleBackColor = true;
            this.CmdOK.Click += new EventHandler(this.CmdOK_Click);
            this.CmdCancel.DialogResult = DialogResult.Cancel;
            this.CmdCancel.Location = new Point(0x9f, 0x8f);
            this.CmdCancel.Name = "CmdCancel";
            this.CmdCancel.Size = new Size(0x56, 0x17);
            this.CmdCancel.TabIndex = 4;
            this.CmdCancel.Text = "Cancel";
            this.CmdCancel.UseVisualStyleBackColor = true;
            this.CmdCancel.Click += new EventHandler(this.CmdCancel_Click);
            this.checkAllTracks.AutoSize = true;
            this.checkAllTracks.Location = new Point(12, 120);
            this.checkAllTracks.Name = "checkAllTracks";
            this.checkAllTracks.Size = new Size(0xee, 0x11);
            this.checkAllTracks.TabIndex = 5;
            this.checkAllTracks.Text = "Apply these changes to all tracks in this song";
            this.checkAllTracks.UseVisualStyleBackColor = true;
            this.checkEnableSeptuplets.AutoSize = true;
            this.checkEnableSeptuplets.Location = new Point(12, 0x3a);
            this.checkEnableSeptuplets.Name = "checkEnableSeptuplets";
            this.checkEnableSeptuplets.Size = new Size(0xc5, 0x11);
            this.checkEnableSeptuplets.TabIndex = 6;
            this.checkEnableSeptuplets.Text = "Enable Septuplet notes on this track";
            this.checkEnableSeptuplets.UseVisualStyleBackColor = true;
            base.AcceptButton = this.CmdOK;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.CmdCancel;
            base.ClientSize = new Size(0x101, 0xb2);
            base.ControlBox = false;
            base.Controls.Add(this.checkEnableSeptuplets);
            base.Controls.Add(this.checkAllTracks);
            base.Controls.Add(this.CmdCancel);
            base.Controls.Add(this.CmdOK);
            base.Controls.Add(this.checkEnableTriplets);
            base.Controls.Add(this.checkEnableQuintuplets);
            base.Controls.Add(this.checkSwing);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "DlgTrkProp";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Track Properties";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Flags 0x200, 0x400 and 0x800 are set when the matching tuplet kind is disabled, so each
        /// box shows the inverse of its flag.
        /// </summary>
        public void ShowDlg(int iTrack)
        {
            // CmdCancel_Click sets this flag; the reset keeps an earlier cancel from carrying over
            // when the dialog is reused.
            this.m_fCancel = false;
            UiCtrl.SetCheckBox(this.checkSwing, TrkUtil.DoesTrackSwing(iTrack));
            UiCtrl.SetCheckBox(this.checkEnableTriplets, !TrkUtil.TrackFlag(iTrack, 0x200));
            UiCtrl.SetCheckBox(this.checkEnableQuintuplets, !TrkUtil.TrackFlag(iTrack, 0x400));
            UiCtrl.SetCheckBox(this.checkEnableSeptuplets, !TrkUtil.TrackFlag(iTrack, 0x800));
            base.ShowDialog();
            if (!this.m_fCancel)
            {
                int iTrackFirst = iTrack;
                int iTrackLast = iTrack;
                // With the all-tracks box checked, the inclusive range runs from
                // SeqMgr.g_fHideTrack1 + 1 to g.Tracks.Count(); for example, values 1 and 8 give
                // tracks 2 through 8.
                if (UiCtrl.TestCheckBox(this.checkAllTracks))
                {
                    iTrackFirst = SeqMgr.g_fHideTrack1 + 1;
                    iTrackLast = g.Tracks.Count();
                }
                bool fNoTriplets = !UiCtrl.TestCheckBox(this.checkEnableTriplets);
                bool fNoQuintuplets = !UiCtrl.TestCheckBox(this.checkEnableQuintuplets);
                bool fNoSeptuplets = !UiCtrl.TestCheckBox(this.checkEnableSeptuplets);
                iTrack = iTrackFirst;
                if (iTrackFirst <= iTrackLast)
                {
                    do
                    {
                        // Only tracks whose kind TrkUtil reports as MIDI are changed; other tracks
                        // in the range are skipped.
                        if (TrkUtil.IsTrkKindMidi(TrkUtil.TrackKind(iTrack)))
                        {
                            // Swing is applied as a toggle on each track whenever the box differs
                            // from that track's current setting.
                            if (UiCtrl.TestCheckBox(this.checkSwing) != TrkUtil.DoesTrackSwing(iTrack))
                            {
                                TrkUtil.ToggleSwingSetting(iTrack);
                            }
                            TrkUtil.SetTrackFlag(iTrack, 0x200, fNoTriplets);
                            TrkUtil.SetTrackFlag(iTrack, 0x400, fNoQuintuplets);
                            TrkUtil.SetTrackFlag(iTrack, 0x800, fNoSeptuplets);
                        }
                        iTrack++;
                    }
                    while (iTrack <= iTrackLast);
                }
                // These three bits are written on every OK, whether or not any track in the range
                // was a MIDI track.
                RegUtilAs.SetRegBitTo(0xb5, fNoTriplets);
                RegUtilAs.SetRegBitTo(0xb6, fNoQuintuplets);
                RegUtilAs.SetRegBitTo(0xd1, fNoSeptuplets);
                // Open views are refreshed so they show the new track settings.
                if (PageMgr.IsFormVisible(10))
                {
                    ((TrkCompose)PageMgr.FormOf(10)).UpdateControls();
                }
                if (PageMgr.IsFormVisible(12))
                {
                    ((TrkStaff)PageMgr.FormOf(12)).UpdateTrackProps();
                }
            }
        }
    }
}
