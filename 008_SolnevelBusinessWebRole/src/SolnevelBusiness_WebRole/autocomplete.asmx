<%@ WebService Language="C#" Class="SolnevelBusiness_WebRole.AutoComplete" %>
