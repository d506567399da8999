// Stand-in for the AJAX Control Toolkit's AutoCompleteExtender (the toolkit is not served by any
// registry): the properties the markup sets. It renders a small script that, as the target text box
// is typed in, posts prefixText and count as JSON to ServicePath/ServiceMethod (an ASMX ScriptService
// answers JSON) and lists the answer under the text box; a click on a proposal fills the box.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class AutoCompleteExtender : Control
    {
        public string TargetControlID { get; set; }
        public string ServicePath { get; set; }
        public string ServiceMethod { get; set; }
        public int MinimumPrefixLength { get; set; } = 1;
        public int CompletionSetCount { get; set; } = 10;

        protected override void Render(HtmlTextWriter writer)
        {
            Control target = NamingContainer.FindControl(TargetControlID);
            string list = ClientID + "_list";
            writer.Write("<div id=\"" + list + "\" class=\"autocomplete_list\"></div>");
            writer.Write("<script type=\"text/javascript\">(function(){"
                + "var box=document.getElementById('" + target.ClientID + "'),list=document.getElementById('" + list + "');"
                + "box.setAttribute('autocomplete','off');"
                + "box.addEventListener('input',function(){"
                + "if(box.value.length<" + MinimumPrefixLength + "){list.innerHTML='';return;}"
                + "var r=new XMLHttpRequest();r.open('POST','" + ResolveUrl(ServicePath) + "/" + ServiceMethod + "');"
                + "r.setRequestHeader('Content-Type','application/json; charset=utf-8');"
                + "r.onload=function(){var a=JSON.parse(r.responseText);a=a.d||a;list.innerHTML='';"
                + "a.forEach(function(v){var i=document.createElement('div');i.className='autocomplete_item';i.textContent=v;"
                + "i.onclick=function(){box.value=v;list.innerHTML='';};list.appendChild(i);});};"
                + "r.send(JSON.stringify({prefixText:box.value,count:" + CompletionSetCount + "}));});})();</script>");
        }
    }
}
