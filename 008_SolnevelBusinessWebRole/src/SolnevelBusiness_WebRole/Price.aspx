<%@ Page Title="Prix" Language="C#" MasterPageFile="~/Design.Master" AutoEventWireup="true" Inherits="SolnevelBusiness_WebRole.Price" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <div id="mainDiv" runat="server">
        <object data="data:application/x-silverlight-2," type="application/x-silverlight-2" width="400" height="300">
            <param name="source" value="ClientBin/SilverlightChartDisplay.xap" />
            <param name="initParams" value="elementId=<%= Server.HtmlEncode(Request.QueryString["id"]) %>" />
        </object>
    </div>
    <asp:GridView ID="GridView1" runat="server" DataSourceID="ODS_PRice" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="dateSaisie" HeaderText="Date" />
            <asp:BoundField DataField="prix" HeaderText="Prix" />
        </Columns>
    </asp:GridView>
    <asp:Label ID="Label1" runat="server" Text="Prix moyen : " OnLoad="Label1_Load" />
    <asp:ObjectDataSource ID="ODS_PRice" runat="server" TypeName="SolnevelBusiness_WebRole.ElementsToDisplay" SelectMethod="GetPricesToDisplay">
        <SelectParameters>
            <asp:QueryStringParameter Name="ElementId" QueryStringField="id" Type="String" />
        </SelectParameters>
    </asp:ObjectDataSource>
</asp:Content>
