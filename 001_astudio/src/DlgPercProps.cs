/*
 * A modal dialog that adds a percussion drum to a PercMap or edits an existing one, letting the
 * user pick a staff position and a note head by clicking drawn areas of the form. ShowDlg loads
 * the current values, or defaults and a list of drum names for a new drum, and blocks in
 * ShowDialog. On OK it writes the chosen staff note and head back to the map and saves the map to
 * the track. OnPaint and OnMouseDown share the same pixel geometry, so a change to one must be
 * matched in the other. Both read or set the three editable fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AsBase;

namespace astudio
{
    // add or edit the properties of a percussion drum
    // in the percussion map for this project
	//---------------------------------------------------------------------------
	// drum value:
	//	midi Note (0-127)
	//	staff Note (0-127)
	//	flagsPerc (1 byte)
    
    public class DlgPercProps : Form
    {
        public DlgPercProps()
        {
            bool fSucceed = false;
            try
            {
                InitializeComponent();
                AfterConstructed();
                fSucceed = true;
            }
            finally
            {
                if (!fSucceed) 
					base.Dispose(true);
            }
        }

        #region Windows Form Designer generated methods
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Label LabelNames;
        private System.Windows.Forms.ComboBox ComboNames;
        private System.Windows.Forms.Label LabelDescription;
        private System.Windows.Forms.Label LabelHowTo1;
        private System.Windows.Forms.Label LabelHowTo2;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.ToolTip ToolTip1;
		private System.ComponentModel.IContainer components;

        protected override void Dispose(bool b)
        {
            if (b)
                try
				{ 
					if (components != null)
						components.Dispose();
                }
                finally
				{ 
					base.Dispose(true);
                }

            else
                base.Dispose(false);
        }

        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
            this.LabelNames = new System.Windows.Forms.Label();
            this.ComboNames = new System.Windows.Forms.ComboBox();
            this.LabelDescription = new System.Windows.Forms.Label();
            this.LabelHowTo1 = new System.Windows.Forms.Label();
            this.LabelHowTo2 = new System.Windows.Forms.Label();
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // LabelNames
            // 
            this.LabelNames.AutoSize = true;
            this.LabelNames.Location = new System.Drawing.Point(5, 7);
            this.LabelNames.Name = "LabelNames";
            this.LabelNames.Size = new System.Drawing.Size(30, 13);
            this.LabelNames.Text = "MIDI Note:";
            this.LabelNames.Visible = false;
            // 
            // ComboNames
            // 
            this.ComboNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboNames.Location = new System.Drawing.Point(35, 2);
            this.ComboNames.Name = "ComboNames";
            this.ComboNames.Size = new System.Drawing.Size(200, 21);
            this.ComboNames.TabIndex = 0;
            this.ComboNames.Visible = false;
            // 
            // LabelDescription
            // 
            this.LabelDescription.AutoSize = true;
            this.LabelDescription.Location = new System.Drawing.Point(5, 5);
            this.LabelDescription.Name = "LabelDescription";
            this.LabelDescription.Size = new System.Drawing.Size(100, 13);
            this.LabelDescription.Visible = false;
         	// 
			// LabelHowTo1
			// 
			this.LabelHowTo1.AutoSize = true;
			this.LabelHowTo1.Location = new System.Drawing.Point(10, 30);
			this.LabelHowTo1.Name = "LabelHowTo1";
			this.LabelHowTo1.Text = "Select a staff position:";
			this.LabelHowTo1.Size = new System.Drawing.Size(100, 13);
			this.LabelHowTo1.Visible = true;
         	// 
			// LabelHowTo2
			// 
			this.LabelHowTo2.AutoSize = true;
			this.LabelHowTo2.Location = new System.Drawing.Point(160, 30);
			this.LabelHowTo2.Name = "LabelHowTo2";
			this.LabelHowTo2.Text = "Select a note head:";
			this.LabelHowTo2.Size = new System.Drawing.Size(100, 13);
			this.LabelHowTo2.Visible = true;
			// 
			// Cancel
			// 
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(230, 233);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(70, 25);
			this.Cancel.TabIndex = 2;
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// OK
			// 
			this.OK.Location = new System.Drawing.Point(155, 233);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(70, 25);
			this.OK.TabIndex = 1;
			this.OK.Text = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // DlgPercProps
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AcceptButton = this.OK;
			this.CancelButton = this.Cancel;
			this.Controls.Add(this.LabelNames);
			this.Controls.Add(this.ComboNames);
			this.Controls.Add(this.LabelDescription);
			this.Controls.Add(this.LabelHowTo1);
			this.Controls.Add(this.LabelHowTo2);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgPercProps";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.Text = "Percussion Instrument Properties";
            this.ClientSize = new System.Drawing.Size(305, 265);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        // editable fields
        private PercMap m_percMap;
        private int     m_iTrack;
        /// <summary>
        /// Stays true unless OK is accepted; closing the window any other way counts as Cancel.
        /// </summary>
        private bool    m_fCancel;
        /// <summary>
        /// MIDI note value stored in the map; the description label shows it plus one.
        /// </summary>
        private int     m_iNoteMidi;    // midi note on edit okay button
        private int     m_iNoteStaff;   // staff note
        /// <summary>
        /// Head index chosen in the right-hand panel; PercMap.ImgNoteHead turns it into an image.
        /// </summary>
        private byte    m_flagsPerc;    // QNote or rhythmic

        //---------------------------------------------------------------------------

        protected override void OnPaint(PaintEventArgs epaint)
        {
            // draw staff [5 lines from b above c to e below e]
            // 110 = lowest note
            base.OnPaint(epaint);
            Graphics g = epaint.Graphics;

            // Two framed panels: the staff on the left and the note head choices on the right.
            g.DrawRectangle(Pens.Silver, 5, 25, 145, 190);
            g.DrawRectangle(Pens.Silver, 155, 25, 145, 190);

            // Draws seven lines at y 110, 102, ..., 62; the first and last run only from x 70 to
            // 80, while the middle five span 60 to 90, giving a five-line staff with a short line
            // below and above.
            int y = 110;
            int iLine = 0;
            while (y > 54)
            {
                int xL;
                int xR;
                xL = 60;
                xR = 90;
                if (iLine == 0 || iLine == 6)
                {
                    xL = 70;
                    xR = 80;
                }
                g.DrawLine(Pens.Black, xL, y, xR, y);
                iLine += 1;
                y -= 8;
            }

            // draw current note above or below staff with leger lines
            int iStaff = ChordUtil.IStaffOfNote(m_iNoteStaff, 0);
            // Uses the same staff scale and 35-line offset as the click mapping in OnMouseDown, so
            // a clicked position is drawn where it was clicked.
            int yNote = ChordUtil.gc_yStaffKey2 * (35 - iStaff) + 106;
            int imgNote = m_percMap.ImgNoteHead(m_flagsPerc);
            // The plain quarter-note image is drawn 4 pixels lower than the other heads, as in the
            // j + 7 versus j + 3 offsets below.
            if (imgNote == IMGF.UQNoteNS)
                yNote += 4;
            ImgUtil.ImageDraw(g, imgNote, 72, yNote, 1f);

            // now draw square with X to left of note
            // and note head to right of square for each of seven

            int j;
            int i;
            i = 0;
            // j runs 57, 77, ..., 177, giving seven rows 20 pixels apart, with i as the head index
            // 0 to 6 for each row.
            for (j = 57; j < 197; j += 20)
            {
                int imgHead = m_percMap.ImgNoteHead(i);
                int yHead = j + 3;

                g.DrawRectangle(Pens.Black, 216, j + 1, 14, 14);
                // The current head gets two extra outlines around its box.
                if (i == m_flagsPerc)
                {
                    g.DrawRectangle(Pens.Black, 215, j, 16, 16);
                    g.DrawRectangle(Pens.Black, 214, j - 1, 18, 18);
                }
                if (imgHead == IMGF.UQNoteNS)
                    yHead = j + 7;
                ImgUtil.ImageDraw(g, imgHead, 220, yHead, 1f);
                i += 1;
            }
        }

        /// <summary>
        /// Clicks in the staff area set the staff note and clicks in the head column set the head;
        /// rows are 20 pixels tall from y 60, so y 95 gives (95 - 60) / 20 = 1, the second head.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            int x = e.X;
            int y = e.Y;

            // The unsigned casts fold each two-sided range test into one compare, because x - 50
            // becomes a huge value when x < 50; this accepts 50 <= x <= 80 and 50 <= y <= 114.
            if ((uint)(x - 50) <= 30 && (uint)(y - 50) <= 64)
            {
                // select staff position ---
                // 110 = y of the lowest line in UI
                int iLineOfY = (110 - y) / ChordUtil.gc_yStaffKey2 + 35;
                // The line index comes from y on the same scale as OnPaint and is then turned into
                // a staff note.
                m_iNoteStaff = ChordUtil.NoteOfIStaff(iLineOfY, 0);
                Invalidate();
            }
            else if ((uint)(x - 220) <= 20 && (uint)(y - 60) <= 140)
            {
                // select note head --- 
                m_flagsPerc = (byte)((y - 60) / 20);
                Invalidate();
            }
        }

        //---------------------------------------------------------------------------

        // PercMap mp - map to which to add, might be modified
        // iTrack = track to which this belongs, re save
        public bool ShowDlg(int iDrum, PercMap percMap, int iTrack)
        {
            // fill add combo from synth midi instruments not in use on this track

            m_fCancel = true;
            m_percMap = percMap;
            m_iTrack = iTrack;

            int dxCombo;

            // A drum index of zero or more edits that drum; a negative index adds a new drum
            // chosen from the combo.
            if (iDrum >= 0)
            {
                // EDIT
                // fill from existing map

                int iNoteMidi = percMap.MidiNoteOfDrum(iDrum);
                m_iNoteMidi = iNoteMidi;
                // Also fills m_flagsPerc by reference from the map.
                m_iNoteStaff = percMap.StaffNoteOfMidiNote(iNoteMidi, ref m_flagsPerc);
                // The MIDI note is shown one-based, so a stored 35 is displayed as 36.
                LabelDescription.Text = percMap.DrumName(iTrack, iDrum) +
                    " (MIDI note " + Convert.ToString(m_iNoteMidi + 1) + ")";
                LabelDescription.Visible = true;
            }
            else
            {
                // NEW
                // define new: create label, combo, selec 35 = acoustic bass drum

                m_iNoteStaff = 60; // C5 in UI
                m_flagsPerc = 0;   // quarter note
                // The selected combo item's data becomes the MIDI note of the new drum.
                SynthMgr.FillDrumNames(ComboNames, iTrack, true);
                UiCtrl.SetCtrlListIndex(ComboNames, 35);
                
				m_iNoteMidi = UiCtrl.ItemDataOfSelectedIndex(ComboNames);
                // Places the combo just right of its label and stretches it to the form's right
                // edge.
                dxCombo = LabelNames.Right;
                ComboNames.Location = new Point(dxCombo, 2);
                ComboNames.Size = new Size(ClientSize.Width - dxCombo, 21);
                LabelNames.Visible = true;
                ComboNames.Visible = true;
            }

            MDI.CenterWindowInMDI(this);

            ShowDialog();  // spin here

            // For a new drum, AddDrum appends a record with default staff note and head, which are
            // then overwritten with the chosen values before the map is saved.
            if (!m_fCancel)
            {
                if (iDrum < 0)
                    iDrum = percMap.AddDrum(m_iNoteMidi);
                percMap.SetStaffNoteOfDrum(iDrum, m_iNoteStaff, m_flagsPerc);
                percMap.SaveToTrack(m_iTrack);
            }

            return !m_fCancel;
        }

        private void AfterConstructed()
        {
			LocalizeGen.LocalizeForm(this);
        }

        private void Cancel_Click(Object sender, EventArgs e)
        {
            m_fCancel = true;
            Close();
        }

        private void OK_Click(Object sender, EventArgs e)
        {
            // The combo is visible only when adding, so only a new drum is checked against notes
            // already in the map.
            if (ComboNames.Visible)
            {
                int iNewTrackProgram = UiCtrl.ItemDataOfSelectedIndex(ComboNames);
                if (m_percMap.DrumOfMidiNote(iNewTrackProgram) >= 0)
                {
                    // dup found in percussion map
                    ErrMgr.MsgWarning0("The selected instrument already exists on the palette.");
                    // Returning without Close keeps the dialog open with m_fCancel still true.
                    return;
                }
                else
                    m_iNoteMidi = iNewTrackProgram;
            }

            m_fCancel = false;
            Close();
        }
    }
}
