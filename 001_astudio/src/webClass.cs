/*
 * Wraps a WinForms WebBrowser supplied through Init so callers can show a URL or raw HTML, go
 * back, open find and release the control. ShowUrl sends markup to ShowHtml, or qualifies the URL
 * through PageMgr and navigates only when it differs from the remembered m_urlCur. Display errors
 * are logged and shown as a warning rather than thrown.
 */
using System;
using System.Windows.Forms;
using AsBase;

namespace astudio
{
    public class webClass
    {
        System.Windows.Forms.WebBrowser m_web;

        /// <summary>
        /// Last qualified URL navigated to; cleared after Init or HTML display so the next ShowUrl
        /// navigates even to the same address.
        /// </summary>
        string m_urlCur;

        public void GoBack()
        {
            m_web.GoBack();
        }

        public void Init(System.Windows.Forms.WebBrowser web)
        {
            m_web = web;

            m_urlCur = null;
        }

        public void ShowUrl(string url)
        {
            Profile.FuncEnter(42, url);
            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    // Text starting with "<" is treated as markup, and url is emptied so
                    // navigation below is skipped.
                    if (StrUtl.Left(url, 1) == "<")
                    {
                        m_urlCur = null;
                        ShowHtml(url);
                        url = "";
                    }
                    if (!string.IsNullOrEmpty(url))
                    {
                        string urlQual = PageMgr.FullyQualifiedUrlOrErr(url);
                        if (m_urlCur != urlQual)
                        {
                            m_web.Navigate(urlQual);
                            if (m_web.Parent.Visible)
                            {
                                m_web.Visible = true;
                            }
                            m_urlCur = urlQual;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.LogExceptionUlc(LSem.Err, ex);
                    ErrMgr.MsgWarningEx(ex);
                }
            }
            Profile.FuncExit(42);
        }

        public void ShowHtml(string strHtml)
        {
            WebBrowser web = m_web;
            if (web != null)
            {
                // Empty DocumentText creates a document for OpenNew and Write; if Document stays
                // null nothing is written.
                if (web.Document == null)
                {
                    m_web.DocumentText = "";
                }
                if (m_web.Document != null)
                {
                    if (m_web.Parent.Visible)
                    {
                        m_web.Visible = true;
                    }
                    // OpenNew starts a fresh document replacing the current history entry, then
                    // Write fills it.
                    m_web.Document.OpenNew(true);
                    m_web.Document.Write(strHtml);
                }
            }
        }

        public void ShowFindDialog()
        {
            m_web.Focus();
            KeyPressEventArgs evt = new KeyPressEventArgs('F'); //create a keyboard event
            // The keystroke goes to the browser focused above.
            SendKeys.Send("^f");
        }

        public void DisposeObj()
        {
            WebBrowser web = m_web;
            if (web != null)
            {
                PageMgr.Dispose(web);
                m_web = null;
            }
        }
    }
}
