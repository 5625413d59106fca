/*
 * Edits one MIDI controller's ramp data for a note by drawing on a graph in a picture box.
 * Choosing a controller, moving the zoom bar or leaving the range box all route to CheckCtrls. It
 * first writes pending graph edits back through FlushEditedData, then sets the graph range and
 * reloads it for the current controller. Mouse edits set m_fModifiedData. OK flushes the edits,
 * handles pitch-bend events at the note end, and stores the chosen controller in the registry.
 * While m_fIgnoreEvents is true, the change handlers do nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
namespace astudio
{
	/// <summary>
	/// Summary description for DlgRampProps.
	/// </summary>
	public partial class DlgRampProps : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox CheckZeroPitchBend;
		private System.Windows.Forms.VScrollBar ScrollZoom;
		private System.Windows.Forms.CheckBox CheckFullList;
		private System.Windows.Forms.TextBox TextRange;
		private System.Windows.Forms.ComboBox ComboEvent;
		private System.Windows.Forms.PictureBox GraphPict;
		private System.Windows.Forms.Button CmdCancel;
		private System.Windows.Forms.Button CmdOK;
		private System.Windows.Forms.Label CurValue;
		private System.Windows.Forms.Label LabelRange;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		private GraphCtrl m_graphCtrl;
		private AsNative.ITrack m_trkEvents;
		private int m_iTrack;
		private int m_iSoundCtrl;
		private bool m_fIgnoreEvents;
		private bool m_fCancel;
		private int m_iNote;
		private int m_ticksEnd;
		private int m_iKey;
		private bool m_fModifiedData;
		/// <summary>
		/// Static, so the re-zero choice carries over to later instances of the dialog.
		/// </summary>
		private static bool m_fDontRezeroPitchBend = false;
		private int m_cPixelsXGraph;
		/// <summary>
		/// Held as 128 units per half-step; a range of 2 half-steps is stored as 256.
		/// </summary>
		private int m_lPitchSensitivity;
		
		// zoom
		private int m_iZoom;
		/// <summary>
		/// The zoom bounds are the visible value range. The scale bounds are the full range used to
		/// convert between graph points and ramp values.
		/// </summary>
		private int m_yminZoom;
		private int m_ymaxZoom;
		private int m_yminScale;
		private int m_ymaxScale;

		public DlgRampProps()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			AfterConstructed();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if ( disposing ) {
				if (components != null) {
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
			this.CheckZeroPitchBend = new System.Windows.Forms.CheckBox();
			this.ScrollZoom = new System.Windows.Forms.VScrollBar();
			this.CheckFullList = new System.Windows.Forms.CheckBox();
			this.TextRange = new System.Windows.Forms.TextBox();
			this.ComboEvent = new System.Windows.Forms.ComboBox();
			this.GraphPict = new System.Windows.Forms.PictureBox();
			this.CmdCancel = new System.Windows.Forms.Button();
			this.CmdOK = new System.Windows.Forms.Button();
			this.CurValue = new System.Windows.Forms.Label();
			this.LabelRange = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// CheckZeroPitchBend
			// 
			this.CheckZeroPitchBend.Location = new System.Drawing.Point(8, 49);
			this.CheckZeroPitchBend.Name = "CheckZeroPitchBend";
			this.CheckZeroPitchBend.Size = new System.Drawing.Size(228, 17);
			this.CheckZeroPitchBend.TabIndex = 9;
			this.CheckZeroPitchBend.Text = "Re-zero pitchbend at the end of this note";
			this.CheckZeroPitchBend.Click += new System.EventHandler(this.CheckZeroPitchBend_Click);
			// 
			// ScrollZoom
			// 
			this.ScrollZoom.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.ScrollZoom.Location = new System.Drawing.Point(307, 72);
			this.ScrollZoom.Minimum = 0;
			this.ScrollZoom.Maximum = 32;
			this.ScrollZoom.LargeChange = 1;
			this.ScrollZoom.Name = "ScrollZoom";
			this.ScrollZoom.Size = new System.Drawing.Size(17, 276);
			this.ScrollZoom.TabIndex = 8;
			this.ScrollZoom.TabStop = true;
			this.ScrollZoom.ValueChanged += new System.EventHandler(this.ScrollZoom_ValueChanged);
			// 
			// CheckFullList
			// 
			this.CheckFullList.Location = new System.Drawing.Point(8, 32);
			this.CheckFullList.Name = "CheckFullList";
			this.CheckFullList.Size = new System.Drawing.Size(147, 17);
			this.CheckFullList.TabIndex = 7;
			this.CheckFullList.Text = "Show all controller events";
			this.CheckFullList.Click += new System.EventHandler(this.CheckFullList_Click);
			// 
			// TextRange
			// 
			this.TextRange.Location = new System.Drawing.Point(243, 8);
			this.TextRange.Name = "TextRange";
			this.TextRange.Size = new System.Drawing.Size(66, 25);
			this.TextRange.TabIndex = 5;
			this.TextRange.Text = "";
			this.TextRange.Leave += new System.EventHandler(this.TextRange_LostFocus);
			// 
			// ComboEvent
			// 
			this.ComboEvent.Location = new System.Drawing.Point(8, 8);
			this.ComboEvent.Name = "ComboEvent";
			this.ComboEvent.Size = new System.Drawing.Size(163, 21);
			this.ComboEvent.TabIndex = 3;
			this.ComboEvent.Text = "";
			this.ComboEvent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboEvent.SelectedIndexChanged += new System.EventHandler(this.ComboEvent_SelectedIndexChanged);
			// 
			// GraphPict
			// 
			this.GraphPict.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.GraphPict.Location = new System.Drawing.Point(16, 72);
			this.GraphPict.Name = "GraphPict";
			this.GraphPict.Size = new System.Drawing.Size(292, 276);
			this.GraphPict.TabIndex = 2;
			this.GraphPict.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GraphPict_MouseDown);
			this.GraphPict.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GraphPict_MouseMove);
			this.GraphPict.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GraphPict_MouseUp);
			this.GraphPict.Paint += new System.Windows.Forms.PaintEventHandler(this.GraphPict_Paint);
			// 
			// CmdCancel
			// 
			this.CmdCancel.Location = new System.Drawing.Point(243, 387);
			this.CmdCancel.Name = "CmdCancel";
			this.CmdCancel.Size = new System.Drawing.Size(66, 25);
			this.CmdCancel.TabIndex = 1;
			this.CmdCancel.Text = "Cancel";
			this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
			// 
			// CmdOK
			// 
			this.CmdOK.Location = new System.Drawing.Point(170, 387);
			this.CmdOK.Name = "CmdOK";
			this.CmdOK.Size = new System.Drawing.Size(66, 25);
			this.CmdOK.TabIndex = 0;
			this.CmdOK.Text = "OK";
			this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
			// 
			// CurValue
			// 
			this.CurValue.Location = new System.Drawing.Point(16, 355);
			this.CurValue.Name = "CurValue";
			this.CurValue.Size = new System.Drawing.Size(292, 25);
			this.CurValue.TabIndex = 6;
			this.CurValue.Text = "";
			this.CurValue.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.CurValue.Visible = false;
			// 
			// LabelRange
			// 
			this.LabelRange.Location = new System.Drawing.Point(210, 32);
			this.LabelRange.Name = "LabelRange";
			this.LabelRange.Size = new System.Drawing.Size(106, 17);
			this.LabelRange.TabIndex = 4;
			this.LabelRange.Text = "Range (in half-steps)";
			// 
			// DlgRampProps
			// 
			this.AcceptButton = this.CmdOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CmdCancel;
			this.ClientSize = new System.Drawing.Size(333, 418);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.CheckZeroPitchBend,
																		  this.ScrollZoom,
																		  this.CheckFullList,
																		  this.TextRange,
																		  this.ComboEvent,
																		  this.GraphPict,
																		  this.CmdCancel,
																		  this.CmdOK,
																		  this.CurValue,
																		  this.LabelRange});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgRampProps";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Note MIDI Effects";
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DlgRampProps_MouseMove);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		
		private void AfterConstructed()
		{
			LocalizeGen.LocalizeForm(this);
		}

		private void CheckZeroPitchBend_Click(object sender, System.EventArgs e)
		{
			if ( !m_fIgnoreEvents ) {
				// The box shows "re-zero", and the field stores the inverse. Marking data modified
				// makes OK run the end-of-note pitch-bend handling.
				m_fDontRezeroPitchBend = !AsBase.UiCtrl.TestCheckBox(CheckZeroPitchBend);
				m_fModifiedData = true;
			}
		}

		private void CmdCancel_Click(object sender, System.EventArgs e)
		{
			m_fCancel = true;
			this.Close();
		}

		private void FillCtrlList(int iCtrlDefault)
		{
			// Registry bit 109 picks the longer list (166 entries instead of 38). The previously
			// selected controller is reselected by its item data.
			int iCtrlLimit = 38;
			if ( (RegUtilAs.TestRegBit(109)) ) {
				iCtrlLimit = 166;
			}
			// fill the list box
			CtrlUtl.FillMidiCtrlList(ComboEvent, TrkUtil.TrackSynth(m_iTrack), iCtrlLimit);
			AsBase.UiCtrl.SetListIndexOfItemData(ComboEvent, iCtrlDefault);
		}

		private void CheckFullList_Click(object sender, System.EventArgs e)
		{
			int iCtrlCur;

			if ( m_fIgnoreEvents ) {
				return;
			}
			// Saves the checkbox state, then refills the list while keeping the current controller
			// selected.
			RegUtilAs.SetRegBitTo(109, AsBase.UiCtrl.TestCheckBox(CheckFullList));
			iCtrlCur = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboEvent);
			FillCtrlList(iCtrlCur);

		}

		private void ComboEvent_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CheckCtrls();
		}

		private void ScrollZoom_ValueChanged(object sender, System.EventArgs e)
		{
			CheckCtrls();
		}

		private void TextRange_LostFocus(object sender, System.EventArgs e)
		{
			CheckCtrls();
		}

		private void CheckCtrls()
		{
			
			if ( m_fIgnoreEvents ) {
				return;
			}
			// The flush must run before m_iSoundCtrl changes, so graph edits are written back
			// under the old controller and scale.
			FlushEditedData();
			int iSoundCtrlNew = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboEvent);
			m_iSoundCtrl = iSoundCtrlNew;
			// -1 means nothing is selected, so the range and graph are left untouched.
			if ( iSoundCtrlNew == -1 ) {
				return;
			}
			int iVal = (int) UiPrompt.ValidNumber(TextRange.Text, (double) 1, (double) 32);
			if ( iVal < 1 ) {
				// An entry outside 1 to 32 restores the box from the stored sensitivity; 256 >> 7
				// shows 2.
				TextRange.Text = System.Convert.ToString(m_lPitchSensitivity >> 7);
			} else {
				if ( (m_lPitchSensitivity >> 7) != iVal ) {
					// The new range is written to the track only when it changed; for example, 3
					// half-steps becomes 384.
					int lValue = iVal * 128;
					m_lPitchSensitivity = lValue;
					CtrlUtl.SetTrackRPN1(((AsNative.ITracks) g.Tracks)[m_iTrack], 
						128, lValue);
				}
			}
			// show/hide the range fields for the pitch bend event
			bool fPitchbend = m_iSoundCtrl == -3;
			// -3 marks pitch bend; the range, zoom and re-zero controls apply only to it.
			LabelRange.Visible = fPitchbend;
			TextRange.Visible = fPitchbend;
			ScrollZoom.Visible = fPitchbend;
			CheckZeroPitchBend.Visible = fPitchbend;
			m_iZoom = ScrollZoom.Value;
			
			int pminZoom = 0;
			int pmaxZoom = 0;
			int pmaxBound = 0;
			// get default zoom range
			CtrlUtl.StdMidiControllerMinMaxDefault(m_iSoundCtrl, ref pminZoom, ref pmaxZoom, ref pmaxBound);
			m_yminZoom = pminZoom;
			m_ymaxZoom = pmaxZoom;
			m_yminScale = pminZoom;
			m_ymaxScale = pmaxZoom;
			
			if ( m_iSoundCtrl == -3 ) {   // pitch bend
				// Integer division makes the pitch-bend view narrow as the zoom bar rises: zoom 0
				// gives -100/33 = -3, zoom 32 gives -100/1 = -100. The zoom bar stops at 32, so the
				// divisor stays positive.
				int iRadius = - 100 / (33 - m_iZoom);
				m_yminZoom = iRadius;
				m_ymaxZoom = - iRadius;
				// Pitch bend keeps a fixed ±100 scale, so zooming narrows only the view and not
				// the stored values.
				m_yminScale = - 100;
				m_ymaxScale = 100;
			}
			// The graph is re-initialized with the new range before the ramp data is copied into
			// it.
			m_graphCtrl.Init(GraphPict, this.m_cPixelsXGraph, m_yminZoom, m_ymaxZoom);
			// Set white background
			Color clrBkgWhite = Color.White;
			GraphPict.BackColor = clrBkgWhite;
			// Fill the graph control from the ramp data
			CtrlUtl.CopyNoteRampDataToGraph(m_graphCtrl, m_iSoundCtrl,
				m_cPixelsXGraph, m_yminScale, m_ymaxScale);
			GraphPict.Refresh();
		}
		
		private void FlushEditedData()
		{
			if (this.m_fModifiedData) {
				CtrlUtl.CopyNoteRampDataFromGraph(m_graphCtrl, m_iSoundCtrl,
					m_cPixelsXGraph, m_yminScale, m_ymaxScale);
				this.m_fModifiedData = false;
				// Runs only after an actual edit, so unchanged data causes no automation update.
				Core.UpdateAutom();
			}
		}

		private void GraphPict_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Flag 4 is always set, and flag 2 is added while Ctrl is held. Mouse reports whether
			// the press changed data.
			int flags = 0;
			if (AsBase.UiCtrl.IsCtrlKeyPressed()){
				flags = 2;
			}
			this.m_graphCtrl.SetFlags(flags | 4);
			if(this.m_graphCtrl.Mouse(0, e)) {
				this.m_fModifiedData = true;
			}
		}

		private void GraphPict_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Ends the mouse action and repaints the result.
			this.m_graphCtrl.Mouse(2, e);
			this.GraphPict.Invalidate();
		}

		private void GraphPict_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			this.m_graphCtrl.Draw(e.Graphics);
			this.DrawYZeroLine (e.Graphics);
		}
		
		private void DrawYZeroLine( System.Drawing.Graphics canvas )
		{
			// Draws a red reference line at half the picture's client height.
			int y = (AsBase.UiCtrl.ClientHeight(GraphPict) - 1) / 2;
			canvas.DrawLine( System.Drawing.Pens.Red, 0, y, AsBase.UiCtrl.ClientWidth(this), y );			
		}

		private void CmdOK_Click(object sender, System.EventArgs e)
		{
			AsNative.MidiEvent pEv = null;
			if (this.m_fModifiedData) {
				FlushEditedData();
				int iKind;
				bool fRezero = !m_fDontRezeroPitchBend;
				if (m_iSoundCtrl == -3) {
					// Scans from the first event at or after the note end. The scan stops at kind
					// 65535, at a nonzero tick from GetKind, or at an event past m_ticksEnd.
					pEv = TrkUtil.TrackFirstEventAtOrAfter1(m_trkEvents, m_ticksEnd);
					if (pEv != null) {
						int ticksCurEvent;
						int lData1;
						int lData2;
						do {
							iKind = pEv.GetKind(out ticksCurEvent);
							if (iKind == 65535
								|| (0 != ticksCurEvent)
								|| pEv.GetTicks(out ticksCurEvent) > m_ticksEnd) {
								break;
							}
							if (iKind == 0xE000) {
								// When not re-zeroing, only delete a pitchbend whose value
								// perfectly matches the rezero value
								if (fRezero
									|| ((pEv.GetP1(out lData1) == 0)
								    && (pEv.GetP2(out lData2) == 64))){
						  			TrkUtil.EventDeleteKeepPtr(ref pEv, false);
								} // End if (we should be deleting this event)
							} // End if (It's a pitch bend)
							TrkUtil.EvAdvanceToNextEvent(ref pEv);
						} while(pEv != null);
					} // End if (pEv != null)
				}  // End if (pitch bend)
				// Adds a centered pitch bend (0, 64) at the note end on the track's channel.
				if( fRezero ) {
					// Add a re-zero event at the end of the note
					TrkUtil.InsertMidiEvent1(m_trkEvents, m_ticksEnd, 0xE000, TrkUtil.TrackChan1(m_trkEvents),
						0,
						64);
				}
			} // End if (this.m_fModifiedData)
			// The selected controller is saved even when nothing was edited; Cancel skips this.
			RegUtilAs.SetRegSettingLong(CtrlUtl.SZ_RCD, AsBase.UiCtrl.ItemDataOfSelectedIndex(this.ComboEvent));
			this.Close();
		}

		
		private void DlgRampProps_MouseMove( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			// Any mouse move over the form hides the value readout.
			CurValue.Visible = false;
		}
	}
}
