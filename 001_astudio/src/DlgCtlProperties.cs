/*
 * A modal dialog where the user picks a slider control's style and color by clicking a strip
 * image, and sets its sensitivity. ShowDlg turns the caller's style/image pair into a UI style row
 * and color column. Clicks turn those back into a pair and update the preview slider. Paint frames
 * the current picks. OK stores the slider value. Cancel raises a flag so ShowDlg leaves the ref
 * arguments untouched.
 */
namespace astudio
{
	/// <summary>
	/// Summary description for DlgCtlProperties.
	/// </summary>
	public class DlgCtlProperties : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox Picture1;
		private asUiCtrls.Slider SliderSensitivity;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Label Label4;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Label Label1;

		///<summary>
		/// Required designer variable.
		///</summary>
		private System.ComponentModel.Container components = null;
		private bool m_fCancel;
		private int m_iCtlStyle;
		private int m_iCtlImage;
		private int m_iUiStyle;
		private int m_iUiColor;
		private bool m_fDialOk;
		private int m_iSensitivity;

		public DlgCtlProperties()
		{
			bool f = false;
			// If InitializeComponent or AfterConstructed throws, f stays false and the half-built
			// form is disposed before the exception propagates.
			try
			{
				InitializeComponent();
				AfterConstructed();
				f = true;
			}
			finally
			{
				if (f == false)
				{
					Dispose(true);
				}
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgCtlProperties));
			this.Picture1 = new System.Windows.Forms.PictureBox();
			this.SliderSensitivity = new asUiCtrls.Slider();
			this.Cancel = new System.Windows.Forms.Button();
			this.OK = new System.Windows.Forms.Button();
			this.Label4 = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.Label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Picture1
			// 
			this.Picture1.Name = "Picture1";
			this.Picture1.TabIndex = 7;
			this.Picture1.Location = new System.Drawing.Point(105, 40);
			this.Picture1.Size = new System.Drawing.Size(232, 68);
			this.Picture1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Picture1.Image = ((System.Drawing.Image)(resources.GetObject("Picture1.Image")));
			this.Picture1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.Picture1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Picture1_MouseDown);
			this.Picture1.Paint += new System.Windows.Forms.PaintEventHandler(this.Picture1_Paint);
			// 
			// SliderSensitivity
			// 
			this.SliderSensitivity.Name = "SliderSensitivity";
			this.SliderSensitivity.TabIndex = 6;
			this.SliderSensitivity.Location = new System.Drawing.Point(105, 113);
			this.SliderSensitivity.Size = new System.Drawing.Size(228, 33);
			// 
			// Cancel
			// 
			this.Cancel.Name = "Cancel";
			this.Cancel.TabIndex = 1;
			this.Cancel.Location = new System.Drawing.Point(235, 154);
			this.Cancel.Size = new System.Drawing.Size(101, 25);
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// OK
			// 
			this.OK.Name = "OK";
			this.OK.TabIndex = 0;
			this.OK.Location = new System.Drawing.Point(129, 154);
			this.OK.Size = new System.Drawing.Size(101, 25);
			this.OK.Text = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// Label4
			// 
			this.Label4.Name = "Label4";
			this.Label4.TabIndex = 5;
			this.Label4.AutoSize = true;
			this.Label4.Location = new System.Drawing.Point(24, 113);
			this.Label4.Size = new System.Drawing.Size(51, 13);
			this.Label4.Text = "Sensitivity:";
			// 
			// Label3
			// 
			this.Label3.Name = "Label3";
			this.Label3.TabIndex = 4;
			this.Label3.Location = new System.Drawing.Point(8, 8);
			this.Label3.Size = new System.Drawing.Size(300, 17);
			this.Label3.Text = "Select the Style and Color to use for the selected control";
			// 
			// Label2
			// 
			this.Label2.Name = "Label2";
			this.Label2.TabIndex = 3;
			this.Label2.AutoSize = true;
			this.Label2.Location = new System.Drawing.Point(24, 81);
			this.Label2.Size = new System.Drawing.Size(75, 13);
			this.Label2.Text = "Color of control:";
			// 
			// Label1
			// 
			this.Label1.Name = "Label1";
			this.Label1.TabIndex = 2;
			this.Label1.AutoSize = true;
			this.Label1.Location = new System.Drawing.Point(24, 49);
			this.Label1.Size = new System.Drawing.Size(74, 13);
			this.Label1.Text = "Style of control:";
			// 
			// DlgCtlProperties
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Picture1);
			this.Controls.Add(this.SliderSensitivity);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Label4);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.Label1);
			this.AcceptButton = this.OK;
			this.CancelButton = this.Cancel;
			this.Name = "DlgCtlProperties";
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ControlBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Change Control\'s Style";
			this.ClientSize = new System.Drawing.Size(341, 186);
			this.SliderSensitivity.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		///<summary>
		/// Clean up any resources being used.
		///</summary>
		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		public bool
		ShowDlg(ref int iCtlStyle, ref int iCtlImage, ref int iSensitivity, System.Boolean fDialOk)
		{
			AsBase.UiCtrl.SetCtrlValue(SliderSensitivity, iSensitivity);
			m_iCtlStyle = iCtlStyle;
			m_iCtlImage = iCtlImage;
			m_fDialOk = fDialOk;
			// Examples: style 0, image 3 gives UI style 0, color 3. Style 0, image 7 gives UI
			// style 1, color (7-5)/2 = 1. Style 1, or any other value, gives UI style 2 with color
			// image % 5, so 12 gives 2.
			switch (m_iCtlStyle)
			{
				case 0:
					if (m_iCtlImage < 5)
					{
						m_iUiStyle = 0;
						m_iUiColor = m_iCtlImage;
					}
					else
					{
						m_iUiStyle = 1;
						m_iUiColor = (m_iCtlImage - 5) / 2;
					}
					break;
				default:
				case 1:
					m_iUiStyle = 2;
					m_iUiColor = m_iCtlImage % 5;
					break;
			}
			SliderSensitivity.Style = m_iCtlStyle;
			SliderSensitivity.Image = m_iCtlImage;
			SliderSensitivity.AutoScale = (m_iCtlStyle == 1);

			// The flag is reset before each showing so an earlier cancel does not carry over; only
			// Cancel_Click sets it again.
			m_fCancel = false;
			ShowDialog();
			if (!m_fCancel)
			{
				iSensitivity = m_iSensitivity;
				iCtlStyle = m_iCtlStyle;
				iCtlImage = m_iCtlImage;
			}
			return !m_fCancel;
		}

		private void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
			PageMgr.DefaultCtlProperties(SliderSensitivity, 0);
		}

		private void Picture1_MouseDown
		(
			System.Object sender,
			System.Windows.Forms.MouseEventArgs e
		)
		{
			System.Int32		iTmp;

			// Cells are 45 pixels wide, so a click at x=100 hits cell 2. The top row (y below 30)
			// picks a style, and style 2 is accepted only when m_fDialOk is set. The lower row
			// picks a color with no bound check.
			iTmp = e.X / 45;
			if (e.Y < 30)
			{
				if (iTmp < 2 || (m_fDialOk && iTmp < 3))
				{
					m_iUiStyle = iTmp;
					Picture1.Refresh();
				}
			}
			else
			{
				m_iUiColor = iTmp;
				Picture1.Refresh();
			}
			// Inverts the mapping in ShowDlg: UI style 1 with color 1 gives image 1*2+5 = 7.
			switch (m_iUiStyle)
			{
				case 0:
					m_iCtlStyle = 0;
					m_iCtlImage = m_iUiColor;
					break;
				case 1:
					m_iCtlStyle = 0;
					m_iCtlImage = m_iUiColor * 2 + 5;
					break;
				case 2:
					m_iCtlStyle = 1;
					m_iCtlImage = m_iUiColor;
					break;
			}
			SliderSensitivity.Style = m_iCtlStyle;
			SliderSensitivity.Image = m_iCtlImage;
			SliderSensitivity.AutoScale = (m_iCtlStyle == 1 );
			SliderSensitivity.Refresh();
		}

		private void OK_Click
		(
			System.Object sender,	
			System.EventArgs e
		)
		{
			m_iSensitivity = SliderSensitivity.Value;
			Close();
		}

		private void Cancel_Click
		(
			System.Object sender,	
			System.EventArgs e
		)
		{
			m_fCancel = true;
			Close();
		}

		private void Picture1_Paint
		(
			System.Object sender,
			System.Windows.Forms.PaintEventArgs e
		)
		{
			System.Int32		u_iDup;

			// Without dial support, the third style cell starting at x=92 is grayed out.
			if (!m_fDialOk)
			{
				System.Drawing.Rectangle rect = new System.Drawing.Rectangle(92, 1, 92 + 41, 1 + 28);
				e.Graphics.FillRectangle(System.Drawing.Brushes.LightGray, rect);
			}
			// Frame offsets use the same 45-pixel cell width as the click handler, so the
			// highlight lines up with the cell that was clicked.
			u_iDup = m_iUiStyle * 45;
			UiDraw.RectFrame3D
			(
				e.Graphics,
				u_iDup + 2, 2, u_iDup + 43, 29,
				true, 3,
				System.Drawing.Pens.LightGray, System.Drawing.Pens.DarkSlateGray
			);
			u_iDup = m_iUiColor * 45;
			UiDraw.RectFrame3D
			(
				e.Graphics,
				u_iDup + 2, 32, u_iDup + 43, 59,
				true, 3,
				System.Drawing.Pens.LightGray, System.Drawing.Pens.DarkSlateGray
			);
		}

		///<summary>
		/// Clean up any resources being used.
		///</summary>
		protected override void Dispose(bool b)
		{
			if (b)
			{
				// The finally makes sure the base form is disposed even if releasing the component
				// container throws.
				try
				{
					DisposeComponents();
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
