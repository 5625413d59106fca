/*
 * Lets the user pick the keyboard key, with its modifier state, that is assigned to a sound.
 * ShowDlg seeds the current key code and modifier value, then shows the form modally. Every key
 * press reaches OnKeyDown, which overwrites both values and refreshes the label through
 * UpdateCaption. The Delete button sets the key code to -1, meaning no key, and UpdateCaption then
 * blanks the label and hides that button. The caller's ref arguments are overwritten, and true
 * returned, only when the dialog closes through OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AsNative;
using AsBase;

namespace astudio
{
#pragma warning disable 414 // unreferenced private field

public class DlgAssignSoundToKey : Form
{
	private Button CmdDelete;
	private Button Cancel;
	private Button OK;
	private Label LabelKeyCode;
	private Label Label1;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private Container components;
	/// <summary>
	/// ShowDlg presets this to true, so any way of closing other than OK counts as a cancel.
	/// </summary>
	private bool m_fCancel;
	/// <summary>
	/// Key code taken from KeyEventArgs.KeyCode as an int, or -1 when no key is assigned.
	/// </summary>
	private int m_keyCode;
	/// <summary>
	/// Modifier value from UiCtrl.ShiftAltCtrlOf; 0 means none and is left out of the caption.
	/// </summary>
	private int m_iShiftAltCtrl;
	public DlgAssignSoundToKey () :
		base ()
	{
		bool fSuccess = false;

		try
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent ();

			//
			// Additional constructor code after InitializeComponent goes here.
			// 
			AfterConstructed ();
			fSuccess = true;
		}
		finally
		{
			// If InitializeComponent or AfterConstructed throws, the half-built form's window
			// resources are released before the exception leaves the constructor.
			if (! fSuccess)
				base.Dispose (true);
		}
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose (bool disposing)
	{
		if (disposing)
		{
			if (components != null)
				components.Dispose ();
		}

		base.Dispose (disposing);
	}

#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent ()
	{
		this.CmdDelete = new Button ();
		this.Cancel = new Button ();
		this.OK = new Button ();
		this.LabelKeyCode = new Label ();
		this.Label1 = new Label ();
		this.SuspendLayout ();
	
		//
		// CmdDelete
		//
		this.CmdDelete.Name = "CmdDelete";
		this.CmdDelete.TabIndex = 4;
		this.CmdDelete.Location = new Point (65, 105);
		this.CmdDelete.Size = new Size (163, 25);
		this.CmdDelete.Text = "Assign no key to this sound";
		this.CmdDelete.Click += new EventHandler (CmdDelete_Click);

		//
		// Cancel
		//
		this.Cancel.Name = "Cancel";
		this.Cancel.TabIndex = 1;
		this.Cancel.Location = new Point (146, 138);
		this.Cancel.Size = new Size (82, 25);
		this.Cancel.Text = "Cancel";
		this.Cancel.Click += new EventHandler (Cancel_Click);

		//
		// OK
		//
		this.OK.Name = "OK";
		this.OK.TabIndex = 0;
		this.OK.Location = new Point (65, 138);
		this.OK.Size = new Size (74, 25);
		this.OK.Text = "OK";
		this.OK.Click += new EventHandler (OK_Click);

		//
		// LabelKeyCode
		//
		this.LabelKeyCode.Name = "LabelKeyCode";
		this.LabelKeyCode.TabIndex = 3;
		this.LabelKeyCode.Location = new Point (65, 73);
		this.LabelKeyCode.Size = new Size (163, 33);
		this.LabelKeyCode.Text = "";
		this.LabelKeyCode.BorderStyle = BorderStyle.Fixed3D;

		//
		// Label1
		//
		this.Label1.Name = "Label1";
		this.Label1.TabIndex = 2;
		this.Label1.Location = new Point (8, 8);
		this.Label1.Size = new Size (219, 50);
		this.Label1.Text = "Press the key on the computer keyboard that you want to assign to this sound, and then press the OK button.";

		this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add (this.CmdDelete);
		this.Controls.Add (this.Cancel);
		this.Controls.Add (this.OK);
		this.Controls.Add (this.LabelKeyCode);
		this.Controls.Add (this.Label1);
		this.AcceptButton = this.OK;
		this.CancelButton = this.Cancel;
		// Lets the form's OnKeyDown see key presses even while a button has focus; without it the
		// captured key would not change while a button is focused.
		this.KeyPreview = true;
		this.Name = "DlgAssignSoundToKey";
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.ShowInTaskbar = false;
		this.MinimizeBox = false;
		this.MaximizeBox = false;
		// Manual, so the position set by MDI.CenterWindowInMDI in ShowDlg is kept.
		this.StartPosition = FormStartPosition.Manual;
		this.Text = "Assign a sound to a key";
		this.ClientSize = new Size (232, 169);
		this.LabelKeyCode.ResumeLayout (false);
		this.ResumeLayout (false);
		this.PerformLayout ();
	}
#endregion

	#region post-creation debugger generated code
	private void AfterConstructed ()
	{
		// Runs after InitializeComponent so that every control and its text already exist.
		LocalizeGen.LocalizeForm (this);
	} // AfterConstructed
	#endregion

	protected override void OnKeyDown (KeyEventArgs e)
	{
		// Any key is accepted, including keys with no printable character; UpdateCaption still
		// casts the code to a char.
		m_keyCode = (int) e.KeyCode;
		unchecked
		{
			m_iShiftAltCtrl = UiCtrl.ShiftAltCtrlOf (e, false);
		}
		UpdateCaption ();
		// Called after the key is recorded so that KeyDown subscribers still receive the event.
		base.OnKeyDown (e);
	} // OnKeyDown

	public bool ShowDlg (ref int KeyCode, ref int iShiftAltCtrl)
	{
		m_fCancel = true;
		LabelKeyCode.Text = "";

		m_keyCode = KeyCode;
		m_iShiftAltCtrl = iShiftAltCtrl;
		// A caller passing -1 sees an empty label and no Delete button from the start.
		UpdateCaption ();

		MDI.CenterWindowInMDI (this);
		// Blocks until OK or Cancel closes the form.
		this.ShowDialog ();

		if (! m_fCancel)
		{
			KeyCode = m_keyCode;
			iShiftAltCtrl = m_iShiftAltCtrl;
		}
		return ! m_fCancel;
	} // ShowDlg

	private void Cancel_Click (object sender, EventArgs e)
	{
		m_fCancel = true;
		this.Close ();
	} // Cancel_Click

	private void CmdDelete_Click (object sender, EventArgs e)
	{
		// Only marks the key as cleared; the caller receives -1 only if OK is pressed afterwards.
		m_keyCode = -1;
		UpdateCaption ();
	} // CmdDelete_Click

	private void OK_Click (object sender, EventArgs e)
	{
		m_fCancel = false;
		this.Close ();
	} // OK_Click

	private void UpdateCaption ()
	{
		string strCaption = null;
		// Example: key code 65 with no modifiers gives "A (65)"; with a nonzero modifier value,
		// its StrUtl.HexStr text is inserted before the closing parenthesis. A code of -1 leaves
		// the caption null.
		switch (m_keyCode)
		{
		case -1:
			break;
		default:
			strCaption = new string ((char) m_keyCode, 1) + " (" +
				System.Convert.ToString (m_keyCode);
			if (m_iShiftAltCtrl != 0)
				strCaption += " " + StrUtl.HexStr (m_iShiftAltCtrl);
			strCaption += ")";
			break;
		}
		// The caption is null exactly when the code is -1, so Delete is shown only while a key is
		// assigned.
		CmdDelete.Visible = ! string.IsNullOrEmpty (strCaption);
		LabelKeyCode.Text = strCaption;
	} // UpdateCaption
} // class DlgAssignSoundToKey
} // namespace astudio
