using System;
using IAddins;
using System.Windows.Forms;
using AsNative;
using AsBase;

namespace astudio
{
	partial class Performer : IAsEditForm
	{

		#region "Private Subroutines -- PToolBar performer"
		//==============================
		// PRIVATE Subroutines - PToolbar Performer
		// (IAsEditForm base class overrides)
		//==============================
		private void SetMyHeight()
		{
			if (m_fHidePtoolHelp)
				UiCtrl.SetCtrlHeight(this, MDI.GetClientHeight() - MDI.ScaleY(78)); // this says we don't have the comments
			else
				UiCtrl.SetCtrlHeight(this, MDI.ScaleY(282));
		}

		private void DispatchPToolContextMenu(int Index)
		{
			// Cancel the fact that the user may have been dragging a link -- since
			// we're going to change to a modal state the state isn't going to be clear when we get back.
			IgnoreMouseUp();

			switch (Index)
			{
				case 0: // Edit properties

					// One way or another, even if someone just invokes properties on a null selection,
					// our Performer will go modal and it needs to get cleared soon enough.
					m_fModal = true;

					m_wsRun.rgWid[m_iWidPopup].instTool.EditProperties();
					if (g.State() > g.GSTATE_Running)
						ErrMgr.DebugAssertFalseUlc(1497);
					else
						// OK, see comment about m_fModal being set true further up in this dispatch code.
						m_fModal = false;
					break;

				case 1:
					// Remove the tool

					RemoveRunPtool(m_iWidPopup);
					Refresh();
					break;

				case 2:
					// Remove the link

					RemoveLink(m_iWidPopup, m_iWherePopup);
					Refresh();
					break;

				default:
					break;
			}
		}
		#endregion "Private Subroutines -- PToolBar performer"
	}
}
