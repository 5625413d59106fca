using System;

using System.Runtime.InteropServices;
using System.Windows.Forms;
using notf = System.Runtime.InteropServices.UnmanagedType;
namespace astudio
{
    public sealed class Undo
    {

        public static String SZ_Undo = "Undo";
        public static Int32 C_UNDO_MIN = 30;
        public static Int32 C_UNDO_DEFAULT = 40;
        static Int32 m_ubUndo;
        static UndoAction[] m_rgUndo = null;
        static UndoAction[] m_rgRedo = null;

        static void SetUndoMenu(String strSuffix, [MarshalAs(UnmanagedType.U1)]  Boolean fEnabled)
        {
            String sz = "Undo ";
            if (strSuffix != null)
            {
                sz = sz + (strSuffix);
            }

            g.MDI.UndoMenuBar.Enabled = fEnabled;
            g.MDI.UndoMenuBar.ToolTipText = sz;
            sz = "&" + (sz);
            g.MDI.EditMenu_Undo.Text = sz;
            g.MDI.EditMenu_Undo.Enabled =fEnabled;
            g.MDI.mnuNoteAttr_Undo.Text = sz;
            g.MDI.mnuNoteAttr_Undo.Enabled = fEnabled;
        }

        static void SetRedoMenu(String strSuffix, [MarshalAs(UnmanagedType.U1)] Boolean fEnabled)
        {
            String sz = "Redo ";
            if (strSuffix != null)
            {
                sz = sz + (strSuffix);
            }

            g.MDI.RedoMenuBar.Enabled = fEnabled;
            g.MDI.RedoMenuBar.ToolTipText = sz;
            sz = "&" + (sz);
            g.MDI.EditMenu_Redo.Text = sz;
            g.MDI.EditMenu_Redo.Enabled = fEnabled;
            g.MDI.mnuNoteAttr_Redo.Text = sz;
            g.MDI.mnuNoteAttr_Redo.Enabled=fEnabled;
        }
        public static void UndoRecord(UndoAction action)
        {
            UndoRecord(action, true);
        }

        static void UndoRecord(UndoAction action, [MarshalAs(UnmanagedType.U1)] Boolean fClearRedo)
        {
            if (m_ubUndo > 0)
            {
                action.m_fEndOfBlockUndo = m_fEndOfBlockUndo;
                if (m_fMultitrackUndoRecord)
                {
                    m_fEndOfBlockUndo = false;
                }

                m_rgUndo[m_iUndoNext] = action;
                m_iUndoNext = m_iUndoNext + 1;
                if (m_iUndoNext > (Int32)m_ubUndo)
                {
                    m_iUndoNext = 0;
                }

                if (m_iUndoNext == m_iUndoOldest)
                {
                    m_rgUndo[m_iUndoOldest] = null;
                    m_iUndoOldest = m_iUndoOldest + 1;
                    if (m_iUndoOldest > (Int32)m_ubUndo)
                    {
                        m_iUndoOldest = 0;
                    }

                }

                SetUndoMenu(action.m_strUndoTip, true);
            }

            if (fClearRedo)
            {
                RedoClear();
            }

        }

        public static void UndoSetCount(Int32 c)
        {
            
            m_ubUndo = c;

            if (m_ubUndo >= 0)
            {
                Array.Resize<UndoAction>(ref m_rgUndo, m_ubUndo + 1);
                Array.Resize<UndoAction>(ref m_rgRedo, m_ubUndo + 1);
            }

            UndoClear();
            SetUndoMenu(null, true);
        }

        static Boolean m_fMultitrackUndoRecord = false;
        static Boolean m_fEndOfBlockUndo = true;
        public static void BeginMultitrackUndoRecord()
        {
            m_fMultitrackUndoRecord = true;
        }

       
        public static void EndMultitrackUndoRecord()
        {
            m_fMultitrackUndoRecord = false;
            m_fEndOfBlockUndo = true;
        }

        static Int32 m_iUndoNext = 0;
        static Int32 m_iUndoOldest = 0;
        public static void UndoDispatch()
        {

           
            Int32 i;
            UndoAction a = null;
            
            if (m_rgUndo != null)
            {
                Boolean fEndOfBlock = false;
                while (m_iUndoNext != m_iUndoOldest)
                {
                    m_iUndoNext = m_iUndoNext - 1;
                    if (m_iUndoNext < 0)
                    {
                        m_iUndoNext = (Int32)m_ubUndo;
                    }

                    if (m_iUndoNext >= m_rgUndo.Length || m_rgUndo[m_iUndoNext] == null)
                    {
                        return;
                    }

                    a = m_rgUndo[m_iUndoNext];
                    RedoRecord(a);
                    a.Dispatch();
                    fEndOfBlock = a.m_fEndOfBlockUndo;
                    m_rgUndo[m_iUndoNext] = null;
                    if (fEndOfBlock)
                    {
                        break;
                    }
                }

                if (!fEndOfBlock)
                {
                    ErrMgr.DebugAssertFalseUlc(1206);
                }

                MDI.EnableMenusTrackChanged();
                Core.InvalidateMixrPict();
                if (m_iUndoNext == m_iUndoOldest)
                {
                    SetUndoMenu(null, false);
                    return;
                }

                i = m_iUndoNext - 1;
                if (i < 0)
                {
                    i = m_ubUndo;
                }

                if (i < m_rgUndo.Length)
                {
                    a = m_rgUndo[i];
                    if (a != null)
                    {
                        SetUndoMenu(a.m_strUndoTip, true);
                        return;
                    }
                }

            }

        }

        public static void UndoClear()
        {
            if (m_rgUndo != null)
            {
                Int32 i = 0;
                if (0 <= m_ubUndo)
                {
                    do
                    {
                        m_rgUndo[i] = null;
                        i = i + 1;
                    } while (i <= m_ubUndo);
                }
            }
            m_iUndoNext = 0;
            m_iUndoOldest = 0;
            SetUndoMenu(null, false);

            RedoClear();
        }
        public static void CaptureUndoTrack(Int32 iTrack, String strUndoTip)
        {
            if (iTrack >= 1 && iTrack <= g.Tracks.Count())
            {
                UndoTrack ut = new UndoTrack(strUndoTip);
                ut.CaptureTrackBeforeEdit(iTrack);
                UndoRecord(ut, true);
            }
        }

        public static void CaptureUndoTrack(Int32 iTrack)
        {
            String strUndoName = "";
            if (iTrack >= 1 && iTrack <= g.Tracks.Count())
            {
                UndoTrack ut = new UndoTrack(strUndoName);
                ut.CaptureTrackBeforeEdit(iTrack);
                UndoRecord(ut, true);
            }

        }

        public static void NotifyTrackIndexChange(Int32 flags, Int32 iTrack, Int32 iTrackNew)
        {
            Int32 i = 0;
            if (0 <= m_ubUndo)
            {
                do
                {
                    if (m_rgUndo[i] != null)
                    {
                        m_rgUndo[i].NotifyTrackIndexChange(flags, iTrack, iTrackNew);
                    }
                    i = i + 1;
                } while (i <= m_ubUndo);
            }

        }
        public static void RedoClear()
        {
            if (m_rgRedo != null)
            {
                Int32 i = 0;
                if (0 <= m_ubUndo)
                {
                    do
                    {
                        m_rgRedo[i] = null;
                        i = i + 1;
                    } while (i <= m_ubUndo);
                }

            }

            m_iRedoNext = 0;
            m_iRedoOldest = 0;
            SetRedoMenu(null, false);
        }
        static Int32 m_ubRedo;
        static Int32 m_iRedoNext = 0;
        static Int32 m_iRedoOldest = 0;
        public static void RedoRecord(UndoAction actionToBeUndone)
        {
            if (m_ubUndo > 0)
            {
                UndoAction actionRedo = actionToBeUndone.NewRedoAction();
                if (actionRedo != null)
                {
                    m_rgRedo[m_iRedoNext] = actionRedo;
                    actionRedo.m_actionPrev = actionToBeUndone;
                    m_iRedoNext = m_iRedoNext + 1;
                    if (m_iRedoNext > (Int32)m_ubUndo)
                    {
                        m_iRedoNext = 0;
                    }
                    if (m_iRedoNext == m_iRedoOldest)
                    {
                        m_rgRedo[m_iRedoOldest] = null;
                        m_iRedoOldest = m_iRedoOldest + 1;
                        if (m_iRedoOldest > (Int32)m_ubUndo)
                        {
                            m_iRedoOldest = 0;
                        }
                    }
                    SetRedoMenu(actionRedo.m_strUndoTip, true);
                }
            }

        }
        public static void RedoDispatch()
        {
            if (m_rgRedo != null)
            {
                

                if (m_iRedoNext == m_iRedoOldest)
                {
                    ErrMgr.DebugAssertFalseUlc(1206);
                }
                else
                {
                    m_iRedoNext = m_iRedoNext - 1;
                    if (m_iRedoNext < 0)
                    {
                        m_iRedoNext = (Int32)m_ubUndo;
                    }

                    if (m_iRedoNext < m_rgRedo.Length && m_rgRedo[m_iRedoNext] != null)
                    {
                        m_rgRedo[m_iRedoNext].Dispatch();
                        UndoRecord(m_rgRedo[m_iRedoNext].m_actionPrev, false);
                        m_rgRedo[m_iRedoNext] = null;
                    }
                    else
                    {
                        return;
                    }
                }

                MDI.EnableMenusTrackChanged();

                if (m_iRedoNext == m_iRedoOldest)
                {
                    SetRedoMenu(null, false);
                }
                else
                {
                    Int32 i = m_iRedoNext - 1;
                    if (i < 0)
                    {
                        i = m_ubUndo;
                    }
                    if (i < m_rgRedo.Length)
                    {
                        UndoAction a = m_rgRedo[i];
                        if (a != null)
                        {
                            SetRedoMenu(a.m_strUndoTip, true);
                        }
                    }
                }
            }
        }
    }
}
