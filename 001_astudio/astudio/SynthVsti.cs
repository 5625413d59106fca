using System;
using System.Windows.Forms;
using AsNative;
using AsBase;



namespace astudio
{
	/// <summary>
	/// implements the ISynth interface for a VST instrument port
	/// </summary>
	public class SynthVsti : SynthBase
	{
		/// <summary>
		/// The port's plug-in; set by SetVsti, which must run before InitSynth.
		/// </summary>
		protected AsNative.IVstEffect m_pvst;

		//
		// *** ISynth Interface ***
		//

		//Override: base
		public override bool InitSynth(IAddins.IStudio studio, string strSynthIdForErrs,
								   object port, string strPathPatchlib)
		{
			MidiOutPort mp = (MidiOutPort)port;

			// The plug-in keeps its own programs: an in-memory library lists them; strPathPatchlib is
			// never loaded and nothing is saved.
			m_lib = mp.GetPatchlibUtil(AsK.STR_PROGID_VSTi, 0, AsK.PLIB_InitMode_New);
			int hr;
			m_lib.BankNew(m_pvst.Name, out hr);
			if (hr != 0)
				return false;//failure
			m_lib.BankActive = 0;

			// Each program's name is read by making it the plug-in's current program (info 40),
			// as the plug-in log does; the current program is restored afterwards.
			int iProgOrg = DXUtil.VstFilterInfoInt(m_pvst, 40, 0);
			int cProgs = Math.Min(DXUtil.VstFilterInfoInt(m_pvst, 2, 0), 128);
			for (int iProg = 0; iProg < cProgs; iProg++)
			{
				m_pvst.SetFilterInfoInt(40, 0, iProg);
				m_lib.PatchNew(DXUtil.VstProgName(m_pvst), 0, out hr);
				m_lib.SetBankProgToPatch(0, iProg, (short)iProg);
			}
			if (cProgs > 0)
				m_pvst.SetFilterInfoInt(40, 0, iProgOrg);
			m_lib.Modified = 0;
			return true;
		}

		//override
		public override bool Save()
		{
			return true;//the plug-in's state is saved with the song's effects
		}

		//override
		public override bool Modified {
			get {
				return false;
			}
			set {
				//No Op
			}
		}

		// The latency is the plug-in's, kept in the registry for the next time it is loaded.
		public override int MsecLatency {
			get {
				return m_pvst.MsecLatency;
			}
			set {
				DXUtil.SetVstiLatency(m_pvst, value);
				Wvm.InvalidateWaveMix();
			}
		}


		//
		// *** Internal methods ***
		//

		public void SetVsti(AsNative.IVstEffect pvst)
		{
			m_pvst = pvst;
		}

		// The plug-in's own editor, modal, by the mouse.
		public void ShowPropertiesDialog()
		{
			DXUtil.ShowVstProperties(m_pvst, Control.MousePosition, SynthName, true);
		}
	}
}
