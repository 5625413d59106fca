using AsBase;
using IAddins;
using System.Drawing;
using System.Windows.Forms;

namespace astudio
{
	/// <summary>
	/// Summary description for PtoolKybd.
	/// </summary>
	public class PtoolKybd : IPtool
	{
		/// <summary>
		/// Written by SaveProg and required exactly by LoadProg.
		/// </summary>
		public static int C_fileVersion = 1 ;
		public int m_hTool ;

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
			rgValues[0] = C_fileVersion;
			cValues = 1;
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
		
			// A version that does not convert, or any count other than 1, fails the load.
			if (!Conv.ToInt32(rgValues[0], ref iVersion)) return false;

			if(iVersion == C_fileVersion && cValues == 1 )
			{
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
		// This is where the tool does it's job.  For this kybd tool, the
		// only thing executing does is set up the parameters that the
		// console prints.
		//
		public virtual void EditProperties( ) 
		{
			DlgPtoolProp dlg = new DlgPtoolProp( ) ;
			dlg.ShowDlg( "WdKybd" );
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
		public virtual string ToolTipText( )
		{
			return "Keyboard";
		}

		//======================================================================
		//
		// CSDraw
		//
		// Plays back the artwork for this tool.  j0 indicates the desired layout.
		// It is unclear what other j0 values mean or whether they even exist.
		//
		public virtual void Draw( Graphics canvas, int x, int y ) 
		{
			ImgUtil.ImageDraw( canvas, (int) STAMP_BUTTON.KEYBOARD,x,y,1f );
		}

		//======================================================================
		//
		// GetFlags
		//
		// Reports the tool's features as set in RMSTool.H
		//
		public virtual int GetFlags()
		{
			// Raw feature bit value; it is not one of the named TFLAGS constants used by the other
			// tools.
			return 1 ;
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
			// Passes every event on unchanged except the tick value, which is forced to 0.
			Performer.OutEvent( m_hTool, hChan, 0, evkind, iParm1, iParm2 );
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
		// NOTE:  CSHitTest is called for all possible tools.  Unfortunately,
		// it doesn't tell you which tool already returned a hit.
		//
		public virtual int HitTest( int x, int y )
		{
			// The tool occupies a 32 by 32 square; outside that it reports no hit.
			if( x >= 32 || y >= 32)
				return 0;
			else
			{
				// The upper right corner past x 17 and above y 13 is the T_NO_CHG area; PlugXY
				// points at 27,1 inside it.
				if( x > 17 && y < 13 )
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
			// Only T_NO_CHG has a plug point; -1,-1 tells the caller there is none.
			x = iPlug == TFLAGS.T_NO_CHG ? 27 : -1;
			y = iPlug == TFLAGS.T_NO_CHG ?  1:-1;
		}

		//======================================================================
		//
		// NewRuntimeInstance
		//
		public virtual IPtool NewRuntimeInstance()
		{
			return new PtoolKybd() as IPtool;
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
