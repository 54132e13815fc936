/*
 * Makes Enter in a text box click a chosen button on a Web Forms page by injecting a small keydown
 * script.
 */
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RaldeZo {
    internal class WebFormHelper {
        public static void SetDefaultButton(Page page, TextBox objTextControl, Button objDefaultButton) {
            StringBuilder sb = new StringBuilder();

            sb.Append("<SCRIPT language=\"javascript\">\r\n");
            sb.Append("function fnTrapKD(btn){\r\n");
            sb.Append(" if (document.all){\r\n");
            sb.Append("   if (event.keyCode == 13)\r\n");
            sb.Append("   { \r\n");
            sb.Append("     event.returnValue=false;\r\n");
            sb.Append("     event.cancel = true;\r\n");
            sb.Append("     btn.click();\r\n");
            sb.Append("   } \r\n");
            sb.Append(" } \r\n");
            sb.Append("}\r\n");
            sb.Append("</SCRIPT>\r\n");

            // Every call sets the text box handler, but the script block is registered under one
            // fixed key per page type, so it is emitted only once; it acts only where document.all
            // exists.
            objTextControl.Attributes.Add("onkeydown", "fnTrapKD(document.all." + objDefaultButton.ClientID + ")");
            page.ClientScript.RegisterStartupScript(page.GetType(), "ForceDefaultToScript", sb.ToString());
        }
    }
}
