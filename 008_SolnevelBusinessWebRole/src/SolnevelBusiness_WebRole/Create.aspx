<%@ Page Title="Nouveau restaurant" Language="C#" MasterPageFile="~/Design.Master" AutoEventWireup="true" Inherits="Solnevel_WebRole.Create" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <asp:Label ID="Label1" runat="server" Text="Nom :" AssociatedControlID="TB_Nom" />
    <asp:TextBox ID="TB_Nom" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="TB_Nom" ErrorMessage="Nom obligatoire" /><br />
    <asp:Label ID="Label2" runat="server" Text="Adresse :" AssociatedControlID="TB_Adr1" />
    <asp:TextBox ID="TB_Adr1" runat="server" /><br />
    <asp:Label ID="Label3" runat="server" Text="Complément :" AssociatedControlID="TB_Adr2" />
    <asp:TextBox ID="TB_Adr2" runat="server" /><br />
    <asp:Label ID="Label5" runat="server" Text="Code postal :" AssociatedControlID="TB_codepostal" />
    <asp:TextBox ID="TB_codepostal" runat="server" />
    <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="TB_codepostal" Operator="DataTypeCheck" Type="Integer" ErrorMessage="Code postal numérique" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="TB_codepostal" ErrorMessage="Code postal obligatoire" /><br />
    <asp:Label ID="Label6" runat="server" Text="Ville :" AssociatedControlID="TB_ville" />
    <asp:TextBox ID="TB_ville" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="TB_ville" ErrorMessage="Ville obligatoire" /><br />
    <asp:Label ID="Label7" runat="server" Text="Site web :" AssociatedControlID="TB_site" />
    <asp:TextBox ID="TB_site" runat="server" /><br />
    <asp:Label ID="Label8" runat="server" Text="Téléphone :" AssociatedControlID="TB_tel" />
    <asp:TextBox ID="TB_tel" runat="server" /><br />
    <asp:Button ID="Bt_create" runat="server" Text="Créer" OnClick="Bt_create_Click" />
</asp:Content>
