/*
 * A splash form whose constructor builds the controls and then runs AfterConstructed, which does
 * application startup work as well as layout. That work loads the icon and picture, reads registry
 * bits and may offer to delete saved settings, and starts several subsystems. It also processes
 * the command line and sets logging levels, then sizes the form around its widest control and
 * centers it on screen. SetSplashCaption and SetSplashImageRsrc let callers change the text lines
 * and picture later.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;

namespace astudio {
  public partial class Intro : Form {
    public void SetSplashCaption(String strLine1, String strLine2, Color clr) {
      if (Profile.IsLoggingActive()) {
        clr = Color.Red;
      }
      LabelVersion.ForeColor = clr;
      String txtVersion = strLine1;
      if (String.IsNullOrEmpty(strLine1)) {
        txtVersion = RsrcUtl.StringRsrc0(460) + ":  " + MDI.AppVersion1();
      }
      AsBase.UiCtrl.SetCtrlCaption(LabelVersion, txtVersion);
      LabelVersion.Left = (this.Width - LabelVersion.Width) / 2;
      LabelVersion.Refresh();

      String txtCopyright;
      if (String.IsNullOrEmpty(strLine2)) {
        txtCopyright = "Copyright © 1997-2012 by Northwind Labs";
        Color ClrWhite = Color.White;
        LabelCopyright.ForeColor = ClrWhite;
      } else {
        txtCopyright = strLine2;
        LabelCopyright.ForeColor = clr;
      }
      AsBase.UiCtrl.SetCtrlCaption(LabelCopyright, txtCopyright);
      LabelCopyright.Left = (this.Width - LabelCopyright.Width) / 2;
      LabelCopyright.Refresh();
    }

    /// <summary>
    /// If either step throws, fOk stays false and the form is disposed before the exception
    /// propagates.
    /// </summary>
    public Intro() {
      bool fOk = false;

      try {
        InitializeComponent();
        AfterConstructed();
        fOk = true;
      } finally {
        if (!fOk) {
          base.Dispose(true);
        }
      }
    }

    #region Destructor

    private void DisposeComponents() {
      if (components != null) {
        components.Dispose();
      }
    }
    #endregion

    #region AfterConstructed
    private void AfterConstructed() {
      this.Icon = ImgUtil.IconRsrcOfStr("app");

      String strRsrcImg;
      // Falls back to the "Logo" resource when SetSplashImageRsrc has stored no name.
      if (m_strRsrcImg != null)
        strRsrcImg = m_strRsrcImg;
      else
        strRsrcImg = "Logo";

      Picture1.Image = ImgUtil.ImageRsrcOfStr(strRsrcImg);

      // The bits are loaded before they are tested, and bit 58 is set only later, so this test
      // sees state left by earlier runs.
      RegUtilAs.ReadRegBitsFromRegistry();
      if (RegUtilAs.TestRegBit(58)
         || RegUtilAs.TestRegBit(210)) {
        PageMgr.ErrSound();
        if (ErrMgr.MsgPromptStr(RsrcUtl.StringRsrc1(456, AsK.G_STR_APP_TITLE), MessageBoxButtons.YesNo) == DialogResult.Yes) {
          RegUtilAs1.DeleteRegSettings(); // remove any settings
        }
      }

      MxlineUtil.Init();
      TrkWave.g_cPixelsInWaveDisplay = UiCtrl.ScreensWidth() - 96;

      // Process any cmd line settings before anything visible.
      // By default this will process all properties and therefore
      // create and hide all MDI child windows.
      Profile.ReadCmdLine();

      RegUtilAs.SetRegBit(58); // mark this app as run at least once

      if (Profile.CmdLineHasSong()) {
        RegUtilAs.SetRegBit(98);
        RegUtilAs.SetRegBit(97);
        RegUtilAs.SetRegBit(100);
        RegUtilAs.SetRegBit(99);
      }

      // Property 1 of g.HSnd gets 0x7f in log-all mode and 0x0f otherwise.
      if (Profile.IsLoggingActive()) {
        Profile.LogScreenInfo();
        if (Profile.IsLogAllActive()) {
          g.HSnd.SetPropInt(1, 0x7f);
        } else {
          g.HSnd.SetPropInt(1, 0x0f);
        }
      }

      Profile.FuncEnter(0);
      g.MDI.Text = AsK.G_STR_APP_TITLE;

      LogUtil1.LogEntryCoded(47, Environment.TickCount);

      // Add step to finish SK manager startup
      SkMgr.Init();

      // Adjust controls and form size for variable length strings.
      int cx = Picture1.Width;
      // cx becomes the widest of the picture and the four labels, and 27 px is then added on each
      // side, so a widest control of 217 px gives a 271 px form.
      if (LabelCopyright.Width > cx)
        cx = LabelCopyright.Width;
      if (LabelOem.Width > cx)
        cx = LabelOem.Width;
      if (LabelVersion.Width > cx)
        cx = LabelVersion.Width;
      if (LabelWebAddress.Width > cx)
        cx = LabelWebAddress.Width;
      {
        int cxNew = cx + (2 * 27); // width on each side
        UiCtrl.SetCtrlWidth(this, cxNew); // expand width
        cx = cxNew; // update width
      }

      // With a picture bottom of 171, the labels land at tops 183, 213 and 237, and the form
      // height becomes 272.
      int cy = Picture1.Bottom + 12;
      LabelWebAddress.Top = cy;
      cy = cy + 30;
      LabelVersion.Top = cy;
      cy = cy + 24;
      LabelCopyright.Top = cy;
      UiCtrl.SetCtrlHeight(this, cy + 35);

      // center controls
      Color ClrWhite = Color.White;
      // Captions are set after the form width is final, because SetSplashCaption centers against
      // this.Width, while the picture and web label are centered on cx.
      SetSplashCaption(null, null, ClrWhite); // defaults to version string
      if (Profile.IsLoggingActive()) {
        Color ClrRed = Color.Red;
        SetSplashCaption("creating diagnostic file", null, ClrRed);
      }
      Picture1.Left = (cx - Picture1.Width) / 2;
      LabelWebAddress.Left = (cx - LabelWebAddress.Width) / 2;

      // center dialog
      this.CenterToScreen();

      Profile.FuncExit(0);
    }

    public void SetSplashImageRsrc(String strRsrcImg) {
      m_strRsrcImg = strRsrcImg;
      String strNameRsrcImg = (m_strRsrcImg != null) ? (m_strRsrcImg) : ("Logo");
      Picture1.Image = ImgUtil.ImageRsrcOfStr(strNameRsrcImg);
      // A hidden form repaints when shown, so it needs no refresh.
      if (Visible) {
        Picture1.Refresh();
      }
    }

    /// <summary>
    /// This sets the label to the form's black background color.
    /// </summary>
    public void Animate() {
      Color ClrBlack = Color.Black;
      LabelWebAddress.ForeColor = ClrBlack;
    }

    #endregion
  }
}
