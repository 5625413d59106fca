/*
 * Lets the user add, edit and remove MIDI routing rules for a song, and applies them to the MIDI
 * engine. Each rule is stored as a sequencer-specific event in track 1. CmdAddNewRouting_Click
 * checks the frame's fields, and InsertRoutingEvent encodes them into an event string.
 * ScanFirstTrack walks those events, decodes each with DecodeEvRouting, resolves the port names,
 * registers the rule with g.Midi.AddRouting, and records the result in m_flagsState and in
 * per-port flags; the static queries read these later. List index, m_iRouteEditing and
 * EventOfRouting all count routing events in track order, so every change is followed by
 * UpdateListRoutings and ScanFirstTrack.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

using System.Windows.Forms;

namespace astudio
{
	public class MidiRoute : System.Windows.Forms.Form
	{
		// module-level vars:

		Button CmdClose;
		ListBox ListRoutings;
		/// <summary>
		/// Panel holding the fields of the routing being added or edited. ShowFrameAdd shows either
		/// this panel or the bottom row of buttons, never both.
		/// </summary>
		UiFrame1 FrameAdd;
		ComboBox ComboMidiPortIn;
		ComboBox ComboMidiPortOut;
		Label label1;
		Button CmdAddNewRouting;
		Label label2;
		Label label3;
		Button CmdCancelAdd;
		Label label6;
		ComboBox ComboChanTo;
		Label labelHighNote;
		ComboBox ComboHighNote;
		Label labelLowNote;
		ComboBox ComboLowNote;
		CheckBox CheckCtrl;
		CheckBox CheckNotes;
		Label label4;
		ComboBox ComboChanFrom;
		Button CmdAdd;
		Button CmdRemove;
		Button CmdRemoveAll;
		Label labelTranspose;
		TextBox TextTranspose;
		Label labelNote1;
		Button CmdEditRouting;
		Label labelNote2;

		//

		System.ComponentModel.Container components; // Required designer variable.

		// flags STATE:
		static int FSTATE_HasMidiRoutingEvents = 1;
		/// <summary>
		/// Set by ScanFirstTrack only after at least one routing has been handed to
		/// g.Midi.AddRouting. An event whose input device is inactive does not set it.
		/// </summary>
		static int FSTATE_HasValidMidiRoutings = 2;
		/// <summary>
		/// Set when an applied routing targets every output port (the g_szAll name).
		/// PortOutIsTargetOfMidiRoute then answers true for any port without checking the per-port
		/// flag.
		/// </summary>
		static int FSTATE_TargetAllOutPorts = 4;
		/// <summary>
		/// Bit set of the FSTATE_ values, shared by all the static methods. NewSong clears it, and
		/// ScanFirstTrack builds it up again.
		/// </summary>
		static int m_flagsState; //=0 initially

		/// <summary>
		/// Non-null only while ShowDlg's modal ShowDialog is running, so the static HandleMidiEvent
		/// can reach the open dialog's note combos.
		/// </summary>
		static MidiRoute m_pdlg;

		/// <summary>
		/// -1 while adding a new routing, otherwise the index of the routing being edited.
		/// CmdAddNewRouting_Click deletes the routing at this index before inserting its
		/// replacement.
		/// </summary>
		int m_iRouteEditing;

		// sequencer-specific event kind holding a routing
		const int SEQSPECIFIC_MidiPortRouting = 48;
		// port flag marking an output port as routing target
		const int PORTFLAG_MidiRouteTarget = 8192;
		// channel value meaning any channel
		const int CHAN_Any = 16;
		// item data of the "all channels" entry in the channel combo
		const int CHAN_AllItem = 127;
		// device property telling whether an input device feeds a routing
		const short DEVPROP_IsRouteSource = 10;

		//

		public MidiRoute()
		{
			//
			// Required for Windows Form Designer support
			//
			bool fDone = false;
			// If InitializeComponent or localization throws, fDone stays false and the finally
			// block disposes the partly built form before the exception propagates.
			try {
				InitializeComponent();
				LocalizeGen.LocalizeForm(this);
				fDone = true;
			}
			finally {
				if (!fDone)
					base.Dispose(true);
			}
		}

		//
		// Clean up any resources being used.
		//
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.CmdClose = new System.Windows.Forms.Button();
			this.ListRoutings = new System.Windows.Forms.ListBox();
			this.FrameAdd = new UiFrame1();
			this.labelNote1 = new System.Windows.Forms.Label();
			this.labelTranspose = new System.Windows.Forms.Label();
			this.TextTranspose = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.ComboChanFrom = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.ComboChanTo = new System.Windows.Forms.ComboBox();
			this.labelHighNote = new System.Windows.Forms.Label();
			this.ComboHighNote = new System.Windows.Forms.ComboBox();
			this.labelLowNote = new System.Windows.Forms.Label();
			this.ComboLowNote = new System.Windows.Forms.ComboBox();
			this.CheckCtrl = new System.Windows.Forms.CheckBox();
			this.CheckNotes = new System.Windows.Forms.CheckBox();
			this.CmdCancelAdd = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.ComboMidiPortIn = new System.Windows.Forms.ComboBox();
			this.ComboMidiPortOut = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.CmdAddNewRouting = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.CmdAdd = new System.Windows.Forms.Button();
			this.CmdRemove = new System.Windows.Forms.Button();
			this.CmdRemoveAll = new System.Windows.Forms.Button();
			this.CmdEditRouting = new System.Windows.Forms.Button();
			this.labelNote2 = new System.Windows.Forms.Label();
			this.FrameAdd.SuspendLayout();
			this.SuspendLayout();
			// 
			// CmdClose
			// 
			this.CmdClose.Location = new System.Drawing.Point(595, 373);
			this.CmdClose.Name = "CmdClose";
			this.CmdClose.Size = new System.Drawing.Size(66, 25);
			this.CmdClose.TabIndex = 4;
			this.CmdClose.Text = "Close";
			this.CmdClose.Click += new System.EventHandler(this.CmdClose_Click);
			// 
			// ListRoutings
			// 
			this.ListRoutings.FormattingEnabled = true;
			this.ListRoutings.Location = new System.Drawing.Point(12, 28);
			this.ListRoutings.Name = "ListRoutings";
			this.ListRoutings.Size = new System.Drawing.Size(649, 56);
			this.ListRoutings.TabIndex = 5;
			this.ListRoutings.SelectedIndexChanged += new System.EventHandler(this.ListRoutings_SelectedIndexChanged);
			// 
			// FrameAdd
			// 
			this.FrameAdd.Controls.Add(this.labelNote2);
			this.FrameAdd.Controls.Add(this.labelNote1);
			this.FrameAdd.Controls.Add(this.labelTranspose);
			this.FrameAdd.Controls.Add(this.TextTranspose);
			this.FrameAdd.Controls.Add(this.label4);
			this.FrameAdd.Controls.Add(this.ComboChanFrom);
			this.FrameAdd.Controls.Add(this.label6);
			this.FrameAdd.Controls.Add(this.ComboChanTo);
			this.FrameAdd.Controls.Add(this.labelHighNote);
			this.FrameAdd.Controls.Add(this.ComboHighNote);
			this.FrameAdd.Controls.Add(this.labelLowNote);
			this.FrameAdd.Controls.Add(this.ComboLowNote);
			this.FrameAdd.Controls.Add(this.CheckCtrl);
			this.FrameAdd.Controls.Add(this.CheckNotes);
			this.FrameAdd.Controls.Add(this.CmdCancelAdd);
			this.FrameAdd.Controls.Add(this.label3);
			this.FrameAdd.Controls.Add(this.ComboMidiPortIn);
			this.FrameAdd.Controls.Add(this.ComboMidiPortOut);
			this.FrameAdd.Controls.Add(this.label2);
			this.FrameAdd.Controls.Add(this.CmdAddNewRouting);
			this.FrameAdd.Location = new System.Drawing.Point(12, 90);
			this.FrameAdd.Name = "FrameAdd";
			this.FrameAdd.Size = new System.Drawing.Size(649, 277);
			this.FrameAdd.TabIndex = 3;
			this.FrameAdd.TabStop = false;
			this.FrameAdd.Text = "New MIDI Routing to add for this song";
			this.FrameAdd.Visible = false;
			// 
			// labelTranspose
			// 
			this.labelTranspose.AutoSize = true;
			this.labelTranspose.Location = new System.Drawing.Point(117, 232);
			this.labelTranspose.Name = "labelTranspose";
			this.labelTranspose.Size = new System.Drawing.Size(53, 13);
			this.labelTranspose.TabIndex = 30;
			this.labelTranspose.Text = "transpose";
			// 
			// TextTranspose
			// 
			this.TextTranspose.Location = new System.Drawing.Point(195, 229);
			this.TextTranspose.Name = "TextTranspose";
			this.TextTranspose.Size = new System.Drawing.Size(123, 20);
			this.TextTranspose.TabIndex = 29;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(117, 53);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(74, 13);
			this.label4.TabIndex = 28;
			this.label4.Text = "From channel:";
			// 
			// ComboChanFrom
			// 
			this.ComboChanFrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboChanFrom.FormattingEnabled = true;
			this.ComboChanFrom.Location = new System.Drawing.Point(195, 50);
			this.ComboChanFrom.Name = "ComboChanFrom";
			this.ComboChanFrom.Size = new System.Drawing.Size(123, 21);
			this.ComboChanFrom.TabIndex = 27;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(117, 107);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(64, 13);
			this.label6.TabIndex = 26;
			this.label6.Text = "To channel:";
			// 
			// ComboChanTo
			// 
			this.ComboChanTo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboChanTo.FormattingEnabled = true;
			this.ComboChanTo.Location = new System.Drawing.Point(195, 104);
			this.ComboChanTo.Name = "ComboChanTo";
			this.ComboChanTo.Size = new System.Drawing.Size(123, 21);
			this.ComboChanTo.TabIndex = 2;
			// 
			// labelHighNote
			// 
			this.labelHighNote.AutoSize = true;
			this.labelHighNote.Location = new System.Drawing.Point(117, 178);
			this.labelHighNote.Name = "labelHighNote";
			this.labelHighNote.Size = new System.Drawing.Size(65, 13);
			this.labelHighNote.TabIndex = 24;
			this.labelHighNote.Text = "highest note";
			// 
			// ComboHighNote
			// 
			this.ComboHighNote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboHighNote.FormattingEnabled = true;
			this.ComboHighNote.Location = new System.Drawing.Point(195, 175);
			this.ComboHighNote.Name = "ComboHighNote";
			this.ComboHighNote.Size = new System.Drawing.Size(123, 21);
			this.ComboHighNote.TabIndex = 3;
			// 
			// labelLowNote
			// 
			this.labelLowNote.AutoSize = true;
			this.labelLowNote.Location = new System.Drawing.Point(117, 205);
			this.labelLowNote.Name = "labelLowNote";
			this.labelLowNote.Size = new System.Drawing.Size(61, 13);
			this.labelLowNote.TabIndex = 22;
			this.labelLowNote.Text = "lowest note";
			// 
			// ComboLowNote
			// 
			this.ComboLowNote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboLowNote.FormattingEnabled = true;
			this.ComboLowNote.Location = new System.Drawing.Point(195, 202);
			this.ComboLowNote.Name = "ComboLowNote";
			this.ComboLowNote.Size = new System.Drawing.Size(123, 21);
			this.ComboLowNote.TabIndex = 4;
			// 
			// CheckCtrl
			// 
			this.CheckCtrl.AutoSize = true;
			this.CheckCtrl.Location = new System.Drawing.Point(100, 131);
			this.CheckCtrl.Name = "CheckCtrl";
			this.CheckCtrl.Size = new System.Drawing.Size(105, 17);
			this.CheckCtrl.TabIndex = 20;
			this.CheckCtrl.Text = "Control events";
			this.CheckCtrl.UseVisualStyleBackColor = true;
			// 
			// CheckNotes
			// 
			this.CheckNotes.AutoSize = true;
			this.CheckNotes.Location = new System.Drawing.Point(100, 154);
			this.CheckNotes.Name = "CheckNotes";
			this.CheckNotes.Size = new System.Drawing.Size(84, 17);
			this.CheckNotes.TabIndex = 19;
			this.CheckNotes.Text = "Note events";
			this.CheckNotes.UseVisualStyleBackColor = true;
			this.CheckNotes.CheckedChanged += new System.EventHandler(this.CheckNotes_CheckedChanged);
			// 
			// CmdCancelAdd
			// 
			this.CmdCancelAdd.Location = new System.Drawing.Point(577, 246);
			this.CmdCancelAdd.Name = "CmdCancelAdd";
			this.CmdCancelAdd.Size = new System.Drawing.Size(66, 25);
			this.CmdCancelAdd.TabIndex = 6;
			this.CmdCancelAdd.Text = "Cancel";
			this.CmdCancelAdd.Click += new System.EventHandler(this.CmdCancelAdd_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(6, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(86, 13);
			this.label3.TabIndex = 17;
			this.label3.Text = "to MIDI Out port:";
			// 
			// ComboMidiPortIn
			// 
			this.ComboMidiPortIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboMidiPortIn.Location = new System.Drawing.Point(100, 24);
			this.ComboMidiPortIn.Name = "ComboMidiPortIn";
			this.ComboMidiPortIn.Size = new System.Drawing.Size(357, 21);
			this.ComboMidiPortIn.TabIndex = 0;
			// 
			// ComboMidiPortOut
			// 
			this.ComboMidiPortOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboMidiPortOut.Location = new System.Drawing.Point(100, 77);
			this.ComboMidiPortOut.Name = "ComboMidiPortOut";
			this.ComboMidiPortOut.Size = new System.Drawing.Size(357, 21);
			this.ComboMidiPortOut.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 27);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 13);
			this.label2.TabIndex = 15;
			this.label2.Text = "Route input from:";
			// 
			// CmdAddNewRouting
			// 
			this.CmdAddNewRouting.Location = new System.Drawing.Point(420, 246);
			this.CmdAddNewRouting.Name = "CmdAddNewRouting";
			this.CmdAddNewRouting.Size = new System.Drawing.Size(151, 25);
			this.CmdAddNewRouting.TabIndex = 5;
			this.CmdAddNewRouting.Text = "Add this routing to song";
			this.CmdAddNewRouting.Click += new System.EventHandler(this.CmdAddNewRouting_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(513, 13);
			this.label1.TabIndex = 16;
			this.label1.Text = "This describes how MIDI events get routed while this song is loaded, even when it" +
				" isn\'t playing or recording.";
			// 
			// CmdAdd
			// 
			this.CmdAdd.Location = new System.Drawing.Point(12, 373);
			this.CmdAdd.Name = "CmdAdd";
			this.CmdAdd.Size = new System.Drawing.Size(150, 25);
			this.CmdAdd.TabIndex = 17;
			this.CmdAdd.Text = "Add New Routing...";
			this.CmdAdd.Click += new System.EventHandler(this.CmdAdd_Click);
			// 
			// CmdRemove
			// 
			this.CmdRemove.Location = new System.Drawing.Point(324, 373);
			this.CmdRemove.Name = "CmdRemove";
			this.CmdRemove.Size = new System.Drawing.Size(150, 25);
			this.CmdRemove.TabIndex = 18;
			this.CmdRemove.Text = "Remove Selected Routing";
			this.CmdRemove.Click += new System.EventHandler(this.CmdRemove_Click);
			// 
			// CmdRemoveAll
			// 
			this.CmdRemoveAll.Location = new System.Drawing.Point(480, 373);
			this.CmdRemoveAll.Name = "CmdRemoveAll";
			this.CmdRemoveAll.Size = new System.Drawing.Size(80, 25);
			this.CmdRemoveAll.TabIndex = 19;
			this.CmdRemoveAll.Text = "Remove All";
			this.CmdRemoveAll.Click += new System.EventHandler(this.CmdRemoveAll_Click);
			// 
			// CmdEditRouting
			// 
			this.CmdEditRouting.Location = new System.Drawing.Point(168, 373);
			this.CmdEditRouting.Name = "CmdEditRouting";
			this.CmdEditRouting.Size = new System.Drawing.Size(150, 25);
			this.CmdEditRouting.TabIndex = 20;
			this.CmdEditRouting.Text = "Edit Selected Routing...";
			this.CmdEditRouting.Click += new System.EventHandler(this.CmdEditRouting_Click);
			// 
			// labelNote1
			// 
			this.labelNote1.AutoSize = true;
			this.labelNote1.Location = new System.Drawing.Point(324, 178);
			this.labelNote1.Name = "labelNote1";
			this.labelNote1.Size = new System.Drawing.Size(188, 13);
			this.labelNote1.TabIndex = 31;
			this.labelNote1.Text = "(Clicking one of these fields and then";
			// 
			// labelNote2
			// 
			this.labelNote2.AutoSize = true;
			this.labelNote2.Location = new System.Drawing.Point(324, 205);
			this.labelNote2.Name = "labelNote2";
			this.labelNote2.Size = new System.Drawing.Size(215, 13);
			this.labelNote2.TabIndex = 32;
			this.labelNote2.Text = " play a note on your MIDI keyboard)";
			// 
			// MidiRoute
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.CmdEditRouting);
			this.Controls.Add(this.CmdAdd);
			this.Controls.Add(this.CmdRemove);
			this.Controls.Add(this.CmdRemoveAll);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ListRoutings);
			this.Controls.Add(this.CmdClose);
			this.Controls.Add(this.FrameAdd);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MidiRoute";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "MIDI Event Routing for this song";
			this.ClientSize = new System.Drawing.Size( 680, 410 );
			this.FrameAdd.ResumeLayout(false);
			this.FrameAdd.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		//

		[return: MarshalAs(UnmanagedType.Bool)]
		public static bool HasMidiRoutings()
		{
			// accesses cached state, does no work
			return (m_flagsState & FSTATE_HasValidMidiRoutings) != 0;
		}

		/// <summary>
		/// Runs only when a previous scan applied routings. It removes them from the engine, clears
		/// the route-target flag on every port and zeroes m_flagsState, so the next scan starts
		/// clean.
		/// </summary>
		public static void NewSong()
		{
			// if the prior song has any routings active, remove them
			if (HasMidiRoutings()) {
				// clear resource
				g.Midi.DeleteAllRouting();
				for (int i=0; i<SynthMgr.PortCount(); i++)
					// ensure at init all ports are not marked as targets
					SynthMgr.SetPortFlag(i, PORTFLAG_MidiRouteTarget, false);
				m_flagsState = 0;
				SynthMgr.RefreshMidiHandler();
			}
		}

		/// <summary>
		/// Rebuilds the engine's routing from the song, and does nothing without a MIDI manager
		/// handler. It first calls NewSong to drop old routings, then applies each routing event in
		/// turn.
		/// </summary>
		public static void ScanFirstTrack()
		{
			// called after midi routings added or deleted

			AsNative.MidiInPort port;

			if (AddinMgr.g_handlerMidiMgr != null)
			{
				NewSong();
				AsNative.MidiEvent ev = null;
				// A null ev starts the search; the loop then passes back the previous event to
				// advance, and stops when ev comes back null.
				TrkUtil.NextSeqSpecificEvent(1, ref ev, SEQSPECIFIC_MidiPortRouting);
				if (ev != null)
				{
					// flags
					m_flagsState |= FSTATE_HasMidiRoutingEvents;

					int mask = 0;
					int portOut;
					string strDevInName = null, strPortOutName = null;
					int iDevMidiIn;
					int iParm1 = 0, iParm2 = 0, iParmsRoute, iChanFrom = 0, iChanTo = 0, iTranspose = 0;

					do {
						// decode
						DecodeEvRouting(
							TrkUtil.EvStringParm(ev),
							ref strDevInName,
							ref mask, ref iParm1, ref iParm2, 
							ref strPortOutName, 
							ref iChanFrom, ref iChanTo, ref iTranspose);
						// Packs the channels and transpose into one int: from-channel in the low
						// byte, to-channel in the next, transpose above. Example: from 16 (any),
						// to 2, transpose 5 gives ((5<<8|2)<<8)|16 = 328208. The transpose is a
						// magnitude; its sign is bit 8 of mask.
						iParmsRoute = (((iTranspose << 8) | iChanTo) << 8) | iChanFrom;

						// log

						LogUtil1.LogEntryCoded(210, 1, strDevInName, strPortOutName,
							mask, (iParm2 << 8) | iParm1, iParmsRoute);

						// Returns -1 when no active input device has that name, and the routing is
						// then skipped.
						iDevMidiIn = SynthMgr.DevIdOfName(strDevInName, true, true); // checkActive:true, fInPort:true
						// don't route if err or if device no longer active
						if (iDevMidiIn != -1)
						{
							port = SynthMgr.GetMidiInPort(iDevMidiIn);
							if (port != null)
							{
								AsNative.MidiOutPort portMidiOut = null;
								portOut = -1;
								bool fRoute = true;
								// An output name equal to g_szAll means all ports. portMidiOut
								// then stays null, is passed as null to AddRouting, and sets
								// FSTATE_TargetAllOutPorts.
								if (strPortOutName != PageMgr.g_szAll)
								{
									portOut = SynthMgr.PortOfName(strPortOutName, false); // checkActive:false
									if (portOut != -1)
										portMidiOut = SynthMgr.GetMidiOutPort(portOut);
									// "Output" device missing or inactive: skip this routing
									fRoute = portMidiOut != null;
								}

								if (fRoute)
								{
									int iRoutingResult = g.Midi.AddRouting(port, mask, iParm1, iParm2, portMidiOut, iParmsRoute);
									LogUtil1.LogEntryCoded(210, 2, iRoutingResult);

									if (portMidiOut == null)
										m_flagsState |= FSTATE_TargetAllOutPorts;
									else
										SynthMgr.SetPortFlag(portOut, PORTFLAG_MidiRouteTarget, true);

									// at least one "Input" is active
									m_flagsState |= FSTATE_HasValidMidiRoutings;
								}
							}
						}
						TrkUtil.NextSeqSpecificEvent(1, ref ev, SEQSPECIFIC_MidiPortRouting);
					} while (ev != null);
				}

				// The engine's handler is refreshed again only if this scan applied something; if
				// old routings were cleared, NewSong already refreshed it.
				if (HasMidiRoutings())
					SynthMgr.RefreshMidiHandler();
			}
		}

		/// <summary>
		/// Parses the string written by InsertRoutingEvent, using the offsets the code reads from.
		/// Example: with an input name of length 6, the name is taken from offset 5, the
		/// two-character mask at 11, parm1 at 13, parm2 at 14, the output name length at 15 and the
		/// output name from 16; the channel fields follow it.
		/// </summary>
		static void DecodeEvRouting(
			string strParms, 
			ref string strPortIn, 
			ref int mask,
			ref int iParm1, ref int iParm2, 
			ref string strPortOut, 
			ref int iChanFrom, ref int iChanTo, ref int iTranspose)
		{
			// The routing parms are stored as a string:
			// |4:len of strPortIn
			// |5:strPortIn
			// |then: Mask (2 chars), Parm1, Parm2, len of strPortOut, strPortOut,
			// |      iChanFrom, and in newer events iChanTo and iTranspose

			int iSizeOf;
			int ipxStart;
			AsBase.StrUtl.IffIn(strParms, 3);
			iSizeOf = AsBase.StrUtl.IffIn(strParms, 4);
			strPortIn = AsBase.StrUtl.Mid(strParms, 5, iSizeOf);

			ipxStart = iSizeOf + 5;
			// devTypeMask
			mask = AsBase.StrUtl.I3fffIn(strParms, ipxStart);
			ipxStart = ipxStart + 2;
			// wParms
			iParm1 = AsBase.StrUtl.IffIn(strParms, ipxStart);
			ipxStart = ipxStart + 1;
			iParm2 = AsBase.StrUtl.IffIn(strParms, ipxStart);
			ipxStart = ipxStart + 1;
			// trgt len
			iSizeOf = AsBase.StrUtl.IffIn(strParms, ipxStart);
			ipxStart = ipxStart + 1;
			strPortOut = AsBase.StrUtl.Mid(strParms, ipxStart, iSizeOf);
			ipxStart = iSizeOf + ipxStart;
			// iChans:
			int iChan;
			iChan = AsBase.StrUtl.IffIn(strParms, ipxStart);
			iChanFrom = iChan;
			ipxStart = ipxStart + 1;
			// A stored 127 (the "all channels" combo item) is turned into CHAN_Any, so callers see
			// only 0..15 or 16.
			if (iChan == CHAN_AllItem)
				iChanFrom = CHAN_Any;
			// Events that end after the from-channel get defaults: to-channel CHAN_Any and no
			// transpose.
			iChanTo = CHAN_Any;
			iTranspose = 0;
			if (ipxStart < strParms.Length)
			{
				// older events lack the later fields
				iChanTo = AsBase.StrUtl.IffIn(strParms, ipxStart);
				ipxStart = ipxStart + 1;

				iTranspose = 0;
				if (ipxStart < strParms.Length)
					iTranspose = AsBase.StrUtl.IffIn(strParms, ipxStart);
			}
		}

		/// <summary>
		/// Builds the one-line text shown in the routing list. Example: mask 1|2048, parms 36 and
		/// 60, input "A", output g_szAll, both channels CHAN_Any and transpose 0 give "Note
		/// events(36,60) from port A, all channels, are forwarded to all ports same channel".
		/// </summary>
		public static void DecodeEvRouting(
			string strParms, 
			ref string strDesc)
		{
			string strPortIn = null;
			int mask = 0;
			int iParm1 = 0, iParm2 = 0;
			string strPortOut = null;
			int iChanFrom = 0, iChanTo = 0, iTranspose = 0;

			DecodeEvRouting(
				strParms,
				ref strPortIn,
				ref mask,
				ref iParm1, ref iParm2,
				ref strPortOut,
				ref iChanFrom, ref iChanTo, ref iTranspose);

			string strPortFullDesc;
			string strMaskArgsDesc;
			
			strMaskArgsDesc = "";
			strPortFullDesc = strMaskArgsDesc;
			// Routings are described only when bit 1 of the mask is set, which every routing saved
			// by CmdAddNewRouting_Click has. Otherwise the description is an empty string.
			if ((mask & 1) != 0)
			{
				// 3072 is 1024|2048. With both control and note bits set, the default branch
				// labels the routing "All".
				switch (mask & 3072 /*AX_midi_some*/)
				{
					case 2048 /*AX_midi_note*/:  
						strDesc = "Note";
						// The note range is shown only when it is narrower than the full 0..127.
						if (iParm1 != 0 || iParm2 != 127)
							strPortFullDesc = "(" + Convert.ToString(iParm1) + "," + Convert.ToString(iParm2) + ")";
						break;
					case 1024 /*AX_midi_ctrl*/:  
						strDesc = "Control";
						break;
					default: 
						strDesc = "All";
						break;
				}
				strDesc += " events" + strPortFullDesc;
				strPortFullDesc = strDesc + " from port " + strPortIn + ", ";
				strDesc = strPortFullDesc;

				if (iChanFrom == CHAN_Any)
					strDesc = strPortFullDesc + "all channels";
				else
					strDesc += "channel " + Convert.ToString(iChanFrom + 1);
					
				strDesc = strDesc + ", are forwarded to ";
				if (strPortOut==PageMgr.g_szAll)
					strDesc = strDesc + "all ports";
				else
					strDesc += "port " + strPortOut;
				
				if (iChanTo == CHAN_Any)
					strDesc = strDesc + " same channel";
				else
					strDesc += " channel " + Convert.ToString(iChanTo + 1);
				
				if (iTranspose != 0)
				{
					// bit 8 of the mask marks a downward transpose
					if ((mask & 8) != 0)
						iTranspose = -iTranspose;
					strDesc += " transposed " + Convert.ToString(iTranspose);
				}
			}
			else
				strDesc = strMaskArgsDesc;
		}


		/// <summary>
		/// Returns false without asking the engine when no routing was applied. Otherwise it reads
		/// the device property DEVPROP_IsRouteSource from g.Midi.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Bool)]
		public static bool MidiInDevIsSourceOfMidiRoute(int iDevMidiIn)
		{
			if (HasMidiRoutings())
			{
				int p1_IsCapturingRouting0;
				g.Midi.DevPropInInt((short)iDevMidiIn, DEVPROP_IsRouteSource, out p1_IsCapturingRouting0);
				return p1_IsCapturingRouting0 != 0;
			}

			return false;
		}

		/// <summary>
		/// A routing to all ports makes every port a target. Otherwise the answer is the per-port
		/// flag that ScanFirstTrack sets and NewSong clears.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Bool)]
		public static bool PortOutIsTargetOfMidiRoute(int iPort)
		{
			if ((m_flagsState & FSTATE_TargetAllOutPorts) != 0)
				return true;

			return SynthMgr.GetPortFlag(iPort, PORTFLAG_MidiRouteTarget); 
		}

		//

		public static void HandleMidiEvent(int evkind, int iParm1)
		{
			// Called from SynthMgr.HandleMidiEvent(), possibly while this dialog is up.

			const int AX_midi_note = 36864;

			// While the dialog is open, a played note fills whichever note combo has focus. The
			// combo index is 127 - note, because the lists run from high to low: note 60 selects
			// index 67.
			if (m_pdlg != null && evkind == AX_midi_note)
			{
				// if focus is on one of the note fields, set to new note.
				if (m_pdlg.ActiveControl == m_pdlg.ComboHighNote)
					AsBase.UiCtrl.SetCtrlListIndex(
						m_pdlg.ComboHighNote, 127 - iParm1);
				if (m_pdlg.ActiveControl == m_pdlg.ComboLowNote)
					AsBase.UiCtrl.SetCtrlListIndex(
						m_pdlg.ComboLowNote, 127 - iParm1);
			}
		}

		// Op
		//

		public void ShowDlg()
		{
			SynthMgr.FillMidiPortInList(ComboMidiPortIn, 4);
			SynthMgr.FillMidiPortOutList(ComboMidiPortOut, 50);

			if (ComboMidiPortIn.Items.Count > 0)
			{
				// prefer MIDI In from Options dlg, else first in the combo (which has dev# itemdata)
				int iDevMidiIn = 0;
				// The default MIDI In device is preferred only when there is no MIDI manager
				// handler; otherwise the entry whose item data is 0 is selected.
				if (null == AddinMgr.g_handlerMidiMgr)
					iDevMidiIn = SynthMgr.GetDefaultMidiDevIdIn();
				AsBase.UiCtrl.SetListIndexOfItemData(ComboMidiPortIn, iDevMidiIn);
			}
			AsBase.UiCtrl.SetCtrlListIndex(ComboMidiPortOut, ComboMidiPortOut.Items.Count-1);

			ChordUtil.FillNoteNames(ComboLowNote);
			ChordUtil.FillNoteNames(ComboHighNote);
			TextTranspose.Text = "0";
			// Under the 127 - note mapping, index 127 is note 0 and index 0 is note 127, so the
			// defaults cover the full range.
			AsBase.UiCtrl.SetCtrlListIndex(ComboLowNote, 127);
			AsBase.UiCtrl.SetCtrlListIndex(ComboHighNote, 0);

			SynthMgr.FillChanList(ComboChanFrom, 8);
			SynthMgr.FillChanList(ComboChanTo, 4);
			this.ShowFrameAdd(false);
			AsBase.UiCtrl.SetCtrlListIndex(ComboChanFrom, 16);
			AsBase.UiCtrl.SetCtrlListIndex(ComboChanTo, 0);

			AsBase.UiCtrl.SetCheckBox(CheckCtrl, true);
			AsBase.UiCtrl.SetCheckBox(CheckNotes, true);

			UpdateListRoutings();
			UpdateCtrls();

			// execute
			m_pdlg = this;
			int mode = SynthMgr.GetMidiHandler();
			SynthMgr.SetMidiHandler(15);
			ShowDialog();
			m_pdlg = null;
			SynthMgr.SetMidiHandler(mode);
		}

		/// <summary>
		/// Switches between two layouts. With the frame hidden, the list grows to 156, the bottom
		/// buttons move to 5 below it, and the form ends 10 below them. With the frame shown, the
		/// list shrinks to 56, the form ends 5 below the frame, and the bottom buttons are hidden
		/// so only the frame's Add and Cancel act.
		/// </summary>
		void ShowFrameAdd(
			[MarshalAs(UnmanagedType.Bool)] bool fVisible)
		{
			// resize listbox: taller while the add frame is hidden
			int iListHeight;
			if (fVisible == false)
				iListHeight = 156;
			else
				iListHeight = 56;
			ListRoutings.Size = new System.Drawing.Size(MDI.ScaleX(649), MDI.ScaleY(iListHeight));

			// dlg state
			int dlgheight;
			if (fVisible)
				dlgheight = (FrameAdd.Bottom + 5);
			else
				dlgheight = (ListRoutings.Bottom + 5);
			
			// move buttons and resize form
			if (fVisible == false)
			{
				CmdAdd.Top = dlgheight;
				CmdRemove.Top = dlgheight;
				CmdRemoveAll.Top = dlgheight;
				CmdEditRouting.Top = dlgheight;
				CmdClose.Top = dlgheight;
				// Must come after the buttons are moved, because CmdClose.Bottom depends on its
				// new Top.
				dlgheight = CmdClose.Bottom + MDI.ScaleY(10);
			}

			ClientSize = new System.Drawing.Size(MDI.ScaleX(675), dlgheight);

			// ctrl state
			CmdAdd.Visible = !fVisible;
			CmdRemove.Visible = !fVisible;
			CmdRemoveAll.Visible = !fVisible;
			CmdEditRouting.Visible = !fVisible;
			CmdClose.Visible = !fVisible;
			FrameAdd.Visible = fVisible;
		}

		void CmdAdd_Click(object sender, System.EventArgs e)
		{
			// -1 marks an add, not an edit; the fields keep whatever values they last held.
			m_iRouteEditing = -1;
			ShowFrameAdd(true);
		}

		void CmdRemove_Click(object sender, System.EventArgs e)
		{
			// The selected index equals the event index because UpdateListRoutings lists the
			// events in track order. If only the placeholder is listed, index 0 finds no event and
			// nothing is deleted.
			DeleteRoutingEvent(ListRoutings.SelectedIndex);
			UpdateListRoutings();
			ScanFirstTrack(); // rescan each delete
			UpdateCtrls();
		}

		/// <summary>
		/// Keeps deleting the first routing event until EventOfRouting(0) finds none and
		/// DeleteRoutingEvent returns false.
		/// </summary>
		void CmdRemoveAll_Click(object sender, System.EventArgs e)
		{
			// brute force
			while (DeleteRoutingEvent(0))
			{
			}
			UpdateListRoutings();

			ScanFirstTrack();
			UpdateCtrls();
		}

		private void CmdClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// All checks (input port, note order, transpose, at least one event type) run before the
		/// old routing is deleted. A rejected edit therefore leaves the original routing in place.
		/// </summary>
		private void CmdAddNewRouting_Click(object sender, System.EventArgs e)
		{
			const int AX_midi_none = 0;

			int devTypeMask = AX_midi_none;

			if (ComboMidiPortIn.SelectedIndex < 0)
			{
				string strWarning;

				if (SynthMgr.MidiInDeviceCount() <= 0)
					strWarning = "This requires a MIDI In port, and none were found on your computer.";
				else
					strWarning = "You must set the \"Route input from\" field.";
	
				ErrMgr.MsgWarning0(strWarning);
				return;
			}

			int n_lowNote, n_highNote;
			n_lowNote = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboLowNote);
			n_highNote = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboHighNote);

			const int AX_midi_ctrl = 1024;
			const int AX_midi_note = 2048;

			if (AsBase.UiCtrl.TestCheckBox(CheckCtrl))
				devTypeMask = AX_midi_ctrl;
			if (AsBase.UiCtrl.TestCheckBox(CheckNotes))
			{
				devTypeMask |= AX_midi_note;
				// The note order is checked only when note events are checked, by comparing the
				// item data of the two combos.
				if (n_lowNote > n_highNote)
				{
					ErrMgr.MsgWarning0("Lowest note must be lower than highest note");
					return;
				}
			}

			int transpose;
			// A result below -127 is taken as invalid input, and the add is abandoned.
			transpose = (int)UiPrompt.ValidNumber(TextTranspose.Text, -127, 127);
			if (transpose < -127)
				return;

			if ((devTypeMask & (AX_midi_ctrl | AX_midi_note)) == 0)
			{
				ErrMgr.MsgWarning0("At least one of Controller or Note events must be checked");
				return;
			}

			// CmdAdd_Click() has set this, or list index
			int iRouteEditing;
			iRouteEditing = m_iRouteEditing;
			if (iRouteEditing >= 0)
				// editing deletes the old routing first
				DeleteRoutingEvent(iRouteEditing);

			// The transpose is stored as a magnitude, with its sign in mask bit 8: -5 is stored as
			// 5 with bit 8 set. DecodeEvRouting and CmdEditRouting_Click undo this.
			if (transpose < 0)
			{
				transpose = -transpose;
				devTypeMask |= 8;
			}

			int iChanFrom = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboChanFrom);
			// The "all channels" item (127) is stored as CHAN_Any.
			if (iChanFrom == CHAN_AllItem)
				iChanFrom = CHAN_Any;
			int iChanTo = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboChanTo);

			// The mask is ORed with 1 because the public DecodeEvRouting describes only routings
			// with bit 1 set.
			InsertRoutingEvent(
				AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboMidiPortIn),
				AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboMidiPortOut),
				devTypeMask | 1,
				iChanFrom, iChanTo, n_lowNote, n_highNote, transpose);

			this.ShowFrameAdd(false);
			UpdateListRoutings();
			ScanFirstTrack();
			UpdateCtrls();
		}

		private void CmdCancelAdd_Click(object sender, System.EventArgs e)
		{
			this.ShowFrameAdd(false);
		}

		private void ListRoutings_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateCtrls();
		}

		private void CheckNotes_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateCtrls();
		}

		private void CmdEditRouting_Click(object sender, System.EventArgs e)
		{
			// Loads the selected routing into the frame. m_iRouteEditing is set first, so a later
			// Add replaces this routing.
			int iEv = ListRoutings.SelectedIndex;
			m_iRouteEditing = iEv;

			AsNative.MidiEvent ev = EventOfRouting(iEv);
			if (ev != null)
			{
				string strPortIn = null, strPortOut = null;
				int dwflags = 0;
				int iLow = 0, iHigh = 0;
				int iChanFrom = 0, iChanTo = 0, iTranspose = 0;
				DecodeEvRouting(
					TrkUtil.EvStringParm(ev),
					ref strPortIn, 
					ref dwflags, ref iLow, ref iHigh, 
					ref strPortOut, 
					ref iChanFrom, ref iChanTo, ref iTranspose);

				// MIDI ports
				int devId = SynthMgr.DevIdOfName(strPortIn, true, true); // checkActive:true inPort:true
				AsBase.UiCtrl.SetListIndexOfItemData(ComboMidiPortIn, devId);
				int iPortOut;
				iPortOut = -1;
				if (strPortOut != PageMgr.g_szAll)
					iPortOut = SynthMgr.PortOfName(strPortOut, false); // checkActive:false
				AsBase.UiCtrl.SetListIndexOfItemData(ComboMidiPortOut, iPortOut);

				// note filters
				AsBase.UiCtrl.SetListIndexOfItemData(ComboLowNote, iLow);
				AsBase.UiCtrl.SetListIndexOfItemData(ComboHighNote, iHigh);

				// Bits 10 and 11 are the control (1024) and note (2048) bits set in
				// CmdAddNewRouting_Click.
				AsBase.UiCtrl.SetCheckBox(CheckCtrl, ((dwflags >> 10) & 1) != 0);
				AsBase.UiCtrl.SetCheckBox(CheckNotes, ((dwflags >> 11) & 1) != 0);
				if ((dwflags & 8) != 0)
					iTranspose = -iTranspose;
				TextTranspose.Text = Convert.ToString(iTranspose);

				// A routing with neither event bit set only shows a warning, and the frame stays
				// hidden.
				if ((dwflags & 3072) == 0)
				{
					ErrMgr.MsgWarning0("At least one of Controller or Note events must be checked");
				}
				else
				{
					// Maps CHAN_Any back to the combo's "all channels" item, the reverse of the
					// mapping on add.
					if (iChanFrom == CHAN_Any)
						iChanFrom = CHAN_AllItem;
					AsBase.UiCtrl.SetListIndexOfItemData(ComboChanFrom, iChanFrom);
					AsBase.UiCtrl.SetListIndexOfItemData(ComboChanTo, iChanTo);

					this.ShowFrameAdd(true);
				}
			}
		}

		//

		void UpdateListRoutings()
		{
			// Adds one list item per routing event, in track order, so list positions match
			// EventOfRouting indexes. When there are none, it shows the g_szNone placeholder. It
			// also clears the selection, so edit and remove stay disabled until the user picks an
			// item.
			AsNative.MidiEvent ev = null;
			string strDesc = null;

			// clear
			ListRoutings.Items.Clear();
			ev = null;
			TrkUtil.NextSeqSpecificEvent(1, ref ev, SEQSPECIFIC_MidiPortRouting);
			if (ev != null)
			{
				do {
					DecodeEvRouting(TrkUtil.EvStringParm(ev), ref strDesc);

					AsBase.UiCtrl.CtrlAddItem(ListRoutings, strDesc);

					LogUtil1.LogEntryCoded(210, 3, strDesc);
					TrkUtil.NextSeqSpecificEvent(1, ref ev, SEQSPECIFIC_MidiPortRouting);
				} while (ev != null);
			}
			if (ListRoutings.Items.Count == 0)
			{
				AsBase.UiCtrl.CtrlAddItem(ListRoutings, PageMgr.g_szNone);
			}
			AsBase.UiCtrl.SetCtrlListIndex(ListRoutings, -1);
			// nothing selected
			CmdRemove.Enabled = false;
			CmdEditRouting.Enabled = false;
		}

		void UpdateCtrls()
		{
			// Note filters and transpose are shown only while note events are checked.
			bool fNotes = CheckNotes.Checked;

			// notedesc, notekeys only visible when note events are active
			labelLowNote.Visible = fNotes;
			labelHighNote.Visible = fNotes;
			labelTranspose.Visible = fNotes;

			labelNote1.Visible = fNotes;
			labelNote2.Visible = fNotes;

			ComboLowNote.Visible = fNotes;
			ComboHighNote.Visible = fNotes;
			TextTranspose.Visible = fNotes;

			// buttons
			bool bool_tmp = ListRoutings.SelectedIndex >= 0 && (m_flagsState & FSTATE_HasMidiRoutingEvents) != 0;
			// Edit and remove need both a selection and the routing-events flag from the last
			// ScanFirstTrack.
			CmdEditRouting.Enabled = bool_tmp;
			CmdRemove.Enabled = bool_tmp;

			bool_tmp = (m_flagsState & FSTATE_HasMidiRoutingEvents) != 0;
			CmdRemoveAll.Enabled = bool_tmp;
		}

		//

		static void InsertRoutingEvent(
			int iDevMidiIn, int iPortOut, 
			int mask,
			int iChanFrom, int iChanTo, 
			int iParm1, int iParm2, 
			int iTranspose)
		{
			// get port name of selected port Input
			string src = SynthMgr.MidiNameIn(iDevMidiIn);
			// iPortOut -1=all
			// get port name of selected port out
			string strTarg;
			// -1 is the output combo's "all ports" entry, stored by name as g_szAll, which
			// ScanFirstTrack and DecodeEvRouting recognize.
			if (iPortOut == -1)
				strTarg = PageMgr.g_szAll;
			else
				strTarg = SynthMgr.PortName(iPortOut);

			// Field order must match DecodeEvRouting. The to-channel and transpose are always
			// written here, so new events carry the full format.
			string strEvDat;
			// create string that's stored in event and shows in dlg
			strEvDat = AsBase.StrUtl.Str(0)
				// len, input name
				+ AsBase.StrUtl.Str(src.Length) + src
				// 2 bytes devType
				+ AsBase.StrUtl.Str3fff(mask)
				// iParm1, iParm2;
				+ AsBase.StrUtl.Str(iParm1) + AsBase.StrUtl.Str(iParm2)
				// len, output name
				+ AsBase.StrUtl.Str((int)strTarg.Length) + strTarg
				+ AsBase.StrUtl.Str(iChanFrom) + AsBase.StrUtl.Str(iChanTo)
				+ AsBase.StrUtl.Str(iTranspose);

			string strEvent = TrkUtil.SeqSpecific(SEQSPECIFIC_MidiPortRouting) + strEvDat;
			TrkUtil.InsertSeqSpecificEventStartOfTrack(1, strEvent);
		}

		/// <summary>
		/// Returns false when no routing event exists at that index, which ends the Remove All
		/// loop.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Bool)]
		static bool DeleteRoutingEvent(int iEv)
		{
			AsNative.MidiEvent ev = EventOfRouting(iEv);
			if (ev == null)
				return false;
			TrkUtil.EventDelete(ev);
			return true;
		}

		/// <summary>
		/// Starts at the first routing event of track 1 and skips iEv more. Example: iEv 2 returns
		/// the third event. The result is null if there are fewer events, and a negative index also
		/// runs past the end and yields null.
		/// </summary>
		static AsNative.MidiEvent EventOfRouting(int iEv)
		{
			AsNative.MidiEvent ev = null;
			TrkUtil.NextSeqSpecificEvent(1, ref ev, SEQSPECIFIC_MidiPortRouting);
			if (ev != null)
			{
				while (iEv != 0)
				{
					iEv--;
					TrkUtil.NextSeqSpecificEvent(1, ref ev, SEQSPECIFIC_MidiPortRouting);
					if (ev == null)
						break;
				}
			}
			return ev;
		}

	} // per class MidiRoute : System.Windows.Forms.Form
}
