/*
 * A modal editor for a single MIDI event: ShowDlg loads the event into the form through SetEvent,
 * the TextChanged and combo handlers parse the user's edits into the m_ fields, and CmdOk_Click
 * writes those fields back to the track. Depending on the event kind, the form shows channel and
 * numeric parameters, a hex text box, or a single string parameter. The OK handler can move the
 * event to another track, change its timing, or rewrite its parameters, taking an undo snapshot
 * before the first change. The delete button removes the event outright. Closing the form by any
 * path calls SetEvent(null), which drops the held event.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using Microsoft.VisualC;
using System.Windows.Forms;
using AsBase;
using AsNative;

namespace astudio
	{
	public class DlgEvEdit : System.Windows.Forms.Form
		{
		private System.Windows.Forms.TextBox Chan;
		private System.Windows.Forms.TextBox Parm2;
		private System.Windows.Forms.TextBox Parm1;
		private System.Windows.Forms.Button CmdDelete;
		private System.Windows.Forms.TextBox TimeOfEvent;
		private System.Windows.Forms.TextBox Symbolic;
		private System.Windows.Forms.ComboBox ToTrack;
		private System.Windows.Forms.Button CmdCancel;
		private System.Windows.Forms.Button CmdOk;
		private System.Windows.Forms.TextBox TimeBefore;
		private System.Windows.Forms.TextBox SysExclText;
		private System.Windows.Forms.Label Label5;
		private System.Windows.Forms.Label Label3;
		private System.Windows.Forms.Label Label6;
		private System.Windows.Forms.Label Parm2Label;
		private System.Windows.Forms.Label Parm1Label;
		private System.Windows.Forms.Label LabelTimeOfEvent;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Label LabelBefore;
		private System.Windows.Forms.Label LabelSysEx;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The event being edited. It is null whenever the dialog is not showing an event, and
		/// every handler checks for that before touching it.
		/// </summary>
		private AsNative.MidiEvent m_ev;
		private string m_strParm1;
		/// <summary>
		/// These hold the parsed form values that CmdOk_Click compares with the live event. A value
		/// of -1 in m_chan, m_parm1 or m_parm2 means the field is hidden or holds invalid text, and
		/// that field is skipped.
		/// </summary>
		int m_evkind;
		int m_ticksBefore;
		int m_ticksOfEvent;
		int m_chan;
		int m_parm1;
		int m_parm2;
		/// <summary>
		/// This flag is true while SetEvent refills the track combo, so the fill does not count as
		/// the user choosing a destination.
		/// </summary>
		bool m_fIgnoreTrackComboClick;
		/// <summary>
		/// The destination track picked in the combo, or -1 for no move. In CmdOk_Click, 0 deletes
		/// the event from its track without inserting a copy anywhere.
		/// </summary>
		int m_iTrackMoveTo;
		/// <summary>
		/// This is true for the three string-parameter kinds. Parm1 then carries text in m_strParm1
		/// instead of a 0..127 number.
		/// </summary>
		bool m_fParm1IsString;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
			{
			if( disposing )
				{
				if(components != null)
					{
					components.Dispose();
					}
				}
			base.Dispose( disposing );
			}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
			{
			this.components = new System.ComponentModel.Container();
			this.Chan = new System.Windows.Forms.TextBox();
			this.Parm2 = new System.Windows.Forms.TextBox();
			this.Parm1 = new System.Windows.Forms.TextBox();
			this.CmdDelete = new System.Windows.Forms.Button();
			this.TimeOfEvent = new System.Windows.Forms.TextBox();
			this.Symbolic = new System.Windows.Forms.TextBox();
			this.ToTrack = new System.Windows.Forms.ComboBox();
			this.CmdCancel = new System.Windows.Forms.Button();
			this.CmdOk = new System.Windows.Forms.Button();
			this.TimeBefore = new System.Windows.Forms.TextBox();
			this.SysExclText = new System.Windows.Forms.TextBox();
			this.Label5 = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label6 = new System.Windows.Forms.Label();
			this.Parm2Label = new System.Windows.Forms.Label();
			this.Parm1Label = new System.Windows.Forms.Label();
			this.LabelTimeOfEvent = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.LabelBefore = new System.Windows.Forms.Label();
			this.LabelSysEx = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// Chan
			// 
			this.Chan.Location = new System.Drawing.Point(89, 73);
			this.Chan.Name = "Chan";
			this.Chan.Size = new System.Drawing.Size(90, 20);
			this.Chan.TabIndex = 2;
			this.toolTip1.SetToolTip(this.Chan, "MIDI channel (1..16)");
			this.Chan.TextChanged += new System.EventHandler(this.Chan_TextChanged);
			// 
			// Parm2
			// 
			this.Parm2.Location = new System.Drawing.Point(89, 123);
			this.Parm2.Name = "Parm2";
			this.Parm2.Size = new System.Drawing.Size(90, 20);
			this.Parm2.TabIndex = 4;
			this.Parm2.Text = "2nd parameter";
			this.Parm2.TextChanged += new System.EventHandler(this.Parm2_TextChanged);
			// 
			// Parm1
			// 
			this.Parm1.Location = new System.Drawing.Point(89, 98);
			this.Parm1.Name = "Parm1";
			this.Parm1.Size = new System.Drawing.Size(90, 20);
			this.Parm1.TabIndex = 3;
			this.toolTip1.SetToolTip(this.Parm1, "1st parameter");
			this.Parm1.TextChanged += new System.EventHandler(this.Parm1_TextChanged);
			// 
			// CmdDelete
			// 
			this.CmdDelete.Location = new System.Drawing.Point(194, 162);
			this.CmdDelete.Name = "CmdDelete";
			this.CmdDelete.Size = new System.Drawing.Size(90, 25);
			this.CmdDelete.TabIndex = 9;
			this.CmdDelete.Text = "&Delete Event";
			this.CmdDelete.Click += new System.EventHandler(this.CmdDelete_Click);
			// 
			// TimeOfEvent
			// 
			this.TimeOfEvent.Location = new System.Drawing.Point(89, 49);
			this.TimeOfEvent.Name = "TimeOfEvent";
			this.TimeOfEvent.Size = new System.Drawing.Size(90, 20);
			this.TimeOfEvent.TabIndex = 1;
			this.toolTip1.SetToolTip(this.TimeOfEvent, "Ticks between this event and the start of the song");
			this.TimeOfEvent.TextChanged += new System.EventHandler(this.TimeOfEvent_TextChanged);
			// 
			// Symbolic
			// 
			this.Symbolic.BackColor = System.Drawing.Color.Silver;
			this.Symbolic.Location = new System.Drawing.Point(0, 0);
			this.Symbolic.Name = "Symbolic";
			this.Symbolic.ReadOnly = true;
			this.Symbolic.Size = new System.Drawing.Size(414, 20);
			this.Symbolic.TabIndex = 6;
			// 
			// ToTrack
			// 
			this.ToTrack.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ToTrack.Location = new System.Drawing.Point(89, 164);
			this.ToTrack.Name = "ToTrack";
			this.ToTrack.Size = new System.Drawing.Size(90, 21);
			this.ToTrack.TabIndex = 8;
			this.toolTip1.SetToolTip(this.ToTrack, "Set this to move this event to another track");
			this.ToTrack.SelectedIndexChanged += new System.EventHandler(this.ToTrack_SelectedIndexChanged);
			// 
			// CmdCancel
			// 
			this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CmdCancel.Location = new System.Drawing.Point(356, 162);
			this.CmdCancel.Name = "CmdCancel";
			this.CmdCancel.Size = new System.Drawing.Size(58, 25);
			this.CmdCancel.TabIndex = 11;
			this.CmdCancel.Text = "Cancel";
			this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
			// 
			// CmdOk
			// 
			this.CmdOk.Location = new System.Drawing.Point(291, 162);
			this.CmdOk.Name = "CmdOk";
			this.CmdOk.Size = new System.Drawing.Size(58, 25);
			this.CmdOk.TabIndex = 10;
			this.CmdOk.Text = "Ok";
			this.CmdOk.Click += new System.EventHandler(this.CmdOk_Click);
			// 
			// TimeBefore
			// 
			this.TimeBefore.Location = new System.Drawing.Point(89, 24);
			this.TimeBefore.Name = "TimeBefore";
			this.TimeBefore.Size = new System.Drawing.Size(90, 20);
			this.TimeBefore.TabIndex = 0;
			this.toolTip1.SetToolTip(this.TimeBefore, "Ticks between this event and the one before it");
			this.TimeBefore.TextChanged += new System.EventHandler(this.TimeBefore_TextChanged);
			// 
			// SysExclText
			// 
			this.SysExclText.Location = new System.Drawing.Point(8, 105);
			this.SysExclText.Multiline = true;
			this.SysExclText.Name = "SysExclText";
			this.SysExclText.Size = new System.Drawing.Size(406, 43);
			this.SysExclText.TabIndex = 5;
			this.SysExclText.Visible = false;
			// 
			// Label5
			// 
			this.Label5.Location = new System.Drawing.Point(186, 57);
			this.Label5.Name = "Label5";
			this.Label5.Size = new System.Drawing.Size(228, 17);
			this.Label5.TabIndex = 10;
			this.Label5.Text = "(changing this doesn\'t  effect following events)";
			// 
			// Label3
			// 
			this.Label3.Location = new System.Drawing.Point(186, 32);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(195, 17);
			this.Label3.TabIndex = 7;
			this.Label3.Text = "(changing this shifts all following events)";
			// 
			// Label6
			// 
			this.Label6.Location = new System.Drawing.Point(32, 81);
			this.Label6.Name = "Label6";
			this.Label6.Size = new System.Drawing.Size(50, 17);
			this.Label6.TabIndex = 17;
			this.Label6.Text = "Channel:";
			// 
			// Parm2Label
			// 
			this.Parm2Label.Location = new System.Drawing.Point(16, 129);
			this.Parm2Label.Name = "Parm2Label";
			this.Parm2Label.Size = new System.Drawing.Size(66, 17);
			this.Parm2Label.TabIndex = 7;
			this.Parm2Label.Text = "Param 2:";
			// 
			// Parm1Label
			// 
			this.Parm1Label.Location = new System.Drawing.Point(16, 105);
			this.Parm1Label.Name = "Parm1Label";
			this.Parm1Label.Size = new System.Drawing.Size(66, 17);
			this.Parm1Label.TabIndex = 6;
			this.Parm1Label.Text = "Param 1:";
			// 
			// LabelTimeOfEvent
			// 
			this.LabelTimeOfEvent.Location = new System.Drawing.Point(6, 54);
			this.LabelTimeOfEvent.Name = "LabelTimeOfEvent";
			this.LabelTimeOfEvent.Size = new System.Drawing.Size(84, 17);
			this.LabelTimeOfEvent.TabIndex = 9;
			this.LabelTimeOfEvent.Text = "Time of event:";
			// 
			// Label2
			// 
			this.Label2.Location = new System.Drawing.Point(8, 165);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(74, 17);
			this.Label2.TabIndex = 4;
			this.Label2.Text = "Move to track:";
			// 
			// LabelBefore
			// 
			this.LabelBefore.Location = new System.Drawing.Point(16, 29);
			this.LabelBefore.Name = "LabelBefore";
			this.LabelBefore.Size = new System.Drawing.Size(66, 17);
			this.LabelBefore.TabIndex = 1;
			this.LabelBefore.Text = "Time before:";
			// 
			// LabelSysEx
			// 
			this.LabelSysEx.AutoSize = true;
			this.LabelSysEx.Location = new System.Drawing.Point(8, 81);
			this.LabelSysEx.Name = "LabelSysEx";
			this.LabelSysEx.Size = new System.Drawing.Size(165, 13);
			this.LabelSysEx.TabIndex = 19;
			this.LabelSysEx.Text = "Parameters, e.g. 7E 7E  7F 0A 01";
			// 
			// DlgEvEdit
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AcceptButton = this.CmdOk;
			this.CancelButton = this.CmdCancel;
			this.ClientSize = new System.Drawing.Size(422, 192);
			this.ControlBox = false;
			this.Controls.Add(this.Chan);
			this.Controls.Add(this.Parm2);
			this.Controls.Add(this.Parm1);
			this.Controls.Add(this.CmdDelete);
			this.Controls.Add(this.TimeOfEvent);
			this.Controls.Add(this.Symbolic);
			this.Controls.Add(this.ToTrack);
			this.Controls.Add(this.CmdCancel);
			this.Controls.Add(this.CmdOk);
			this.Controls.Add(this.TimeBefore);
			this.Controls.Add(this.SysExclText);
			this.Controls.Add(this.Label5);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.Label6);
			this.Controls.Add(this.Parm2Label);
			this.Controls.Add(this.Parm1Label);
			this.Controls.Add(this.LabelTimeOfEvent);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.LabelBefore);
			this.Controls.Add(this.LabelSysEx);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgEvEdit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "MIDI Event";
			this.ResumeLayout(false);
			this.PerformLayout();

			}
		#endregion

		/// <summary>
		/// If InitializeComponent or localization throws, the half-built form is disposed before
		/// the exception propagates.
		/// </summary>
		public DlgEvEdit()
			{
			bool fSucceeded;

			fSucceeded= false;
			try
				{
				InitializeComponent();
				AfterConstructed();

				fSucceeded= true;			
				}
			finally
				{
				if (!fSucceeded)
					Dispose(true);
				}
			}

		public void ShowDlg(AsNative.MidiEvent ev)
			{
			SetEvent(ev);
			MDI.CenterWindowInMDI(this);
			ShowDialog();
			}

		protected override void OnFormClosed(FormClosedEventArgs e)
			{
			SetEvent(null);
			base.OnFormClosed(e);
			}

		private void CmdCancel_Click(object sender, EventArgs e)
			{
			CloseWindow();
			}

		/// <summary>
		/// This fills every control from ev and resets the parsed fields. Setting control Text here
		/// fires the TextChanged handlers, so each flag and sentinel must be set before the text
		/// that depends on it. Passing null clears the held event.
		/// </summary>
		private void SetEvent(AsNative.MidiEvent ev)
			{
			int i;
			int j;
			int seqEventKind;
			int chVoice;
			string strParm1;
			string strSysExDisplay;
			bool fClearFormData;
			bool fStartOfTrack;

			fStartOfTrack= false;
			seqEventKind= TrkUtil.SeqSpecificKind(ev);
			// For these sequencer-specific kinds, deleting the event and moving it to another
			// track are both disabled.
			switch (seqEventKind)
				{
				case 34:
				case 3:
				case 33:
				case 35:
					{
					fClearFormData= true;
					break;
					}
				default:
					{
					fClearFormData= false;
					break;
					}
				}
			
			CmdDelete.Enabled= ! fClearFormData;
			ToTrack.Enabled= ! fClearFormData;
			if (ev != null)
				{
				m_evkind= ev.GetKind(out i);
				// Both time boxes are locked only for an event at tick 0 that TrkUtil identifies
				// as a start-of-track event.
				if (ev.GetTicks(out i) == 0)
					{
					fStartOfTrack= TrkUtil.IsStartOfTrackEvent(m_evkind, TrkUtil.EvStringParm(ev));
					}
				}
			TimeBefore.Enabled= ! fStartOfTrack;
			TimeOfEvent.Enabled= ! fStartOfTrack;

			//this next is for any method that needs this event thru dlg box ret.
			m_ev= ev;
			
			Symbolic.Text = "";
			if (ev != null)
				{
				Symbolic.Text = TrkUtil.Symbolic(m_ev);
				m_ticksBefore= m_ev.GetTicksBefore(out i);
				m_ticksOfEvent= m_ev.GetTicks(out i);
				TimeBefore.Text = Convert.ToString(m_ticksBefore);
				TimeOfEvent.Text = Convert.ToString(m_ticksOfEvent);

				//hide/init all controls and let the code below show what it needs
				Chan.Visible= false;
				Parm1.Visible= false;
				Parm2.Visible= false;
				Label6.Visible= false;
				Parm1Label.Visible= false;
				Parm2Label.Visible= false;
				SysExclText.Visible= false;
				LabelSysEx.Visible= false;
				m_chan= -1;
				m_parm1= -1;
				m_parm2= -1;
				m_fParm1IsString= false;
				
				// Kinds below 0xF000 carry a channel and numeric parameters. Exactly 0xF000 gets
				// the hex editor. Higher kinds show Parm1 only for the three string kinds in the
				// switch below.
				if (m_evkind < 0xF000)
					{
					m_parm1= m_ev.GetP1(out i);
					m_chan= m_ev.GetChan(out i);
					// The channel is shown 1-based, so a stored 0 displays as "1".
					// Chan_TextChanged converts it back to 0-based.
					Chan.Text= Convert.ToString(m_chan + 1);
					Chan.Visible= true;
					Label6.Visible= true;
					
					Parm1.Text = Convert.ToString((int)m_parm1);
					Parm1.Width= Parm2.Width;
					Parm1.Visible = true;
					Parm1Label.Visible = true;

					chVoice= m_evkind & 0xF000;
					// Only a high nibble up to 0xB000, or exactly 0xE000, shows a second
					// parameter. For other kinds m_parm2 stays -1, so OK never writes P2.
					if (chVoice <= 0xB000 || chVoice == 0xE000)
						{
						m_parm2= m_ev.GetP2(out i);
						Parm2.Text = Convert.ToString((int)m_parm2);
						Parm2.Visible = true;
						Parm2Label.Visible = true;
						}
					}
				else if (m_evkind == 0xF000)
					{
					strParm1= TrkUtil.EvStringParm(ev);
					m_strParm1= strParm1;
					strSysExDisplay= "";
					// Every character except the last is shown as a hex byte followed by a space.
					// A string of length 0 or 1 shows an empty box.
					if (strParm1.Length - 1 > 0)
						{
						for (j=0; j < m_strParm1.Length - 1; j += 1)
							{
							strSysExDisplay += StrUtl.HexByte(StrUtl.IffIn(m_strParm1, j)) + " ";
							}
						}
					SysExclText.Text= strSysExDisplay;
					SysExclText.Visible= true;
					LabelSysEx.Visible= true;
					}
				else
					{
					switch (m_evkind)
						{
						case 0xFF02:
						case 0xFF01:
						case 0xFF05:
							{
							// This must be set before Parm1.Text so that Parm1_TextChanged stores
							// the text rather than parsing it as a 0..127 number and warning.
							m_fParm1IsString= true;
							m_strParm1= TrkUtil.EvStringParm(ev);
							
							// This widens Parm1 so both sides keep the same margin. For example, a
							// left of 89 in a client width of 422 gives a width of 244.
							int leftMargin= Parm1.Left * 2;
							Parm1.Width = UiCtrl.ClientWidth(this) - leftMargin;
							Parm1.Text= m_strParm1;
							Parm1.Visible= true;
							break;
							}
						}
					}

				m_iTrackMoveTo= -1;
				m_fIgnoreTrackComboClick= true;
				TrkUtil.FillTrackCombo(ToTrack, (int)FileSucker.trackDestinationKind.NotASource);
				m_fIgnoreTrackComboClick= false;
				}
			// Selecting the first 100 characters highlights the whole short value, so typing
			// replaces it.
			TimeBefore.SelectionLength= 100;
			TimeOfEvent.SelectionLength= 100;
			Chan.SelectionLength= 100;
			Parm1.SelectionLength= 100;
			Parm2.SelectionLength= 100;
			}
		
		private void CmdDelete_Click(object sender, EventArgs e)
			{
			int i;

			if (m_ev != null)
				{
				// Nothing is deleted unless bit 16 of State is set. Otherwise a debug assertion
				// fires and the dialog stays open.
				if ((m_ev.State & 16) != 0)
					{
					i= m_ev.GetTrack(out i).Index;
					Undo.CaptureUndoTrack(i, "Delete event");

					TrkUtil.EventDelete(m_ev);
					g.Core.FileContentChanged();
					// The track index is read before the deletion, so measures are realigned on
					// the track that held the event.
					TrkUtil.TrackAlignMeasures(i);
					CloseWindow();
					}
				else
					{
					ErrMgr.DebugAssertFalseUlc(1471);
					}
				}
			}

		private void AfterConstructed()
			{
			LocalizeGen.LocalizeForm(this);
			}

		void CloseWindow()
			{
			SetEvent(null);
			Close();
			}

		/// <summary>
		/// The event is applied in one of two mutually exclusive ways: a track move, or in-place
		/// edits of timing and then parameters. The undo snapshot is taken only by whichever change
		/// comes first, and the file is marked changed once at the end.
		/// </summary>
		private void CmdOk_Click(object sender, EventArgs e)
			{
			bool fSomethingChanged= false;
			string strUndo, strParm1;
			int i, j, iNote, iTrkIndex, iTicksOfEvent, iChan, iParm1, iParm2;
			
			strUndo= "Event properties";
			iNote= 0;

			if (m_ev == null || (m_ev.State & 16) == 0)
				{
				return;
				}

			// The active track is preferred, and the event's own track is used only when no track
			// is active. Indices outside 1..Count abort silently with the dialog still open.
			int iTrkMove= Core.TrackActive();
			if (iTrkMove == -1)
				{
				iTrkMove= m_ev.GetTrack(out i).Index;
				}
			if (iTrkMove < 1 || iTrkMove > g.Tracks.Count())
				{
				return;
				}

			if (m_iTrackMoveTo != -1 && m_iTrackMoveTo != iTrkMove)
				{
				j= -1;
				
				Undo.CaptureUndoTrack(iTrkMove);

				// For a kind whose high nibble is 0x9000, the first parameter and tick are
				// remembered so the matching event can be moved along with it.
				if ((m_evkind & 0xF000) == 0x9000)
					{
					iNote = m_ev.GetP1(out i);
					j = m_ev.GetTicks(out i);
					}

				if (m_iTrackMoveTo != 0)
					{
					Undo.CaptureUndoTrack(m_iTrackMoveTo);
					
					if (m_evkind >= 0xF000)
						{
						if (m_fParm1IsString)
							{
							strParm1 = m_strParm1;
							}
						else
							{
							strParm1 = TrkUtil.EvStringParm(m_ev);
							}
						TrkUtil.InsertMetaEvent(m_iTrackMoveTo, m_ev.GetTicks(out i), m_evkind, strParm1);
						}
					else
						{
						TrkUtil.InsertMidiEvent(m_iTrackMoveTo, m_ev.GetTicks(out i), m_evkind, m_ev.GetChan(out i), m_ev.GetP1(out i), m_ev.GetP2(out i));
						}
					}
				TrkUtil.EventDelete(m_ev);

				if (j != -1)
					{
					// This scans forward from the remembered tick until kind 0xFFFF. The first
					// 0x8000-kind event with the same first parameter is copied to the
					// destination, unless the destination is 0, and then deleted. Only that one
					// event is handled.
					m_ev = TrkUtil.TrackFirstEventAtOrAfter(iTrkMove, j);
					if (m_ev != null)
						m_evkind= m_ev.GetKind(out i);
					if (m_ev != null && m_evkind != 0xFFFF)
						{
						do
							{
							if ((m_evkind & 0xF000) == 0x8000
								&& m_ev.GetP1(out i) == iNote)
								{
								if (m_iTrackMoveTo != 0)
									{
									iTicksOfEvent= m_ev.GetTicks(out i);
									if (m_evkind >= 0xF000)
										{
										strParm1 = TrkUtil.EvStringParm(m_ev);
										if ((m_evkind == 0xF000) && (!Sysex.ParseSysExclusive(SysExclText.Text, ref strParm1)))
											return;
										
										TrkUtil.InsertMetaEvent(m_iTrackMoveTo, iTicksOfEvent, m_evkind, strParm1);
										}
									else
										{
										TrkUtil.InsertMidiEvent(m_iTrackMoveTo, iTicksOfEvent, m_evkind, m_ev.GetChan(out i), m_ev.GetP1(out i), m_ev.GetP2(out i));
										}
									}
								
								TrkUtil.EventDelete(m_ev);
								break;
								}
								
							TrkUtil.EvAdvanceToNextEvent(ref m_ev);
							m_evkind= m_ev.GetKind(out i);
							}
						while (m_evkind != 0xFFFF);
						}
					}
				m_ev= null;
				fSomethingChanged= true;
				}

			else
				{
				//ERR CHECK
				if (m_ticksBefore != m_ev.GetTicksBefore(out i) && m_ticksOfEvent != m_ev.GetTicks(out i))
					{
					// If both time boxes were edited, a warning is shown and neither timing change
					// is applied. The parameter edits below still run.
					ErrMgr.MsgWarning(253);
					}
				else if (m_ticksBefore != m_ev.GetTicksBefore(out i))
					{
					if (m_ticksBefore < 0)
						{
						ErrMgr.MsgWarning(281);
						}
					else
						{
						Undo.CaptureUndoTrack(iTrkMove, strUndo);

						// Changing ticks-before shifts everything after the event, so the measures
						// are realigned afterwards.
						i = m_ev.SetTicksBefore(m_ticksBefore);
						TrkUtil.TrackAlignMeasures(iTrkMove);
						fSomethingChanged= true;
						}
					}
				else if (m_ticksOfEvent != m_ev.GetTicks(out i) && m_ticksOfEvent < 0)
					{
					ErrMgr.MsgWarning(281);
					}
				else if (m_ticksOfEvent != m_ev.GetTicks(out i))
					{
					Undo.CaptureUndoTrack(iTrkMove, strUndo);

					if (m_evkind >= 0xF000)
						{
						strParm1= TrkUtil.EvStringParm(m_ev);
						if ((m_evkind == 0xF000) && (!Sysex.ParseSysExclusive(SysExclText.Text, ref strParm1)))
							return;
						
						// A new time of event is applied by deleting the event and inserting a
						// copy at the new tick, saving channel and parameters first.
						TrkUtil.EventDelete(m_ev);
						TrkUtil.InsertMetaEvent(iTrkMove, m_ticksOfEvent, m_evkind, strParm1);
						}
					else
						{
						iChan= m_ev.GetChan(out i);
						iParm1= m_ev.GetP1(out i);
						iParm2= m_ev.GetP2(out i);
						TrkUtil.EventDelete(m_ev);
						TrkUtil.InsertMidiEvent(iTrkMove, m_ticksOfEvent, m_evkind, iChan, iParm1, iParm2);
						}
					fSomethingChanged= true;
					}
				
				if ((m_ev.State & 16) != 0)
					{
					if (m_evkind == 0xF000)
						{
						strParm1 = TrkUtil.EvStringParm(m_ev);
						// When the hex text fails to parse, focus returns to the box and the
						// dialog stays open, so the user can correct the text.
						if (!Sysex.ParseSysExclusive(SysExclText.Text, ref strParm1))
							{
							UiCtrl.SetCtrlFocus(SysExclText);
							return;
							}

						if (!fSomethingChanged)
							{
							Undo.CaptureUndoTrack(iTrkMove, strUndo);
							}

						iTrkIndex= m_ev.GetIndex(out i);
						// Replacement works in three steps: insert the new event after the
						// original, locate the original again by its saved index, then delete it.
						// This sequence is repeated for string events below.
						TrkUtil.InsertMetaEventAfter(m_ev, 0, m_evkind, strParm1 + StrUtl.Str(247));

						ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(iTrkMove, iTrkIndex, 0, ref m_ev));

						TrkUtil.EventDelete(m_ev);
						fSomethingChanged= true;
						}
					else if (m_fParm1IsString)
						{
						if (!fSomethingChanged)
							{
							Undo.CaptureUndoTrack(iTrkMove, strUndo);
							}

						iTrkIndex= m_ev.GetIndex(out i);
						strParm1= m_strParm1;
						TrkUtil.InsertMetaEventAfter(m_ev, 0, m_ev.GetKind(out i), strParm1);
						
						ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(iTrkMove, iTrkIndex, 0, ref m_ev));

						TrkUtil.EventDelete(m_ev);
						fSomethingChanged= true;
						}
					else
						{
						if ((m_parm1 != m_ev.GetP1(out i)) && (m_parm1 != -1))
							{
							if (!fSomethingChanged)
								{
								Undo.CaptureUndoTrack(iTrkMove, strUndo);
								}
							m_ev.SetP1(out i, (short)m_parm1);
							fSomethingChanged= true;
							}
						
						if (m_chan != m_ev.GetChan(out i) && m_chan >= 0)
							{
							if (!fSomethingChanged)
								{
								Undo.CaptureUndoTrack(iTrkMove, strUndo);
								}
							iTrkIndex= m_ev.GetIndex(out i);
							i = m_ev.SetChan((short)m_chan);
							// After SetChan, m_ev is looked up again from the saved index before
							// P2 is compared and written.
							ErrMgr.MsgIfHresult(TrkUtil.HrEventOfIndex(iTrkMove, iTrkIndex, 0, ref m_ev));
							fSomethingChanged= true;
							}
								
						if ((m_parm2 != m_ev.GetP2(out i)) && (m_parm2 != -1))
							{
							if (!fSomethingChanged)
								{
								Undo.CaptureUndoTrack(iTrkMove, strUndo);
								}
							m_ev.SetP2(out i, (short)m_parm2);
							fSomethingChanged= true;
							}
						}
					}
				}

			if (fSomethingChanged)
				{
				g.Core.FileContentChanged();
				}

			CloseWindow();
			}

		private void Chan_TextChanged(object sender, EventArgs e)
			{
			// A valid channel is stored 0-based. An entry outside 1..16 yields a negative value,
			// which the OK handler skips.
			if ((m_chan= (int)(UiPrompt.NumberOfString(Chan.Text, 1, 16) - 1)) < 0)
				{
				ErrMgr.MsgWarning(245);
				}
			}

		private void Parm1_TextChanged(object sender, EventArgs e)
			{
			if (m_fParm1IsString)
				{
				m_strParm1= Parm1.Text;
				}
			else if ((m_parm1= (int)UiPrompt.NumberOfString(Parm1.Text, 0, 127)) < 0)
				{
				ErrMgr.MsgWarning(243);
				}
			}

		private void Parm2_TextChanged(object sender, EventArgs e)
			{
			if ((m_parm2= (int)UiPrompt.NumberOfString(Parm2.Text, 0, 127)) < 0)
				{
				ErrMgr.MsgWarning(236);
				}
			}

		private void TimeBefore_TextChanged(object sender, EventArgs e)
			{
			// A negative result triggers warning 281. CmdOk_Click repeats that warning instead of
			// applying a negative tick value.
			if ((m_ticksBefore= (int)UiPrompt.NumberOfString(TimeBefore.Text, 0, 20000000)) < 0)
				{
				ErrMgr.MsgWarning(281);
				}
			}

		private void TimeOfEvent_TextChanged(object sender, EventArgs e)
			{
			if ((m_ticksOfEvent= (int)UiPrompt.NumberOfString(TimeOfEvent.Text, 0, 20000000)) < 0)
				{
				ErrMgr.MsgWarning(281);
				}
			}

		private void ToTrack_SelectedIndexChanged(object sender, EventArgs e)
			{
			if (m_ev != null && (m_ev.State & 16) != 0
				&& !m_fIgnoreTrackComboClick)
				{
				int i;
				// Kinds at or above 0xF000 cannot be moved unless they carry a string parameter.
				// The choice is rejected with a warning and m_iTrackMoveTo is left unchanged.
				if (m_ev.GetKind(out i) >= 0xF000 && !m_fParm1IsString)
					{
					ErrMgr.MsgWarning(232);
					return;
					}

				m_iTrackMoveTo= UiCtrl.ItemDataOfSelectedIndex(ToTrack);
				}
			}
		}
	}
