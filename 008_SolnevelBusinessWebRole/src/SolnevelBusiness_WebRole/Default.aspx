<%@ Page Title="Solnevel" Language="C#" MasterPageFile="~/Design.Master" AutoEventWireup="true" Inherits="SolnevelBusiness_WebRole.Default" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    Ville :
    <asp:TextBox ID="TB_Town" runat="server" />
    <ajaxToolkit:AutoCompleteExtender ID="AutoCompleteExtender1" runat="server" TargetControlID="TB_Town"
        ServicePath="~/autocomplete.asmx" ServiceMethod="GetCompletionListTown" MinimumPrefixLength="1" CompletionSetCount="10" />
    <asp:Button ID="BT_Search" runat="server" Text="Rechercher" OnClick="BT_Search_Click" />
    <asp:DataList ID="DataList1" runat="server">
        <ItemTemplate>
            <a href='Consult.aspx?id=<%# Server.UrlEncode((string)Eval("uniqueId")) %>'><%# Server.HtmlEncode((string)Eval("nom")) %></a>
            (<%# Server.HtmlEncode((string)Eval("ville")) %>)
        </ItemTemplate>
    </asp:DataList>
</asp:Content>
