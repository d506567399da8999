/*
 * A script-callable ASMX endpoint that returns up to count town names, those the service reports
 * as starting with prefixText.
 */
namespace SolnevelBusiness_WebRole
{
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.Services;
    using EvvoMex.Solnevel.Business;
    using System.Web.Script.Services;

    [WebService( Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [ScriptService]
    public class AutoComplete : System.Web.Services.WebService
    {
        [WebMethod]
        [ScriptMethod]
        public string[] GetCompletionListTown(string prefixText, int count)
        {
            var svc = BusinessFacade.CreerFacade().GetRestoService();
            // Take caps the list: with count 10 and 25 matches, 10 come back in the service's
            // order, and count 0 gives an empty array.
            return svc.RechercherVillesDemarrantPar(prefixText).Take(count).ToArray();
        }
    }
}
