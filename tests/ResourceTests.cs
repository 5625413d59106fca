using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;
using astudio;

public class ResourceTests
{
	static ResourceManager Strings()
	{
		return new ResourceManager("astudio.rsrc", typeof(RsrcUtl).Assembly);
	}

	[Fact]
	public void EveryLiteralIdTheCodePassesHasAString()
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "001_astudio", "src")))
			dir = Path.GetDirectoryName(dir);
		var rx = new Regex(@"\b(StringRsrc[0-3]?|AddRsrc|AddLineRsrc|MsgPrompt1?|MsgWarning[1-3]?|MsgAlert[0-3]?|SetCtrlCaptionIds|CtrlAddItemIds)\s*\(\s*(?:[\w.]+\s*,\s*)?(0x[0-9a-fA-F]+|\d+)\b");
		var ids = Directory.GetFiles(Path.Combine(dir, "001_astudio", "src"), "*", SearchOption.AllDirectories)
			.Where(f => f.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
			.SelectMany(f => rx.Matches(File.ReadAllText(f)).Cast<Match>())
			.Select(m => m.Groups[2].Value.StartsWith("0x") ? Convert.ToInt32(m.Groups[2].Value, 16) : int.Parse(m.Groups[2].Value))
			.Distinct().ToList();
		Assert.True(ids.Count > 150);
		ResourceManager rm = Strings();
		Assert.Empty(ids.Where(id => string.IsNullOrEmpty(rm.GetString(id.ToString()))));
	}

	// Each help page the code opens by name (from html/ beside the exe, as there is no Html.dll) ships, with the
	// anchors it is opened at.
	[Fact]
	public void EveryHelpPageTheCodeOpensShipsWithItsAnchors()
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "001_astudio", "src")))
			dir = Path.GetDirectoryName(dir);
		var rx = new Regex(@"(?:(?:ShowHtmlPage|ShowHtmlHelpInNewWindow|BookShowUrl|SearchHtmlFile|SearchEmbeddedHtmlFile|ShowDlg)\s*\(\s*@?|url(?:Help)?\s*=\s*)""(\w+)(?:#(\w*))?""|""(\w+)#([A-Za-z]\w*)""");
		var refs = Directory.GetFiles(Path.Combine(dir, "001_astudio", "src"), "*", SearchOption.AllDirectories)
			.Where(f => f.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
			.SelectMany(f => File.ReadAllLines(f).Where(l => !l.TrimStart().StartsWith("//")))
			.SelectMany(l => rx.Matches(l).Cast<Match>())
			.Select(m => new[] { m.Groups[1].Value + m.Groups[3].Value, m.Groups[2].Value + m.Groups[4].Value }).ToList();
		var pages = Directory.GetFiles(Path.Combine(dir, "001_astudio", "html"), "*.htm")
			.ToDictionary(f => Path.GetFileNameWithoutExtension(f), File.ReadAllText, StringComparer.OrdinalIgnoreCase);
		Assert.True(refs.Count > 50);
		Assert.Empty(refs.Where(r => !pages.ContainsKey(r[0]) || r[1] != "" && !pages[r[0]].Contains("name=\"" + r[1] + "\"")).Select(r => r[0] + "#" + r[1]));
	}

	[Fact]
	public void ArgumentsAndLineBreaksAreSubstituted()
	{
		RsrcUtl.Init(Strings());
		Assert.Equal("x did not close normally last time.\r\nReset all settings to their defaults?", RsrcUtl.StringRsrc1(456, "x"));
		Assert.Equal("Error 7. Please report it to a@b.", RsrcUtl.StringRsrc2(413, "7", "a@b"));
	}

	// A value that itself holds the token it replaces is put in once; the search goes on after it.
	[Fact]
	public void ArgumentHoldingTheTokenIsSubstitutedOnce()
	{
		RsrcUtl.Init(Strings());
		var task = System.Threading.Tasks.Task.Run(() => RsrcUtl.StringRsrc1(456, "50%1"));
		Assert.True(task.Wait(5000));
		Assert.Equal("50%1 did not close normally last time.\r\nReset all settings to their defaults?", task.Result);
	}
}

/*---- Boxes that read their own resources and data files ----*/
[Collection("Program")]
public class FormResourceTests
{
	const System.Reflection.BindingFlags BF = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic |
		System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static;

	// Whether open() shows a T, which is closed again, as is any "You have uncovered a problem" box.
	static bool Opens<T>(Action open) where T : System.Windows.Forms.Form
	{
		T form = null;
		var timer = new System.Windows.Forms.Timer { Interval = 200 };
		timer.Tick += (s, e) => {
			form = System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault() ?? form;
			if (form != null) form.Close();
			foreach (var msg in System.Windows.Forms.Application.OpenForms.OfType<DlgMsg>().ToList()) msg.Close();
		};
		timer.Start();
		try { open(); }
		finally { timer.Dispose(); }
		return form != null;
	}

	// A right click on the Master volume slider opens the control properties box, whose picture comes from its resources.
	[Fact]
	public void MasterSliderRightClickOpensControlProperties()
	{
		var slider = (System.Windows.Forms.Control)typeof(Core).GetField("SliderVolMaster", BF).GetValue(g.Core);
		Assert.True(Opens<DlgCtlProperties>(() => typeof(System.Windows.Forms.Control).GetMethod("OnMouseDown", BF).Invoke(slider,
			new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 2, 5, 5, 0) })));
	}

	// The program's folder: the exe's (the test host's is elsewhere).
	static string AppPathOfExe()
	{
		string strPath = Path.GetDirectoryName(typeof(MDI).Assembly.Location) + Path.DirectorySeparatorChar;
		typeof(ShellUtil).GetField("m_appPath", BF).SetValue(null, strPath);
		return strPath;
	}

	// Help > About loads vstLogo.jpg from the program's folder.
	[Fact]
	public void AboutBoxOpensWithTheLogoBesideTheExe()
	{
		AppPathOfExe();
		Assert.True(Opens<DlgAbout>(() => MDI.DoMenu(g.MENU_HELP, 12)));
	}

	// Practice > Catalog of optional exercises opens html/Catalog.htm at exer1, a URL a browser reads; Search Help
	// finds the local pages' topics by their titles.
	[Fact]
	public void HelpPageIsFoundAndSearchFindsTopicsByTitle()
	{
		Assert.Equal("file://" + AppPathOfExe() + "html" + Path.DirectorySeparatorChar + "Catalog.htm#exer1", PageMgr.FullyQualifiedUrlOrErr("Catalog#exer1"));
		Assert.Equal(4, SearchHtmlMod.SearchHtml("Ear training"));
		Assert.Equal("Practice/Ear training/Chord: ", SearchHtmlMod.SearchResultTopic(1));
	}
}
