/*
 * Three modal dialogs that edit or choose data of one track. DlgFilterEvents deletes every event
 * of the checked kinds from a track, then reports the change and restores the play position.
 * DlgShowLoops lists loop names in a checked list the user can reorder, and returns whether it was
 * not cancelled. DlgLyric edits the lyrics of one of eight verses at a time, saves a verse before
 * switching away from it, and returns whether lyrics or the font changed. In each dialog the
 * constructor builds and localizes the form, and the caller then calls ShowDlg, which sets the
 * state and blocks until the form closes.
 */
namespace astudio
{
   using System;
   using System.ComponentModel;
   using System.Drawing;
   using System.Windows.Forms;
   using AsBase;
   using AsNative;
   using Microsoft.VisualC;

   public class DlgFilterEvents: System.Windows.Forms.Form
   {
      private System.Windows.Forms.CheckBox Options_1;
      private System.Windows.Forms.CheckBox Options_0;
      private System.Windows.Forms.Button CmdCancel;
      private System.Windows.Forms.Button CmdOk;
      private System.Windows.Forms.Label Label1;
      private System.ComponentModel.Container components = null;
      /// <summary>
      /// Track index stored by ShowDlg before showing. CmdOk_Click does nothing, and does not
      /// close, unless it is above zero.
      /// </summary>
      private int m_iTrack;

      public DlgFilterEvents()
      {
         // If InitializeComponent or AfterConstructed throws, fOK stays false and the half-built
         // form is disposed before the exception propagates.
         bool fOK = false;

         try
         {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            AfterConstructed();
            fOK = true;
         }
         finally
         {
            if (fOK == false)
               Dispose(true);
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
               components.Dispose();
         }
         base.Dispose(disposing);
      }


      #region Windows Form Designer generated code

      private void InitializeComponent()
      {
         this.Options_0 = new System.Windows.Forms.CheckBox();
         this.Options_1 = new System.Windows.Forms.CheckBox();
         this.CmdCancel = new System.Windows.Forms.Button();
         this.CmdOk = new System.Windows.Forms.Button();
         this.Label1 = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // Options_0
         // 
         this.Options_0.Location = new System.Drawing.Point(24, 49);
         this.Options_0.Name = "Options_0";
         this.Options_0.Size = new System.Drawing.Size(130, 17);
         this.Options_0.TabIndex = 3;
         this.Options_0.Text = "System Exclusive";
         // 
         // Options_1
         // 
         this.Options_1.Location = new System.Drawing.Point(24, 65);
         this.Options_1.Name = "Options_1";
         this.Options_1.Size = new System.Drawing.Size(130, 17);
         this.Options_1.TabIndex = 4;
         this.Options_1.Text = "Program Change";
         // 
         // CmdCancel
         // 
         this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.CmdCancel.Location = new System.Drawing.Point(340, 65);
         this.CmdCancel.Name = "CmdCancel";
         this.CmdCancel.Size = new System.Drawing.Size(74, 25);
         this.CmdCancel.TabIndex = 2;
         this.CmdCancel.Text = "Cancel";
         this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
         // 
         // CmdOk
         // 
         this.CmdOk.Location = new System.Drawing.Point(268, 65);
         this.CmdOk.Name = "CmdOk";
         this.CmdOk.Size = new System.Drawing.Size(66, 25);
         this.CmdOk.TabIndex = 1;
         this.CmdOk.Text = "OK";
         this.CmdOk.Click += new System.EventHandler(this.CmdOk_Click);
         // 
         // Label1
         // 
         this.Label1.Location = new System.Drawing.Point(8, 16);
         this.Label1.Name = "Label1";
         this.Label1.Size = new System.Drawing.Size(406, 25);
         this.Label1.TabIndex = 0;
         this.Label1.Text = "This will delete all events of the selected kind from the current track.";
         // 
         // DlgFilterEvents
         // 
         this.AcceptButton = this.CmdOk;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.CmdCancel;
         this.ClientSize = new System.Drawing.Size(426, 96);
         this.ControlBox = false;
         this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                      this.Options_1,
                                                                      this.Options_0,
                                                                      this.CmdCancel,
                                                                      this.CmdOk,
                                                                      this.Label1});
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "DlgFilterEvents";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
         this.Text = "Filter Events";
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion


      private void AfterConstructed()
      {
         LocalizeGen.LocalizeForm(this);
         PageMgr.CheckCursor(Options_0);
         PageMgr.CheckCursor(Options_1);
      }

      public void ShowDlg(int iTrack)
      {
         m_iTrack = iTrack;
         MDI.CenterWindowInMDI(this);
         ShowDialog();
      }


      private void CmdCancel_Click(System.Object sender, System.EventArgs e)
      {
         Close();
      }

      private void CmdOk_Click(System.Object sender, System.EventArgs e)
      {
	      if (m_iTrack > 0)
	      {
		      // The position is captured before deleting and restored after FileContentChanged, so
		      // the view returns to the same tick.
		      int iPos = PosMgr.GetPosTicks();
		      bool fDeleted = false;
		      if (Options_0.Checked)
			      DelAll(0xf000, ref fDeleted);
		      if (Options_1.Checked)
			      DelAll(0xc000, ref fDeleted);
		      // Both DelAll calls share fDeleted, so one warning covers the case where neither
		      // kind had any events. The dialog closes in both cases.
		      if (fDeleted)
		      {
			      g.Core.FileContentChanged();
			      PosMgr.SetPosTicks(iPos);
		      }
		      else 
			      ErrMgr.MsgWarning(252);
		      Close();
	      }
      }


      /// <summary>
      /// Deletes by looking up the first matching event again after each delete, so it never steps
      /// from an event it just removed. Three matching events take three deletes and four lookups.
      /// It only ever sets fDeleted to true, so the caller's flag accumulates across calls.
      /// </summary>
      private void DelAll(int evkind, ref bool fDeleted)
      {
	      AsNative.MidiEvent evLoop = TrkUtil.TrackFirstEventOf(m_iTrack, evkind);
	      // The cast to object makes this a reference comparison with null.
	      if (null != (object)evLoop)
	      {
		      do
		      {
			      TrkUtil.EventDelete(evLoop);
			      fDeleted = true;
			      evLoop = TrkUtil.TrackFirstEventOf(m_iTrack, evkind);
		      } while (null != (object)evLoop);
	      }
      }
   }



   public class DlgShowLoops: System.Windows.Forms.Form
   {
      private System.Windows.Forms.Button MoveDown;
      private System.Windows.Forms.Button MoveUp;
      /// <summary>
      /// Public so the caller can read the checked entries and their order after ShowDlg returns.
      /// </summary>
      public System.Windows.Forms.CheckedListBox LoopsToViewList;
      private System.Windows.Forms.Button Cancel;
      private System.Windows.Forms.Button OK;
      private System.Windows.Forms.Label Label1;
      private System.Windows.Forms.Label Prompt;
      private System.ComponentModel.Container components = null;

      static int HEIGHT_CAPTION = 20;

      /// <summary>
      /// Set only by Cancel_Click, which the Escape key also reaches through CancelButton. ShowDlg
      /// returns its negation.
      /// </summary>
      private bool m_fCancel;
      private bool m_fMoveUpDownPressed;

      public DlgShowLoops()
      {
         bool fOK = false;

         try
         {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            AfterConstructed();
            fOK = true;
         }
         finally
         {
            if (fOK == false)
               Dispose(true);
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
               components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

      private void InitializeComponent()
      {
         this.MoveDown = new System.Windows.Forms.Button();
         this.MoveUp = new System.Windows.Forms.Button();
         this.LoopsToViewList = new System.Windows.Forms.CheckedListBox();
         this.Cancel = new System.Windows.Forms.Button();
         this.OK = new System.Windows.Forms.Button();
         this.Label1 = new System.Windows.Forms.Label();
         this.Prompt = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // MoveDown
         // 
         this.MoveDown.Name = "MoveDown";
         this.MoveDown.TabIndex = 6;
         this.MoveDown.Location = new System.Drawing.Point(310, 235);
         this.MoveDown.Size = new System.Drawing.Size(74, 25);
         this.MoveDown.Text = "Move Down";
         this.MoveDown.Click += new System.EventHandler(this.MoveDown_Click);
         // 
         // MoveUp
         // 
         this.MoveUp.Name = "MoveUp";
         this.MoveUp.TabIndex = 5;
         this.MoveUp.Location = new System.Drawing.Point(235, 235);
         this.MoveUp.Size = new System.Drawing.Size(74, 25);
         this.MoveUp.Text = "Move Up";
         this.MoveUp.Click += new System.EventHandler(this.MoveUp_Click);
         // 
         // LoopsToViewList
         // 
         this.LoopsToViewList.CheckOnClick = true;
         this.LoopsToViewList.Name = "LoopsToViewList";
         this.LoopsToViewList.TabIndex = 3;
         this.LoopsToViewList.Location = new System.Drawing.Point(8, 8);
         this.LoopsToViewList.Size = new System.Drawing.Size(567, 201);
         this.LoopsToViewList.SelectedIndexChanged += new System.EventHandler(this.LoopsToViewList_SelectedIndexChanged);
         // 
         // Cancel
         // 
         this.Cancel.Name = "Cancel";
         this.Cancel.TabIndex = 1;
         this.Cancel.Location = new System.Drawing.Point(493, 235);
         this.Cancel.Size = new System.Drawing.Size(80, 25);
         this.Cancel.Text = "Cancel";
         this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
         // 
         // OK
         // 
         this.OK.Name = "OK";
         this.OK.TabIndex = 0;
         this.OK.Location = new System.Drawing.Point(411, 235);
         this.OK.Size = new System.Drawing.Size(80, 25);
         this.OK.Text = "OK";
         this.OK.Click += new System.EventHandler(this.OK_Click);
         // 
         // Label1
         // 
         this.Label1.Name = "Label1";
         this.Label1.TabIndex = 4;
         this.Label1.Location = new System.Drawing.Point(8, 235);
         this.Label1.Size = new System.Drawing.Size(187, 25);
         this.Label1.Text = "Check the loops you want displayed";
         // 
         // Prompt
         // 
         this.Prompt.Name = "Prompt";
         this.Prompt.Visible = false;
         this.Prompt.TabIndex = 2;
         this.Prompt.AutoSize = true;
         this.Prompt.Location = new System.Drawing.Point(7, 243);
         this.Prompt.Size = new System.Drawing.Size(3, 13);
         this.Prompt.Text = "";
         // 
         // DlgShowLoops
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                      this.MoveDown,
                                                                      this.MoveUp,
                                                                      this.LoopsToViewList,
                                                                      this.Cancel,
                                                                      this.OK,
                                                                      this.Label1,
                                                                      this.Prompt});
         this.AcceptButton = this.OK;
         this.CancelButton = this.Cancel;
         this.Name = "DlgShowLoops";
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.ShowInTaskbar = false;
         this.MinimizeBox = false;
         this.MaximizeBox = false;
         this.ControlBox = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
         this.Text = "Select the loops  you want to see";
         this.ClientSize = new System.Drawing.Size(579, 267);
         this.ResumeLayout(false);
         this.PerformLayout();
      }
      #endregion


      public bool ShowDlg(int iTrackActive)
      {
         m_fCancel = false;
         m_fMoveUpDownPressed = false;
         // Refills the list for the active track, then MoveEntry(0) sets the button states for the
         // current selection.
         LoopMgr.FillLoopNames(LoopsToViewList, iTrackActive, 7);
         MoveEntry(0);
         ShowDialog();
         return !m_fCancel;
      }


      private void AfterConstructed()
      {
         LocalizeGen.LocalizeForm(this);
      }

      private void Cancel_Click(System.Object sender, System.EventArgs e)
      {
         m_fCancel = true;
         Close();
      }

      private void LoopsToViewList_SelectedIndexChanged(System.Object sender, System.EventArgs e)
      {
         MoveEntry(0);		// Just update the button enable/disabled states
      }

      /// <summary>
      /// MoveEntry swaps with index i - iDir, so -1 moves the entry one place down and +1 moves it
      /// one place up.
      /// </summary>
      private void MoveDown_Click(System.Object sender, System.EventArgs e)
      {
         m_fMoveUpDownPressed = true;
         MoveEntry(-1);
      }

      private void MoveUp_Click(System.Object sender, System.EventArgs e)
      {
         m_fMoveUpDownPressed = true;
         MoveEntry(1);
      }

      /// <summary>
      /// Swaps the selected entry with its neighbour j = i - iDir, carrying text, item data and
      /// check state both ways, then reselects it at j. With iDir 0 it only refreshes the buttons.
      /// For example, i=2 and iDir=1 give j=1: entries 1 and 2 trade places and the selection moves
      /// to 1.
      /// </summary>
      private void MoveEntry(int iDir)
{
	int i = LoopsToViewList.SelectedIndex ;

	if (0 != iDir)
	{
		const string strNull		=	"";
		string	strM = strNull;
		int iMm		= 0	;
		bool fM		=	false;

		// Entry i is copied out before slot i is overwritten with entry j, then the copy is
		// written into slot j.
		strM = LoopsToViewList.Items[i].ToString() ;
			iMm = AsBase.UiCtrl.ItemDataOfIndex(LoopsToViewList, i) ;
			fM = AsBase.UiCtrl.IsItemSelected(LoopsToViewList, i) ;

		int j = i - iDir ;
		LoopsToViewList.Items[i] = LoopsToViewList.Items[j] ;	// ;Exchange the two display items
		AsBase.UiCtrl.SetItemSelected(LoopsToViewList, i, AsBase.UiCtrl.IsItemSelected(LoopsToViewList, j)) ;

			AsBase.UiCtrl.CtrlSetItem(LoopsToViewList, j, strM, iMm) ;
			AsBase.UiCtrl.SetItemSelected(LoopsToViewList, j, fM) ;

		i = j ;
		// Setting SelectedIndex raises SelectedIndexChanged, which calls MoveEntry(0). That call
		// only recomputes the buttons.
		LoopsToViewList.SelectedIndex = i ;
	}

	// With 5 entries, index 0 disables Move Up and index 4 disables Move Down.
	MoveUp.Enabled = (i > 0 ? true : false);	// ; (Screen item, not loops.viewing.index)
	MoveDown.Enabled = (i < (LoopsToViewList.Items.Count - 1) ? true : false);

	return ;
}

      private void OK_Click(System.Object sender, System.EventArgs e)
      {
         Close();
      }
   }


   public class DlgLyric: System.Windows.Forms.Form
   {
      private System.Windows.Forms.Button FontBtn;
      private System.Windows.Forms.CheckBox SpaceSeparatorCheck;
      private System.Windows.Forms.Button Help;
      private System.Windows.Forms.ComboBox VerseCombo;
      private System.Windows.Forms.Button CmdOK;
      private System.Windows.Forms.Button CmdCancel;
      private System.Windows.Forms.TextBox Msg;
      private System.Windows.Forms.Label Prompt;
      private System.Windows.Forms.Label Label1;
      private System.ComponentModel.Container components = null;

      private AsNative.ITrack m_trk;
      /// <summary>
      /// Zero-based verse index, equal to the VerseCombo index of the verse held in Msg. Saves go
      /// to this verse.
      /// </summary>
      private int m_iVerse;
      /// <summary>
      /// True when Msg was edited since the last load or save. It is set by Msg_TextChanged unless
      /// m_fIgnoreEvents is set.
      /// </summary>
      private bool m_fModifiedLyrics;
      private bool m_fModifiedFont;
      /// <summary>
      /// Stays true once any verse was saved during the session, so ShowDlg reports changes even if
      /// the last verse shown was untouched.
      /// </summary>
      private bool m_fSavedLyrics;
      /// <summary>
      /// Set around programmatic updates so that the TextChanged and verse-combo handlers ignore
      /// them.
      /// </summary>
      private bool m_fIgnoreEvents;
private char m_charSeparator ;

      public DlgLyric()
      {
         bool fOK = false;

         try
         {
            InitializeComponent();
            AfterConstructed();
            fOK = true;
         }
         finally
         {
            if (fOK == false)
               Dispose(true);
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
               components.Dispose();
         }
         base.Dispose(disposing);
      }


      #region Windows Form Designer generated code

      private void InitializeComponent()
      {
         this.FontBtn = new System.Windows.Forms.Button();
         this.SpaceSeparatorCheck = new System.Windows.Forms.CheckBox();
         this.Help = new System.Windows.Forms.Button();
         this.VerseCombo = new System.Windows.Forms.ComboBox();
         this.CmdOK = new System.Windows.Forms.Button();
         this.CmdCancel = new System.Windows.Forms.Button();
         this.Msg = new System.Windows.Forms.TextBox();
         this.Prompt = new System.Windows.Forms.Label();
         this.Label1 = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // FontBtn
         // 
         this.FontBtn.Location = new System.Drawing.Point(197, 251);
         this.FontBtn.Name = "FontBtn";
         this.FontBtn.Size = new System.Drawing.Size(90, 25);
         this.FontBtn.TabIndex = 3;
         this.FontBtn.Text = "Font...";
         this.FontBtn.Click += new System.EventHandler(this.FontBtn_Click);
         // 
         // SpaceSeparatorCheck
         // 
         this.SpaceSeparatorCheck.Location = new System.Drawing.Point(8, 251);
         this.SpaceSeparatorCheck.Name = "SpaceSeparatorCheck";
         this.SpaceSeparatorCheck.Size = new System.Drawing.Size(195, 17);
         this.SpaceSeparatorCheck.TabIndex = 2;
         this.SpaceSeparatorCheck.Text = "Space bar is phrase separator";
         this.SpaceSeparatorCheck.Click += new System.EventHandler(this.SpaceSeparatorCheck_Click);
         // 
         // Help
         // 
         this.Help.Location = new System.Drawing.Point(293, 251);
         this.Help.Name = "Help";
         this.Help.Size = new System.Drawing.Size(90, 25);
         this.Help.TabIndex = 4;
         this.Help.Text = "Help";
         this.Help.Click += new System.EventHandler(this.Help_Click);
         // 
         // VerseCombo
         // 
         this.VerseCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.VerseCombo.Location = new System.Drawing.Point(57, 4);
         this.VerseCombo.Name = "VerseCombo";
         this.VerseCombo.Size = new System.Drawing.Size(74, 21);
         this.VerseCombo.TabIndex = 0;
         this.VerseCombo.SelectedIndexChanged += new System.EventHandler(this.VerseCombo_SelectedIndexChanged);
         // 
         // CmdOK
         // 
         this.CmdOK.Location = new System.Drawing.Point(389, 251);
         this.CmdOK.Name = "CmdOK";
         this.CmdOK.Size = new System.Drawing.Size(90, 25);
         this.CmdOK.TabIndex = 5;
         this.CmdOK.Text = "OK";
         this.CmdOK.Click += new System.EventHandler(this.CmdOK_Click);
         // 
         // CmdCancel
         // 
         this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.CmdCancel.Location = new System.Drawing.Point(485, 251);
         this.CmdCancel.Name = "CmdCancel";
         this.CmdCancel.Size = new System.Drawing.Size(90, 25);
         this.CmdCancel.TabIndex = 5;
         this.CmdCancel.Text = "Cancel";
         this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
         // 
         // Msg
         // 
         this.Msg.Location = new System.Drawing.Point(7, 31);
         this.Msg.Multiline = true;
         this.Msg.Name = "Msg";
         this.Msg.Size = new System.Drawing.Size(572, 214);
         this.Msg.TabIndex = 1;
         this.Msg.TextChanged += new System.EventHandler(this.Msg_TextChanged);
         // 
         // Prompt
         // 
         this.Prompt.AutoSize = true;
         this.Prompt.Location = new System.Drawing.Point(7, 243);
         this.Prompt.Name = "Prompt";
         this.Prompt.Size = new System.Drawing.Size(0, 13);
         this.Prompt.TabIndex = 2;
         this.Prompt.Visible = false;
         // 
         // Label1
         // 
         this.Label1.Location = new System.Drawing.Point(8, 8);
         this.Label1.Name = "Label1";
         this.Label1.Size = new System.Drawing.Size(50, 17);
         this.Label1.TabIndex = 4;
         this.Label1.Text = "Verse:";
         // 
         // DlgLyric
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.CmdCancel;
         this.ClientSize = new System.Drawing.Size(587, 285);
         this.ControlBox = false;
         this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                      this.FontBtn,
                                                                      this.SpaceSeparatorCheck,
                                                                      this.Help,
                                                                      this.VerseCombo,
                                                                      this.CmdOK,
                                                                      this.CmdCancel,
                                                                      this.Msg,
                                                                      this.Prompt,
                                                                      this.Label1});
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "DlgLyric";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
         this.Text = "Lyric Editor";
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion


      public bool ShowDlg(AsNative.ITrack trk)
      {
	      IAddins.IFontAttrs pFontAttrs=null ;
	      m_fIgnoreEvents = false;
	      m_trk = trk;
	      // Registry bit 163 picks the separator: a space when set, '=' otherwise.
	      AsBase.UiCtrl.SetCheckBox(SpaceSeparatorCheck, RegUtilAs.TestRegBit(163));
	      m_charSeparator = '=';
	      if (AsBase.UiCtrl.TestCheckBox(SpaceSeparatorCheck))
		      m_charSeparator = ' ';
	      VerseCombo.Items.Clear();

	      // Indices 0..7 are shown as verses 1..8.
	      for (int i=0; i <= 7; i++)
		      AsBase.UiCtrl.CtrlAddItem(VerseCombo, System.Convert.ToString(i + 1));
	      RegUtilAs1.GetRegFontAttrs(3, ref pFontAttrs) ;
	      Msg.Font = pFontAttrs.Font;
	      // Selecting index 0 fires VerseCombo_SelectedIndexChanged, which loads the first verse.
	      // The flags are cleared afterwards so the session starts unmodified.
	      VerseCombo.SelectedIndex = 0;
	      m_fModifiedFont = false;
	      m_fModifiedLyrics = false;
	      m_fSavedLyrics = false;
	      MDI.SetTopLeftWithinMDI(this);
	      ShowDialog();

	      return (m_fModifiedLyrics || m_fModifiedFont || m_fSavedLyrics);
      }

      private void AfterConstructed()
      {
         LocalizeGen.LocalizeForm(this);
      }

      private void MyLoadVerseFromTrack()
      {
	      m_fIgnoreEvents = true ;
	      int ev=0;
	      bool fVerseExists=false;
	
	      // The load runs under m_fIgnoreEvents so that setting Msg.Text does not count as an
	      // edit.
	      Msg.Text = TrkUtil.LoadVerseFromTrack(m_trk, m_iVerse, m_charSeparator, ref fVerseExists, -1, ref ev) ;
	      m_fIgnoreEvents = false ;
      }

      private bool MySaveVerseToTrack1()
      {
	      // The && means the prompt appears only when the save was incomplete. Saving has already
	      // happened either way, so OK accepts the truncated lyrics.
	      if (!MySaveVerseToTrack() && ErrMgr.MsgPromptStr("Not all of the lyrics can be saved because you have entered more lyrics than the track has notes.\r\n"
		      + "Press OK to accept these changes and loose some lyrics at the end of the track.\r\n"
		      + "Press Cancel to continue editing this track's lyrics.", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
	      {
		      // MySaveVerseToTrack cleared this flag. Setting it again makes a later OK or verse
		      // change retry the save.
		      m_fModifiedLyrics = true ;

		      return false;
	      }

	      return true ;
      }

      private bool MySaveVerseToTrack()
      {
	bool fIncomplete=false;
	// Returns false when fIncomplete reports that not all lyrics fit the track's notes. The flags
	// are updated even in that case.
	TrkUtil.SaveVerseToTrack(m_trk, m_iVerse, m_charSeparator, Msg.Text, ref fIncomplete);
	m_fSavedLyrics = true ;

	m_fModifiedLyrics = false ;

	return (fIncomplete ? false : true);
}

      private void FontBtn_Click(System.Object sender, System.EventArgs e)
{
	IAddins.IFontAttrs pFontAttrs=null ;
	RegUtilAs1.GetRegFontAttrs(3, ref pFontAttrs) ;

	// The font is stored in registry slot 3, the same slot ShowDlg reads at open.
	if (pFontAttrs.ShowFontDialog())
	{
		Msg.Font = pFontAttrs.Font;
		RegUtilAs1.SetRegFontAttrs(3, pFontAttrs) ;
		m_fModifiedFont = true ;
	}
}

      private void Help_Click(System.Object sender, System.EventArgs e)
{
	PageMgr.ShowHtmlHelpInNewWindow("editlyr");
}

      private void Msg_TextChanged(System.Object sender, System.EventArgs e)
{
	if (!m_fIgnoreEvents)
		m_fModifiedLyrics = true ;
}

      private void CmdOK_Click(System.Object sender, System.EventArgs e)
{
	if (m_fModifiedLyrics)
	{
		// If the user chose to keep editing, the dialog stays open with the text unchanged.
		if (!MySaveVerseToTrack1())
		{
			return ;	// ;Don't Close
		}
		m_fModifiedLyrics = true;
	}
	Close();
}

      private void CmdCancel_Click(System.Object sender, System.EventArgs e)
{
	// Unsaved edits are dropped from the return value. Verses already saved stay in the track and
	// still count through m_fSavedLyrics.
	m_fModifiedLyrics = false ;
	Close();
}

      /// <summary>
      /// CheckBox toggles Checked before raising Click, so the test sees the new state. The
      /// separator that is now active is cOldSep: occurrences of the previous separator become
      /// cOldSep, and literal cOldSep characters become '_'. For example, checking the box turns
      /// "a=b c" into "a b_c". Both tests use the character read before replacement, so a converted
      /// character is not changed twice.
      /// </summary>
      private void SpaceSeparatorCheck_Click(System.Object sender, System.EventArgs e)
{
	int i;
	string strMsg  = null;
	char cNewSep;
	char cOldSep;
	char c;

	cOldSep = '=';
	cNewSep = ' ';

	if (AsBase.UiCtrl.TestCheckBox(SpaceSeparatorCheck))
	{
		cNewSep = '=';
		cOldSep = ' ';
	}

	strMsg = Msg.Text;
	for (i=0; i < strMsg.Length; i++)
	{
		c = (char)AsBase.StrUtl.IffIn(strMsg, i);
		if (c == cNewSep)
			AsBase.StrUtl.ReplaceCharInString(ref strMsg, i, cOldSep);

		if (c == cOldSep)
			AsBase.StrUtl.ReplaceCharInString(ref strMsg, i, '_');
	}

	// Setting the text raises TextChanged, which marks the lyrics modified so the converted text
	// is saved.
	Msg.Text = strMsg;
	RegUtilAs.SetRegBitTo(163, AsBase.UiCtrl.TestCheckBox(SpaceSeparatorCheck));
	m_charSeparator = cOldSep;
}

      private void VerseCombo_SelectedIndexChanged(System.Object sender, System.EventArgs e)
{
	if (!m_fIgnoreEvents)
	{
		// m_iVerse still names the verse being left, so the save goes to that verse before the
		// index moves.
		if (m_fModifiedLyrics && !MySaveVerseToTrack1())
		{
			m_fIgnoreEvents = true ;
			// When the user keeps editing, the combo is set back without re-entering this handler.
			VerseCombo.SelectedIndex = m_iVerse;
			m_fIgnoreEvents = false ;
		}
		else
		{
			m_iVerse = VerseCombo.SelectedIndex;
			MyLoadVerseFromTrack();
		}
	}
}
   }
}
