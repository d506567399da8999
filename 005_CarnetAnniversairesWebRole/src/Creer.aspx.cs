/*
 * Code-behind for a page whose click handler gets the shared birthday service instance and stores
 * one hard-coded entry, with a typed accessor for its master page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CarnetAnniversaires.Metier;

namespace CarnetAnniversaires_WebRole {
    public partial class Creer : System.Web.UI.Page {
        protected void Click_CreerAnniversaire(Object sender, EventArgs e) {
            AnniversaireService serv = AnniversaireService.GetInstance();
            // Every click creates the same fixed entry (month 12, day 24, year 1971).
            serv.CreerAnniversaire("jdupont", 12, 24, "Dupont", "Jean", 1971, "Famille");
        }

        public Site Master {
            // The cast throws InvalidCastException if the page runs under another master page
            // class, and returns null when no master page is set.
            get { return (Site)base.Master; }
        }

    }
}
