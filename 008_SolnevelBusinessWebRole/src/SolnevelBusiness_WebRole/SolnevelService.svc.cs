/*
 * Implements the REST contract on top of the RestoService from BusinessFacade. Create endpoints go
 * through three private helpers, each of which gets a new service from the facade. GET endpoints
 * turn the service's sequences into arrays and mark the response no-cache. The two bulk endpoints
 * differ only in where their values come from (headers or query string), and both call a private
 * CreateAllInOne that finds or creates a resto, then an element, then adds a price. The svc field,
 * set in the constructor, is used only for those lookups.
 */
namespace SolnevelBusiness_WebRole
{
    #region using

    using System;
    using System.Web;
    using System.IO;
    using System.Text;
    using System.Net;
    using System.Linq;
    using System.Threading;


    using System.ServiceModel;
    using System.ServiceModel.Web;

    using EvvoMex.Solnevel.Business;
    using EvvoMex.Solnevel.Business.Table;
    using BusinessLogic.Constant;
    #endregion

    public class SolnevelService : ISolnevelService
    {
        /// <summary>
        /// Set once per service instance and used for the name lookups in the private
        /// CreateAllInOne.
        /// </summary>
        RestoService svc ;
        public SolnevelService()
        {
            svc = BusinessFacade.CreerFacade().GetRestoService();
        }

        #region "ISolnevelService"
        #region "POST"

        #region "Resto"

        public Resto CreateSolnevel(string in_nom ,int in_dep, string in_ville)
        {
            return this.CreateRestoFacade(in_nom, in_dep, in_ville);
        }

        #endregion

        #region "Element"
        public Element CreateElement(string uniqueRestoId  , string in_element, string in_categorie, string in_description)
        {
            return this.CreateElementFacade(uniqueRestoId, in_element, in_categorie, in_description);
        }

        #endregion
        #region "Price"

        public DetailPrix CreateElementPrice(string in_elementId, double in_prix)
        {
            return this.CreateElementPriceFacade(in_elementId, in_prix);
        }

        #endregion

        #endregion

        #region "GET"
        #region "Resto"
        public Resto[] GetRestoByQuery(string name)
        {
            // Set before the query runs, so clients and proxies revalidate search results instead
            // of reusing a cached list.
            WebOperationContext.Current.OutgoingResponse.Headers["Cache-Control"] = "no-cache";
            return BusinessFacade.CreerFacade().GetRestoService().RechercherRestosParVille(name).ToArray();
        }
        #endregion
        #region "Element"
        public Element[] GetElementByResto(string in_restoId)
        {
            WebOperationContext.Current.OutgoingResponse.Headers["Cache-Control"] = "no-cache";
            return BusinessFacade.CreerFacade().GetRestoService().RechercherElementsPourResto(in_restoId).ToArray();
        }
        #endregion
        #region "Price"

        public DetailPrix[] GetDetailPrixByElementId(string in_elementId)
        {
            WebOperationContext.Current.OutgoingResponse.Headers["Cache-Control"] = "no-cache";

            return BusinessFacade.CreerFacade().GetRestoService().RechercherPrixPourElement(in_elementId).ToArray();
        }
        #endregion

        public Stream GetHelp()
        {
            // Encoding.ASCII turns any non-ASCII character in the help resource into '?'.
            return new MemoryStream(Encoding.ASCII.GetBytes(WebService.Help));
        }
        #endregion
        #region "All In One"
        public bool CreateAllInOne()
        {
            // Any failure here, such as a missing header or a value that int.Parse or double.Parse
            // rejects, becomes an HTTP 500 whose status description is the exception message, and
            // the method returns false.
            try
            {
                string restoName = WebOperationContext.Current.IncomingRequest.Headers[HeaderValues.RestoName];
                string restoDpt = WebOperationContext.Current.IncomingRequest.Headers[HeaderValues.RestoDepartement];
                string restoville = WebOperationContext.Current.IncomingRequest.Headers[HeaderValues.RestoVille];
                int departement = int.Parse(restoDpt);
                string elementName = WebOperationContext.Current.IncomingRequest.Headers[HeaderValues.ElementName];
                string elementDesc = WebOperationContext.Current.IncomingRequest.Headers[HeaderValues.ElementDescription];
                string elementCat = WebOperationContext.Current.IncomingRequest.Headers[HeaderValues.ElementCategorie];
                string sPrix = WebOperationContext.Current.IncomingRequest.Headers[HeaderValues.ElementPrix];
                // The price is parsed with the current thread culture, so "12,5" reads as 12.5
                // only under a culture whose decimal separator is a comma.
                double prix = double.Parse(sPrix, System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat);
                return CreateAllInOne(restoName, departement, restoville, elementName, elementDesc, elementCat, prix);
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Unlike the header variant, this has no try/catch, so a departement or prix that fails to
        /// parse surfaces as an exception. Description is passed before category to match the order
        /// of the private overload.
        /// </summary>
        public bool CreateWithParameter(string restoName, string departement, string ville, string elementName, string category, string description, string prix)
        {
            int dep = int.Parse(departement);
            double _prix = double.Parse(prix);
            return CreateAllInOne(restoName, dep, ville, elementName, description, category, _prix);

        }
        #region privée pour plusieurs appel
        /// <summary>
        /// The resto is matched by name and town, and the element by name within that resto. So
        /// departement, category and description are used only when a new record is created. A
        /// price is added on every call, even when both records already existed.
        /// </summary>
        private bool CreateAllInOne(string restoName, int restoDepartement, string restoVille, string elementName, string elementDescription, string elementCategorie, double prix)
        {
            Resto rest = svc.GetRestoParNomEtVille(restoName, restoVille);
            if (rest == null)
            {
                rest = CreateRestoFacade(restoName, restoDepartement, restoVille);
            }
            Element element = svc.GetElementParNomEtResto(rest.uniqueId, elementName);
            if (element == null)
            {
                element = CreateElementFacade(rest.uniqueId, elementName, elementCategorie, elementDescription);
            }
            DetailPrix prixRes = CreateElementPriceFacade(element.UniqueId, prix);

            // Success means only that AjouterPrix returned a non-null price.
            return prixRes != null;
        }
        #endregion
        #endregion
        #region "privées"
       
        private Resto CreateRestoFacade(string in_nom, int in_dep, string in_ville)
        {
            return BusinessFacade.CreerFacade().GetRestoService().CreerRestoAnonyme(in_nom, in_dep, in_ville);
        }
        private Element CreateElementFacade(string in_restoId, string in_element, string in_categorie, string in_description)
        {
            return BusinessFacade.CreerFacade().GetRestoService().CreerElement(in_restoId, in_element, in_categorie, in_description);
        }

        private DetailPrix CreateElementPriceFacade(string in_elementId, double in_prix)
        {
            return BusinessFacade.CreerFacade().GetRestoService().AjouterPrix(in_elementId, in_prix);
        }
        #endregion
        #endregion
    }
}
