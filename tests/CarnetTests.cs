using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.ServiceModel.Syndication;
using System.Text;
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
            if (feed.Length == 0)
                return new string[0];
            return SyndicationFeed.Load(XmlReader.Create(new MemoryStream(feed))).Items.Select(i => i.Title.Text).ToArray();
        }

        [Fact]
        public void ABirthdayIsStoredUnderItsUserAndDate()
        {
            string user = Site.Unique("u");
            service.CreerAnniversaire(user, 3, 21, "Martin", "Marie", 1980, "Amis");

            Anniversaire stored = service.Anniversaires.Where(a => a.PartitionKey == user).ToList().Single();
            Assert.Equal(new object[] { "3_21", "Martin", "Marie", 1980, "Amis" }, new object[] { stored.RowKey, stored.nom, stored.prenom, stored.annee, stored.categorie });
        }

        [Fact]
        public void FilesArePutReadAndDeletedInTheDefaultContainer()
        {
            string name = Site.Unique("file");
            Assert.True(FileBlobManager.PutFileInBlob(Encoding.UTF8.GetBytes("bonjour"), name));
            Assert.False(FileBlobManager.PutFileInBlob(Encoding.UTF8.GetBytes("encore"), name));
            Assert.Equal("bonjour", new StreamReader(FileBlobManager.GetFileInBlob(name)).ReadToEnd());
            Assert.Contains(name, FileBlobManager.getListFiles());

            Assert.True(FileBlobManager.DeleteFileInBlob(name));
            Assert.Null(FileBlobManager.GetFileInBlob(name));
        }

        [Fact]
        public void TheCreatePageStoresTheBirthdayAndTheHomePageAlertsItsUser()
        {
            browser.Get(Site.Carnet + "Creer.aspx");
            DateTime clicked = DateTime.UtcNow;
            browser.Post(null, "ctl00$ContentPlaceHolder1$CreerAnniversaireButton", "Créer");
            Assert.Equal(HttpStatusCode.OK, browser.Status);
            Anniversaire created = service.Anniversaires.Where(a => a.PartitionKey == "jdupont" && a.RowKey == "12_24").ToList().Single();
            Assert.True(created.Timestamp >= clicked);

            Anniversaire first = service.Anniversaires.First();
            int before = FeedTitles(first.PartitionKey).Length;
            browser.Get(Site.Carnet);
            string[] titles = FeedTitles(first.PartitionKey);
            Assert.Equal(before + 1, titles.Length);
            Assert.Equal("Anniversaire de " + first.prenom + " " + first.nom + " le " + first.RowKey, titles.Last());
        }

        [Fact]
        public void TheDailyCheckAlertsTheUsersOfTodaysBirthdaysOnly()
        {
            string today = Site.Unique("today"), other = Site.Unique("other");
            service.CreerAnniversaire(today, DateTime.Today.Month, DateTime.Today.Day, "Leroy", "Anne", 1990, "Famille");
            service.CreerAnniversaire(other, DateTime.Today.AddDays(1).Month, DateTime.Today.AddDays(1).Day, "Petit", "Luc", 1990, "Famille");

            Assert.True(worker.EstAEcheance());
            Assert.False(worker.EstAEcheance());
            worker.VerifierAnniversaires();
            for (Alerte alerte = worker.PopAlerte(); alerte != null; alerte = worker.PopAlerte())
                worker.TraiterAlerte(alerte);

            Assert.Equal(new[] { "Anniversaire de Anne Leroy le " + DateTime.Today.Month + "_" + DateTime.Today.Day }, FeedTitles(today));
            Assert.Empty(FeedTitles(other));
        }
    }
}
