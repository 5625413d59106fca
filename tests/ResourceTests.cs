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

	[Fact]
	public void ArgumentsAndLineBreaksAreSubstituted()
	{
		RsrcUtl.Init(Strings());
		Assert.Equal("x did not close normally last time.\r\nReset all settings to their defaults?", RsrcUtl.StringRsrc1(456, "x"));
		Assert.Equal("Error 7. Please report it to a@b.", RsrcUtl.StringRsrc2(413, "7", "a@b"));
	}
}
