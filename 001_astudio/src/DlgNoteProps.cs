/*
 * Hosts a NoteProps control inside a form and offers three ways to show it: as a borderless strip
 * as wide as the MDI client, as a blocking modal dialog, or as a small modeless start-time frame
 * placed over the active staff window. Static factory methods build the form. Two static
 * references record the current edit strip and the running modal dialog, so other code can reach
 * them through ActiveEdit and ActiveModal. Most work is forwarded to the embedded NoteProps, which
 * receives the track or loop index, the show/hide flags with this form as container, and layout
 * sizes. The modeless start-time calls must come in order: Show, any number of Mouse calls, then
 * Hide, which releases the NoteProps.
 */
using AsBase;
using IAddins2;
using AsNative;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IAddins;

namespace astudio
{
    //------------------------------------------------------------
    // Dialog with tabs for notes, dynamics, mark expresssion. 
    // Can be modeless while Edit.DlgNoteProps is active.

    public partial class DlgNoteProps : IAsEditForm
    {
        public DlgNoteProps()
        {
            // If InitializeComponent or AfterConstructed throws, fSucceed stays false and the
            // finally block disposes the half-built form before the exception propagates to the
            // caller.
            bool fSucceed = false;
            try
            {
                InitializeComponent();
                AfterConstructed();
                fSucceed = true;
            }
            finally
            {
                if (!fSucceed) 
					base.Dispose(true);
            }
        }

        protected override void Dispose(bool b)
        {
            // The finally block makes base disposal run even if disposing the designer components
            // throws; the finalizer path, with b false, touches no managed objects.
            if (b)
                try
				{ 
					if (components != null)
						components.Dispose();
                }
                finally
				{ 
					base.Dispose(true);
                }

            else
                base.Dispose(false);
        }

        private System.ComponentModel.IContainer components;

        // statics

        private static int LEFT_MARGIN = 50;

        /// <summary>
        /// Set by CreateEditForm and cleared when ShowHide receives the HIDE flag, so ActiveEdit
        /// returns null once the strip is hidden that way.
        /// </summary>
        private static DlgNoteProps m_pformActiveEdit = null;
        /// <summary>
        /// Non-null only while ShowDlg is blocked inside ShowDialog.
        /// </summary>
        private static DlgNoteProps m_pdlgModal = null;
        // for external access

        private NoteProps m_pNoteProps;
        /// <summary>
        /// Starts at -1 in AfterConstructed and is pushed into the NoteProps both here and on every
        /// InitNotePropsControls call, so a value set before showing still reaches the control.
        /// </summary>
        private int m_iTrackOrLoop; // for use when embedded in its own Form

        public override void SetTrackOrLoop(int iTrackOrLoop)
        {
            m_iTrackOrLoop = iTrackOrLoop;
            if (m_pNoteProps != null)
                m_pNoteProps.SetTrackOrLoop(iTrackOrLoop);
        }

        public override bool ShowHide(int flags)
        {
            // SHOW and HIDE are tested separately; the show path hands the track and flags to
            // NoteProps and refreshes its controls before the form appears.
            if ((flags & unchecked((int)NoteProps.FRAMEPROPF.SHOW)) != 0)
            {
                InitNotePropsControls(flags, true);
                UpdateControls();
                Show();
            }
            if ((flags & unchecked((int)NoteProps.FRAMEPROPF.HIDE)) != 0)
            {
                Hide();
                m_pformActiveEdit = null;
                // When note properties are closed, revert to original
                // state of empty name box string.
                PageMgr.FormIsUnloaded(CFormPage.APAGE.NOTE_PROPERTIES);
                // clean up now IAsFrameProp is no longer within form.
                m_pNoteProps.ShowHideInContainer(flags, this, true);
				// close mark palette window
				if(TrkCompose.Active() != null) 
					TrkCompose.Active().UpdateTabs(TrkCompose.FTAB_ViewNoteProps, 0);
            }
            return true;
        }

        public override void Resized()
        {
            // The null check covers calls made after ModelessStartTimeHide has released the
            // control.
            if (m_pNoteProps != null)
                m_pNoteProps.LayoutEditForm(LEFT_MARGIN, ClientSize, true);
        }

        //-------------------------------------------------------------
        // Static control access/creation

        public static DlgNoteProps ActiveEdit()
        {
            return m_pformActiveEdit;
        }

        public static bool IsEditFormVisible()
        {
            return (m_pformActiveEdit != null) && m_pformActiveEdit.Visible;
        }

        public static DlgNoteProps ActiveModal()
        {
            return m_pdlgModal;
        }

        public static DlgNoteProps CreateEditForm()
        {
            // Replaces any earlier edit strip reference, so the new form is what ActiveEdit
            // returns even before it is shown.
            m_pformActiveEdit = new DlgNoteProps();
            m_pformActiveEdit.LayoutEditForm();
			return m_pformActiveEdit;
        }

        public static DlgNoteProps CreateDlgForm()
        {
            // Unlike the edit strip, this form is stored in no static until ShowDlg runs, and it
            // is laid out to the client size that InitializeComponent set.
            var formDlg = new DlgNoteProps();
            Size clientSize = formDlg.ClientSize;
            formDlg.PNoteProps().LayoutDlg(clientSize);
            return formDlg;
        }

        public NoteProps PNoteProps()
        {
            return m_pNoteProps;
        }

        public bool ShowDlg()
        {
            // DLG_NOTE_PROPERTIES style dialog, shown in function modess

            InitNotePropsControls(unchecked((int)NoteProps.FRAMEPROPF.SHOW),
                                     true);
            Text = "Note Properties";
            UpdateControls();
            // ShowDialog blocks until the form closes, so ActiveModal returns this form only
            // during that loop; afterwards the NoteProps is taken out of the container and its
            // cancel state decides the result.
            m_pdlgModal = this;
            ShowDialog();  // spin here
            m_pdlgModal = null;
            m_pNoteProps.ShowHideInContainer((int)NoteProps.FRAMEPROPF.HIDE, this, true);
            return !m_pNoteProps.CancelPressed();
        }

        //-------------------------------------------------------------
        // Modeless obligk control code.

        public void ModelessStartTimeShow(ITrack trk, MidiEvent ev, Quantize quant, int x)
        {
            // Passes false as the active-form flag, unlike ShowHide and ShowDlg, which pass true.
            InitNotePropsControls(unchecked((int)NoteProps.FRAMEPROPF.SHOW),
                                        false);
            m_pNoteProps.ModelessStartTimeShow(trk, ev, quant, x);
            if (TrkStaff.Active() != null)
            {
                // Places the form at horizontal position x with its top at the staff client height
                // minus the form's current height, e.g. 400 - 60 = 340 for a 400-pixel staff area
                // and a 60-pixel form.
                Size clientSize = TrkStaff.Active().ClientSize;
                MDI.SetTopLeftWithinMDI(this, TrkStaff.Active(),
                    clientSize.Height - Size.Height, x);
            }
            ClientSize = m_pNoteProps.FrameStartTime.Size;
            Show();
            Focus();
            // The cursor hidden here is shown again at the end of ModelessStartTimeHide.
            UiDraw.ShowCursor(false);
        }

        public void ModelessStartTimeHide(bool fCancel, ref int ticksResult)
        {
            LogUtil1.LogEntryCoded(LogUtil1.La.LTIME, 3);
            // When cancelled, ticksResult is left as the caller passed it.
            if (!fCancel)
            {
                ticksResult = m_pNoteProps.GetTicksStart();
            }
            Close();
            if (m_pNoteProps != null)
            {
                m_pNoteProps.ShowHideInContainer((int)NoteProps.FRAMEPROPF.HIDE,
                                              this, false);   // clear window
                // Dropping the NoteProps turns later ModelessStartTimeMouse, UpdateControls and
                // InitNotePropsControls calls into no-ops through their null checks.
                m_pNoteProps = null;
            }
            if (TrkStaff.IsEditFormVisible())
                TrkStaff.Active().Refresh();

            UiDraw.ShowCursor(true);
        }

        public void ModelessStartTimeMouse(int x)
        {
			if(m_pNoteProps != null) 
				m_pNoteProps.ModelessStartTimeMouse(x);
        }

        //---------------- accessory setup/display procedures  ------------- 

        private void AfterConstructed()
        {
			LocalizeGen.LocalizeForm(this);
            m_iTrackOrLoop = -1;
            // The NoteProps is a child control, and its OK and Cancel buttons become the form's
            // Enter and Escape buttons.
            m_pNoteProps = new NoteProps();
            SuspendLayout();
            Controls.Add(m_pNoteProps);
            AcceptButton = m_pNoteProps.CmdOK;
            CancelButton = m_pNoteProps.CmdCancel;
            m_pNoteProps.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private void LayoutEditForm()
        {
            // The edit strip spans the MDI client width at a scaled height and is made borderless
            // after its contents are laid out.
            ClientSize = new Size(MDI.GetClientWidth(), MDI.ScaleY(101));

            SuspendLayout();
            Size clientSize = ClientSize;
            m_pNoteProps.LayoutEditForm(LEFT_MARGIN, clientSize, true);
            FormBorderStyle = FormBorderStyle.None;
            ResumeLayout(true);
        }


        private void InitNotePropsControls(int flags,
            bool fNotePropActiveForm)
        {
			if(m_pNoteProps != null) {
	            m_pNoteProps.SetTrackOrLoop(m_iTrackOrLoop);
		        m_pNoteProps.ShowHideInContainer(flags, this, fNotePropActiveForm);
			}
        }

        private void UpdateControls()
        {
			if(m_pNoteProps != null) 
	            m_pNoteProps.UpdateControls();
        }


        #region Windows Form Designer generated methods

        /// <summary>
        /// StartPosition is Manual, so placement is left to callers such as ModelessStartTimeShow;
        /// KeyPreview lets the form see key presses before its child controls.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            //
            // DlgNoteProps
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(408, 285);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
