using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AsBase;

namespace astudio {
public class GraphCtrl {
	// Private:
	Control m_ctrlPict;			// controlling window to figure out which graph this is
	/// <summary>
	/// There is one value per data element. The values are kept within m_yMin..m_yMax by the
	/// setters and by mouse edits.
	/// </summary>
	int[] m_rgY;				// array of values, index by X position in the window
	Pen m_penFg;			// pen to draw with
	Brush m_brushBg;			// brush used to erase
	Size m_sizeClient;			// size of client area, to tell width & height
	int m_xMousePrev;			// x position of previous click, for graphs that allow mouse drags
	int m_yMousePrev;			// y position of previous click
	int m_iButtonPrev;			// button that was used to drag it
	int m_xRBandPrev;			// old position for rubber-band line
	int m_yRBandPrev;			//   m_xRBandPrev is -1 if there's no rubber-band in the window
	
	// Behaviors:
	int m_cData;				// number of elements of data
	int m_yMin;					// minimum y value
	int m_yMax;					// maximum y value
	/// <summary>
	/// The data element index for pixel x is m_cDataPerPixel*x, truncated.
	/// </summary>
	double m_cDataPerPixel;		// number of data items per pixel horizontally
	/// <summary>
	/// Bit 0 sets each edited value from the mouse y. Bit 1 uses a rubber-band with linear
	/// interpolation, applied on release. Bit 2 draws vertical bars instead of a staircase.
	/// </summary>
	int m_flags;				// various mods
	
	bool m_fModified;			// only set when read-write version is used

	public void SetFlags(int flags) {
		m_flags=flags;
	}
	public int GetFlags() {
		return m_flags;
	}

	public bool Modified() {
		return m_fModified;
	}
	public int GetData(int x) {
		return m_rgY[x];
	}

	public GraphCtrl() {
		m_ctrlPict=null;		
		m_rgY=null;		
		m_penFg=null;		
		m_brushBg=null;		
	}
	// Initialize the GraphCtrl object by setting the dimensions and data size, but no drawing is performed
	//  by this function;  Call Draw to draw the initial contents or whenever a repaint is desired.
	//  \param ctrl Control object containing client size
	//  \param cData Data size in number of elements
	//  \param ysMin Minimum y value
	//  \param ysMax Maximum y value
	public void Init(Control ctrl, int cData, double ysMin, double ysMax) {
		//! Remember client size:
		m_sizeClient=ctrl.ClientSize;
		// A value of -1 means no rubber-band line is currently drawn.
		m_xRBandPrev=-1;		// assume no rubber-band (for algorithm)
		//! This is a Control.
		m_ctrlPict=ctrl;
		//! Size the output data.
		if (cData>0)
			global::System.Array.Resize(ref m_rgY, cData);
		m_cData=cData;
		//! Do type conversion and set the minimum/maximum Y-axis values.
		// ysMax and ysMin are floats. If they are above/below MAXINT it
		// will cause integer overflow when we convert to integer.
		m_yMax = (int)ysMax; // cast for type conversion
		m_yMin=(int)ysMin; // cast for type conversion
		//! Determine how many data points we have per pixel.
		if (m_sizeClient.Width>0) {
			float cData2=m_cData;
			// The division uses Width+1. For example, 100 elements on a 99-pixel-wide control give
			// 1.0 per pixel.
			m_cDataPerPixel=cData2/(m_sizeClient.Width+1);
		}
		//! Initialize mouse-interaction parameters.
		m_iButtonPrev=2;
		//! Set up the graph to be a simple graph and not use drag-lines.
		m_flags=4;
		//! Set up the colors to be dark cyan on black.
		m_penFg=Pens.DarkCyan;
		m_brushBg=Brushes.Black;
		m_ctrlPict.Cursor = Cursors.Cross;
	}
	
	//! Change the foreground and background colors of the GraphCtrl object.
	//!\param colorFg The color to change the foreground to (lines, etc. within the graph).
  public void SetColors(Color colorFg, Color colorBg) {
	  //! Change the foreground and background colors of the GraphCtrl object.
	  Control c = m_ctrlPict;
	  if (c != null) c.BackColor = colorBg;
	  m_penFg=new Pen(colorFg);
    m_brushBg=new SolidBrush(colorBg);  // fg color (drawing) and bg color (erase)
	}

	public void SetData(int x, int y) {
		if (y<m_yMin) {
			ErrMgr.DebugAssertFalseUlc(1536);
			y=m_yMin;
		}
		if (y>m_yMax) {
			ErrMgr.DebugAssertFalseUlc(1537);
			y=m_yMax;
		}
		m_rgY[x]=y;
	}

	public void SetDataArray(int[] rgi, int i1, int i2) {
		// The end index is clipped to both arrays. The start index is not clamped here.
		if (i2>rgi.GetUpperBound(0))
			i2=rgi.GetUpperBound(0);
		//! Don't write outside the data array.
		int cData=m_cData;
		if (i2>=cData)
			i2=cData-1;
		if (i1<=i2) {
			do {
				int xval=rgi[i1];
				if (xval<m_yMin)
					xval=m_yMin;
				int ymax=m_yMax;
				if (xval>ymax)
					xval=ymax;
				m_rgY[i1]=xval;
				++i1;
			} while (i1<=i2);
		}
	}
	//! Set a range (x1..x2) of data with given y value.
	//! \param x1 is the first index
	//! \param x2 the second index which should not be less than x1
	//! \param y the y value to set all items to.
	public void SetDataRange(int x1, int x2, int y) {
		if (y<m_yMin) {
			ErrMgr.DebugAssertFalseUlc(1540);
			y=m_yMin;
		}
		if (y>m_yMax) {
			ErrMgr.DebugAssertFalseUlc(1541);
			y=m_yMax;
		}
		if (x1<=x2) {
			do {
				m_rgY[x1]=y;
				++x1;
			} while (x1<=x2);
		}
	}
	public void GetDataArray(int[] rgi, int i1, int i2) {
		// A negative start is clamped to 0, and the end is clipped to both arrays.
		if (i1<0)
			i1=0;
		if (i2>rgi.GetUpperBound(0))
			i2=rgi.GetUpperBound(0);
		int cData=m_cData;
		if (i2>=cData)
			i2=cData-1;
		int i=i1;
		if (i1<=i2) {
			do {
				rgi[i]=m_rgY[i];
				++i;
			} while (i<=i2);
		}
	}

	// User action in response to clicking or dragging the mouse within this window.
	// Returns whether the event actually was processed in this control.
	public bool Mouse(int iButton, MouseEventArgs e) {
		if (e.Button!=MouseButtons.Left) return false;

		int x, y;				// mouse coordinates, translated
		int xOrg;				// saved mouse x coordinate
		int x1, x2, y1, y2;		// scan coordinates from minimum to maximum
		m_fModified=true;
		//! Normal mouse coordinates, relative to top-left corner of drawing area.
		x=e.X;
		y=e.Y;
		//! Make sure we are within the control limits.
		if (y>=m_sizeClient.Height)
			y=m_sizeClient.Height-1;
		//! If we have a degenerate window (less than 1 pixel high),
		//!  Ignore the user.
		if (m_sizeClient.Height<=1)
			return false;
		//! Remove any rubber-band line.
		RubberBand(-1, 0);
		//! On a button press, or a drag without rubber-band,
		//!  reset the saved coordinates.
		if (iButton==0 || (iButton==2 && (m_flags&2)==0)) {
			m_xMousePrev=-1;
			m_yMousePrev=y;
		}
		// After a release, the next event starts a new origin.
		if (m_iButtonPrev==2 && iButton!=0)
			m_xMousePrev=-1;
		if (iButton<2 || (m_flags&2)!=0) {
			//! If the user is pressing the SHIFT key, keep the previous y to force horizontal drag lines.
			if (AsBase.UiCtrl.IsShiftKeyPressed())
				y=m_yMousePrev;
			//! If the x-coordinate is out of bounds, put it in bounds.
			if (x<0)
				x=0;
			if (x>m_sizeClient.Width)
				x=m_sizeClient.Width;
			//! Make sure y-coordinate is in bounds.
			if (y<0)
				y=0;
			if (y>m_sizeClient.Height)
				y=m_sizeClient.Height;
			//! If there is no origin yet, start it where we are.
			if (m_xMousePrev==-1) {
				m_xMousePrev=x;
				if (!AsBase.UiCtrl.IsShiftKeyPressed())
					m_yMousePrev=y;
			}
			//! Display a rubber-band control line (if available)
			if (iButton!=2)
				RubberBand(x, y);
			//! With rubber-banding, the data is only changed on release.
			if ((m_flags&2)!=0 && iButton!=2) {
				m_iButtonPrev=iButton;
				return true;
			}
			//! Set up boundaries for data scaling in the y-axis.
			double fData=m_yMax-m_yMin;
			// Data units per pixel row. For example, a range of 0..127 in 128 rows gives 1.0.
			double yn=fData/(m_sizeClient.Height-1);
			//! Cross-plot from the origin to the termination (x, y).
			xOrg=m_xMousePrev;
			//! Organize the scan coordinates from lowest to highest x.
			if (x>xOrg) {
				x1=xOrg;
				x2=x;
				y1=y;
				y2=m_yMousePrev;
			}
			else {
				x1=x;
				x2=xOrg;
				y1=m_yMousePrev;
				y2=y;
			}
			//! Move the origin to our new mouse position.
			if ((m_flags&2)==0) {
				m_xMousePrev=x;
				m_yMousePrev=y;
			}
			//! Convert the pixel positions to data indexes.
			int x1o=(int)(m_cDataPerPixel*(x1-1));
			int x2o=(int)(m_cDataPerPixel*(x2+1));
			if (x2o-x1o>1) {
				++x1o;
				--x2o;
			}
			//! If the x1-coordinate is out of bounds, put it back in bounds.
			if (x1o<0)
				x1o=0;
			int cData=m_cData;
			if (x2o>=cData)
				x2o=cData-1;
			int cdx=x2o-x1o;
			
			//! Fill in the data values between the old and the new position.
			int cdx1=cdx+2;
			if (cdx1>0) {
				int y1min=m_yMin;
				int y2max=m_yMax;
				int c=x1o;
				if (x1o<=x2o) {
					// Incremental interpolation. The running sum vy+py moves from (cdx+1)*y2
					// toward y1 in steps, and dividing by cdx1 gives the blended pixel y.
					int cyw=-y2;
					int py=y1;
					int vy=(cdx+1)*y2;
					do {
						if ((m_flags&1)!=0) {
							//! Set the value from the mouse position and keep it in range.
							m_rgY[c]=m_yMax-(int)(y*yn);
							int[] vDebug2=m_rgY;
							if (vDebug2[c]<y1min)
								vDebug2[c]=y1min;
							int[] vDebug3=m_rgY;
							if (vDebug3[c]>y2max)
								vDebug3[c]=y2max;
						}
						//! Interpolate linearly between the two end points.
						else if ((m_flags&2)!=0) {
							m_rgY[c]=m_yMax-(int)((vy+py)*yn/cdx1+0.5);
						}
						else
							m_rgY[c]=m_yMax-(int)(y*yn);
						++c;
						py=y1+py;
						vy=cyw+vy;
					} while (c<=x2o);
				}
			}
			//! Create a graphics object for the control.
			Graphics g=m_ctrlPict.CreateGraphics();
			//! Draw the changed portion of the graph.
			DrawPart(g, x1, x2);
			//! Dispose of the graphics object.
			PageMgr.Dispose(g);
		}
		// After a release in rubber-band mode, the next press starts a new line.
		if (iButton==2 && (m_flags & 2) != 0)
			m_xMousePrev=-1;

		m_iButtonPrev=iButton;
		return true;
	}

	// Draw the whole GraphCtrl to the output context given.
	//! \param canvasPict A graphics context to draw the entire GraphCtrl onto.
	public void Draw(Graphics canvasPict) {
		//! If the window is at least 2 pixels wide,
		//! tell the GraphCtrl object to draw the entire graph.
		if (m_sizeClient.Width>1)
			DrawPart(canvasPict, 0, m_sizeClient.Width-1);
	}

	// Convert from Y position in graph ctrl to value the user can understand
	//  \param yPixel Y position - the pixel to examine in the Graph object
	//  \return the result value
	public int GetDisplayValue(int yPixel) {
		int iValue=0;
		//! If the y pixel is out of bounds, put it in bounds.
		if (yPixel>m_sizeClient.Height)
			yPixel=m_sizeClient.Height;
		if (yPixel<0)
			yPixel=0;

		int iv;
		int eps;
		if (m_sizeClient.Height>1) {
			int misDeb1=m_yMin;
			//! Don't try to divide by zero, and do type conversion
			iValue=(int)((1-((double)yPixel/(m_sizeClient.Height-1)))*(m_yMax-misDeb1)+misDeb1);
		}
		//! If the value is out of bounds, put it in bounds.
		iv= m_yMin;
		if (iValue<iv)
			iValue=iv;		// just to be safe
		eps=m_yMax;
		if (iValue>eps)
			iValue=eps;
		return iValue;
	}

	// Display a rubber-band line (if within this control) as feedback as the mouse is dragging.
	//  \param x1 new end point of the rubber-band, or -1 to only remove the old one
	//  \param y1 As in x1.
	private void RubberBand(int x1, int y1) {
		if ((m_flags&2)!=0) {
			int x0, y0;			// pixel coordinates
			//! Last Mouse downed coordinates.
			x0=m_xMousePrev;
			y0=m_yMousePrev;
			//! Most recent rubber-band X coordinate.
			int xd=m_xRBandPrev;
			//! Clear the current band, if there is one.
			if (xd!=-1)
				UiDraw.InvertLine(m_ctrlPict, xd, m_yRBandPrev, x0, y0);
			//! Draw a new band, if we get told to.
			if (x1!=-1)
				UiDraw. InvertLine(m_ctrlPict, x1, y1, x0, y0);
			//! Save the current state of the mouse position.
			m_xRBandPrev=x1;
			m_yRBandPrev=y1;
		}
	}

	//! Draw the portion of the graph between two x positions.
	//! \param canvasPict Graphics context to draw on.
	//! \param x1 Left-side boundary of x-axis to constrain drawing on.
	//! \param x2 Right-side boundary of the x-axis to constrain drawing on.
	private void DrawPart(Graphics canvasPict, int x1, int x2) {
		int y1;
		int x, xThis;

		int c = m_sizeClient.Height;
		// The filled area is x2-x1 wide, so column x2 itself is not erased.
		canvasPict.FillRectangle(m_brushBg, x1, 0, x2-x1, UiCtrl.ClientHeight(m_ctrlPict));
		int cdy=m_yMax-m_yMin;
		if (cdy>0) {
			double yn=(m_sizeClient.Height-1.0)/cdy;
			//! Bit-test the rendering mode of the drawing method:
			if ((m_flags&4)!=0) {
				//! For each pixel in the control region requested, draw a vertical line.
				for (x=x1; x<=x2; ++x) {
					xThis=(int)(m_cDataPerPixel*x);
					// Bar mode draws each column from the value's pixel down to the bottom edge.
					y1=(int)(m_sizeClient.Height-1-(m_rgY[xThis]-m_yMin)*yn);
					canvasPict.DrawLine(m_penFg, x, y1, x, c);
				}
				return;
			}
			//! Initial drawing parameters.
			xThis=(int)(m_cDataPerPixel*x1);
			y1=(int)(m_sizeClient.Height-1-(m_rgY[xThis]-m_yMin)*yn);
			x=x1;
			int xNext=x1+1;
			if (xNext<=x2) {
				do {
					//! Locate the data for the next pixel.
					int xOther=(int)(m_cDataPerPixel*xNext);
					int yOther=(int)(m_sizeClient.Height-1-(m_rgY[xOther]-m_yMin)*yn);
					//! If the y value changed, draw a stair step.
					if (yOther!=y1) {
						//! Draw a horizontal line strip
						canvasPict.DrawLine(m_penFg, x, y1, xNext, y1);
						//! Draw a vertical line strip
						canvasPict.DrawLine(m_penFg, xNext, y1, xNext, yOther);
						x=xNext;
						y1=yOther;
					}
					++xNext;
				} while (xNext<=x2);
			}
			//! Draw the final horizontal part of the staircase.
			if (x<x2)
				canvasPict.DrawLine(m_penFg, x, y1, x2, y1);
		}
	}
};
}
