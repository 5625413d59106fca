/*
 * Runs the modal dialog for managing audio samples: adding, renaming, recording, importing,
 * pasting, playing, deleting and saving or loading sets, plus per-sample volume, pan and echo
 * sliders. ShowDlgSamples creates the form and calls ShowDlg, which reopens it with ShowDialog
 * after each waveform edit for as long as Core.TrackActive() returns the value it had at entry.
 * Handlers record the requested outcome in m_iAction through HideDialog. ActivateSample and
 * EnableButtons keep the dropdown, sliders, text boxes and button states in step with
 * m_iSampleCur. m_fIgnoreEvents stops control change handlers from writing back to the sample
 * while the code fills the controls itself.
 */
namespace astudio
{
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AsBase;


	public partial class DlgSamples : Form
	{
	// The edit samples dialog box.
	// Only one instance of this dialog is shown at a time.

	private UiFrame1 Frame1;
	private System.Windows.Forms.Button CmdQuality;
	private System.Windows.Forms.Button CmdHelp;
	private System.Windows.Forms.Button CmdPlaySample;
	private System.Windows.Forms.Button CmdAddSample;
	private System.Windows.Forms.Button CmdClose;
	private System.Windows.Forms.Button CmdLoadSetOfSamples;
	private System.Windows.Forms.Button CmdSaveSetOfSamples;
	private System.Windows.Forms.Button CmdDeleteSample;
	private System.Windows.Forms.Button CmdImport;
	private System.Windows.Forms.Button CmdEditSample;
	private System.Windows.Forms.Button CmdPasteSample;
	private System.Windows.Forms.Button CmdCopySample;
	private System.Windows.Forms.Button CmdRecordSample;
	private System.Windows.Forms.ComboBox CbCurrent;
	private System.Windows.Forms.ComboBox WavePortOut;
	private System.Windows.Forms.ComboBox WavePortIn;
	public asUiCtrls.Slider VolSlider;
	public asUiCtrls.Slider PanSlider;
	public asUiCtrls.Slider EchoTimeSlider;
	public asUiCtrls.Slider EchoRepeatCountSlider;
	private System.Windows.Forms.Label LabelLength;
	private System.Windows.Forms.Label Label5;
	private System.Windows.Forms.Label Label2;
	private System.Windows.Forms.Label TimeLabel;
	private System.Windows.Forms.Label IntensityLabel;
	private System.Windows.Forms.Label LabelDragDrop;
	private System.Windows.Forms.Label Label6;
	private System.Windows.Forms.Label WavePortInLabel;
	private System.Windows.Forms.TextBox TextLength;
	private System.Windows.Forms.TextBox TextPath;
	private System.Windows.Forms.CheckBox CheckVisibleInView;
	private System.Windows.Forms.ToolTip ToolTip1;
	private System.ComponentModel.IContainer components;

	/// <summary>
	/// Holds the instance only while its ShowDialog call is open; ShowDlgSamples refuses a second
	/// dialog while this is non-null.
	/// </summary>
	private static DlgSamples m_pdlgSamplesVisible;
	private TrkRoll m_pformRollUpdate;
	/// <summary>
	/// Index of the sample being edited, or -1 when there is none; WaveCur and the handlers guard
	/// on -1.
	/// </summary>
	private int m_iSampleCur;
	private AsSample m_sampleCur;
	private bool m_fPlaying;
	private bool m_fRecording;
	/// <summary>
	/// While true, the slider, combo and text change handlers return at once.
	/// </summary>
	private bool m_fIgnoreEvents;
	/// <summary>
	/// Recording and pasting limit in bytes, recomputed in ActivateSample for each sample.
	/// </summary>
	private int m_cbRecordMax;
	/// <summary>
	/// Set by HideDialog before Close so ShowDlg can tell, after ShowDialog returns, whether to
	/// open the wave editor or quit.
	/// </summary>
	private int m_iAction;

	/// <summary>
	/// Zero is also the field's default, so a close that does not go through HideDialog ends the
	/// ShowDlg loop.
	/// </summary>
	private static int ACTION_CloseDialog = 0;
	private static int ACTION_Edit = 1;

	public DlgSamples()
		{
		InitializeComponent();
		AfterConstructed();
		}

	protected override void Dispose(bool disposing)
		{
		if( disposing )
			{
			if (components != null)
				{
				components.Dispose();
				}
			}
		base.Dispose(disposing);
		}

	// Windows Form Designer generated code

	private void InitializeComponent()
		{
		this.components = new System.ComponentModel.Container();
		this.CmdQuality = new System.Windows.Forms.Button();
		this.WavePortOut = new System.Windows.Forms.ComboBox();
		this.WavePortIn = new System.Windows.Forms.ComboBox();
		this.CmdHelp = new System.Windows.Forms.Button();
		this.CmdClose = new System.Windows.Forms.Button();
		this.Frame1 = new UiFrame1();
		this.TextLength = new System.Windows.Forms.TextBox();
		this.TextPath = new System.Windows.Forms.TextBox();
		this.CheckVisibleInView = new System.Windows.Forms.CheckBox();
		this.CmdLoadSetOfSamples = new System.Windows.Forms.Button();
		this.CmdSaveSetOfSamples = new System.Windows.Forms.Button();
		this.CbCurrent = new System.Windows.Forms.ComboBox();
		this.CmdDeleteSample = new System.Windows.Forms.Button();
		this.CmdImport = new System.Windows.Forms.Button();
		this.CmdEditSample = new System.Windows.Forms.Button();
		this.CmdPasteSample = new System.Windows.Forms.Button();
		this.CmdCopySample = new System.Windows.Forms.Button();
		this.CmdPlaySample = new System.Windows.Forms.Button();
		this.CmdRecordSample = new System.Windows.Forms.Button();
		this.VolSlider = new asUiCtrls.Slider();
		this.PanSlider = new asUiCtrls.Slider();
		this.EchoTimeSlider = new asUiCtrls.Slider();
		this.EchoRepeatCountSlider = new asUiCtrls.Slider();
		this.LabelLength = new System.Windows.Forms.Label();
		this.Label5 = new System.Windows.Forms.Label();
		this.Label2 = new System.Windows.Forms.Label();
		this.TimeLabel = new System.Windows.Forms.Label();
		this.IntensityLabel = new System.Windows.Forms.Label();
		this.CmdAddSample = new System.Windows.Forms.Button();
		this.Label6 = new System.Windows.Forms.Label();
		this.LabelDragDrop = new System.Windows.Forms.Label();
		this.WavePortInLabel = new System.Windows.Forms.Label();
		this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
		this.Frame1.SuspendLayout();
		this.SuspendLayout();
		//
		//CmdQuality
		//
		this.CmdQuality.Location = new System.Drawing.Point(65, 275);
		this.CmdQuality.Name = "CmdQuality";
		this.CmdQuality.Size = new System.Drawing.Size(163, 25);
		this.CmdQuality.TabIndex = 28;
		this.CmdQuality.Click += new System.EventHandler(this.CmdQuality_Click);
		//
		//WavePortOut
		//
		this.WavePortOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.WavePortOut.Location = new System.Drawing.Point(65, 251);
		this.WavePortOut.Name = "WavePortOut";
		this.WavePortOut.Size = new System.Drawing.Size(162, 21);
		this.WavePortOut.TabIndex = 16;
		this.ToolTip1.SetToolTip(this.WavePortOut, "Output device used for playing Audio");
		this.WavePortOut.SelectedIndexChanged += new System.EventHandler(this.WavePortOut_SelectedIndexChanged);
		//
		//WavePortIn
		//
		this.WavePortIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.WavePortIn.Location = new System.Drawing.Point(65, 227);
		this.WavePortIn.Name = "WavePortIn";
		this.WavePortIn.Size = new System.Drawing.Size(162, 21);
		this.WavePortIn.TabIndex = 14;
		this.ToolTip1.SetToolTip(this.WavePortIn, "Input device used for recording Audio");
		this.WavePortIn.SelectedIndexChanged += new System.EventHandler(this.WavePortIn_SelectedIndexChanged);
		//
		//CmdHelp
		//
		this.CmdHelp.Location = new System.Drawing.Point(307, 247);
		this.CmdHelp.Name = "CmdHelp";
		this.CmdHelp.Size = new System.Drawing.Size(66, 25);
		this.CmdHelp.TabIndex = 5;
		this.CmdHelp.Text = "Help";
		this.ToolTip1.SetToolTip(this.CmdHelp, "Help");
		this.CmdHelp.Click += new System.EventHandler(this.CmdHelp_Click);
		//
		//CmdClose
		//
		System.Drawing.Color setColor = System.Drawing.Color.Cyan;
		CmdClose.BackColor = setColor;
		this.CmdClose.Location = new System.Drawing.Point(307, 275);
		this.CmdClose.Name = "CmdClose";
		this.CmdClose.Size = new System.Drawing.Size(66, 25);
		this.CmdClose.TabIndex = 3;
		this.CmdClose.Text = "Close";
		this.ToolTip1.SetToolTip(this.CmdClose, "Close this window");
		this.CmdClose.Click += new System.EventHandler(this.CmdClose_Click);
		//
		//Frame1
		//
		this.Frame1.Controls.Add(this.TextLength);
		this.Frame1.Controls.Add(this.TextPath);
		this.Frame1.Controls.Add(this.CheckVisibleInView);
		this.Frame1.Controls.Add(this.CmdLoadSetOfSamples);
		this.Frame1.Controls.Add(this.CmdSaveSetOfSamples);
		this.Frame1.Controls.Add(this.CbCurrent);
		this.Frame1.Controls.Add(this.CmdDeleteSample);
		this.Frame1.Controls.Add(this.CmdImport);
		this.Frame1.Controls.Add(this.CmdEditSample);
		this.Frame1.Controls.Add(this.CmdPasteSample);
		this.Frame1.Controls.Add(this.CmdCopySample);
		this.Frame1.Controls.Add(this.CmdPlaySample);
		this.Frame1.Controls.Add(this.CmdRecordSample);
		this.Frame1.Controls.Add(this.VolSlider);
		this.Frame1.Controls.Add(this.PanSlider);
		this.Frame1.Controls.Add(this.EchoTimeSlider);
		this.Frame1.Controls.Add(this.EchoRepeatCountSlider);
		this.Frame1.Controls.Add(this.LabelLength);
		this.Frame1.Controls.Add(this.Label5);
		this.Frame1.Controls.Add(this.Label2);
		this.Frame1.Controls.Add(this.TimeLabel);
		this.Frame1.Controls.Add(this.IntensityLabel);
		this.Frame1.Location = new System.Drawing.Point(8, 40);
		this.Frame1.Name = "Frame1";
		this.Frame1.Size = new System.Drawing.Size(365, 179);
		this.Frame1.TabIndex = 1;
		this.Frame1.TabStop = false;
		this.Frame1.Text = "Current Sample";
		//
		//TextLength
		//
		this.TextLength.Location = new System.Drawing.Point(235, 46);
		this.TextLength.Name = "TextLength";
		this.TextLength.ReadOnly = true;
		this.TextLength.Size = new System.Drawing.Size(106, 20);
		this.TextLength.TabIndex = 31;
		//
		//TextPath
		//
		this.TextPath.Location = new System.Drawing.Point(162, 16);
		this.TextPath.Name = "TextPath";
		this.TextPath.ReadOnly = true;
		this.TextPath.Size = new System.Drawing.Size(179, 20);
		this.TextPath.TabIndex = 27;
		//
		//CheckVisibleInView
		//
		this.CheckVisibleInView.Location = new System.Drawing.Point(194, 150);
		this.CheckVisibleInView.Name = "CheckVisibleInView";
		this.CheckVisibleInView.Size = new System.Drawing.Size(155, 17);
		this.CheckVisibleInView.TabIndex = 26;
		this.CheckVisibleInView.Text = "Show sample on the grid";
		//
		//CmdLoadSetOfSamples
		//
		this.CmdLoadSetOfSamples.Location = new System.Drawing.Point(16, 47);
		this.CmdLoadSetOfSamples.Name = "CmdLoadSetOfSamples";
		this.CmdLoadSetOfSamples.Size = new System.Drawing.Size(66, 25);
		this.CmdLoadSetOfSamples.TabIndex = 25;
		this.CmdLoadSetOfSamples.Text = "Load Set";
		this.ToolTip1.SetToolTip(this.CmdLoadSetOfSamples, "Load an entire set of samples from one file");
		this.CmdLoadSetOfSamples.Click += new System.EventHandler(this.CmdLoadSetOfSamples_Click);
		//
		//CmdSaveSetOfSamples
		//
		this.CmdSaveSetOfSamples.Location = new System.Drawing.Point(84, 47);
		this.CmdSaveSetOfSamples.Name = "CmdSaveSetOfSamples";
		this.CmdSaveSetOfSamples.Size = new System.Drawing.Size(66, 25);
		this.CmdSaveSetOfSamples.TabIndex = 24;
		this.CmdSaveSetOfSamples.Text = "Save Set";
		this.ToolTip1.SetToolTip(this.CmdSaveSetOfSamples, "Save an entire set of samples to one file");
		this.CmdSaveSetOfSamples.Click += new System.EventHandler(this.CmdSaveSetOfSamples_Click);
		//
		//CbCurrent
		//
		this.CbCurrent.Location = new System.Drawing.Point(8, 16);
		this.CbCurrent.Name = "CbCurrent";
		this.CbCurrent.Size = new System.Drawing.Size(147, 21);
		this.CbCurrent.TabIndex = 13;
		this.ToolTip1.SetToolTip(this.CbCurrent, "Select sample to edit");
		this.CbCurrent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
		this.CbCurrent.SelectedIndexChanged += new System.EventHandler(this.CbCurrent_SelectedIndexChanged);
		this.CbCurrent.TextChanged += new System.EventHandler(this.CbCurrent_TextChanged);
		//
		//CmdDeleteSample
		//
		this.CmdDeleteSample.Location = new System.Drawing.Point(84, 122);
		this.CmdDeleteSample.Name = "CmdDeleteSample";
		this.CmdDeleteSample.Size = new System.Drawing.Size(66, 25);
		this.CmdDeleteSample.TabIndex = 12;
		this.CmdDeleteSample.Text = "Delete";
		this.ToolTip1.SetToolTip(this.CmdDeleteSample, "Delete this sample");
		this.CmdDeleteSample.Click += new System.EventHandler(this.CmdDeleteSample_Click);
		//
		//CmdImport
		//
		this.CmdImport.Location = new System.Drawing.Point(16, 122);
		this.CmdImport.Name = "CmdImport";
		this.CmdImport.Size = new System.Drawing.Size(66, 25);
		this.CmdImport.TabIndex = 11;
		this.CmdImport.Text = "Import...";
		this.ToolTip1.SetToolTip(this.CmdImport, "Import this sample from a .WAV file");
		this.CmdImport.Click += new System.EventHandler(this.CmdImport_Click);
		//
		//CmdEditSample
		//
		this.CmdEditSample.Location = new System.Drawing.Point(16, 148);
		this.CmdEditSample.Name = "CmdEditSample";
		this.CmdEditSample.Size = new System.Drawing.Size(66, 25);
		this.CmdEditSample.TabIndex = 10;
		this.CmdEditSample.Text = "Edit...";
		this.ToolTip1.SetToolTip(this.CmdEditSample, "Edit this sample's waveform");
		this.CmdEditSample.Click += new System.EventHandler(this.CmdEditSample_Click);
		//
		//CmdPasteSample
		//
		this.CmdPasteSample.Location = new System.Drawing.Point(16, 97);
		this.CmdPasteSample.Name = "CmdPasteSample";
		this.CmdPasteSample.Size = new System.Drawing.Size(66, 25);
		this.CmdPasteSample.TabIndex = 9;
		this.CmdPasteSample.Text = "Paste";
		this.ToolTip1.SetToolTip(this.CmdPasteSample, "Paste the clipboard to this sample");
		this.CmdPasteSample.Click += new System.EventHandler(this.CmdPasteSample_Click);
		//
		//CmdCopySample
		//
		this.CmdCopySample.Location = new System.Drawing.Point(84, 97);
		this.CmdCopySample.Name = "CmdCopySample";
		this.CmdCopySample.Size = new System.Drawing.Size(66, 25);
		this.CmdCopySample.TabIndex = 8;
		this.CmdCopySample.Text = "Copy";
		this.ToolTip1.SetToolTip(this.CmdCopySample, "Copy this sample to the clipboard");
		this.CmdCopySample.Click += new System.EventHandler(this.CmdCopySample_Click);
		//
		//CmdPlaySample
		//
		this.CmdPlaySample.Location = new System.Drawing.Point(84, 72);
		this.CmdPlaySample.Name = "CmdPlaySample";
		this.CmdPlaySample.Size = new System.Drawing.Size(66, 25);
		this.CmdPlaySample.TabIndex = 7;
		this.CmdPlaySample.Text = "Play";
		this.ToolTip1.SetToolTip(this.CmdPlaySample, "Play this sample");
		this.CmdPlaySample.Click += new System.EventHandler(this.CmdPlaySample_Click);
		//
		//CmdRecordSample
		//
		this.CmdRecordSample.Location = new System.Drawing.Point(16, 72);
		this.CmdRecordSample.Name = "CmdRecordSample";
		this.CmdRecordSample.Size = new System.Drawing.Size(66, 25);
		this.CmdRecordSample.TabIndex = 2;
		this.CmdRecordSample.Text = "Record";
		this.ToolTip1.SetToolTip(this.CmdRecordSample, "Record this sample");
		this.CmdRecordSample.Click += new System.EventHandler(this.CmdRecordSample_Click);
		//
		//VolSlider
		//
		this.VolSlider.AutoScale = false;
		setColor = System.Drawing.Color.DarkGray;
		this.VolSlider.BorderColor = setColor;
		this.VolSlider.Image = 9;
		this.VolSlider.Location = new System.Drawing.Point(229, 70);
		this.VolSlider.Maximum = 10;
		this.VolSlider.Minimum = 0;
		this.VolSlider.Name = "VolSlider";
		this.VolSlider.Sensitivity = 50;
		this.VolSlider.Size = new System.Drawing.Size(111, 17);
		this.VolSlider.Style = 0;
		this.VolSlider.TabIndex = 18;
		this.ToolTip1.SetToolTip(this.VolSlider, "Controls sample's playback volume, relative to other samples");
		this.VolSlider.Value = 0;
		this.VolSlider.ValueChanged = (EventHandler)System.Delegate.Combine(this.VolSlider.ValueChanged, new System.EventHandler(this.VolSlider_ValueChanged));
		//
		//PanSlider
		//
		this.PanSlider.AutoScale = false;
		setColor = System.Drawing.Color.DarkGray;
		this.PanSlider.BorderColor = setColor;
		this.PanSlider.Image = 9;
		this.PanSlider.Location = new System.Drawing.Point(229, 90);
		this.PanSlider.Maximum = 10;
		this.PanSlider.Minimum = 0;
		this.PanSlider.Name = "PanSlider";
		this.PanSlider.Sensitivity = 50;
		this.PanSlider.Size = new System.Drawing.Size(111, 17);
		this.PanSlider.Style = 0;
		this.PanSlider.TabIndex = 19;
		this.ToolTip1.SetToolTip(this.PanSlider, "Controls sample's left/right Pan position");
		this.PanSlider.Value = 0;
		this.PanSlider.ValueChanged = (EventHandler)System.Delegate.Combine(this.PanSlider.ValueChanged, new System.EventHandler(this.PanSlider_ValueChanged));
		//
		//EchoTimeSlider
		//
		this.EchoTimeSlider.AutoScale = false;
		setColor = System.Drawing.Color.DarkGray;
		this.EchoTimeSlider.BorderColor = setColor;
		this.EchoTimeSlider.Image = 9;
		this.EchoTimeSlider.Location = new System.Drawing.Point(270, 130);
		this.EchoTimeSlider.Maximum = 100;
		this.EchoTimeSlider.Minimum = 0;
		this.EchoTimeSlider.Name = "EchoTimeSlider";
		this.EchoTimeSlider.Sensitivity = 50;
		this.EchoTimeSlider.Size = new System.Drawing.Size(71, 17);
		this.EchoTimeSlider.Style = 0;
		this.EchoTimeSlider.TabIndex = 20;
		this.ToolTip1.SetToolTip(this.EchoTimeSlider, "Controls the delay frequency (room size) for this sample");
		this.EchoTimeSlider.Value = 0;
		this.EchoTimeSlider.ValueChanged = (EventHandler)System.Delegate.Combine(this.EchoTimeSlider.ValueChanged, new System.EventHandler(this.EchoTimeSlider_ValueChanged));
		//
		//EchoRepeatCountSlider
		//
		this.EchoRepeatCountSlider.AutoScale = false;
		setColor = System.Drawing.Color.DarkGray;
		this.EchoRepeatCountSlider.BorderColor = setColor;
		this.EchoRepeatCountSlider.Image = 9;
		this.EchoRepeatCountSlider.Location = new System.Drawing.Point(270, 110);
		this.EchoRepeatCountSlider.Maximum = 100;
		this.EchoRepeatCountSlider.Minimum = 0;
		this.EchoRepeatCountSlider.Name = "EchoRepeatCountSlider";
		this.EchoRepeatCountSlider.Sensitivity = 50;
		this.EchoRepeatCountSlider.Size = new System.Drawing.Size(71, 17);
		this.EchoRepeatCountSlider.Style = 0;
		this.EchoRepeatCountSlider.TabIndex = 21;
		this.ToolTip1.SetToolTip(this.EchoRepeatCountSlider, "Controls the number of times sample is echoed");
		this.EchoRepeatCountSlider.Value = 0;
		this.EchoRepeatCountSlider.ValueChanged = (EventHandler)System.Delegate.Combine(this.EchoRepeatCountSlider.ValueChanged, new System.EventHandler(this.EchoRepeatCountSlider_ValueChanged));
		//
		//LabelLength
		//
		this.LabelLength.AutoSize = true;
		this.LabelLength.Location = new System.Drawing.Point(194, 49);
		this.LabelLength.Name = "LabelLength";
		this.LabelLength.Size = new System.Drawing.Size(43, 13);
		this.LabelLength.TabIndex = 30;
		this.LabelLength.Text = "Length:";
		//
		//Label5
		//
		this.Label5.Location = new System.Drawing.Point(194, 90);
		this.Label5.Name = "Label5";
		this.Label5.Size = new System.Drawing.Size(41, 17);
		this.Label5.TabIndex = 6;
		this.Label5.Text = "Pan:";
		//
		//Label2
		//
		this.Label2.Location = new System.Drawing.Point(194, 70);
		this.Label2.Name = "Label2";
		this.Label2.Size = new System.Drawing.Size(41, 17);
		this.Label2.TabIndex = 4;
		this.Label2.Text = "Vol:";
		//
		//TimeLabel
		//
		this.TimeLabel.Location = new System.Drawing.Point(194, 130);
		this.TimeLabel.Name = "TimeLabel";
		this.TimeLabel.Size = new System.Drawing.Size(74, 17);
		this.TimeLabel.TabIndex = 23;
		this.TimeLabel.Text = "Delay Time";
		this.ToolTip1.SetToolTip(this.TimeLabel, "Controls the duration of this track's echo");
		//
		//IntensityLabel
		//
		this.IntensityLabel.Location = new System.Drawing.Point(194, 110);
		this.IntensityLabel.Name = "IntensityLabel";
		this.IntensityLabel.Size = new System.Drawing.Size(82, 17);
		this.IntensityLabel.TabIndex = 22;
		this.IntensityLabel.Text = "Delay Intensity";
		this.ToolTip1.SetToolTip(this.IntensityLabel, "Controls the number of times this track is echoed");
		//
		//CmdAddSample
		//
		this.CmdAddSample.Location = new System.Drawing.Point(8, 8);
		this.CmdAddSample.Name = "CmdAddSample";
		this.CmdAddSample.Size = new System.Drawing.Size(120, 25);
		this.CmdAddSample.TabIndex = 0;
		this.CmdAddSample.Text = "Add New Sample...";
		this.ToolTip1.SetToolTip(this.CmdAddSample, "Add a new audio sample that can be inserted into the song, similar to a note or d" +
				"rum sound.");
		this.CmdAddSample.Click += new System.EventHandler(this.CmdAddSample_Click);
		//
		//LabelDragDrop
		//
		this.LabelDragDrop.Location = new System.Drawing.Point(138, 8);
		this.LabelDragDrop.Name = "LabelDragDrop";
		this.LabelDragDrop.Size = new System.Drawing.Size(245, 25);
		this.LabelDragDrop.TabStop = false;
		this.LabelDragDrop.Text = "You can drag .WAV files to this window.";
		//
		//Label6
		//
		this.Label6.Location = new System.Drawing.Point(8, 255);
		this.Label6.Name = "Label6";
		this.Label6.Size = new System.Drawing.Size(58, 17);
		this.Label6.TabIndex = 17;
		this.Label6.Text = "Audio Out:";
		//
		//WavePortInLabel
		//
		this.WavePortInLabel.Location = new System.Drawing.Point(16, 231);
		this.WavePortInLabel.Name = "WavePortInLabel";
		this.WavePortInLabel.Size = new System.Drawing.Size(58, 17);
		this.WavePortInLabel.TabIndex = 15;
		this.WavePortInLabel.Text = "Audio In:";
		//
		//DlgSamples
		//
		this.AllowDrop = true;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ControlBox = false;
		this.Controls.Add(this.CmdQuality);
		this.Controls.Add(this.WavePortOut);
		this.Controls.Add(this.WavePortIn);
		this.Controls.Add(this.CmdAddSample);
		this.Controls.Add(this.CmdHelp);
		this.Controls.Add(this.CmdClose);
		this.Controls.Add(this.Frame1);
		this.Controls.Add(this.Label6);
		this.Controls.Add(this.LabelDragDrop);
		this.Controls.Add(this.WavePortInLabel);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "DlgSamples";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
		this.Text = "Edit Samples";
		this.ClientSize = new System.Drawing.Size(380, 311);
		this.Frame1.ResumeLayout(false);
		this.Frame1.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
		}

	/// <summary>
	/// Sets the drag effect to Copy only when the dragged data is a file list holding exactly one
	/// path; two files or non-file data give None.
	/// </summary>
	protected override void OnDragOver(DragEventArgs e)
		{
		// Accept a drop of exactly one file

		DragDropEffects effect = DragDropEffects.None;

		if (e.Data.GetDataPresent(DataFormats.FileDrop, false) && ((string [])e.Data.GetData(DataFormats.FileDrop)).Length == 1)
			{
			effect = DragDropEffects.Copy;
			}

		e.Effect = effect;

		base.OnDragOver(e);
		}

	public static DlgSamples DlgSamplesVisible()
		{
		return m_pdlgSamplesVisible;
		}

	/// <summary>
	/// Blocks a second instance. It stops if the song or program file was not given a name, then
	/// runs the dialog synchronously and disposes it.
	/// </summary>
	public static void ShowDlgSamples( int iSample, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fUpdateTrkRoll)
		{
		// If fUpdateTrkRoll is true, the active TrkRoll window is kept up to date

		// Only allow one instance of this dialog
		if (m_pdlgSamplesVisible != null)
			{
			PageMgr.ErrSound();
			return ;
			}

		if (Performer.IsActive())
			{
			if (!Performer.ProgFileNeedsAName())
				{
				return ;
				}
			}
		else
			{
			if (!SeqMgr.SongFileNeedsAName())
				{
				return ;
				}
			}

		DlgSamples pdlgSamples = new DlgSamples();

		MDI.SetTopLeftWithinMDI(pdlgSamples);

		// Passing null makes ShowDlg hide the grid visibility checkbox and skip roll updates.
		TrkRoll pformRollUpdate = fUpdateTrkRoll ? TrkRoll.Active() : null;

		pdlgSamples.ShowDlg( iSample, pformRollUpdate);

		PageMgr.Dispose(pdlgSamples);

		// Core.FileTrackListChanged runs only if g.State() has not moved past g.GSTATE_Running
		// during the dialog.
		if (g.State() <= g.GSTATE_Running)
			{
			Core.FileTrackListChanged();
			}
		}

	/// <summary>
	/// Blocks until the user closes the dialog. Rtas stays frozen for the whole time. The catch
	/// logs any exception, so Close and Thaw still run afterwards.
	/// </summary>
	public void ShowDlg( int iSample, TrkRoll pformRollUpdate)
		{
		int iSampleOld;

		int iAction;
		System.Exception pexcep = null;
		TrkWave ptrkWave = null;

		m_pformRollUpdate = pformRollUpdate;

		// Can't change visibility when grid is off

		CheckVisibleInView.Visible = pformRollUpdate != null;

		g.Core.DoUpdates();    // Pause to allow grid to prepaint

		Rtas.Freeze();

		try
		{
		// An index of -1 means the caller wants to add a sample, so the Add button is shown only
		// then.
		bool fAddSample = iSample == -1;
		CmdAddSample.Visible = fAddSample;

		int iAudioPlaybackLatencyOrig = Core.TrackActive();
		// Without samples the current index is forced to -1. If samples exist and iSample is -1,
		// the previous m_iSampleCur is kept.
		if (SampleMgr.SampleCount() == 0)
			{
			m_iSampleCur = -1;
			}
		else if (iSample != -1)
			{
			m_iSampleCur = iSample;
			}

		// Show the dialog again after each edit, as long as the active track is unchanged
		while (iAudioPlaybackLatencyOrig == Core.TrackActive())
			{
			// Preserve the current sample across the resize
			iSampleOld = m_iSampleCur;

			// Setting ClientSize can raise events that change m_iSampleCur, so the index is saved
			// first and restored on the next line.
			ClientSize = new System.Drawing.Size(CmdClose.Right + 5, CmdClose.Bottom + 5);

			m_iSampleCur = iSampleOld;

			ReloadCurrent();
			g.Core.DoUpdates();

			// The static is set only while the modal loop is open, so DlgSamplesVisible returns
			// null between showings.
			m_pdlgSamplesVisible = this;

			ShowDialog();

			m_pdlgSamplesVisible = null;

			// HideDialog stored the button's request; it is read only after ShowDialog returns.
			iAction = m_iAction;

			if (iAction == ACTION_Edit)
				{
				iSampleOld = m_iSampleCur;

				// Give the wave a file if it has none
				if (string.IsNullOrEmpty(((AsNative.iWave)(WaveCur())).Path))
					{
					// The wave editor needs a file path, so a wave with an empty Path gets a new
					// file first.
					WaveNewFile();
					}

				Visible = false;			//Hide our dialog
				// The wave editor runs while this form is hidden; when it returns, the while loop
				// shows this form again on the same sample.
				ptrkWave = new TrkWave();

				// Synchronous
				ptrkWave.ShowDlg(WaveCur(), SampleMgr.Sample(m_iSampleCur).Name());

				// Abort this dialog if an error occurred in audio
				if (g.State() > g.GSTATE_Running)
					{
					break;
					}

				// The editor may have changed the current index, so it is restored before the
				// sample is marked changed.
				m_iSampleCur = iSampleOld;
				m_sampleCur.Changed();

				// Looping again shows the window again
				}
			else if (iAction == ACTION_CloseDialog)
				{
				// Quit
				break;
				}
			}
		}
		catch (System.Exception ex)
		{
		pexcep = ex;
		LogUtil.LogExceptionUlc(13182, pexcep);
		}

		m_pformRollUpdate = null;

		Close();

		// Pairs with the Rtas.Freeze call made before the try block.
		Rtas.Thaw();
		}

	public void CloseDialog()
		{
		HideDialog(ACTION_CloseDialog);
		}

	/// <summary>
	/// Does nothing unless recording. It stops recording when the wave is missing, when it grows
	/// past m_cbRecordMax, or when flushing fails.
	/// </summary>
	public void TimerHook()
		{
		if (!m_fRecording)
			{
			return ;
			}

		AsNative.Wave pwc = WaveCur();

		// Potential null, theoretically
		if (pwc == null)
			{
				ErrMgr.DebugAssertFalseUlc(1482);
				StopRecording();
				return ;
			}

		if (((AsNative.iWave)(pwc)).CbData > m_cbRecordMax)
			{
			StopRecording();
			ErrMgr.MsgWarning(306);
			// Cuts the recorded data back to the limit, e.g. 441000 bytes when the limit is 441000
			// and 450000 were captured.
			Wvm.WaveSetCb(pwc, m_cbRecordMax);
			m_sampleCur.Changed();

			return ;
			}

		if (!Wvm.FlushRecordingWave(pwc))
			{
			StopRecording();
			m_sampleCur.Changed();

			return ;
			}
		}

	/// <summary>
	/// StopPlaying runs only while m_fPlaying is set, so a repeat call does nothing.
	/// </summary>
	public void WaveSample_DonePlaying()
		{
		// The second time this is called is pointless, but harmless
		if ((m_iSampleCur != -1) && (m_fPlaying))
			{
			StopPlaying();
			}
		}

	private void AfterConstructed()
		{
		LocalizeGen.LocalizeForm(this);
		PageMgr.DefaultCtlProperties(0);

		m_iSampleCur = -1;
		m_sampleCur = null;
		// Events are suppressed while the device combos are filled and selected, so their handlers
		// do not reassign devices on startup.
		m_fIgnoreEvents = true;

		Wvm.FillWavePortInCombo(WavePortIn, 1);
		Wvm.FillWavePortOutCombo(WavePortOut, 1);

		UiCtrl.SetListIndexOfItemData(WavePortIn, Wvm.WaveDevIdIn()); //Set the device in the device combo box
		UiCtrl.SetListIndexOfItemData(WavePortOut, Wvm.WaveDevIdOut()); //Set the device in the device combo box

		UiCtrl.SetCtrlCaption(CmdQuality, Wvm.AudioQualityName(Wvm.SamplesPerSec(), Wvm.WaveOutBitsPerSample(), 0));
		m_fIgnoreEvents = false;

		EnableButtons();
		}

	/// <summary>
	/// Stops any active recording or playback before closing, so the wave is released before
	/// ShowDlg acts on iAction.
	/// </summary>
	private void HideDialog( int iAction)
		{
		m_iAction = iAction;

		if (m_fRecording)      // If they're recording the next sample, stop.
			{
			StopRecording();
			}

		if (m_fPlaying)      // If they're playing the sample stop.
			{
			StopPlaying();
			}

		Close();
		}

	private void CmdPlaySample_Click(object sender, System.EventArgs e)
		{
		if (m_iSampleCur == -1) //If no sample exists, do nothing.
			{
			return ;
			}

		AsNative.Wave pwaveSamp = WaveCur(); //Get sample wave to play
		// The Play button toggles: a click while playing only stops playback, and its caption
		// switches between Play and Stop.
		if (m_fPlaying)
			{
			StopPlaying();   // just stop playing if they clicked stop
			return ;
			}
		m_sampleCur.Play(); //Play it
		UiCtrl.SetCtrlCaption(CmdPlaySample, "Stop");
		m_fPlaying = true; //Playing
		}

	private void CmdLoadSetOfSamples_Click(object sender, System.EventArgs e)
		{
		// Load sample set from a file
		string sPath = null;

		if (PageMgr.PromptPathSample( ref sPath, 258))
			{
			SampleMgr.LoadSampleSet((string)sPath);

			// After loading a set, the first sample becomes current when one exists; otherwise
			// EnableButtons clears the current index.
			if (SampleMgr.SampleCount() > 0)
				{
				ActivateSample(0);
				}
			EnableButtons();

			Refresh();
			}
		}

	private void CmdSaveSetOfSamples_Click(object sender, System.EventArgs e)
		{
		// Save sample set to a file
		string sPath = null;

		if (PageMgr.PromptPathSample( ref sPath, 514)
			== false)
		{
		return ;
		}

		SampleMgr.SaveSampleSet(sPath);
		return;
		}

	private void CmdDeleteSample_Click(object sender, System.EventArgs e)
		{
		int iSampleNext; //Index of next sample to be displayed.
		int cDropdown;

		if (m_iSampleCur == -1) //If no sample exists, don't bother
			{
			return ;
			}

		// Remove from the sample dropdown if it's been loaded.
		cDropdown = CbCurrent.Items.Count;

		// The dropdown item is removed only when the list is filled and matches the sample count,
		// so the indexes line up with SampleMgr.
		if (cDropdown > m_iSampleCur && cDropdown == SampleMgr.SampleCount())
		{
		CbCurrent.Items.RemoveAt(m_iSampleCur);  // Does not modify SampleMgr.SampleCount()
		}

		m_sampleCur.DeleteSample(); //Clear the sample
		SampleMgr.UnloadSample(m_iSampleCur); //Unload this sample.

		// After a delete the first remaining sample becomes current, or -1 when none remain.
		iSampleNext = 0;

		// No sample to show if the sample count is zero
		if (SampleMgr.SampleCount() == 0)
		{
		iSampleNext = -1;
		}

		ActivateSample(iSampleNext); //Get the next sample and display it.
		SampleMgr.SamplesModified(); //Set Sample Modified
		EnableButtons(); //Disable buttons that can't be used w/this sample deleted.
		}

	private void CmdEditSample_Click(object sender, System.EventArgs e)
		{
		if (m_iSampleCur == -1)
			{
				ErrMgr.DebugAssertFalseUlc(1481);
				return ;
			}

		// Don't trash the base sample, which is used for the replacement instrument default
		if (!m_sampleCur.AskToBreakLink())
			{
			// Nothing is edited if the user declines to break the sample's link.
			return ;
			}

		HideDialog(ACTION_Edit); //Edit the sample
		}

	private void CmdPasteSample_Click(object sender, System.EventArgs e)
		{
		AsNative.Wave pwaveTo;
		short wBitsPerSample = 0;
		short wAttr = 0;
		int lAttr1 = 0, lAttr2 = 0;

		if ((m_iSampleCur == -1) ||
			(SeqMgr.SongFileNeedsAName() == false))
			{
			return ;
			}

		// Gives the wave a file before the clip is pasted into it.
		WaveNewFile(); //Wave must have a file to paste into
		pwaveTo = WaveCur();

		// Take over the clip's bits per sample if it differs
		if (((AsNative.iWave)(pwaveTo)).ClipAttrs(ref wBitsPerSample, ref wAttr, ref lAttr1, ref lAttr2) == 0 &&
			wBitsPerSample != ((AsNative.iWave)(pwaveTo)).BitsPerSample)
			{
			((AsNative.iWave)(pwaveTo)).SetBitsPerSample(wBitsPerSample);
			}

		// The sample is marked changed only when ClipUtl.WaveClipPaste reports success.
		// m_cbRecordMax is passed on as one of its arguments.
		if (ClipUtl.WaveClipPaste(pwaveTo, 0, m_cbRecordMax, 0))
		{
		m_sampleCur.Changed();
		}

		EnableButtons();
		}

	private void CmdCopySample_Click(object sender, System.EventArgs e)
		{
		if (m_iSampleCur == -1)
			{
			return ;
			}

		// last is non-inclusive.
		ClipUtl.WaveClipCopy(WaveCur(), 0, ((AsNative.iWave)(WaveCur())).CbData);
		EnableButtons();
		}

	/// <summary>
	/// The Record button toggles. Starting checks audio input, unloads the wave and deletes any old
	/// file at the sample's path. It then sets the path, opens the input device and sets the
	/// caption to Stop.
	/// </summary>
	private void CmdRecordSample_Click(object sender, System.EventArgs e)
		{
		AsNative.Wave pwave = WaveCur();

		if (m_fRecording == false)
			{
			if (pwave == null)
				{
				return;
				}

			// Can't record without some audio selected
			if (Wvm.WarnIfNoAudioIn(false))
				{
				return;
				}

			if (null == Wvm.g_PlayCore)
				{
				if (!Wvm.WarnIfAudioSrcIsNotMicOrLineIn())
					{
					return;
					}
				}

			// Release the wave to enable recording into it
			Wvm.WaveUnload(pwave);

			// When the sample has a relative path, the file at its full path is deleted before
			// recording. If that deletion fails, recording does not start.
			string sPath;

			// If the sample already has a path, delete an existing file there
			if (m_sampleCur.GetPathRelative() != null)
				{
				sPath = m_sampleCur.GetPath();
				if ((!string.IsNullOrEmpty(sPath)) && (PageMgr.KillIfFileExists1(sPath) == false))
					{
					return;
					}
				}

			// Records into the wave's own path when it has one; otherwise a new wave file name is
			// made inside the song directory.
			sPath = ((AsNative.iWave)(pwave)).Path;
			if (string.IsNullOrEmpty(sPath))
				{
				sPath = AsBase.BaseFileUtil.MakeFullPath(Wvm.MakeWaveFilename(), SeqMgr.SongDir());
				}

			m_sampleCur.SetPath(sPath);

			// Open the wave for recording
			if(ErrMgr.MsgIfHresult(((AsNative.iWave)(pwave)).SetDevIdIn(((short)(Wvm.WaveDevIdIn())))) ||
				Wvm.WaveOpenIn(pwave, 12) == false)
				{
				return;
				}

			UiCtrl.SetCtrlCaption(CmdRecordSample, "Stop");
			m_fRecording = true;

			// Log native entries for a few milliseconds when logging is active.
			if (Profile.IsLoggingActive())
				{
				// Calls g.Core.LogAsNativeEntries repeatedly until Environment.TickCount reaches 7
				// ms past its starting value.
				int pu2WakeAt = System.Environment.TickCount + 7;
				if (System.Environment.TickCount < pu2WakeAt)
					{
						do
						{
						g.Core.LogAsNativeEntries();
						}
					while(!(System.Environment.TickCount >= pu2WakeAt));
					}
				}
			}
		else
			{
			StopRecording();
			}

		SampleMgr.SamplesModified();

		EnableButtons();
		}

	private void CmdHelp_Click(object sender, System.EventArgs e)
		{
		PageMgr.ShowHtmlHelpInNewWindow("SampHelp");
		}

	private void CmdAddSample_Click(object sender, System.EventArgs e)
		{
		LogUtil1.LogControlClick(CmdAddSample);

		// Exit early if we're at our sample count limit
		if (CanAddMoreSamples() == false)
			{
			return ;
			}

		string sSampleName = DlgMsg.InputBox("Enter a descriptive name for your new sample");

		if (!string.IsNullOrEmpty(sSampleName))
			{
			DoAddSample(sSampleName);
			ReloadCurrent();
			}
		}

	// Edit the global audio quality
	private void CmdQuality_Click(object sender, System.EventArgs e)
		{
		System.Drawing.Color restoreColor;
		// Arguments
		DlgAudioQuality pdlg;
		int iQuality = 0;
		int iBitsPerSample = 0;
		int iSamplesPerSec = 0;
		byte[] rgbBuf = null;

		// Dialog
		pdlg = new DlgAudioQuality();

		MDI.SetTopLeftWithinMDI(pdlg, CmdQuality);

		// Show the close button in the standard color while the quality dialog is up
		restoreColor = SystemColors.ButtonFace;

			// The Close button shows the system button color while the quality dialog is open; the
			// Cyan color is set again afterwards.
			CmdClose.BackColor = restoreColor;

		CmdClose.UseVisualStyleBackColor = true;
		// The caption changes only when the quality dialog returns true, using the format bytes it
		// filled into rgbBuf.
		if (pdlg.ShowDlg(35, ref iQuality, ref iBitsPerSample, ref iSamplesPerSec, ref rgbBuf))
			{
			// Show the friendly name for this WAVEFORMATEX quality, e.g. 8kHz 16-bit mono.
			UiCtrl.SetCtrlCaption(CmdQuality, WaveConv.DecodeWfxFormatFriendlyName(rgbBuf));
			}

		// Undo twiddling of color
		System.Drawing.Color setColor = System.Drawing.Color.Cyan;
		CmdClose.BackColor = setColor;
		}

	private void CbCurrent_TextChanged(object sender, System.EventArgs e)
		{
		// Rename the selected sample to the edited text
		string sNew;
		int cSelStart;
		int iSampleCb;

		if (m_fIgnoreEvents)
			{
			return ;
			}

		// Renames only when a dropdown item is selected; text typed with nothing selected is
		// ignored.
		iSampleCb = CbCurrent.SelectedIndex;

		if (iSampleCb >= 0)
			{
			// Setting the name resets the caret, so its position is saved here and restored after
			// the rename.
			cSelStart = CbCurrent.SelectionStart;

			sNew = CbCurrent.Text;

			if (sNew != SampleMgr.Sample(iSampleCb).Name())
				{
				SampleMgr.Sample(iSampleCb).SetName(sNew);

				// Restore the cursor insertion point, which the above assignment ruined.
				CbCurrent.SelectionStart = cSelStart;
				CbCurrent.SelectionLength = 0;

				// Dirty the file
				SeqMgr.SetSeqModified();
				}
			}
		}

	private void EchoRepeatCountSlider_ValueChanged(object sender, System.EventArgs e)
		{
		if (m_fIgnoreEvents)
			{
			return ;
			}

		// Both echo sliders call SetDelay with both current values, so moving either slider writes
		// the full pair.
		m_sampleCur.SetDelay(EchoTimeSlider.Value, EchoRepeatCountSlider.Value);
		EnableButtons();
		}

	private void EchoTimeSlider_ValueChanged(object sender, System.EventArgs e)
		{
		if (m_fIgnoreEvents)
			{
			return ;
			}

		m_sampleCur.SetDelay(EchoTimeSlider.Value, EchoRepeatCountSlider.Value);
		EnableButtons();
		}

	private void CmdImport_Click(object sender, System.EventArgs e)
		{
		// Import from a .WAV file

		string sPath = null;

		LogUtil1.LogControlClick(CmdImport);

		// Get path from .WAV audio file dialog
		if (PageMgr.PromptPathSample(ref sPath, 257) &&
			(m_iSampleCur != -1))
			{
			// Import from full file path
			m_fIgnoreEvents = true;

			// Events are suppressed during the import so the control updates it triggers do not
			// write back to the sample.
			m_sampleCur.ImportWavPath(sPath);
			EnableButtons();

			if (this.Visible)
				{
				Activate();
				}

			m_fIgnoreEvents = false;
			}
		}

	/* Reenable buttons that can't be used because we've switched samples, ... */
	private void EnableButtons()
		{
		// No samples left

		if (SampleMgr.SampleCount() <= 0)
			{
			// Clears the current index whenever no samples remain, so every later check sees -1.
			m_iSampleCur = -1;
			}

		bool fEnabled = m_iSampleCur != -1;

		// Get dropdown count
		int cDropdown = CbCurrent.Items.Count;

		CmdRecordSample.Enabled = fEnabled;
		CmdImport.Enabled = fEnabled;
		CmdEditSample.Enabled = fEnabled;

		VolSlider.Enabled = fEnabled;
		PanSlider.Enabled = fEnabled;
		EchoRepeatCountSlider.Enabled = fEnabled;
		EchoTimeSlider.Enabled = fEnabled;

		// The dropdown and Save Set follow the number of list items rather than the current index.
		CbCurrent.Enabled = cDropdown > 0;
		CmdSaveSetOfSamples.Enabled = cDropdown > 0;
		CmdDeleteSample.Enabled = fEnabled;
		// Paste is enabled only when a sample is current and ClipUtl.WaveClipCb reports a nonzero
		// clip size for its wave.
		CmdPasteSample.Enabled = fEnabled && (ClipUtl.WaveClipCb(WaveCur()) != 0);

		CmdPlaySample.Enabled = false; //Disable unless wave can play it
		CmdCopySample.Enabled = false; //Disable unless copy is valid

		if (fEnabled)
			{
			if(WaveCur() == null)
				{
				return;
				}

			// Enable Copy whenever Play is enabled
			if(((AsNative.iWave)(WaveCur())).CbData > 0)
				{
				// Play and Copy are enabled only when the wave holds data; an empty or missing
				// wave leaves both disabled.
				CmdPlaySample.Enabled = true;
				CmdCopySample.Enabled = true;
				}

			TextPath.Text = m_sampleCur.GetPathRelative();

			// Lengths under one second are shown in msec. Longer ones use whole seconds by integer
			// division, so 2500 msec shows as "2 sec".
			int iMsec = (int)(SeqMgr.MsecOfSamples(m_sampleCur.DurSamples()));
			if (iMsec < 1000)
				{
				TextLength.Text = Convert.ToString(iMsec) + " msec";
				}
			else
				{
				TextLength.Text = Convert.ToString(iMsec / 1000) + " sec";
				}
			}
		else
			{
			TextPath.Text = "";
			TextLength.Text = "";
			}

			// Empty the dropdown when the last sample is deleted
			if (0 == cDropdown)
				{
				CbCurrent.Text = "";
				}

			// Update the length of the dropdown if it's out of sync
			if (cDropdown != SampleMgr.SampleCount())
			{
			// Refills the dropdown whenever its item count differs from the sample count.
			SampleMgr.FillSamples(CbCurrent);
			}

			// Update current sample combobox w/the sample number
			int iSampleCb = m_iSampleCur;
			if (CbCurrent.SelectedIndex != iSampleCb)
				{
				UiCtrl.SetCtrlListIndex(CbCurrent, iSampleCb);
				}
		}

	private AsNative.Wave WaveCur()
		{
		// Get ->Wave property for sample m_iSampleCur
		return SampleMgr.WaveOfSample(m_iSampleCur);
		}

	private void ActivateSample( int iSample)
		{
		// Make iSample the current sample and the selected index in the dropdown
		bool fIgnoreEvents;

		// Indexes outside 0..count-1 other than -1 are ignored, leaving the current sample as it
		// was.
		if (iSample >= 0 && iSample < SampleMgr.SampleCount() || iSample == -1)
			{
			m_iSampleCur = iSample;

			// m_sampleCur = null (is overwritten down below)
			m_sampleCur = null;

			fIgnoreEvents = m_fIgnoreEvents;
			// The previous flag value is saved and restored at the end, so a caller that had
			// already suppressed events keeps that state.
			m_fIgnoreEvents = true;

			int iSampleCb = m_iSampleCur;
			if (CbCurrent.SelectedIndex != iSampleCb)
				{
				UiCtrl.SetCtrlListIndex(CbCurrent, iSampleCb);
				}


				{
				int iSampleCur = m_iSampleCur;
				if (iSampleCur != -1)
					{
					AsSample sampleCur = SampleMgr.Sample(iSampleCur);
					m_sampleCur = sampleCur;
					UiCtrl.SetCtrlValue(VolSlider, sampleCur.Volume());
					UiCtrl.SetCtrlValue(PanSlider, m_sampleCur.Pan());

					// Set delay parameters
					UiCtrl.SetCtrlValue(EchoTimeSlider, m_sampleCur.EchoTime());
					UiCtrl.SetCtrlValue(EchoRepeatCountSlider, m_sampleCur.EchoRepeatCount());

					// Sets the limit to ten seconds of audio: for example 22050 samples per second
					// at 2 bytes per sample gives 441000 bytes.
					m_cbRecordMax = ((AsNative.iWave)(SampleMgr.WaveOfSample(iSample))).SamplesPerSecond * Wvm.BytesPerSample(SampleMgr.WaveOfSample(iSample)) * 10;

					TrkRoll pformRoll = m_pformRollUpdate;
					// The visibility checkbox is set from the roll window only when one was
					// supplied, by asking it about the current index plus 128.
					if (pformRoll != null)
						{
						// Update visibility checkbox for the new sample
						UiCtrl.SetCheckBox(CheckVisibleInView, pformRoll.IsInstVisibleInActiveView(m_iSampleCur + 128));
						}
					}
				else
					{
					UiCtrl.SetCheckBox(CheckVisibleInView, false);
					}
				}

			EnableButtons();

			m_fIgnoreEvents = fIgnoreEvents;
			}
		}

	private void ReloadCurrent()
		{
		// Preserve sample currently active, but just reinit the dropdown
		int cDropdownSamples;

		// Clamps m_iSampleCur to the sample count. With 3 samples, an index of 5 becomes 2, and -1
		// becomes 0. With no samples, 3-1 style clamping gives -1.
		cDropdownSamples = SampleMgr.SampleCount();

		SampleMgr.FillSamples(CbCurrent);

		if (m_iSampleCur >= cDropdownSamples)
			{
			m_iSampleCur = cDropdownSamples - 1;
			}

		if ((m_iSampleCur == -1) && (cDropdownSamples > 0))
			{
			m_iSampleCur = 0;			// Preselect the sample
			}

		ActivateSample(m_iSampleCur);
		}

	private void VolSlider_ValueChanged(object sender, System.EventArgs e)
		{
		if (m_fIgnoreEvents)
			{
			return ;
			}

		// Writes the volume and marks the sample set modified.
		m_sampleCur.SetVolume(VolSlider.Value);

		// Dirty
		SampleMgr.SamplesModified();
		}

	private void PanSlider_ValueChanged(object sender, System.EventArgs e)
		{
		if (m_fIgnoreEvents)
			{
			return ;
			}

		// Wvm.SetStereoIfNecessary is called before every pan change is applied.
		Wvm.SetStereoIfNecessary();

		m_sampleCur.SetPan(PanSlider.Value);

		// Dirty
		SampleMgr.SamplesModified();
		}

	// Input port changed
	private void WavePortIn_SelectedIndexChanged( object sender, System.EventArgs e)
		{
		if (!m_fIgnoreEvents)
			{
			Wvm.SetWaveDevIdIn(UiCtrl.ItemDataOfSelectedIndex((System.Windows.Forms.ComboBox)sender), true);
			}
		}

	private void WavePortOut_SelectedIndexChanged( object sender, System.EventArgs e)
		{
		int iDevIdOut;

		if (!m_fIgnoreEvents)
			{
			iDevIdOut = UiCtrl.ItemDataOfSelectedIndex((System.Windows.Forms.ComboBox)sender);
			// If the chosen output device cannot be opened, the combo is set back to the current
			// output device.
			if (Wvm.ErrIfCantOpenWaveOut(iDevIdOut))
				{
				UiCtrl.SetListIndexOfItemData(WavePortOut, Wvm.WaveDevIdOut());
				}
			else
				{
				Wvm.SetWaveDevIdOut(iDevIdOut, true, true);
				}
			}
		}

	private void StopPlaying()
		{
		// RecPlay.StopButton is called to stop playback, then the Play caption and flag are reset.
		RecPlay.StopButton();

		UiCtrl.SetCtrlCaption(CmdPlaySample, "Play");
		m_fPlaying = false;
		}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	private bool CanAddMoreSamples()
		{
		// The limit is checked against the dropdown's item count, not the sample count.
		if (CbCurrent.Items.Count >= SampleMgr.SampleMax())
			{
			// Above 32 allowed samples the warning quotes the limit. From 3 to 32 it quotes a
			// catalog text. At 2 or fewer, a prompt about an optional accessory is shown.
			if (SampleMgr.SampleMax() > 2)
				{
				if (SampleMgr.SampleMax() <= 32)
					{
					ErrMgr.MsgWarning1( 300, PageMgr.SelectCatalogFromView());
					}
				else
					{
					ErrMgr.MsgWarning1( 298, Convert.ToString(SampleMgr.SampleMax()));
					}
				}
			else
				{
				PageMgr.PromptShowHtmlWebMaudio1("To create more samples, you need Anvil Studio's optional Multi-Audio 1/8 accessory.\r\n" + PageMgr.SelectCatalogFromView());
				}

			return false;
			}
		return true;
		}

	}
} // namespace astudio
