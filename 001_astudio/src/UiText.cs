using System;
using System.Drawing;
using System.Windows.Forms;

namespace astudio {
    /// <summary>
    /// Text display in shared UI pages
    /// </summary>
    public sealed partial class UiText {

        #region Dice (Text)

        /// <summary>
        ///  Draw a text string into graphics using the fixed font (black) 
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="fa"></param>
        /// <param name="canvas"></param>
        public static void DrawTextBlack(string strText, int x, int y, IAddins.IFontAttrs fa, Graphics canvas ) {
            canvas.DrawString(strText, fa.Font, Brushes.Black, x, y);
        }
        #endregion //Dice (Text)

        #region AsTruncTextAtFormCharCol



        /// <summary>
        /// Remove chars from the end of the source string until it fits the given width. 
        /// </summary>
        public static String LeftAlign(string src, System.Windows.Forms.Control f, int wid) {

            string strTmp = src;

            if ((!string.IsNullOrEmpty(src))) {

                float iWidMax = wid;
                // Characters are dropped from the end until the text is narrower than wid. A null
                // or empty source is returned unchanged, and the loop stops on an empty string so
                // it always ends.
                while (AsBase.UiCtrl.TextWidth(strTmp, f) >= iWidMax) {
                    strTmp = AsBase.StrUtl.Left(strTmp, strTmp.Length - 1);
                    if (string.IsNullOrEmpty(strTmp)) {
                        break;
                    }
                }
            }
            return strTmp;
        }

        /// <summary>
        /// Remove chars from the beginning of the source string until it fits the given width. 
        /// </summary>
        ///
        public static String RightAlign(string src, System.Windows.Forms.Control f, int wid) {
            string strTmp = src;

            if ((!string.IsNullOrEmpty(src))) {
                float iWidMax = wid;
                // This works like LeftAlign, but it drops characters from the start, so the end of
                // the text stays visible.
                while (AsBase.UiCtrl.TextWidth(strTmp, f) >= iWidMax) {
                    strTmp = AsBase.StrUtl.Skip(strTmp, 1);
                    if (string.IsNullOrEmpty(strTmp)) {
                        break;
                    }
                }
            }
            return strTmp;
        }
    }
        #endregion //AsTruncTextAtFormCharCol
}
