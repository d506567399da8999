/*
 * A thin read-only adapter. On each call it gets a fresh service from BusinessFacade and returns,
 * unchanged, either the elements of one resto or the prices of one element.
 */
namespace SolnevelBusiness_WebRole
{
    #region using
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using EvvoMex.Solnevel.Business;
    using EvvoMex.Solnevel.Business.Table;
    #endregion

    public class ElementsToDisplay
    {
        /// <summary>
        /// The public parameterless constructor lets a data-source control such as ObjectDataSource
        /// create the instance itself.
        /// </summary>
        public ElementsToDisplay()
        {
        }

        public IEnumerable<Element> GetElementsToDisplay(string restoid)
        {
            var svc = BusinessFacade.CreerFacade().GetRestoService();
            return svc.RechercherElementsPourResto(restoid);
        }

        public IEnumerable<DetailPrix> GetPricesToDisplay(string ElementId)
        {
            var svc = BusinessFacade.CreerFacade().GetRestoService();
            return svc.RechercherPrixPourElement(ElementId);
        }
    }
}
