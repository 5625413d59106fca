using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using AsBase;
using astudio;

/*---- AsBase: the conversion, packed-string, path and registry-bit rules the jobs rest on ----*/
public class AsBaseTests
{
	[Fact]
	public unsafe void FxParmSurvivesThePackedEventString()
	{
		// The 3-char sequencer prefix comes first; -3 is stored as 253.
		string str = "abc" + CtrlUtl.EncodeFxParm(-3, 7, 1, -5);
		int iEffp, iParam, flags, val;
		CtrlUtl.DecodeFxParm(str, &iEffp, &iParam, &flags, &val);
		Assert.Equal(new[] { -3, 7, 1, -5 }, new[] { iEffp, iParam, flags, val });
	}

	[Fact]
	public void VstClsidKeepsFlagsAndPathAtTheirOffsets()
	{
		string strClsid = DXUtil.SZ_VST + StrUtl.StrOfLong1(0x12345678) + StrUtl.StrOfLong(-7) + @"C:\vst\a.dll";
		Assert.Equal(-7, DXUtil.VstFlagsOfClsid(strClsid));
		Assert.Equal(@"C:\vst\a.dll", DXUtil.VstDllPathOfClsid(strClsid));
	}

	[Fact]
	public void ViewInfoFieldsHold14BitsWith3fffAsNone()
	{
		// ViewRoll saves cInst - 1 & 0x3fff, so no instruments reads back as 0x3fff.
		string str = StrUtl.Str(2) + StrUtl.Str3fff(-1 & 0x3fff) + StrUtl.Str3fff(300);
		Assert.Equal(2, StrUtl.IffIn(str, 0));
		Assert.Equal(0x3fff, StrUtl.I3fffIn(str, 1));
		Assert.Equal(300, StrUtl.I3fffIn(str, 3));
		Assert.Equal(5, str.Length);
	}

	[Fact]
	public void RangedEntryParsesOnlyWholeNumbersInRange()
	{
		int i = 9; string strErr = "";
		Assert.True(Conv.ToInt32(" 128 ", ref i, 1, 128, ref strErr));
		Assert.Equal(128, i);
		Assert.False(Conv.ToInt32("129", ref i, 1, 128, ref strErr));
		Assert.Contains("128", strErr);
		Assert.False(Conv.ToInt32("1.5", ref i, 1, 128, ref strErr));
		Assert.Equal(128, i);		// a failed entry leaves the value
		Assert.Equal(-12, Conv.Val(" -12abc"));
		Assert.True(Conv.ToBool((byte)1) && !Conv.ToBool("0"));
	}

	[Fact]
	public void FieldsSplitOnCommasAndTheLastTakesTheRest()
	{
		string s1 = "", s2 = "", s3 = "";
		Assert.True(StrUtl.SplitString3("1.0, 2.0,2012.02.02,x", ref s1, ref s2, ref s3));
		Assert.Equal(new[] { "1.0", "2.0", "2012.02.02,x" }, new[] { s1, s2, s3 });
		Assert.False(StrUtl.SplitString2("12", ref s1, ref s2));
		Assert.Equal("ab", StrUtl.Left("ab", 125));
		Assert.Equal("", StrUtl.Mid("ab", 5, 2));
		Assert.Equal("b", StrUtl.Skip("ab", 1));
		int iLine = -1; string strLine = "";
		Assert.True(StrUtl.GetNextLine("a\r\nb\r\n", ref iLine, ref strLine) && strLine == "a");
		Assert.True(StrUtl.GetNextLine("a\r\nb\r\n", ref iLine, ref strLine) && strLine == "b");
		Assert.False(StrUtl.GetNextLine("a\r\nb\r\n", ref iLine, ref strLine));
	}

	[Fact]
	public void SongPathSplitsAndJoinsBack()
	{
		string dir = "", name = "", ext = "";
		BaseFileUtil.SplitPath(@"C:\Songs\Untitled3.mid", ref dir, ref name, ref ext);
		Assert.Equal(new[] { @"C:\Songs\", "Untitled3", "mid" }, new[] { dir, name, ext });
		Assert.Equal(@"C:\Songs\Untitled3.mid", BaseFileUtil.MakePath(dir, name, ext));
		// A sample under the wave folder is kept relative and made full again.
		string rel = BaseFileUtil.RelativePath(@"C:\Waves\x\a.wav", @"C:\Waves");
		Assert.True(BaseFileUtil.IsRelativePath(rel));
		Assert.Equal(@"C:\Waves\x\a.wav", BaseFileUtil.MakeFullPath(rel, @"C:\Waves\"));
		Assert.False(BaseFileUtil.IsRelativePath(BaseFileUtil.RelativePath(@"D:\a.wav", @"C:\Waves")));
	}

	[Fact]
	public void FontLinkRoundTrips()
	{
		FontAttrs fa = new FontAttrs();
		fa.Name = "Courier New"; fa.Size = 8.25F; fa.Style = System.Drawing.FontStyle.Bold; fa.CharSet = 204;
		IAddins.IFontAttrs fa2 = FontAttrs.FromLink(fa.GetLink());
		Assert.Equal(fa.GetLink(), fa2.GetLink());
		Assert.Equal(8.25F, fa2.Size);
	}

	// Every registry bit id the code names, with the ones that must be the same bit.
	static IEnumerable<KeyValuePair<string, int>> RegBitIds()
	{
		Type[] rgt = { typeof(RU), typeof(AppReg), typeof(REG_BITS), typeof(RegBit), typeof(RegInfo), typeof(RA) };
		foreach (Type t in rgt)
			foreach (FieldInfo fi in t.GetFields(BindingFlags.Public | BindingFlags.Static))
				yield return new KeyValuePair<string, int>(t.Name + "." + fi.Name, Convert.ToInt32(fi.GetValue(null)));
		foreach (Type t in new[] { typeof(REG_BIT), typeof(HKLM), typeof(REG.BI), typeof(BitsHelp.State) })
			foreach (object o in Enum.GetValues(t))
				if (!(o is HKLM && (HKLM)o == HKLM.AppBackgroundColor))
					yield return new KeyValuePair<string, int>(t.Name + "." + o, (int)o);
	}

	[Fact]
	public void RegistryBitsAreDistinctAndRoundTrip()
	{
		var rg = RegBitIds().ToList();
		Assert.All(rg, kv => Assert.InRange(kv.Value, 0, 255));
		// Shared on purpose: the 0..127 scale (volume, pan, helium volume) and wave autoscale.
		var same = new[] { new[] { "RU.bitVol127", "REG_BIT.PAN_INT_127", "RA.HeliumVol" },
			new[] { "REG_BIT.DRAW_WAVES_NOT_AUTOSCALE", "HKLM.NoAutoVCRange" } };
		foreach (var grp in rg.GroupBy(kv => kv.Value).Where(g => g.Count() > 1))
			Assert.Contains(same, s => grp.All(kv => s.Contains(kv.Key)));
		// bits another test's program start set (its first-run answers) stay as they are
		var rgOff = rg.Where(o => !RegUtilAs.TestRegBit(o.Value)).ToList();
		foreach (var kv in rgOff) {
			RegUtilAs.SetRegBitTo1(kv.Value, true, false);
			Assert.Equal(rgOff.Where(o => o.Value == kv.Value).Count(), rgOff.Count(o => RegUtilAs.TestRegBit(o.Value)));
			RegUtilAs.SetRegBitTo1(kv.Value, false, false);
			Assert.False(RegUtilAs.TestRegBit(kv.Value));
		}
	}
}

/*---- The options page's check boxes write the registry bits their settings are read from ----*/
[Collection("Program")]
public class OptionsBitsTests
{
	// box, the bit the program reads for it (Core.LoadSettings, Profile.ReadCmdLine, ViewStaff), whether the box shows the bit's opposite
	[Theory]
	[InlineData("CheckReloadSongOnStartup", 180, true)]
	[InlineData("CheckCreateLogFile", 166, false)]
	[InlineData("CheckAutoTie", 219, false)]
	[InlineData("CheckClickToInsertNote", 192, true)]
	public void CheckBoxWritesTheBitItsSettingIsReadFrom(string strBox, int iBit, bool fInverse)
	{
		MDI.DoMenu(g.MENU_VIEW, 27);			// Options
		Options page = System.Windows.Forms.Application.OpenForms.OfType<Options>().First();
		var cb = (System.Windows.Forms.CheckBox)typeof(Options).GetField(strBox, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(page);
		var timer = new System.Windows.Forms.Timer { Interval = 200 };		// the log box's warning
		timer.Tick += (s, e) => { foreach (var f in System.Windows.Forms.Application.OpenForms.OfType<DlgMsg>().ToList()) f.Close(); };
		timer.Start();
		MethodInfo click = typeof(System.Windows.Forms.Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);
		try
		{
			for (int i = 0; i < 2; i++)
			{
				click.Invoke(cb, new object[] { EventArgs.Empty });
				Assert.Equal(cb.Checked != fInverse, RegUtilAs.TestRegBit(iBit));
			}
		}
		finally
		{
			timer.Dispose();
			MDI.DoMenu(g.MENU_VIEW, 0);			// Mixer
		}
	}
}
