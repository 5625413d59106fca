using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AsBase;
using AsNative;
using IAddins;
using System.IO;
using Microsoft.Win32;

namespace astudio
{
	#region class SynthMgr
	public partial class SynthMgr
	{
		// Synth registry entries
		public static String SZ_MainSynth = "MainSynth";
		public static String SZ_MainBankProg = "MainBankProg";
		// Settings
		public static int CB_CHAN_MAP = AsK.CCH_PROG;
		public static int PORT_0 = 1;
		public static int SYNTH_0 = -1;
		// Idle thread defs
		public static int IDLE_THREAD_MAX = 25;
		// registry vars ast
		public static String SZ_ITP = "ast\\Options\\";
		public static String SZ_R1MidiIn  = SZ_ITP + "MidiIn1";
		public static String SZ_Remote		= SZ_ITP + "Rmtx";	// take care: SZ_Remote length used
		public static String SZ_DupWaveIn = SZ_ITP + "DupWaveIn";
		public static String SZ_DupWaveOut = SZ_ITP + "DupWaveOut";
		public static String SZ_DupMidiIn = SZ_ITP + "DupMidiIn";
		public static String SZ_DupMidiOut = SZ_ITP + "DupMidiOut";
		public static String SZ_DupDX = SZ_ITP + "DupDX";	
		public static String SZ_DupFlags = SZ_ITP + "DupFlags";
		public static String SZ_vkLow = SZ_ITP + "KybdRangeLow";
		public static String SZ_vkHigh = SZ_ITP + "KybdRangeHigh";
		// Microsoft GS Wavetable Synth class name
		public static String SZ_MsftGsWavetableSwSynth1 = "Microsoft GS Wavetable Sw Synth";
		// classname in registry is different from above
		public static String SZ_MsftGsWavetableSwSynth2 = "Microsoft GS Wavetable SW Synth";
	
		public static int DEVKIND_WaveIn = 0;
		public static int DEVKIND_WaveOut = 1;
		public static int DEVKIND_MidiIn = 2;
		public static int DEVKIND_MidiOut = 3;
		
		// duplex wave test tone defs
		public static int MSEC_SWIPE_DUR = 2500;
		
		// MakeMidiMsg  times
		public static int MSEC_PlayNote = 1234;
	
		public static int g_lVolMonitor = 90;
	
		public static bool m_fDuplexFreeze = false;		// true-->freeze duplex processing
		
		public static int FILLMIDIPORTFLAGS_IncludeNone = 0x00;
		public static int FILLMIDIPORTFLAGS_IncludeAll = 0x01;
		public static int FILLMIDIPORTFLAGS_AllDevices = 0x02;
		public static int FILLMIDIPORTFLAGS_IncludeMapper = 0x04;
		public static int FILLMIDIPORTFLAGS_IncludeVstI = 0x08;
		public static int FILLMIDIPORTFLAGS_IncludeRewire = 0x10;
		
		// MidiIn chan-selects
		public static int ENABLE_ALL_MIDI_IN_PORTS = -1;// used with ActiveMidiIn
		
		// for AptCCP_Convert
		public static int REQ_MIDI_IN_Record =  0x0001;	// record to current ime index
			
		// enum valid for 0-16
		public static String[] g_rgNameOfCtrl =
		{
		"?",					// 0
		"ModWheel",				// MODWHEEL = 0x01   
		"Breath",				// BREATH = 0x02		 
		"?",					// CONTROLLER_3
		"FootPedal",			// FOOTPEDAL = 0x04	  
		"Tempo",				// TEMPO
		"MainVolume",			// MAINVOLUME = 0x07
		"Balance",				// BALANCE = 0x08		
		"?",					// CONTROLLER_9		   
		"Pan",					// PAN = 0x0A		
		"Expression",			// EXPRESSION = 0x0B	
		"PitchBend",			// PITCHBEND = 0x0C	  
		"ControllerRetrigger",	// TRIGGER_CONTROLLER = 0x0D	
		"TriggerChannelPressure",	// TRIGGER_CHANNEL_PRESSURE = 0x0E	
		"TriggerPolyPressure",		// TRIGGER_POLY_PRESSURE = 0x0F	
		"TriggerPitchBend",			// TRIGGER_PITCH_BEND = 0x10		
		"?", "?", "?", "?"			// 16-19, named by Init
		};
		
		// enum valid for 64-88
		public static String[] g_rgNameOfCtrl64 =
		{
		"?",						// 0
		"?",					// 64-CONTROL_64 = 0x40	
		"?",					// 65 CONTROL_65 = 0x41	
		"?",					// 66
		"?",					// 67
		"?",					// 68
		"?",					// 69
		"?",					// 70
		"SoundVariation",		// 71
		"ResonanceTimbre",		// 72
		"ContactTimbre",		// 73
		"?",					// 74
		"?",					// 75
		"?",					// 76
		"?",					// 77
		"?",					// 78
		"?",					// 79
		"?",					// 80
		"?",					// 81
		"?",					// 82
		"?",					// 83
		"?",					// 84
		"?",					// 85
		"?",					// 86
		"?",					// 87
		"?",					// 88
		"ReverbDepth",			// CONTROL_91 = 0x5B
		"?",					// 92
		"ChorusDepth",			// CONTROL_93 = 0x5D
		"DetuneDepth",			// CONTROL_94 = 0x5E
		"?",					// 95
		"NRPN_MSB",				// CONTROL_NRPN_MSB = 0x63,
		"NRPN_LSB"				// CONTROL_NRPN_LSB = 0x62,	
		};
		
		
		// Master Control defs
		// enum valid for 120-127.
		public static String[] g_rgNameOfCtrl120 =
		{
		"0",					// CONTROL_120 = 0x78,	
		"1",					// CONTROL_121 = 0x79,	
		"AllNotesOff",			// CONTROL_122 = 0x7A,	
		"OmniOff",				// CONTROL_123 = 0x7B,	
		"OmniOn",				// CONTROL_124 = 0x7C,	
		"MonoOn",				// CONTROL_125 = 0x7D,	
		"PolyOn",				// CONTROL_126 = 0x7E,	
		"DrumsOn"				// CONTROL_127 = 0x7F	
		};
		
		
		public static int C_SYNTHCLASSES_MAX = 100;		// 0 -> 99
		
		// values for SetDuplexFlags
		public static int DUPLEX_INIT = 0x0001;
		public static int DUPLEX_CHANGE = 0x0002;
		
		public static int SetMidiHandler_Force = 0x0001;
		public static int SetMidiHandler_Transition = 0x0002;
		public static int C_DRUMS = 2;

	
		static AsNative.MidiInPort[] m_rgPortIn = null;
		
		// fixed data
		static MidiOutPortType[] m_rgPortOut;		// ports
		static SynthClass[] m_rgSynthClass = new SynthClass[15];	// setup data for synths
		static SynthInstance[] m_rgSynthInst;	// synth instances
	
		// file data resources
		static String[] m_rgFamily = new String[16];		// drum kit stuff
		static String[] m_rgGmPatchName = new String[128];
		static patchFamilyValues[] m_rgGmPatchFamily;
		static short[] m_mpDrumNote;
	
		
		static int FAMILY_COUNT = 16;
		
		// runtime setting variables 
		static int m_cSynthClasses = 0;	// how many classes are associated
	 	static int		m_cPortsOut;
		static int		m_cSynths;
		static int m_ubSynths;				// upper bound so MIDI In port can add synth instance
		static int		m_cMidiInDevices;
		static int		m_cMidiOutDevices;
		static int m_cNonMapperMidiOutDevices;	// excludes any MSMapper
		static int	m_iDevMidiInDefault;	//device midiin different each startup
		
		static  bool m_fDontReportMidiOutInUseAgain;	// true if stuck by in-use err
		static  bool m_fDontReportMidiInIsInUseAgain;	// true if stuck by in-use err
	
		// flags
		static bool	m_fHandleMidiEvent1OnStack;	// true if called recursive
		static bool	m_fInvalidateMidiHandler;	// true if can invalidate
			
		// constants
		static int MIDI_Uninitialized = -1;	// init under WM_INIT
		static int MIDI_Enabled = 0;
		static int MIDI_Disabled = 1;
		
		static int m_iMidiState = MIDI_Uninitialized;
		static midiStatus m_iMidiStatePrev;
	
		static bool m_fUserEnableMidiEcho;
		static bool m_fIgnoreMidiEvents = false;		// if true, ignore in HandleMidiEvent
		
		static bool m_fWaitingForEchoedNoteOff;
		
		static bool m_fCanEchoToActiveTracksSynthPrev;
		
		static int m_iMidiHandlerDefault;	// default state of 2nd handler
		static int m_iMidiHandler;

		// flags 
		static int MM_MICROSOFT    = 0;
		static int MM_WAVE_MAPPER  = 1; 
	
		// 1-based device indexes
		static int WAVE_MAPPER = 0;
		static int MIDI_MAPPER = 0;
		
		static int m_iChanActiveTrack;	// change only with ResyncPort
		static int m_iPortActiveTrack;	// used by transmit tracks only
		
		// handle recursion
		static bool m_fInDynSetChanBankProg = false;
		
		static bool	m_fSynced = false;
		static bool m_fInSetMidiHandler;
		
		static String m_strDevNameMidiInUse;	// remembers midiin name from last exit so intervening Sync doesn't repick.
		
		// array of human names indexed by MidiItem.iAction
		static String[] m_rgMidiMacroActionName = new String[10];
		static int[] m_rgevmaskMidiMacro = new int[10];		// events upon which macro may be triggered
		
		static int m_iNoteKybdMin;
		static int m_iNoteKybdMax;
		static String	SZ_PortEcho = "MidiOutPortEcho";
		static String SZ_ChanEcho = "ChanEcho";
	
		static int	m_flagsDuplex;	// mask of DTX_flags; synth layer only
		static int	m_iSynthDefault;	// combobox comm index of last selection
		static int	m_iBankProgDefault;	// isn't always valid
		
		static int m_iMidiOutPortEcho = -1;	// port to receive kybd events INTEGER
		static int m_iChanEcho = -1;
		
		static bool m_fTurnToCatalog;	// on import, decide whether to start on catalog
		
		// Player Piano Variables
		static bool m_fEnablePlayerPianoEvents = false;
		static int m_iTrackPlayerPiano;

		// keyboard display window
		static DlgKybdSplit m_pdlgKybdSplit;
		
		public static int PortCount()
		{
			return m_cPortsOut;
		}
		
		public static int SynthCount()
		{
			return m_cSynths;
		}
		
		public static int MidiInDeviceCount()
		{
			return m_cMidiInDevices;
		}
		
		public static int MidiOutDeviceCount()
		{
			return m_cMidiOutDevices;
		}
		
		public static int SynthClassCount()
		{
			return m_cSynthClasses;
		}
	
		public static int MidiOutNonMapperDeviceCount()
		{
			return m_cNonMapperMidiOutDevices;
		}
	
		public static int GetLightedKybdEchoMidiOutPort() // index of port into port array
		{
			return m_iMidiOutPortEcho;							// private value caches
		}
		
		public static int GetLightedKybdEchoChan()
		{
			return m_iChanEcho;							// private value caches
		}
		
		public static int GetDefaultBankProg()
		{
			return m_iBankProgDefault;
		}
		
		public static int MidiHandler()
		{
			return m_iMidiHandler;
		}
			
		public static bool CanEchoToActiveTracksSynthFast()
		{
			return (m_iChanActiveTrack != -1);
		}
		
		public static void GetKybdRange(ref int iNoteMin, ref int iNoteMax)
		{
			iNoteMin = m_iNoteKybdMin;
			iNoteMax = m_iNoteKybdMax;
		}
		
		public static bool InKybdRange(int iNote)
		{
			return (iNote >= m_iNoteKybdMin && iNote <= m_iNoteKybdMax);
		}
		
		public static bool IsMidiOutEnabled()
		{
			return m_cPortsOut > 0;
		}
		
		// Preference settings
		public static bool IgnoreMidiEvents
		{
			[return: MarshalAs(UnmanagedType.U1)] 
			get
			{
				return m_fIgnoreMidiEvents;
			}
			[param: MarshalAs(UnmanagedType.U1)] 
			set
			{
				LogUtil1.LogEntryCoded(139,98765,value);	// IgnoreMidiEvents
				m_fIgnoreMidiEvents = value;
			}
		}
	
	
		
		#region init
		public static void Init()
		{
			Profile.FuncEnter(23);
			
			// Grows the port table to 11 slots; an existing array keeps its first entries, a null
			// one becomes 11 empty entries.
			System.Array.Resize(ref m_rgPortOut, 11);
			m_iSynthDefault = -1;	// default may not be known so don't save
			m_iBankProgDefault = -1;
	
			m_strDevNameMidiInUse = RegUtilAs.GetRegSetting(SZ_R1MidiIn);
	
			SyncMode.Init();	// ...determine the sync mode and set up appropriately
			
			int i;
			// Fills the 16 drum family names from resources 800-815.
			for (i = 0; i < 16; i++)
			m_rgFamily[i] = RsrcUtl.StringRsrc0(800+i);
	
			int iPatch;
			// The 128 GM patch names come from resources 820-947, one per program number 0-127.
			for (iPatch = 0; iPatch < 128; iPatch++)
				m_rgGmPatchName[iPatch] = RsrcUtl.StringRsrc0(820+iPatch);
			// The GM drums are notes 35 to 81, named by resources 950-996.
			C_DRUMS = 81 - 35 + 1;
			m_mpDrumNote = new short[C_DRUMS];
			for (i = 0; i < C_DRUMS; i++)
				m_mpDrumNote[i] = (short)(35 + i);
			
			int j;
			for (j = 0; j <= 8; j++)
				g_rgNameOfCtrl[j] = RsrcUtl.StringRsrc0(1000+j);
		
			// Indexes 10-13 take resources 1009-1012, so each resource number is 999 plus the
			// index, not 1000 plus the index as in the loop above.
			for (j = 10; j <= 13; j++)
				g_rgNameOfCtrl[j] = RsrcUtl.StringRsrc0(999+j);
		
			for (j = 16; j <= 19; j++)
				g_rgNameOfCtrl[j] = RsrcUtl.StringRsrc0(999+j);
		
			int iControl;
			int iOffset = 0;
			// Six entries, indexes 0-5, from resources 1019-1024.
			for (iOffset = 0, j = 6; j > 0; j--)
			{
				g_rgNameOfCtrl64[iOffset] = RsrcUtl.StringRsrc0(1019 + iOffset);
				iOffset++;
			}
			
			// Indexes 7-10 take resources 1025-1028, which continue from the loop above with index
			// 6 skipped.
			iOffset = 7;
			for (j = 4; j > 0; j--)
			{
				g_rgNameOfCtrl64[iOffset] = RsrcUtl.StringRsrc0(1018 + iOffset);
				iOffset++;
			}
			g_rgNameOfCtrl64[20] = RsrcUtl.StringRsrc0(1033);
			
			// Indexes 27-31 take resources 1034-1038 (1007 plus the index). Index 31 is past the
			// 30-entry initializer of g_rgNameOfCtrl64.
			for(iControl=27,j=5; j>0; j--)
			{
				g_rgNameOfCtrl64[iControl] = RsrcUtl.StringRsrc0(1007 + iControl);
				iControl++;
			}
	
	
			for(j=0; j<8; j++)
				g_rgNameOfCtrl120[j] = RsrcUtl.StringRsrc0(1039+j);
	
	
			// The low key defaults to note 21 when nothing is saved. The high key falls back to
			// AsK.KYBD_DEFAULT_HIGH_NOTE.
			SetKybdRange(RegUtilAs.GetRegSettingLong(SZ_vkLow, 21), RegUtilAs.GetRegSettingLong(SZ_vkHigh, AsK.KYBD_DEFAULT_HIGH_NOTE));
	
			// active keys port
			ResyncPort(-1, -1);
			
			m_fUserEnableMidiEcho = RegUtilAs.TestRegBit(169);	// SetLightKybdEchoState
			// set up labels for converted macro actions
			m_rgMidiMacroActionName[0] = RsrcUtl.StringRsrc0(285);
			m_rgMidiMacroActionName[1] = RsrcUtl.StringRsrc0(289);
			m_rgMidiMacroActionName[2] = RsrcUtl.StringRsrc0(284);
			m_rgMidiMacroActionName[3] = RsrcUtl.StringRsrc0(290);
			m_rgMidiMacroActionName[4] = "Backspace";
			m_rgMidiMacroActionName[5] = "Delete";
			m_rgMidiMacroActionName[6] = "Step";
			m_rgMidiMacroActionName[7] = "Master Volume";
			m_rgMidiMacroActionName[8] = "Start Play";
			m_rgMidiMacroActionName[9] = "Stop";
	
			int iMidiMacro;
		
			// Each of the 10 macro slots has a saved event mask stored under the key SZ_Remote
			// plus its digit, for example "Rmtx3".
			for (iMidiMacro = 0; iMidiMacro < 10; iMidiMacro++)
			{
				String s = RegUtilAs.GetRegSetting(SZ_Remote + Convert.ToString(iMidiMacro).Trim());
				// A stored "0" is rewritten as empty in the registry, so the slot counts as unset
				// from now on.
				if (s == "0")
				{
					RegUtilAs.SetRegSetting(SZ_Remote + Convert.ToString(iMidiMacro).Trim(), "");
					s = "";
				}
				if (!string.IsNullOrEmpty(s))
				{
					// The mask is parsed as hexadecimal. For example, "1F" gives 31. Text that is
					// not hex, or a value above 0x7FFF, throws here.
					m_rgevmaskMidiMacro[iMidiMacro] = Convert.ToInt16(s,16);
				}
			}
		
			CountMidiInOutDevs();	// count number of device
			Profile.FuncExit(23);
			return;
		}
		
		public static void Term()
		{
			CloseMidiInOutDevs(false);
		}
	
		// Methods for handling synths and ports
		public static void LoadDeviceSettings()
		{
			// read prefs per registry and setup outgoing message ports: may create synthesizers
			RegUtilAs1.LoadDeviceSettingsFromRegistry();
			int iPort;
			int iSynth;
			
			// active port of midi out to receive kybd events, active keys
			String str = RegUtilAs.GetRegSetting(SZ_PortEcho);
			// A saved echo port name that no longer matches a port is cleared in the registry, so
			// a stale name is not tried again.
			m_iMidiOutPortEcho = PortOfName(str, true);
			if (m_iMidiOutPortEcho < 0)
				str = "";
			RegUtilAs.SetRegSetting(SZ_PortEcho, str);
	
			m_iChanEcho = RegUtilAs.GetRegSettingLong(SZ_ChanEcho, -1);
	
			// With no ports loaded from preferences, one port is added for the default MIDI out
			// device. This way at least one output exists when the PC has a device.
			if (m_cPortsOut == 0)
			{
				int iDevMidiOut = DefaultMidiOutPort();
				if (iDevMidiOut == -1)
				{
					LogUtil1.LogEntryCoded(1); // This PC has no MIDI output device
				}
				else
				{
					iPort = PortAdd1(iDevMidiOut, null, -1, false);
					if (MightMidiOutDevConflictWithAsioOrDirectX(iDevMidiOut))
						SetPortFlag(iPort, 2048, true);	// acquire problem
				}
			}
			
			// A port without any synth could not play. A General MIDI synth instance is added, as
			// long as that class is registered.
			if (m_cSynths == 0 && m_cPortsOut > 0)
			{	// We must add a default synth.
				int iClass = IClassOfProgId(AsK.STR_PROGID_GENMIDI);
				if (iClass != -1)
				{
					String strEmpty = "";
					iSynth = SynthAddInstance(iClass, strEmpty, 0, strEmpty);
				}
			}
	
			// now load the keyboard->chan map
			InitChanMap();
		}
		
		public static void AddPortsForAllMidiOutDevs()
		{
			int iPort;
			int iClass;
			// When registry bit 88 is set and port 0 is already bound to a real device, no further
			// devices are added.
			if (RegUtilAs.TestRegBit(88) && 0 < m_cPortsOut && m_rgPortOut[0].iDevMidiOut != -1)
			{
				// don't add any new midi out devices
				return;
			}
	
			Profile.FuncEnter(117);
			
			int iDevMidiOut;
			int hr = 0;
			// The loop only ends on the break when the driver returns an error for a device id.
			// The device id given to the driver is one less than the loop index.
			for (iDevMidiOut = 0; iDevMidiOut >= 0; iDevMidiOut++)
			{
				int iType;
				hr = g.Midi.DevPropOutInt((short)(iDevMidiOut-1),(short)4, out iType);
				if (hr != 0)
				{
					break;
				}
				// The MIDI mapper and the wave mapper are skipped, so only real devices get ports.
				if (iType == 5)	// MOD_MAPPER
				{
					continue;
				}
				if (MidiDeviceIsWaveMapper(iDevMidiOut))
				{
					continue;
				}
				
				if (PortOfDevice(iDevMidiOut) == -1)
				{
					// Only add a device if we're allowing disconnected devices or if there are no ports - to ensure at least one port exists.
					if (AddinMgr.g_handlerMidiMgr != null || 0 == m_cPortsOut)
					{
						LogUtil1.LogEntryCoded(188,2,iDevMidiOut);	// AddPortsForAllMidiOutDevs
						
						int iPortAdded = PortAdd1(iDevMidiOut, null, -1, false);
						if (MightMidiOutDevConflictWithAsioOrDirectX(iDevMidiOut))
							SetPortFlag(iPortAdded, 2048, true);	// acquire problem
						
						// PortAdd1 can fail with a negative index. Its synths are loaded only on
						// success. The flag call above runs before this check, so it can receive a
						// negative port.
						if (iPortAdded >= 0)
						{
							RegUtilAs1.LoadSynthsForPort(PortName(iPortAdded)); //...and load its synth objects
						}
					}
				}
			
				// Create a synth on this port if it is an internal synth without any synth.
				int iPortOfMidiOutDev = PortOfDevice(iDevMidiOut);
				if (iPortOfMidiOutDev >= 0)	// port exists
				{
					
					// Runs for both new and existing ports, so every internal synth port ends up
					// with a synth. The synth is named "class - port".
					if (PortIsInternalSynth(iPortOfMidiOutDev))	// port is an internal synth
					{
						if (SynthsOfPort(iPortOfMidiOutDev) == 0)	// port doesn't have any synth
						{
							iClass = IClassOfProgId(AsK.STR_PROGID_GENMIDI);
							if (iClass != -1)
							{
								SynthAddInstance(iClass, SynthClassName(iClass) + " - " + PortName(iPortOfMidiOutDev), iPortOfMidiOutDev, "");
							}
						}
					}
				}
			}
			// 0x80041015 means a bad device id, which is the normal end of the enumeration. Any
			// other result is logged as an error.
			if (hr != unchecked((int)0x80041015))	// bad device id
			{
				LogUtil1.LogEntryCoded(188,1,hr);	// AddPortsForAllMidiOutDevs
			}
			Profile.FuncExit(117);
		}
		
		public static void LogSynth(int iSynth)
		{
			String strisvsti = "";
			if (SynthIsSfont(iSynth))
				strisvsti = strisvsti + " SFont";
			if (iSynth == m_iSynthDefault)
				strisvsti = strisvsti  + " (default)";
			if (DXUtil.SynthIsVsti(iSynth))
			{
				if (DXUtil.SynthIsVstiFX(iSynth))
				{
					strisvsti = strisvsti + " VstiFX(";
					IVstEffect pvst;
					pvst = VstOfPort(PortOfSynth(iSynth));
					if (pvst != null)
					{
						int iSynthFirst;
						iSynthFirst = ISynthFirstOfPort(PortOfVst(pvst));
						strisvsti = strisvsti + "s" + Convert.ToString(iSynthFirst) + ", p" + Convert.ToString(PortOfVst(pvst)) + ")";
					}
				}
				else
				{
					strisvsti = strisvsti + " VstiSynth";
				}
			}
			if (RewireUtil.SynthIsRewireDev(iSynth))
				strisvsti = strisvsti  + " ReWire";
			
			// An index that is out of range logs port -1, class -1 and an empty path, rather than
			// throwing.
			int		iPort = iSynth != -1  &&  iSynth < m_cSynths ? m_rgSynthInst[iSynth].iPort : -1;
			int		iClass = iSynth >= 0  &&  iSynth < m_cSynths ? m_rgSynthInst[iSynth].iClass : -1;
			String	path = iSynth >= 0  &&  iSynth < m_cSynths ? m_rgSynthInst[iSynth].synth.Path : "";
			
			LogUtil1.LogEntryCoded(190, iSynth, GetSynthName(iSynth), path, iClass, iPort, strisvsti);	// LogSynth
		}
		
		public static void LogMidiHardware()
		{
			int hr;
			int n;
			int iMixer;
			String str = null;
	
			if (Profile.IsLoggingActive() && g.Midi != null)
			{
				// mixer devices
				if (!MxlineUtil.IsDisabled())
				{
					int iMixerDev = 0;
					// The mixer line code puts type 0x14 in bits 16-23 and the device in bits
					// 8-15. For example, device 1 gives 0x140100.
					iMixer = ((iMixerDev | 0x1400) << (int)8);
					String strMixer = MxlineUtil.MixerDevName(iMixerDev);
					if (!string.IsNullOrEmpty(strMixer))
					{
						// The walk stops on an empty name or on the "none" name, whichever comes
						// first.
						while (strMixer != PageMgr.g_szNone)
						{
							LogUtil1.LogEntryCoded(212,AsBase.StrUtl.HexStr(iMixer), strMixer);	// MidiLogHardware
							iMixerDev++;
							iMixer = ((iMixerDev | 0x1400) << (int)8);
							strMixer = MxlineUtil.MixerDevName(iMixerDev);
							if (string.IsNullOrEmpty(strMixer))
								break;
						}
					}
				}

				// midi in
				n = 0;
				hr = g.Midi.DevPropInStr((short)0,(short)0, out str);
				if (hr == 0)
				{
					short iMidiIn;
					for (iMidiIn = 0; ; )
					{
						// MIDI In lines use type 0x12. For example, device 2 gives 0x120200.
						iMixer = ((n | 0x1200) << (int)8);	// indicates a mixer line
						LogUtil1.LogEntryCoded(212,AsBase.StrUtl.HexStr(iMixer), str);	// MidiLogHardware
						
						int iChannel = 1;
						do
						{
							int iVal;
							hr = g.Midi.DevPropInInt(iMidiIn, (short)iChannel, out iVal);
							// Clears the low byte and bit 20, then places property index 1-8 in
							// the low byte.
							iMixer = (iMixer & ~0x1000FF) | iChannel;
							if (hr == 0)
							{
								str = Convert.ToString(iVal);
							}
							else if (hr == unchecked((int)0x8004100E) && (iChannel >= 4 && iChannel <= 7))
							{
								str = "n.a.";
								iMixer |= 0x0100000;
							}
							else
							{
								str = "Err:" + Convert.ToString(hr,16);
								iMixer |= 0x0100000;
							}
							LogUtil1.LogEntryCoded(212,AsBase.StrUtl.HexStr(iMixer), str);	// MidiLogHardware
							iChannel++;
						} while (iChannel <= 8);
						
						if (!MxlineUtil.IsDisabled() && Wvm.g_rgWave != null && Wvm.g_rgWave[0] != null)
						{
							short iMixerDevid;
							hr = Wvm.g_rgWave[0].MixerDevid((short)0, iMidiIn, out iMixerDevid);	// midi in volume control
							if (hr != 0)
								iMixerDevid = -1;
							// Clears bits 1, 2 and 4-7 of the low byte and sets the low byte to 9
							// and bit 20. This marks the volume control line.
							LogUtil1.LogEntryCoded(212,AsBase.StrUtl.HexStr((iMixer & (~0xF6) | 0x100009)), MxlineUtil.MixerDevName(iMixerDevid));
						}
	
						n++;
						// Device n+1 is probed next, and the first error ends the list.
						hr = g.Midi.DevPropInStr(iMidiIn = (short)(n),(short)0, out str);
						if(hr != 0)
							break;
					}
				}
				
	
				// midi out
				int iMidiOut = 0;
				// Logs devices from 0 upward until LogMidiOutDev returns false. The device with
				// the driver's first id is never logged this way.
				if (LogMidiOutDev(0))
				{
					do
						iMidiOut++;
					while (LogMidiOutDev(iMidiOut));
				}
			}
		}
	
		// synth & port enumeration logging
		public static void LogSynths()
		{
			if (Profile.IsLoggingActive() == false)
				return;
	
			if (RegUtilAs.TestRegBit(88))
				LogUtil.LogEntry("1MidiOutDev");
				
			int iClass;
			
			for (iClass = 0; iClass < m_cSynthClasses; iClass++)
			{
				String strClassname;
				// Always true inside this loop, so strClassname always comes from the class table.
				if (iClass >= 0)
					strClassname = m_rgSynthClass[iClass].strClassname;
				else
					strClassname = null;
					
				LogUtil1.LogEntryCoded(189,iClass,strClassname, m_rgSynthClass[iClass].flags,  m_rgSynthClass[iClass].progId);	// LogSynths
			}
			
			int iSynth;
			for (iSynth = 0; iSynth < m_cSynths; iSynth++)
				LogSynth(iSynth);
	
			int iPort;
			for (iPort = 0; iPort < m_cPortsOut; iPort++)
				LogPort(iPort);
		}
		
		public static void LogPort(int iPort)
		{
			int iDevMidiOut = iPort >= 0  &&  iPort < m_cPortsOut ? m_rgPortOut[iPort].iDevMidiOut : -1;
			String str = "";
			if (!DXUtil.PortIsVstI(iPort))
				str = str + " dev=" + Convert.ToString(iDevMidiOut) + " n=" + PortName(iPort);
			else
			{
				IVstEffect pvst = iPort >= 0  &&  iPort < m_cPortsOut ? m_rgPortOut[iPort].pvst : null;
				if (pvst != null)
				{
					String strVsti = pvst.Name;
					String strKind;
					if (DXUtil.PortIsVstiFX(iPort))
						strKind = "FX";
					else
						strKind = "Synth";
					int iSynthFirst = ISynthFirstOfPort(PortOfVst(pvst));
					str = str + " VSTi n:" + strVsti + " s:" + Convert.ToString(iSynthFirst) + " p:" + Convert.ToString(PortOfVst(pvst)) + strKind;
				}
			}
			
			LogUtil1.LogEntryCoded(191,iPort,m_rgPortOut[iPort].flags,str);	// LogPorts
		}
		
		public static bool LogMidiOutDev(int iDevMidiOut)
		{
			int hr;
			int next, iMixer;
			uint iVal;
			short iMixerDevid;
			String str = null;
			bool fLogging;
			hr = 0;
			unchecked
			{
				// Profile flag 2 simulates a PC with no MIDI devices: the result is treated as a
				// bad device id, so nothing is logged.
				if (Profile.TestFlag(2))	// no midi devices
				{
					hr = (int)0x80041015;	// bad device id
				}
				else if (iDevMidiOut >= 0)
				{
					hr = g.Midi.DevPropOutStr((short)(iDevMidiOut-1),(short)0, out str);
				}
				else
				{
					str = PageMgr.g_szNone;
				}
			}
			
			if (hr != 0)
				return false;
			
			fLogging = Profile.IsLoggingActive();
			// Logging is turned off and later restored around the entries below. Every return
			// after this point must restore fLogging.
			Profile.SetLoggingActive(false);
			
			int iTypeMixerMidi = 0x13;
			// MIDI Out lines use type 0x13. For example, device 3 gives 0x130300.
			iMixer = ((iDevMidiOut | (iTypeMixerMidi << (int)8)) << (int)8);	// indicates a mixer line

			LogUtil1.LogEntryCoded(212,AsBase.StrUtl.HexStr(iMixer), str);	// LogMidiOutDev		
			int iChannel = 1;
			do
			{
				if (iDevMidiOut < 0)
					iVal = 0;
				else
				{
					int prop_out_iVal;
					g.Midi.DevPropOutInt((short)(iDevMidiOut-1),(short)iChannel, out prop_out_iVal);
					iVal = (uint) prop_out_iVal;
				}
				iMixer = (iMixer & ~0x1000FF) | iChannel;
				LogUtil1.LogEntryCoded(212,AsBase.StrUtl.HexStr(iMixer), (int)iVal);	// LogMidiOutDev
				iChannel++;
			} while (iChannel <= 8);
			
			if (Wvm.g_rgWave != null  &&  !MxlineUtil.IsDisabled()  &&  Wvm.g_rgWave[0] != null)
			{
				hr = Wvm.g_rgWave[0].MixerDevid((short)1, (short)iDevMidiOut, out iMixerDevid);	// midi out volume control
				if (hr != 0)
					iMixerDevid = -1;

				int int_iMixerDevid = iMixerDevid;
				LogUtil1.LogEntryCoded(212,AsBase.StrUtl.HexStr((iMixer & (~0xF6) | 0x100009)), MxlineUtil.MixerDevName(int_iMixerDevid));	// LogMidiOutDev
			}
			Profile.SetLoggingActive(fLogging);
			return true;
		}
		
		public static int PortOfSynth(int iSynth)
		{
			if (iSynth != -1 && iSynth < m_cSynths) 
				return m_rgSynthInst[iSynth].iPort; 
			return -1;
		}
		
		
		// ------------
		// Does not update device
		public static void SetDefaultSynth(int iSynth)
		{
			if (m_iSynthDefault != iSynth)
			{
				String str;
				if (iSynth != -1)
					str = GetSynthName(iSynth);	// because synth label changes when reordered
				else 
					str = "";
				RegUtilAs.SetRegSetting(SZ_MainSynth, str);
				m_iSynthDefault = iSynth;
				
				unchecked
				{
					// A VSTi gets -1 as its default bank/program. Any other synth gets ~(-1),
					// which is 0, meaning bank 0, program 0. The registry is written only when the
					// value changes.
					int iBankProg = -1;
					if (!DXUtil.SynthIsVsti(iSynth))
					{
						iBankProg = ~iBankProg;
					}
					if (RegUtilAs.GetRegSettingLong(SZ_MainBankProg, 0) != iBankProg)
					{
						RegUtilAs.SetRegSettingLong(SZ_MainBankProg, iBankProg);
					}
					m_iBankProgDefault = iBankProg;
				}
			}
		}
		
		public static PatchLib SynthPatchLib(IAddins.ISynth synth) 
		{
			if(synth == null)
				return null;
	
	
			return CastUtilAs.PatchLibOfObj(synth.GetPatchLib());
		}
		
		public static PatchLib SynthPatchLib(int iSynth) 
		{
			ISynth synth = iSynth >= 0  &&  iSynth < m_cSynths ? m_rgSynthInst[iSynth].synth : null;
			return synth == null ? null : CastUtilAs.PatchLibOfObj(synth.GetPatchLib());
		}
			
		
		// called by InsertSeqFromFile
		public static bool UnbindTracksFromSynth(int iSynth)
		{
			int iPort;
			if (iSynth != -1 && iSynth < m_cSynths)
				iPort = m_rgSynthInst[iSynth].iPort;
			else
				iPort = -1;
			return UnbindTracksFromPort(iPort);
		}
	
		public static void BindUnboundTracksToSynths(int iSynthDefault)
		{
			if (iSynthDefault != -1)
			{
				// Starts after the hidden first track when g_fHideTrack1 is 1 (assuming a
				// bool-like 0/1). Runs over tracks numbered up to Count, starting from 1.
				int iTrack = SeqMgr.g_fHideTrack1+1;
				if (iTrack <= ((AsNative.ITracks)g.Tracks).Count())
				do 
				{
					int iPort = TrkUtil.TrackPort(iTrack);
					// Kind 2 is a sysex track and is never bound. Only tracks with port -1 get the
					// synth, so explicit assignments stay untouched.
					if (TrkUtil.TrackKind(iTrack) != 2 && iPort == -1)	// not a sysex track
					{
						// only tracks with no settings, even if PortNone
						TrkUtil.SetTrackSynthNoUpdate(iTrack, iSynthDefault);
					}
				}
				while(++iTrack <= ((AsNative.ITracks)g.Tracks).Count());
			}
		}
		
		public static ISynth SynthOfIndex(int iSynth)
		{
			return iSynth >= 0  &&  iSynth < m_cSynths ? m_rgSynthInst[iSynth].synth : null;
		}
		
		public static bool SynthIsSfont(int iSynth)
		{
			ISynth pSynth = iSynth >= 0  &&  iSynth < m_cSynths ? m_rgSynthInst[iSynth].synth : null;
			return pSynth == null ? false : pSynth.IsSfontSynth();
		}
		
		public static void RemoveSynth(int iSynth, bool fRemovePortIfVsti)
		{
			if (iSynth >= 0 && iSynth < m_cSynths)
			{
				int iPort = -1;
				
				// if VSTi or ReWire synth, remove the whole port also
				if (fRemovePortIfVsti)
				{
					// A VSTi or ReWire synth owns its port, so the port is remembered here and
					// removed after the synth.
					if (DXUtil.SynthIsVsti(iSynth) || RewireUtil.SynthIsRewireDev(iSynth))
					{
						iPort = PortOfSynth(iSynth);
					}
				}
				
				UnbindTracksFromSynth(iSynth);

				// The user is offered a chance to save the synth's data before its reference is
				// dropped.
				SynthQuerySave(m_rgSynthInst[iSynth].synth);
				
				
				// free synth
				m_rgSynthInst[iSynth].synth = null;

				
				// fill hole
				m_cSynths--;
				int i;
				// Later entries shift down one place, so every synth index above iSynth drops by
				// one. Callers that hold indexes must refresh them. The default synth is reset for
				// this reason.
				for (i = iSynth; i < m_cSynths; i++)
				{
					int iSrc = i+1;
					m_rgSynthInst[i] = m_rgSynthInst[iSrc];
					// The struct copy leaves the source also pointing at the synth, so that
					// reference is cleared.
					m_rgSynthInst[iSrc].synth = null;	// because of struct copy
				}
				m_rgSynthInst[m_cSynths].synth = null;
				m_iSynthDefault = -1;
			
				if (iPort != -1)
				{
					RemovePort(iPort, false);
				}
				// Channel map entries refer to synth indexes, so the map is rebuilt after the
				// shift.
				InitChanMap();
			}
		}
		
		public static int SynthIClass(int iSynth)
		{
			return iSynth >= 0  &&  iSynth < m_cSynths ?  m_rgSynthInst[iSynth].iClass : -1;
		}
		
		public static int SynthDrumChan(int iSynth)
		{
			return iSynth >= 0  &&  iSynth < m_cSynths ?  m_rgSynthInst[iSynth].synth.DrumChan : -1;
		}
		
		public static bool SynthPatchIsDrum(int iSynth, int iPatch)
		{
			return iSynth >= 0  &&  iSynth < m_cSynths ? m_rgSynthInst[iSynth].synth.PatchIsDrum(iPatch) : false;
		}
		
		public static bool SynthProgIsDrum(int iSynth, int iBankProg)
		{
			if (iSynth != -1 && iBankProg != -1)
			{
				int iPatch, iBank = 0, iProg = 0;
				TrkUtil.DecodeBankProg(iBankProg, ref iBank, ref iProg);
				iPatch = GetBankProgToPatch(iSynth, iBank, iProg);
				return SynthPatchIsDrum(iSynth, iPatch);
			}
			return false;
		}
		
		public static int SynthFirstDrumBankProg(int iSynth, int iBank)
		{
			int iBankProg = TrkUtil.BankProg(iBank, 0);
			int iProg = 0;
			int iPatch;
			
			int i;
			// Checks the 128 programs of bank iBank in order and returns the bank/program of the
			// first drum patch, or -1 when there is none.
			for (i = 0; i < 128; i++)
			{
				if (iSynth != -1  &&  iBankProg != -1)
				{
					int iBank2 = 0;
					TrkUtil.DecodeBankProg(iBankProg, ref iBank2, ref iProg);
					iPatch = iSynth >= 0  &&  iSynth < m_cSynths ? GetBankProgToPatch(m_rgSynthInst[iSynth].synth, iBank2, iProg) : -1;
					if (iSynth >= 0  &&  iSynth < m_cSynths  &&  m_rgSynthInst[iSynth].synth.PatchIsDrum(iPatch))
						return iBankProg;
				}
				// Walks by incrementing the encoded value. This assumes program numbers sit in the
				// low bits of BankProg.
				iBankProg++;
			}
			return -1;
		}
		
		public static int SynthFirstDrumBankProg(int iSynth)
		{
			if (iSynth != -1)
			{
				int iBank;
				int iBankProg;
				// A null or out-of-range synth gives a bank count of 0, so no bank is scanned and
				// the result is -1.
				for (iBank = 0; iBank < (iSynth >= 0  &&  iSynth < m_cSynths ? m_rgSynthInst[iSynth].synth.BankCount() : 0); iBank++)
				{
					iBankProg = SynthFirstDrumBankProg(iSynth, iBank);
					if (iBankProg != -1)
						return iBankProg;
				}
			}
			return -1;
		}
		
		public static bool SynthBankHasDrumProgOrChan(int iSynth, int iBank)
		{
			if (iSynth >= 0  &&  iSynth < m_cSynths)		// look at VSTi stuff
			{
				int iChanDrum = m_rgSynthInst[iSynth].synth.DrumChan;
				// A synth with a fixed drum channel counts as having drums in every bank.
				if (-1 != iChanDrum)
					return true; // has a chan assignment do by changing prog
			}
			return -1 != SynthFirstDrumBankProg(iSynth, iBank);
		}
		
		public static int SynthBankActive(int iSynth)
		{
			return iSynth >= 0  &&  iSynth < m_cSynths ? m_rgSynthInst[iSynth].synth.BankActive : -1;
		}
		
		public static int SynthBankNumOfBankProg(int iSynth, int iBankProg)
		{
			ISynth pSynth = iSynth >= 0  &&  iSynth < m_cSynths ? m_rgSynthInst[iSynth].synth : null;
			if (pSynth != null && iBankProg >= 0)
			{
				int iBank = 0, iProg = 0;
				TrkUtil.DecodeBankProg(iBankProg, ref iBank, ref iProg);
				// Only the bank part of the encoded value is used. The result is the synth's bank
				// number, not the bank index.
				return m_rgSynthInst[iSynth].synth.BankNum(iBank);
			}
			return 0;
		}
	
		public static  System.Windows.Forms.Form SynthGetPatchLibForm(int iSynth)
		{
			return iSynth >= 0  &&  iSynth < m_cSynths ? m_rgSynthInst[iSynth].synth.GetPatchLibForm() : null;
		}
		#endregion init
	}
	#endregion class SynthMgr
}
