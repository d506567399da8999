/*
 * Wires the startup, exit and unhandled-exception handlers, then on startup reads the "elementId"
 * init parameter and makes a Page for that element the root visual. When no debugger is attached,
 * unhandled exceptions are marked handled and their message and stack trace are reported to the
 * host page as a JavaScript error.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Browser;

namespace SilverlightChartDisplay
{
    public partial class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The indexer throws if the host page passed no elementId init parameter.
            string elementId = e.InitParams["elementId"];
            this.RootVisual = new Page(elementId);
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (!Debugger.IsAttached)
            {
                e.Handled = true;
                // Marking the exception handled keeps the application alive, and the report is
                // posted to the dispatcher so it runs later on the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes become single quotes and CRLF becomes a literal \n so the text
                // fits inside the double-quoted JavaScript string built below.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");

                // The thrown script error surfaces in the browser, and any failure of Eval itself
                // is dropped by the empty catch.
                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight 2 Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }
    }
}
