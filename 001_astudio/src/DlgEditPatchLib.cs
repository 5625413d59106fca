//
//  DlgEditPatchLib.cs - Dialog to edit an entire Patch Library
//
using System;
using System.Drawing;
using System.Windows.Forms;
namespace astudio
{


	//*****************************************************************************************
	public class DlgEditPatchLib : System.Windows.Forms.Form
	{
		/// <summary>
		/// Builds the controls, then fills the combo boxes in AfterConstructed. If either step
		/// throws, the finally block disposes the half-built form before the exception leaves the
		/// constructor.
		/// </summary>
		public DlgEditPatchLib()
		{
			// Set to true only after both setup calls return, so the finally block can tell
			// whether construction failed.
			Boolean succeeded = false;
			try {
				//This call is required by the Under Windows Form Designer.
				InitializeComponent();
				//Add any constructor code after InitializeComponent call
				AfterConstructed();
				succeeded = true;
			}
			finally {
				if (!succeeded) {
					base.Dispose(true);
				}
			}
		}
		//Required by the Under Windows Form Designer
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Height given to ListBanks in the program and edit-program layouts when the bank list is
		/// shown; the programs frame is then placed 15 pixels below it.
		/// </summary>
		public static int LISTBANKS_FixedHeight = 67;
		/// <summary>
		/// Library being edited, set by InitDialog. Every handler and OnFormClosing read it, so
		/// InitDialog must run before the form is shown.
		/// </summary>
		private SynthPlib m_synthPlib;
		private String m_strPath;
		/// <summary>
		/// Set of bank NameSets. It also carries the global properties (transpose, latency, drum
		/// channel) through SetProp/GetProp.
		/// </summary>
		private NameSet m_psetSet;
		/// <summary>
		/// Set of controller-name NameSets; its first entry becomes m_csetCur when it holds exactly
		/// one.
		/// </summary>
		private NameSet m_csetSet;
		/// <summary>
		/// Set of drum-name NameSets that programs can attach to.
		/// </summary>
		private NameSet m_nsetSet;
		/// <summary>
		/// Bank currently shown or edited. Null tells the bank and program editors that the OK
		/// button should create a new bank.
		/// </summary>
		private NameSet m_psetCur;
		/// <summary>
		/// Controller set shown on the Controls tab. It stays null until InitDialog finds exactly
		/// one set or EnsureWeHaveCtrlSet creates one.
		/// </summary>
		private NameSet m_csetCur;
		/// <summary>
		/// Drum-name set being edited or attached to the current program; null means none or not
		/// yet created.
		/// </summary>
		private NameSet m_nsetCur;
		/// <summary>
		/// Zero-based MIDI number of the current program (the list shows it plus one); -1 means
		/// none, or that the edit panel is adding a new program.
		/// </summary>
		private int m_iProgCur;
		/// <summary>
		/// Zero-based note number of the drum name being edited; -1 means a new note.
		/// </summary>
		private int m_iNoteCur;
		/// <summary>
		/// Zero-based controller number selected in ListControllers; -1 makes the edit panel
		/// propose the next free number.
		/// </summary>
		private int m_iCtrlCur;
		private String m_strRpnNameSet;
		/// <summary>
		/// While true, the control event handlers return without acting. This lets code fill lists,
		/// combos and text boxes without the handlers changing the library or the layout.
		/// </summary>
		private Boolean m_fIgnoreEvents;
		/// <summary>
		/// Set by TextTranspose_TextChanged and cleared only when a valid value has been stored.
		/// Leaving the box therefore validates only after a real edit.
		/// </summary>
		private Boolean m_fTransposeChanged;
		/// <summary>
		/// Program name, MIDI number and drum flag stashed when the user jumps from the program
		/// editor to the drum-name editor; ChangeLayout restores them once on return and then
		/// clears them.
		/// </summary>
		private String m_strProgNameDefault;
		private String m_strMidiProgDefault;
		private Boolean m_fDrumDefault;
		public static String SZ_GeneralMIDIDrums = "General MIDI Drums";
		public static String SZ_Bank1 = "Bank1";
		private UiFrame1 FrameBanks;
		/// <summary>
		/// Layout codes chosen by ChangeLayout. Their order matters: codes below LAYOUT_Controllers
		/// belong to the MIDI Programs tab and are remembered in m_iLayout_MidiProgTab.
		/// </summary>
		private const int LAYOUT_None = 0;
		private const int LAYOUT_Banks = 1;
		private const int LAYOUT_EditBank = 2;
		private const int LAYOUT_Programs = 3;
		private const int LAYOUT_EditProgram = 4;
		private const int LAYOUT_EditNoteNameSet = 5;
		private const int LAYOUT_EditNoteName = 6;
		private const int LAYOUT_Controllers = 7;
		private const int LAYOUT_EditController = 8;
		/// <summary>
		/// Layout now shown; EnableButtons and OnKeyDown decide what is allowed from it.
		/// </summary>
		private int m_iLayoutCur;
		/// <summary>
		/// Last layout used on the MIDI Programs tab and on the Controls tab, restored by
		/// Tabs_SelectedIndexChanged when the user comes back to that tab.
		/// </summary>
		private int m_iLayout_MidiProgTab;
		private int m_iLayout_ControllersTab;
		/// <summary>
		/// Index of the tab that was selected before the current change, used to save that tab's
		/// layout on leaving.
		/// </summary>
		private int m_iTabPrev;
		/// <summary>
		/// Bank select method, equal to the ComboBankSelMethod index minus one. -1 is the
		/// single-bank mode, 0 splits the bank into MSB and LSB, and IBankMax gives the range for
		/// the other values.
		/// </summary>
		private int m_iBankSelMethod;
		private UiFrame1 FrameEditBank;
		private UiFrame1 FramePrograms;
		private UiFrame1 FrameEditNoteNameSet;
		private UiFrame1 FrameEditNoteName;
		private UiFrame1 FrameEditProgram;
		private UiFrame1 FrameControllers;
		private UiFrame1 FrameEditController;
		private System.Windows.Forms.TabControl Tabs;
		private System.Windows.Forms.TabPage TabControls;
		private System.Windows.Forms.TabPage TabBanks;
		private System.Windows.Forms.TabPage TabGlobals;
		private System.Windows.Forms.ComboBox ComboBankSelMethod;
		private System.Windows.Forms.TextBox TextPath;
		private System.Windows.Forms.TextBox TextSynthName;
		private System.Windows.Forms.TextBox TextMsecLatency;
		private System.Windows.Forms.TextBox TextTranspose;
		private System.Windows.Forms.TextBox TextNewBank;
		private System.Windows.Forms.TextBox TextMidiBankLsb;
		private System.Windows.Forms.TextBox TextNoteName;
		private System.Windows.Forms.TextBox TextMidiNote;
		private System.Windows.Forms.TextBox TextNameOfNoteNames;
		private System.Windows.Forms.TextBox TextNewProgram;
		private System.Windows.Forms.TextBox TextMidiProgram;
		private System.Windows.Forms.TextBox TextEditController;
		private System.Windows.Forms.TextBox TextMidiController;
		private System.Windows.Forms.CheckBox CheckGenMidiDrumChan;
		private System.Windows.Forms.Label LatencyLabel;
		private System.Windows.Forms.Label Label11;
		private System.Windows.Forms.Label Label5;
		private System.Windows.Forms.Label LabelBankSelMethod;
		private System.Windows.Forms.Label Label10;
		private System.Windows.Forms.Label LabelMidiBankLsb;
		private System.Windows.Forms.ListBox ListBanks;
		private System.Windows.Forms.Label Label4;
		private System.Windows.Forms.Label Label6;
		private System.Windows.Forms.ListBox ListNoteNames;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.ListBox ListPrograms;
		private System.Windows.Forms.CheckBox CheckDrumSounds;
		private System.Windows.Forms.ComboBox ComboNoteNames;
		private System.Windows.Forms.ComboBox ComboFamily;
		private System.Windows.Forms.Label LabelNoteNames;
		private System.Windows.Forms.Label Label7;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Button CmdOkEditProg;
		private System.Windows.Forms.Button CmdOkEditBank;
		private System.Windows.Forms.Button CmdCancelNewBank;
		private System.Windows.Forms.Button CmdFillWithGenMidi;
		private System.Windows.Forms.Button CmdOkNoteName;
		private System.Windows.Forms.Button CmdCancelNoteName;
		private System.Windows.Forms.Button CmdDelNote;
		private System.Windows.Forms.Button CmdAddNote;
		private System.Windows.Forms.Button CmdCloseNoteNames;
		private System.Windows.Forms.Button CmdDelProgram;
		private System.Windows.Forms.Button CmdAddProgram;
		private System.Windows.Forms.Button CmdEditNoteNames;
		private System.Windows.Forms.Button CmdCancelEditProg;
		private System.Windows.Forms.Button CmdEditProgram;
		private System.Windows.Forms.Button CmdDelBank;
		private System.Windows.Forms.Button CmdAddBank;
		private System.Windows.Forms.Button CmdEditBank;
		private System.Windows.Forms.Button CmdEditController;
		private System.Windows.Forms.Button CmdAddStdControllers;
		private System.Windows.Forms.Button CmdAddController;
		private System.Windows.Forms.Button CmdDeleteController;
		private System.Windows.Forms.Button CmdOkEditController;
		private System.Windows.Forms.Button CmdCancelEditController;
		private System.Windows.Forms.Button CmdCloseWithoutSave;
		private System.Windows.Forms.Button CmdSaveWithoutClose;
		private System.Windows.Forms.Button CmdSaveAndClose;
		private System.Windows.Forms.ToolTip ToolTip1;
		private System.Windows.Forms.Button CmdHelp;
		private System.Windows.Forms.ListBox ListControllers;
		private System.Windows.Forms.Label Label9;
		private System.Windows.Forms.Label Label8;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox TextMidiBankMsb;
		private System.Windows.Forms.Label LabelMidiBankMsb;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.
		//Do not modify it using the code editor.
		private void InitializeComponent()
		{
			this.FrameBanks = new UiFrame1();
			this.FrameEditBank = new UiFrame1();
			this.FramePrograms = new UiFrame1();
			this.FrameEditProgram = new UiFrame1();
			this.FrameEditNoteNameSet = new UiFrame1();
			this.FrameEditNoteName = new UiFrame1();
			this.FrameControllers = new UiFrame1();
			this.FrameEditController = new UiFrame1();
			this.components = new System.ComponentModel.Container();
			this.CmdHelp = new System.Windows.Forms.Button();
			this.Tabs = new System.Windows.Forms.TabControl();
			this.TabGlobals = new System.Windows.Forms.TabPage();
			this.TextSynthName = new System.Windows.Forms.TextBox();
			this.TextPath = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.LabelBankSelMethod = new System.Windows.Forms.Label();
			this.Label10 = new System.Windows.Forms.Label();
			this.ComboBankSelMethod = new System.Windows.Forms.ComboBox();
			this.TextMsecLatency = new System.Windows.Forms.TextBox();
			this.TextTranspose = new System.Windows.Forms.TextBox();
			this.CheckGenMidiDrumChan = new System.Windows.Forms.CheckBox();
			this.LatencyLabel = new System.Windows.Forms.Label();
			this.Label11 = new System.Windows.Forms.Label();
			this.TabBanks = new System.Windows.Forms.TabPage();
			this.ListBanks = new System.Windows.Forms.ListBox();
			this.Label5 = new System.Windows.Forms.Label();
			this.TextNewBank = new System.Windows.Forms.TextBox();
			this.LabelMidiBankMsb = new System.Windows.Forms.Label();
			this.LabelMidiBankLsb = new System.Windows.Forms.Label();
			this.TextMidiBankMsb = new System.Windows.Forms.TextBox();
			this.TextMidiBankLsb = new System.Windows.Forms.TextBox();
			this.CmdOkEditBank = new System.Windows.Forms.Button();
			this.CmdCancelNewBank = new System.Windows.Forms.Button();
			this.ListPrograms = new System.Windows.Forms.ListBox();
			this.CmdFillWithGenMidi = new System.Windows.Forms.Button();
			this.CmdAddProgram = new System.Windows.Forms.Button();
			this.CmdEditProgram = new System.Windows.Forms.Button();
			this.CmdDelProgram = new System.Windows.Forms.Button();
			this.TextNewProgram = new System.Windows.Forms.TextBox();
			this.TextMidiProgram = new System.Windows.Forms.TextBox();
			this.ComboFamily = new System.Windows.Forms.ComboBox();
			this.CheckDrumSounds = new System.Windows.Forms.CheckBox();
			this.ComboNoteNames = new System.Windows.Forms.ComboBox();
			this.CmdEditNoteNames = new System.Windows.Forms.Button();
			this.CmdOkEditProg = new System.Windows.Forms.Button();
			this.CmdCancelEditProg = new System.Windows.Forms.Button();
			this.LabelNoteNames = new System.Windows.Forms.Label();
			this.Label7 = new System.Windows.Forms.Label();
			this.Label1 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.TextNameOfNoteNames = new System.Windows.Forms.TextBox();
			this.ListNoteNames = new System.Windows.Forms.ListBox();
			this.CmdCloseNoteNames = new System.Windows.Forms.Button();
			this.CmdAddNote = new System.Windows.Forms.Button();
			this.CmdDelNote = new System.Windows.Forms.Button();
			this.TextNoteName = new System.Windows.Forms.TextBox();
			this.TextMidiNote = new System.Windows.Forms.TextBox();
			this.CmdOkNoteName = new System.Windows.Forms.Button();
			this.CmdCancelNoteName = new System.Windows.Forms.Button();
			this.Label4 = new System.Windows.Forms.Label();
			this.Label6 = new System.Windows.Forms.Label();
			this.CmdAddBank = new System.Windows.Forms.Button();
			this.CmdEditBank = new System.Windows.Forms.Button();
			this.CmdDelBank = new System.Windows.Forms.Button();
			this.TabControls = new System.Windows.Forms.TabPage();
			this.ListControllers = new System.Windows.Forms.ListBox();
			this.CmdAddController = new System.Windows.Forms.Button();
			this.CmdAddStdControllers = new System.Windows.Forms.Button();
			this.CmdEditController = new System.Windows.Forms.Button();
			this.CmdDeleteController = new System.Windows.Forms.Button();
			this.TextEditController = new System.Windows.Forms.TextBox();
			this.TextMidiController = new System.Windows.Forms.TextBox();
			this.CmdOkEditController = new System.Windows.Forms.Button();
			this.CmdCancelEditController = new System.Windows.Forms.Button();
			this.Label9 = new System.Windows.Forms.Label();
			this.Label8 = new System.Windows.Forms.Label();
			this.CmdCloseWithoutSave = new System.Windows.Forms.Button();
			this.CmdSaveWithoutClose = new System.Windows.Forms.Button();
			this.CmdSaveAndClose = new System.Windows.Forms.Button();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.Tabs.SuspendLayout();
			this.TabGlobals.SuspendLayout();
			this.TabBanks.SuspendLayout();
			this.FrameBanks.SuspendLayout();
			this.FrameEditBank.SuspendLayout();
			this.FramePrograms.SuspendLayout();
			this.FrameEditProgram.SuspendLayout();
			this.FrameEditNoteNameSet.SuspendLayout();
			this.FrameEditNoteName.SuspendLayout();
			this.TabControls.SuspendLayout();
			this.FrameControllers.SuspendLayout();
			this.FrameEditController.SuspendLayout();
			this.SuspendLayout();
			//CmdHelp
			this.CmdHelp.Location = new System.Drawing.Point(55, 356);
			this.CmdHelp.Name = "CmdHelp";
			this.CmdHelp.Size = new System.Drawing.Size(122, 24);
			this.CmdHelp.TabIndex = 0;
			this.CmdHelp.Text = "Help";
			this.CmdHelp.Click += new System.EventHandler(this.CmdHelp_Click);
			//Tabs
			this.Tabs.Controls.Add(this.TabGlobals);
			this.Tabs.Controls.Add(this.TabBanks);
			this.Tabs.Controls.Add(this.TabControls);
			this.Tabs.Location = new System.Drawing.Point(0, 0);
			this.Tabs.Name = "Tabs";
			this.Tabs.SelectedIndex = 0;
			this.Tabs.Size = new System.Drawing.Size(565, 349);
			this.Tabs.TabIndex = 0;
			this.Tabs.SelectedIndexChanged += new System.EventHandler(this.Tabs_SelectedIndexChanged);
			//TabGlobals
			this.TabGlobals.Controls.Add(this.TextSynthName);
			this.TabGlobals.Controls.Add(this.TextPath);
			this.TabGlobals.Controls.Add(this.label12);
			this.TabGlobals.Controls.Add(this.LabelBankSelMethod);
			this.TabGlobals.Controls.Add(this.Label10);
			this.TabGlobals.Controls.Add(this.ComboBankSelMethod);
			this.TabGlobals.Controls.Add(this.TextMsecLatency);
			this.TabGlobals.Controls.Add(this.TextTranspose);
			this.TabGlobals.Controls.Add(this.CheckGenMidiDrumChan);
			this.TabGlobals.Controls.Add(this.LatencyLabel);
			this.TabGlobals.Controls.Add(this.Label11);
			this.TabGlobals.Location = new System.Drawing.Point(4, 22);
			this.TabGlobals.Name = "TabGlobals";
			this.TabGlobals.Size = new System.Drawing.Size(557, 323);
			this.TabGlobals.TabIndex = 0;
			this.TabGlobals.Text = "Global properties";
			//TextSynthName
			this.TextSynthName.BackColor = System.Drawing.SystemColors.Window;
			this.TextSynthName.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextSynthName.Location = new System.Drawing.Point(138, 32);
			this.TextSynthName.Name = "TextSynthName";
			this.TextSynthName.Size = new System.Drawing.Size(115, 20);
			this.TextSynthName.TabIndex = 1;
			this.ToolTip1.SetToolTip(this.TextSynthName, "Number of half-steps that all notes played by this synthesizer are to be transpos" + "ed, or shifted");
			//TextPath
			this.TextPath.Location = new System.Drawing.Point(138, 12);
			this.TextPath.Name = "TextPath";
			this.TextPath.Size = new System.Drawing.Size(414, 20);
			this.TextPath.TabIndex = 0;
			this.ToolTip1.SetToolTip(this.TextPath, "Where this file is saved on your disk.");
			//label12
			this.label12.Location = new System.Drawing.Point(19, 35);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(118, 20);
			this.label12.TabIndex = 2;
			this.label12.Text = "Synthesizer's name:";
			this.label12.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.ToolTip1.SetToolTip(this.label12, "Transposes all notes played by this synthesizer");
			//LabelBankSelMethod
			this.LabelBankSelMethod.Location = new System.Drawing.Point(8, 61);
			this.LabelBankSelMethod.Name = "LabelBankSelMethod";
			this.LabelBankSelMethod.Size = new System.Drawing.Size(129, 18);
			this.LabelBankSelMethod.TabIndex = 3;
			this.LabelBankSelMethod.Text = "Bank Select Method:";
			this.LabelBankSelMethod.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//Label10
			this.Label10.Location = new System.Drawing.Point(24, 13);
			this.Label10.Name = "Label10";
			this.Label10.Size = new System.Drawing.Size(114, 17);
			this.Label10.TabIndex = 4;
			this.Label10.Text = "Patch Library\'s Path:";
			this.Label10.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//ComboBankSelMethod
			this.ComboBankSelMethod.BackColor = System.Drawing.SystemColors.Window;
			this.ComboBankSelMethod.ForeColor = System.Drawing.SystemColors.WindowText;
			this.ComboBankSelMethod.Location = new System.Drawing.Point(138, 58);
			this.ComboBankSelMethod.Name = "ComboBankSelMethod";
			this.ComboBankSelMethod.Size = new System.Drawing.Size(276, 21);
			this.ComboBankSelMethod.TabIndex = 2;
			this.ToolTip1.SetToolTip(this.ComboBankSelMethod, "Consult your synthesizer documentation for how to set this.  If unsure, set it to" + " 0.");
			this.ComboBankSelMethod.SelectedIndexChanged += new System.EventHandler(this.ComboBankSelMethod_SelectedIndexChanged);
			//TextMsecLatency
			this.TextMsecLatency.BackColor = System.Drawing.SystemColors.Window;
			this.TextMsecLatency.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextMsecLatency.Location = new System.Drawing.Point(138, 111);
			this.TextMsecLatency.Name = "TextMsecLatency";
			this.TextMsecLatency.Size = new System.Drawing.Size(115, 20);
			this.TextMsecLatency.TabIndex = 4;
			this.ToolTip1.SetToolTip(this.TextMsecLatency, "Normally 0.  Set to 500 for Software WaveTable Synthesizers to correct sync probl" + "em");
			this.TextMsecLatency.Leave += new System.EventHandler(this.TextMsecLatency_LostFocus);
			//TextTranspose
			this.TextTranspose.BackColor = System.Drawing.SystemColors.Window;
			this.TextTranspose.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextTranspose.Location = new System.Drawing.Point(138, 85);
			this.TextTranspose.Name = "TextTranspose";
			this.TextTranspose.Size = new System.Drawing.Size(115, 20);
			this.TextTranspose.TabIndex = 3;
			this.ToolTip1.SetToolTip(this.TextTranspose, "Number of half-steps that all notes played by this synthesizer are to be transpos" + "ed, or shifted");
			this.TextTranspose.TextChanged += new System.EventHandler(this.TextTranspose_TextChanged);
			this.TextTranspose.Leave += new System.EventHandler(this.TextTranspose_LostFocus);
			//CheckGenMidiDrumChan
			this.CheckGenMidiDrumChan.Location = new System.Drawing.Point(138, 137);
			this.CheckGenMidiDrumChan.Name = "CheckGenMidiDrumChan";
			this.CheckGenMidiDrumChan.Size = new System.Drawing.Size(389, 24);
			this.CheckGenMidiDrumChan.TabIndex = 5;
			this.CheckGenMidiDrumChan.Text = "General MIDI Drums (always uses MIDI Channel 10 for drum sounds)";
			this.CheckGenMidiDrumChan.Click += new System.EventHandler(this.CheckGenMidiDrumChan_Click);
			//LatencyLabel
			this.LatencyLabel.Location = new System.Drawing.Point(16, 114);
			this.LatencyLabel.Name = "LatencyLabel";
			this.LatencyLabel.Size = new System.Drawing.Size(121, 24);
			this.LatencyLabel.TabIndex = 6;
			this.LatencyLabel.Text = "Latency in milliseconds:";
			this.LatencyLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//Label11
			this.Label11.Location = new System.Drawing.Point(61, 88);
			this.Label11.Name = "Label11";
			this.Label11.Size = new System.Drawing.Size(77, 20);
			this.Label11.TabIndex = 7;
			this.Label11.Text = "Transpose:";
			this.Label11.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.ToolTip1.SetToolTip(this.Label11, "Transposes all notes played by this synthesizer");
			//TabBanks
			this.TabBanks.Controls.Add(this.FrameBanks);
			this.TabBanks.Location = new System.Drawing.Point(4, 22);
			this.TabBanks.Name = "TabBanks";
			this.TabBanks.Size = new System.Drawing.Size(557, 323);
			this.TabBanks.TabIndex = 1;
			this.TabBanks.Text = "MIDI Programs";
			//FrameBanks
			this.FrameBanks.Controls.Add(this.ListBanks);
			this.FrameBanks.Controls.Add(this.FrameEditBank);
			this.FrameBanks.Controls.Add(this.FramePrograms);
			this.FrameBanks.Controls.Add(this.CmdAddBank);
			this.FrameBanks.Controls.Add(this.CmdEditBank);
			this.FrameBanks.Controls.Add(this.CmdDelBank);
			this.FrameBanks.Location = new System.Drawing.Point(8, 12);
			this.FrameBanks.Name = "FrameBanks";
			this.FrameBanks.Size = new System.Drawing.Size(543, 308);
			this.FrameBanks.TabIndex = 13;
			this.FrameBanks.TabStop = false;
			this.FrameBanks.Text = "Banks ";
			//ListBanks
			this.ListBanks.BackColor = System.Drawing.SystemColors.Window;
			this.ListBanks.ForeColor = System.Drawing.SystemColors.WindowText;
			this.ListBanks.Location = new System.Drawing.Point(16, 16);
			this.ListBanks.Name = "ListBanks";
			this.ListBanks.Size = new System.Drawing.Size(381, 56);
			this.ListBanks.TabIndex = 0;
			this.ToolTip1.SetToolTip(this.ListBanks, "Synthesizer\'s list of Banks");
			this.ListBanks.SelectedIndexChanged += new System.EventHandler(this.ListBanks_SelectedIndexChanged);
			this.ListBanks.DoubleClick += new System.EventHandler(this.ListBanks_DoubleClick);
			//FrameEditBank
			this.FrameEditBank.Controls.Add(this.Label5);
			this.FrameEditBank.Controls.Add(this.TextNewBank);
			this.FrameEditBank.Controls.Add(this.LabelMidiBankMsb);
			this.FrameEditBank.Controls.Add(this.LabelMidiBankLsb);
			this.FrameEditBank.Controls.Add(this.TextMidiBankMsb);
			this.FrameEditBank.Controls.Add(this.TextMidiBankLsb);
			this.FrameEditBank.Controls.Add(this.CmdOkEditBank);
			this.FrameEditBank.Controls.Add(this.CmdCancelNewBank);
			this.FrameEditBank.Location = new System.Drawing.Point(16, 218);
			this.FrameEditBank.Name = "FrameEditBank";
			this.FrameEditBank.Size = new System.Drawing.Size(381, 90);
			this.FrameEditBank.TabIndex = 4;
			this.FrameEditBank.TabStop = false;
			this.FrameEditBank.Text = "Edit Bank";
			//Label5
			this.Label5.Location = new System.Drawing.Point(8, 16);
			this.Label5.Name = "Label5";
			this.Label5.Size = new System.Drawing.Size(60, 20);
			this.Label5.TabIndex = 0;
			this.Label5.Text = "Name:";
			this.Label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//TextNewBank
			this.TextNewBank.BackColor = System.Drawing.SystemColors.Window;
			this.TextNewBank.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextNewBank.Location = new System.Drawing.Point(70, 16);
			this.TextNewBank.Name = "TextNewBank";
			this.TextNewBank.Size = new System.Drawing.Size(182, 20);
			this.TextNewBank.TabIndex = 0;
			//LabelMidiBankMsb
			this.LabelMidiBankMsb.Location = new System.Drawing.Point(16, 60);
			this.LabelMidiBankMsb.Name = "LabelMidiBankMsb";
			this.LabelMidiBankMsb.Size = new System.Drawing.Size(156, 17);
			this.LabelMidiBankMsb.TabIndex = 1;
			this.LabelMidiBankMsb.Text = "MIDI Bank MSB:  (1 to 128):";
			this.LabelMidiBankMsb.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//LabelMidiBankLsb
			this.LabelMidiBankLsb.Location = new System.Drawing.Point(16, 40);
			this.LabelMidiBankLsb.Name = "LabelMidiBankLsb";
			this.LabelMidiBankLsb.Size = new System.Drawing.Size(153, 17);
			this.LabelMidiBankLsb.TabIndex = 2;
			this.LabelMidiBankLsb.Text = "MIDI Bank LSB:  (1 to 128):";
			this.LabelMidiBankLsb.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//TextMidiBankMsb
			this.TextMidiBankMsb.BackColor = System.Drawing.SystemColors.Window;
			this.TextMidiBankMsb.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextMidiBankMsb.Location = new System.Drawing.Point(178, 61);
			this.TextMidiBankMsb.Name = "TextMidiBankMsb";
			this.TextMidiBankMsb.Size = new System.Drawing.Size(74, 20);
			this.TextMidiBankMsb.TabIndex = 2;
			this.ToolTip1.SetToolTip(this.TextMidiBankMsb, "If your synthesizer document defines numbers from 0 to N, add one to that number");
			//TextMidiBankLsb
			this.TextMidiBankLsb.BackColor = System.Drawing.SystemColors.Window;
			this.TextMidiBankLsb.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextMidiBankLsb.Location = new System.Drawing.Point(178, 40);
			this.TextMidiBankLsb.Name = "TextMidiBankLsb";
			this.TextMidiBankLsb.Size = new System.Drawing.Size(74, 20);
			this.TextMidiBankLsb.TabIndex = 1;
			this.ToolTip1.SetToolTip(this.TextMidiBankLsb, "If your synthesizer document defines numbers from 0 to N, add one to that number");
			//CmdOkEditBank
			this.CmdOkEditBank.Location = new System.Drawing.Point(275, 16);
			this.CmdOkEditBank.Name = "CmdOkEditBank";
			this.CmdOkEditBank.Size = new System.Drawing.Size(90, 24);
			this.CmdOkEditBank.TabIndex = 3;
			this.CmdOkEditBank.Text = "OK";
			this.CmdOkEditBank.Click += new System.EventHandler(this.CmdOkEditBank_Click);
			//CmdCancelNewBank
			this.CmdCancelNewBank.Location = new System.Drawing.Point(275, 40);
			this.CmdCancelNewBank.Name = "CmdCancelNewBank";
			this.CmdCancelNewBank.Size = new System.Drawing.Size(90, 24);
			this.CmdCancelNewBank.TabIndex = 4;
			this.CmdCancelNewBank.Text = "Cancel";
			this.CmdCancelNewBank.Click += new System.EventHandler(this.CmdCancelNewBank_Click);
			//FramePrograms
			this.FramePrograms.Controls.Add(this.ListPrograms);
			this.FramePrograms.Controls.Add(this.CmdFillWithGenMidi);
			this.FramePrograms.Controls.Add(this.CmdAddProgram);
			this.FramePrograms.Controls.Add(this.CmdEditProgram);
			this.FramePrograms.Controls.Add(this.CmdDelProgram);
			this.FramePrograms.Controls.Add(this.FrameEditProgram);
			this.FramePrograms.Controls.Add(this.FrameEditNoteNameSet);
			this.FramePrograms.Location = new System.Drawing.Point(16, 81);
			this.FramePrograms.Name = "FramePrograms";
			this.FramePrograms.Size = new System.Drawing.Size(519, 203);
			this.FramePrograms.TabIndex = 24;
			this.FramePrograms.TabStop = false;
			this.FramePrograms.Text = "Programs";
			//ListPrograms
			this.ListPrograms.BackColor = System.Drawing.SystemColors.Window;
			this.ListPrograms.ForeColor = System.Drawing.SystemColors.WindowText;
			this.ListPrograms.Location = new System.Drawing.Point(16, 16);
			this.ListPrograms.Name = "ListPrograms";
			this.ListPrograms.Size = new System.Drawing.Size(357, 43);
			this.ListPrograms.TabIndex = 0;
			this.ToolTip1.SetToolTip(this.ListPrograms, "Programs (or instrument sounds) defined in the current Bank");
			this.ListPrograms.SelectedIndexChanged += new System.EventHandler(this.ListPrograms_SelectedIndexChanged);
			this.ListPrograms.DoubleClick += new System.EventHandler(this.ListPrograms_DoubleClick);
			//CmdFillWithGenMidi
			this.CmdFillWithGenMidi.Location = new System.Drawing.Point(380, 88);
			this.CmdFillWithGenMidi.Name = "CmdFillWithGenMidi";
			this.CmdFillWithGenMidi.Size = new System.Drawing.Size(130, 24);
			this.CmdFillWithGenMidi.TabIndex = 4;
			this.CmdFillWithGenMidi.Text = "Fill with General MIDI";
			this.ToolTip1.SetToolTip(this.CmdFillWithGenMidi, "Add a new program (or instrument sound) to the current bank.");
			this.CmdFillWithGenMidi.Click += new System.EventHandler(this.CmdFillWithGenMidi_Click);
			//CmdAddProgram
			this.CmdAddProgram.Location = new System.Drawing.Point(380, 16);
			this.CmdAddProgram.Name = "CmdAddProgram";
			this.CmdAddProgram.Size = new System.Drawing.Size(130, 24);
			this.CmdAddProgram.TabIndex = 1;
			this.CmdAddProgram.Text = "Add program";
			this.ToolTip1.SetToolTip(this.CmdAddProgram, "Add a new program (or instrument sound) to the current bank.");
			this.CmdAddProgram.Click += new System.EventHandler(this.CmdAddProgram_Click);
			//CmdEditProgram
			this.CmdEditProgram.Location = new System.Drawing.Point(380, 40);
			this.CmdEditProgram.Name = "CmdEditProgram";
			this.CmdEditProgram.Size = new System.Drawing.Size(130, 24);
			this.CmdEditProgram.TabIndex = 2;
			this.CmdEditProgram.Text = "Edit current program";
			this.CmdEditProgram.Click += new System.EventHandler(this.CmdEditProgram_Click);
			//CmdDelProgram
			this.CmdDelProgram.Location = new System.Drawing.Point(380, 64);
			this.CmdDelProgram.Name = "CmdDelProgram";
			this.CmdDelProgram.Size = new System.Drawing.Size(130, 24);
			this.CmdDelProgram.TabIndex = 3;
			this.CmdDelProgram.Text = "Delete current program";
			this.CmdDelProgram.Click += new System.EventHandler(this.CmdDelProgram_Click);
			//FrameEditProgram
			this.FrameEditProgram.Controls.Add(this.TextNewProgram);
			this.FrameEditProgram.Controls.Add(this.TextMidiProgram);
			this.FrameEditProgram.Controls.Add(this.ComboFamily);
			this.FrameEditProgram.Controls.Add(this.CheckDrumSounds);
			this.FrameEditProgram.Controls.Add(this.ComboNoteNames);
			this.FrameEditProgram.Controls.Add(this.CmdEditNoteNames);
			this.FrameEditProgram.Controls.Add(this.CmdOkEditProg);
			this.FrameEditProgram.Controls.Add(this.CmdCancelEditProg);
			this.FrameEditProgram.Controls.Add(this.LabelNoteNames);
			this.FrameEditProgram.Controls.Add(this.Label7);
			this.FrameEditProgram.Controls.Add(this.Label1);
			this.FrameEditProgram.Controls.Add(this.Label2);
			this.FrameEditProgram.Location = new System.Drawing.Point(16, 65);
			this.FrameEditProgram.Name = "FrameEditProgram";
			this.FrameEditProgram.Size = new System.Drawing.Size(360, 122);
			this.FrameEditProgram.TabIndex = 36;
			this.FrameEditProgram.TabStop = false;
			this.FrameEditProgram.Text = "Edit Program";
			//TextNewProgram
			this.TextNewProgram.BackColor = System.Drawing.SystemColors.Window;
			this.TextNewProgram.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextNewProgram.Location = new System.Drawing.Point(65, 16);
			this.TextNewProgram.Name = "TextNewProgram";
			this.TextNewProgram.Size = new System.Drawing.Size(187, 20);
			this.TextNewProgram.TabIndex = 0;
			this.ToolTip1.SetToolTip(this.TextNewProgram, "Name you want to associate with this program (e.g. Piano,  Guitar, etc.)");
			//TextMidiProgram
			this.TextMidiProgram.BackColor = System.Drawing.SystemColors.Window;
			this.TextMidiProgram.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextMidiProgram.Location = new System.Drawing.Point(186, 40);
			this.TextMidiProgram.Name = "TextMidiProgram";
			this.TextMidiProgram.Size = new System.Drawing.Size(66, 20);
			this.TextMidiProgram.TabIndex = 1;
			this.ToolTip1.SetToolTip(this.TextMidiProgram, "If your synthesizer document defines numbers from 0 to 127, add one to that numbe" + "r");
			//ComboFamily
			this.ComboFamily.BackColor = System.Drawing.SystemColors.Window;
			this.ComboFamily.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboFamily.ForeColor = System.Drawing.SystemColors.WindowText;
			this.ComboFamily.Location = new System.Drawing.Point(89, 65);
			this.ComboFamily.Name = "ComboFamily";
			this.ComboFamily.Size = new System.Drawing.Size(163, 21);
			this.ComboFamily.TabIndex = 2;
			this.ToolTip1.SetToolTip(this.ComboFamily, "Instrument family - just for your use - not essential information");
			//CheckDrumSounds
			this.CheckDrumSounds.Location = new System.Drawing.Point(267, 67);
			this.CheckDrumSounds.Name = "CheckDrumSounds";
			this.CheckDrumSounds.Size = new System.Drawing.Size(90, 24);
			this.CheckDrumSounds.TabIndex = 3;
			this.CheckDrumSounds.Text = "Drum sounds";
			this.ToolTip1.SetToolTip(this.CheckDrumSounds, "Check if each note in this programplays plays a different drum sound, rather than" + " different pitches of an instrument");
			this.CheckDrumSounds.Click += new System.EventHandler(this.CheckDrumSounds_Click);
			//ComboNoteNames
			this.ComboNoteNames.BackColor = System.Drawing.SystemColors.Window;
			this.ComboNoteNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboNoteNames.ForeColor = System.Drawing.SystemColors.WindowText;
			this.ComboNoteNames.Location = new System.Drawing.Point(89, 92);
			this.ComboNoteNames.Name = "ComboNoteNames";
			this.ComboNoteNames.Size = new System.Drawing.Size(163, 21);
			this.ComboNoteNames.TabIndex = 4;
			this.ToolTip1.SetToolTip(this.ComboNoteNames, "Name of a set of drum sounds for this program");
			this.ComboNoteNames.SelectedIndexChanged += new System.EventHandler(this.ComboNoteNames_SelectedIndexChanged);
			//CmdEditNoteNames
			this.CmdEditNoteNames.Location = new System.Drawing.Point(267, 90);
			this.CmdEditNoteNames.Name = "CmdEditNoteNames";
			this.CmdEditNoteNames.Size = new System.Drawing.Size(82, 24);
			this.CmdEditNoteNames.TabIndex = 5;
			this.CmdEditNoteNames.Text = "Edit Names";
			this.ToolTip1.SetToolTip(this.CmdEditNoteNames, "Edit the list of drum sounds");
			this.CmdEditNoteNames.Click += new System.EventHandler(this.CmdEditNoteNames_Click);
			//CmdOkEditProg
			this.CmdOkEditProg.Location = new System.Drawing.Point(267, 16);
			this.CmdOkEditProg.Name = "CmdOkEditProg";
			this.CmdOkEditProg.Size = new System.Drawing.Size(82, 24);
			this.CmdOkEditProg.TabIndex = 6;
			this.CmdOkEditProg.Text = "OK";
			this.CmdOkEditProg.Click += new System.EventHandler(this.CmdOkEditProg_Click);
			//CmdCancelEditProg
			this.CmdCancelEditProg.Location = new System.Drawing.Point(267, 40);
			this.CmdCancelEditProg.Name = "CmdCancelEditProg";
			this.CmdCancelEditProg.Size = new System.Drawing.Size(82, 24);
			this.CmdCancelEditProg.TabIndex = 7;
			this.CmdCancelEditProg.Text = "Cancel";
			this.CmdCancelEditProg.Click += new System.EventHandler(this.CmdCancelEditProg_Click);
			//LabelNoteNames
			this.LabelNoteNames.Location = new System.Drawing.Point(16, 94);
			this.LabelNoteNames.Name = "LabelNoteNames";
			this.LabelNoteNames.Size = new System.Drawing.Size(106, 17);
			this.LabelNoteNames.TabIndex = 8;
			this.LabelNoteNames.Text = "Drum Names:";
			//Label7
			this.Label7.Location = new System.Drawing.Point(32, 65);
			this.Label7.Name = "Label7";
			this.Label7.Size = new System.Drawing.Size(58, 17);
			this.Label7.TabIndex = 9;
			this.Label7.Text = "Catagory:";
			//Label1
			this.Label1.Location = new System.Drawing.Point(8, 16);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(106, 17);
			this.Label1.TabIndex = 10;
			this.Label1.Text = "Name";
			//Label2
			this.Label2.Location = new System.Drawing.Point(16, 40);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(179, 17);
			this.Label2.TabIndex = 11;
			this.Label2.Text = "MIDI Program Number:  (1 to 128):";
			//FrameEditNoteNameSet
			this.FrameEditNoteNameSet.Controls.Add(this.Label3);
			this.FrameEditNoteNameSet.Controls.Add(this.TextNameOfNoteNames);
			this.FrameEditNoteNameSet.Controls.Add(this.ListNoteNames);
			this.FrameEditNoteNameSet.Controls.Add(this.CmdCloseNoteNames);
			this.FrameEditNoteNameSet.Controls.Add(this.CmdAddNote);
			this.FrameEditNoteNameSet.Controls.Add(this.CmdDelNote);
			this.FrameEditNoteNameSet.Controls.Add(this.FrameEditNoteName);
			this.FrameEditNoteNameSet.Location = new System.Drawing.Point(16, 32);
			this.FrameEditNoteNameSet.Name = "FrameEditNoteNameSet";
			this.FrameEditNoteNameSet.Size = new System.Drawing.Size(404, 173);
			this.FrameEditNoteNameSet.TabIndex = 25;
			this.FrameEditNoteNameSet.TabStop = false;
			this.FrameEditNoteNameSet.Text = "Drum names";
			this.FrameEditNoteNameSet.Visible = false;
			//Label3
			this.Label3.AutoSize = true;
			this.Label3.Location = new System.Drawing.Point(16, 16);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(89, 13);
			this.Label3.TabIndex = 34;
			this.Label3.Text = "Name for this set:";
			//TextNameOfNoteNames
			this.TextNameOfNoteNames.BackColor = System.Drawing.SystemColors.Window;
			this.TextNameOfNoteNames.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextNameOfNoteNames.Location = new System.Drawing.Point(105, 16);
			this.TextNameOfNoteNames.Name = "TextNameOfNoteNames";
			this.TextNameOfNoteNames.Size = new System.Drawing.Size(147, 20);
			this.TextNameOfNoteNames.TabIndex = 0;
			//ListNoteNames
			this.ListNoteNames.BackColor = System.Drawing.SystemColors.Window;
			this.ListNoteNames.ForeColor = System.Drawing.SystemColors.WindowText;
			this.ListNoteNames.Location = new System.Drawing.Point(16, 40);
			this.ListNoteNames.Name = "ListNoteNames";
			this.ListNoteNames.Size = new System.Drawing.Size(236, 43);
			this.ListNoteNames.TabIndex = 1;
			//CmdCloseNoteNames
			this.CmdCloseNoteNames.Location = new System.Drawing.Point(259, 16);
			this.CmdCloseNoteNames.Name = "CmdCloseNoteNames";
			this.CmdCloseNoteNames.Size = new System.Drawing.Size(122, 24);
			this.CmdCloseNoteNames.TabIndex = 2;
			this.CmdCloseNoteNames.Text = "Done Editing";
			this.CmdCloseNoteNames.Click += new System.EventHandler(this.CmdCloseNoteNames_Click);
			//CmdAddNote
			this.CmdAddNote.Location = new System.Drawing.Point(259, 40);
			this.CmdAddNote.Name = "CmdAddNote";
			this.CmdAddNote.Size = new System.Drawing.Size(122, 24);
			this.CmdAddNote.TabIndex = 32;
			this.CmdAddNote.Text = "Add drum note";
			this.CmdAddNote.Click += new System.EventHandler(this.CmdAddNote_Click);
			//CmdDelNote
			this.CmdDelNote.Location = new System.Drawing.Point(259, 64);
			this.CmdDelNote.Name = "CmdDelNote";
			this.CmdDelNote.Size = new System.Drawing.Size(122, 24);
			this.CmdDelNote.TabIndex = 3;
			this.CmdDelNote.Text = "Delete note";
			this.CmdDelNote.Click += new System.EventHandler(this.CmdDelNote_Click);
			//FrameEditNoteName
			this.FrameEditNoteName.Controls.Add(this.TextNoteName);
			this.FrameEditNoteName.Controls.Add(this.TextMidiNote);
			this.FrameEditNoteName.Controls.Add(this.CmdOkNoteName);
			this.FrameEditNoteName.Controls.Add(this.CmdCancelNoteName);
			this.FrameEditNoteName.Controls.Add(this.Label4);
			this.FrameEditNoteName.Controls.Add(this.Label6);
			this.FrameEditNoteName.Location = new System.Drawing.Point(16, 89);
			this.FrameEditNoteName.Name = "FrameEditNoteName";
			this.FrameEditNoteName.Size = new System.Drawing.Size(373, 74);
			this.FrameEditNoteName.TabIndex = 26;
			this.FrameEditNoteName.TabStop = false;
			this.FrameEditNoteName.Text = "Edit Drum Name";
			//TextNoteName
			this.TextNoteName.BackColor = System.Drawing.SystemColors.Window;
			this.TextNoteName.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextNoteName.Location = new System.Drawing.Point(73, 16);
			this.TextNoteName.Name = "TextNoteName";
			this.TextNoteName.Size = new System.Drawing.Size(163, 20);
			this.TextNoteName.TabIndex = 10;
			//TextMidiNote
			this.TextMidiNote.BackColor = System.Drawing.SystemColors.Window;
			this.TextMidiNote.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextMidiNote.Location = new System.Drawing.Point(186, 40);
			this.TextMidiNote.Name = "TextMidiNote";
			this.TextMidiNote.Size = new System.Drawing.Size(50, 20);
			this.TextMidiNote.TabIndex = 11;
			this.ToolTip1.SetToolTip(this.TextMidiNote, "If your synthesizer document defines numbers from 0 to 127, add one to that numbe" + "r");
			//CmdOkNoteName
			this.CmdOkNoteName.Location = new System.Drawing.Point(243, 16);
			this.CmdOkNoteName.Name = "CmdOkNoteName";
			this.CmdOkNoteName.Size = new System.Drawing.Size(122, 24);
			this.CmdOkNoteName.TabIndex = 28;
			this.CmdOkNoteName.Text = "OK";
			this.CmdOkNoteName.Click += new System.EventHandler(this.CmdOkNoteName_Click);
			//CmdCancelNoteName
			this.CmdCancelNoteName.Location = new System.Drawing.Point(243, 40);
			this.CmdCancelNoteName.Name = "CmdCancelNoteName";
			this.CmdCancelNoteName.Size = new System.Drawing.Size(122, 24);
			this.CmdCancelNoteName.TabIndex = 27;
			this.CmdCancelNoteName.Text = "Cancel";
			this.CmdCancelNoteName.Click += new System.EventHandler(this.CmdCancelNoteName_Click);
			//Label4
			this.Label4.Location = new System.Drawing.Point(8, 16);
			this.Label4.Name = "Label4";
			this.Label4.Size = new System.Drawing.Size(106, 17);
			this.Label4.TabIndex = 30;
			this.Label4.Text = "Drum Name:";
			//Label6
			this.Label6.Location = new System.Drawing.Point(16, 40);
			this.Label6.Name = "Label6";
			this.Label6.Size = new System.Drawing.Size(179, 17);
			this.Label6.TabIndex = 29;
			this.Label6.Text = "MIDI Note Number:  (1 to 128):";
			//CmdAddBank
			this.CmdAddBank.Location = new System.Drawing.Point(404, 16);
			this.CmdAddBank.Name = "CmdAddBank";
			this.CmdAddBank.Size = new System.Drawing.Size(122, 24);
			this.CmdAddBank.TabIndex = 1;
			this.CmdAddBank.Text = "Add bank";
			this.CmdAddBank.Click += new System.EventHandler(this.CmdAddBank_Click);
			//CmdEditBank
			this.CmdEditBank.Location = new System.Drawing.Point(404, 40);
			this.CmdEditBank.Name = "CmdEditBank";
			this.CmdEditBank.Size = new System.Drawing.Size(122, 24);
			this.CmdEditBank.TabIndex = 2;
			this.CmdEditBank.Text = "Edit current bank";
			this.CmdEditBank.Click += new System.EventHandler(this.CmdEditBank_Click);
			//CmdDelBank
			this.CmdDelBank.Location = new System.Drawing.Point(404, 64);
			this.CmdDelBank.Name = "CmdDelBank";
			this.CmdDelBank.Size = new System.Drawing.Size(122, 24);
			this.CmdDelBank.TabIndex = 3;
			this.CmdDelBank.Text = "Delete current bank";
			this.CmdDelBank.Click += new System.EventHandler(this.CmdDelBank_Click);
			//TabControls
			this.TabControls.Controls.Add(this.FrameControllers);
			this.TabControls.Location = new System.Drawing.Point(4, 22);
			this.TabControls.Name = "TabControls";
			this.TabControls.Size = new System.Drawing.Size(557, 323);
			this.TabControls.TabIndex = 2;
			this.TabControls.Text = "Controls";
			//FrameControllers
			this.FrameControllers.Controls.Add(this.ListControllers);
			this.FrameControllers.Controls.Add(this.CmdAddController);
			this.FrameControllers.Controls.Add(this.CmdAddStdControllers);
			this.FrameControllers.Controls.Add(this.CmdEditController);
			this.FrameControllers.Controls.Add(this.CmdDeleteController);
			this.FrameControllers.Controls.Add(this.FrameEditController);
			this.FrameControllers.Location = new System.Drawing.Point(8, 4);
			this.FrameControllers.Name = "FrameControllers";
			this.FrameControllers.Size = new System.Drawing.Size(547, 310);
			this.FrameControllers.TabIndex = 49;
			this.FrameControllers.TabStop = false;
			this.FrameControllers.Text = "MIDI Controller Names";
			this.FrameControllers.Visible = false;
			//ListControllers
			this.ListControllers.BackColor = System.Drawing.SystemColors.Window;
			this.ListControllers.ForeColor = System.Drawing.SystemColors.WindowText;
			this.ListControllers.Items.AddRange(new object[] {
															"\t"});
			this.ListControllers.Location = new System.Drawing.Point(16, 16);
			this.ListControllers.Name = "ListControllers";
			this.ListControllers.Size = new System.Drawing.Size(381, 43);
			this.ListControllers.TabIndex = 0;
			this.ListControllers.SelectedIndexChanged += new System.EventHandler(this.ListControllers_SelectedIndexChanged);
			this.ListControllers.DoubleClick += new System.EventHandler(this.ListControllers_DoubleClick);
			//CmdAddController
			this.CmdAddController.Location = new System.Drawing.Point(401, 16);
			this.CmdAddController.Name = "CmdAddController";
			this.CmdAddController.Size = new System.Drawing.Size(139, 24);
			this.CmdAddController.TabIndex = 1;
			this.CmdAddController.Text = "Add Controller";
			this.CmdAddController.Click += new System.EventHandler(this.CmdAddController_Click);
			//CmdAddStdControllers
			this.CmdAddStdControllers.Location = new System.Drawing.Point(401, 40);
			this.CmdAddStdControllers.Name = "CmdAddStdControllers";
			this.CmdAddStdControllers.Size = new System.Drawing.Size(139, 24);
			this.CmdAddStdControllers.TabIndex = 2;
			this.CmdAddStdControllers.Text = "Add Standard Controllers";
			this.CmdAddStdControllers.Click += new System.EventHandler(this.CmdAddStdControllers_Click);
			//CmdEditController
			this.CmdEditController.Location = new System.Drawing.Point(401, 64);
			this.CmdEditController.Name = "CmdEditController";
			this.CmdEditController.Size = new System.Drawing.Size(139, 24);
			this.CmdEditController.TabIndex = 3;
			this.CmdEditController.Text = "Edit Controller";
			this.CmdEditController.Click += new System.EventHandler(this.CmdEditController_Click);
			//CmdDeleteController
			this.CmdDeleteController.Location = new System.Drawing.Point(401, 88);
			this.CmdDeleteController.Name = "CmdDeleteController";
			this.CmdDeleteController.Size = new System.Drawing.Size(139, 24);
			this.CmdDeleteController.TabIndex = 4;
			this.CmdDeleteController.Text = "Delete Controller";
			this.CmdDeleteController.Click += new System.EventHandler(this.CmdDeleteController_Click);
			//FrameEditController
			this.FrameEditController.Controls.Add(this.TextEditController);
			this.FrameEditController.Controls.Add(this.TextMidiController);
			this.FrameEditController.Controls.Add(this.CmdOkEditController);
			this.FrameEditController.Controls.Add(this.CmdCancelEditController);
			this.FrameEditController.Controls.Add(this.Label9);
			this.FrameEditController.Controls.Add(this.Label8);
			this.FrameEditController.Location = new System.Drawing.Point(16, 73);
			this.FrameEditController.Name = "FrameEditController";
			this.FrameEditController.Size = new System.Drawing.Size(381, 74);
			this.FrameEditController.TabIndex = 50;
			this.FrameEditController.TabStop = false;
			this.FrameEditController.Text = "Edit MIDI Controller";
			//TextEditController
			this.TextEditController.BackColor = System.Drawing.SystemColors.Window;
			this.TextEditController.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextEditController.Location = new System.Drawing.Point(65, 16);
			this.TextEditController.Name = "TextEditController";
			this.TextEditController.Size = new System.Drawing.Size(187, 20);
			this.TextEditController.TabIndex = 0;
			//TextMidiController
			this.TextMidiController.BackColor = System.Drawing.SystemColors.Window;
			this.TextMidiController.ForeColor = System.Drawing.SystemColors.WindowText;
			this.TextMidiController.Location = new System.Drawing.Point(202, 40);
			this.TextMidiController.Name = "TextMidiController";
			this.TextMidiController.Size = new System.Drawing.Size(50, 20);
			this.TextMidiController.TabIndex = 1;
			this.ToolTip1.SetToolTip(this.TextMidiController, "If your synthesizer document defines numbers from 0 to 127, add one to that numbe" + "r");
			//CmdOkEditController
			this.CmdOkEditController.Location = new System.Drawing.Point(275, 16);
			this.CmdOkEditController.Name = "CmdOkEditController";
			this.CmdOkEditController.Size = new System.Drawing.Size(90, 24);
			this.CmdOkEditController.TabIndex = 2;
			this.CmdOkEditController.Text = "OK";
			this.CmdOkEditController.Click += new System.EventHandler(this.CmdOkEditController_Click);
			//CmdCancelEditController
			this.CmdCancelEditController.Location = new System.Drawing.Point(275, 40);
			this.CmdCancelEditController.Name = "CmdCancelEditController";
			this.CmdCancelEditController.Size = new System.Drawing.Size(90, 24);
			this.CmdCancelEditController.TabIndex = 3;
			this.CmdCancelEditController.Text = "Cancel";
			this.CmdCancelEditController.Click += new System.EventHandler(this.CmdCancelEditController_Click);
			//Label9
			this.Label9.Location = new System.Drawing.Point(8, 16);
			this.Label9.Name = "Label9";
			this.Label9.Size = new System.Drawing.Size(106, 17);
			this.Label9.TabIndex = 56;
			this.Label9.Text = "Name";
			//Label8
			this.Label8.Location = new System.Drawing.Point(16, 40);
			this.Label8.Name = "Label8";
			this.Label8.Size = new System.Drawing.Size(179, 17);
			this.Label8.TabIndex = 55;
			this.Label8.Text = "MIDI Controller Number:  (1 to 128):";
			//CmdCloseWithoutSave
			this.CmdCloseWithoutSave.Location = new System.Drawing.Point(183, 356);
			this.CmdCloseWithoutSave.Name = "CmdCloseWithoutSave";
			this.CmdCloseWithoutSave.Size = new System.Drawing.Size(122, 24);
			this.CmdCloseWithoutSave.TabIndex = 1;
			this.CmdCloseWithoutSave.Text = "Close without Saving";
			this.ToolTip1.SetToolTip(this.CmdCloseWithoutSave, "Close this window, discarding changes.");
			this.CmdCloseWithoutSave.Click += new System.EventHandler(this.CmdCloseWithoutSave_Click);
			//CmdSaveWithoutClose
			this.CmdSaveWithoutClose.Location = new System.Drawing.Point(311, 356);
			this.CmdSaveWithoutClose.Name = "CmdSaveWithoutClose";
			this.CmdSaveWithoutClose.Size = new System.Drawing.Size(122, 24);
			this.CmdSaveWithoutClose.TabIndex = 2;
			this.CmdSaveWithoutClose.Text = "Save without Closing";
			this.ToolTip1.SetToolTip(this.CmdSaveWithoutClose, "Save changes made to this patch library now, but keep this window open.");
			this.CmdSaveWithoutClose.Click += new System.EventHandler(this.CmdSaveWithoutClose_Click);
			//CmdSaveAndClose
			this.CmdSaveAndClose.Location = new System.Drawing.Point(439, 356);
			this.CmdSaveAndClose.Name = "CmdSaveAndClose";
			this.CmdSaveAndClose.Size = new System.Drawing.Size(122, 24);
			this.CmdSaveAndClose.TabIndex = 2;
			this.CmdSaveAndClose.Text = "Save and Close";
			this.ToolTip1.SetToolTip(this.CmdSaveAndClose, "Save this patch library and close this editor window.");
			this.CmdSaveAndClose.Click += new System.EventHandler(this.CmdSaveAndClose_Click);
			//DlgEditPatchLib
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(569, 385);
			this.Controls.Add(this.Tabs);
			this.Controls.Add(this.CmdHelp);
			this.Controls.Add(this.CmdCloseWithoutSave);
			this.Controls.Add(this.CmdSaveWithoutClose);
			this.Controls.Add(this.CmdSaveAndClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgEditPatchLib";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Tabs.ResumeLayout(false);
			this.TabGlobals.ResumeLayout(false);
			this.TabGlobals.PerformLayout();
			this.TabBanks.ResumeLayout(false);
			this.FrameBanks.ResumeLayout(false);
			this.FrameEditBank.ResumeLayout(false);
			this.FrameEditBank.PerformLayout();
			this.FramePrograms.ResumeLayout(false);
			this.FrameEditProgram.ResumeLayout(false);
			this.FrameEditProgram.PerformLayout();
			this.FrameEditNoteNameSet.ResumeLayout(false);
			this.FrameEditNoteNameSet.PerformLayout();
			this.FrameEditNoteName.ResumeLayout(false);
			this.FrameEditNoteName.PerformLayout();
			this.TabControls.ResumeLayout(false);
			this.FrameControllers.ResumeLayout(false);
			this.FrameEditController.ResumeLayout(false);
			this.FrameEditController.PerformLayout();
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Runs on every close path, including CloseAndUnload. If the library is modified, Cancel
		/// keeps the form open, No closes without saving, and Yes closes only if the save succeeds.
		/// </summary>
		protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
		{
			// CmdCloseWithoutSave clears Modified before closing, so this prompt does not appear a
			// second time after the user has already confirmed discarding.
			if (m_synthPlib.Modified) {
				DialogResult result = DlgMsg.ShowDlgMsg("Do you want to save changes", MessageBoxButtons.YesNoCancel);
				if (result == DialogResult.Cancel)
					e.Cancel = true;
				else if (result == DialogResult.Yes) {
				    // A failed or cancelled save keeps the form open so the edits are not lost.
				    e.Cancel = !SavePatchlib();
				}
				}
			// The base call is still made when e.Cancel was set, so FormClosing subscribers see
			// the final decision.
			base.OnFormClosing(e);
		}
		#region key handlers
		/// <summary>
		/// Enter acts as the OK button of whichever edit panel is open. In the list layouts it only
		/// passes through to the base handler.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter) {
				// The OK handlers ignore sender and args, so calling them with nulls behaves
				// exactly like a button click.
				switch (m_iLayoutCur) {
				case (LAYOUT_EditBank):
					CmdOkEditBank_Click(null, null);
					break;
				case (LAYOUT_EditProgram):
					CmdOkEditProg_Click(null, null);
					break;
				case (LAYOUT_EditNoteName):
					CmdOkNoteName_Click(null, null);
					break;
				case (LAYOUT_EditController):
					CmdOkEditController_Click(null, null);
					break;
				}
				}
			base.OnKeyDown(e);
		}
		#endregion
		//******************************************************************
		public Boolean InitDialog(SynthPlib synthPlib)
		{
			// Loads the library into the dialog and returns false, leaving the form unfilled, if
			// the library or any of its three sets is missing. Callers should not show the form on
			// false.
			Profile.FuncEnter(Profile.IFUNC.DlgEditPatchLib_InitDialog);
			if (synthPlib == null) {
				return false;
			}
			m_synthPlib = synthPlib;
			m_psetSet = synthPlib.GetPset();
			NameSet psetSet = m_psetSet;
			m_csetSet = synthPlib.GetCset();
			NameSet csetSet = m_csetSet;
			m_nsetSet = synthPlib.GetNset();
			NameSet nsetSet = m_nsetSet;
			if (psetSet == null || csetSet == null || nsetSet == null) {
				return false;
			}
			// No current
			m_iProgCur = -1;
			// Clears the current selections so the refill calls below choose their own defaults.
			m_iCtrlCur = -1;
			m_psetCur = null;
			m_csetCur = null;
			// if there is only one set of controllers, then that's the one we edit
			if (csetSet.CountObjs() == 1) {
				// A library with several controller sets leaves m_csetCur null here, which keeps
				// CmdEditController disabled until one is chosen or created.
				m_csetCur = csetSet.GetObjAt(0);
				RefillListControllers();
			}
			int iBankSelMethod = m_synthPlib.BankSelMethod;
			m_iBankSelMethod = iBankSelMethod;
			m_iLayoutCur = LAYOUT_None;
			// Events stay suppressed while the globals tab is filled, so the combo, transpose and
			// checkbox handlers do not write these loaded values back or switch layouts.
			m_fIgnoreEvents = true;
			// Combo index is the method plus one. For example, method -1 selects "Only one bank of
			// programs" and method 0 selects "0: Standard".
			ComboBankSelMethod.SelectedIndex = iBankSelMethod + 1;
			m_iTabPrev = 0;
			Tabs.SelectedIndex = m_iTabPrev;
			TextPath.Text = m_synthPlib.Path;
			TextSynthName.Text = synthPlib.SynthName;
			TextTranspose.Text = psetSet.GetProp(SynthPlib.PLIBSET_TransposeHalfSteps);
			// Selects the whole transpose text so typing replaces it.
			TextTranspose.SelectionLength = 100;
			TextMsecLatency.Text = psetSet.GetProp(SynthPlib.PLIBSET_LatencyInMsec);
			CheckGenMidiDrumChan.Checked = false;
			// The box is checked only when the property is exactly "9", the same string
			// CheckGenMidiDrumChan_Click stores. Any other value, including empty, leaves it
			// unchecked.
			if (psetSet.GetProp(SynthPlib.PLIBSET_GenMidiDrumChan) == "9")
				CheckGenMidiDrumChan.Checked = true;
			m_fIgnoreEvents = false;
			m_iLayout_ControllersTab = LAYOUT_Controllers;
			// A library with a single bank opens straight onto its program list; ChangeLayout also
			// swaps Banks for Programs in single-bank mode.
			int iLayout = LAYOUT_Banks;
			NameSet pset = m_psetSet;
			if (pset != null)
				if (pset.CountObjs() == 1)
					iLayout = LAYOUT_Programs;
			ChangeLayout(iLayout);
			// RefillListBanks sets the list selection with events enabled.
			// ListBanks_SelectedIndexChanged then loads the selected bank into m_psetCur before
			// the program list is refilled.
			RefillListBanks();
			RefillListPrograms();
			RefillListNoteNames();
			RefillComboNoteNameSets();
			this.Text = "Patch library that describes synthesizer: " + synthPlib.SynthName;
			return true;
		}
		//***********************************************************************
		public void ChangeLayout(int iLayoutNew)
		{
			// Switches the MIDI Programs and Controls tabs between list and edit views. It resizes
			// and moves the frames and preloads the edit fields from the current bank, program,
			// note or controller.
			LogUtil1.LogEntryCoded(LogCoded.ECODE.ChngEditPatchLibLayout, iLayoutNew);
			// In single-bank mode (combo index 0) there is no bank list to show, so the Banks
			// layout becomes Programs.
			if (ComboBankSelMethod.SelectedIndex - 1 == -1 && iLayoutNew == LAYOUT_Banks)
				iLayoutNew = LAYOUT_Programs;
			// Asking for the layout already shown does nothing. Tabs_SelectedIndexChanged resets
			// m_iLayoutCur to LAYOUT_None first so its restore is never skipped.
			if (iLayoutNew == m_iLayoutCur) {
				return;
			}

			// Every edit frame is hidden first, and each case below makes visible only what it
			// needs.
			FrameEditBank.Visible = false;
			FramePrograms.Visible = false;
			FrameEditProgram.Visible = false;
			FrameEditNoteNameSet.Visible = false;
			FrameEditController.Visible = false;
			Boolean fBanks;
			int iTop;
			int l;
			int cy;
			int lFirstUseableY;
			NameSet psetCurLoc;
			NameSet nsetCurLoc;
			// True for any bank select method other than single-bank; it decides whether the bank
			// list and its buttons are shown at the end.
			fBanks = ComboBankSelMethod.SelectedIndex > 0;
			// Top of the programs frame when no bank list sits above it.
			iTop = 8;
			switch (iLayoutNew) {
			case LAYOUT_Banks:
				if (!fBanks)
					break;
				// The bank list fills the frame below its own top, less an 8-pixel margin. With
				// the designer sizes this is 308 - 8 - 16 = 284 pixels.
				l = -8 - ListBanks.Top;
				cy = FrameBanks.Height + l;
				SetHeight(ListBanks, cy);
				break;
			case LAYOUT_EditBank:
				// The edit-bank frame is docked at the bottom of FrameBanks. With the designer
				// sizes its top is 308 - 8 - 16 - 90 = 194, and the bank list shrinks to 182 so
				// the two do not overlap.
				lFirstUseableY = -8 - ListBanks.Top - FrameEditBank.Height;
				cy = FrameBanks.Height + lFirstUseableY;
				FrameEditBank.Top = cy;
				SetHeight(ListBanks, cy - 12);
				FrameEditBank.Visible = true;
				// Method 0 edits the bank as an MSB/LSB pair of 1..128 each; the other methods use
				// one number up to IBankMax.
				if (m_iBankSelMethod == 0) {
					LabelMidiBankLsb.Text = "MIDI Bank LSB (1 to 128)";
					LabelMidiBankMsb.Text = "MIDI Bank MSB (1 to 128)";
					LabelMidiBankMsb.Visible = true;
					TextMidiBankMsb.Visible = true;
				}
				else {
					LabelMidiBankLsb.Text = "MIDI Bank (1 to " + Convert.ToString(IBankMax()) + ")";
					LabelMidiBankMsb.Visible = false;
					TextMidiBankMsb.Visible = false;
				}
				psetCurLoc = m_psetCur;
				int iBank = 0;
				// A new bank starts with an empty name and a number one above the highest bank
				// BankMidiRange reports. The number is capped at IBankMax.
				if (psetCurLoc == null) {
					TextNewBank.Text = "";
					int iBankMax = 0;
					m_synthPlib.BankMidiRange(ref iBank, ref iBankMax);
					TextMidiBankLsb.Text = "";
					TextMidiBankMsb.Text = "";
					iBank = iBankMax;
					if (iBankMax < IBankMax())
						iBank = iBankMax + 1;
				}
				else {
					TextNewBank.Text = psetCurLoc.Name;
					iBank = m_psetCur.GetPropLong(SynthPlib.LPSP_iMidiBank);
				}
				// The zero-based bank number is split into two 7-bit halves shown one-based. For
				// example, 130 shows LSB (130 & 127) + 1 = 3 and MSB (130 >> 7) + 1 = 2;
				// CmdOkEditBank reverses this.
				if (m_iBankSelMethod == 0) {
					TextMidiBankLsb.Text = Convert.ToString((iBank & 0x7f) + 1);
					TextMidiBankMsb.Text = Convert.ToString(((iBank >> 7) & 0x7f) + 1);
				}
				else {
					// The other methods show the zero-based bank number plus one.
					TextMidiBankLsb.Text = Convert.ToString(iBank + 1);
				}
				TextNewBank.Focus();
				break;
			case LAYOUT_Programs:
				if (fBanks) {
					SetHeight(ListBanks, LISTBANKS_FixedHeight);
					iTop = ListBanks.Bottom + 15;
				}
				FramePrograms.Top = iTop;
				// The programs frame fills the space from iTop down to 8 pixels above the bottom
				// of FrameBanks.
				SetHeight(FramePrograms, FrameBanks.Height + (-8 - iTop));
				lFirstUseableY = -8 - ListPrograms.Top;
				SetHeight(ListPrograms, FramePrograms.Height + lFirstUseableY);
				FramePrograms.Visible = true;
				break;
			case LAYOUT_EditProgram:
			case LAYOUT_EditNoteNameSet:
				if (fBanks) {
					SetHeight(ListBanks, LISTBANKS_FixedHeight);
					iTop = ListBanks.Bottom + 15;
				}
				FramePrograms.Top = iTop;
				// Events stay off while the program fields are loaded, so setting ComboNoteNames
				// here does not run its handler, which would save a program or attach a note set.
				m_fIgnoreEvents = true;
				if (iLayoutNew == LAYOUT_EditProgram) {
					SetHeight(FramePrograms, FrameBanks.Height + (-8 - iTop));
					lFirstUseableY = -12 - ListPrograms.Top - FrameEditProgram.Height;
					SetHeight(ListPrograms, FramePrograms.Height + lFirstUseableY);
					FrameEditProgram.Top = ListPrograms.Bottom + 8;
					FrameEditProgram.Visible = true;
					// Drum controls start hidden and unchecked; the CheckDrumSounds_Click call
					// below makes their visibility match the checkbox as finally set.
					CheckDrumSounds.Checked = false;
					LabelNoteNames.Visible = false;
					ComboNoteNames.Visible = false;
					CmdEditNoteNames.Visible = false;
					int iProgPsetLoc = m_iProgCur;
					psetCurLoc = m_psetCur;
					// Existing program: loads its name, one-based number, attached drum-name set,
					// family and drum flag from the current bank.
					if (iProgPsetLoc != -1 && psetCurLoc != null) {
						TextNewProgram.Text = psetCurLoc.GetStrAt(iProgPsetLoc);
						TextMidiProgram.Text = Convert.ToString(m_iProgCur + 1);
						AsBase.UiCtrl.SetListIndexOfText(ComboNoteNames, StrNoteNameSetOfBankProg(m_psetCur, m_iProgCur));
						ComboFamily.SelectedIndex = m_synthPlib.GetPsetProgAttrInt(m_psetCur, m_iProgCur, SynthPlib.LPSPA_Family);
						Boolean fDrum;
						if (m_synthPlib.GetPsetProgAttrInt(m_psetCur, m_iProgCur, SynthPlib.LPSPA_fDrumKit) == 0)
							fDrum = false;
						else
							fDrum = true;
						CheckDrumSounds.Checked = fDrum;
					}
					else {
						// New program: starts from the values stashed by
						// GoFromEditProgramToEditNoteNameSet, then clears them so they are used
						// only once.
						TextNewProgram.Text = m_strProgNameDefault;
						TextMidiProgram.Text = m_strMidiProgDefault;
						m_strProgNameDefault = "";
						m_strMidiProgDefault = "";
						psetCurLoc = m_psetCur;
						if (psetCurLoc == null) {
							TextMidiProgram.Text = "1";
						}
						else {
							// Proposes the slot after the highest used one. A result of 0 with
							// slot 0 empty means an empty bank, so the proposal is 1. A highest
							// slot of 4 gives 4 + 2 = 6, and when slot 127 is taken the box is
							// left blank.
							int iProgMax = psetCurLoc.MaxUserProp();
							if (iProgMax == 0 && String.IsNullOrEmpty(psetCurLoc.GetStrAt(0)))
								iProgMax = -1;
							TextMidiProgram.Text = "";
							if (iProgMax < 127)
								TextMidiProgram.Text = Convert.ToString(iProgMax + 2);
						}
						ComboFamily.SelectedIndex = 0;
						ComboNoteNames.SelectedIndex = 0;
					}
					NameSet nsetLoc;
					// On return from the drum-name editor, restores the drum checkbox and selects
					// the set that was just edited by its name.
					if (m_fDrumDefault) {
						CheckDrumSounds.Checked = true;
						nsetLoc = m_nsetCur;
						if (nsetLoc == null) {
							ComboNoteNames.SelectedIndex = 0;
						}
						else {
							AsBase.UiCtrl.SetListIndexOfText(ComboNoteNames, nsetLoc.Name);
						}
						m_fDrumDefault = false;
					}
					CheckDrumSounds_Click(null, null);
					FramePrograms.Visible = true;
					TextNewProgram.Focus();
				}
				else {
					// The drum-name frame is cut off at the top of the hidden single-note frame,
					// showing only the set name, list and buttons.
					SetHeight(FramePrograms, FrameBanks.Height + (-8 - iTop));
					FrameEditNoteName.Visible = false;
					SetHeight(FrameEditNoteNameSet, FrameEditNoteName.Top);
					lFirstUseableY = -8 - ListPrograms.Top - FrameEditNoteNameSet.Height;
					SetHeight(ListPrograms, FramePrograms.Height + lFirstUseableY);
					FrameEditNoteNameSet.Top = ListPrograms.Bottom + 8;
					FrameEditNoteNameSet.Visible = true;
					FramePrograms.Visible = true;
					nsetCurLoc = m_nsetCur;
					if (nsetCurLoc == null) {
						TextNameOfNoteNames.Text = "";
					}
					else {
						TextNameOfNoteNames.Text = nsetCurLoc.Name;
					}
					RefillListNoteNames();
					TextNameOfNoteNames.Focus();
				}
				m_fIgnoreEvents = false;
				break;
			// The single-note editor needs the full height, so the bank list and bank buttons are
			// hidden by forcing fBanks false, and the programs frame starts at 8.
			case LAYOUT_EditNoteName:
				fBanks = false;
				FramePrograms.Top = iTop;
				SetHeight(FramePrograms, FrameBanks.Height + (-8 - iTop));
				FrameEditNoteName.Visible = true;
				// The set frame grows to end 4 pixels below the note editor it contains.
				SetHeight(FrameEditNoteNameSet, FrameEditNoteName.Bottom + 4);
				lFirstUseableY = -12 - ListPrograms.Top - FrameEditNoteNameSet.Height;
				SetHeight(ListPrograms, FramePrograms.Height + lFirstUseableY);
				FrameEditNoteNameSet.Top = ListPrograms.Bottom + 8;
				FrameEditNoteNameSet.Visible = true;
				FramePrograms.Visible = true;
				int iNotePsetLoc = m_iNoteCur;
				// A new note proposes the next number after the set's highest used slot, using the
				// same rule as new programs.
				if (iNotePsetLoc == -1) {
					TextNoteName.Text = "";
					nsetCurLoc = m_nsetCur;
					if (nsetCurLoc != null) {
						int iNoteMax = nsetCurLoc.MaxUserProp();
						if (iNoteMax == 0 && String.IsNullOrEmpty(nsetCurLoc.GetStrAt(0)))
							iNoteMax = -1;
						TextMidiNote.Text = "";
						if (iNoteMax < 127)
							TextMidiNote.Text = Convert.ToString(iNoteMax + 2);
					}
				}
				else {
					// Editing an existing note expects m_nsetCur to hold it; m_iNoteCur is only
					// set to a real number by CmdOkNoteName after storing into that set.
					TextNoteName.Text = m_nsetCur.GetStrAt(iNotePsetLoc);
					TextMidiNote.Text = Convert.ToString(m_iNoteCur + 1);
				}
				FramePrograms.Visible = true;
				TextNoteName.Focus();
				break;
			case LAYOUT_Controllers:
			case LAYOUT_EditController:
				FrameControllers.Visible = true;
				ListControllers.Visible = true;
				l = -8 - ListControllers.Top;
				cy = FrameControllers.Height + l;
				if (iLayoutNew == LAYOUT_Controllers) {
					SetHeight(ListControllers, cy);
				}
				else {
					// In edit mode the controller list gives up room for the edit frame, which
					// sits 6 pixels below the shortened list.
					cy = cy - FrameEditController.Height;
					FrameEditController.Top = cy + 6;
					SetHeight(ListControllers, cy - 6);
					FrameEditController.Visible = true;
					int iCtrlPsetLoc = m_iCtrlCur;
					if (iCtrlPsetLoc == -1) {
						TextEditController.Text = "";
						NameSet csetCurLoc = m_csetCur;
						// The highest controller slot is taken as StrUpperBound() minus 8, clamped
						// to -1. The proposed number follows the same next-slot rule as programs
						// and notes.
						int iCtrlMax = csetCurLoc.StrUpperBound() - 8;
						if (iCtrlMax < 0)
							iCtrlMax = -1;
						int iDisp = iCtrlMax;
						if (iCtrlMax == 0 && String.IsNullOrEmpty(csetCurLoc.GetStrAt(0)))
							iDisp = -1;
						TextMidiController.Text = "";
						if (iDisp < 127)
							TextMidiController.Text = Convert.ToString(iDisp + 2);
					}
					else {
						// Editing an existing controller loads its name and one-based number.
						TextEditController.Text = m_csetCur.GetStrAt(iCtrlPsetLoc);
						TextMidiController.Text = Convert.ToString(m_iCtrlCur + 1);
					}
					TextEditController.Focus();
				}
				break;
			}
			if (fBanks) 
				FrameBanks.Text = "Banks";
			else
			{
				FrameBanks.Text = "";
			}
			ListBanks.Visible = fBanks;
			CmdAddBank.Visible = fBanks;
			CmdEditBank.Visible = fBanks;
			CmdDelBank.Visible = fBanks;
			m_iLayoutCur = iLayoutNew;
			// Only layouts of the MIDI Programs tab are stored here, which depends on the order of
			// the LAYOUT constants.
			if (iLayoutNew < LAYOUT_Controllers)
				m_iLayout_MidiProgTab = iLayoutNew;
			// Runs after m_iLayoutCur is updated, because button enabling depends on the new
			// layout.
			EnableButtons();
		}
		//***********************************************************************
		public void SortBanksByMidiBank()
		{
			// Bubble-sorts the bank NameSets in place by MIDI bank number, walking the sparse
			// positions with GetNextObj and swapping two slots by writing each set into the
			// other's position with AddObjAt.
			int pos;
			NameSet nset;
			NameSet nsetPrev;
			int bankMsbAddr;
			int lastBankMsbAddr;
			Boolean fSwap = false;
			pos = -1;
			nsetPrev = m_psetSet.GetNextObj(ref pos);
			// A negative position after the first fetch means the set holds no banks.
			if (pos < 0) {
				// Contains no NameSets
				return;
			}
			do {
				// Empty slots count as 32767, so they compare as larger than any real bank and end
				// up last.
				lastBankMsbAddr = 32767;
				if (nsetPrev != null) {
					lastBankMsbAddr = nsetPrev.GetPropLong(SynthPlib.LPSP_iMidiBank);
				}
				int posPrev = pos;
				nset = m_psetSet.GetNextObj(ref pos);
				if (pos < 0) {
					break;
				}
				do {
					bankMsbAddr = 32767;
					if (nset != null) {
						bankMsbAddr = nset.GetPropLong(SynthPlib.LPSP_iMidiBank);
					}
					// After a swap, nsetPrev and its number are kept because that set now sits in
					// the later slot, which is the one compared next. For example, banks 5, 2, 3
					// become 2, 5, 3 and then 2, 3, 5 in the first pass.
					if (lastBankMsbAddr > bankMsbAddr) {
						m_psetSet.AddObjAt(posPrev, nset);
						m_psetSet.AddObjAt(pos, nsetPrev);
						fSwap = true;
					}
					else {
						nsetPrev = nset;
						lastBankMsbAddr = bankMsbAddr;
					}
					posPrev = pos;
					nset = m_psetSet.GetNextObj(ref pos);
				} while (pos >= 0);
				// A pass with no swaps means the order is final; otherwise the outer loop restarts
				// from the first slot.
				if (!fSwap) {
					break;
				}
				fSwap = false;
				pos = -1;
				nsetPrev = m_psetSet.GetNextObj(ref pos);
			} while (pos >= 0) ;
		}
		//**************************************************************************
		private void AfterConstructed()
		{
			// Item order is significant: item i corresponds to bank select method i - 1, as
			// InitDialog and ComboBankSelMethod_SelectedIndexChanged assume.
			ComboBankSelMethod.DropDownStyle = ComboBoxStyle.DropDownList;
			ComboBankSelMethod.Items.Clear();
			ComboBankSelMethod.Items.Add("Only one bank of programs");
			ComboBankSelMethod.Items.Add("0: Standard (controllers 0 and 32)");
			ComboBankSelMethod.Items.Add("1: Controller 0 only");
			ComboBankSelMethod.Items.Add("2: Controller 32 only");
			ComboBankSelMethod.Items.Add("3: Patches 100..127");
			SynthMgr.FillFamilyList1(ComboFamily, false);
		}
		//**************************************************************************
		private void EnableButtons()
		{
			// fInLayout is true only in the list layouts. While any edit panel is open, saving,
			// closing and adding are disabled, so the panel must be confirmed or cancelled first.
			Boolean fInLayout;
			switch (m_iLayoutCur) {
			case LAYOUT_EditBank:
			case LAYOUT_EditProgram:
			case LAYOUT_EditNoteNameSet:
			case LAYOUT_EditNoteName:
			case LAYOUT_EditController:
				fInLayout = false;
				break;
			default:
				fInLayout = true;
				break;
			}
			CmdSaveAndClose.Enabled = fInLayout;
			CmdSaveWithoutClose.Enabled = fInLayout;
			CmdCloseWithoutSave.Enabled = fInLayout;
			CmdAddBank.Enabled = fInLayout;
			CmdAddProgram.Enabled = fInLayout;
			CmdAddController.Enabled = fInLayout;
			CmdAddStdControllers.Enabled = fInLayout;
			// Edit and delete need at least one item in the matching list.
			Boolean f = fInLayout && ListBanks.Items.Count > 0;
			CmdEditBank.Enabled = f;
			CmdDelBank.Enabled = f;
			f = fInLayout && ListPrograms.Items.Count > 0;
			CmdEditProgram.Enabled = f;
			CmdDelProgram.Enabled = f;
			// At this point f is true only when programs exist, so "Fill with General MIDI" is
			// enabled only for an empty program list.
			f = fInLayout && !f;
			CmdFillWithGenMidi.Enabled = f;
			f = fInLayout && ListControllers.Items.Count > 0;
			CmdDeleteController.Enabled = f;
			CmdEditController.Enabled = fInLayout && m_csetCur != null;
			// The drum-name set buttons are disabled only while a single drum name is being
			// edited.
			f = m_iLayoutCur != LAYOUT_EditNoteName;
			CmdAddNote.Enabled = f;
			CmdDelNote.Enabled = f;
			CmdCloseNoteNames.Enabled = f;
		}
		//******************************************************************
		private void RefillListBanks()
		{
			// Rebuilds the bank list as "number: name" lines, with the one-based MIDI bank number.
			// Each item's data is the bank's position in m_psetSet, which the handlers pass to
			// GetObjAt.
			m_fIgnoreEvents = true;
			ListBanks.Items.Clear();
			int iSelCur = -1;
			int pos = -1;
			NameSet nset = m_psetSet.GetNextObj(ref pos);
			if (pos != -1) {
				do {
					if (nset != null) {
						// Compares references so the bank that is current stays selected after the
						// refill.
						if ((object) nset == (object) m_psetCur) {
							iSelCur = ListBanks.Items.Count;
						}
						String sz;
						sz = Convert.ToString(nset.GetPropLong(SynthPlib.LPSP_iMidiBank)+1) + ": " + nset.Name;
						AsBase.UiCtrl.CtrlAddItem(ListBanks, sz, pos);
					}
					nset = m_psetSet.GetNextObj(ref pos);
				} while (pos != -1);
			}
			if (ListBanks.Items.Count > 0 && iSelCur == -1) {
				iSelCur = 0;
			}
			// Events are turned back on before the selection is set.
			// ListBanks_SelectedIndexChanged therefore runs and makes the selected bank current,
			// while an empty list leaves the selection at -1.
			m_fIgnoreEvents = false;
			ListBanks.SelectedIndex = iSelCur;
			EnableButtons();
		}
		//**************************************************************************
		private String StrNoteNameSetOfBankProg(NameSet psetBank, int iProg)
		{
			// Returns the name of the NameSet attached to program slot iProg of the current bank,
			// or "" when none is attached.
			NameSet nset = m_psetCur.GetObjAt(iProg);
			if (nset != null)
				return nset.Name;
			return "";
		}
		//******************************************************************
		private void RefillListPrograms()
		{
			// Lists each named program of the current bank as "number: name", adding ": Drums" and
			// the attached set name. Item data is the zero-based program number.
			m_fIgnoreEvents = true;
			ListPrograms.Items.Clear();
			NameSet psetLoc = m_psetCur;
			if (psetLoc != null) {
				int iSelCur = -1;
				int iProg = -1;
				String sz;
				sz = psetLoc.GetNextStr(ref iProg);
				if (iProg != -1) {
					do {
						if (!String.IsNullOrEmpty(sz)) {
							String szT;
							szT = Convert.ToString(iProg+1) + ": " + sz;
							if (m_synthPlib.GetPsetProgAttrInt(m_psetCur, iProg, SynthPlib.LPSPA_fDrumKit) != 0)
								szT = szT + "  :  Drums";
							String szNoteSet;
							szNoteSet = StrNoteNameSetOfBankProg(m_psetCur, iProg);
							if (!String.IsNullOrEmpty(szNoteSet))
								szT = szT + "  :  " + szNoteSet;
							AsBase.UiCtrl.CtrlAddItem(ListPrograms, szT, iProg);
							// Keeps the current program selected; otherwise the first item is
							// chosen below.
							if (iProg == m_iProgCur)
								iSelCur = ListPrograms.Items.Count - 1;
						}
						sz = m_psetCur.GetNextStr(ref iProg);
					} while (iProg != -1);
				}
				if (ListPrograms.Items.Count > 0 && iSelCur == -1) {
					iSelCur = 0;
				}
				// Enabled before the selection is set, so ListPrograms_SelectedIndexChanged
				// updates m_iProgCur from the chosen item.
				m_fIgnoreEvents = false;
				ListPrograms.SelectedIndex = iSelCur;
			}
			EnableButtons();
			// Also clears the flag when there is no current bank and the block above was skipped.
			m_fIgnoreEvents = false;
		}
		//******************************************************************
		private void RefillListNoteNames()
		{
			int pos;
			String sz;
			// The caller's flag is saved and restored rather than cleared, because ChangeLayout
			// calls this while events are already suppressed.
			Boolean f = m_fIgnoreEvents;
			m_fIgnoreEvents = true;
			ListNoteNames.Items.Clear();
			NameSet nset = m_nsetCur;
			if (nset != null) {
				int iSelCur = -1;
				pos = -1;
				sz = nset.GetNextStr(ref pos);
				if (pos != -1) {
					do {
						if (!System.String.IsNullOrEmpty(sz)) {
							// The selected row is the one whose note number equals m_iNoteCur;
							// item data is the zero-based note number.
							if (m_iNoteCur == pos)
								iSelCur = ListNoteNames.Items.Count;
							AsBase.UiCtrl.CtrlAddItem(ListNoteNames, Convert.ToString(pos + 1) + ": " + sz, pos);
						}
						sz = m_nsetCur.GetNextStr(ref pos);
					} while (pos != -1);
				}
				ListNoteNames.SelectedIndex = iSelCur;
			}
			EnableButtons();
			m_fIgnoreEvents = f;
		}
		//******************************************************************
		private void RefillComboNoteNameSets()
		{
			// Rebuilds the drum-name combo in a fixed order: the AsK.SZ_NONE entry at index 0, a
			// "General MIDI Drums" entry when no set of that name exists yet, the named sets, and
			// last the create-new entry. ComboNoteNames_SelectedIndexChanged relies on index 0 and
			// on the last index.
			int pos;
			NameSet nset;
			String sz;
			int iSelCur = 0;
			m_fIgnoreEvents = true;
			ComboNoteNames.Items.Clear();
			AsBase.UiCtrl.CtrlAddItem(ComboNoteNames, AsK.SZ_NONE);
			if (m_nsetSet.GetObjOfName(SZ_GeneralMIDIDrums) == null) {
				AsBase.UiCtrl.CtrlAddItem(ComboNoteNames, SZ_GeneralMIDIDrums);
			}
			pos = -1;
			nset = m_nsetSet.GetNextObj(ref pos);
			if (pos != -1) {
				do {
					if (nset != null) {
						sz = nset.Name;
						if (!String.IsNullOrEmpty(sz)) {
							if ((object)nset == (object)m_nsetCur)
								iSelCur = ComboNoteNames.Items.Count;
							// Item data is the set's position in m_nsetSet, used later with
							// GetObjAt.
							AsBase.UiCtrl.CtrlAddItem(ComboNoteNames, sz, pos);
						}
					}
					nset = m_nsetSet.GetNextObj(ref pos);
				} while (pos != -1);
			}
			AsBase.UiCtrl.CtrlAddItem(ComboNoteNames, "<Create a new set of drum names>");
			// Selects m_nsetCur if it is listed, else index 0.
			ComboNoteNames.SelectedIndex = iSelCur;
			EnableButtons();
			m_fIgnoreEvents = false;
		}
		//***************************************************************
		private void RefillListControllers()
		{
			// Lists each named controller of m_csetCur as "number: name", with the zero-based
			// controller number as item data; with no controller set the list stays empty.
			m_fIgnoreEvents = true;
			ListControllers.Items.Clear();
			NameSet psetLoc = m_csetCur;
			if (psetLoc != null) {
				int iSelCur = -1;
				int iProg = -1;
				String sz;
				sz = psetLoc.GetNextStr(ref iProg);
				if (iProg != -1) {
					do {
						if (!String.IsNullOrEmpty(sz)) {
							String szT;
							szT = Convert.ToString(iProg+1) + ": " + sz;
							AsBase.UiCtrl.CtrlAddItem(ListControllers, szT, iProg);
							if (iProg == m_iCtrlCur)
								iSelCur = ListControllers.Items.Count - 1;
						}
						sz = m_csetCur.GetNextStr(ref iProg);
					} while (iProg != -1);
				}
				if (ListControllers.Items.Count > 0 && iSelCur == -1) {
					iSelCur = 0;
				}
				m_fIgnoreEvents = false;
				ListControllers.SelectedIndex = iSelCur;
			}
			EnableButtons();
			m_fIgnoreEvents = false;
		}
		//******************************************************************
		#region Controllers
		private void CheckDrumSounds_Click(System.Object sender, System.EventArgs e)
		{
			// Shows the drum-name combo, its label and the edit button only while the drum
			// checkbox is checked. ChangeLayout and CmdEditProgram call it directly to sync the
			// controls.
			Boolean f = CheckDrumSounds.Checked == true;
			ComboNoteNames.Visible = f;
			LabelNoteNames.Visible = f;
			CmdEditNoteNames.Visible = f;
		}
		//***************************************************************
		private void EnsureWeHaveCtrlSet()
		{
			// Creates a set named "Controllers" when none exist. If sets already exist, m_csetCur
			// is left as it was.
			NameSet psetSet = m_csetSet;
			if (psetSet.CountObjs() == 0) {
				m_csetCur = SynthPlib.AddNewNameSetTo("Controllers", psetSet);
			}
		}
		private void CheckGenMidiDrumChan_Click(System.Object sender, System.EventArgs e)
		{
			// Stores "9" when checked and "" when unchecked; InitDialog reads back only "9" as
			// checked.
			if (!m_fIgnoreEvents) {
				String szDrum = "";
				if (CheckGenMidiDrumChan.Checked == true)
					szDrum = "9";
				m_psetSet.SetProp(SynthPlib.PLIBSET_GenMidiDrumChan, szDrum);
			}
		}
		private void CmdAddController_Click(System.Object sender, System.EventArgs e)
		{
			// -1 makes the controller editor propose the next free number instead of loading one.
			m_iCtrlCur = -1; // New controller
			EnsureWeHaveCtrlSet();
			ChangeLayout(LAYOUT_EditController);
		}
		private void CmdFillWithGenMidi_Click(System.Object sender, System.EventArgs e)
		{
			// With no current bank, a banked mode that has no banks yet does nothing. In
			// single-bank mode EnsureGotSingleBank finds or creates "Bank1".
			if (m_psetCur == null) {
				if (m_iBankSelMethod != -1 && m_psetSet.CountObjs() == 0)
					return;
				EnsureGotSingleBank();
			}
			// Writes every General MIDI name into its 0..127 slot along with its family, replacing
			// names already in those slots. Numbers with no GM name are skipped.
			for (int i = 0; i <= 127; i++) {
				String sz;
				sz = SynthMgr.PatchNameGenMidi(i);
				if (!String.IsNullOrEmpty(sz)) {
					m_psetCur.AddStrAt(i, sz);
					m_synthPlib.SetPsetProgAttrInt(m_psetCur, i, SynthPlib.LPSPA_Family, SynthMgr.PatchFamilyGenMidi(i));
				}
			}
			// Points at program 0 so the refilled list selects it if present.
			m_iProgCur = 0;
			RefillListPrograms();
		}
		private void CmdAddStdControllers_Click(System.Object sender, System.EventArgs e)
		{
			EnsureWeHaveCtrlSet();
			for (int i = 0; i <= 127; i++) {
				String sz;
				sz = SynthMgr.StrStdController(i);
				// Only fills empty slots, so names the user already gave to controllers are kept.
				if (!String.IsNullOrEmpty(sz)) {
					if (String.IsNullOrEmpty(m_csetCur.GetStrAt(i)))
						m_csetCur.AddStrAt(i, sz);
				}
			}
			RefillListControllers();
		}
		private void CmdCancelEditController_Click(System.Object sender, System.EventArgs e)
		{
			ChangeLayout(LAYOUT_Controllers);
		}
		private void CmdCancelEditProg_Click(System.Object sender, System.EventArgs e)
		{
			ChangeLayout(LAYOUT_Programs);
		}
		private void CmdCancelNewBank_Click(System.Object sender, System.EventArgs e)
		{
			// When cancelling a new bank, makes the bank still selected in the list current again.
			// The view returns to that bank's programs, or to the bank list if there is none.
			if (m_psetCur == null && ListBanks.SelectedIndex >= 0) {
				m_psetCur = m_psetSet.GetObjAt(AsBase.UiCtrl.ItemDataOfSelectedIndex(ListBanks));
			}
			if (m_psetCur == null) {
				ChangeLayout(LAYOUT_Banks);
			}
			else {
				ChangeLayout(LAYOUT_Programs);
			}
		}
		private void CmdCancelNoteName_Click(System.Object sender, System.EventArgs e)
		{
			ChangeLayout(LAYOUT_EditNoteNameSet);
		}
		private void GoFromEditProgramToEditNoteNameSet()
		{
			// Stashes the unsaved program fields, because the program editor is torn down and
			// rebuilt when the user comes back from the drum-name editor.
			m_strProgNameDefault = TextNewProgram.Text;
			m_strMidiProgDefault = TextMidiProgram.Text;
			Boolean f = CheckDrumSounds.Checked == true ? true : false;
			m_fDrumDefault = f;
			ChangeLayout(LAYOUT_EditNoteNameSet);
		}
		private void CmdCloseWithoutSave_Click(System.Object sender, System.EventArgs e)
		{
			// An unmodified library closes at once; a modified one needs OK. Modified is cleared
			// so OnFormClosing does not ask again.
			if (m_synthPlib.Modified) {
				if (DlgMsg.ShowDlgMsg("Press OK if you are sure that you Do Not want to Save changes made to this Patch Library", MessageBoxButtons.OKCancel)
						!= DialogResult.Cancel) {
					m_synthPlib.Modified = false;
					CloseAndUnload();
				}
			}
			else {
				CloseAndUnload();
			}
		}
		//******************************************************************
		private void CloseAndUnload()
		{
			// Drops the set references before closing. m_synthPlib is kept because OnFormClosing
			// still reads Modified.
			m_psetSet = null;
			m_csetSet = null;
			m_nsetSet = null;
			Close();
		}
		private void CmdCloseNoteNames_Click(System.Object sender, System.EventArgs e)
		{
			// The combo is refilled first so a newly created or renamed drum set is listed before
			// the program editor reselects it by name.
			RefillComboNoteNameSets();
			ChangeLayout(LAYOUT_EditProgram);
		}
		private void CmdDelBank_Click(System.Object sender, System.EventArgs e)
		{
			// Deletes the selected bank after asking for confirmation when it holds more than one
			// named program. Program slots are counted from 0 to StrUpperBound() minus 8.
			if (ListBanks.Items.Count > 0 && ListBanks.SelectedIndex >= 0) {
				int lCount;
				NameSet psetLoc = m_psetCur;
				if (psetLoc != null) {
					int iProgMax = psetLoc.StrUpperBound() - 8;
					if (iProgMax < 0)
						iProgMax = -1;
					lCount = 0;
					int iProg = 0;
					if (0 <= iProgMax) {
						do {
							if (!System.String.IsNullOrEmpty(m_psetCur.GetStrAt(iProg))) {
								lCount = lCount + 1;
							}
							iProg = iProg + 1;
						} while (iProg <= iProgMax);
						if (lCount > 1) {
							if (DlgMsg.ShowDlgMsg("Are you sure you want to discard the " + Convert.ToString(lCount) + " programs defined in this bank?", MessageBoxButtons.OKCancel)
									== DialogResult.Cancel) {
								return;
							}
						}
					}
					int iBankMsg = AsBase.UiCtrl.ItemDataOfSelectedIndex(ListBanks);
					// Item data is the bank's slot in m_psetSet; writing null into that slot
					// removes it, and the bank list skips null entries.
					m_psetSet.AddObjAt(iBankMsg, null); // Delete it from the list
					// Clears the current bank, program and drum set, since all three belonged to
					// the deleted bank.
					m_psetCur = null;
					m_iProgCur = -1;
					m_nsetCur = null;
					ChangeLayout(LAYOUT_Banks);
					RefillListBanks();
				}
			}
		}
		//**************************************************************
		private void CmdDeleteController_Click(System.Object sender, System.EventArgs e)
		{
			if (ListControllers.Items.Count > 0 && ListControllers.SelectedIndex >= 0) {
				// GetNextStr moves m_iCtrlCur from the deleted slot to the next named controller,
				// so the refill selects the following entry. If there is none, it falls back to
				// the first item.
				int iSel = AsBase.UiCtrl.ItemDataOfSelectedIndex(ListControllers);
				m_iCtrlCur = iSel;
				m_csetCur.GetNextStr(ref m_iCtrlCur);
				// A controller is deleted by storing an empty name; the refill skips empty slots.
				m_csetCur.AddStrAt(iSel, "");
				RefillListControllers();
			}
		}
		private void CmdDelNote_Click(System.Object sender, System.EventArgs e)
		{
			if (ListNoteNames.Items.Count > 0 && ListNoteNames.SelectedIndex >= 0) {
				int iSel = AsBase.UiCtrl.ItemDataOfSelectedIndex(ListNoteNames);
				// A drum name is deleted by emptying its slot, which RefillListNoteNames skips.
				m_nsetCur.AddStrAt(iSel, "");
				m_iNoteCur = -1;
				RefillListNoteNames();
			}
		}
		private void CmdDelProgram_Click(System.Object sender, System.EventArgs e)
		{
			if (ListPrograms.Items.Count > 0 && ListPrograms.SelectedIndex >= 0) {
				int iSel = AsBase.UiCtrl.ItemDataOfSelectedIndex(ListPrograms);
				// A program is deleted by emptying its name slot; RefillListPrograms lists only
				// non-empty names.
				m_psetCur.AddStrAt(iSel, "");
				m_iProgCur = -1;
				RefillListPrograms();
			}
		}
		private void CmdEditBank_Click(System.Object sender, System.EventArgs e)
		{
			ChangeLayout(LAYOUT_EditBank);
		}
		private void CmdEditController_Click(System.Object sender, System.EventArgs e)
		{
			ChangeLayout(LAYOUT_EditController);
		}
		private void CmdEditNoteNames_Click(System.Object sender, System.EventArgs e)
		{
			// Edits the drum set attached to the current program. For a program not yet saved,
			// m_nsetCur is null, so the editor starts a new set.
			int iProg = m_iProgCur;
			if (iProg < 0)
				m_nsetCur = null;
			else
				m_nsetCur = m_psetCur.GetObjAt(iProg);
			GoFromEditProgramToEditNoteNameSet();
		}
		private void CmdEditProgram_Click(System.Object sender, System.EventArgs e)
		{
			ChangeLayout(LAYOUT_EditProgram);
			// Rechecks the drum flag after the layout change and resyncs the drum controls.
			if (m_synthPlib.GetPsetProgAttrInt(m_psetCur, m_iProgCur, SynthPlib.LPSPA_fDrumKit) != 0) {
				CheckDrumSounds.Checked = true;
				CheckDrumSounds_Click(null, null);
			}
		}
		private void CmdHelp_Click(System.Object sender, System.EventArgs e)
		{
			string szUrl;
			// The help anchor is the current layout code, or "0" on the globals tab. For example,
			// the bank editor opens "plib#2".
			szUrl = Convert.ToString(m_iLayoutCur);
			if (Tabs.SelectedIndex == 0)
				szUrl = "0";
			PageMgr.ShowHtmlHelpInNewWindow("plib#" + szUrl);
		}
		private void CmdAddBank_Click(System.Object sender, System.EventArgs e)
		{
			// A null current bank makes CmdOkEditBank create a new bank rather than rename one.
			m_psetCur = null;
			ChangeLayout(LAYOUT_EditBank);
		}
		private void CmdAddNote_Click(System.Object sender, System.EventArgs e)
		{
			// Opens a new drum name. If no set exists yet, one is first created from the typed set
			// name, which must be non-empty and not already used in m_nsetSet.
			m_iNoteCur = -1;
			if (m_nsetCur == null) {
				if (String.IsNullOrEmpty(TextNameOfNoteNames.Text)) {
					MessageBox.Show("You first need to give a name to the set of drum sounds.");
					TextNameOfNoteNames.Focus();
					return;
				}
				if (m_nsetSet.GetObjOfName(TextNameOfNoteNames.Text) != null) {
					MessageBox.Show("There is already another drum set with that name." + "\r\n" + "Please choose a different name.");
					TextNameOfNoteNames.SelectionStart = 0;
					TextNameOfNoteNames.SelectionLength = 100;
					TextNameOfNoteNames.Focus();
					return;
				}
				m_nsetCur = SynthPlib.AddNewNameSetTo(TextNameOfNoteNames.Text, m_nsetSet);
			}
			ChangeLayout(LAYOUT_EditNoteName);
		}
		//////////////////////
		private void CmdAddProgram_Click(System.Object sender, System.EventArgs e)
		{
			// Clears the stashed name and drum flag so the new program starts blank; the MIDI
			// number is then proposed by ChangeLayout.
			m_strProgNameDefault = "";
			m_fDrumDefault = false;
			m_iProgCur = -1;
			m_nsetCur = null;
			ChangeLayout(LAYOUT_EditProgram);
		}
		private void CmdOkEditController_Click(System.Object sender, System.EventArgs e)
		{
			int i = default(int);
			String sz = default(String);
			String szErr = null;
			sz = TextEditController.Text;
			// Accepts 1..128 and stores the name at the zero-based slot, so typing 7 writes slot
			// 6. A number already used by a different controller is rejected.
			if (!AsBase.Conv.ToInt32(TextMidiController.Text, ref i, 1, 128, ref szErr)) {
				TextMidiController.Focus();
				MessageBox.Show(szErr);
				return;
			}
			i = i - 1;
			if (i != m_iCtrlCur && !String.IsNullOrEmpty(m_csetCur.GetStrAt(i))) {
				MessageBox.Show("There is already another controller with that number.");
				TextMidiController.Focus();
				return;
			}
			m_csetCur.AddStrAt(i, sz);
			m_iCtrlCur = i;
			ChangeLayout(LAYOUT_Controllers);
			RefillListControllers();
		}
		private void CmdOkEditProg_Click(System.Object sender, System.EventArgs e)
		{
			Boolean fHaveBank = true;
			// With no current bank, a banked mode that has no banks saves nothing. Single-bank
			// mode finds or creates "Bank1" to hold the program.
			if (m_psetCur == null) {
				if (m_iBankSelMethod != -1 && m_psetSet.CountObjs() == 0)
					fHaveBank = false;
				else
					EnsureGotSingleBank();
			}
			if (fHaveBank && AddProg1()) {
				int iComboSel;
				String szCombo;
				Boolean fDrums = CheckDrumSounds.Checked == true ? true : false;
				// Combo index 0 means no drum set. Any other index is resolved by its displayed
				// text through GetObjAt's name lookup, GetObjOfName.
				iComboSel = ComboNoteNames.SelectedIndex;
				if (iComboSel <= 0)
					m_nsetCur = null;
				else {
					szCombo = ComboNoteNames.Items[iComboSel].ToString();
					m_nsetCur = m_nsetSet.GetObjOfName(szCombo);
				}
				int iNewVal;
				if (!fDrums)
					iNewVal = 0;
				else
					iNewVal = 1;
				// The drum flag is stored as 1 or 0, and the family as the ComboFamily index.
				m_synthPlib.SetPsetProgAttrInt(m_psetCur, m_iProgCur, SynthPlib.LPSPA_fDrumKit, iNewVal);
				m_synthPlib.SetPsetProgAttrSet(m_psetCur, m_iProgCur, m_nsetCur);
				m_synthPlib.SetPsetProgAttrInt(m_psetCur, m_iProgCur, SynthPlib.LPSPA_Family, ComboFamily.SelectedIndex);
			}
			ChangeLayout(LAYOUT_Programs);
			RefillListPrograms();
		}
		private void EnsureGotSingleBank()
		{
			// Acts only in single-bank mode with no current bank: reuses a bank named "Bank1" or
			// creates one with MIDI bank 0.
			if (m_iBankSelMethod == -1) {
				if (m_psetCur == null) {
					NameSet nsetNamedBank1;
					nsetNamedBank1 = m_psetSet.GetObjOfName(SZ_Bank1);
					m_psetCur = nsetNamedBank1;
					if (nsetNamedBank1 == null) {
						m_psetCur = SynthPlib.AddNewNameSetTo(SZ_Bank1, m_psetSet);
						m_psetCur.SetProp(SynthPlib.LPSP_iMidiBank, Convert.ToString(0));
					}
				}
			}
		}
		private Boolean AddProg1()
		{
			// Validates the MIDI program number (1..128), converts it to a zero-based slot, and
			// rejects a slot named by a different program. On success it stores the name there and
			// makes that slot current; on failure it shows the error, focuses the field and
			// returns false.
			int i = default(int);
			String sz;
			String szErr = null;
			sz = TextNewProgram.Text;
			if (!AsBase.Conv.ToInt32(TextMidiProgram.Text, ref i, 1, 128, ref szErr)) {
				TextMidiProgram.Focus();
				MessageBox.Show(szErr);
				return false;
			}
			i = i - 1;
			if (i != m_iProgCur && !String.IsNullOrEmpty(m_psetCur.GetStrAt(i))) {
				MessageBox.Show("There is already another program with that MIDI Program number.");
				TextMidiProgram.Focus();
				return false;
			}
			m_psetCur.AddStrAt(i, sz);
			m_iProgCur = i;
			return true;
		}
		private int IBankMax()
		{
			// Method 0 combines MSB and LSB into 128 * 128 = 16384 banks, method 3 allows 28, and
			// every other method allows 128.
			switch (m_iBankSelMethod) {
			case 0:
				return 128 * 128;
			case 3:
				return 28; // percussion; patches 100 to 127
			default:
				return 128;
			}
		}
		//
		private void CmdOkEditBank_Click(System.Object sender, System.EventArgs e)
		{
			int i = default(int);
			int iBank;
			NameSet nset;
			int iSel;
			int cBankMax;
			String sz;
			String szErr = null;
			sz = TextNewBank.Text;
			iBank = 0;
			// Builds the zero-based bank number. In method 0 the MSB field contributes (MSB - 1) *
			// 128 and the LSB field is limited to 1..128. For example, MSB 2 and LSB 3 give 128 +
			// 2 = 130.
			cBankMax = IBankMax();
			if (m_iBankSelMethod == 0) {
				if (!AsBase.Conv.ToInt32(TextMidiBankMsb.Text, ref iBank, 1, 128, ref szErr)) {
					TextMidiBankMsb.Focus();
					MessageBox.Show(szErr);
					return;
				}
				iBank = iBank * 128 - 128;
				cBankMax = 128;
			}
			if (!AsBase.Conv.ToInt32(TextMidiBankLsb.Text, ref i, 1, cBankMax, ref szErr)) {
				TextMidiBankLsb.Focus();
				MessageBox.Show(szErr);
				return;
			}
			i = i - 1;
			iBank = i + iBank;
			Boolean fDuplicate = false;
			iSel = -1;
			nset = m_psetSet.GetNextObj(ref iSel);
			if (iSel >= 0) {
				do {
					// The bank being edited is skipped by reference, so saving it under its own
					// number is not counted as a duplicate.
					if (nset != null && (object) nset != (object) m_psetCur) {
						if (nset.GetPropLong(SynthPlib.LPSP_iMidiBank) == iBank) {
							fDuplicate = true;
							break;
						}
					}
					nset = m_psetSet.GetNextObj(ref iSel);
				} while (iSel >= 0);
			}
			if (fDuplicate) {
				MessageBox.Show("There is already another bank with that MIDI Bank number.");
				TextMidiBankLsb.Focus();
				return;
			}
			NameSet psetLoc = m_psetCur;
			// With no current bank a new one is created; otherwise the current bank is renamed.
			if (psetLoc == null)
				m_psetCur = SynthPlib.AddNewNameSetTo(sz, m_psetSet);
			else
				psetLoc.Name = sz;
			m_psetCur.SetProp(SynthPlib.LPSP_iMidiBank, Convert.ToString(iBank));
			// Re-sorts by bank number before refilling, so the list stays in MIDI bank order.
			// Program and drum-set selection are reset for the newly current bank.
			SortBanksByMidiBank();
			m_iProgCur = -1;
			m_nsetCur = null;
			ChangeLayout(LAYOUT_Programs);
			RefillListBanks();
			RefillListPrograms();
		}
		//
		private void CmdOkNoteName_Click(System.Object sender, System.EventArgs e)
		{
			int i = default(int);
			NameSet nsetLoc;
			String sz;
			String szErr = null;
			sz = TextNoteName.Text;
			// An empty drum name stores nothing and just returns to the set view. Otherwise the
			// number is validated (1..128) and the name is written at the zero-based slot,
			// replacing any name already there.
			if (!String.IsNullOrEmpty(sz)) {
				if (!AsBase.Conv.ToInt32(TextMidiNote.Text, ref i, 1, 128, ref szErr)) {
					MessageBox.Show(szErr);
					TextMidiNote.Focus();
					return;
				}
				i = i - 1;
				nsetLoc = m_nsetCur;
				if (nsetLoc != null)
					nsetLoc.AddStrAt(i, sz);
				m_iNoteCur = i;
			}
			ChangeLayout(LAYOUT_EditNoteNameSet);
			RefillListNoteNames();
		}
		private void CmdSaveWithoutClose_Click(System.Object sender, System.EventArgs e)
		{
			SavePatchlib();
		}
		private void CmdSaveAndClose_Click(System.Object sender, System.EventArgs e)
		{
			// Closes only when the save succeeded; a failed or cancelled save keeps the edits
			// open.
			if (SavePatchlib()) {
				CloseAndUnload();
			}
		}
		#endregion
		#region Combobox and Listbox
		private void ComboBankSelMethod_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents) {
				int i;
				// Stores the new method (combo index minus one) in both the dialog and the
				// library. It then shows the program list for a single bank, or the bank list
				// otherwise.
				i = ComboBankSelMethod.SelectedIndex - 1;
				m_iBankSelMethod = i;
				m_synthPlib.BankSelMethod = i;
				int iLayout = m_psetSet.CountObjs() == 1 ? LAYOUT_Programs : LAYOUT_Banks;
				ChangeLayout(iLayout);
				RefillListBanks();
			}
		}
		private void ComboNoteNames_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents) {
				// Choosing a drum set applies it to the program at once. A program still being
				// added is first saved through AddProg1 so there is a slot to attach the set to,
				// and a validation failure there stops the change.
				EnsureGotSingleBank();
				if (m_psetCur != null) {
				    if (m_iProgCur != -1 || AddProg1()) {
				        int iSelCur;
				        iSelCur = ComboNoteNames.SelectedIndex;
				        if (iSelCur == 1) {
				            // "General MIDI Drums"
				            NameSet nset = NsetGmDrums();
				            m_nsetCur = nset;
				            m_synthPlib.SetPsetProgAttrSet(m_psetCur, m_iProgCur, nset);
				        }
				        else if (iSelCur == ComboNoteNames.Items.Count - 1) {
				            // "<Create a new set of drum names>" 
				            m_nsetCur = null;
				            RefillListNoteNames();
				            // Clears the current set and opens the drum-name editor with the
				            // program fields stashed, so a new set can be named.
				            GoFromEditProgramToEditNoteNameSet();
				        }
				        else {
				            m_nsetCur = null;
				            if (iSelCur > 0)
				                m_nsetCur = m_nsetSet.GetObjAt(AsBase.UiCtrl.ItemDataOfIndex(ComboNoteNames, iSelCur));
				            m_synthPlib.SetPsetProgAttrSet(m_psetCur, m_iProgCur, m_nsetCur);
				        }
				    }
				}
			}
		}
		private NameSet NsetGmDrums()
		{
			NameSet nsetGm;
			int pos;
			int i = default(int);
			String sz = null;
			// Returns the set named "General MIDI Drums", creating and filling it on first use.
			// NoteInfoGmDrum is read at successive positions, each giving a note number and name,
			// until it returns an empty name.
			nsetGm = m_nsetSet.GetObjOfName(SZ_GeneralMIDIDrums);
			if (nsetGm == null) {
				nsetGm = SynthPlib.AddNewNameSetTo(SZ_GeneralMIDIDrums, m_nsetSet);
				pos = 0;
				SynthMgr.NoteInfoGmDrum(pos, ref i, ref sz);
				if (!String.IsNullOrEmpty(sz)) {
					do {
						nsetGm.AddStrAt(i, sz);
						pos = pos + 1;
						SynthMgr.NoteInfoGmDrum(pos, ref i, ref sz);
					} while (!String.IsNullOrEmpty(sz));
				}
			}
			return nsetGm;
		}
		private void ListBanks_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents) {
				// Makes the chosen bank current and clears the program and drum-set selection,
				// which belonged to the previous bank, before showing its programs.
				int i = AsBase.UiCtrl.ItemDataOfSelectedIndex(ListBanks);
				m_psetCur = m_psetSet.GetObjAt(i);
				m_iProgCur = -1;
				m_nsetCur = null;
				RefillListPrograms();
				ChangeLayout(LAYOUT_Programs);
			}
		}
		private void ListBanks_DoubleClick(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents) {
				// A double click selects the bank, then opens it for editing.
				ListBanks_SelectedIndexChanged(null, null);
				CmdEditBank_Click(null, null);
			}
		}
		private void ListControllers_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents) {
				// m_iCtrlCur becomes the zero-based controller number of the selected row, or -1
				// with no selection.
				m_iCtrlCur = -1;
				if (ListControllers.SelectedIndex >= 0) {
					m_iCtrlCur = AsBase.UiCtrl.ItemDataOfSelectedIndex(ListControllers);
				}
			}
		}
		private void ListControllers_DoubleClick(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents) {
				ListControllers_SelectedIndexChanged(null, null);
				CmdEditController_Click(null, null);
			}
		}
		private void ListPrograms_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents) {
				// Moving to another program while the program editor is open first saves the edit,
				// as if OK were pressed.
				if (m_iLayoutCur == LAYOUT_EditProgram) {
					CmdOkEditProg_Click(null, null);
				}
				m_iProgCur = -1;
				if (ListPrograms.SelectedIndex >= 0) {
					m_iProgCur = AsBase.UiCtrl.ItemDataOfSelectedIndex(ListPrograms);
				}
			}
		}
		private void SetHeight(System.Windows.Forms.Control c, int lHeight)
		{
			// Layout arithmetic can go negative when frames overlap, so heights are clamped to
			// zero.
			if (lHeight < 0)
				lHeight = 0;
			c.Height = lHeight;
		}
		/// <summary>
		/// Selects the program, then opens it in the program editor.
		/// </summary>
		private void ListPrograms_DoubleClick(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents) {
				ListPrograms_SelectedIndexChanged(null, null);
				CmdEditProgram_Click(null, null);
			}
		}
		private void Tabs_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents) {
				int iTab;
				// Saves the layout of the tab being left and restores the one saved for the tab
				// being entered. The globals tab (index 0) has no layout.
				switch (m_iTabPrev) {
				case 1:
					m_iLayout_MidiProgTab = m_iLayoutCur;
					break;
				case 2:
					m_iLayout_ControllersTab = m_iLayoutCur;
					break;
				}
				iTab = Tabs.SelectedIndex;
				m_iTabPrev = iTab;
				if (iTab == 1) {
					// Resetting to LAYOUT_None makes ChangeLayout redo the layout even when the
					// saved code equals the current one.
					m_iLayoutCur = LAYOUT_None;
					ChangeLayout(m_iLayout_MidiProgTab);
				}
				else if (Tabs.SelectedIndex == 2) {
					m_iLayoutCur = LAYOUT_None;
					ChangeLayout(m_iLayout_ControllersTab);
				}
			}
		}
		private void TextTranspose_LostFocus(System.Object sender, System.EventArgs e)
		{
			int i = default(int);
			String szErr = null;
			// Validates only after an edit; the allowed range is -36..36 half-steps. Invalid text
			// keeps focus and the change flag, so leaving again re-checks it.
			if (m_fTransposeChanged) {
				if (!AsBase.Conv.ToInt32(TextTranspose.Text, ref i, -36, 36, ref szErr)) {
					TextTranspose.Focus();
					MessageBox.Show(szErr);
				}
				else {
					m_psetSet.SetProp(SynthPlib.PLIBSET_TransposeHalfSteps, Convert.ToString(i));
					m_fTransposeChanged = false;
				}
			}
		}
		private void TextTranspose_TextChanged(System.Object sender, System.EventArgs e)
		{
			// Ignored while InitDialog loads the stored value, so loading does not count as a
			// change.
			if (!m_fIgnoreEvents) {
				m_fTransposeChanged = true;
			}
		}
		private void TextMsecLatency_LostFocus(System.Object sender, System.EventArgs e)
		{
			int i = default(int);
			String szErr = null;
			// Checked on every exit from the box, with a range of 0..2000 milliseconds; invalid
			// text keeps the focus and is not stored.
			if (!AsBase.Conv.ToInt32(TextMsecLatency.Text, ref i, 0, 2000, ref szErr)) {
				TextMsecLatency.Focus();
				MessageBox.Show(szErr);
				return;
			}
			m_psetSet.SetProp(SynthPlib.PLIBSET_LatencyInMsec, Convert.ToString(i));
		}
		#endregion
		#region IO
		//******************************************************************
		private Boolean SavePatchlib()
		{
			// Takes the path typed in TextPath, and asks for one when it is empty; declining that
			// prompt aborts the save. A blank synthesizer name leaves the stored name unchanged.
			if (TextPath.Text != m_synthPlib.Path) {
				m_synthPlib.Path = TextPath.Text;
			}
			if (String.IsNullOrEmpty(m_synthPlib.Path)) {
				String szPath = null;
				if (!PageMgr.PromptPathSynth(ref szPath, 513, ""))
					return false;
				m_synthPlib.Path = szPath;
			}
			if (!String.IsNullOrEmpty(TextSynthName.Text) && TextSynthName.Text != m_synthPlib.SynthName) {
				m_synthPlib.SynthName = TextSynthName.Text;
			}
			String sz;
			sz = "";
			// The current controller set's name, or "" when there is none, is passed to
			// WriteNamesetsToPatchLib. The file is saved only if that write succeeds, and the
			// result tells callers whether to close.
			NameSet csetLoc = m_csetCur;
			if (csetLoc != null)
				sz = csetLoc.Name;
			if (m_synthPlib.WriteNamesetsToPatchLib(sz, m_strRpnNameSet, false)) {
				return m_synthPlib.Save();
			}
			return false;
		}
		#endregion
		protected override void Dispose(Boolean disposing)
		{
			// On disposal, the components container, which owns ToolTip1, is disposed first; the
			// base form is disposed in finally even if that throws.
			if (disposing) {
				try {
					if (components != null) {
						components.Dispose();
					}
				}
				finally {
					base.Dispose(disposing);
				}
			}
			else {
				base.Dispose(disposing);
			}
		}
	}
}
