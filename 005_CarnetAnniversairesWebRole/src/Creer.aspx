<%@ Page Title="Créer un anniversaire" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" Inherits="CarnetAnniversaires_WebRole.Creer" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:Button ID="CreerAnniversaireButton" runat="server" Text="Créer l'anniversaire" OnClick="Click_CreerAnniversaire" />
</asp:Content>
