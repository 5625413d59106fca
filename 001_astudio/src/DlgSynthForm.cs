/*
 * Shows and edits one synthesizer's patch library in a fixed dialog. SetSynth loads an ISynth into
 * the fields and fills the patch, bank and program lists through SynthMgr. The event handlers then
 * write the user's edits back to the synth or to SynthMgr: patch name, family and notes,
 * transpose, latency, the active bank and each channel's bank/program. m_fIgnoreEvents is the
 * shared guard that code sets around its own list changes so that SelectedIndexChanged handlers
 * don't push those values back. The constructor must run AfterConstructed after
 * InitializeComponent, because it builds the per-channel arrays that SetSynth and the label
 * handlers index. For an internal-synth port the dialog shows device properties and a channel
 * mask; otherwise it shows 16 clickable channel-program labels that share one hidden ListBox as a
 * picker.
 */
namespace astudio
{
    using AsBase;
    using IAddins;
    using System;
    using asUiCtrls;
    using AsNative;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class DlgSynthForm : Form
    {
        private TextBox TextMsecLatency;
        private ListBox ListBox;
        private Button CmdClose;
        private Button CmdSaveLib;
        private TextBox TextTranspose;
        private Button CmdPlayAll;
        private Button CmdFind;
        private ComboBox FamilyFilter;
        private Button CmdFindNext;
        private Button CmdPlayNote;
        private ListBox PatchList;
        private UiFrame FrameActivePatch;
        private UiFrame FrameBankList;
        private CheckBox ProgListAlphabetically;
        private UiFrame FramePatchList;
        private CheckBox PatchListAlphabetically;
        private Label Label8;
        private Label Label6;
        private UiFrame FrameInternal;
        private UiFrame FrameChannels;
        private Label SynthName;
        private Label LatencyLabel;
        private Label Label7;
        private Label Label3;
        private ToolTip ToolTip1;
        private ListBox ProgList;
        private ComboBox BankSelCombo;
        private Label Label4;
        private ComboBox BankList;
        private Label BankSelLabel;
        private Button CreateOrLoadBank;
        private TextBox Voices;
        private TextBox Polyphony;
        private CheckBox VolumeCheck;
        private CheckBox LRVolumeCheck;
        private Label InternalLabel_1;
        private Label InternalLabel_0;
        private ComboBox FamilyAttr;
        private TextBox PatchName;
        private TextBox PatchNum;
        private Label Label9;
        private Label Label2;
        private TextBox Notes;
        private Label Label5;
        private Label Label1;
        private CheckBox ChanCheck_15;
        private CheckBox ChanCheck_14;
        private CheckBox ChanCheck_13;
        private CheckBox ChanCheck_12;
        private CheckBox ChanCheck_11;
        private CheckBox ChanCheck_10;
        private CheckBox ChanCheck_9;
        private CheckBox ChanCheck_8;
        private CheckBox ChanCheck_7;
        private CheckBox ChanCheck_6;
        private CheckBox ChanCheck_5;
        private CheckBox ChanCheck_4;
        private CheckBox ChanCheck_3;
        private CheckBox ChanCheck_2;
        private CheckBox ChanCheck_1;
        private CheckBox ChanCheck_0;
        private UiFrame FrameChanProg;
        private Label ChanProgLabel_15;
        private Label ChanProgLabel_14;
        private Label ChanProgLabel_12;
        private Label ChanProgLabel_11;
        private Label ChanProgLabel_13;
        private Label ChanProgLabel_10;
        private Label ChanProgLabel_9;
        private Label ChanProgLabel_8;
        private Label ChanProgLabel_7;
        private Label ChanProgLabel_6;
        private Label ChanProgLabel_5;
        private Label ChanProgLabel_4;
        private Label ChanProgLabel_3;
        private Label ChanProgLabel_2;
        private Label ChanProgLabel_1;
        private Label ChanProgLabel_0;
        private IContainer components;
        /// <summary>
        /// Index 0..15 is the channel, so element i shows channel i+1; both arrays stay null until
        /// AfterConstructed fills them.
        /// </summary>
        private Label[] m_rgChanProgLabel;
        private CheckBox[] m_rgChanCheck;
        /// <summary>
        /// Substring searched for by Find Next; when null or empty, Find Next prompts for a new one
        /// instead of searching.
        /// </summary>
        private string m_szFind;
        private ISynth m_synth;
        /// <summary>
        /// Index from SynthMgr.SynthIndex, passed to every SynthMgr call that needs this synth.
        /// </summary>
        private int m_iSynth;
        /// <summary>
        /// Item data of the FamilyFilter selection, passed as the family argument when PatchList is
        /// filled; SetSynth resets it to 0.
        /// </summary>
        private int m_iFamilyFilter;
        private int m_iFamilyPrev;
        /// <summary>
        /// True while the Play All loop runs; a second click or Close clears it, and the loop stops
        /// at its next check.
        /// </summary>
        private bool m_fPlayAll;
        private bool m_fIgnore;
        private bool m_fTransposeChanged;
        /// <summary>
        /// Set while code changes selections or text itself, so the handlers skip their write-back
        /// and logging work.
        /// </summary>
        private bool m_fIgnoreEvents;
        /// <summary>
        /// PatchList index from the last handled selection; PatchName_LostFocus uses it to find
        /// both the patch and the row to rewrite.
        /// </summary>
        private int m_iItem;
        /// <summary>
        /// Channel whose program is being picked in ListBox; set to -1 once a pick is applied.
        /// </summary>
        private int m_iChan;
        /// <summary>
        /// True when DXUtil finds a VST for this synth; it gates the Create/Load bank button's
        /// visibility and its click.
        /// </summary>
        private bool m_fIsVst;
        /// <summary>
        /// Path from the last VST bank prompt, passed by reference so the prompt can read and
        /// replace it.
        /// </summary>
        private string m_strPath;

        /// <summary>
        /// If InitializeComponent or AfterConstructed throws, fConstructed stays false and the
        /// finally block disposes the form before the exception propagates.
        /// </summary>
        public DlgSynthForm()
        {
            bool fConstructed = false;
            try
            {
                this.InitializeComponent();
                this.AfterConstructed();
                fConstructed = true;
            }
            finally
            {
                if (!fConstructed)
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// components owns ToolTip1, so disposing it also releases the tooltips.
        /// </summary>
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        /// <summary>
        /// Layout is suspended on the frames and the form until every control is placed.
        /// FrameInternal and FrameChanProg share the same location and size, and SetSynth makes
        /// only one of them visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.TextMsecLatency = new TextBox();
            this.ListBox = new ListBox();
            this.PatchList = new ListBox();
            this.CmdClose = new Button();
            this.CmdSaveLib = new Button();
            this.TextTranspose = new TextBox();
            this.CmdPlayAll = new Button();
            this.CmdFindNext = new Button();
            this.FamilyFilter = new ComboBox();
            this.CmdFind = new Button();
            this.CmdPlayNote = new Button();
            this.FrameActivePatch = new UiFrame();
            this.FamilyAttr = new ComboBox();
            this.PatchName = new TextBox();
            this.PatchNum = new TextBox();
            this.Label9 = new Label();
            this.Label2 = new Label();
            this.Notes = new TextBox();
            this.Label5 = new Label();
            this.Label1 = new Label();
            this.FrameBankList = new UiFrame();
            this.ProgList = new ListBox();
            this.BankSelCombo = new ComboBox();
            this.Label4 = new Label();
            this.BankList = new ComboBox();
            this.BankSelLabel = new Label();
            this.CreateOrLoadBank = new Button();
            this.ProgListAlphabetically = new CheckBox();
            this.FramePatchList = new UiFrame();
            this.Label6 = new Label();
            this.Label8 = new Label();
            this.PatchListAlphabetically = new CheckBox();
            this.FrameInternal = new UiFrame();
            this.Voices = new TextBox();
            this.Polyphony = new TextBox();
            this.VolumeCheck = new CheckBox();
            this.LRVolumeCheck = new CheckBox();
            this.InternalLabel_1 = new Label();
            this.InternalLabel_0 = new Label();
            this.FrameChannels = new UiFrame();
            this.ChanCheck_15 = new CheckBox();
            this.ChanCheck_14 = new CheckBox();
            this.ChanCheck_13 = new CheckBox();
            this.ChanCheck_12 = new CheckBox();
            this.ChanCheck_11 = new CheckBox();
            this.ChanCheck_10 = new CheckBox();
            this.ChanCheck_9 = new CheckBox();
            this.ChanCheck_8 = new CheckBox();
            this.ChanCheck_7 = new CheckBox();
            this.ChanCheck_6 = new CheckBox();
            this.ChanCheck_5 = new CheckBox();
            this.ChanCheck_4 = new CheckBox();
            this.ChanCheck_3 = new CheckBox();
            this.ChanCheck_2 = new CheckBox();
            this.ChanCheck_1 = new CheckBox();
            this.ChanCheck_0 = new CheckBox();
            this.SynthName = new Label();
            this.LatencyLabel = new Label();
            this.Label7 = new Label();
            this.Label3 = new Label();
            this.ToolTip1 = new ToolTip(this.components);
            this.FrameChanProg = new UiFrame();
            this.ChanProgLabel_15 = new Label();
            this.ChanProgLabel_14 = new Label();
            this.ChanProgLabel_12 = new Label();
            this.ChanProgLabel_11 = new Label();
            this.ChanProgLabel_13 = new Label();
            this.ChanProgLabel_10 = new Label();
            this.ChanProgLabel_9 = new Label();
            this.ChanProgLabel_8 = new Label();
            this.ChanProgLabel_7 = new Label();
            this.ChanProgLabel_6 = new Label();
            this.ChanProgLabel_5 = new Label();
            this.ChanProgLabel_4 = new Label();
            this.ChanProgLabel_3 = new Label();
            this.ChanProgLabel_2 = new Label();
            this.ChanProgLabel_1 = new Label();
            this.ChanProgLabel_0 = new Label();
            this.FrameActivePatch.SuspendLayout();
            this.FrameBankList.SuspendLayout();
            this.FramePatchList.SuspendLayout();
            this.FrameInternal.SuspendLayout();
            this.FrameChannels.SuspendLayout();
            this.FrameChanProg.SuspendLayout();
            base.SuspendLayout();
            Point point = new Point(0x79, 0x2c);
            this.TextMsecLatency.Location = point;
            this.TextMsecLatency.Name = "TextMsecLatency";
            Size size = new Size(0x52, 20);
            this.TextMsecLatency.Size = size;
            this.TextMsecLatency.TabIndex = 5;
            this.ToolTip1.SetToolTip(this.TextMsecLatency, "Normally 0.  Set to 500 for Software WaveTable Synthesizers to correct sync problem");
            this.TextMsecLatency.Leave += new EventHandler(this.TextMsecLatency_LostFocus);
            point = new Point(0x60, 0x21);
            this.ListBox.Location = point;
            this.ListBox.Name = "ListBox";
            size = new Size(130, 0x11);
            this.ListBox.Size = size;
            this.ListBox.TabIndex = 6;
            this.ListBox.Visible = false;
            this.ListBox.SelectedIndexChanged += new EventHandler(this.ListBox_SelectedIndexChanged);
            point = new Point(0x61, 0x26);
            this.PatchList.Location = point;
            this.PatchList.Name = "PatchList";
            size = new Size(0x6a, 0x6c);
            this.PatchList.Size = size;
            this.PatchList.TabIndex = 3;
            this.ToolTip1.SetToolTip(this.PatchList, "Displays all patches contained in this patch library that match the instrument family shown above.");
            this.PatchList.SelectedIndexChanged += new EventHandler(this.PatchList_SelectedIndexChanged);
            point = new Point(0x1a7, 0x146);
            this.CmdClose.Location = point;
            this.CmdClose.Name = "CmdClose";
            size = new Size(0x7a, 0x19);
            this.CmdClose.Size = size;
            this.CmdClose.TabIndex = 11;
            this.CmdClose.Text = "Close";
            this.ToolTip1.SetToolTip(this.CmdClose, "Closes the patch library editing window");
            this.CmdClose.Click += new EventHandler(this.CmdClose_Click);
            point = new Point(0x1a7, 0x127);
            this.CmdSaveLib.Location = point;
            this.CmdSaveLib.Name = "CmdSaveLib";
            size = new Size(0x7a, 0x19);
            this.CmdSaveLib.Size = size;
            this.CmdSaveLib.TabIndex = 10;
            this.CmdSaveLib.Text = "Save Library";
            this.ToolTip1.SetToolTip(this.CmdSaveLib, "Saves all changes you have made to this patch library");
            this.CmdSaveLib.Click += new EventHandler(this.CmdSaveLib_Click);
            point = new Point(0x79, 0x18);
            this.TextTranspose.Location = point;
            this.TextTranspose.Name = "TextTranspose";
            size = new Size(0x52, 20);
            this.TextTranspose.Size = size;
            this.TextTranspose.TabIndex = 3;
            this.ToolTip1.SetToolTip(this.TextTranspose, "Number of half-notes that all notes played by this synthesizer are to be transposed, or shifted");
            this.TextTranspose.TextChanged += new EventHandler(this.TextTranspose_TextChanged);
            this.TextTranspose.Leave += new EventHandler(this.TextTranspose_LostFocus);
            point = new Point(9, 0x4f);
            this.CmdPlayAll.Location = point;
            this.CmdPlayAll.Name = "CmdPlayAll";
            size = new Size(0x51, 0x15);
            this.CmdPlayAll.Size = size;
            this.CmdPlayAll.TabIndex = 5;
            this.CmdPlayAll.Text = "Play All";
            this.ToolTip1.SetToolTip(this.CmdPlayAll, "Plays all displayed patches, one at a time");
            this.CmdPlayAll.Click += new EventHandler(this.CmdPlayAll_Click);
            point = new Point(9, 0x79);
            this.CmdFindNext.Location = point;
            this.CmdFindNext.Name = "CmdFindNext";
            size = new Size(0x51, 0x15);
            this.CmdFindNext.Size = size;
            this.CmdFindNext.TabIndex = 7;
            this.CmdFindNext.Text = "Find &Next";
            this.ToolTip1.SetToolTip(this.CmdFindNext, "Finds the next instrument that matches the name indicated by the Find... button");
            this.CmdFindNext.Click += new EventHandler(this.CmdFindNext_Click);
            this.FamilyFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            point = new Point(0x61, 14);
            this.FamilyFilter.Location = point;
            this.FamilyFilter.Name = "FamilyFilter";
            size = new Size(0x6a, 0x15);
            this.FamilyFilter.Size = size;
            this.FamilyFilter.TabIndex = 1;
            this.ToolTip1.SetToolTip(this.FamilyFilter, "Select which family of patches you want displayed");
            this.FamilyFilter.SelectedIndexChanged += new EventHandler(this.FamilyFilter_SelectedIndexChanged);
            point = new Point(9, 100);
            this.CmdFind.Location = point;
            this.CmdFind.Name = "CmdFind";
            size = new Size(0x51, 0x15);
            this.CmdFind.Size = size;
            this.CmdFind.TabIndex = 6;
            this.CmdFind.Text = "Find...";
            this.ToolTip1.SetToolTip(this.CmdFind, "Prompts for part of name of instrument you want to find");
            this.CmdFind.Click += new EventHandler(this.CmdFind_Click);
            point = new Point(9, 0x3a);
            this.CmdPlayNote.Location = point;
            this.CmdPlayNote.Name = "CmdPlayNote";
            size = new Size(0x51, 0x15);
            this.CmdPlayNote.Size = size;
            this.CmdPlayNote.TabIndex = 4;
            this.CmdPlayNote.Text = "Play Patch";
            this.ToolTip1.SetToolTip(this.CmdPlayNote, "Plays selected patch (instrument)");
            this.CmdPlayNote.Click += new EventHandler(this.CmdPlayNote_Click);
            this.FrameActivePatch.Controls.Add(this.ListBox);
            this.FrameActivePatch.Controls.Add(this.FamilyAttr);
            this.FrameActivePatch.Controls.Add(this.PatchName);
            this.FrameActivePatch.Controls.Add(this.PatchNum);
            this.FrameActivePatch.Controls.Add(this.Label9);
            this.FrameActivePatch.Controls.Add(this.Label2);
            this.FrameActivePatch.Controls.Add(this.Notes);
            this.FrameActivePatch.Controls.Add(this.Label5);
            this.FrameActivePatch.Controls.Add(this.Label1);
            point = new Point(0, 0x103);
            this.FrameActivePatch.Location = point;
            this.FrameActivePatch.Name = "FrameActivePatch";
            size = new Size(0x165, 0x62);
            this.FrameActivePatch.Size = size;
            this.FrameActivePatch.TabIndex = 7;
            this.FrameActivePatch.TabStop = false;
            this.FrameActivePatch.Text = "Attributes of patch selected above";
            this.FamilyAttr.DropDownStyle = ComboBoxStyle.DropDownList;
            point = new Point(0xfb, 12);
            this.FamilyAttr.Location = point;
            this.FamilyAttr.Name = "FamilyAttr";
            size = new Size(0x62, 0x15);
            this.FamilyAttr.Size = size;
            this.FamilyAttr.TabIndex = 4;
            point = new Point(0x61, 12);
            this.PatchName.Location = point;
            this.PatchName.Name = "PatchName";
            size = new Size(0x6a, 20);
            this.PatchName.Size = size;
            this.PatchName.TabIndex = 2;
            point = new Point(8, 12);
            this.PatchNum.Location = point;
            this.PatchNum.Name = "PatchNum";
            this.PatchNum.ReadOnly = true;
            size = new Size(0x19, 20);
            this.PatchNum.Size = size;
            this.PatchNum.TabIndex = 0;
            point = new Point(8, 0x24);
            this.Label9.Location = point;
            this.Label9.Name = "Label9";
            size = new Size(0x52, 0x11);
            this.Label9.Size = size;
            this.Label9.TabIndex = 5;
            this.Label9.Text = "Comments:";
            point = new Point(0x34, 12);
            this.Label2.Location = point;
            this.Label2.Name = "Label2";
            size = new Size(0x26, 0x12);
            this.Label2.Size = size;
            this.Label2.TabIndex = 1;
            this.Label2.Text = "Name:";
            point = new Point(8, 0x35);
            this.Notes.Location = point;
            this.Notes.Multiline = true;
            this.Notes.Name = "Notes";
            size = new Size(0x155, 0x21);
            this.Notes.Size = size;
            this.Notes.TabIndex = 7;
            point = new Point(0xd1, 12);
            this.Label5.Location = point;
            this.Label5.Name = "Label5";
            size = new Size(0x2b, 0x12);
            this.Label5.Size = size;
            this.Label5.TabIndex = 3;
            this.Label5.Text = "Family:";
            point = new Point(7, 0x3e);
            this.Label1.Location = point;
            this.Label1.Name = "Label1";
            size = new Size(50, 0x11);
            this.Label1.Size = size;
            this.Label1.TabIndex = 8;
            this.Label1.Text = "Notes:";
            this.FrameBankList.Controls.Add(this.ProgList);
            this.FrameBankList.Controls.Add(this.BankSelCombo);
            this.FrameBankList.Controls.Add(this.Label4);
            this.FrameBankList.Controls.Add(this.BankList);
            this.FrameBankList.Controls.Add(this.BankSelLabel);
            this.FrameBankList.Controls.Add(this.CreateOrLoadBank);
            this.FrameBankList.Controls.Add(this.ProgListAlphabetically);
            point = new Point(0xe3, 0);
            this.FrameBankList.Location = point;
            this.FrameBankList.Name = "FrameBankList";
            size = new Size(130, 0xfd);
            this.FrameBankList.Size = size;
            this.FrameBankList.TabIndex = 8;
            this.FrameBankList.TabStop = false;
            this.FrameBankList.Text = "Banks";
            point = new Point(7, 0x93);
            this.ProgList.Location = point;
            this.ProgList.Name = "ProgList";
            size = new Size(0x72, 0x45);
            this.ProgList.Size = size;
            this.ProgList.TabIndex = 6;
            this.ToolTip1.SetToolTip(this.ProgList, "Displays all instruments in the syntesizer's active bank.");
            this.BankSelCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            point = new Point(6, 0x45);
            this.BankSelCombo.Location = point;
            this.BankSelCombo.Name = "BankSelCombo";
            size = new Size(0x72, 0x15);
            this.BankSelCombo.Size = size;
            this.BankSelCombo.TabIndex = 3;
            point = new Point(8, 0x63);
            this.Label4.Location = point;
            this.Label4.Name = "Label4";
            size = new Size(0x62, 0x11);
            this.Label4.Size = size;
            this.Label4.TabIndex = 4;
            this.Label4.Text = "Active Bank:";
            this.BankList.DropDownStyle = ComboBoxStyle.DropDownList;
            point = new Point(7, 0x77);
            this.BankList.Location = point;
            this.BankList.Name = "BankList";
            size = new Size(0x72, 0x15);
            this.BankList.Size = size;
            this.BankList.TabIndex = 5;
            this.ToolTip1.SetToolTip(this.BankList, "Select this synthesizer's  active bank of patches.  A synthesizer can only use patches in the active bank to play notes.");
            this.BankList.SelectedIndexChanged += new EventHandler(this.BankList_SelectedIndexChanged);
            point = new Point(6, 0x37);
            this.BankSelLabel.Location = point;
            this.BankSelLabel.Name = "BankSelLabel";
            size = new Size(0x72, 0x11);
            this.BankSelLabel.Size = size;
            this.BankSelLabel.TabIndex = 2;
            this.BankSelLabel.Text = "Bank Select Method:";
            point = new Point(6, 0x23);
            this.CreateOrLoadBank.Location = point;
            this.CreateOrLoadBank.Name = "CreateOrLoadBank";
            size = new Size(0x72, 0x15);
            this.CreateOrLoadBank.Size = size;
            this.CreateOrLoadBank.TabIndex = 1;
            this.CreateOrLoadBank.Text = "Create New Bank";
            point = new Point(8, 0xe3);
            this.ProgListAlphabetically.Location = point;
            this.ProgListAlphabetically.Name = "ProgListAlphabetically";
            size = new Size(0x62, 0x11);
            this.ProgListAlphabetically.Size = size;
            this.ProgListAlphabetically.TabIndex = 7;
            this.ProgListAlphabetically.Text = "Alphabetically";
            this.ProgListAlphabetically.Click += new EventHandler(this.ProgListAlphabetically_Click);
            this.FramePatchList.Controls.Add(this.Label6);
            this.FramePatchList.Controls.Add(this.FamilyFilter);
            this.FramePatchList.Controls.Add(this.Label8);
            this.FramePatchList.Controls.Add(this.CmdPlayNote);
            this.FramePatchList.Controls.Add(this.CmdPlayAll);
            this.FramePatchList.Controls.Add(this.CmdFind);
            this.FramePatchList.Controls.Add(this.CmdFindNext);
            this.FramePatchList.Controls.Add(this.PatchList);
            this.FramePatchList.Controls.Add(this.PatchListAlphabetically);
            point = new Point(0, 70);
            this.FramePatchList.Location = point;
            this.FramePatchList.Name = "FramePatchList";
            size = new Size(0xd4, 0xb7);
            this.FramePatchList.Size = size;
            this.FramePatchList.TabIndex = 6;
            this.FramePatchList.TabStop = false;
            this.FramePatchList.Text = "Patches";
            point = new Point(3, 0x12);
            this.Label6.Location = point;
            this.Label6.Name = "Label6";
            size = new Size(90, 0x11);
            this.Label6.Size = size;
            this.Label6.TabIndex = 0;
            this.Label6.Text = "Instrument family:";
            point = new Point(0x33, 0x26);
            this.Label8.Location = point;
            this.Label8.Name = "Label8";
            size = new Size(0x26, 0x11);
            this.Label8.Size = size;
            this.Label8.TabIndex = 2;
            this.Label8.Text = "Patch:";
            point = new Point(0x61, 0x9d);
            this.PatchListAlphabetically.Location = point;
            this.PatchListAlphabetically.Name = "PatchListAlphabetically";
            size = new Size(0x62, 0x11);
            this.PatchListAlphabetically.Size = size;
            this.PatchListAlphabetically.TabIndex = 9;
            this.PatchListAlphabetically.Text = "Alphabetically";
            this.PatchListAlphabetically.Click += new EventHandler(this.PatchListAlphabetically_Click);
            this.FrameInternal.Controls.Add(this.Voices);
            this.FrameInternal.Controls.Add(this.Polyphony);
            this.FrameInternal.Controls.Add(this.VolumeCheck);
            this.FrameInternal.Controls.Add(this.LRVolumeCheck);
            this.FrameInternal.Controls.Add(this.InternalLabel_1);
            this.FrameInternal.Controls.Add(this.InternalLabel_0);
            this.FrameInternal.Controls.Add(this.FrameChannels);
            point = new Point(0x164, 0);
            this.FrameInternal.Location = point;
            this.FrameInternal.Name = "FrameInternal";
            size = new Size(0xba, 0xfd);
            this.FrameInternal.Size = size;
            this.FrameInternal.TabIndex = 9;
            this.FrameInternal.TabStop = false;
            this.FrameInternal.Text = "Sound Card Features";
            point = new Point(0x4e, 0x10);
            this.Voices.Location = point;
            this.Voices.Name = "Voices";
            this.Voices.ReadOnly = true;
            size = new Size(0x4a, 20);
            this.Voices.Size = size;
            this.Voices.TabIndex = 1;
            point = new Point(0x4e, 0x22);
            this.Polyphony.Location = point;
            this.Polyphony.Name = "Polyphony";
            this.Polyphony.ReadOnly = true;
            size = new Size(0x4a, 20);
            this.Polyphony.Size = size;
            this.Polyphony.TabIndex = 2;
            this.VolumeCheck.Enabled = false;
            point = new Point(13, 60);
            this.VolumeCheck.Location = point;
            this.VolumeCheck.Name = "VolumeCheck";
            size = new Size(130, 0x11);
            this.VolumeCheck.Size = size;
            this.VolumeCheck.TabIndex = 4;
            this.VolumeCheck.Text = "Volume";
            this.LRVolumeCheck.Enabled = false;
            point = new Point(13, 0x4c);
            this.LRVolumeCheck.Location = point;
            this.LRVolumeCheck.Name = "LRVolumeCheck";
            size = new Size(0x7a, 0x11);
            this.LRVolumeCheck.Size = size;
            this.LRVolumeCheck.TabIndex = 5;
            this.LRVolumeCheck.Text = "Left/Right Volume";
            point = new Point(0x1d, 0x10);
            this.InternalLabel_1.Location = point;
            this.InternalLabel_1.Name = "InternalLabel_1";
            size = new Size(0x29, 0x11);
            this.InternalLabel_1.Size = size;
            this.InternalLabel_1.TabIndex = 0;
            this.InternalLabel_1.Text = "Voices:";
            point = new Point(13, 0x22);
            this.InternalLabel_0.Location = point;
            this.InternalLabel_0.Name = "InternalLabel_0";
            size = new Size(0x42, 0x11);
            this.InternalLabel_0.Size = size;
            this.InternalLabel_0.TabIndex = 3;
            this.InternalLabel_0.Text = "Polyphony:";
            this.FrameChannels.Controls.Add(this.ChanCheck_15);
            this.FrameChannels.Controls.Add(this.ChanCheck_14);
            this.FrameChannels.Controls.Add(this.ChanCheck_13);
            this.FrameChannels.Controls.Add(this.ChanCheck_12);
            this.FrameChannels.Controls.Add(this.ChanCheck_11);
            this.FrameChannels.Controls.Add(this.ChanCheck_10);
            this.FrameChannels.Controls.Add(this.ChanCheck_9);
            this.FrameChannels.Controls.Add(this.ChanCheck_8);
            this.FrameChannels.Controls.Add(this.ChanCheck_7);
            this.FrameChannels.Controls.Add(this.ChanCheck_6);
            this.FrameChannels.Controls.Add(this.ChanCheck_5);
            this.FrameChannels.Controls.Add(this.ChanCheck_4);
            this.FrameChannels.Controls.Add(this.ChanCheck_3);
            this.FrameChannels.Controls.Add(this.ChanCheck_2);
            this.FrameChannels.Controls.Add(this.ChanCheck_1);
            this.FrameChannels.Controls.Add(this.ChanCheck_0);
            point = new Point(7, 0x63);
            this.FrameChannels.Location = point;
            this.FrameChannels.Name = "FrameChannels";
            size = new Size(0xa6, 0x94);
            this.FrameChannels.Size = size;
            this.FrameChannels.TabIndex = 6;
            this.FrameChannels.TabStop = false;
            this.FrameChannels.Text = "Channels";
            this.ToolTip1.SetToolTip(this.FrameChannels, "Displays which MIDI channels this internal synthesizer can play notes on.");
            point = new Point(0x75, 0x49);
            this.ChanCheck_15.Location = point;
            this.ChanCheck_15.Name = "ChanCheck_15";
            size = new Size(0x26, 0x11);
            this.ChanCheck_15.Size = size;
            this.ChanCheck_15.TabIndex = 0;
            this.ChanCheck_15.Text = "16";
            point = new Point(0x75, 0x37);
            this.ChanCheck_14.Location = point;
            this.ChanCheck_14.Name = "ChanCheck_14";
            size = new Size(0x26, 0x11);
            this.ChanCheck_14.Size = size;
            this.ChanCheck_14.TabIndex = 15;
            this.ChanCheck_14.Text = "15";
            point = new Point(0x75, 0x25);
            this.ChanCheck_13.Location = point;
            this.ChanCheck_13.Name = "ChanCheck_13";
            size = new Size(0x26, 0x11);
            this.ChanCheck_13.Size = size;
            this.ChanCheck_13.TabIndex = 14;
            this.ChanCheck_13.Text = "14";
            point = new Point(0x75, 0x13);
            this.ChanCheck_12.Location = point;
            this.ChanCheck_12.Name = "ChanCheck_12";
            size = new Size(0x26, 0x11);
            this.ChanCheck_12.Size = size;
            this.ChanCheck_12.TabIndex = 13;
            this.ChanCheck_12.Text = "13";
            point = new Point(80, 0x49);
            this.ChanCheck_11.Location = point;
            this.ChanCheck_11.Name = "ChanCheck_11";
            size = new Size(0x26, 0x11);
            this.ChanCheck_11.Size = size;
            this.ChanCheck_11.TabIndex = 12;
            this.ChanCheck_11.Text = "12";
            point = new Point(80, 0x37);
            this.ChanCheck_10.Location = point;
            this.ChanCheck_10.Name = "ChanCheck_10";
            size = new Size(0x26, 0x11);
            this.ChanCheck_10.Size = size;
            this.ChanCheck_10.TabIndex = 11;
            this.ChanCheck_10.Text = "11";
            point = new Point(80, 0x25);
            this.ChanCheck_9.Location = point;
            this.ChanCheck_9.Name = "ChanCheck_9";
            size = new Size(0x26, 0x11);
            this.ChanCheck_9.Size = size;
            this.ChanCheck_9.TabIndex = 10;
            this.ChanCheck_9.Text = "10";
            point = new Point(80, 0x13);
            this.ChanCheck_8.Location = point;
            this.ChanCheck_8.Name = "ChanCheck_8";
            size = new Size(0x26, 0x11);
            this.ChanCheck_8.Size = size;
            this.ChanCheck_8.TabIndex = 9;
            this.ChanCheck_8.Text = "9";
            point = new Point(0x2b, 0x49);
            this.ChanCheck_7.Location = point;
            this.ChanCheck_7.Name = "ChanCheck_7";
            size = new Size(0x26, 0x11);
            this.ChanCheck_7.Size = size;
            this.ChanCheck_7.TabIndex = 8;
            this.ChanCheck_7.Text = "8";
            point = new Point(0x2b, 0x37);
            this.ChanCheck_6.Location = point;
            this.ChanCheck_6.Name = "ChanCheck_6";
            size = new Size(0x26, 0x11);
            this.ChanCheck_6.Size = size;
            this.ChanCheck_6.TabIndex = 7;
            this.ChanCheck_6.Text = "7";
            point = new Point(0x2b, 0x25);
            this.ChanCheck_5.Location = point;
            this.ChanCheck_5.Name = "ChanCheck_5";
            size = new Size(0x26, 0x11);
            this.ChanCheck_5.Size = size;
            this.ChanCheck_5.TabIndex = 6;
            this.ChanCheck_5.Text = "6";
            point = new Point(0x2b, 0x13);
            this.ChanCheck_4.Location = point;
            this.ChanCheck_4.Name = "ChanCheck_4";
            size = new Size(0x26, 0x11);
            this.ChanCheck_4.Size = size;
            this.ChanCheck_4.TabIndex = 5;
            this.ChanCheck_4.Text = "5";
            point = new Point(6, 0x49);
            this.ChanCheck_3.Location = point;
            this.ChanCheck_3.Name = "ChanCheck_3";
            size = new Size(0x26, 0x11);
            this.ChanCheck_3.Size = size;
            this.ChanCheck_3.TabIndex = 4;
            this.ChanCheck_3.Text = "4";
            point = new Point(6, 0x37);
            this.ChanCheck_2.Location = point;
            this.ChanCheck_2.Name = "ChanCheck_2";
            size = new Size(0x26, 0x11);
            this.ChanCheck_2.Size = size;
            this.ChanCheck_2.TabIndex = 3;
            this.ChanCheck_2.Text = "3";
            point = new Point(6, 0x25);
            this.ChanCheck_1.Location = point;
            this.ChanCheck_1.Name = "ChanCheck_1";
            size = new Size(0x26, 0x11);
            this.ChanCheck_1.Size = size;
            this.ChanCheck_1.TabIndex = 2;
            this.ChanCheck_1.Text = "2";
            point = new Point(6, 0x13);
            this.ChanCheck_0.Location = point;
            this.ChanCheck_0.Name = "ChanCheck_0";
            size = new Size(0x26, 0x11);
            this.ChanCheck_0.Size = size;
            this.ChanCheck_0.TabIndex = 0;
            this.ChanCheck_0.Text = "1";
            this.SynthName.FlatStyle = FlatStyle.Flat;
            point = new Point(0x49, 5);
            this.SynthName.Location = point;
            this.SynthName.Name = "SynthName";
            size = new Size(0x93, 0x11);
            this.SynthName.Size = size;
            this.SynthName.TabIndex = 1;
            point = new Point(0, 0x2c);
            this.LatencyLabel.Location = point;
            this.LatencyLabel.Name = "LatencyLabel";
            size = new Size(0x73, 0x19);
            this.LatencyLabel.Size = size;
            this.LatencyLabel.TabIndex = 4;
            this.LatencyLabel.Text = "Latency (msec):";
            this.LatencyLabel.TextAlign = ContentAlignment.MiddleRight;
            point = new Point(8, 5);
            this.Label7.Location = point;
            this.Label7.Name = "Label7";
            size = new Size(0x41, 0x11);
            this.Label7.Size = size;
            this.Label7.TabIndex = 0;
            this.Label7.Text = "Synthesizer:";
            point = new Point(0x2b, 0x18);
            this.Label3.Location = point;
            this.Label3.Name = "Label3";
            size = new Size(0x48, 15);
            this.Label3.Size = size;
            this.Label3.TabIndex = 2;
            this.Label3.Text = "Transpose:";
            this.Label3.TextAlign = ContentAlignment.MiddleRight;
            this.ToolTip1.SetToolTip(this.Label3, "Transposes all notes played by this synthesizer");
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_15);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_14);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_12);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_11);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_13);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_10);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_9);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_8);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_7);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_6);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_5);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_4);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_3);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_2);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_1);
            this.FrameChanProg.Controls.Add(this.ChanProgLabel_0);
            point = new Point(0x164, 0);
            this.FrameChanProg.Location = point;
            this.FrameChanProg.Name = "FrameChanProg";
            size = new Size(0xba, 0xfd);
            this.FrameChanProg.Size = size;
            this.FrameChanProg.TabIndex = 12;
            this.FrameChanProg.TabStop = false;
            this.FrameChanProg.Text = "MIDI Channel Programs";
            point = new Point(0x123, 0x69);
            this.ChanProgLabel_15.Location = point;
            this.ChanProgLabel_15.Name = "ChanProgLabel_15";
            size = new Size(100, 0x17);
            this.ChanProgLabel_15.Size = size;
            this.ChanProgLabel_15.TabIndex = 0x4a;
            point = new Point(0xb2, 0x20);
            this.ChanProgLabel_14.Location = point;
            this.ChanProgLabel_14.Name = "ChanProgLabel_14";
            size = new Size(0x4a, 0x11);
            this.ChanProgLabel_14.Size = size;
            this.ChanProgLabel_14.TabIndex = 1;
            point = new Point(210, 0x71);
            this.ChanProgLabel_12.Location = point;
            this.ChanProgLabel_12.Name = "ChanProgLabel_12";
            size = new Size(0x52, 0x19);
            this.ChanProgLabel_12.Size = size;
            this.ChanProgLabel_12.TabIndex = 0x48;
            point = new Point(0x39, 0x71);
            this.ChanProgLabel_11.Location = point;
            this.ChanProgLabel_11.Name = "ChanProgLabel_11";
            size = new Size(90, 0x21);
            this.ChanProgLabel_11.Size = size;
            this.ChanProgLabel_11.TabIndex = 0x47;
            point = new Point(0xeb, 0x39);
            this.ChanProgLabel_13.Location = point;
            this.ChanProgLabel_13.Name = "ChanProgLabel_13";
            size = new Size(0x8b, 0x21);
            this.ChanProgLabel_13.Size = size;
            this.ChanProgLabel_13.TabIndex = 70;
            point = new Point(0xda, 0x69);
            this.ChanProgLabel_10.Location = point;
            this.ChanProgLabel_10.Name = "ChanProgLabel_10";
            size = new Size(90, 0x19);
            this.ChanProgLabel_10.Size = size;
            this.ChanProgLabel_10.TabIndex = 0x45;
            point = new Point(0x31, 0x8a);
            this.ChanProgLabel_9.Location = point;
            this.ChanProgLabel_9.Name = "ChanProgLabel_9";
            size = new Size(0x6a, 0x19);
            this.ChanProgLabel_9.Size = size;
            this.ChanProgLabel_9.TabIndex = 0x44;
            point = new Point(0xda, 0x51);
            this.ChanProgLabel_8.Location = point;
            this.ChanProgLabel_8.Name = "ChanProgLabel_8";
            size = new Size(0x6a, 0x19);
            this.ChanProgLabel_8.Size = size;
            this.ChanProgLabel_8.TabIndex = 0x43;
            point = new Point(0x61, 0x81);
            this.ChanProgLabel_7.Location = point;
            this.ChanProgLabel_7.Name = "ChanProgLabel_7";
            size = new Size(0x72, 0x11);
            this.ChanProgLabel_7.Size = size;
            this.ChanProgLabel_7.TabIndex = 0x42;
            point = new Point(210, 0x18);
            this.ChanProgLabel_6.Location = point;
            this.ChanProgLabel_6.Name = "ChanProgLabel_6";
            size = new Size(0x4a, 0x19);
            this.ChanProgLabel_6.Size = size;
            this.ChanProgLabel_6.TabIndex = 0x41;
            point = new Point(0xda, 0x81);
            this.ChanProgLabel_5.Location = point;
            this.ChanProgLabel_5.Name = "ChanProgLabel_5";
            size = new Size(0x7a, 0x19);
            this.ChanProgLabel_5.Size = size;
            this.ChanProgLabel_5.TabIndex = 0x40;
            point = new Point(0x39, 0x8a);
            this.ChanProgLabel_4.Location = point;
            this.ChanProgLabel_4.Name = "ChanProgLabel_4";
            size = new Size(0x62, 0x21);
            this.ChanProgLabel_4.Size = size;
            this.ChanProgLabel_4.TabIndex = 0x3f;
            point = new Point(0xe3, 0x18);
            this.ChanProgLabel_3.Location = point;
            this.ChanProgLabel_3.Name = "ChanProgLabel_3";
            size = new Size(90, 0x29);
            this.ChanProgLabel_3.Size = size;
            this.ChanProgLabel_3.TabIndex = 0x3e;
            point = new Point(0xe3, 0x59);
            this.ChanProgLabel_2.Location = point;
            this.ChanProgLabel_2.Name = "ChanProgLabel_2";
            size = new Size(0x6a, 0x19);
            this.ChanProgLabel_2.Size = size;
            this.ChanProgLabel_2.TabIndex = 0x3d;
            point = new Point(0xe3, 40);
            this.ChanProgLabel_1.Location = point;
            this.ChanProgLabel_1.Name = "ChanProgLabel_1";
            size = new Size(0x62, 0x19);
            this.ChanProgLabel_1.Size = size;
            this.ChanProgLabel_1.TabIndex = 0x3c;
            point = new Point(8, 0x18);
            this.ChanProgLabel_0.Location = point;
            this.ChanProgLabel_0.Name = "ChanProgLabel_0";
            size = new Size(0x52, 0x11);
            this.ChanProgLabel_0.Size = size;
            this.ChanProgLabel_0.TabIndex = 0;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            size = new Size(0x22c, 0x181);
            base.ClientSize = size;
            base.ControlBox = false;
            base.Controls.Add(this.Label7);
            base.Controls.Add(this.SynthName);
            base.Controls.Add(this.Label3);
            base.Controls.Add(this.TextTranspose);
            base.Controls.Add(this.TextMsecLatency);
            base.Controls.Add(this.LatencyLabel);
            base.Controls.Add(this.FramePatchList);
            base.Controls.Add(this.FrameActivePatch);
            base.Controls.Add(this.FrameBankList);
            base.Controls.Add(this.FrameInternal);
            base.Controls.Add(this.CmdClose);
            base.Controls.Add(this.CmdSaveLib);
            base.Controls.Add(this.FrameChanProg);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSynthForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.FrameActivePatch.ResumeLayout(false);
            this.FrameActivePatch.PerformLayout();
            this.FrameBankList.ResumeLayout(false);
            this.FramePatchList.ResumeLayout(false);
            this.FrameInternal.ResumeLayout(false);
            this.FrameInternal.PerformLayout();
            this.FrameChannels.ResumeLayout(false);
            this.FrameChanProg.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Sets m_fIgnoreEvents for the whole fill so that filling lists doesn't fire write-backs.
        /// It clears the flag before enabling controls and laying out the device-dependent frame.
        /// </summary>
        public void SetSynth(ISynth synth)
        {
            PageMgr.HourGlass(true);
            this.m_synth = synth;
            this.m_iSynth = SynthMgr.SynthIndex(synth);
            this.m_fIgnoreEvents = true;
            // VST status is looked up by synth index and only tested for null.
            this.m_fIsVst = DXUtil.VstOfISynth(SynthMgr.SynthIndex(synth)) != null;
            UiCtrl.SetCtrlCaption(this.SynthName, this.m_synth.SynthName);
            // The app path is prefixed only for the window title; the synth's stored Path is left
            // unchanged.
            string path = this.m_synth.Path;
            if (BaseFileUtil.IsRelativePath(path))
            {
                path = ShellUtil.AppPath() + path;
            }
            this.Text = this.SynthName.Text + " - " + path;
            this.TextTranspose.Text = Convert.ToString(this.m_synth.Transpose);
            this.TextMsecLatency.Text = Convert.ToString(this.m_synth.MsecLatency);
            // Selecting the transpose text means the user's first keystroke replaces it.
            this.TextTranspose.SelectionLength = 100;
            // -1 means no bank select method: the combo is then not refilled and both it and its
            // label are hidden. Otherwise the four localized items are added, and the method value
            // is used as the index, so it selects an item only within 0..3.
            int iBankSelMethod = this.m_synth.BankSelMethod;
            if (iBankSelMethod != -1)
            {
                this.BankSelCombo.Items.Clear();
                Localize1.CtrlAddItemIds(this.BankSelCombo, 0x184);
                Localize1.CtrlAddItemIds(this.BankSelCombo, 0x185); 
                Localize1.CtrlAddItemIds(this.BankSelCombo, 0x186);
                Localize1.CtrlAddItemIds(this.BankSelCombo, 0x187);
                UiCtrl.SetCtrlListIndex(this.BankSelCombo, iBankSelMethod);

            }
            this.BankSelLabel.Visible = iBankSelMethod != -1;
            this.BankSelCombo.Visible = iBankSelMethod != -1;
            this.CreateOrLoadBank.Visible = this.m_fIsVst;
            // Resetting the filter and m_iFamilyFilter together means every SetSynth starts from
            // the first family item.
            UiCtrl.SetCtrlListIndex(this.FamilyFilter, 0);
            this.m_iFamilyFilter = 0;
            this.FillPatchList();
            SynthMgr.FillBankList(this.BankList, this.m_iSynth, 0);
            // iPropValue is only passed by reference to MidiDevPropOutInt; its value is not read
            // afterwards.
            int iPropValue = 0;
            // Goes through ActivateBank so that an out-of-range bank becomes -1 and ProgList is
            // filled for the active bank. Events are still ignored here, so the BankList handler
            // does not re-enter.
            int bankActive = this.m_synth.BankActive;
            this.ActivateBank(ref bankActive);
            this.m_fIgnoreEvents = false;
            this.BankList.Enabled = true;
            this.FamilyFilter.Enabled = true;
            this.PatchList.Enabled = true;
            this.ProgList.Enabled = true;
            this.TextTranspose.Enabled = true;
            // Hidden because the PatchList handler, which would show it, was skipped while events
            // were ignored.
            this.FrameActivePatch.Visible = false;
            this.EnableButtons();
            int iPort = SynthMgr.PortOfSynth(this.m_iSynth);
            if (SynthMgr.PortIsInternalSynth(iPort))
            {
                int iDevMidiOut = SynthMgr.PortDevice(iPort);
                this.FrameInternal.Visible = true;
                this.FrameChannels.Visible = true;
                this.FrameChanProg.Visible = false;
                this.Voices.Text = Convert.ToString(SynthMgr.MidiDevPropOutInt(iDevMidiOut, midiDeviceProp.midiAudioVoices, ref iPropValue));
                this.Polyphony.Text = Convert.ToString(SynthMgr.MidiDevPropOutInt(iDevMidiOut, midiDeviceProp.midiAudioPolyphony, ref iPropValue));
                // Bit i of the mask checks the box for channel i+1. For example, 0x0201 sets bits
                // 0 and 9, checking boxes "1" and "10".
                int grfChan = SynthMgr.MidiDevPropOutInt(iDevMidiOut, midiDeviceProp.midiAudioChannelMask, ref iPropValue);
                for (int i = 0; i <= 15; i++)
                {
                    bool fChan = (1 << i & grfChan) != 0;
                    UiCtrl.SetCheckBox(this.m_rgChanCheck[i], fChan);
                    this.m_rgChanCheck[i].Visible = true;
                }
                // Bit 0 drives the Volume box and bit 1 the Left/Right box; a value of 2 leaves
                // Volume unchecked and checks Left/Right.
                int grfVolume = SynthMgr.MidiDevPropOutInt(iDevMidiOut, midiDeviceProp.midiAudioVolumeSupport, ref iPropValue);
                bool fCheck = (grfVolume & 1) != 0;
                UiCtrl.SetCheckBox(this.VolumeCheck, fCheck);
                bool f = ((grfVolume >> 1) & 1) != 0;
                UiCtrl.SetCheckBox(this.LRVolumeCheck, f);
            }
            else
            {
                this.FrameInternal.Visible = false;
                this.FrameChannels.Visible = false;
                this.FrameChanProg.Visible = true;
                // The shared picker list is filled once per SetSynth with bank -1 and list type 5;
                // ChanProgLabel_Click only repositions it.
                SynthMgr.FillProgList(this.ListBox, this.m_iSynth, -1, 5, 0);
                // Set again so SetChanBankProgLabelCaption updates captions without calling
                // Core.InvalidateMixrPict during this first layout.
                this.m_fIgnoreEvents = true;
                int iChan = 0;
                // Each of the 16 channel-program labels is stacked 14 pixels apart, from top 15 up
                // to top 225, so the loop runs exactly 16 times (15, 29, ..., 225) and iChan stays
                // within 0..15. Changing the step or bounds changes how many labels are laid out
                // and can index past the arrays.
                for (int i = 15; i <= 0xe1; i += 14)
                {
                    this.m_rgChanCheck[iChan].Visible = false;
                    this.m_rgChanProgLabel[iChan].Top = i;
                    this.m_rgChanProgLabel[iChan].Left = 3;
                    this.m_rgChanProgLabel[iChan].Width = 0x8f;
                    this.m_rgChanProgLabel[iChan].Height = 12;
                    this.SetChanBankProgLabelCaption(iChan);
                    iChan++;
                }
                this.m_fIgnoreEvents = false;
            }
            MDI.SetTopLeftWithinMDI(this, -25, 0);
            PageMgr.HourGlass(false);
        }


        private void CmdFind_Click(object sender, EventArgs e)
        {
          LogUtil1.LogControlClick(CmdFind);
          CmdFind_Click();
        }

        /// <summary>
        /// The input is stored even when empty, which clears the search so that the next Find Next
        /// prompts again.
        /// </summary>
        private void CmdFind_Click()
        {
            string szFind = DlgMsg.InputBox(RsrcUtl.StringRsrc(0xdd));
            this.m_szFind = szFind;
            if (!string.IsNullOrEmpty(szFind))
            {
                this.CmdFindNext_Click();
            }
        }

        private void CmdFindNext_Click(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(CmdFindNext);
            CmdFindNext_Click();
        }
        /// <summary>
        /// With no search text it prompts instead of searching. Otherwise the search starts at the
        /// row after the selection and matches the text as a case-sensitive substring of the patch
        /// name, then of the description. Past the last row it wraps to row 1, or to row 0 when row
        /// 0 is selected, and it stops on reaching the selected row. For example, with 5 rows and
        /// row 3 selected, it checks 4, 1 and 2; with no match iPos equals the old index, so the
        /// warning shows and the selection stays.
        /// </summary>
        private void CmdFindNext_Click()
        {
            if (string.IsNullOrEmpty(this.m_szFind))
            {
                this.CmdFind_Click();
            }
            else
            {
                int index = this.PatchList.SelectedIndex;
                int iPos = index + 1;
                if (iPos >= this.PatchList.Items.Count)
                {
                    iPos = 1;
                }
                bool fFound = false;
                while (index != iPos)
                {
                    int patch = UiCtrl.ItemDataOfIndex(this.PatchList, iPos);
                    string patchName = this.m_synth.GetPatchName(patch);
                    if (!string.IsNullOrEmpty(patchName) && (patchName.IndexOf(this.m_szFind) >= 0))
                    {
                        fFound = true;
                        break;
                    }
                    patchName = this.m_synth.GetPatchDescription(patch);
                    if (!string.IsNullOrEmpty(patchName) && (patchName.IndexOf(this.m_szFind) >= 0))
                    {
                        fFound = true;
                        break;
                    }
                    iPos++;
                    if (iPos >= this.PatchList.Items.Count)
                    {
                        iPos = (index == 0) ? 0 : 1;
                    }
                }
                if (!fFound)
                {
                    ErrMgr.MsgWarning(0xdb);
                }
                UiCtrl.SetCtrlListIndex(this.PatchList, iPos);
            }
        }

        private void CmdPlayAll_Click(object sender, EventArgs e)
        {
            this.CmdPlayAll_Click();
        }
        /// <summary>
        /// Acts as a toggle. If the loop is not running it starts one pass from the selection (or
        /// row 0), playing each row whose item data isn't -1 and wrapping at the end until it is
        /// back at the start. If it is running, the call falls straight to the reset at the bottom.
        /// </summary>
        private void CmdPlayAll_Click()
        {
            LogUtil1.LogControlClick(CmdPlayAll);
            if (!this.m_fPlayAll)
            {
                do
                {
                    this.m_fPlayAll = true;
                    Localize1.SetCtrlCaptionIds(this.CmdPlayAll, 478);
                    int iPos = this.PatchList.SelectedIndex;
                    if (iPos == -1)
                    {
                        iPos = 0;
                    }
                    int iItem = iPos;
                    do
                    {
                        int patch = UiCtrl.ItemDataOfIndex(this.PatchList, iItem);
                        if (patch != -1)
                        {
                            // A failed play ends the pass early; the flag is still set, so the
                            // outer loop exits and the reset below restores the caption.
                            if (!SynthMgr.SynthPatchPlayNote(this.m_synth, patch, 800))
                            {
                                break;
                            }
                            UiCtrl.SetCtrlListIndex(this.PatchList, iItem);
                            // Waiting and pumping messages lets a second Play All click or Close
                            // run here. That call clears the flag and resets the caption, so this
                            // call just returns.
                            PageMgr.WaitIgnoreEvents(600);
                            PageMgr.MyDoEvents();
                            if (!this.m_fPlayAll)
                            {
                                return;
                            }
                        }
                        iItem++;
                        if (iItem >= this.PatchList.Items.Count)
                        {
                            iItem = 0;
                        }
                    }
                    while (iItem != iPos);
                    if (!this.m_fPlayAll)
                    {
                        return;
                    }
                    LogUtil1.LogControlClick(this.CmdPlayAll);
                }
                while (!this.m_fPlayAll);
            }
            this.m_fPlayAll = false;
            Localize1.SetCtrlCaptionIds(this.CmdPlayAll, 0x1ff);
        }


        /// <summary>
        /// Row 0 counts as having no patch selected: play, family and notes need an index above 0,
        /// and play/find need more than one row.
        /// </summary>
        private void EnableButtons()
        {
            this.CreateOrLoadBank.Enabled = true;
            bool fEnable = this.PatchList.SelectedIndex > 0;
            this.CmdPlayNote.Enabled = fEnable;
            fEnable = this.PatchList.Items.Count > 1;
            this.CmdPlayAll.Enabled = fEnable;
            fEnable = this.PatchList.Items.Count > 1;
            this.CmdFind.Enabled = fEnable;
            fEnable = this.PatchList.Items.Count > 1;
            this.CmdFindNext.Enabled = fEnable;
            fEnable = this.PatchList.SelectedIndex > 0;
            this.FamilyAttr.Enabled = fEnable;
            fEnable = this.PatchList.SelectedIndex > 0;
            this.Notes.Enabled = fEnable;
        }


        private void BankList_SelectedIndexChanged(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(BankList);
            // The list index is compared directly with BankActive, so list position is treated as
            // the bank number, and reselecting the active bank does nothing.
            if (!this.m_fIgnoreEvents && (this.BankList.SelectedIndex != this.m_synth.BankActive))
            {
                int iBank = this.BankList.SelectedIndex;
                this.ActivateBank(ref iBank);
            }
        }
        private void BankSelCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.m_synth.BankSelMethod = this.BankSelCombo.SelectedIndex;
        }


        /// <summary>
        /// Each label's Tag holds its channel index for ChanProgLabel_Click. The channel boxes are
        /// disabled, so the mask is display-only. FamilyFilter is filled with the flag true and
        /// FamilyAttr with it false.
        /// </summary>
        private void AfterConstructed()
        {
            LocalizeGen.LocalizeForm(this);
            Localize1.SetCtrlCaptionIds(this.CreateOrLoadBank, 470);
            this.ListBox.Visible = false;
            this.m_rgChanProgLabel = new Label[] { this.ChanProgLabel_0, this.ChanProgLabel_1, this.ChanProgLabel_2, this.ChanProgLabel_3, this.ChanProgLabel_4, this.ChanProgLabel_5, this.ChanProgLabel_6, this.ChanProgLabel_7, this.ChanProgLabel_8, this.ChanProgLabel_9, this.ChanProgLabel_10, this.ChanProgLabel_11, this.ChanProgLabel_12, this.ChanProgLabel_13, this.ChanProgLabel_14, this.ChanProgLabel_15 }; 
            this.m_rgChanCheck = new CheckBox[] { this.ChanCheck_0, this.ChanCheck_1, this.ChanCheck_2, this.ChanCheck_3, this.ChanCheck_4, this.ChanCheck_5, this.ChanCheck_6, this.ChanCheck_7, this.ChanCheck_8, this.ChanCheck_9, this.ChanCheck_10, this.ChanCheck_11, this.ChanCheck_12, this.ChanCheck_13, this.ChanCheck_14, this.ChanCheck_15 };
            int index = 0;
            do
            {
                Label label = this.m_rgChanProgLabel[index];
                label.Tag = index;
                Size size = new Size(90, 0x19);
                label.Size = size;
                label.Text = "";
                label.Click += new EventHandler(this.ChanProgLabel_Click);
                this.m_rgChanCheck[index].Enabled = false;
                index++;
            }
            while (index < 0x10);
            SynthMgr.FillFamilyList1(this.FamilyFilter, true);
            SynthMgr.FillFamilyList1(this.FamilyAttr, false);
            for (int i = 0; i <= 15; i++)
            {
                PageMgr.CheckCursor(this.m_rgChanCheck[i]);
            }
            PageMgr.CheckCursor(this.ProgListAlphabetically);
            PageMgr.CheckCursor(this.PatchListAlphabetically);
            PageMgr.CheckCursor(this.VolumeCheck);
            PageMgr.CheckCursor(this.LRVolumeCheck);
        }


        private void CreateOrLoadBank_Click(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(CreateOrLoadBank);
            // Runs only for a VST and only when the prompt returns true; after loading, both patch
            // and program lists are rebuilt from the synth.
            if (this.m_fIsVst && PageMgr.PromptPathVst(ref this.m_strPath, 258))
            {
                this.m_synth.LoadBank(this.m_strPath);
                this.FillPatches();
                this.FillProgs();
            }
        }
        /// <summary>
        /// A bank at or past BankCount becomes -1 and is written back through ref. BankActive
        /// changes only for a valid, different bank. For example, with 3 banks a request for 3
        /// becomes -1, BankActive is untouched, and ProgList is refilled for the current active
        /// bank.
        /// </summary>
        private void ActivateBank(ref int iBank)
        {
            if (iBank >= this.m_synth.BankCount())
            {
                iBank = -1;
            }
            if ((this.m_synth != null) && (iBank != -1) && (iBank != this.m_synth.BankActive))
            {
                this.m_synth.BankActive = iBank;
            }
            UiCtrl.SetCtrlListIndex(this.BankList, iBank);
            this.FillProgs();
        }

        /// <summary>
        /// Alphabetical order adds 4 to the list type: 0 becomes 4 here, and FillPatches turns 3
        /// into 7.
        /// </summary>
        private void FillProgs()
        {
            int type = 0;
            if (UiCtrl.TestCheckBox(this.ProgListAlphabetically))
            {
                type = 4;
            }
            SynthMgr.FillProgList(this.ProgList, this.m_iSynth, this.m_synth.BankActive, type, 0);
        }

        private void FillPatches()
        {
            int type = 3;
            if (UiCtrl.TestCheckBox(this.PatchListAlphabetically))
            {
                type = 7;
            }
            // Bank -1 with the current family filter; row 0 is then selected, which triggers the
            // PatchList handler unless events are ignored.
            SynthMgr.FillProgList(this.PatchList, this.m_iSynth, -1, type, this.m_iFamilyFilter);
            UiCtrl.SetCtrlListIndex(this.PatchList, 0);
        }


        private void FamilyFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(FamilyFilter);
            if (!this.m_fIgnoreEvents)
            {
                this.m_iFamilyFilter = UiCtrl.ItemDataOfSelectedIndex(this.FamilyFilter);
                this.FillPatchList();
                this.EnableButtons();
            }
        }

        private void FillPatchList()
        {
            this.FillPatches();
            // Selecting row 0 again only when rows exist avoids setting an index on an empty list.
            if (this.PatchList.Items.Count > 0)
            {
                UiCtrl.SetCtrlListIndex(this.PatchList, 0);
            }
        }



        private void PatchList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.m_fIgnoreEvents)
            {
                // Held during the update so that setting FamilyAttr below doesn't trigger a family
                // write-back.
                this.m_fIgnoreEvents = true;
                LogUtil1.LogControlClick(PatchList);
                int index = this.PatchList.SelectedIndex;
                this.m_iItem = index;
                int patch = UiCtrl.ItemDataOfIndex(this.PatchList, index);
                // Item data -1 hides the attributes frame and resets the family combo to its first
                // item.
                if (patch == -1)
                {
                    this.FrameActivePatch.Visible = false;
                    this.FamilyAttr.SelectedIndex = 0;
                }
                else
                {
                    this.Notes.Text = this.m_synth.GetPatchDescription(patch);
                    this.PatchName.Text = this.m_synth.GetPatchName(patch);
                    int iFamilyPrev = this.m_iFamilyPrev;
                    // m_iFamilyPrev is saved and restored around the family lookup, so it keeps
                    // its earlier value.
                    int patchFamily = this.m_synth.GetPatchFamily(patch); this.m_iFamilyPrev = iFamilyPrev;
                    // Shown one-based: patch 0 displays as "1".
                    this.PatchNum.Text = Convert.ToString((int)(patch + 1));
                    this.FamilyAttr.SelectedIndex = patchFamily;
                    this.FrameActivePatch.Visible = true;
                }
                this.m_fIgnoreEvents = false;
                this.EnableButtons();
            }
        }



        private void Notes_TextChanged(object sender, EventArgs e)
        {
            int patch = UiCtrl.ItemDataOfSelectedIndex(this.PatchList);
            // Writes only when the text differs from the stored description, so loading a patch's
            // own notes causes no write.
            if (this.Notes.Text != this.m_synth.GetPatchDescription(patch))
            {
                this.m_synth.SetPatchDescription(patch, this.Notes.Text);
            }
        }


        private void CmdClose_Click(object sender, EventArgs e)
        {
            // A running Play All is stopped by calling the toggle before the save query. The form
            // closes only when SynthQuerySave returns true.
            if (this.m_fPlayAll)
            {
                this.CmdPlayAll_Click();
            }
            if (SynthMgr.SynthQuerySave(this.m_synth))
            {
                this.Close();
            }
        }

        private void PatchListAlphabetically_Click(object sender, EventArgs e)
        {
            this.FillPatches();
        }

        private void PatchName_LostFocus(object sender, EventArgs e)
        {
            int patch = UiCtrl.ItemDataOfIndex(this.PatchList, this.m_iItem);
            // On a changed name, the row text is rebuilt with a one-based number. For example,
            // patch 4 renamed "Flute" gives "Flute - [5]" when sorted alphabetically, otherwise "5
            // - Flute", and the item data stays 4.
            if (this.PatchName.Text != this.m_synth.GetPatchName(patch))
            {
                this.m_synth.SetPatchName(patch, this.PatchName.Text);
                if (UiCtrl.TestCheckBox(this.PatchListAlphabetically))
                {
                    UiCtrl.CtrlSetItem(this.PatchList, this.m_iItem, this.PatchName.Text + " - [" + (patch + 1) + "]", patch);
                }
                else
                {
                    UiCtrl.CtrlSetItem(this.PatchList, this.m_iItem, Convert.ToString((int)(patch + 1)) + " - " + this.PatchName.Text, patch);
                }
            }
        }

        private void CmdPlayNote_Click(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(CmdPlayNote);
            int patch = UiCtrl.ItemDataOfSelectedIndex(this.PatchList);
            if (patch != -1)
            {
                // Only the play result is kept; the handler does nothing else with it.
                this.m_fIgnore = SynthMgr.SynthPatchPlayNote(this.m_synth, patch, 800);
            }
        }
        /// <summary>
        /// The bool return is marshaled as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool LoadProgToPatch(int iProg, int iPatch)
        {
            return this.m_synth.LoadProgToPatch(iProg, iPatch);
        }

        /// <summary>
        /// The caption is "n = bank/program name" with a one-based channel, so channel 0 reads "1 =
        /// …". The label is touched only when the text changes, and the mixer picture is
        /// invalidated only outside ignored events.
        /// </summary>
        private void SetChanBankProgLabelCaption(int iChan)
        {
            string strCaption = iChan + 1 + " = " + SynthMgr.GetBankProgName(this.m_iSynth, SynthMgr.GetSynthChanBankProg(this.m_iSynth, iChan));
            if (strCaption != this.m_rgChanProgLabel[iChan].Text)
            {
                UiCtrl.SetCtrlCaption(this.m_rgChanProgLabel[iChan], strCaption);
                if (!this.m_fIgnoreEvents)
                {
                    Core.InvalidateMixrPict();
                }
            }
        }

        /// <summary>
        /// Moves the shared ListBox beside the clicked label and raises it so its bottom stays
        /// within the frame. For example, with a frame height of 253, a list height of 100 and a
        /// label top of 225, 325 exceeds 253, so the top becomes 153. The current program is
        /// selected with events ignored so it isn't taken as a pick.
        /// </summary>
        private void ChanProgLabel_Click(object sender, EventArgs e)
        {
            int index = (int) ((Label) sender).Tag;
            this.m_iChan = index;
            this.ListBox.Left = this.m_rgChanProgLabel[index].Left + 13;
            UiCtrl.SetCtrlHeight(this.ListBox, 100);
            int topList;
            int height = this.ListBox.Height;
            int topLabel = topList = this.m_rgChanProgLabel[index].Top;
            if ((topLabel + height) > this.FrameChanProg.Height)
            {
                topList = this.FrameChanProg.Height - height;
            }
            this.ListBox.Top = topList;
            this.ListBox.Visible = true;
            this.m_fIgnoreEvents = true;
            UiCtrl.SetListIndexOfItemData(this.ListBox, SynthMgr.GetSynthChanBankProg(this.m_iSynth, index));
            this.m_fIgnoreEvents = false;
            this.ActiveControl = this.ListBox;
        }


        private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.m_fIgnoreEvents)
            {
            LogUtil1.LogControlClick(ListBox);
            int iBankProg = UiCtrl.ItemDataOfSelectedIndex(this.ListBox);
            // The label is refreshed only when the port accepts the new bank/program. The list is
            // hidden, m_iChan reset and the port channels synced either way.
            if (SynthMgr.SetPortChanBankProg(SynthMgr.PortOfSynth(this.m_iSynth), this.m_iChan, iBankProg, false))
            {
                this.SetChanBankProgLabelCaption(this.m_iChan);
            }
            this.ListBox.Visible = false;
            this.m_iChan = -1;
            SynthMgr.SyncPortChanProgs();
            }
        }

        private void ProgListAlphabetically_Click(object sender, EventArgs e)
        {
            this.FillProgs();
        }


        private void CmdSaveLib_Click(object sender, EventArgs e)
        {
            LogUtil1.LogControlClick(CmdSaveLib);
            this.m_synth.Save();
        }

        private void FamilyAttr_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.m_fIgnoreEvents)
            {
                LogUtil1.LogControlClick(FamilyAttr);
                int patch = UiCtrl.ItemDataOfSelectedIndex(this.PatchList);
                // The family is written only when the selection differs; m_iFamilyPrev records the
                // value just set.
                if (this.m_synth.GetPatchFamily(patch) != this.FamilyAttr.SelectedIndex)
                {
                    this.m_iFamilyPrev = this.FamilyAttr.SelectedIndex;
                    this.m_synth.SetPatchFamily(patch, this.FamilyAttr.SelectedIndex);
                }
            }
        }

        private void TextTranspose_TextChanged(object sender, EventArgs e)
        {
            // Only user edits mark the transpose as changed; text set while events are ignored
            // does not.
            if (!this.m_fIgnoreEvents)
            {
                this.m_fTransposeChanged = true;
            }
        }

        /// <summary>
        /// Validation runs only after an edit, within -36..36. A result below -36 is taken as
        /// rejection: focus returns to the box and the changed flag stays set, so the next Leave
        /// validates again.
        /// </summary>
        private void TextTranspose_LostFocus(object sender, EventArgs e)
        {
            if (this.m_fTransposeChanged)
            {
                int iTranspose = (int) UiPrompt.ValidNumber(this.TextTranspose.Text, -36.0, 36.0);
                if (iTranspose >= -36)
                {
                    this.m_synth.Transpose = iTranspose;
                    this.m_fTransposeChanged = false;
                }
                else
                {
                    UiCtrl.SetCtrlFocus(this.TextTranspose);
                }
            }
        }
        /// <summary>
        /// Unlike transpose, latency is validated on every Leave, within 0..2000. A negative result
        /// keeps focus in the box; any other result is stored in the synth.
        /// </summary>
        private void TextMsecLatency_LostFocus(object sender, EventArgs e)
        {
            int msecLatency = (int) UiPrompt.ValidNumber(this.TextMsecLatency.Text, 0.0, 2000.0);
            if (msecLatency < 0)
            {
                UiCtrl.SetCtrlFocus(this.TextMsecLatency);
            }
            else
            {
                this.m_synth.MsecLatency = msecLatency;
            }
        }


        /// <summary>
        /// On the managed path, components are disposed first, and the base dispose still runs if
        /// that throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool b)
        {
            if (b)
            {
                try
                {
                    this.DisposeComponents();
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
