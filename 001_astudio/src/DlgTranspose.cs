/*
 * A modal transpose dialog that takes a step count between -36 and 36, or, in invert mode, a pivot
 * note from a list, plus a chromatic or diatonic choice. ShowDlg loads the caller's values, runs
 * the dialog, and copies the results back only when it was not cancelled. UpdateControls refills
 * the note list and the caption whenever the option buttons change.
 */
using AsBase;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace astudio
{
	/// <summary>
	/// Transpose dialog box.
	/// </summary>
	public class DlgTranspose : Form
	{
		private ComboBox Note;
		private Button OK;
		private Button Cancel;
		private TextBox StepsText;
		private Label StepsLabel;
		private RadioButton OptionChromatic;
		private RadioButton OptionDiatonic;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public static int DLGTRANSPOSE_Diatonic = 1;
		public static int DLGTRANSPOSE_Invert = 2;
		public static int DLGTRANSPOSE_EvenIfInsertionPoint = 4;
		private bool m_fCancel = false;
		private int m_cSteps;
		private int m_flags;
		private int m_iKey;

		public DlgTranspose()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			AfterConstructed();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Note = new System.Windows.Forms.ComboBox();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.StepsText = new System.Windows.Forms.TextBox();
			this.StepsLabel = new System.Windows.Forms.Label();
			this.OptionChromatic = new System.Windows.Forms.RadioButton();
			this.OptionDiatonic = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// Note
			// 
			this.Note.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Note.Location = new System.Drawing.Point(235, 8);
			this.Note.Name = "Note";
			this.Note.Size = new System.Drawing.Size(122, 21);
			this.Note.TabIndex = 5;
			// 
			// OK
			// 
			this.OK.Location = new System.Drawing.Point(146, 143);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(96, 25);
			this.OK.TabIndex = 4;
			this.OK.Text = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// Cancel
			// 
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(251, 143);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(96, 25);
			this.Cancel.TabIndex = 3;
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// StepsText
			// 
			this.StepsText.Location = new System.Drawing.Point(235, 8);
			this.StepsText.Name = "StepsText";
			this.StepsText.Size = new System.Drawing.Size(96, 20);
			this.StepsText.TabIndex = 0;
			this.StepsText.Leave += new System.EventHandler(StepsText_LostFocus);
			// 
			// StepsLabel
			// 
			this.StepsLabel.Location = new System.Drawing.Point(16, 16);
			this.StepsLabel.Name = "StepsLabel";
			this.StepsLabel.Size = new System.Drawing.Size(203, 66);
			this.StepsLabel.TabIndex = 1;
			// 
			// OptionChromatic
			// 
			this.OptionChromatic.AutoSize = true;
			this.OptionChromatic.Location = new System.Drawing.Point(8, 96);
			this.OptionChromatic.Name = "OptionChromatic";
			this.OptionChromatic.Size = new System.Drawing.Size(264, 17);
			this.OptionChromatic.TabIndex = 6;
			this.OptionChromatic.TabStop = true;
			this.OptionChromatic.Text = "Chromatic - use this when changing to another key";
			this.OptionChromatic.UseVisualStyleBackColor = true;
			this.OptionChromatic.Click += new System.EventHandler(OptionClick);
			// 
			// OptionDiatonic
			// 
			this.OptionDiatonic.AutoSize = true;
			this.OptionDiatonic.Location = new System.Drawing.Point(8, 119);
			this.OptionDiatonic.Name = "OptionDiatonic";
			this.OptionDiatonic.Size = new System.Drawing.Size(299, 17);
			this.OptionDiatonic.TabIndex = 7;
			this.OptionDiatonic.TabStop = true;
			this.OptionDiatonic.Text = "Diatonic - use this when shifting notes within the same key";
			this.OptionDiatonic.UseVisualStyleBackColor = true;
			this.OptionDiatonic.Click += new System.EventHandler(OptionClick);
			// 
			// DlgTranspose
			// 
			this.AcceptButton = this.OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(359, 175);
			this.ControlBox = false;
			this.Controls.Add(this.OptionDiatonic);
			this.Controls.Add(this.OptionChromatic);
			this.Controls.Add(this.Note);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.StepsText);
			this.Controls.Add(this.StepsLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgTranspose";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Transpose";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void AfterConstructed() {
			LocalizeGen.LocalizeForm(this);
		}

		/// <summary>
		/// cSteps and flags are written back only on OK. Cancel sets m_fCancel, and every other way
		/// of closing leaves it false.
		/// </summary>
		public bool ShowDlg(ref int cSteps, int iKey, ref int flags) {
			m_flags = flags;
			m_iKey = iKey;
			m_cSteps = cSteps;
			if (0 != (m_flags & DLGTRANSPOSE_Invert)) {
				StepsText.Visible = false;
				Note.Visible = true;
			} else {
				StepsText.Text = Convert.ToString(cSteps);
				StepsText.Visible = true;
				Note.Visible = false;
			}
			if ((flags & DLGTRANSPOSE_Diatonic) != 0) {
				OptionDiatonic.Checked = true;
			} else {
				OptionChromatic.Checked = true;
			}
			UpdateControls();
			MDI.CenterWindowInMDI(this);
			m_fCancel = false;
			ShowDialog();
			if (!m_fCancel) {
				cSteps = m_cSteps;
				flags = m_flags;
			}
			return !m_fCancel;
		}

		private void Cancel_Click(object sender, EventArgs e) {
			m_fCancel = true;
			Close();
		}

		private void OptionClick(object sender, EventArgs e) {
			UpdateControls();
		}

		public void UpdateControls() {
			int iStrId;
			int fChromatic = 1;
			// Notes are listed chromatically unless the dialog is in invert mode with Diatonic
			// checked.
			if (((m_flags & DLGTRANSPOSE_Invert)) != 0 && OptionDiatonic.Checked) {
				fChromatic = 0;
			}
			ChordUtil.FillNoteNames(Note, m_iKey, fChromatic);
			if ((m_flags & DLGTRANSPOSE_Invert) != 0) {
				// In invert mode m_cSteps holds the item data of the pivot note, not a step count.
				UiCtrl.SetListIndexOfItemData(Note, m_cSteps);
				UiCtrl.SetCtrlCaption(StepsLabel,
					"Select note that is to be the midpoint\r\nof the inversion");
			} else {
				iStrId = 314; //This seems to be the only way to preserve the line breaks
				if (OptionDiatonic.Checked)
					iStrId = 315;
				UiCtrl.SetCtrlCaption(StepsLabel,
					RsrcUtl.StringRsrc0(iStrId));
			}
		}

		/// <summary>
		/// An invalid or empty step count keeps the dialog open. Otherwise the Diatonic bit in
		/// m_flags follows the option buttons.
		/// </summary>
		private void OK_Click(object sender, EventArgs e) {
			if (ValidateSteps()) {
				if (0 != (m_flags & DLGTRANSPOSE_Invert)) {
					m_cSteps = UiCtrl.ItemDataOfSelectedIndex(Note);
				}
				if (OptionDiatonic.Checked) {
					m_flags |= DLGTRANSPOSE_Diatonic;
				} else {
					m_flags &= ~DLGTRANSPOSE_Diatonic;
				}
				Close();
			}
		}

		private void StepsText_LostFocus(object sender, EventArgs e) {
			// Validation is skipped when focus moved to Cancel, so an invalid entry cannot block
			// cancelling.
			if (ActiveControl != (Control)Cancel) {
				ValidateSteps();
			}
		}

		private Boolean ValidateSteps() {
			int steps;

			if ((m_flags & DLGTRANSPOSE_Invert) != 0) {
				return true;
			}
			// Empty text returns false. A number below -36 counts as rejected: focus goes back to
			// the box and false is returned.
			if (!String.IsNullOrEmpty(StepsText.Text)) {
				steps = (int)UiPrompt.ValidNumber(StepsText.Text, -36, 36);
				m_cSteps = steps;
				if (steps < -36) {
					UiCtrl.SetCtrlFocus(StepsText);
				} else {
					return true;
				}
			}
			return false;
		}
	}
}
