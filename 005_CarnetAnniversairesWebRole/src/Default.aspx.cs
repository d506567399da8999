using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CarnetAnniversaires.Metier;

using RssAlerts;

namespace CarnetAnniversaires_WebRole {
    public partial class _Default : System.Web.UI.Page {
        protected void Page_Load(object sender, EventArgs e) {
            AnniversaireService s = AnniversaireService.GetInstance();
            // First() throws InvalidOperationException when no birthday is stored, so this page
            // fails on an empty notebook; the alert runs on every load, postbacks included.
            RssAnniversaire.AddAlert(s.Anniversaires.First(), "c'est l'anniversaire de jean");
        }
    }
}
