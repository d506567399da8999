<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%= ViewData["Message"] %>
<ul>
<% foreach (SyndicationItem item in (IEnumerable<SyndicationItem>)Model) { %>
    <li><b><%= Html.Encode(item.Authors.Count > 0 ? item.Authors[0].Name : "") %></b> :
        <%= Html.Encode(item.Title != null ? item.Title.Text : "") %>
        <i>(<%= item.PublishDate.ToString("g") %>)</i></li>
<% } %>
</ul>
<%= ViewData["Next"] %>
