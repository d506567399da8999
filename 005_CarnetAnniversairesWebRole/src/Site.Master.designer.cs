namespace CarnetAnniversaires_WebRole{


    public partial class Site{

        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.HyperLink LienCreer;

        protected global::System.Web.UI.WebControls.HyperLink LienRechercher;

        protected global::System.Web.UI.WebControls.HyperLink LienParametrer;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
    }
}
