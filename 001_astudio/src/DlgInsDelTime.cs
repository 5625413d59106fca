/*
 * Runs a modal dialog for editing the start and length of a time range, in samples, milliseconds,
 * measures, quarter notes, eighth notes or ticks, and for choosing whether MIDI and audio tracks
 * take part. ShowDlg copies the selection from sel into the m_ fields and picks a default unit.
 * UpdateCtrls_Click then renders the chosen unit into the text boxes. OkCancel_Click parses the
 * boxes back into the fields for that unit. After ShowDialog returns, ShowDlg writes those fields
 * back into sel and flags. m_flags is shared throughout: bit 4 follows CheckMidiTracks, bit 2
 * follows CheckAudioTracks, and bit 1 chooses the insert or delete wording and defaults.
 */
namespace astudio
{
	using System;
	using System.Drawing;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	
	public class DlgInsDelTime:System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox TextDur;
		private System.Windows.Forms.Button CmdCancel;
		private System.Windows.Forms.Button CmdOK;
		private System.Windows.Forms.Label LabelPrompt;
		private System.Windows.Forms.CheckBox CheckMidiTracks;
		private System.Windows.Forms.CheckBox CheckAudioTracks;
		private System.Windows.Forms.GroupBox FrameUnits;
		private System.Windows.Forms.RadioButton Option_Msec;
		private System.Windows.Forms.RadioButton Option_Samples;
		private System.Windows.Forms.RadioButton Option_Ticks;
		private System.Windows.Forms.RadioButton Option_8ths;
		private System.Windows.Forms.RadioButton Option_QNotes;
		private System.Windows.Forms.RadioButton Option_Measures;
		private System.Windows.Forms.Label LabelStart;
		private System.Windows.Forms.Label LabelDur;
		private System.Windows.Forms.TextBox TextStart;
		
		//Form overrides dispose to clean up the component list.
		[DebuggerNonUserCode()]protected override void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				if ((components != null))
				{
					components.Dispose();
				}
			}
			base.Dispose(Disposing);
		}
		
		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;
		[System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent()
		{
			this.TextDur = new System.Windows.Forms.TextBox();
			this.CmdCancel = new System.Windows.Forms.Button();
			this.CmdCancel.Click += new System.EventHandler(this.OkCancel_Click);
			this.CmdOK = new System.Windows.Forms.Button();
			this.CmdOK.Click += new System.EventHandler(this.OkCancel_Click);
			this.LabelPrompt = new System.Windows.Forms.Label();
			this.CheckMidiTracks = new System.Windows.Forms.CheckBox();
			this.CheckMidiTracks.Click += new System.EventHandler(this.UpdateCtrls_Click);
			this.CheckAudioTracks = new System.Windows.Forms.CheckBox();
			this.CheckAudioTracks.Click += new System.EventHandler(this.UpdateCtrls_Click);
			this.FrameUnits = new System.Windows.Forms.GroupBox();
			this.Option_Msec = new System.Windows.Forms.RadioButton();
			this.Option_Msec.Click += new System.EventHandler(this.UpdateCtrls_Click);
			this.Option_Samples = new System.Windows.Forms.RadioButton();
			this.Option_Samples.Click += new System.EventHandler(this.UpdateCtrls_Click);
			this.Option_Ticks = new System.Windows.Forms.RadioButton();
			this.Option_Ticks.Click += new System.EventHandler(this.UpdateCtrls_Click);
			this.Option_8ths = new System.Windows.Forms.RadioButton();
			this.Option_8ths.Click += new System.EventHandler(this.UpdateCtrls_Click);
			this.Option_QNotes = new System.Windows.Forms.RadioButton();
			this.Option_QNotes.Click += new System.EventHandler(this.UpdateCtrls_Click);
			this.Option_Measures = new System.Windows.Forms.RadioButton();
			this.Option_Measures.Click += new System.EventHandler(this.UpdateCtrls_Click);
			this.LabelStart = new System.Windows.Forms.Label();
			this.LabelDur = new System.Windows.Forms.Label();
			this.TextStart = new System.Windows.Forms.TextBox();
			this.FrameUnits.SuspendLayout();
			this.SuspendLayout();
			//
			//TextDur
			//
			this.TextDur.Location = new System.Drawing.Point(71, 257);
			this.TextDur.Name = "TextDur";
			this.TextDur.Size = new System.Drawing.Size(86, 20);
			this.TextDur.TabIndex = 0;
			this.TextDur.Text = "0";
			this.TextDur.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			//
			//CmdCancel
			//
			this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CmdCancel.Location = new System.Drawing.Point(260, 252);
			this.CmdCancel.Name = "CmdCancel";
			this.CmdCancel.Size = new System.Drawing.Size(74, 25);
			this.CmdCancel.TabIndex = 6;
			this.CmdCancel.Text = "Cancel";
			//
			//CmdOK
			//
			this.CmdOK.Location = new System.Drawing.Point(183, 251);
			this.CmdOK.Name = "CmdOK";
			this.CmdOK.Size = new System.Drawing.Size(74, 25);
			this.CmdOK.TabIndex = 5;
			this.CmdOK.Text = "OK";
			//
			//LabelPrompt
			//
			this.LabelPrompt.Location = new System.Drawing.Point(10, 9);
			this.LabelPrompt.Name = "LabelPrompt";
			this.LabelPrompt.Size = new System.Drawing.Size(324, 78);
			this.LabelPrompt.TabIndex = 7;
			//
			//CheckMidiTracks
			//
			this.CheckMidiTracks.AutoSize = true;
			this.CheckMidiTracks.Location = new System.Drawing.Point(172, 109);
			this.CheckMidiTracks.Name = "CheckMidiTracks";
			this.CheckMidiTracks.Size = new System.Drawing.Size(132, 17);
			this.CheckMidiTracks.TabIndex = 8;
			this.CheckMidiTracks.Text = "Include all MIDI tracks";
			this.CheckMidiTracks.UseVisualStyleBackColor = true;
			//
			//CheckAudioTracks
			//
			this.CheckAudioTracks.AutoSize = true;
			this.CheckAudioTracks.Location = new System.Drawing.Point(172, 132);
			this.CheckAudioTracks.Name = "CheckAudioTracks";
			this.CheckAudioTracks.Size = new System.Drawing.Size(136, 17);
			this.CheckAudioTracks.TabIndex = 9;
			this.CheckAudioTracks.Text = "Include all Audio tracks";
			this.CheckAudioTracks.UseVisualStyleBackColor = true;
			//
			//FrameUnits
			//
			this.FrameUnits.Controls.Add(this.Option_Msec);
			this.FrameUnits.Controls.Add(this.Option_Samples);
			this.FrameUnits.Controls.Add(this.Option_Ticks);
			this.FrameUnits.Controls.Add(this.Option_8ths);
			this.FrameUnits.Controls.Add(this.Option_QNotes);
			this.FrameUnits.Controls.Add(this.Option_Measures);
			this.FrameUnits.Location = new System.Drawing.Point(13, 90);
			this.FrameUnits.Name = "FrameUnits";
			this.FrameUnits.Size = new System.Drawing.Size(144, 130);
			this.FrameUnits.TabIndex = 10;
			this.FrameUnits.TabStop = false;
			this.FrameUnits.Text = "Units";
			//
			//Option_Msec
			//
			this.Option_Msec.Location = new System.Drawing.Point(6, 99);
			this.Option_Msec.Name = "Option_Msec";
			this.Option_Msec.Size = new System.Drawing.Size(131, 17);
			this.Option_Msec.TabIndex = 10;
			this.Option_Msec.Text = "Milliseconds";
			//
			//Option_Samples
			//
			this.Option_Samples.Location = new System.Drawing.Point(6, 83);
			this.Option_Samples.Name = "Option_Samples";
			this.Option_Samples.Size = new System.Drawing.Size(131, 17);
			this.Option_Samples.TabIndex = 9;
			this.Option_Samples.Text = "Audio Samples";
			//
			//Option_Ticks
			//
			this.Option_Ticks.Location = new System.Drawing.Point(6, 67);
			this.Option_Ticks.Name = "Option_Ticks";
			this.Option_Ticks.Size = new System.Drawing.Size(131, 17);
			this.Option_Ticks.TabIndex = 8;
			this.Option_Ticks.Text = "MIDI Ticks";
			//
			//Option_8ths
			//
			this.Option_8ths.Location = new System.Drawing.Point(6, 51);
			this.Option_8ths.Name = "Option_8ths";
			this.Option_8ths.Size = new System.Drawing.Size(114, 17);
			this.Option_8ths.TabIndex = 7;
			this.Option_8ths.Text = "Eighth notes";
			//
			//Option_QNotes
			//
			this.Option_QNotes.Location = new System.Drawing.Point(6, 35);
			this.Option_QNotes.Name = "Option_QNotes";
			this.Option_QNotes.Size = new System.Drawing.Size(114, 17);
			this.Option_QNotes.TabIndex = 6;
			this.Option_QNotes.Text = "Quarter notes";
			//
			//Option_Measures
			//
			this.Option_Measures.Location = new System.Drawing.Point(6, 19);
			this.Option_Measures.Name = "Option_Measures";
			this.Option_Measures.Size = new System.Drawing.Size(114, 17);
			this.Option_Measures.TabIndex = 5;
			this.Option_Measures.Text = "Measures";
			//
			//LabelStart
			//
			this.LabelStart.AutoSize = true;
			this.LabelStart.Location = new System.Drawing.Point(17, 229);
			this.LabelStart.Name = "LabelStart";
			this.LabelStart.Size = new System.Drawing.Size(29, 13);
			this.LabelStart.TabIndex = 11;
			this.LabelStart.Text = "Start";
			//
			//LabelDur
			//
			this.LabelDur.AutoSize = true;
			this.LabelDur.Location = new System.Drawing.Point(18, 260);
			this.LabelDur.Name = "LabelDur";
			this.LabelDur.Size = new System.Drawing.Size(47, 13);
			this.LabelDur.TabIndex = 12;
			this.LabelDur.Text = "Duration";
			//
			//TextStart
			//
			this.TextStart.Location = new System.Drawing.Point(71, 226);
			this.TextStart.Name = "TextStart";
			this.TextStart.Size = new System.Drawing.Size(86, 20);
			this.TextStart.TabIndex = 13;
			this.TextStart.Text = "0";
			this.TextStart.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			//
			//DlgInsDelTime
			//
			this.AcceptButton = this.CmdOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CmdCancel;
			this.ClientSize = new System.Drawing.Size(345, 287);
			this.ControlBox = false;
			this.Controls.Add(this.TextStart);
			this.Controls.Add(this.LabelDur);
			this.Controls.Add(this.LabelStart);
			this.Controls.Add(this.FrameUnits);
			this.Controls.Add(this.CheckAudioTracks);
			this.Controls.Add(this.CheckMidiTracks);
			this.Controls.Add(this.TextDur);
			this.Controls.Add(this.CmdCancel);
			this.Controls.Add(this.CmdOK);
			this.Controls.Add(this.LabelPrompt);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgInsDelTime";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.FrameUnits.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// Set true only by the cancel path of OkCancel_Click; ShowDlg clears it before showing,
		/// and its value decides both the write-back and the return value.
		/// </summary>
		private bool m_fCancel;
		private bool m_fIsSelectionToEndOfSong;
		/// <summary>
		/// Unit family of the last radio choice: 0 for any tick-based unit, 1 for samples, 2 for
		/// milliseconds; ShowDlg writes back only the fields of this family.
		/// </summary>
		private int m_iUnits;
		private int m_flags;
		/// <summary>
		/// The selection is held in all three unit systems so the user can switch radios without
		/// losing values.
		/// </summary>
		private int m_sampleStart;
		private int m_samplesSel;
		private int m_msecStart;
		private int m_msecSel;
		private int m_ticksStart;
		private int m_ticksSel;
		private int m_ticksPerMeasure;
		private int m_ticksPerQuarterNote;
		private int m_ticksPerEighthNote;
		
		/// <summary>
		/// If InitializeComponent or AfterConstructed throws, fConstructed stays false and the
		/// finally block disposes the half-built form.
		/// </summary>
		public DlgInsDelTime()
		{
			bool fConstructed = false;
			try
			{
				//This call is required by the Windows Form Designer.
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
		
		/// <summary>
		/// Returns true on OK; flags and sel are changed only in that case.
		/// </summary>
		public bool ShowDlg(ref int flags, int iTrack, astudio.Sel sel)
		{
			bool fMIDIAvailable;
			bool fAudioAvailable;
			string sStart;
			int units;
			int ticksSel;
			int posEnd;
			bool fAMeasure;
			
			m_flags = flags;
			// -5 is ~4, so this clears the MIDI bit when both track counts queried are zero; -3
			// below clears the audio bit in the same way.
			if (TrkUtil.TrackCount(1) == 0 && TrkUtil.TrackCount(0) == 0)
			{
				m_flags &= -5;
			}
			if (TrkUtil.TrackCount(2) == 0)
			{
				m_flags &= -3;
			}
			
			fMIDIAvailable = ((m_flags >> 2) & 1) != 0;
			fAudioAvailable = ((m_flags >> 1) & 1) != 0;
			// The checkboxes are offered only when both kinds exist; otherwise the one available
			// kind is implied.
			CheckMidiTracks.Visible = fMIDIAvailable && fAudioAvailable;
			CheckAudioTracks.Visible = fMIDIAvailable && fAudioAvailable;
			CheckMidiTracks.Checked = fMIDIAvailable;
			CheckAudioTracks.Checked = fAudioAvailable;
			
			// Measure length is taken at the selection start read from sel.
			m_ticksPerMeasure = TrkUtil.TrackTicksPerMeasure(iTrack, sel.TicksStart());
			m_ticksPerQuarterNote = SeqMgr.TicksPerQNote();
			// Integer halving, e.g. 480 ticks per quarter gives 240, and 1 would give 0.
			m_ticksPerEighthNote = m_ticksPerQuarterNote / 2;
			fAMeasure = (m_flags & 1) != 0;
			m_sampleStart = sel.SampleStart();
			m_samplesSel = sel.SamplesSelected();
			m_msecStart = sel.MsecStart();
			m_msecSel = sel.MsecSelected();
			m_ticksStart = sel.TicksStart();
			m_ticksSel = sel.TicksSelected();
			// A negative length is replaced: with bit 1 set it becomes one second of samples, 1000
			// ms or one measure of ticks, otherwise zero.
			if (m_samplesSel < 0)
			{
				if (fAMeasure)
				{
					m_samplesSel = Wvm.SamplesPerSec();
				}
				else
				{
					m_samplesSel = 0;
				}
			}
			if (m_msecSel < 0)
			{
				if (fAMeasure)
				{
					m_msecSel = 1000;
				}
				else
				{
					m_msecSel = 0;
				}
			}
			if (m_ticksSel < 0)
			{
				if (fAMeasure)
				{
					m_ticksSel = m_ticksPerMeasure;
				}
				else
				{
					m_ticksSel = 0;
				}
			}
			
			m_fIsSelectionToEndOfSong = sel.IsSelectionToEndOfSong();
			// To-end-of-song ranges have no editable length; UpdateCtrls_Click shows a placeholder
			// and OkCancel_Click uses int.MaxValue.
			TextDur.ReadOnly = m_fIsSelectionToEndOfSong;
			if (fAMeasure)
			{
				Localize1.SetCtrlCaptionIds(this, 499);
			}
			else
			{
				Localize1.SetCtrlCaptionIds(this, 500);
			}
			
			sStart = "delete from";
			if (fAMeasure)
			{
				sStart = "insert in";
			}
			AsBase.UiCtrl.SetCtrlCaption(LabelPrompt, RsrcUtl.StringRsrc1(501, sStart) + "\r\n\r\nConsider making a backup copy of your song first\r\nbecause this operation cannot be undone.");
			AsBase.UiCtrl.SetCtrlCaption(Option_Ticks, RsrcUtl.StringRsrc1(502, Convert.ToString(m_ticksPerQuarterNote)));
			
			units = sel.Units();
			m_iUnits = units;
			if (units == 1)
			{
				Option_Samples.Checked = true;
			}
			else if (units == 2)
			{
				Option_Msec.Checked = true;
			}
			else
			{
				ticksSel = m_ticksSel;
				// Picks the coarsest unit that divides both start and length, with an int.MaxValue
				// length treated as aligned. E.g. 1920 per measure, 480 per quarter, start 960,
				// length 480: 960 % 1920 is not 0, 960 % 480 is 0, so quarter notes are chosen. A
				// zero length or zero eighth size falls back to measures.
				if (ticksSel > 0 && m_ticksPerEighthNote != 0)
				{
					if (m_ticksStart % m_ticksPerMeasure == 0 && (ticksSel % m_ticksPerMeasure == 0 || ticksSel == 2147483647))
					{
						Option_Measures.Checked = true;
					}
					else if (m_ticksStart % m_ticksPerQuarterNote == 0 && (ticksSel % m_ticksPerQuarterNote == 0 || ticksSel == 2147483647))
					{
						Option_QNotes.Checked = true;
					}
					else if (m_ticksStart % m_ticksPerEighthNote == 0 && (ticksSel % m_ticksPerEighthNote == 0 || ticksSel == 2147483647))
					{
						Option_8ths.Checked = true;
					}
					else
					{
						Option_Ticks.Checked = true;
					}
				}
				else
				{
					Option_Measures.Checked = true;
				}
			}
			
			// UpdateCtrls
			UpdateCtrls_Click(null, null);
			
			TextDur.SelectionLength = 32767;
			
			m_fCancel = false;
			// Blocks until OkCancel_Click calls Close.
			ShowDialog();
			if (m_fCancel == false)
			{
				units = m_iUnits;
				if (units == 1)
				{
					// int.MaxValue is passed through as the end, because adding a start to it
					// would overflow.
					if (m_samplesSel == 2147483647)
					{
						posEnd = 2147483647;
					}
					else
					{
						posEnd = m_sampleStart + m_samplesSel;
					}
					sel.SetSamples(m_sampleStart, posEnd);
				}
				else if (units == 2)
				{
					if (m_msecSel == 2147483647)
					{
						posEnd = 2147483647;
					}
					else
					{
						posEnd = m_msecStart + m_msecSel;
					}
					sel.SetMsec(m_msecStart, posEnd);
				}
				else
				{
					ticksSel = m_ticksSel;
					// A length of -1 leaves the selection's ticks unchanged.
					if (ticksSel != -1)
					{
						if (ticksSel == 2147483647)
						{
							posEnd = 2147483647;
						}
						else
						{
							posEnd = m_ticksStart + ticksSel;
						}
						sel.SetTicks(m_ticksStart, posEnd);
					}
				}
				flags = m_flags;
			}
			return (m_fCancel == false);
		}
		
		private void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
		}
		
		/// <summary>
		/// Copies the checkboxes into m_flags, hides the radios of an excluded kind and moves a
		/// checked radio to the other family. With both boxes unchecked, Ticks ends up checked.
		/// Values are shown with truncating division, e.g. 3000 ticks at 1920 per measure shows 1.
		/// </summary>
		private void UpdateCtrls_Click(object sender, System.EventArgs e)
		{
			string sStart;
			string sDuration;
			bool fMIDIAvailable;
			bool fAudioAvailable;
			
			if (CheckMidiTracks.Checked)
			{
				m_flags |= 4;
			}
			else
			{
				m_flags &= -5;
			}
			fMIDIAvailable = ((m_flags >> 2) & 1) != 0;
			Option_Measures.Visible = fMIDIAvailable;
			Option_QNotes.Visible = fMIDIAvailable;
			Option_8ths.Visible = fMIDIAvailable;
			Option_Ticks.Visible = fMIDIAvailable;
			if (fMIDIAvailable == false)
			{
				if ((Option_Measures.Checked || Option_QNotes.Checked) || Option_8ths.Checked || Option_Ticks.Checked)
				{
					Option_Samples.Checked = true;
				}
			}
			
			if (CheckAudioTracks.Checked)
			{
				m_flags |= 2;
			}
			else
			{
				m_flags &= -3;
			}
			fAudioAvailable = ((m_flags >> 1) & 1) != 0;
			Option_Samples.Visible = fAudioAvailable;
			Option_Msec.Visible = fAudioAvailable;
			if (fAudioAvailable == false)
			{
				if (Option_Samples.Checked || Option_Msec.Checked)
				{
					Option_Ticks.Checked = true;
				}
			}
			
			if (Option_Samples.Checked)
			{
				m_iUnits = 1;
				sStart = Convert.ToString(m_sampleStart);
				sDuration = Convert.ToString(m_samplesSel);
			}
			else if (Option_Msec.Checked)
			{
				m_iUnits = 2;
				sStart = Convert.ToString(m_msecStart);
				sDuration = Convert.ToString(m_msecSel);
			}
			else
			{
				m_iUnits = 0;
				if (Option_Measures.Checked)
				{
					sStart = Convert.ToString(m_ticksStart / m_ticksPerMeasure);
					sDuration = Convert.ToString(m_ticksSel / m_ticksPerMeasure);
				}
				else if (Option_QNotes.Checked)
				{
					sStart = Convert.ToString(m_ticksStart / m_ticksPerQuarterNote);
					sDuration = Convert.ToString(m_ticksSel / m_ticksPerQuarterNote);
				}
				else if (Option_8ths.Checked)
				{
					sStart = Convert.ToString(m_ticksStart / m_ticksPerEighthNote);
					sDuration = Convert.ToString(m_ticksSel / m_ticksPerEighthNote);
				}
				else
				{
					sStart = Convert.ToString(m_ticksStart);
					sDuration = Convert.ToString(m_ticksSel);
				}
			}
			TextStart.Text = sStart;
			
			// The placeholder overrides whatever length the unit conversion produced.
			if (m_fIsSelectionToEndOfSong)
			{
				sDuration = "<end of song>";
			}
			TextDur.Text = sDuration;
		}
		
		/// <summary>
		/// On OK with at least one track kind in m_flags, each box is validated; a negative
		/// ValidNumber result keeps the dialog open and focuses the box at fault. Both the Cancel
		/// button and OK with neither kind set m_fCancel instead.
		/// </summary>
		private void OkCancel_Click(object sender, System.EventArgs e)
		{
			int duration;
			int ccStart;
			int ticksPerUnit;
			
			if (sender != CmdCancel && (m_flags & 6) != 0)
			{
				if (m_fIsSelectionToEndOfSong)
				{
					duration = 2147483647;
				}
				else
				{
					if (UiPrompt.ValidNumber(TextDur.Text, 0, 2147483647.0) < 0)
					{
						AsBase.UiCtrl.SetCtrlFocus(TextDur);
						return;
					}
					duration = (int) UiPrompt.ValidNumber(TextDur.Text, 0, 2147483647.0);
				}
				if (UiPrompt.ValidNumber(TextStart.Text, 0, 2147483647.0) < 0)
				{
					AsBase.UiCtrl.SetCtrlFocus(TextStart);
					return;
				}
				ccStart = (int) UiPrompt.ValidNumber(TextStart.Text, 0, 2147483647.0);
				
				// Converts unit counts back to ticks, e.g. start 2, length 3 measures at 1920
				// gives 3840 and 5760. An int.MaxValue length is left unscaled.
				if (Option_Measures.Checked)
				{
					ticksPerUnit = m_ticksPerMeasure;
					m_ticksStart = ticksPerUnit * ccStart;
					if (m_fIsSelectionToEndOfSong == false)
					{
						duration = ticksPerUnit * duration;
					}
					m_ticksSel = duration;
				}
				else if (Option_QNotes.Checked || Option_8ths.Checked)
				{
					ticksPerUnit = m_ticksPerQuarterNote;
					m_ticksStart = ticksPerUnit * ccStart;
					if (m_fIsSelectionToEndOfSong == false)
					{
						duration = ticksPerUnit * duration;
					}
					m_ticksSel = duration;
					// Eighths go through quarter ticks and then halve, e.g. 3 eighths at 480 per
					// quarter gives 1440, shifted to 720.
					if (Option_8ths.Checked)
					{
						m_ticksStart = m_ticksStart >> 1;
						if (m_fIsSelectionToEndOfSong == false)
						{
							m_ticksSel = m_ticksSel >> 1;
						}
					}
				}
				else if (Option_Ticks.Checked)
				{
					m_ticksStart = ccStart;
					m_ticksSel = duration;
				}
				else if (Option_Samples.Checked)
				{
					m_sampleStart = ccStart;
					m_samplesSel = duration;
				}
				else
				{
					m_msecStart = ccStart;
					m_msecSel = duration;
				}
				
				// The bits are cleared again here, so the flags returned match the final checkbox
				// state.
				if (AsBase.UiCtrl.TestCheckBox(CheckMidiTracks) == false)
				{
					m_flags &= -5;
				}
				if (AsBase.UiCtrl.TestCheckBox(CheckAudioTracks) == false)
				{
					m_flags &= -3;
				}
			}
			else
			{
				m_fCancel = true;
			}
			Close();
		}
	}
	
}
