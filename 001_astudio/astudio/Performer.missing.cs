using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Performer
	{
		// Writes the run set to fullpath as DoOpenProg reads it: the ID, the widget and link counts,
		// the comments, each widget slot (an empty one as class -1) with its tool's values one a
		// line up to EndTool, the links by slot, EndProg. A program without a name asks for one.
		// False when that is cancelled or the file can't be written.
		public static unsafe bool SaveProg(string fullpath)
		{
			if (string.IsNullOrEmpty(m_progFilename) || string.IsNullOrEmpty(fullpath)) {
				if (!PageMgr.PromptPathProg(ref fullpath, PageMgr.PROMPT_PATH_Save))
					return false;
			}
			int cLinks = 0;
			for (int iLink = -1; NextLink(ref iLink); )
				cLinks++;
			try {
				using (StreamWriter w = new StreamWriter(fullpath)) {
					w.WriteLine(StrUtl.Quote(FILE_ID));
					w.WriteLine(m_wsRun.cWids + "," + cLinks);
					if (!string.IsNullOrEmpty(m_comments))
						w.WriteLine(m_comments);
					w.WriteLine("EndComments");
					for (int iWid = 0; iWid < m_wsRun.cWids; iWid++) {
						PtoolEntry wid = m_wsRun.rgWid[iWid];
						string strPos = "," + wid.x + "," + wid.y;
						if (wid.instTool == null) {
							w.WriteLine("-1,-1" + strPos);
							continue;
						}
						if (wid.iXTool == INTERNAL_TOOL)
							w.WriteLine("-1," + wid.iClass + strPos);
						else {
							int iAddin = m_rgXTool[wid.iXTool].iAddin;
							w.WriteLine(AddinMgr.PathDll(iAddin) + "," + AddinMgr.Name(iAddin) + "," + wid.iClass + strPos);
						}
						object[] rgValues = new object[16];
						int cValues = 0, flagsSave = 0;
						IPtool tool = wid.instTool;
						if (tool is PtoolSndMod)
							((PtoolSndMod) tool).SaveProg(ref rgValues, ref cValues, &flagsSave);
						else if (tool is PtoolKybd)
							((PtoolKybd) tool).SaveProg(ref rgValues, ref cValues);
						else if (tool is PtoolShift)
							((PtoolShift) tool).SaveProg(ref rgValues, ref cValues);
						else if (tool is PtoolRandom)
							((PtoolRandom) tool).SaveProg(ref rgValues, ref cValues);
						else if (tool is PtoolSeq)
							((PtoolSeq) tool).SaveProg(ref rgValues, ref cValues);
						for (int i = 0; i < cValues; i++)
							w.WriteLine(Convert.ToString(rgValues[i]));
						w.WriteLine("EndTool");
					}
					for (int iLink = -1; NextLink(ref iLink); )
						w.WriteLine(m_rgLink[iLink].iWidSrc + "," + m_rgLink[iLink].iWidDst + ","
							+ m_rgLink[iLink].iConnSrc + "," + m_rgLink[iLink].iConnDst);
					w.WriteLine(StrUtl.Quote("EndProg"));
				}
			}
			catch (Exception exc) {
				LogUtil.LogExceptionUlc(7333, exc);
				ErrMgr.MsgWarningEx(exc, fullpath);
				return false;
			}
			SetProgFilePath(fullpath);
			MDI.RecentFileListAdd(fullpath);
			m_fModified = false;
			return true;
		}
	}
}
