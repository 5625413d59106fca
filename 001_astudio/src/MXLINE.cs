/*
 * Builds and drives an embedded panel that shows one audio mixer line, for playback or for
 * recording, as rows of labels, sliders and check boxes. The static view state picks the side.
 * Layout then fills the device combo, opens the matching mixer line and finds its multiplexer
 * control if it has one. It calls AddMlCtrls once for the line itself and once per source to place
 * controls into rows, and MxlineLayout aligns them into columns. Parallel per-control arrays
 * record which source, control and channel each widget drives, so the click and scroll handlers
 * can write user changes back through MxlineUtil.SetMxLineVal. m_fIgnoreEvents stops those
 * handlers from firing while the code sets values itself.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using asUiCtrls;
using AsBase;
using AsNative;
using addUtil;

//
// The dimensions of this dialog are adjusted at runtime.  Dim'd differently here
// for clarity in the multi-instance layout editor.
//

namespace astudio
{
public partial class Mxline : IAddins.IAsEditForm
	{
	private UiFrame1 FrameMixLine;
	private System.Windows.Forms.ComboBox ComboAudioPort;
	private System.Windows.Forms.Button WindowsMixer;
	private UiFrame1 FrameSrc;
	private asUiCtrls.Slider DXVolSlider;
	private System.Windows.Forms.Label DXVolLabel;
	/// <summary>
	/// Index-ordered views of the designer controls, filled by AfterConstructed; Layout, AddMlCtrls
	/// and the handlers address controls only through these arrays and the index in each control's
	/// Tag.
	/// </summary>
	private System.Windows.Forms.CheckBox[] m_rgMixCheck;
	private asUiCtrls.Slider[] m_rgMixSlider;
	private System.Windows.Forms.Label[] m_rgMixLabel;
	private System.Windows.Forms.CheckBox MixCheck_0;
	private System.Windows.Forms.CheckBox MixCheck_1;
	private System.Windows.Forms.CheckBox MixCheck_2;
	private System.Windows.Forms.CheckBox MixCheck_3;
	private System.Windows.Forms.CheckBox MixCheck_4;
	private System.Windows.Forms.CheckBox MixCheck_13;
	private System.Windows.Forms.CheckBox MixCheck_12;
	private System.Windows.Forms.CheckBox MixCheck_11;
	private System.Windows.Forms.CheckBox MixCheck_10;
	private System.Windows.Forms.CheckBox MixCheck_9;
	private System.Windows.Forms.CheckBox MixCheck_8;
	private System.Windows.Forms.CheckBox MixCheck_7;
	private System.Windows.Forms.CheckBox MixCheck_6;
	private System.Windows.Forms.CheckBox MixCheck_5;
	private System.Windows.Forms.CheckBox MixCheck_14;
	private System.Windows.Forms.CheckBox MixCheck_15;
	private System.Windows.Forms.CheckBox MixCheck_16;
	private System.Windows.Forms.CheckBox MixCheck_17;
	private System.Windows.Forms.CheckBox MixCheck_18;
	public asUiCtrls.Slider MixSlider_0;
	private asUiCtrls.Slider MixSlider_1;
	private asUiCtrls.Slider MixSlider_2;
	private asUiCtrls.Slider MixSlider_3;
	private asUiCtrls.Slider MixSlider_4;
	private asUiCtrls.Slider MixSlider_5;
	private asUiCtrls.Slider MixSlider_6;
	private asUiCtrls.Slider MixSlider_7;
	private asUiCtrls.Slider MixSlider_8;
	private asUiCtrls.Slider MixSlider_9;
	private asUiCtrls.Slider MixSlider_10;
	private asUiCtrls.Slider MixSlider_11;
	private asUiCtrls.Slider MixSlider_12;
	private asUiCtrls.Slider MixSlider_13;
	private asUiCtrls.Slider MixSlider_14;
	private asUiCtrls.Slider MixSlider_15;
	private asUiCtrls.Slider MixSlider_16;
	private asUiCtrls.Slider MixSlider_17;
	private asUiCtrls.Slider MixSlider_18;
	private asUiCtrls.Slider MixSlider_19;
	private asUiCtrls.Slider MixSlider_20;
	private asUiCtrls.Slider MixSlider_21;
	private asUiCtrls.Slider MixSlider_22;
	private asUiCtrls.Slider MixSlider_23;
	private asUiCtrls.Slider MixSlider_24;
	private asUiCtrls.Slider MixSlider_25;
	private asUiCtrls.Slider MixSlider_26;
	private asUiCtrls.Slider MixSlider_27;
	private asUiCtrls.Slider MixSlider_28;
	private asUiCtrls.Slider MixSlider_29;
	private asUiCtrls.Slider MixSlider_30;
	private asUiCtrls.Slider MixSlider_31;
	private asUiCtrls.Slider MixSlider_32;
	private System.Windows.Forms.Label MixLabel_0;
	private System.Windows.Forms.Label MixLabel_1;
	private System.Windows.Forms.Label MixLabel_2;
	private System.Windows.Forms.Label MixLabel_3;
	private System.Windows.Forms.Label MixLabel_4;
	private System.Windows.Forms.Label MixLabel_5;
	private System.Windows.Forms.Label MixLabel_6;
	private System.Windows.Forms.Label MixLabel_7;
	private System.Windows.Forms.Label MixLabel_8;
	private System.Windows.Forms.Label MixLabel_9;
	private System.Windows.Forms.Label MixLabel_10;
	private System.Windows.Forms.Label MixLabel_11;
	private System.Windows.Forms.Label MixLabel_12;
	private System.Windows.Forms.Label MixLabel_13;
	private System.Windows.Forms.Label MixLabel_14;
	private System.Windows.Forms.Label LabelTmp;
	private System.Windows.Forms.ToolTip ToolTip1;
	private System.ComponentModel.Container components;

	/// <summary>
	/// Highest multiplexer value the mux-to-source table can hold; GetSlider also uses UB_MUX_MAX +
	/// 1 to return the DirectX volume slider.
	/// </summary>
	public static int UB_MUX_MAX = 32;

	/// <summary>
	/// The *_COUNT constants size the arrays, and each UB_* is its COUNT minus one; AddMlCtrls
	/// stops adding labels, sliders or checks once the visible count reaches the matching UB_*
	/// value.
	/// </summary>
	public static int MixLabel_COUNT = 15;						// Number of MixLabel controls in this class
	static private int UB_MixLabel = 14;

	public static int MixCheck_COUNT = 19;						// Number of MixCheck controls in this class
	static private int UB_MixCheck = 18;

	public static int MixSlider_COUNT = 33;						// Number of MixSlider controls in this class
	static private int UB_MixSlider = 32;

	/// <summary>
	/// Every mix slider runs over 0..200 on screen, and the handlers scale that range to the mixer
	/// control's own Min..Max.
	/// </summary>
	const int MIX_SLIDER_MIN_VAL = 0;
	const int MIX_SLIDER_MAX_VAL = 200;
	
	static string SZ_CapMute = "Mute";
	/// <summary>
	/// These values are pass numbers for AddMlCtrls' iCol loop: pass 0 adds sliders, pass 1 adds
	/// mute and "Selected" checks, pass 2 adds the remaining switches.
	/// </summary>
	static private int CTRLSTYLE_Min = 0;
	static private int CTRLSTYLE_Sliders = 0;
	static private int CTRLSTYLE_MuteSelected = 1;
	static private int CTRLSTYLE_Others = 2;
	static private int CTRLSTYLE_Max = 2;

	/// <summary>
	/// Static, so every instance shares it; 0 shows nothing, and other values are compared against
	/// fidMx1_Play and fidMx1_Rec.
	/// </summary>
	static private sbyte s_mxlineViewState;	

	//
	// Other member variables
	//
	private bool m_fIgnoreEvents;								// True if we need to ignore our CheckedChanged/Scroll handlers
	/// <summary>
	/// Int32.MaxValue means the user has not chosen a recording device in the combo yet, so Layout
	/// picks one itself.
	/// </summary>
	private int m_iDevWaveInUserSelected = Int32.MaxValue;

	//
	// We have MixSlider_COUNT sliders max and MixCheck_COUNT CheckBoxes.
	//

	int[] m_rgMin;												// Min value for each slider
	int[] m_rgMax;												// Max value for each slider
	int[] m_rgSrcOfSlider =	new int[MixSlider_COUNT];	// Index of source in mixer line that a control in this slider belongs to.
	int[] m_rgSrcOfCheck = new int[MixCheck_COUNT];
	sbyte[] m_rgCtrlOfSlider = new sbyte[MixSlider_COUNT];	// Index of control within mixer line source corresponding to this slider
	sbyte[] m_rgCtrlOfCheck = new sbyte[MixCheck_COUNT];
	int[] m_rgChanOfSlider = new int[MixSlider_COUNT];	// Channel [left/right] of control for this slider.
	int[] m_rgChanOfCheck = new int[MixCheck_COUNT];
	/// <summary>
	/// Nonzero when a check box is the "Selected" entry of a source, which drives the line's
	/// multiplexer rather than a control of the source.
	/// </summary>
	sbyte[] m_rgfMuxOfCheck = new sbyte[MixCheck_COUNT];

	/// <summary>
	/// Counts of controls in use for the current line; they also serve as the next free index into
	/// each control array and are reset to zero by Layout.
	/// </summary>
	int  m_cLabelsVisible;
	int  m_cSlidersVisible;
	int  m_cChecksVisible;

	AsNative.IMixLine m_mxlineCur;
	/// <summary>
	/// Index of the line's multiplexer or multi-select control, or -1 when the line has none.
	/// </summary>
	int	m_iCtrlMixer = -1;
	bool m_fMultiSelectMixer;									// Multi-select, as opposed to single select combo box
	/// <summary>
	/// Current value of the multiplexer control, read once in Layout and used by AddMlCtrls to
	/// decide which source's "Selected" box starts checked.
	/// </summary>
	int	m_iMuxVal;												// Value from that mixer
	static int UB_mpMuxToSrc = UB_MUX_MAX;
	sbyte[] m_mpMuxToSrc = new sbyte[UB_mpMuxToSrc + 1];		// indexed by mux val, gives src corresponding to that value

	//
	// The Tag of a slider or check box holds the control's index in its low byte
	// and its layout column in the next byte.
	//

	static int MASK_TAG_iCtrl = 0xff;
	static int MASK_TAG_iCol = 0xff00;

	/// <summary>
	/// AfterConstructed must run after InitializeComponent, because it reads the designer-created
	/// fields into its arrays.
	/// </summary>
	public Mxline()
		{
		InitializeComponent();

		// Additional initialization
		AfterConstructed();
		}

	void DisposeComponents()
		{
		if (components != null) 
			{
			components.Dispose();
			}
		}

	/// <summary>
	/// Frees the component container, which holds the tooltip, before the base form is disposed;
	/// base.Dispose still runs if that throws.
	/// </summary>
	protected override void Dispose(bool disposing)
		{
		if (disposing)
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

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
		{
		this.components = new System.ComponentModel.Container();
		this.FrameMixLine = new UiFrame1();
		this.ComboAudioPort = new System.Windows.Forms.ComboBox();
		this.WindowsMixer = new System.Windows.Forms.Button();
		this.FrameSrc = new UiFrame1();
		this.MixCheck_13 = new System.Windows.Forms.CheckBox();
		this.MixCheck_12 = new System.Windows.Forms.CheckBox();
		this.MixCheck_11 = new System.Windows.Forms.CheckBox();
		this.MixCheck_10 = new System.Windows.Forms.CheckBox();
		this.MixCheck_9 = new System.Windows.Forms.CheckBox();
		this.MixCheck_8 = new System.Windows.Forms.CheckBox();
		this.MixCheck_7 = new System.Windows.Forms.CheckBox();
		this.MixCheck_6 = new System.Windows.Forms.CheckBox();
		this.MixCheck_5 = new System.Windows.Forms.CheckBox();
		this.MixCheck_4 = new System.Windows.Forms.CheckBox();
		this.MixCheck_3 = new System.Windows.Forms.CheckBox();
		this.MixCheck_2 = new System.Windows.Forms.CheckBox();
		this.MixCheck_0 = new System.Windows.Forms.CheckBox();
		this.MixCheck_1 = new System.Windows.Forms.CheckBox();
		this.MixCheck_14 = new System.Windows.Forms.CheckBox();
		this.MixCheck_15 = new System.Windows.Forms.CheckBox();
		this.MixCheck_16 = new System.Windows.Forms.CheckBox();
		this.MixCheck_17 = new System.Windows.Forms.CheckBox();
		this.MixCheck_18 = new System.Windows.Forms.CheckBox();
		this.MixSlider_0 = new asUiCtrls.Slider();
		this.MixSlider_1 = new asUiCtrls.Slider();
		this.MixSlider_2 = new asUiCtrls.Slider();
		this.MixSlider_3 = new asUiCtrls.Slider();
		this.MixSlider_4 = new asUiCtrls.Slider();
		this.MixSlider_5 = new asUiCtrls.Slider();
		this.MixSlider_6 = new asUiCtrls.Slider();
		this.MixSlider_7 = new asUiCtrls.Slider();
		this.MixSlider_8 = new asUiCtrls.Slider();
		this.MixSlider_9 = new asUiCtrls.Slider();
		this.MixSlider_10 = new asUiCtrls.Slider();
		this.MixSlider_11 = new asUiCtrls.Slider();
		this.MixSlider_12 = new asUiCtrls.Slider();
		this.MixSlider_13 = new asUiCtrls.Slider();
		this.MixSlider_14 = new asUiCtrls.Slider();
		this.MixSlider_15 = new asUiCtrls.Slider();
		this.MixSlider_16 = new asUiCtrls.Slider();
		this.MixSlider_17 = new asUiCtrls.Slider();
		this.MixSlider_18 = new asUiCtrls.Slider();
		this.MixSlider_19 = new asUiCtrls.Slider();
		this.MixSlider_20 = new asUiCtrls.Slider();
		this.MixSlider_21 = new asUiCtrls.Slider();
		this.MixSlider_22 = new asUiCtrls.Slider();
		this.MixSlider_23 = new asUiCtrls.Slider();
		this.MixSlider_24 = new asUiCtrls.Slider();
		this.MixSlider_25 = new asUiCtrls.Slider();
		this.MixSlider_26 = new asUiCtrls.Slider();
		this.MixSlider_27 = new asUiCtrls.Slider();
		this.MixSlider_28 = new asUiCtrls.Slider();
		this.MixSlider_29 = new asUiCtrls.Slider();
		this.MixSlider_30 = new asUiCtrls.Slider();
		this.MixSlider_31 = new asUiCtrls.Slider();
		this.MixSlider_32 = new asUiCtrls.Slider();
		this.MixLabel_9 = new System.Windows.Forms.Label();
		this.MixLabel_8 = new System.Windows.Forms.Label();
		this.MixLabel_7 = new System.Windows.Forms.Label();
		this.MixLabel_6 = new System.Windows.Forms.Label();
		this.MixLabel_5 = new System.Windows.Forms.Label();
		this.MixLabel_4 = new System.Windows.Forms.Label();
		this.MixLabel_3 = new System.Windows.Forms.Label();
		this.MixLabel_2 = new System.Windows.Forms.Label();
		this.MixLabel_1 = new System.Windows.Forms.Label();
		this.MixLabel_0 = new System.Windows.Forms.Label();
		this.LabelTmp = new System.Windows.Forms.Label();
		this.MixLabel_10 = new System.Windows.Forms.Label();
		this.MixLabel_11 = new System.Windows.Forms.Label();
		this.MixLabel_12 = new System.Windows.Forms.Label();
		this.MixLabel_13 = new System.Windows.Forms.Label();
		this.MixLabel_14 = new System.Windows.Forms.Label();
		this.DXVolSlider = new asUiCtrls.Slider();
		this.DXVolLabel = new System.Windows.Forms.Label();
		this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
		this.SuspendLayout();
		// 
		// FrameMixLine
		// 
		this.FrameMixLine.Controls.Add(this.ComboAudioPort);
		this.FrameMixLine.Controls.Add(this.WindowsMixer);
		this.FrameMixLine.Controls.Add(this.FrameSrc);
		this.FrameMixLine.Controls.Add(this.DXVolSlider);
		this.FrameMixLine.Controls.Add(this.DXVolLabel);
		this.FrameMixLine.Location = new System.Drawing.Point(8, 0);
		this.FrameMixLine.Name = "FrameMixLine";
		this.FrameMixLine.Size = new System.Drawing.Size(567, 632);
		this.FrameMixLine.TabIndex = 0;
		this.FrameMixLine.Text = "";
		// 
		// ComboAudioPort
		// 
		this.ComboAudioPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.ComboAudioPort.Location = new System.Drawing.Point(5, 16);
		this.ComboAudioPort.Name = "ComboAudioPort";
		this.ComboAudioPort.Size = new System.Drawing.Size(245, 19);
		this.ComboAudioPort.TabIndex = 71;
		this.ComboAudioPort.Text = "";
		this.ComboAudioPort.SelectedIndexChanged += new System.EventHandler(this.ComboAudioPort_SelectedIndexChanged);
		// 
		// WindowsMixer
		// 
		this.WindowsMixer.Location = new System.Drawing.Point(259, 16);
		this.WindowsMixer.Name = "WindowsMixer";
		this.WindowsMixer.Size = new System.Drawing.Size(108, 25);
		this.WindowsMixer.TabIndex = 70;
		this.WindowsMixer.Text = "Windows Mixer...";
		this.ToolTip1.SetToolTip(this.WindowsMixer, "Show the Windows view of your soundcard\'s mixer.  Hide Anvil Studio\'s view of you" +
				"r soundcard\'s mixer.");
		this.WindowsMixer.Click += new System.EventHandler(this.WindowsMixer_Click);
		// 
		// FrameSrc
		// 
		this.FrameSrc.Controls.Add(this.MixCheck_13);
		this.FrameSrc.Controls.Add(this.MixCheck_12);
		this.FrameSrc.Controls.Add(this.MixCheck_11);
		this.FrameSrc.Controls.Add(this.MixCheck_10);
		this.FrameSrc.Controls.Add(this.MixCheck_9);
		this.FrameSrc.Controls.Add(this.MixCheck_8);
		this.FrameSrc.Controls.Add(this.MixCheck_7);
		this.FrameSrc.Controls.Add(this.MixCheck_6);
		this.FrameSrc.Controls.Add(this.MixCheck_5);
		this.FrameSrc.Controls.Add(this.MixCheck_4);
		this.FrameSrc.Controls.Add(this.MixCheck_3);
		this.FrameSrc.Controls.Add(this.MixCheck_2);
		this.FrameSrc.Controls.Add(this.MixCheck_0);
		this.FrameSrc.Controls.Add(this.MixCheck_1);
		this.FrameSrc.Controls.Add(this.MixCheck_14);
		this.FrameSrc.Controls.Add(this.MixCheck_15);
		this.FrameSrc.Controls.Add(this.MixCheck_16);
		this.FrameSrc.Controls.Add(this.MixCheck_17);
		this.FrameSrc.Controls.Add(this.MixCheck_18);
		this.FrameSrc.Controls.Add(this.MixSlider_0);
		this.FrameSrc.Controls.Add(this.MixSlider_1);
		this.FrameSrc.Controls.Add(this.MixSlider_2);
		this.FrameSrc.Controls.Add(this.MixSlider_3);
		this.FrameSrc.Controls.Add(this.MixSlider_4);
		this.FrameSrc.Controls.Add(this.MixSlider_5);
		this.FrameSrc.Controls.Add(this.MixSlider_6);
		this.FrameSrc.Controls.Add(this.MixSlider_7);
		this.FrameSrc.Controls.Add(this.MixSlider_8);
		this.FrameSrc.Controls.Add(this.MixSlider_9);
		this.FrameSrc.Controls.Add(this.MixSlider_10);
		this.FrameSrc.Controls.Add(this.MixSlider_11);
		this.FrameSrc.Controls.Add(this.MixSlider_12);
		this.FrameSrc.Controls.Add(this.MixSlider_13);
		this.FrameSrc.Controls.Add(this.MixSlider_14);
		this.FrameSrc.Controls.Add(this.MixSlider_15);
		this.FrameSrc.Controls.Add(this.MixSlider_16);
		this.FrameSrc.Controls.Add(this.MixSlider_17);
		this.FrameSrc.Controls.Add(this.MixSlider_18);
		this.FrameSrc.Controls.Add(this.MixSlider_19);
		this.FrameSrc.Controls.Add(this.MixSlider_20);
		this.FrameSrc.Controls.Add(this.MixSlider_21);
		this.FrameSrc.Controls.Add(this.MixSlider_22);
		this.FrameSrc.Controls.Add(this.MixSlider_23);
		this.FrameSrc.Controls.Add(this.MixSlider_24);
		this.FrameSrc.Controls.Add(this.MixSlider_25);
		this.FrameSrc.Controls.Add(this.MixSlider_26);
		this.FrameSrc.Controls.Add(this.MixSlider_27);
		this.FrameSrc.Controls.Add(this.MixSlider_28);
		this.FrameSrc.Controls.Add(this.MixSlider_29);
		this.FrameSrc.Controls.Add(this.MixSlider_30);
		this.FrameSrc.Controls.Add(this.MixSlider_31);
		this.FrameSrc.Controls.Add(this.MixSlider_32);
		this.FrameSrc.Controls.Add(this.MixLabel_9);
		this.FrameSrc.Controls.Add(this.MixLabel_8);
		this.FrameSrc.Controls.Add(this.MixLabel_7);
		this.FrameSrc.Controls.Add(this.MixLabel_6);
		this.FrameSrc.Controls.Add(this.MixLabel_5);
		this.FrameSrc.Controls.Add(this.MixLabel_4);
		this.FrameSrc.Controls.Add(this.MixLabel_3);
		this.FrameSrc.Controls.Add(this.MixLabel_2);
		this.FrameSrc.Controls.Add(this.MixLabel_1);
		this.FrameSrc.Controls.Add(this.MixLabel_0);
		this.FrameSrc.Controls.Add(this.LabelTmp);
		this.FrameSrc.Controls.Add(this.MixLabel_10);
		this.FrameSrc.Controls.Add(this.MixLabel_11);
		this.FrameSrc.Controls.Add(this.MixLabel_12);
		this.FrameSrc.Controls.Add(this.MixLabel_13);
		this.FrameSrc.Controls.Add(this.MixLabel_14);
		this.FrameSrc.Location = new System.Drawing.Point(8, 49);
		this.FrameSrc.Name = "FrameSrc";
		this.FrameSrc.Size = new System.Drawing.Size(357, 574);
		this.FrameSrc.TabIndex = 1;
		this.FrameSrc.Text = "";
		// 
		// MixCheck_13
		// 
		this.MixCheck_13.Location = new System.Drawing.Point(89, 235);
		this.MixCheck_13.Name = "MixCheck_13";
		this.MixCheck_13.TabIndex = 20;
		// 
		// MixCheck_12
		// 
		this.MixCheck_12.Location = new System.Drawing.Point(89, 218);
		this.MixCheck_12.Name = "MixCheck_12";
		this.MixCheck_12.TabIndex = 19;
		// 
		// MixCheck_11
		// 
		this.MixCheck_11.Location = new System.Drawing.Point(89, 202);
		this.MixCheck_11.Name = "MixCheck_11";
		this.MixCheck_11.TabIndex = 18;
		// 
		// MixCheck_10
		// 
		this.MixCheck_10.Location = new System.Drawing.Point(89, 186);
		this.MixCheck_10.Name = "MixCheck_10";
		this.MixCheck_10.TabIndex = 17;
		// 
		// MixCheck_9
		// 
		this.MixCheck_9.Location = new System.Drawing.Point(89, 170);
		this.MixCheck_9.Name = "MixCheck_9";
		this.MixCheck_9.TabIndex = 16;
		// 
		// MixCheck_8
		// 
		this.MixCheck_8.Location = new System.Drawing.Point(89, 154);
		this.MixCheck_8.Name = "MixCheck_8";
		this.MixCheck_8.TabIndex = 15;
		// 
		// MixCheck_7
		// 
		this.MixCheck_7.Location = new System.Drawing.Point(89, 138);
		this.MixCheck_7.Name = "MixCheck_7";
		this.MixCheck_7.TabIndex = 14;
		// 
		// MixCheck_6
		// 
		this.MixCheck_6.Location = new System.Drawing.Point(89, 121);
		this.MixCheck_6.Name = "MixCheck_6";
		this.MixCheck_6.TabIndex = 13;
		// 
		// MixCheck_5
		// 
		this.MixCheck_5.Location = new System.Drawing.Point(89, 105);
		this.MixCheck_5.Name = "MixCheck_5";
		this.MixCheck_5.TabIndex = 12;
		// 
		// MixCheck_4
		// 
		this.MixCheck_4.Location = new System.Drawing.Point(89, 89);
		this.MixCheck_4.Name = "MixCheck_4";
		this.MixCheck_4.TabIndex = 11;
		// 
		// MixCheck_3
		// 
		this.MixCheck_3.Location = new System.Drawing.Point(89, 73);
		this.MixCheck_3.Name = "MixCheck_3";
		this.MixCheck_3.TabIndex = 10;
		// 
		// MixCheck_2
		// 
		this.MixCheck_2.Location = new System.Drawing.Point(89, 57);
		this.MixCheck_2.Name = "MixCheck_2";
		this.MixCheck_2.TabIndex = 9;
		// 
		// MixCheck_0
		// 
		this.MixCheck_0.Location = new System.Drawing.Point(89, 24);
		this.MixCheck_0.Name = "MixCheck_0";
		this.MixCheck_0.TabIndex = 8;
		// 
		// MixCheck_1
		// 
		this.MixCheck_1.Location = new System.Drawing.Point(89, 40);
		this.MixCheck_1.Name = "MixCheck_1";
		this.MixCheck_1.TabIndex = 7;
		// 
		// MixCheck_14
		// 
		this.MixCheck_14.Location = new System.Drawing.Point(89, 251);
		this.MixCheck_14.Name = "MixCheck_14";
		this.MixCheck_14.TabIndex = 6;
		// 
		// MixCheck_15
		// 
		this.MixCheck_15.Location = new System.Drawing.Point(89, 267);
		this.MixCheck_15.Name = "MixCheck_15";
		this.MixCheck_15.TabIndex = 5;
		// 
		// MixCheck_16
		// 
		this.MixCheck_16.Location = new System.Drawing.Point(89, 283);
		this.MixCheck_16.Name = "MixCheck_16";
		this.MixCheck_16.TabIndex = 4;
		// 
		// MixCheck_17
		// 
		this.MixCheck_17.Location = new System.Drawing.Point(89, 299);
		this.MixCheck_17.Name = "MixCheck_17";
		this.MixCheck_17.TabIndex = 3;
		// 
		// MixCheck_18
		// 
		this.MixCheck_18.Location = new System.Drawing.Point(89, 316);
		this.MixCheck_18.Name = "MixCheck_18";
		this.MixCheck_18.TabIndex = 2;
		// 
		// MixSlider_0
		// 
		this.MixSlider_0.Location = new System.Drawing.Point(202, 24);
		this.MixSlider_0.Name = "MixSlider_0";
		this.MixSlider_0.TabIndex = 21;
		// 
		// MixSlider_1
		// 
		this.MixSlider_1.Location = new System.Drawing.Point(202, 40);
		this.MixSlider_1.Name = "MixSlider_1";
		this.MixSlider_1.TabIndex = 22;
		// 
		// MixSlider_2
		// 
		this.MixSlider_2.Location = new System.Drawing.Point(202, 57);
		this.MixSlider_2.Name = "MixSlider_2";
		this.MixSlider_2.TabIndex = 23;
		// 
		// MixSlider_3
		// 
		this.MixSlider_3.Location = new System.Drawing.Point(202, 73);
		this.MixSlider_3.Name = "MixSlider_3";
		this.MixSlider_3.TabIndex = 24;
		// 
		// MixSlider_4
		// 
		this.MixSlider_4.Location = new System.Drawing.Point(202, 89);
		this.MixSlider_4.Name = "MixSlider_4";
		this.MixSlider_4.TabIndex = 25;
		// 
		// MixSlider_5
		// 
		this.MixSlider_5.Location = new System.Drawing.Point(202, 105);
		this.MixSlider_5.Name = "MixSlider_5";
		this.MixSlider_5.TabIndex = 26;
		// 
		// MixSlider_6
		// 
		this.MixSlider_6.Location = new System.Drawing.Point(202, 121);
		this.MixSlider_6.Name = "MixSlider_6";
		this.MixSlider_6.TabIndex = 27;
		// 
		// MixSlider_7
		// 
		this.MixSlider_7.Location = new System.Drawing.Point(202, 138);
		this.MixSlider_7.Name = "MixSlider_7";
		this.MixSlider_7.TabIndex = 28;
		// 
		// MixSlider_8
		// 
		this.MixSlider_8.Location = new System.Drawing.Point(202, 154);
		this.MixSlider_8.Name = "MixSlider_8";
		this.MixSlider_8.TabIndex = 29;
		// 
		// MixSlider_9
		// 
		this.MixSlider_9.Location = new System.Drawing.Point(202, 170);
		this.MixSlider_9.Name = "MixSlider_9";
		this.MixSlider_9.TabIndex = 30;
		// 
		// MixSlider_10
		// 
		this.MixSlider_10.Location = new System.Drawing.Point(202, 186);
		this.MixSlider_10.Name = "MixSlider_10";
		this.MixSlider_10.TabIndex = 31;
		// 
		// MixSlider_11
		// 
		this.MixSlider_11.Location = new System.Drawing.Point(202, 202);
		this.MixSlider_11.Name = "MixSlider_11";
		this.MixSlider_11.TabIndex = 32;
		// 
		// MixSlider_12
		// 
		this.MixSlider_12.Location = new System.Drawing.Point(202, 218);
		this.MixSlider_12.Name = "MixSlider_12";
		this.MixSlider_12.TabIndex = 33;
		// 
		// MixSlider_13
		// 
		this.MixSlider_13.Location = new System.Drawing.Point(202, 235);
		this.MixSlider_13.Name = "MixSlider_13";
		this.MixSlider_13.TabIndex = 34;
		// 
		// MixSlider_14
		// 
		this.MixSlider_14.Location = new System.Drawing.Point(202, 251);
		this.MixSlider_14.Name = "MixSlider_14";
		this.MixSlider_14.TabIndex = 35;
		// 
		// MixSlider_15
		// 
		this.MixSlider_15.Location = new System.Drawing.Point(202, 267);
		this.MixSlider_15.Name = "MixSlider_15";
		this.MixSlider_15.TabIndex = 36;
		// 
		// MixSlider_16
		// 
		this.MixSlider_16.Location = new System.Drawing.Point(202, 283);
		this.MixSlider_16.Name = "MixSlider_16";
		this.MixSlider_16.TabIndex = 37;
		// 
		// MixSlider_17
		// 
		this.MixSlider_17.Location = new System.Drawing.Point(202, 299);
		this.MixSlider_17.Name = "MixSlider_17";
		this.MixSlider_17.TabIndex = 38;
		// 
		// MixSlider_18
		// 
		this.MixSlider_18.Location = new System.Drawing.Point(202, 316);
		this.MixSlider_18.Name = "MixSlider_18";
		this.MixSlider_18.TabIndex = 39;
		// 
		// MixSlider_19
		// 
		this.MixSlider_19.Location = new System.Drawing.Point(202, 332);
		this.MixSlider_19.Name = "MixSlider_19";
		this.MixSlider_19.TabIndex = 40;
		// 
		// MixSlider_20
		// 
		this.MixSlider_20.Location = new System.Drawing.Point(202, 348);
		this.MixSlider_20.Name = "MixSlider_20";
		this.MixSlider_20.TabIndex = 41;
		// 
		// MixSlider_21
		// 
		this.MixSlider_21.Location = new System.Drawing.Point(202, 364);
		this.MixSlider_21.Name = "MixSlider_21";
		this.MixSlider_21.TabIndex = 42;
		// 
		// MixSlider_22
		// 
		this.MixSlider_22.Location = new System.Drawing.Point(202, 380);
		this.MixSlider_22.Name = "MixSlider_22";
		this.MixSlider_22.TabIndex = 43;
		// 
		// MixSlider_23
		// 
		this.MixSlider_23.Location = new System.Drawing.Point(202, 396);
		this.MixSlider_23.Name = "MixSlider_23";
		this.MixSlider_23.TabIndex = 44;
		// 
		// MixSlider_24
		// 
		this.MixSlider_24.Location = new System.Drawing.Point(202, 413);
		this.MixSlider_24.Name = "MixSlider_24";
		this.MixSlider_24.TabIndex = 45;
		// 
		// MixSlider_25
		// 
		this.MixSlider_25.Location = new System.Drawing.Point(202, 429);
		this.MixSlider_25.Name = "MixSlider_25";
		this.MixSlider_25.TabIndex = 46;
		// 
		// MixSlider_26
		// 
		this.MixSlider_26.Location = new System.Drawing.Point(202, 445);
		this.MixSlider_26.Name = "MixSlider_26";
		this.MixSlider_26.TabIndex = 47;
		// 
		// MixSlider_27
		// 
		this.MixSlider_27.Location = new System.Drawing.Point(202, 461);
		this.MixSlider_27.Name = "MixSlider_27";
		this.MixSlider_27.TabIndex = 48;
		// 
		// MixSlider_28
		// 
		this.MixSlider_28.Location = new System.Drawing.Point(202, 477);
		this.MixSlider_28.Name = "MixSlider_28";
		this.MixSlider_28.TabIndex = 49;
		// 
		// MixSlider_29
		// 
		this.MixSlider_29.Location = new System.Drawing.Point(202, 493);
		this.MixSlider_29.Name = "MixSlider_29";
		this.MixSlider_29.TabIndex = 50;
		// 
		// MixSlider_30
		// 
		this.MixSlider_30.Location = new System.Drawing.Point(202, 510);
		this.MixSlider_30.Name = "MixSlider_30";
		this.MixSlider_30.TabIndex = 51;
		// 
		// MixSlider_31
		// 
		this.MixSlider_31.Location = new System.Drawing.Point(202, 526);
		this.MixSlider_31.Name = "MixSlider_31";
		this.MixSlider_31.TabIndex = 52;
		// 
		// MixSlider_32
		// 
		this.MixSlider_32.Location = new System.Drawing.Point(202, 542);
		this.MixSlider_32.Name = "MixSlider_32";
		this.MixSlider_32.TabIndex = 53;
		// 
		// MixLabel_9
		// 
		this.MixLabel_9.Location = new System.Drawing.Point(8, 243);
		this.MixLabel_9.Name = "MixLabel_9";
		this.MixLabel_9.TabIndex = 69;
		// 
		// MixLabel_8
		// 
		this.MixLabel_8.Location = new System.Drawing.Point(8, 218);
		this.MixLabel_8.Name = "MixLabel_8";
		this.MixLabel_8.TabIndex = 68;
		// 
		// MixLabel_7
		// 
		this.MixLabel_7.Location = new System.Drawing.Point(8, 194);
		this.MixLabel_7.Name = "MixLabel_7";
		this.MixLabel_7.TabIndex = 67;
		// 
		// MixLabel_6
		// 
		this.MixLabel_6.Location = new System.Drawing.Point(8, 170);
		this.MixLabel_6.Name = "MixLabel_6";
		this.MixLabel_6.TabIndex = 66;
		// 
		// MixLabel_5
		// 
		this.MixLabel_5.Location = new System.Drawing.Point(8, 146);
		this.MixLabel_5.Name = "MixLabel_5";
		this.MixLabel_5.TabIndex = 65;
		// 
		// MixLabel_4
		// 
		this.MixLabel_4.Location = new System.Drawing.Point(8, 121);
		this.MixLabel_4.Name = "MixLabel_4";
		this.MixLabel_4.TabIndex = 64;
		// 
		// MixLabel_3
		// 
		this.MixLabel_3.Location = new System.Drawing.Point(8, 97);
		this.MixLabel_3.Name = "MixLabel_3";
		this.MixLabel_3.TabIndex = 63;
		// 
		// MixLabel_2
		// 
		this.MixLabel_2.Location = new System.Drawing.Point(8, 73);
		this.MixLabel_2.Name = "MixLabel_2";
		this.MixLabel_2.TabIndex = 62;
		// 
		// MixLabel_1
		// 
		this.MixLabel_1.Location = new System.Drawing.Point(8, 49);
		this.MixLabel_1.Name = "MixLabel_1";
		this.MixLabel_1.TabIndex = 61;
		// 
		// MixLabel_0
		// 
		this.MixLabel_0.Location = new System.Drawing.Point(8, 24);
		this.MixLabel_0.Name = "MixLabel_0";
		this.MixLabel_0.TabIndex = 60;
		// 
		// LabelTmp
		// 
		this.LabelTmp.AutoSize = true;
		this.LabelTmp.Location = new System.Drawing.Point(138, 283);
		this.LabelTmp.Name = "LabelTmp";
		this.LabelTmp.Size = new System.Drawing.Size(3, 13);
		this.LabelTmp.TabIndex = 59;
		this.LabelTmp.Text = "";
		// 
		// MixLabel_10
		// 
		this.MixLabel_10.Location = new System.Drawing.Point(8, 267);
		this.MixLabel_10.Name = "MixLabel_10";
		this.MixLabel_10.TabIndex = 58;
		// 
		// MixLabel_11
		// 
		this.MixLabel_11.Location = new System.Drawing.Point(8, 291);
		this.MixLabel_11.Name = "MixLabel_11";
		this.MixLabel_11.TabIndex = 57;
		// 
		// MixLabel_12
		// 
		this.MixLabel_12.Location = new System.Drawing.Point(8, 316);
		this.MixLabel_12.Name = "MixLabel_12";
		this.MixLabel_12.TabIndex = 56;
		// 
		// MixLabel_13
		// 
		this.MixLabel_13.Location = new System.Drawing.Point(8, 340);
		this.MixLabel_13.Name = "MixLabel_13";
		this.MixLabel_13.TabIndex = 55;
		// 
		// MixLabel_14
		// 
		this.MixLabel_14.Location = new System.Drawing.Point(8, 364);
		this.MixLabel_14.Name = "MixLabel_14";
		this.MixLabel_14.TabIndex = 54;
		// 
		// DXVolSlider
		// 
		this.DXVolSlider.Location = new System.Drawing.Point(445, 21);
		this.DXVolSlider.Name = "DXVolSlider";
		this.DXVolSlider.Size = new System.Drawing.Size(81, 17);
		this.DXVolSlider.TabIndex = 72;
		this.DXVolSlider.Visible = false;
		this.DXVolSlider.Scroll += new System.Windows.Forms.ScrollEventHandler(this.DXVolSlider_Scroll);
		// 
		// DXVolLabel
		// 
		this.DXVolLabel.Location = new System.Drawing.Point(380, 21);
		this.DXVolLabel.Name = "DXVolLabel";
		this.DXVolLabel.Size = new System.Drawing.Size(66, 17);
		this.DXVolLabel.TabIndex = 73;
		this.DXVolLabel.Text = "DirectX Vol:";
		this.DXVolLabel.Visible = false;
		// 
		// Mxline
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(791, 641);
		this.Controls.Add(this.FrameMixLine);
		this.ControlBox = false;
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "Mxline";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
		this.Text = "";
		this.FrameSrc.ResumeLayout(false);
		this.DXVolSlider.ResumeLayout(false);
		this.FrameMixLine.ResumeLayout(false);
		this.ResumeLayout(false);
		this.PerformLayout();

	}
	#endregion

	/// <summary>
	/// The request is dropped while the mixer is disabled; the new state only takes effect on the
	/// next Layout call.
	/// </summary>
	public static void SetViewState(sbyte iView)
	// Set our view state to iView
		{
		if (MxlineUtil.IsDisabled())
			return;

		s_mxlineViewState = iView;
		}

	public static sbyte GetViewState()
	// Return our view state
		{
		return s_mxlineViewState;
		}

	/// <summary>
	/// Tells the page manager that this form is gone before normal close handling runs.
	/// </summary>
	protected override void OnFormClosed(FormClosedEventArgs e)
		{
		PageMgr.FormIsUnloaded((int)mpfidMx1.fidMx1);
		base.OnFormClosed(e);
		}

	/// <summary>
	/// A show request is ignored while the height is zero, which is how a layout with nothing to
	/// show leaves the form; if both flags are set, the hide is applied last and wins.
	/// </summary>
	public override bool ShowHide(int flags)
		{
		if ((flags & (int)mpmshMsg.SCEN_SHOW) != 0 && this.Height > 0)
			Visible = true;
		if ((flags & (int)mpmshMsg.SCEN_HIDE) != 0)
			Visible = false;
		return true;
		}

	/// <summary>
	/// Keeps the inner frame 7 pixels narrower than its outer frame, which is itself 7 pixels
	/// narrower than the client area.
	/// </summary>
	public override void Resized()
	// Called as part of MDI layout
		{
		FrameMixLine.Width = UiCtrl.ClientWidth(this) - 7;
		FrameSrc.Width = FrameMixLine.Width - 7;
		}

	/// <summary>
	/// Indices 0..UB_MUX_MAX map to the mix sliders; null is returned for any other index, or when
	/// the arrays are not built yet.
	/// </summary>
	public asUiCtrls.Slider GetSlider(int iCtrl)
	// Return the slider associated with ctrl id, iCtrl
		{
		if (iCtrl >= 0 && iCtrl <= UB_MUX_MAX && m_rgMixSlider != null)
			return m_rgMixSlider[iCtrl];

		if (iCtrl == UB_MUX_MAX + 1)
		// The DirectX volume slider follows the mixer's sliders
			return DXVolSlider;

		return null;
		}

	/// <summary>
	/// Rebuilds the whole panel for the current view state and returns the form height it set; it
	/// returns 0, with nothing rebuilt, when the view state is 0.
	/// </summary>
	public int Layout()
		{
		Profile.FuncEnter((int)mpfnmFunctionNames.fnmMxline_Layout);
		int y, iSlider, iCheck, iLabel;
		int yNextTab = 0;
		bool fIgnoreEventsSav = m_fIgnoreEvents;

		// Every widget is hidden and its column byte cleared first, so a previous line's controls
		// cannot leak into the new layout.
		if (s_mxlineViewState != 0)
			{
			// First hide all our controls...
			for (iLabel = 0; iLabel < MixLabel_COUNT; iLabel++)
				{
				UiCtrl.SetCtrlCaption(m_rgMixLabel[iLabel], "");
				m_rgMixLabel[iLabel].Visible = false;
				}

			for (iSlider = 0; iSlider < MixSlider_COUNT; iSlider++)
				{
				m_rgMixSlider[iSlider].Visible = false;
				// Keeps only the control index in the Tag; AddMlCtrls ORs in a new column number
				// later.
				m_rgMixSlider[iSlider].Tag = (int)m_rgMixSlider[iSlider].Tag & 0xff;
				}

			for (iCheck = 0; iCheck < MixCheck_COUNT; iCheck++)
				{
				// The high byte of the check box tag is used to distinguish different layout columns.
				m_rgMixCheck[iCheck].Tag = (int)m_rgMixCheck[iCheck].Tag & 0xff;
				m_rgMixCheck[iCheck].Visible = false;
				}

			m_cLabelsVisible = 0;
			m_cSlidersVisible = 0;
			m_cChecksVisible = 0;
			m_mxlineCur = null;
			// The state check runs again after this, so a disabled mixer resets the state to 0 and
			// leaves the panel empty.
			if (MxlineUtil.IsDisabled())
				s_mxlineViewState = 0;

			if (s_mxlineViewState != 0)
				{
				// We have a new ml line to worry about..
				int iPort;

				// Any state other than playback is treated as recording here.
				if (s_mxlineViewState == (int)mpfidMx1.fidMx1_Play)
					{
					// ..on the playback side

					Localize1.SetCtrlCaptionIds(FrameMixLine, (int)mpmpzzididFrame.idFrame_Mx1_PlaybackDevices);
					Localize1.SetCtrlCaptionIds(FrameSrc, (int)mpmpzzididFrame.idFrame_Mx1_AudioSources);
						
					m_fIgnoreEvents = true;
					// Filling and selecting the combo would otherwise fire
					// ComboAudioPort_SelectedIndexChanged, which would change the device and call
					// Layout again.
					Wvm.FillWavePortOutCombo(ComboAudioPort, 1);
					iPort = Wvm.WaveDevIdOut();
					UiCtrl.SetListIndexOfItemData(ComboAudioPort, iPort);
					m_fIgnoreEvents = fIgnoreEventsSav;

					// A negative port means no output device is selected, so no mixer line is
					// opened and the source frame stays hidden.
					if (iPort >= 0)
						m_mxlineCur = MxlineUtil.PlaybackControl();
					}
				else
					{
					// ..on the recording side

					Localize1.SetCtrlCaptionIds(FrameMixLine, (int)mpmpzzididFrame.idFrame_Mx1_RecordingInputsNTracks);
					Localize1.SetCtrlCaptionIds(FrameSrc, (int)mpmpzzididFrame.idFrame_Mx1_AudioInput);

					m_fIgnoreEvents = true;
					Wvm.FillWavePortInCombo(ComboAudioPort, 1);

					int iTrk = Core.TrackActive();
					// A recording line is only opened while an active track index is in range;
					// otherwise m_mxlineCur stays null.
					if ((iTrk > 0) && (iTrk <= ((ITracks)g.Tracks).Count()))
						{
						int iDevWaveIn = m_iDevWaveInUserSelected;
						if (iDevWaveIn == Int32.MaxValue)
						// This is the initial use of this dialog, and nothing specific has been selected yet.
							{
							iDevWaveIn = -1;
							if (TrkUtil.TrackKind(iTrk) == (int)mpiTrackKindsTKIND.TKIND_Audio)
								iDevWaveIn = TrkUtil.TrackWaveDevIn(iTrk);
			
							// Falls back step by step: the active audio track's input device, then
							// the first sample's input device, then the global input device.
							if (iDevWaveIn == -1 && SampleMgr.SampleCount() > 0)
								iDevWaveIn = ((iWave)Wvm.g_rgWave[Wvm.g_iwaveSample0]).GetDevIdIn();
			
							if (iDevWaveIn == -1)
								iDevWaveIn = Wvm.WaveDevIdIn();
							}
					
						// The combo shows the chosen device even when it came from a fallback, but
						// m_iDevWaveInUserSelected changes only when the user picks in the combo.
						UiCtrl.SetListIndexOfItemData(ComboAudioPort, iDevWaveIn);

						m_fIgnoreEvents = fIgnoreEventsSav;
						if (iDevWaveIn >= 0)
							m_mxlineCur = MxlineUtil.AudioSrc((int)mpCtrlKindCTLKIND.CTLKIND_Slice, Wvm.MixerDevIdOfWaveInOut(iDevWaveIn, true));
						}
					}

				// Widths follow the form width and are scaled for the display DPI.
				FrameMixLine.Width = this.Width - MDI.ScaleX(15);

				FrameSrc.Visible = m_mxlineCur != null;
				FrameSrc.Left = 3;
				FrameSrc.Width = this.Width - MDI.ScaleX(20);

				m_fIgnoreEvents = true;
				if (m_mxlineCur != null)
				// Build the controls from the muxers and sources...
					{
					yNextTab = MDI.ScaleY(17);		// Start at the top of FrameSrc

					m_iCtrlMixer = -1;
					int iCtrl;
					// First pass over the line's controls: the mux table and current mux value
					// must exist before AddMlCtrls decides which "Selected" box is checked. Only
					// the first mux or multi-select control found is used.
					for (iCtrl = 0; iCtrl < m_mxlineCur.Controls; iCtrl++)
					// Need to set up m_iCtrlMixer and m_mpMuxToSrc first...
						{
						IMixCtrl mct = m_mxlineCur.GetCtrl((short)iCtrl, out y);
						if (y != 0)
							ErrMgr.DebugAssertFalseUlc(8725);
						else if (MxlineUtil.IsMuxCtrl(mct) || MxlineUtil.IsMultiSelectMixerCtrl(mct))
							{
							m_iCtrlMixer = iCtrl;
							m_fMultiSelectMixer = MxlineUtil.IsMultiSelectMixerCtrl(mct);
							// The value is read for channel 0; the call's status goes into y and
							// is only logged.
							y = mct.GetIntValue(0, out m_iMuxVal);

							LogUtil1.LogEntryCoded((int)mpmpliiLogInfoIds.liiMxline_InitL1, 1, mct.Name, m_iCtrlMixer, m_fMultiSelectMixer, m_iMuxVal, y);
							// Fills m_mpMuxToSrc so that a mux value maps to the index of the
							// source it selects.
							MxlineUtil.MixlineBuildMpMuxToSrc(m_mxlineCur, m_iCtrlMixer, m_mpMuxToSrc);
							if (Profile.IsLoggingActive())
								for (int iMux = 0; iMux < 8; iMux++)
									LogUtil1.LogEntryCoded((int)mpmpliiLogInfoIds.liiMxline_InitL1, 2, iMux, m_mpMuxToSrc[iMux]);
							break;	// Exit loop, no need to go any further...
							}
						}

					// The line itself only gets a row when it has a control other than the mixer
					// control, e.g. a line whose only control is the mux gets no row of its own.
					if ((m_iCtrlMixer == -1) && (m_mxlineCur.Controls > 0) ||
						(m_iCtrlMixer != -1) && (m_mxlineCur.Controls > 1))
					// Add controls for the mixer's source channel itself, i.e. 
					// add a label and controls for this mixer's abstract input bus.
						AddMlCtrls(-1, m_mxlineCur, ref yNextTab);

					// Add controls for the source channels which enter this mixer...
					for (int iSrc = 0; iSrc < m_mxlineCur.Connections; iSrc++)
						{
						// A failing source lookup ends the loop, so later sources get no rows.
						IMixLine mxl = m_mxlineCur.Source((short)iSrc, out y);
						if (y != 0)
							break;

						AddMlCtrls(iSrc, mxl, ref yNextTab);
						}
					
					// Now properly layout the controls which we've made visible
					MxlineLayout();
					}

				// yNextTab now sits below the last row; the frames and the form grow to fit it,
				// with fixed scaled margins for the combo area above.
				FrameSrc.Height = yNextTab + 3;
				FrameMixLine.Height = MDI.ScaleY(53) + yNextTab;
				yNextTab = MDI.ScaleY(56) + yNextTab;
				// The returned value equals the height set here, which lets
				// ComboAudioPort_SelectedIndexChanged see whether the MDI layout must be redone.
				UiCtrl.SetCtrlHeight(this, yNextTab);
				}
			}

		// Restores the caller's flag, which may have been left true on a path above.
		m_fIgnoreEvents = fIgnoreEventsSav;
		Profile.FuncExit((int)mpfnmFunctionNames.fnmMxline_Layout);
		return yNextTab;
		}

	/// <summary>
	/// The slider is loaded from the current output volume before it becomes visible, so it never
	/// shows a stale position.
	/// </summary>
	public void ShowDXVol(bool fShow)
		{
		if (fShow)
		// We need to make sure the DX slider shows the real volume before showing it...
			{
			// The output volume is converted from the 0..127 scale into the user scale that the
			// slider uses.
			UiCtrl.SetCtrlValue(DXVolSlider, PageMgr.VolUserOfVol127(WOut.GetVolAudioOut(false)));
			if (AudSubsys.State() == (int)mpasasAudioSubsystemState.ASAS_ASIO)
				DXVolLabel.Text = "ASIO Vol:";
			else
				DXVolLabel.Text = "DirectX Vol:";
			}

		DXVolLabel.Visible = fShow;
		DXVolSlider.Visible = fShow;
		}

	/// <summary>
	/// Runs once after InitializeComponent: builds the index arrays, the per-control mapping arrays
	/// and scaled sizes, and wires one shared handler per control kind.
	/// </summary>
	private void AfterConstructed()
	// Create various animal's out of our ui controls.
		{
		m_rgMixLabel = new Label[MixLabel_COUNT];
		m_rgMixLabel[0] = MixLabel_0;
		m_rgMixLabel[1] = MixLabel_1;
		m_rgMixLabel[2] = MixLabel_2;
		m_rgMixLabel[3] = MixLabel_3;
		m_rgMixLabel[4] = MixLabel_4;
		m_rgMixLabel[5] = MixLabel_5;
		m_rgMixLabel[6] = MixLabel_6;
		m_rgMixLabel[7] = MixLabel_7;
		m_rgMixLabel[8] = MixLabel_8;
		m_rgMixLabel[9] = MixLabel_9;
		m_rgMixLabel[10] = MixLabel_10;
		m_rgMixLabel[11] = MixLabel_11;
		m_rgMixLabel[12] = MixLabel_12;
		m_rgMixLabel[13] = MixLabel_13;
		m_rgMixLabel[14] = MixLabel_14;

		m_rgMixCheck = new CheckBox[MixCheck_COUNT];
		m_rgMixCheck[0] = MixCheck_0;
		m_rgMixCheck[1] = MixCheck_1;
		m_rgMixCheck[2] = MixCheck_2;
		m_rgMixCheck[3] = MixCheck_3;
		m_rgMixCheck[4] = MixCheck_4;
		m_rgMixCheck[5] = MixCheck_5;
		m_rgMixCheck[6] = MixCheck_6;
		m_rgMixCheck[7] = MixCheck_7;
		m_rgMixCheck[8] = MixCheck_8;
		m_rgMixCheck[9] = MixCheck_9;
		m_rgMixCheck[10] = MixCheck_10;
		m_rgMixCheck[11] = MixCheck_11;
		m_rgMixCheck[12] = MixCheck_12;
		m_rgMixCheck[13] = MixCheck_13;
		m_rgMixCheck[14] = MixCheck_14;
		m_rgMixCheck[15] = MixCheck_15;
		m_rgMixCheck[16] = MixCheck_16;
		m_rgMixCheck[17] = MixCheck_17;
		m_rgMixCheck[18] = MixCheck_18;
			
		m_rgMixSlider = new asUiCtrls.Slider[MixSlider_COUNT];
		m_rgMixSlider[0] = MixSlider_0;
		m_rgMixSlider[1] = MixSlider_1;
		m_rgMixSlider[2] = MixSlider_2;
		m_rgMixSlider[3] = MixSlider_3;
		m_rgMixSlider[4] = MixSlider_4;
		m_rgMixSlider[5] = MixSlider_5;
		m_rgMixSlider[6] = MixSlider_6;
		m_rgMixSlider[7] = MixSlider_7;
		m_rgMixSlider[8] = MixSlider_8;
		m_rgMixSlider[9] = MixSlider_9;
		m_rgMixSlider[10] = MixSlider_10;
		m_rgMixSlider[11] = MixSlider_11;
		m_rgMixSlider[12] = MixSlider_12;
		m_rgMixSlider[13] = MixSlider_13;
		m_rgMixSlider[14] = MixSlider_14;
		m_rgMixSlider[15] = MixSlider_15;
		m_rgMixSlider[16] = MixSlider_16;
		m_rgMixSlider[17] = MixSlider_17;
		m_rgMixSlider[18] = MixSlider_18;
		m_rgMixSlider[19] = MixSlider_19;
		m_rgMixSlider[20] = MixSlider_20;
		m_rgMixSlider[21] = MixSlider_21;
		m_rgMixSlider[22] = MixSlider_22;
		m_rgMixSlider[23] = MixSlider_23;
		m_rgMixSlider[24] = MixSlider_24;
		m_rgMixSlider[25] = MixSlider_25;
		m_rgMixSlider[26] = MixSlider_26;
		m_rgMixSlider[27] = MixSlider_27;
		m_rgMixSlider[28] = MixSlider_28;
		m_rgMixSlider[29] = MixSlider_29;
		m_rgMixSlider[30] = MixSlider_30;
		m_rgMixSlider[31] = MixSlider_31;
		m_rgMixSlider[32] = MixSlider_32;

		m_rgMin = new int[MixSlider_COUNT];
		m_rgMax = new int[MixSlider_COUNT];
		m_rgSrcOfSlider = new int[MixSlider_COUNT];
		m_rgSrcOfCheck = new int[MixCheck_COUNT];
		m_rgCtrlOfSlider = new sbyte[MixSlider_COUNT];	// Index of control within mixer line source corresponding to this slider
		m_rgCtrlOfCheck = new sbyte[MixCheck_COUNT];
		m_rgChanOfSlider = new int[MixSlider_COUNT];	// Channel [left/right] of control for this slider.
		m_rgChanOfCheck = new int[MixCheck_COUNT];
		m_rgfMuxOfCheck = new sbyte[MixCheck_COUNT];
		m_mpMuxToSrc = new sbyte[UB_mpMuxToSrc + 1];	// indexed by mux val, gives src corresponding to that value

		int iLabel;
		// Do some things to all creations (at the moment, make reasonable sized destinations)...

		for (iLabel = 0; iLabel < MixLabel_COUNT; iLabel++)
			{
			Label ctrl = m_rgMixLabel[iLabel];
			ctrl.Size = MDI.ScaleSize(68, 17);
			ctrl.Text = "";
			ctrl.BackColor = System.Drawing.SystemColors.HighlightText;
			}

		int iCheck;
		for (iCheck = 0; iCheck < MixCheck_COUNT; iCheck++)
			{
			CheckBox ctrl = m_rgMixCheck[iCheck];
			ctrl.Size = MDI.ScaleSize(66, 17);
			ctrl.Text = "";
			// The Tag starts as the array index; Layout and AddMlCtrls keep this low byte and
			// change only the column byte above it.
			ctrl.Tag = iCheck;
			ctrl.Click += new System.EventHandler(MixCheck_Click);
			}

		int iSlider;
		for (iSlider = 0; iSlider < MixSlider_COUNT; iSlider++)
			{
			asUiCtrls.Slider ctrl = m_rgMixSlider[iSlider];
			ctrl.Size = MDI.ScaleSize(81, 17);
			// Sliders carry the same Tag layout as check boxes, with the index in the low byte.
			ctrl.Tag = iSlider;	
			ctrl.Scroll += new ScrollEventHandler(MixSlider_Scroll);
			ctrl.MouseDown += new MouseEventHandler(MixSlider_MouseDown);
			}

		// Starts each new form without a user-chosen recording device.
		m_iDevWaveInUserSelected = Int32.MaxValue;
		LocalizeGen.LocalizeForm(this);
		}

	/// <summary>
	/// Runs three passes over the line's controls (sliders, then mute/"Selected" checks, then other
	/// switches), giving each added widget the next column number in its Tag so MxlineLayout can
	/// align it with the same ordinal in other rows.
	/// </summary>
	private void AddMlCtrls(int iSrc, IMixLine ml, ref int yTop)
	// Add controls for the specified source of the mixer line...
	// Also build an array of control IDs for the associated check boxes.
	// iSrc is the index of the source to which we are to add controls.
	// ml is the line object corresponding to the iSrc index
	// yTop is the location to put the top of our new controls, and we return the
	// location to use for the next bunch of controls with it.
		{
		int  cxLabel;
		int  cyLabel, cySlider;
		int  iCol, c, x, sx, y;
		int  iCtrl;
		int  cCtrlSrc, iBase, yLeftSav;
		int  val;
		string s, s2;

		Profile.FuncEnter((int)mpfnmFunctionNames.fnmMxline_AddMlCtrls, iSrc);

		y = 1;		// Layout column of the next control
		val = 0;
		// cCtrlSrc is the last control index to visit.
		cCtrlSrc = ml.Controls - 1;

		// The extra index one past the source's real controls stands for the synthetic "Selected"
		// check that picks this source in the multiplexer.
		if (m_iCtrlMixer != -1 && iSrc != -1)
			cCtrlSrc++;		// Add on extra controls for the mixer itself

		yLeftSav = yTop;	// Location returned for the next bunch of controls
		// A line with no connections and no controls adds nothing and leaves yTop as it was.
		if (ml.Connections == 0 && cCtrlSrc < 0)
			{
			Profile.FuncExit((int)mpfnmFunctionNames.fnmMxline_AddMlCtrls);
			return;
			}

		// Vertical sliders get a narrow label width and taller rows; horizontal ones get a wide
		// label width and shorter rows.
		if (PageMgr.StyleOfCtlClass((int)mpCtlClassCLASS.CLASS_Slider) == (int)mpckKindCTLK.CTLK_Slider_Vertical)
		// Vertical Sliders
			{
			cxLabel = MDI.ScaleX(22);
			cySlider = MDI.ScaleY(22);
			}
		else
		// Regular Horizontal Sliders
			{
			cxLabel = MDI.ScaleX(67);
			cySlider = MDI.ScaleY(14);
			}

		iBase = m_cLabelsVisible;
		// The row only advances when a label is placed, so each source takes exactly one row whose
		// height is the larger of the label and slider heights plus 3.
		if (iBase < UB_MixLabel)
			{
			m_rgMixLabel[iBase].AutoSize = true;
			UiCtrl.SetCtrlCaption(m_rgMixLabel[m_cLabelsVisible], MxlineUtil.ComponentName(ml)); 
			ToolTip1.SetToolTip(m_rgMixLabel[m_cLabelsVisible], ml.Name);
			m_rgMixLabel[m_cLabelsVisible].Left = 7;
			m_rgMixLabel[m_cLabelsVisible].AutoSize = false;
			m_rgMixLabel[m_cLabelsVisible].Top = yTop;
			cyLabel = m_rgMixLabel[m_cLabelsVisible].Height;
			if (cySlider > cyLabel)
				cyLabel = cySlider;

			yLeftSav = cyLabel + yTop + 3;
			
			m_cLabelsVisible++;
			}

		// Start controls of next column at this x pos.
		sx = MDI.ScaleX(80);
		// With more than 4 controls, each control is read for all channels at once (channel -1)
		// and gets a single widget instead of one per channel.
		bool fBoost = ml.Controls > 4;

		// Three passes keep sliders to the left, mute and "Selected" checks next, and other
		// switches last within each row.
		for (iCol = 0; iCol < 3; iCol++)
			{
			for (iCtrl = 0; iCtrl <= cCtrlSrc; iCtrl++)
				{
				// For each ctrl in the mixer line source...
				IMixCtrl mct = ml.GetCtrl((short)iCtrl, out c);
				for (int iChan = 0; iChan < ml.Channels; iChan++)
				//  For each channel
					{
					// This is the synthetic index added above, not a real control of the source.
					if (iCtrl == cCtrlSrc && m_iCtrlMixer != -1 && iSrc != -1)
					// Create these controls for the muxer (i.e. the mixer object) associated with the source channel represented by iSrc
						{
						s = "Selected";
						s2 = s;
						// 0x10000 is the Boolean units value, so the units switch below handles
						// this entry as a check box.
						x = 0x10000;
						val = 0;
						if (m_fMultiSelectMixer)
						// Use radio buttons to select new source
							{
							ErrMgr.DebugAssertFalseUlc(4582);
							IMixCtrl mx = m_mxlineCur.GetCtrl((short)m_iCtrlMixer, out c);
							int iMuxVal = MxlineUtil.MpSrcToMux(m_mpMuxToSrc, iSrc);
							if (iMuxVal >= 0)
								{
								if (MxlineUtil.IsMultiSelectSrcSelected(mx, iMuxVal))
									val = 1;
								}
							}
						else
						// Use lists to select new source
							{
							// Single-select case: the box starts checked when the mux table maps
							// the current mux value to this source, e.g. mux value 2 with
							// m_mpMuxToSrc[2] == iSrc.
							int iVal = MxlineUtil.ValOfMuxOrMultiSelectCtrl(m_iMuxVal);
							if (iVal >= 0 && iVal <= UB_mpMuxToSrc)
								{
								if (iSrc == m_mpMuxToSrc[iVal])
									val = 1;

								LogUtil1.LogEntryCoded((int)mpmpliiLogInfoIds.liiMxline_InitL1, 3, m_iMuxVal, iSrc, iVal, m_mpMuxToSrc[iVal]);
								}
							}
						// Setting iChan to -1 makes the channel loop end after this entry, so only
						// one "Selected" box is added per source.
						iChan = -1;	// exit loop afterwards
						c = 0;		// good data
						}
					else
					// Create these controls for the source channel represented by iSrc
						{
						// With fBoost set, the channel becomes -1, which reads every channel at
						// once and ends the loop after one entry.
						if (fBoost)
							iChan = -1;

						x = mct.ControlType;
						s = mct.Name;
						s2 = mct.NameShort;
						if (s2 == "Microphone Boos")
						// Rename "Boost" to something else
							s2 = "Boost";

						// A nonzero status means this channel could not be read.
						c = mct.GetIntValue((short)iChan, out val);
						if (c != 0)
						// There was an error means no such channel, so try the
						// value for all channels at once...
							{
							// Only a channel 0 failure retries with all channels; a failure on a
							// later channel leaves c nonzero and the entry is skipped below.
							if (iChan == 0)
								{
								c = mct.GetIntValue((short)-1, out val);
								iChan = -1;
								}
							}
						}

					// Ignore unknown controls (e.g. that PCM control for playback lines).
					if (c == 0)
						{
						if (MxlineUtil.IsVolOrFaderCtrl(x))
						// Translate the meaningless volume/fader strings...
							s2 = TrkUtil.SZ_Volume;

						if (MxlineUtil.IsMuteCtrl(x))
						// Translate the meaningless mute strings...
							{
							s2 = SZ_CapMute;
							iChan = -1;
							}

						// On stereo lines, per-channel entries get " - Left" or " - Right" so
						// their captions and tooltips differ; entries read for all channels (iChan
						// -1) get no suffix.
						if (ml.Channels == 2)
						// Add onto the main label the channel, so similarly named
						// controls for each channel appear dif'ly...
							{
								if (iChan == 0)
								{
									s += " - Left";
									s2 += " - Left";
								}
								else if (iChan == 1)
								{
									s += " - Right";
									s2 += " - Right";
								}
							}

						// Numeric units become sliders and Boolean units become check boxes;
						// anything else only triggers a debug assert.
						switch (x & 0xff0000)	// Isolate the units bits
							{
							case 0x20000:	// Signed
							case 0x30000:	// Unsigned
							case 0x40000:	// Decibels
							case 0x50000:	// Percent
							// Meter and custom class controls are skipped even when their units
							// are numeric.
							switch (x & unchecked((int)0xf0000000))	// Isolate the control class
								{
								case 0x10000000:	// Meters
								case 0:				// Custom controls
									break;
								default:
									// Sliders are only added in pass 0 and only while the visible
									// count is below UB_MixSlider.
									if (iCol == CTRLSTYLE_Sliders && m_cSlidersVisible < UB_MixSlider)
										{
										m_rgSrcOfSlider[m_cSlidersVisible] = iSrc;
										m_rgCtrlOfSlider[m_cSlidersVisible] = (sbyte)iCtrl;
										m_rgChanOfSlider[m_cSlidersVisible] = iChan;

										//  ... Set dimensions ...
										m_rgMixSlider[m_cSlidersVisible].Height = cySlider;
										m_rgMixSlider[m_cSlidersVisible].Left = MDI.ScaleX(33) + sx + cxLabel;
										UiCtrl.SetCtrlWidth(m_rgMixSlider[m_cSlidersVisible], cxLabel);
										// Left and sx are provisional; MxlineLayout later sets
										// Left from the column number.
										sx += MDI.ScaleX(133) + cxLabel;

										//  ... Set caption, show status, etc. ...
										ToolTip1.SetToolTip(m_rgMixSlider[m_cSlidersVisible], s);
							
										m_rgMixSlider[m_cSlidersVisible].Maximum = MIX_SLIDER_MAX_VAL;
										m_rgMixSlider[m_cSlidersVisible].Minimum = MIX_SLIDER_MIN_VAL;
										m_rgMin[m_cSlidersVisible] = mct.Min;
										m_rgMax[m_cSlidersVisible] = mct.Max;
										// Records the control's own range first, because
										// SetSliderVal needs m_rgMin and m_rgMax to scale val onto
										// 0..200.
										SetSliderVal(m_cSlidersVisible, val);
							
										//  ... Set position fully (MxlineLayout handles the visibility of sliders) ...
										m_rgMixSlider[m_cSlidersVisible].Top = yTop;
										// y is the column number within this row; it starts at 1
										// and is ORed into the Tag's second byte.
										m_rgMixSlider[m_cSlidersVisible].Tag = (int)m_rgMixSlider[m_cSlidersVisible].Tag | (y << 8);
										y++;
										m_cSlidersVisible++;
										}
									break;
								}
							break;
							case 0x10000:	// Boolean
							// Checks are added only in passes 1 and 2 and only while the visible
							// count is below UB_MixCheck.
							if (iCol < CTRLSTYLE_MuteSelected || m_cChecksVisible >= UB_MixCheck)
							// No room to add these pairs of controls..
								break;

							m_rgfMuxOfCheck[m_cChecksVisible] = 0;	// initialize..

							// Only the first check of the whole panel gets this caption, and only
							// when its full name contains "Master".
							if (m_cChecksVisible == 0 && s.IndexOf("Master") >= 0)
							// For the Master channel's switch (i.e. Mute switch), say "Mute All" instead of "Mute Master"
								s2 = "Mute All";
	
							bool fIsMute;
							bool fIsMuxCtrl;
							fIsMute = MxlineUtil.IsMuteCtrl(x);
							if (iSrc != -1 && m_iCtrlMixer != -1 && iCtrl == cCtrlSrc)
								fIsMuxCtrl = true;
							else
								fIsMuxCtrl = false;

							// Pass 1 keeps only mute and "Selected" switches; pass 2 keeps the
							// rest, except the line's own mux control on the line row (iSrc ==
							// -1), which the "Selected" boxes already represent.
							if (iCol == CTRLSTYLE_MuteSelected)
								{
								if (!fIsMute && !fIsMuxCtrl)
									break;
								}
							else
								{
								bool fOtherSwitch = true;
								if (fIsMute || fIsMuxCtrl)
									fOtherSwitch = false;

								if (iSrc == -1 && iCtrl == m_iCtrlMixer || !fOtherSwitch)
									break;
								}

							m_rgSrcOfCheck[m_cChecksVisible] = iSrc;
							m_rgCtrlOfCheck[m_cChecksVisible] = (sbyte)iCtrl;
							m_rgChanOfCheck[m_cChecksVisible] = iChan;
							// For the "Selected" entry, the stored control index is replaced by
							// the mixer control's index, so MixCheck_Click writes to the
							// multiplexer.
							m_rgfMuxOfCheck[m_cChecksVisible] = (sbyte)(fIsMuxCtrl ? 1 : 0);
							if (fIsMuxCtrl)
								m_rgCtrlOfCheck[m_cChecksVisible] = (sbyte)m_iCtrlMixer;

							// Position the control...
							m_rgMixCheck[m_cChecksVisible].Left = sx;
							UiCtrl.SetCtrlWidth(m_rgMixCheck[m_cChecksVisible], MDI.ScaleX(130));
							sx += MDI.ScaleY(133);	// Next X location
							//  ... Set caption, show status, etc. ...
							UiCtrl.SetCtrlCaption(m_rgMixCheck[m_cChecksVisible], s2);
							ToolTip1.SetToolTip(m_rgMixCheck[m_cChecksVisible], s);
							UiCtrl.SetCheckBox(m_rgMixCheck[m_cChecksVisible], val != 0);
							m_rgMixCheck[m_cChecksVisible].Top = yTop;
							// Same column encoding as the sliders; sliders and checks share one
							// counter y, so they never get the same column number within a row.
							m_rgMixCheck[m_cChecksVisible].Tag = (int)m_rgMixCheck[m_cChecksVisible].Tag | (y << 8);
							y++;
							m_cChecksVisible++;
							break;
							default:
							ErrMgr.DebugAssertFalseUlc(1382);
							break;
							}
						}
				
					// -1 marks an entry that covered all channels, so no further channels of this
					// control are added.
					if (iChan == -1)
						break;
					} 
				}
			}
			
		// Hands the caller the top of the next row.
		yTop = yLeftSav;
		Profile.FuncExit((int)mpfnmFunctionNames.fnmMxline_AddMlCtrls);
		}

	/// <summary>
	/// Shows the labels at one common width, then walks column numbers 1, 2, 3 and so on, placing
	/// every widget with that number at the same x; the walk stops at the first number no widget
	/// uses.
	/// </summary>
	private void MxlineLayout()
	// Layout the sliders and check boxes which we've made visible.
	{
		Profile.FuncEnter((int)mpfnmFunctionNames.fnmMxline_MxlineLayout);
		int iMixLabel;
		int iLayoutCol, widthCol = 0;
		int iMixCheck;

		// Find first blank label
		for (iMixLabel = 0; iMixLabel < MixLabel_COUNT && m_rgMixLabel[iMixLabel].Text != ""; iMixLabel++);

		// Only labels up to the first one with an empty caption count, because Layout clears the
		// captions of unused labels.
		for (int i = 0; i < iMixLabel; i++)
			{
			int wid = m_rgMixLabel[i].Width;
			if (wid > widthCol)
				widthCol = wid;
			}

		for (int i = 0; i < iMixLabel; i++)
			{
			m_rgMixLabel[i].AutoSize = false;
			UiCtrl.SetCtrlWidth(m_rgMixLabel[i], widthCol + 7);
			m_rgMixLabel[i].Visible = true;
			}

		// The first column starts right of the widest label plus a scaled 20 pixel gap.
		iLayoutCol = MDI.ScaleX(20) + widthCol;

		widthCol = 0;
		// Now position the sliders and their checkboxes.  Only ones with the same ordinal bits set belong in the same column.

		for (int iRow = 1; true; iRow++)
			{
			// Each iteration handles one column number, shared across all rows.
			bool fAnyChecks, fAnySliders;
			fAnyChecks = fAnySliders = false;
			// Check widths come from measuring each caption in the autosizing LabelTmp plus room
			// for the box, and the widest sets the column width.
			for (iMixCheck = 0, widthCol = 0; iMixCheck < MixCheck_COUNT; iMixCheck++)
				{
				if (((int)m_rgMixCheck[iMixCheck].Tag >> 8) == iRow)
					{
					m_rgMixCheck[iMixCheck].Left = iLayoutCol;
					UiCtrl.SetCtrlCaption(LabelTmp, m_rgMixCheck[iMixCheck].Text);
					// For example, a caption measuring 40 pixels gives a column at least 40 +
					// ScaleX(20) wide.
					int dx = LabelTmp.Width + MDI.ScaleX(20);
					if (dx > widthCol)
						widthCol = dx;
					fAnyChecks = true;
					}
				}

			int iMixSlider;
			for (iMixSlider = 0; iMixSlider < MixSlider_COUNT; iMixSlider++)
				{
				bool fAny = ((int)m_rgMixSlider[iMixSlider].Tag >> 8) == iRow;
				if (fAny)
					fAnySliders = true;
				}

			if (fAnyChecks)
				{
				for (iMixCheck = 0; iMixCheck < MixCheck_COUNT; iMixCheck++)
					{
					if (((int)m_rgMixCheck[iMixCheck].Tag >> 8) == iRow)
						{
						UiCtrl.SetCtrlWidth(m_rgMixCheck[iMixCheck], widthCol);
						m_rgMixCheck[iMixCheck].Visible = true;
						}
					}
				}

			if (fAnySliders)
				{
				for (iMixSlider = 0; iMixSlider < MixSlider_COUNT; iMixSlider++)
					{
					if (((int)m_rgMixSlider[iMixSlider].Tag >> 8) == iRow)
						{
						// Just align on the X axis with this column
						m_rgMixSlider[iMixSlider].Left = iLayoutCol;
						int dx = m_rgMixSlider[iMixSlider].Width;
						if (dx > widthCol)	// Get max width
							widthCol = dx;
						m_rgMixSlider[iMixSlider].Visible = true;
						}
					}
				}

			// The next column starts after the widest widget of this one plus a scaled 13 pixel
			// gap.
			iLayoutCol = MDI.ScaleX(13) + widthCol + iLayoutCol;
			
			// A column number with no checks and no sliders ends the walk; because Tags are
			// numbered from 1 without gaps, no later column exists.
			if (!fAnyChecks && !fAnySliders)
				break;
			}

		Profile.FuncExit((int)mpfnmFunctionNames.fnmMxline_MxlineLayout);
		}

	/// <summary>
	/// Writes the clicked box's state to the mixer through the source, control and channel recorded
	/// for it in AddMlCtrls.
	/// </summary>
	private void MixCheck_Click(object sender, EventArgs e) 
	// When the ckecked state of one of our CheckBox's changes, handle it!
		{
		CheckBox ChktLastChg = (CheckBox) sender;
		int iCheck = (int)ChktLastChg.Tag & MASK_TAG_iCtrl;
		int iSrcMixer, iSrcChn, nCtrl, iCtrlOther, iVal, i;

		iVal = 0;
		// Changes that the code makes to boxes must not be written back to the mixer.
		if (m_fIgnoreEvents != false)
			return;
		
		LogUtil1.LogControlClick(ChktLastChg);

		iSrcChn = iSrcMixer = m_rgSrcOfCheck[iCheck];

		nCtrl = m_rgCtrlOfCheck[iCheck];
		// "Selected" boxes target the line itself: the source index becomes -1 and the control is
		// the multiplexer.
		if (iSrcMixer != -1 && m_iCtrlMixer != -1 && m_rgfMuxOfCheck[iCheck] != 0)
		// This check is on one of the mux controls..
			{
			iSrcChn = -1;
			if (m_fMultiSelectMixer)
			// Use the mixer's current value
				{
				IMixCtrl mctr = m_mxlineCur.GetCtrl((short)m_iCtrlMixer, out i);
				if (i == 0)
					i = mctr.GetIntValue(-1, out iVal);
				if (i != 0)
					i = mctr.GetIntValue(0, out iVal);

				if (MxlineUtil.MpSrcToMux(m_mpMuxToSrc, iSrcMixer) < 0)
					{
					ErrMgr.DebugAssertFalseUlc(1383);
					return;
					}

				ErrMgr.DebugAssertFalseUlc(9521);
				}
			else
			// Update the radio button related controls to match this one
				{
				// Single-select mode makes the "Selected" boxes act like radio buttons: the
				// clicked one is checked and all others cleared, with events suppressed, and iVal
				// becomes the mux value that selects the clicked source.
				m_fIgnoreEvents = true;
				int cChecks = 0;
				for (int iChk = 0; iChk < m_cChecksVisible; iChk++)
					{
					if (m_rgCtrlOfCheck[iChk] != m_iCtrlMixer || m_rgfMuxOfCheck[iChk] == 0)
						continue;

					if (iChk == iCheck)
						{
						// The mux value for the clicked check's source is looked up from
						// m_mpMuxToSrc.
						iVal = MxlineUtil.MpSrcToMux(m_mpMuxToSrc, iSrcMixer);
						UiCtrl.SetCheckBox(m_rgMixCheck[iChk], true);
						}
					else
						UiCtrl.SetCheckBox(m_rgMixCheck[iChk], false);
					cChecks++;
					}
		
				m_fIgnoreEvents = false;
				}
			}
		else
		// not ..vMux..	
			iVal = UiCtrl.TestCheckBox(ChktLastChg) ? 1 : 0;
		
		// <b>Set the value</b> for our current mixer.
		MxlineUtil.SetMxLineVal(m_mxlineCur, iSrcChn, nCtrl, m_rgChanOfCheck[iCheck], iVal);
		// After the value is written, the call is logged with the target source, control, check
		// and value.
		LogUtil1.LogEntryCoded((int)mpmpliiLogInfoIds.liiMxline_Mixcheck_ClickL1, 7, iSrcChn, nCtrl, iCheck, iVal);

		iCtrlOther = m_iCtrlMixer;
		// Changing the multiplexer changes the routing, so the mixer picture is redrawn.
		if (iCtrlOther != -1 && nCtrl == iCtrlOther)
		// Need to redraw the Mixer diagram...
			Core.InvalidateMixrPict();
		}

	/// <summary>
	/// Maps the 0..200 slider position linearly onto the control's range: with Min 0 and Max 65535,
	/// position 100 gives 0 + 100 * 65535 * 0.005 = 32767.5, stored as 32767.
	/// </summary>
	private void MixSlider_Scroll(object sender, ScrollEventArgs e) 
	// Call when one of our Slider positions is changed...set our control to correspond to this slider's new position..
		{
		asUiCtrls.Slider SldLastChg = (asUiCtrls.Slider) sender;

		if (m_fIgnoreEvents == false)
			{
			int iSlider = (int)SldLastChg.Tag & 0xff;
			int val;

			// 0.005 is 1 / MIX_SLIDER_MAX_VAL, so position 200 yields exactly Max.
			int rgeSlider0to100 = m_rgMax[iSlider] - m_rgMin[iSlider];
			val = (int) (m_rgMin[iSlider] + e.NewValue * rgeSlider0to100 * 0.005);

			MxlineUtil.SetMxLineVal(m_mxlineCur,m_rgSrcOfSlider[iSlider],m_rgCtrlOfSlider[iSlider], m_rgChanOfSlider[iSlider], val);
			}
		}

	/// <summary>
	/// A right click opens the slider style properties, which the vertical/horizontal choice in
	/// AddMlCtrls depends on.
	/// </summary>
	private void MixSlider_MouseDown(object sender, MouseEventArgs e)
	// Called when the user presses one of our mouse buttons down on one of our sliders...
		{
		if (e.Button == MouseButtons.Right)
			PageMgr.EditCtlProperties((int)mpCtlClassCLASS.CLASS_Slider);
		}

	private void WindowsMixer_Click(object sender, EventArgs e)
	// When the Windows mixer button is pressed, and the user chooses to view the mixer, it uses this function...
		{
		LogUtil1.LogControlClick(WindowsMixer);
		// Passes true when the panel shows the recording side.
		Core.StartSndVol32(GetViewState() == (int)mpfidMx1.fidMx1_Rec);
		}

	/// <summary>
	/// Applies the newly chosen device, then rebuilds the panel because the chosen device decides
	/// which mixer line is shown.
	/// </summary>
	private void ComboAudioPort_SelectedIndexChanged(object sender, EventArgs e) 
	// Call when the user selects anything on this combo box
		{
		if (m_fIgnoreEvents == false)
			{
			LogUtil1.LogControlClick(ComboAudioPort);
			int iTrk = Core.TrackActive();

			if (s_mxlineViewState == (int)mpfidMx1.fidMx1_Play)
				Wvm.SetWaveDevIdOut(UiCtrl.ItemDataOfSelectedIndex(ComboAudioPort), true, true);
			else if (s_mxlineViewState == (int)mpfidMx1.fidMx1_Rec)
				{
				// Remembers the choice, so later Layout calls use it instead of the track/sample
				// fallback.
				m_iDevWaveInUserSelected = UiCtrl.ItemDataOfSelectedIndex(ComboAudioPort);

				if (iTrk > 0 && iTrk <= ((ITracks)g.Tracks).Count())
					{
					MxlineUtil.WarnIfWaveOutIsNotMixer();

					// Audio tracks store the input device per track; for other tracks the choice
					// is stored as the sample input device.
					if (TrkUtil.TrackKind(iTrk) == (int)mpiTrackKindsTKIND.TKIND_Audio) 
						{
						TrkUtil.SetTrackWaveDevIn(iTrk, m_iDevWaveInUserSelected); 
						Core.InvalidateMixrPict();
						}
					else
						SampleMgr.SetSampleWaveDevIdIn(m_iDevWaveInUserSelected); 
					}
				else
					ErrMgr.DebugAssertFalseUlc(1384);
				}
			else
				ErrMgr.DebugAssertFalseUlc(1385);

			// Layout's return equals the new form height; only a change in height needs the MDI
			// forms laid out again.
			m_fIgnoreEvents = true;
			if (this.Height != Layout())
				MDI.LayoutForms();
			m_fIgnoreEvents = false;
			}
		}

	private void DXVolSlider_Scroll(object sender, ScrollEventArgs e) 
	// Called when one of our sliders is changed...
		{
		// The slider's position is passed as the output volume without scaling.
		WOut.SetVolAudioOut(e.NewValue);
		}

	/// <summary>
	/// Inverse of MixSlider_Scroll: 32767 in a 0..65535 range gives (32767 - 0) * 200 / 65535 =
	/// 99.998, stored as 99.
	/// </summary>
	void SetSliderVal(int iSlider, int valCur)
	//	Set the position described by iSlider to reflect valCur, where valCur is not
	//	a true percent but a number relative to rgMax[iSlider] and rgMin[iSlider].
		{
		int valMax;

		// Values outside Min..Max are clamped after a debug assert, so the slider position stays
		// within 0..200.
		if (valCur < m_rgMin[iSlider])
			{
			ErrMgr.DebugAssertFalseUlc(1386);
			valCur = m_rgMin[iSlider];
			}

		if (valCur > (valMax = m_rgMax[iSlider]))
			{
			ErrMgr.DebugAssertFalseUlc(1387);
			valCur = valMax = m_rgMax[iSlider];
			}

		int valMin;

		valMin = m_rgMin[iSlider];
		// The arithmetic is done in double and truncated by the int cast; it relies on Max being
		// different from Min.
		UiCtrl.SetCtrlValue(m_rgMixSlider[iSlider], (int)((valCur - valMin) * (double)MIX_SLIDER_MAX_VAL / ((double)valMax - valMin)));
		}
	}
}
