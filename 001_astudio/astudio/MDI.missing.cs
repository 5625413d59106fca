using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class MDI
	{
		public MDI()
		{
			InitializeComponent();
		}

		// Unhandled exceptions of any thread are reported like the UI-thread ones.
		public void MyHandler(object sender, System.UnhandledExceptionEventArgs e)
		{
			Exception ex = e.ExceptionObject as Exception;
			if (ex != null)
				LogUtil.LogExceptionUlc(1001, ex);
		}

		// Releases the designer components on explicit disposal (Dispose(true)).
		public void SyncDispose()
		{
			if (components != null)
			{
				components.Dispose();
				components = null;
			}
		}

		// Items an add-in may claim (SetAddinMenuTag packs the add-in index in the high half of
		// the tag). Unclaimed, they keep their designer tag and open the program's own page, or
		// for File > Print the Print-Sheet accessory's purchase prompt.
		public void AddinMenu_Click(object sender, System.EventArgs e)
		{
			int iTag = (int)((ToolStripItem)sender).Tag;
			if (sender == ViewMenu_Synthesizers && iTag == 13)
				PageMgr.ShowPageIfNotActive(PageMgr.PAGE_Synths);
			else if (sender == ViewMenu_MixerAutomation && iTag == 1)
			{
				StartAddingForms();
				PageMgr.ShowViewMixerAutomation();
				DoneAddingForms();
			}
			else if (sender == FileMenu_Print && iTag == 16)
				PageMgr.PromptShowHtmlWebSheet();
			else
				AddinMgr.DispatchMenu(iTag);
		}
	}
}
