/*
 * Drives the birthday book end to end with xUnit facts: birthdays stored through
 * AnniversaireService, files kept by FileBlobManager, the pages under Site.Carnet and the
 * WorkerRole's daily check. Results are read back through the service's Anniversaires query and
 * through FeedTitles, which loads one user's RssAnniversaire.ashx feed. xUnit builds a new
 * CarnetTests for every fact, so each fact gets its own initialized WorkerRole and Browser. The
 * service, by contrast, comes from AnniversaireService.GetInstance. Most facts store under ids
 * from Site.Unique and then filter on that PartitionKey.
 */
using System;
using System.IO;
using System.Linq;
using System.Data.Services.Client;
using System.Net;
using System.Net.Http;
using System.ServiceModel.Syndication;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using CarnetAnniversaires.Metier;
using CarnetAnniversaires_WorkerRole;
using RssAlerts;
using Xunit;

namespace Tests
{
    /// <summary>The birthday book: its service, the alert feeds, the web app (005) and the daily worker (006).</summary>
    public class CarnetTests
    {
        private readonly AnniversaireService service = AnniversaireService.GetInstance();
        private readonly WorkerRole worker = new WorkerRole();
        private readonly Browser browser = new Browser();

        public CarnetTests()
        {
            worker.Initialize();
        }

        private static string[] FeedTitles(string userId)
        {
            byte[] feed = new HttpClient().GetByteArrayAsync(Site.Carnet + "RssAnniversaire.ashx?UserId=" + userId).Result;
            // An empty body is counted as a feed with no items rather than parsed, since XmlReader
            // cannot load empty content.
            if (feed.Length == 0)
                return new string[0];
            return SyndicationFeed.Load(XmlReader.Create(new MemoryStream(feed))).Items.Select(i => i.Title.Text).ToArray();
        }

        [Fact]
        public void BirthdaysAreStoredUnderTheirUserDateAndNamesAndARefusedOneIsNotSentAgain()
        {
            string user = Site.Unique("u");
            service.CreerAnniversaire(user, 3, 21, "Martin", "Marie", 1980, "Amis");
            service.CreerAnniversaire(user, 3, 21, "Roux", "Paul", 1975, "Travail");
            // The same user, date and names give the same RowKey, so the insert is refused as
            // already existing and surfaces as DataServiceRequestException.
            Assert.Throws<DataServiceRequestException>(() => service.CreerAnniversaire(user, 3, 21, "Roux", "Paul", 1975, "Travail"));
            // This create must succeed, which it does only if the refused entity is not submitted
            // again along with it.
            service.CreerAnniversaire(user, 4, 2, "Blanc", "Eva", 2001, "Famille");

            Anniversaire[] stored = service.Anniversaires.Where(a => a.PartitionKey == user).ToArray();
            // RowKey is month_day_nom_prenom, and rows come back in ordinal key order: '3' sorts
            // before '4', so 3_21_Martin_Marie, 3_21_Roux_Paul, 4_2_Blanc_Eva.
            Assert.Equal(new[] { "3_21_Martin_Marie", "3_21_Roux_Paul", "4_2_Blanc_Eva" }, stored.Select(a => a.RowKey));
            Assert.Equal(new object[] { "Martin", "Marie", 1980, "Amis" }, new object[] { stored[0].nom, stored[0].prenom, stored[0].annee, stored[0].categorie });
        }

        [Fact]
        public void BirthdaysCreatedFromSeveralThreadsAtOnceAreAllStored()
        {
            string user = Site.Unique("u");
            // Forty creates run eight at a time. 1 + i % 12 and 1 + i / 12 keep every date valid;
            // for example, i = 39 gives month 4, day 4. The names differ in any case.
            Parallel.For(0, 40, new ParallelOptions { MaxDegreeOfParallelism = 8 }, i =>
                AnniversaireService.GetInstance().CreerAnniversaire(user, 1 + i % 12, 1 + i / 12, "Nom" + i, "Prenom", 1990, "Amis"));
            Assert.Equal(40, service.Anniversaires.Where(a => a.PartitionKey == user).ToArray().Length);
        }

        [Fact]
        public void FilesArePutReadAndDeletedInTheDefaultContainer()
        {
            string name = Site.Unique("file");
            Assert.True(FileBlobManager.PutFileInBlob(Encoding.UTF8.GetBytes("bonjour"), name));
            // A second put under an existing name returns false, and the read below checks that
            // the first content is kept.
            Assert.False(FileBlobManager.PutFileInBlob(Encoding.UTF8.GetBytes("encore"), name));
            Assert.Equal("bonjour", new StreamReader(FileBlobManager.GetFileInBlob(name)).ReadToEnd());
            Assert.Contains(name, FileBlobManager.getListFiles());

            Assert.True(FileBlobManager.DeleteFileInBlob(name));
            Assert.Null(FileBlobManager.GetFileInBlob(name));
        }

        [Fact]
        public void TheCreatePageStoresTheBirthdayAndTheHomePageAlertsItsUser()
        {
            // Every stored birthday, for all users, is removed before the pages are visited.
            foreach (Anniversaire stored in service.Anniversaires.ToList())
                service.DeleteObject(stored);
            service.SaveChanges();
            browser.Get(Site.Carnet);
            Assert.Equal(HttpStatusCode.OK, browser.Status);

            browser.Get(Site.Carnet + "Creer.aspx");
            DateTime clicked = DateTime.UtcNow;
            browser.Post(null, "ctl00$ContentPlaceHolder1$CreerAnniversaireButton", "Créer");
            Assert.Equal(HttpStatusCode.OK, browser.Status);
            Anniversaire created = service.Anniversaires.Where(a => a.PartitionKey == "jdupont" && a.RowKey == "12_24_Dupont_Jean").ToList().Single();
            // Timestamp is set when the entity is stored, so it cannot be earlier than the UTC
            // time taken just before the post.
            Assert.True(created.Timestamp >= clicked);

            // Counting titles before and after the home page visit shows that the visit adds
            // exactly one alert, whatever the feed held earlier.
            int before = FeedTitles("jdupont").Length;
            browser.Get(Site.Carnet);
            string[] titles = FeedTitles("jdupont");
            Assert.Equal(before + 1, titles.Length);
            Assert.Equal("Anniversaire de Jean Dupont le 12_24", titles.Last());
        }

        [Fact]
        public void TheDailyCheckAlertsTheUsersOfTodaysBirthdaysOnly()
        {
            string today = Site.Unique("today"), other = Site.Unique("other");
            service.CreerAnniversaire(today, DateTime.Today.Month, DateTime.Today.Day, "Leroy", "Anne", 1990, "Famille");
            service.CreerAnniversaire(other, DateTime.Today.AddDays(1).Month, DateTime.Today.AddDays(1).Day, "Petit", "Luc", 1990, "Famille");

            // The first check is due, and a second check made right after it is not.
            Assert.True(worker.EstAEcheance());
            Assert.False(worker.EstAEcheance());
            worker.VerifierAnniversaires();
            // Alerts are popped and handled until PopAlerte returns null, so every alert queued by
            // the check is processed.
            for (Alerte alerte = worker.PopAlerte(); alerte != null; alerte = worker.PopAlerte())
                worker.TraiterAlerte(alerte);

            // Only today's birthday gives an alert, titled with prenom, nom and month_day; on
            // March 5 it would be "Anniversaire de Anne Leroy le 3_5". Tomorrow's user gets no
            // feed items.
            Assert.Equal(new[] { "Anniversaire de Anne Leroy le " + DateTime.Today.Month + "_" + DateTime.Today.Day }, FeedTitles(today));
            Assert.Empty(FeedTitles(other));
        }
    }
}
