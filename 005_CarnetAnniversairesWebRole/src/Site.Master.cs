/*
 * Master page whose load handler does nothing; Creer's typed Master property casts to this class.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CarnetAnniversaires_WebRole{
    public partial class Site : System.Web.UI.MasterPage{
        protected void Page_Load(object sender, EventArgs e){
        }

        
    }
}
