/*
 * Runs a worker loop that wakes every ten minutes and asks EstAEcheance whether a birthday check
 * is due, running VerifierAnniversaires if so. It then pulls alerts with PopAlerte and hands each
 * to TraiterAlerte until PopAlerte returns null. Alerte pairs an Anniversaire with a message.
 */
using System.Diagnostics;
using System.Threading;

using Microsoft.ServiceHosting.ServiceRuntime;
using CarnetAnniversaires.Metier;

namespace CarnetAnniversaires_WorkerRole
{
    public class Alerte
    {
        public Alerte()
        {
        }

        public Anniversaire Anniversaire { get; set; }
        public string Message { get; set; }
    }

    public partial class WorkerRole : RoleEntryPoint
    {

        public override void Start()
        {
            RoleManager.WriteToLog("Information", "Worker Process entry point called");

            // Start never returns normally, so all of the role's work happens inside this loop,
            // and an exception from any called method ends it.
            while (true)
            {
                // Block the run loop for 10 minutes between checks.
                Thread.Sleep(600000);


                RoleManager.WriteToLog("Information", "Vérifie si à échéance");
                if (EstAEcheance())
                {
                    RoleManager.WriteToLog("Information", "On est à échéance");
                    VerifierAnniversaires();
                    RoleManager.WriteToLog("Information", "Anniversaires vérifiés");

                }
                // Alerts are handled one at a time, and a null from PopAlerte is the only way out
                // of this loop.
                while (true)
                {
                    RoleManager.WriteToLog("Information", "Pop Alerte");
                    Alerte alerte = PopAlerte();
                    if(alerte != null)
                    {
                        RoleManager.WriteToLog("Information", "Nouvelle Alerte");                            
                        TraiterAlerte(alerte);
                    }
                    else { break; }
                }            
                    
                RoleManager.WriteToLog("Information", "Working");
            }
        }

        /// <summary>
        /// Reports healthy whatever state the loop is in.
        /// </summary>
        public override RoleStatus GetHealthStatus()
        {
            // Indicate a healthy role.
            return RoleStatus.Healthy;
        }
    }
}
