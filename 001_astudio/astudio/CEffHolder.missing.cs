using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class CEffHolder
	{
		// The VST plug-in a clsid names (DXUtil.VstClsid: its DLL path from offset 12). There is no
		// VST host here: VstLoadCatch says why none loads, and strErrMsg carries that text.
		public AsNative.IVstEffect VstLoadFromClsid(string strClsid, byte[] rgbProps, out string strErrMsg)
		{
			int hr;
			string strPath = DXUtil.VstDllPathOfClsid(strClsid);
			AsNative.IVstEffect pvst = DXUtil.VstLoadCatch(strPath, out hr);
			strErrMsg = (hr != 0) ? ErrMgr.MsgOfHresult1(hr, strPath) : "";
			return pvst;
		}
	}
}
