using System;
using System.Runtime.InteropServices;
using AsNative;
using AsBase;
using astudio;

namespace astudio
{
  public sealed class SPMidi
  {
    private const int EvPriNoteOff = 0x8000;
    private const int EvPriNoteOn = 0x9000;
    private const int EvPriAllNotesOff = 0xB07B;
    private const int EvPriEnd = 0xFFFF;
    private const int TrMaskMip = 0xF000;

  ////--------------------------------------------------------------------------
  ////   Analyze the .seq for maximum polyphonic demands of MIP channels.
  ////--------------------------------------------------------------------------
    public static void SPMidiAnalyze(
        int[] rgChanPri/* tr.chans in MIP order, -1 means rest are not needed */,
        int[] rgChanSimNotes/* max simultaneous notes needed in priority order */,
        int[] rgTicksDemand/* ticks where demand is highest per chan in prior order*/,
        ref bool fNeedsRepair/* output - set to true if lingering notes need repair */)
    {
      int evPriCur = 0;
      int hrEvPri = 0;
      
      short code = 0;
      int ticks = 0;
      bool fNote;

      int chan;
      int[] rgHasNoteOn = new int[ 16 ];
      int[] rgNotesNeeded = new int[ 16 ];
      int[] rgTicksFirstOn = new int[ 16 ]; /* ticks when first used */

      int i, n, rgI, notesNeeded, j, rgK;

      fNeedsRepair = false;

      //--------------------------------------
      for( n = 0; n <= 15; n++ )
      {
        rgChanSimNotes[ n ] = -1;/* no request left */
        rgTicksDemand[ n ] = -1;/* no request left */
      }
      ((ISequence)g.Seq).Rewind();

      if(RegUtilAs.TestRegBit(85))
      {
        SPMidiAnalyzeDynAlloc(rgChanPri,rgChanSimNotes,rgTicksDemand,
        ref fNeedsRepair);
        return;
      }

      if(((ISequence)g.Seq).GetNextEvent1(ref ticks,ref evPriCur,ref hrEvPri,ref code)==0)
      {
        while( evPriCur != EvPriEnd )
        {
          fNote = true;
          if( evPriCur == EvPriNoteOn )
          {
            /* a note on with zero velocity is a note off */
            if(( hrEvPri & 0xFF0000 )==0)
              evPriCur = EvPriNoteOff;
          }
          else if( evPriCur != EvPriNoteOff )
          {
            fNote = false;
            if( evPriCur == EvPriAllNotesOff )
            {
              /* all notes off */
              for( j = 0; j <= 15; j++ )
              {
                rgHasNoteOn[ j ] = 0;
              }
            }
          }

          if( fNote )
          {
            chan = hrEvPri & 0xF;
            if( evPriCur == EvPriNoteOn )
            {
              rgHasNoteOn[ chan ] =rgHasNoteOn[ chan ]+1;
              if(rgHasNoteOn[ chan ]==1)
                  rgTicksFirstOn[ chan ] = ticks;
              notesNeeded = rgHasNoteOn[ chan ];
              if( notesNeeded > rgNotesNeeded[ chan ] )
              {
                rgNotesNeeded[ chan ] = notesNeeded;
                /* where we hit the highest polyphonic+1 for this channel*/
                rgI = 0;
                do
                {
                  if( rgChanPri[ rgI ] == chan )
                      break;
                  rgI = rgI + 1;
                }
                while ( rgI <= 15);

                if( rgI <= 15 )
                  rgTicksDemand[ rgI ] = ticks;
              }
            }
            else /* note off */
            {
              notesNeeded = rgHasNoteOn[ chan ];
              if( notesNeeded > 0 )
              {
                rgHasNoteOn[ chan ] = notesNeeded - 1;
                if(rgHasNoteOn[ chan ]==0)
                  rgTicksFirstOn[ chan ] = 0;
              }
              else
              {
                fNeedsRepair = true;/* signals caller to patch up notes */
              }
            }
          }

          if(((ISequence)g.Seq).GetNextEvent1(ref ticks,ref evPriCur,ref hrEvPri,ref code)!=0)
              break;
        }
      }

      for( rgK = 0; rgK <= 15; rgK++ )
      {
        if( rgHasNoteOn[ rgK ] > 0 )
        {
          fNeedsRepair = true;/* signals caller to patch up notes */
        }
      }

      /* convert simatenous demand to cumulative demand */
      i = 0;
      do
      {
        chan = rgChanPri[ i ];
        if( chan >= 0 )
        {
          if( i == 0 )
          {
            rgChanSimNotes[ 0 ] = rgNotesNeeded[ chan ];
          }
          else
          {
            rgChanSimNotes[ i ]= rgChanSimNotes[  i-1  ]
                + rgNotesNeeded[ chan ];
          }
        }
        i = i + 1;
      }
      while ( i <= 15);
    }/* SPMidiAnalyze() */


    //-----------------------------------
    //*  New dynamic note allocation. Try to play more notes in
    //   parallel by dynamically allocating notes assuming
    //   SoundMan will find holes. Should sound better with smaller
    //   samples.
    //  Track allocation [preference] is in the priority
    //    rather than these allocation regions.
    //  Cumulative in MIP order.
    //
    /*
      Input
      rgChanPri
      Output:
      rgChanSimNotes
      fNeedsRepair
      rgTicksDemand[i] max demand for chan i
     */
    //--------------------------------
    public static void SPMidiAnalyzeDynAlloc(
        int[] rgChanPri /* i tr.chans in MIP order, -1 means rest are not needed */,
        int[] rgChanSimNotes /* max simultaneous notes needed in priority order */,
        int[] rgTicksDemand /* ticks where demand is highest per chan in prior order*/,
        ref bool fNeedsRepair/* output - set to true if lingering notes need repair */)
    {
      int evPriCur = 0;
      int hrEvPri = 0;
      short code = 0;
      int ticks = 0;
      int chan;
      int[] rgHasNoteOn = new int[ 16 ];

      int notesNeeded;
      int i, n, k;
      int nLastValidChan = -1;
      int rr;

      for( n = 0; n <= 15; n++ )
      {
        rgChanSimNotes[ n ] = -1;/* no request */
        if(rgChanPri[n]>=0)
          nLastValidChan = n;
      }
      /* use lastValidChan to end loops before crossing into passive */

      //--------------------------------------
      if(((ISequence)g.Seq).GetNextEvent1(ref ticks,ref evPriCur,ref hrEvPri,ref code)==0)
      {
        do
        {
          if(evPriCur == EvPriEnd)
            break;

          if(evPriCur == EvPriNoteOn || evPriCur == EvPriNoteOff)
          {
            /* a note on with zero velocity is a note off */
            if((hrEvPri & 0xFF00F0) == 0x90)
              evPriCur = EvPriNoteOff;

            chan = hrEvPri & 0xF;/* the physical chan */

            if( evPriCur == EvPriNoteOn )
            {
             /* ++ so we can tell chan overflow */
              rgHasNoteOn[ chan ]=rgHasNoteOn[ chan ]+1;
            }
            else
            {
              notesNeeded = rgHasNoteOn[ chan ];
              if(notesNeeded>0)
              {
                rgHasNoteOn[ chan ] = notesNeeded - 1;
              }
              else
              {
                fNeedsRepair = true;/* signal caller to patch up notes */
              }
            }

            notesNeeded = 0;
            for(i=0;i<=nLastValidChan;i++)
            {
              notesNeeded = notesNeeded + rgHasNoteOn[ rgChanPri[ i ]];
              /* rgChanSimNotes is the total demands (cumulative) */
              if(notesNeeded> rgChanSimNotes[ i ] )
              {
                  rgChanSimNotes[ i ] = notesNeeded;
                  rgTicksDemand[ i ] = ticks;
              }
            }/* end for each chan priority */
          }
          else if(evPriCur == EvPriAllNotesOff)
          {
            /* clear active notes here because reset/rewind do not */
            for( rr = 0; rr <= 15; rr++ )
            {
              rgHasNoteOn[rr] = 0;
            }
          }
        }
        while(((ISequence)g.Seq).GetNextEvent1(ref ticks,ref evPriCur,ref hrEvPri,ref code)==0);
      }

      for( k = 0; k <= 15; k++ )
      {
        if( rgHasNoteOn[ k ] > 0 )
        {
          fNeedsRepair = true;/* signal caller to patch up notes */
        }
      }
    }/*SPMidiAnalyzeDynAlloc() */

  public static void ShowActiveTracksHighestPolyphonicDemand()
  {
    int gotVoice;
    int chan, t, i;
    int[] rgChanPri = new int[ 16 ];
    int[] rgChanSimNotes = new int[ 16 ];
    int[] rgChanDemand;

    rgChanDemand = new int[ 16 ];

    bool fNeedsRepair = false;
    bool bSpmMode;

    bSpmMode = false;
    t = Core.TrackActive();
    if( t >= 1 && t <= ((ITracks)g.Tracks).Count() )
    {
      chan = TrkUtil.TrackChan( t );
      if( chan >= 0 )
      {
        InitSpMidi( rgChanPri, rgChanSimNotes,ref bSpmMode );
        SPMidiAnalyze( rgChanPri, rgChanSimNotes, rgChanDemand ,ref fNeedsRepair);
        i = 0;
        do
        {
          if( rgChanPri[ i ] == chan )
              break;
          i = i + 1;
        }
        while ( i <= 15);

        if( i <= 15 )
        {
          gotVoice = rgChanDemand[ i ];
          if( gotVoice >= 0 )
              PosMgr.SetPosTicks(gotVoice);
        }
      }/* if track has a channel */
    }/* if track number is in range */
  }/*ShowActiveTracksHighestPolyphonicDemand() */
  ////--------------------------------------------------------------------------
  ////   Read the MIP allocation stored as a track metaevent, or default.
  ////   For internal use only.
  ////--------------------------------------------------------------------------
  public static void InitSpMidi(int[] rgChanPri,int[] rgChanSimNotes,ref bool fHasSpMidi)
  {
    int chan;
    int i, t;

    i = 0;
    do
    {
      rgChanPri[ i ] = -1;
      i = i + 1;
    }
    while ( i <= 15);
    fHasSpMidi = SPMidiGetMip( rgChanPri, rgChanSimNotes );

    //-------------------------------------------------------------
    //   Override bad or unused MIPs from sequencer data
    //-------------------------------------------------------------
    t = SeqMgr.g_fHideTrack1 + 1;
    if( t <= ((ITracks)g.Tracks).Count() )
    {
      do
      {
        if(TrkUtil.TrackKind(t)!=2)
        {
          chan = TrkUtil.TrackChan( t );
          if( chan >= 0 )
          {
            /* look for empty pri slot or existing chan to avoid conflicts */
            i = 0;
            do
            {
              if( chan == rgChanPri[ i ] )
                  break;
              if( rgChanPri[ i ] == -1 )
              {
                  rgChanPri[ i ] = chan;
                  break;
              }
              i = i + 1;
            }
            while ( i <= 15);
          }/* if track has channel */
        }
        t = t + 1;
      }
      while ( t <= ((ITracks)g.Tracks).Count());
    }/* if there are any tracks */
  }/* InitSpMidi() */
  ////=============================================================
  [return:MarshalAs(UnmanagedType.U1)]
  public static bool SPMidiGetMip(
        int[] rgChanPri,
        int[] rgChanSimNotes)
  {
    bool fRetVal;
    int i, p;

    fRetVal = false;

    MidiEvent ev = FindSpMidiMipEvent();
    if( ev != null )
    {
      string mip;

      mip = TrkUtil.EvStringParm( ev );
      i = 0;
      p = 5;
      do
      {
        rgChanSimNotes[ i ] = -1;
        rgChanPri[ i ] = -1;
        if( mip.Length > p )
        {
          fRetVal = true;
          rgChanPri[ i ] = StrUtl.IffIn( mip, p-1);
          rgChanSimNotes[ i ] = StrUtl.IffIn( mip, p);
        }
        i = i  + 1;
        p = p + 2;
      }
      while ( p <= 35);
    }/* if MIP info found */

    return fRetVal;
  }/* SPMidiGetMip() */

  ////--------------------------------------------------------------------------
  public static MidiEvent FindSpMidiMipEvent()
  {
    MidiEvent ev = TrkUtil.TrackFirstEventOf(1 /* track 1 for MIP info */,TrMaskMip);
    if (ev != null)
    {
      while(true)
      {
        int kind;
        string st;
        /* make sure we have good data and not just some system execlusive */
        if(ev.GetKind(out kind)==65535)
          return null;
        
        st = TrkUtil.EvStringParm( ev );
        if (st.Length > 4 && ( StrUtl.Mid( st, 0, 4 ) == "\u007F\u007F\u000B\u0001" /* 0x7F 0x7F 0x0B 0x01 */ ))
          break;
        /* not the one goto next one */
        TrkUtil.EvAdvanceToNext( ref ev, TrMaskMip );
      }
        return ev;
    }
    return null;
  }
  ////=============================================================
  /// <summary>Return true if a recognized MIP event</summary>
  /// <param name="ev"></param><returns></returns>
  [return:MarshalAs(UnmanagedType.U1)]
  public static bool IsSpMidiMipEvent(MidiEvent ev)
  {
          string SzMipCookie = "\u007F\u007F\u000B\u0001";/* 0x7F 0x7F 0x0B 0x01 */
        string st = TrkUtil.EvStringParm(ev);
        return (st.Length > 4 && ( StrUtl.Mid( st, 0, 4 ) == SzMipCookie ));
  }
  ////--------------------------------------------------------------------------
  /* rgChanPri is tracks to priority for which order to play them,
   * rgChanSimNotes is the max tracknum demand at that priority - so that
   * higher priority channels will get at least the sum of all notes of
   * lower priority channels
   */

  public static void SPMidiSetMip(
  int[]   rgChanPri,
  int[]   rgChanSimNotes)
  {
    int i;

    /* remove any existing data */
    MidiEvent ev = FindSpMidiMipEvent();
    if( ev != null )
    {
      do
      {
        TrkUtil.EventDelete( ev );
        ev = FindSpMidiMipEvent();
      }
      while ( ev != null );/* clear existing MIP */
    }/* if while exists, clear all previous MIP data */

    String mip = "\u007F\u007F\u000B\u0001";/* 0x7F 0x7F 0x0B 0x01 */
    i = 0;
    do
    {
      int chan = rgChanPri[ i ];
      if( chan < 0 )
          break;
      mip = mip +   StrUtl.Str( chan) + StrUtl.Str(rgChanSimNotes[ i ]);
      i = i + 1;
    }
    while ( i <= 15 );

    TrkUtil.InsertMetaEventStartOfTrack(1 /* track 1 */,TrMaskMip,mip + StrUtl.Str( 0xF7 ) );
  }/* SPMidiSetMip() */
  ////-----------------------------------------------------
  public static void InsertGmOrDlsSysex([MarshalAs(UnmanagedType.U1)]bool fDls)
  {
    MidiEvent ev = FindGmOrDlsSysex();
    if( ev != null )
    {/* remove the existing */
      do
      {
        TrkUtil.EventDelete( ev );
        ev = FindGmOrDlsSysex();
      }
      while ( ev != null );
    }

    String dataCookie = "~\u007F\n";/* 0x7E 0x7F 0x0A */
    String onOff;
    if( fDls )
      onOff = "\u0001";
    else
      onOff = "\u0002";
    dataCookie = dataCookie + onOff;

    TrkUtil.InsertMetaEventStartOfTrack(1/* track 1 */, TrMaskMip, dataCookie + StrUtl.Str( 0xF7 ));
  }//*InsertGmOrDlsSysex() */

  ////-----------------------------------------------------
  public static void DeleteGmOrDlsSysex()
  {
    MidiEvent ev = FindGmOrDlsSysex();
    if (ev != null)
    {
      do
      {
        TrkUtil.EventDelete(ev);
        ev = FindGmOrDlsSysex();
      } while (ev != null);
    }
  }/* DeleteGmOrDlsSysex() */
  ////=============================================================
  public static MidiEvent FindGmOrDlsSysex()
  {
    MidiEvent ev = TrkUtil.TrackFirstEventOf(1 /* track 1 for MIP info */,  TrMaskMip      );
    if (ev != null)
    {
      while(true)
      {
        int kind;
        if(ev.GetKind(out kind)==65535)
        return null;
        /* make sure we have good data and not just some system execlusive */
        if( IsGmOrDlsSysex(ev))
            break;
        /* not the one goto next one */
        TrkUtil.EvAdvanceToNext( ref ev, TrMaskMip );
      }
        return ev;
    }
    return null;
  }
  ////=============================================================
  /// <summary>Return true if a recognized GmOrDlsSysex event</summary>
  /// <param name="ev"></param><returns></returns>
  [return:MarshalAs(UnmanagedType.U1)]
  public static bool IsGmOrDlsSysex(MidiEvent ev)
  {
    char byte1;
    string s = TrkUtil.EvStringParm( ev);
    if( s.Length > 4 && ( StrUtl.Mid( s, 0 , 3 )== "~\u007F\n" /* 0x7E 0x7F 0x0A */) )
    {
      byte1 = (char)StrUtl.IffIn( s, 3 );
      if( byte1 == 0x01 || byte1 == 0x02 )
          return true;
    }
    return false;
  }
  }/* class SpMidi */
}/*namespace astudio */
