/*
 * Lists two event values; ClassMask, being 0, is also the enum's default.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public enum MIDIEVENT
	{
		ClassMask = 0,
		Note = 1,
	}
}
