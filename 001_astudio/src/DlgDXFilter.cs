/*
 * A dialog that chooses the audio subsystem (Core Audio or WDM, DirectX, ASIO) and edits the
 * ordered effects chain of one track or of the master mix (track 1). ShowDlg is the entry point.
 * It freezes Rtas and records the current subsystem state, then fills the combos and the in-use
 * list and shows the form modally. After the form closes it applies the chosen state and resyncs
 * effects, unless playback was running when the dialog opened. Handlers share m_fIgnoreEvents so
 * programmatic selection changes are not treated as user actions. After each change they call
 * EnableButtons to rebuild control visibility and enablement.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using AsNative;

namespace astudio
{
	/// <summary>
	/// Dialog for choosing the audio subsystem and the effects plug-ins of a track or the master mix.
	/// </summary>
	public partial class DlgDXFilter : System.Windows.Forms.Form
	{
		private astudio.UiFrame1 FrameEffects;
		private astudio.UiFrame1 FrameProperties;
		private astudio.UiFrame1 FrameRegList;
		private System.Windows.Forms.Button CmdProperties;
		private System.Windows.Forms.Button CmdLoadPreset;
		private System.Windows.Forms.Button CmdSavePreset;
		private System.Windows.Forms.Button CmdLoadBank;
		private System.Windows.Forms.Button CmdSaveBank;
		private System.Windows.Forms.Button CmdRemoveRegEff;
		private System.Windows.Forms.ComboBox ComboVstPreset;
		private System.Windows.Forms.Label LabelBank;
		private System.Windows.Forms.Label LabelPreset;
		private System.Windows.Forms.TextBox Descr;
		private System.Windows.Forms.ListBox ListRegList;
		private System.Windows.Forms.CheckBox CheckMaskRegList_VstEffects;
		private System.Windows.Forms.CheckBox CheckMaskRegList_VstI;
		private System.Windows.Forms.CheckBox CheckMaskRegList_DirectX;
		private System.Windows.Forms.CheckBox CheckAsioMonoChans;
		/// <summary>
		/// Each item's data is the global effect index of an effect on m_iTrack, and its check mark
		/// mirrors whether that effect is enabled; SwapEntries and RefillInUseList depend on this
		/// mapping.
		/// </summary>
		private System.Windows.Forms.CheckedListBox InUseList;
		private System.Windows.Forms.Button CmdAdd;
		private System.Windows.Forms.Button CmdRemove;
		private System.Windows.Forms.Button CmdMoveUp;
		private System.Windows.Forms.Button CmdMoveDown;
		private System.Windows.Forms.Button CmdBrowse;
		private System.Windows.Forms.Label FillingLabel;
		private System.Windows.Forms.Label HelpLabel;
		private System.Windows.Forms.Label LabelInUseList;
		private System.Windows.Forms.ComboBox ComboAudioSubsystem;
		private System.Windows.Forms.ComboBox ComboAsioDriver;
		private System.Windows.Forms.Button CmdAsioProperties;
		private System.Windows.Forms.Button CmdOK;
		private System.Windows.Forms.Label LabelAsioClock;
		private System.Windows.Forms.Label LabelAudSubSys;
		private System.Windows.Forms.Label LabelAsioDriver;
		private System.Windows.Forms.ToolTip ToolTip1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The CheckIndex_* and CheckR_* values must equal both the Tag values set in the
		/// constructor and the checkbox order in m_rgCheckMaskRegList, because SetListMask shifts
		/// by Tag while EnableButtons shifts by array position.
		/// </summary>
		static DlgDXFilter()
		{
			MASK_RegList_DirectXEffects = 4;
			MASK_RegList_VstInstruments = 2;
			MASK_RegList_VstEffects = 1;
			CheckR_DirectXEffects = 2;
			CheckIndex_VstInstruments = 1;
			CheckIndex_VstEffects = 0;
			SZ_EffNF = "EffNF";
		}
		public DlgDXFilter()
		{
			// If InitializeComponent or AfterConstructed throws, the flag stays false and the
			// finally block disposes the half-built form before the exception propagates.
			bool ConstructionComplete = false;
			
			try
			{
				InitializeComponent();
				// Each Tag is the bit number this checkbox controls in m_maskHideFromRegList; for
				// example, Tag 2 maps to bit value 4.
				CheckMaskRegList_VstEffects.Tag = 0;
				CheckMaskRegList_VstI.Tag  = 1;
				CheckMaskRegList_DirectX.Tag  = 2;
				
				this.AfterConstructed();
				ConstructionComplete = true;
				
			}
			finally
			{
				if (!ConstructionComplete)
				{
					base.Dispose(true);
				}
			}
		}
		
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		private void acpt()
		{
			// Releases the designer container, including the tooltip; called only from
			// Dispose(true).
			if( components != null )
				components.Dispose();
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.FrameEffects = new astudio.UiFrame1();
			this.FrameProperties = new astudio.UiFrame1();
			this.CmdProperties = new System.Windows.Forms.Button();
			this.CmdLoadPreset = new System.Windows.Forms.Button();
			this.CmdSavePreset = new System.Windows.Forms.Button();
			this.CmdLoadBank = new System.Windows.Forms.Button();
			this.CmdSaveBank = new System.Windows.Forms.Button();
			this.ComboVstPreset = new System.Windows.Forms.ComboBox();
			this.LabelBank = new System.Windows.Forms.Label();
			this.LabelPreset = new System.Windows.Forms.Label();
			this.FrameRegList = new astudio.UiFrame1();
			this.ListRegList = new System.Windows.Forms.ListBox();
			this.CheckMaskRegList_VstEffects = new System.Windows.Forms.CheckBox();
			this.CheckMaskRegList_VstI = new System.Windows.Forms.CheckBox();
			this.CheckMaskRegList_DirectX = new System.Windows.Forms.CheckBox();
			this.CheckAsioMonoChans = new System.Windows.Forms.CheckBox();
			this.Descr = new System.Windows.Forms.TextBox();
			this.InUseList = new System.Windows.Forms.CheckedListBox();
			this.CmdRemoveRegEff = new System.Windows.Forms.Button();
			this.CmdAdd = new System.Windows.Forms.Button();
			this.CmdRemove = new System.Windows.Forms.Button();
			this.CmdMoveUp = new System.Windows.Forms.Button();
			this.CmdMoveDown = new System.Windows.Forms.Button();
			this.CmdBrowse = new System.Windows.Forms.Button();
			this.FillingLabel = new System.Windows.Forms.Label();
			this.HelpLabel = new System.Windows.Forms.Label();
			this.LabelInUseList = new System.Windows.Forms.Label();
			this.ComboAudioSubsystem = new System.Windows.Forms.ComboBox();
			this.ComboAsioDriver = new System.Windows.Forms.ComboBox();
			this.CmdAsioProperties = new System.Windows.Forms.Button();
			this.CmdOK = new System.Windows.Forms.Button();
			this.LabelAsioClock = new System.Windows.Forms.Label();
			this.LabelAudSubSys = new System.Windows.Forms.Label();
			this.LabelAsioDriver = new System.Windows.Forms.Label();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.FrameEffects.SuspendLayout();
			this.FrameProperties.SuspendLayout();
			this.FrameRegList.SuspendLayout();
			this.SuspendLayout();
			// 
			// FrameEffects
			// 
			this.FrameEffects.Controls.Add(this.FrameProperties);
			this.FrameEffects.Controls.Add(this.FrameRegList);
			this.FrameEffects.Controls.Add(this.Descr);
			this.FrameEffects.Controls.Add(this.InUseList);
			this.FrameEffects.Controls.Add(this.CmdAdd);
			this.FrameEffects.Controls.Add(this.CmdRemove);
			this.FrameEffects.Controls.Add(this.CmdMoveUp);
			this.FrameEffects.Controls.Add(this.CmdMoveDown);
			this.FrameEffects.Controls.Add(this.CmdBrowse);
			this.FrameEffects.Controls.Add(this.FillingLabel);
			this.FrameEffects.Controls.Add(this.HelpLabel);
			this.FrameEffects.Controls.Add(this.LabelInUseList);
			this.FrameEffects.Location = new System.Drawing.Point(5, 123);
			this.FrameEffects.Name = "FrameEffects";
			this.FrameEffects.Size = new System.Drawing.Size(539, 363);
			this.FrameEffects.TabIndex = 16;
			this.FrameEffects.TabStop = false;
			this.FrameEffects.Text = "Effects Plug-ins";
			// 
			// FrameProperties
			// 
			this.FrameProperties.Controls.Add(this.CmdProperties);
			this.FrameProperties.Controls.Add(this.CmdLoadPreset);
			this.FrameProperties.Controls.Add(this.CmdSavePreset);
			this.FrameProperties.Controls.Add(this.CmdLoadBank);
			this.FrameProperties.Controls.Add(this.CmdSaveBank);
			this.FrameProperties.Controls.Add(this.ComboVstPreset);
			this.FrameProperties.Controls.Add(this.LabelBank);
			this.FrameProperties.Controls.Add(this.LabelPreset);
			this.FrameProperties.Location = new System.Drawing.Point(291, 202);
			this.FrameProperties.Name = "FrameProperties";
			this.FrameProperties.Size = new System.Drawing.Size(252, 67);
			this.FrameProperties.TabIndex = 22;
			this.FrameProperties.TabStop = false;
			// 
			// CmdProperties
			// 
			this.CmdProperties.Location = new System.Drawing.Point(3, 9);
			this.CmdProperties.Name = "CmdProperties";
			this.CmdProperties.Size = new System.Drawing.Size(74, 25);
			this.CmdProperties.TabIndex = 28;
			this.CmdProperties.Text = "Properties...";
			this.ToolTip1.SetToolTip(this.CmdProperties, "Change the settings for selected Effects processor.  These settings will be saved" +
				" with your song.");
			this.CmdProperties.Click += new System.EventHandler(this.CmdProperties_Click);
			this.CmdProperties.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CmdProperties_MouseDown);
			// 
			// CmdLoadPreset
			// 
			this.CmdLoadPreset.Location = new System.Drawing.Point(44, 34);
			this.CmdLoadPreset.Name = "CmdLoadPreset";
			this.CmdLoadPreset.Size = new System.Drawing.Size(38, 24);
			this.CmdLoadPreset.TabIndex = 25;
			this.CmdLoadPreset.Text = "load";
			this.ToolTip1.SetToolTip(this.CmdLoadPreset, "Load a single effect preset from a .FXP file");
			this.CmdLoadPreset.Click += new System.EventHandler(this.CmdLoadSaveBankProg_Click);
			// 
			// CmdSavePreset
			// 
			this.CmdSavePreset.Location = new System.Drawing.Point(82, 34);
			this.CmdSavePreset.Name = "CmdSavePreset";
			this.CmdSavePreset.Size = new System.Drawing.Size(38, 24);
			this.CmdSavePreset.TabIndex = 24;
			this.CmdSavePreset.Text = "save";
			this.ToolTip1.SetToolTip(this.CmdSavePreset, "Save the current single effect preset to a .FXP file");
			this.CmdSavePreset.Click += new System.EventHandler(this.CmdLoadSaveBankProg_Click);
			// 
			// CmdLoadBank
			// 
			this.CmdLoadBank.Location = new System.Drawing.Point(151, 34);
			this.CmdLoadBank.Name = "CmdLoadBank";
			this.CmdLoadBank.Size = new System.Drawing.Size(38, 24);
			this.CmdLoadBank.TabIndex = 27;
			this.CmdLoadBank.Text = "load";
			this.ToolTip1.SetToolTip(this.CmdLoadBank, "Load a bank of effect presets from a .FXB file");
			this.CmdLoadBank.Click += new System.EventHandler(this.CmdLoadSaveBankProg_Click);
			// 
			// CmdSaveBank
			// 
			this.CmdSaveBank.Location = new System.Drawing.Point(189, 34);
			this.CmdSaveBank.Name = "CmdSaveBank";
			this.CmdSaveBank.Size = new System.Drawing.Size(38, 24);
			this.CmdSaveBank.TabIndex = 26;
			this.CmdSaveBank.Text = "save";
			this.ToolTip1.SetToolTip(this.CmdSaveBank, "Save a bank of effect presets from a .FXB file");
			this.CmdSaveBank.Click += new System.EventHandler(this.CmdLoadSaveBankProg_Click);
			// 
			// ComboVstPreset
			// 
			this.ComboVstPreset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboVstPreset.Location = new System.Drawing.Point(80, 9);
			this.ComboVstPreset.Name = "ComboVstPreset";
			this.ComboVstPreset.Size = new System.Drawing.Size(139, 21);
			this.ComboVstPreset.TabIndex = 23;
			this.ToolTip1.SetToolTip(this.ComboVstPreset, "Current preset for selected VST effect");
			this.ComboVstPreset.SelectedIndexChanged += new System.EventHandler(this.ComboVstPreset_SelectedIndexChanged);
			// 
			// LabelBank
			// 
			this.LabelBank.AutoSize = true;
			this.LabelBank.Location = new System.Drawing.Point(120, 41);
			this.LabelBank.Name = "LabelBank";
			this.LabelBank.Size = new System.Drawing.Size(35, 13);
			this.LabelBank.TabIndex = 30;
			this.LabelBank.Text = "Bank:";
			// 
			// LabelPreset
			// 
			this.LabelPreset.AutoSize = true;
			this.LabelPreset.Location = new System.Drawing.Point(6, 41);
			this.LabelPreset.Name = "LabelPreset";
			this.LabelPreset.Size = new System.Drawing.Size(40, 13);
			this.LabelPreset.TabIndex = 29;
			this.LabelPreset.Text = "Preset:";
			// 
			// FrameRegList
			// 
			this.FrameRegList.Controls.Add(this.CheckMaskRegList_VstEffects);
			this.FrameRegList.Controls.Add(this.CheckMaskRegList_VstI);
			this.FrameRegList.Controls.Add(this.CheckMaskRegList_DirectX);
			this.FrameRegList.Controls.Add(this.ListRegList);
			this.FrameRegList.Controls.Add(this.CmdRemoveRegEff);
			this.FrameRegList.Location = new System.Drawing.Point(8, 32);
			this.FrameRegList.Name = "FrameRegList";
			this.FrameRegList.Size = new System.Drawing.Size(187, 233);
			this.FrameRegList.TabIndex = 20;
			this.FrameRegList.TabStop = false;
			this.FrameRegList.Text = "Effects you can use";
			// 
			// ListRegList
			// 
			this.ListRegList.Location = new System.Drawing.Point(8, 73);
			this.ListRegList.Name = "ListRegList";
			this.ListRegList.Size = new System.Drawing.Size(169, 121);
			this.ListRegList.TabIndex = 6;
			this.ListRegList.SelectedIndexChanged += new System.EventHandler(this.ListRegList_SelectedIndexChanged);
			this.ListRegList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListRegList_KeyDown);
			// 
			// CmdRemoveRegEff
			// 
			this.CmdRemoveRegEff.Location = new System.Drawing.Point(8, 194);
			this.CmdRemoveRegEff.Name = "CmdRemoveRegEff";
			this.CmdRemoveRegEff.Size = new System.Drawing.Size(169, 25);
			this.CmdRemoveRegEff.TabIndex = 8;
			this.CmdRemoveRegEff.Text = "Remove selected plug-in from search list";
			this.CmdRemoveRegEff.Visible = false;
			this.CmdRemoveRegEff.Click += new System.EventHandler(this.CmdRemoveRegEff_Click);
			// 
			// CheckMaskRegList_VstEffects
			// 
			this.CheckMaskRegList_VstEffects.Location = new System.Drawing.Point(8, 16);
			this.CheckMaskRegList_VstEffects.Name = "CheckMaskRegList_VstEffects";
			this.CheckMaskRegList_VstEffects.Size = new System.Drawing.Size(155, 17);
			this.CheckMaskRegList_VstEffects.TabIndex = 3;
			this.CheckMaskRegList_VstEffects.Text = "Include VST Effects";
			this.CheckMaskRegList_VstEffects.Click += new System.EventHandler(this.CheckMaskRegList_Click);
			// 
			// CheckMaskRegList_VstI
			// 
			this.CheckMaskRegList_VstI.Location = new System.Drawing.Point(8, 32);
			this.CheckMaskRegList_VstI.Name = "CheckMaskRegList_VstI";
			this.CheckMaskRegList_VstI.Size = new System.Drawing.Size(155, 17);
			this.CheckMaskRegList_VstI.TabIndex = 4;
			this.CheckMaskRegList_VstI.Text = "Include VST Instruments";
			this.CheckMaskRegList_VstI.Click += new System.EventHandler(this.CheckMaskRegList_Click);
			// 
			// CheckMaskRegList_DirectX
			// 
			this.CheckMaskRegList_DirectX.Location = new System.Drawing.Point(8, 48);
			this.CheckMaskRegList_DirectX.Name = "CheckMaskRegList_DirectX";
			this.CheckMaskRegList_DirectX.Size = new System.Drawing.Size(155, 17);
			this.CheckMaskRegList_DirectX.TabIndex = 5;
			this.CheckMaskRegList_DirectX.Text = "Include DirectX Filters";
			this.CheckMaskRegList_DirectX.Click += new System.EventHandler(this.CheckMaskRegList_Click);
			// 
			// Descr
			// 
			this.Descr.Location = new System.Drawing.Point(8, 297);
			this.Descr.Multiline = true;
			this.Descr.Name = "Descr";
			this.Descr.ReadOnly = true;
			this.Descr.Size = new System.Drawing.Size(187, 58);
			this.Descr.TabIndex = 21;
			// 
			// InUseList
			// 
			this.InUseList.Location = new System.Drawing.Point(291, 49);
			this.InUseList.Name = "InUseList";
			this.InUseList.Size = new System.Drawing.Size(240, 147);
			this.InUseList.TabIndex = 10;
			this.InUseList.SelectedIndexChanged += new System.EventHandler(this.InUseList_SelectedIndexChanged);
			this.InUseList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.InUseList_ItemCheck);
			// 
			// CmdAdd
			// 
			this.CmdAdd.Location = new System.Drawing.Point(202, 113);
			this.CmdAdd.Name = "CmdAdd";
			this.CmdAdd.Size = new System.Drawing.Size(82, 30);
			this.CmdAdd.TabIndex = 8;
			this.CmdAdd.Text = "Add -->";
			this.CmdAdd.Click += new System.EventHandler(this.CmdAdd_Click);
			// 
			// CmdRemove
			// 
			this.CmdRemove.Location = new System.Drawing.Point(202, 148);
			this.CmdRemove.Name = "CmdRemove";
			this.CmdRemove.Size = new System.Drawing.Size(82, 30);
			this.CmdRemove.TabIndex = 9;
			this.CmdRemove.Text = "<-- Remove";
			this.CmdRemove.Click += new System.EventHandler(this.CmdRemove_Click);
			// 
			// CmdMoveUp
			// 
			this.CmdMoveUp.BackColor = System.Drawing.Color.LightGray;
			this.CmdMoveUp.Location = new System.Drawing.Point(477, 81);
			this.CmdMoveUp.Name = "CmdMoveUp";
			this.CmdMoveUp.Size = new System.Drawing.Size(33, 41);
			this.CmdMoveUp.TabIndex = 11;
			this.ToolTip1.SetToolTip(this.CmdMoveUp, "Change the order the effects are applied.  Those at the top of the list are appli" +
				"ed first.");
			this.CmdMoveUp.Click += new System.EventHandler(this.CmdMoveUp_Click);
			// 
			// CmdMoveDown
			// 
			this.CmdMoveDown.BackColor = System.Drawing.Color.LightGray;
			this.CmdMoveDown.Location = new System.Drawing.Point(477, 121);
			this.CmdMoveDown.Name = "CmdMoveDown";
			this.CmdMoveDown.Size = new System.Drawing.Size(33, 41);
			this.CmdMoveDown.TabIndex = 12;
			this.ToolTip1.SetToolTip(this.CmdMoveDown, "Change the order the effects are applied.  Those at the top of the list are appli" +
				"ed first.");
			this.CmdMoveDown.Click += new System.EventHandler(this.CmdMoveDown_Click);
			// 
			// CmdBrowse
			// 
			this.CmdBrowse.Location = new System.Drawing.Point(8, 273);
			this.CmdBrowse.Name = "CmdBrowse";
			this.CmdBrowse.Size = new System.Drawing.Size(187, 25);
			this.CmdBrowse.TabIndex = 7;
			this.CmdBrowse.Text = "Browse for VST plug-ins to add ...";
			this.CmdBrowse.Click += new System.EventHandler(this.CmdBrowse_Click);
			// 
			// FillingLabel
			// 
			this.FillingLabel.AutoSize = true;
			this.FillingLabel.ForeColor = System.Drawing.Color.Red;
			this.FillingLabel.Location = new System.Drawing.Point(105, 8);
			this.FillingLabel.Name = "FillingLabel";
			this.FillingLabel.Size = new System.Drawing.Size(224, 13);
			this.FillingLabel.TabIndex = 17;
			this.FillingLabel.Text = "Searching for installed DirectX Audio Effects...";
			this.FillingLabel.Visible = false;
			// 
			// HelpLabel
			// 
			this.HelpLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.HelpLabel.Location = new System.Drawing.Point(291, 274);
			this.HelpLabel.Name = "HelpLabel";
			this.HelpLabel.Size = new System.Drawing.Size(219, 55);
			this.HelpLabel.TabIndex = 31;
			// 
			// LabelInUseList
			// 
			this.LabelInUseList.Location = new System.Drawing.Point(291, 32);
			this.LabelInUseList.Name = "LabelInUseList";
			this.LabelInUseList.Size = new System.Drawing.Size(147, 25);
			this.LabelInUseList.TabIndex = 18;
			this.LabelInUseList.Text = "Effects in use:";
			// 
			// ComboAudioSubsystem
			// 
			this.ComboAudioSubsystem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboAudioSubsystem.Location = new System.Drawing.Point(316, 16);
			this.ComboAudioSubsystem.Name = "ComboAudioSubsystem";
			this.ComboAudioSubsystem.Size = new System.Drawing.Size(219, 21);
			this.ComboAudioSubsystem.TabIndex = 0;
			this.ToolTip1.SetToolTip(this.ComboAudioSubsystem, "Select which device drivers to use Audio recording and playback");
			this.ComboAudioSubsystem.SelectedIndexChanged += new System.EventHandler(this.ComboAudioSubsystem_SelectedIndexChanged);
			// 
			// ComboAsioDriver
			// 
			this.ComboAsioDriver.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboAsioDriver.Items.AddRange(new object[] {
																 "Stop recording Audio after 1 hour",
																 "Stop recording audio after 2 gigabytes",
																 "Record audio to multiple song files"});
			this.ComboAsioDriver.Location = new System.Drawing.Point(316, 40);
			this.ComboAsioDriver.Name = "ComboAsioDriver";
			this.ComboAsioDriver.Size = new System.Drawing.Size(219, 21);
			this.ComboAsioDriver.TabIndex = 1;
			this.ToolTip1.SetToolTip(this.ComboAsioDriver, "ASIO driver to use for Audio recording and playback");
			this.ComboAsioDriver.SelectedIndexChanged += new System.EventHandler(this.ComboAsioDriver_SelectedIndexChanged);
			// 
			// CmdAsioProperties
			// 
			this.CmdAsioProperties.Location = new System.Drawing.Point(316, 65);
			this.CmdAsioProperties.Name = "CmdAsioProperties";
			this.CmdAsioProperties.Size = new System.Drawing.Size(219, 22);
			this.CmdAsioProperties.TabIndex = 2;
			this.CmdAsioProperties.Text = "ASIO Driver Properties...";
			this.CmdAsioProperties.Visible = false;
			this.CmdAsioProperties.Click += new System.EventHandler(this.CmdAsioProperties_Click);
			// 
			// CheckAsioMonoChans
			// 
			this.CheckAsioMonoChans.Location = new System.Drawing.Point(316, 90);
			this.CheckAsioMonoChans.Name = "CheckAsioMonoChans";
			this.CheckAsioMonoChans.Size = new System.Drawing.Size(235, 17);
			this.CheckAsioMonoChans.TabIndex = 5;
			this.CheckAsioMonoChans.Text = "Twice as many mono ASIO input devices";
			// 
			// CmdOK
			// 
			this.CmdOK.Location = new System.Drawing.Point(478, 505);
			this.CmdOK.Name = "CmdOK";
			this.CmdOK.Size = new System.Drawing.Size(66, 25);
			this.CmdOK.TabIndex = 13;
			this.CmdOK.Text = "OK";
			this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
			// 
			// LabelAsioClock
			// 
			this.LabelAsioClock.Location = new System.Drawing.Point(64, 68);
			this.LabelAsioClock.Name = "LabelAsioClock";
			this.LabelAsioClock.Size = new System.Drawing.Size(252, 17);
			this.LabelAsioClock.TabIndex = 19;
			this.LabelAsioClock.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.LabelAsioClock.Visible = false;
			// 
			// LabelAudSubSys
			// 
			this.LabelAudSubSys.Location = new System.Drawing.Point(194, 19);
			this.LabelAudSubSys.Name = "LabelAudSubSys";
			this.LabelAudSubSys.Size = new System.Drawing.Size(147, 17);
			this.LabelAudSubSys.TabIndex = 15;
			this.LabelAudSubSys.Text = "Audio subsystem to use:";
			// 
			// LabelAsioDriver
			// 
			this.LabelAsioDriver.Location = new System.Drawing.Point(115, 40);
			this.LabelAsioDriver.Name = "LabelAsioDriver";
			this.LabelAsioDriver.Size = new System.Drawing.Size(252, 17);
			this.LabelAsioDriver.TabIndex = 14;
			this.LabelAsioDriver.Text = "Driver to use for recording and playback:";
			// 
			// DlgDXFilter
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(554, 535);
			this.Controls.Add(this.FrameEffects);
			this.Controls.Add(this.ComboAudioSubsystem);
			this.Controls.Add(this.ComboAsioDriver);
			this.Controls.Add(this.CmdAsioProperties);
			this.Controls.Add(this.CheckAsioMonoChans);
			this.Controls.Add(this.CmdOK);
			this.Controls.Add(this.LabelAsioClock);
			this.Controls.Add(this.LabelAudSubSys);
			this.Controls.Add(this.LabelAsioDriver);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "DlgDXFilter";
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ControlBox = true;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "FX";
			this.FrameEffects.ResumeLayout(false);
			this.FrameEffects.PerformLayout();
			this.FrameProperties.ResumeLayout(false);
			this.FrameProperties.PerformLayout();
			this.FrameRegList.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Name of the registry setting under which m_maskHideFromRegList is persisted between
		/// sessions.
		/// </summary>
		public static string SZ_EffNF;
		// this next equate must be kept in sync with the "m_rgCheckMask" checkbox array entries
		public static int CheckIndex_VstEffects;
		public static int CheckIndex_VstInstruments;
		public static int CheckR_DirectXEffects;

		public static int MASK_RegList_VstEffects;
		public static int MASK_RegList_VstInstruments;
		public static int MASK_RegList_DirectXEffects;
		
		private System.Windows.Forms.CheckBox[] m_rgCheckMaskRegList;
		/// <summary>
		/// A set bit hides that plug-in category from ListRegList; for example, 5 (bits 0 and 2)
		/// hides VST effects and DirectX filters, and EnableButtons unchecks those two boxes.
		/// </summary>
		private int m_maskHideFromRegList;

		/// <summary>
		/// Raised around code that sets list or combo selections so that the SelectedIndexChanged
		/// and Click handlers skip their user-driven work.
		/// </summary>
		private bool m_fIgnoreEvents;
		/// <summary>
		/// Subsystem state when the dialog opened; ShowDlg compares it with m_iStateNew after
		/// closing to decide whether synthesizers must be restarted.
		/// </summary>
		private int m_iStateSave;
		private int m_iStateNew;
		/// <summary>
		/// Track being edited; 1 is the master mix, and other tracks are further distinguished by
		/// TrkUtil.TrackKind (2 is an audio track).
		/// </summary>
		private int m_iTrack;
		/// <summary>
		/// When true, the add, remove, move and subsystem controls stay disabled, and none of the
		/// post-close reconfiguration in ShowDlg runs.
		/// </summary>
		private bool m_fPlayWasActiveAtShowDlg;

		protected override void OnPaint(PaintEventArgs epaint)
		{
			// only want to call this once the first time the dialog gets painted and not each time it's shown
			base.OnPaint(epaint);
			// The test is on the item count rather than a flag, so the registered-effects list is
			// filled on the first paint that finds it empty.
			if (ListRegList.Items.Count == 0)
			{
				FillRegList("");
			}
		}
		
		
		
		public void ShowDlg(int iTrack)
		{
			Profile.FuncEnter(114);
			// Paired with Rtas.Thaw near the end of this method, which runs after ShowDialog
			// returns.
			Rtas.Freeze();
			int stateCur;

			if (RecPlay.IsPlaying())
			{
				m_fPlayWasActiveAtShowDlg = true;
				ComboAudioSubsystem.Enabled = false;
				ComboAsioDriver.Enabled = false;
				CmdAdd.Enabled = false;
				CmdRemove.Enabled = false;
				CmdBrowse.Enabled = false;
				CmdAsioProperties.Enabled = false;
			}
			else
			{
				m_fPlayWasActiveAtShowDlg = false;
			}

			// Defaults to 0 when the setting is absent, so every category is shown.
			m_maskHideFromRegList = RegUtilAs.GetRegSettingLong(SZ_EffNF, 0);
			// The master mix gets fixed caption and help strings; any other track gets a caption
			// formatted with its name.
			if (iTrack == 1)
			{
				Localize1.SetCtrlCaptionIds((System.Windows.Forms.Control) this, 494);
				Localize1.SetCtrlCaptionIds(this.HelpLabel, 495);
			}
			else
			{
				AsBase.UiCtrl.SetCtrlCaption(this, RsrcUtl.StringRsrc1(496, TrkUtil.TrackNameNoTrackPrefix(iTrack)));
				Localize1.SetCtrlCaptionIds(this.HelpLabel, 497);
			}

			m_iTrack = iTrack;
			if (false == m_fPlayWasActiveAtShowDlg)
			{
				DXUtil.DxDisconnect();
			}
			m_iStateSave = AudSubsys.State();
			m_iStateNew = m_iStateSave;
			// Suppresses ComboAudioSubsystem_SelectedIndexChanged while the combo is set to the
			// current state below.
			m_fIgnoreEvents = true;

			stateCur = AudSubsys.State();
			//1=WMM (old) 3=DirectX 4=ASIO 5=WDM (new)

			if (4 == stateCur)
			{
				// The ASIO driver combo is filled here only when ASIO is already active; otherwise
				// the subsystem handler fills it when the user switches to ASIO.
				AsioUtl.FillComboWithAsioDrivers(ComboAsioDriver);
			}

			// Maps the state to a combo row; for example, state 4 (ASIO) becomes row 2.
			AsBase.UiCtrl.SetCtrlListIndex(ComboAudioSubsystem, UiListindexOfSubsys(stateCur));
			RefillInUseList();
			if (false == m_fPlayWasActiveAtShowDlg)
			{
				DXUtil.DxDisconnect();
			}
			m_fIgnoreEvents = false;
			EnableButtons();
			// The previous modal flag is saved and restored so that nested modal dialogs leave
			// MDI.InModalDialog as they found it.
			var save = MDI.InModalDialog;
			AsBase.UiCtrl.SetCheckBox(CheckAsioMonoChans, RegUtilAs.TestRegBit(193));
			MDI.InModalDialog = true;
			// Blocks until CmdOK_Click or the close box calls Close; everything below applies the
			// user's choices.
			ShowDialog(); //has to be done at end
			MDI.InModalDialog = save;

			if (false == m_fPlayWasActiveAtShowDlg)
			{
				DXUtil.SyncPortsAndSynthsWithVstis();
				DXUtil.UpdateEffInTrack(iTrack, false);
				// A song that still holds DirectX effects forces DirectX as the final state,
				// whatever the user picked.
				if (DXUtil.DxScanSong())
					m_iStateNew = 3;
				AudSubsys.SetState(m_iStateNew, false);
				LogUtil1.LogEntryCoded(2, 2, m_iStateSave, m_iStateNew);
				DXUtil.EffLog();

				if (m_iStateNew != m_iStateSave)
				{
					//if the state changes, restart synthesizers in case some went away or turned on
					SynthMgr.DuplexTest(0);
				}
				Wvm.InvalidateWaveMix();

			}
			Rtas.Thaw();
			Rtas.OpenMix();
			Profile.FuncExit(114);
		} //sub ShowDlg

		public void RefillInUseList()
		{
			// Walks every effect in the song and keeps only those on m_iTrack, storing the global
			// index i as item data and checking the item when the effect is not disabled.
			InUseList.Items.Clear();
			for (int i = 0; i < DXUtil.EffCount(); i++)
			{
				CEffHolder c = DXUtil.EffOfIefft(i);

				if (m_iTrack == c.iTrack)
				{
					AsBase.UiCtrl.CtrlAddItem(InUseList, c.Name(), i);
					InUseList.SetItemChecked(InUseList.Items.Count - 1, (false != c.IsDisabled() ? false : true));
				}
			}
		} //RefillInUseList

		void SetListMask(System.Windows.Forms.CheckBox checkMaskRegList, [MarshalAs(UnmanagedType.U1)] bool fEnable)
		{
			int iList = (int) checkMaskRegList.Tag;

			if (fEnable)
			{
				// Clearing the bit shows the category, and setting it hides it; for example,
				// unchecking DirectX (Tag 2) with mask 0 gives mask 4. The list, checkboxes and
				// registry value are then updated in that order.
				m_maskHideFromRegList = m_maskHideFromRegList & ~(1 << iList);

			}
			else
			{
				m_maskHideFromRegList = m_maskHideFromRegList | (1 << iList);
			}
			
			FillRegList(""); 
			EnableButtons();
			RegUtilAs.SetRegSettingLong(SZ_EffNF, m_maskHideFromRegList);
		}
		
		void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
			// The array order here fixes which mask bit each checkbox reflects in EnableButtons.
			this.m_rgCheckMaskRegList = new System.Windows.Forms.CheckBox[]{this.CheckMaskRegList_VstEffects, this.CheckMaskRegList_VstI, this.CheckMaskRegList_DirectX};
			// Combo rows are added in the order subsystem 1, 3, 4, then 5 on Vista or later only;
			// UiSubsystemCur and UiListindexOfSubsys rely on this order.
			if (FileVer.IsWinVistaOrLater())
				AsBase.UiCtrl.CtrlAddItem(ComboAudioSubsystem, "Core Audio", 1);
			else
				AsBase.UiCtrl.CtrlAddItem(ComboAudioSubsystem, "Audio In/Out Devices (WDM Mode)", 1);
			AsBase.UiCtrl.CtrlAddItem(ComboAudioSubsystem, "DirectX", 3);
			AsBase.UiCtrl.CtrlAddItem(ComboAudioSubsystem, "ASIO", 4);
			if (FileVer.IsWinVistaOrLater())
				AsBase.UiCtrl.CtrlAddItem(ComboAudioSubsystem, "Windows Driver Model (WDM - old)", 5);
		} //AfterConstructed

		void EnableButtons()
		{
			if (m_rgCheckMaskRegList.GetUpperBound(0) >= 0)
			{
				for (int i = 0; i <= m_rgCheckMaskRegList.GetUpperBound(0); i++)
				{
					var m = m_rgCheckMaskRegList[i];
					System.Windows.Forms.CheckBox checkMask = (System.Windows.Forms.CheckBox)m;
					// A box is checked when its bit in the hide mask is clear.
					byte fCheck = (byte)(((m_maskHideFromRegList & (1 << i)) == 0) ? 1 : 0);
					AsBase.UiCtrl.SetCheckBox(checkMask, (fCheck != 0));
				}
			}

			AsNative.IVstEffect pvsti = null; 
			FrameEffects.Visible = true;
			// The driver combo appears whenever ASIO is chosen, but the properties button, clock
			// label and mono option also require an active driver (DriverAsio() >= 0).
			bool fVisible = UiSubsystemCur() == 4;//ASIO
			LabelAsioDriver.Visible = fVisible;
			ComboAsioDriver.Visible = fVisible;
			if (AsioUtl.DriverAsio() < 0)
				fVisible = false;
			CmdAsioProperties.Visible = fVisible;
			LabelAsioClock.Visible = fVisible;
			CheckAsioMonoChans.Visible = fVisible;
			
			bool fEnableProperties;
			
			int iDirectXChecked = UiSubsystemCur()==3 ? 1 : 0; //DirectX
			// The DirectX-filter category can only be toggled while DirectX is the chosen
			// subsystem.
			m_rgCheckMaskRegList[CheckR_DirectXEffects].Enabled = (iDirectXChecked != 0);
			m_fIgnoreEvents = true;
			// An empty selection is replaced with the first row so that Add and Remove have a
			// target; events are ignored while this happens.
			if (0 < ListRegList.Items.Count && ListRegList.SelectedIndex < 0)
				AsBase.UiCtrl.SetCtrlListIndex(ListRegList, 0);

			if (0 < InUseList.Items.Count && InUseList.SelectedIndex < 0)
				AsBase.UiCtrl.SetCtrlListIndex(InUseList, 0);

			byte kh; 
			if (ListRegList.SelectedIndex >= 0 && false == m_fPlayWasActiveAtShowDlg)
				kh = 1;
			else
                kh = 0;
			CmdAdd.Enabled = (kh != 0);

			int iEfftInTrack = InUseList.SelectedIndex;
			// Converts the row within this track to the global effect index used by DXUtil.
			int iefftSel = DXUtil.IEfftOfTrack(m_iTrack, iEfftInTrack);
			bool fEnableRemove = (iEfftInTrack < 0) ? false : true;

			byte lh; 
			if (fEnableRemove && false == m_fPlayWasActiveAtShowDlg)
				lh = 1;
			else 
                lh = 0;
			CmdRemove.Enabled = (lh != 0);

			var effSel = DXUtil.EffOfIefft(iefftSel);
			if (effSel == null)
			{
				fEnableProperties = false;
			}
			else
			{
				fEnableProperties = fEnableRemove;
				pvsti = effSel.PVst();
			}

			CmdProperties.Enabled = fEnableProperties;

			bool fHasPreset;
			fHasPreset = false;
			if (pvsti != null)
			{
				// Reading each program name requires switching the plug-in to that program, so the
				// current program is saved here and restored after the loop.
				int iProgCur = DXUtil.VstFilterInfoInt(pvsti, 40, 0); //current program
				// The properties frame is sized to include the preset and bank controls for VST
				// effects, or only the Properties button otherwise.
				FrameProperties.Size = new Size(CmdSaveBank.Right + 4, CmdSaveBank.Bottom + 4);
				ComboVstPreset.Items.Clear();
				int cProg = DXUtil.VstFilterInfoInt(pvsti, 6, 0); //program count
				
				for (var iProg = 0; iProg < cProg; iProg++)
				{
					pvsti.SetFilterInfoInt(40, 0, iProg);
					ComboVstPreset.Items.Add(DXUtil.VstProgName(pvsti));
				}
				m_fIgnoreEvents = true; 
				AsBase.UiCtrl.SetCtrlListIndex(ComboVstPreset, iProgCur);
				m_fIgnoreEvents = false; 
				pvsti.SetFilterInfoInt(40, 0, iProgCur);
				fHasPreset = true; 
			}
			else
			{
				FrameProperties.Size = new Size(CmdProperties.Right + 3, CmdProperties.Bottom + 3);
			}
			ComboVstPreset.Visible = fHasPreset;
			CmdLoadPreset.Visible = fHasPreset; 
			CmdSavePreset.Visible = fHasPreset; 
			CmdLoadBank.Visible = fHasPreset; 
			CmdSaveBank.Visible = fHasPreset; 
			LabelPreset.Visible = fHasPreset; 
			LabelBank.Visible = fHasPreset;
			byte mh;
			if (InUseList.Items.Count > 0)
				mh = 1;
			else
                mh = 0;
			FrameProperties.Visible = (mh != 0);
			byte nh;
			// Move-up is shown for any row but the first; move-down additionally needs a selected
			// effect and must not be on the last row.
			if (iEfftInTrack > 0 && false == m_fPlayWasActiveAtShowDlg)
				nh = 1;
			else
                nh = 0;
			CmdMoveUp.Visible = (nh != 0);
			byte oh;
			if (fEnableProperties && iEfftInTrack < InUseList.Items.Count - 1 && false == m_fPlayWasActiveAtShowDlg)
                oh = 1;
            else
                oh = 0;
			CmdMoveDown.Visible = (oh != 0);
			m_fIgnoreEvents = false;
		} //sub EnableButtons

		void SwapEntries(int i)
		{
			// i is -1 for move up and +1 for move down; both the selected and target item data are
			// global effect indices, and iListLower is the smaller of them.
			int iChosenNum =  AsBase.UiCtrl.ItemDataOfSelectedIndex(InUseList);
			int iListSwap = InUseList.SelectedIndex + i;
			int iEntryToSwapWith = AsBase.UiCtrl.ItemDataOfIndex(InUseList, iListSwap);
			int iListLower = iChosenNum;
			if (iEntryToSwapWith < iChosenNum)
				iListLower = iEntryToSwapWith;
			
			// On a non-master, non-audio track, a swap that touches global index 0 is refused when
			// the effect at index 0 is a VSTi.
			if (iListLower == 0)
			{
				int iTrack = m_iTrack;
				if (iTrack != 1 && TrkUtil.TrackKind(iTrack) != 2)
				{
					var pvsDst = DXUtil.EffOfIefft(0);
					if (pvsDst == null)
						return;
					if (pvsDst.IsVsti())
					{
						ErrMgr.MsgWarning0("VSTi Synthesizers can only be at the top of the list.");
						return;
					}
                }
			} //If iListLower = 0 Then
			
			// Only a successful swap refills the list and moves the selection along with the moved
			// effect.
			if (DXUtil.EffSwap(iChosenNum, iEntryToSwapWith))
			{
				RefillInUseList();
				AsBase.UiCtrl.SetCtrlListIndex(InUseList, iListSwap);
				EnableButtons();
			}
		} //sub SwapEntries
		
		void DelReglistEntry(int iList)
		{
			// Only entries whose item data is -1 or -2 (VST plug-ins) are deleted; -2 selects the
			// alternate availability key passed to VstOpenAvailKey.
			if (iList >= 0 && iList <= ListRegList.Items.Count)
			{
				int nMask = AsBase.UiCtrl.ItemDataOfIndex(ListRegList, iList);
				if (nMask == -1 || nMask == -2)
				{
					string szCLSID = ListRegList.Items[iList].ToString();
					byte h;
					if (nMask == -2)
						h = 1;
					else
						h = 0;
					var pkeyVst = DXUtil.VstOpenAvailKey(h != 0);
					if (pkeyVst != null)
					{
						// Removes the subkey named by the entry's text, then closes and disposes
						// the key and refills the list, reselecting the same row if it still
						// exists.
						RegUtil.RegDeleteKeyTree(pkeyVst, szCLSID);
						pkeyVst.Close();
						PageMgr.Dispose(pkeyVst);
						FillRegList("");
						if (iList < ListRegList.Items.Count)
                            ListRegList.SelectedIndex = iList; 
					}
				}	
			}
		}//sub DelReglistEntry
		
		int UiSubsystemCur()
		{
			// 1=wmm (old)
			// 3 directx
			// 4 asio
			// 5 wdm (new)
			
			int iSubsysList = ComboAudioSubsystem.SelectedIndex + 1;
			if (iSubsysList > 1)
				iSubsysList += 1;
			return iSubsysList;
		} //UiSubsystemCur

		int UiListindexOfSubsys(int iStateCur)
		{
			// 1=wmm (old)
			// 3 directx
			// 4 asio
			// 5 wdm (new)
			
			int iSubsysList = iStateCur - 1;
			if (iSubsysList > 1)
				iSubsysList -= 1;
			return iSubsysList;
		} //UiListindexOfSubsys

		private void MsgWarningVstiMustBeTopOfList()
		{
			ErrMgr.MsgWarning0("For MIDI tracks, the top effect must be a VST-Instrument synthesizer.");

		}

		void ShowFxEditor([MarshalAs(UnmanagedType.U1)] bool fModal)
		{
			int chosenIndex = InUseList.SelectedIndex;
			int iefft = DXUtil.IEfftOfTrack(m_iTrack, chosenIndex);
			
			if (fModal)
			{
				// For a modal editor the dialog is disabled until DXUtil.ShowFxEditor returns; it
				// is then re-enabled and refreshed, because presets may have changed.
				Enabled = false;
			}
			var pt = MDI.ScreenPointOfCtrl(CmdProperties);
			DXUtil.ShowFxEditor(iefft, pt, fModal);
			
			Enabled = true;
			EnableButtons();
		} //ShowFxEditor

		private void CmdLoadSaveBankProg_Click(System.Object sender, System.EventArgs e) //Handles CmdSavePreset.Click, CmdSaveBank.Click, CmdLoadPreset.Click, CmdLoadBank.Click
		{
			System.Windows.Forms.Button c;
			bool fBankOrProg;
			c = (System.Windows.Forms.Button) sender;
			LogUtil1.LogControlClick(c);
			// fBankOrProg is true for the two save buttons and fBank for the two bank buttons; for
			// example, Save Bank prompts with 2|512 and then calls LoadSaveBankProg with flags 1.
			if (c == CmdSavePreset || c == CmdSaveBank)
				fBankOrProg = true;
			else
				fBankOrProg = false;
			bool fBank;
			if (c == CmdLoadBank || c == CmdSaveBank)
				fBank = true; 
			else 
                fBank = false;
			string sPath = null;
			int iFlags; 
			iFlags = fBankOrProg ? 512 : 256;
			int iOptions;
			iOptions = fBank ? 2 : 3;
			if (PageMgr.PromptPathVst(ref sPath, iOptions | iFlags))
			{
				int iefftSelected = InUseList.SelectedIndex;
				CEffHolder effh = DXUtil.EffOfIefft(DXUtil.IEfftOfTrack(m_iTrack, iefftSelected));
				if (effh != null)
				{
					var v = effh.PVst();
					if (v != null)
					{
						int iflags = 0;
						if (fBankOrProg)
							iflags = 1;
						if (!fBank)
							iflags = iflags | 2;
						int hr;
						// Load Preset passes flags 2 (load, single program). After any successful
						// load EnableButtons reloads the preset combo, while a save leaves it
						// unchanged.
						hr = v.LoadSaveBankProg(sPath, iflags);
						if (hr == 0)
						{
							if (!fBankOrProg)
								EnableButtons();
						}
						else if (hr == -2147217403)
                        {
							ErrMgr.MsgWarning0(sPath + " is not a valid VST bank/program file");
						}
						else
							ErrMgr.MsgIfHresult(hr);
					}
 				}
			}
		} //CmdLoadSaveBankProg_Click

		

		private void ComboVstPreset_SelectedIndexChanged(System.Object sender, System.EventArgs e) //Handles ComboVstPreset.SelectedIndexChanged
		{
			// EnableButtons raises m_fIgnoreEvents while it repopulates this combo, so only a user
			// choice changes the plug-in's current program.
			if (false == m_fIgnoreEvents)
			{
				LogUtil1.LogControlClick(ComboVstPreset);
				CEffHolder effh;
				int iefftChosen = InUseList.SelectedIndex;
				effh = DXUtil.EffOfIefft(DXUtil.IEfftOfTrack(m_iTrack, iefftChosen)); 
				if (effh != null)
				{
					effh.PVst().SetFilterInfoInt(40, 0, ComboVstPreset.SelectedIndex);
				}
			}
		} //ComboVstPreset_SelectedIndexChanged

		private void CheckMaskRegList_Click(System.Object sender, System.EventArgs e) //Handles CheckMaskRegList_VstEffects.Click, CheckMaskRegList_VstI.Click, CheckMaskRegList_DirectX.Click
		{
			System.Windows.Forms.CheckBox c = (System.Windows.Forms.CheckBox) sender;
			LogUtil1.LogControlClick(c);

			if (false == m_fIgnoreEvents)
			{
				// The box's new check state becomes the category's visibility in the hide mask.
				SetListMask(c, AsBase.UiCtrl.TestCheckBox(c));
			} // m_fIgnoreEvents
		} //CheckMaskRegList_Click

		private void CmdAsioProperties_Click(System.Object sender, System.EventArgs e) //Handles CmdAsioProperties.Click
		{
			LogUtil1.LogControlClick(CmdAsioProperties);
			AsioUtl.AsioShowControlPannel();
			// The driver is reset after its control panel closes.
			AsioUtl.AsioDriverReset();
		} //sub CmdAsioProperties_Click

		private void CmdBrowse_Click(System.Object sender, System.EventArgs e) //Handles CmdBrowse.Click
		{
			// Both VST categories are made visible first so that the browsed plug-in can appear in
			// the refilled list.
			if (false == AsBase.UiCtrl.TestCheckBox(CheckMaskRegList_VstEffects))
				SetListMask(CheckMaskRegList_VstEffects, true);

			if (false == AsBase.UiCtrl.TestCheckBox(CheckMaskRegList_VstI))
				SetListMask(CheckMaskRegList_VstI, true);
			var pvsti = DXUtil.BrowseForVST(true);
			if (pvsti != null)
			{
				FillRegList(pvsti.Name);
				// The COM object is released after its name is passed to FillRegList.
				PageMgr.ReleaseComObject(pvsti);
			}
		} //sub CmdBrowse_Click

		private void ComboAsioDriver_SelectedIndexChanged(System.Object sender, System.EventArgs e) //Handles ComboAsioDriver.SelectedIndexChanged
		{
			string szDriver = null;
			string szClock = null;
			bool fShowCombo;
			LogUtil1.LogControlClick(ComboAsioDriver);
			int iCombo =  ComboAsioDriver.SelectedIndex;
			// Row 0 is not a driver, so it leaves szDriver null and hides the ASIO-specific
			// controls.
			fShowCombo = iCombo > 0;
			CmdAsioProperties.Visible = fShowCombo;
			CheckAsioMonoChans.Visible = fShowCombo;
			if(!this.m_fIgnoreEvents)
			{
				if (fShowCombo)
				{
					szDriver = ComboAsioDriver.Items[iCombo].ToString();
				}
				
				// When the driver change is rejected, the combo reverts to the active driver; for
				// example, DriverAsio() 0 selects row 1.
				if (!AsioUtl.UserChangedAsioDriver(szDriver))
				{
					m_fIgnoreEvents = true;
					AsBase.UiCtrl.SetCtrlListIndex(ComboAsioDriver, AsioUtl.DriverAsio() + 1);
					m_fIgnoreEvents = false;
				}
			}
			
			byte iLabelClock;
			if (AsioUtl.DriverAsio() < 0)
				iLabelClock = 0;
			else
                iLabelClock = 1;
			LabelAsioClock.Visible = (iLabelClock != 0);
			if (Wvm.g_PlayAsio != null && AsioUtl.DriverAsio() >= 0)
			{
				// The clock label shows the current clock source's name, or PageMgr.g_szNone when
				// it cannot be read or is empty.
				int iClockCur =  ((IPlayAsio) Wvm.g_PlayAsio).GetClockSourceCur();
				if (iClockCur >= 0)
				{
					if (((IPlayAsio) Wvm.g_PlayAsio).GetClockSourceName(iClockCur, ref szClock) != 0)
						szClock = "";
				}
				if (string.IsNullOrEmpty(szClock))
					szClock = PageMgr.g_szNone;
				AsBase.UiCtrl.SetCtrlCaption((System.Windows.Forms.Control )LabelAsioClock, RsrcUtl.StringRsrc1(498, szClock));

			}
		} //ComboAsioDriver_SelectedIndexChanged

		private void ComboAudioSubsystem_SelectedIndexChanged(System.Object sender, System.EventArgs e) //Handles ComboAudioSubsystem.SelectedIndexChanged
		{
			LogUtil1.LogControlClick(ComboAudioSubsystem);
			if(!m_fIgnoreEvents)
			{
				int iUiSubsystem = UiSubsystemCur();
				//4=Asio, 3=DirectX

				if (iUiSubsystem != 3 && DXUtil.DxScanSong())
				{
					var result = ErrMgr.MsgPrompt(330, MessageBoxButtons.OKCancel);
					if (result != DialogResult.OK)
					{
						m_fIgnoreEvents = true;
						AsBase.UiCtrl.SetCtrlListIndex(ComboAudioSubsystem, UiListindexOfSubsys(3));
						m_fIgnoreEvents = false;
						EnableButtons();
						return;
					}
					else
					{
						DXUtil.UpdateEffInTrack(m_iTrack, true);
						if (DXUtil.DxDeleteAllFromSong() == false) //false means user cancelled, don't revert (they can't switch to ASIO anyway)
							return;
						RefillInUseList();
					}
				}
				
				if (iUiSubsystem == 4)
				{
					// If AddinMgr.RequiresASIO returns true, the choice falls back to subsystem 1
					// instead of filling the driver list.
					if (AddinMgr.RequiresASIO() == false)
					{
						AsioUtl.FillComboWithAsioDrivers(ComboAsioDriver);
					}
					else
					{
						m_fIgnoreEvents = true;
						AsBase.UiCtrl.SetCtrlListIndex(ComboAudioSubsystem, UiListindexOfSubsys(1));
						m_fIgnoreEvents = false;
						EnableButtons();
						return;
					}
				}
				else if (iUiSubsystem == 3)
				{
					if (AddinMgr.RequiresDirectXEffects())
					{
						m_fIgnoreEvents = true;
						AsBase.UiCtrl.SetCtrlListIndex(ComboAudioSubsystem, UiListindexOfSubsys(1));
						m_fIgnoreEvents = false;
						EnableButtons();
						return;
					}
					else
					{
						// DirectX is applied immediately, whereas other subsystems take effect
						// only through m_iStateNew after the dialog closes.
						AudSubsys.SetState(3, false);
					}
				}
				
				m_iStateNew = iUiSubsystem; //filter type from UI
				EnableButtons();
				if (m_iTrack == 1)
					FillRegList("");
				
			} //m_fIgnoreEvents
		} //ComboAudioSubsystem_SelectedIndexChanged
		
		private void CmdAdd_Click(System.Object sender, System.EventArgs e) //Handles CmdAdd.Click
		{
			LogUtil1.LogControlClick(CmdAdd);

			CEffHolder peffh;
			peffh = new CEffHolder();
			peffh.iTrack = m_iTrack;
			int iEffect = -1;
			// Item data decides how the effect is built: -1 or -2 is a VST plug-in, a value below
			// 2 is created through PlayWave.CreateEff, and anything else is a DirectX filter.
			int nMask = AsBase.UiCtrl.ItemDataOfSelectedIndex(ListRegList);
			AsNative.IVstEffect pvst = null;
			AsNative.IVstEffect pvsti = null; 
			if (nMask == -1 || nMask == -2)
			{
				if (AddinMgr.RequiresVstEffects())
				{
					return;
				}
				int hr = 0;
				// A plug-in that cannot be loaded is followed by a list refill before returning.
				pvsti = DXUtil.PvstOfSelectedListBoxEntry(ListRegList, ref hr);
				pvst = pvsti;
				if (pvsti == null)
				{
					//may as well remove it from the regkey so as not to display it
					FillRegList("");
					return;
				}
				DXUtil.LogVst(pvsti, true, 1, true);
			}

			try
			{
				bool fVsti = DXUtil.IsVsti(pvst);
				// Placement rules: VSTi are barred from the master mix and audio tracks. On other
				// tracks an empty chain must start with a VSTi unless the track's synth already is
				// one, and a VSTi below the top must pass IsPvstMidiFilter.
				switch (m_iTrack)
				{
					case 1: //master
						if (fVsti)
						{
							ErrMgr.MsgWarning0("VSTi Synthesizers cannot be used in the master-mix.\r\n" + 
								"They can only be used in non-Audio tracks.  Try clicking a track's FX column.");
							return;
						}
						break;
					default:
						switch (TrkUtil.TrackKind(m_iTrack))
						{
							case 2: //Audio
								if (DXUtil.IsVsti(pvst))
								{
									ErrMgr.MsgWarning0("VSTi Synthesizers cannot be used with Audio tracks.");
									return;
								}
								break;
							default:
								if (InUseList.Items.Count == 0 && false == TrkUtil.TrackSynthIsVsti(m_iTrack))
								{
									if (pvst == null)
									{
										MsgWarningVstiMustBeTopOfList();
										return;
									}
									if (false == TrkUtil.TrackSynthIsVsti(m_iTrack) && false == fVsti)
									{
										MsgWarningVstiMustBeTopOfList();
										return;
									}
								}
								else if (pvst != null && fVsti && InUseList.Items.Count > 0)
								{
									if (false == DXUtil.IsPvstMidiFilter(pvst))
									{
										ErrMgr.MsgWarning0("VSTi Synthesizers can only be at the top of the list.");
										return;
									}
								}
								break;
						}
						break;
				}

				if (nMask != -1 && nMask != -2)
				{
					if (nMask < 2)  //in this case pvst and pvsti are null
					{
						Int32 hr = WOut.PlayWave().CreateEff((Int16) nMask, out var eff);
						if (ErrMgr.MsgIfHresult(hr))
							return;
						peffh.SetEff(eff);
						peffh.INative = nMask;
						iEffect = DXUtil.EffAddToGraph(peffh, -1);
					}
					else
					{
						int iHr;
						if (AudSubsys.State() <= 1)
						{
							ErrMgr.DebugAssertFalseUlc(1189);
							return;
						}
						// Adding a DirectX filter while the chosen subsystem is 1 or lower
						// switches the pending state to DirectX and warns the user.
						if (m_iStateNew <= 1)
						{
							m_iStateNew = 3;
							ErrMgr.MsgWarning0("This will enable DirectX which can cause problems on some systems.\r\n" +
								"You can disable it at any time by changing the Audio Subsystem field.");
						}
						var dx = ((IPlayDirShow) Wvm.g_PlayDirShow).DXFilter((Int16) nMask, 253, out iHr);
						if (ErrMgr.MsgIfHresult(iHr))
							return;
						if (dx != null)
						{
							peffh.SetDX(dx);
							iEffect = DXUtil.EffAddToGraph(peffh, -1);
						}
					}
				}
				else if (pvst != null)
				{
					if (DXUtil.IsVsti(pvst))
					{
						if (TrkUtil.TrackKind(m_iTrack) == 2)
						{
							ErrMgr.MsgWarning0(pvst.Name + " is a VSTi synthesizer.  It can only be used on Instrument or Rhythm tracks.");
							return;
						}
						DXUtil.SetDefaultVstLatency(pvst);
					}
		
					string szError = null;
					//if effect is valid, add it
					if (DXUtil.EnsureVstPropertiesAreValid(pvst, szError) == false)
					{
						ErrMgr.MsgWarning0(szError);
						return;
					}
					peffh.SetVst(pvst);
					iEffect = DXUtil.EffAddToGraph(peffh, -1);
					// Once SetVst has taken the plug-in, clearing pvsti stops the finally block
					// from releasing it; every early return before this point still releases it.
					pvsti = null;
				}
			}
			finally
			{
				if (pvsti != null)
				{				
					PageMgr.ReleaseComObject(pvsti);
				}
			}
			// iEffect stays -1 when nothing was added, for example when DXFilter returned null.
			if (iEffect < 0) 
				return;

			// An effect whose properties cannot be saved is taken back out of the graph rather
			// than kept in the song.
			if (peffh.SaveProps() == null)
			{
				ErrMgr.MsgWarning0("Plugin \"" + peffh.Name() + "\" is not compatible with Anvil Studio.");
				DXUtil.EffRemoveFromGraph(iEffect);
				return;
			}
			SeqMgr.SetSeqModified();
			RefillInUseList();
			// Maps the new global index back to its row so that the added effect becomes selected.
			int iRow = DXUtil.IndexOfIefftWithinTrack(iEffect); 

			AsBase.UiCtrl.SetCtrlListIndex(InUseList, iRow);
			EnableButtons();
			
			InUseList.Refresh();
			MDI.UpdateAllInvalidRegions();
		} //sub CmdAdd_Click
		
		private void InUseList_SelectedIndexChanged(System.Object sender, System.EventArgs e) //Handles InUseList.SelectedIndexChanged
		{
			LogUtil1.LogControlClick(InUseList);
			if (false == m_fIgnoreEvents)
			{
				EnableButtons();
			}
		} //InUseList_SelectedIndexChanged

		private void InUseList_ItemCheck(System.Object sender, System.Windows.Forms.ItemCheckEventArgs e) //Handles InUseList.ItemCheck
		{
			int iChosen = e.Index;
			var peffh = DXUtil.EffOfIefft(DXUtil.IEfftOfTrack(m_iTrack, iChosen));

			byte lb; 
			// ItemCheck fires before the check state changes, so NewValue is used; unchecked means
			// disabled.
			if (e.NewValue == CheckState.Unchecked)
				lb = 1;
			else
                lb = 0;
			peffh.SetDisabled(lb != 0);
		} //InUseList_ItemCheck
		
		private void CmdMoveDown_Click(System.Object sender, System.EventArgs e) //Handles CmdMoveDown.Click
		{
			LogUtil1.LogControlClick(CmdMoveDown);
			SwapEntries(1);
		} //sub CmdMoveDown_Click

		private void CmdMoveUp_Click(System.Object sender, System.EventArgs e) //Handles CmdMoveUp.Click
		{
			LogUtil1.LogControlClick(CmdMoveUp);
			SwapEntries(-1);
		}

		private void CmdOK_Click(System.Object sender, System.EventArgs e) //Handles CmdOK.Click
		{
			LogUtil1.LogControlClick(CmdOK);
			// OK keeps the dialog open when a non-master, non-audio track starts with a non-VSTi
			// effect and its synth is not a VSTi synth.
			CEffHolder peffh = DXUtil.EffOfIefft(DXUtil.IEfftOfTrack(m_iTrack, 0));
			if (peffh != null)
			{
				
				if (!peffh.IsVsti())
				{
					int iTrack = m_iTrack;
					if (iTrack != 1 && TrkUtil.TrackKind(iTrack) != 2 && false == TrkUtil.TrackSynthIsVstiSynth(m_iTrack))
					{
						MsgWarningVstiMustBeTopOfList();
						return;
					}
				}
			}
			
			if (UiSubsystemCur() == 4)
			{
				//ASIO
				if (ComboAsioDriver.SelectedIndex == 0)
				{
					// Row 0 is the no-driver entry, so a count of 1 means no ASIO drivers are
					// listed.
					if (ComboAsioDriver.Items.Count == 1)
					{
						ErrMgr.MsgWarning0("You must select a different Audio Subsystem because there are no ASIO device drivers installed on this computer.");

						return;
					}
					else
					{
						ErrMgr.MsgWarning0("You must either select an ASIO driver or select a different Audio Subsystem\r\n\r\n" + 
						"A free ASIO driver we can recommend can be downloaded from:\r\nwww.Asio4All.com");
						return;
					}
				}

				PageMgr.SetRegBitByCheckbox(193, CheckAsioMonoChans, true);
			}
			// Closing returns control to ShowDlg, which then applies the state.
			Close();
		}

		private void CmdProperties_Click(System.Object sender, System.EventArgs e) //Handles CmdProperties.Click
		{
			LogUtil1.LogControlClick(CmdProperties);
			ShowFxEditor(false); //modeless
		}

		private void CmdProperties_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e) //Handles CmdProperties.MouseDown
		{
			// A left click (Click) opens the editor modeless, and a right click opens it modal.
			if (e.Button == MouseButtons.Right)
				ShowFxEditor(true); //right-click for modal
		}

		private void ListRegList_KeyDown(System.Object sender, System.Windows.Forms.KeyEventArgs e) //Handles ListRegList.KeyDown
		{
			if (e.KeyCode == Keys.Delete)
			{
				// Shift+Delete is ignored; a plain Delete removes the selected VST entry from the
				// search list.
				if (AsBase.UiCtrl.IsShiftKeyPressed() == false)
				{
					DelReglistEntry(ListRegList.SelectedIndex);
				}
			}
		} //ListRegList_KeyDown
		
		private void CmdRemove_Click(System.Object sender, System.EventArgs e) //Handles CmdRemove.Click
		{
			LogUtil1.LogControlClick(CmdRemove);
			int iChosen = InUseList.SelectedIndex;

			int iEfft = DXUtil.IEfftOfTrack(m_iTrack, iChosen);
			// Removing global index 0 while other rows remain is refused when that effect is a
			// VSTi.
			if (iEfft == 0 && InUseList.Items.Count > 1)
			{
				var peffhDst = DXUtil.EffOfIefft(0);
				if (peffhDst == null)
					return;
				if (peffhDst.IsVsti())
				{
					ErrMgr.MsgWarning0("For Instrument tracks, the top effect must be a VSTi Synthesizers.");
					return;
				}
			}

			DXUtil.EffRemoveFromGraph(iEfft);
			SeqMgr.SetSeqModified();
			RefillInUseList();
			// The selection stays on the same row, or moves up one when the last row was removed;
			// for example, removing row 2 of 3 selects row 1.
			if (iChosen > InUseList.Items.Count - 1)
			{
				iChosen--;
			}
			if (iChosen >= 0)
			{
				AsBase.UiCtrl.SetCtrlListIndex(InUseList, iChosen);
			}
			EnableButtons();
		} //sub CmdRemove_Click

		private void CmdRemoveRegEff_Click(System.Object sender, System.EventArgs e) //Handles CmdRemoveRegEff.Click
		{
			DelReglistEntry(ListRegList.SelectedIndex);
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool b)
		{
			// A disposing call releases the components and then always calls base.Dispose(true); a
			// finalizer-path call only reaches base.Dispose(false).
			if (b)
			{
				try
				{					
					acpt();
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
