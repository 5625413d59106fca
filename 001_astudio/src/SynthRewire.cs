using System;
using System.Windows.Forms;
using AsNative;
using AsBase;



namespace astudio
{
	/// <summary>
	/// implements the ISynth interface for a ReWire synthesizer
	/// or a ReWire Midi channel
	/// </summary>
	public class SynthRewire : SynthBase
	{
		/// <summary>
		/// Packed device, bus and channel value; set by InitRewireSynth, which must run before
		/// InitSynth.
		/// </summary>
		protected int m_iDevBusChan;
		protected bool m_fSingleChannel;
		private short m_cPatch;

		//
		// *** ISynth Interface ***
		//

		//Override: base
		public override bool InitSynth(IAddins.IStudio studio, string strSynthIdForErrs,
								   object port, string strPathPatchlib)
		{
			MidiOutPort mp = (MidiOutPort)port;

			//Initialize patchlib object
			//Note that we ignore strPath for Rewire synthesizers
			string progType;
			if (m_fSingleChannel) {
				progType = AsK.STR_PROGID_ReWireMidiChannel;
			} else {
				progType = AsK.STR_PROGID_ReWireMidiSynth;
			}
			{
				// A new in-memory library is always created; strPathPatchlib is never loaded and
				// Save always fails, so nothing is written.
				PatchLib lib = mp.GetPatchlibUtil(progType, 0, AsK.PLIB_InitMode_New);
				this.m_lib = lib;
			}

			//create new file (in memory only)
			IAsRewire piRewire = RewireUtil.RewireServer();
			if (piRewire == null)
				return false;//failure

			string strBus = RewireUtil.MidiBusName(m_iDevBusChan);
			int hr;
			m_lib.BankNew(strBus, out hr);
			if (hr != 0)
				return false;//failure

			m_lib.BankActive = unchecked((short)0);
			m_cPatch = 0;
			if (m_fSingleChannel) {
				int nChan = RewireUtil.MidiChanOfDevBusChan(m_iDevBusChan);
				if (!AddProgramForRewireChan(nChan, piRewire))
					return false;//failure
			} else {
				// Multi-channel mode adds one program per system MIDI channel, but
				// AddProgramForRewireChan never reports failure, so unavailable channels are just
				// skipped.
				for (int nChan = 0; nChan < AsK.nSYS_CHAN; nChan++) { 
					
					if(!AddProgramForRewireChan(nChan, piRewire))
						return false;//failure
				}
			}
			return true;
		}

		//override
		public override int Attr()
		{
			return 0;//not editable (0)
		}

		//override
		public override bool Save()
		{
			return false;//failure
		}

		//override
		public override bool Modified {
			get {
				return false;
				//We can't track this anyway
			}
			set {
				//No Op
			}
		}


		//
		// *** Internal methods ***
		//

		//base
		public bool InitRewireSynth(int iDevBusChan, bool fSingleChannel)
		{
			//Set
			m_iDevBusChan = iDevBusChan;
			m_fSingleChannel = fSingleChannel;

			return true;//success
		}

		private bool AddProgramForRewireChan(int iChanMidi, IAsRewire pRewire)
		{
			//Returns False on failure
			int dcProp = m_iDevBusChan | unchecked((int)((uint)iChanMidi << 12));//bus|chan
			int hr;//used in following lines by ByRef arguments.
			// A program is added only when the client reports the channel available and the query
			// succeeded.
			if (pRewire.PropInt(dcProp, AsK.RWP_CLIENT_AVAIL, out hr) != 0) {
				if (hr == 0) {
					//the channel is available for us to use.
					string strDescrip = pRewire.PropStr(dcProp, AsK.RWP_CLIENT_NAME, out hr);
					if (string.IsNullOrEmpty(strDescrip)) {
						if (m_fSingleChannel) {
							strDescrip = "Rewire Channel";
						} else {
							strDescrip = "Channel " + System.Convert.ToString(iChanMidi+1);
						}
					}
					m_lib.PatchNew(strDescrip, unchecked((short)AsK.TRP_Same), out hr);
					//use same file
					{
						short iPatch = m_cPatch++;
						// Each added patch is bound to bank 0 at the program matching its index.
						m_lib.SetBankProgToPatch(0, iPatch, iPatch);
					}
				}
			}
			return true;//success
		}
	}
}
