/*
 * Tests MIDI connections in a form: it shows short and SysEx messages arriving on a chosen input
 * port and channel, sends a repeating note pattern or a typed hex SysEx message to a chosen range
 * of output ports, and lights three labels from the MIDI LED status bits. ShowHide with bit 2 set
 * rebuilds the port and channel lists, creates a temporary sequence that DecodeInEvent reuses to
 * turn events into text, and starts a 100 ms timer. Bit 64 undoes that and clears the static
 * active instance. Both text boxes are rolling nine-line logs that AppendStringToMsg builds from
 * the shared line arrays. The selection handlers keep the inclusive port and channel ranges used
 * by the timer and Send, and m_fIgnoreEvents mutes them while the lists are refilled in code.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AsNative;
using AsBase;
using addUtil;

namespace astudio
{
    public class TestMidiConnections : IAddins.IAsEditForm
    {
    	private UiFrame1 FrameListen;
    	private UiFrame1 FrameRecv;
    	private UiFrame1 FrameSend;
    	private UiFrame1 FrameSysExSend;
    	private System.Windows.Forms.TextBox OutSysEx;
    	private System.Windows.Forms.Button CmdSend;
    	private System.Windows.Forms.Button CmdClear;
    	private System.Windows.Forms.Button CmdHelp;
    	private System.Windows.Forms.Timer Timer1;
    	private System.Windows.Forms.TextBox MidiOutText;
    	private System.Windows.Forms.ComboBox MidiPortOut;
    	private System.Windows.Forms.ComboBox MidiChanOut;
    	private System.Windows.Forms.Label LabelPortOut;
    	private System.Windows.Forms.Label LabelChanOut;
    	private System.Windows.Forms.Button CmdStart;
    	private System.Windows.Forms.ComboBox MidiChanIn;
    	private System.Windows.Forms.ComboBox MidiPortIn;
    	private System.Windows.Forms.TextBox MidiInText;
    	private System.Windows.Forms.Label LabelChanIn;
    	private System.Windows.Forms.Label LabelPortIn;
    	private System.Windows.Forms.Label LabelInData;
    	private System.Windows.Forms.Label LabelInSync;
    	private System.Windows.Forms.Label LabelInSmpte;
    	private System.Windows.Forms.ToolTip ToolTip1;
    	private System.ComponentModel.Container components;
    	/// <summary>
    	/// Rolling log lines for input. Only slots 1 to m_cLines-1 are shown; slot 0 is never read
    	/// or written.
    	/// </summary>
    	private string[] m_rgStrMidiIn;
    	private string[] m_rgStrMidiOut;
    	/// <summary>
    	/// Sequence whose track 1 DecodeInEvent erases and refills for each event, so ShowHide must
    	/// create it before input is decoded.
    	/// </summary>
    	private MidiSequence m_seqTmp;
    	/// <summary>
    	/// Text that OutByte parses, with m_iBufOut as its read position; CmdSend_Click resets both
    	/// for each port.
    	/// </summary>
    	private string m_bufOut;
    	/// <summary>
    	/// Slots in each line array (10), which gives 9 visible lines.
    	/// </summary>
    	private int m_cLines;
    	/// <summary>
    	/// Offset from 0 to 11 that is added to 60 to get the next note the timer sends.
    	/// </summary>
    	private int m_iNoteNext;
    	/// <summary>
    	/// Inclusive output port range. A value of -1 in m_iPortLast means no port, so the send
    	/// loops run zero times.
    	/// </summary>
    	private int m_iPort1;
    	/// <summary>
    	/// Inclusive 0-based output channel range; 0 to 15 means all channels.
    	/// </summary>
    	private int m_iChan1;
    	private int m_iPortLast;
    	private int m_iChanLast;
    	/// <summary>
    	/// Set while code refills the lists, so the SelectedIndexChanged handlers do not overwrite
    	/// the ranges.
    	/// </summary>
    	private bool m_fIgnoreEvents;
    	private bool m_fSendNotes;
    	/// <summary>
    	/// Ticks left before the next note burst; reset to 5.
    	/// </summary>
    	private int m_cSendCountdown;
    	private int m_iBufOut;
    	/// <summary>
    	/// Ticks left before each receive label returns to the form colour.
    	/// </summary>
    	private int m_countdownToOffData;
    	private int m_countdownToOffSync;
    	private int m_countdownToOffSmpte;
    	/// <summary>
    	/// The single instance that CreateEditForm hands out; hiding the form clears it.
    	/// </summary>
    	private static TestMidiConnections m_pformActive = null;
    	
    	public TestMidiConnections()
    	{
    		// If InitializeComponent or AfterConstructed throws, the flag stays false and the
    		// finally block disposes the half-built form; the exception still propagates.
    		bool fConstructed = false;
    		try
    		{
    			// This call is required by the Win Form Designer.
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
    	#region Dispose;
    	private void DisposeComponents()
    	{
    		if (components != null)
    		{
    			components.Dispose();
    		}
    	}
    	
    	/// <summary>
    	/// Disposes the owned components, then the base form in a finally block, so base cleanup
    	/// runs even if the components throw.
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
    		{
    			base.Dispose(false);
    		}
    	}
    	#endregion;
    	#region InitializeComponent;
    	private void InitializeComponent()
    		{
    			this.components = new System.ComponentModel.Container();
    			CmdClear = new System.Windows.Forms.Button();
    			CmdHelp = new System.Windows.Forms.Button();
    			Timer1 = new System.Windows.Forms.Timer();
    			FrameSend = new UiFrame1();
    			FrameSysExSend = new UiFrame1();
    			FrameRecv = new UiFrame1();
    			this.OutSysEx = new System.Windows.Forms.TextBox();
    			CmdSend = new System.Windows.Forms.Button();
    			this.MidiOutText = new System.Windows.Forms.TextBox();
    			this.MidiPortOut = new System.Windows.Forms.ComboBox();
    			this.MidiChanOut = new System.Windows.Forms.ComboBox();
    			this.LabelPortOut = new System.Windows.Forms.Label();
    			this.LabelChanOut = new System.Windows.Forms.Label();
    			this.CmdStart = new System.Windows.Forms.Button();
    			FrameListen = new UiFrame1();
    			this.MidiChanIn = new System.Windows.Forms.ComboBox();
    			this.MidiPortIn = new System.Windows.Forms.ComboBox();
    			this.MidiInText = new System.Windows.Forms.TextBox();
    			this.LabelChanIn = new System.Windows.Forms.Label();
    			this.LabelPortIn = new System.Windows.Forms.Label();
    			this.LabelInData = new System.Windows.Forms.Label();
    			this.LabelInSync = new System.Windows.Forms.Label();
    			this.LabelInSmpte = new System.Windows.Forms.Label();
    			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
    			this.SuspendLayout();
    			//
    			//Timer1
    			//
    			this.Timer1.Enabled = false;
    			this.Timer1.Tick += Timer1_Tick;
    			//
    			//FrameSend
    			//
    			this.FrameSend.Controls.Add(this.LabelPortOut);
    			this.FrameSend.Controls.Add(this.MidiPortOut);
    			this.FrameSend.Controls.Add(this.LabelChanOut);
    			this.FrameSend.Controls.Add(this.MidiChanOut);
    			this.FrameSend.Controls.Add(this.CmdStart);
    			this.FrameSend.Controls.Add(this.FrameSysExSend);
    			this.FrameSend.Controls.Add(this.MidiOutText);
    			this.FrameSend.Name = "FrameSend";
    			this.FrameSend.TabIndex = 7;
    			this.FrameSend.Text = "Sending MIDI Output to:";
    			this.FrameSend.Location = new System.Drawing.Point(227, 8);
    			this.FrameSend.Size = new System.Drawing.Size(244, 237);
    			//
    			//LabelPortOut
    			//
    			this.LabelPortOut.Location = new System.Drawing.Point(32, 24);
    			this.LabelPortOut.Name = "LabelPortOut";
    			this.LabelPortOut.TabIndex = 12;
    			this.LabelPortOut.Size = new System.Drawing.Size(33, 17);
    			this.LabelPortOut.Text = "Port:";
    			//
    			//MidiPortOut
    			//
    			this.MidiPortOut.Location = new System.Drawing.Point(65, 24);
    			this.MidiPortOut.Name = "MidiPortOut";
    			this.MidiPortOut.TabIndex = 9;
    			ToolTip1.SetToolTip(this.MidiPortOut, "Select MIDI Out port(s) to be tested");
    			this.MidiPortOut.Size = new System.Drawing.Size(171, 21);
    			this.MidiPortOut.Text = "";
    			this.MidiPortOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    			this.MidiPortOut.SelectedIndexChanged += MidiPortOut_SelectedIndexChanged;
    			//
    			//LabelChanOut
    			//
    			this.LabelChanOut.Name = "LabelChanOut";
    			this.LabelChanOut.TabIndex = 11;
    			this.LabelChanOut.Location = new System.Drawing.Point(12, 49);
    			this.LabelChanOut.Size = new System.Drawing.Size(52, 17);
    			this.LabelChanOut.Text = "Channel:";
    			//
    			//MidiChanOut
    			//
    			this.MidiChanOut.Location = new System.Drawing.Point(65, 49);
    			this.MidiChanOut.Name = "MidiChanOut";
    			this.MidiChanOut.TabIndex = 8;
    			ToolTip1.SetToolTip(this.MidiChanOut, "Select MIDI Out channel(s) to be tested");
    			this.MidiChanOut.Size = new System.Drawing.Size(171, 21);
    			this.MidiChanOut.Text = "";
    			this.MidiChanOut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    			this.MidiChanOut.SelectedIndexChanged += MidiChanOut_SelectedIndexChanged;
    			//
    			//CmdStart
    			//
    			this.CmdStart.Name = "CmdStart";
    			this.CmdStart.TabIndex = 6;
    			this.CmdStart.Text = "Start sending notes";
    			this.CmdStart.Location = new System.Drawing.Point(65, 73);
    			this.CmdStart.Click += CmdStart_Click;
    			this.CmdStart.Size = new System.Drawing.Size(171, 25);
    			//
    			//FrameSysExSend
    			//
    			this.FrameSysExSend.Location = new System.Drawing.Point(240, 10);
    			this.FrameSysExSend.Controls.Add(this.OutSysEx);
    			this.FrameSysExSend.Controls.Add(this.CmdSend);
    			this.FrameSysExSend.Name = "FrameSysExSend";
    			this.FrameSysExSend.TabStop = false;
    			this.FrameSysExSend.TabIndex = 6;
    			this.FrameSysExSend.Text = "Send a System Exclusive message";
    			this.FrameSysExSend.Size = new System.Drawing.Size(216, 42);
    			//
    			//OutSysEx
    			//
    			this.OutSysEx.Name = "OutSysEx";
    			this.OutSysEx.TabIndex = 2;
    			ToolTip1.SetToolTip(this.OutSysEx, "Message to be sent to the MIDI port");
    			this.OutSysEx.Location = new System.Drawing.Point(8, 15);
    			this.OutSysEx.Size = new System.Drawing.Size(160, 25);
    			this.OutSysEx.Text = "";
    			//
    			//CmdSend
    			//
    			this.CmdSend.Name = "CmdSend";
    			this.CmdSend.TabIndex = 3;
    			this.CmdSend.Text = "Send";
    			ToolTip1.SetToolTip(this.CmdSend, "Send message at the left to this MIDI port");
    			this.CmdSend.Location = new System.Drawing.Point(170, 13);
    			this.CmdSend.Click += CmdSend_Click;
    			this.CmdSend.Size = new System.Drawing.Size(50, 25);
    			//
    			//MidiOutText
    			//
    			this.MidiOutText.Name = "MidiOutText";
    			this.MidiOutText.TabIndex = 10;
    			this.MidiOutText.Text = "";
    			this.MidiOutText.Multiline = true;
    			this.MidiOutText.Location = new System.Drawing.Point(8, 100);
    			this.MidiOutText.Size = new System.Drawing.Size(228, 128);
    			//
    			//FrameListen
    			//
    			this.FrameListen.Controls.Add(this.LabelPortIn);
    			this.FrameListen.Controls.Add(this.MidiPortIn);
    			this.FrameListen.Controls.Add(this.LabelChanIn);
    			this.FrameListen.Controls.Add(this.MidiChanIn);
    			this.FrameListen.Controls.Add(this.FrameRecv);
    			this.FrameListen.Controls.Add(this.MidiInText);
    			this.FrameListen.Name = "FrameListen";
    			this.FrameListen.TabIndex = 0;
    			this.FrameListen.Text = "Listening for MIDI Input from:";
    			this.FrameListen.Location = new System.Drawing.Point(0, 8);
    			this.FrameListen.Size = new System.Drawing.Size(219, 237);
    			//
    			//LabelPortIn
    			//
    			this.LabelPortIn.Name = "LabelPortIn";
    			this.LabelPortIn.TabIndex = 2;
    			this.LabelPortIn.Location = new System.Drawing.Point(24, 24);
    			this.LabelPortIn.Size = new System.Drawing.Size(33, 17);
    			this.LabelPortIn.Text = "Port:";
    			//
    			//MidiPortIn
    			//
    			this.MidiPortIn.Name = "MidiPortIn";
    			this.MidiPortIn.TabIndex = 3;
    			ToolTip1.SetToolTip(this.MidiPortIn, "Select MIDI In port(s) to be tested");
    			this.MidiPortIn.Location = new System.Drawing.Point(57, 24);
    			this.MidiPortIn.Size = new System.Drawing.Size(155, 21);
    			this.MidiPortIn.Text = "";
    			this.MidiPortIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    			//
    			//LabelChanIn
    			//
    			this.LabelChanIn.Name = "LabelChanIn";
    			this.LabelChanIn.TabIndex = 4;
    			this.LabelChanIn.Location = new System.Drawing.Point(4, 49);
    			this.LabelChanIn.Size = new System.Drawing.Size(52, 17);
    			this.LabelChanIn.Text = "Channel:";
    			//
    			//MidiChanIn
    			//
    			this.MidiChanIn.Name = "MidiChanIn";
    			this.MidiChanIn.TabIndex = 5;
    			ToolTip1.SetToolTip(this.MidiChanIn, "Select MIDI In channel(s) to be tested");
    			this.MidiChanIn.Location = new System.Drawing.Point(57, 49);
    			this.MidiChanIn.Size = new System.Drawing.Size(155, 21);
    			this.MidiChanIn.Text = "";
    			this.MidiChanIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    			//
    			//MidiInText
    			//
    			this.MidiInText.Name = "MidiInText";
    			this.MidiInText.TabIndex = 1;
    			this.MidiInText.Text = "\t__";
    			this.MidiInText.Multiline = true;
    			this.MidiInText.Location = new System.Drawing.Point(8, 100);
    			this.MidiInText.Size = new System.Drawing.Size(203, 128);
    			//
    			//FrameRecv
    			//
    			this.FrameRecv.Controls.Add(this.LabelInData);
    			this.FrameRecv.Controls.Add(this.LabelInSync);
    			this.FrameRecv.Controls.Add(this.LabelInSmpte);
    			this.FrameRecv.Name = "FrameRecv";
    			this.FrameRecv.TabIndex = 0;
    			this.FrameRecv.Text = "Receiving:";
    			this.FrameRecv.Location = new System.Drawing.Point(240, 17);
    			this.FrameRecv.Size = new System.Drawing.Size(260, 53);
    			//
    			//LabelInData
    			//
    			this.LabelInData.Name = "LabelInData";
    			this.LabelInData.TabIndex = 4;
    			this.LabelInData.Location = new System.Drawing.Point(10, 24);
    			this.LabelInData.Size = new System.Drawing.Size(70, 17);
    			this.LabelInData.Text = "MIDI Data";
    			//
    			//LabelInSync
    			//
    			this.LabelInSync.Name = "LabelInSync";
    			this.LabelInSync.TabIndex = 4;
    			this.LabelInSync.Location = new System.Drawing.Point(90, 24);
    			this.LabelInSync.Size = new System.Drawing.Size(70, 17);
    			this.LabelInSync.Text = "Beat Clock";
    			//
    			//LabelInSmpte
    			//
    			this.LabelInSmpte.Name = "LabelInSmpte";
    			this.LabelInSmpte.TabIndex = 4;
    			this.LabelInSmpte.Location = new System.Drawing.Point(170, 24);
    			this.LabelInSmpte.Size = new System.Drawing.Size(70, 17);
    			this.LabelInSmpte.Text = "MTC SMPTE";
    			//
    			//CmdHelp
    			//
    			this.CmdHelp.Name = "CmdHelp";
    			this.CmdHelp.TabIndex = 13;
    			this.CmdHelp.Text = "Help";
    			this.CmdHelp.Click += CmdHelp_Click;
    			this.CmdHelp.Location = new System.Drawing.Point(162, 259);
    			this.CmdHelp.Size = new System.Drawing.Size(98, 25);
    			//
    			//CmdClear
    			//
    			this.CmdClear.Name = "CmdClear";
    			this.CmdClear.TabIndex = 14;
    			this.CmdClear.Text = "Clear";
    			this.CmdClear.Click += CmdClear_Click;
    			this.CmdClear.Location = new System.Drawing.Point(267, 259);
    			this.CmdClear.Size = new System.Drawing.Size(98, 25);
    			//
    			//TestMidiConnections
    			//
    			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    			this.AutoScaleMode = AutoScaleMode.Font;
    			this.Controls.Add(this.CmdClear);
    			this.Controls.Add(this.CmdHelp);
    			this.Controls.Add(this.FrameSend);
    			this.Controls.Add(this.FrameListen);
    			this.Name = "TestMidiConnections";
    			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
    			this.ClientSize = new System.Drawing.Size(475, 289);
    			this.ShowInTaskbar = false;
    			this.MinimizeBox = false;
    			this.MaximizeBox = false;
    			this.ControlBox = false;
    			this.StartPosition = FormStartPosition.Manual;
    			this.FrameSend.ResumeLayout(false);
    			this.FrameListen.ResumeLayout(false);
    			this.ResumeLayout(false);
    			PerformLayout();
    		}
    	#endregion;
    	#region OnFormClosing;
    	/// <summary>
    	/// Stops the timer so no LED or note ticks run while the form closes.
    	/// </summary>
    	protected override void OnFormClosing(FormClosingEventArgs e)
    		{
    			Timer1.Enabled = false;
    		}
    	#endregion;
    	#region ShowHide;
    	public override bool ShowHide(int flags)
    		{
    			// Bit 2 of flags shows the form and bit 64 hides it. If both bits are set, the
    			// show branch runs first.
    			if ((flags & 2) != 0)
    			{
    				UpdatePortLists();
    				int i = 0;
    				Color clrCyan = Color.Cyan;
    				CmdStart.BackColor = clrCyan;
    				IHostSound hpsnd = g.HSnd;
    				int hr = hpsnd.CreateSequence(out m_seqTmp);
    				((ITracks) m_seqTmp.Tracks).AddAt((short) -1, out hr);
    				ErrMgr.MsgIfHresult(hr);
    				
    				// Blanks the visible slots 1 to 9; slot 0 is skipped because AppendStringToMsg
    				// never shows it.
    				i = 1;
    				if (1 < m_cLines)
    				{
    					do
    					{
    						m_rgStrMidiIn[i] = "";
    						m_rgStrMidiOut[i] = "";
    						i = i +1;
    					} while (!(i >= m_cLines));
    				}
    				// Each channel list gets 16 numbered entries plus the all entry at index 16,
    				// which HandleMidiEvent and MidiChanOut_SelectedIndexChanged treat as every
    				// channel.
    				m_fIgnoreEvents = true;
    				MidiChanIn.Items.Clear();
    				MidiChanOut.Items.Clear();
    				for (i = 1; i<= 16; i++)
    				{
    					AsBase.UiCtrl.CtrlAddItem(MidiChanIn, Convert.ToString(i));
    					AsBase.UiCtrl.CtrlAddItem(MidiChanOut, Convert.ToString(i));
    				} // i
    				AsBase.UiCtrl.CtrlAddItem(MidiChanIn, PageMgr.g_szAll);
    				AsBase.UiCtrl.CtrlAddItem(MidiChanOut, PageMgr.g_szAll);
    				AsBase.UiCtrl.SetCtrlListIndex(MidiChanIn, MidiChanIn.Items.Count - 1);
    				AsBase.UiCtrl.SetCtrlListIndex(MidiChanOut, MidiChanOut.Items.Count - 1);
    				// The handlers are muted here, so the output channel range is set directly to
    				// match the all entry selected above.
    				m_iChan1 = 0;
    				m_iChanLast = 15;
    				m_fIgnoreEvents = false;
    				// The 100 ms ticks drive the LED labels and, on every fifth tick, note
    				// sending.
    				Timer1.Interval = 100;
    				Timer1.Enabled = true;
    				PageMgr.ShowFormFlickerFree(this);
    			}
    			if ((flags & 64) != 0)
    			{
    				Timer1.Enabled = false;
    				Hide();
    				// After this runs, m_seqTmp is null, so the form must be shown again before
    				// input can be decoded.
    				SynthMgr.SetMidiHandler(-1);
    				m_pformActive = null;
    				PageMgr.FormIsUnloaded(PageMgr.PageKind.MidiTest);
    				m_seqTmp = null;
    				
    			}
    			return true;
    		}
    	#endregion;
    	#region Active;
    	/// <summary>
    	/// Returns the form last made by CreateEditForm, or null once it has been hidden.
    	/// </summary>
    	public static TestMidiConnections Active()
    	{
    		return m_pformActive;
    	}
    	#endregion;
    	#region CreateEditForm;
    	public static TestMidiConnections CreateEditForm()
    		{
    			m_pformActive = new TestMidiConnections();
    			return m_pformActive;
    		}
    	#endregion;
    	#region HandleMidiEvent;
    	/// <summary>
    	/// Logs the event when logging is active. It then shows the event only if the device
    	/// matches the selected port's item data (or that data is -2, meaning all) and the channel
    	/// equals the selected index (or the index is 16). For example, channel index 2 passes only
    	/// iChan 2, which is printed as "Chan 3".
    	/// </summary>
    	public void HandleMidiEvent(int idevidIn, int msecEvent, int evkind, int iChan, int iParm1, int iParm2)
    	{
    		int iinDropDown = 0;
    		if (Profile.IsLoggingActive())
    		{
    			LogUtil1.LogEntryCoded(114, msecEvent, evkind, iChan, iParm1, iParm2, idevidIn);
    		}
    		iinDropDown = AsBase.UiCtrl.ItemDataOfSelectedIndex(MidiPortIn);
    		if (iinDropDown == idevidIn || iinDropDown == - 2) // all
    		{
    			int iChannelIn = MidiChanIn.SelectedIndex;
    			if (iChannelIn == iChan || iChannelIn == 16) // all
    			{
    				MidiInText.Text = AppendStringToMsg(m_rgStrMidiIn, "From " + SynthMgr.MidiNameIn(idevidIn) + ": " + DecodeInEvent(iChan, evkind, iParm1, iParm2));
    			}
    		}
    	}
    	#endregion;
    	#region HandleMidiLongEvent;
    	/// <summary>
    	/// Drains the queued SysEx buffers of each started input port one buffer at a time,
    	/// recycling each buffer into the port's queue.
    	/// </summary>
    	public void HandleMidiLongEvent()
    	{
    		MidiInPort portIn;
    		int iSize = 0;
    		int cbRead = 0;
    		int belowCode = 0;
    		int i = default(int);
    		int j = 0;
    		string str = "";
    		if (0 < SynthMgr.MidiInDeviceCount())
    		{
    			do
    			{
    				portIn = SynthMgr.GetMidiInPort(i);
    				if (portIn.GetInStart() != 0)
    				{
    					//Get SysEx buffers from IMidiInPort object
    					for (; ; )
    					{
    						// The selection is checked again for each buffer; an unselected port's
    						// buffers stay queued.
    						int iinDropDown = AsBase.UiCtrl.ItemDataOfSelectedIndex(MidiPortIn);
    						if (iinDropDown != i && iinDropDown != -2)
    							break;
    						belowCode = portIn.SysexInGet();
    						// The first code ends draining this port silently. The second gives an
    						// overflow warning and recycles a buffer. Any other nonzero code is
    						// reported and stops draining.
    						if (belowCode == -2147217384)
    							break;
    						if (belowCode == -2147217386)
    						{
    							ErrMgr.MsgWarning0("MIDI Buffer Overflow Error");
    							portIn.SysexInFreeBuf();
    							//add back more buffers
    							if (portIn.SysexInAddBufs((short) 1) == 0)
    							{
    								ErrMgr.MsgWarning0("Out of memory");
    								break;
    							}
    						}
    						else if (belowCode != 0)
    						{
    							ErrMgr.MsgIfHresult(belowCode);
    							break;
    						}
    						
    						// Each received byte becomes a hex string followed by a space, then
    						// the text box scrolls to its end.
    						iSize = portIn.SysexInByteCount();
    						if (iSize > 0)
    						{
    							int hGlobal = portIn.SysexInBytes((short) iSize, out cbRead, out belowCode);
    							byte[] rgbIn = AsBase.InteropUtil.RgbOfHandle(new IntPtr(hGlobal), cbRead);
    							str = "";
    							j = 0;
    							if (0 < cbRead)
    							{
    								do
    								{
    									byte bIn = rgbIn[j];
    									str = str + AsBase.StrUtl.HexStr(bIn) + " ";
    									j = j + 1;
    								} while (j < cbRead);
    							}
    							MidiInText.Text = AppendStringToMsg(m_rgStrMidiIn, "From " + SynthMgr.MidiNameIn(i) + ": " + str);
    							MidiInText.SelectionStart = int.MaxValue;
    							MidiInText.ScrollToCaret();
    						}
    						// Freeing each read buffer and adding one new buffer keeps the queue
    						// size; if adding fails, draining stops with a warning.
    						portIn.SysexInFreeBuf(); //release the buffer
    						if (portIn.SysexInAddBufs((short) 1) == 0) //back onto queue
    						{
    							ErrMgr.MsgWarning0("Out of memory");
    							break;
    						}
    					} // Loop
    				}
    				i = i + 1;
    			} while (!(i >= SynthMgr.MidiInDeviceCount()));
    		}
    	}
    	#endregion;
    	#region NotifyMidiDevsChanged;
    	/// <summary>
    	/// Rebuilding the lists resets both selections to their last entries and resets the output
    	/// range to all ports.
    	/// </summary>
    	public void NotifyMidiDevsChanged()
    		{
    			SynthMgr.LogSynths();
    			UpdatePortLists();
    		}
    	#endregion;
    	#region AfterConstructed;
    	private void AfterConstructed()
    		{
    			LocalizeGen.LocalizeForm(this);
    			// The line arrays hold null until ShowHide or Clear blanks them; string
    			// concatenation treats null as empty.
    			m_cLines = 10;
    			m_rgStrMidiIn = new string[10];
    			m_rgStrMidiOut = new string[10];
    			m_seqTmp = null;
    			m_countdownToOffData = 0;
    			m_countdownToOffSync = 0;
    			m_countdownToOffSmpte = 0;
    		}
    	#endregion;
    	#region CmdStart_Click;
    	private void CmdStart_Click(System.Object sender, System.EventArgs e)
    		{
    			// Restarting the countdown means the first burst after Start comes on the fifth
    			// tick, about 500 ms later.
    			m_cSendCountdown = 5;
    			if (!m_fSendNotes)
    			{
    				m_fSendNotes = true;
    				CmdStart.Text = "Stop";
    			}
    			else
    			{
    				m_fSendNotes = false;
    				CmdStart.Text = "Start sending notes";
    			}
    		}
    	#endregion;
    	#region CmdClear_Click;
    	private void CmdClear_Click(System.Object sender, System.EventArgs e)
    		{
    			// Blanks slots 1 to 9, then redraws with an empty strNew, which AppendStringToMsg
    			// renders without shifting.
    			int i = 1;
    			if (1 < m_cLines)
    			{
    				do
    				{
    					m_rgStrMidiIn[i] = "";
    					m_rgStrMidiOut[i] = "";
    					i = i + 1;
    				} while (!(i >= m_cLines));
    			}
    			MidiInText.Text = AppendStringToMsg(m_rgStrMidiIn, "");
    			MidiOutText.Text = AppendStringToMsg(m_rgStrMidiOut, "");
    		}
    	#endregion;
    	#region CmdSend_Click;
    	private void CmdSend_Click(System.Object sender, System.EventArgs e)
    		{
    			MidiOutPort portOut;
    			int belowCode = 0;
    			int i;
    			LogUtil1.LogControlClick(CmdSend);
    			// m_iPortLast is -1 after the first output entry is selected.
    			if (m_iPortLast < 0)
    			{
    				ErrMgr.MsgWarning0("No Port is selected");
    				return;
    			}
    			// The same text is parsed again from its start for each port in the range.
    			for (i = m_iPort1; i<= m_iPortLast; i++)
    			{
    				portOut = SynthMgr.GetMidiOutPort(i);
    				
    				m_bufOut = OutSysEx.Text;
    				m_iBufOut = 0;
    				// When MsgIfHresult returns true, the remaining ports are skipped.
    				belowCode = portOut.SetSysexOutStart(System.Convert.ToSByte(true));
    				if (ErrMgr.MsgIfHresult(belowCode))
    					break;
    				try
    				{
    					portOut.SysexOutInit();
    					for (; ; )
    					{
    						// A result of -1 means end of text: the buffered bytes are put out and
    						// waited on. -2 or -3 means a bad character or a value over FF: the
    						// started state is cleared and the method returns, so the remaining
    						// ports are skipped.
    						int bSend = OutByte();
    						if (bSend == -1)
    						{
    							portOut.SysexOutPut();
    							portOut.SysexOutWait();
    							break;
    						}
    						if (bSend < 0)
    						{
    							portOut.SetSysexOutStart(System.Convert.ToSByte(false));
    							ErrMgr.MsgWarning0("Invalid string. For example, one valid string is 7F 7E 09 01");
    							return;
    						}
    						portOut.SysexOutByte(System.Convert.ToInt16(bSend));
    					} // Loop
    				}
    				catch (System.Exception ex)
    				{
    					// An exception while sending bytes is logged, and execution falls through
    					// to clear this port's started state.
    					LogUtil.LogExceptionUlc(8325, ex);
    				}
    				belowCode = portOut.SetSysexOutStart(System.Convert.ToSByte(false));
    				if (ErrMgr.MsgIfHresult(belowCode))
    					break;
    			} // loop i
    		}
    	#endregion;
    	#region CmdHelp_Click;
    	private void CmdHelp_Click(System.Object sender, System.EventArgs e)
    		{
    			PageMgr.ShowHtmlHelpInNewWindow("MidiTest");
    		}
    	#endregion;
    	#region UpdatePortLists;
    	private void UpdatePortLists()
    		{
    			m_fIgnoreEvents = true;
    			// Fills the input list with 7 and selects its last entry. The output list is
    			// filled with 3 only when there is more than one port and the MIDI manager handler
    			// exists; otherwise it uses 1.
    			int iPort = 7;
    			SynthMgr.FillMidiPortInList(MidiPortIn, iPort);
    			MidiPortIn.SelectedIndex = MidiPortIn.Items.Count - 1;
    			iPort = 1;
    			if (SynthMgr.PortCount() > 1 && AddinMgr.g_handlerMidiMgr != null)
    			{
    				iPort = 3;
    			}
    			SynthMgr.FillMidiPortOutList(MidiPortOut, iPort);
    			AsBase.UiCtrl.SetCtrlListIndex(MidiPortOut, MidiPortOut.Items.Count - 1);
    			// The handlers are muted, so the range is set to every port, the same range
    			// MidiPortOut_SelectedIndexChanged picks for its all entry.
    			m_iPort1 = 0;
    			m_iPortLast = SynthMgr.PortCount() - 1;
    			
    			SynthMgr.SetMidiHandler(13);
    			m_fIgnoreEvents = false;
    		}
    	#endregion;
    	#region OutByte;
    	/// <summary>
    	/// Parses the next hex byte from m_bufOut. It returns 0 to 255, -1 at the end of the text
    	/// with no digit seen, -2 for a bad character, or -3 for a value over 255. Trace for "7F
    	/// 7E": the first call reads 7, then F (7*16+15 = 127) and stops at the space, returning
    	/// 127. The second call returns 126 at the end of the text. The third call returns -1.
    	/// </summary>
    	private int OutByte()
    		{
    			int bRet = 0;
    			bool fSeenDigit = false;
    			char ch = '\x0';
    			if (m_iBufOut < m_bufOut.Length)
    			{
    				do
    				{
    					ch = Convert.ToChar(StrUtl.IffIn(m_bufOut, m_iBufOut++));
    					// Separators before any digit are skipped. The continue statement jumps to
    					// the loop test, so trailing separators reach the end of the text and
    					// return -1.
    					if (ch == '-' || ch == '.' || ch == ' ')
    					{
    						//a separator ends the current byte
    						if (fSeenDigit)
    						{
    							return bRet;
    						}
    						continue;
    					}
    					int iDigit;
    					// The unsigned subtraction makes characters below 'a' wrap to large
    					// values, so one compare tests the range 'a' to 'f' before the character
    					// is folded to uppercase.
    					if ((uint) (ch - 'a') <= 'f' - 'a')
    					{
    						ch = (char) (ch - 'a' + 'A');
    					}
    					if ((uint) (ch - 'A') <= 'F' - 'A')
    					{
    						iDigit = ch - 'A' + 10;
    					}
    					else if ((uint) (ch - '0') > '9' - '0')
    					{
    						return -2;
    						//bad character in string
    					}
    					else
    					{
    						iDigit = ch - '0';
    					}
    					// Any number of digits is accepted: "0FF" gives 255, but "100" reaches 256
    					// and returns -3.
    					bRet = 16 * bRet + iDigit;
    					if (bRet > 255)
    					{
    						return - 3;
    						//bad number
    					}
    					fSeenDigit = true;
    				} while (!(m_iBufOut >= m_bufOut.Length));
    				if (fSeenDigit)
    				{
    					return bRet;
    				}
    			}
    			return -1;
    		}
    	#endregion;
    	#region MidiChanOut_SelectedIndexChanged;
    	private void MidiChanOut_SelectedIndexChanged(System.Object sender, System.EventArgs e)
    		{
    			if (!m_fIgnoreEvents)
    			{
    				int iSelected = MidiChanOut.SelectedIndex;
    				// The last entry (all) gives channels 0 to 15. Any other index is the 0-based
    				// channel, so index 9 sends only on channel 10.
    				if (iSelected == MidiChanOut.Items.Count - 1)
    				{
    					m_iChan1 = 0;
    					m_iChanLast = 15;
    				}
    				else
    				{
    					m_iChan1 = iSelected;
    					m_iChanLast = iSelected;
    				}
    			}
    		}
    	#endregion;
    	#region DecodeInEvent;
    	/// <summary>
    	/// Event kinds of 61440 and above are printed as raw hex. Other kinds are inserted as the
    	/// only event of track 1 in m_seqTmp, read back, and rendered by TrkUtil.Symbolic.
    	/// </summary>
    	private string DecodeInEvent(int iChan, int evkind, int iParm1, int iParm2)
    	{
    		int evkindUse = 0;
    		int cbSysx = 0;
    		MidiEvent m = null;
    		string strEvent;
    
    		if (evkind >= 61440)
    		{
    			strEvent = "Realtime(" + StrUtl.HexStr(evkind) + ", " + StrUtl.HexStr(iParm1) + ", " + StrUtl.HexStr(iParm2) + ")";
    		}
    		else
    		{
    			evkindUse = 1;
    			// The bits of evkind kept by this mask choose the insert kind: 1 by default, or 0
    			// or 2 for the two listed values.
    			switch (evkind & 61440)
    			{
    				case 36864: 
    					evkindUse = 0;
    					break;
    				case 32768: 
    					evkindUse = 2;
    					break;
    			}
    			((ITrack) ((ITracks) m_seqTmp.Tracks)[1]).EraseTrack();
    			((ITrack) ((ITracks) m_seqTmp.Tracks)[1]).InsertEvent(evkindUse, 0, evkind, System.Convert.ToInt16(iParm1), System.Convert.ToInt16(iParm2), out cbSysx);
    			((ITrack) ((ITracks) m_seqTmp.Tracks)[1]).FirstEvent(out m);
    			strEvent = TrkUtil.Symbolic(m);
    		}
    		// iChan is 0-based and is shown 1-based.
    		return "Chan " + System.Convert.ToString(iChan + 1) + ": " + strEvent;
    	}
    	#endregion;
    	#region MidiPortOut_SelectedIndexChanged;
    	private void MidiPortOut_SelectedIndexChanged(System.Object sender, System.EventArgs e)
    		{
    			if (!m_fIgnoreEvents)
    			{
    				// Entry 0 gives -1, meaning no port. Entry PortCount+1 means all ports. Any
    				// other entry selects port index-1. With 2 ports, entry 3 gives ports 0 to 1
    				// and entry 1 gives port 0.
    				int iPort = MidiPortOut.SelectedIndex - 1;
    				if (iPort == SynthMgr.PortCount())
    				{
    					m_iPort1 = 0; //ALL
    					m_iPortLast = SynthMgr.PortCount() - 1;
    				}
    				else if (iPort == -1)
    				{
    					m_iPort1 = 0;
    					m_iPortLast = -1;
    				}
    				else
    				{
    					m_iPort1 = iPort;
    					m_iPortLast = iPort;
    				}
    			}
    		}
    	#endregion;
    	#region Timer1_Tick;
    	private void Timer1_Tick(System.Object sender, System.EventArgs e)
    		{
    			IMidi midi = (IMidi) g.Midi;
    			
    			int iPort1 = 0;
    			bool fSent = false;
    			
    			int lOnState = 0, localCount = 0;
    			string szChans;
    			
    			// Bits 4, 8 and 16 of LedStatus drive the three receive labels.
    			lOnState = midi.LedStatus;
    			
    			ShowLedStatus(lOnState & 4, LabelInData, ref m_countdownToOffData);
    			ShowLedStatus(lOnState & 8, LabelInSync, ref m_countdownToOffSync);
    			ShowLedStatus(lOnState & 16, LabelInSmpte, ref m_countdownToOffSmpte);
    			
    			if (m_fSendNotes)
    			{
    				// On every fifth tick, each channel in the range on each started port in the
    				// range gets an event with value 64, followed by one scheduled 250 later with
    				// value 0. The text is logged once per burst.
    				if (--m_cSendCountdown <= 0)
    				{
    					m_cSendCountdown = 5;
    					fSent = false;
    					szChans = " channels 1 to 16";
    					localCount = m_iChan1;
    					if (localCount == m_iChanLast)
    					{
    						// A single-channel range names that channel 1-based; otherwise the
    						// fixed text " channels 1 to 16" is used.
    						szChans = " channel " + System.Convert.ToString(localCount + 1);
    					}
    					for (iPort1 = m_iPort1; iPort1 <= m_iPortLast; iPort1++)
    					{
    						if (SynthMgr.IsMidiOutStarted(iPort1))
    						{
    							for (localCount = m_iChan1; localCount <= m_iChanLast; localCount++)
    							{
    								if (!fSent)
    								{
    									fSent = true;
    									MidiOutText.Text = AppendStringToMsg(m_rgStrMidiOut, "Sending Note On " + System.Convert.ToString(m_iNoteNext + 60) + szChans);
    									MidiOutText.Text = AppendStringToMsg(m_rgStrMidiOut, "Sending Note Off " + System.Convert.ToString(m_iNoteNext + 60) + szChans);
    								}
    								SynthMgr.MidiOutEvent(iPort1, 36864, localCount, m_iNoteNext + 60, 64, 0);
    								SynthMgr.MidiOutEventLater(iPort1, 250, 32768, localCount, m_iNoteNext + 60, 0);
    							}
    						}
    					} // port
    					// The note cycles from 60 to 71 and wraps back after 71.
    					m_iNoteNext = m_iNoteNext + 1;
    					if (m_iNoteNext > 11)
    					{
    						m_iNoteNext = 0;
    					}
    				}
    			}
    		}
    	#endregion;
    	#region AppendStringToMsg;
    	/// <summary>
    	/// Shifts slots 2 to last down one, dropping slot 1, and stores strNew in the last slot. It
    	/// then joins slots 1 to last, each preceded by CRLF. A null or empty strNew only rebuilds
    	/// the text. With 10 slots, nine lines show, with the newest at the bottom.
    	/// </summary>
    	private string AppendStringToMsg(string[] rgLines, string strNew)
    		{
    			int j = 0;
    			int jlast = rgLines.GetUpperBound(0);
    			string str;
    			str = "";
    			if (!string.IsNullOrEmpty(strNew))
    			{
    				for (j = 2; j <= jlast; j++)
    				{
    					rgLines[j - 1] = rgLines[j];
    				}
    				rgLines[jlast] = strNew;
    
    			}
    			
    			for (j = 1; j<= jlast; j++)
    			{
    				str = str + "\r\n" + rgLines[j];
    			}
    			return str;
    		}
    	#endregion;
    	#region ShowLedStatus;
    	/// <summary>
    	/// A nonzero fOn sets the countdown to 5 and keeps the label cyan. Each off tick decrements
    	/// the countdown, so the label stays cyan for four off ticks and reverts on the fifth.
    	/// Refresh runs only when the colour changes.
    	/// </summary>
    	private void ShowLedStatus(int fOn, Label label, ref int countDownToOff)
    		{
    			Color clr = Color.Cyan;
    			if (fOn != 0)
    			{
    				countDownToOff = 5;
    			}
    			else
    			{
    				if (countDownToOff > 0)
    				{
    					countDownToOff = countDownToOff - 1;
    				}
    				// This also runs when the countdown was already 0, so a label that never lit
    				// keeps the form colour.
    				if (countDownToOff == 0) //not else
    					clr = BackColor;
    			}
    			if (label.BackColor != clr)
    			{
    				label.BackColor = clr;
    				label.Refresh();
    			}
    		}
    	#endregion;
    
    }
}
