/*
 * Wraps one audio effect attached to a track, which is a VST effect, a DirectX filter or a native
 * effect, and routes naming, class IDs, properties, automation and editor windows to whichever one
 * is set. SetVst, SetDX and SetEff each call InitFields first, which releases the current COM
 * objects, so a holder set through them keeps only one kind. Persisted state includes saved
 * property bytes, the editor window position and a flags word holding a disabled bit. Open editor
 * forms are kept in a field until NotifyPropertyWindowClosed or Term clears it. Position and
 * disabled changes mark the sequence modified.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using AsBase;
using AsNative;

namespace astudio
{
	public partial class CEffHolder
	{
		/// <summary>
		/// Track index; ShowFxEditor treats 1 as the master mix.
		/// </summary>
		int				m_iTrack;
		/// <summary>
		/// Selects the native effect kind: 0 is reverb and 1 is EQ in Name, NumParams and
		/// ShowFxEditor.
		/// </summary>
		int				m_iNative;
		
		/// <summary>
		/// Modeless native editor; non-null only while that editor is open.
		/// </summary>
		Form			m_pformProperties;
				
		/// <summary>
		/// At most one of these three is set after SetVst, SetDX or SetEff.
		/// </summary>
		IVstEffect		m_pvst;
		DXFilter		m_pdx;
		IEff			m_peff;
		
		/// <summary>
		/// Editor position; -1 means none is known yet.
		/// </summary>
		int				m_xEditor;
		int				m_yEditor;
		/// <summary>
		/// Tag handed to AutomationUtil.SetAutoStream.
		/// </summary>
		int				m_iEffpTagPersistent;
		
		/// <summary>
		/// Bit in m_flagsPersist; the other bits are kept as they are.
		/// </summary>
		public static int FPEFF_Disabled =				0x0001;
		
		bool			m_fVsti;
		bool			m_fMidiFilter;
		bool			m_bNativeModified;
		/// <summary>
		/// Cached VST property bytes that SaveProps returns unless the VST reports changes.
		/// </summary>
		byte[]			m_rgbVstProps;
		string			m_strFxPropsPath;
		short			m_flagsPersist;

				public int			iTrack						{ get { return m_iTrack; } set { m_iTrack = value; } }
				public int			INative						{ get { return m_iNative; } set { m_iNative = value; } }

				public IVstEffect	PVst()								{ return m_pvst; }
				public IEff			PEff()								{ return m_peff; }
				public DXFilter		Dxfilt()							{ return m_pdx; }
			
				[return:MarshalAs(UnmanagedType.U1)] public bool IsVsti()				{ return m_fVsti; }
				[return:MarshalAs(UnmanagedType.U1)] public bool IsNative()				{ return m_peff != null; }
														
				[return:MarshalAs(UnmanagedType.U1)] public bool IsNativeModified()		{ return m_bNativeModified; }
					public void SetNativeModified()		{ m_bNativeModified = true; }

					public void EffSetXEditor(int x)	{ m_xEditor = x; }
					public void EffSetYEditor(int y)	{ m_yEditor = y; }
					
					public Form FormEditor()			{ return m_pformProperties; }
					public int IEffpTagPersistent()		{ return m_iEffpTagPersistent; }
					public void SetIeffpTagPersistent(int iEffp)	{ m_iEffpTagPersistent = iEffp; }

					public void SetFxPropsPath(string strFxPropsPath)	{ m_strFxPropsPath = strFxPropsPath; }
					public string FxPropsPath()							{ return m_strFxPropsPath; }
					
					public void SetFlagsPersist(int flags)	{ m_flagsPersist = (short)flags; }
					public int FlagsPersist()				{ return m_flagsPersist; }


		/// <summary>
		/// Closes the mix only while the VST is still held, and before it is released. Track,
		/// native kind, tag and the open editor form are not reset here.
		/// </summary>
		public void InitFields()
		{
			if (m_pvst != null && Rtas.IsOpenToVsti(m_pvst))
				Rtas.CloseMix();
			if (m_pvst != null)
				PageMgr.ReleaseComObject(m_pvst);
			if (m_pdx != null)
				PageMgr.ReleaseComObject(m_pdx);
			if (m_peff != null)
				PageMgr.ReleaseComObject(m_peff);

			m_pvst = null;
			m_pdx = null;
			m_peff = null;
			m_rgbVstProps = null;
			m_strFxPropsPath = null;
			m_fMidiFilter = false;
			m_fVsti = false;

			m_xEditor = -1;
			m_yEditor = -1;
			m_flagsPersist = 0;

			m_bNativeModified = false;
		}

		public void SetDX(DXFilter pdx)
		{
			InitFields();
			m_pdx = pdx;
		}

		public void SetEff(IEff peff)
		{
			InitFields();
			m_peff = peff;
		}

		/// <summary>
		/// Starts with an empty property cache, so SaveProps on an unmodified VST returns zero
		/// bytes, not null.
		/// </summary>
		public void SetVst(IVstEffect pvst)
		{
			InitFields();
			m_pvst = pvst;
			m_rgbVstProps = new byte[0];
			if (null != pvst && DXUtil.IsVsti(pvst))
			{
				m_fVsti = true;
				// The MIDI filter check runs only for instruments, so m_fMidiFilter stays false
				// for plain VST effects.
				m_fMidiFilter = DXUtil.IsPvstMidiFilter(pvst);
			}
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public bool LoadVst(string strClsid, byte[] rgbProps, out string strErrMsg)
		{
			strErrMsg = "";
			try
			{
				IVstEffect pvst = VstLoadFromClsid(strClsid, rgbProps, out strErrMsg);
				if (null != pvst)
				{
					SetVst(pvst);
					// Set after SetVst, because SetVst replaces the cache with an empty array.
					m_rgbVstProps = rgbProps;
					return true;
				}
			}
			catch (System.Exception e)
			{
				strErrMsg = ErrMgr.StrOfException(e);
			}
			// Reached when loading returned null or threw; strErrMsg then holds the loader's
			// message or the exception text.
			return false;
		}

		/// <summary>
		/// Prefers the native effect; otherwise treats the VST as an IEff.
		/// </summary>
		public IEff iEff()
		{
			if (m_peff != null)
				return m_peff;
			if (m_pvst != null)
				return (IEff)m_pvst;
			return null;
		}

		[return:MarshalAs(UnmanagedType.U1)] public bool	IsVstMidiFilter()			{ return m_fMidiFilter; }

		
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Init()
		{
			// Only a DirectX filter needs initialising; a failure is reported and returns false.
			if (m_pdx != null)
				try
				{
					m_pdx.Init();
				}
				catch (System.Exception ex)
				{
					ErrMgr.ShowExceptionUlc(9501, ex);
					return false;
				}

			return true;
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public bool Term()
		{
			int hr = 0;

			// The editor is closed before the filter is terminated.
			if (null != m_pformProperties)
			{
				m_pformProperties.Close();
				m_pformProperties = null;
			}
			if (m_pdx != null)
			{
				hr = m_pdx.Term();
				if (0 != hr)
				{
					// Gets its own warning, since the filter refuses to terminate while its
					// property windows are open.
					if (hr == unchecked((int)0x80041012))
						ErrMgr.MsgWarning0("All DirectX Property windows must be closed first.");
					else
						ErrMgr.MsgIfHresult(hr);
					return false;
				}
			}
			return true;
		}

		public int LoadProps(byte[] rgbProps)
		{
			// Returns an error HRESULT when no native effect is held.
			if (m_peff == null)
				return unchecked((int)0x8004100E);
			IntPtr ip = InteropUtil.HandleOfRgb(rgbProps);
			int hr = m_peff.LoadProps(ip.ToInt32());
			// The handle is freed after the load, whatever hr it returned.
			InteropUtil.FreeHandleOfRgb(ip);
			return hr;
		}


		public byte[] SaveProps()
		{
			byte[] rgb = null;

			if (m_pvst != null)
			{
				// VST bytes are saved again only when the plugin reports changes; if that save
				// fails the cache is cleared, so null is returned.
				if (DXUtil.IsVstModified(m_pvst))
				{
					if (ErrMgr.MsgIfHresult(DXUtil.VstSaveProps(m_pvst, ref m_rgbVstProps)))
						m_rgbVstProps = null;
				}

				rgb = m_rgbVstProps;
			}
			if (m_pdx != null)
			{
				int hr;
				int cb;
				IntPtr ip = (IntPtr)m_pdx.SaveProps(out cb, out hr);

				if (!ErrMgr.MsgIfHresult(hr))
					rgb = InteropUtil.RgbOfHandle(ip, cb);
			}
			if (m_peff != null)
			{
				int hr;
				int cb;
				IntPtr ip = (IntPtr)m_peff.SaveProps(out cb, out hr);

				if (!ErrMgr.MsgIfHresult(hr))
					rgb = InteropUtil.RgbOfHandle(ip, cb);
			}
			// Cleared on every call, even when a save failed.
			m_bNativeModified = false;

			return rgb;
		}

		public void SetTag(int iTag)
		{
			if (m_pvst != null)
				m_pvst.Tag = iTag;
			else if (m_peff != null)
				m_peff.Tag = iTag;
		}

		public string Name()
		{
			if (m_pvst != null)
				return m_pvst.Name;
			if (m_pdx != null)
				return m_pdx.Name;
			if (m_peff != null)
			{
				// Any other kind falls through to the empty name.
				switch (m_iNative)
				{
				case 0:
					return "Anvil Reverb";
				case 1:
					return "Anvil EQ";
				}
			}
			return "";
		}

		public string GetClassID()
		{			
			if (m_pvst != null)
			{
				int fVsti = m_fVsti ? 1 : 0;
				return DXUtil.VstClsid(m_pvst, fVsti);
			}
			if (m_pdx != null)
			{
				int hr;
				return m_pdx.GetClassID(out hr);
			}
			if (m_peff != null)
				return "00" + Convert.ToString(m_iNative + 1);

			return "";
		}

		public void ResetAutoStream()
		{
			if (m_peff != null)
				AutomationUtil.ResetAutoStream(m_peff);
			else if (m_pvst != null)
				AutomationUtil.ResetAutoStream(m_pvst);
		}

		/// <summary>
		/// Passes both the native effect and the VST; the helper decides which one to use.
		/// </summary>
		public int SetAutoStream(int iParam, int lValue)
		{
			return AutomationUtil.SetAutoStream(m_iTrack,
												m_peff,
												m_pvst,
												m_iEffpTagPersistent,
												iParam,
												lValue);
		}

		public int EffXEditor()
		{
			if (m_pvst != null)
			{
				// The VST reports its own window position; -1 keeps the cached value.
				int x = DXUtil.VstFilterInfoInt(m_pvst, (int)VstInfo.VSTWndPos, 1);
				if (x != -1)
					m_xEditor = x;
			}
			return m_xEditor;
		}

		public int EffYEditor()
		{
			if (m_pvst != null)
			{
				int y = DXUtil.VstFilterInfoInt(m_pvst, (int)VstInfo.VSTWndPos, 2);
				if (y != -1)
					m_yEditor = y;
			}
			return m_yEditor;
		}

		public void ShowFxEditor(Point ptTopLeft, [MarshalAs(UnmanagedType.U1)] bool fModal)
		{
			Form pformProperties = m_pformProperties;

			// An editor that is already open is brought to front, not opened a second time.
			if (pformProperties != null)
				pformProperties.Activate();
			else
			{ 
				int hr = 0;
				int x = EffXEditor();
				int y = EffYEditor();

				// A known stored position overrides the caller's point only if both coordinates
				// are non-negative.
				if (x >= 0 && y >= 0)
				{
					Point pt = new Point(x, y);
					ptTopLeft = pt;
				}
				if (m_peff != null)
				{
					int cb;
					// The dialog is seeded with a snapshot of the current native properties.
					IntPtr ip = (IntPtr)iEff().SaveProps(out cb, out hr);
					if (!ErrMgr.MsgIfHresult(hr))
					{
						byte[] rgbProps = InteropUtil.RgbOfHandle(ip, cb);
						string strName;
						int iTrack = this.m_iTrack;

						if (iTrack == 1) // Master Mix
							strName = "Master Mix";
						else
							strName = TrkUtil.TrackName(iTrack);

						switch (m_iNative)
						{
						default:
							ErrMgr.DebugAssertFalseUlc(1190);
							break;
						case 0:
							{
								DlgReverb dlg = new DlgReverb();
								UiCtrl.SetCtrlCaption(dlg, "Anvil Reverb: " + strName);
								dlg.ShowModelessDialog(this, rgbProps, ptTopLeft);
								m_pformProperties = dlg;
							}
							break;
						
						case 1:
							{
								DlgEQ dlg = new DlgEQ();
								UiCtrl.SetCtrlCaption(dlg, "Anvil Equalizer: " + strName);
								dlg.ShowModelessDialog(this, rgbProps, ptTopLeft);
								m_pformProperties = dlg;
							}
							break;
						}										
					}
				}
				else if (m_pvst != null)
				{
					// For example, a VST named "Verb" on track 3 gets "Verb for Track " followed
					// by TrkUtil.TrackNameNoTrackPrefix(3).
					string strProductName = m_pvst.Name;
					if (!String.IsNullOrEmpty(strProductName))
						strProductName += " for ";
					int iTrack = this.m_iTrack;
					if (iTrack == 1) // "Master Mix"
						strProductName += "Master Mix";
					else
						strProductName += "Track " + TrkUtil.TrackNameNoTrackPrefix(iTrack);
					DXUtil.ShowVstProperties(m_pvst, ptTopLeft, strProductName, fModal);
				}
				else
				{
					// Its returned bytes are discarded here.
					SaveProps();

					hr = m_pdx.ShowPropPage1(g.MDI.Handle.ToInt32(), -2, 0);

					if (unchecked((int)0x80041012) == hr)
						hr = 0; // user canceled

					if (!ErrMgr.MsgIfHresult(hr))
					{
						// The sequence is marked modified only if the filter says the page changed
						// it.
						if (0 != DXUtil.DxFilterInfoInt(m_pdx, (int)DXProp.DxModified))
							SeqMgr.SetSeqModified();
					}
				}
			}
		}

		public void NotifyPropertyWindowClosed(Form pformProperties)
		{
			// Forms other than the current editor are ignored.
			if (m_pformProperties == pformProperties)
			{
				// A moved window marks the sequence modified, because the position is part of the
				// saved state.
				if (m_xEditor != pformProperties.Location.X ||
					m_yEditor != pformProperties.Location.Y)
				{
					SeqMgr.SetSeqModified();
				}
				m_xEditor = pformProperties.Location.X;
				m_yEditor = pformProperties.Location.Y;
				m_pformProperties = null;
			}
		}

		public int NumParams()
		{
			if (m_pvst != null)
				return DXUtil.VstFilterInfoInt(m_pvst, (int)VstInfo.VSTNumParamsInt);
			
			// Native counts: 2 for reverb, 4 for EQ, otherwise 0.
			switch (m_iNative)
			{
			case 0: // Reverb
				return 2;
			
			case 1: // EQ
				return 4;
			}

			return 0;
		}
		
		public string ParameterName(int iParam)
		{
			if (m_pvst != null)
				return DXUtil.VstFilterInfoStr(m_pvst, (int)VstInfo.VSTParamLabel, iParam);

			// Indexes outside a kind's range fall through to an empty string.
			switch (m_iNative)
			{
			case 0: // Reverb
				switch (iParam)
				{
				case 0:
					return "Time";
				case 1:
					return "Intensity";
				}
				break;
			
			case 1: // EQ
				switch (iParam)
				{
				case 0:
					return "Bass (0 to 220Hz)";
				case 1:
					return "Low (220 to 880Hz)";
				case 2:
					return "Mid (880 to 3520Hz)";
				case 3:
					return "Treble (14080 to 22050 Hz)";
				}
				break;
			}

			return "";
		}

		public void SetDisabled([MarshalAs(UnmanagedType.U1)] bool f)
		{
			short flags = m_flagsPersist;

			// Acts only when the requested state differs from the bit, so the sequence is marked
			// modified only on a real change. For example, flags 0x0003 with f false become
			// 0x0002.
			if (f != (0 != (flags & FPEFF_Disabled)))
			{	
				short newFlags = (short)(flags &~ FPEFF_Disabled);
				m_flagsPersist = newFlags;
				if (f)
					m_flagsPersist = (short)(newFlags | FPEFF_Disabled);
				SeqMgr.SetSeqModified();
			}
		}

		[return:MarshalAs(UnmanagedType.U1)] public bool IsDisabled()	{ return 0 != (m_flagsPersist & FPEFF_Disabled); }
	}
}
