using System;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using Microsoft.Win32;

using AsBase;
using IAddins;

namespace astudio
{
	/// <summary>
	/// app.main()
	/// </summary>
	public sealed class boot
	{
		/// <summary>
		/// Startup entry point. It returns "0" after the message loop ends, and "" if the loop
		/// never ran or startup failed.
		/// </summary>
		public sealed override string ToString()
		{
			// Reported with any startup error. A failure inside CreateMidi reports ".8", and one
			// in HostSoundClass reports ".7".
			int iStep = 0;
			string str = "";
			Exception eGen = null;

			// Read first, before any window exists, so the keys held at launch are captured.
			Profile.g_iKeysPressedAtStartup = 0; // 0,1(shift),2(control),3(both)
			if (UiCtrl.IsShiftKeyPressed())
				Profile.g_iKeysPressedAtStartup |= 0x1;
			if (UiCtrl.IsCtrlKeyPressed())
				Profile.g_iKeysPressedAtStartup |= 0x2;

			// ==================================
			// [We HAVE to clear so can restart!]      See also MDI.Destructor.
			// ==================================
			g.MDI = null;
			g.Midi = null;      // MUST be before new Core()
			g.HSnd = null;
			g.Fa = null;
			// ================ 
			// RUN ON FIRST ONLY
			try
			{
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				iStep = 1;
				// Add the event handler for handling UI thread exceptions to the event.
				Application.ThreadException += new ThreadExceptionEventHandler(Module1.MyThreadExceptionHandler);
				iStep = 2;
				// Set the unhandled exception mode to force all Windows Forms errors to go through
				// our handler.
				AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Module1.MyUnhandledExceptionEventHandler);

				iStep = 3;
				g.MDI = new MDI();
				g.MDI.AfterConstructed1();

				iStep = 4;
				RsrcUtl.Init(new ResourceManager("astudio.rsrc", g.MDI.GetType().Assembly));
				iStep = 5;
				ImgUtil.Init();
				
				iStep = 6;
				g.Core = new Core();
				iStep = 7;
				g.Core.MdiParent = g.MDI;

				// setup hostsound
				g.HSnd = new AsNative.HostSoundClass();	// com class
				iStep = 8;
				g.HSnd.CreateMidi(out g.Midi);
				iStep = 9;
				AddinMgr.g_studio = new Studio();		// Midi-Event handling BEFORE addin-load.
				iStep = 10;
				RegUtilAs1.GetRegFontAttrs(FontId.RECORD, ref g.Fa);

				iStep = 11;
				AsNative.MidiSequence m_seqEmpty;
				g.HSnd.CreateSequence(out m_seqEmpty);		// make empty sequence ASAP (MidiClock dependant)
				iStep = 12;
				SeqMgr.SetSequenceCur(m_seqEmpty);		// UpdateMidiClock()
				iStep = 13;
				// Core receives native events only after the empty sequence is current.
				g.HSnd.SetEventHandler(g.Core);

				iStep = 14;
				g.MDI.AfterConstructed2();          // Recs,Addins,Sounds,Title,Size from Regpkd

				// Above 1 the message loop is skipped and the method returns "".
				if (g.State() > g.GSTATE_Running)
				{
					str = "";			// likely an upgrade msg
				}
				else
				{
					iStep = 15;
					Application.Run(g.MDI);	// process Windows messages
					str = "0";
				}
			}
			catch(Exception ex)
			{
				eGen = ex;
				ErrMgr.ShowExceptionUlc(1000, eGen, "." + Convert.ToString(iStep));
			}
			return str;
		}
	}
}
