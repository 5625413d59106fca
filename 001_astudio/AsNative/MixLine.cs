/*
 * A mixer line that carries only a settable name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsNative
{
	public class MixLine
	{
		public string Name { get; set; }
	}
}
