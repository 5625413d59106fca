/*
 * Keeps one packed sync-mode integer: the low nibble selects none, slave, master or tap-sync, bits
 * 0x70 hold the beat-clock setting, 0x80 the start/stop flag and 0x100 the SMPTE flag. Init loads
 * it from the registry and sets the external frame rate. UpdateIfChanged pushes a changed value to
 * the registry, the MIDI layer and the sync button. The Is and RespondTo queries only decode bits
 * of the stored value.
 */
using System;
using System.Runtime.InteropServices;
using AsNative;
using AsBase;
using astudio;

namespace astudio {
public sealed class SyncMode
{
    private const int SYNCMODE_MASK = 0x0F;
    private const int SYNCMODE_NONE = 0;
    private const int SYNCMODE_SLAVE_2 = 1;
    private const int SYNCMODE_MASTER_2 = 2;
    private const int SYNCMODE_SLAVE_TAPSYNC = 3;
    private const int SYNCMODE_SMPTE = 0x100;
    private const int VIS_MASK = 0x70;
    private const int VIS_24 = 0x10;
    private const int VIS_48 = 0x20;
    private const int VIS_START_STOP_OUT = 0x80;

    public static void Init()
    {
        // Used when the registry has no setting: no sync with the VIS_48 bits, giving 0x20.
        int sm = SyncMode.SYNCMODE_NONE | SyncMode.VIS_48;

        string regSetting = RegUtilAs.GetRegSetting(SZ_SyncMode1);
        if (!string.IsNullOrEmpty(regSetting))
        {
            // The stored text is parsed as a decimal integer; Convert.ToInt32 throws
            // FormatException if it is not numeric.
            sm = Convert.ToInt32(regSetting);
        }
        g.HSnd.ClockSetParam(1 /* external frame rate */,
            RegUtilAs.GetRegSettingLong(SZ_SyncFps, 25));

        SyncMode.m_syncMode = sm;
        SyncMode.UpdateIfChanged();
    }

    public static void UpdateIfChanged()
    {
        if (SyncMode.m_syncModePrev != SyncMode.m_syncMode)
        {
            // Recording the value first means a second call with no change does nothing.
            SyncMode.m_syncModePrev = SyncMode.m_syncMode;

            SynthMgr.SetMidiStatusAtMost(SynthNative.midiStatus.None);
            RegUtilAs.SetRegSettingLong(SZ_SyncMode1, SyncMode.m_syncMode);
            g.Midi.SetSyncMode((short)SyncMode.m_syncMode);
            g.Core.UpdateSyncBtn();
        }
    }

    public static int Get () { return m_syncMode; }
    /// <summary>
    /// Only stores the value; the registry, MIDI layer and button see it after the next
    /// UpdateIfChanged.
    /// </summary>
    public static void Set (int syncMode) { m_syncMode = syncMode; }

    //
    //  Separate the setting value into syncMode and Vis
    //
    public static int Mode () { return (m_syncMode & SyncMode.SYNCMODE_MASK); }
    /// <summary>
    /// Example: 0x21 (slave, VIS_48) with SetMode(2) becomes 0x22, so the other bits are kept.
    /// </summary>
    public static void SetMode (int mode) { m_syncMode = (m_syncMode & ~SYNCMODE_MASK) | mode; }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsNoSync () { return ((m_syncMode & SyncMode.SYNCMODE_MASK) == SYNCMODE_NONE); }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsMaster () { return ((m_syncMode & SYNCMODE_MASK) == SYNCMODE_MASTER_2); }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsSlave () { return ((m_syncMode & SYNCMODE_MASK) == SYNCMODE_SLAVE_2); }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsSlaveTapSync () { return ((m_syncMode & SYNCMODE_MASK) == SYNCMODE_SLAVE_TAPSYNC); }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsMasterSmpte()
    {
        // Requires both master mode and the SMPTE bit: 0x102 matches, 0x002 does not.
        return ((m_syncMode & (SyncMode.SYNCMODE_MASK | SyncMode.SYNCMODE_SMPTE)) == (SyncMode.SYNCMODE_MASTER_2 | SyncMode.SYNCMODE_SMPTE));
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RespondToSlaveStartStop ()
    {
        return ((m_syncMode & (SyncMode.SYNCMODE_MASK | SyncMode.VIS_START_STOP_OUT)) == (SyncMode.SYNCMODE_SLAVE_2 | SyncMode.VIS_START_STOP_OUT));
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool RespondToSlaveBeatClock ()
    {
        // The beat-clock bits must equal exactly 0x10 or 0x20, so 0x30 fails even in slave mode.
        int i = (m_syncMode & SyncMode.VIS_MASK);
        return (i == SyncMode.VIS_24 || i == SyncMode.VIS_48) && ((m_syncMode & SyncMode.SYNCMODE_MASK) == SYNCMODE_SLAVE_2);
    }

  public static string SZ_SyncMode1 = "SyncMode1";
  public static string SZ_SyncFps = "SyncFps";

  private static int m_syncMode = 0;
  /// <summary>
  /// Starts at -1, which no stored mode in use here equals, so the first UpdateIfChanged after Init
  /// always applies the setting.
  /// </summary>
  private static int m_syncModePrev = -1;
  }/* class SyncMode */
} /* namespace astudio */
