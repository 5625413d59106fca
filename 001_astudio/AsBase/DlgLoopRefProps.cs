/*
 * Lays out a fixed dialog with a name box, two numeric entries and a label for the loop length,
 * using two small builders for the labels and entries. ShowDlg is the only entry point: it loads
 * the fields from its arguments, runs the dialog modally, and on OK writes the entries back
 * through the ref parameters. Spacing is converted from milliseconds to beats on the way in and
 * back to milliseconds on the way out, rounding both times with msecUnit as one beat.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AsBase
{
	// Properties of a loop reference: its name, how many times it repeats after playing once, and
	// the time from one start to the next in beats (0: the loop's own length). Durations come in
	// and go out in milliseconds, shown in units of msecUnit (a quarter note).
	public class DlgLoopRefProps : System.Windows.Forms.Form
	{
		System.Windows.Forms.Label LabelName, LabelRepeat, LabelSpacing, LabelLoopDur;
		System.Windows.Forms.TextBox TextName;
		System.Windows.Forms.NumericUpDown UpDownRepeat, UpDownSpacing;
		System.Windows.Forms.Button CmdOK, CmdCancel;

		public DlgLoopRefProps()
		{
			LabelName = NewLabel("Name:", 12);
			LabelRepeat = NewLabel("Repeats after first play:", 40);
			LabelSpacing = NewLabel("Beats between repeats (0 = loop length):", 68);
			LabelLoopDur = NewLabel("", 96);
			LabelLoopDur.Width = 300;
			TextName = new System.Windows.Forms.TextBox();
			TextName.Location = new Point(230, 9);
			TextName.Size = new Size(120, 20);
			// Repeats take whole numbers only, while spacing shows two decimals; both run from 0,
			// the control's default minimum, up to 999.
			UpDownRepeat = NewUpDown(37, 0);
			UpDownSpacing = NewUpDown(65, 2);
			CmdOK = new System.Windows.Forms.Button();
			CmdOK.DialogResult = DialogResult.OK;
			CmdOK.Location = new Point(194, 122);
			CmdOK.Size = new Size(75, 25);
			CmdOK.Text = "OK";
			CmdCancel = new System.Windows.Forms.Button();
			CmdCancel.DialogResult = DialogResult.Cancel;
			CmdCancel.Location = new Point(275, 122);
			CmdCancel.Size = new Size(75, 25);
			CmdCancel.Text = "Cancel";
			AcceptButton = CmdOK;
			CancelButton = CmdCancel;
			ClientSize = new Size(360, 156);
			Controls.AddRange(new Control[] { LabelName, LabelRepeat, LabelSpacing, LabelLoopDur, TextName, UpDownRepeat, UpDownSpacing, CmdOK, CmdCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Text = "Loop Properties";
		}

		System.Windows.Forms.Label NewLabel(string str, int y)
		{
			var label = new System.Windows.Forms.Label();
			label.Location = new Point(8, y);
			label.Size = new Size(220, 20);
			label.Text = str;
			return label;
		}

		System.Windows.Forms.NumericUpDown NewUpDown(int y, int cDecimals)
		{
			var ud = new System.Windows.Forms.NumericUpDown();
			ud.Location = new Point(230, y);
			ud.Size = new Size(80, 20);
			ud.DecimalPlaces = cDecimals;
			ud.Maximum = 999;
			return ud;
		}

		public bool ShowDlg(int msecLoopDur, int msecUnit, ref int repeat, ref int msecSpacing, ref string strName, int ticksPerMeasure)
		{
			// A unit of zero or less would make the decimal division below throw; with 1 the
			// numbers shown are plain milliseconds.
			if (msecUnit <= 0)
				msecUnit = 1;
			TextName.Text = strName ?? "";
			// A null name disables the box and leaves strName null on return, so callers can pass
			// null for items without a name.
			TextName.Enabled = strName != null;
			UpDownRepeat.Value = Math.Max(0, Math.Min(999, repeat));
			// Example: 1500 ms at a 500 ms unit shows 3.00 beats; the value is clamped to 0..999
			// first, because setting Value outside the control's range throws.
			UpDownSpacing.Value = Math.Max(0m, Math.Min(999m, Math.Round((decimal)msecSpacing / msecUnit, 2)));
			LabelLoopDur.Text = "Loop length: " + Math.Round((double)msecLoopDur / msecUnit, 2) + " beats";
			if (ShowDialog() != DialogResult.OK)
				return false;
			repeat = (int)UpDownRepeat.Value;
			// Back to milliseconds: 2.5 beats at a 480 ms unit gives 1200 ms; 0 stays 0 and keeps
			// the loop's own length as the spacing.
			msecSpacing = (int)Math.Round(UpDownSpacing.Value * msecUnit);
			if (strName != null)
				strName = TextName.Text;
			return true;
		}
	}
}
