/*
 * Sets the visibility of one option checkbox, and names the frame show and hide flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class NoteProps
	{
		public void SetOptionStemVisible(int iCheck, bool fVisible)
		{
			// iCheck must be a valid index into m_rgCheck.
			m_rgCheck[iCheck].Visible = fVisible;
		}
		public enum FRAMEPROPF
		{
			SHOW = 2,	// as ShowHideInContainer tests them
			HIDE = 64,
		}
	}
}
