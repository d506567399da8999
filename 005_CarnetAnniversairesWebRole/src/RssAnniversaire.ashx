<%@ WebHandler Language="C#" Class="RssAlerts.RssAnniversaire" %>
