/*
 * Fetches an element's price history from a service on the same host and port the application came
 * from, then draws it as a line chart. The constructor starts the asynchronous download. The
 * completion handler parses the XML into a date-to-price dictionary, skipping items without a
 * date, and passes it to CreateChart. CreateChart builds one Visifire line series with a point per
 * entry and adds the chart to LayoutRoot.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Threading;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.Globalization;
using Visifire.Charts;

namespace SilverlightChartDisplay
{
    public partial class Page : UserControl
    {
        public Page(string elementId)
        {
            InitializeComponent();

            LoadData(elementId);
        }
            

        private void LoadData(string elementId)
        {
            WebClient client = new WebClient();
            client.OpenReadCompleted += new OpenReadCompletedEventHandler(client_OpenReadCompleted);
            // BaseAddress is the address the application was loaded from, so only its host and
            // port are reused for the service request.
            Uri currentUri = new Uri(client.BaseAddress);
            string host = currentUri.Host + ":" + currentUri.Port;

            client.OpenReadAsync(new Uri(String.Format("http://{0}/SolnevelService.svc/element?id={1}", host, elementId)));
        }

        void client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            Dictionary<DateTime, double> results = new Dictionary<DateTime, double>();
            NumberFormatInfo numberFormat = Thread.CurrentThread.CurrentCulture.NumberFormat;
            String decimalSeparateur = numberFormat.NumberDecimalSeparator;

            // Reading Result throws when the request failed, and that error reaches the
            // application's unhandled-exception handler. The response is closed once read.
            XDocument document;
            using (System.IO.Stream stream = e.Result)
                document = XDocument.Load(stream);
            // Every descendant of the root, at any depth, is treated as a candidate record; leaf
            // elements such as prix have no descendants of their own and so yield no entry.
            IEnumerable<XElement> rootChildren = document.Elements().First().Descendants();

            foreach (XElement item in rootChildren)
            {				   
                // Value stays 0 when an item has a date but no prix, so that point is charted at
                // zero.
                double value = 0;
                DateTime date = DateTime.MinValue;
                foreach (XElement resultItem in item.Descendants())
                {
                    if (resultItem.Name.LocalName.Equals("prix"))
                    {
                        // Both '.' and ',' are mapped to the culture's separator; with a ','
                        // culture, "12.5" becomes "12,5" and parses to 12.5.
                        string sValue = resultItem.Value.Replace(".", decimalSeparateur).Replace(",", decimalSeparateur);
                        value = Double.Parse(sValue, numberFormat);
                    }
                    if (resultItem.Name.LocalName.Equals("dateSaisie"))
                    {
                        string sDate = resultItem.Value;
                        // The date text is parsed with the current culture's rules.
                        date = DateTime.Parse(sDate);
                    }
                }
                // Items without dateSaisie keep MinValue and are left out of the chart.
                if (date.CompareTo(DateTime.MinValue) != 0)
                {
                    // A repeated date keeps the last price read.
                    results[date] = value;
                }
            }

            CreateChart(results);

            
        }

        private void CreateChart(Dictionary<DateTime, double> values)
        {
            Chart chart = new Chart();
            chart.Theme = "Theme2";
            chart.ScrollingEnabled = false;
            chart.Width = 400;
            chart.Height = 300;


            DataSeries dataSeries1 = new DataSeries();
            dataSeries1.RenderAs = RenderAs.Line;
            dataSeries1.XValueType = ChartValueTypes.DateTime;
            dataSeries1.Width = this.ActualWidth;

            Int32 nb = values.Count;

            // Points follow the dictionary's enumeration order, not date order; Keys and Values
            // enumerate in the same order, so index i pairs a date with its own price.
            for (int i = 0; i < nb; i++)
            {
                DataPoint dataPoint = new DataPoint();
                dataPoint.YValue = values.Values.ElementAt(i);
                dataPoint.XValue = values.Keys.ElementAt(i);
                dataSeries1.DataPoints.Add(dataPoint);
            }

            chart.Series.Add(dataSeries1);
            // WebClient raises its completion event on the thread that started the request, here
            // the UI thread, so LayoutRoot can be changed directly.
            LayoutRoot.Children.Add(chart);
        }
    }
}
