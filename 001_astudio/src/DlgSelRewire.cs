/*
 * Modal picker for a ReWire selection, held as one int in m_iDevBusChanSelected, where -1 disables
 * OK. ShowDlg sizes the form for the requested style and lets RewireUtil fill the device tree.
 * After that, each tree click asks RewireUtil to update the selection, the channel list and the
 * warning text. The start button is shown or hidden from the server's ServerWaiting property. The
 * caller's pointer is written only when the dialog closes without Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AsNative;

namespace astudio
{
    public class DlgSelRewire : Form
    {
        private Button CmdOK;
        private Button CmdCancel;
        private TreeView TvDevices;
        private ListBox LbChannels;
        private Label LabelWarning;
        private Button CmdStartRewireAppNow;
        private Container components;
        
        public DlgSelRewire()
        {
            InitializeComponent();
        }

        private void DisposeComponents()
        {
            components?.Dispose();
        }

        private void InitializeComponent()
        {
            CmdOK = new Button();
            CmdCancel = new Button();
            TvDevices = new TreeView();
            LbChannels = new ListBox();
            LabelWarning = new Label();
            CmdStartRewireAppNow = new Button();
            SuspendLayout();
            CmdOK.Location = new Point(277, 321);
            CmdOK.Name = "CmdOK";
            CmdOK.Size = new Size(75, 25);
            CmdOK.TabIndex = 0;
            CmdOK.Text = @"OK";
            CmdOK.UseVisualStyleBackColor = true;
            CmdOK.Click += CmdOK_Click;
            CmdCancel.Location = new Point(358, 321);
            CmdCancel.Name = "CmdCancel";
            CmdCancel.Size = new Size(75, 25);
            CmdCancel.TabIndex = 1;
            CmdCancel.Text = @"Cancel";
            CmdCancel.UseVisualStyleBackColor = true;
            CmdCancel.Click += CmdCancel_Click;
            TvDevices.Location = new Point(10, 14);
            TvDevices.Name = "TvDevices";
            TvDevices.HideSelection = false;
            TvDevices.Size = new Size(261, 238);
            TvDevices.TabIndex = 2;
            TvDevices.NodeMouseClick += TvDevices_NodeMouseClick;
            LbChannels.FormattingEnabled = false;
            LbChannels.Location = new Point(277, 14);
            LbChannels.Name = "LbChannels";
            LbChannels.Size = new Size(156, 238);
            LbChannels.TabIndex = 3;
            LabelWarning.Location = new Point(10, 255);
            LabelWarning.Name = "LabelWarning";
            LabelWarning.Size = new Size(423, 63);
            LabelWarning.TabIndex = 4;
            LabelWarning.Visible = false;
            CmdStartRewireAppNow.AutoSize = true;
            CmdStartRewireAppNow.Location = new Point(172, 321);
            CmdStartRewireAppNow.Name = "CmdStartRewireAppNow";
            CmdStartRewireAppNow.Size = new Size(99, 25);
            CmdStartRewireAppNow.TabIndex = 42;
            CmdStartRewireAppNow.Text = @"Start it now";
            var startButtonColor = Color.Cyan;
            CmdStartRewireAppNow.BackColor = startButtonColor;
            CmdStartRewireAppNow.Visible = false;
            CmdStartRewireAppNow.Click += CmdStartRewireAppNow_Click;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ControlBox = false;
            Controls.Add(CmdStartRewireAppNow);
            Controls.Add(LbChannels);
            Controls.Add(LabelWarning);
            Controls.Add(TvDevices);
            Controls.Add(CmdCancel);
            Controls.Add(CmdOK);
            AcceptButton = CmdOK;
            CancelButton = CmdCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "DlgSelRewire";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = @"Select a ReWire Device";
            ClientSize = new Size(445, 355);
            ResumeLayout(false);
            PerformLayout();
        }

        private IAsRewire m_pRewire;
        private bool m_fCancel;
        private int m_iStyle;
        private int m_iDevBusChanSelected;

        /// <summary>
        /// Returns false without showing the form when FillTvDevices fails; otherwise returns true
        /// unless Cancel was pressed. The pointer is read for the initial selection and written
        /// back only after an accepted close.
        /// </summary>
        public unsafe bool ShowDlg(int iStyle, int* iDevBusChanSelected)
        {
            int w;
            string strWarning = null;

            m_fCancel = false;
            m_iStyle = iStyle;
            m_iDevBusChanSelected = *iDevBusChanSelected;
            // Buttons are placed from the right edge. At the default width 451, Cancel lands at
            // 358, OK at 277 and the start button at 172, matching the designer layout; style 2
            // narrows the form to 290, giving 197, 116 and 11.
            w = 451;
            if (iStyle == 2)
            {
                LabelWarning.Width = 261;
                w = 290;
            }
            Width = w;
            CmdCancel.Left = w - 93;
            CmdOK.Left = w - 174;
            CmdStartRewireAppNow.Left = w - 279;

	        if (!RewireUtil.FillTvDevices(TvDevices, m_iStyle, *iDevBusChanSelected, ref strWarning))
	        {
		        ErrMgr.MsgWarning0(strWarning);
		        return false;
	        }
	        ShowWarning(strWarning);
	        EnableStartAppButton();

	        LbChannels.Visible = LbChannels.Items.Count > 0;
	        // The channel list is display-only and is shown only when the current node has filled
	        // it.
	        LbChannels.Enabled = false;
	        CmdOK.Enabled = m_iDevBusChanSelected != -1;

            ShowDialog();

            if (!m_fCancel)
                *iDevBusChanSelected = m_iDevBusChanSelected;

            // Called whether the dialog was accepted or cancelled.
            Rtas.OpenMix();
            return !m_fCancel;
        }

        private void ShowWarning(string strText)
        {
	        LabelWarning.Text = strText;
	        LabelWarning.Visible = !string.IsNullOrEmpty(strText);
	        EnableStartAppButton();
        }

        /// <summary>
        /// Shows the start button only when a ReWire server exists, a selection is made and the
        /// ServerWaiting query for it returns 0; with no server the button keeps its current
        /// visibility.
        /// </summary>
        private void EnableStartAppButton()
        {
	        if (RewireUtil.RewireServer() != null)
	        {
		        bool fVisible	= false;
		        if (m_iDevBusChanSelected != -1) 
		        {
			        var state = RewireUtil.SetStateAtLeast(ASRWstate.Inited);
			        fVisible = RewireUtil.RewireServer().PropInt(m_iDevBusChanSelected, (int) RewireDevProp.ServerWaiting, out state) == 0;
		        }
		        CmdStartRewireAppNow.Visible = fVisible;
	        }
        }

        private void TvDevices_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            string strWarning = null;
            // TvDevicesSelectNode writes the new selection straight into m_iDevBusChanSelected, so
            // the refresh below reflects the clicked node.
            RewireUtil.TvDevicesSelectNode(e.Node, m_iStyle, LbChannels, ref strWarning, ref m_iDevBusChanSelected);
            ShowWarning(strWarning);
            EnableStartAppButton();
            LbChannels.Visible = LbChannels.Items.Count > 0;
            CmdOK.Enabled = m_iDevBusChanSelected != -1;
        }

        private void CmdOK_Click(object sender, EventArgs e)
        {
            // m_fCancel is still false from ShowDlg, so closing here commits the selection. With
            // the control box off, only Esc or the Cancel button set it.
            Close();
        }

        private void CmdCancel_Click(object sender, EventArgs e)
        {
            m_fCancel = true;
            Close();
        }

        private void CmdStartRewireAppNow_Click(object sender, EventArgs e)
        {
	        if (RewireUtil.RewireServer() != null)
	        {
		        RewireUtil.SetStateAtLeast(ASRWstate.Inited);
		        // After making sure the server state is at least Inited, sets ServerWaiting to 1
		        // for the selected device and hides the button.
		        RewireUtil.RewireServer().SetPropInt(m_iDevBusChanSelected, (int) RewireDevProp.ServerWaiting, 1);
		        CmdStartRewireAppNow.Visible = false;
	        }
        }

        protected override void Dispose(bool b)
        {
            if (b)
            {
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
                base.Dispose(false);
        }
    }
}
