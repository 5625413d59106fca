/*
 * Collects up to six tool properties through AddPropInt, AddPropStr and AddGraphProp, then ShowDlg
 * lays out one row per property, shows the form modally, and reports whether the user confirmed
 * with changed values. Each row's float in m_rgMinOrKind is either a numeric minimum or, between
 * 10000 and 10009, a kind code that chooses a combo, the slider with its Constant box, the graph,
 * or the text box. SetProp fills a row's controls from its stored text. GetProp, GetPropInt and
 * GetGraphProp reverse that encoding. m_cProps is the row counter all of these share, and ShowDlg
 * resets it to zero for the next round.
 */
namespace astudio
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using asUiCtrls;

    /// <summary>
    ///  DlgPtoolProp - Tool Properties form - Displays the parameters of the active tool for editing.
    /// </summary>
    public class DlgPtoolProp : Form, IAddins.IDlgPtoolProp
    {

        #region Fields

        /// <summary>
        /// Number of control rows built in the designer; AfterConstructed loops this many times
        /// over the label, combo and text box arrays.
        /// </summary>
        private static int COUNT_CTRLS = 6;

        private asUiCtrls.Slider Slider;
        private Button Help;
        private PictureBox Picture1;
        private CheckBox ConstCheck;
        private Button Cancel;
        private Button OK;
        private Label NoProps;
        private ComboBox Combo_5;
        private ComboBox Combo_4;
        private ComboBox Combo_3;
        private ComboBox Combo_2;
        private ComboBox Combo_1;
        private ComboBox Combo_0;
        private TextBox PropValue_5;
        private TextBox PropValue_4;
        private TextBox PropValue_3;
        private TextBox PropValue_2;
        private TextBox PropValue_1;
        private TextBox PropValue_0;
        private Label PropLabel_5;
        private Label PropLabel_4;
        private Label PropLabel_3;
        private Label PropLabel_2;
        private Label PropLabel_1;
        private Label PropLabel_0;

        private IContainer components;

        /// <summary>
        /// Row-indexed views of the designer controls, built in AfterConstructed; each has six
        /// entries, so at most six properties can be added before a ShowDlg.
        /// </summary>
        private Label[] m_rgPropLabel;
        private ComboBox[] m_rgCombo;
        private TextBox[] m_rgPropValue;
        /// <summary>
        /// True when the row's initial value parsed as a double; only such rows keep a range or
        /// kind code and take part in numeric validation and numeric change detection.
        /// </summary>
        private bool[] m_rgIsNumeric;
        /// <summary>
        /// Below 10000 this is the numeric minimum shown in the label; 10000 to 10009 is a kind
        /// code read by SetProp, ShowDlg and GetProp, and 10006 marks the graph row.
        /// </summary>
        private float[] m_rgMinOrKind;
        private float[] m_rgMax;
        /// <summary>
        /// The value string each row was added with, compared after the dialog closes to decide
        /// whether anything changed.
        /// </summary>
        private Object[] m_rgInitialValue;
        /// <summary>
        /// Graph editor created by AddGraphProp; it stays null when no graph row was added, and
        /// ShowDlg uses that to choose where to place the buttons.
        /// </summary>
        private GraphCtrl m_pictCtrl;
        /// <summary>
        /// Number of rows added so far; it is also the index of the next free row.
        /// </summary>
        private int m_cProps;
        /// <summary>
        /// Set by the Cancel handlers and read after ShowDialog returns; it suppresses change
        /// detection and discards the graph.
        /// </summary>
        private bool m_fCancel;
        private bool m_fIgnoreEvents;
        /// <summary>
        /// Kept so the Help button can open the page passed to ShowDlg.
        /// </summary>
        private string m_urlHelp;

        #endregion Fields


        #region Methods

        /// <summary>
        /// If designer setup or AfterConstructed throws, the finally block disposes the half-built
        /// form before the exception propagates.
        /// </summary>
        public DlgPtoolProp()
        {
            bool fSucceeded = false;

            try
            {
                InitializeComponent();

                AfterConstructed();
                fSucceeded = true;
            }
            finally
            {
                if (!fSucceeded)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Disposes the designer's component container if one was created.
        /// </summary>
        private void ReleaseComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// Designer layout: the positions and sizes set here are provisional, because
        /// AfterConstructed resets the row controls' sizes and visibility and ShowDlg moves every
        /// shown control into place.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Slider = new asUiCtrls.Slider();
            this.Help = new System.Windows.Forms.Button();
            this.Picture1 = new System.Windows.Forms.PictureBox();
            this.ConstCheck = new System.Windows.Forms.CheckBox();
            this.Combo_5 = new System.Windows.Forms.ComboBox();
            this.Combo_4 = new System.Windows.Forms.ComboBox();
            this.Combo_3 = new System.Windows.Forms.ComboBox();
            this.Combo_2 = new System.Windows.Forms.ComboBox();
            this.Combo_1 = new System.Windows.Forms.ComboBox();
            this.Combo_0 = new System.Windows.Forms.ComboBox();
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.PropValue_5 = new System.Windows.Forms.TextBox();
            this.PropValue_4 = new System.Windows.Forms.TextBox();
            this.PropValue_3 = new System.Windows.Forms.TextBox();
            this.PropValue_2 = new System.Windows.Forms.TextBox();
            this.PropValue_1 = new System.Windows.Forms.TextBox();
            this.PropValue_0 = new System.Windows.Forms.TextBox();
            this.NoProps = new System.Windows.Forms.Label();
            this.PropLabel_5 = new System.Windows.Forms.Label();
            this.PropLabel_4 = new System.Windows.Forms.Label();
            this.PropLabel_3 = new System.Windows.Forms.Label();
            this.PropLabel_2 = new System.Windows.Forms.Label();
            this.PropLabel_1 = new System.Windows.Forms.Label();
            this.PropLabel_0 = new System.Windows.Forms.Label();
            this.SuspendLayout();

            // Slider
            // 
            this.Slider.Location
                        = new System.Drawing.Point(8, 105);
            this.Slider.Name = "Slider";
            this.Slider.Size = new System.Drawing.Size(54, 17);
            this.Slider.TabIndex = 24;
            this.Slider.Visible = false;
            // 
            // Help
            // 
            this.Help.Location
                        = new System.Drawing.Point(235, 243);
            this.Help.Name = "Help";
            this.Help.Size = new System.Drawing.Size(74, 25);
            this.Help.TabIndex = 20;
            this.Help.Text = "Help";
            this.Help.Click += new System.EventHandler(this.Help_Click);
            // 
            // Picture1
            // 
            this.Picture1.BackColor
                        = System.Drawing.SystemColors.ActiveCaptionText;
            this.Picture1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Picture1.Location
                        = new System.Drawing.Point(16, 32);
            this.Picture1.Name = "Picture1";
            this.Picture1.Size = new System.Drawing.Size(114, 58);
            this.Picture1.TabIndex = 19;
            this.Picture1.Visible = false;
            this.Picture1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Picture1_MouseDown);
            this.Picture1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Picture1_MouseMove);
            this.Picture1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Picture1_MouseUp);
            this.Picture1.Paint += new System.Windows.Forms.PaintEventHandler(this.Picture1_Paint);
            // 
            // ConstCheck
            // 
            this.ConstCheck.Location
                        = new System.Drawing.Point(70, 105);
            this.ConstCheck.Name = "ConstCheck";
            this.ConstCheck.Size = new System.Drawing.Size(72, 25);
            this.ConstCheck.TabIndex = 18;
            this.ConstCheck.Text = "Constant";
            this.ConstCheck.Visible = false;
            // 
            // Combo_5
            // 
            this.Combo_5.Location
                        = new System.Drawing.Point(8, 251);
            this.Combo_5.Name = "Combo_5";
            this.Combo_5.TabIndex = 22;
            // 
            // Combo_4
            // 
            this.Combo_4.Location
                        = new System.Drawing.Point(8, 227);
            this.Combo_4.Name = "Combo_4";
            this.Combo_4.TabIndex = 21;
            // 
            // Combo_3
            // 
            this.Combo_3.Location
                        = new System.Drawing.Point(8, 186);
            this.Combo_3.Name = "Combo_3";
            this.Combo_3.TabIndex = 17;
            // 
            // Combo_2
            // 
            this.Combo_2.Location
                        = new System.Drawing.Point(8, 162);
            this.Combo_2.Name = "Combo_2";
            this.Combo_2.TabIndex = 16;
            // 
            // Combo_1
            // 
            this.Combo_1.Location
                        = new System.Drawing.Point(8, 138);
            this.Combo_1.Name = "Combo_1";
            this.Combo_1.TabIndex = 15;
            // 
            // Combo_0
            // 
            this.Combo_0.Location
                        = new System.Drawing.Point(8, 210);
            this.Combo_0.Name = "Combo_0";
            this.Combo_0.TabIndex = 14;
            // 
            // Cancel
            // 
            this.Cancel.Location
                        = new System.Drawing.Point(162, 243);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(74, 25);
            this.Cancel.TabIndex = 13;
            this.Cancel.Text = "Cancel";
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            this.Cancel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Cancel_MouseDown);
            // 
            // OK
            // 
            this.OK.Location
                        = new System.Drawing.Point(89, 243);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(74, 25);
            this.OK.TabIndex = 12;
            this.OK.Text = "OK";
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // PropValue_5
            // 
            this.PropValue_5.Location
                        = new System.Drawing.Point(154, 170);
            this.PropValue_5.Name = "PropValue_5";
            this.PropValue_5.TabIndex = 11;
            // 
            // PropValue_4
            // 
            this.PropValue_4.Location
                        = new System.Drawing.Point(154, 138);
            this.PropValue_4.Name = "PropValue_4";
            this.PropValue_4.TabIndex = 9;
            // 
            // PropValue_3
            // 
            this.PropValue_3.Location
                        = new System.Drawing.Point(154, 105);
            this.PropValue_3.Name = "PropValue_3";
            this.PropValue_3.TabIndex = 7;
            // 
            // PropValue_2
            // 
            this.PropValue_2.Location
                        = new System.Drawing.Point(154, 73);
            this.PropValue_2.Name = "PropValue_2";
            this.PropValue_2.TabIndex = 5;
            // 
            // PropValue_1
            // 
            this.PropValue_1.Location
                        = new System.Drawing.Point(154, 40);
            this.PropValue_1.Name = "PropValue_1";
            this.PropValue_1.TabIndex = 3;
            // 
            // PropValue_0
            // 
            this.PropValue_0.Location
                        = new System.Drawing.Point(154, 8);
            this.PropValue_0.Name = "PropValue_0";
            this.PropValue_0.TabIndex = 1;
            // 
            // NoProps
            // 
            this.NoProps.Location
                        = new System.Drawing.Point(8, 8);
            this.NoProps.Name = "NoProps";
            this.NoProps.Size = new System.Drawing.Size(365, 33);
            this.NoProps.TabIndex = 23;
            this.NoProps.Text = "This tool has no properties, but you can still press the Help button for a descri"
                + "ption of the tool.";
            // 
            // PropLabel_5
            // 
            this.PropLabel_5.Location
                        = new System.Drawing.Point(8, 170);
            this.PropLabel_5.Name = "PropLabel_5";
            this.PropLabel_5.TabIndex = 10;
            // 
            // PropLabel_4
            // 
            this.PropLabel_4.Location
                        = new System.Drawing.Point(8, 138);
            this.PropLabel_4.Name = "PropLabel_4";
            this.PropLabel_4.Size = new System.Drawing.Size(130, 25);
            this.PropLabel_4.TabIndex = 8;
            this.PropLabel_4.Text = "";
            this.PropLabel_4.Visible = false;
            // 
            // PropLabel_3
            // 
            this.PropLabel_3.Location
                        = new System.Drawing.Point(8, 105);
            this.PropLabel_3.Name = "PropLabel_3";
            this.PropLabel_3.Size = new System.Drawing.Size(130, 25);
            this.PropLabel_3.TabIndex = 6;
            this.PropLabel_3.Text = "";
            this.PropLabel_3.Visible = false;
            // 
            // PropLabel_2
            // 
            this.PropLabel_2.Location
                        = new System.Drawing.Point(8, 73);
            this.PropLabel_2.Name = "PropLabel_2";
            this.PropLabel_2.Size = new System.Drawing.Size(130, 25);
            this.PropLabel_2.TabIndex = 4;
            this.PropLabel_2.Text = "";
            this.PropLabel_2.Visible = false;
            // 
            // PropLabel_1
            // 
            this.PropLabel_1.Location
                        = new System.Drawing.Point(8, 40);
            this.PropLabel_1.Name = "PropLabel_1";
            this.PropLabel_1.Size = new System.Drawing.Size(130, 25);
            this.PropLabel_1.TabIndex = 2;
            this.PropLabel_1.Text = "";
            this.PropLabel_1.Visible = false;
            // 
            // PropLabel_0
            // 
            this.PropLabel_0.Location
                        = new System.Drawing.Point(8, 8);
            this.PropLabel_0.Name = "PropLabel_0";
            this.PropLabel_0.Size = new System.Drawing.Size(130, 25);
            this.PropLabel_0.TabIndex = 0;
            this.PropLabel_0.Text = "";
            this.PropLabel_0.Visible = false;
            // 
            // DlgPtoolProp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(381, 415);
            this.ControlBox = false;
            this.Controls.Add(this.Slider);
            this.Controls.Add(this.Combo_5);
            this.Controls.Add(this.Combo_4);
            this.Controls.Add(this.Help);
            this.Controls.Add(this.Picture1);
            this.Controls.Add(this.ConstCheck);
            this.Controls.Add(this.Combo_3);
            this.Controls.Add(this.Combo_2);
            this.Controls.Add(this.Combo_1);
            this.Controls.Add(this.Combo_0);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.PropValue_5);
            this.Controls.Add(this.PropValue_4);
            this.Controls.Add(this.PropValue_3);
            this.Controls.Add(this.PropValue_2);
            this.Controls.Add(this.PropValue_1);
            this.Controls.Add(this.PropValue_0);
            this.Controls.Add(this.NoProps);
            this.Controls.Add(this.PropLabel_5);
            this.Controls.Add(this.PropLabel_4);
            this.Controls.Add(this.PropLabel_3);
            this.Controls.Add(this.PropLabel_2);
            this.Controls.Add(this.PropLabel_1);
            this.Controls.Add(this.PropLabel_0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgPtoolProp";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Tool Properties";
            this.Activated += new System.EventHandler(this.DlgPtoolProp_Activated);
            this.Slider.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Forwards to AddPropStr with the integer turned into its decimal string, so integer
        /// properties follow the same numeric path.
        /// </summary>
        public virtual void AddPropInt(string label, int value, int minOrKind, int max)
        {
            this.AddPropStr(label, System.Convert.ToString(value), minOrKind, max);
        }

        /// <summary>
        /// Example: AddPropStr("Level", "64", 1, 127) parses 64, marks the row numeric, stores 1
        /// and 127, and labels it "Level (1 to 127)". A value that doesn't parse stores 0 for both
        /// limits, so the row is neither a kind nor range-checked.
        /// </summary>
        public virtual void AddPropStr(string label, string value, float minOrKind, float max)
        {
            int iProp;
            double dValue = 0;
            // The kind and range are recorded only for numeric values, so combo and slider rows
            // must be added with a numeric value string.
            m_rgIsNumeric[m_cProps] = AsBase.Conv.ToDouble(value, ref dValue);
            AsBase.UiCtrl.SetCtrlCaption(
                                        (Control)m_rgPropLabel[m_cProps], label);
            m_rgPropValue[m_cProps].Text = System.Convert.ToString(value);
            m_rgInitialValue[m_cProps] = value;

            if (m_rgIsNumeric[m_cProps])
            {
                m_rgMinOrKind[m_cProps] = System.Convert.ToSingle(minOrKind);
                m_rgMax[m_cProps] = System.Convert.ToSingle(max);
                iProp = m_cProps;

                // Kind codes are not ranges, so only a true minimum gets the "(min to max)"
                // suffix.
                if (m_rgMinOrKind[iProp] < 10000 || m_rgMinOrKind[iProp] > 10009)
                {
                    AsBase.UiCtrl.SetCtrlCaption(
                                                (Control)m_rgPropLabel[m_cProps],
                                                m_rgPropLabel[iProp].Text + " (" + minOrKind
                                                + " to " + max + ")"
                                                );
                }
            }
            else
            {
                m_rgMinOrKind[m_cProps] = 0;
                m_rgMax[m_cProps] = 0;
            }

            m_cProps = m_cProps + 1;
        }

        /// <summary>
        ///  Add a Graph Property to this dialog.
        /// </summary>
        public virtual void AddGraphProp(string label, int[] rgValues, float min, float max)
        {
            // Rebuilds the graph editor, sizes Picture1 to the text box width, and initialises it
            // with rgValues.Length points between min and max before loading the data from index 0
            // through the last index.
            m_pictCtrl = new GraphCtrl();
            AsBase.UiCtrl.SetCtrlWidth(
                                      (Control)Picture1, PropValue_0.Width);
            m_pictCtrl.Init(Picture1, rgValues.GetUpperBound(0) + 1, min, max);
            AsBase.UiCtrl.SetCtrlCaption(
                                        (Control)m_rgPropLabel[m_cProps], label);
            m_rgIsNumeric[m_cProps] = false;
            // Kind 10006 sends this row to Picture1 in ShowDlg and to m_pictCtrl.Modified for
            // change detection.
            m_rgMinOrKind[m_cProps] = 10006;
            m_pictCtrl.SetDataArray(rgValues, 0, rgValues.GetUpperBound(0));
            m_cProps = m_cProps + 1;
        }

        //--

        // DlgPtoolProp(ShowDlg)
        // * returns: true if the dialog was not cancelled and values could have changed

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ShowDlg(string urlHelp)
        {
            m_fIgnoreEvents = true;
            int iProp;
            int nWindowHeight = 0;
            bool fChanged;
            int propMinMaxKind;
            double dSaved = 0;
            double dSave = 0;

            // With no rows, the "no properties" note sets the height that places the buttons.
            if (m_cProps == 0)
            {
                NoProps.Visible = true;
                nWindowHeight = NoProps.Top + MDI.ScaleY(33);
            }
            else
            {
                NoProps.Visible = false;
            }

            iProp = 0;

            if (iProp < m_cProps)
            {
                do
                {
                    m_rgPropLabel[iProp].Visible = true;
                    m_rgPropLabel[iProp].Enabled = true;
                    // Refills each row's controls from the stored text, so combos and the slider
                    // show the value the row was added with.
                    SetProp(iProp, m_rgPropValue[iProp].Text, m_rgMinOrKind[iProp], m_rgMax[iProp]);

                    propMinMaxKind = (int)m_rgMinOrKind[iProp];

                    // Kind 10005 places the slider and Constant box over the text box, 10006
                    // places the graph, and every other kind code shows the row's combo; rows with
                    // a plain minimum show the text box.
                    if (propMinMaxKind >= 10000 && propMinMaxKind <= 10009)
                    {
                        if (propMinMaxKind == 10005)
                        {
                            Slider.Top = m_rgPropValue[iProp].Top;
                            Slider.Left = m_rgPropValue[iProp].Left;
                            AsBase.UiCtrl.SetCtrlWidth((Control)Slider, MDI.ScaleX(87));
                            Slider.Visible = true;
                            // The Constant box sits 7 pixels above the slider's top and 3 pixels
                            // to its right.
                            ConstCheck.Top = Slider.Top - 7;
                            ConstCheck.Left = Slider.Right + 3;
                            ConstCheck.Visible = true;
                        }
                        else if (propMinMaxKind == 10006)
                        {
                            Picture1.Top = m_rgPropValue[iProp].Top;
                            Picture1.Left = m_rgPropValue[iProp].Left;
                            AsBase.UiCtrl.SetCtrlWidth((Control)Picture1, m_rgPropValue[iProp].Width);
                            Picture1.Visible = true;
                        }
                        else
                        {
                            m_rgCombo[iProp].Top = m_rgPropValue[iProp].Top;
                            m_rgCombo[iProp].Left = m_rgPropValue[iProp].Left;
                            m_rgCombo[iProp].Width = m_rgPropValue[iProp].Width;
                            m_rgCombo[iProp].Visible = true;
                        }
                    }
                    else
                    {
                        m_rgPropValue[iProp].Visible = true;
                    }

                    // Rows are laid out in order, so the last row's label top plus a scaled 33
                    // pixels is where the buttons go.
                    nWindowHeight = m_rgPropLabel[iProp].Top + MDI.ScaleY(33);
                    iProp = iProp + 1;
                } while (iProp < m_cProps);
            }

            m_fIgnoreEvents = false;
            m_fCancel = false;
            m_urlHelp = urlHelp;

            // Buttons are right-aligned with a 7-pixel margin and a 1-pixel gap. With the designer
            // width 381 and 74-pixel buttons: Help.Left is 381 - 7 - 74 = 300, Cancel.Left is 300
            // - 1 - 74 = 225, and OK.Left is 225 - 75 = 150. Without Help, Cancel moves to 300.
            if (!String.IsNullOrEmpty(urlHelp))
            {
                Help.Visible = true;
                Help.Enabled = true;
                Help.Left = AsBase.UiCtrl.ClientWidth((Control)this)
                            + (-7 - Help.Width);
                Cancel.Left = Help.Left + (-1 - Cancel.Width);
            }
            else
            {
                Help.Visible = false;
                Cancel.Left = AsBase.UiCtrl.ClientWidth((Control)this)
                                        + (-7 - Cancel.Width);
            }

            OK.Left = Cancel.Left + (-1 - OK.Width);

            // The graph can be taller than its row, so with a graph the buttons go 3 pixels below
            // Picture1 instead.
            if (m_pictCtrl == null)
            {
                OK.Top = nWindowHeight;
            }
            else
            {
                OK.Top = Picture1.Bottom + 3;
            }

            Cancel.Top = OK.Top;
            Help.Top = OK.Top;
            // The form height follows the button row plus a scaled 8-pixel margin; the width is
            // always the scaled 381.
            this.ClientSize = new System.Drawing.Size(
                                                     MDI.ScaleX(381),
                    OK.Bottom + MDI.ScaleY(8)
                    );
            // The dialog opens at a scaled offset of 105 by 60 pixels from g.MDI's top-left
            // corner.
            this.Top = g.MDI.Top + MDI.ScaleY(60);
            this.Left = g.MDI.Left + MDI.ScaleX(105);
            // Blocks until OK or Cancel closes the dialog; everything after reads the state the
            // user left.
            this.ShowDialog();

            // ***********************************************************

            fChanged = false;
            iProp = 0;

            if (iProp < m_cProps)
            {
                do
                {
                    m_rgPropLabel[iProp].Visible = false;
                    m_rgPropValue[iProp].Visible = false;

                    if (iProp < 6)
                    {
                        m_rgCombo[iProp].Visible = false;
                    }

                    // Once one row has changed, or the dialog was cancelled, later rows are only
                    // hidden and not compared.
                    if (!m_fCancel && !fChanged)
                    {
                        if (m_rgMinOrKind[iProp] == 10006)
                        {
                            fChanged = m_pictCtrl.Modified();
                        }
                        else if (m_rgIsNumeric[iProp])
                        {
                            // Numeric rows compare parsed values, not text, so "5" and "5.0" count
                            // as unchanged; if either side fails to parse, the row counts as
                            // unchanged.
                            if (AsBase.Conv.ToDouble(
                                                    System.Convert.ToString(GetProp(iProp)),
                                                    ref dSave
                                                    )
                                && AsBase.Conv.ToDouble(
                                                       (string)m_rgInitialValue[iProp],
                                                       ref dSaved
                                                       )
                                && dSave != dSaved)
                            {
                                fChanged = true;
                            }
                        }
                        else
                        {
                            if (m_rgInitialValue[iProp] != GetProp(iProp))
                            {
                                fChanged = true;
                            }
                        }
                    }

                    iProp = iProp + 1;
                } while (iProp < m_cProps);
            }

            Slider.Visible = false;
            ConstCheck.Visible = false;
            Picture1.Visible = false;

            // A cancelled dialog drops the graph, so GetGraphProp is meant only for a confirmed
            // dialog.
            if (m_fCancel)
            {
                m_pictCtrl = null;
            }

            // Clearing the count lets the same form be filled again for the next tool; the per-row
            // kinds and values stay readable by GetProp.
            m_cProps = 0;
            this.BringToFront();

            return (!m_fCancel && fChanged);
        }

        //--

        public virtual Object GetProp(int
                             iProp)
        {
            int value;

            // Subtracting 10000 maps kind codes to cases 0 to 9. A plain minimum such as 0 maps to
            // -10000 and falls to the default case, which returns the text box text.
            switch (((int)m_rgMinOrKind[iProp]) - 10000)
            {
                case 0:
                case 1:
                case 7:
                case 8:
                case 9:
                    value = m_rgCombo[iProp].SelectedIndex;

                    // A combo with no selection gives -1 straight back instead of reading item
                    // data.
                    if (value == -1)
                    {
                        value = -1;
                    }
                    else
                    {
                        value = AsBase.UiCtrl.ItemDataOfIndex(
                                                  m_rgCombo[iProp], value);
                        // Kinds 10001 and 10007 return the selected item's data with 0xb000 ORed
                        // in; FillControlKindCombo masks the value to its low 7 bits when it is
                        // reloaded.
                        if (m_rgMinOrKind[iProp] == 10001
                            || m_rgMinOrKind[iProp] == 10007)
                        {
                            value = value | 0xb000;
                        }
                    }
                    break;

                // Reverses SetProp's offset: when bit value 4 is set in the row's max, the list
                // has one more entry at the top, so the index is lowered by one.
                case 4:
                    value = m_rgCombo[iProp].SelectedIndex;

                    if (((int)m_rgMax[iProp] & 4) != 0)
                    {
                        value = value - 1;
                    }
                    break;

                // Reverses SetProp: an unchecked Constant box adds 128. For example, a stored 200
                // loads as slider 72, unchecked, and returns 72 + 128 = 200.
                case 5:
                    value = Slider.Value;

                    if (!(AsBase.UiCtrl.TestCheckBox(ConstCheck)))
                    {
                        value = value + 128;
                    }
                    break;

                case 2:
                case 3:
                case 6:
                default:
                    return m_rgPropValue[iProp].Text;
            }

            return value;
        }

        //--

        public virtual int GetPropInt(int iProp)
        {
            int value = 0;

            // Any value that doesn't convert to an Int32, including text from a plain row, yields
            // 0.
            if (!AsBase.Conv.ToInt32(GetProp(iProp), ref value))
            {
                value = 0;
            }

            return value;
        }

        //--

        public virtual void GetGraphProp(int iProp, int[] rgValues)
        {
            int i;

            i = 0;

            // Copies one point per slot of the caller's array, then releases the graph editor, so
            // a second call after this one would find no editor.
            if (i <= rgValues.GetUpperBound(0))
            {
                do
                {
                    rgValues[i] = m_pictCtrl.GetData(i);
                    i = i + 1;
                } while (i <= rgValues.GetUpperBound(0));
            }

            m_pictCtrl = null;
        }

        //--

        private void SetProp(int iProp, string strValue, float sMinOrKind,
                                                                      float sMax)
        {
            int limit;
            int rc;

            // The text and max are saved first because text rows use the text directly and kinds
            // 10004 and 10005 read them back in GetProp.
            m_rgPropValue[iProp].Text = strValue;
            m_rgMax[iProp] = sMax;

            // Combo kinds convert the value with Convert.ToInt32 or ToInt16, so their value
            // strings must be integers or a FormatException is thrown.
            switch (((int)sMinOrKind) - 10000)
            {
                case 0:
                    // The row's max is passed as the fill argument; the item whose data equals the
                    // value is then selected.
                    ChordUtil.FillKeySigCombo(m_rgCombo[iProp],
                                                             (int)sMax);
                    AsBase.UiCtrl.SetListIndexOfItemData(
                                                        m_rgCombo[iProp],
                                                        System.Convert.ToInt32(strValue)
                                                        );
                    break;

                // Both kinds share one list; 10007 asks FillControlKindCombo for the continuous
                // variant.
                case 1:
                case 7:
                    FillControlKindCombo(
                                        m_rgCombo[iProp],
                                        (sMinOrKind == 10007),
                                        System.Convert.ToInt32(strValue)
                                        );
                    break;

                case 2:
                case 3:
                    break;

                case 4:
                    limit = (int)sMax;
                    SynthMgr.FillChanList(
                                         m_rgCombo[iProp], limit);
                    rc = System.Convert.ToInt32(strValue);

                    // Example: limit 4 with value "3" selects index 4, which GetProp maps back to
                    // 3.
                    if ((limit & 4) != 0)
                    {
                        rc = rc + 1;
                    }

                    AsBase.UiCtrl.SetCtrlListIndex(m_rgCombo[iProp],
                                                                      rc);
                    break;

                // Values above 127 encode an unchecked Constant box plus 128; 0 to 127 mean
                // checked with the value as is.
                case 5:
                    rc = System.Convert.ToInt32(strValue);

                    if (rc > 127)
                    {
                        AsBase.UiCtrl.SetCtrlValue(
                                                  Slider, rc - 128);
                        AsBase.UiCtrl.SetCheckBox(ConstCheck, false);
                    }
                    else
                    {
                        AsBase.UiCtrl.SetCtrlValue(Slider, rc);
                        AsBase.UiCtrl.SetCheckBox(ConstCheck, true);
                    }
                    break;

                case 6:
                    break;

                case 8:
                    FillChordKindCombo(
                                      m_rgCombo[iProp],
                                      System.Convert.ToInt32(strValue));

                    break;

                // Kind 9 fills the track list with argument 3 and selects by item data.
                case 9:
                    TrkUtil.FillTrackCombo(m_rgCombo[iProp],
                                                                   3);

                    AsBase.UiCtrl.SetListIndexOfItemData(
                                                        m_rgCombo[iProp],
                                                        System.Convert.ToInt16(strValue)
                                                        );
                    break;
            }
        }

        //--

        private void FillChordKindCombo(ListControl cb, int iDefault)
        {
            // Item data 0 to 3 follow list order, so selecting by data and by index agree here.
            AsBase.UiCtrl.ListClear(cb);
            AsBase.UiCtrl.CtrlAddItem(cb, "Triads", 0);
            AsBase.UiCtrl.CtrlAddItem(cb, "Triads in open position", 1
                                     );
            AsBase.UiCtrl.CtrlAddItem(cb, "Seventh chords", 2);
            AsBase.UiCtrl.CtrlAddItem(cb,
                                     "Seventh chords in open position", 3);
            AsBase.UiCtrl.SetListIndexOfItemData(cb, iDefault);
        }

        //--

        private void FillControlKindCombo(ListControl cb,
                                         [MarshalAs(UnmanagedType.U1)]
                           bool fContinuous, int iDefault)
        {
            int cKinds;

            // The non-continuous list asks FillMidiCtrlList for 4 kinds and the continuous one for
            // 2.
            if (!(fContinuous))
            {
                cKinds = 4;
            }
            else
            {
                cKinds = 2;
            }

            CtrlUtl.FillMidiCtrlList(cb, -1, cKinds);

            // Non-negative defaults keep only the low 7 bits, stripping flags such as GetProp's
            // 0xb000: 0xb007 & 127 = 7. Negative values pass through unchanged.
            if (iDefault >= 0)
            {
                iDefault = iDefault & 127;
            }

            AsBase.UiCtrl.SetListIndexOfItemData(cb, iDefault);
        }

        //--

        [return: MarshalAs(UnmanagedType.U1)]
        private bool Validated()
        {
            int iProp;

            iProp = 0;

            while (iProp < m_cProps)
            {
                // Only enabled text rows with a numeric minimum are checked; kinds and non-numeric
                // rows are skipped. A ValidNumber result below the row's minimum counts as
                // rejected.
                if (m_rgMinOrKind[iProp] < 10000 && m_rgIsNumeric[iProp]
                    && m_rgPropValue[iProp].Enabled
                    && UiPrompt.ValidNumber(m_rgPropValue[iProp].Text,
                                            m_rgMinOrKind[iProp],
                                            m_rgMax[iProp]
                                            ) < m_rgMinOrKind[iProp])
                {
                    // The first rejected row gets the focus and the dialog stays open.
                    AsBase.UiCtrl.SetCtrlFocus(m_rgPropValue[
                                                            iProp]);
                    return false;
                }

                iProp = iProp + 1;
            }

            return true;
        }

        //--

        #endregion Methods


        #region Events

        private void Cancel_Click(Object sender, System.EventArgs e)
        {
            // The flag must be set before Close so ShowDlg sees the cancel once ShowDialog
            // returns.
            m_fCancel = true;
            Close();
        }

        /// <summary>
        /// Marks the dialog as cancelled as soon as the button is pressed, before Click fires.
        /// </summary>
        private void Cancel_MouseDown(Object sender, MouseEventArgs e)
        {
            m_fCancel = true;
        }


        /// <summary>
        /// Attached to all six combos in AfterConstructed; it only logs the selection.
        /// </summary>
        private void Combo_SelectedIndexChanged(Object sender,
                                                System.EventArgs e)
        {
            LogUtil1.LogControlClick((System.Windows.Forms.ComboBox)sender);
        }

        /// <summary>
        /// An activation while the form isn't visible closes it.
        /// </summary>
        private void DlgPtoolProp_Activated(Object sender, System.EventArgs e)
        {
            if (!Visible)
            {
                Close();
            }
        }

        //--

        private void AfterConstructed()
        {
            // Localizing first means the captions that follow are the localized ones.
            LocalizeGen.LocalizeForm(this);

            // add localized controls to the arrays used in some operations.

            m_rgIsNumeric = new bool[11];
            // Per-row data arrays hold 11 entries, while the control arrays below hold six.
            m_rgMinOrKind = new float[11];
            m_rgMax = new float[11];
            m_rgInitialValue = new Object[11];

            m_rgPropLabel = new Label[] { PropLabel_0, PropLabel_1, PropLabel_2
                                         , PropLabel_3, PropLabel_4, PropLabel_5    };

            m_rgCombo = new ComboBox[] { Combo_0, Combo_1, Combo_2, Combo_3
                        , Combo_4, Combo_5    };

            m_rgPropValue = new TextBox[] { PropValue_0, PropValue_1
            , PropValue_2, PropValue_3, PropValue_4
                                                , PropValue_5    };

            int ctrlIndex;
            ctrlIndex = 0;

            // Resets every row to hidden and empty and gives labels, combos and text boxes their
            // working sizes; each combo and text box keeps its row index in Tag.
            do
            {

                m_rgPropLabel[ctrlIndex].Visible = false;
                m_rgPropLabel[ctrlIndex].Size = new System.Drawing.Size(130, 25);
                m_rgPropLabel[ctrlIndex].Text = "";

                ComboBox _combo = m_rgCombo[ctrlIndex];
                _combo.Tag = ctrlIndex;
                _combo.Visible = false;
                _combo.Size = new System.Drawing.Size(130, 21);
                _combo.Text = "";
                // DropDownList lets the user only pick listed items, so GetProp always reads back
                // an entry that SetProp filled.
                _combo.DropDownStyle = ComboBoxStyle.DropDownList;

                _combo.SelectedIndexChanged += new System.EventHandler(Combo_SelectedIndexChanged);

                m_rgPropValue[ctrlIndex].Tag = ctrlIndex;
                m_rgPropValue[ctrlIndex].Visible = false;
                m_rgPropValue[ctrlIndex].Size = new System.Drawing.Size(222, 25);
                m_rgPropValue[ctrlIndex].Text = "";

                ctrlIndex = ctrlIndex + 1;
            } while (ctrlIndex < DlgPtoolProp.COUNT_CTRLS);

            // The slider and Constant box get their shared defaults; their visibility is set per
            // showing by ShowDlg.
            PageMgr.DefaultCtlProperties(Slider, 0);
            PageMgr.CheckCursor(ConstCheck);
        }

        /// <summary>
        /// Opens the page saved by ShowDlg.
        /// </summary>
        private void Help_Click(Object sender, System.EventArgs e)
        {
            PageMgr.ShowHtmlHelpInNewWindow(m_urlHelp);
        }

        /// <summary>
        /// Closes only when every range-checked row passes; otherwise the dialog stays open with
        /// focus on the failing row.
        /// </summary>
        private void OK_Click(Object sender, System.EventArgs e)
        {
            if (Validated())
            {
                Close();
            }
        }

        /// <summary>
        /// Phase 0 is sent for a press with any button; move and release below send phases 1 and 2
        /// only for the left button.
        /// </summary>
        private void Picture1_MouseDown(Object sender, MouseEventArgs e)
        {
            m_pictCtrl.Mouse(0, e);
        }

        private void Picture1_MouseMove(Object sender,
                                        MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_pictCtrl.Mouse(1, e);
            }
        }

        private void Picture1_MouseUp(Object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_pictCtrl.Mouse(2, e);
            }
        }

        private void Picture1_Paint(Object sender,
                                    System.Windows.Forms.PaintEventArgs e)
        {
            // Drawing is left to the graph editor.
            m_pictCtrl.Draw(e.Graphics);
        }

        #endregion Events


        /// <summary>
        /// Releases the component container and then the base form, with finally making sure the
        /// base is disposed even if the release throws; the finalizer path only calls the base.
        /// </summary>
        protected override void Dispose(
            [MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    }
}
