/*
 * Shows a dialog that asks for a custom time signature as a beat count and a beat type, plus
 * whether to apply it to all tracks. ShowDlg sets the checkbox from registry bit 220 and shows the
 * form modally. Unless Cancel was pressed, it then copies the validated values into its ref
 * arguments and saves the checkbox back. The two Leave handlers validate each text box into
 * m_tsNum and m_tsDenom. OK_Click reruns both before closing, so those fields are what the caller
 * receives.
 */
using System;
using AsBase;
using System.Windows.Forms;

namespace astudio {
public class DlgCustTime : System.Windows.Forms.Form
{
    [System.Diagnostics.DebuggerStepThrough()]
    public DlgCustTime() 
    {
    	// If InitializeComponent or AfterConstructed throws, bSucceeded stays false and the
    	// finally block disposes the partly built form before the exception propagates.
    	bool bSucceeded = false;
    	try {
        InitializeComponent();
	    AfterConstructed();
    	bSucceeded = true;
        }
        finally {
        	if (!bSucceeded)
        		Dispose(true);
        }
        
    }
    [System.Diagnostics.DebuggerStepThrough()]
    protected override void Dispose(bool disposing) 
    {
        if (disposing)
        {
            DisposeComponents();
        }
        base.Dispose(disposing);
    }

    private void DisposeComponents()
    {
        if (components != null)
            ((System.IDisposable)components).Dispose();
    }

    private  System.Windows.Forms.Button Cancel;
    private  System.Windows.Forms.Button OK;
    private  System.Windows.Forms.TextBox txtDenom;
    private  System.Windows.Forms.TextBox txtNum;
    private  System.Windows.Forms.Label Label7;
    private  System.Windows.Forms.CheckBox CheckAllTracks;
    //NOTE: The following procedure is required by the Windows Form Designer
    //It can be modified using the Windows Form Designer.  
    //Do not modify it using the code editor.
    private System.ComponentModel.Container components;
    //WARNING: This section must be the second procedure in this module for the Form Designer to work.

    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent() 
    {
        this.Cancel = new System.Windows.Forms.Button();
        this.OK = new System.Windows.Forms.Button();
        this.txtDenom = new System.Windows.Forms.TextBox();
        this.txtNum = new System.Windows.Forms.TextBox();
        this.Label7 = new System.Windows.Forms.Label();
        this.CheckAllTracks = new System.Windows.Forms.CheckBox();
        this.SuspendLayout();
        
        this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.Cancel.Location = new System.Drawing.Point(129, 118);
        this.Cancel.Name = "Cancel";
        this.Cancel.Size = new System.Drawing.Size(74, 25);
        this.Cancel.TabIndex = 3;
        this.Cancel.Text = "Cancel";
        this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
        //
        // OK
        //
        this.OK.Location = new System.Drawing.Point(49, 118);
        this.OK.Name = "OK";
        this.OK.Size = new System.Drawing.Size(74, 25);
        this.OK.TabIndex = 2;
        this.OK.Text = "OK";
        this.OK.Click += new System.EventHandler(this.OK_Click);
        //
        // txtDenom
        //
        this.txtDenom.Location = new System.Drawing.Point(49, 57);
        this.txtDenom.Name = "txtDenom";
        this.txtDenom.Size = new System.Drawing.Size(41, 20);
        this.txtDenom.TabIndex = 1;
        this.txtDenom.Leave += new System.EventHandler(this.txtDenom_LostFocus);
        //
        // txtNum
        //
        this.txtNum.Location = new System.Drawing.Point(49, 32);
        this.txtNum.Name = "txtNum";
        this.txtNum.Size = new System.Drawing.Size(41, 20);
        this.txtNum.TabIndex = 0;
        this.txtNum.Leave += new System.EventHandler(this.txtNum_LostFocus);
        //
        // Label7
        //
        this.Label7.Location = new System.Drawing.Point(8, 9);
        this.Label7.Name = "Label7";
        this.Label7.Size = new System.Drawing.Size(195, 17);
        this.Label7.TabIndex = 4;
        this.Label7.Text = "Enter your custom time signature:";
        //
        // CheckAllTracks
        //
        this.CheckAllTracks.AutoSize = true;
        this.CheckAllTracks.Location = new System.Drawing.Point(49, 83);
        this.CheckAllTracks.Name = "CheckAllTracks";
        this.CheckAllTracks.Size = new System.Drawing.Size(148, 17);
        this.CheckAllTracks.TabIndex = 5;
        this.CheckAllTracks.Text = "Apply change to all tracks";
        this.CheckAllTracks.UseVisualStyleBackColor = true;
        //
        // DlgCustTime
        //
        this.AcceptButton = this.OK;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.Cancel;
        this.ControlBox = false;
        this.Controls.Add(this.CheckAllTracks);
        this.Controls.Add(this.Cancel);
        this.Controls.Add(this.OK);
        this.Controls.Add(this.txtDenom);
        this.Controls.Add(this.txtNum);
        this.Controls.Add(this.Label7);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "DlgCustTime";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        this.Text = "Custom Time Signature";
        this.ClientSize = new System.Drawing.Size(209, 155);
        this.ResumeLayout(false);
        this.PerformLayout();
    }


    [System.Diagnostics.DebuggerStepThrough()]
    private void AfterConstructed()
    {
        LocalizeGen.LocalizeForm(this);
    }

    /// <summary>
    /// Registry bit index that keeps the checkbox state between uses of the dialog.
    /// </summary>
    private const int RegBitTSApplyToAll = 220;

    private bool m_fCancelPressed;
    private int m_tsNum;    // custom time signature - num beats
    private int m_tsDenom;  // custom time signature - beat type

    public bool ShowDlg(ref int tsNum, ref int tsDenom)
    {
        // Reset on each call so an earlier cancel does not carry over; in this class only
        // Cancel_Click sets it to true.
        m_fCancelPressed = false;

        UiCtrl.SetCheckBox(CheckAllTracks, RegUtilAs.TestRegBit(RegBitTSApplyToAll));
        MDI.CenterWindowInMDI(this);
        ShowDialog();

        // The checkbox state is written back only when the dialog was not cancelled.
        if (!m_fCancelPressed)
        {
            tsNum = m_tsNum;
            tsDenom = m_tsDenom;
            RegUtilAs.SetRegBitTo(RegBitTSApplyToAll,
                UiCtrl.TestCheckBox(CheckAllTracks));
        }

        return !m_fCancelPressed;
    }

    private void Cancel_Click(System.Object sender, System.EventArgs e)
    {
        m_fCancelPressed = true;
        Close();
    }


    private void OK_Click(System.Object sender, System.EventArgs e)
    {
        // The denominator is validated before the numerator; each call may clear and refocus its
        // box, and the form stays open unless both stored values are at least 2.
        txtDenom_LostFocus();
            // use LostFocus subs as validation functions
        txtNum_LostFocus();

        if (m_tsNum >= 2 && m_tsDenom >= 2)
        {
            Close();
        }
    }

    public void txtNum_LostFocus()
    {
        const int MaxExcelTimeSigNum = 21;
        const int MinExcelTimeSigNum = 2;

        // An empty box returns without touching m_tsNum, so the last stored value stands.
        if (String.IsNullOrEmpty(txtNum.Text))  return;
            // still editing

        m_tsNum = (int)UiPrompt.ValidNumber(txtNum.Text, MinExcelTimeSigNum, MaxExcelTimeSigNum);

        if (m_tsNum < MinExcelTimeSigNum)
        {
            txtNum.Text = "";
            UiCtrl.SetCtrlFocus(txtNum);
            return;
        }
    }

    private void txtNum_LostFocus(System.Object sender, System.EventArgs e)
    {
        txtNum_LostFocus();
    }

    public void txtDenom_LostFocus()
    {
        const int MaxExcelTimeSigDenom = 16;
        const int MinExcelTimeSigDenom = 2;

        if (String.IsNullOrEmpty(txtDenom.Text))  return;
            // still editing

        m_tsDenom = (int)UiPrompt.ValidNumber(txtDenom.Text, MinExcelTimeSigDenom,
            MaxExcelTimeSigDenom);

        // Worked example: if the validated value is 6, the warning appears and m_tsDenom becomes
        // 1, which the check below treats as under the minimum, clearing the box and moving focus
        // back to it.
        if (m_tsDenom == 2 || m_tsDenom == 4 || m_tsDenom == 8 || m_tsDenom == 16)
        {
            ;   // times signature denom is legal
        }
        else if (m_tsDenom >= 2)
        {
            ErrMgr.MsgWarning0("This field must be 2, 4, 8, or 16");
            m_tsDenom = 1;
        }

        if (m_tsDenom < MinExcelTimeSigDenom)
        {
            txtDenom.Text = "";
            UiCtrl.SetCtrlFocus(txtDenom);
            return;
        }
    }

    private void txtDenom_LostFocus(System.Object sender, System.EventArgs e)
    {
        txtDenom_LostFocus();
    }
} // class
} // namespace
