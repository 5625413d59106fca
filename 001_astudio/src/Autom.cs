/*
 * Builds a borderless form that holds up to eight automation lanes. Each lane is a button, a
 * slider and a black picture box, and they are created in a loop. The form also holds two range
 * text boxes, zoom and position scroll bars, and several labels. InitializeComponent places the
 * named controls. AfterConstructed then gathers them into arrays indexed by lane and tags each
 * control with its lane number, so that shared event handlers can find their lane. Static state is
 * shared by every instance: the active form, the twelve-slot saved controller table, the brushes
 * and the update flag bits. FileNew creates that table once. OnPaint applies any pending updates,
 * erases around the lanes and has each lane draw itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;
using asUiCtrls;

namespace astudio
{
  public partial class Autom : IAsEditForm
    {
		/// <summary>
		/// RangeMaxText and RangeMinText are placed and shown together by SetRangeCtrls. Leaving
		/// either box applies both values to the lane that owns the range.
		/// </summary>
		public TextBox RangeMaxText;
		public TextBox RangeMinText;
		/// <summary>
		/// AfterConstructed puts these buttons into m_rgCtrlBtn in lane order, so index n always
		/// refers to CtrlBtn_n.
		/// </summary>
		private Button CtrlBtn_7;
		private Button CtrlBtn_6;
		private Button CtrlBtn_5;
		private Button CtrlBtn_4;
		private Button CtrlBtn_3;
		private Button CtrlBtn_2;
		private Button CtrlBtn_1;
		public Button CtrlBtn_0;
		/// <summary>
		/// Picks the start of the visible time window. AfterConstructed raises its Maximum, and
		/// DoZoomChange derives LargeChange from the zoom level.
		/// </summary>
		private HScrollBar PosScroll;
		/// <summary>
		/// Zoom level n shows 1/(2^n) of the song. DefaultZoom clamps its value to this control's
		/// Maximum.
		/// </summary>
		private HScrollBar XZoomScroll;
		/// <summary>
		/// Sliders are indexed by lane through m_rgSlider; GetSlider hands them out by that index.
		/// </summary>
		public Slider Slider_0;
		private Slider Slider_1;
		private Slider Slider_2;
		private Slider Slider_3;
		private Slider Slider_4;
		private Slider Slider_5;
		private Slider Slider_6;
		private Slider Slider_7;
		private Label LabelViewWindow;
		private Label LabelPos;
		private Label LabelXZoom;
		private Label LabelRange;
		public ToolTip ToolTip1;
    private Container components;
    /// <summary>
    /// Bit values in m_flagsUpdate, set by the static constructor to 1 and 2 so they can be
    /// combined. Each bit marks work deferred until the next paint or SetTimeScale.
    /// </summary>
    private static int FUPDATE_RefreshCtrls;
    private static int FUPDATE_CopyDataFromTrack;
    /// <summary>
    /// Set by ShowHide when the form is shown and cleared when it is hidden. The static queries
    /// return null or false while no form is active.
    /// </summary>
    private static Autom m_pformActive;
    private static short[] m_rgCtrlAutomation;
    /// <summary>
    /// Twelve saved lane settings shared across instances. Mixer mode uses slots 0..7, one per
    /// lane. The single-lane view uses slot 8 plus the track kind.
    /// </summary>
    private static CTRL_PROPS[] m_rgCtrlSave;
    private PictureBox[] m_rgPict;
    private Button[] m_rgCtrlBtn;
    private Slider[] m_rgSlider;
    /// <summary>
    /// Only the first m_cCtrl entries are live. An entry stays null until AddCtrlFast fills it, and
    /// FlushAndReleaseControls sets released entries back to null.
    /// </summary>
    private ViewAutom[] m_rgCtrl;
    /// <summary>
    /// Song time of each graph pixel column, in m_timebase units, with m_cData entries. XofTime
    /// binary-searches it, so it is expected to ascend from left to right.
    /// </summary>
    private int[] m_rgTimeOfX;
    private IFontAttrs m_faSmallText;
    private bool m_fMixerAutomation;
    /// <summary>
    /// When true, the next show recomputes the zoom from the song length; FileNew sets it again.
    /// </summary>
    private bool m_fDefaultZoomNextShow;
    /// <summary>
    /// Re-entrancy guard. It is set while the form changes its own height or zoom, and while a
    /// picture handler runs, so events raised meanwhile are dropped.
    /// </summary>
    private bool m_fIgnoreEvents;
    private bool m_fClientScaleIsPixels;
    /// <summary>
    /// Pending work bits built from FUPDATE_RefreshCtrls and FUPDATE_CopyDataFromTrack.
    /// </summary>
    private int m_flagsUpdate;
    /// <summary>
    /// Remembered default parameters: MIDI tracks use the first, and audio tracks (kind 2) use the
    /// second. SetTimeOfTrackOrLoop updates them when an existing controller is edited.
    /// </summary>
    private int m_iParamMidiDefault;
    private int m_iParamAudioDefault;
    /// <summary>
    /// Multiplied by PosScroll.Value and the song length to give the window start. It is 1 while
    /// unzoomed, and Value is then 0.
    /// </summary>
    private double m_dScrollFactor;
    /// <summary>
    /// A value of -1 in m_timeStart never equals a real start, so the next SetTimeScale rebuilds
    /// the mapping.
    /// </summary>
    private int m_timeStart;
    /// <summary>
    /// Pixel bounds of the graph area; -1 on the left means it has not been laid out yet.
    /// </summary>
    private int m_xLeftGraph;
    private int m_cCtrl;
    private int m_iCtrlListbox;
    /// <summary>
    /// Width of the graph in pixels and the length of m_rgTimeOfX; zero disables time lookups.
    /// </summary>
    private int m_cData;
    /// <summary>
    /// Timebase of m_rgTimeOfX. ConvertTime treats 2 with the Msec functions, 0 with the Ticks
    /// functions and any other value with the Samples functions.
    /// </summary>
    private int m_timebase;
    private int m_timeEnd;
    private int m_xRightGraph;
    private int m_widthSlider;
    /// <summary>
    /// The last column and time given to SetTimeOfX, which the next call interpolates from.
    /// Starting at int.MaxValue forces a fresh run.
    /// </summary>
    private int m_xPrev;
    private int m_ticksPrev;
    /// <summary>
    /// Lane whose value readout is shown, or -1 for none.
    /// </summary>
    private int m_iCtrlValShownPrev;
    /// <summary>
    /// Lane that currently owns the range boxes, or -1 for none.
    /// </summary>
    private int m_iCtrlRange;
    public static string SZ_MidiCtrlDef;
    public static int CCTRLS_MAX;
    /// <summary>
    /// Static brushes that are replaced each time a form is constructed.
    /// </summary>
    public static Brush BrushForeColor;
    public static Brush BrushBackColor;
    public static Brush BrushButtonFace;

    public Autom ( )
      {
      // InitializeComponent must run first, because AfterConstructed copies the controls it
      // creates into the lane arrays.
      InitializeComponent ( ) ;
      AfterConstructed ( ) ;
      }

    private void InitializeComponent ( )
      {
      components = new Container ( ) ;
      RangeMaxText = new TextBox ( ) ;
      RangeMinText = new TextBox ( ) ;
      CtrlBtn_7 = new Button ( ) ;
      CtrlBtn_6 = new Button ( ) ;
      CtrlBtn_5 = new Button ( ) ;
      CtrlBtn_4 = new Button ( ) ;
      CtrlBtn_3 = new Button ( ) ;
      CtrlBtn_2 = new Button ( ) ;
      CtrlBtn_1 = new Button ( ) ;
      CtrlBtn_0 = new Button ( ) ;
      PosScroll = new HScrollBar ( ) ;
      XZoomScroll = new HScrollBar ( ) ;
      Slider_0 = new Slider ( ) ;
      Slider_1 = new Slider ( ) ;
      Slider_2 = new Slider ( ) ;
      Slider_3 = new Slider ( ) ;
      Slider_4 = new Slider ( ) ;
      Slider_5 = new Slider ( ) ;
      Slider_6 = new Slider ( ) ;
      Slider_7 = new Slider ( ) ;
      LabelViewWindow = new Label ( ) ;
      LabelPos = new Label ( ) ;
      LabelXZoom = new Label ( ) ;
      LabelRange = new Label ( ) ;
      // Attaching the tooltip to components lets Dispose release it.
      ToolTip1 = new ToolTip ( components ) ;
      // Paired with ResumeLayout(false) and PerformLayout at the end, so layout runs once after
      // all properties are set.
      SuspendLayout ( ) ;
      //
      // RangeMaxText
      //
      RangeMaxText . Visible = false ;
      RangeMaxText . TabIndex = 24 ;
      ToolTip1 . SetToolTip ( RangeMaxText , "Maximum value for control" ) ;
      RangeMaxText . Location = new Point ( 364 , 80 ) ;
      RangeMaxText . Size = new Size ( 22 , 13 ) ;
      RangeMaxText . Text = "" ;
      RangeMaxText . Leave += new EventHandler ( RangeMaxText_LostFocus ) ;
      //
      // RangeMinText
      //
      RangeMinText . Visible = false ;
      RangeMinText . TabIndex = 23 ;
      ToolTip1 . SetToolTip ( RangeMinText , "Minimum value for control" ) ;
      RangeMinText . Location = new Point ( 340 , 80 ) ;
      RangeMinText . Size = new Size ( 20 , 13 ) ;
      RangeMinText . Text = "" ;
      RangeMinText . Leave += new EventHandler ( RangeMinText_LostFocus ) ;
      //
      // PosScroll
      //
      PosScroll . Visible = false ;
      PosScroll . TabStop = false ;
      PosScroll . TabIndex = 17 ;
      PosScroll . Location = new Point ( 113 , 146 ) ;
      PosScroll . Size = new Size ( 155 , 17 ) ;
      PosScroll . Cursor = Cursors . Arrow ;
      PosScroll . Minimum = 0 ;
      // This is a placeholder; DoZoomChange replaces LargeChange and SmallChange once a zoom level
      // is chosen.
      PosScroll . LargeChange = 1 ;
      PosScroll . ValueChanged += new EventHandler ( PosScroll_ValueChanged ) ;
      //
      // XZoomScroll
      //
      XZoomScroll . Visible = false ;
      XZoomScroll . TabStop = false ;
      XZoomScroll . TabIndex = 16 ;
      XZoomScroll . Location = new Point ( 113 , 170 ) ;
      XZoomScroll . Size = new Size ( 130 , 17 ) ;
      XZoomScroll . Cursor = Cursors . Arrow ;
      XZoomScroll . Minimum = 0 ;
      XZoomScroll . Maximum = 10 ;
      XZoomScroll . LargeChange = 1 ;
      XZoomScroll . ValueChanged += new EventHandler ( XZoomScroll_ValueChanged ) ;
      //
      // Slider_0 .. Slider_7
      //
      Slider_0 . TabIndex = 25 ;
      Slider_0 . Location = new Point ( 356 , 162 ) ;
      Slider_1 . TabIndex = 26 ;
      Slider_1 . Location = new Point ( 372 , 162 ) ;
      Slider_2 . TabIndex = 27 ;
      Slider_2 . Location = new Point ( 388 , 162 ) ;
      Slider_3 . TabIndex = 28 ;
      Slider_3 . Location = new Point ( 404 , 162 ) ;
      Slider_4 . TabIndex = 29 ;
      Slider_4 . Location = new Point ( 421 , 162 ) ;
      Slider_5 . TabIndex = 30 ;
      Slider_5 . Location = new Point ( 437 , 162 ) ;
      Slider_6 . TabIndex = 31 ;
      Slider_6 . Location = new Point ( 453 , 162 ) ;
      Slider_7 . TabIndex = 32 ;
      Slider_7 . Location = new Point ( 469 , 162 ) ;
      //
      // LabelViewWindow
      //
      LabelViewWindow . TabIndex = 20 ;
      LabelViewWindow . AutoSize = true ;
      LabelViewWindow . Location = new Point ( 275 , 170 ) ;
      LabelViewWindow . Size = new Size ( 3 , 13 ) ;
      LabelViewWindow . Text = "" ;
      //
      // LabelPos
      //
      LabelPos . AutoSize = true ;
      LabelPos . Visible = false ;
      LabelPos . TabIndex = 19 ;
      LabelPos . Location = new Point ( 61 , 154 ) ;
      LabelPos . Size = new Size ( 33 , 17 ) ;
      //
      // LabelXZoom
      //
      LabelXZoom . AutoSize = true ;
      LabelXZoom . Visible = false ;
      LabelXZoom . TabIndex = 18 ;
      LabelXZoom . Location = new Point ( 57 , 170 ) ;
      LabelXZoom . Size = new Size ( 38 , 17 ) ;
      //
      // LabelRange
      //
      LabelRange . Visible = false ;
      LabelRange . TabIndex = 22 ;
      LabelRange . Location = new Point ( 299 , 81 ) ;
      LabelRange . Size = new Size ( 41 , 17 ) ;
      LabelRange . Text = "Range:" ;
      //
      // Autom
      //
      AutoScaleDimensions = new SizeF ( 6f , 13f ) ;
      AutoScaleMode = AutoScaleMode . Font ;
      ShowInTaskbar = false ;
      ClientSize = new Size ( 523 , 217 ) ;
      MinimizeBox = false ;
      MaximizeBox = false ;
      ControlBox = false ;
      // No border or control box. OnResize forces the border style back to None if it changes.
      FormBorderStyle = FormBorderStyle . None ;
      Controls . Add ( RangeMaxText ) ;
      Controls . Add ( RangeMinText ) ;
      Controls . Add ( CtrlBtn_7 ) ;
      Controls . Add ( CtrlBtn_6 ) ;
      Controls . Add ( CtrlBtn_5 ) ;
      Controls . Add ( CtrlBtn_4 ) ;
      Controls . Add ( CtrlBtn_3 ) ;
      Controls . Add ( CtrlBtn_2 ) ;
      Controls . Add ( CtrlBtn_1 ) ;
      Controls . Add ( CtrlBtn_0 ) ;
      Controls . Add ( PosScroll ) ;
      Controls . Add ( XZoomScroll ) ;
      Controls . Add ( Slider_0 ) ;
      Controls . Add ( Slider_1 ) ;
      Controls . Add ( Slider_2 ) ;
      Controls . Add ( Slider_3 ) ;
      Controls . Add ( Slider_4 ) ;
      Controls . Add ( Slider_5 ) ;
      Controls . Add ( Slider_6 ) ;
      Controls . Add ( Slider_7 ) ;
      Controls . Add ( LabelViewWindow ) ;
      Controls . Add ( LabelPos ) ;
      Controls . Add ( LabelXZoom ) ;
      Controls . Add ( LabelRange ) ;
      Name = "Autom" ;
      Text = "" ;
      // KeyPreview makes the form's key handlers run before those of the focused control, so
      // OnKeyDown can route keys.
      KeyPreview = true ;
      StartPosition = FormStartPosition . Manual ;
      ResumeLayout ( false ) ;
      PerformLayout ( ) ;
      }

    protected override void Dispose ( bool disposing )
      {
      if ( disposing && components != null )
          {
          components . Dispose ( ) ;
          } // endif
      base . Dispose ( disposing ) ;
      }

    /// <summary>
    /// Skipped while m_fIgnoreEvents is set. SetMyHeight sets it while resizing the form, which
    /// stops that resize from re-running the layout.
    /// </summary>
    public override void Resized ( )
      {
      if ( ! m_fIgnoreEvents )
          {
          Profile . FuncEnter ( 72 ) ;
          LayoutControls ( false ) ;
          Profile . FuncExit ( 72 ) ;
          } // endif
      }

    protected override void OnMouseDown ( MouseEventArgs e )
      {
      // Event codes 0, 1 and 2 mean down, move and up for the form surface. The picture box
      // handlers use -1, -2 and -3 instead.
      MouseEvent ( 0 , e ) ;
      base . OnMouseDown ( e ) ;
      }

    protected override void OnMouseMove ( MouseEventArgs e )
      {
      MouseEvent ( 1 , e ) ;
      base . OnMouseMove ( e ) ;
      }

    protected override void OnMouseUp ( MouseEventArgs e )
      {
      MouseEvent ( 2 , e ) ;
      base . OnMouseUp ( e ) ;
      }

    protected override void OnFormClosed ( FormClosedEventArgs e )
      {
      // Reports the unload to the page manager under both identifiers 18 and 19 before the base
      // close handling.
      PageMgr . FormIsUnloaded ( 18 ) ;
      PageMgr . FormIsUnloaded ( 19 ) ;
      base . OnFormClosed ( e ) ;
      }

    protected override void OnKeyDown ( KeyEventArgs e )
      {
      // Keys go to the page manager except while a range box has focus. Return in a range box
      // moves focus to CtrlBtn_0, which fires the box's Leave handler and so applies the range.
      if ( ActiveControl != RangeMinText && ActiveControl != RangeMaxText )
          {
          PageMgr . HandleKeyDown ( e ) ;
          }
      else if ( e . KeyCode == Keys . Return )
          {
          UiCtrl . SetCtrlFocus ( CtrlBtn_0 ) ;
          } // endif
      if ( ! e . Handled )
          base . OnKeyDown ( e ) ;
      }

    protected override void OnKeyUp ( KeyEventArgs e )
      {
      if ( ActiveControl != RangeMinText && ActiveControl != RangeMaxText )
          {
          PageMgr . HandleKeyUp ( e ) ;
          } // endif
      if ( ! e . Handled )
          base . OnKeyUp ( e ) ;
      }

    protected override void OnPaint ( PaintEventArgs epaint )
      {
      int iCtrl ;

      // Pending work is applied before drawing so lanes paint fresh data. CopyDataFromTrack always
      // clears its bit, while RefreshCtrls clears its bit only once the graph is laid out.
      if ( ( m_flagsUpdate & FUPDATE_CopyDataFromTrack ) != 0 )
          CopyDataFromTrack ( ) ;
      if ( ( m_flagsUpdate & FUPDATE_RefreshCtrls ) != 0 )
          RefreshCtrls ( true ) ;
      // The form is opaque (set in AfterConstructed), so the background is painted here. The
      // rectangles of the lanes in use are left out.
      EraseBackground ( epaint . Graphics ) ;
      base . OnPaint ( epaint ) ;
      for ( iCtrl = 0 ; iCtrl < m_cCtrl ; iCtrl ++ )
          {
          if ( m_rgCtrl [ iCtrl ] != null )
              m_rgCtrl [ iCtrl ] . Draw1 ( epaint ) ;
          } // endfor
      }

    protected override void OnResize ( EventArgs e )
      {
      // The border style is forced to None when a resize finds it changed, and the bounds are
      // restored, because changing the style can move or resize the window.
      Point location = Location ;
      Size size = Size ;
      if ( FormBorderStyle != FormBorderStyle . None )
          FormBorderStyle = FormBorderStyle . None ;
      Location = location ;
      Size = size ;
      }

    /// <summary>
    /// The empty override means the base handling of a font change is not run for this form.
    /// </summary>
    protected override void OnFontChanged ( EventArgs e )
      {
      }

    public Slider GetSlider ( int iCtrl )
      {
      // Returns null for an index outside 0..7 or before AfterConstructed has built the array.
      if ( iCtrl >= 0 && iCtrl <= 7 && m_rgSlider != null )
          return m_rgSlider [ iCtrl ] ;
      return null ;
      }

    public void AfterConstructed ( )
      {
      int iCtrl ;
      Graphics canvas ;

      m_flagsUpdate = 0 ;
      // With the Opaque style the system skips background erasing, and EraseBackground does it in
      // OnPaint instead.
      SetStyle ( ControlStyles . Opaque , true ) ;
      BackColor = ( ( Form ) g . Core ) . BackColor ;
      SizeGripStyle = SizeGripStyle . Hide ;
      Icon = null ;
      ShowIcon = false ;
      HelpButton = false ;
      // DoZoomChange divides this maximum by 2^zoom to get LargeChange; m_dScrollFactor uses the
      // same constant.
      PosScroll . Maximum = 1073741823 ;
      m_fMixerAutomation = false ;
      m_fDefaultZoomNextShow = true ;
      // Larger than any column, so the first SetTimeOfX call restarts its interpolation at column
      // -1.
      m_xPrev = int . MaxValue ;
      m_iParamMidiDefault = 7 ;
      m_iParamAudioDefault = 0 ;
      m_dScrollFactor = 1.0 ;
      // Lane objects are left null here and created by AddCtrlFast when a lane is first used.
      m_rgCtrl = new ViewAutom [ 8 ] ;
      m_rgCtrlBtn = new Button [ ] { CtrlBtn_0 , CtrlBtn_1 , CtrlBtn_2 , CtrlBtn_3 , CtrlBtn_4 , CtrlBtn_5 , CtrlBtn_6 , CtrlBtn_7 } ;
      m_rgSlider = new Slider [ ] { Slider_0 , Slider_1 , Slider_2 , Slider_3 , Slider_4 , Slider_5 , Slider_6 , Slider_7 } ;
      m_rgPict = new PictureBox [ 8 ] ;
      canvas = CreateGraphics ( ) ;
      for ( iCtrl = 0 ; iCtrl < 8 ; iCtrl ++ )
          {
          Slider slider = m_rgSlider [ iCtrl ] ;
          slider . Maximum = 127 ;
          slider . Size = new Size ( 16 , 74 ) ;
          // The lane index is stored in Tag. Every shared handler casts Tag back to int to select
          // m_rgCtrl, m_rgSlider and m_rgPict.
          slider . Tag = iCtrl ;
          slider . Visible = false ;
          slider . ValueChanged += new EventHandler ( Slider_ValueChanged ) ;
          slider . MouseDown += new MouseEventHandler ( Slider_MouseDown ) ;
          slider . MouseUp += new MouseEventHandler ( Slider_MouseUp ) ;
          slider . Scroll += new ScrollEventHandler ( Slider_Scroll ) ;

          Button btn = m_rgCtrlBtn [ iCtrl ] ;
          btn . Size = new Size ( 85 , 24 ) ;
          btn . Name = "CtrlBtn" + StrUtl . Str ( iCtrl + 48 ) ;
          btn . UseVisualStyleBackColor = true ;
          btn . TabStop = false ;
          btn . Tag = iCtrl ;
          btn . Text = "Control" ;
          btn . Visible = false ;
          btn . Click += new EventHandler ( CtrlBtn_Click ) ;

          PictureBox pict = new PictureBox ( ) ;
          m_rgPict [ iCtrl ] = pict ;
          // Initial placement stacks the picture boxes 65 pixels apart, starting at (24,24), each
          // 58 by 86.
          pict . Location = new Point ( 24 , 24 + iCtrl * 65 ) ;
          pict . Size = new Size ( 58 , 86 ) ;
          pict . TabStop = false ;
          pict . Tag = iCtrl ;
          pict . Visible = false ;
          pict . BorderStyle = BorderStyle . FixedSingle ;
          pict . BackColor = Color . Black ;
          pict . DoubleClick += new EventHandler ( pict_DoubleClick ) ;
          pict . Leave += new EventHandler ( pict_LostFocus ) ;
          pict . MouseDown += new MouseEventHandler ( pict_MouseDown ) ;
          pict . MouseMove += new MouseEventHandler ( pict_MouseMove ) ;
          pict . MouseUp += new MouseEventHandler ( pict_MouseUp ) ;
          pict . MouseLeave += new EventHandler ( pict_MouseLeave ) ;
          pict . Paint += new PaintEventHandler ( pict_Paint ) ;
          // Picture boxes are added after the designer controls, so they come later in the
          // Controls collection.
          Controls . Add ( pict ) ;
          } // endfor // each controller
      if ( canvas != null )
          canvas . Dispose ( ) ;
      // Control properties are defaulted only when the mixer add-in handler is present; AddCtrl
      // also returns early without it.
      if ( ( object ) AddinMgr . g_handlerPmix != null )
          PageMgr . DefaultCtlProperties ( 2 ) ;
      // The brushes are static, so each new form replaces them for every instance.
      BrushForeColor = new SolidBrush ( ForeColor ) ;
      BrushBackColor = new SolidBrush ( BackColor ) ;
      BrushButtonFace = new SolidBrush ( SystemColors . ButtonFace ) ;
      // The saved table is static and kept across forms, so only the first construction
      // initializes it.
      if ( m_rgCtrlSave == null )
          FileNew ( ) ;
      }

    /// <summary>
    /// Resets all twelve saved slots and asks for a default zoom on the next show. An iParam of
    /// -100 tells LayoutControls to pick a parameter with IParamDefault, and lanes start in line
    /// mode.
    /// </summary>
    public void FileNew ( )
      {
      int iCtrl ;

      m_fDefaultZoomNextShow = true ;
      m_iCtrlValShownPrev = - 1 ;
      if ( m_rgCtrlSave == null )
          m_rgCtrlSave = new CTRL_PROPS [ 12 ] ;
      for ( iCtrl = 0 ; iCtrl < 12 ; iCtrl ++ )
          {
          m_rgCtrlSave [ iCtrl ] . iTrackSave = - 1 ;
          m_rgCtrlSave [ iCtrl ] . iEffp = - 1 ;
          m_rgCtrlSave [ iCtrl ] . iParam = - 100 ;
          m_rgCtrlSave [ iCtrl ] . iMidiAutomation = - 1 ;
          m_rgCtrlSave [ iCtrl ] . fLineMode = true ;
          m_rgCtrlSave [ iCtrl ] . iKind = - 1 ;
          } // endfor
      }

    static Autom()
    {
        // Lane capacity; the sliders, buttons and pictures are all arrays of this length.
        CCTRLS_MAX = 8;
        // Distinct bits, so that both kinds of pending work can be held in m_flagsUpdate at once.
        FUPDATE_CopyDataFromTrack = 2;
        FUPDATE_RefreshCtrls = 1;
        m_rgCtrlAutomation = new short[8];
        m_rgCtrlSave = null;
        SZ_MidiCtrlDef = "MidiCtrlDef";
    }

    } //Autom 
}
