using System;
using AsBase;
using IAddins;
using AsNative;
using System.Drawing;

namespace astudio
{
	/// <summary>
	/// Summary description for PtoolShift.
	/// </summary>
	public class PtoolShift : IPtool
	{
		int m_iChan;
		int m_iNoteLow;
		int m_iNoteHigh;
		int m_iTranspose;
		int m_iVol;

		int m_hTool;
		const int C_fileVersion = 1;
		
		//======================================================================
		//
		// PtoolShift Constructor
		//
		public PtoolShift() : base()
		{
			// -1 is the channel default; notes 0..127 pass, no transpose, volume 192.
			m_iChan = -1;
			m_iNoteLow = 0;
			m_iNoteHigh = 127;
			m_iTranspose = 0;
			m_iVol = 192;
		}

		//======================================================================
		//
		// SaveProg
		//
		// Returns a version number in rgValue[0] and the current property
		// settings in rgValue[1] .. rgValue[5].  Sets iCurrent to the number
		// of valid returned properties.
		//
		public virtual void SaveProg( ref object[] rgValues, ref int cValues )
		{
			// The save layout must match LoadProg: version, channel, low, high, transpose, volume,
			// six values in all.
			rgValues[0] = C_fileVersion;
			rgValues[1] = m_iChan;
			rgValues[2] = m_iNoteLow;
			rgValues[3] = m_iNoteHigh;
			rgValues[4] = m_iTranspose;
			rgValues[5] = m_iVol;
			cValues = 6;
		}

		//======================================================================
		//
		// LoadProg
		//
		// Takes the array of tool properties and sets private data in this class
		// appropriately.  Returns false if rgValue[0] contains a vlue greater than
		// the version number for this tool.
		//
		public virtual bool LoadProg( object[] rgValues, int cValues )
		{
			int iVersion = 0; 
			if (!Conv.ToInt32(rgValues[0], ref iVersion)) return false;

			// Only an exact count of 6 with version 1 loads; anything else leaves the settings as
			// they were.
			if(iVersion == C_fileVersion && cValues == 6 )
			{
				if (!Conv.ToInt32(rgValues[1], ref m_iChan)) return false;
				m_iNoteLow = Convert.ToInt32(rgValues[2]);
				m_iNoteHigh = Convert.ToInt32(rgValues[3]);
				m_iTranspose = Convert.ToInt32(rgValues[4]);
				m_iVol = Convert.ToInt32(rgValues[5]);
				return true;
			}
			else
			{
				return false;
			}
		}

		//======================================================================
		//
		// Execute
		//
		// This is where the tool does it's job.  For this shift tool, the
		// only thing executing does is set up the parameters that the
		// console prints.
		//
		public virtual void EditProperties() 
		{
			DlgPtoolProp dlg = new DlgPtoolProp( );
			dlg.AddPropInt( "MIDI Channel", m_iChan, (int)PROPTYPE.TRKCHANNEL, 4) ;
			dlg.AddPropInt( TrkUtil.SZ_Volume, m_iVol, (int)PROPTYPE.RELVOL, 0) ;
			dlg.AddPropInt( "Ignore notes below\r\n", m_iNoteLow, 0, 127) ;
			dlg.AddPropInt( "Ignore notes above\r\n", m_iNoteHigh, 0, 127) ;
			dlg.AddPropInt( "Transpose", m_iTranspose, -127, 127) ;

			// GetPropInt indexes follow the AddPropInt order above, so reordering one without the
			// other mixes up the settings.
			if (dlg.ShowDlg( "WdShift" ))
			{
				m_iChan		 = dlg.GetPropInt( 0 ) ;
				m_iVol		 = dlg.GetPropInt( 1 ) ;
				m_iNoteLow   = dlg.GetPropInt( 2 ) ;
				m_iNoteHigh  = dlg.GetPropInt( 3 ) ;
				m_iTranspose = dlg.GetPropInt( 4 ) ;
				Performer.Modified();
			}
		}

		//======================================================================
		//
		// Change
		//
		// Keeps track of the state.  Very little is done with the state since
		// this class doesn't support recording or playing.
		//
		public virtual bool StateChange( int iStateNew, int hTool )
		{
			m_hTool = hTool;
			return true;
		}

		//======================================================================
		//
		// GetToolTipText
		//
		// Returns the description that goes next to the tool in the chain's
		// chain listbox.
		//
		public virtual string ToolTipText()
		{
			return "Note Converter";
		}

		//======================================================================
		//
		// CSDraw
		//
		// Plays back the artwork for this tool.  j0 indicates the desired layout.
		// It is unclear what other j0 values mean or whether they even exist.
		//
		// LAYOUT: j0 = 0 --> Nothing pushed.
		//
		public virtual void Draw( Graphics canvas, int x, int y)
		{
			ImgUtil.ImageDraw( canvas, (int) STAMP_BUTTON.NOTE_CONVERTER, x,y,1f );
		}

		//======================================================================
		//
		// CSInEvent
		//
		// This is the heart of the tool.  It's called when the track sends the
		// tool an event.
		//
		public virtual void InEvent( int hChan, int ticks, int evkind, int iParm1, int iParm2 )
		{
			int iP1Temp;

			// Only note on and note off are changed; every other event kind passes through
			// untouched.
			if( MidiEvent.MIDIT_NOTEON == evkind || MidiEvent.MIDIT_NOTEOFF == evkind )
			{
				// Notes outside the bounds are dropped
				if( iParm1 < m_iNoteLow || iParm1 > m_iNoteHigh )
					return;

				// Transpose the note number with a range check
				iParm1 += m_iTranspose;
				
				// A transposed note outside 0..127 is dropped, not clamped; 120 with +10 is lost.
				if( iParm1 >= 128 || iParm1 < 0 )
					return;

				// Scale the note velocity.  Range check not needed since value low iP2 value at bottom (40) is high
				iP1Temp = m_iVol;

				// Volume below 128 sets a fixed velocity; at 128 and above it is an offset around
				// 192. 200 with an input of 100 gives 108, 192 leaves it as is.
				// A note-on with zero velocity is a note-off and keeps its zero.
				if( MidiEvent.MIDIT_NOTEON == evkind && iParm2 == 0 )
					iParm2 = 0;
				else if( iP1Temp < 128 )  
					iParm2 = iP1Temp;
				else
					iParm2 = iP1Temp + iParm2 - 192;

				// Clamping to 0..127 keeps the velocity a valid MIDI data byte.
				if( iParm2 < 0 )
					iParm2 = 0;
				else if( iParm2 > 127 )
					iParm2 = 127;
			}

			Performer.OutEvent( m_hTool, hChan, ticks, evkind, iParm1, iParm2 );
		}

		//======================================================================
		//
		// CSHitTest
		//
		// This function allows the tool tip to distinguish between different areas
		// on the tool and to activate mute/solo and select/delete.  It is called
		// AFTER the area that was hit is pointed to using CSPlugXY.  If CSHitTest
		// returns 0, the selection doesn't match.
		//
		public virtual int HitTest( int x, int y )
		{
			if( x >= 32 || y >= 40)
				return 0;
			else
			{		
				// Top 10 pixels are the new-tool area, a 14-pixel column at x 6..19 below y 22 is
				// T_NO_CHG, and the rest selects.
				if( y < 10 )
					return TFLAGS.T_NEW_TOOL;
				else if( y > 22 && (x - 6)<=13 && (x - 6)>=0) // correctly center mute
					return TFLAGS.T_NO_CHG;
				else
					return TFLAGS.T_SELECTED;
			}
		}

		//======================================================================
		//
		// CSPlugXY
		//
		// Determines where on the tool the user is pointing.  Another function
		// (CSHitTest(j0,j1) gets called with the same j0/j1 values to let the
		// tool determine where inside the tool the mouse is (e.g. inside a
		// particular button.)
		//
		public virtual void PlugXY( int iPlug, ref int x, ref int y ) 
		{
			// These plug points lie inside the HitTest areas they match: 16,1 is under y 10 and
			// 16,30 is in the lower column.
			if( iPlug == TFLAGS.T_NEW_TOOL )
			{
				x = 16;
				y = 1;
			}
			else
			{
				if( iPlug == TFLAGS.T_NO_CHG )
				{
					x = 16;
					y = 30;
				}
				else
				{
					x = -1;
					y = -1;
				}
			}
		}

		//======================================================================
		//
		// NewRuntimeInstance
		//
		public virtual IPtool NewRuntimeInstance()
		{
			return new PtoolShift() as IPtool;
		}

		//======================================================================
		//
		// GetFlags
		//
		// Reports the tool's features as set in RMSTool.H
		//
		public virtual int GetFlags()
		{
			return 0; /* no flags */
		}

		//======================================================================
		//
		// TimerHook
		//
		// Performs heartbeat processing.  Called whenever the sequencer wakes up.
		//
		public virtual void TimerHook()
		{
		}

		//======================================================================
		//
		// DisposeTool
		//
		// Called when the tool is being removed from the tool chain.
		//
		public virtual void DisposeTool()
		{
		}
	}
}
