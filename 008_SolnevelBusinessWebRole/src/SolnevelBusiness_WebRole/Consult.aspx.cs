/*
 * Shows the items of one record whose identifier comes from the "id" query string, so every
 * handler reads Request.QueryString["id"], and Page_Load sends the browser to the site root when
 * it is missing or empty. HlAddE and Bt_Cancel show and hide a panel for adding an element with an
 * optional price. Per-row handlers in GridView1 show the latest price, link to Price.aspx and open
 * a small form to add another price. Each change ends with GridView1.DataBind() so the grid shows
 * the service's current data.
 */
namespace SolnevelBusiness_WebRole
{
    using System;

    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.Services;

    using EvvoMex.Solnevel.Business;

    public partial class Consult : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Request.QueryString["id"]))
                Response.Redirect("/");
        }

        protected void HlAddE_Click(object sender, EventArgs e)
        {
            PAddE.Visible = true;
            ((LinkButton)sender).Visible = false;
        }

        /// <summary>
        /// The price is optional: if Tb_Price is empty or fails double.TryParse under the current
        /// culture, the element is still created, just without a price.
        /// </summary>
        protected void Bt_Add_Click(object sender, EventArgs e)
        {
            var svc = BusinessFacade.CreerFacade().GetRestoService();

            var element = svc.CreerElement(Request.QueryString["id"], T_El.Text, T_Cat.Text, T_Descr.Text);
            double d;
            if(!string.IsNullOrEmpty( Tb_Price.Text) && double.TryParse(Tb_Price.Text,out d))
            {
                svc.AjouterPrix(element.GetElementID(), d);
            }

            PAddE.Visible = false;
            HlAddE.Visible = true;
            GridView1.DataBind();
        }

        protected void HyperLink2_DataBinding(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs for each grid row. The element key is PartitionKey, an underscore, then RowKey, so
        /// "P" and "R" give "P_R". When there is no latest price, the label and Hl_Price keep their
        /// markup defaults.
        /// </summary>
        protected void Label2_DataBinding(object sender, EventArgs e)
        {
            var svc = BusinessFacade.CreerFacade().GetRestoService();
            var Prix = svc.RechercherDernierPrixPourElement(Eval("PartitionKey") + "_" + Eval("RowKey"));
            if (Prix != null)
            {
                var lLabel = (Label)sender;
                var lHyper = (HyperLink)lLabel.NamingContainer.FindControl("Hl_Price");
                lHyper.NavigateUrl = "Price.aspx?id=" + Eval("PartitionKey") + "_" + Eval("RowKey");
                lLabel.Text = Prix.prix.ToString() + " €";
            }
        }


        protected void Link_add_Click(object sender, EventArgs e)
        {
            var lLink = (LinkButton)sender;
            lLink.NamingContainer.FindControl("P_AddPrice").Visible = true;
            lLink.Visible = false;
        }


        /// <summary>
        /// HF_ElId and TB_Price2 are looked up in the button's own naming container, so the price
        /// goes to the element in the row that was clicked.
        /// </summary>
        protected void Bt_SavePr_Click(object sender, EventArgs e)
        {
            var lButton = (Button)sender;
            var svc = BusinessFacade.CreerFacade().GetRestoService();
            string elId = ((HiddenField)lButton.NamingContainer.FindControl("HF_ElId")).Value;
            double price = double.Parse(((TextBox)lButton.NamingContainer.FindControl("TB_Price2")).Text);
            svc.AjouterPrix(elId, price);
            lButton.NamingContainer.FindControl("Link_add").Visible = true;
            lButton.NamingContainer.Visible = false;
            GridView1.DataBind();
        }

        protected void L_Name_Load(object sender, EventArgs e)
        {
            var svc = BusinessFacade.CreerFacade().GetRestoService();
            ((Label)sender).Text = svc.GetRestoByUniqueId(Request.QueryString["id"]).nom;
        }

        protected void Bt_Cancel_Click(object sender, EventArgs e)
        {
            PAddE.Visible = false;
            HlAddE.Visible = true;
            
        }
    }
}
