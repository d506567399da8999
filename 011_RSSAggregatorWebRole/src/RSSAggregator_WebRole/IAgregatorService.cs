/*
 * Declares a WCF web contract whose two GET operations return the feeds selected by category and
 * name, as RSS 2.0 or as Atom 1.0.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Channels;
using System.ServiceModel.Syndication;

namespace RSSAggregator_WebRole
{
    [ServiceContract]
    public interface IAgregatorService
    {
        /// <summary>
        /// The literal format query value separates this template from the Atom one, as both share
        /// the feeds path.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "feeds?category={category}&name={feedName}&format=rss")]
        System.ServiceModel.Syndication.Rss20FeedFormatter GetRssFeeds(string category, string feedName);

        [OperationContract, WebGet(UriTemplate = "feeds?category={category}&name={feedName}&format=atom")]
        System.ServiceModel.Syndication.Atom10FeedFormatter GetAtomFeeds(string category, string feedName);
    }
}
