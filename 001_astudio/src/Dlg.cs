/*
 * Two modal riff dialogs: one collects a name, an optional existing riff to replace and a shortcut
 * for copying selected notes into a riff, and the other picks an existing riff to insert. Each
 * ShowDlg fills its combos through RiffMgr while m_fIgnoreEvents is set, centres itself in the MDI
 * frame and runs ShowDialog. It copies results out through ref parameters only when the OK handler
 * has cleared m_fCancel. The click handlers store control values in fields before closing, so
 * ShowDlg reads those fields rather than the controls after the modal loop ends.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using static AsBase.UiCtrl;
using static astudio.LocalizeGen;

namespace astudio
{
    public partial class DlgRiffCopy : Form
    {
        private ComboBox ShortcutCombo;
        private Button Cancel;
        private Button OK;
        private ComboBox RiffNameCombo;
        private Label Label2;
        private Label Label1;
        private ToolTip ToolTip1;
        private IContainer components;

        public DlgRiffCopy()
        {
            InitializeComponent();
            AfterConstructed();
        }

        private void DisposeComponents()
        {
            components?.Dispose();
        }

        private void InitializeComponent()
        {
            components = new Container();
            ShortcutCombo = new ComboBox();
            Cancel = new Button();
            OK = new Button();
            RiffNameCombo = new ComboBox();
            Label2 = new Label();
            Label1 = new Label();
            ToolTip1 = new ToolTip(components);
            SuspendLayout();
            ShortcutCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            ShortcutCombo.Location = new Point(129, 40);
            ShortcutCombo.Name = "ShortcutCombo";
            ShortcutCombo.Size = new Size(66, 21);
            ShortcutCombo.TabIndex = 3;
            ToolTip1.SetToolTip(ShortcutCombo, "Insert riff when this key is pressed in the Composer");
            Cancel.DialogResult = DialogResult.Cancel;
            Cancel.Location = new Point(202, 73);
            Cancel.Name = "Cancel";
            Cancel.Size = new Size(66, 25);
            Cancel.TabIndex = 5;
            Cancel.Text = @"Cancel";
            Cancel.Click += Cancel_Click;
            OK.Location = new Point(129, 73);
            OK.Name = "OK";
            OK.Size = new Size(66, 25);
            OK.TabIndex = 4;
            OK.Text = @"OK";
            OK.Click += OK_Click;
            RiffNameCombo.Location = new Point(89, 8);
            RiffNameCombo.Name = "RiffNameCombo";
            RiffNameCombo.Size = new Size(179, 21);
            RiffNameCombo.TabIndex = 1;
            RiffNameCombo.Text = @"RiffNameCombo";
            Label2.Location = new Point(76, 43);
            Label2.Name = "Label2";
            Label2.Size = new Size(58, 25);
            Label2.TabIndex = 2;
            Label2.Text = @"Shortcut:";
            Label1.Location = new Point(18, 8);
            Label1.Name = "Label1";
            Label1.Size = new Size(66, 17);
            Label1.TabIndex = 0;
            Label1.Text = @"Riff name";
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            AcceptButton = OK;
            CancelButton = Cancel;
            Controls.Add(ShortcutCombo);
            Controls.Add(Cancel);
            Controls.Add(OK);
            Controls.Add(RiffNameCombo);
            Controls.Add(Label2);
            Controls.Add(Label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DlgRiffCopy";
            ShowInTaskbar = false;
            Text = @"Copy selected notes to new Riff";
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(274, 105);
            ResumeLayout(false);
            PerformLayout();
        }

        private bool m_fCancel;
        private bool m_fIgnoreEvents;
        private int m_hriffReplace;
        private int m_iShortcut;
        private string m_strName;

        /// <summary>
        /// Returns true only after OK; on cancel the three ref arguments keep the caller's values.
        /// </summary>
        public bool ShowDlg(ref string strName, ref int hriffReplace, ref int iShortcut)
        {
            m_fIgnoreEvents = true;
            RiffMgr.ShortcutComboFill(ShortcutCombo);
            SetCtrlListIndex(ShortcutCombo, 0);
            RiffMgr.FillCombo(RiffNameCombo, true);
            SetCtrlListIndex(RiffNameCombo, 0);
            MDI.CenterWindowInMDI(this);
            m_fIgnoreEvents = false;

            // Only OK clears this, so closing with the title-bar X counts as Cancel.
            m_fCancel = true;
            ShowDialog();

            if (!m_fCancel)
            {
                strName = m_strName;
                hriffReplace = m_hriffReplace;
                iShortcut = m_iShortcut;
            }

            return !m_fCancel;
        }

        private void AfterConstructed()
        {
            LocalizeForm(this);
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            m_fCancel = true;
            Close();
        }

        private void OK_Click(object sender, EventArgs e)
        {
            m_fCancel = false;
            // RiffNameCombo is editable, so the text may be a typed name that matches no list
            // entry. Then SelectedIndex is -1 and m_hriffReplace stays -1; otherwise it takes the
            // item data of the chosen riff.
            m_strName = RiffNameCombo.Text;
            m_hriffReplace = -1;
            if (RiffNameCombo.SelectedIndex != -1)
                m_hriffReplace = ItemDataOfSelectedIndex(RiffNameCombo);

            // Shortcut list positions map one lower: index 0 gives -1 and index 3 gives 2.
            m_iShortcut = ShortcutCombo.SelectedIndex - 1;

            Close();
        }

        /// <summary>
        /// Disposes the component container before the base form, and the finally block still runs
        /// the base disposal if that throws; the finalizer path skips the container.
        /// </summary>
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

    public partial class DlgRiffInsert : Form
    {
        private Button Cancel;
        private Button OK;
        private ComboBox RiffNameCombo;
        private Label Label1;
        private Container components;

        public DlgRiffInsert()
        {
            InitializeComponent();
            AfterConstructed();
        }

        private void DisposeComponents()
        {
            components?.Dispose();
        }

        private void InitializeComponent()
        {
            Cancel = new Button();
            OK = new Button();
            RiffNameCombo = new ComboBox();
            Label1 = new Label();
            SuspendLayout();
            Cancel.Name = "Cancel";
            Cancel.TabIndex = 3;
            Cancel.Location = new Point(202, 57);
            Cancel.Size = new Size(66, 25);
            Cancel.Text = @"Cancel";
            Cancel.Click += Cancel_Click;
            OK.Name = "OK";
            OK.TabIndex = 2;
            OK.Location = new Point(129, 57);
            OK.Size = new Size(66, 25);
            OK.Text = @"OK";
            OK.Click += OK_Click;
            RiffNameCombo.Name = "RiffNameCombo";
            RiffNameCombo.TabIndex = 1;
            RiffNameCombo.Location = new Point(89, 8);
            RiffNameCombo.Size = new Size(179, 21);
            RiffNameCombo.Text = @"RiffNameCombo";
            Label1.Name = "Label1";
            Label1.TabIndex = 0;
            Label1.Location = new Point(18, 8);
            Label1.Size = new Size(66, 17);
            Label1.Text = @"Riff name";
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(Cancel);
            Controls.Add(OK);
            Controls.Add(RiffNameCombo);
            Controls.Add(Label1);
            AcceptButton = OK;
            CancelButton = Cancel;
            Name = "DlgRiffInsert";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.Manual;
            Text = @"Insert Riff";
            ClientSize = new Size(274, 87);
            ResumeLayout(false);
            PerformLayout();
        }

        private bool m_fIgnoreEvents;
        private bool m_fCancel;
        private int m_hriff;

        public bool ShowDlg(ref int hriff)
        {
            m_fIgnoreEvents = true;
            RiffMgr.FillCombo(RiffNameCombo, false);
            // With no riffs the warning is shown instead of the dialog, and hriff is left as
            // passed in.
            m_fCancel = false;
            
            if (RiffNameCombo.Items.Count <= 0) 
                ErrMgr.MsgWarning0("No Riffs have been defined.");
            else
            {
                SetCtrlListIndex(RiffNameCombo, 0);
                MDI.CenterWindowInMDI(this);
                // Set just before showing, so any close other than OK counts as cancel.
                m_fCancel = true;
                ShowDialog();

                if (!m_fCancel && RiffNameCombo.SelectedIndex >= 0) 
                    hriff = m_hriff;
            }

            return !m_fCancel;
        }

        private void AfterConstructed()
        {
            LocalizeForm(this);
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            m_fCancel = true;
            Close();
        }

        private void OK_Click(object sender, EventArgs e)
        {
            m_fCancel = false;
            // Takes the item data of the selected entry; ShowDlg copies it out only when
            // SelectedIndex is at least 0.
            m_hriff = ItemDataOfSelectedIndex(RiffNameCombo);
            Close();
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
