/*
 * Dialog that gathers settings for exporting or converting audio: an output format, an input file,
 * an output file and mixer record volumes. The caller passes a bit mask to ShowDlg, which shows
 * only the chosen sections, stacks them top to bottom and sizes the window to fit. While the
 * dialog is open, the handlers edit the m_ fields, and slider moves send volumes to the mixer at
 * once. After the dialog closes, ShowDlg copies the m_ fields back into its ref arguments unless
 * Cancel was pressed. ShowDlg must be the entry point because it sets m_flagsShow, which every
 * handler reads.
 */
using AsBase;
using AsNative;
using asUiCtrls;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
namespace astudio
{
	public class DlgExportMixedAudio : Form
	{
		private UiFrame1 FrameFormat;
		private Button CmdQuality;
		private Label LabelFormat;
		private UiFrame1 FrameDstFile;
		private Button CmdBrowseOut;
		private TextBox TextPathOut;
		private UiFrame1 FrameSrcFile;
		private Button CmdBrowseIn;
		private TextBox TextPathIn;
		private UiFrame1 FrameInputSource;
		private ComboBox ComboMlMixer;
		private Label LabelRecVol_0;
		private Label LabelRecVol_1;
		private TextBox TextTmp_0;
		private TextBox TextTmp_1;
		private Slider SliderVol_0;
		private Slider SliderVol_1;
		private Button CmdCancel;
		private Button CmdOK;
		private ToolTip ToolTip1;
		private Button CmdNonPcmFormats;
		private IContainer components;
		/// <summary>
		/// Format bytes for the export. They are seeded from the caller, replaced by either format
		/// dialog and handed back by ShowDlg.
		/// </summary>
		private byte[] m_rgbWfxFormat;
		private string m_strFullpathSrc;
		private string m_strFullpathExport;
		/// <summary>
		/// Zero means no bit-depth override. It is set only when a chosen format's bit depth
		/// differs from the wave-out bit depth.
		/// </summary>
		private int m_cBitsPerSampleMix;
		/// <summary>
		/// Set only by the Cancel button. ShowDlg reads it after the dialog closes to decide
		/// whether to copy results back.
		/// </summary>
		private bool m_fCancel;
		private bool m_fIgnoreEvents;
		/// <summary>
		/// Bit 0 shows the output file, bit 1 the input file, bit 2 the format, bit 4 the mixer
		/// section and bit 5 retitles the window. Bits 8 to 11 (mask 3840) pick the mixer source
		/// kind.
		/// </summary>
		private int m_flagsShow;
		/// <summary>
		/// Decoded from the caller's format bytes in ShowDlg and passed by ref to the quality
		/// dialog, which may change them.
		/// </summary>
		private int m_cBitsPerSample;
		private int m_cChannels;
		private int m_cSamplesPerSecond;
		public DlgExportMixedAudio()
		{
			// If InitializeComponent or localization throws, the half-built form is disposed
			// before the exception leaves the constructor.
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
		private void DisposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
		}
		/// <summary>
		/// Designer layout. The positions here are only starting points, because ShowDlg moves and
		/// resizes the frames, sliders and buttons to suit the flags.
		/// </summary>
		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			this.components = new Container();
			this.FrameFormat = new UiFrame1();
			this.CmdNonPcmFormats = new Button();
			this.CmdQuality = new Button();
			this.LabelFormat = new Label();
			this.FrameDstFile = new UiFrame1();
			this.CmdBrowseOut = new Button();
			this.TextPathOut = new TextBox();
			this.FrameSrcFile = new UiFrame1();
			this.CmdBrowseIn = new Button();
			this.TextPathIn = new TextBox();
			this.FrameInputSource = new UiFrame1();
			this.TextTmp_0 = new TextBox();
			this.TextTmp_1 = new TextBox();
			this.SliderVol_0 = new Slider();
			this.SliderVol_1 = new Slider();
			this.ComboMlMixer = new ComboBox();
			this.LabelRecVol_0 = new Label();
			this.LabelRecVol_1 = new Label();
			this.CmdCancel = new Button();
			this.CmdOK = new Button();
			this.ToolTip1 = new ToolTip(this.components);
			this.FrameFormat.SuspendLayout();
			this.FrameDstFile.SuspendLayout();
			this.FrameSrcFile.SuspendLayout();
			this.FrameInputSource.SuspendLayout();
			base.SuspendLayout();
			this.FrameFormat.Controls.Add(this.CmdNonPcmFormats);
			this.FrameFormat.Controls.Add(this.CmdQuality);
			this.FrameFormat.Controls.Add(this.LabelFormat);
			this.FrameFormat.Location=new Point(8, 8);
			this.FrameFormat.Name="FrameFormat";
			this.FrameFormat.Size=new Size(333, 103);
			this.FrameFormat.TabIndex=16;
			this.FrameFormat.TabStop=false;
			this.FrameFormat.Text="File format to export ";
			this.CmdQuality.Location=new Point(8, 65);
			this.CmdQuality.Name="CmdQuality";
			this.CmdQuality.Size=new Size(155, 25);
			this.CmdQuality.TabIndex=18;
			this.CmdQuality.Text="Change audio format...";
			this.CmdQuality.Click+=new EventHandler(this.CmdQuality_Click);
			this.LabelFormat.BorderStyle=BorderStyle.Fixed3D;
			this.LabelFormat.Location=new Point(8, 16);
			this.LabelFormat.Name="LabelFormat";
			this.LabelFormat.Size=new Size(317, 41);
			this.LabelFormat.TabIndex=17;
			this.FrameDstFile.Controls.Add(this.CmdBrowseOut);
			this.FrameDstFile.Controls.Add(this.TextPathOut);
			this.FrameDstFile.Location=new Point(8, 243);
			this.FrameDstFile.Name="FrameDstFile";
			this.FrameDstFile.Size=new Size(333, 50);
			this.FrameDstFile.TabIndex=10;
			this.FrameDstFile.TabStop=false;
			this.FrameDstFile.Text="Output file ";
			this.CmdBrowseOut.Location=new Point(259, 15);
			this.CmdBrowseOut.Name="CmdBrowseOut";
			this.CmdBrowseOut.Size=new Size(66, 25);
			this.CmdBrowseOut.TabIndex=12;
			this.CmdBrowseOut.Text="Browse...";
			this.ToolTip1.SetToolTip(this.CmdBrowseOut, "press to select output file");
			this.CmdBrowseOut.Click+=new EventHandler(this.CmdBrowseOut_Click);
			this.TextPathOut.Location=new Point(8, 18);
			this.TextPathOut.Name="TextPathOut";
			this.TextPathOut.ReadOnly=true;
			this.TextPathOut.Size=new Size(248, 20);
			this.TextPathOut.TabIndex=11;
			this.TextPathOut.TextAlign=HorizontalAlignment.Right;
			this.ToolTip1.SetToolTip(this.TextPathOut, "Output file");
			this.FrameSrcFile.Controls.Add(this.CmdBrowseIn);
			this.FrameSrcFile.Controls.Add(this.TextPathIn);
			this.FrameSrcFile.Location=new Point(8, 105);
			this.FrameSrcFile.Name="FrameSrcFile";
			this.FrameSrcFile.Size=new Size(333, 50);
			this.FrameSrcFile.TabIndex=7;
			this.FrameSrcFile.TabStop=false;
			this.FrameSrcFile.Text="Input file ";
			this.CmdBrowseIn.Location=new Point(259, 15);
			this.CmdBrowseIn.Name="CmdBrowseIn";
			this.CmdBrowseIn.Size=new Size(66, 25);
			this.CmdBrowseIn.TabIndex=9;
			this.CmdBrowseIn.Text="Browse...";
			this.CmdBrowseIn.Click+=new EventHandler(this.CmdBrowseIn_Click);
			this.TextPathIn.Location=new Point(8, 18);
			this.TextPathIn.Name="TextPathIn";
			this.TextPathIn.ReadOnly=true;
			this.TextPathIn.Size=new Size(248, 20);
			this.TextPathIn.TabIndex=8;
			this.TextPathIn.TextAlign=HorizontalAlignment.Right;
			this.FrameInputSource.Controls.Add(this.TextTmp_0);
			this.FrameInputSource.Controls.Add(this.TextTmp_1);
			this.FrameInputSource.Controls.Add(this.SliderVol_0);
			this.FrameInputSource.Controls.Add(this.SliderVol_1);
			this.FrameInputSource.Controls.Add(this.ComboMlMixer);
			this.FrameInputSource.Controls.Add(this.LabelRecVol_0);
			this.FrameInputSource.Controls.Add(this.LabelRecVol_1);
			this.FrameInputSource.Location=new Point(8, 154);
			this.FrameInputSource.Name="FrameInputSource";
			this.FrameInputSource.Size=new Size(333, 82);
			this.FrameInputSource.TabIndex=0;
			this.FrameInputSource.TabStop=false;
			this.FrameInputSource.Text="Mixer Source";
			this.TextTmp_0.Location=new Point(299, 57);
			this.TextTmp_0.Name="TextTmp_0";
			this.TextTmp_0.ReadOnly=true;
			this.TextTmp_0.Size=new Size(25, 20);
			this.TextTmp_0.TabIndex=6;
			this.TextTmp_0.Visible=false;
			this.TextTmp_1.Location=new Point(299, 24);
			this.TextTmp_1.Name="TextTmp_1";
			this.TextTmp_1.ReadOnly=true;
			this.TextTmp_1.Size=new Size(25, 20);
			this.TextTmp_1.TabIndex=13;
			this.TextTmp_1.Visible=false;
			this.SliderVol_0.AutoScale=false;
			this.SliderVol_0.BorderColor=Color.DarkGray;
			this.SliderVol_0.Image=-1;
			((Control)this.SliderVol_0).Location=new Point(97, 57);
			this.SliderVol_0.Maximum=100;
			this.SliderVol_0.Minimum=0;
			((Control)this.SliderVol_0).Name="SliderVol_0";
			this.SliderVol_0.Sensitivity=50;
			((Control)this.SliderVol_0).Size=new Size(199, 17);
			this.SliderVol_0.Style=0;
			((Control)this.SliderVol_0).TabIndex=4;
			this.ToolTip1.SetToolTip(this.SliderVol_0, "Determines the volume in the output file.  Too high results in distortion.");
			this.SliderVol_0.Value=0;
			((ScrollableControl)this.SliderVol_0).Scroll+=new ScrollEventHandler(this.SliderVol_Scroll);
			this.SliderVol_1.AutoScale=false;
			this.SliderVol_1.BorderColor=Color.DarkGray;
			this.SliderVol_1.Image=-1;
			((Control)this.SliderVol_1).Location=new Point(97, 24);
			this.SliderVol_1.Maximum=100;
			this.SliderVol_1.Minimum=0;
			((Control)this.SliderVol_1).Name="SliderVol_1";
			this.SliderVol_1.Sensitivity=50;
			((Control)this.SliderVol_1).Size=new Size(199, 17);
			this.SliderVol_1.Style=0;
			((Control)this.SliderVol_1).TabIndex=14;
			this.ToolTip1.SetToolTip(this.SliderVol_1, "Determines the volume in the output file.  Too high results in distortion.");
			this.SliderVol_1.Value=0;
			((Control)this.SliderVol_1).Visible=false;
			((ScrollableControl)this.SliderVol_1).Scroll+=new ScrollEventHandler(this.SliderVol_Scroll);
			this.ComboMlMixer.DropDownStyle=ComboBoxStyle.DropDownList;
			this.ComboMlMixer.Location=new Point(8, 24);
			this.ComboMlMixer.Name="ComboMlMixer";
			this.ComboMlMixer.Size=new Size(317, 21);
			this.ComboMlMixer.TabIndex=5;
			this.ToolTip1.SetToolTip(this.ComboMlMixer, "Audio Source that lets you record Soundcard's Mixer Output.");
			this.ComboMlMixer.Visible=false;
			this.ComboMlMixer.SelectedIndexChanged+=new EventHandler(this.ComboMlMixer_SelectedIndexChanged);
			this.LabelRecVol_0.Location=new Point(8, 57);
			this.LabelRecVol_0.Name="LabelRecVol_0";
			this.LabelRecVol_0.Size=new Size(82, 17);
			this.LabelRecVol_0.TabIndex=1;
			this.LabelRecVol_0.Text="Record volume";
			this.ToolTip1.SetToolTip(this.LabelRecVol_0, "Determines the volume in the output file.  Too high results in distortion.");
			this.LabelRecVol_1.Location=new Point(8, 24);
			this.LabelRecVol_1.Name="LabelRecVol_1";
			this.LabelRecVol_1.Size=new Size(130, 17);
			this.LabelRecVol_1.TabIndex=15;
			this.LabelRecVol_1.Text="Record volume for Audio";
			this.ToolTip1.SetToolTip(this.LabelRecVol_1, "Determines the volume in the output file.  Too high results in distortion.");
			this.LabelRecVol_1.Visible=false;
			this.CmdCancel.DialogResult=DialogResult.Cancel;
			this.CmdCancel.Location=new Point(267, 299);
			this.CmdCancel.Name="CmdCancel";
			this.CmdCancel.Size=new Size(74, 25);
			this.CmdCancel.TabIndex=3;
			this.CmdCancel.Text="Cancel";
			this.CmdCancel.Click+=new EventHandler(this.CmdCancel_Click);
			this.CmdOK.Location=new Point(186, 299);
			this.CmdOK.Name="CmdOK";
			this.CmdOK.Size=new Size(74, 25);
			this.CmdOK.TabIndex=2;
			this.CmdOK.Text="OK";
			this.CmdOK.Click+=new EventHandler(this.CmdOK_Click);
			this.CmdNonPcmFormats.Location=new Point(170, 65);
			this.CmdNonPcmFormats.Name="CmdNonPcmFormats";
			this.CmdNonPcmFormats.Size=new Size(155, 25);
			this.CmdNonPcmFormats.TabIndex=19;
			this.CmdNonPcmFormats.Text="Select a non-WAV format...";
			this.CmdNonPcmFormats.Click+=new EventHandler(this.CmdNonPcmFormats_Click);
			base.AcceptButton=this.CmdOK;
			base.AutoScaleDimensions=new SizeF(6f, 13f);
			base.AutoScaleMode=AutoScaleMode.Font;
			base.CancelButton=this.CmdCancel;
			base.ControlBox=false;
			base.Controls.Add(this.FrameFormat);
			base.Controls.Add(this.FrameDstFile);
			base.Controls.Add(this.FrameSrcFile);
			base.Controls.Add(this.FrameInputSource);
			base.Controls.Add(this.CmdCancel);
			base.Controls.Add(this.CmdOK);
			base.FormBorderStyle=FormBorderStyle.FixedDialog;
			base.MaximizeBox=false;
			base.MinimizeBox=false;
			base.Name="DlgExportMixedAudio";
			base.ShowInTaskbar=false;
			base.StartPosition=FormStartPosition.Manual;
			this.Text="Export Mixed Audio";
			base.ClientSize=new Size(346, 362);
			this.FrameFormat.ResumeLayout(false);
			this.FrameDstFile.ResumeLayout(false);
			this.FrameDstFile.PerformLayout();
			this.FrameSrcFile.ResumeLayout(false);
			this.FrameSrcFile.PerformLayout();
			this.FrameInputSource.ResumeLayout(false);
			this.FrameInputSource.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
		private void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
		}
		/// <summary>
		/// Returns false only when Cancel was pressed. With no section flag set, the dialog is
		/// never shown and the result is true.
		/// </summary>
		public bool ShowDlg(int flagsShow, ref string fullpathSrc, ref string fullpathExport, ref byte[] rgbWfxFormat, ref int cBitsPerSampleMix)
		{
			int vol = 0;
			bool fSecondSlider = false;
			this.m_cBitsPerSampleMix=0;
			LogUtil1.LogEntryCoded(140, flagsShow);
			PageMgr.DefaultCtlProperties(this.SliderVol_0, 0);
			PageMgr.DefaultCtlProperties(this.SliderVol_1, 0);
			this.m_flagsShow=flagsShow;
			WaveConv.DecodeWfxFormat(rgbWfxFormat, ref this.m_cChannels, ref this.m_cBitsPerSample, ref this.m_cSamplesPerSecond);
			// Sliders work in the user volume scale. Their top is the user value for 127, the
			// highest value on the mixer scale.
			this.SliderVol_0.Maximum=PageMgr.VolUserOfVol127(127);
			this.SliderVol_1.Maximum=PageMgr.VolUserOfVol127(127);
			// yTop is the running top edge. Each visible section is placed at yTop and then advances
			// it, so hidden sections leave no gaps.
			int yTop = this.FrameFormat.Top;
			bool fShowFormat = (flagsShow >> 2 & 1) != 0;
			this.FrameFormat.Visible=fShowFormat;
			if (fShowFormat)
			{
				yTop=this.FrameFormat.Height + yTop;
			}
			bool fShowSrcFile = (flagsShow >> 1 & 1) != 0;
			this.FrameSrcFile.Visible=fShowSrcFile;
			if (fShowSrcFile)
			{
				this.Text="Convert Format of an Audio File";
				this.FrameSrcFile.Top=yTop;
				yTop=this.FrameSrcFile.Height + yTop;
			}
			bool fShowInputSource = (flagsShow >> 4 & 1) != 0;
			this.FrameInputSource.Visible=fShowInputSource;
			if (fShowInputSource)
			{
				this.FrameInputSource.Top=yTop;
				// The SHOWEXP values are masked to bits 8 to 11, so only the source-kind bits of
				// the flags are tested.
				if ((SHOWEXP.MixSrc & flagsShow & 3840) != 0)
				{
					this.FrameInputSource.Text="Mixer Source";
					// The source combo appears only when no play core exists.
					bool fShowMixerCombo = Wvm.g_PlayCore == null;
					this.ComboMlMixer.Visible=fShowMixerCombo;
					if (fShowMixerCombo)
					{
						MxlineUtil.FillAudioSrcCombo(this.ComboMlMixer, MxlineUtil.RecordingControl(), true);
						MxlineUtil.SetIndexOfAudioSrcCombo(this.ComboMlMixer, MxlineUtil.GetNameOfMixerInputSource());
					}
					vol=MxlineUtil.GetVolOfMixerInputSource(1);
				}
				else
				{
					this.FrameInputSource.Text="";
					// Without a mixer source the combo row is hidden. dyShift is how far the volume
					// rows move up and the frame shrinks. With two sliders, the combo height is
					// subtracted so the second slider takes the combo's row.
					int dyShift = ((Control)this.SliderVol_0).Top - this.ComboMlMixer.Top;
					// Example with the designer positions: SliderVol_0.Top is 57 and the combo's
					// top is 24, so dyShift is 33. Slider 0 moves up to 24 and the frame shrinks
					// from 82 to 49. With two sliders, subtracting the combo height of 21 leaves
					// 12, so slider 1 moves from 24 to 12, slider 0 to 45 and the frame to 70.
					if ((SHOWEXP.MixSynthAndWave & flagsShow & 3840) != 0)
					{
						dyShift-=this.ComboMlMixer.Height;
						((Control)this.SliderVol_1).Visible=true;
						this.LabelRecVol_1.Visible=true;
						this.TextTmp_1.Visible=true;
						UiCtrl.SetCtrlCaption(this.LabelRecVol_0, "Record volume for MIDI");
						this.LabelRecVol_0.Width=120;
						this.LabelRecVol_1.Width=120;
						((Control)this.SliderVol_0).Left=133;
						((Control)this.SliderVol_1).Left=133;
						((Control)this.SliderVol_0).Width=157;
						((Control)this.SliderVol_1).Width=157;
						// In this branch slider 0 shows mixer source 2 and slider 1 shows source
						// 3. SliderVolUpdate writes changes back to the same two ids.
						vol=MxlineUtil.GetVolOfMixerInputSource(2);
						int iVolUserWave = PageMgr.VolUserOfVol127(MxlineUtil.GetVolOfMixerInputSource(3));
						UiCtrl.SetCtrlValue(this.SliderVol_1, iVolUserWave);
						this.SliderVolUpdate(this.SliderVol_1, iVolUserWave);
						fSecondSlider=true;
					}
					else if ((SHOWEXP.MixLineIn & flagsShow & 3840) != 0)
					{
						vol=MxlineUtil.GetVolOfMixerInputSource(5);
					}
					else if ((SHOWEXP.MixSynth & flagsShow & 3840) != 0)
					{
						vol=MxlineUtil.GetVolOfMixerInputSource(2);
					}
					((Control)this.SliderVol_0).Top=((Control)this.SliderVol_0).Top - dyShift;
					((Control)this.SliderVol_1).Top=((Control)this.SliderVol_1).Top - dyShift;
					this.LabelRecVol_0.Top=this.LabelRecVol_0.Top - dyShift;
					this.LabelRecVol_1.Top=this.LabelRecVol_1.Top - dyShift;
					this.TextTmp_0.Top=this.TextTmp_0.Top - dyShift;
					this.TextTmp_1.Top=this.TextTmp_1.Top - dyShift;
					this.FrameInputSource.Height=this.FrameInputSource.Height - dyShift;
				}
				// vol is on the 0 to 127 mixer scale. It stays 0 when no source-kind bit matched.
				int iVolUser = PageMgr.VolUserOfVol127(vol);
				UiCtrl.SetCtrlValue(this.SliderVol_0, iVolUser);
				// This also writes the volume straight back to the mixer, converted through the
				// user scale.
				this.SliderVolUpdate(this.SliderVol_0, iVolUser);
				PageMgr.ShowSliderWithText(this.SliderVol_0, this.TextTmp_0);
				if (fSecondSlider)
				{
					PageMgr.ShowSliderWithText(this.SliderVol_1, this.TextTmp_1);
				}
				yTop=this.FrameInputSource.Height + yTop;
			}
			bool fShowDstFile = (flagsShow & 1) != 0;
			this.FrameDstFile.Visible=fShowDstFile;
			if (fShowDstFile)
			{
				this.FrameDstFile.Top=yTop;
				yTop=this.FrameDstFile.Height + yTop;
				this.SliderVol_0.Minimum=0;
				this.SliderVol_1.Minimum=0;
				int iVolUserMax = PageMgr.VolUserOfVol127(127);
				this.SliderVol_0.Maximum=iVolUserMax;
				this.SliderVol_1.Maximum=iVolUserMax;
			}
			// OK and Cancel sit 7 pixels below the last visible section, and the window's client
			// area ends 7 pixels below them.
			this.CmdOK.Top=yTop + 7;
			this.CmdCancel.Top=this.CmdOK.Top;
			Size clientSize = base.ClientSize;
			base.ClientSize=new Size(clientSize.Width, this.CmdOK.Bottom + 7);
			this.m_rgbWfxFormat=rgbWfxFormat;
			UiCtrl.SetCtrlCaption(this.LabelRecVol_0, "Record volume");
			byte[] rgbWfxFormat2 = rgbWfxFormat;
			if (rgbWfxFormat2 != null)
			{
				this.LabelFormat.Text=WaveConv.DecodeWfxFormatFriendlyName(rgbWfxFormat2);
			}
			else
			{
				this.LabelFormat.Text=".WAV file, " + Wvm.AudioQualityName(Wvm.SamplesPerSec(), this.m_cBitsPerSample, this.m_cChannels);
			}
			this.m_strFullpathSrc=fullpathSrc;
			this.m_strFullpathExport=fullpathExport;
			this.m_fCancel=false;
			// yTop only grows past FrameFormat.Top when at least one section is visible. With no
			// sections the dialog is not shown, and the values passed in go back to the caller
			// unchanged.
			if (yTop > this.FrameFormat.Top)
			{
				// In a script run, the next script argument becomes the export path and any file
				// there is deleted. The method returns true at once, without showing the dialog
				// and without copying back the other arguments.
				if (Script.IsActive())
				{
					string nextStrArg = Script.GetNextStrArg();
					fullpathExport=nextStrArg;
					FileUtil.KillIfFileExists(nextStrArg);
					return true;
				}
				if ((flagsShow & 32) != 0)
				{
					this.Text="Export Active Track";
				}
				this.ShowDialog();
			}
			// The Cancel button is the only thing that sets m_fCancel, so closing through OK, or
			// never showing the dialog, copies every m_ field back. cBitsPerSampleMix gets 0
			// unless a format dialog set an override.
			if (!this.m_fCancel)
			{
				fullpathSrc=this.m_strFullpathSrc;
				fullpathExport=this.m_strFullpathExport;
				rgbWfxFormat=this.m_rgbWfxFormat;
				int cBitsPerSampleMix2 = this.m_cBitsPerSampleMix;
				cBitsPerSampleMix=cBitsPerSampleMix2;
				LogUtil1.LogEntryCoded(140, fullpathSrc, fullpathExport, StrUtl.HexStrOfRgb(this.m_rgbWfxFormat), cBitsPerSampleMix2);
			}
			return !this.m_fCancel;
		}
		/// <summary>
		/// Shows the new value in the slider's text box and sets the matching mixer volume. The
		/// MixSrc and MixLineIn flags map any slider to sources 1 and 5; otherwise slider 0 maps to
		/// source 2 and slider 1 to source 3.
		/// </summary>
		private void SliderVolUpdate(object sender, int iValNew)
		{
			bool fFirstSlider = ((Slider)sender).Equals(this.SliderVol_0);
			TextBox textBox;
			if (fFirstSlider)
			{
				textBox=this.TextTmp_0;
			}
			else
			{
				textBox=this.TextTmp_1;
			}
			textBox.Text=Convert.ToString(iValNew);
			// MixSrc is exclusive with the branches below, so a MixSrc flag sets only source 1.
			if ((this.m_flagsShow & SHOWEXP.MixSrc & 3840) != 0)
			{
				MxlineUtil.SetVolOfMixerInputSource(1, PageMgr.Vol127OfVolUser(iValNew));
			}
			else if ((this.m_flagsShow & SHOWEXP.MixLineIn & 3840) != 0)
			{
				MxlineUtil.SetVolOfMixerInputSource(5, PageMgr.Vol127OfVolUser(iValNew));
			}
			else if (fFirstSlider)
			{
				MxlineUtil.SetVolOfMixerInputSource(2, PageMgr.Vol127OfVolUser(iValNew));
			}
			else
			{
				MxlineUtil.SetVolOfMixerInputSource(3, PageMgr.Vol127OfVolUser(iValNew));
			}
		}
		private void CmdBrowseIn_Click(object sender, EventArgs e)
		{
			string fullpath = this.m_strFullpathSrc;
			// The file must already exist. Cancelling leaves both the path and the text box as
			// they were.
			DialogResult result = PageMgr.FileOpen1(false, ref fullpath, ".WAV", "Audio files|*.wav|All files|*.*", "Select the input audio file (.wav) to be compressed", BaseFileUtil.FileMustExist | BaseFileUtil.HideReadOnly);
			if (result != DialogResult.Cancel)
			{
				this.TextPathIn.Text=ShellUtil.FriendlyFolderName(fullpath);
				this.m_strFullpathSrc=fullpath;
			}
		}
		private void CmdBrowseOut_Click(object sender, EventArgs e)
		{
			string title = "Select output file";
			// Flag bit 4 (16) is the mixer-section flag.
			if ((this.m_flagsShow & 16) != 0)
			{
				title="Enter name of file where mixed audio file should be saved";
			}
			string text = PageMgr.PromptPathExportWav(title);
			// An empty or null result is treated as cancelled and keeps the earlier path.
			if (!string.IsNullOrEmpty(text))
			{
				this.m_strFullpathExport=text;
				this.TextPathOut.Text=ShellUtil.FriendlyFolderName(text);
			}
		}
		private void CmdQuality_Click(object sender, EventArgs e)
		{
			DlgAudioQuality dlgAudioQuality = new DlgAudioQuality();
			// Places the quality dialog at the button's offset from the form's top-left corner.
			dlgAudioQuality.Top=this.CmdQuality.Top + base.Top;
			dlgAudioQuality.Left=this.CmdQuality.Left + base.Left;
			if (dlgAudioQuality.ShowDlg(7, ref this.m_cBitsPerSample, ref this.m_cSamplesPerSecond, ref this.m_cChannels, ref this.m_rgbWfxFormat))
			{
				this.LabelFormat.Text=WaveConv.DecodeWfxFormatFriendlyName(this.m_rgbWfxFormat);
				int cBitsPerSample = this.m_cBitsPerSample;
				// Example: with wave-out at 16 bits, choosing 24 stores 24. Choosing 16 leaves any
				// earlier override in place.
				if (cBitsPerSample != Wvm.WaveOutBitsPerSample())
				{
					this.m_cBitsPerSampleMix=cBitsPerSample;
				}
			}
		}
		private void SliderVol_Scroll(object sender, ScrollEventArgs e)
		{
			this.SliderVolUpdate(sender, e.NewValue);
		}
		private void CmdCancel_Click(object sender, EventArgs e)
		{
			this.m_fCancel=true;
			this.Close();
		}
		/// <summary>
		/// OK closes the dialog only when each visible file section is valid. A return before Close
		/// leaves the dialog open for another try.
		/// </summary>
		private void CmdOK_Click(object sender, EventArgs e)
		{
			if ((this.m_flagsShow & 2) != 0)
			{
				// TextPathIn is filled only by browsing, so a source path passed into ShowDlg
				// still brings up the file prompt on the first OK.
				if (string.IsNullOrEmpty(this.TextPathIn.Text))
				{
					this.CmdBrowseIn_Click(null, null);
					if (string.IsNullOrEmpty(this.TextPathIn.Text))
					{
						return;
					}
				}
				if (!File.Exists(this.m_strFullpathSrc))
				{
					UiCtrl.SetCtrlFocus(this.TextPathIn);
					ErrMgr.MsgWarningFileNotFound(this.m_strFullpathSrc);
					return;
				}
			}
			if ((this.m_flagsShow & 1) != 0)
			{
				if (string.IsNullOrEmpty(this.TextPathOut.Text))
				{
					this.CmdBrowseOut_Click(null, null);
					if (string.IsNullOrEmpty(this.TextPathOut.Text))
					{
						return;
					}
				}
				// If this returns false, the dialog stays open.
				if (!PageMgr.KillIfFileExists1(this.m_strFullpathExport))
				{
					return;
				}
			}
			this.Close();
		}
		private void ComboMlMixer_SelectedIndexChanged(object sender, EventArgs e)
		{
			// While m_fIgnoreEvents is set, selection changes are not logged or applied.
			if (!this.m_fIgnoreEvents)
			{
				LogUtil1.LogControlClick(this.ComboMlMixer);
				if (!MxlineUtil.IsDisabled())
				{
					MxlineUtil.SetNameOfMixerInputSource(this.ComboMlMixer.Items[this.ComboMlMixer.SelectedIndex].ToString());
				}
			}
		}
		private void CmdNonPcmFormats_Click(object sender, EventArgs e)
		{
			int hr = DlgAudioQuality.ShowNonPcmFormatsDialog(ref this.m_rgbWfxFormat);
			// The method returns early on one specific result code, or when MsgIfHresult reports
			// hr, and the label keeps its old text.
			if (hr == -2147217393 || ErrMgr.MsgIfHresult(hr))
			{
				return;
			}
			this.LabelFormat.Text=WaveConv.DecodeWfxFormatFriendlyName(this.m_rgbWfxFormat);
			int new_wBitsPerSample = Wvm.WaveOutBitsPerSample();
			WaveConv.EncodePcmWfxFormat(0, new_wBitsPerSample, 0);
			byte[] pWfxSrc = WaveConv.EncodePcmWfxFormat(0, 0, 0);
			IntPtr hgbSrc = InteropUtil.HandleOfRgb(pWfxSrc);
			IntPtr hgbDst = InteropUtil.HandleOfRgb(this.m_rgbWfxFormat);
			// Asks the first wave object whether the source PCM format can convert to the chosen
			// format. Both handles are freed right after the call.
			int num = ((iWave)Wvm.g_rgWave[0]).IsConversionPossible(hgbSrc.ToInt32(), hgbDst.ToInt32());
			InteropUtil.FreeHandleOfRgb(hgbDst);
			InteropUtil.FreeHandleOfRgb(hgbSrc);
			if (num != 0)
			{
				// At most one retry runs at 16 bits: once the value is 16, the loop condition
				// fails. No retry happens when wave-out is already 16 bits.
				while (new_wBitsPerSample != 16)
				{
					new_wBitsPerSample=16;
					WaveConv.EncodePcmWfxFormat(0, 16, 0);
					pWfxSrc=WaveConv.EncodePcmWfxFormat(0, 0, 0);
					hgbSrc=InteropUtil.HandleOfRgb(pWfxSrc);
					hgbDst=InteropUtil.HandleOfRgb(this.m_rgbWfxFormat);
					num=((iWave)Wvm.g_rgWave[0]).IsConversionPossible(hgbSrc.ToInt32(), hgbDst.ToInt32());
					InteropUtil.FreeHandleOfRgb(hgbDst);
					InteropUtil.FreeHandleOfRgb(hgbSrc);
					if (num == 0)
					{
						break;
					}
				}
			}
			// The stored bit depth can be the 16-bit fallback even if that retry also reported no
			// conversion. A nonzero hr that reached this point is shown as a message instead.
			if (hr == 0)
			{
				if (new_wBitsPerSample != Wvm.WaveOutBitsPerSample())
				{
					this.m_cBitsPerSampleMix=new_wBitsPerSample;
				}
			}
			else
			{
				DlgMsg.ShowDlgMsg(ErrMgr.MsgOfHresult(hr), 0);
			}
		}
		protected override void Dispose(bool disposing)
		{
			// The components container holds the tooltip. Base disposal runs even if disposing the
			// container throws.
			if (disposing)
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
