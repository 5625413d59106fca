/*
 * Lists the .mid files in a folder and plays the one the user clicks. ShowHide starts from the
 * sequencer's song folder, or the My Music path if that check fails, then enlarges the list font
 * and fills the list. The folder button swaps the shared static folder and refills the list. A
 * click first passes through SeqMgr.QuerySave, then joins the folder and the item's stored file
 * name, opens that song, clears its modified flag and starts playback. Resized fits the list to
 * the client area.
 */
using IAddins;
using System;
using System.IO;
using System.Windows.Forms;
using AsBase;
using System.Drawing;

namespace astudio
{
    public partial class OpenAndPlay : IAsEditForm
    {
        // ShowHide() flags
        private const int SHOWHIDE_SHOW = 2;
        private const int SHOWHIDE_HIDE = 64;

        // Focus kind for SetFocusCutCopy(): main track window
        private const int FOCUS_TRACK = 1;

        private ListBox LbFiles;
        private Button CmdFolder;
        private Label label1;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Static, so every instance shares the current folder; each show resets it to the song
        /// folder, and later changes come only from the folder dialog.
        /// </summary>
        static private string m_strFolderCur;

        public OpenAndPlay()
        {
            bool fSuccessfulConstruction = false;

            try
            {
                InitializeComponent();
                fSuccessfulConstruction = true;
            }
            finally
            {
                // If InitializeComponent throws, the partly built form is disposed before the
                // exception leaves the constructor.
                if (!fSuccessfulConstruction)
                    this.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.LbFiles = new System.Windows.Forms.ListBox();
            this.CmdFolder = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // LbFiles
            // 
            this.LbFiles.Location = new System.Drawing.Point(12, 44);
            this.LbFiles.MultiColumn = true;
            this.LbFiles.Name = "LbFiles";
            this.LbFiles.Size = new System.Drawing.Size(510, 303);
            this.LbFiles.TabIndex = 2;
            this.LbFiles.Click += new System.EventHandler(this.LbFiles_Click);
            // 
            // CmdFolder
            // 
            this.CmdFolder.Location = new System.Drawing.Point(12, 12);
            this.CmdFolder.Name = "CmdFolder";
            this.CmdFolder.Size = new System.Drawing.Size(116, 26);
            this.CmdFolder.TabIndex = 3;
            this.CmdFolder.Text = "Change folder...";
            this.CmdFolder.UseVisualStyleBackColor = true;
            this.CmdFolder.Click += new System.EventHandler(this.CmdFolder_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(139, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(163, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Click any song in this list to play it";
            // 
            // OpenAndPlay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(535, 361);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CmdFolder);
            this.Controls.Add(this.LbFiles);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OpenAndPlay";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        //===========================================================================
        public override bool ShowHide(int flags)
        {
            if ((flags & SHOWHIDE_SHOW) != 0)
            {
                m_strFolderCur = SeqMgr.SongDir();
                if (!BaseFileUtil.FileExists(m_strFolderCur))
                    m_strFolderCur = ShellUtil.GetMyMusicPath();

                // Doubles the size of a clone of the global font attributes and gives that font to
                // the list.
                IFontAttrs fa = g.Fa.Clone();
                fa.Size = fa.Size * 2.0f;

                LbFiles.Font = fa.Font;
                // The list is multi-column, so names flow into 250-pixel columns.
                LbFiles.ColumnWidth = 250;
                FillListBox();

                // Sets main-window focus before the form is shown.
                g.MDI.SetFocusCutCopy(FOCUS_TRACK, (long)0, (long)0); // force main window focus
                this.Show();   // mimic CMDIChildWnd::OnShowWindow();
            }

            // Show and hide are separate bit tests, so flags holding both bits (66) run the show
            // branch and then hide the form.
            if ((flags & SHOWHIDE_HIDE) != 0)
                this.Hide();    // mimic CMDIChildWnd::OnShowWindow();

            return true;
        }



        public override void Resized()
        {
            Size rc = this.ClientSize;
            // Leaves a margin only when the client area is large enough: 535x361 gives a 520x311
            // list, while a height of 30 stays 30.
            if (rc.Height > 35)
                rc.Height = rc.Height - 50;
            if (rc.Width > 20)
                rc.Width = rc.Width - 15;

            LbFiles.Size = rc;
        }


        private void FillListBox()
        {
            // ==================================================================================
            // Retrieves the names of the files from the music directory for the OpenAndPlay window.  
            // ================================================================

            DirectoryInfo objDI = null;
            FileInfo[] aFileInfo = null;
            FileInfo objFile = null;
            string strFileName = null;
            string strShortName = null;

            IOException ex1 = null;
            Exception ex2 = null;

            try
            {
                // Get list of files and fill listbox
                objDI = new DirectoryInfo(m_strFolderCur);
                // The old items are cleared only after GetFiles succeeds, so an unreadable folder
                // leaves the previous list in place.
                aFileInfo = objDI.GetFiles("*.mid");
                LbFiles.Items.Clear();
                foreach (FileInfo objFile2 in aFileInfo)
                {
                    objFile = objFile2;
                    strFileName = objFile.Name;

                    // Remove .MID from tag displayed in listbox
                    strShortName = strFileName;
                    // Only a case-insensitive ".mid" suffix is stripped; any other name is shown
                    // in full.
                    if (StrUtl.Right(strFileName, 4).ToLower() == ".mid")
                        strShortName = StrUtl.Left(strFileName, strFileName.Length - 4);

                    // Display names are cut to 18 characters plus "...", e.g. "A Very Long Song
                    // Title.mid" shows as "A Very Long Song T...".
                    if (strShortName.Length > 18)
                        strShortName = StrUtl.Left(strShortName, 18) + "...";

                    // The item shows the short name and keeps the full file name as its tag, which
                    // LbFiles_Click later joins to the folder.
                    LbFiles.Items.Add(new CItemDataStr(strShortName, strFileName));
                }
            }
            catch (IOException ex0)
            {
                ex1 = ex0;
                // I/O failures are reported as warnings naming the folder; any other exception
                // goes through ShowExceptionUlc.
                ErrMgr.MsgWarningEx(ex1, m_strFolderCur);
            }
            catch (Exception ex02)
            {
                ex2 = ex02;
                ErrMgr.ShowExceptionUlc(21598, ex2, m_strFolderCur);
            }
        }

        private void CmdFolder_Click(System.Object sender, System.EventArgs e)
        {
            // ==================================================================================
            // Opens a folder browser dialog that allows the user to pick another folder for the
            //  list of midi songs.
            // ==================================================================
            FolderBrowserDialog objFolderBrowser = new FolderBrowserDialog();
            objFolderBrowser.SelectedPath = m_strFolderCur;
            // The dialog is owned by the main MDI window; Cancel leaves both the folder and the
            // list unchanged.
            if (objFolderBrowser.ShowDialog(g.MDI) == DialogResult.OK)
            {
                m_strFolderCur = objFolderBrowser.SelectedPath;
                FillListBox();
            }
        }

        private void LbFiles_Click(System.Object sender, System.EventArgs e)
        {
            // ==================================================================================
            // Handles the Click event of the LbFiles control.   Loads and prepares
            // to play the selected file.
            // =========================================================
            if (SeqMgr.QuerySave())
            {
                // A click that leaves nothing selected does nothing.
                if (LbFiles.SelectedItem != null)
                {
                    CItemDataStr item = (CItemDataStr)LbFiles.SelectedItem;
                    if (item != null)
                    {
                        string strPathFull = m_strFolderCur;
                        // A backslash is added only when the folder lacks one, so "C:\Music" plus
                        // "song.mid" gives "C:\Music\song.mid".
                        if (StrUtl.Right(strPathFull, 1) != @"\")
                            strPathFull += @"\";
                        strPathFull += item.GetTag();

                        SeqMgr.FileOpenSong(strPathFull);
                        // The modified flag is cleared right after loading and before playback
                        // starts.
                        SeqMgr.SetSeqModifiedTo(false);
                        RecPlay.StartPlaying();
                    }
                }
            }
        }


        protected override void Dispose(bool b)
        {
            if (b)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    // The base form is disposed even if disposing the components throws.
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }
    }
}
