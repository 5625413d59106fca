/*
 * Wave ORs two PageMgr prompt flags together, recomputing the combination on every read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class SampleFlags
	{
		public static int Wave { get { return astudio.PageMgr.PROMPT_PATH_Open | astudio.PageMgr.PROMPT_SAMPLE_Wav; } }	// PageMgr.PromptPathSample: open a .wav
	}
}
