/*
 * Shows an about box whose size and layout depend on which optional logo images can be loaded when
 * it is opened. ShowDlg loads the images, sets the logo-band and text heights, builds the credit
 * text to match the loaded logos, sizes the client area around that text and the OK button, then
 * opens the form modally. OnPaint reads the same fields to place the images and strings, so
 * ShowDlg must set them before the first paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using astudio;

namespace astudio
{
	/// <summary>
	/// Summary description for DlgAbout.
	/// </summary>
	public class DlgAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button CmdOK;
		
		// Required designer variable.
		private System.ComponentModel.Container components;
		/// <summary>
		/// Set in ShowDlg from the measured text width; OnPaint centers each image against it.
		/// </summary>
		private int m_widthMe;				// width of the dialog
		/// <summary>
		/// ShowDlg sets this to 240, plus 40 when either add-in handler is present.
		/// </summary>
		private int m_heightLogos;		// height to logo (0 if before first paint)
		private int m_heightText;		// height of the text (0 if before first paint)
		private string m_strText;		// string that contains the main text of the dialog
		
		private System.Drawing.Image m_imgLogoAstudio;
		private System.Drawing.Image m_imgLogoAsio;
		private System.Drawing.Image m_imgLogoVst;		
		private System.Drawing.Image m_imgLogoRewire;

		// Constructors/Destructor /////////////////////////////////////////////////
		
		public DlgAbout()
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
		protected override void Dispose(bool disposing)
		{
			if ( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgAbout));
			this.CmdOK = new System.Windows.Forms.Button();
			// 
			// CmdOK
			// 
			this.CmdOK.Location = new System.Drawing.Point(113, 413);
			this.CmdOK.Name = "CmdOK";
			this.CmdOK.Size = new System.Drawing.Size(195, 25);
			this.CmdOK.TabIndex = 0;
			this.CmdOK.Text = "OK";
			this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
			// 
			// DlgAbout
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(390, 250);
			this.Controls.Add(this.CmdOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "";
			this.ControlBox = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		
		
		protected void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
		}
		
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs epaint)
		{
			int left = 0;
			Graphics canvas = epaint.Graphics;
			
	 		base.OnPaint (epaint);
	 		// Draw the black background
			canvas.FillRectangle(System.Drawing.Brushes.Black, 8, 8, m_widthMe - 16, m_heightLogos);
			// draw logo 
			if (m_imgLogoAsio != null)
			{
				// Centers the row of optional logos; with a width of 390 this gives left = (390 -
				// 336) / 2 + 8 = 35, so VST is drawn at x 176 and ReWire at x 278.
				left = ((m_widthMe - 336) / 2) + 8;
				Size szImg = new Size(114, 42);
				Point ptImg = new Point(left, 228);
				Rectangle pr = new Rectangle(ptImg, szImg);
				canvas.DrawImage(m_imgLogoAsio, pr);
				
				if(null != m_imgLogoVst) {
					Size szImg1 = new Size(75, 45);
					Point ptImg1 = new Point(left + 141, 225);
					Rectangle pr1 = new Rectangle(ptImg1, szImg1);
					canvas.DrawImage(m_imgLogoVst, pr1);
				}

				if( null != m_imgLogoRewire ) {
					Size szImg2 = new Size( 77, 83 );
					Point ptImg2 = new Point( left + 243, 187 );
					Rectangle pr2 = new Rectangle( ptImg2, szImg2 );
					canvas.DrawImage( m_imgLogoRewire, pr2 );
				}

				// From here on, left is the x position of the trademark line: 85 with the ASIO
				// row, 55 with only VST, and 0 with neither.
				left = 85;
			} else if (m_imgLogoVst != null) {
				left = ((m_widthMe - 91) / 2) + 8;
				Size szImgVst = new Size(75, 45);
				Point ptImgVst = new Point(left, 195);
				Rectangle prVst = new Rectangle(ptImgVst, szImgVst);
				canvas.DrawImage(m_imgLogoVst, prVst);
				left = 55;
			}
			Size szImg3 = new Size(175, 163);
			// Centers the main logo; with a width of 390 it lands at x = (390 - 191) / 2 + 8 =
			// 107.
			Point ptImg3 = new Point(((m_widthMe - 191) / 2) + 8, 14);
			Rectangle pr3 = new Rectangle(ptImg3, szImg3);
			canvas.DrawImage(m_imgLogoAstudio, pr3);
			
			canvas.DrawString(m_strText, this.Font, Brushes.Black, MDI.ScaleX(12), MDI.ScaleY(12) + m_heightLogos);
			// The footer lines sit below the logo band plus m_heightText, so raising m_heightText
			// in ShowDlg moves them down together with the OK button.
			canvas.DrawString("Anvil Studio is a trademark of Harbor Lane Media", this.Font, Brushes.Black, MDI.ScaleX(left), m_heightText + m_heightLogos);
			canvas.DrawString("Copyright © 1997-2012 by Harbor Lane Media", this.Font, Brushes.Black, left + 5, MDI.ScaleY(15) + m_heightText + m_heightLogos);
		}
		
		// Methods ///////////////////////////////////////////////////////////////
		
		public void ShowDlg()
		{
			// Every field OnPaint uses is set here before ShowDialog, so the first paint sees
			// final sizes.
			this.m_imgLogoAstudio = ImgUtil.ImageRsrcOfStr("Logo");
			// The VST logo is optional; a missing or unreadable file leaves it null.
			try {
				this.m_imgLogoVst = Image.FromFile(ShellUtil.AppPathNoDebug() + "vstLogo.jpg");
			}
			catch (Exception){}
			this.m_heightLogos = 240;
			this.m_heightText = MDI.ScaleY(107);
			// The extra 40 pixels are added before the loads, so the band stays taller even if a
			// file fails. If the ASIO image loads but the ReWire image fails, ASIO stays set and
			// ReWire stays null.
			if ((null != AddinMgr.g_handlerPmix) || (null != AddinMgr.g_handlerMAudio2)) {
				try {
					this.m_heightLogos += 40;
					this.m_heightText += MDI.ScaleY(40);
					this.m_imgLogoAsio	= Image.FromFile(ShellUtil.AppPathNoDebug() + "asioLogo.jpg");
					this.m_imgLogoRewire = Image.FromFile( ShellUtil.AppPathNoDebug() + "rewireLogo.jpg" );
				}
				catch (Exception){}
			}
			this.m_strText = "\r\nAnvil Studio is produced by and distributed by Harbor Lane Media.\r\n" +
				"Please visit us at " + AsK.G_STR_WWW +  "\r\n" +
				"or contact us at " + AsK.G_STR_EMAIL;
			// The credits follow the loaded images. For example, VST alone yields "VST is a
			// trademark of ..." and both give "ASIO and VST are trademarks of ...".
			if (this.m_imgLogoAsio != null || this.m_imgLogoVst != null) {
				if (this.m_imgLogoVst != null) {
					this.m_strText += "\r\n\r\nVST Plug-In Technology by Steinberg.\r\n";
				}
				if (this.m_imgLogoAsio != null) {
					this.m_strText += "ASIO Interface Technology by Steinberg Media Technologies GmbH.\r\n";
				}
				if (this.m_imgLogoVst != null && this.m_imgLogoAsio != null) {
					this.m_strText += "ASIO and VST are trademarks";
				} else {
					if (this.m_imgLogoAsio != null ) {
						this.m_strText += "ASIO";
					} else {
						this.m_strText += "VST";
					}
					this.m_strText += " is a trademark";
				}
				this.m_strText += " of Steinberg Media Technologies GmbH.\r\n";
			}

			if( null != this.m_imgLogoRewire ) {
				this.m_strText += "ReWire is a trademark of Propellerhead Software AB.";
			}	
			
			
			// The width is the text width plus a scaled 30-pixel margin. It is raised to a scaled
			// 390 only when the ASIO row is drawn, so the three-logo row fits.
			int minWidth = (int) AsBase.UiCtrl.TextWidth(this.m_strText, this);
			this.m_widthMe = MDI.ScaleX(30) + minWidth;
			if (m_imgLogoAsio != null && this.m_widthMe < MDI.ScaleX(390))
			{
				this.m_widthMe = MDI.ScaleX(390);
			}
			// The OK button goes below the text and is centered; the client height ends 10 pixels
			// under it.
			this.CmdOK.Top = MDI.ScaleY(45) + m_heightText + m_heightLogos;
			this.CmdOK.Left = (m_widthMe - this.CmdOK.Width) / 2;
			Size newsz = new Size(m_widthMe, this.CmdOK.Bottom + 10);
			ClientSize = newsz;
			MDI.CenterWindowInMDI(this);
			// Blocks until CmdOK_Click closes the form.
			this.ShowDialog();
		}
		
		public void CmdOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
