/*
 * Extends IMAudio1 without adding members, so implementers supply only SampleMax.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface IMAudio2 : IAddins.IMAudio1
	{
	}
}
