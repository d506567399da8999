using System;
using System.Collections.Generic;
using System.Linq;

using CarnetAnniversaires.Metier;
using Microsoft.ServiceHosting.ServiceRuntime;
using RssAlerts;

namespace CarnetAnniversaires_WorkerRole
{
    public partial class WorkerRole
    {
        private readonly Queue<Alerte> alertes = new Queue<Alerte>();
        private DateTime derniereVerification = DateTime.MinValue;

        public override bool Initialize()
        {
            FileBlobManager.Init();
            FileBlobManager.DefaultContainerName = RoleManager.GetConfigurationSetting("AlertContainerName");
            return base.Initialize();
        }

        /// <summary>
        /// Due on the first pass of each day.
        /// </summary>
        public bool EstAEcheance()
        {
            if (derniereVerification == DateTime.Today)
                return false;
            derniereVerification = DateTime.Today;
            return true;
        }

        /// <summary>
        /// Queues one alert for each birthday stored, by any user, on today's month and day.
        /// </summary>
        public void VerifierAnniversaires()
        {
            // The start of an Anniversaire's row key, then '_' and the names; '`' is the character
            // after '_'.
            string aujourdhui = Anniversaire.GetRowKeyFromMoisEtJour(DateTime.Today.Month, DateTime.Today.Day);
            var anniversaires = from a in AnniversaireService.GetInstance().Anniversaires
                                where a.RowKey.CompareTo(aujourdhui + "_") >= 0 && a.RowKey.CompareTo(aujourdhui + "`") < 0
                                select a;
            foreach (Anniversaire anniv in anniversaires)
            {
                alertes.Enqueue(new Alerte { Anniversaire = anniv, Message = "c'est l'anniversaire de " + anniv.prenom + " " + anniv.nom });
            }
        }

        /// <summary>
        /// The next alert, or null when none is left.
        /// </summary>
        public Alerte PopAlerte()
        {
            return alertes.Count > 0 ? alertes.Dequeue() : null;
        }

        /// <summary>
        /// Writes the alert into the feed of the user who stored the birthday.
        /// </summary>
        public void TraiterAlerte(Alerte alerte)
        {
            RssAnniversaire.AddAlert(alerte.Anniversaire, alerte.Message);
        }
    }
}
