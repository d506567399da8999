namespace CarnetAnniversaires_WebRole {


    public partial class Creer {

        protected global::System.Web.UI.WebControls.Button CreerAnniversaireButton;
    }
}
