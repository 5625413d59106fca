/*
 * Fills Windows Forms combo and list boxes with synth styles, banks, programs or patches, MIDI in
 * and out ports, synths and channels, where each item carries an integer item data value that
 * callers read back instead of the list position. Flag bitmasks add optional None, All or other
 * special entries and filters. The bank and program fillers make up to two passes, filtered first
 * and then unfiltered if the first pass kept nothing. Program lists can be sorted through an index
 * vector by QuickSort. Other methods pick a default MIDI out device, create a synth object from a
 * class progId, and pack MIDI macro bindings into ints that are kept in m_rgevmaskMidiMacro and
 * saved to the registry as hex.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using AsBase;
using AsNative;


namespace astudio
{
	public partial class SynthMgr
	{
		/// <summary>
		/// Items are grouped by voice with the short variant first, so the style code in the item
		/// data does not follow display order; for example "Treble" sits at index 3 with data 0.
		/// Callers must select and read by item data, not by index.
		/// </summary>
		public static void FillStyleCombo( ComboBox cb )
		{
			cb.Items.Clear();
			UiCtrl.CtrlAddItem( cb, "Percussion (short)",        26 );
			UiCtrl.CtrlAddItem( cb, "Percussion",                25 );
			UiCtrl.CtrlAddItem( cb, "Treble (short)",            13 );
			UiCtrl.CtrlAddItem( cb, "Treble",                     0 );
			UiCtrl.CtrlAddItem( cb, "Bass (short)",              14 );
			UiCtrl.CtrlAddItem( cb, "Bass",                       1 );
			UiCtrl.CtrlAddItem( cb, "Treble + Bass",              2 );
			UiCtrl.CtrlAddItem( cb, "2 Treble",                   3 );
			UiCtrl.CtrlAddItem( cb, "2 Bass",                     4 );
			UiCtrl.CtrlAddItem( cb, "2 High Treble",              5 );
			UiCtrl.CtrlAddItem( cb, "2 Low Bass",                 6 );
			UiCtrl.CtrlAddItem( cb, "Soprano (short)",           17 );
			UiCtrl.CtrlAddItem( cb, "Soprano",                    8 );
			UiCtrl.CtrlAddItem( cb, "Mezzo-Soprano (short)",     18 );
			UiCtrl.CtrlAddItem( cb, "Mezzo-Soprano",              9 );
			UiCtrl.CtrlAddItem( cb, "Alto (short)",              19 );
			UiCtrl.CtrlAddItem( cb, "Alto",                      10 );
			UiCtrl.CtrlAddItem( cb, "Tenor (short)",             20 );
			UiCtrl.CtrlAddItem( cb, "Tenor",                     11 );
			UiCtrl.CtrlAddItem( cb, "Tenor8 (short)",            22 );
			UiCtrl.CtrlAddItem( cb, "Tenor8",                    15 );
			UiCtrl.CtrlAddItem( cb, "Baritone (short)",          21 );
			UiCtrl.CtrlAddItem( cb, "Baritone",                  12 );
			UiCtrl.CtrlAddItem( cb, "Guitar (short)",            16 );
			UiCtrl.CtrlAddItem( cb, "Guitar",                     7 );
			UiCtrl.CtrlAddItem( cb, "Bass Guitar (short)",       24 );
			UiCtrl.CtrlAddItem( cb, "Bass Guitar",               23 );
		}

		//----------------------------------------------------------------------
		// fill the list of banks
		//
		//   IN flags
		//      1 = prepend None
		//      2 = drum banks only (a single percussive bank for SoundFont synths)
		//
		public static void FillBankList( System.Windows.Forms.ComboBox cb, int iSynth, int flags )
		{
			int     iBank;
			IAddins.ISynth synth;


			// None carries -1 so it cannot be confused with a real bank index, which starts at 0.
			cb.Items.Clear();
			if( ( flags & 1 ) != 0 )
				UiCtrl.CtrlAddItem( cb, PageMgr.g_szNone, -1 );

			// An out-of-range iSynth leaves a null synth, so the list ends up holding at most the
			// None item.
			if( iSynth >= 0 && iSynth < m_cSynths )
				synth = m_rgSynthInst[ iSynth ].synth;
			else
				synth = null;

			if( synth != null )
			{
				int   pass;
				bool  fEmpty;

				int   irf = flags & 2;
				// For a SoundFont synth in drum mode, one entry with data 0 stands for its
				// percussive bank instead of the bank list.
				if( irf != 0  &&  synth.IsSfontSynth() )
				{
					UiCtrl.CtrlAddItem( cb, "Percussive bank", 0 );
				}
				else
				{
					fEmpty = true;
					pass = 0;
					// Pass 1 keeps only banks for which SynthFirstDrumBankProg is not -1, but only
					// when drum mode is on. If nothing was added, fEmpty stays true and pass 2
					// adds every bank, because the test pass != 1 is then true. Example: with 3
					// banks and no drum programs, pass 2 lists all 3. With BankCount 0 the loop
					// stops when pass reaches 3.
					do
					{
						pass++;
						if( pass > 2 )
							break;

						for( iBank = 0; iBank < synth.BankCount(); iBank++ )
						{
							if( irf == 0  ||  pass != 1  ||  SynthFirstDrumBankProg( iSynth, iBank ) != -1 )
							{
								UiCtrl.CtrlAddItem( cb, GetBankName( synth, iBank ), iBank );
								fEmpty = false;
							}
						}
					}
					while( fEmpty );
				}
			}
		}

		//----------------------------------------------------------------------
		// fill the list of prog/patches
		//
		//   IN flags
		//      1 = prepend None
		//      2 = patches - fill with patches ( default = bank/prog )
		//      4 = sort
		//      8 = drums
		//      16 = display the program number only
		//
		//
		public static void FillProgList( ComboBox cb, int iSynth, int iBank, int flags, int iFamilyFilter )
		{
			// Passes null for the ListBox; FillProgList1 uses lb != null to decide which control
			// it fills.
			FillProgList1( null, cb, iSynth, iBank, flags, iFamilyFilter );
		}

		public static void FillProgList( ListBox lb, int iSynth, int iBank, int flags, int iFamilyFilter )
		{
			FillProgList1( lb, null, iSynth, iBank, flags, iFamilyFilter );
		}

		/// <summary>
		/// Collects names into three parallel arrays: rgName holds the name, rgi holds the order
		/// index and rgiBankProg holds the program or patch number. It then optionally sorts rgi
		/// and adds the items in rgi order. Item data is the patch number in patch mode, otherwise
		/// TrkUtil.BankProg of the bank and program.
		/// </summary>
		public static void FillProgList1( ListBox lb, ComboBox cb, int iSynth, int iBank, int flags, int iFamilyFilter )
		{
			int     iProg, n;
			int     iItem;
			int     cName;
			int     iPass;
			string  name;
			string[]  rgName = null;        // "original" order
			int[]     rgi    = null;      // sorted order
			int[]      rgiBankProg = null;
			int          cbankprog;


			cName           = 0;

			if( lb != null )
			{
				UiCtrl.ListClear( lb );
				if( iSynth < 0 || iSynth >= m_cSynths )
				{
					// An invalid synth disables the control and jumps past HourGlass, so the
					// hourglass is never turned on without being turned off again.
					lb.Enabled = false;
					goto L_Ex;
				}
			}
			else
			{
				UiCtrl.ListClear( cb );
				if( iSynth >= 0 && iSynth < m_cSynths )
				{
					//
					// ok
					//
				}
				else
				{
					cb.Enabled = false;
					goto L_Ex;
				}
			}

			// Paired with HourGlass(false) near the end; both are reached only for a valid synth.
			PageMgr.HourGlass( true );

			// A bank of -1 means the synth's currently active bank.
			if( iBank == -1 )
				iBank = m_rgSynthInst[ iSynth ].synth.BankActive;

			int irfPatches = flags & 2;
			// Patch mode sizes the arrays by the synth's patch count; bank/program mode uses the
			// 128 MIDI programs of one bank.
			if( irfPatches != 0 )
			{
				cbankprog = PatchCount( iSynth );
			}
			else
				cbankprog = 128;

			// A patch count of 0 leaves the arrays null; the fill loop then runs no iterations and
			// both passes keep nothing, so only a None item can appear.
			if( cbankprog > 0 )
			{
				rgiBankProg = new int[ cbankprog ];
				rgName = new string[ cbankprog ];
				rgi = new int[ cbankprog ];
			}


			//
			// fill arrays, order of array := order of Synth note definition
			//
			iItem = 0;
			// Pass 1 applies the drum filter from flag 8. Pass 2 runs only when pass 1 kept
			// nothing, and it skips the drum test because that test checks iPass == 1; the family
			// filter applies in both passes. Example: drums requested but no drum patches, so pass
			// 2 lists every patch in the family.
			iPass = 0;
			do
			{
				iPass++;
				if( iPass > 2 )
					break;

				for( iProg = 0; iProg < cbankprog; iProg++ )
				{
					if( irfPatches != 0 )
					{
						if( ( flags & 8 ) != 0  &&  iPass == 1 )
							if( !SynthPatchIsDrum( iSynth, iProg ) )
								goto L_NextProg;

						switch( iFamilyFilter )
						{
						// Filter values 0 and 16 accept every family; any other value keeps only
						// patches whose GetPatchFamily equals it.
						case 0:
						case 16:
							break;
						default:
							if( GetPatchFamily( iSynth, iProg ) != iFamilyFilter )
								goto L_NextProg;
							break;
						}

						name = GetPatchName( iSynth, iProg );
					}
					else if( ( flags & 16 ) != 0 )
					{
						// The name is the 0-based program number as text, with no synth lookup.
						name = System.Convert.ToString( iProg );
					}
					else
					{
						if( ( flags & 8 ) != 0 )
						{
							// SoundFont synths take names from their percussive bank with no drum
							// test, so pass 1 already keeps every named program.
							if( SynthIsSfont( iSynth ) )
								name = SynthOfIndex( iSynth ).GetPercBankProgName( iProg );
							else
							{
								if( iPass == 1  &&  !SynthProgIsDrum( iSynth, TrkUtil.BankProg( iBank, iProg ) ) )
									goto L_NextProg;

								name = GetBankProgName( iSynth, TrkUtil.BankProg( iBank, iProg ) );
							}
						}
						else
							name = GetBankProgName( iSynth, TrkUtil.BankProg( iBank, iProg ) );
					}

					// Empty names and the None string are dropped, so unused slots never show.
					// iItem counts only kept entries, which makes rgi start as the identity order
					// 0..cName-1 and lets rgiBankProg map a kept entry back to its iProg.
					if( !String.IsNullOrEmpty( name )  &&  name != PageMgr.g_szNone )
					{
						rgName[ iItem ]        = name;
						rgi[ iItem ]              = iItem;
						rgiBankProg[ iItem ]   = iProg;
						iItem++;
					}

				L_NextProg: ;
				}

				// iItem is not reset between passes, but a second pass happens only when it is
				// still 0.
				cName = iItem;

			} while( cName == 0 );


			//
			// Sort by items
			//
			int irfSort = flags & 4;
			if( irfSort != 0 )
			{
				// Only rgi is reordered; rgName and rgiBankProg stay in definition order and are
				// reached through rgi.
				QuickSort( rgName, rgi, 0, cName - 1 );
			}


			//
			// populate the list or combo box for display
			//

			if( lb != null )
				lb.Enabled = true;
			else
				cb.Enabled = true;

			string szName;
			if( ( flags & 1 ) != 0 )
			{
				szName = PageMgr.g_szNone;
				if( lb != null )
					UiCtrl.CtrlAddItem( lb, szName, -1 );
				else
					UiCtrl.CtrlAddItem( cb, szName, -1 );      // ignore sorting option (leave None at front)
			}

			int ii;
			int itemdata;
			for( iItem = 0; iItem < cName; iItem++ )
			{
				ii = rgi[ iItem ];
				name = rgName[ ii ];
				n = rgiBankProg[ ii ];

				if( irfSort != 0 )
				{
					// Displayed numbers are 1-based. Example: program 0 named "Piano" shows as
					// "Piano - [1]" when sorted and as "1 - Piano" when not sorted, so the sorted
					// text begins with the name.
					szName = name + " - [" + ( n + 1 ) + "]";        // relocate the bankProg information
				}
				else
				{
					if( ( flags & 16 ) != 0 )
						szName = name;
					else
						szName = n + 1 + " - " + name;
				}

				// Patch lists store the raw patch index; bank/program lists combine the resolved
				// bank with the program.
				if( irfPatches != 0 )
					itemdata = n;                                   // patches
				else
					itemdata = TrkUtil.BankProg( iBank, n );          // bank/prog

				if( lb != null )
					UiCtrl.CtrlAddItem( lb, szName, itemdata );
				else
					UiCtrl.CtrlAddItem( cb, szName, itemdata );
			}

			PageMgr.HourGlass( false );


			//
			//   exit points ...
			//

		L_Ex:
			;
		}

		//----------------------------------------------------------------------
		//
		//   sorts the index vector rgi by the names it refers to
		//
		public static void QuickSort( string[] rgName, int[] rgi, int l, int r )
		{
			// Sorts rgi[l..r] so that rgName[rgi[k]] ascends by string.CompareTo; rgName itself is
			// never changed. The pivot is the name at rgi[r]. The left part recurses, while the
			// right part is handled by raising l inside the while loop. Trace: names {"b","a","c"}
			// give pivot "c", and i runs to 2, leaving rgi unchanged. The call for (0,1) has pivot
			// "a", stops at i=0 and swaps, giving rgi {1,0,2}.
			int   i, j, n;
			string sprincipal;
			while( r > l )
			{
				// Hoares
				i = l;
				j = r - 1;
				sprincipal = rgName[ rgi[ r ] ];
				while( true )
				{
					// i moves right over names not above the pivot and j moves left over names not
					// below it; when they meet, partitioning ends. Otherwise the pair at i and j
					// is out of order and gets swapped.
					while( sprincipal.CompareTo( rgName[ rgi[ i ] ] ) >= 0 )
					{
						if( i >= j )
							goto L_Partitioned;
						i++;
					}
					while( sprincipal.CompareTo( rgName[ rgi[ j ] ] ) <= 0 )
					{
						if( i >= j )
							goto L_Partitioned;
						j--;
					}

					{
						n       = rgi[ i ];
						rgi[ i ] = rgi[ j ];
						rgi[ j ] = n;
					}
				}

			// Moves the pivot to position i; when the name at i is not greater than the pivot,
			// i is first advanced past it so that name stays in the left part.
			L_Partitioned:
				if( sprincipal.CompareTo( rgName[ rgi[ i ] ] ) >= 0 )
					i++;
				n = rgi[ i ];
				{
					rgi[ i ] = rgi[ r ];
					rgi[ r ] = n;
				}

				// Recurses on the part left of the pivot; the loop continues on the right part, so
				// recursion depth follows the left parts only.
				QuickSort( rgName, rgi, l, i - 1 );
				l = i + 1;
			}
		}


		///////////////////////////////////////////////////////////////////////
		//
		//    flags
		//          1 = None
		//          2 = All
		//          4 = list the MIDI out devices instead of the ports
		//          8 = include the MIDI mapper
		//          16 = include VSTi ports
		//          32 = include ReWire ports
		//
		//    OUT
		//       cb.Tag   the flags
		//
		public static void FillMidiPortOutList( ComboBox cb, int flags )
		{
			// Stores the flags on the control so later code can tell how the list was built.
			cb.Tag = flags;

			UiCtrl.ListClear( cb );
			int irfNone = flags & 1;
			if( irfNone != 0 )
				UiCtrl.CtrlAddItem( cb, PageMgr.g_szNone, -1 );

			FillMidiPortOutList1( cb, null, flags );

			// All is added only when more than idxAll items exist, meaning at least two real
			// entries besides None. Example: with None on and ports A and B, the count is 3 > 2,
			// so All is added; with only A the count is 2 and no All is added.
			if( ( flags & 2 ) != 0 )
			{
				int idxAll;
				if( irfNone == 0 )
					idxAll = 1;
				else
					idxAll = 2;

				if( cb.Items.Count > idxAll )
					UiCtrl.CtrlAddItem( cb, PageMgr.g_szAll, -1 );
			}
		}

		public static void FillMidiPortOutList( ListBox lb, int flags )
		{
			// Same steps as the ComboBox overload, applied to a ListBox.
			lb.Tag = flags;

			UiCtrl.ListClear( lb );
			int irfNone = flags & 1;
			if( irfNone != 0 )
				UiCtrl.CtrlAddItem( lb, PageMgr.g_szNone, -1 );

			FillMidiPortOutList1( null, lb, flags );

			if( ( flags & 2 ) != 0 )
			{
				int idxAll;
				if( irfNone == 0 )
					idxAll = 1;
				else
					idxAll = 2;

				if( lb.Items.Count > idxAll )
					UiCtrl.CtrlAddItem( lb, PageMgr.g_szAll, -1 );
			}
		}

		public static void FillMidiPortOutList1( ComboBox cb, ListBox lb, int flags )
		{
			int     iPortOrDev;
			int  iDev;

			// Device mode queries native id iDev - 1, so list index 0 maps to id -1, and it stores
			// iDev as item data. The loop ends only by return, once a query fails with iDev above
			// 70; earlier failures are skipped. That return also skips the port loop below, so
			// device mode lists devices only.
			if( ( flags & 4 ) != 0 )
			{
				int hr;
				string   szOut = null;

				iDev = 0;
				do
				{
					hr = 0;
					// With test flag 2 every query counts as failed, so no device is added and the
					// loop just counts up to 71 and returns.
					if( Profile.TestFlag( 2 ) )   // don't call MidiDev in any way that could corrupt a state
						hr = -2147217387;
					else if( iDev >= 0 )
					{
						hr = ((IMidi)g.Midi).DevPropOutStr( (short)(iDev - 1), (short)0, out szOut );
					}
					else
						szOut = PageMgr.g_szNone;

					if( hr != 0 )
					{
						if( iDev > 70 )
							return;
					}
					else if( ( flags & 8 ) != 0 || !MidiDeviceIsMapper( iDev ) )
					{
						string mnOut = MidiNameOutUnique( iDev );
						if( lb != null )
							UiCtrl.CtrlAddItem( lb, mnOut, iDev );
						else
							UiCtrl.CtrlAddItem( cb, mnOut, iDev );
					}
					iDev++;
				} while( true );
			}

			// A port with a MIDI out device is shown by that device's unique name. Otherwise VSTi
			// ports (flag 16) and ReWire ports (flag 32) use PortName, and other ports keep a null
			// name and are skipped. Item data is the port index.
			for( iPortOrDev = 0; iPortOrDev < m_cPortsOut; iPortOrDev++ )
			{
				string szName = null;
				if( iPortOrDev >= 0 && iPortOrDev < m_cPortsOut )
				{
					iDev = m_rgPortOut[ iPortOrDev ].iDevMidiOut;
					if( iDev != -1 )
					{
						szName = MidiNameOutUnique( iDev );
						goto L_ShowIt;
					}
				}

				if( ( DXUtil.PortIsVstI( iPortOrDev ) && ( flags & 16 ) != 0 ) || ( iPortOrDev >= 0 && iPortOrDev < m_cPortsOut && m_rgPortOut[ iPortOrDev ].iDevBusRewire != -1 && ( flags & 32 ) != 0 ) )
				{
					szName = PortName( iPortOrDev );
				}

			L_ShowIt:
				;
				if( !string.IsNullOrEmpty( szName ) )
				{
					if( lb != null )
						UiCtrl.CtrlAddItem( lb, szName, iPortOrDev );
					else
						UiCtrl.CtrlAddItem( cb, szName, iPortOrDev );
				}
			}

		}


		//
		//   The port index is stored in the list item data.
		//
		public static void SetMidiOutPortListIndex( ListControl cb, int iPortOrDevId )
		{
			// Selects the item whose data equals the given id, so it works for both port lists and
			// device lists.
			UiCtrl.SetListIndexOfItemData( cb, iPortOrDevId );
		}

		//----------------------------------------------------------------------
		//
		//   flags
		//          1 = None
		//          2 = All
		//
		public static void FillMidiPortInList( ComboBox cb, int flags )
		{
			// Item data is the MIDI in device index; All uses -2 here, which keeps it apart from
			// None at -1.
			cb.Items.Clear();

			int irfNone = flags & 1;
			if( irfNone != 0 )
				UiCtrl.CtrlAddItem( cb, PageMgr.g_szNone, -1 );

			int iDev;
			for( iDev = 0; iDev < m_cMidiInDevices; iDev++ )
			{
				string name = MidiNameIn( iDev );
				if( !String.IsNullOrEmpty( name ) )
				{
					UiCtrl.CtrlAddItem( cb, name, iDev );
				}
			}

			if( ( flags & 2 ) != 0 )
			{
				int idxAll;
				if( irfNone == 0 )
					idxAll = 1;
				else
					idxAll = 2;

				if( cb.Items.Count > idxAll )
					UiCtrl.CtrlAddItem( cb, PageMgr.g_szAll, -2 );
			}
		}

		/// <summary>
		/// Same result as the ComboBox overload, but the device loop is delegated to
		/// FillMidiPortInList1.
		/// </summary>
		public static void FillMidiPortInList( ListBox cb, int flags )
		{
			cb.Items.Clear();

			int irfNone = flags & 1;
			if( irfNone != 0 )
				UiCtrl.CtrlAddItem( cb, PageMgr.g_szNone, -1 );

			FillMidiPortInList1( null, cb );

			if( ( flags & 2 ) != 0 )
			{
				int idxAll;
				if( irfNone == 0 )
					idxAll = 1;
				else
					idxAll = 2;

				if( cb.Items.Count > idxAll )
					UiCtrl.CtrlAddItem( cb, PageMgr.g_szAll, -2 );
			}
		}

		public static void FillMidiPortInList1( ComboBox cb, ListBox lb )
		{
			int iDev;
			for( iDev = 0; iDev < m_cMidiInDevices; iDev++ )
			{
				string name = MidiNameIn( iDev );
				if( !String.IsNullOrEmpty( name ) )
				{
					if( lb != null )
						UiCtrl.CtrlAddItem( lb, name, iDev );
					else
						UiCtrl.CtrlAddItem( cb, name, iDev );
				}
			}
		}


		///////////////////////////////////////////////////////////////////////
		//
		//    flags
		//          1 = None
		//          2 = synth classes instead of synth instances
		//          4 = All
		//          16 = include the generic MIDI classes
		//          32 = include the patch library class
		//          64 = Add new synthesizer
		//

		public static void FillSynthList( ListBox lb, ComboBox cb, int flags, int iSynthDefault )
		{
			// Class mode (flag 2) lists synth classes with the class index as item data; instance
			// mode lists synth instances with the instance index as item data and selects
			// iSynthDefault.
			if( lb != null )
			{
				UiCtrl.ListClear( lb );
			}
			else
			{
				UiCtrl.ListClear( cb );
			}

			if( ( flags & 1 ) != 0 )
			{
				string szItem = PageMgr.g_szNone;
				if( lb != null )
				{
					UiCtrl.CtrlAddItem( lb, szItem, -1 );
				}
				else
				{
					UiCtrl.CtrlAddItem( cb, szItem, -1 );
				}
			}

			int iClass;

			string s_name;
			bool fVsti;
			int iClassGenmidi, iClassPlib, iClassGenmidi2;

			if( ( flags & 2 ) != 0 )
			{
				iClassGenmidi = IClassOfProgId( AsK.STR_PROGID_GENMIDI );
				iClassGenmidi2 = IClassOfProgId( AsK.STR_PROGID_GENMIDI2 );
				iClassPlib = IClassOfProgId( AsK.STR_PROGID_PLIB );

				int fVvst = flags & 16;
				for( iClass = 0; iClass < m_cSynthClasses; iClass++ )
				{
					// && binds tighter than ||: the generic MIDI classes are kept only with flag
					// 16, the patch library class only with flag 32, and every other class is
					// kept. The inner checks then drop the VSTi class and any progId starting with
					// "--RW", whatever the flags.
					if( fVvst != 0  &&  ( iClass == iClassGenmidi || iClass == iClassGenmidi2 )  ||  ( ( flags & 32 ) != 0  &&  iClass == iClassPlib )  ||  ( iClass != iClassGenmidi && iClass != iClassGenmidi2 && iClass != iClassPlib ) )
					{
						if( m_rgSynthClass[ iClass ].progId != AsK.STR_PROGID_VSTi )
						{
							if( AsBase.StrUtl.Left( m_rgSynthClass[ iClass ].progId, 4 ) != "--RW" )
							{
								if( iClass >= 0 )
									s_name = m_rgSynthClass[ iClass ].strClassname;
								else
									s_name = null;

								if( lb != null )
									UiCtrl.CtrlAddItem( lb, s_name, iClass );
								else
									UiCtrl.CtrlAddItem( cb, s_name, iClass );
							}
						}
					}
				}
			}
			else
			{
				int iSynth;
				for( iSynth = 0; iSynth < m_cSynths; iSynth++ )
				{
					// ReWire device synths are never listed. VSTi effect synths appear only when
					// one is iSynthDefault, and then with an "(fx) " prefix.
					if( !RewireUtil.SynthIsRewireDev( iSynth ) )
					{
						fVsti = DXUtil.SynthIsVstiFX( iSynth );
						if( !fVsti  ||  iSynthDefault == iSynth )
						{
							s_name = SynthMgr.GetSynthName( iSynth );
							if( fVsti )
								s_name = "(fx) " + s_name;

							if( lb != null )
							{
								UiCtrl.CtrlAddItem( lb, s_name, iSynth );
							}
							else
							{
								UiCtrl.CtrlAddItem( cb, s_name, iSynth );
							}
						}
					}
				}

				// The selection is made before All and the add entry are appended, matching by
				// item data only.
				if( lb != null )
				{
					UiCtrl.SetListIndexOfItemData( lb, iSynthDefault );
				}
				else
				{
					UiCtrl.SetListIndexOfItemData( cb, iSynthDefault );
				}
			}

			if( ( flags & 4 ) != 0 )
			{
				string szItem = PageMgr.g_szAll;
				if( lb != null )
				{
					UiCtrl.CtrlAddItem( lb, szItem, -1 );
				}
				else
				{
					UiCtrl.CtrlAddItem( cb, szItem, -1 );
				}
			}

			// The add entry carries -2, so it stays distinct from None and All, which both carry
			// -1 in this list.
			if( ( flags & 64 ) != 0 )
			{
				string szItem = "Add new synthesizer";
				if( lb != null )
				{
					UiCtrl.CtrlAddItem( lb, szItem, -2 );
				}
				else
				{
					UiCtrl.CtrlAddItem( cb, szItem, -2 );
				}
			}
		}

		public static void FillSynthList( ComboBox cb, int flags, int iSynthDefault )
		{
			FillSynthList( null, cb, flags, iSynthDefault );
		}

		public static void FillSynthList( ListBox lb, int flags, int iSynthDefault )
		{
			FillSynthList( lb, null, flags, iSynthDefault );
		}

		///////////////////////////////////////////////////////////////////////
		//
		//      flags
		//          2 = None
		//          8 = All
		//

		public static void FillChanList( ComboBox cb, int flags )
		{
			// Channels are shown 1-based and stored 0-based. Flag 1 adds resource string 359 with
			// data -2, flag 2 adds None with -1, flag 4 adds resource string 360 with data 16, and
			// flag 8 appends All with data 127.
			cb.Items.Clear();

			if( ( flags & 1 ) != 0 )
			{
				Localize1.CtrlAddItemIds( cb, 359, -2 );
			}

			if( ( flags & 2 ) != 0 )
			{
				UiCtrl.CtrlAddItem( cb, PageMgr.g_szNone, -1 );
			}

			if( ( flags & 4 ) != 0 )
			{
				Localize1.CtrlAddItemIds( cb, 360, 16 );
			}

			// Adds "1" through "16" with item data 0 through 15.
			int iChan = 0;
			do
			{
				int n = iChan + 1;
				UiCtrl.CtrlAddItem( cb, System.Convert.ToString( n ), iChan );
				iChan = n;
			} while( iChan < 16 );

			if( ( flags & 8 ) != 0 )
			{
				UiCtrl.CtrlAddItem( cb, PageMgr.g_szAll, 127 );
			}
		}

		///////////////////////////////////////////////////////////////////////

		public static string DrumName( IAddins.ISynth synth, int iBankProg, int iNoteMidi )
		{
			// Calls DrumInfo for entries n = 0, 1, ... and stops when the returned note equals
			// iNoteMidi, when it is -1, or after 128 entries. The result is the name written by
			// the last call made; a null synth gives "".
			int   n;
			int   iNote;
			string name;
			iNote = 0;
			name = "";
			if( synth != null )
			{
				n = 0;
				do
				{
					synth.DrumInfo( iBankProg, n, ref iNote, ref name );
					n = n + 1;
				} while( iNote != iNoteMidi && iNote != -1 && n < 128 );
			}


			return name;

		}

		//
		//   returns -1 if the patch isn't found in any bank
		//

		public static int MapPatchToProg( IAddins.ISynth synth, int iPatch, ref int iBank )
		{
			// Starts at the active bank, or bank 0 when that is -1, and scans programs 0..127 in
			// each bank, wrapping to bank 0 after the last. Example: with 3 banks and active bank
			// 1, the banks are searched in order 1, 2, 0. On success iBank holds the bank where
			// the patch was found. With no banks, -1 is returned and iBank is left untouched.
			int     iBankStart, iProg;

			if( synth.BankCount() > 0 )
			{
				iBankStart = synth.BankActive;
				if( iBankStart == -1 )
					iBankStart = 0;

				iBank = iBankStart;
				//
				//   The same Bank/Prog may appear in more than one iBank, and this code will find the first instance of it.
				//

				while( true )
				{
					for( iProg = 0; iProg < 128; iProg++ )
					{
						if( iPatch == GetBankProgToPatch( synth, iBank, iProg ) )
							goto L_win;
					}

					iBank++;

					if( iBank >= synth.BankCount() )
						iBank = 0;                              // wrap around to the first bank

					if( iBank == iBankStart )
						goto L_loserPatchNot;
				}

			L_win:

				return iProg;
			}

		L_loserPatchNot:

			return -1;
		}

		[return: MarshalAs( UnmanagedType.U1 )]

		public static bool ErrIfSongLoaded()
		{
			// Returns true when the caller should stop: tracks exist and the user answers No, or
			// QuerySave returns false. It returns false when there are no tracks or the save query
			// succeeds.
			DialogResult result;
			if( ((ITracks)g.Tracks).Count() > 0 )
			{
				result = ErrMgr.MsgPrompt( 270, MessageBoxButtons.YesNo );
				if( result == DialogResult.Yes )
				{
					if( !SeqMgr.QuerySave() )
						return true;
				}
				else
					return true;
			}
			return false;
		}

		public static int DevIdOfName( string devNameDesired, [MarshalAs( UnmanagedType.U1 )]bool fIn, [MarshalAs( UnmanagedType.U1 )]bool fMidi )
		{
			// Same lookup as the four-argument overload with the last argument false.
			return DevIdOfName( devNameDesired, fIn, fMidi, false );
		}

		//
		//    Select ideal default MIDI Device
		//

		public static int DefaultMidiOutPort()
		{
			// Tries the device named by szPname under the MIDIMap registry key first, comparing it
			// with each unique out device name using an invariant-culture comparison. A missing
			// key, a missing or empty name, no match, or a disabled device leads to the technology
			// ranking below, tried in the order of the trailing comments.
			int i;
			RegistryKey rk = null;
			string devNameDesired = null;

			int  iDevDefault = -1;
			rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey( "Software\\Microsoft\\Windows\\CurrentVersion\\Multimedia\\MIDIMap", false );
			if( rk != null )
			{
				//
				//   Pick the MIDI driver specified in the Registry
				//
				devNameDesired = (string)RegUtil.RegGetPropValueString( rk, "szPname" );
				if( !String.IsNullOrEmpty( devNameDesired ) )
				{
					bool fFoundIt = false;
					for( i = 0; i < m_cMidiOutDevices; i++ )
					{
						string mnOutUnique = MidiNameOutUnique( i );
						if( AsBase.StrUtl.StrEqualInvCulture( devNameDesired, mnOutUnique ) )
						{
							fFoundIt = true;
							break;
						}
					}

					if( fFoundIt )
						iDevDefault = i;
					else
						iDevDefault = -1;

					LogUtil1.LogEntryCoded( 148, devNameDesired, iDevDefault, false, true );
				}
				rk.Close();
			}

			if( rk == null || IsMidiOutDevDisabled( iDevDefault ) || iDevDefault == -1 )
			{
				//
				//     Pick the best technology MIDI driver available
				//
				iDevDefault = FindMidiOutDeviceWithTechnology( 2 );                      // MOD_SYNTH
				if( iDevDefault == -1 )
				{
					iDevDefault = FindMidiOutDeviceWithTechnology( 4 );                  // MOD_FMSYNTH
					if( iDevDefault == -1 )
					{
						iDevDefault = FindMidiOutDeviceWithTechnology( 3 );              // MOD_SQSYNTH
						if( iDevDefault == -1 )
						{
							iDevDefault = FindMidiOutDeviceWithTechnology( 6 );          // MOD_WAVETABLE
							if( iDevDefault == -1 )
							{
								iDevDefault = FindMidiOutDeviceWithTechnology( 7 );      // MOD_SWSYNTH
								if( iDevDefault == -1 )
								{
									iDevDefault = FindMidiOutDeviceWithTechnology( 1 );  // MOD_MIDIPORT
								}
							}
						}
					}
				}
			}


			// Test flag 2 overrides every earlier choice; the -1 result is still logged below.
			if( Profile.TestFlag( 2 ) )
				iDevDefault = -1;                 // Don't try to open a real port when testing.

			LogUtil1.LogEntryCoded( 89, iDevDefault, MidiNameOutUnique( iDevDefault ) );
			return iDevDefault;
		}

		//
		//   Outputs :  the first MIDI out device of technology iTechnologyWant that doesn't risk conflicting with the audio subsystem, else -1.
		//

		public static int FindMidiOutDeviceWithTechnology( int iTechnologyWant )
		{
			// Queries property 4 of native id iDev - 1 for each iDev from 0 and stops at the first
			// failing query. When the audio subsystem is neither in nor changing to state 4, the
			// first device of the wanted technology wins. Otherwise a device without a port is
			// checked with MightMidiOutDevConflictWithAsioOrDirectX, and a device with a port uses
			// bit 11 of that port's flags; a device passes only when the chosen test gives 0.
			int  iTechnology;
			int iPort;
			int  iDev;
			byte  fDangerousDevChoice;

			iDev = 0;
			while( true )
			{
				if( iDev >= 0 )
				{
					int hr = ((IMidi) g.Midi).DevPropOutInt( (short)( iDev - 1 ), (short)4, out iTechnology );
					if( hr != 0 )
						break;
				}
				else
					iTechnology = 0;

				if( iTechnology == iTechnologyWant && iDev >= 0 )
				{
					if( AudSubsys.State() != 4  &&  AudSubsys.StateChangingTo() != 4 )
						return iDev;

					iPort = PortOfDevice( iDev );
					if( iPort == -1 )
					{
						fDangerousDevChoice = (byte)( MightMidiOutDevConflictWithAsioOrDirectX( iDev ) ? 1 : 0 );
					}
					else
					{
						// A port index outside m_rgPortOut makes the device be returned without a
						// conflict test.
						if( iPort < 0 || iPort >= m_cPortsOut )
							return iDev;

						fDangerousDevChoice = (byte)( ( m_rgPortOut[ iPort ].flags >> 11 ) & 1 );
					}

					if( fDangerousDevChoice == 0 )
						return iDev;
				}

				iDev++;
			}

			return -1;
		}

		///////////////////////////////////////////////////////////////////////
		//
		//   IN
		//         strPathPatchlib          patch library for the synth;
		//                                  defaults to GM2.mlb in the application folder for GENMIDI2
		//

		public static IAddins.ISynth CreateSynth( int iClass, string strSynthIdForErrs, int iPort, ref string strPathPatchlib )
		{
			// Returns null when the port is null, when a VSTi class sits on a non-VSTi port, or
			// when ReWire initialisation fails. Otherwise the synth type follows the class progId,
			// and unknown progIds become add-in instances. strPathPatchlib is changed only for
			// GENMIDI2, and only when it is empty.
			IAddins.ISynth synth = null;
			string progId;
			AsNative.MidiOutPort port = m_rgPortOut[ iPort ].port;

			if( port == null )
				return synth;

			progId = m_rgSynthClass[ iClass ].progId;

			LogUtil1.LogEntryCoded( 165, iClass, progId, strSynthIdForErrs, iPort, strPathPatchlib );

			if( progId == AsK.STR_PROGID_VSTi )
			{
				if( DXUtil.PortIsVstI( iPort ) )
				{
					SynthVsti synthvsti = new SynthVsti();
					synthvsti.SetVsti( VstOfPort( iPort ) );
					synth = synthvsti;
				}
			}
			else if( progId == AsK.STR_PROGID_ReWireMidiSynth || progId == AsK.STR_PROGID_ReWireMidiChannel )
			{
				SynthRewire synthrewire;
				synthrewire = new SynthRewire();
				if( synthrewire.InitRewireSynth( m_rgPortOut[ iPort ].iDevBusRewire, progId == AsK.STR_PROGID_ReWireMidiChannel ) )
					synth = synthrewire;
			}
			else if( progId == AsK.STR_PROGID_GENMIDI2 )
			{
				synth = new SynthPlib();

				if( String.IsNullOrEmpty( strPathPatchlib ) )
				{
					strPathPatchlib = ShellUtil.AppPathNoDebug() + "GM2.mlb";
				}
			}
			else if( progId == AsK.STR_PROGID_GENMIDI )
			{
				// Tries a SoundFont synth for the port's out device id plus one and falls back to
				// SynthGenMidi when none is returned.
				SynthSfont synthsf = SFontUtil.NewSynthSfont( ((IMidiOutPort)port).GetDevIdOut() + 1 );
				if( synthsf == null )
					synth = new SynthGenMidi();
				else
				{
					synth = synthsf;
				}

			}
			else if( progId == AsK.STR_PROGID_PLIB )
			{
				synth = new SynthPlib();
			}
			else
			{
				synth = (IAddins.ISynth)AddinMgr.CreateAddinInstance( m_rgSynthClass[ iClass ].iAddin, typeof( IAddins.ISynth )  );
			}
			return synth;
		}

		//============================================================================
		//
		//======================
		//     Miscellaneous
		//======================
		//


		///////////////////////////////////////////////////////////////////////
		//
		//      MidiMacro field
		//

		public static void MidiMacroFillCombo( ComboBox cb )
		{
			// Adds the ten action names without item data, so the list index is the macro number.
			cb.Items.Clear();

			int i = 0;
			do
			{
				UiCtrl.CtrlAddItem( cb, SynthMgr.m_rgMidiMacroActionName[ i ] );
				i++;
			} while( i < 10 );
		}

		//
		//  IN
		//       evkind         0x9000                  command, iParm1 is stored as the event
		//                      0xB000 | nn             realtime message
		//                      -1                      remote command:  iParm1 0 = ignore key off, -1 = disable, otherwise clear the key off flag
		//

		[return: MarshalAs( UnmanagedType.U1 )]

		public static bool MidiMacroSetEvent( int iMidiMacro, int evkind, int iParm1 )
		{
			// Mask layout: a command event stores iParm1 << 8 with a zero low byte, a realtime
			// event stores evkind & 0x7F in the low byte, and 0x100 marks an ignored key off.
			// Example: evkind 0xB007 gives 7, and a later remote call with iParm1 0 gives 0x107. A
			// command with iParm1 60 gives 0x3C00.
			if( iMidiMacro < 0 || iMidiMacro >= 10 )
			{
				ErrMgr.DebugAssertFalseUlc( 1950 );
				return false;
			}

			// Kept so the binding can be restored if the user declines the prompt.
			int iMidiMacroTmp = m_rgevmaskMidiMacro[ iMidiMacro ];
			if( evkind == 0x9000 )
				m_rgevmaskMidiMacro[ iMidiMacro ] = iParm1 << 8;
			else if( ( evkind & 0xF000 ) == 0xB000 )
				m_rgevmaskMidiMacro[ iMidiMacro ] = evkind & 0x7F;
			else
			{
				if( evkind != -1 )
					return false;

				//       -1 is allowed for remote control
				//

				if( iParm1 == 0 )
				{
					//
					//   ignore the remote key up
					//
					int iKeyOffIgnore = ( m_rgevmaskMidiMacro[ iMidiMacro ] | 0x100 );
					m_rgevmaskMidiMacro[ iMidiMacro ] = iKeyOffIgnore;

				}
				else if( iParm1 != -1 )
				{
					//
					//   no longer ignore the remote key up
					//
					int k_rgevmaskMidiMacroCmdHead = m_rgevmaskMidiMacro[ iMidiMacro ] & 0xFF;
					m_rgevmaskMidiMacro[ iMidiMacro ] = k_rgevmaskMidiMacroCmdHead;
				}
				else
				{
					//
					//   disable any remote command
					//
					m_rgevmaskMidiMacro[ iMidiMacro ] = 0;
				}
			}

			DialogResult result;
			// Only a new non-zero event binding asks for confirmation; remote-flag changes and
			// disabling count as Yes.
			if( m_rgevmaskMidiMacro[ iMidiMacro ] != 0  &&  evkind != -1 )
			{
				string szMiddle = SynthMgr.m_rgMidiMacroActionName[ iMidiMacro ];
				result = ErrMgr.MsgPromptStr( "Are you sure you want the external MIDI event" + "\r\n" +
				                                                           "   " + MidiMacroGetName( iMidiMacro ) + "\r\n" +
				                                                           "to trigger the action " + szMiddle, MessageBoxButtons.YesNo );
			}
			else
				result = DialogResult.Yes;

			// The registry value is the mask in hex, or empty when the macro is disabled.
			string GUID = "";             // disabled = empty string
			if( m_rgevmaskMidiMacro[ iMidiMacro ] != 0 )
				GUID = AsBase.StrUtl.HexStr( m_rgevmaskMidiMacro[ iMidiMacro ] );

			if( result == DialogResult.Yes )
			{
				RegUtilAs.SetRegSetting( SynthMgr.SZ_Remote + System.Convert.ToString( iMidiMacro ).Trim(), GUID );

				//
				//   an event triggers one action only: clear any other macro bound to it
				//

				int j;
				// Each event mask may trigger one macro only, so another macro holding the same
				// mask is cleared.
				for( j = 0; j < 10; j++ )
				{
					if( j != iMidiMacro &&
					     m_rgevmaskMidiMacro[ j ] == m_rgevmaskMidiMacro[ iMidiMacro ] )
						m_rgevmaskMidiMacro[ j ] = 0;
				}

				UpdateDefaultMidiHandler();
				return true;
			}
			else
				m_rgevmaskMidiMacro[ iMidiMacro ] = iMidiMacroTmp;

			return false;
		}

		//
		//

		public static int MidiMacroGetEvent( int iMidiMacro, ref bool fIgnoreOff )
		{
			// Decodes the mask written by MidiMacroSetEvent. A zero low byte returns 0x9000
			// without the stored parameter; otherwise it returns 0xB000 | controller and sets
			// fIgnoreOff from bit 0x100. Example: 0x107 returns 0xB007 with fIgnoreOff true. A
			// zero mask or a bad index returns 0.
			fIgnoreOff = false;

			if( iMidiMacro < 0 || iMidiMacro >= 10 )
			{
				ErrMgr.DebugAssertFalseUlc( 1951 );
				return 0;                   // disable, malformed action tag passed
			}

			int evmask = m_rgevmaskMidiMacro[ iMidiMacro ];
			if( evmask != 0 )
			{
				int evheadtype = evmask & 0xFF;
				if( evheadtype == 0 )
				{
					return 0x9000;
				}
				else
				{
					if( ( evmask & 0x100 ) != 0 )
						fIgnoreOff = true;

					return ( evmask & 0x7F ) | 0xB000;
				}
			}
			else
				return 0;
		}

		public static string MidiMacroGetName( int iMidiMacro )
		{
			string name;

			if( iMidiMacro < 0 || iMidiMacro >= 10 )
			{
				ErrMgr.DebugAssertFalseUlc( 1952 );
				return null;                 // nothing, malformed action tag passed
			}

			// A command mask gives resource string 522 followed by its parameter, for example
			// 0x3C00 gives that string plus " 60". A controller mask gives SynthControllerName for
			// its low byte, and a zero mask gives None.
			int evmask = m_rgevmaskMidiMacro[ iMidiMacro ];
			int evheadtype = evmask & 0xFF;

			if( evmask == 0 )
				return PageMgr.g_szNone;


			if( evheadtype == 0 )
			{
				return RsrcUtl.StringRsrc0( 522 ) + " " + System.Convert.ToString( evmask >> 8 );
			}
			else
			{
				name = CtrlUtl.SynthControllerName( 0, evheadtype );
			}

			return name;
		}
	}
}
