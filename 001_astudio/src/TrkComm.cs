using AsBase;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AsNative;
using IAddins;

namespace astudio
{
	/// <summary>
	/// Summary description for TrkComm.
	/// </summary>
	public class TrkComm : IAsEditForm
	{
		private TextBox TrackName;
		private TextBox Copyright;
		private TextBox Instrument;
		private TextBox Channel;
		private TextBox Comments;
		private Label Line2;
		private Label Line1;
		private Label ByteCount;
		private Label EventCount;
		private Label Voices;
		private Label Label3;
		private Label Label9;
		private Label Label8;
		private Label Label7;
		private Label Label6;
		private Label Label5;
		private Label Label2;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True only while SetTrackOrLoop copies track data into the controls; every TextChanged
		/// handler skips its dirty check while it is set.
		/// </summary>
		bool m_fIgnoreEvents;
		/// <summary>
		/// Track being shown; zero or negative hides the editable controls and skips loading.
		/// </summary>
		int m_iTrack;
		/// <summary>
		/// Dirty flags, one per editable field; each is set by its TextChanged handler and cleared
		/// once CaptureChangedFields writes the field.
		/// </summary>
		bool m_fChanChanged;
		bool m_fTrackNameChanged;
		bool m_fCopyrightChanged;
		bool m_fCommentsChanged;
		bool m_fInstrumentChanged;

		public TrkComm() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			try
			{
				InitializeComponent();

				m_fChanChanged = false;

				// Starts with no track, which SetTrackOrLoop may still turn into track 1.
				SetTrackOrLoop(-1);
			}
			catch
			{
				// Disposes the base form before rethrowing, so a half-built form does not keep its
				// resources.
				base.Dispose( true );
				throw;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		void acrs()
		{
			// Releases the designer container; Dispose(true) calls this before disposing the base.
			if (components != null) 
				components.Dispose();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.TrackName = new System.Windows.Forms.TextBox();
			this.Copyright = new System.Windows.Forms.TextBox();
			this.Instrument = new System.Windows.Forms.TextBox();
			this.Channel = new System.Windows.Forms.TextBox();
			this.Comments = new System.Windows.Forms.TextBox();
			this.Line2 = new System.Windows.Forms.Label();
			this.Line1 = new System.Windows.Forms.Label();
			this.ByteCount = new System.Windows.Forms.Label();
			this.EventCount = new System.Windows.Forms.Label();
			this.Voices = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.Label9 = new System.Windows.Forms.Label();
			this.Label8 = new System.Windows.Forms.Label();
			this.Label7 = new System.Windows.Forms.Label();
			this.Label6 = new System.Windows.Forms.Label();
			this.Label5 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Label9
			// 
			this.Label9.Location = new System.Drawing.Point(23, 7);
			this.Label9.Name = "Label9";
			this.Label9.Size = new System.Drawing.Size(43, 17);
			this.Label9.TabIndex = 15;
			this.Label9.Text = "Events:";
			// 
			// Label3
			// 
			this.Label3.Location = new System.Drawing.Point(30, 28);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(41, 17);
			this.Label3.TabIndex = 16;
			this.Label3.Text = "Bytes:";
			// 
			// Label8
			// 
			this.Label8.Location = new System.Drawing.Point(24, 50);
			this.Label8.Name = "Label8";
			this.Label8.Size = new System.Drawing.Size(43, 17);
			this.Label8.TabIndex = 11;
			this.Label8.Text = "Voices:";
			// 
			// Label2
			// 
			this.Label2.Location = new System.Drawing.Point(17, 71);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(50, 17);
			this.Label2.TabIndex = 9;
			this.Label2.Text = "C&hannel:";
			// 
			// Label7
			// 
			this.Label7.Location = new System.Drawing.Point(218, 10);
			this.Label7.Name = "Label7";
			this.Label7.Size = new System.Drawing.Size(72, 17);
			this.Label7.TabIndex = 12;
			this.Label7.Text = "Track &name:";
			// 
			// TrackName
			// 
			this.TrackName.Location = new System.Drawing.Point(287, 9);
			this.TrackName.Name = "TrackName";
			this.TrackName.Size = new System.Drawing.Size(218, 21);
			this.TrackName.TabIndex = 4;
			this.TrackName.Text = "";
			this.TrackName.ImeMode = System.Windows.Forms.ImeMode.On;
			this.TrackName.TextChanged += new System.EventHandler(this.TrackName_TextChanged);
			this.TrackName.Leave += new System.EventHandler(this.TrackName_LostFocus);
			// 
			// Label5
			// 
			this.Label5.Location = new System.Drawing.Point(226, 33);
			this.Label5.Name = "Label5";
			this.Label5.Size = new System.Drawing.Size(65, 17);
			this.Label5.TabIndex = 13;
			this.Label5.Text = "&Instrument:";
			// 
			// Instrument
			// 
			this.Instrument.Location = new System.Drawing.Point(287, 32);
			this.Instrument.Name = "Instrument";
			this.Instrument.Size = new System.Drawing.Size(218, 21);
			this.Instrument.TabIndex = 5;
			this.Instrument.Text = "";
			this.Instrument.ImeMode = System.Windows.Forms.ImeMode.On;
			this.Instrument.TextChanged += new System.EventHandler(this.Instrument_TextChanged);
			this.Instrument.Leave += new System.EventHandler(this.Instrument_LostFocus);
			// 
			// Label6
			// 
			this.Label6.Location = new System.Drawing.Point(231, 56);
			this.Label6.Name = "Label6";
			this.Label6.Size = new System.Drawing.Size(65, 17);
			this.Label6.TabIndex = 14;
			this.Label6.Text = "Copy&right:";
			// 
			// Copyright
			// 
			this.Copyright.Location = new System.Drawing.Point(287, 55);
			this.Copyright.Name = "Copyright";
			this.Copyright.Size = new System.Drawing.Size(218, 21);
			this.Copyright.TabIndex = 6;
			this.Copyright.Text = "";
			this.Copyright.ImeMode = System.Windows.Forms.ImeMode.On;
			this.Copyright.TextChanged += new System.EventHandler(this.Copyright_TextChanged);
			this.Copyright.Leave += new System.EventHandler(this.Copyright_LostFocus);
			// 
			// Comments
			// 
			this.Comments.Font = new System.Drawing.Font("MS Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Comments.Location = new System.Drawing.Point(3, 102);
			this.Comments.Multiline = true;
			this.Comments.Name = "Comments";
			this.Comments.Size = new System.Drawing.Size(567, 187);
			this.Comments.TabIndex = 10;
			this.Comments.Text = "";
			this.Comments.ImeMode = System.Windows.Forms.ImeMode.On;
			this.Comments.TextChanged += new System.EventHandler(this.Comments_TextChanged);
			this.Comments.Leave += new System.EventHandler(this.Comments_LostFocus);
			// 
			// Line2
			// 
			this.Line2.BackColor = System.Drawing.Color.White;
			this.Line2.Location = new System.Drawing.Point(0, 98);
			this.Line2.Name = "Line2";
			this.Line2.Size = new System.Drawing.Size(1348, 1);
			// 
			// Line1
			// 
			this.Line1.BackColor = System.Drawing.Color.DarkGray;
			this.Line1.Location = new System.Drawing.Point(0, 97);
			this.Line1.Name = "Line1";
			this.Line1.Size = new System.Drawing.Size(1348, 1);
			// 
			// EventCount
			// 
			this.EventCount.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.EventCount.Location = new System.Drawing.Point(67, 4);
			this.EventCount.Name = "EventCount";
			this.EventCount.Size = new System.Drawing.Size(41, 21);
			this.EventCount.TabIndex = 0;
			this.EventCount.Text = "";
			// 
			// ByteCount
			// 
			this.ByteCount.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ByteCount.Location = new System.Drawing.Point(67, 25);
			this.ByteCount.Name = "ByteCount";
			this.ByteCount.Size = new System.Drawing.Size(41, 21);
			this.ByteCount.TabIndex = 1;
			this.ByteCount.Text = "";
			// 
			// Voices
			// 
			this.Voices.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Voices.Location = new System.Drawing.Point(67, 47);
			this.Voices.Name = "Voices";
			this.Voices.Size = new System.Drawing.Size(41, 21);
			this.Voices.TabIndex = 2;
			this.Voices.Text = "";
			// 
			// Channel
			// 
			this.Channel.Location = new System.Drawing.Point(67, 68);
			this.Channel.Name = "Channel";
			this.Channel.Size = new System.Drawing.Size(41, 21);
			this.Channel.TabIndex = 3;
			this.Channel.Text = "";
			this.Channel.TextChanged += new System.EventHandler(this.Channel_TextChanged);
			this.Channel.Leave += new System.EventHandler(this.Channel_LostFocus);
			// 
			// TrkComm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ShowInTaskbar = false;
			this.ClientSize = new System.Drawing.Size(613, 327);
			this.Controls.Add(this.TrackName);
			this.Controls.Add(this.Copyright);
			this.Controls.Add(this.Instrument);
			this.Controls.Add(this.Channel);
			this.Controls.Add(this.Comments);
			this.Controls.Add(this.Line2);
			this.Controls.Add(this.Line1);
			this.Controls.Add(this.ByteCount);
			this.Controls.Add(this.EventCount);
			this.Controls.Add(this.Voices);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.Label9);
			this.Controls.Add(this.Label8);
			this.Controls.Add(this.Label7);
			this.Controls.Add(this.Label6);
			this.Controls.Add(this.Label5);
			this.Controls.Add(this.Label2);
			this.Name = "TrkComm";
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "";
			this.ControlBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TrkComm_KeyDown);
			this.Comments.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		protected override void OnFormClosed( FormClosedEventArgs e )
		{
			// Tells PageMgr the track info page is gone before the base close logic runs.
			PageMgr.FormIsUnloaded( (int) ASPAGE.TRACK_INFO );
			base.OnFormClosed(e);
		}

		public override bool ShowHide( int flags )
		{
			// The flag bits are independent and are handled in order: show, then switch to a new
			// owner, then close.
			if ( (flags & (int)RMS.F_SHOW) != 0 )
			{
				// Copies the back color from the core form so both match.
				BackColor = ((Form) g.Core).BackColor; //because of mixer white update bug
				AsBase.UiCtrl.SetCtrlHeight( this, MDI.ScaleY( 330 ) );
				SetTrackOrLoop( Core.TrackActive() );
				Comments.Left = 3;
				DoLayout();

				Show();
			}

			if ( (flags & (int)RMS.F_OWNEW) != 0 )
			{
				// Pending edits must be written to the old track first, because SetTrackOrLoop
				// clears the dirty flags and changes m_iTrack.
				CaptureChangedFields();
				SetTrackOrLoop( -1 );
			}

			if ( (flags & (int)RMS.F_CLOSE) != 0 )
			{
				Hide();
				Close();   // closes the window
			}

			return true;
		}

		public override void SetTrackOrLoop( int iTrackOrLoop )
		{
			m_iTrack = iTrackOrLoop;

			// A negative request becomes track 1 when g_fHideTrack1 is nonzero and at least one
			// track exists.
			if ( iTrackOrLoop < 0 && SeqMgr.g_fHideTrack1 != 0 && g.Tracks.Count() > 0 )
				m_iTrack = 1;

			if ( m_iTrack > 0 )
			{
				int b;
				m_fIgnoreEvents = true;

				// Audio tracks and channel -1 show "-----", and -2 shows "<mult>". Any other
				// channel is stored zero-based and shown one-based, so 9 shows as "10".
				if ( TrkUtil.TrackKind( m_iTrack ) != ASTRACK.AUDIO && (b = TrkUtil.TrackChan( m_iTrack )) != -1 )
				{
					if (b == -2)
						Channel.Text = "<mult>";
					else
						Channel.Text = Convert.ToString( b + 1 ); //channel count starting at 1
				}
				else
					Channel.Text = "-----";

				// m_iTrack indexes g.Tracks directly, the same index that TrkUtil receives.
				ITrack t = g.Tracks[m_iTrack];
				UiCtrl.SetCtrlCaption( EventCount, Convert.ToString( t.EventCount ) );
				UiCtrl.SetCtrlCaption( ByteCount, Convert.ToString( t.ByteCount ) );
				UiCtrl.SetCtrlCaption( Voices, Convert.ToString( t.VoiceCount ) );

				TrackName.Text = TrkUtil.GetTrackAttr( m_iTrack, TrkUtil.ATTR_TRACKNAME );
				Instrument.Text = TrkUtil.GetTrackAttr( m_iTrack, TrkUtil.ATTR_INSTRUMENT );
				Copyright.Text = TrkUtil.GetTrackAttr( m_iTrack, TrkUtil.ATTR_COPYRIGHT );
				CopyCommentsFromTrack();

				// Edit tracking resumes only after every control has been filled.
				m_fIgnoreEvents = false;
			}

			// The count labels stay visible; only the editable boxes depend on having a track.
			Comments.Visible = m_iTrack > 0;
			TrackName.Visible = m_iTrack > 0;
			Instrument.Visible = m_iTrack > 0;
			Copyright.Visible = m_iTrack > 0;
			Channel.Visible = m_iTrack > 0;

			// Clears the four text dirty flags after a load, so unsaved text edits for the
			// previous track are dropped unless they were captured first; m_fChanChanged is not
			// reset here.
			m_fTrackNameChanged = false;
			m_fCopyrightChanged = false;
			m_fCommentsChanged = false;
			m_fInstrumentChanged = false;
		}

		public override void Resized()
		{
			DoLayout();
		}

		//======================================================================
		//
		// CopyCommentsFromTrack
		//
		// Reads the text playing at tick zero on the indicated track from comments into
		// the Comment Window.  If iTrack = -1, the window is cleared.  If iTrack is not
		// a legal track number, the window keeps its current contents.
		//
		public void CopyCommentsFromTrack()
		{
			MidiEvent EvComment;
			string szComment;

			// Clear out Comments window
			Comments.Text = "";

			// Find the first text event at tick zero.  If it's there read the text into the window.  Continue 
			// while the text events stay at tick zero.
			
			EvComment = TrkUtil.TrackFirstEventOf( m_iTrack, MidiEvent.MIDIT_TEXTEVENT );
			int iParm;

			// Collects consecutive text events at tick zero, each followed by CRLF. For example,
			// "A" and "B" at tick 0 followed by a text event at tick 480 give "A\r\nB\r\n": the
			// tick check ends the loop at the third event.
			if( EvComment != null && EvComment.GetKind( out iParm ) == MidiEvent.MIDIT_TEXTEVENT )
			{
				while (EvComment.GetTicks( out iParm ) == 0)
				{
					// Read text into window
					szComment = SeqMgr.CodepageGetString( TrkUtil.RgbParmOfEvent( EvComment ) );
					Comments.Text = Comments.Text + szComment + "\r\n";

					// Advance to next text event and check the kind to make sure it's still a text event.
					TrkUtil.EvAdvanceToNext( ref EvComment, MidiEvent.MIDIT_TEXTEVENT );
					// Stops once advancing lands on an event that is not a text event.
					if( EvComment.GetKind( out iParm ) != MidiEvent.MIDIT_TEXTEVENT )
					{
						break;
					}
				}
			}
		}

		//======================================================================
		//
		// CopyCommentsToTrack
		//
		// Reads the contents of the comments window into text events at tick zero on the
		// current track.  Anything that's already in the comments overwrites exising
		// comments.  If there are fewer lines in the comments than what's in the main
		// comment field of the track, the extra comment events will be deleted.
		//
		// The comments must be immediately after the track name.  This routine doesn't
		// care but the file loader and other seq tools do.  Currently new comments always
		// go at the end of the tick zero events.
		//
		public void CopyCommentsToTrack()
		{
			MidiEvent EvComment;
			string szComment = null;
			string bszComment;
			int iLineNumber;

			// Delete all events at tick zero (comments) from the current track
			if( m_iTrack > 0 && m_iTrack <= g.Tracks.Count() )
			{
				// Text events at tick zero are deleted by repeatedly taking the first one until
				// none is left there.
				int iParm;
				// Removes every tick-zero text event by deleting the first one and then looking up
				// the first again, until none is left at tick zero.
				if ( (EvComment = TrkUtil.TrackFirstEventOf( m_iTrack, MidiEvent.MIDIT_TEXTEVENT )) != null
					&& EvComment.GetKind( out iParm ) == MidiEvent.MIDIT_TEXTEVENT && EvComment.GetTicks( out iParm ) == 0 )
				{
					do
					{
						TrkUtil.EventDelete( EvComment );
						EvComment = TrkUtil.TrackFirstEventOf( m_iTrack, MidiEvent.MIDIT_TEXTEVENT );
					} while ( EvComment != null && EvComment.GetKind( out iParm ) == MidiEvent.MIDIT_TEXTEVENT
						&& EvComment.GetTicks( out iParm ) == 0 );
				}

				    // Reads the box line by line with StrUtl.GetNextLine, starting from index -1.
				    // If the box is empty and no line is returned, the track is left with no
				    // comments.
				    bszComment = Comments.Text;
            	byte[] rgBytes;

            	// Walk the lines of text in the window and insert them as comments on the
            	// track that tick zero.
            	iLineNumber = -1;

	            if( StrUtl.GetNextLine( bszComment, ref iLineNumber, ref szComment ) )
	            {
		            do 
		            {
		            	// Truncate the line if the string won't fit into the buffer
		            	if( szComment.Length > 125 )
		                {
		        			// Lines longer than 125 characters are cut, so a 200-character line
		        			// keeps its first 125.
		        			szComment = StrUtl.Left( szComment, 125 );
		        		}

		            	// Insert the text
		        		rgBytes = SeqMgr.CodepageGetBytes( szComment );
					    // Each line is converted with the sequencer codepage and inserted as a
					    // text meta event at tick 0, in the order the lines appear.
					    TrkUtil.InsertMetaEventRgb( m_iTrack, 0 ,0 , MidiEvent.MIDIT_TEXTEVENT, rgBytes );
		            } 
		            while( StrUtl.GetNextLine( bszComment, ref iLineNumber, ref szComment ) );
				}
			}
		}

		//======================================================================
		//
		// CaptureChangedFields
		//
		// Walks the track property fields (buttons and text windows) to find changed fields.
		//
		//
		private void CaptureChangedFields()
		{
			// Save changed fields to tracks

			if( m_iTrack >= 0 )
			{
				// The guard is m_iTrack >= 0, but CopyCommentsToTrack also checks that the track
				// is within 1..Count before writing.
				if (m_fCopyrightChanged)
				{
					TrkUtil.SetTrackAttr( m_iTrack, TrkUtil.ATTR_COPYRIGHT, Copyright.Text );
					m_fCopyrightChanged = false;
				}
					
				if (m_fChanChanged)
				{
					// The entry is validated against 1..16; a result below 1 leaves the track
					// channel unchanged, but the flag is still cleared. A typed "3" is stored as
					// channel 2.
					int channel = (int) UiPrompt.ValidNumber( Channel.Text, 1, 16 );

					if( channel >= 1 )
					{
						TrkUtil.SetTrackChan( m_iTrack, channel-1 ); //channel count starting at 1
						Core.InvalidateMixrPict();
					}

					m_fChanChanged = false;
				}

				if (m_fCommentsChanged)
				{
					CopyCommentsToTrack();
					m_fCommentsChanged = false;
				}

				if (m_fInstrumentChanged)
				{
					TrkUtil.SetTrackAttr( m_iTrack, TrkUtil.ATTR_INSTRUMENT, Instrument.Text );
					m_fInstrumentChanged = false;
				}

				if (m_fTrackNameChanged)
				{
					TrkUtil.SetTrackAttr( m_iTrack, TrkUtil.ATTR_TRACKNAME, TrackName.Text );
					// A name change also refreshes the track combo and the mixer picture, which
					// show the name.
					Core.UpdateTrackCombo();
					Core.InvalidateMixrPict();
					m_fTrackNameChanged = false;
				}
			}
		}

		private void Channel_TextChanged(object sender, System.EventArgs e)
		{
			// The placeholder strings set by SetTrackOrLoop never count as a channel edit.
			if( ! m_fIgnoreEvents
					&& Channel.Text != "-----"
					&& Channel.Text != "<mult>")
			{
				m_fChanChanged = true;
			}
		}

		private void Channel_LostFocus(object sender, System.EventArgs e)
		{
			if( m_fChanChanged )
			{
				// Validate channel change to date
				if( UiPrompt.ValidNumber( Channel.Text, 1, 16 ) < 1 )
				{
					// On an invalid entry, focus returns to the channel box. The flag is cleared
					// in both branches, so the bad value is not retried later unless it is edited
					// again.
					UiCtrl.SetCtrlFocus( Channel );
				}
				else
				{
					CaptureChangedFields();
				}
				
				m_fChanChanged = false;
			}
		}

		//======================================================================
		//
		// Comments
		//
		private void Comments_TextChanged(object sender, System.EventArgs e)
		{
			if( ! m_fIgnoreEvents )
			{
				// The flag is recomputed from a comparison with the stored attribute, so typing
				// the original text back clears it.
				m_fCommentsChanged = TrkUtil.GetTrackAttr( m_iTrack, TrkUtil.ATTR_COMMENT ) != Comments.Text;
			}
		}

		private void Comments_LostFocus(object sender, System.EventArgs e)
		{
			// Leaving any text box writes every flagged field, not only the one that lost focus.
			CaptureChangedFields();
		}

		//======================================================================
		//
		// Copyright
		//
		private void Copyright_TextChanged(object sender, System.EventArgs e)
		{
			if( ! m_fIgnoreEvents )
			{
				m_fCopyrightChanged = TrkUtil.GetTrackAttr( m_iTrack, TrkUtil.ATTR_COPYRIGHT ) != Copyright.Text;
			}
		}

		//======================================================================
		//
		// Instrument
		//
		private void Instrument_TextChanged(object sender, System.EventArgs e)
		{
			if( ! m_fIgnoreEvents )
			{
				m_fInstrumentChanged = TrkUtil.GetTrackAttr( m_iTrack, TrkUtil.ATTR_INSTRUMENT ) != Instrument.Text;
			}
		}

		private void Instrument_LostFocus(object sender, System.EventArgs e)
		{
			CaptureChangedFields();
		}

		//======================================================================
		//
		// TrackName
		//
		private void TrackName_TextChanged(object sender, System.EventArgs e)
		{
			if( ! m_fIgnoreEvents )
			{
				m_fTrackNameChanged = TrkUtil.GetTrackAttr( m_iTrack, TrkUtil.ATTR_TRACKNAME ) != TrackName.Text;
			}
		}

		private void TrackName_LostFocus(object sender, System.EventArgs e)
		{
			CaptureChangedFields();
		}

		private void TrkComm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		}
		
		private void Copyright_LostFocus(object sender, System.EventArgs e)
		{
			CaptureChangedFields();
		}

		//======================================================================
		//
		// Layout
		//
		// Size the text display controls to fill the remaining space.
		//
		private void DoLayout()
		{
			int cyBottomText;
			int clientWidth;

			//           +---------------------------------------------------+  \
			//    clientW|                                                   |   } Comments.Left = 3
			//           |           +---------------------------+           | /
			//           |           |      Comments.Width       |           |
			//        .Left          |                           |           |
			//           |           +---------------------------+           |
			//           |         Comments.Top                              |
			//           | clientH                                           |
			//           |                                                   |
			//           +---------------------------------------------------+
			//

			int lrSpaceToClientform = Comments.Left * 2;
			// Comments.Left serves as the left, right and bottom margin. For a 613x327 client with
			// Left 3 and Top 102, the box becomes 607 wide and 327-102-3 = 222 high.
			clientWidth = (int) UiCtrl.ClientWidth( this ) - lrSpaceToClientform;
			UiCtrl.SetCtrlWidth( Comments, clientWidth );

			cyBottomText = UiCtrl.ClientHeight( this ) - Comments.Top - Comments.Left;
			UiCtrl.SetCtrlHeight( Comments, cyBottomText );

		}

		protected override void Dispose( bool b )
		{
			if( b )
			{
				try
				{
					// Base disposal runs in the finally block, so it still happens if releasing
					// the container throws.
					acrs();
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
