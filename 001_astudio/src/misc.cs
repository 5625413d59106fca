using System;
using System.Windows.Forms;
using System.Drawing;
using AsBase;
namespace astudio
{
// Dialog to manage accent parameters
public class DlgAccent : Form
{
const string SZ_Ac0v = "Ac0v";
const string SZ_Ac1v = "Ac1v";
const string SZ_Ac2v = "Ac2v";	// Second accent volume
private ComboBox ComboBeat;
private ComboBox ComboBeat2;
private TextBox TextVolAccented2;
private TextBox TextVolNonAccented;
private TextBox TextVolAccented;
private Button Cancel;
private Button OK;
private Label LabelAccented2;
private Label LabelBeat2;
private Label LabelNonAccented;
private Label LabelAccented;
private Label LabelBeat;
private ToolTip ToolTip1;
private System.ComponentModel.IContainer components;
bool m_fCancel;
int m_iVolMax;	// Maximum volume (in user's terms)
int m_iVolNonAccented;	// Volume to use for non-accented notes
int m_iVolAccented;	// Volume to use for primary accented notes
int m_iVolAccented2;	// Volume to use for secondary accented notes
public DlgAccent()
	{
	// Required for Windows Form Designer support.
	InitializeComponent();
	AfterConstructed();
	}
// Clean up any resources being used.
protected override void Dispose(bool disposing)
	{
	if (disposing)
		{
		if (components != null)
			{
			components.Dispose();
			}
		}
	base.Dispose(disposing);
	}
// Designer layout
void InitializeComponent()
	{
	components = new System.ComponentModel.Container();
	ComboBeat2 = new ComboBox();
	TextVolAccented2 = new TextBox();
	TextVolNonAccented = new TextBox();
	TextVolAccented = new TextBox();
	ComboBeat = new ComboBox();
	Cancel = new Button();
	OK = new Button();
	LabelAccented2 = new Label();
	LabelBeat2 = new Label();
	LabelNonAccented = new Label();
	LabelAccented = new Label();
	LabelBeat = new Label();
	ToolTip1 = new ToolTip(components);
	SuspendLayout();
	// ComboBeat2
	ComboBeat2.DropDownStyle = ComboBoxStyle.DropDownList;
	ComboBeat2.Location = new Point(291, 113);
	ComboBeat2.Name = "ComboBeat2";
	ComboBeat2.Size = new Size(82, 21);
	ComboBeat2.TabIndex = 9;
	ToolTip1.SetToolTip(ComboBeat2, "Note to play for non-primary beats");
	ComboBeat2.SelectedIndexChanged += new EventHandler(ComboBeat2_SelectedIndexChanged);
	// TextVolAccented2
	TextVolAccented2.Location = new Point(291, 138);
	TextVolAccented2.Name = "TextVolAccented2";
	TextVolAccented2.Size = new Size(82, 20);
	TextVolAccented2.TabIndex = 11;
	// TextVolNonAccented
	TextVolNonAccented.Location = new Point(291, 8);
	TextVolNonAccented.Name = "TextVolNonAccented";
	TextVolNonAccented.Size = new Size(82, 20);
	TextVolNonAccented.TabIndex = 3;
	// TextVolAccented
	TextVolAccented.Location = new Point(291, 73);
	TextVolAccented.Name = "TextVolAccented";
	TextVolAccented.Size = new Size(82, 20);
	TextVolAccented.TabIndex = 7;
	// ComboBeat
	ComboBeat.DropDownStyle = ComboBoxStyle.DropDownList;
	ComboBeat.Location = new Point(291, 49);
	ComboBeat.Name = "ComboBeat";
	ComboBeat.Size = new Size(82, 21);
	ComboBeat.TabIndex = 5;
	ToolTip1.SetToolTip(ComboBeat, "Note to play for primary beats");
	ComboBeat.SelectedIndexChanged += new EventHandler(ComboBeat_SelectedIndexChanged);
	// Cancel
	Cancel.DialogResult = DialogResult.Cancel;
	Cancel.Location = new Point(307, 170);
	Cancel.Name = "Cancel";
	Cancel.Size = new Size(66, 25);
	Cancel.TabIndex = 1;
	Cancel.Text = "Cancel";
	Cancel.Click += new EventHandler(Cancel_Click);
	// OK
	OK.Location = new Point(235, 170);
	OK.Name = "OK";
	OK.Size = new Size(66, 25);
	OK.TabIndex = 0;
	OK.Text = "OK";
	OK.Click += new EventHandler(OK_Click);
	// LabelAccented2
	LabelAccented2.Location = new Point(8, 138);
	LabelAccented2.Name = "LabelAccented2";
	LabelAccented2.Size = new Size(270, 17);
	LabelAccented2.TabIndex = 10;
	LabelAccented2.TextAlign = ContentAlignment.TopRight;
	// LabelBeat2
	LabelBeat2.Location = new Point(8, 113);
	LabelBeat2.Name = "LabelBeat2";
	LabelBeat2.Size = new Size(270, 17);
	LabelBeat2.TabIndex = 8;
	LabelBeat2.TextAlign = ContentAlignment.TopRight;
	// LabelNonAccented
	LabelNonAccented.Location = new Point(8, 8);
	LabelNonAccented.Name = "LabelNonAccented";
	LabelNonAccented.Size = new Size(270, 17);
	LabelNonAccented.TabIndex = 2;
	LabelNonAccented.TextAlign = ContentAlignment.TopRight;
	// LabelAccented
	LabelAccented.Location = new Point(8, 73);
	LabelAccented.Name = "LabelAccented";
	LabelAccented.Size = new Size(270, 17);
	LabelAccented.TabIndex = 6;
	// LabelBeat
	LabelBeat.Location = new Point(8, 49);
	LabelBeat.Name = "LabelBeat";
	LabelBeat.Size = new Size(270, 17);
	LabelBeat.TabIndex = 4;
	LabelBeat.TextAlign = ContentAlignment.TopRight;
	// DlgAccent
	AutoScaleDimensions = new SizeF(6f, 13f);
	AutoScaleMode = AutoScaleMode.Font;
	AcceptButton = OK;
	CancelButton = Cancel;
	ClientSize = new Size(379, 201);
	Controls.Add(ComboBeat2);
	Controls.Add(TextVolAccented2);
	Controls.Add(TextVolNonAccented);
	Controls.Add(TextVolAccented);
	Controls.Add(ComboBeat);
	Controls.Add(Cancel);
	Controls.Add(OK);
	Controls.Add(LabelAccented2);
	Controls.Add(LabelBeat2);
	Controls.Add(LabelNonAccented);
	Controls.Add(LabelAccented);
	Controls.Add(LabelBeat);
	FormBorderStyle = FormBorderStyle.FixedDialog;
	MaximizeBox = false;
	MinimizeBox = false;
	Name = "DlgAccent";
	ShowInTaskbar = false;
	StartPosition = FormStartPosition.Manual;
	Text = "Add Accent Notes to Track";
	ResumeLayout(false);
	PerformLayout();
	}
// Handle init
void AfterConstructed()
	{
	LocalizeGen.LocalizeForm(this);
	}
/*	DlgAccent.ShowDlg */
/*----------------------------------------------------------------------------
	%%Function: DlgAccent.ShowDlg
	Initialize and show the add accents dialog, and show it.
----------------------------------------------------------------------------*/
public bool ShowDlg()
	{
	int tsNumerator = 0, tsDenominator = 0, quarterNotesPerBeat = 0, clockTicksPerBeat = 0, thirtySecondNotesPerQuarter = 0;
	int SelectedTrack = Core.TrackActive();
	TrkUtil.TrackTimeSig(SelectedTrack, 0, ref tsNumerator, ref tsDenominator, ref quarterNotesPerBeat, ref clockTicksPerBeat, ref thirtySecondNotesPerQuarter);
	// If the track doesn't have a time signature, use 4 for the accents
	if (tsNumerator < 1 || tsNumerator > 16)
		tsNumerator = 4;
	LabelBeat.Text = "Primary beat within measure to accent (1 to " + Convert.ToString(tsNumerator) + ")";
	LabelBeat2.Text = "Secondary beat within measure to accent (1 to " + Convert.ToString(tsNumerator) + ")";
	//fill in the combo boxes
	ComboBeat.Items.Clear();
	ComboBeat2.Items.Clear();
	UiCtrl.CtrlAddItem(ComboBeat, PageMgr.g_szNone);
	UiCtrl.CtrlAddItem(ComboBeat2, PageMgr.g_szNone);
	for (int i = 1; i <= (int)tsNumerator; i++)
		{
		UiCtrl.CtrlAddItem(ComboBeat, Convert.ToString(i));
		UiCtrl.CtrlAddItem(ComboBeat2, Convert.ToString(i));
		}
	// The default is beat 1 as the primary accent and none as the secondary, set after both lists
	// are filled so that index 1 exists.
	ComboBeat.SelectedIndex = 1;
	ComboBeat2.SelectedIndex = 0;
	// Figure out the user's idea of the max volume
	int iVolUserMax = PageMgr.VolUserOfVol127(127);
	// This is the upper bound for validation in OK_Click. Volumes use the user's scale, not 0 to
	// 127.
	m_iVolMax = iVolUserMax;	// Store, for later use..
	string szPrompt = "(1 to " + Convert.ToString(iVolUserMax) + ")";
	LabelNonAccented.Text = "Volume of non-accented notes " + szPrompt;
	LabelAccented.Text = "Volume of primary beat notes " + szPrompt;
	LabelAccented2.Text = "Volume of secondary beat notes " + szPrompt;
	// Retrieve settings from registry
	m_iVolNonAccented = RegUtilAs.GetRegSettingLong(SZ_Ac0v, 64);
	m_iVolAccented = RegUtilAs.GetRegSettingLong(SZ_Ac1v, 96);
	m_iVolAccented2 = RegUtilAs.GetRegSettingLong(SZ_Ac2v, 80);
	// Convert to user's preference and put in the boxes
	TextVolNonAccented.Text = Convert.ToString(PageMgr.VolUserOfVol127(m_iVolNonAccented));
	TextVolAccented.Text = Convert.ToString(PageMgr.VolUserOfVol127(m_iVolAccented));
	TextVolAccented2.Text = Convert.ToString(PageMgr.VolUserOfVol127(m_iVolAccented2));
	m_fCancel = false;
	MDI.CenterWindowInMDI(this);
	ShowDialog();
	// m_fCancel is set only in Cancel_Click. A close that does not go through that handler still
	// returns true.
	return !m_fCancel;	// Return TRUE if OK pressed, FALSE if cancel
	}
// Ready to roll
void OK_Click(System.Object sender, System.EventArgs e)
	{
	int iVolUser;
	int SelectedTrack = Core.TrackActive();
	// validate the data, and if we don't pass, set focus
	iVolUser = (int)UiPrompt.ValidNumber(TextVolNonAccented.Text, 1, m_iVolMax);
	// ValidNumber yielding less than 1 marks invalid input. Focus moves there and the dialog stays
	// open.
	if (iVolUser < 1)
		UiCtrl.SetCtrlFocus(TextVolNonAccented);
	else
		{
		m_iVolNonAccented = PageMgr.Vol127OfVolUser(iVolUser);
		if (ComboBeat.SelectedIndex > 0)
			{
			iVolUser = (int)UiPrompt.ValidNumber(TextVolAccented.Text, 1, m_iVolMax);
			if (iVolUser < 1)
				{
				UiCtrl.SetCtrlFocus(TextVolAccented);
				return;
				}
			}
		// If no primary beat is chosen, iVolUser still holds the non-accented volume here, and
		// that value is what gets stored as the primary volume.
		m_iVolAccented = PageMgr.Vol127OfVolUser(iVolUser);
		if (ComboBeat2.SelectedIndex > 0)
			{
			iVolUser = (int)UiPrompt.ValidNumber(TextVolAccented2.Text, 1, m_iVolMax);
			if (iVolUser < 1)
				{
				UiCtrl.SetCtrlFocus(TextVolAccented2);
				return;
				}
			}
		// In the same way, with no secondary beat this stores whichever volume was validated last.
		m_iVolAccented2 = PageMgr.Vol127OfVolUser(iVolUser);
		// Combo index 0 is "none", so -1 means no accent and index 1 becomes beat 0. For example,
		// in 3/4, index 3 gives beat 2.
		int iBeatOfNoteAccented = (int)ComboBeat.SelectedIndex - 1;	// -1 because we have "none" in the combo..
		int iBeatOfNoteAccented2 = (int)ComboBeat2.SelectedIndex - 1;	// -1 because we have "none" in the combo..
		// If track is polyphonic, prompt them
		if (TrkUtil.SetTrackAccents(SelectedTrack, m_iVolNonAccented, iBeatOfNoteAccented, m_iVolAccented, iBeatOfNoteAccented2, m_iVolAccented2, true) /* Determining if track is polyphonic */
					|| ErrMgr.MsgPromptStr("This track has notes with different (expressive) volume.\r\nThis operation may cause the track to sound more mechanical, but can be undone with Edit / Undo.\r\nDo you want to continue?", MessageBoxButtons.OKCancel) != DialogResult.Cancel)
			{
			// Undo is captured before the real change so Edit / Undo restores the track exactly as
			// it was.
			Undo.CaptureUndoTrack(SelectedTrack, "Accent");
			TrkUtil.SetTrackAccents(SelectedTrack, m_iVolNonAccented, iBeatOfNoteAccented, m_iVolAccented, iBeatOfNoteAccented2, m_iVolAccented2, false);		// Do it!
			// The registry holds the 0 to 127 values, not the user's units. ShowDlg converts them
			// back with VolUserOfVol127.
			RegUtilAs.SetRegSettingLong(SZ_Ac0v, m_iVolNonAccented);
			RegUtilAs.SetRegSettingLong(SZ_Ac1v, m_iVolAccented);
			RegUtilAs.SetRegSettingLong(SZ_Ac2v, m_iVolAccented2);
			Close();
			}
		}
	}
// Cancel
void Cancel_Click(System.Object sender, System.EventArgs e)
	{
	m_fCancel = true;
	Close();
	}
// Primary accent note changed
void ComboBeat_SelectedIndexChanged(System.Object sender, System.EventArgs e)
	{
	bool fAccented = (ComboBeat.SelectedIndex > 0);
	LabelAccented.Visible = fAccented;
	TextVolAccented.Visible = fAccented;
	// Only show 2nd accent is 1st accent showing..
	LabelBeat2.Visible = fAccented;
	ComboBeat2.Visible = fAccented;
	// If turning off Accent, set AccentPoss to none as well..
	if (!fAccented)
		{
		// Resetting to index 0 raises ComboBeat2_SelectedIndexChanged, which also hides the
		// secondary volume box.
		ComboBeat2.SelectedIndex = 0;
		}
	}
// Secondary (Accent Poss) changed
void ComboBeat2_SelectedIndexChanged(System.Object sender, System.EventArgs e)
	{
	bool fAccented = (ComboBeat2.SelectedIndex > 0);
	LabelAccented2.Visible = fAccented;
	TextVolAccented2.Visible = fAccented;
	}
}
// Dialog to manage riffs
public class DlgRiffProps : Form
{
private ComboBox ShortcutCombo;
private Button CmdDelete;
private Button CmdOK;
private ComboBox RiffNameCombo;
private Label Label2;
private Label Label1;
private ToolTip ToolTip1;
private System.ComponentModel.IContainer components;
bool m_fIgnoreEvents;
public DlgRiffProps()
	{
	// Required for Windows Form Designer support.
	InitializeComponent();
	AfterConstructed();
	}
// Clean up any resources being used.
protected override void Dispose(bool disposing)
	{
	if (disposing)
		{
		if (components != null)
			{
			components.Dispose();
			}
		}
	base.Dispose(disposing);
	}
// Designer layout
void InitializeComponent()
	{
	components = new System.ComponentModel.Container();
	ShortcutCombo = new ComboBox();
	CmdDelete = new Button();
	CmdOK = new Button();
	RiffNameCombo = new ComboBox();
	Label2 = new Label();
	Label1 = new Label();
	ToolTip1 = new ToolTip(components);
	SuspendLayout();
	// ShortcutCombo
	ShortcutCombo.DropDownStyle = ComboBoxStyle.DropDownList;
	ShortcutCombo.Location = new Point(170, 43);
	ShortcutCombo.Name = "ShortcutCombo";
	ShortcutCombo.Size = new Size(66, 21);
	ShortcutCombo.TabIndex = 6;
	ToolTip1.SetToolTip(ShortcutCombo, "Insert riff when this key is pressed in the Composer");
	ShortcutCombo.SelectedIndexChanged += new EventHandler(ShortcutCombo_SelectedIndexChanged);
	// CmdDelete
	CmdDelete.Location = new Point(243, 40);
	CmdDelete.Name = "CmdDelete";
	CmdDelete.Size = new Size(66, 25);
	CmdDelete.TabIndex = 4;
	CmdDelete.Text = "Delete";
	ToolTip1.SetToolTip(CmdDelete, "Delete the selected Riff");
	CmdDelete.Click += new EventHandler(CmdDelete_Click);
	// CmdOK
	CmdOK.Location = new Point(243, 70);
	CmdOK.Name = "CmdOK";
	CmdOK.Size = new Size(66, 25);
	CmdOK.TabIndex = 2;
	CmdOK.Text = "OK";
	CmdOK.Click += new EventHandler(CmdOK_Click);
	// RiffNameCombo
	RiffNameCombo.DropDownStyle = ComboBoxStyle.DropDownList;
	RiffNameCombo.Location = new Point(73, 8);
	RiffNameCombo.Name = "RiffNameCombo";
	RiffNameCombo.Size = new Size(236, 21);
	RiffNameCombo.TabIndex = 1;
	RiffNameCombo.SelectedIndexChanged += new EventHandler(RiffNameCombo_SelectedIndexChanged);
	// Label2
	Label2.Location = new Point(121, 46);
	Label2.Name = "Label2";
	Label2.Size = new Size(58, 25);
	Label2.TabIndex = 5;
	Label2.Text = "Shortcut:";
	// Label1
	Label1.Location = new Point(18, 8);
	Label1.Name = "Label1";
	Label1.Size = new Size(66, 17);
	Label1.TabIndex = 0;
	Label1.Text = "Riff name";
	// DlgRiffProps
	AutoScaleDimensions = new SizeF(6f, 13f);
	AutoScaleMode = AutoScaleMode.Font;
	AcceptButton = CmdOK;
	Controls.Add(ShortcutCombo);
	Controls.Add(CmdDelete);
	Controls.Add(CmdOK);
	Controls.Add(RiffNameCombo);
	Controls.Add(Label2);
	Controls.Add(Label1);
	FormBorderStyle = FormBorderStyle.FixedDialog;
	MaximizeBox = false;
	MinimizeBox = false;
	Name = "DlgRiffProps";
	ShowInTaskbar = false;
	StartPosition = FormStartPosition.Manual;
	Text = "Riff Properties";
	ClientSize = new Size(316, 100);
	ResumeLayout(false);
	PerformLayout();
	}
// Handle init
void AfterConstructed()
	{
	LocalizeGen.LocalizeForm(this);
	}
/*	DlgRiffProps.ShowDlg */
/*----------------------------------------------------------------------------
	%%Function: DlgRiffProps.ShowDlg
	Display/edit the riffs list as a modal dialog
----------------------------------------------------------------------------*/
public void ShowDlg()
	{
	// While the combos are filled, selection events would read a half-built list, so the handlers
	// ignore them.
	m_fIgnoreEvents = true;	// Don't process events when filling.
	RiffMgr.FillCombo(RiffNameCombo, false);
	RiffMgr.ShortcutComboFill(ShortcutCombo);
	m_fIgnoreEvents = false;
	// Make the first one current
	UiCtrl.SetCtrlListIndex(RiffNameCombo, (0));
	MDI.CenterWindowInMDI(this);
	ShowDialog();					// make us visible
	}
// delete current riff from the list
void CmdDelete_Click(System.Object sender, System.EventArgs e)
	{
	int hrf;
	hrf = UiCtrl.ItemDataOfSelectedIndex(RiffNameCombo);
	// -1 means nothing is selected, and then nothing is deleted.
	if (hrf != -1)
		{
		RiffMgr.Delete(hrf);	// delete current riff
		// The list is refilled from RiffMgr so that the deleted riff and any stale item data
		// disappear.
		RiffMgr.FillCombo(RiffNameCombo, false);
		if (RiffNameCombo.Items.Count > 0)
			{
			// Set it to the first (now current.)
			UiCtrl.SetCtrlListIndex(RiffNameCombo, 0);
			}
		else
			Close();
		}
	}
// Ok -- user finished, done adding riffs
void CmdOK_Click(System.Object sender, System.EventArgs e)
	{
	Close();	// Close the whole thing to be safe
	}
// current riff changed
void RiffNameCombo_SelectedIndexChanged(System.Object sender, System.EventArgs e)
	{
	if (m_fIgnoreEvents == false && RiffNameCombo.SelectedIndex >= 0)
		{
		int ishrt;
		ishrt = RiffMgr.ShortcutOfHriff(UiCtrl.ItemDataOfSelectedIndex(RiffNameCombo));
		// Dont process events when filling
		m_fIgnoreEvents = true;
		// The shortcut list is offset by one, so shortcut -1 selects index 0 and shortcut n
		// selects n + 1. The flag stops this from redefining the shortcut through
		// ShortcutCombo_SelectedIndexChanged.
		UiCtrl.SetCtrlListIndex(ShortcutCombo, (ishrt + 1));
		m_fIgnoreEvents = false;    // Process events again.
		}
	}
// Process shortcut change
void ShortcutCombo_SelectedIndexChanged(System.Object sender, System.EventArgs e)
	{
	if (!m_fIgnoreEvents)	// If we're modifying the combo, so we don't process events.
		{
		// This is the inverse of the +1 offset, so index 0 passes -1. The riff is identified by
		// its displayed name.
		RiffMgr.ShortcutDefine(RiffNameCombo.Text, ShortcutCombo.SelectedIndex - 1);
		}
	}
}
}
