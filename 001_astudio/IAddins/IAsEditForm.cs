using System;
using System.Windows.Forms;

namespace IAddins
{
	/// <summary>
	/// Base of every page (editor window) the MDI stacks. A page that does not override a member
	/// gets the plain behaviour: ShowHide shows on flag 2 and hides on flag 64, the other
	/// members have nothing to follow (no track, position, scroll or selection of their own).
	/// </summary>
	public abstract class IAsEditForm : Form
	{
		const int SHOWHIDE_Show = 2;
		const int SHOWHIDE_Hide = 64;

		public virtual bool ShowHide(int flags)
		{
			if ((flags & SHOWHIDE_Show) != 0)
				Show();
			if ((flags & SHOWHIDE_Hide) != 0)
				Hide();
			return true;
		}

		// The caller has already set the bounds and invalidates the page afterwards.
		public virtual void Resized() { }
		public virtual void SetTrackOrLoop(int iTrackOrLoop) { }
		public virtual void UpdatePosition(bool fForceTop) { }
		public virtual void UpdatePosScroll(int ticksScroll) { }
		public virtual void DelayScroll() { }
		public virtual void ResumeScroll() { }
		public virtual void SelectionClear() { }
	}
}
