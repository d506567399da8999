using System;
using System.Linq;
using EvvoMex.Solnevel.Business;
using EvvoMex.Solnevel.Business.Table;
using Xunit;

namespace Tests
{
    public class RestoServiceTests
    {
        private readonly RestoService svc = BusinessFacade.CreerFacade().GetRestoService();
        private readonly string ville = "Ville" + Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void CreatedRestaurantIsFoundByTownWithItsSevenSampleDishes()
        {
            Resto resto = svc.CreerRestoAnonyme("Chez Paul", 14, ville);

            Assert.Equal(14000, resto.codepostal);
            Resto found = Assert.Single(svc.RechercherRestosParVille(ville));
            Assert.Equal(resto.uniqueId, found.uniqueId);
            Assert.Equal(7, svc.RechercherElementsPourResto(resto.uniqueId).Count());
            Assert.Equal("Chez Paul", svc.GetRestoByUniqueId(resto.uniqueId).nom);
        }
    }
}
