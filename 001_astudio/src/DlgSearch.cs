/*
 * Runs a text search through SearchHtmlMod, lists the matching topics and returns the index of the
 * topic the user picks. ShowDlg preloads the search text and any earlier results, then shows the
 * form modally. CmdSearch_Click reruns the search and refills the list through FillListFound.
 * UpdateFields keeps the layout in step with the list and enlarges the form once results exist.
 * m_iResult carries the outcome: the chosen index when Show or a double-click closes with OK,
 * otherwise -1.
 */
using AsBase;
using addUtil;
using System;
using System.Windows.Forms;

namespace astudio
{
public class DlgSearch : System.Windows.Forms.Form
{
    [System.Diagnostics.DebuggerStepThrough()]
    public DlgSearch() 
    {
    	bool bSucceeded = false;
    	try {
        InitializeComponent();
	    AfterConstructed();
    	bSucceeded = true;
        }
        finally {
        	if (!bSucceeded)
        		Dispose(true);
        }
        
    }
    [System.Diagnostics.DebuggerStepThrough()]
    protected override void Dispose(bool disposing) 
    {
        if (disposing)
        {
            DisposeComponents();
        }
        base.Dispose(disposing);
    }

    private void DisposeComponents()
    {
        if (components != null)
            ((System.IDisposable)components).Dispose();
    }

    private  System.Windows.Forms.Button CmdClose;
    private  System.Windows.Forms.Button CmdShow;
    private  System.Windows.Forms.ListBox ListFound;
    private  System.Windows.Forms.TextBox TextSearch;
    private  System.Windows.Forms.Button CmdSearch;
    private  System.Windows.Forms.Label LabelNoneFound;
    private  System.Windows.Forms.Label LabelTopics;
    private  System.Windows.Forms.Label Label1;
    //NOTE: The following procedure is required by the Windows Form Designer
    //It can be modified using the Windows Form Designer.  
    //Do not modify it using the code editor.
    private System.ComponentModel.Container components;
    //WARNING: This section must be the second procedure in this module for the Form Designer to work.

    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent() 
    {
        this.CmdClose = new System.Windows.Forms.Button();
        this.CmdShow = new System.Windows.Forms.Button();
        this.ListFound = new System.Windows.Forms.ListBox();
        this.TextSearch = new System.Windows.Forms.TextBox();
        this.CmdSearch = new System.Windows.Forms.Button();
        this.LabelNoneFound = new System.Windows.Forms.Label();
        this.LabelTopics = new System.Windows.Forms.Label();
        this.Label1 = new System.Windows.Forms.Label();
        this.SuspendLayout();
        
        this.CmdSearch.Name = "CmdSearch";
        this.CmdSearch.TabIndex = 1;
        this.CmdSearch.Location = new System.Drawing.Point(413, 8);
        this.CmdSearch.Size = new System.Drawing.Size(163, 25);
        this.CmdSearch.Text = "Begin Search";
        this.CmdSearch.Click += new System.EventHandler(this.CmdSearch_Click);
        this.CmdClose.Name = "CmdClose";
        this.CmdClose.TabIndex = 6;
        this.CmdClose.Location = new System.Drawing.Point(413, 33);
        this.CmdClose.Size = new System.Drawing.Size(163, 25);
        this.CmdClose.Text = "Close";
        this.CmdClose.Click += new System.EventHandler(this.CmdClose_Click);
        this.CmdShow.Name = "CmdShow";
        this.CmdShow.TabIndex = 4;
        this.CmdShow.Location = new System.Drawing.Point(184, 33);
        this.CmdShow.Size = new System.Drawing.Size(228, 25);
        this.CmdShow.Text = "Show Selected Topic";
        this.CmdShow.Click += new System.EventHandler(this.CmdShow_Click);
        this.ListFound.Name = "ListFound";
        this.ListFound.TabIndex = 3;
        this.ListFound.Location = new System.Drawing.Point(8, 65);
        this.ListFound.Size = new System.Drawing.Size(567, 241);
        this.ListFound.SelectedIndexChanged += new System.EventHandler(this.ListFound_SelectedIndexChanged);
        this.ListFound.DoubleClick += new System.EventHandler(this.ListFound_DoubleClick);
        this.TextSearch.Name = "TextSearch";
        this.TextSearch.TabIndex = 2;
        this.TextSearch.Location = new System.Drawing.Point(146, 8);
        this.TextSearch.Size = new System.Drawing.Size(260, 33);
        this.TextSearch.Text = "";
        this.TextSearch.TextChanged += new System.EventHandler(this.TextSearch_TextChanged);
        this.TextSearch.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TextSearch_KeyUp);
        
        this.LabelNoneFound.Name = "LabelNoneFound";
        this.LabelNoneFound.Visible = false;
        this.LabelNoneFound.TabIndex = 7;
        this.LabelNoneFound.Location = new System.Drawing.Point(146, 42);
        this.LabelNoneFound.Size = new System.Drawing.Size(155, 25);
        this.LabelNoneFound.Text = "No topics were found.";
        this.LabelTopics.Name = "LabelTopics";
        this.LabelTopics.TabIndex = 5;
        this.LabelTopics.Location = new System.Drawing.Point(8, 40);
        this.LabelTopics.Size = new System.Drawing.Size(155, 25);
        this.LabelTopics.Text = "Found these topics:";
        this.Label1.Name = "Label1";
        this.Label1.TabIndex = 0;
        this.Label1.Location = new System.Drawing.Point(8, 8);
        this.Label1.Size = new System.Drawing.Size(187, 25);
        this.Label1.Text = "Enter text to search for:";
        //
        // DlgSearch
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.CmdClose);
        this.Controls.Add(this.CmdShow);
        this.Controls.Add(this.ListFound);
        this.Controls.Add(this.TextSearch);
        this.Controls.Add(this.CmdSearch);
        this.Controls.Add(this.LabelNoneFound);
        this.Controls.Add(this.LabelTopics);
        this.Controls.Add(this.Label1);
        this.Name = "DlgSearch";
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.ShowInTaskbar = false;
        this.MinimizeBox = false;
        this.MaximizeBox = false;
        this.ControlBox = true;
        this.Activated += new System.EventHandler(this.DlgSearch_Activated);
        this.AcceptButton = this.CmdSearch;
        this.CancelButton = this.CmdClose;
        this.Text = "";
        this.ClientSize = new System.Drawing.Size(580, 60);
        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        CmdClose.ResumeLayout(false);
        CmdShow.ResumeLayout(false);
        CmdSearch.ResumeLayout(false);
        LabelNoneFound.ResumeLayout(false);
        LabelTopics.ResumeLayout(false);
        Label1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }


    /// <summary>
    /// Index returned by ShowDlg; -1 marks a closed dialog and is also checked by CmdSearch_Click
    /// after a search returns.
    /// </summary>
    private int m_iResult;

    public int ShowDlg(string strDefault, int cSearchResult, int iTopicDefault)
    {
        // With results present but no default topic, the first topic is preselected; with zero
        // results a -1 default is kept, and FillListFound then clears the selection.
        if (cSearchResult > 0 && iTopicDefault < 0)
            iTopicDefault = 0;

        TextSearch.Text = strDefault;
        FillListFound(cSearchResult, iTopicDefault);

        UpdateFields();

        MDI.SetTopLeftWithinMDI(this);
        // -1 is returned if the form closes without Show or a double-click setting a result.
        m_iResult = 0;
        if (ShowDialog() != DialogResult.OK)
            m_iResult = -1;

        return m_iResult;
    }


    [System.Diagnostics.DebuggerStepThrough()]
    private void AfterConstructed()
    {
        LocalizeGen.LocalizeForm(this);
    }

    private void CmdClose_Click(System.Object sender, System.EventArgs e)
    {
        // Sets -1, which makes CmdSearch_Click skip refilling the list if this runs before
        // SearchHtml returns.
        SearchHtmlMod.SearchHtmlCancel();
        m_iResult = -1;
        Close();
    }

    private void CmdSearch_Click(System.Object sender, System.EventArgs e)
    {
        int cCurrentSearchResult;
        this.Cursor = Cursors.WaitCursor;

        ListFound.Items.Clear();
        UpdateFields();
        // The button is disabled and the wait cursor shown only while the SearchHtml call runs.
        CmdSearch.Enabled = false;

        cCurrentSearchResult = SearchHtmlMod.SearchHtml(TextSearch.Text);

        CmdSearch.Enabled = true;
        this.Cursor = Cursors.Default;

        if (m_iResult != -1)
        {
            FillListFound(cCurrentSearchResult, 0);
            UpdateFields();
            // Set after UpdateFields because UpdateFields always hides this label.
            LabelNoneFound.Visible = (cCurrentSearchResult == 0);
        }
    }

    private void FillListFound(int cSearchResult, int iTopicDefault)
    {
        int ii;
        ListFound.Items.Clear();

        for (ii = 0; ii < cSearchResult; ii++)
        {
            UiCtrl.CtrlAddItem(ListFound, SearchHtmlMod.SearchResultTopic(ii));
        }
        UpdateFields();

        // Indices at or past the item count are ignored; for example, a default of 5 with 3
        // results leaves nothing selected.
        if (iTopicDefault < ListFound.Items.Count)
            ListFound.SelectedIndex = iTopicDefault;
    }

    private void CmdShow_Click(System.Object sender, System.EventArgs e)
    {
        m_iResult = ListFound.SelectedIndex;
        // Setting DialogResult to OK is what lets ShowDlg keep m_iResult instead of replacing it
        // with -1.
        DialogResult = DialogResult.OK;
        Close();
    }

    private void DlgSearch_Activated(System.Object sender, System.EventArgs e)
    {
        UiCtrl.SetCtrlFocus(TextSearch);
    }

    private void ListFound_SelectedIndexChanged(System.Object sender, System.EventArgs e)
    {
        CmdShow.Enabled = (ListFound.SelectedIndex >= 0);
    }

    private void ListFound_DoubleClick(System.Object sender, System.EventArgs e)
    {
        m_iResult = ListFound.SelectedIndex;
        DialogResult = DialogResult.OK;
        Close();
    }

    private void TextSearch_TextChanged(System.Object sender, System.EventArgs e)
    {
        UpdateFields();
    }

    private void UpdateFields()
    {
        bool fFound = ListFound.Items.Count > 0;

        // The form only grows here, to a scaled 580 by 350 with the buttons moved to a scaled 316;
        // nothing shrinks it back to the initial 60-pixel height.
        if (fFound)
        {
            ClientSize = new System.Drawing.Size(MDI.ScaleX(580), MDI.ScaleY(350));
            CmdClose.Top = MDI.ScaleY(316);
            CmdShow.Top = CmdClose.Top;
        }
        CmdShow.Visible = fFound;
        ListFound.Visible = fFound;
        LabelTopics.Visible = fFound;
        LabelNoneFound.Visible = false;
        // Begin Search is shown only while there is text to search for.
        CmdSearch.Visible = !String.IsNullOrEmpty(TextSearch.Text);
    }

    private void TextSearch_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
    {
        // Return runs the search directly with a null sender and null args, which CmdSearch_Click
        // does not use.
        if (e.KeyCode == Keys.Return)
        {
            CmdSearch_Click(null, null);
        }
    }


}
}
