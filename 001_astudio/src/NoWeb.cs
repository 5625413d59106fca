using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

using IAddins;

namespace astudio
{
	public class BookNoWeb : IAsEditForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BookNoWeb()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		private void DisposeComponents()
		{
		
			if( components != null )
				components.Dispose();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.SuspendLayout();
			// 
			// BookNoWeb
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ControlBox = false;			
			this.Name = "BookNoWeb";
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			// this is supposed to be an invisible window, however 
			// fwiw ControlBox = false will make Text irrelevant to the title bar
			this.Text  = "";
			this.ClientSize = new System.Drawing.Size(638, 36);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region IAsEditForm methods
		public override bool ShowHide(int flags)
		{
			// Bit 2 shows and bit 64 hides; the hide test runs second, so a flags value with both
			// bits set leaves the form hidden.
			if (0!=(flags & 2))
				Visible = true;
			if (0!=(flags & 64))
				Visible = false;
			// Always reports success, even when neither bit is set and visibility is left
			// unchanged.
			return true;
		}
		#endregion

		#region Dispose overrides
		protected override void Dispose( bool b )
		{
			if( b == true )
			{
				// The finally makes sure the base form is still disposed if releasing the designer
				// components throws.
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(b);
				}
			}
			else
				base.Dispose(b);
		}
		#endregion
	}

	public class CtrlFocus : PictureBox
	{
		protected override bool IsInputKey(Keys keyData)
		{
			// Keys claimed by the shared rule reach this control's key events instead of being
			// consumed as dialog navigation.
			if (MDI.IsInputKeyShared(keyData))
				return true;
			else
				return base.IsInputKey(keyData);
		}
	}
}
