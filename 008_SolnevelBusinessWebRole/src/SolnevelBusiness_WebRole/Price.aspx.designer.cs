namespace SolnevelBusiness_WebRole
{
    public partial class Price
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl mainDiv;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.ObjectDataSource ODS_PRice;
    }
}
