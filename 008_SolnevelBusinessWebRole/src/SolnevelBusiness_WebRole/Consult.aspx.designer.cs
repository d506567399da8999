namespace SolnevelBusiness_WebRole
{
    public partial class Consult
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.Label L_Name;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.UpdateProgress UpdateProgress1;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.ObjectDataSource ObjectDataSource1;

        protected global::System.Web.UI.WebControls.LinkButton HlAddE;

        protected global::System.Web.UI.WebControls.Panel PAddE;

        protected global::System.Web.UI.WebControls.Label L_El;

        protected global::System.Web.UI.WebControls.TextBox T_El;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;

        protected global::System.Web.UI.WebControls.Label L_Cat;

        protected global::System.Web.UI.WebControls.TextBox T_Cat;

        protected global::System.Web.UI.WebControls.Label L_Descr;

        protected global::System.Web.UI.WebControls.TextBox T_Descr;

        protected global::System.Web.UI.WebControls.Label L_Prix;

        protected global::System.Web.UI.WebControls.TextBox Tb_Price;

        protected global::System.Web.UI.WebControls.CompareValidator CompareValidator1;

        protected global::System.Web.UI.WebControls.Button Bt_Add;

        protected global::System.Web.UI.WebControls.LinkButton Bt_Cancel;
    }
}
