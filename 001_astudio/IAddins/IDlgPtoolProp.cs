/*
 * Marker interface with no members, so implementing it requires nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface IDlgPtoolProp
	{
	}
}
