/*
 * Lets the user choose a key by mode and root note, or any key, and previews the matching key
 * signature. Selecting a root note recomputes m_iKey through ChordUtil.KeyOfModeRoot from both
 * combos' item data and redraws at once. OnPaint redraws from the same field, so the preview
 * survives repaints. DrawKeySig turns the key into its relative major and draws a strip of sharps
 * or flats from a bitmap resource.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AsBase;
using addUtil;

namespace astudio
{
	public partial class DlgKeySig : System.Windows.Forms.Form
	{
		private const int IdbSharpsUsed = 71;
		private const int IdbFlatsUsed = 72;

		private System.Windows.Forms.ComboBox ComboRootNote;
		private System.Windows.Forms.ComboBox ComboMode;
		private System.Windows.Forms.Button CmdOK;
		private System.Windows.Forms.CheckBox CheckAllTracks;
		private System.Windows.Forms.CheckBox CheckMatchAnyKey;

		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Starts at 0 until a root note selection sets it; DrawKeySig reads it on every paint.
        /// </summary>
        private int m_iKey;
						
        public DlgKeySig()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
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
            this.ComboRootNote = new System.Windows.Forms.ComboBox();
            this.ComboMode = new System.Windows.Forms.ComboBox();
            this.CmdOK = new System.Windows.Forms.Button();
            this.CheckAllTracks = new System.Windows.Forms.CheckBox();
            this.CheckMatchAnyKey = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // ComboRootNote
            // 
            this.ComboRootNote.FormattingEnabled = true;
            this.ComboRootNote.Location = new System.Drawing.Point(83, 12);
            this.ComboRootNote.Name = "ComboRootNote";
            this.ComboRootNote.Size = new System.Drawing.Size(70, 21);
            this.ComboRootNote.TabIndex = 0;
            this.ComboRootNote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboRootNote.SelectedIndexChanged += new System.EventHandler(this.ComboRootNote_SelectedIndexChanged);
            // 
            // ComboMode
            // 
            this.ComboMode.FormattingEnabled = true;
            this.ComboMode.Location = new System.Drawing.Point(7, 12);
            this.ComboMode.Name = "ComboMode";
            this.ComboMode.Size = new System.Drawing.Size(70, 21);
            this.ComboMode.TabIndex = 1;
            this.ComboMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboMode.SelectedIndexChanged += new System.EventHandler(this.ComboMode_SelectedIndexChanged);
            // 
            // CmdOK
            // 
            this.CmdOK.Location = new System.Drawing.Point(159, 65);
            this.CmdOK.Name = "CmdOK";
            this.CmdOK.Size = new System.Drawing.Size(70, 25);
            this.CmdOK.TabIndex = 2;
            this.CmdOK.Text = "OK";
            this.CmdOK.UseVisualStyleBackColor = true;
            this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
            // 
            // CheckAllTracks
            // 
            this.CheckAllTracks.AutoSize = true;
            this.CheckAllTracks.Location = new System.Drawing.Point(9, 43);
            this.CheckAllTracks.Name = "CheckAllTracks";
            this.CheckAllTracks.Size = new System.Drawing.Size(148, 17);
            this.CheckAllTracks.TabIndex = 3;
            this.CheckAllTracks.Text = "Apply change to all tracks";
            this.CheckAllTracks.UseVisualStyleBackColor = true;
            // 
            // CheckMatchAnyKey
            // 
            this.CheckMatchAnyKey.AutoSize = true;
            this.CheckMatchAnyKey.Location = new System.Drawing.Point(9, 43);
            this.CheckMatchAnyKey.Name = "CheckMatchAnyKey";
            this.CheckMatchAnyKey.Size = new System.Drawing.Size(148, 17);
            this.CheckMatchAnyKey.TabIndex = 3;
            this.CheckMatchAnyKey.Text = "Match Any Key";
            this.CheckMatchAnyKey.UseVisualStyleBackColor = true;
            this.CheckMatchAnyKey.CheckedChanged += new System.EventHandler(this.CheckMatchAnyKey_CheckedChanged);
            // 
            // DlgKeySig
            // 
            this.AcceptButton = this.CmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(237, 96);
            this.ControlBox = false;
            this.Controls.Add(this.CheckAllTracks);
            this.Controls.Add(this.CheckMatchAnyKey);
            this.Controls.Add(this.CmdOK);
            this.Controls.Add(this.ComboMode);
            this.Controls.Add(this.ComboRootNote);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DlgKeySig";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

		protected override void OnPaint(PaintEventArgs epaint)
		{
			DrawKeySig(epaint.Graphics);
			base.OnPaint(epaint);
		}
		
		/// <summary>
		/// The box sits at CmdOK's left edge and the root combo's top, sized 68x46 from the 56x42
		/// target plus margins.
		/// </summary>
		private void DrawKeySig(Graphics canvas)
		{
			// Get relative major.
			int iRelative = ChordUtil.RelativeMajor(m_iKey);

			Rectangle rectTarget = new Rectangle(0,0,56,42);
			Rectangle rectImg = rectTarget;
			Rectangle rectBack = new Rectangle(CmdOK.Left, ComboRootNote.Top, rectTarget.Width + 12, rectTarget.Height + 4);
			
			canvas.FillRectangle(Brushes.White, rectBack);
			canvas.DrawRectangle(Pens.Black, rectBack);
				
			// A relative major of 0 leaves the box empty, with no sharps or flats.
			if (iRelative != 0)
			{
				// Inset 7.
				rectBack.Inflate(-7, -2);
				
				// Each accidental takes 8 pixels, so for example -3 gives a 24-pixel slice of the
				// sharps bitmap drawn 1:1 into the inset box.
				rectImg.Width = Math.Abs(iRelative) << 3;
				rectBack.Width = rectImg.Width;

				int iBmp;
				
				if (iRelative < 0)
					iBmp = IdbSharpsUsed;
				else
					iBmp = IdbFlatsUsed;
					
				canvas.DrawImage(ImgUtil.ImageRsrc(iBmp), rectBack, rectImg, GraphicsUnit.Pixel);
			}
		}

		private void ComboRootNote_SelectedIndexChanged(object sender, EventArgs e)
		{
			m_iKey = ChordUtil.KeyOfModeRoot(UiCtrl.ItemDataOfSelectedIndex(ComboMode), UiCtrl.ItemDataOfSelectedIndex(ComboRootNote));
			
			// Draws immediately instead of waiting for a paint; the Graphics is disposed right
			// after.
			Graphics canvas = CreateGraphics();
			DrawKeySig(canvas);
			canvas.Dispose();
		}

		private void CmdOK_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void CheckMatchAnyKey_CheckedChanged(object sender, EventArgs e)
		{
			bool fAnyKey = UiCtrl.TestCheckBox(CheckMatchAnyKey);
			// When any key matches, both combos are hidden because no specific key applies.
			ComboMode.Visible = !fAnyKey;
			ComboRootNote.Visible = !fAnyKey;
		}
	}
}
