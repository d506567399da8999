/*
 * Searches records by the town typed in TB_Town and orders them by ville. A single match redirects
 * straight to Consult.aspx; otherwise DataList1 lists the matches.
 */
namespace SolnevelBusiness_WebRole
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using EvvoMex.Solnevel.Business;

    public partial class Default : System.Web.UI.Page 
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void BT_Search_Click(object sender, EventArgs e)
        {
            var svc = BusinessFacade.CreerFacade().GetRestoService();
            var lResult = from r in svc.RechercherRestosParVille(TB_Town.Text) orderby r.ville select r; 
            // Response.Redirect ends the response here, so DataList1 is bound only when there are
            // zero or several matches.
            if( lResult.Count() == 1 )
                Response.Redirect("Consult.aspx?id=" + lResult.First().uniqueId);
            DataList1.DataSource = lResult;
            DataList1.DataBind();
        }
    }
}
