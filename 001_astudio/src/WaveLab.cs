/*
 * Synthesizes a short mono tone from three hand-drawn 183-point curves (one cycle of wave shape,
 * pitch over time, volume over time), then plays it or copies it to the clipboard. ShowHide with
 * flag 2 borrows the first global wave and a temporary sequence, saving the sample rate, bit
 * depths and active track; flag 32 restores them. Every edit to a curve, the duration or the pitch
 * goes through InvalidateWave, which discards the rendered audio. CreateWave renders it again only
 * when Play or Copy needs it, passing 512-sample blocks to WriteWave.
 */
using System;
using System.Windows.Forms;
using IAddins;
using AsNative;
using AsBase;
using addUtil;
using asUiCtrls;
namespace astudio
{
	public class WaveLab : IAsEditForm
	{
		private Button CmdCopy;
		private Button CmdPlay;
		private TextBox TextDuration;
		private Button WaveKindRamp;
		private Button WaveKindTriangle;
		private Button WaveKindSquare;
		private Button WaveKindCosine;
		private PictureBox VolumePict;
		private PictureBox PitchPict;
		private PictureBox WavePict;
		private Label hzDisplay;
		private PictureBox Image3;
		private PictureBox Image2;
		private PictureBox Image1;
		private Label Label4;
		private Label Label3;
		private Label Label2;
		private Label Label1;
		private ToolTip ToolTip1;
		private static int WIN_HEIGHT = 150;
		private static int WIN_WIDTH2 = 91;
		private static int WIN_WIDTH = 183;
		private GraphCtrl m_waveCtrl;
		private GraphCtrl m_pitchCtrl;
		private GraphCtrl m_volumeCtrl;
		/// <summary>
		/// Wave taken from Wvm.g_rgWave[0] by AllocWave; null before that and again after the form
		/// is hidden.
		/// </summary>
		private Wave m_wave;
		private int m_iTrack;
		private double m_dDuration;
		private bool m_fDurChanged;
		/// <summary>
		/// True only while the cosine preset is untouched; CreateWave then computes a sine directly
		/// instead of reading the wave graph.
		/// </summary>
		private bool m_fPureCos;
		/// <summary>
		/// Set only when CreateWave finishes every block write; InvalidateWave and ShowHide clear
		/// it.
		/// </summary>
		private bool m_fWaveValid;
		/// <summary>
		/// Fixed frequency in Hz set by SetPitch; 0 means each sample reads its pitch from the
		/// pitch graph, and any mouse activity on that graph resets it to 0.
		/// </summary>
		private int m_iPitch;
		/// <summary>
		/// Makes the cosine preset load only on the first show, so a shape drawn earlier survives a
		/// later hide and show.
		/// </summary>
		private bool m_fDefaultedWaveKind;
		/// <summary>
		/// These four saved values are captured by AllocWave and put back by ShowHide under flag
		/// 32.
		/// </summary>
		private int m_samplesPerSecondSave;
		private int m_bitsPerSampleOutSave;
		private int m_bitsPerSampleInSave;
		private int m_iTrackActiveSave;
		// Required by the Windows Form Designer
		private System.ComponentModel.Container components = null;
		public WaveLab()
		{
			// If InitializeComponent or AfterConstructed throws, the finally block disposes the
			// half-built form before the exception propagates.
			bool fConstructed = false;
			try
			{
				InitializeComponent();
				AfterConstructed();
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
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			CmdCopy = new Button();
			CmdPlay = new Button();
			TextDuration = new TextBox();
			WaveKindRamp = new Button();
			WaveKindTriangle = new Button();
			WaveKindSquare = new Button();
			WaveKindCosine = new Button();
			VolumePict = new PictureBox();
			PitchPict = new PictureBox();
			WavePict = new PictureBox();
			hzDisplay = new Label();
			Image3 = new PictureBox();
			Image2 = new PictureBox();
			Image1 = new PictureBox();
			Label4 = new Label();
			Label3 = new Label();
			Label2 = new Label();
			Label1 = new Label();
			ToolTip1 = new ToolTip(components);
			SuspendLayout();
			//'TextDuration
			TextDuration.Name = "TextDuration";
			TextDuration.TabIndex = 5;
			TextDuration.Location = new System.Drawing.Point(307, 243);
			TextDuration.Size = new System.Drawing.Size(66, 25);
			TextDuration.Text = "";
			TextDuration.AutoSize = false;
			TextDuration.TextChanged += new System.EventHandler(this.TextDuration_TextChanged);
			TextDuration.Leave += new System.EventHandler(this.TextDuration_LostFocus);
			//' CmdCopy
			CmdCopy.Name = "CmdCopy";
			CmdCopy.TabIndex = 6;
			ToolTip1.SetToolTip(CmdCopy, "Copy audio to clipboard");
			CmdCopy.Location = new System.Drawing.Point(378, 243);
			CmdCopy.Size = new System.Drawing.Size(57, 25);
			CmdCopy.Text = "Copy";
			CmdCopy.UseVisualStyleBackColor = true;
			CmdCopy.Click += new System.EventHandler(this.CmdCopy_Click);
			//' CmdPlay
			CmdPlay.Name = "CmdPlay";
			CmdPlay.TabIndex = 14;
			CmdPlay.Location = new System.Drawing.Point(436, 243);
			CmdPlay.Size = new System.Drawing.Size(58, 25);
			CmdPlay.Text = "Play";
			CmdPlay.UseVisualStyleBackColor = true;
			CmdPlay.Click += new System.EventHandler(this.CmdPlay_Click);
			//' WaveKindRamp
			WaveKindRamp.Name = "WaveKindRamp";
			WaveKindRamp.TabIndex = 3;
			WaveKindRamp.Location = new System.Drawing.Point(96, 243);
			WaveKindRamp.Size = new System.Drawing.Size(79, 25);
			WaveKindRamp.Text = "Ramp";
			WaveKindRamp.UseVisualStyleBackColor = true;
			WaveKindRamp.Click += new System.EventHandler(this.WaveKind_Click);
			//' WaveKindTriangle
			WaveKindTriangle.Name = "WaveKindTriangle";
			WaveKindTriangle.TabIndex = 1;
			WaveKindTriangle.Location = new System.Drawing.Point(96, 218);
			WaveKindTriangle.Size = new System.Drawing.Size(79, 25);
			WaveKindTriangle.Text = "Triangle";
			WaveKindTriangle.UseVisualStyleBackColor = true;
			WaveKindTriangle.Click += new System.EventHandler(this.WaveKind_Click);
			//' WaveKindSquare
			WaveKindSquare.Name = "WaveKindSquare";
			WaveKindSquare.TabIndex = 2;
			WaveKindSquare.Location = new System.Drawing.Point(16, 243);
			WaveKindSquare.Size = new System.Drawing.Size(79, 25);
			WaveKindSquare.Text = "Square";
			WaveKindSquare.UseVisualStyleBackColor = true;
			WaveKindSquare.Click += new System.EventHandler(this.WaveKind_Click);
			//' WaveKindCosine
			WaveKindCosine.Name = "WaveKindCosine";
			WaveKindCosine.TabIndex = 0;
			WaveKindCosine.Location = new System.Drawing.Point(16, 218);
			WaveKindCosine.Size = new System.Drawing.Size(79, 25);
			WaveKindCosine.Text = "Cosine Wave";
			WaveKindCosine.UseVisualStyleBackColor = true;
			WaveKindCosine.Click += new System.EventHandler(this.WaveKind_Click);
			//' VolumePict
			VolumePict.Name = "VolumePict";
			VolumePict.TabStop = false;
			VolumePict.TabIndex = 9;
			VolumePict.Location = new System.Drawing.Point(333, 16);
			VolumePict.Size = new System.Drawing.Size(162, 156);
			VolumePict.BorderStyle = BorderStyle.Fixed3D;
			VolumePict.MouseDown += new MouseEventHandler(this.VolumePict_MouseDown);
			VolumePict.MouseMove += new MouseEventHandler(this.VolumePict_MouseMove);
			VolumePict.MouseUp += new MouseEventHandler(this.VolumePict_MouseUp);
			VolumePict.Paint += new PaintEventHandler(this.VolumePict_Paint);
			//' PitchPict
			PitchPict.Name = "PitchPict";
			PitchPict.TabStop = false;
			PitchPict.TabIndex = 8;
			PitchPict.Location = new System.Drawing.Point(170, 16);
			PitchPict.Size = new System.Drawing.Size(162, 156);
			PitchPict.BorderStyle = BorderStyle.Fixed3D;
			PitchPict.MouseDown += new MouseEventHandler(this.PitchPict_MouseDown);
			PitchPict.MouseMove += new MouseEventHandler(this.PitchPict_MouseMove);
			PitchPict.MouseUp += new MouseEventHandler(this.PitchPict_MouseUp);
			PitchPict.MouseLeave += new EventHandler(this.PitchPict_MouseLeave);
			PitchPict.Paint += new PaintEventHandler(this.PitchPict_Paint);
			//' WavePict
			WavePict.Name = "WavePict";
			WavePict.TabStop = false;
			WavePict.TabIndex = 7;
			WavePict.Location = new System.Drawing.Point(7, 16);
			WavePict.Size = new System.Drawing.Size(162, 156);
			WavePict.BorderStyle = BorderStyle.Fixed3D;
			WavePict.MouseDown += new MouseEventHandler(this.WavePict_MouseDown);
			WavePict.MouseMove += new MouseEventHandler(this.WavePict_MouseMove);
			WavePict.MouseUp += new MouseEventHandler(this.WavePict_MouseUp);
			WavePict.Paint += new PaintEventHandler(this.WavePict_Paint);
			//' hzDisplay
			hzDisplay.Name = "hzDisplay";
			hzDisplay.TabIndex = 4;
			hzDisplay.Location = new System.Drawing.Point(245, 202);
			hzDisplay.Size = new System.Drawing.Size(74, 17);
			hzDisplay.Text = "";
			hzDisplay.BorderStyle = BorderStyle.Fixed3D;
			//' Image1
			Image1.Name = "Image1";
			Image1.Location = new System.Drawing.Point(40, 178);
			Image1.Size = new System.Drawing.Size(32, 32);
			Image1.BorderStyle = BorderStyle.None;
			//' Image2
			Image2.Name = "Image2";
			Image2.Location = new System.Drawing.Point(210, 178);
			Image2.Size = new System.Drawing.Size(32, 32);
			Image2.BorderStyle = BorderStyle.None;
			//' Image3
			Image3.Name = "Image3";
			Image3.Location = new System.Drawing.Point(364, 178);
			Image3.Size = new System.Drawing.Size(32, 32);
			Image3.BorderStyle = BorderStyle.None;
			//' Label4
			Label4.Name = "Label4";
			Label4.TabIndex = 13;
			Label4.Location = new System.Drawing.Point(202, 243);
			Label4.Size = new System.Drawing.Size(108, 17);
			Label4.Text = "Duration in seconds:";
			//' Label3
			Label3.Name = "Label3";
			Label3.TabIndex = 12;
			Label3.Location = new System.Drawing.Point(396, 186);
			Label3.Size = new System.Drawing.Size(98, 17);
			Label3.Text = "Volume over Time";
			//' Label2
			Label2.Name = "Label2";
			Label2.TabIndex = 11;
			Label2.Location = new System.Drawing.Point(243, 186);
			Label2.Size = new System.Drawing.Size(82, 17);
			Label2.Text = "Pitch over Time";
			//' Label1
			Label1.Name = "Label1";
			Label1.TabIndex = 10;
			Label1.Location = new System.Drawing.Point(73, 186);
			Label1.Size = new System.Drawing.Size(66, 17);
			Label1.Text = "Wave Form";
			//' WaveLab
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			ShowInTaskbar = false;
			MinimizeBox = false;
			MaximizeBox = false;
			ControlBox = false;
			Controls.Add(CmdCopy);
			Controls.Add(CmdPlay);
			Controls.Add(TextDuration);
			Controls.Add(WaveKindRamp);
			Controls.Add(WaveKindTriangle);
			Controls.Add(WaveKindSquare);
			Controls.Add(WaveKindCosine);
			Controls.Add(VolumePict);
			Controls.Add(PitchPict);
			Controls.Add(WavePict);
			Controls.Add(hzDisplay);
			Controls.Add(Image3);
			Controls.Add(Image2);
			Controls.Add(Image1);
			Controls.Add(Label4);
			Controls.Add(Label3);
			Controls.Add(Label2);
			Controls.Add(Label1);
			Name = "WaveLab";
			FormBorderStyle = FormBorderStyle.None;
			Text = "";
			ClientSize = new System.Drawing.Size(517, 283);
			StartPosition = FormStartPosition.Manual;
			ResumeLayout(false);
			PerformLayout();
		}
		/// <summary>
		/// Drops the graph controls and the borrowed wave, then notifies PageMgr that the form is
		/// unloaded.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			m_waveCtrl = null;
			m_pitchCtrl = null;
			m_volumeCtrl = null;
			m_wave = null;
			PageMgr.FormIsUnloaded(15);
			base.OnFormClosed(e);
		}
		public override bool ShowHide(int flags)
		{
			// Any show or hide forces the next Play or Copy to render the audio again.
			m_fWaveValid = false;
			hzDisplay.Visible = false;
			if ((flags & 2) != 0)
			{
				AllocWave();
				if (!m_fDefaultedWaveKind)
				{
					m_fDefaultedWaveKind = true;
					SetWaveKindCosine();
				}
				// The variable names swap between blocks, but all three controls receive
				// GetRegColor(0) first and GetRegColor(1) second.
				System.Drawing.Color cr;
				System.Drawing.Color cv;
				cv = RegUtilAs1.GetRegColor(1);
				cr = RegUtilAs1.GetRegColor(0);
				m_waveCtrl.SetColors(cr, cv);
				cr = RegUtilAs1.GetRegColor(1);
				cv = RegUtilAs1.GetRegColor(0);
				m_volumeCtrl.SetColors(cv, cr);
				cr = RegUtilAs1.GetRegColor(1);
				cv = RegUtilAs1.GetRegColor(0);
				m_pitchCtrl.SetColors(cv, cr);
				Show(); //modeless
			}
			if ((flags & 32) != 0)
			{
				if (Visible)
				{
					StopPlaying();
					Wvm.WaveUnload(m_wave);
					Wave wv;
					wv = (Wave) m_wave;
					if (wv != null)
					{
						int cBits;
						cBits = this.m_bitsPerSampleInSave;
						// InvalidateWave caps the wave at 16 bits, so a deeper original input
						// depth is restored here before the wave is released.
						if (cBits > (int) 16)
						{
							wv.SetBitsPerSample((short) cBits);
						}
					}
					m_wave = null;
					SeqMgr.RestoreOriginalSequence();
					g.Core.SetTrackActive(m_iTrackActiveSave);
					InvalidateWave();
					Hide();
				}
				//Restore to the previous SampleRate
				Wvm.ChangeSampleRate(this.m_samplesPerSecondSave);
				int cBitsSave;
				cBitsSave = m_bitsPerSampleOutSave;
				if (cBitsSave > (int) 16)
				{
					Wvm.SetWaveOutBitsPerSample(cBitsSave);
				}
			}
			return true;
		}
		public void StartPlaying()
		{
			if (m_wave == null | m_waveCtrl == null | m_pitchCtrl == null | m_volumeCtrl == null)
			{
				AllocWave();
			}
			if ((m_wave != null) && (m_waveCtrl != null) && (m_pitchCtrl != null) && (m_volumeCtrl != null))
			{
				if (CreateWave() == true && ((iWave) m_wave).CbData > 0)
				{
					// The third argument is the duration times 44100; for the default 0.2 s that
					// is 8820.
					RecPlay.StartPlayingWave((ISrcWave) m_wave, 0, (int) (m_dDuration * 44100));
				}
			}
			else
			{
				ErrMgr.DebugAssertFalseUlc(95126);
			}
			return;
		}
		public void StopPlaying()
		{
			RecPlay.StopPlaying(false);
			return;
		}
		public void SetWaveKindCosine()
		{
			WaveKind_Click(WaveKindCosine, null);
		}
		public void SetDuration(double dSeconds)
		{
			m_dDuration = dSeconds;
		}
		/// <summary>
		/// Maps a frequency onto a piecewise scale: 0–100 Hz covers 0–0.25, 100–1000 Hz covers
		/// 0.25–0.5 and 1000–10000 Hz covers 0.5–1.0. The result times 90 becomes a flat pitch
		/// line. Example: 440 Hz gives 0.344, so the line sits at 31.
		/// </summary>
		public void SetPitch(int freq)
		{
			m_iPitch = freq;
			double rLog = 0;
			//Move the measurements into the range of the graph (0..90)
			if (freq <= 100)
			{
				rLog = freq * 0.0025d;
			}
			else if (freq < 1000)
			{
				rLog =  ((freq - 100) * (0.25d / 900d) + 0.25d);
			}
			else if (freq < 10000)
			{
				rLog =  ((freq - 1000) * (0.5d / 9000d) + 0.5d);
			}
			else
			{
				// Frequencies of 10000 and above leave rLog at 0, which draws the line at the
				// bottom.
				ErrMgr.DebugAssertFalseUlc(1495);
			}
			m_pitchCtrl.SetDataRange(0, 182, (int) (rLog * 90d));
			InvalidateWave();
		}
		/// <summary>
		/// Stops playback, unloads the rendered data, caps the wave at 16 bits and refreshes the
		/// track view. Playback restarts afterwards if it was running, which renders the wave again
		/// with the new settings.
		/// </summary>
		private void InvalidateWave()
		{
			bool fPlaying;
			fPlaying = IsPlaying();
			StopPlaying();
			m_fWaveValid = false;
			Wvm.WaveUnload(m_wave);
			Wvm.InvalidateWaveMix();
			Wave wv;
			wv = (Wave) m_wave;
			if (wv != null)
			{
				if (wv.BitsPerSample > (int) 16)
				{
					wv.SetBitsPerSample((short) 16);
				}
			}
			TrkWave wv2;
			wv2 = (TrkWave) PageMgr.FormOf(14);
			 wv2.InvalidateMyView();
			if (fPlaying)
			{
				StartPlaying();
			}
		}
		private void CmdPlay_Click(object sender, EventArgs e)
		{
			LogUtil1.LogControlClick(CmdPlay);
			if (IsPlaying())
			{
				StopPlaying();
			}
			else if (Wvm.WarnIfNoAudioOut(false) == false)
			{
				StartPlaying();
			}
		}
		private bool IsPlaying()
		{
			return  WOut.IsPlaying() && !Rtas.IsOpenToWaveOut();	// the metronome's idle mix is not the lab playing
		}
		/// <summary>
		/// Piecewise scale: the lower quarter is linear to 100 Hz. Examples: y=0.2 gives 80, y=0.5
		/// gives 733, y=0.7 gives 1240, which becomes 3160 in the top band, and y=1.0 gives 10000.
		/// </summary>
		private int FreqOfY(double y)
		{
			//Convert a y-coordinate value (scaled to 0..1) into a frequency
			int rc;
			rc = (int) (y * 400.0d);
			if (rc > 100)
			{
				rc = (rc - 100) * 19 / 3 + 100;
				if (rc > 1000)
				{
					rc = rc * 9 - 8000;
				}
			}
			return rc;
		}
		private void AfterConstructed()
		{
			System.Drawing.Color cBackColor;
		    Form core;
            core = g.Core;
			cBackColor = core.BackColor;
			BackColor = cBackColor;
			m_waveCtrl = new GraphCtrl();
			m_pitchCtrl = new GraphCtrl();
			m_volumeCtrl = new GraphCtrl();
			LocalizeGen.LocalizeForm(this);
			m_iTrack =  - 1;
			// No wave yet
			TextDuration.Text = "0.2";
			m_dDuration = 0.2d;
			m_iPitch = 0;
			// Each graph holds 183 points, indices 0..182; the wave graph spans -100..100, while
			// pitch and volume span 0..100.
			m_waveCtrl.Init(WavePict, 183, - 100d, 100d);
			m_pitchCtrl.Init(PitchPict, 183, 0d, 100d);
			m_volumeCtrl.Init(VolumePict, 183, 0d, 100d);
			m_pitchCtrl.SetFlags(5);
			// Pitch and volume both start as a flat line at 35.
			m_pitchCtrl.SetDataRange(0, 182, 35);
			m_volumeCtrl.SetFlags(5);
			m_volumeCtrl.SetDataRange(0, 182, 35);
			Image1.Image = ImgUtil.ImageRsrcOfStr("Cosine");
			Image2.Image = ImgUtil.ImageRsrcOfStr("qnote");
			Image3.Image = ImgUtil.ImageRsrcOfStr("Speaker");
			return;
		}
		private void AllocWave()
		{
			//Find the wave track
			m_iTrack = 1;
			m_samplesPerSecondSave = Wvm.SamplesPerSec();
			int cBits;
			cBits = Wvm.WaveOutBitsPerSample();
			m_bitsPerSampleOutSave = cBits;
			// Output deeper than 16 bits is lowered to 16 while the form is in use; ShowHide
			// restores it.
			if (cBits > (int) 16)
			{
				Wvm.SetWaveOutBitsPerSample(16);
			}
			m_iTrackActiveSave = Core.TrackActive();
			Wave wv;
			wv =  Wvm.g_rgWave[0];
			m_wave = wv;
			m_bitsPerSampleInSave = wv.BitsPerSample;
			m_wave.Channels = (short) 1;

			// Track 1 of a temporary sequence must be kind 2; otherwise a new temporary sequence
			// is made and the track is set to that kind.
			if (SeqMgr.InTempSequence() == false || TrkUtil.TrackKind(m_iTrack) != 2)
			{
					SeqMgr.MakeTempSequence();
					TrkUtil.SetTrackKind(m_iTrack, 2);
			}
			InvalidateWave();
		}
		private void TextDuration_TextChanged(object sender, EventArgs e)
		{
			m_fDurChanged = true;
		}
		private void TextDuration_LostFocus(object sender, EventArgs e)
		{
			double d;
			if (m_fDurChanged)
			{
				m_fDurChanged = false;
				// The entry is parsed only if it changed since the last leave. A result below 0.01
				// is rejected: the old value is shown again and focus returns to the box.
				d = UiPrompt.NumberOfString(TextDuration.Text, 0.01d, 10d); //Get value in seconds
				if (d < 0.01d)
				{
					TextDuration.Text = Convert.ToString(m_dDuration);
					UiCtrl.SetCtrlFocus(TextDuration);
				}
				else
				{
					m_dDuration = d;
					InvalidateWave();
				}
			}
		}
		private void VolumePict_Paint(object sender, PaintEventArgs e)
		{
			m_volumeCtrl.Draw(e.Graphics);
		}
		private void WaveKind_Click(object sender, EventArgs e)
		{
			int x;
			int nData = 0;
			Button pb;
			double dbZ, dbT;
			// Picking a preset overwrites all 183 wave-graph points.
			m_fPureCos = (sender == WaveKindCosine);
			pb = (Button) sender;
			LogUtil1.LogControlClick(pb);
			StopPlaying();
			m_iTrack = 1;
			InvalidateWave();
			for (x = 0; x <= 182; x++)
			{
				dbZ = x;
				if (ReferenceEquals(pb, WaveKindCosine))
				{
					// Example: x=0 gives 0 and x=46 gives 94, the first peak.
					nData = (int) (System.Math.Sin(dbZ * 0.0343343459408720d) * 95.0d);
				}
				else if (ReferenceEquals(pb, WaveKindSquare))
				{
					int nTemp;
					nTemp = 90;
					// Points 0..91 sit at -90 and points 92..182 at +90.
					if (x <= 91)
					{
						nTemp =  - nTemp;
					}
					nData = nTemp;
				}
				else if (ReferenceEquals(pb, WaveKindTriangle))
				{
					// Runs from -90 at x=0, up to 89 at x=91, and down to -88 at x=182.
					nData = (int) ((1d - System.Math.Abs(dbZ - 91.50d) * (1d / 45.750d)) * 90.0d);
				}
				else if (ReferenceEquals(pb, WaveKindRamp))
				{
					// For x in 0..182, dbT stays below 2, so the truncated term is 0 and the value
					// is (dbT-1)*90. That gives -90 at x=0, 0 at x=91 and 89 at x=182.
					dbT = dbZ * (1d / 91.50d);
					nData = (int) (((- 1) - ((int) (dbT * - 0.5d)) * - 2 + dbT) * 90.0d);
				}
				m_waveCtrl.SetData(x, nData);
			}
			WavePict.Refresh();
		}
		private void WavePict_Paint(object sender, PaintEventArgs e)
		{
			m_waveCtrl.Draw(e.Graphics);
		}
		private void WavePict_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				m_waveCtrl.Mouse(2, e);
			}
		}
		private void VolumePict_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				m_volumeCtrl.Mouse(0, e);
			}
			// Any button press invalidates the wave, not just a left click.
			InvalidateWave();
		}
		private void VolumePict_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				m_volumeCtrl.Mouse(1, e);
				InvalidateWave();
			}
		}
		private void VolumePict_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				m_volumeCtrl.Mouse(2, e);
			}
		}
		private void WavePict_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				m_waveCtrl.Mouse(1, e);
				InvalidateWave();
				m_fPureCos = false;
			}
		}
		private void WavePict_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				m_waveCtrl.Mouse(0, e);
				m_fPureCos = false;
			}
			InvalidateWave();
		}
		private void PitchPict_Paint(object sender, PaintEventArgs e)
		{
			m_pitchCtrl.Draw(e.Graphics);
		}
		private void PitchPict_MouseLeave(object sender, EventArgs e)
		{
			hzDisplay.Visible = false;
		}
		private void PitchPict_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				m_pitchCtrl.Mouse(2, e);
			}
		}
		private void PitchPict_MouseMove(object sender, MouseEventArgs e)
		{
			double rFreq, rZ;
			if (e.Button == MouseButtons.Left)
			{
				m_pitchCtrl.Mouse(1, e);
				InvalidateWave();
			}
			// Converts the cursor height, measured from the bottom, to a 0..1 fraction and shows
			// its frequency even when no button is held.
			rZ = UiCtrl.ClientHeight(PitchPict) - e.Y;
			rFreq = rZ / UiCtrl.ClientHeight(PitchPict);
			rFreq =FreqOfY(rFreq);
			UiCtrl.SetCtrlCaption(hzDisplay, Convert.ToString(rFreq) + " Hz");
			hzDisplay.Visible = true;
			m_iPitch = 0;
		}
		private void PitchPict_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				m_pitchCtrl.Mouse(0, e);
			}
			InvalidateWave();
			m_iPitch = 0;
		}
		private void CmdCopy_Click(object sender, EventArgs e)
		{
			StopPlaying();
			LogUtil1.LogControlClick(CmdCopy);
			if (CreateWave() == true)
			{
				//wait until play is complete
				if (IsPlaying())
				{
					do
					{
						PageMgr.MyDoEvents();
					} while (IsPlaying());
				}
				ClipUtl.WaveClipCopy(m_wave, 0, ((iWave)m_wave).CbData);
			}
		}
		/// <summary>
		/// Returns true on every path; callers see a failure only through m_fWaveValid or an empty
		/// CbData.
		/// </summary>
		private bool CreateWave()
		{
			short[] rgBuf;
			int cbSamples;
			double rDelta;
			int pitch;
			double rPitch;
			double rVol;
			double rVolume;
			int waveData;
			int iSam, iInSam;
			int iVol1, iVol2;
			GraphCtrl rWave;
			GraphCtrl volCtrl;
			double mu, rminusmu; //For interpolation
			int i1, i2;
			double rdb;
			bool fOk;
			Wave wvSeg;
			if (m_fWaveValid == false)
			{
				rgBuf = new short[512];
				PageMgr.HourGlass(true);
				wvSeg = m_wave;
				if (wvSeg != null && m_waveCtrl != null && m_pitchCtrl != null && m_volumeCtrl != null)
				{
					//Clear the wave
					InvalidateWave();
					// Example: 44100 samples per second over 0.2 s gives 8820 samples.
					cbSamples = (int) (wvSeg.SamplesPerSecond * m_dDuration); //Get the number of samples
					if (Wvm.WaveSetCb(wvSeg ,Wvm.BytesPerSample(wvSeg) * cbSamples))
					{
						//Change size of wave file
						wvSeg.SetPosition(0); //Set pointers to zero
						iInSam = 0;
						rPitch = 0;
						iSam = 0;
						fOk = true;
						//Generate the wave
						while (iSam < cbSamples)
						{
							rdb = iSam;
							// Maps the sample index onto the 0..182 time axis shared by the volume
							// and pitch graphs; volume is interpolated linearly between
							// neighbouring points, with the last point clamped.
							rDelta = rdb * 182d / cbSamples;
							iVol1 = (int) (rDelta);
							volCtrl = m_volumeCtrl;
							rVol = volCtrl.GetData(iVol1);
							if (iVol1 + 1 < 183)
							{
								iVol2 = iVol1 + 1;
							}
							else
							{
								iVol2 = iVol1;
							}
							mu = rDelta - iVol1;
							rminusmu = 1d - mu;
							rVolume = (volCtrl.GetData(iVol2) * mu + rminusmu * rVol) * (1d / 100.0d);
							pitch = m_iPitch;
							if (pitch == 0)
							{
								// Pitch is read at the lower point without interpolation.
								pitch = FreqOfY(m_pitchCtrl.GetData(iVol1) * (1d / 100.0d));
							}
							if (m_fPureCos)
							{
								//If cos wave is sent then simply give the function to generate
								rDelta = System.Math.Sin(pitch * rdb * 0.0001424758573056594d) * 15000.0d;
							}
							else
							{
								i1 = (int) rPitch;
								rWave = m_waveCtrl;
								rVol = rWave.GetData(i1);
								if (i1 + 1 >= 183)
								{
									i2 = 0;
								}
								else
								{
									i2 = i1 + 1;
								}
								mu = rPitch - i1;
								// Wave-graph values of -100..100 become about ±15000 before volume
								// scaling; the neighbour wraps from 182 back to 0 because the
								// graph is one cycle.
								rDelta = (int) ((rWave.GetData(i2) * mu + (1d - mu) * rVol) * 150d);
							}
							waveData = (int) (rDelta * rVolume);
							rgBuf[iInSam] = (short) waveData;
							iSam++;
							iInSam++;
							// A full 512-sample buffer is flushed and refilled; a failed write
							// stops generation and leaves the wave invalid.
							if (iInSam >= 512)
							{
								if (!WriteWave(rgBuf, iInSam))
								{
									fOk = false;
									break;
								}
								iInSam = 0;
							}
							// Phase advances in table points per sample. Example: 441 Hz gives
							// 441*183/44100, about 1.83 points, and it wraps at 183.
							rPitch = pitch * 183 * 2.2675736961451248e-05 + rPitch;
							while (rPitch >= 183d)
							{
								rPitch =  (rPitch - 183d);
							}
						}
						// Writes any partial block that remains after the loop.
						if (fOk && iInSam > 0)
						{
							if (!WriteWave(rgBuf, iInSam))
							{
								fOk = false;
							}
						}
						if (fOk)
						{
							m_fWaveValid = true;
						}
					}
				}
				else
				{
					ErrMgr.DebugAssertFalseUlc(95125);
				}
				PageMgr.HourGlass(false);
			}
			return true;
		}
		/// <summary>
		/// Writes cSamples generated samples to the wave, converting them to its bit depth; returns
		/// true when MsgIfHresult reports no error.
		/// </summary>
		private bool WriteWave( short[] buf,int cSamples)
		{
			int i;
			IntPtr pMem;
			int cb;
			int cbWrote;
			int hr;
			if (((iWave)m_wave).BitsPerSample == 16)
			{
				cb = cSamples << 1;
			}
			else if (((iWave)m_wave).BitsPerSample == 8)
			{
				cb = cSamples;
				// Clip down to 8 bits
				i = 0;
				while (i < cSamples)
				{
					int x;
					// Packs two samples into one short, first sample in the low byte, each mapped
					// from -32768..32767 to 0..255. Example: 0 and 15000 become 127 and 185,
					// giving 47487.
					x = (((buf[i + 1] + 32768) * 255 / 65535) << 8) | ((buf[i] + 32768) * 255 / 65535);
					if (x > 32767)
					{
						// Sign-extends values above 32767 so the cast to short keeps the low 16
						// bits. Example: 47487 is stored as -18049.
						x = x | unchecked((int) 0xFFFF0000);
					}
					buf[i >> 1] = (short) x;
					i = i + 2;
				}
			}
			else
			{
				ErrMgr.DebugAssertFalseUlc(1494);
				return false;
			}
			// cb/2 is the count of shorts: cSamples for 16-bit data, half that for packed 8-bit
			// data.
			pMem = (IntPtr)InteropUtil.HandleOfRgs(buf, cb / 2);
			hr = ((iWave)m_wave).Write((int) pMem, 0, out cbWrote);
			InteropUtil.FreeHandleOfRgb(pMem);
			return ErrMgr.MsgIfHresult(hr) == false;
		}

        #region IDisposable Support

        /// <summary>
        /// For a disposing call, the designer components are released first; base.Dispose(true)
        /// runs even if that release throws.
        /// </summary>
        protected override void Dispose(bool b)
        {
            if (b)
            {
                try
                {
                    acov();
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

        #endregion

        #region IDisposable Support

        private void acov()
        {
            System.ComponentModel.Container argobj = components;
            if (argobj != null)
            {
                ((IDisposable)argobj).Dispose();
            }

        }

        #endregion
    }
} //end of root namespace astudio
