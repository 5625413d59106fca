using System;
using System.IO;
using System.Linq;
using System.Resources;
using AsBase;
using AsNative;
using astudio;
using Xunit;

// Every class that needs the program is in this collection: the program starts once, as boot.cs starts it.
[CollectionDefinition("Program")]
public class ProgramCollection : ICollectionFixture<ProgramFixture> { }

public class ProgramFixture
{
	// boot.ToString() without the message loop, in a registry that holds a returning user's answers.
	public ProgramFixture()
	{
		// The test host's arguments reach Profile.ReadCmdLine as a song to open: a scratch folder holds it.
		string strArgs = string.Join(" ", Environment.GetCommandLineArgs().Skip(1));
		int iSlash = strArgs.IndexOf('/');
		if (iSlash > 0)
			strArgs = strArgs.Substring(0, iSlash - 1);
		string strDir = Path.Combine(Path.GetTempPath(), "astudio_boot_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(strDir);
		Environment.CurrentDirectory = strDir;
		if (strArgs.Trim().Length > 0 && !strArgs.StartsWith("/"))
			File.WriteAllBytes(strArgs.Trim(), new byte[] { 0x4D, 0x54, 0x68, 0x64, 0, 0, 0, 6, 0, 1, 0, 1, 1, 0xE0,
				0x4D, 0x54, 0x72, 0x6B, 0, 0, 0, 4, 0, 0xFF, 0x2F, 0 });

		// no SoundFont prompt (25), no upgrade check (89), no tips, the warning on a second track dismissed for good (0)
		RegUtilAs.ReadRegBitsFromRegistry();
		RegUtilAs.SetRegBit(0);
		RegUtilAs.SetRegBit((int)DlgShowTip.regbit.DONTSHOWTIPS);
		RegUtilAs.SetRegBit(25);
		RegUtilAs.SetRegBit(89);

		g.MDI = new MDI();
		g.MDI.AfterConstructed1();
		RsrcUtl.Init(new ResourceManager("astudio.rsrc", typeof(MDI).Assembly));
		ImgUtil.Init();
		g.Core = new Core();
		g.Core.MdiParent = g.MDI;
		g.HSnd = new HostSoundClass();
		g.HSnd.CreateMidi(out g.Midi);
		AddinMgr.g_studio = new Studio();
		RegUtilAs1.GetRegFontAttrs(FontId.RECORD, ref g.Fa);
		MidiSequence seq;
		g.HSnd.CreateSequence(out seq);
		SeqMgr.SetSequenceCur(seq);
		g.HSnd.SetEventHandler(g.Core);
		g.MDI.AfterConstructed2();
		// the engine's events reach Core through its window handle
		IntPtr hwnd = g.Core.Handle;
	}
}
