<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head>
    <title>LocalTweet - A propos</title>
</head>
<body>
    <h1>A propos</h1>
    <p>LocalTweet montre les derniers twitts publiés autour de vous.</p>
    <p><%= Html.ActionLink("Accueil", "Index", "Home") %></p>
</body>
</html>
