/*
 * Runs a modal dialog that chooses how tracks appear in the editor: only the active track, a
 * scrollable range of tracks, or a hand-picked list with one row per track and a staff style combo
 * beside each. ShowDlg copies the caller's track array into a working list and sets the controls
 * from registry bits 126, 123 and 116. It then calls UpdateCtrls to size the form and show one row
 * per filled slot. The radio buttons, check box, add-track combo and Hide buttons change the
 * working list or registry bits and call UpdateCtrls again, while m_fIgnoreEvents keeps handlers
 * from acting when code sets controls. After the dialog closes, ShowDlg writes the result into the
 * caller's array only when it was not cancelled.
 */
using AsBase;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace astudio
{
    public class DlgViewTracks : Form
    {
        private RadioButton Option1_OneTrack;

        private RadioButton Option1_SelectedTracks;

        private RadioButton Option1_AllTracks;

        private Button HideBtn_0;

        private Button HideBtn_1;

        private Button HideBtn_2;

        private Button HideBtn_3;

        private Button HideBtn_4;

        private Button HideBtn_5;

        private Button HideBtn_6;

        private Button HideBtn_7;

        private ComboBox ComboStaffStyle_0;

        private ComboBox ComboStaffStyle_1;

        private ComboBox ComboStaffStyle_2;

        private ComboBox ComboStaffStyle_3;

        private ComboBox ComboStaffStyle_7;

        private ComboBox ComboStaffStyle_6;

        private ComboBox ComboStaffStyle_5;

        private ComboBox ComboStaffStyle_4;

        private ComboBox ComboTrackList;

        private Button CmdOK;

        private Button CmdCancel;

        private CheckBox CheckKybd;

        private Label LabelTrackName_0;

        private Label LabelTrackName_1;

        private Label LabelTrackName_2;

        private Label LabelTrackName_3;

        private Label LabelTrackName_4;

        private Label LabelTrackName_5;

        private Label LabelTrackName_6;

        private Label LabelTrackName_7;

        private ToolTip ToolTip1;

        private System.ComponentModel.Container components;

        /// <summary>
        /// Row controls are kept in arrays indexed by view row (0 to 7), so that row loops and the
        /// Hide button Tag can reach them by number.
        /// </summary>
        private Button[] m_rgHideBtn;

        private ComboBox[] m_rgComboStaffStyle;

        private Label[] m_rgLabelTrackName;

        /// <summary>
        /// Working copy of the track for each row. -1 marks an empty row, and Hide and the
        /// add-track combo keep filled rows packed at the front.
        /// </summary>
        private int[] m_rgiTrack;

        private bool m_fCancel;

        /// <summary>
        /// Set while code changes controls, so that the Click and SelectedIndexChanged handlers
        /// return without acting.
        /// </summary>
        private bool m_fIgnoreEvents;

        private bool m_fAudio;

        /// <summary>
        /// One past the last shown row, rebuilt by UpdateCtrls. It is also the row where the
        /// add-track combo appears.
        /// </summary>
        private int m_cViews;

        private int m_cViewMax;

        /// <summary>
        /// If InitializeComponent or AfterConstructed throws, the finally block disposes the
        /// half-built form, so its controls and the tooltip container are released.
        /// </summary>
        public DlgViewTracks()
        {
            bool fConstructed = false;
            try
            {
                this.InitializeComponent();
                this.AfterConstructed();
                fConstructed = true;
            }
            finally
            {
                if (!fConstructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Disposes the container that holds the ToolTip. Child controls are released by the base
        /// Form disposal.
        /// </summary>
        private void DisposeComponents()
        {
            System.ComponentModel.Container container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ComboStaffStyle_7 = new ComboBox();
            this.ComboStaffStyle_6 = new ComboBox();
            this.ComboStaffStyle_5 = new ComboBox();
            this.ComboStaffStyle_4 = new ComboBox();
            this.Option1_OneTrack = new RadioButton();
            this.Option1_SelectedTracks = new RadioButton();
            this.Option1_AllTracks = new RadioButton();
            this.ComboStaffStyle_0 = new ComboBox();
            this.ComboStaffStyle_1 = new ComboBox();
            this.ComboStaffStyle_2 = new ComboBox();
            this.ComboStaffStyle_3 = new ComboBox();
            this.HideBtn_0 = new Button();
            this.HideBtn_1 = new Button();
            this.HideBtn_2 = new Button();
            this.HideBtn_3 = new Button();
            this.HideBtn_4 = new Button();
            this.HideBtn_5 = new Button();
            this.HideBtn_6 = new Button();
            this.HideBtn_7 = new Button();
            this.ComboTrackList = new ComboBox();
            this.CmdOK = new Button();
            this.CmdCancel = new Button();
            this.CheckKybd = new CheckBox();
            this.LabelTrackName_7 = new Label();
            this.LabelTrackName_6 = new Label();
            this.LabelTrackName_5 = new Label();
            this.LabelTrackName_4 = new Label();
            this.LabelTrackName_0 = new Label();
            this.LabelTrackName_1 = new Label();
            this.LabelTrackName_2 = new Label();
            this.LabelTrackName_3 = new Label();
            this.ToolTip1 = new ToolTip(this.components);
            base.SuspendLayout();
            this.HideBtn_0.Name = "HideBtn_0";
            this.HideBtn_0.TabIndex = 9;
            this.HideBtn_0.Location = new Point(24, 81);
            this.HideBtn_1.Name = "HideBtn_1";
            this.HideBtn_1.TabIndex = 7;
            this.HideBtn_1.Location = new Point(24, 104);
            this.HideBtn_2.Name = "HideBtn_2";
            this.HideBtn_2.TabIndex = 5;
            this.HideBtn_2.Location = new Point(24, 127);
            this.HideBtn_3.Name = "HideBtn_3";
            this.HideBtn_3.TabIndex = 14;
            this.HideBtn_3.Location = new Point(24, 151);
            this.HideBtn_4.Name = "HideBtn_4";
            this.HideBtn_4.TabIndex = 24;
            this.HideBtn_4.Location = new Point(24, 174);
            this.HideBtn_5.Name = "HideBtn_5";
            this.HideBtn_5.TabIndex = 25;
            this.HideBtn_5.Location = new Point(24, 197);
            this.HideBtn_6.Name = "HideBtn_6";
            this.HideBtn_6.TabIndex = 26;
            this.HideBtn_6.Location = new Point(24, 220);
            this.HideBtn_7.Name = "HideBtn_7";
            this.HideBtn_7.TabIndex = 19;
            this.HideBtn_7.Location = new Point(24, 243);
            this.LabelTrackName_0.Name = "LabelTrackName_0";
            this.LabelTrackName_0.TabIndex = 8;
            this.LabelTrackName_0.Location = new Point(75, 81);
            this.LabelTrackName_1.Name = "LabelTrackName_1";
            this.LabelTrackName_1.TabIndex = 6;
            this.LabelTrackName_1.Location = new Point(75, 104);
            this.LabelTrackName_2.Name = "LabelTrackName_2";
            this.LabelTrackName_2.TabIndex = 4;
            this.LabelTrackName_2.Location = new Point(75, 127);
            this.LabelTrackName_3.Name = "LabelTrackName_3";
            this.LabelTrackName_3.TabIndex = 3;
            this.LabelTrackName_3.Location = new Point(75, 151);
            this.LabelTrackName_4.Name = "LabelTrackName_4";
            this.LabelTrackName_4.TabIndex = 27;
            this.LabelTrackName_4.Location = new Point(75, 174);
            this.LabelTrackName_5.Name = "LabelTrackName_5";
            this.LabelTrackName_5.TabIndex = 28;
            this.LabelTrackName_5.Location = new Point(75, 197);
            this.LabelTrackName_6.Name = "LabelTrackName_6";
            this.LabelTrackName_6.TabIndex = 29;
            this.LabelTrackName_6.Location = new Point(75, 220);
            this.LabelTrackName_7.Name = "LabelTrackName_7";
            this.LabelTrackName_7.TabIndex = 30;
            this.LabelTrackName_7.Location = new Point(75, 243);
            this.ComboStaffStyle_0.Name = "ComboStaffStyle_0";
            this.ComboStaffStyle_0.TabIndex = 13;
            this.ComboStaffStyle_0.Location = new Point(251, 81);
            this.ComboStaffStyle_1.Name = "ComboStaffStyle_1";
            this.ComboStaffStyle_1.TabIndex = 12;
            this.ComboStaffStyle_1.Location = new Point(251, 104);
            this.ComboStaffStyle_2.Name = "ComboStaffStyle_2";
            this.ComboStaffStyle_2.TabIndex = 11;
            this.ComboStaffStyle_2.Location = new Point(251, 127);
            this.ComboStaffStyle_3.Name = "ComboStaffStyle_3";
            this.ComboStaffStyle_3.TabIndex = 10;
            this.ComboStaffStyle_3.Location = new Point(251, 151);
            this.ComboStaffStyle_4.Name = "ComboStaffStyle_4";
            this.ComboStaffStyle_4.TabIndex = 20;
            this.ComboStaffStyle_4.Location = new Point(251, 174);
            this.ComboStaffStyle_5.Name = "ComboStaffStyle_5";
            this.ComboStaffStyle_5.TabIndex = 21;
            this.ComboStaffStyle_5.Location = new Point(251, 197);
            this.ComboStaffStyle_6.Name = "ComboStaffStyle_6";
            this.ComboStaffStyle_6.TabIndex = 22;
            this.ComboStaffStyle_6.Location = new Point(251, 220);
            this.ComboStaffStyle_7.Name = "ComboStaffStyle_7";
            this.ComboStaffStyle_7.TabIndex = 23;
            this.ComboStaffStyle_7.Location = new Point(251, 243);
            this.Option1_OneTrack.Name = "Option1_OneTrack";
            this.Option1_OneTrack.TabIndex = 18;
            this.ToolTip1.SetToolTip(this.Option1_OneTrack, "Show a single track in the editor.");
            this.Option1_OneTrack.Location = new Point(8, 8);
            this.Option1_OneTrack.Size = new Size(236, 17);
            this.Option1_OneTrack.Text = "Only show the active track";
            this.Option1_OneTrack.Click += new System.EventHandler(this.Option1_Click);
            this.Option1_SelectedTracks.Name = "Option1_SelectedTracks";
            this.Option1_SelectedTracks.TabIndex = 17;
            this.ToolTip1.SetToolTip(this.Option1_SelectedTracks, "Select a fixed set of tracks to show on the screen together.");
            this.Option1_SelectedTracks.Location = new Point(8, 57);
            this.Option1_SelectedTracks.Size = new Size(203, 17);
            this.Option1_SelectedTracks.Text = "Select which tracks to show";
            this.Option1_SelectedTracks.Click += new System.EventHandler(this.Option1_Click);
            this.Option1_AllTracks.Name = "Option1_AllTracks";
            this.Option1_AllTracks.TabIndex = 16;
            this.ToolTip1.SetToolTip(this.Option1_AllTracks, "Show all tracks in the editor, scrolling through them if they don't all fit on the screen at the same time.");
            this.Option1_AllTracks.Location = new Point(8, 32);
            this.Option1_AllTracks.Size = new Size(236, 17);
            this.Option1_AllTracks.Text = "Show a scrollable range of tracks";
            this.Option1_AllTracks.Click += new System.EventHandler(this.Option1_Click);
            this.ComboTrackList.Name = "ComboTrackList";
            this.ComboTrackList.TabIndex = 2;
            this.ComboTrackList.Location = new Point(75, 259);
            this.ComboTrackList.Size = new Size(168, 21);
            this.ComboTrackList.DropDownStyle = ComboBoxStyle.DropDown;
            this.ComboTrackList.Text = "";
            this.ComboTrackList.SelectedIndexChanged += new System.EventHandler(this.ComboTrackList_SelectedIndexChanged);
            this.CmdOK.Name = "CmdOK";
            this.CmdOK.TabIndex = 0;
            this.CmdOK.Location = new Point(251, 268);
            this.CmdOK.Size = new Size(74, 25);
            this.CmdOK.Text = "OK";
            this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
            this.CmdCancel.Name = "CmdCancel";
            this.CmdCancel.TabIndex = 1;
            this.CmdCancel.Location = new Point(332, 268);
            this.CmdCancel.Size = new Size(74, 25);
            this.CmdCancel.Text = "Cancel";
            this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
            this.CheckKybd.Name = "CheckKybd";
            this.CheckKybd.TabIndex = 15;
            this.ToolTip1.SetToolTip(this.CheckKybd, "When not checked, piano is hidden to make more room for editing tracks");
            this.CheckKybd.Location = new Point(73, 268);
            this.CheckKybd.Size = new Size(203, 17);
            this.CheckKybd.Text = "Show piano keyboard";
            this.CheckKybd.Click += new System.EventHandler(this.CheckKybd_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.ComboStaffStyle_7);
            base.Controls.Add(this.ComboStaffStyle_6);
            base.Controls.Add(this.ComboStaffStyle_5);
            base.Controls.Add(this.ComboStaffStyle_4);
            base.Controls.Add(this.Option1_OneTrack);
            base.Controls.Add(this.Option1_SelectedTracks);
            base.Controls.Add(this.Option1_AllTracks);
            base.Controls.Add(this.ComboStaffStyle_0);
            base.Controls.Add(this.ComboStaffStyle_1);
            base.Controls.Add(this.ComboStaffStyle_2);
            base.Controls.Add(this.ComboStaffStyle_3);
            base.Controls.Add(this.HideBtn_0);
            base.Controls.Add(this.HideBtn_1);
            base.Controls.Add(this.HideBtn_2);
            base.Controls.Add(this.HideBtn_3);
            base.Controls.Add(this.HideBtn_4);
            base.Controls.Add(this.HideBtn_5);
            base.Controls.Add(this.HideBtn_6);
            base.Controls.Add(this.HideBtn_7);
            base.Controls.Add(this.ComboTrackList);
            base.Controls.Add(this.CmdOK);
            base.Controls.Add(this.CmdCancel);
            base.Controls.Add(this.CheckKybd);
            base.Controls.Add(this.LabelTrackName_7);
            base.Controls.Add(this.LabelTrackName_6);
            base.Controls.Add(this.LabelTrackName_5);
            base.Controls.Add(this.LabelTrackName_4);
            base.Controls.Add(this.LabelTrackName_0);
            base.Controls.Add(this.LabelTrackName_1);
            base.Controls.Add(this.LabelTrackName_2);
            base.Controls.Add(this.LabelTrackName_3);
            base.AcceptButton = this.CmdOK;
            base.CancelButton = this.CmdCancel;
            base.Name = "DlgViewTracks";
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.ShowInTaskbar = false;
            base.MinimizeBox = false;
            base.MaximizeBox = false;
            base.ControlBox = false;
            base.Text = "Select the tracks you want  to edit";
            base.ClientSize = new Size(417, 320);
            base.StartPosition = FormStartPosition.Manual;
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Localizes the designer text before the row controls get their runtime sizes and texts,
        /// so the fixed "Hide" captions set below are not overwritten.
        /// </summary>
        private void AfterConstructed()
        {
            LocalizeGen.LocalizeForm(this);
            this.m_rgHideBtn = new Button[]
            {
                this.HideBtn_0,
                this.HideBtn_1,
                this.HideBtn_2,
                this.HideBtn_3,
                this.HideBtn_4,
                this.HideBtn_5,
                this.HideBtn_6,
                this.HideBtn_7
            };
            this.m_rgComboStaffStyle = new ComboBox[]
            {
                this.ComboStaffStyle_0,
                this.ComboStaffStyle_1,
                this.ComboStaffStyle_2,
                this.ComboStaffStyle_3,
                this.ComboStaffStyle_4,
                this.ComboStaffStyle_5,
                this.ComboStaffStyle_6,
                this.ComboStaffStyle_7
            };
            this.m_rgLabelTrackName = new Label[]
            {
                this.LabelTrackName_0,
                this.LabelTrackName_1,
                this.LabelTrackName_2,
                this.LabelTrackName_3,
                this.LabelTrackName_4,
                this.LabelTrackName_5,
                this.LabelTrackName_6,
                this.LabelTrackName_7
            };
            // Runs exactly eight times, once per row. Only row 0 starts visible, and UpdateCtrls
            // later decides the real visibility.
            int iView = 0;
            while (true)
            {
                Button hideBtn = this.m_rgHideBtn[iView];
                // The row index stored in Tag is how HideBtn_Click knows which row to remove.
                hideBtn.Tag = iView;
                hideBtn.Size = new Size(49, 21);
                hideBtn.Text = "Hide";
                hideBtn.Visible = (iView == 0);
                hideBtn.Click += new System.EventHandler(this.HideBtn_Click);
                Label label = this.m_rgLabelTrackName[iView];
                label.Visible = (iView == 0);
                label.Size = new Size(168, 16);
                label.Text = "";
                label.BorderStyle = BorderStyle.Fixed3D;
                ComboBox combo = this.m_rgComboStaffStyle[iView];
                combo.Visible = (iView == 0);
                combo.Size = new Size(155, 21);
                combo.Text = "";
                // DropDownList makes the staff style combos selection-only, so FlushStaffStyle
                // only ever reads a listed item.
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
                iView++;
                if (iView >= 8)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// rgiTrack must hold at least cViewMax entries. cViewMax must not exceed the eight row
        /// controls, because each slot indexes those arrays. Returns false when Cancel (or Escape,
        /// through CancelButton) closed the dialog, and in that case rgiTrack is left as passed in.
        /// </summary>
        public bool ShowDlg(ref int[] rgiTrack, bool fAudio, int cViewMax)
        {
            this.m_fAudio = fAudio;
            this.m_cViewMax = cViewMax;
            // Array.Resize allocates the working list on first use and keeps it at cViewMax
            // entries on later calls.
            Array.Resize<int>(ref this.m_rgiTrack, cViewMax);
            // Setting the radio buttons and the check box below must not run their handlers, which
            // write registry bits and clear the track list. UpdateCtrls clears this fShowKybd again.
            this.m_fIgnoreEvents = true;
            int iView = 0;
            if (0 < cViewMax)
            {
                do
                {
                    this.m_rgiTrack[iView] = rgiTrack[iView];
                    if (!fAudio)
                    {
                        // Staff style combos are filled only for non-audio tracks. Audio mode
                        // keeps them hidden and never reads them.
                        SynthMgr.FillStyleCombo(this.m_rgComboStaffStyle[iView]);
                        UiCtrl.SetListIndexOfItemData(this.m_rgComboStaffStyle[iView], TrkUtil.TrackStaffStyle(rgiTrack[iView]));
                    }
                    iView++;
                }
                while (iView < cViewMax);
            }
            // The keyboard check box is offered only for non-audio tracks and only when the saved
            // mode is not one-track. Option1_Click applies the same rule when the mode changes.
            bool fShowKybd = !fAudio && RegUtilAs.TestRegBit(126);
            this.CheckKybd.Visible = fShowKybd;
            // The box shows checked when bit 116 is clear, and CheckKybd_Click stores the inverse,
            // so bit 116 set means the box was unchecked.
            UiCtrl.SetCheckBox(this.CheckKybd, !RegUtilAs.TestRegBit(116));
            int grf;
            if (fAudio)
            {
                grf = 4;
            }
            else
            {
                grf = 1;
            }
            TrkUtil.FillTrackCombo(this.ComboTrackList, grf);
            this.Option1_OneTrack.Visible = true;
            this.Option1_AllTracks.Visible = true;
            this.Option1_SelectedTracks.Visible = true;
            // Exactly one radio is checked. Bit 126 clear means one track. Bit 126 set means all
            // tracks when bit 123 is set, and selected tracks when it is clear.
            bool fOneTrack = !RegUtilAs.TestRegBit(126);
            this.Option1_OneTrack.Checked = fOneTrack;
            bool fAllTracks = RegUtilAs.TestRegBit(126) && RegUtilAs.TestRegBit(123);
            this.Option1_AllTracks.Checked = fAllTracks;
            bool fSelectedTracks = RegUtilAs.TestRegBit(126) && !RegUtilAs.TestRegBit(123);
            this.Option1_SelectedTracks.Checked = fSelectedTracks;
            this.UpdateCtrls();
            // Reset before each showing, because the same instance may be shown again and only
            // CmdCancel_Click sets it.
            this.m_fCancel = false;
            this.ShowDialog();
            if (!this.m_fCancel)
            {
                // The radio handlers write bits 126 and 123 as soon as they are clicked, so these
                // tests see the mode chosen in the dialog.
                if (!RegUtilAs.TestRegBit(126))
                {
                    rgiTrack[0] = Core.TrackActive();
                    for (int i = 1; i < cViewMax; i++)
                    {
                        rgiTrack[i] = -1;
                    }
                    // In non-audio one-track mode, clearing bit 116 makes the keyboard check box
                    // read as checked the next time it is shown.
                    if (!this.m_fAudio)
                    {
                        RegUtilAs.ClearRegBit(116);
                    }
                }
                else if (RegUtilAs.TestRegBit(123))
                {
                    // Bit 125 records that this notice was already shown, so it appears at most
                    // once. In all-tracks mode, rgiTrack is returned unchanged.
                    if (!fAudio && !RegUtilAs.TestRegBit(125))
                    {
                        ErrMgr.MsgWarning0("Editor will initially fill the screen.\r\nDrag the green 'splitter bar' to change its size.");
                        RegUtilAs.SetRegBit(125);
                    }
                }
                else
                {
                    // Only the selected-tracks mode copies the working list back, and it saves
                    // changed staff styles row by row.
                    for (int i = 0; i < cViewMax; i++)
                    {
                        rgiTrack[i] = this.m_rgiTrack[i];
                        this.FlushStaffStyle(i);
                    }
                }
            }
            this.Close();
            return !this.m_fCancel;
        }

        /// <summary>
        /// Saves a row's chosen staff style for its whole track. It skips audio mode, empty rows
        /// and combos with no selection, and writes only when the style differs from the track's
        /// current one.
        /// </summary>
        private void FlushStaffStyle(int iView)
        {
            if (this.m_fAudio)
            {
                return;
            }
            if (this.m_rgiTrack[iView] == -1)
            {
                return;
            }
            int selectedIndex = this.m_rgComboStaffStyle[iView].SelectedIndex;
            if (selectedIndex < 0)
            {
                return;
            }
            int iTrack = this.m_rgiTrack[iView];
            int iStyle = UiCtrl.ItemDataOfIndex(this.m_rgComboStaffStyle[iView], selectedIndex);
            if (iStyle != TrkUtil.TrackStaffStyle(iTrack))
            {
                TrkUtil.SetTrackStaffStyleEntireTrackNoPrompt(iTrack, iStyle);
            }
        }

        /// <summary>
        /// Resizes the form for the current mode and shows one label, style combo and Hide button
        /// for each filled row in selected-tracks mode. It also places the add-track combo on the
        /// first free row. Every handler that changes the working list ends by calling it.
        /// </summary>
        private void UpdateCtrls()
        {
            this.m_fIgnoreEvents = true;
            this.m_cViews = 0;
            bool fSelect = RegUtilAs.TestRegBit(126) && !RegUtilAs.TestRegBit(123);
            // When the scaled values come back unchanged, the form is 417 wide (254 for audio) and
            // 125 high, or 320 high when the track rows are shown.
            int x = MDI.ScaleX(417);
            int y = MDI.ScaleY(125);
            if (this.m_fAudio)
            {
                x = MDI.ScaleX(254);
            }
            if (fSelect)
            {
                y = MDI.ScaleY(320);
            }
            base.ClientSize = new Size(x, y);
            // Buttons are anchored to the bottom-right corner with 5-pixel gaps. For a 417 by 320
            // form and 74 by 25 buttons, Cancel lands at (338, 290) and OK at (259, 290).
            x = -5 - this.CmdCancel.Width + x;
            y = -5 - this.CmdCancel.Height + y;
            this.CmdCancel.Location = new Point(x, y);
            x = -5 - this.CmdOK.Width + x;
            this.CmdOK.Location = new Point(x, y);
            this.CheckKybd.Location = new Point(MDI.ScaleX(73), y);
            int iView = 0;
            if (0 < this.m_cViewMax)
            {
                do
                {
                    int iTrack = this.m_rgiTrack[iView];
                    bool fShow = iTrack != -1 && fSelect;
                    if (fShow)
                    {
                        UiCtrl.SetCtrlCaption(this.m_rgLabelTrackName[iView], TrkUtil.TrackName(iTrack));
                        // Because the filled rows are packed, this ends as the count of filled
                        // rows. For [3, 5, -1, -1] it is 2.
                        this.m_cViews = iView + 1;
                    }
                    this.m_rgLabelTrackName[iView].Visible = fShow;
                    this.m_rgComboStaffStyle[iView].Visible = (fShow && !this.m_fAudio);
                    this.m_rgHideBtn[iView].Visible = fShow;
                    iView++;
                }
                while (iView < this.m_cViewMax);
            }
            int cViews = this.m_cViews;
            // The add-track combo appears only while a free row remains, and it takes the Top of
            // that row's label, so the row index stays in range.
            if (cViews < this.m_cViewMax && fSelect)
            {
                this.ComboTrackList.Top = this.m_rgLabelTrackName[cViews].Top - 3;
                this.ComboTrackList.Visible = true;
                this.ComboTrackList.Text = "<add a track>";
            }
            else
            {
                this.ComboTrackList.Visible = false;
            }
            // The flag is cleared here, so callers that set controls after UpdateCtrls must set it
            // again themselves.
            this.m_fIgnoreEvents = false;
        }

        private void CheckKybd_Click(object sender, System.EventArgs e)
        {
            if (this.m_fIgnoreEvents)
            {
                return;
            }
            // Bit 116 takes the inverse of the check state.
            RegUtilAs.SetRegBitTo(116, !UiCtrl.TestCheckBox(this.CheckKybd));
        }

        /// <summary>
        /// Adds the chosen track at the first free row. A track that is already listed is first
        /// removed and the rows below it shift up, which moves it to the end with its style
        /// selection. For example, [3, 5, 7, -1] with 5 chosen becomes [3, 7, 5, -1].
        /// </summary>
        private void ComboTrackList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.m_fIgnoreEvents)
            {
                return;
            }
            int selectedIndex = this.ComboTrackList.SelectedIndex;
            if (selectedIndex < 0)
            {
                ErrMgr.DebugAssertFalseUlc(1404);
                return;
            }
            int iTrack = UiCtrl.ItemDataOfIndex(this.ComboTrackList, selectedIndex);
            int cViewMax = this.m_cViewMax;
            if (0 < cViewMax)
            {
                int i = 0;
                // A linear search for the chosen track in the working list. If the track is not
                // listed, i reaches m_cViewMax.
                while (i < this.m_cViewMax && this.m_rgiTrack[i] != iTrack)
                {
                    i++;
                }
                if (i < this.m_cViewMax)
                {
                    int j = i;
                    if (i < cViewMax - 1)
                    {
                        do
                        {
                            int[] array = this.m_rgiTrack;
                            if (array[i] == -1)
                            {
                                break;
                            }
                            array[j] = array[j + 1];
                            if (!this.m_fAudio)
                            {
                                this.m_rgComboStaffStyle[j].SelectedIndex = this.m_rgComboStaffStyle[j + 1].SelectedIndex;
                            }
                            j++;
                        }
                        while (j < this.m_cViewMax - 1);
                    }
                    // One row was removed, so the append slot moves back by one.
                    this.m_cViews--;
                }
            }
            // Safe only because the combo is visible while m_cViews is below m_cViewMax.
            this.m_rgiTrack[this.m_cViews] = iTrack;
            if (!this.m_fAudio)
            {
                UiCtrl.SetListIndexOfItemData(this.m_rgComboStaffStyle[this.m_cViews], TrkUtil.TrackStaffStyle(iTrack));
            }
            this.UpdateCtrls();
            // Clearing the selection would fire this handler again, so events are suppressed
            // around it.
            this.m_fIgnoreEvents = true;
            this.ComboTrackList.SelectedIndex = -1;
            this.m_fIgnoreEvents = false;
        }

        /// <summary>
        /// Removes a row by shifting each later row (track and style selection) up by one until an
        /// empty row is reached, then marks the last touched row empty. For example, hiding row 0
        /// of [3, 5, 7, -1] gives [5, 7, -1, -1].
        /// </summary>
        private void HideBtn_Click(object sender, System.EventArgs e)
        {
            int iView = (int)((Button)sender).Tag;
            if (iView < this.m_cViewMax - 1)
            {
                int iViewNext = iView + 1;
                do
                {
                    int[] array = this.m_rgiTrack;
                    if (array[iView] == -1)
                    {
                        break;
                    }
                    array[iView] = array[iViewNext];
                    if (!this.m_fAudio)
                    {
                        this.m_rgComboStaffStyle[iView].SelectedIndex = this.m_rgComboStaffStyle[iViewNext].SelectedIndex;
                    }
                    iView++;
                    iViewNext++;
                }
                while (iView < this.m_cViewMax - 1);
            }
            this.m_rgiTrack[iView] = -1;
            this.UpdateCtrls();
        }

        /// <summary>
        /// Leaves m_fCancel false, so ShowDlg applies the choices after ShowDialog returns.
        /// </summary>
        private void CmdOK_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void CmdCancel_Click(object sender, System.EventArgs e)
        {
            this.m_fCancel = true;
            this.Close();
        }

        /// <summary>
        /// Shared by the three mode radios. It stores the mode in bits 126 and 123 at once and
        /// toggles the keyboard check box. For the range and selected modes it also resets the
        /// working list.
        /// </summary>
        private void Option1_Click(object sender, System.EventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            if (this.m_fIgnoreEvents)
            {
                return;
            }
            bool showKybd;
            if (radioButton == this.Option1_OneTrack)
            {
                showKybd = false;
            }
            else
            {
                showKybd = !this.m_fAudio;
            }
            this.CheckKybd.Visible = showKybd;
            RegUtilAs.SetRegBitTo(126, radioButton != this.Option1_OneTrack);
            RegUtilAs.SetRegBitTo(123, radioButton == this.Option1_AllTracks);
            // Switching to either multi-track mode empties the list and seeds row 0 with the
            // active track, but only when that track's kind fits the dialog (2 in audio mode, 0
            // otherwise).
            if (radioButton != this.Option1_OneTrack)
            {
                int iView = 0;
                if (0 < this.m_cViewMax)
                {
                    do
                    {
                        this.m_rgiTrack[iView] = -1;
                        iView++;
                    }
                    while (iView < this.m_cViewMax);
                }
                int iTrackActive = Core.TrackActive();
                if (iTrackActive != -1)
                {
                    if (this.m_fAudio)
                    {
                        if (TrkUtil.TrackKind(iTrackActive) == 2)
                        {
                            this.m_rgiTrack[0] = iTrackActive;
                        }
                    }
                    else
                    {
                        if (TrkUtil.TrackKind(iTrackActive) == 0)
                        {
                            this.m_rgiTrack[0] = iTrackActive;
                        }
                    }
                }
            }
            this.UpdateCtrls();
        }

        /// <summary>
        /// On the disposing path, the try/finally makes sure base disposal still runs if disposing
        /// the component container throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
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
                base.Dispose(false);
            }
        }
    }
}
