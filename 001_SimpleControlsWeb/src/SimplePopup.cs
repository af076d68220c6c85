/*
 * Renders a hidden, absolutely positioned div and binds it to an embedded client script. During
 * init, it registers the popup.js include once per page. It then registers a startup line that
 * creates a client SimplePopup for this control's ClientID. Render writes the div under that same
 * ID. Registration reads Page, so the control must belong to a page by OnInit.
 */
using System;
using System.Web;
using System.Web.UI;

[assembly: WebResource("SimpleControls.Web.SimplePopup.popup.js", "text/javascript")]

namespace SimpleControls.Web
{
    [System.Web.UI.ToolboxDataAttribute("<{0}:SimplePopup runat=server></{0}:SimplePopup>")]
    [System.Drawing.ToolboxBitmapAttribute(typeof(System.Web.UI.WebControls.Label))]
    [AspNetHostingPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,
        Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermissionAttribute(System.Security.Permissions.SecurityAction.InheritanceDemand,
        Level = AspNetHostingPermissionLevel.Minimal)]
    public class SimplePopup : System.Web.UI.WebControls.WebControl
    {
        private const string KeyPopup = "simplepopup";
        /// <summary>
        /// This name must match the WebResource attribute above, or the include URL will point to
        /// no resource.
        /// </summary>
        private const string ResPopupScript = "SimpleControls.Web.SimplePopup.popup.js";

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            RegisterClientScripts();
        }

        protected override void Render(HtmlTextWriter output)
        {
            output.WriteBeginTag("div");
            // The id must equal the ClientID passed to the startup script, or the client object
            // has no element to find.
            output.WriteAttribute("id", this.ClientID);
            output.WriteAttribute("name", this.ClientID);
            output.WriteAttribute("style", "display:none; background-color:lightyellow; border:solid black 1px; position:absolute; z-index:10000;");
            output.Write(" />");
            output.WriteEndTag("div");
        }

        protected void RegisterClientScripts()
        {

            string url;
            ClientScriptManager manager = this.Page.ClientScript;
            Type type = typeof(SimplePopup);

            // The shared type and key mean several popups on one page still produce a single
            // script include.
            if (!manager.IsClientScriptIncludeRegistered(type, KeyPopup))
            {
                url = manager.GetWebResourceUrl(type, ResPopupScript);
                manager.RegisterClientScriptInclude(type, KeyPopup, url);
            }

            // Keyed by ClientID, so each instance adds its own startup line, which declares a
            // page-level script variable named after the ClientID, unique on the page.
            manager.RegisterStartupScript(type, this.ClientID, 
                String.Format("var {0}=new SimplePopup('{1}');", this.ClientID, this.ClientID), true);
        }
    }
}
