/*
 * Modal dialog that changes the song's tempo in one of three ways: it can scale all tempo events
 * by a slider percentage, replace them with one constant tempo typed in beats per minute, or
 * insert a tempo change for all tracks at the current position. ShowDlg opens it. It first flushes
 * any active automation, then lays out the controls and picks the default mode from whether the
 * tempo is already constant. Radio and slider changes run UpdateControls, which switches which
 * controls are visible and invalidates the note image area that OnPaint fills. CmdOK_Click applies
 * the chosen change and closes the dialog only when that step succeeds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AsBase;

namespace astudio
{
	public class DlgChangeTempo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelPrompt;
		private System.Windows.Forms.TextBox TextTempo;
		private System.Windows.Forms.RadioButton radioConst;
		private System.Windows.Forms.RadioButton radioVariable;
		private System.Windows.Forms.RadioButton radioInsert;
		private System.Windows.Forms.Label labelWarning;
		private System.Windows.Forms.Button CmdOK;
		private System.Windows.Forms.Button CmdCancel;
		private System.Windows.Forms.TextBox TextPercent;
		private System.Windows.Forms.Label labelBeat;
		private System.Windows.Forms.TrackBar trackPercent;
		private System.ComponentModel.Container components = null;

		private Rectangle	m_rcBeat;		// Area above the Tempo text box, to show note type
		/// <summary>
		/// Beat length read from Core.NlenTempoBeat in ShowDlg; OnPaint turns it into an image
		/// offset.
		/// </summary>
		private int			m_nlenTempoBeat;

		public DlgChangeTempo()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Stops focus moving onto the slider from raising validation on the control being
			// left.
			trackPercent.CausesValidation = false;
		}

		#region Dispose

		// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.labelPrompt = new System.Windows.Forms.Label();
			this.TextTempo = new System.Windows.Forms.TextBox();
			this.radioConst = new System.Windows.Forms.RadioButton();
			this.radioVariable = new System.Windows.Forms.RadioButton();
			this.radioInsert = new System.Windows.Forms.RadioButton();
			this.labelWarning = new System.Windows.Forms.Label();
			this.CmdOK = new System.Windows.Forms.Button();
			this.CmdCancel = new System.Windows.Forms.Button();
			this.TextPercent = new System.Windows.Forms.TextBox();
			this.labelBeat = new System.Windows.Forms.Label();
			this.trackPercent = new System.Windows.Forms.TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.trackPercent)).BeginInit();
			this.SuspendLayout();
			// 
			// labelWarning
			// 
			this.labelWarning.AutoSize = true;
			this.labelWarning.Location = new System.Drawing.Point(9, 9);
			this.labelWarning.Name = "labelWarning";
			this.labelWarning.Size = new System.Drawing.Size(204, 13);
			this.labelWarning.TabStop = false;
			this.labelWarning.Text = "Song\'s tempo currently changes over time";
			// 
			// radioVariable
			// 
			this.radioVariable.AutoSize = true;
			this.radioVariable.Location = new System.Drawing.Point(12, 34);
			this.radioVariable.Name = "radioVariable";
			this.radioVariable.Size = new System.Drawing.Size(207, 17);
			this.radioVariable.TabIndex = 0;
			this.radioVariable.Text = "Change the entire song\'s tempo by a percentage";
			this.radioVariable.UseVisualStyleBackColor = true;
			this.radioVariable.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// trackPercent
			// 
			this.trackPercent.LargeChange = 10;
			this.trackPercent.Location = new System.Drawing.Point(31, 57);
			this.trackPercent.Maximum = 200;
			this.trackPercent.Name = "trackPercent";
			this.trackPercent.Size = new System.Drawing.Size(207, 45);
			this.trackPercent.SmallChange = 5;
			this.trackPercent.TabIndex = 1;
			this.trackPercent.TickFrequency = 10;
			this.trackPercent.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.trackPercent.Value = 100;
			this.trackPercent.Scroll += new System.EventHandler(this.trackPercent_Scroll);
			// 
			// TextPercent
			// 
			this.TextPercent.Location = new System.Drawing.Point(244, 66);
			this.TextPercent.Name = "TextPercent";
			this.TextPercent.Size = new System.Drawing.Size(60, 20);
			this.TextPercent.TabIndex = 2;
			// 
			// radioConst
			// 
			this.radioConst.AutoSize = true;
			this.radioConst.Location = new System.Drawing.Point(12, 108);
			this.radioConst.Name = "radioConst";
			this.radioConst.Size = new System.Drawing.Size(198, 17);
			this.radioConst.TabIndex = 3;
			this.radioConst.Text = "Change the entire song\'s tempo to be constant";
			this.radioConst.UseVisualStyleBackColor = true;
			this.radioConst.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// radioInsert
			// 
			this.radioInsert.AutoSize = true;
			this.radioInsert.Location = new System.Drawing.Point(12, 125);
			this.radioInsert.Name = "radioInsert";
			this.radioInsert.Size = new System.Drawing.Size(207, 17);
			this.radioInsert.TabIndex = 4;
			this.radioInsert.Text = "Insert a tempo change for all tracks at the current location";
			this.radioInsert.UseVisualStyleBackColor = true;
			this.radioInsert.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// labelPrompt
			// 
			this.labelPrompt.AutoSize = true;
			this.labelPrompt.Location = new System.Drawing.Point(80, 149);
			this.labelPrompt.Name = "labelPrompt";
			this.labelPrompt.Size = new System.Drawing.Size(158, 13);
			this.labelPrompt.TabStop = false;
			this.labelPrompt.Text = "Enter tempo in Beats per Minute";
			// 
			// TextTempo
			// 
			this.TextTempo.Location = new System.Drawing.Point(244, 146);
			this.TextTempo.Name = "TextTempo";
			this.TextTempo.Size = new System.Drawing.Size(60, 20);
			this.TextTempo.TabIndex = 5;
			// 
			// labelBeat
			// 
			this.labelBeat.AutoSize = true;
			this.labelBeat.Location = new System.Drawing.Point(102, 179);
			this.labelBeat.Name = "labelBeat";
			this.labelBeat.Size = new System.Drawing.Size(120, 13);
			this.labelBeat.TabStop = false;
			this.labelBeat.Text = "where each beat is";
			// 
			// CmdOK
			// 
			this.CmdOK.Location = new System.Drawing.Point(127, 219);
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
			this.CmdCancel.Location = new System.Drawing.Point(219, 219);
			this.CmdCancel.Name = "CmdCancel";
			this.CmdCancel.Size = new System.Drawing.Size(85, 27);
			this.CmdCancel.TabIndex = 7;
			this.CmdCancel.Text = "Cancel";
			this.CmdCancel.UseVisualStyleBackColor = true;
			this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
			// 
			// DlgChangeTempo
			// 
			this.AcceptButton = this.CmdOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CmdCancel;
			this.ClientSize = new System.Drawing.Size(316, 260);
			this.ControlBox = false;
			this.Controls.Add(this.labelBeat);
			this.Controls.Add(this.TextPercent);
			this.Controls.Add(this.CmdCancel);
			this.Controls.Add(this.CmdOK);
			this.Controls.Add(this.labelWarning);
			this.Controls.Add(this.radioInsert);
			this.Controls.Add(this.radioVariable);
			this.Controls.Add(this.radioConst);
			this.Controls.Add(this.trackPercent);
			this.Controls.Add(this.TextTempo);
			this.Controls.Add(this.labelPrompt);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgChangeTempo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Change song\'s tempo";
			((System.ComponentModel.ISupportInitialize)(this.trackPercent)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion		// Component_Designer_generated_code

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs epaint) 
        {
			base.OnPaint(epaint);
			// Redraws only when the update region touches the note area, which UpdateControls
			// invalidates on every change.
			if (PageMgr.DoesPaintUpdateInclude(epaint,m_rcBeat)) 
            {
                Graphics graph = epaint.Graphics;
                graph.FillRectangle(SystemBrushes.Control, m_rcBeat);
                // Each step of beat length moves two images along from UHalfNote: a length of 1
                // draws UHalfNote itself, and a length of 2 draws the image two past it.
                int wOffset = m_nlenTempoBeat * 2 - 2;
                ImgUtil.ImageDraw(graph, 
                    IMGF.UHalfNote + wOffset, 
                    m_rcBeat.Left,
                    m_rcBeat.Top + 28, 1F);
			}
		}

		#region Dlg_public_methods

		public void ShowDlg() {
			if (Autom.Active() != null)  // unflushed Undo
                Autom.Active().Flush();

			m_nlenTempoBeat = Core.NlenTempoBeat();
			if (SeqMgr.IsTempoConst())  // move everything up to hide 'warning' line
            {
				// With the design-time layout dy is 108 - 9 = 99, so radioConst moves to where the
				// warning label was and the client height shrinks from 260 to 161.
				int dy = this.radioConst.Location.Y - this.labelWarning.Location.Y;
				this.labelWarning.Visible = false;
				this.radioVariable.Visible = false;
				this.radioConst.Top = this.radioConst.Top - dy;
				this.radioInsert.Top = this.radioInsert.Top - dy;
				this.labelPrompt.Top = this.labelPrompt.Top - dy;
				this.TextTempo.Top = this.TextTempo.Top - dy;
				this.CmdOK.Top = this.CmdOK.Top - dy;
				this.CmdCancel.Top = this.CmdCancel.Top - dy;
				// reduce the size of the dialog box to eliminate extra space at the bottom
				Size sizeOld = this.ClientSize;
				Size size = new Size(this.ClientSize.Width, sizeOld.Height - dy);
				this.ClientSize = size;
				this.radioConst.Checked = true;
			}
			else
				this.radioVariable.Checked = true;

			// The beat label and the note rectangle are placed from the controls' final positions,
			// so this must come after the shift above; MDI scaling keeps the offsets in step with
			// the display.
			Point p = new Point(this.labelPrompt.Left + MDI.ScaleX(60), 
                this.labelPrompt.Top + MDI.ScaleY(38));
			this.labelBeat.Location = p;
			this.m_rcBeat.Y = this.TextTempo.Top + 26;
			this.m_rcBeat.X = this.TextTempo.Left + MDI.ScaleX(10);
			Size size2 = new Size(MDI.ScaleX(24), MDI.ScaleY(36));
			this.m_rcBeat.Size = size2;
			// The slider is reset to 100, the neutral value that reads "no change".
			this.trackPercent.Minimum = 0;
			this.trackPercent.Maximum = 200;
			this.trackPercent.Value = 100;
			this.UpdateControls();

			// Time to display the Dialog
			this.ShowDialog();
		}

		#endregion		// Dlg_public_methods

		private void UpdateControls() {
			bool fNotASongPercentage = (this.radioVariable.Checked == false);
			this.labelPrompt.Visible = fNotASongPercentage;
			this.TextTempo.Visible = fNotASongPercentage;
			this.trackPercent.Visible = (this.radioVariable.Checked == true);
			this.TextPercent.Visible = (this.radioVariable.Checked == true);
			// At 100 the caption reads "no change"; otherwise the value is shown as a percentage,
			// for example 150 reads "150%".
			if (this.trackPercent.Value == 100)
				this.TextPercent.Text = "no change";
			else
				this.TextPercent.Text = Convert.ToString((int)trackPercent.Value) + "%";
			// Makes OnPaint redraw the note image after any change.
			this.Invalidate(this.m_rcBeat);
		}

		#region Handlers

		private void CmdOK_Click(object sender, System.EventArgs e)
		{

			bool fTrue = true;
			// In every branch, a failed step returns early and leaves the dialog open so the entry
			// can be corrected.
			if (this.radioConst.Checked == fTrue) 
            {
				// Set a constant tempo for the whole song - accepts floating-point tempos
				if (!g.Core.SetTempoString(TextTempo.Text))
					return;
			}
			else if (this.radioVariable.Checked == true) 
            {
				// Make a percentage change to the song's INTERNAL CHANNEL tempo events
				double nPercent = trackPercent.Value;
				// A slider at 0 would divide by zero, so it is clamped to .01. The call receives
				// the inverse ratio: 200% passes 0.5 and 50% passes 2.
				if (nPercent <= 0) 
					nPercent = .01;
				if (!SeqMgr.ChangeTempo(100 / nPercent))
					return;
			}
			else 
            {
				// Insert a tempo event in all tracks at the position of the Seeker - integers only
				int wNewTempo = g.Core.ValidateTempoString(TextTempo.Text);
				if (wNewTempo <= 0)
					return;
				// The whole-number tempo is converted to microseconds per quarter note and stored
				// at the current tick position.
				int wUsecPerQNote = SeqMgr.ConvertTempoBpqToUsecPerQNote(wNewTempo);
				int tk = PosMgr.GetPosTicks();
				SeqMgr.SetTempoAt(tk, wUsecPerQNote);
				Core.UpdateAutom();	// Real-time: update effect
			}
			// update position because tempo affects "absolute time" display
			PosMgr.UpdatePosition(false);
			Close();
		}

		private void CmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		
		private void radio_CheckedChanged(object sender, System.EventArgs e) {
			UpdateControls();
		}

		private void trackPercent_Scroll(object sender, System.EventArgs e) {
			UpdateControls();
		}
		#endregion
	} // end class DlgChangeTempo
} // end namespace
