using System.Windows.Forms;
using AsNative;
using AsBase;



namespace astudio
{
	/// <summary>
	/// implements the ISynth interface for a generic midi synthesizer
	/// </summary>
	public class SynthGenMidi : SynthBase
	{
		//
		// *** ISynth Interface ***
		//

		//Override: base
		public override bool InitSynth(IAddins.IStudio studio, string strSynthIdForErrs,
								   object port, string strPathPatchlib)
		{
			MidiOutPort mp = (MidiOutPort)port;

			// The library is created before the path is examined so NewFile always has a library
			// to fill.
			PatchLib lib = mp.GetPatchlibUtil(AsK.G_STR_GENMIDI, 0, 0);
			this.m_lib = lib;

			//Parse path
			if (!string.IsNullOrEmpty(strPathPatchlib))
			{
				m_strPath = strPathPatchlib;
				int hr = lib.Load(strPathPatchlib, this.m_synthName);
				// A missing file is not an error: a fresh General MIDI library is built and the
				// path is cleared.
				if (ErrMgr.IsHresultFileNotFound(hr))
				{
					//patchlib file doesn't exist
					NewFile();
				}
				else if (hr == AsK.S_OK)
				{
					//file loaded Ok
				}
				else
				{
					//The File exists but the patchlib object couldn't load it.
					ErrMgr.MsgWarning2(AsMsg.ERR_CANT_SET_UP_SBANKS, strSynthIdForErrs, this.m_strPath);
					// Any other load failure drops the library and fails initialization.
					m_lib = null;
					return false;
				}
			}
			else
			{
				NewFile();
			}
			return true;
		}
   

		//
		// *** Internal methods ***
		//

		public void NewFile()//Sets up a new temporary file for this generic midi device
		{
			m_strPath = "";
			int hr;
			m_lib.BankNew("Gen Midi", out hr);
			m_lib.BankActive = 0;
			// Builds one bank of all 128 General MIDI programs, each program mapped to the patch
			// with the same index.
			for (int i=0; i<128; i++) { 
				m_lib.PatchNew(SynthMgr.PatchNameGenMidi(i),
					unchecked((short)SynthMgr.PatchFamilyGenMidi(i)), out hr);
				short iPatchLib = unchecked((short)i);
				hr = m_lib.SetBankProgToPatch(0, iPatchLib, iPatchLib);
			}
		}
	}
}
