/*
 * Tests the Solnevel site both as a visitor, posting WebForms pages with Browser, and as a client
 * of its REST service. Every outcome is checked through RestoService on the same storage. Each
 * test uses a fresh town, so searches only see the restaurants it made. Search loads the home page
 * before posting, so the post carries that page's hidden state and form action. The REST calls
 * pass all parameters in the query string or in headers, with an empty body.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using EvvoMex.Solnevel.Business;
using EvvoMex.Solnevel.Business.Table;
using Xunit;

namespace Tests
{
    /// <summary>The Solnevel web app (008) as a visitor and a REST client use it.</summary>
    public class SolnevelWebTests
    {
        private readonly RestoService svc = BusinessFacade.CreerFacade().GetRestoService();
        private readonly Browser browser = new Browser();
        private readonly string ville = Site.Unique("Ville");
        private const string Rest = Site.Solnevel + "SolnevelService.svc/";

        private string Search(string town)
        {
            browser.Get(Site.Solnevel);
            // Posting the button's name and value is what tells WebForms which button was clicked.
            return browser.Post(null, "ctl00$Main$TB_Town", town, "ctl00$Main$BT_Search", "Rechercher");
        }

        [Fact]
        public void SearchListsTheTownsRestaurantsAndASingleHitOpensItsPage()
        {
            Resto one = svc.CreerRestoAnonyme("Seul", 14, ville);
            Search(ville);
            // With exactly one restaurant in the town, the search redirects to its Consult page,
            // which Url shows after the redirect.
            Assert.Equal(Site.Solnevel + "Consult.aspx?id=" + one.uniqueId, browser.Url.ToString());
            Assert.Contains("<span id=\"ctl00_Main_L_Name\">Seul</span>", browser.Html);

            svc.CreerRestoAnonyme("Second", 14, ville);
            // With two restaurants, the result is a list of links instead of a redirect.
            Search(ville);
            Assert.Contains(">Second</a>", browser.Html);
            Assert.Contains(">Seul</a>", browser.Html);
        }

        [Fact]
        public void TownCompletionOffersTheTownsStartingWithThePrefix()
        {
            svc.CreerRestoAnonyme("Un", 14, ville);
            // A JSON POST to the asmx method with a nine-character prefix. ASP.NET AJAX wraps the
            // result in a "d" property, hence the expected body.
            var request = new HttpRequestMessage(HttpMethod.Post, Site.Solnevel + "autocomplete.asmx/GetCompletionListTown")
            {
                Content = new StringContent("{\"prefixText\":\"" + ville.Substring(0, 9) + "\",\"count\":10}", System.Text.Encoding.UTF8, "application/json")
            };
            // A plain HttpClient is enough, since no cookies or page state are needed.
            string json = new HttpClient().SendAsync(request).Result.Content.ReadAsStringAsync().Result;

            Assert.Equal("{\"d\":[\"" + ville + "\"]}", json);
        }

        [Fact]
        public void DishesArePricedAndAddedOnTheRestaurantPage()
        {
            Resto resto = svc.CreerRestoAnonyme("Le Marche", 14, ville);
            // One of the seven sample dishes every new restaurant gets is priced at 1.5, so the
            // page shows "1.5 €" and links to that dish's Price page.
            Element cafe = svc.RechercherElementsPourResto(resto.uniqueId).First(e => e.Title == "Cafe expresso");
            svc.AjouterPrix(cafe.UniqueId, 1.5);
            browser.Get(Site.Solnevel + "Consult.aspx?id=" + resto.uniqueId);
            Assert.Contains("Le Marche</span>", browser.Html);
            Assert.Contains("1.5 €", browser.Html);
            Assert.Equal("text/html; charset=utf-8", browser.ContentType);
            Assert.Contains("Price.aspx?id=" + cafe.UniqueId, browser.Html);

            // Passing only an event target posts back as if the HlAddE link was clicked, which
            // reveals the add form. The next post fills it in.
            browser.Post("ctl00$Main$HlAddE");
            browser.Post(null, "ctl00$Main$T_El", "Tartare", "ctl00$Main$T_Cat", "Plat", "ctl00$Main$T_Descr", "Boeuf", "ctl00$Main$Tb_Price", "14.5", "ctl00$Main$Bt_Add", "Ajouter");
            browser.Post("ctl00$Main$HlAddE");
            // A price of "abc" still creates the dish Salade but stores no price, so its last
            // price is null.
            browser.Post(null, "ctl00$Main$T_El", "Salade", "ctl00$Main$T_Cat", "Plat", "ctl00$Main$T_Descr", "", "ctl00$Main$Tb_Price", "abc", "ctl00$Main$Bt_Add", "Ajouter");
            Element tartare = svc.GetElementParNomEtResto(resto.uniqueId, "Tartare");
            Element salade = svc.GetElementParNomEtResto(resto.uniqueId, "Salade");
            Assert.Equal(14.5, svc.RechercherDernierPrixPourElement(tartare.UniqueId).prix);
            Assert.Null(svc.RechercherDernierPrixPourElement(salade.UniqueId));

            // Lazily matches from the Salade link to the first __doPostBack(&#39;...$Link_add that
            // follows, capturing that row's control prefix. Singleline lets the dot cross line
            // breaks, and &#39; is the encoded quote.
            string row = Regex.Match(browser.Html, "Salade</a>.*?__doPostBack\\(&#39;([^&]*)\\$Link_add", RegexOptions.Singleline).Groups[1].Value;
            browser.Post(row + "$Link_add");
            // The row's price box and save button carry the same prefix, so only Salade is given
            // the price 6.
            browser.Post(null, row + "$TB_Price2", "6", row + "$Bt_SavePr", "Enregistrer");
            Assert.Equal(6, svc.RechercherDernierPrixPourElement(salade.UniqueId).prix);
            Assert.Contains("6 €", browser.Html);
        }

        [Fact]
        public void ThePricePageListsThePricesWithTheirAverageAndHostsTheChart()
        {
            Element dish = svc.CreerElement(svc.CreerRestoAnonyme("Prix", 14, ville).uniqueId, "Menu", "Menu", "");
            // Prices 10 and 13 give the average (10+13)/2 = 11.5. Each price appears as its own
            // cell, matched by <td>10</td> or <td>13</td>.
            svc.AjouterPrix(dish.UniqueId, 10);
            svc.AjouterPrix(dish.UniqueId, 13);
            browser.Get(Site.Solnevel + "Price.aspx?id=" + dish.UniqueId);

            Assert.Contains("Prix moyen : 11.5 €", browser.Html);
            Assert.Equal(2, Regex.Matches(browser.Html, "<td>1[03]</td>").Count);
            // The chart is given the dish through a hidden value holding "elementId=" and its id.
            Assert.Contains("value=\"elementId=" + dish.UniqueId + "\"", browser.Html);
        }

        [Fact]
        public void PagesWithoutAnIdSendTheVisitorHome()
        {
            // Both pages without an id redirect to the site root, which Url shows after the
            // redirect.
            browser.Get(Site.Solnevel + "Consult.aspx");
            Assert.Equal(Site.Solnevel, browser.Url.ToString());
            browser.Get(Site.Solnevel + "Price.aspx");
            Assert.Equal(Site.Solnevel, browser.Url.ToString());
        }

        [Fact]
        public void TheCreatePageStoresTheRestaurantWithItsAddress()
        {
            browser.Get(Site.Solnevel + "Create.aspx");
            // Posts the create form. Postal code 13001 should yield department 13, as checked
            // below.
            browser.Post(null, "ctl00$Main$TB_Nom", "Le Vieux Port", "ctl00$Main$TB_Adr1", "1 quai", "ctl00$Main$TB_Adr2", "",
                "ctl00$Main$TB_codepostal", "13001", "ctl00$Main$TB_ville", ville, "ctl00$Main$TB_site", "http://port.example",
                "ctl00$Main$TB_tel", "0491000000", "ctl00$Main$Bt_create", "Créer");

            // The new restaurant is the only one in the town, so the search opens its page
            // directly.
            Search(ville);
            Assert.Contains("Le Vieux Port</span>", browser.Html);
            Resto resto = svc.RechercherRestosParVille(ville).Single();
            Assert.Equal(new object[] { "1 quai", 13001, 13, "http://port.example", "0491000000" }, new object[] { resto.adr1, resto.codepostal, resto.dep, resto.site, resto.tel });
        }

        [Fact]
        public void TheRestServiceCreatesAndReadsRestaurantsDishesAndPrices()
        {
            // Creates a restaurant and reads its uniqueId from the XML reply. The RowKey pattern
            // allows attributes on that tag.
            string resto = Regex.Match(browser.Send(HttpMethod.Post, Rest + "resto/create?nom=Rest&departement=50&ville=" + ville), "<uniqueId>([^<]*)").Groups[1].Value;
            string dish = Regex.Match(browser.Send(HttpMethod.Post, Rest + resto + "/element/create?element=Moules&categorie=Plat&desc=Frites"), "<RowKey[^>]*>([^<]*)").Groups[1].Value;
            // A price is posted to the dish under the id "restaurant_dish", the same form the
            // element query uses.
            browser.Send(HttpMethod.Post, Rest + resto + "_" + dish + "/prix?value=11.5");

            Assert.Contains("<uniqueId>" + resto + "</uniqueId>", browser.Get(Rest + "search?q=" + ville));
            Assert.Contains("<Title>Moules</Title>", browser.Get(Rest + "resto?id=" + resto));
            Assert.Matches("<dateSaisie>[^<]+</dateSaisie><idAuteur>ANONYMOUS</idAuteur><prix>11.5</prix>", browser.Get(Rest + "element?id=" + resto + "_" + dish));
            Assert.Contains("GET element?id={elementId}", browser.Get(Rest + "help"));

            // Department 0 is refused. The reply is a nil value and nothing is stored, so the town
            // still holds one restaurant.
            Assert.Contains("i:nil=\"true\"", browser.Send(HttpMethod.Post, Rest + "resto/create?nom=Zero&departement=0&ville=" + ville));
            Assert.Single(svc.RechercherRestosParVille(ville));
        }

        [Fact]
        public void TheAllInOneFormsAddOnlyAPriceWhenRestaurantAndDishExist()
        {
            // The same restaurant and dish are posted three times, twice through the query form
            // and once through headers. Only the first call creates them, and each call adds its
            // price.
            string query = "create/parameters?resto=Tout&departement=14&ville=" + ville + "&element=Croque&categorie=Plat&description=Jambon&prix=";
            Assert.Contains(">true<", browser.Send(HttpMethod.Post, Rest + query + "8.5"));
            Assert.Contains(">true<", browser.Send(HttpMethod.Post, Rest + query + "9"));
            var headers = new Dictionary<string, string>
            {
                { "RestoName", "Tout" }, { "Departement", "14" }, { "Ville", ville }, { "ElementName", "Croque" },
                { "Categorie", "Plat" }, { "Description", "Jambon" }, { "Prix", "10" }
            };
            Assert.Contains(">true<", browser.Send(HttpMethod.Post, Rest + "create/headers?mode=allinone", headers));
            headers["Prix"] = "cher";
            // A price of "cher" is not a number, so the call answers false with a 500 and adds
            // nothing.
            Assert.Contains(">false<", browser.Send(HttpMethod.Post, Rest + "create/headers?mode=allinone", headers));
            Assert.Equal(HttpStatusCode.InternalServerError, browser.Status);

            Resto resto = svc.RechercherRestosParVille(ville).Single();
            Element croque = svc.GetElementParNomEtResto(resto.uniqueId, "Croque");
            // Seven sample dishes plus Croque make 8. Only the three valid prices are stored, in
            // the order they were sent.
            Assert.Equal(8, svc.RechercherElementsPourResto(resto.uniqueId).Count());
            Assert.Equal(new[] { 8.5, 9, 10 }, svc.RechercherPrixPourElement(croque.UniqueId).Select(p => p.prix));
        }
    }
}
