using AsBase;
using IAddins;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace astudio {
    public partial class Performer
    {
        // Performer timings
        const int TIMER_HOOK_PERFORMER = 4;

        // MIDI handler that routes the MIDI input to the Performer
        const int MIDIHANDLER_PERFORMER = 10;

        // Page of the Performer
        const int PAGE_PERFORMER = 3;

        // Log codes
        const int LOG_PERFORM_TOOL = 24;
        const int LOG_PERFORM_START = 25;
        const int LOG_PERFORM_LINK = 26;

        private System.Windows.Forms.TextBox CurToolName;
        private System.Windows.Forms.Button Comments;
        private System.Windows.Forms.Button CmdHideHelp;
        private System.Windows.Forms.Button CmdRun;
        private System.Windows.Forms.Label TooComplex;
        private System.Windows.Forms.ToolTip ToolTip1;
        private System.ComponentModel.Container components;

        public Performer()
        {
            InitializeComponent();
            AfterConstructed();
        }

        private void AfterConstructed()
        {
            LocalizeGen.LocalizeForm(this);
            m_cXTools = 0;
            m_cPt = 0;
            m_wsDesign.cWids = 0;
            m_wsRun.cWids = 0;
            m_cLinks = 0;
            m_rgNoteTag = new sbyte[128];
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.CurToolName = new System.Windows.Forms.TextBox();
            this.Comments = new System.Windows.Forms.Button();
            this.CmdHideHelp = new System.Windows.Forms.Button();
            this.CmdRun = new System.Windows.Forms.Button();
            this.TooComplex = new System.Windows.Forms.Label();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            //
            // CurToolName
            //
            this.CurToolName.Name = "CurToolName";
            this.CurToolName.TabIndex = 6;
            this.CurToolName.Location = new System.Drawing.Point(0, 0);
            this.CurToolName.Size = new System.Drawing.Size(90, 25);
            this.CurToolName.Text = "";
            this.CurToolName.ReadOnly = true;
            //
            // CmdRun
            //
            this.CmdRun.Name = "CmdRun";
            this.CmdRun.TabIndex = 0;
            this.ToolTip1.SetToolTip(this.CmdRun, "Run this program");
            this.CmdRun.Location = new System.Drawing.Point(81, 0);
            this.CmdRun.Size = new System.Drawing.Size(51, 25);
            this.CmdRun.Text = "Run";
            this.CmdRun.Click += new System.EventHandler(this.CmdRun_Click);
            //
            // CmdHideHelp
            //
            this.CmdHideHelp.Name = "CmdHideHelp";
            this.CmdHideHelp.TabIndex = 4;
            this.ToolTip1.SetToolTip(this.CmdHideHelp, "Make the screen larger by hiding the helpful comments at the bottom");
            this.CmdHideHelp.Location = new System.Drawing.Point(132, 0);
            this.CmdHideHelp.Size = new System.Drawing.Size(74, 25);
            this.CmdHideHelp.Text = "Hide Help";
            this.CmdHideHelp.Click += new System.EventHandler(this.CmdHideHelp_Click);
            //
            // Comments
            //
            this.Comments.Name = "Comments";
            this.Comments.TabIndex = 5;
            this.ToolTip1.SetToolTip(this.Comments, "Edit a description of this program");
            this.Comments.Location = new System.Drawing.Point(206, 0);
            this.Comments.Size = new System.Drawing.Size(74, 25);
            this.Comments.Text = "Comments";
            this.Comments.Click += new System.EventHandler(this.Comments_Click);
            //
            // TooComplex
            //
            this.TooComplex.Name = "TooComplex";
            this.TooComplex.Visible = false;
            this.TooComplex.TabIndex = 8;
            this.TooComplex.Location = new System.Drawing.Point(32, 73);
            this.TooComplex.Size = new System.Drawing.Size(156, 25);
            this.TooComplex.AutoSize = true;
            this.TooComplex.Text = "The computer can't keep up with your program.";
            this.TooComplex.ForeColor = System.Drawing.Color.Firebrick;
            //
            // Performer
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ShowInTaskbar = false;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ControlBox = false;
            this.Controls.Add(this.CurToolName);
            this.Controls.Add(this.Comments);
            this.Controls.Add(this.CmdHideHelp);
            this.Controls.Add(this.CmdRun);
            this.Controls.Add(this.TooComplex);
            this.Name = "Performer";
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Text = "";
            this.ClientSize = new System.Drawing.Size(515, 276);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
