// Works around Mono's UriTemplate, which ignores the literal values in a template's query, so that
// "feeds?...&format=rss" and "feeds?...&format=atom" both match either request and the first one wins.
// The webHttp behavior, whose operation selector then prefers, among the operations whose template
// matches, one whose literal query values are all in the request. Set in web.config in place of <webHttp/>.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Web;

namespace WebHttpOnMono
{
    public class QueryLiteralWebHttpBehavior : WebHttpBehavior
    {
        protected override WebHttpDispatchOperationSelector GetOperationSelector(ServiceEndpoint endpoint)
        {
            return new Selector(endpoint);
        }

        private class Operation
        {
            public string Name, Method;
            public UriTemplate Template;
            public NameValueCollection Literals;
        }

        private class Selector : WebHttpDispatchOperationSelector
        {
            private readonly Uri baseUri;
            private readonly List<Operation> operations = new List<Operation>();

            public Selector(ServiceEndpoint endpoint)
                : base(endpoint)
            {
                baseUri = endpoint.Address.Uri;
                foreach (OperationDescription description in endpoint.Contract.Operations)
                {
                    WebGetAttribute get = description.Behaviors.Find<WebGetAttribute>();
                    WebInvokeAttribute invoke = description.Behaviors.Find<WebInvokeAttribute>();
                    string template = get != null ? get.UriTemplate : invoke != null ? invoke.UriTemplate : null;
                    if (template == null)
                        continue;
                    NameValueCollection literals = HttpUtility.ParseQueryString(template.Contains("?") ? template.Substring(template.IndexOf('?')) : "");
                    foreach (string key in literals.AllKeys.Where(k => literals[k].StartsWith("{")).ToList())
                        literals.Remove(key);
                    operations.Add(new Operation
                    {
                        Name = description.Name,
                        Method = get != null ? "GET" : (invoke.Method ?? "POST"),
                        Template = new UriTemplate(template),
                        Literals = literals
                    });
                }
                operations.Sort((a, b) => b.Literals.Count - a.Literals.Count);
            }

            protected override string SelectOperation(ref Message message, out bool uriMatched)
            {
                string selected = base.SelectOperation(ref message, out uriMatched);
                Uri to = message.Headers.To;
                var request = message.Properties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
                NameValueCollection query = HttpUtility.ParseQueryString(to.Query);
                Operation exact = operations.FirstOrDefault(o => request != null && o.Method == request.Method
                    && o.Template.Match(baseUri, to) != null && o.Literals.AllKeys.All(k => query[k] == o.Literals[k]));
                // When no operation's method, template and literal query values all match, the
                // base Mono choice stands. A request lacking a literal value therefore still
                // reaches an operation, where .NET's UriTemplate would not match it.
                return exact != null ? exact.Name : selected;
            }
        }
    }

    public class QueryLiteralWebHttpElement : BehaviorExtensionElement
    {
        public override Type BehaviorType
        {
            get { return typeof(QueryLiteralWebHttpBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new QueryLiteralWebHttpBehavior();
        }
    }
}
