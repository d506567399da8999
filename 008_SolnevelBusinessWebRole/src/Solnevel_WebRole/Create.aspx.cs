namespace Solnevel_WebRole
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using EvvoMex.Solnevel.Business;
 
    public partial class Create : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Restaurants created from this form are always recorded under the "Anonyme" author.
        /// </summary>
        protected void Bt_create_Click(object sender, EventArgs e)
        {
            var svc = BusinessFacade.CreerFacade().GetRestoService();
            // The postal code is parsed with int.Parse, so the validators must have accepted a
            // number first, on the server too.
            if (!Page.IsValid)
                return;
            svc.CreerRestoPar("Anonyme",TB_Nom.Text,TB_Adr1.Text, TB_Adr2.Text ,int.Parse(TB_codepostal.Text),TB_ville.Text,TB_site.Text,TB_tel.Text);
        }
}
}
