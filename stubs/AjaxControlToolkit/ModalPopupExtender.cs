// Stand-in for AjaxControlToolkit's ModalPopupExtender (the toolkit is not served here):
// the popup panel starts hidden, shows on Show() or a click on its target, hides on its cancel control.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class ModalPopupExtender : Control
    {
        private bool _show;

        public string TargetControlID { get; set; }

        public string PopupControlID { get; set; }

        public string CancelControlID { get; set; }

        /// <summary>
        /// Nothing reads this value in this stub, so no page-covering background appears behind the
        /// popup, unlike the toolkit, which shows an element styled with this CSS class behind it.
        /// </summary>
        public string BackgroundCssClass { get; set; }

        public void Show()
        {
            _show = true;
        }

        private string clientId(string id)
        {
            Control control = string.IsNullOrEmpty(id) ? null : NamingContainer.FindControl(id);
            return control == null ? "" : control.ClientID;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            WebControl popup = NamingContainer.FindControl(PopupControlID ?? "") as WebControl;
            if (popup != null)
            {
                popup.Style["display"] = _show ? "block" : "none";
            }
            string script = "(function(){var p=document.getElementById('" + clientId(PopupControlID) + "');if(!p)return;" +
                "var t=document.getElementById('" + clientId(TargetControlID) + "');if(t)t.onclick=function(){p.style.display='block';return false;};" +
                "var c=document.getElementById('" + clientId(CancelControlID) + "');if(c)c.onclick=function(){p.style.display='none';return false;};})();";
            Page.ClientScript.RegisterStartupScript(typeof(ModalPopupExtender), ClientID, script, true);
        }
    }
}
