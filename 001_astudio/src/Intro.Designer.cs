#pragma warning disable 108

namespace astudio {
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using AsBase;
  using AsNative;

  public partial class Intro : System.Windows.Forms.Form {
    protected override void Dispose(bool disposing) {
      try {
        if (disposing) {
          DisposeComponents();
        }
      } finally {
        base.Dispose(disposing);
      }
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Intro));
      this.Picture1 = new System.Windows.Forms.PictureBox();
      this.LabelOem = new System.Windows.Forms.Label();
      this.LabelWebAddress = new System.Windows.Forms.Label();
      this.LabelVersion = new System.Windows.Forms.Label();
      this.LabelCopyright = new System.Windows.Forms.Label();
      this.SuspendLayout();
      //
      // Picture1
      //
      this.Picture1.Name = "Picture1";
      this.Picture1.TabIndex = 4;
      this.Picture1.Location = new System.Drawing.Point(36, 8);
      this.Picture1.Size = new System.Drawing.Size(175, 163);
      //
      // LabelOem
      //
      this.LabelOem.Name = "LabelOem";
      this.LabelOem.Visible = false;
      this.LabelOem.TabIndex = 3;
      this.LabelOem.AutoSize = true;
      this.LabelOem.Font = new System.Drawing.Font("MS Sans Serif", 12.5f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.LabelOem.Location = new System.Drawing.Point(0, 227);
      this.LabelOem.Size = new System.Drawing.Size(7, 24);
      this.LabelOem.Text = "";
      this.LabelOem.BackColor = System.Drawing.Color.LightGray;
      this.LabelOem.ForeColor = System.Drawing.Color.White;
      //
      // LabelWebAddress
      //
      this.LabelWebAddress.Name = "LabelWebAddress";
      this.LabelWebAddress.TabIndex = 2;
      this.LabelWebAddress.AutoSize = true;
      this.LabelWebAddress.Font = new System.Drawing.Font("MS Sans Serif", 12.5f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.LabelWebAddress.Location = new System.Drawing.Point(16, 150);
      this.LabelWebAddress.Size = new System.Drawing.Size(211, 33);
      this.LabelWebAddress.Text = "www.music-app.example";
      this.LabelWebAddress.ForeColor = System.Drawing.Color.White;
      //
      // LabelVersion
      //
      this.LabelVersion.Name = "LabelVersion";
      this.LabelVersion.TabIndex = 1;
      this.LabelVersion.AutoSize = true;
      this.LabelVersion.Font = new System.Drawing.Font("MS Sans Serif", 10f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.LabelVersion.Location = new System.Drawing.Point(42, 195);
      this.LabelVersion.Size = new System.Drawing.Size(6, 20);
      this.LabelVersion.Text = "";
      this.LabelVersion.ForeColor = System.Drawing.Color.White;
      //
      // LabelCopyright
      //
      this.LabelCopyright.Name = "LabelCopyright";
      this.LabelCopyright.AutoSize = true;
      this.LabelCopyright.TabIndex = 0;
      this.LabelCopyright.Location = new System.Drawing.Point(13, 220);
      this.LabelCopyright.Size = new System.Drawing.Size(217, 17);
      this.LabelCopyright.Text = "";
      this.LabelCopyright.ForeColor = System.Drawing.Color.White;
      //
      // Intro
      //
      this.Controls.Add(this.Picture1);
      this.Controls.Add(this.LabelOem);
      this.Controls.Add(this.LabelWebAddress);
      this.Controls.Add(this.LabelVersion);
      this.Controls.Add(this.LabelCopyright);
      this.Name = "Intro";
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.BackColor = System.Drawing.Color.Black;
      this.ShowInTaskbar = false;
      this.MinimizeBox = false;
      this.MaximizeBox = false;
      this.ControlBox = false;
      this.Text = "";
      this.ClientSize = new System.Drawing.Size(271, 241);
      this.LabelOem.ResumeLayout(false);
      this.LabelWebAddress.ResumeLayout(false);
      this.LabelVersion.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    private string m_szPict;
    private int m_iStep;
    private PictureBox Picture1;
    private Label LabelOem;
    private Label LabelWebAddress;
    private Label LabelVersion;
    private Label LabelCopyright;
    private Container components = null;
    private string m_strRsrcImg;
  }
}
#pragma warning restore 108
