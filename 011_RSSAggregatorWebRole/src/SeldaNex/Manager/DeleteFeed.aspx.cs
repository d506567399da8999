/*
 * Page that deletes the feed with a given category and title when its button is clicked, showing
 * the outcome in a label.
 */
namespace SeldaNex.Manager
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Data.Services;
    using System.Data.Services.Common;
    using System.Data.Services.Client;
    using Microsoft.ServiceHosting.ServiceRuntime;
    using Microsoft.Samples.ServiceHosting.StorageClient;
    using Table.RssAggregatorBusiness;

    public partial class DeleteFeed : System.Web.UI.Page
    {
        

        protected void Page_Load(object sender, EventArgs e)
        {


        }

        protected void Button1_Click(object sender, EventArgs e)
        {

            string category = TbCategory.Text;
            string title = TbTitle.Text;

            // Both fields are required, so an empty value stops here before any storage context is
            // created.
            if (string.IsNullOrEmpty(category) || string.IsNullOrEmpty(title))
            {
                LabelAnswer.Text = "Title and category must be filled!";
                return;
            }

            RSSAggregatorContext context = new RSSAggregatorContext();
            // The boolean from RemoveFeed picks the message, and a false result is shown as an
            // error rather than thrown.
            if (context.RemoveFeed(category, title))
            {
                LabelAnswer.Text = "Removed";
            }
            else
            {
                LabelAnswer.Text = "Error while removing the feed";
            }

        }
    }
}
