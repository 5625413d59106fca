/*
 * Lets the user pick how chord or note labels are added to a track, or whether all labels are
 * removed. A caller passes its current choices by reference to ShowDlg, which loads them into
 * three radio buttons and two check boxes, shows the form modally, and writes the choices back
 * only when the dialog was not cancelled. UpdateCtrls runs on load and after each click, showing
 * the check boxes only where they apply.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AsBase;
using addUtil;

namespace astudio
{
	/// <summary>
	/// Summary description for DlgAddChordLabelsOptions.
	/// </summary>
	public class DlgAddChordLabelsOptions : System.Windows.Forms.Form
	{
		/// <summary>
		/// These values are what callers pass and receive through ShowDlg's iOption argument.
		/// </summary>
		private const int OptionAddMatchingNotes = 0;
		private const int OptionAddPerMeasure = 1;
		private const int OptionRemoveAll = 2;

		private System.Windows.Forms.RadioButton Option_RemoveAll;
		private System.Windows.Forms.RadioButton Option_AddChords;
		private System.Windows.Forms.RadioButton Option_AddPerMeasure;
		private System.Windows.Forms.CheckBox CheckSingleNotes;
		private System.Windows.Forms.CheckBox CheckKeyOfC;
		private System.Windows.Forms.Button CmdOK;
		private System.Windows.Forms.Button CmdCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Reset to false before each ShowDialog and set only by the Cancel handler, so closing
		/// through OK leaves it false.
		/// </summary>
		private bool m_fCancel;
		
		public DlgAddChordLabelsOptions()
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
				if(components != null)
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
            this.Option_RemoveAll = new System.Windows.Forms.RadioButton();
            this.Option_AddPerMeasure = new System.Windows.Forms.RadioButton();
            this.Option_AddChords = new System.Windows.Forms.RadioButton();
            this.CheckSingleNotes = new System.Windows.Forms.CheckBox();
            this.CmdOK = new System.Windows.Forms.Button();
            this.CheckKeyOfC = new System.Windows.Forms.CheckBox();
            this.CmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Option_RemoveAll
            // 
            this.Option_RemoveAll.Location = new System.Drawing.Point(12, 12);
            this.Option_RemoveAll.Name = "Option_RemoveAll";
            this.Option_RemoveAll.Size = new System.Drawing.Size(527, 25);
            this.Option_RemoveAll.TabIndex = 0;
            this.Option_RemoveAll.Text = "Remove all labels from this track";
            this.Option_RemoveAll.Click += new System.EventHandler(this.Option_Click);
            // 
            // Option_AddPerMeasure
            // 
            this.Option_AddPerMeasure.Location = new System.Drawing.Point(12, 62);
            this.Option_AddPerMeasure.Name = "Option_AddPerMeasure";
            this.Option_AddPerMeasure.Size = new System.Drawing.Size(535, 25);
            this.Option_AddPerMeasure.TabIndex = 2;
            this.Option_AddPerMeasure.Text = "Add one label per measure based on all notes that occur within that measure";
            this.Option_AddPerMeasure.Click += new System.EventHandler(this.Option_Click);
            // 
            // Option_AddChords
            // 
            this.Option_AddChords.Location = new System.Drawing.Point(12, 37);
            this.Option_AddChords.Name = "Option_AddChords";
            this.Option_AddChords.Size = new System.Drawing.Size(527, 25);
            this.Option_AddChords.TabIndex = 1;
            this.Option_AddChords.Text = "Add labels where 3 or more notes of the same duration occur at the same time";
            this.Option_AddChords.Click += new System.EventHandler(this.Option_Click);
            // 
            // CheckSingleNotes
            // 
            this.CheckSingleNotes.Location = new System.Drawing.Point(12, 93);
            this.CheckSingleNotes.Name = "CheckSingleNotes";
            this.CheckSingleNotes.Size = new System.Drawing.Size(443, 25);
            this.CheckSingleNotes.TabIndex = 3;
            this.CheckSingleNotes.Text = "Add labels for individual notes as well";
            this.CheckSingleNotes.Click += new System.EventHandler(this.CheckSingleNotes_Click);
            // 
            // CheckKeyOfC
            // 
            this.CheckKeyOfC.Location = new System.Drawing.Point(12, 118);
            this.CheckKeyOfC.Name = "CheckKeyOfC";
            this.CheckKeyOfC.Size = new System.Drawing.Size(443, 25);
            this.CheckKeyOfC.TabIndex = 5;
            this.CheckKeyOfC.Text = "Name labels as if track was in the key of C-Major";
            // 
            // CmdOK
            // 
            this.CmdOK.Location = new System.Drawing.Point(295, 155);
            this.CmdOK.Name = "CmdOK";
            this.CmdOK.Size = new System.Drawing.Size(74, 25);
            this.CmdOK.TabIndex = 4;
            this.CmdOK.Text = "OK";
            this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
            // 
            // CmdCancel
            // 
            this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CmdCancel.Location = new System.Drawing.Point(375, 155);
            this.CmdCancel.Name = "CmdCancel";
            this.CmdCancel.Size = new System.Drawing.Size(74, 25);
            this.CmdCancel.TabIndex = 6;
            this.CmdCancel.Text = "Cancel";
            this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
            // 
            // DlgAddChordLabelsOptions
            // 
            this.AcceptButton = this.CmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CmdCancel;
            this.ClientSize = new System.Drawing.Size(461, 185);
            this.ControlBox = false;
            this.Controls.Add(this.CmdCancel);
            this.Controls.Add(this.CheckKeyOfC);
            this.Controls.Add(this.Option_RemoveAll);
            this.Controls.Add(this.Option_AddPerMeasure);
            this.Controls.Add(this.Option_AddChords);
            this.Controls.Add(this.CheckSingleNotes);
            this.Controls.Add(this.CmdOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgAddChordLabelsOptions";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Add chord / note labels";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Returns true when the user confirmed. Any iOption outside 0..2 selects the per-measure
		/// option, so the value written back is always one of the three constants.
		/// </summary>
		public bool ShowDlg(ref int iOption, ref bool fIndividualNotes, ref bool fNameAsIfKeyOfC)
		{
			switch(iOption)
			{
			case OptionRemoveAll:
				Option_RemoveAll.Checked = true;
				break;
			case OptionAddMatchingNotes:
				Option_AddChords.Checked = true;
				break;
			case OptionAddPerMeasure:
			default:
				Option_AddPerMeasure.Checked = true;
				break;
			}

			UiCtrl.SetCheckBox(CheckSingleNotes, fIndividualNotes);
			UiCtrl.SetCheckBox(CheckKeyOfC, fNameAsIfKeyOfC);
			
			// Must run after the check boxes are loaded, because visibility depends on both radio
			// and check box state.
			UpdateCtrls();
			
			MDI.CenterWindowInMDI(this);
			m_fCancel = false;
			ShowDialog();
			
			if (!m_fCancel)
			{
				if (Option_RemoveAll.Checked)
					iOption = OptionRemoveAll;
				else
					iOption = Option_AddChords.Checked ? OptionAddMatchingNotes : OptionAddPerMeasure;
					
				// Both check boxes are read back even when UpdateCtrls has hidden them, keeping
				// whatever state they last held.
				fIndividualNotes = UiCtrl.TestCheckBox(CheckSingleNotes);
                fNameAsIfKeyOfC = UiCtrl.TestCheckBox(CheckKeyOfC);
			}
			
			return !m_fCancel;
		}
		
		private void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);

		}

		private void CmdOK_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void CmdCancel_Click(object sender, System.EventArgs e)
		{
			m_fCancel = true;
			Close();
		}

		private void Option_Click(object sender, System.EventArgs e)
		{
			UpdateCtrls();
		}

		private void CheckSingleNotes_Click(object sender, System.EventArgs e)
		{
			UpdateCtrls();
		}
		
		/// <summary>
		/// The key-of-C box shows only when chord labels are chosen and individual notes are
		/// checked, e.g. per-measure hides both boxes.
		/// </summary>
		private void UpdateCtrls()
		{
			bool fEnableCheckBox = Option_AddChords.Checked;
			CheckSingleNotes.Visible = fEnableCheckBox;
			CheckKeyOfC.Visible = fEnableCheckBox && UiCtrl.TestCheckBox(CheckSingleNotes);
		}
	}
}
