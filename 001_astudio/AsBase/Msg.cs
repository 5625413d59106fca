/*
 * Message ids; One_Track_Time_Short is 1104, the only member declared here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public enum Msg
	{
		One_Track_Time_Short = 1104,
	}
}
