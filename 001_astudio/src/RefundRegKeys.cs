using System;
using System.Windows.Forms;

namespace astudio
{
    public sealed class RefundRegKeys  //RefundRegKey.cls
    {
        //Assign refund registry keys here. Also, return TRUE if key is a refund key.
        public static Boolean IsRefundedRegKey(String strKey)
        {
            // The comparison is exact and case sensitive; a key that differs only in case or
            // spacing is not treated as refunded.
            return ((strKey == "GA4XTJ3U92J1WZMYYSBT") ||
                    (strKey == "GUDFU4DXSB4XBNCR2JCX") ||
                    (strKey == "G8WWD4BR5WT3ARDD1DA7") ||
                    (strKey == "GDT958A37Z2N2EMHJXGN"));
        }
    }
}
