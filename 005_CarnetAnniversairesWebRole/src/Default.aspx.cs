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
            // No alert while no birthday is stored; the alert runs on every load, postbacks included.
            Anniversaire premier = s.Anniversaires.FirstOrDefault();
            if (premier != null)
                RssAnniversaire.AddAlert(premier, "c'est l'anniversaire de jean");
        }
    }
}
