/*
 * A modal dialog that asks for a destination track and, optionally, a pitch range of notes to
 * move. ShowDlg fills the track list, shows the note-filter radio buttons only when the caller
 * passes a nonnegative low note, runs the dialog, and writes results back through its ref
 * parameters unless Cancel was pressed. CmdOK_Click turns the chosen radio button and note index
 * into a low/high pair, while Option_Click shows the single note combo beside the chosen button.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AsBase;

namespace astudio
{
	public class DlgMoveTrk : System.Windows.Forms.Form
	{
        private System.Windows.Forms.ComboBox Combo1;
        private System.Windows.Forms.RadioButton Option_MoveLowerNotes;
        private System.Windows.Forms.RadioButton Option_MoveHigherNotes;
        private System.Windows.Forms.RadioButton Option_MoveAllNotes;
        private System.Windows.Forms.Button CmdOK;
        private System.Windows.Forms.ComboBox ComboDstTrack;
        private System.Windows.Forms.Button CmdCancel;
        private System.Windows.Forms.Label Label2;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Static, so the last track confirmed with OK outlives the dialog and is passed to the
        /// track list fill the next time; it stays -1 until OK is first clicked.
        /// </summary>
        static int m_iTrackDefault = -1;
        bool m_fCancel;
        /// <summary>
        /// A negative value from the caller means no note filtering: the note controls stay hidden
        /// and OK leaves both note fields untouched.
        /// </summary>
        int  m_iNoteLow;
        int  m_iNoteHigh;

		public DlgMoveTrk()
		{
            bool succeeded = false;
			try
			{
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();

                AfterConstructed();

                succeeded = true;
            }
            finally
            {
                // If building or localizing the form throws, the half-built form is disposed
                // before the exception leaves the constructor.
                if (!succeeded)
                    Dispose();
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    // Runs even if disposing the components throws.
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(false);
            }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
            this.components = new System.ComponentModel.Container();
            this.Combo1 = new System.Windows.Forms.ComboBox();
            this.Option_MoveLowerNotes = new System.Windows.Forms.RadioButton();
            this.Option_MoveHigherNotes = new System.Windows.Forms.RadioButton();
            this.Option_MoveAllNotes = new System.Windows.Forms.RadioButton();
            this.CmdOK = new System.Windows.Forms.Button();
            this.ComboDstTrack = new System.Windows.Forms.ComboBox();
            this.CmdCancel = new System.Windows.Forms.Button();
            this.Label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // Combo1
            //
            this.Combo1.Name = "Combo1";
            this.Combo1.Visible = false;
            this.Combo1.TabIndex = 7;
            this.Combo1.Location = new System.Drawing.Point(186, 49);
            this.Combo1.Size = new System.Drawing.Size(106, 21);
            this.Combo1.Text = "";
            this.Combo1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            //
            // Option_MoveHigherNotes
            //
            this.Option_MoveHigherNotes.Name = "Option_MoveHigherNotes";
            this.Option_MoveHigherNotes.Visible = false;
            this.Option_MoveHigherNotes.TabIndex = 5;
            this.Option_MoveHigherNotes.Tag = 1;
            this.Option_MoveHigherNotes.Location = new System.Drawing.Point(16, 49);
            this.Option_MoveHigherNotes.Size = new System.Drawing.Size(163, 17);
            this.Option_MoveHigherNotes.Text = "Only move notes higher than:";
            this.Option_MoveHigherNotes.Click += new System.EventHandler(this.Option_Click);
            //
            // Option_MoveAllNotes
            //
            this.Option_MoveAllNotes.Name = "Option_MoveAllNotes";
            this.Option_MoveAllNotes.Visible = false;
            this.Option_MoveAllNotes.TabIndex = 4;
            this.Option_MoveAllNotes.Tag = 0;
            this.Option_MoveAllNotes.Location = new System.Drawing.Point(16, 32);
            this.Option_MoveAllNotes.Size = new System.Drawing.Size(122, 17);
            this.Option_MoveAllNotes.Text = "Move all notes";
            this.Option_MoveAllNotes.Click += new System.EventHandler(this.Option_Click);
            //
            // Option_MoveLowerNotes
            //
            this.Option_MoveLowerNotes.Name = "Option_MoveLowerNotes";
            this.Option_MoveLowerNotes.Visible = false;
            this.Option_MoveLowerNotes.TabIndex = 6;
            this.Option_MoveLowerNotes.Tag = 2;
            this.Option_MoveLowerNotes.Location = new System.Drawing.Point(16, 65);
            this.Option_MoveLowerNotes.Size = new System.Drawing.Size(163, 17);
            this.Option_MoveLowerNotes.Text = "Only move notes lower than:";
            this.Option_MoveLowerNotes.Click += new System.EventHandler(this.Option_Click);
            //
            // ComboDstTrack
            //
            this.ComboDstTrack.Name = "ComboDstTrack";
            this.ComboDstTrack.TabIndex = 0;
            this.ComboDstTrack.Location = new System.Drawing.Point(138, 8);
            this.ComboDstTrack.Size = new System.Drawing.Size(179, 21);
            this.ComboDstTrack.Text = "";
            this.ComboDstTrack.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            //
            // CmdOK
            //
            this.CmdOK.Name = "CmdOK";
            this.CmdOK.TabIndex = 1;
            this.CmdOK.Location = new System.Drawing.Point(194, 97);
            this.CmdOK.Size = new System.Drawing.Size(58, 24);
            this.CmdOK.Text = "OK";
            this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
            //
            // CmdCancel
            //
            this.CmdCancel.Name = "CmdCancel";
            this.CmdCancel.TabIndex = 2;
            this.CmdCancel.Location = new System.Drawing.Point(259, 97);
            this.CmdCancel.Size = new System.Drawing.Size(58, 24);
            this.CmdCancel.Text = "Cancel";
            this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
            //
            // Label2
            //
            this.Label2.Name = "Label2";
            this.Label2.TabIndex = 3;
            this.Label2.Location = new System.Drawing.Point(8, 11);
            this.Label2.Size = new System.Drawing.Size(114, 13);
            this.Label2.AutoSize = true;
            this.Label2.Text = "Track to move notes to:";
            //
            // DlgMoveTrk
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Combo1);
            this.Controls.Add(this.Option_MoveLowerNotes);
            this.Controls.Add(this.Option_MoveHigherNotes);
            this.Controls.Add(this.Option_MoveAllNotes);
            this.Controls.Add(this.CmdOK);
            this.Controls.Add(this.ComboDstTrack);
            this.Controls.Add(this.CmdCancel);
            this.Controls.Add(this.Label2);
            this.AcceptButton = this.CmdOK;
            this.CancelButton = this.CmdCancel;
            this.Name = "DlgMoveTrk";
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ControlBox = false;
            this.Text = "Move to Track";
            this.ClientSize = new System.Drawing.Size(322, 125);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        /// <summary>
        /// Called after InitializeComponent so localization sees every created control.
        /// </summary>
        void AfterConstructed()
        {
            LocalizeGen.LocalizeForm(this);
        }

        public bool ShowDlg(ref int iTrackDst, ref int iNoteLow, ref int iNoteHigh)
        {
            m_iNoteLow = iNoteLow;

            // A bit mask of track kinds: the active track's kind bit OR 3072, which sets bits 10
            // and 11 (1024 + 2048).
            int grf = (1 << TrkUtil.TrackKind(Core.TrackActive())) |
                                // TK_PATTERN and TK_CHORD (which are invalid destinations)
                                // are replaced by equivalent OVERRIDE groups.
                3072;
            TrkUtil.FillTrackCombo1(ComboDstTrack, grf, m_iTrackDefault);

            if (iNoteLow >= 0)
            {
                Option_MoveAllNotes.Visible = true;
                Option_MoveHigherNotes.Visible = true;
                Option_MoveLowerNotes.Visible = true;
                Option_MoveAllNotes.Checked = true;
                ChordUtil.FillNoteNames(Combo1);
                // Preselects the note-name entry whose item data is 67.
                UiCtrl.SetListIndexOfItemData(Combo1, 67);
            }
            else
            {
                // With no note options, the buttons move up to y=35 and the client height shrinks
                // to 35 + 24 + 5 = 64.
                CmdOK.Top = CmdCancel.Top = 35;
                ClientSize = new System.Drawing.Size(Width, CmdCancel.Bottom + 5);
            }

            MDI.CenterWindowInMDI(this);
            // Reset before showing; Cancel, also reached by Escape through CancelButton, sets it
            // to true.
            m_fCancel = false;
            ShowDialog();

            if (!m_fCancel)
            {
                // Results are copied out only on OK; on Cancel the caller's variables keep their
                // values.
                iTrackDst = m_iTrackDefault;
                iNoteLow = m_iNoteLow;
                iNoteHigh = m_iNoteHigh;
            }

            return !m_fCancel;
        }

        void CmdCancel_Click(object sender, System.EventArgs e)
        {
            m_fCancel = true;
            Close();
        }

        void CmdOK_Click(object sender, System.EventArgs e)
        {
            // Saved to the static field, which ShowDlg hands back as the destination track.
            m_iTrackDefault = UiCtrl.ItemDataOfSelectedIndex(ComboDstTrack);

            if (m_iNoteLow >= 0)
            {
                if (Option_MoveAllNotes.Checked)
                {
                    m_iNoteLow = 0; // move all notes, none filtered out
                    m_iNoteHigh = 127;
                }
                else if (Option_MoveHigherNotes.Checked)
                {
                    // index 0 = none were moved, index 128 = all were moved
                    m_iNoteLow  = 128 - Combo1.SelectedIndex;
                    // For example, index 0 gives low 128 and high 127, an empty range; index 60
                    // gives low 68.
                    m_iNoteHigh = 127;
                }
                else // move only lower notes
                {
                    // index 0 = all were moved, index 128 = none were moved.
                    m_iNoteLow  = 0;
                    // For example, index 0 gives high 126; index 60 gives high 66.
                    m_iNoteHigh = 126 - Combo1.SelectedIndex;
                }
            }

            Close();
        }

        void Option_Click(object sender, System.EventArgs e)
        {
            // All three radio buttons share this handler; their Tags, 0, 1 and 2, are set in
            // InitializeComponent.
            int iOption = (int)((RadioButton)sender).Tag;

            if (iOption == 0)
            {
                // Move all notes, all notes are transposed.
                Combo1.Visible = false;
            }
            else if (iOption == 1)
            {
                // Move only higher notes, filtering out lower notes.
                Combo1.Top = Option_MoveHigherNotes.Top;
                // The one note combo is moved level with whichever filter button is chosen, so it
                // serves both filters.
                Combo1.Visible = true;
            }
            else
            {
                // Move only lower notes, filtering out higher notes.
                Combo1.Top = Option_MoveLowerNotes.Top;
                Combo1.Visible = true;
            }
        }
    }
}
