<%@ Page Title="Carnet d'anniversaires" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" Inherits="CarnetAnniversaires_WebRole._Default" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>Alerte ajoutée.</p>
</asp:Content>
