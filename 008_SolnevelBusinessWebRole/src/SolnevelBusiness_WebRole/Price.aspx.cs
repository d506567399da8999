/*
 * Shows price data for one element named in the "id" query string, and redirects to the site root
 * when that value is absent or empty.
 */
namespace SolnevelBusiness_WebRole
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using EvvoMex.Solnevel.Business;

    public partial class Price : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var idValue = Request.QueryString["id"];
            if (string.IsNullOrEmpty(idValue))
                Response.Redirect("/");
        }

        protected void Label1_Load(object sender, EventArgs e)
        {
            var svc = BusinessFacade.CreerFacade().GetRestoService();
            var prixMoyen = svc.RechercherPrixMoyenPourElement(Request.QueryString["id"]);

            // An average of zero is treated as no data, and the label keeps its markup text.
            // Otherwise the average, formatted in the current culture, and " €" are appended to
            // the existing text.
            if (prixMoyen != 0)
            {
                var lLabel = (Label)sender;
                lLabel.Text = lLabel.Text + prixMoyen + " €";
            }
        }
    }
}
