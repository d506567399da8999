/*
 * Declares the WCF REST contract. POST operations create a resto, an element, a price, or all
 * three at once. GET operations search restos by town, list elements and prices, and return help
 * text as a raw stream. The brace placeholders in each UriTemplate bind by name to the method
 * parameters.
 */
namespace SolnevelBusiness_WebRole
{
    #region using

    using System;
    using System.IO;
    using System.ServiceModel;
    using System.ServiceModel.Web;

    using EvvoMex.Solnevel.Business.Table;
    #endregion

    [ServiceContract]
    public interface ISolnevelService
    {
        [OperationContract]
        [WebInvoke(UriTemplate = "resto/create?nom={nom}&departement={dep}&ville={ville}", 
                Method="POST")]
        Resto CreateSolnevel(string nom ,int dep,string ville);

        [OperationContract]
        [WebInvoke(UriTemplate = "{in_restoUniqueId}/element/create?element={in_element}&categorie={in_categorie}&desc={in_description}",
                    Method = "POST")]
        Element CreateElement(string in_restoUniqueId, string in_element, string in_categorie, string in_description);

        [WebInvoke(UriTemplate = "{in_uniqueelementId}/prix?value={in_prix}", Method = "POST")]
        [OperationContract]
        DetailPrix CreateElementPrice(string in_uniqueelementId, double in_prix);

        /// <summary>
        /// Every value arrives as a string, so the implementation parses departement and prix
        /// itself, instead of relying on WCF's conversion as CreateSolnevel does for dep.
        /// </summary>
        [WebInvoke(UriTemplate = "create/parameters?resto={restoName}&departement={departement}&ville={ville}&element={elementName}&"
                + "categorie={category}&description={description}&prix={prix}", Method = "POST")]
        [OperationContract]
        bool CreateWithParameter(string restoName, string departement, string ville, string elementName, string category, string description, string prix);
        
        [OperationContract]
        [WebGet(UriTemplate="search?q={name}", ResponseFormat=WebMessageFormat.Xml)]
        Resto[] GetRestoByQuery(string name);
        [WebGet(UriTemplate="resto?id={in_restoUniqueId}",ResponseFormat=WebMessageFormat.Xml)]
        [OperationContract]
        Element[] GetElementByResto(string in_restoUniqueId);

        [WebGet(UriTemplate="element?id={in_uniqueelementId}",ResponseFormat=WebMessageFormat.Xml)]
        [OperationContract]
        DetailPrix[] GetDetailPrixByElementId(string in_uniqueelementId);

        [WebGet(UriTemplate = "help")]
        [OperationContract]
        Stream GetHelp();

        /// <summary>
        /// Takes no parameters: the implementation reads all its values from request headers, and
        /// the URI only fixes mode=allinone.
        /// </summary>
        [WebInvoke(UriTemplate = "create/headers?mode=allinone", Method = "POST")]
        [OperationContract]
        bool CreateAllInOne();

        

    }
}
