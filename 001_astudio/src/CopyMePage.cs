/*
 * Shows and stores the options for the Copy-Me practice mode in a borderless page with combo boxes
 * and check boxes. When the page is shown, ShowHide fills each control from the stored option
 * bits. It also turns on step mode, sensitivity display and mouse-up key release, and records the
 * instance in a static slot. Hiding turns those off, clears the slot and reports the page unloaded
 * to PageMgr. Each control's handler writes its change straight back through RegUtilAs. A static
 * flag makes the handlers skip writing while the code itself is changing controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IAddins;

using AsBase;
using addUtil;

namespace astudio
{
	public class CopyMePage : IAddins.IAsEditForm
	{
		private System.Windows.Forms.ComboBox ComboMinNote;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ToolTip ToolTip1;
		private System.Windows.Forms.CheckBox CheckShowHintsOnKybd;
		private System.Windows.Forms.CheckBox CheckSoundWhenAdv;
		private System.Windows.Forms.CheckBox CheckSoundWhenKeysPressed;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox ComboAdv;
		private System.Windows.Forms.Label LabelPracticing;
		private System.Windows.Forms.Button CmdEditTrack;
		private System.ComponentModel.IContainer components;

		private static CopyMePage m_pformActive = null;

		private const int hideSHOW = 2;
		private const int hideHIDE = 64;

		private const int REG_ADVANCE_A_NOTE_WHEN_AT_LEAST_1_KEY_IS_PRESSED = 201;
		private const int REG_ADVANCE_A_NOTE_WHEN_THE_RIGHT_KEYS_ARE_PRESSED = 202;
		private const int REG_DONT_DISPLAY_KYBD_HINTS_WHEN_NOTES_SHOULD_BE_PRESSED = 203;
		private const int REG_PLAY_A_NOTE_WHEN_ADVANCING = 204;
		private const int REG_DONT_MAKE_A_NOTE_BY_PRESSING_KEYS = 205;

		private const int PAGEID_TRACK = 1;
		private const int PAGEID_KEYBOARD = 4;
		private const int PAGEID_COPY_ME = 24;

		public CopyMePage()
		{
			// If InitializeComponent throws, this stays false and the finally block disposes the
			// partly built form before the exception propagates.
			bool fInitCompleted = false;

			try
			{
				InitializeComponent();
				fInitCompleted = true;
			}
			finally
			{
				if (!fInitCompleted)
					base.Dispose(true);
			}
		}		

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ComboMinNote = new System.Windows.Forms.ComboBox();
			this.ComboAdv = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.CmdEditTrack = new System.Windows.Forms.Button();
			this.CheckShowHintsOnKybd = new System.Windows.Forms.CheckBox();
			this.CheckSoundWhenAdv = new System.Windows.Forms.CheckBox();
			this.CheckSoundWhenKeysPressed = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.LabelPracticing = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// ComboMinNote
			// 
			this.ComboMinNote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboMinNote.Location = new System.Drawing.Point(96, 33);
			this.ComboMinNote.Name = "ComboMinNote";
			this.ComboMinNote.Size = new System.Drawing.Size(115, 21);
			this.ComboMinNote.TabIndex = 0;
			this.ToolTip1.SetToolTip(this.ComboMinNote, "Smallest note to show");
			this.ComboMinNote.SelectedIndexChanged += new System.EventHandler(this.ComboMinNote_SelectedIndexChanged);
			// 
			// ComboAdv
			// 
			this.ComboAdv.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboAdv.FormattingEnabled = true;
			this.ComboAdv.Items.AddRange(new object[] {
            "each note has been pressed",
            "each note that should be pressed is currently pressed",
            "each note that should be pressed is pressed, and no more"});
			this.ComboAdv.Location = new System.Drawing.Point(96, 62);
			this.ComboAdv.Name = "ComboAdv";
			this.ComboAdv.Size = new System.Drawing.Size(320, 21);
			this.ComboAdv.TabIndex = 4;
			this.ComboAdv.SelectedIndexChanged += new System.EventHandler(this.ComboAdv_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(56, 38);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(37, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Show:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// CmdEditTrack
			// 
			this.CmdEditTrack.Location = new System.Drawing.Point(346, 33);
			this.CmdEditTrack.Name = "CmdEditTrack";
			this.CmdEditTrack.Size = new System.Drawing.Size(70, 24);
			this.CmdEditTrack.TabIndex = 12;
			this.CmdEditTrack.Text = "Edit track";
			this.ToolTip1.SetToolTip(this.CmdEditTrack, "Edit the contents of the active track");
			this.CmdEditTrack.UseVisualStyleBackColor = true;
			this.CmdEditTrack.Click += new System.EventHandler(this.CmdEditTrack_Click);
			// 
			// CheckShowHintsOnKybd
			// 
			this.CheckShowHintsOnKybd.AutoSize = true;
			this.CheckShowHintsOnKybd.Location = new System.Drawing.Point(434, 22);
			this.CheckShowHintsOnKybd.Name = "CheckShowHintsOnKybd";
			this.CheckShowHintsOnKybd.Size = new System.Drawing.Size(281, 17);
			this.CheckShowHintsOnKybd.TabIndex = 2;
			this.CheckShowHintsOnKybd.Text = "Show dots on keyboard when keys should be pressed";
			this.CheckShowHintsOnKybd.UseVisualStyleBackColor = true;
			this.CheckShowHintsOnKybd.Click += new System.EventHandler(this.CheckShowHintsOnKybd_Click);
			// 
			// CheckSoundWhenAdv
			// 
			this.CheckSoundWhenAdv.AutoSize = true;
			this.CheckSoundWhenAdv.Location = new System.Drawing.Point(434, 45);
			this.CheckSoundWhenAdv.Name = "CheckSoundWhenAdv";
			this.CheckSoundWhenAdv.Size = new System.Drawing.Size(257, 17);
			this.CheckSoundWhenAdv.TabIndex = 2;
			this.CheckSoundWhenAdv.Text = "Make note sounds when keys should be pressed";
			this.CheckSoundWhenAdv.UseVisualStyleBackColor = true;
			this.CheckSoundWhenAdv.Click += new System.EventHandler(this.CheckSoundWhenAdv_Click);
			// 
			// CheckSoundWhenKeysPressed
			// 
			this.CheckSoundWhenKeysPressed.AutoSize = true;
			this.CheckSoundWhenKeysPressed.Location = new System.Drawing.Point(434, 68);
			this.CheckSoundWhenKeysPressed.Name = "CheckSoundWhenKeysPressed";
			this.CheckSoundWhenKeysPressed.Size = new System.Drawing.Size(226, 17);
			this.CheckSoundWhenKeysPressed.TabIndex = 2;
			this.CheckSoundWhenKeysPressed.Text = "Make note sounds when keys are pressed";
			this.CheckSoundWhenKeysPressed.UseVisualStyleBackColor = true;
			this.CheckSoundWhenKeysPressed.Click += new System.EventHandler(this.CheckSoundWhenKeysPressed_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(11, 65);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(82, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Advance when:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// LabelPracticing
			// 
			this.LabelPracticing.AutoSize = true;
			this.LabelPracticing.Location = new System.Drawing.Point(6, 8);
			this.LabelPracticing.Name = "LabelPracticing";
			this.LabelPracticing.Size = new System.Drawing.Size(0, 13);
			this.LabelPracticing.TabIndex = 5;
			// 
			// CopyMePage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(736, 95);
			this.ControlBox = false;
			this.Controls.Add(this.LabelPracticing);
			this.Controls.Add(this.ComboAdv);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.CheckShowHintsOnKybd);
			this.Controls.Add(this.CheckSoundWhenAdv);
			this.Controls.Add(this.CheckSoundWhenKeysPressed);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ComboMinNote);
			this.Controls.Add(this.CmdEditTrack);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "CopyMePage";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Static, so shared by every instance. It is true while ShowHide fills controls or a
		/// handler stores a value, which makes the handlers do nothing instead of writing back.
		/// </summary>
		static bool m_fIgnoreEvents;

		public override bool ShowHide(int flags)
		{
			// Both bits may be set at once; the show branch runs first, so such a call ends with
			// the page hidden.
			if ((flags & hideSHOW) != 0)
			{
				m_fIgnoreEvents = true;
				PosMgr.SetStepMode(true);

				BackColor = g.Core.BackColor;

				SetTrackOrLoop(Core.TrackActive());
				ChordUtil.FillMinNoteCombo(ComboMinNote);
				AsBase.UiCtrl.SetListIndexOfItemData(ComboMinNote, Quantize.GetRegNlenMinNote());

				// Two bits map to one combo index: neither set gives 0, only the first gives 1,
				// and the second gives 2 whether or not the first is set.
				int iAdv = 0;
				if (RegUtilAs.TestRegBit(REG_ADVANCE_A_NOTE_WHEN_AT_LEAST_1_KEY_IS_PRESSED))
					iAdv = 1;

				if (RegUtilAs.TestRegBit(REG_ADVANCE_A_NOTE_WHEN_THE_RIGHT_KEYS_ARE_PRESSED))
					iAdv = 2;

				AsBase.UiCtrl.SetCtrlListIndex(ComboAdv, iAdv);

				AsBase.UiCtrl.SetCheckBox(
						CheckShowHintsOnKybd,
						!RegUtilAs.TestRegBit(REG_DONT_DISPLAY_KYBD_HINTS_WHEN_NOTES_SHOULD_BE_PRESSED));

				// Unlike the other two boxes, this one is checked when its bit is set, and its click
				// handler stores the checked state back unchanged, so both directions stay consistent.
				AsBase.UiCtrl.SetCheckBox(CheckSoundWhenAdv,
						RegUtilAs.TestRegBit(REG_PLAY_A_NOTE_WHEN_ADVANCING));

				AsBase.UiCtrl.SetCheckBox(CheckSoundWhenKeysPressed,
						!RegUtilAs.TestRegBit(REG_DONT_MAKE_A_NOTE_BY_PRESSING_KEYS));

				m_fIgnoreEvents = false;

				// Assigned only after the controls are filled, so IsActive and Active report no
				// page during filling.
				m_pformActive = this;

				Core.SetSensitivityVisible(true);
				PosMgr.SetStepMode(true);
				// With step mode already on, the staff or tablature steps to the next note when the
				// position is not at a note's start; a note starting there keeps the position, so
				// showing the page again moves nothing.
				PosMgr.AdvanceOneStep(1);
				Kybd.MouseUpToReleaseKey(true);

				Visible = true;
			}

			if ((flags & hideHIDE) != 0)
			{
				Hide();

				m_pformActive = null;
				PosMgr.SetStepMode(false);
				Core.SetSensitivityVisible(false);
				Kybd.MouseUpToReleaseKey(false);

				PageMgr.FormIsUnloaded(PAGEID_COPY_ME);
			}

			return true;
		}

		public override void SetTrackOrLoop(int iTrackOrLoop)
		{
			LabelPracticing.Text = "Practicing track " + TrkUtil.TrackName(iTrackOrLoop) + " with Copy-Me";
		}

		public static bool IsEditFormVisible()
		{
			// False when no page is recorded; otherwise the recorded page's own Visible value.
			if (m_pformActive != null)
				return m_pformActive.Visible;
			return false;
		}

		public static CopyMePage Active()
		{
			return m_pformActive;
		}

		public static bool IsActive()
		{
			return m_pformActive != null;
		}

		public static bool IsActiveOrInitializing()
		{
			// The casts to object compare references rather than text, so a caption with equal
			// text held in another string instance gives false.
			return (object)PageMgr.CaptionOfActivePageForReg() == (object)AsK.PAGENAME_Copy_Me;
		}

		private void ComboMinNote_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(ComboMinNote);

			if (!m_fIgnoreEvents)
			{
				int iMinNote = AsBase.UiCtrl.ItemDataOfSelectedIndex(ComboMinNote);
				// When PageMgr warns that the chosen length does not suit the active track, the
				// stored value is used instead of the selection.
				if (PageMgr.WarningIfBadTicksPerQNote(iMinNote, Core.TrackActive()))
					iMinNote = Quantize.GetRegNlenMinNote();

				// Any handler that runs while the value is being stored sees the flag and skips
				// its write.
				m_fIgnoreEvents = true;
				Quantize.SetRegNlenMinNote(iMinNote);
				m_fIgnoreEvents = false;


				// The staff is updated only when one is active; otherwise only the stored value
				// changes.
				if (TrkStaff.Active() != null)
					TrkStaff.Active().SetNlenMinNote(iMinNote);
			}
		}

		private void ComboAdv_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LogUtil1.LogControlClick(ComboAdv);

			if (!m_fIgnoreEvents)
			{
				int iAdv = ComboAdv.SelectedIndex;

				// The index becomes two cumulative bits: 0 clears both, 1 sets only the first, and
				// 2 sets both, matching how ShowHide reads them back.
				RegUtilAs.SetRegBitTo(REG_ADVANCE_A_NOTE_WHEN_AT_LEAST_1_KEY_IS_PRESSED,
										iAdv >= 1);
				RegUtilAs.SetRegBitTo(REG_ADVANCE_A_NOTE_WHEN_THE_RIGHT_KEYS_ARE_PRESSED,
										iAdv >= 2);
			}
		}

		private void CheckShowHintsOnKybd_Click(object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents)
			{
				// The stored bit is the inverse of the box, so unchecking stores true. The
				// keyboard page is then repainted so its dots follow the new setting.
				RegUtilAs.SetRegBitTo(
						REG_DONT_DISPLAY_KYBD_HINTS_WHEN_NOTES_SHOULD_BE_PRESSED,
						!AsBase.UiCtrl.TestCheckBox(CheckShowHintsOnKybd));

				PageMgr.InvalidateWinIfVisible(PAGEID_KEYBOARD);
			}
		}

		private void CheckSoundWhenAdv_Click(object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents)
			{
				RegUtilAs.SetRegBitTo(REG_PLAY_A_NOTE_WHEN_ADVANCING,
							AsBase.UiCtrl.TestCheckBox(CheckSoundWhenAdv));
			}
		}

		private void CheckSoundWhenKeysPressed_Click(object sender, System.EventArgs e)
		{
			if (!m_fIgnoreEvents)
			{
				// Inverted like the hints box: an unchecked box sets the stored bit.
				RegUtilAs.SetRegBitTo(REG_DONT_MAKE_A_NOTE_BY_PRESSING_KEYS,
						!AsBase.UiCtrl.TestCheckBox(CheckSoundWhenKeysPressed));
			}
		}

		private void CmdEditTrack_Click(object sender, System.EventArgs e)
		{
			PageMgr.ShowPageIfNotActive(PAGEID_TRACK);
		}

		protected override void Dispose(bool b)
		{
			try
			{
				if (b)
				{
					if (components != null)
						components.Dispose();
				}
			}
			finally
			{
				// Runs in finally, so the base form is disposed even if disposing the components
				// throws.
				base.Dispose(b);
			}
		}
	}
}
