using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public abstract class IAsEditForm : System.Windows.Forms.Form
	{
		public virtual void DelayScroll() { }
		public virtual void Resized() { }
		public virtual void ResumeScroll() { }
		public virtual void SelectionClear() { }
		public virtual void SetTrackOrLoop(int iTrackOrLoop) { }
		public virtual bool ShowHide(int flags) { return default; }
		public virtual void UpdatePosition(bool fForceTop) { }
		public virtual void UpdatePosScroll(int ticksScroll) { }
	}
}
