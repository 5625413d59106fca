using System;



using System.Diagnostics;

using System.Drawing;




using System.Windows.Forms;

using AsBase;




using addUtil;


using IAddins;

using IAddins2;







namespace astudio
{
	partial class DlgSelControl
	{

	#region Windows Form Designer generated code

		//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if ((components != null))
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		//Required by the Windows Form Designer

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox CheckFullList;
		private System.Windows.Forms.CheckBox CheckMidiTrigger;
		private System.Windows.Forms.Button CmdClose;
		private System.Windows.Forms.ComboBox ComboParam;
		private System.Windows.Forms.ComboBox ComboComponent;
		private System.Windows.Forms.ComboBox ComboTrackList;
		private System.Windows.Forms.Label LabelMidiControllerName;
		private System.Windows.Forms.Label LabelMidiTrigger;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Label Label1;
		private System.Windows.Forms.Label LabelTrack;
		private System.Windows.Forms.ToolTip ToolTip1;
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.CheckFullList = new System.Windows.Forms.CheckBox();
			this.CheckMidiTrigger = new System.Windows.Forms.CheckBox();
			this.CmdClose = new System.Windows.Forms.Button();
			this.ComboParam = new System.Windows.Forms.ComboBox();
			this.ComboComponent = new System.Windows.Forms.ComboBox();
			this.ComboTrackList = new System.Windows.Forms.ComboBox();
			this.LabelMidiControllerName = new System.Windows.Forms.Label();
			this.LabelMidiTrigger = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.Label1 = new System.Windows.Forms.Label();
			this.LabelTrack = new System.Windows.Forms.Label();
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.CmdResetSong = new System.Windows.Forms.Button();
			this.CmdResetTrack = new System.Windows.Forms.Button();
			this.CmdResetComponent = new System.Windows.Forms.Button();
			this.CmdResetControl = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.CmdNextCtrlParm = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			//
			//CheckFullList
			//
			this.CheckFullList.Location = new System.Drawing.Point(78, 145);
			this.CheckFullList.Name = "CheckFullList";
			this.CheckFullList.Size = new System.Drawing.Size(203, 17);
			this.CheckFullList.TabIndex = 3;
			this.CheckFullList.Text = "Show all MIDI controller events";
			this.ToolTip1.SetToolTip(this.CheckFullList, "Leave unchecked for the most common events");
			this.CheckFullList.Click += new System.EventHandler(this.CheckFullList_Click);
			//
			//CheckMidiTrigger
			//
			this.CheckMidiTrigger.Location = new System.Drawing.Point(78, 168);
			this.CheckMidiTrigger.Name = "CheckMidiTrigger";
			this.CheckMidiTrigger.Size = new System.Drawing.Size(292, 25);
			this.CheckMidiTrigger.TabIndex = 8;
			this.CheckMidiTrigger.Text = "Allow a MIDI Controller to control this parameter";
			this.CheckMidiTrigger.Click += new System.EventHandler(this.CheckMidiTrigger_Click);
			//
			//CmdClose
			//
			this.CmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CmdClose.Location = new System.Drawing.Point(435, 217);
			this.CmdClose.Name = "CmdClose";
			this.CmdClose.Size = new System.Drawing.Size(90, 25);
			this.CmdClose.TabIndex = 6;
			this.CmdClose.Text = "Close";
			this.CmdClose.Click += new System.EventHandler(this.CmdClose_Click);
			//
			//ComboParam
			//
			this.ComboParam.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboParam.Location = new System.Drawing.Point(78, 118);
			this.ComboParam.Name = "ComboParam";
			this.ComboParam.Size = new System.Drawing.Size(243, 21);
			this.ComboParam.TabIndex = 2;
			this.ComboParam.SelectedIndexChanged += new System.EventHandler(this.ComboParam_SelectedIndexChanged);
			//
			//ComboComponent
			//
			this.ComboComponent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboComponent.Location = new System.Drawing.Point(78, 88);
			this.ComboComponent.Name = "ComboComponent";
			this.ComboComponent.Size = new System.Drawing.Size(243, 21);
			this.ComboComponent.TabIndex = 1;
			this.ComboComponent.SelectedIndexChanged += new System.EventHandler(this.ComboComponent_SelectedIndexChanged);
			//
			//ComboTrackList
			//
			this.ComboTrackList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboTrackList.Location = new System.Drawing.Point(78, 58);
			this.ComboTrackList.Name = "ComboTrackList";
			this.ComboTrackList.Size = new System.Drawing.Size(243, 21);
			this.ComboTrackList.TabIndex = 0;
			this.ComboTrackList.SelectedIndexChanged += new System.EventHandler(this.ComboTrackList_SelectedIndexChanged);
			//
			//LabelMidiControllerName
			//
			this.LabelMidiControllerName.Location = new System.Drawing.Point(95, 223);
			this.LabelMidiControllerName.Name = "LabelMidiControllerName";
			this.LabelMidiControllerName.Size = new System.Drawing.Size(300, 17);
			this.LabelMidiControllerName.TabIndex = 10;
			this.LabelMidiControllerName.Visible = false;
			//
			//LabelMidiTrigger
			//
			this.LabelMidiTrigger.Location = new System.Drawing.Point(95, 196);
			this.LabelMidiTrigger.Name = "LabelMidiTrigger";
			this.LabelMidiTrigger.Size = new System.Drawing.Size(292, 17);
			this.LabelMidiTrigger.TabIndex = 9;
			this.LabelMidiTrigger.Text = "Move the MIDI Controller until its name is shown below";
			this.LabelMidiTrigger.Visible = false;
			//
			//Label2
			//
			this.Label2.Location = new System.Drawing.Point(6, 118);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(66, 17);
			this.Label2.TabIndex = 5;
			this.Label2.Text = "Control:";
			this.Label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//
			//Label1
			//
			this.Label1.Location = new System.Drawing.Point(6, 88);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(66, 17);
			this.Label1.TabIndex = 1;
			this.Label1.Text = "Component:";
			this.Label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//
			//LabelTrack
			//
			this.LabelTrack.Location = new System.Drawing.Point(-2, 58);
			this.LabelTrack.Name = "LabelTrack";
			this.LabelTrack.Size = new System.Drawing.Size(74, 17);
			this.LabelTrack.TabIndex = 0;
			this.LabelTrack.Text = "Track:";
			this.LabelTrack.TextAlign = System.Drawing.ContentAlignment.TopRight;
			//
			//CmdResetSong
			//
			this.CmdResetSong.Location = new System.Drawing.Point(7, 19);
			this.CmdResetSong.Name = "CmdResetSong";
			this.CmdResetSong.Size = new System.Drawing.Size(186, 25);
			this.CmdResetSong.TabIndex = 0;
			this.CmdResetSong.Text = "all tracks in song";
			this.ToolTip1.SetToolTip(this.CmdResetSong, "Resets all automation parameters in entire song to their default values");
			this.CmdResetSong.Click += new System.EventHandler(this.CmdResetAuto_Click);
			//
			//CmdResetTrack
			//
			this.CmdResetTrack.Location = new System.Drawing.Point(7, 50);
			this.CmdResetTrack.Name = "CmdResetTrack";
			this.CmdResetTrack.Size = new System.Drawing.Size(186, 25);
			this.CmdResetTrack.TabIndex = 1;
			this.CmdResetTrack.Text = "all components in this track";
			this.ToolTip1.SetToolTip(this.CmdResetTrack, "Resets all automation parameters in the active track to their default values");
			this.CmdResetTrack.Click += new System.EventHandler(this.CmdResetAuto_Click);
			//
			//CmdResetComponent
			//
			this.CmdResetComponent.Location = new System.Drawing.Point(7, 80);
			this.CmdResetComponent.Name = "CmdResetComponent";
			this.CmdResetComponent.Size = new System.Drawing.Size(186, 25);
			this.CmdResetComponent.TabIndex = 2;
			this.CmdResetComponent.Text = "all controls for this component";
			this.ToolTip1.SetToolTip(this.CmdResetComponent, "Resets all automation parameters for this component in the active track to their " + "default values");
			this.CmdResetComponent.Click += new System.EventHandler(this.CmdResetAuto_Click);
			//
			//CmdResetControl
			//
			this.CmdResetControl.Location = new System.Drawing.Point(7, 111);
			this.CmdResetControl.Name = "CmdResetControl";
			this.CmdResetControl.Size = new System.Drawing.Size(186, 25);
			this.CmdResetControl.TabIndex = 3;
			this.CmdResetControl.Text = "this control";
			this.ToolTip1.SetToolTip(this.CmdResetControl, "Resets this automation parameter in the active track to its default value");
			this.CmdResetControl.Click += new System.EventHandler(this.CmdResetAuto_Click);
			//
			//groupBox1
			//
			this.groupBox1.Controls.Add(this.CmdResetControl);
			this.groupBox1.Controls.Add(this.CmdResetSong);
			this.groupBox1.Controls.Add(this.CmdResetComponent);
			this.groupBox1.Controls.Add(this.CmdResetTrack);
			this.groupBox1.Location = new System.Drawing.Point(332, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(201, 145);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Reset Automation for:";
			//
			//label3
			//
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 10);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(267, 13);
			this.label3.TabIndex = 14;
			this.label3.Text = "Select the sound parameter you want to vary over time.";
			//
			//CmdNextCtrlParm
			//
			this.CmdNextCtrlParm.Location = new System.Drawing.Point(78, 27);
			this.CmdNextCtrlParm.Name = "CmdNextCtrlParm";
			this.CmdNextCtrlParm.Size = new System.Drawing.Size(243, 25);
			this.CmdNextCtrlParm.TabIndex = 15;
			this.CmdNextCtrlParm.Text = "Show next control that has been modified ";
			this.CmdNextCtrlParm.Click += new System.EventHandler(this.CmdNextCtrlParm_Click);
			//
			//DlgSelControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.CmdNextCtrlParm);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.CheckFullList);
			this.Controls.Add(this.CheckMidiTrigger);
			this.Controls.Add(this.CmdClose);
			this.Controls.Add(this.ComboParam);
			this.Controls.Add(this.ComboComponent);
			this.Controls.Add(this.ComboTrackList);
			this.Controls.Add(this.LabelMidiControllerName);
			this.Controls.Add(this.LabelMidiTrigger);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.Label1);
			this.Controls.Add(this.LabelTrack);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgSelControl";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Select MIDI, Audio, or VST parameter to control";
			this.groupBox1.ResumeLayout(false);
			this.ClientSize = new System.Drawing.Size(535, 255);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private System.Windows.Forms.Button CmdResetSong;
		private System.Windows.Forms.Button CmdResetTrack;
		private System.Windows.Forms.Button CmdResetComponent;
		private System.Windows.Forms.Button CmdResetControl;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button CmdNextCtrlParm;
		private System.Windows.Forms.Label label3;
	#endregion

	}
}
