using System;
using AsBase;
using IAddins;
using AsNative;
using System.Drawing;

namespace astudio
{
	/// <summary>
	/// Summary description for PtoolRandom.
	/// </summary>
	public partial class PtoolRandom : IPtool
	{
		const int C_fileVersion = 1;

		int m_msecPrev;
		int m_msecStart;
		int m_msecInterval;
		int m_iNoteLow;
		int m_iNoteHigh;
		int m_iChan;
		int m_iVol;
		int m_iKey;

		int m_hTool;

		/// <summary>
		/// Named key value that is not used in the code shown.
		/// </summary>
		const int KEY_ANY = 255;

		//======================================================================
		//
		// PtoolRandom Constructor
		//
		public PtoolRandom () : base()
		{
			// Defaults: one note every 250 ms in 36..72 on channel 0 at velocity 64.
			m_msecInterval = 250;
			m_iNoteLow = 36 ;
			m_iNoteHigh = 72 ;
			m_iVol = 64 ;
			m_iChan = 0 ;
			m_iKey = 0;
		}

		//======================================================================
		//
		// SaveProg
		//
		// Returns a version number in rgValue[0] and the current property
		// settings in rgValue[1] .. rgValue[6].  Sets iCurrent to the number
		// of valid returned properties.
		//
		public virtual void SaveProg( ref object[] rgValues, ref int cValues )
		{
			rgValues[0] = C_fileVersion ;
			rgValues[1] = m_msecInterval ;
			rgValues[2] = m_iNoteLow ;
			rgValues[3] = m_iNoteHigh ;
			rgValues[4] = m_iChan ;
			rgValues[5] = m_iVol ;
			rgValues[6] = m_iKey ;
			cValues = 7;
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

			if(iVersion == C_fileVersion )
			{	
				// A count of 1 is an older save that carries only the version; it loads with the
				// current settings kept.
				if( cValues == 1 ) //old version
				{
					return true; 
				}
				else if( cValues == 7 ) //current version
				{
					// Conversion stops at the first failure, so the fields before it are already
					// overwritten when false is returned.
					if (!Conv.ToInt32(rgValues[1], ref m_msecInterval) ||
						!Conv.ToInt32(rgValues[2], ref m_iNoteLow) ||
						!Conv.ToInt32(rgValues[3], ref m_iNoteHigh) ||
						!Conv.ToInt32(rgValues[4], ref m_iChan) ||
						!Conv.ToInt32(rgValues[5], ref m_iVol) ||
						!Conv.ToInt32(rgValues[6], ref m_iKey)) return false;

					return true; 
				}
			}
			
			return false;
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
			DlgPtoolProp dlg = new DlgPtoolProp( ) ;
			dlg.AddPropInt( "Time between notes\r\nin milliseconds", m_msecInterval, 1, 5000) ;
			dlg.AddPropInt( "Lowest note", m_iNoteLow, 0, 127) ;
			dlg.AddPropInt( "Highest note", m_iNoteHigh, 0, 127) ;
			dlg.AddPropInt( "MIDI Channel", m_iChan, (int)PROPTYPE.TRKCHANNEL, 0) ;
			dlg.AddPropInt( TrkUtil.SZ_Volume, m_iVol, 0, 127) ;
			dlg.AddPropInt( "Key", m_iKey, (int) PROPTYPE.TRKWEIGHTEDKEY, (int) TFLAGS.KEY_MAJ | (int) TFLAGS.KEY_UP) ;

			if (dlg.ShowDlg( "WdRnd" )) //yes, show dialog
			{
				m_msecInterval = dlg.GetPropInt(0);
				m_iNoteLow = dlg.GetPropInt(1);
				m_iNoteHigh = dlg.GetPropInt(2);
				m_iChan = dlg.GetPropInt(3);
				m_iVol = dlg.GetPropInt(4);
				m_iKey = dlg.GetPropInt(5);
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
			if (hTool != -1)
			{
				// Backdating the previous time by one interval makes the first note due straight
				// away once a tool handle is set.
				m_msecPrev =  System.Environment.TickCount - m_msecInterval;
			}

			// Reset on every state change, including the -1 handle.
			m_msecStart = System.Environment.TickCount;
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
			return "Random Note";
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
		public virtual void Draw( Graphics canvas, int x, int y )
		{
			ImgUtil.ImageDraw( canvas, (int) STAMP_BUTTON.RANDOM_NOTE, x,y,1f );
		}

		//======================================================================
		//
		// CSInEvent
		//
		// This is the heart of the tool.  It's called when the track sends the
		// tool an event.
		//
		// NOTE: This tool doesn't accept any input so this routine should
		// never be called.  It's here for safety.
		//
		public virtual void InEvent( int hChan, int ticks, int evkind, int iParm1, int iParm2 )
		{
			// Notes come from the heartbeat, not from input, so any call here hits a debug
			// assertion.
			ErrMgr.DebugAssertFalseUlc(1411);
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
			// Within the 32 by 32 area, columns up to x 22 select and the strip to the right is
			// T_NO_CHG, matching the 30,15 plug point.
			if( x >= 32 || y >= 32)
				return 0;
			else
				return (x <= 22) ? TFLAGS.T_SELECTED : TFLAGS.T_NO_CHG ;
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
			if( iPlug == TFLAGS.T_NO_CHG )
			{
				x = 30;
				y = 15;
			}
			else
			{
				x = -1;
				y = -1;
			}
		}

		//======================================================================
		//
		// NewRuntimeInstance
		//
		public virtual IPtool NewRuntimeInstance()
		{
			return new PtoolRandom() as IPtool;
		}

		//======================================================================
		//
		// GetFlags
		//
		// Reports the tool's features as set in RMSTool.H
		//
		public virtual int GetFlags()
		{
			// Asks the sequencer to call TimerHook, which drives the note timing.
			return TFLAGS.HEARTBEAT; /* heartbeat */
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
