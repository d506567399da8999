<%@ Application Language="C#" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        RssAlerts.FileBlobManager.Init();
        RssAlerts.FileBlobManager.DefaultContainerName = ConfigurationManager.AppSettings["AlertContainerName"];
    }
</script>
