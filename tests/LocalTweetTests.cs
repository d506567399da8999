/*
 * Integration tests for the LocalTweet web role. The home and list pages are fetched from the
 * running site with one Browser per test instance, and tweets are counted as list items. Other
 * tests cover queue creation at startup against development storage, and the role host restarting
 * on a config change, which is watched through its standard error. Membership is exercised inside
 * an ASP.NET application host built in a temporary folder. Expected counts and author names come
 * from the tweet data served to the running app.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Hosting;
using System.Xml.Linq;
using LocalTweetWebRole.Controllers;
using Mono.Data.Sqlite;
using Xunit;

namespace Tests
{
    /// <summary>LocalTweet (007): its pages over HTTP against the TwitterSearch stand-in, its queue, its role and its membership.</summary>
    public class LocalTweetTests
    {
        private readonly Browser browser = new Browser();
        private const string Home = Site.LocalTweet + "Home/";

        /// <summary>
        /// Counts only literal "&lt;li&gt;" tags in the last page read, so a list item rendered
        /// with attributes would not be counted.
        /// </summary>
        private int Tweets()
        {
            return Regex.Matches(browser.Html, "<li>").Count;
        }

        [Fact]
        public void TheHomePageShowsTheAdToDesktopBrowsersOnly()
        {
            // The default desktop user agent gets the ad script and the NextList script at the
            // site root. A second Browser with a phone user agent gets Home/Index without the ad.
            Assert.Contains("google_ad_client", browser.Get(Site.LocalTweet));
            Assert.Contains("function NextList(url)", browser.Html);
            Assert.DoesNotContain("google_ad_client", new Browser("Mozilla/5.0 (iPhone; CPU iPhone OS 17_0 like Mac OS X) Mobile/15E148").Get(Home + "Index"));
            Assert.Contains("<h1>A propos</h1>", browser.Get(Home + "About"));
        }

        [Fact]
        public void TheListHoldsTheMatchingTweetsWithinTheDistance()
        {
            // With the text "cafe" and a 5 km radius, two authors match. Adding the hashtag to the
            // text narrows the result to one of them.
            browser.Get(Home + "TwittList?SearchText=cafe&latit=49.18&longit=-0.37&distance=5&nb=10");

            Assert.Contains("dans un rayon de 5km", browser.Html);
            Assert.Equal(2, Tweets());
            Assert.Contains("<b>ines</b>", browser.Html);
            Assert.Contains("<b>camille</b>", browser.Html);

            browser.Get(Home + "TwittList?SearchText=" + WebUtility.UrlEncode("cafe #caen") + "&latit=49.18&longit=-0.37&distance=5&nb=10");
            Assert.Equal(1, Tweets());
            Assert.Contains("<b>ines</b>", browser.Html);
        }

        [Fact]
        public void WithoutAPositionTheCallerIsLocatedAndTheNextPageFollows()
        {
            // Empty latit and longit leave the app to place the caller itself. nb=2 caps the first
            // page at two tweets.
            browser.Get(Home + "TwittList?SearchText=&latit=&longit=&distance=3&nb=2");
            Assert.Equal(2, Tweets());
            Assert.Contains("<b>tom</b>", browser.Html);
            // The next link is read from the NextList("...") call in the page and passed back
            // unchanged as the next parameter, giving the following two tweets.
            string next = Regex.Match(browser.Html, "NextList\\(\"([^\"]*)\"\\)").Groups[1].Value;

            browser.Get(Home + "TwittListNext?next=" + next);
            Assert.Equal(2, Tweets());
            Assert.Contains("<b>chloe</b>", browser.Html);
        }

        [Fact]
        public void ACountOutsideOneToTenIsNotSentAndALinkElsewhereIsRefused()
        {
            // distance=0 with nb=10 returns exactly 10. nb=50 lies outside 1 to 10, so no count is
            // forwarded, and 12 tweets come back rather than 50.
            browser.Get(Home + "TwittList?SearchText=&latit=49.18&longit=-0.37&distance=0&nb=10");
            Assert.Equal(10, Tweets());
            browser.Get(Home + "TwittList?SearchText=&latit=49.18&longit=-0.37&distance=0&nb=50");
            Assert.Equal(12, Tweets());

            // A next link on another host is answered with a 500 and the message "Invalid next
            // link.".
            browser.Get(Home + "TwittListNext?next=" + WebUtility.UrlEncode("http://feeds.example/search.atom"));
            Assert.Equal(HttpStatusCode.InternalServerError, browser.Status);
            Assert.Contains("Invalid next link.", browser.Html);
        }

        [Fact]
        public void TheStartCreatesTheTweetsQueue()
        {
            // The queue is deleted first, so Exists can only be true if AppStart created it.
            var queue = Microsoft.WindowsAzure.Storage.CloudStorageAccount.DevelopmentStorageAccount.CreateCloudQueueClient().GetQueueReference("tweetstosearch");
            queue.DeleteIfExists();
            MyCloudHelpers.QueueHelper.AppStart();
            Assert.True(queue.Exists());
        }

        [Fact]
        public void TheRoleIsRestartedWhenASettingChanges()
        {
            // The built role's bin is copied into a fresh temp folder, so editing its config never
            // touches the source tree.
            string bin = Path.Combine(Path.GetTempPath(), Site.Unique("role"));
            Directory.CreateDirectory(bin);
            foreach (string file in Directory.GetFiles(Path.Combine(Site.Root, "007_LocalTweetWebRole", "src", "bin")))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            // Runs RoleHost.exe under mono with the copied dll. Standard error is redirected
            // because the test's only view of the host is that log.
            var host = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Site.Root, "stubs", "RoleHost", "bin", "RoleHost.exe") + "\" \"" + Path.Combine(bin, "LocalTweetWebRole.dll") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            });
            var log = new System.Text.StringBuilder();
            // ErrorDataReceived fires on another thread, so the StringBuilder is locked both when
            // appending and when counting.
            host.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            host.BeginErrorReadLine();
            // Counts regex matches of the given text in everything logged so far.
            Func<string, int> count = text => { lock (log) return Regex.Matches(log.ToString(), text).Count; };
            try
            {
                // Polls up to 100 times at 100 ms, about 10 s, for the first start. The config is
                // changed only after that, so a second "started" line can only come from a
                // restart.
                for (int i = 0; i < 100 && count("DiagnosticMonitor started") < 1; i++)
                    Thread.Sleep(100);
                string config = Path.Combine(bin, "LocalTweetWebRole.dll.config");
                XDocument settings = XDocument.Load(config);
                // First throws if the config has no add element with this key.
                settings.Descendants("add").First(e => (string)e.Attribute("key") == "DiagnosticsConnectionString").SetAttributeValue("value", "UseDevelopmentStorage=true;");
                settings.Save(config);
                // Waits up to another 10 s for the second start before counting.
                for (int i = 0; i < 100 && count("DiagnosticMonitor started") < 2; i++)
                    Thread.Sleep(100);

                // Exactly one change notice and one restart. Both starts carry the connection
                // string name, so the longer pattern also matches twice.
                Assert.Equal(1, count("settings changed: DiagnosticsConnectionString"));
                Assert.Equal(1, count("restarting the role"));
                Assert.Equal(2, count("DiagnosticMonitor started with DiagnosticsConnectionString"));
            }
            finally
            {
                // Killed in finally so the host process does not outlive a failed assertion.
                host.Kill();
            }
        }

        [Fact]
        public void MembersAreCreatedValidatedAndChangeTheirPassword()
        {
            // A copy of the web app in which the membership provider is the one its web.config sets.
            string site = Path.Combine(Path.GetTempPath(), Site.Unique("site"));
            string source = Path.Combine(Site.Root, "007_LocalTweetWebRole", "src");
            // Builds a minimal app folder: the source Web.config, every dll of the test output in
            // bin, and a SQLite membership database in App_Data.
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            Directory.CreateDirectory(Path.Combine(site, "App_Data"));
            File.Copy(Path.Combine(source, "Web.config"), Path.Combine(site, "Web.config"));
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(file, Path.Combine(site, "bin", Path.GetFileName(file)));
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(site, "App_Data", "membership.db")))
            {
                connection.Open();
                // The whole membership.sql script runs as one command against the new database
                // file.
                new SqliteCommand(File.ReadAllText(Path.Combine(source, "App_Data", "membership.sql")), connection).ExecuteNonQuery();
            }
            // CreateApplicationHost starts a new AppDomain rooted at the copied folder, so the
            // membership provider is read from the copied Web.config, and it loads MembershipCheck
            // from that folder's bin. Because MembershipCheck derives from MarshalByRefObject, Run
            // executes there and only its string result crosses back.
            var check = (MembershipCheck)ApplicationHost.CreateApplicationHost(typeof(MembershipCheck), "/", site);

            // Reads in order: minimum length 6, first create Success, second create
            // DuplicateUserName, right password True, wrong False, change True, old password
            // False, new password True.
            Assert.Equal("6 Success DuplicateUserName True False True False True", check.Run(Site.Unique("user")));
        }
    }

    public class MembershipCheck : MarshalByRefObject
    {
        /// <summary>
        /// Arguments are evaluated left to right, so the create, validate and change calls happen
        /// in exactly this order. Each result is joined through its ToString.
        /// </summary>
        public string Run(string user)
        {
            var members = new AccountMembershipService();
            return string.Join(" ", members.MinPasswordLength, members.CreateUser(user, "secret1", user + "@example.org"),
                members.CreateUser(user, "secret2", user + "@example.org"), members.ValidateUser(user, "secret1"), members.ValidateUser(user, "wrong1"),
                members.ChangePassword(user, "secret1", "secret2"), members.ValidateUser(user, "secret1"), members.ValidateUser(user, "secret2"));
        }
    }
}
