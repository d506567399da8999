<%@ Page Title="Restaurant" Language="C#" MasterPageFile="~/Design.Master" AutoEventWireup="true" Inherits="SolnevelBusiness_WebRole.Consult" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <h2><asp:Label ID="L_Name" runat="server" OnLoad="L_Name_Load" /></h2>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
                <ProgressTemplate>Chargement...</ProgressTemplate>
            </asp:UpdateProgress>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="ObjectDataSource1" AutoGenerateColumns="false">
                <Columns>
                    <asp:TemplateField HeaderText="Plat">
                        <ItemTemplate>
                            <asp:HyperLink ID="HyperLink2" runat="server" Text='<%# Eval("Title") %>' OnDataBinding="HyperLink2_DataBinding" />
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="categorie" HeaderText="Catégorie" />
                    <asp:BoundField DataField="description" HeaderText="Description" />
                    <asp:TemplateField HeaderText="Prix">
                        <ItemTemplate>
                            <asp:Label ID="Label2" runat="server" Text="pas de prix" OnDataBinding="Label2_DataBinding" />
                            <asp:HyperLink ID="Hl_Price" runat="server" Text="historique" />
                            <asp:LinkButton ID="Link_add" runat="server" Text="ajouter un prix" OnClick="Link_add_Click" CausesValidation="false" />
                            <asp:Panel ID="P_AddPrice" runat="server" Visible="false">
                                <asp:HiddenField ID="HF_ElId" runat="server" Value='<%# Eval("PartitionKey") + "_" + Eval("RowKey") %>' />
                                <asp:TextBox ID="TB_Price2" runat="server" Columns="6" />
                                <asp:Button ID="Bt_SavePr" runat="server" Text="Enregistrer" OnClick="Bt_SavePr_Click" CausesValidation="false" />
                            </asp:Panel>
                        </ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
            <asp:ObjectDataSource ID="ObjectDataSource1" runat="server" TypeName="SolnevelBusiness_WebRole.ElementsToDisplay" SelectMethod="GetElementsToDisplay">
                <SelectParameters>
                    <asp:QueryStringParameter Name="restoid" QueryStringField="id" Type="String" />
                </SelectParameters>
            </asp:ObjectDataSource>
            <asp:LinkButton ID="HlAddE" runat="server" Text="ajouter un plat" OnClick="HlAddE_Click" CausesValidation="false" />
            <asp:Panel ID="PAddE" runat="server" Visible="false">
                <asp:Label ID="L_El" runat="server" Text="Nom :" AssociatedControlID="T_El" />
                <asp:TextBox ID="T_El" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="T_El" ErrorMessage="Nom obligatoire" ValidationGroup="AddE" /><br />
                <asp:Label ID="L_Cat" runat="server" Text="Catégorie :" AssociatedControlID="T_Cat" />
                <asp:TextBox ID="T_Cat" runat="server" /><br />
                <asp:Label ID="L_Descr" runat="server" Text="Description :" AssociatedControlID="T_Descr" />
                <asp:TextBox ID="T_Descr" runat="server" /><br />
                <asp:Label ID="L_Prix" runat="server" Text="Prix :" AssociatedControlID="Tb_Price" />
                <asp:TextBox ID="Tb_Price" runat="server" />
                <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="Tb_Price" Operator="DataTypeCheck" Type="Double"
                    ErrorMessage="Prix non numérique : le plat est créé sans prix" ValidationGroup="AddE" EnableClientScript="false" /><br />
                <asp:Button ID="Bt_Add" runat="server" Text="Ajouter" OnClick="Bt_Add_Click" ValidationGroup="AddE" />
                <asp:LinkButton ID="Bt_Cancel" runat="server" Text="Annuler" OnClick="Bt_Cancel_Click" CausesValidation="false" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
