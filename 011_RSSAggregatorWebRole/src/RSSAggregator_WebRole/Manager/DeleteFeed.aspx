<%@ Page Language="C#" AutoEventWireup="true" Inherits="SeldaNex.Manager.DeleteFeed" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Delete a feed</title>
</head>
<body>
    <form id="form1" runat="server">
        Login: <asp:TextBox ID="TbLogin" runat="server" /><br />
        Password: <asp:TextBox ID="TbPassword" runat="server" TextMode="Password" /><br />
        <asp:Panel ID="Panel1" runat="server">
            Category: <asp:TextBox ID="TbCategory" runat="server" /><br />
            Title: <asp:TextBox ID="TbTitle" runat="server" /><br />
            <asp:Button ID="Button1" runat="server" Text="Delete" OnClick="Button1_Click" />
            <asp:Label ID="LabelAnswer" runat="server" />
        </asp:Panel>
    </form>
</body>
</html>
