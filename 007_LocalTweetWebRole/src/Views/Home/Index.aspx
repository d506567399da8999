<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head>
    <title>LocalTweet</title>
    <script type="text/javascript">
        function load(url) {
            var r = new XMLHttpRequest();
            r.open('GET', url);
            r.onload = function () { document.getElementById('tweets').innerHTML = r.responseText; };
            r.send();
        }
        function TwittList(form) {
            var fields = ['SearchText', 'latit', 'longit', 'distance', 'nb'].map(function (n) {
                return n + '=' + encodeURIComponent(form.elements[n].value);
            });
            load('<%= Url.Action("TwittList", "Home") %>?' + fields.join('&'));
            return false;
        }
        function NextList(url) {
            load('<%= Url.Action("TwittListNext", "Home") %>?next=' + url);
        }
    </script>
</head>
<body>
    <h1>LocalTweet</h1>
    <%= ViewData["Message"] %>
    <form action="<%= Url.Action("TwittList", "Home") %>" method="get" onsubmit="return TwittList(this);">
        Texte : <input type="text" name="SearchText" />
        Latitude : <input type="text" name="latit" />
        Longitude : <input type="text" name="longit" />
        Rayon (km) : <input type="text" name="distance" value="5" />
        Nombre : <input type="text" name="nb" value="10" />
        <input type="submit" value="Chercher" />
    </form>
    <div id="tweets"></div>
    <p><%= Html.ActionLink("A propos", "About", "Home") %></p>
</body>
</html>
