/*
 * Builds a fixed-size dialog in code with a note list filled by ChordUtil and preselected at item
 * data 60. ShowDlg switches SynthMgr to MIDI handler 12 while the modal dialog runs and back to
 * the default handler afterwards, and while it is up HandleMidiEvent can move the selection. On OK
 * the result is the selected item's data.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using astudio;

namespace AsBase
{
	// Track > Keyboard split: pick the split note in the list or play it on the MIDI keyboard
	// (SynthMgr sends MIDI in here while the dialog is up); ShowDlg returns it, or -1 on cancel.
	public class DlgKybdSplit : System.Windows.Forms.Form
	{
		System.Windows.Forms.Label LabelSplit;
		System.Windows.Forms.ComboBox ComboNote;
		System.Windows.Forms.Button CmdOK;
		System.Windows.Forms.Button CmdCancel;

		public DlgKybdSplit()
		{
			LabelSplit = new System.Windows.Forms.Label();
			ComboNote = new System.Windows.Forms.ComboBox();
			CmdOK = new System.Windows.Forms.Button();
			CmdCancel = new System.Windows.Forms.Button();
			LabelSplit.Location = new Point(8, 8);
			LabelSplit.Size = new Size(260, 44);
			LabelSplit.Text = "Play the split key on your MIDI keyboard or select it.\r\nNotes below it move to a new track.";
			ComboNote.DropDownStyle = ComboBoxStyle.DropDownList;
			ComboNote.Location = new Point(8, 56);
			ComboNote.Size = new Size(120, 21);
			CmdOK.DialogResult = DialogResult.OK;
			CmdOK.Location = new Point(112, 88);
			CmdOK.Size = new Size(75, 25);
			CmdOK.Text = "OK";
			CmdCancel.DialogResult = DialogResult.Cancel;
			CmdCancel.Location = new Point(193, 88);
			CmdCancel.Size = new Size(75, 25);
			CmdCancel.Text = "Cancel";
			AcceptButton = CmdOK;
			CancelButton = CmdCancel;
			ClientSize = new Size(276, 121);
			Controls.AddRange(new Control[] { LabelSplit, ComboNote, CmdOK, CmdCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Split Track Using Keyboard Split Point";
			ChordUtil.FillNoteNames(ComboNote, 0, 0, 0, 128);
			// Preselects the item whose data is 60, so pressing OK straight away returns 60.
			UiCtrl.SetListIndexOfItemData(ComboNote, 60);
		}

		// A note-on from the MIDI keyboard selects that note.
		public void HandleMidiEvent(int evkind, int iNote)
		{
			// Only a kind whose 0xF000 bits equal 0x9000 passes: 0x9000 and 0x9F00 pass, 0x8000
			// does not; notes outside 0..127 are dropped as well.
			if ((evkind & 0xF000) != 0x9000 || iNote < 0 || iNote > 127)
				return;
			// MIDI input may come in off the UI thread; BeginInvoke calls this method again on the
			// form's thread without waiting, because the combo box may only be touched there.
			if (InvokeRequired)
				BeginInvoke(new Action<int, int>(HandleMidiEvent), evkind, iNote);
			else
				UiCtrl.SetListIndexOfItemData(ComboNote, iNote);
		}

		public int ShowDlg()
		{
			// Handler 12 is set before the modal loop starts, so notes played while the dialog is
			// open get routed here; the default handler is set again once ShowDialog returns.
			SynthMgr.SetMidiHandler(12);
			DialogResult dr = ShowDialog();
			SynthMgr.SetMidiHandlerDefault();
			// Cancel, Escape or closing the window all give a result other than OK, and therefore
			// -1.
			return dr == DialogResult.OK ? UiCtrl.ItemDataOfSelectedIndex(ComboNote) : -1;
		}
	}
}
