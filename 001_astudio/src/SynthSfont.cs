/*
 * Sets up a soundfont-capable MIDI output as a synth with its own patch library. Given a .SF2
 * path, InitSynth clears the device's banks, loads the file into the first bank index the device
 * accepts, loads percussion presets, and then tries the sibling .mlb library. That library is kept
 * only if the soundcard state stored in it matches the state GetSoundcardState builds now.
 * Otherwise NewFile rebuilds banks and patches by querying the device, stores that state, and Save
 * writes it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using AsNative;
using AsBase;



namespace astudio
{
	/// <summary>
	/// implements the ISynth interface for a soundfont synthesizer
	/// </summary>
	public class SynthSfont : SynthBase
	{
		private Sfdev m_sfdev;//soundfont device (enclosed MIDI port)
		/// <summary>
		/// Set by LoadPercPatches or recounted in InitSynth when a stored library matches; reported
		/// by SynthProps.
		/// </summary>
		private int m_cLoadedPercBanks;//count of loaded percussion banks
		/// <summary>
		/// Size of the per-bank data written by NewFile; only byte 0, the device bank number, is
		/// filled, and BankAttr reads it back.
		/// </summary>
		private static int CB_BANK = 5;
		private static int SFERR_COM = unchecked((int)0x80042000);
		private static int BANK_ATTR_BankNum = 0;
		private static int SFERR_UNDEFINE_ERROR = unchecked((int)0x80042384);
		private static int SFERR_RESOURCE_INSUFFICIENT = unchecked((int)0x800420CB);
		private static int SFERR_SYSMEM_INSUFFICIENT = unchecked((int)0x800420CC);
		private static int SFERR_BANK_INDEX_INVALID = unchecked((int)0x8004206A);
		private static int SFERR_PRESET_INDEX_INVALID = unchecked((int)0x8004206D);
		private static int SFERR_FORMAT_INVALID = unchecked((int)0x8004206C);
		private static int SFERR_SOUNDMEM_INSUFFICIENT = unchecked((int)0x800420CD);

		//
		// *** ISynth Interface ***
		//
		//override
		public override bool InitSynth(IAddins.IStudio studio, string strSynthIdForErrs, 
									object port, string strPathPatchlib)
		{
			LogUtil1.LogEntryCoded(160, strSynthIdForErrs, strPathPatchlib);

			m_iBankSelMethod = 1;
			MidiOutPort mp = (MidiOutPort)port;
			int hr = 0;
			string sPath = null;

			//Set the synth name.
			m_synthName = "SoundFont - " + SynthMgr.MidiNameOut(mp.GetDevIdOut() + 1);

			// An empty path skips both the device load and the library load and goes straight to
			// building a new library.
			if (!string.IsNullOrEmpty(strPathPatchlib))
			{
				// sPath stays empty unless the extension is .SF2 in any case, so "a.sf2" loads the
				// soundfont while "a.mlb" is loaded directly as a patch library.
				sPath = "";
				if (string.Compare(StrUtl.Right(strPathPatchlib, 4), ".SF2", true) == 0) {
					sPath = strPathPatchlib;
				}

				bool fLoadLib = true;
				if (!string.IsNullOrEmpty(sPath))
				{
					ClearAllBanks();

					SFontUtil.LogDev(m_sfdev);
	
					// Starts at the device's SFA_MaxBankIndex and, while LoadBank answers
					// SFERR_BANK_INDEX_INVALID, tries the next index; any other error, or reaching
					// MAX_BANK-1, warns and fails.
					int iBank = m_sfdev.AttrInt(AsK.SFA_MaxBankIndex, out hr);
					if (iBank >= 0 && hr == 0)
					{
						hr = m_sfdev.LoadBank(unchecked((short)iBank), sPath);
						while (hr != 0) {
							if (hr != SFERR_BANK_INDEX_INVALID || iBank >= AsK.MAX_BANK-1) {
								string strErr = "Error loading " + sPath + " - ";
								if (hr == SFERR_SOUNDMEM_INSUFFICIENT) {
									strErr = strErr + "Soundcard does not have enough memory.";
								} else {
									strErr = strErr + StrUtl.HexStr(hr);
								}
								ErrMgr.MsgWarning0(strErr);
								return false;
							}
							iBank++;
							hr = m_sfdev.LoadBank(unchecked((short)iBank), sPath);
						}

						LoadPercPatches(sPath);

						//load a patch library for this synth
						m_strPath = strPathPatchlib.Substring(0,strPathPatchlib.Length - 3) + "mlb";
						AddinMgr.g_studio.EnsureValidPatchlibPath1(ref m_strPath, this.m_synthName, false);
						if (BaseFileUtil.FileExists(m_strPath)) {
							strPathPatchlib = m_strPath;
						} else {
							// No library exists for this soundfont, so the code falls through to
							// building a new one.
							fLoadLib = false;
						}
					}
					else
					{
						ErrMgr.MsgWarning0("Soundcard has no available banks.");
						return false;
					}
				}

				if (fLoadLib)
				{
					m_strPath = strPathPatchlib;
					PatchLib lib = mp.GetPatchlibUtil(AsK.STR_PROGID_SFONT, 0, 5);
					this.m_lib = lib;
					hr = lib.Load(m_strPath, this.m_synthName);
					// A missing file falls through to building a new library below.
					if (!ErrMgr.IsHresultFileNotFound(hr))
					{
						//An error, or the file exists.
						if (hr == unchecked((int)AsK.E_NOT_VALID_FOR_THIS_DEVICE))
						{
							ErrMgr.MsgWarning0("Your Soundcard \"" + SynthMgr.MidiNameOut(mp.GetDevIdOut() + 1) + "\" supports SoundFonts.\r\n"+
							"The patch library \"" + strPathPatchlib + "\" was created for a different synthesizer.\r\n" +
							"A new Sound Font patch library will be created.");
							//treat this like no patchlib was specified
							m_strPath = "";
						}
						else
						{
							byte[] rgbState = null;
							IntPtr hState = IntPtr.Zero;
							int cbState = 0;
							// State is compared only after a successful load; a failed load leaves
							// hr nonzero and takes the warning branch.
							if (hr == 0) {
								GetSoundcardState(ref rgbState);
								hState = (IntPtr)m_lib.GetSynthGlobalState(out cbState, out hr);
							}
							if (hr != 0)
							{
								ErrMgr.MsgWarning2(AsMsg.ERR_CANT_SET_UP_SBANKS, strSynthIdForErrs, m_strPath);
								// Only when no .SF2 was loaded here are the library and device
								// dropped.
								if (string.IsNullOrEmpty(sPath))
								{
									m_lib = null;
									m_sfdev = null;
								}
								return false;
							}
							// Equal state bytes mean the stored library still describes the banks
							// on the card, so only the percussion count is rebuilt before
							// returning.
							if (StrUtl.MemCmp(InteropUtil.RgbOfHandle(hState, cbState), rgbState, -1))
							{
								//We are fine.
								m_cLoadedPercBanks = 0;
								for (int iProg = 0; iProg < AsK.MAX_PROG; iProg++) {
									if (!string.IsNullOrEmpty(GetPercBankProgName(iProg))) {
										m_cLoadedPercBanks++;
									}
								}
								return true;
							}
							// On a state mismatch the path is cleared, so the library built below
							// is not given that existing file's path.
							if (BaseFileUtil.FileExists(m_strPath)) {
								m_strPath = "";
							}
						}
					}
				}
			}

			{
				// Any library loaded above is replaced by a fresh object before NewFile fills it.
				PatchLib lib = mp.GetPatchlibUtil(AsK.STR_PROGID_SFONT, 0, 5);
				this.m_lib = lib;
			}

			NewFile();
			if (!this.Save()) {
				//Error
				if (string.IsNullOrEmpty(sPath))
				{
					m_lib = null;
					m_sfdev = null;
				}
				return false;
			}

			return true;
		}

		//override
		public override bool PatchIsDrum(int iPatch)
		{
			//If the program name is not blank, it identifies a percussion bank
			return !string.IsNullOrEmpty(GetPercBankProgName(iPatch));
		}

		//override
		public override string GetPercBankProgName(int iProg)
		{
			int hr;
			// Bank short.MinValue is the same bank LoadPercPatches fills with percussion presets,
			// so a non-empty name marks a loaded percussion program.
			string str = m_sfdev.ProgName(short.MinValue, unchecked((short)iProg), out hr);
			if (hr == SFERR_UNDEFINE_ERROR) {
				//See if it's GS or GM
				if (iProg == 0 || iProg == -1) {
					str = PageMgr.SZ_GMStandard;
				}
			}
			return str;
		}

		//override
		public override bool IsSfontSynth()
		{
			return true;
		}

		//override
		public override string SynthProps()
		{
			int hr;

			string strDescrip = m_sfdev.AttrStr(AsK.SFA_SfInfoBankName, out hr);
			int cBytesTotal = m_sfdev.AttrInt(AsK.SFA_SoundMemTotal, out hr);
			int cBytesFree = m_sfdev.AttrInt(AsK.SFA_SoundMemFree, out hr);
			int iFlags = m_sfdev.AttrInt(AsK.SFA_IntFlags, out hr);

			string strType = "-synth, " + m_sfdev.AttrStr(AsK.SFA_ProductStr, out hr)
				+ ", " + System.Convert.ToString(m_cLoadedPercBanks) + " percussion patches";
			// With both SFLAG_IsSynthSw and SFLAG_IsMemDyna set this yields "Dynamic
			// Software-synth, <product>, 3 percussion patches".
			if ((iFlags & AsK.SFLAG_IsSynthSw) != 0)
				strType = "Software" + strType;
			else
				strType = "Hardware" + strType;
			if ((iFlags & AsK.SFLAG_IsMemDyna) != 0) {
				strType = "Dynamic " + strType;
			}

			// Bytes in use are total minus free, e.g. 1000 total and 400 free gives "600 of 1000".
			return "SoundFont: "
				+ strDescrip + ", "
				+ strType + "\r\n"
				+ " " + System.Convert.ToString(cBytesTotal - cBytesFree) + " of "
				+ System.Convert.ToString(cBytesTotal) + " bytes are in use.";
		}

		//override
		public override int BankSelMethod {
			get {
				return 1;
			}
		}

		//override
		public override int BankNum(int iBank)
		{
			// Returns byte 0 of the bank data NewFile stored, the device bank number the library
			// bank was built from.
			return BankAttr(iBank, BANK_ATTR_BankNum);
		}
		 
		//constructor
		public SynthSfont(Sfdev sfdev)
		{
			bool f = false;
			try
			{
				m_sfdev = sfdev;
				f = true;
			}
			finally
			{
				// Disposes the base only if the assignment above did not complete.
				if (!f) {
					base.Dispose(true);
				}
			}
		}
    

		private int BankAttr(int iBankLib, int iAttr)
		{
			// Bank -1 and out-of-range banks both return -1; out-of-range also raises a debug
			// assertion.
			if (iBankLib != -1) {
				if (iBankLib < m_lib.BankCount) {
					int cb;
					int hr;
					return (InteropUtil.RgbOfHandle((IntPtr)m_lib.GetBankData(unchecked((short)iBankLib), out cb, out hr), cb))[0];
				} else {
					ErrMgr.DebugAssertFalseUlc(1209);
				}
			}
			return -1;
		}

		private void NewFile()
		{
			//Set the Soundcard state attribute.
			//To be consistent with saved files, the patch list should already be in the 
			//order implied by the bank programs.
			//
			LogUtil1.LogEntryCoded(161);
		
			try {
				// One buffer is reused for every bank; only byte 0 changes between banks.
				byte[] rgLocal = new byte[CB_BANK];
		
				byte[] rgbState = null;
				GetSoundcardState(ref rgbState);
				IntPtr hMem = InteropUtil.HandleOfRgb(rgbState);
				// Storing the current state in the library lets a later InitSynth compare it
				// against the card.
				int hr = this.m_lib.SetSynthGlobalState((int)hMem);
				InteropUtil.FreeHandleOfRgb(hMem);

				//Get the bank info from the soundcard
				int cPatchLoaded = -1;
				int iB,iP;
				for (iB=0; iB < AsK.MAX_BANK; iB++) {
					bool fBankSet = false;
					short iB16 = unchecked((short)iB);
					string str = m_sfdev.GetBankAttrStr(iB16, 2, out hr);
					// Banks whose attribute 2 is "x", or whose query fails, are skipped.
					if (str != "x" && hr == 0) {//discard invalid (and empty) banks.
						for (iP=0; iP < AsK.MAX_PROG; iP++) { 
							short iP16 = unchecked((short)iP);
							string strPatch = m_sfdev.ProgName(iB16, iP16, out hr);
							if (hr == 0) {
								// A library bank is created only at the first valid program, so
								// device banks 0 and 2 become library banks 0 and 1, with
								// rgLocal[0] recording 2 for bank 1.
								if (!fBankSet) {
									string strBank = System.Convert.ToString(iB + 1) + ": "
										+ m_sfdev.GetBankAttrStr(iB16, 0, out hr);
									m_lib.BankNew(strBank, out hr);
									cPatchLoaded++;
									short iBankLib = unchecked((short)cPatchLoaded);
									m_lib.BankActive = iBankLib;
									rgLocal[0] = unchecked((byte)iB);//bank num at time
									//of the default program setting.

									LogUtil1.LogEntryCoded(30, cPatchLoaded, iB, strBank);

									IntPtr hMem2 = InteropUtil.HandleOfRgb(rgLocal);
									hr = m_lib.SetBankData(iBankLib, (int)hMem2);
									InteropUtil.FreeHandleOfRgb(hMem2);
									fBankSet = true;
								}

								//Note: Progs with same name and pchRel are ignored.
								int index = m_lib.PatchNew(strPatch.Trim(), unchecked((short)AsK.TRP_Same), out hr);
								// Binds device program iP in the current library bank to the patch
								// index PatchNew returned.
								hr = m_lib.SetBankProgToPatch(unchecked((short)cPatchLoaded), iP16, unchecked((short)index));

								LogUtil1.LogEntryCoded(31, iP, strPatch);
							}
						}
					}
				}
				// Activates the first library bank only if at least one bank was created.
				if (cPatchLoaded > -1) {
					m_lib.BankActive = unchecked((short)0);
				}
			} catch (Exception e) {
				ErrMgr.ShowExceptionUlc(3401, e);
			}
		}

		private void GetSoundcardState(ref byte[] rgbState) {
			// Joins attributes 0 and 1 of device banks 0 and 1 and the free sound memory,
			// separated by StrUtl.Str(0); a change in any of these makes the comparison in
			// InitSynth fail.
			rgbState = StrUtl.RgbOfStr(StrUtl.Str(0) + 
				m_sfdev.GetBankAttrStr(0, 0, out var hr) + StrUtl.Str(0) + 
				m_sfdev.GetBankAttrStr(0, 1, out hr) + StrUtl.Str(0) +
				m_sfdev.GetBankAttrStr(1, 0, out hr) + StrUtl.Str(0) + 
				m_sfdev.GetBankAttrStr(1, 1, out hr) + StrUtl.Str(0) +
				System.Convert.ToString(m_sfdev.AttrInt(AsK.SFA_SoundMemFree, out hr)));
		}

		private void ClearAllBanks() {

			LogUtil1.LogEntryCoded(162);

			try {
				// The first pass loads an empty path into each slot of bank short.MinValue that
				// LoadPercPatches can fill; the second pass empties each ordinary bank.
				for (int i = AsK.MAX_BANK-1; i >= 0; i--) {
					m_sfdev.LoadPreset(
						-1,
						-1,
						short.MinValue,
						unchecked((short)i), "");
				}
				for (int i = AsK.MAX_BANK-1; i >= 0; i--) {
					ClearBank(i);
				}
			} catch (Exception e) {
				ErrMgr.ShowExceptionUlc(3422, e);
			}
		}
		private void ClearBank(int iBank) {
			m_sfdev.LoadBank(unchecked((short)iBank), "");//clear the bank
		}

		private void LoadPercPatches(string strPath) {
			
			LogUtil1.LogEntryCoded(163, strPath);

			// iRel walks the source presets in the file and iTarget the destination slots. An
			// occupied target is skipped without using a source, and a failed load uses a source
			// without filling a target. Example: target 0 occupied gives iTarget 1; loading source
			// 0 into target 1 succeeds, giving iRel 1, iTarget 2 and a count of 1.
			int iRel = 0;
			int iTarget = 0;
			m_cLoadedPercBanks = 0;
			try {
				do {
					if (!string.IsNullOrEmpty(GetPercBankProgName(iTarget))) {
						//target is not empty
						iTarget++;
					} else if (m_sfdev.LoadPreset(
						short.MinValue,//iRcp16
						unchecked((short)iRel),//iRel16
						short.MinValue,//iTc16
						unchecked((short)iTarget),//iProg16
						strPath) == 0) {
						//found perc bank
						iRel++;
						iTarget++;
						m_cLoadedPercBanks++;
					} else {
						iRel++;
					}

				} while (iRel < AsK.MAX_PROG && iTarget < AsK.MAX_BANK);//loop until all source banks
				//have been examined or all targets have been filled.
			} catch (Exception e) {
				ErrMgr.ShowExceptionUlc(3423, e);
			}
		}
	}
}
