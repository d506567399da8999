namespace SeldaNex.Manager
{
    public partial class DeleteFeed
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox TbLogin;

        protected global::System.Web.UI.WebControls.TextBox TbPassword;

        protected global::System.Web.UI.WebControls.Panel Panel1;

        protected global::System.Web.UI.WebControls.TextBox TbCategory;

        protected global::System.Web.UI.WebControls.TextBox TbTitle;

        protected global::System.Web.UI.WebControls.Button Button1;

        protected global::System.Web.UI.WebControls.Label LabelAnswer;
    }
}
