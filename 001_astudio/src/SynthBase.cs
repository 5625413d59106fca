using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Runtime.InteropServices;
using AsNative;
using AsBase;
using IAddins;
using addUtil;

namespace astudio
{
	/// <summary>
	///	Summary description for SynthBase.
	///	This is the "full service" class which nobody currently uses... the other SynthDXM, etc. classes are derived from this
	/// </summary>

	// SynthBase provides the following functionality:

	// 1)	Holds synth's Path and SynthName PROPERTIES
	// 2)	holds a patch library object (as m_lib)
	// 3)	sends bank selection to the synth's MIDI port
	public class SynthBase : ISynth, IDisposable
	{
		//-------------------------------------------------------------------
		// BECAUSE OF FUNKINESS WITH ABSTRACT CONSTRUCTOR BEING CALLED BY ALL
		// DERIVED CLASSES WE DECIDED WE JUST DO THIS INSTEAD!

		public SynthBase (PatchLib plib)
		{
			// Fields not set here keep their defaults, so m_iBankSelMethod is 0, not -1, and bank
			// changes use method 0.
			m_lib = plib;
		}

		public SynthBase()
		{
			// A method of -1 matches no branch in BankActive, so a bank change sends no MIDI until
			// a derived class sets a method.
			m_strPath = null;
			m_synthName = null;
			m_lib = null;
			m_form = null;

			// these should be filled in by Synth derived classes when known.
			m_iBankSelMethod = -1;	
		}

		public virtual Boolean InitSynth(IStudio studio, String strSynthIdForErrs, Object port, String strPathPatchlib)
		{
			return false;
		}
		//	-----------------------------------------------------------------
		//	GetPatchLibForm
		public virtual System.Windows.Forms.Form GetPatchLibForm()
		{
			// Dispose only drops this reference and never closes the cached form.
			if (m_form == null)						// return same form on successive calls
			{
				DlgSynthForm f = new DlgSynthForm();
				f.SetSynth(this);
				m_form = f;
			}
			return m_form;
		}

		// specific, optional properties:
		public virtual System.String Path
		{
			set
			{
				m_strPath = value;
			}
			get
			{
				return m_strPath;
			}
		}

		public virtual System.String SynthName
		{
			set
			{
				m_synthName = value;
			}
			get
			{
				// Falls back to the path when the name is unset or equals "Patch Library". The
				// setter stores the value as given.
				if (m_synthName == "Patch Library" || string.IsNullOrEmpty(m_synthName))
				{
					return m_strPath;
				}
				else
				{
					return m_synthName;
				}
			}
		}

		public virtual int BankActive
		// iBankActive -- equivalent to Q0/BN in patchlib
		// setting BankActive followed by BankSelMethod causes bankswitch irrespective of non-zero iBankSelSpecial
		{
			get
			{
				if (m_lib != null)
				{
					return m_lib.BankActive;
				}

				return 0;
			}
			set
			{
				int i;
				// value packs the program in the low 7 bits and the bank above them, so 300 gives
				// program 44, bank 2.
				int iProg = value & 0x7f;		//lower seven are prog
				int iBank = value >> 7;		//higher bits are bank
				int iPort;
				bool fStart;

				// Requires m_lib, unlike the getter, and the value is stored as a short.
				m_lib.BankActive = (short)value;
				// The method to set the bank variable is now used to send an action bank commands to the synth
				iPort = SynthMgr.PortOfSynth(SynthMgr.SynthIndex(this));
				// The port is opened only if it is not already running and is stopped afterwards
				// only in that case, so a port opened elsewhere stays open.
				fStart = SynthMgr.IsMidiOutStarted(iPort);
				// Each event passes (status << 8) + controller as its code, e.g. 0xB020 for
				// controller 32. Methods 1 to 3 send only the low seven bits, never iBank, and
				// method 3 sends a program change with data iProg + 100. Any other method sends
				// nothing but still opens and closes the port.
				if (fStart || SynthMgr.MidiOutStart(iPort))
				{
					// Send program and bank change to all 16 channels specifically...
					for (i = 0; i <= 15; i++)
					{
						// Select the new bank using current based scheme(m_iBankSelMethod)
						if (m_iBankSelMethod == 0)
						{
							// Controller 0 == Bank MSB
							SynthMgr.MidiOutEvent(iPort, (0xB0 << 8) + 0, i, 0, iBank, 0);
							// Controller 32== Bank LSB
							SynthMgr.MidiOutEvent(iPort, (0xB0 << 8) + 32, i, 32, iProg, 0);
						}
						if (m_iBankSelMethod == 2)
						{
							// Just send Bank Select LS
							SynthMgr.MidiOutEvent(iPort, (0xB0 << 8) + 32, i, 32, iProg, 0);
						}
						if (m_iBankSelMethod == 1)
						{
							// Controller 0 == Bank MSB
							SynthMgr.MidiOutEvent(iPort, (0xB0 << 8) + 0, i, 0, iProg, 0);
						}
						if (m_iBankSelMethod == 3)
						{
							SynthMgr.MidiOutEvent(iPort, (0xC0 << 8), i, iProg + 100, 0x00, 0);
						}

					}
					if (!fStart)
					{
						SynthMgr.MidiOutStop(iPort);
					}

				}


			}
		}

		/// <summary>
		/// Returns 0 for bank 0 (~-1) and -1 for every other bank.
		/// </summary>
		public virtual int BankNum(int iBank)
		{
			int i = -1;

			if (iBank == 0)
			{
				i = ~i;
			}

			return i;
		}

		public virtual int BankSelMethod
		{
			get
			{
				return m_iBankSelMethod;
			}
			set
			{
				m_iBankSelMethod = value;
			}
		}

		public virtual int DrumChan
		{
			get
			{
				// Zero-based channel 9, i.e. MIDI channel 10. The setter ignores the value.
				return 9;
			}
			set
			{
			}
		}
			
		// Attr -- return attributes of the synth
		public virtual int Attr()
		{
			return 0;		// synth has no attributes
		}

		public virtual int SetChanEnabled(int iChan, bool fEnabled)
		{
			// Enabling, or passing iChan -1, returns 0. Disabling a single channel returns the
			// error code.
			return (iChan != -1 && !fEnabled) ? -2147217397 : 0;	//	MIXER_E_MIXERNODES				
		}

		public virtual bool GetChanEnabled(int iChan)
		{
			return true;
		}

		public virtual int GetChanBankProg(int iChan)
		{
			return 0;
		}

		public virtual int SetChanBankProg(int iChan, int iBankProg)
		{
			return -2147217397;		//	MIXER_E_MIXERNODES
		}

		public virtual int SetChanVol(int iChan, int iVol)
		{
			return -2147217397;		//	MIXER_E_MIXERNODES
		}

		public virtual int GetChanVol(int iChan)
		{
			return -1;
		}

		public virtual string PatchNoteName(int iPatch, int iNote)
		{
			return null;
		}

		public virtual bool LoadProgToPatch(int iProg, int iPatch)
		{
			return false;
		}

		public virtual bool StorePatchToProg(int iPatch, int iProg)
		{
			return false;
		}

		public virtual void ControllerMinMaxDefault(int iCtrl, ref int min, ref int max, ref int iDefaultValue)
		{
			CtrlUtl.StdMidiControllerMinMaxDefault(iCtrl, ref min, ref max, ref iDefaultValue);
		}

		public virtual bool IsSfontSynth()
		{
			return false;
		}

		//------------------------------------------------------------------------------------------------
		// STUFF EXPOSED BUT DOES NOT THUNK THROUGH PATCH LIB
		//------------------------------------------------------------------------------------------------
		// beginning of mapping routines
		public virtual int ZoneCount()
		{
			return 0;
		}

		public virtual void SetZoneChan(int iZone, int iValue)
		{
		}

		public virtual int GetZoneChan(int iZone)
		{
			return 0;
		}

		public virtual int GetZoneNoteLow(int iZone)
		{
			return 0;
		}

		public virtual void SetZoneNoteLow(int iZone, int iValue)
		{
		}

		public virtual int GetZoneNoteHigh(int iZone)
		{
			return 0;
		}

		public virtual void SetZoneNoteHigh(int iZone, int iValue)
		{
		}

		public virtual int GetZoneTranspose(int iZone)
		{
			return 0;
		}

		public virtual void SetZoneTranspose(int iZone, int iValue)
		{
		}

		public virtual string SynthProps()
		{
			return "";
		}

		public virtual System.String GetPercBankProgName(int iProg)
		{
			return "";
		}
		public virtual System.Boolean PatchIsDrum(int iPatch)
		{
			return (false);
		}

		//------------------------------------------------------------------------------------------------
		// STUFF COVERED BY DIRECT THUNKING TO PATCH LIB
		//------------------------------------------------------------------------------------------------
		public virtual object GetPatchLib()
		{
			return (m_lib);
		}

		public virtual bool Modified
		{
			get
			{
				if (m_lib != null)
				{
					// Any non-zero flag counts as modified; the setter stores 1 or 0.
					return (m_lib.Modified != 0);
				}

				return false;
			}
			set
			{
				if (m_lib != null)
				{
					m_lib.Modified = (sbyte)(value ? 1 : 0);
				}
			}
		}

		public virtual int Transpose
		{
			get
			{
				return (m_lib.Transpose);
			}
			set
			{
				m_lib.Transpose = (short)value;
			}
		}

		public virtual int PatchNew(String PatchName, int iFamily, ref int hr)
		{
			return (m_lib.PatchNew(PatchName, (short)iFamily, out hr));
		}

		public virtual int SetPatchFamily(int iPatch, int iFamily)
		{
			return (m_lib.SetPatchFamily((short)iPatch, (short)iFamily));
		}

		public virtual int GetPatchFamily(int iPatch)
		{
			int iFamily;

			// Negative patch indexes return 0 without touching m_lib.
			if (iPatch < 0)
			{
				return 0;
			}
			return (m_lib.GetPatchFamily((short)iPatch, out iFamily));
		}

		public virtual string GetPatchName(int iPatch)
		{
			int iFamily;

			// -1 yields PageMgr.g_szNone, but other negative values reach m_lib.
			if (iPatch == -1)
			{
				return (PageMgr.g_szNone);
			}
			return (m_lib.GetPatchName((short)iPatch, out iFamily));
		}

		public virtual int SetPatchName(int iPatch, string strName)
		{
			return (m_lib.SetPatchName((short)iPatch, strName));
		}

		public virtual String GetPatchDescription(Int32 iPatch)
		{
			int iFamily;

			if (iPatch < 0)
			{
				return "";
			}
			return (m_lib.GetPatchDescription((short)iPatch, out iFamily));
		}

		public virtual int SetPatchDescription(int iPatch, string strNewValue)
		{
			return (m_lib.SetPatchDescription((short)iPatch, strNewValue));
		}

		public virtual int BankCount()
		{
			if (m_lib == null)
			// synth not valid
			{
				return 0;
			}
			return (m_lib.BankCount);
		}

		public virtual void LoadBank(String strPath)
		{
			// if bank was loaded dynamically; use this method to unfreeze it
			// databank patchlibs don't use this.
		}

		public virtual int PatchCount()
		{
			return (m_lib.PatchCount);
		}

		public virtual int MsecLatency
		{
			get
			{
				return (m_lib.MsecLatency);
			}
			set
			{
				// The MIDI status is flagged only on a change, but the wave mix is invalidated on
				// every set.
				if (m_lib.MsecLatency != value)
				{
					m_lib.MsecLatency = value;
					SynthMgr.SetMidiStatus(midiStatus.msMsecLatency);
				}
				Wvm.InvalidateWaveMix();
			}
		}

		public virtual string ControllerName(int iCtrl)
		{
			return SynthMgr.StrStdController(iCtrl);
		}

		// DrumInfo --
		// iBankProg: Zero is active bank, iProg defines MIDI program too
		// Optional:  Mimic kgpt_DrumInfo except in one-based index
		public virtual void DrumInfo(int iBankProg, int iDrum, ref int iNote, ref string strName)
		{
			// m_iKeyNameMax works as a state. -1 means no note names, so GM drum names are used. 0
			// means the current iBankProg must be scanned. Above 0, the range cached for
			// m_iBankProgKeyNamePrevCache is used. Once it is -1 this method never rescans, so
			// every later call takes the GM path.
			int iBank = 0, iProg = 0;
			int iPatch;
			int i;
			string szName;
			int iResult = 0;

			TrkUtil.DecodeBankProg(iBankProg, ref iBank, ref iProg);
			iPatch = 0;
			// With a negative bank or program, patch 0 is used.
			if (iProg >= 0 && iBank >= 0)
			{
				iPatch = m_lib.GetBankProgToPatch((short)iBank, (short)iProg, out iResult);
			}
			// First check to see if the m_iKeyNameMax has been initialized. 
			// Set to -1 when the file is loaded and if first time we access
			if (m_iKeyNameMax != -1)
			{
				if (iBankProg != m_iBankProgKeyNamePrevCache)
				{
					// We should setup our cache. Store our currently cached
					// BankProg and set the MinMax to 0,0;
					m_iBankProgKeyNamePrevCache = iBankProg;
					m_iKeyNameMax = 0;

				}
				if (m_iKeyNameMax == 0)
				// this BankProg is not in cache see if we need to init our Key ary
				{

					// We didn't find it in cache so assign now
					// Set Min and Max to be 128. We will set it as we go through the
					// Loop and find valid values.
					m_iKeyNameMin = 128;
					m_iKeyNameMax = 0;

					for (i = 0; i < 128; i++)
					{
						// GET THE NAME
						szName = PatchNoteName(iPatch, i);
						// Only note 1 is tested, and a null name there, not an empty one, marks
						// the synth as melodic.
						if ((i == 1) && (szName == null))
						// Break out - this is a melodic synth
						{
							m_iKeyNameMax = -1;
							break;
						}
						if (!string.IsNullOrEmpty(szName))
						// We found a valid note name
						{
							if (i > m_iKeyNameMax)
							{
								// Always assign highest up to 128
								m_iKeyNameMax = i;
							}

							if (i < m_iKeyNameMin)
							{
								// Assign only the first non-blank note as the iKeyNameMin;
								m_iKeyNameMin = i;
							}

						}

					}
				}
				// For example, named notes 35 to 81 with iDrum 2 give iNote 37. If no note was
				// named, max stays 0 and the next call scans again.
				if (m_iKeyNameMax != -1)
				// This BankProg is in our cache
				{
					// Compute our iNote - and lookup
					iNote = m_iKeyNameMin + iDrum;
					strName = PatchNoteName(iPatch, m_iKeyNameMin + iDrum);
				}
			}

			if (m_iKeyNameMax == -1)

			// there is NO cache - that is - this is a melodic synth (piano).
			{
				SynthMgr.NoteInfoGmDrum(iDrum, ref iNote, ref strName);
			}
		}

		// Save patchlib
		public virtual Boolean Save()
		{
			int hr;
			String strPath;
			bool fGood;

			strPath = null;
			fGood = false;
			if (AddinMgr.g_studio.EnsureValidPatchlibPath1(ref m_strPath, m_synthName, false))
			{
				LogUtil1.LogEntryCoded(139, 15733, m_strPath);
				hr = m_lib.Save(m_strPath, m_synthName);
				if (hr != 0)
				{
					// Access-denied and write-protect (70) errors prompt for another path and
					// retry until a save succeeds or the user cancels. Any other error is reported
					// and returns false.
					do
					{
						if (!ErrMgr.IsHresultAccessDenied(hr) && hr != 70 /*ERROR_WRITE_PROTECT*/)
						{
							ErrMgr.MsgIfHresult1(hr, m_strPath);
							return (fGood);
						}
						if (!PageMgr.PromptPathSynth(ref strPath, 513, SynthName))
						{
							return (fGood);
						}
						// In this class the Path setter updates m_strPath, which the retry then
						// saves to.
						Path = strPath;
						LogUtil1.LogEntryCoded(139, 15733, m_strPath);
						hr = m_lib.Save(m_strPath, m_synthName);
					} while (hr != 0);
				}
				fGood = true;
			}
			return (fGood);
		}

		protected virtual void Dispose(Boolean b)
		{
			if (b)
			{
				// Only drops references; neither the library nor the form is disposed here.
				m_lib = null;
				m_form = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		//
		// instance data
		//
		protected String m_strPath;
		protected String m_synthName;
		protected PatchLib m_lib;				// pointer to patchLib object associated with Synth:
		protected Form m_form;
		protected int m_iBankSelMethod;		// FORWARD : to find out how bank-select should be done for this kind of Synth

		/// <summary>
		/// Drum note-name cache for DrumInfo. All start at 0, so the first call scans.
		/// </summary>
		protected int m_iKeyNameMin, m_iKeyNameMax, m_iBankProgKeyNamePrevCache;

		private void ClearReferences()
		{
			m_lib = null;
			m_form = null;
		}
	}
}
