<%@ Page Language="C#" AutoEventWireup="true" Inherits="RSSAggregator_WebRole._Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>RSS Aggregator</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>New aggregated feed</h1>
        Your name: <asp:TextBox ID="TbName" runat="server" /><br />
        Title: <asp:TextBox ID="TbTitle" runat="server" /><br />
        Category: <asp:TextBox ID="TbCategory" runat="server" /><br />
        Sources (RSS addresses):<br />
        <asp:TextBox ID="Feed1" runat="server" Columns="60" /><br />
        <asp:TextBox ID="Feed2" runat="server" Columns="60" /><br />
        <asp:TextBox ID="Feed3" runat="server" Columns="60" /><br />
        <asp:TextBox ID="Feed4" runat="server" Columns="60" /><br />
        <asp:TextBox ID="Feed5" runat="server" Columns="60" /><br />
        <asp:Button ID="ValidationButton" runat="server" Text="Create" OnClick="ValidationButton_Click" /><br />
        <asp:Label ID="ConfirmationLabel" runat="server" />
        <asp:HyperLink ID="FeedLink" runat="server" />
    </form>
</body>
</html>
