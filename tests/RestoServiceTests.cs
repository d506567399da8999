/*
 * Tests RestoService's rules through the business facade against the table storage the program
 * uses. They cover creating restaurants two ways, rejected inputs, reuse of an existing restaurant
 * by name and town, and last and average prices. xUnit builds a new instance per test, so each
 * test gets a fresh unique town and a town lookup only sees rows that test made.
 */
using System.Linq;
using EvvoMex.Solnevel.Business;
using EvvoMex.Solnevel.Business.Table;
using Xunit;

namespace Tests
{
    /// <summary>The restaurant rules of RestoService, against the running table service.</summary>
    public class RestoServiceTests
    {
        private readonly RestoService svc = BusinessFacade.CreerFacade().GetRestoService();
        private readonly string ville = Site.Unique("Ville");

        [Fact]
        public void RestaurantsCreatedBothWaysAreFoundByTownWithTheSevenSampleDishes()
        {
            // The anonymous form takes a department, and 14 yields postal code 14000. The full
            // form takes a postal code, and 6000 yields department 6.
            Resto anonyme = svc.CreerRestoAnonyme("Chez Paul", 14, ville);
            Resto complet = svc.CreerRestoPar("Anonyme", "Au Port", "1 quai", "", 6000, ville, "http://port.example", "0231000000");

            Assert.Equal(14000, anonyme.codepostal);
            Assert.Equal(6, complet.dep);
            // Searching with the upper-cased town still finds both, so town matching ignores case.
            // The names come back in alphabetical order.
            Assert.Equal(new[] { "Au Port", "Chez Paul" }, svc.RechercherRestosParVille(ville.ToUpper()).Select(r => r.nom));
            Assert.Equal("1 quai", svc.GetRestoByUniqueId(complet.uniqueId).adr1);
            // Every new restaurant comes with these seven sample dishes, sorted here so their
            // storage order doesn't matter.
            Assert.Equal(new[] { "Cafe expresso", "Coca-cola", "Menu enfant", "Menu midi entre plat dessert", "Menu midi entree plat ou plat dessert", "Plat du jour 1", "Plat du jour 2" },
                svc.RechercherElementsPourResto(anonyme.uniqueId).Select(e => e.Title).OrderBy(t => t));
            // Seven characters is "Ville" plus two of the random ones, and only this test's town
            // is returned for that prefix.
            Assert.Equal(new[] { ville }, svc.RechercherVillesDemarrantPar(ville.Substring(0, 7)));
        }

        [Fact]
        public void RefusedValuesCreateNothing()
        {
            // Departments 0 and 100 and postal codes 0 and 100000 are refused, and so is a town
            // with the "_x" suffix. The refused call returns null.
            Assert.Null(svc.CreerRestoAnonyme("A", 0, ville));
            Assert.Null(svc.CreerRestoAnonyme("B", 100, ville));
            Assert.Null(svc.CreerRestoAnonyme("C", 14, ville + "_x"));
            Assert.Null(svc.CreerRestoPar("Anonyme", "D", "", "", 0, ville, "", ""));
            Assert.Null(svc.CreerRestoPar("Anonyme", "E", "", "", 100000, ville, "", ""));
            Assert.Null(svc.CreerRestoPar("Anonyme", "F", "", "", 14000, ville + "_x", "", ""));
            // Nothing was stored, so neither the town search nor an id of the form lowercase town,
            // postal code and 1 finds anything.
            Assert.Empty(svc.RechercherRestosParVille(ville));
            Assert.Null(svc.GetRestoByUniqueId(ville.ToLower() + "_14000_1"));
        }

        [Fact]
        public void TheSameNameInTheSameTownGivesTheRestaurantAlreadyThere()
        {
            Resto first = svc.CreerRestoAnonyme("Le Duo", 14, ville);
            // The second create, by the other method, returns the existing restaurant, so there is
            // still one restaurant with seven dishes, not fourteen.
            Resto again = svc.CreerRestoPar("Anonyme", "Le Duo", "", "", 14000, ville, "", "");

            Assert.Equal(first.uniqueId, again.uniqueId);
            Assert.Single(svc.RechercherRestosParVille(ville));
            Assert.Equal(7, svc.RechercherElementsPourResto(first.uniqueId).Count());
        }

        [Fact]
        public void LastAndAveragePricesOfADishAndOfATitle()
        {
            // Three restaurants get a dish with the same unique title. Dish a is priced 8 then 12,
            // dish b is priced 20, and the third dish is never priced.
            string plat = Site.Unique("Plat");
            Element a = svc.CreerElement(svc.CreerRestoAnonyme("R1", 14, ville).uniqueId, plat, "Plat", "");
            Element b = svc.CreerElement(svc.CreerRestoAnonyme("R2", 14, ville).uniqueId, plat, "Plat", "");
            svc.CreerElement(svc.CreerRestoAnonyme("R3", 14, ville).uniqueId, plat, "Plat", "");
            svc.AjouterPrix(a.GetElementID(), 8);
            svc.AjouterPrix(a.GetElementID(), 12);
            svc.AjouterPrix(b.GetElementID(), 20);

            // The last price of a is 12, and its average is (8+12)/2 = 10.
            Assert.Equal(12, svc.RechercherDernierPrixPourElement(a.UniqueId).prix);
            Assert.Equal(10, svc.RechercherPrixMoyenPourElement(a.UniqueId));
            // 15 equals (10+20)/2, the mean of the per-dish averages with the unpriced dish left
            // out. A plain mean of the three prices would be 13.33.
            Assert.Equal(15, svc.RechercherPrixMoyenPourElementDuTitre(plat));
            // The lookup takes the restaurant's partition key and the dish name.
            Assert.Equal(b.RowKey, svc.GetElementParNomEtResto(b.PartitionKey, plat).RowKey);
        }
    }
}
