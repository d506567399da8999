/*
 * Code-behind for the Design master page. Page_Load is empty, so all the layout lives in the
 * markup.
 */
namespace SolnevelBusiness_WebRole
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public partial class Design : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
