/*
 * Holds the table names that the aggregator's data context queries and writes.
 */
namespace SeldaNex.RssAggregatorBusiness.Constants
{
    public class TableName
    {

        public TableName()
        {
        }
        public static readonly string Feeds = "Feeds";
        public static readonly string Urls = "Urls";
    }
}
