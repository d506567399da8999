namespace RSSAggregator_WebRole
{
    public partial class _Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox TbName;

        protected global::System.Web.UI.WebControls.TextBox TbTitle;

        protected global::System.Web.UI.WebControls.TextBox TbCategory;

        protected global::System.Web.UI.WebControls.TextBox Feed1;

        protected global::System.Web.UI.WebControls.TextBox Feed2;

        protected global::System.Web.UI.WebControls.TextBox Feed3;

        protected global::System.Web.UI.WebControls.TextBox Feed4;

        protected global::System.Web.UI.WebControls.TextBox Feed5;

        protected global::System.Web.UI.WebControls.Button ValidationButton;

        protected global::System.Web.UI.WebControls.Label ConfirmationLabel;

        protected global::System.Web.UI.WebControls.HyperLink FeedLink;
    }
}
