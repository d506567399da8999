namespace SolnevelBusiness_WebRole
{
    public partial class Default
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::AjaxControlToolkit.AutoCompleteExtender AutoCompleteExtender1;

        protected global::System.Web.UI.WebControls.TextBox TB_Town;

        protected global::System.Web.UI.WebControls.Button BT_Search;

        protected global::System.Web.UI.WebControls.DataList DataList1;
    }
}
