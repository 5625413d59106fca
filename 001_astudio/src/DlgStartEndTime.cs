/*
 * Modal dialog that edits a record/play range: a start and end time in milliseconds, plus a bit
 * set saying whether that range limits recording, limits playback, or loops. ShowDlg copies the
 * caller's values into fields and fills the controls while the event handlers are muted. It then
 * blocks in ShowDialog; the handlers edit the fields, and only an OK press writes them back
 * through the ref parameters. Text in the start and end boxes is turned into milliseconds by
 * ParseStartEndTimes and back into text by DisplayStartEndTimes, both in the sequencer's current
 * time-unit format, so a unit change must parse first and redisplay after. A start and end of -1
 * mean playing from the current position to the end of the song.
 */
namespace astudio
{
    using AsBase;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class DlgStartEndTime : Form
    {
        /// <summary>
        /// Set while the code itself changes control state, so the click and selection handlers
        /// return without acting. ShowDlg and CheckEndOfSongTrack_Click raise it and lower it
        /// around their own updates.
        /// </summary>
        bool m_fIgnoreEvents;
        /// <summary>
        /// Cleared only by OK. ShowDlg uses it to decide whether to write results back.
        /// </summary>
        bool m_fCmdCancel;
        /// <summary>
        /// Working copy of the range in milliseconds. A value of -1 in both means "from current
        /// position", which is what OK stores when that radio button is chosen.
        /// </summary>
        double m_msecStart;
        double m_msecEnd;
        /// <summary>
        /// Bit 1 limits recording to the range, bit 2 limits playback, and bit 4 loops playback.
        /// CmdOK_Click rebuilds it from the check boxes.
        /// </summary>
        int m_flagsStartEndRecPlayLoop;
        /// <summary>
        /// Lengths used both to resolve the "&lt;end of track&gt;" and "&lt;end of song&gt;"
        /// placeholders in the end box and to decide which placeholder to show. They are captured
        /// once in ShowDlg.
        /// </summary>
        int m_msecDurActiveTrack;
        int m_msecDurSong;

        /// <summary>
        /// Runs layout and localization. If either throws, the finally block disposes the base form
        /// before the exception leaves the constructor, so a half-built form's resources are
        /// released.
        /// </summary>
        public DlgStartEndTime ()
        {
            bool fConstructed;

            fConstructed = false;

            try
            {
                InitializeComponent ();
                AfterConstructed ();
                fConstructed = true;
            }

            finally
            {
                if (!fConstructed)
                {
                    base.Dispose (true);
                }
            }
        }

        /// <summary>
        /// Releases the container that owns the tooltip. Dispose calls it only when disposing
        /// managed resources.
        /// </summary>
        void acre ()
        {
            components ?.Dispose ();
        }

        private UiFrame1 Frame1;
        private CheckBox CheckEndOfSongTrack_1;
        private CheckBox CheckEndOfSongTrack_0;
        private CheckBox CheckLoopTillStop;
        private ComboBox ListUnits;
        private TextBox StartText;
        private TextBox EndText;
        private CheckBox CheckLimitsRecord;
        private CheckBox CheckLimitsPlayback;
        private Label ListUnitsLabel;
        private Label StartLabel;
        private Label EndLabel;
        private Button CmdCancel;
        private RadioButton Option_PlayFromCurPos;
        private RadioButton Option_PlaySel;
        private Button CmdOK;
        private ToolTip ToolTip1;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Builds and places every control. The range fields sit inside Frame1 so
        /// EnableStartEndFields can hide them together. Three pairs share a click handler: the two
        /// end-placeholder boxes, the two limit boxes, and the two radio buttons.
        /// </summary>
        private void InitializeComponent ()
        {
            this.components = new System.ComponentModel.Container ();
            this.Frame1 = new astudio.UiFrame1 ();
            this.CheckEndOfSongTrack_1 = new System.Windows.Forms.CheckBox ();
            this.CheckEndOfSongTrack_0 = new System.Windows.Forms.CheckBox ();
            this.CheckLoopTillStop = new System.Windows.Forms.CheckBox ();
            this.ListUnits = new System.Windows.Forms.ComboBox ();
            this.StartText = new System.Windows.Forms.TextBox ();
            this.EndText = new System.Windows.Forms.TextBox ();
            this.CheckLimitsRecord = new System.Windows.Forms.CheckBox ();
            this.CheckLimitsPlayback = new System.Windows.Forms.CheckBox ();
            this.ListUnitsLabel = new System.Windows.Forms.Label ();
            this.StartLabel = new System.Windows.Forms.Label ();
            this.EndLabel = new System.Windows.Forms.Label ();
            this.CmdCancel = new System.Windows.Forms.Button ();
            this.Option_PlayFromCurPos = new System.Windows.Forms.RadioButton ();
            this.Option_PlaySel = new System.Windows.Forms.RadioButton ();
            this.CmdOK = new System.Windows.Forms.Button ();
            this.ToolTip1 = new System.Windows.Forms.ToolTip (this.components);
            this.SuspendLayout ();
            // 
            // Frame1
            // 
            this.Frame1.Controls.Add (this.CheckEndOfSongTrack_1);
            this.Frame1.Controls.Add (this.CheckEndOfSongTrack_0);
            this.Frame1.Controls.Add (this.CheckLoopTillStop);
            this.Frame1.Controls.Add (this.ListUnits);
            this.Frame1.Controls.Add (this.StartText);
            this.Frame1.Controls.Add (this.EndText);
            this.Frame1.Controls.Add (this.CheckLimitsRecord);
            this.Frame1.Controls.Add (this.CheckLimitsPlayback);
            this.Frame1.Controls.Add (this.ListUnitsLabel);
            this.Frame1.Controls.Add (this.StartLabel);
            this.Frame1.Controls.Add (this.EndLabel);
            this.Frame1.Location = new System.Drawing.Point (24, 65);
            this.Frame1.Name = "Frame1";
            this.Frame1.Size = new System.Drawing.Size (397, 179);
            this.Frame1.TabIndex = 13;
            this.Frame1.Text = "";
            // 
            // CheckEndOfSongTrack_1
            // 
            this.CheckEndOfSongTrack_1.Location = new System.Drawing.Point (337, 44);
            this.CheckEndOfSongTrack_1.Name = "CheckEndOfSongTrack_1";
            this.CheckEndOfSongTrack_1.Size = new System.Drawing.Size (55, 17);
            this.CheckEndOfSongTrack_1.TabIndex = 15;
            this.CheckEndOfSongTrack_1.Text = "Track";
            this.ToolTip1.SetToolTip (this.CheckEndOfSongTrack_1, "Set end position to duration of active track");
            this.CheckEndOfSongTrack_1.Click += new System.EventHandler (this.CheckEndOfSongTrack_Click);
            // 
            // CheckEndOfSongTrack_0
            // 
            this.CheckEndOfSongTrack_0.Location = new System.Drawing.Point (282, 44);
            this.CheckEndOfSongTrack_0.Name = "CheckEndOfSongTrack_0";
            this.CheckEndOfSongTrack_0.Size = new System.Drawing.Size (55, 17);
            this.CheckEndOfSongTrack_0.TabIndex = 14;
            this.CheckEndOfSongTrack_0.Text = "Song";
            this.ToolTip1.SetToolTip (this.CheckEndOfSongTrack_0, "Set end position to duration of song");
            this.CheckEndOfSongTrack_0.Click += new System.EventHandler (this.CheckEndOfSongTrack_Click);
            // 
            // CheckLoopTillStop
            // 
            this.CheckLoopTillStop.Location = new System.Drawing.Point (27, 121);
            this.CheckLoopTillStop.Name = "CheckLoopTillStop";
            this.CheckLoopTillStop.Size = new System.Drawing.Size (337, 17);
            this.CheckLoopTillStop.TabIndex = 8;
            this.CheckLoopTillStop.Text = "When playing, &Loop this selection until the Stop button is pressed";
            // 
            // ListUnits
            // 
            this.ListUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ListUnits.Location = new System.Drawing.Point (210, 148);
            this.ListUnits.Name = "ListUnits";
            this.ListUnits.Size = new System.Drawing.Size (175, 21);
            this.ListUnits.TabIndex = 10;
            this.ListUnits.Text = "";
            this.ToolTip1.SetToolTip (this.ListUnits, "Select Audio Samples for the most precise control over audio selections");
            this.ListUnits.SelectedIndexChanged += new System.EventHandler (this.ListUnits_SelectedIndexChanged);
            // 
            // StartText
            // 
            this.StartText.Location = new System.Drawing.Point (81, 24);
            this.StartText.Name = "StartText";
            this.StartText.Size = new System.Drawing.Size (101, 19);
            this.StartText.TabIndex = 3;
            this.StartText.Text = "";
            this.ToolTip1.SetToolTip (this.StartText, "Position in song where Record/Play is to start");
            // 
            // EndText
            // 
            this.EndText.Location = new System.Drawing.Point (283, 24);
            this.EndText.Name = "EndText";
            this.EndText.Size = new System.Drawing.Size (101, 19);
            this.EndText.TabIndex = 5;
            this.EndText.Text = "";
            this.ToolTip1.SetToolTip (this.EndText, "Position in song where Record/Play is to end");
            // 
            // CheckLimitsRecord
            // 
            this.CheckLimitsRecord.Location = new System.Drawing.Point (8, 73);
            this.CheckLimitsRecord.Name = "CheckLimitsRecord";
            this.CheckLimitsRecord.Size = new System.Drawing.Size (373, 17);
            this.CheckLimitsRecord.TabIndex = 6;
            this.CheckLimitsRecord.Text = "Affects which part of the song gets &Recorded";
            this.ToolTip1.SetToolTip (this.CheckLimitsRecord, "Use this for recording \"punch ins\".  Controls the selection that will get record" +
            "ed over during Record.  Has no effect on Playback.");
            this.CheckLimitsRecord.Click += new System.EventHandler (this.CheckLimit_Click);
            // 
            // CheckLimitsPlayback
            // 
            this.CheckLimitsPlayback.Location = new System.Drawing.Point (8, 97);
            this.CheckLimitsPlayback.Name = "CheckLimitsPlayback";
            this.CheckLimitsPlayback.Size = new System.Drawing.Size (357, 17);
            this.CheckLimitsPlayback.TabIndex = 7;
            this.CheckLimitsPlayback.Text = "Affects which part of the song gets &Played back";
            this.ToolTip1.SetToolTip (this.CheckLimitsPlayback, "When this is selected, Record and Play will start and end at these times");
            this.CheckLimitsPlayback.Click += new System.EventHandler (this.CheckLimit_Click);
            // 
            // ListUnitsLabel
            // 
            this.ListUnitsLabel.Location = new System.Drawing.Point (95, 150);
            this.ListUnitsLabel.Name = "ListUnitsLabel";
            this.ListUnitsLabel.Size = new System.Drawing.Size (110, 17);
            this.ListUnitsLabel.TabIndex = 9;
            this.ListUnitsLabel.Text = "&Time Units format:";
            // 
            // StartLabel
            // 
            this.StartLabel.Location = new System.Drawing.Point (8, 24);
            this.StartLabel.Name = "StartLabel";
            this.StartLabel.Size = new System.Drawing.Size (82, 25);
            this.StartLabel.TabIndex = 2;
            this.StartLabel.Text = "&Start position:  ";
            // 
            // EndLabel
            // 
            this.EndLabel.Location = new System.Drawing.Point (210, 24);
            this.EndLabel.Name = "EndLabel";
            this.EndLabel.Size = new System.Drawing.Size (82, 25);
            this.EndLabel.TabIndex = 4;
            this.EndLabel.Text = "&End position:  ";
            // 
            // CmdOK
            // 
            this.CmdOK.Location = new System.Drawing.Point (218, 251);
            this.CmdOK.Name = "CmdOK";
            this.CmdOK.Size = new System.Drawing.Size (98, 25);
            this.CmdOK.TabIndex = 11;
            this.CmdOK.Text = "OK";
            this.CmdOK.Click += new System.EventHandler (this.CmdOK_Click);
            // 
            // CmdCancel
            // 
            this.CmdCancel.Location = new System.Drawing.Point (324, 251);
            this.CmdCancel.Name = "CmdCancel";
            this.CmdCancel.Size = new System.Drawing.Size (98, 25);
            this.CmdCancel.TabIndex = 12;
            this.CmdCancel.Text = "Cancel";
            this.CmdCancel.Click += new System.EventHandler (this.CmdCancel_Click);
            // 
            // Option_PlayFromCurPos
            // 
            this.Option_PlayFromCurPos.Location = new System.Drawing.Point (8, 8);
            this.Option_PlayFromCurPos.Name = "Option_PlayFromCurPos";
            this.Option_PlayFromCurPos.Size = new System.Drawing.Size (430, 33);
            this.Option_PlayFromCurPos.TabIndex = 0;
            this.Option_PlayFromCurPos.Text = "Play + Record from the &current position, and go until the end of the song";
            this.ToolTip1.SetToolTip (this.Option_PlayFromCurPos, "Most common setting");
            this.Option_PlayFromCurPos.Click += new System.EventHandler (this.Option1_Click);
            // 
            // Option_PlaySel
            // 
            this.Option_PlaySel.Location = new System.Drawing.Point (8, 40);
            this.Option_PlaySel.Name = "Option_PlaySel";
            this.Option_PlaySel.Size = new System.Drawing.Size (122, 25);
            this.Option_PlaySel.TabIndex = 1;
            this.Option_PlaySel.Text = "Record / Play &from:";
            this.ToolTip1.SetToolTip (this.Option_PlaySel, "Use this to record \"punch-ins\" or to always play a particular section of the song" +
            "");
            this.Option_PlaySel.Click += new System.EventHandler (this.Option1_Click);
            // 
            // DlgStartEndTime
            // 
            this.AcceptButton = this.CmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CmdCancel;
            this.ClientSize = new System.Drawing.Size (428, 280);
            this.Controls.Add (this.Frame1);
            this.Controls.Add (this.CmdCancel);
            this.Controls.Add (this.Option_PlayFromCurPos);
            this.Controls.Add (this.Option_PlaySel);
            this.Controls.Add (this.CmdOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgStartEndTime";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Set Start & End song position for Record and/or Play";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Frame1.ResumeLayout (false);
            this.ResumeLayout (false);
            this.PerformLayout ();

        }

        /// <summary>
        /// Returns true only when OK closed the dialog; after Cancel or any other close, the ref
        /// arguments keep their original values. Range mode is chosen only when both times are
        /// non-negative, so passing -1 for either opens in current-position mode. Example:
        /// msecStart 2000, msecEnd 9000 and flags 3 open with "Record / Play from" selected and
        /// both limit boxes checked.
        /// </summary>
        public bool ShowDlg (ref double msecStart, ref double msecEnd, ref int flagsStartEndRecPlayLoop, int msecDurActiveTrack)
        {
            // Muting matters most for the SelectedIndex assignment below. Without it, that
            // assignment would call SetTimeUnits and refresh the song position while the dialog is
            // only being filled.
            m_fIgnoreEvents = true;

            bool fStartEndEnabled = (msecStart >= 0 && msecEnd >= 0);

            m_msecStart = msecStart;
            m_msecEnd = msecEnd;
            m_flagsStartEndRecPlayLoop = flagsStartEndRecPlayLoop;
            m_msecDurActiveTrack = msecDurActiveTrack;
            // Song length is read once here and serves both the placeholder test in
            // DisplayStartEndTimes and the parse in ParseStartEndTimes.
            m_msecDurSong = SeqMgr.MsecDuration ();

            // Hidden at first; EnableStartEndFields shows it only when the playback box is
            // checked. Its checked state is still loaded from bit 4.
            CheckLoopTillStop.Visible = false;
            UiCtrl.SetCheckBox (CheckLimitsRecord, ((flagsStartEndRecPlayLoop & 1) != 0));
            UiCtrl.SetCheckBox (CheckLimitsPlayback, ((flagsStartEndRecPlayLoop & 2) != 0));

            UiCtrl.SetCheckBox (CheckLoopTillStop, ((flagsStartEndRecPlayLoop & 4) != 0));

            if (fStartEndEnabled)
            {
                Option_PlaySel.Checked = true;
            }
            else
            {
                Option_PlayFromCurPos.Checked = true;
            }

            // Runs before the units list is filled, so the texts use whatever unit format the
            // sequencer already has. FillTimeUnits then selects the entry matching that same
            // format.
            DisplayStartEndTimes ();

            ListUnits.SelectedIndex = FillTimeUnits (ListUnits);

            EnableStartEndFields ();

            m_fIgnoreEvents = false;
            // Armed as cancelled before showing. Any close that bypasses CmdOK_Click (Cancel,
            // Escape, the title-bar close) therefore leaves the caller's values untouched.
            m_fCmdCancel = true;

            // ShowDialog blocks until one of the buttons closes the form; the caller's values are
            // written back only when OK was pressed.
            ShowDialog ();

            if (!m_fCmdCancel)
            {
                msecStart = m_msecStart;
                msecEnd = m_msecEnd;
                flagsStartEndRecPlayLoop = m_flagsStartEndRecPlayLoop;
            }

            Close ();

            return (!m_fCmdCancel);
        }

        private void CmdCancel_Click (object sender, System.EventArgs e)
        {
            m_fCmdCancel = true;
            Close ();
        }

        /// <summary>
        /// Treats the Song and Track boxes as a pair where at most one is checked. Every click
        /// replaces the end text with the matching placeholder, even one that unchecks the box. The
        /// partner is cleared only when the clicked box ends up checked, and the guard flag stays
        /// raised so any event that change fires is ignored.
        /// </summary>
        private void CheckEndOfSongTrack_Click (object sender, System.EventArgs e)
        {
            if (!m_fIgnoreEvents)
            {
                m_fIgnoreEvents = true;

                CheckBox checkSender = (CheckBox)sender;

                CheckBox checkOther;

                // The _0 box stands for the song and the _1 box for the active track.
                if (checkSender == CheckEndOfSongTrack_0)
                {
                    checkOther = CheckEndOfSongTrack_1;
                    EndText.Text = "<end of song>";
                }
                else
                {
                    EndText.Text = "<end of track>";
                    checkOther = CheckEndOfSongTrack_0;
                }

                if (UiCtrl.TestCheckBox(checkSender))
                {
                    UiCtrl.SetCheckBox (checkOther, false);
                }

                m_fIgnoreEvents = false;
            }
        }

        private void AfterConstructed ()
        {
            LocalizeGen.LocalizeForm (this);
        }

        // Fill the "Units" listbox and pick the users most recent selection
        int FillTimeUnits (ComboBox lb)
        {
            // The three localized entries are added in an order that differs from the sequencer's
            // unit codes, so the code maps them: unit 2 is shown at index 1, unit 1 at index 2,
            // and anything else at index 0. It returns the index rather than selecting it, so the
            // caller sets the selection while events are muted.
            lb.Items.Clear ();

            Localize1.CtrlAddItemIds (lb, 372);
            Localize1.CtrlAddItemIds (lb, 373);
            Localize1.CtrlAddItemIds (lb, 374);

            int index;

            if (SeqMgr.TimeUnits () == 2)
            {
                index = 1;
            }
            else if (SeqMgr.TimeUnits () == 1)
            {
                index = 2;
            }
            else
            {
                index = 0;
            }

            return index;
        }

        /// <summary>
        /// Switching units keeps the same moment in time. The boxes are parsed in the old format
        /// without error messages, and the sequencer's unit is changed. The main position display
        /// and scroll are then refreshed, and the stored milliseconds are shown again in the new
        /// format.
        /// </summary>
        private void ListUnits_SelectedIndexChanged (object sender, EventArgs e)
        {
            if (!m_fIgnoreEvents)
            {
                ParseStartEndTimes (false);

                // Inverse of the mapping in FillTimeUnits: index 0 gives unit 0, index 2 gives
                // unit 1, and index 1 keeps the default of 2.
                int stu = 2;

                // The dlg arranges the types differently than the time unit values
                if (ListUnits.SelectedIndex == 0)
                {
                    stu = 0;
                }
                if (ListUnits.SelectedIndex == 2)
                {
                    stu = 1;
                }

                SeqMgr.SetTimeUnits (stu);
                PosMgr.UpdatePosition (false);
                Core.UpdatePosScroll ();

                DisplayStartEndTimes ();
            }
        }

        /// <summary>
        /// In current-position mode nothing is parsed, so bad text in the hidden boxes cannot block
        /// OK. In range mode, a parse or order failure leaves the dialog open, with focus moved or
        /// a warning shown by ParseStartEndTimes. Flags are cleared first, so current-position mode
        /// always returns 0.
        /// </summary>
        private void CmdOK_Click (object sender, EventArgs e)
        {
            if (!Option_PlaySel.Checked || ParseStartEndTimes (true))
            {
                m_flagsStartEndRecPlayLoop = 0;

                if (Option_PlayFromCurPos.Checked)
                {
                    m_msecStart = -1;
                    m_msecEnd = -1;
                }
                else
                {
                    if (UiCtrl.TestCheckBox (CheckLimitsRecord))
                    {
                        m_flagsStartEndRecPlayLoop |= 1;
                    }

                    if (UiCtrl.TestCheckBox (CheckLimitsPlayback))
                    {
                        m_flagsStartEndRecPlayLoop |= 2;
                    }

                    // Bit 4 follows the loop box's checked state even while the box is hidden
                    // because playback limiting is off.
                    if (UiCtrl.TestCheckBox (CheckLoopTillStop))
                    {
                        m_flagsStartEndRecPlayLoop |= 4;
                    }
                }

                m_fCmdCancel = false;
                Close ();
            }
        }

        /// <summary>
        /// Fills m_msecStart and m_msecEnd from the text boxes and reports success. A negative
        /// result from SeqMgr.ParseTime counts as failure: the field still receives that value and
        /// focus moves to the offending box. With fReportErrs false, as used when switching units,
        /// the start-after-end check is skipped as well.
        /// </summary>
        bool ParseStartEndTimes (bool fReportErrs)
        {
            // Parse start & end times
            if (String.IsNullOrEmpty (StartText.Text))
            {
                // An empty start box means the beginning of the song.
                m_msecStart = 0;
            }
            else
            {
                double msecStart = SeqMgr.ParseTime (StartText.Text, 2, fReportErrs, false);
                m_msecStart = msecStart;

                if (msecStart < 0)
                {
                    UiCtrl.SetCtrlFocus (StartText);
                    return false;
                }
            }

            // Empty end text and the song placeholder both mean the song's full length; the track
            // placeholder means the active track's length. Example: with song 60000 ms and track
            // 45000 ms, "<end of track>" gives m_msecEnd 45000.
            if (String.IsNullOrEmpty (EndText.Text) || EndText.Text == "<end of song>")
            {
                m_msecEnd = m_msecDurSong;
            }
            else if (EndText.Text == "<end of track>")
            {
                m_msecEnd = m_msecDurActiveTrack;
            }
            else
            {
                double msecEnd = SeqMgr.ParseTime (EndText.Text, 2, fReportErrs, false);
                m_msecEnd = msecEnd;

                if (msecEnd < 0)
                {
                    UiCtrl.SetCtrlFocus (EndText);
                    return false;
                }
            }

            // Equal start and end pass; only a start strictly after the end is rejected.
            if (fReportErrs && m_msecStart > m_msecEnd)
            {
                ErrMgr.MsgWarning0 ("End Time must be larger than Start Time");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns the stored milliseconds into box text, casting to int for formatting. A start of
        /// -1 is shown as 0. An end of -1, or one at or past the song length, shows "&lt;end of
        /// song&gt;" and checks Song. An end equal to the active track's length shows "&lt;end of
        /// track&gt;" and checks Track, and any other end becomes a formatted time. Example with
        /// song 60000 and track 45000: end 45000 gives the track placeholder, 70000 the song
        /// placeholder, and 30000 a formatted time.
        /// </summary>
        private void DisplayStartEndTimes ()
        {
            double msecStart = m_msecStart;
            if (msecStart == -1)
            {
                msecStart = 0;
            }

            StartText.Text = SeqMgr.FormatTimeOfMsec ((int)msecStart);
            // Selecting the whole text lets the user replace the value just by typing.
            StartText.SelectionStart = 0;
            StartText.SelectionLength = StartText.Text.Length;

            if (m_msecEnd != -1 && m_msecEnd < m_msecDurSong)
            {
                if (m_msecEnd == m_msecDurActiveTrack)
                {
                    EndText.Text = "<end of track>";
                    EndText.SelectionStart = 0;
                    EndText.SelectionLength = EndText.Text.Length;
                    UiCtrl.SetCheckBox(CheckEndOfSongTrack_1, true);
                }
                else
                {
                    EndText.Text = SeqMgr.FormatTimeOfMsec((int)m_msecEnd);
                }
            }
            else
            {
                EndText.Text = "<end of song>";
                EndText.SelectionStart = 0;
                EndText.SelectionLength = EndText.Text.Length;
                UiCtrl.SetCheckBox (CheckEndOfSongTrack_0, true);
            }
        }

        /// <summary>
        /// The click is logged before the guard, so it is recorded even while events are muted.
        /// </summary>
        private void Option1_Click (object sender, System.EventArgs e)
        {
            LogUtil1.LogControlClick ((RadioButton)sender);

            if (!m_fIgnoreEvents)
            {
                EnableStartEndFields ();
            }
        }

        /// <summary>
        /// Shows or hides the range frame and enables its fields to match the "Record / Play from"
        /// option. It then moves OK and Cancel to 7 pixels below the lowest visible control and
        /// resizes the client area to fit. Entering range mode with neither limit box checked turns
        /// on playback limiting, so at least one limit starts out active.
        /// </summary>
        private void EnableStartEndFields ()
        {
            bool fStartEndFields = Option_PlaySel.Checked;

            Frame1.Visible = fStartEndFields;

            StartText.Enabled = fStartEndFields;
            EndText.Enabled = fStartEndFields;
            StartLabel.Enabled = fStartEndFields;
            EndLabel.Enabled = fStartEndFields;
            CheckLimitsRecord.Enabled = fStartEndFields;
            CheckLimitsPlayback.Enabled = fStartEndFields;
            ListUnits.Enabled = fStartEndFields;
            ListUnitsLabel.Enabled = fStartEndFields;

            if (fStartEndFields)
            {
                if (!CheckLimitsRecord.Checked && !CheckLimitsPlayback.Checked)
                {
                    CheckLimitsPlayback.Checked = true;
                }

                CmdOK.Top = Frame1.Bottom + 7;
            }
            else
            {
                CmdOK.Top = Option_PlaySel.Bottom + 7;
            }

            CmdCancel.Top = CmdOK.Top;

            // Width is the designed 428 passed through MDI.ScaleX; height follows the buttons' new
            // position.
            ClientSize = new System.Drawing.Size (MDI.ScaleX (428), CmdOK.Bottom + 7);
            CheckLoopTillStop.Visible = CheckLimitsPlayback.Checked;
        }

        /// <summary>
        /// Keeps the loop box shown only while playback limiting is checked. A click on the Record
        /// box also runs this, but the result then depends only on the playback box.
        /// </summary>
        private void CheckLimit_Click (object sender, EventArgs e)
        {
            if (!m_fIgnoreEvents)
            {
                CheckLoopTillStop.Visible = CheckLimitsPlayback.Checked;
            }
        }

        /// <summary>
        /// The container is released only when b is true. The base class is disposed in finally, so
        /// its cleanup runs even if releasing the container throws.
        /// </summary>
        protected override void Dispose ([MarshalAs (UnmanagedType.U1)] bool b)
        {
            try
            {
                if (b)
                {
                    acre ();
                }
            }

            finally
            {
                base.Dispose (b);
            }
        }
    }
}
