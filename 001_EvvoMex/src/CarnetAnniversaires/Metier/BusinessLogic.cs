using System;
using System.Data.Services.Client;
using System.Linq;
using Microsoft.Samples.ServiceHosting.StorageClient;

namespace CarnetAnniversaires.Metier
{
    /// <summary>
    /// Represents a row in the Anniversaires table. It needs to sub-class from TableStorageEntity.
    /// </summary>
    public class Anniversaire : TableStorageEntity
    {
        /// <summary>
        /// Initializes a new instance of the Anniversaire class. Initializes Partition Key and Row Key
        /// </summary>
        public Anniversaire()
        {
            //The Initial PartitionKey/RowKey, only used to specify "Not Null" values
            this.PartitionKey = "EMPTY";
            this.RowKey = "EMPTY";
        }

        /// <summary>
        /// Initializes a new instance of the Anniversaire class.
        /// </summary>
        /// <param name="in_userId">user identifier of the person that added this bday</param>
        /// <param name="in_mois">Mois of the bday</param>
        /// <param name="in_jour">jour of the bday</param>
        /// <param name="in_nom">nom of the person whose bday it is</param>
        /// <param name="in_prenom">prenom of the person whose bday it is</param>
        public Anniversaire(string in_userId, int in_mois, int in_jour, string in_nom, string in_prenom)
        {
            // Partitioning by user keeps each user's birthdays together, so a query filtered on
            // PartitionKey returns just that user's book.
            this.PartitionKey = in_userId;
            // The row key starts with the date and ends with the names, so two people sharing a
            // birthday under the same user get rows of their own.
            this.RowKey = GetRowKeyFromMoisEtJour(in_mois, in_jour) + "_" + in_nom + "_" + in_prenom;
            this.nom = in_nom;
            this.prenom = in_prenom;
        }

        /// <summary>
        /// Determines the Mois component of the Row Key
        /// </summary>
        /// <param name="in_rowKey">A Row Key</param>
        /// <returns>The Mois</returns>
        public static string GetMoisFromRowKey(string in_rowKey)
        {
            // Assumes a key built by GetRowKeyFromMoisEtJour. The placeholder "EMPTY" has no
            // underscore, so reading the Jour from it throws IndexOutOfRangeException.
            return in_rowKey.Split('_')[0];
        }

        /// <summary>
        /// Determines the Jour component of the Row Key
        /// </summary>
        /// <param name="in_rowKey">A Row Key</param>
        /// <returns>The Jour</returns>
        public static string GetJourFromRowKey(string in_rowKey)
        {
            return in_rowKey.Split('_')[1];
        }

        /// <summary>
        /// Create a Row key from a jour and a month
        /// </summary>
        /// <param name="in_mois">Mois</param>
        /// <param name="in_jour">Jour</param>
        /// <returns>A Row Key</returns>
        public static string GetRowKeyFromMoisEtJour(int in_mois, int in_jour)
        {
            // Unpadded, so keys sort as strings rather than by date: "10_1" sorts before "2_1".
            return string.Format("{0}_{1}", in_mois, in_jour);
        }

        public string nom { get; set; }
        public string prenom { get; set; }
        public int annee { get; set; }
        public string categorie { get; set; }
    }

    /// <summary>
    /// Provides instances of the AnniversaireService class. Note that this is a singleton
    /// </summary>
    public class AnniversaireService : TableStorageDataServiceContext
    {
        //The singleton instance, one per thread: a DataServiceContext is not thread-safe
        [ThreadStatic]
        private static AnniversaireService singleton = null;

        /// <summary>
        /// Provides an instance of the AnniversaireService, initialized and stuff. This an exercise for the reader to figure out why this is called singleton.
        /// </summary>
        /// <returns>An instance of the AnniversaireService class. Always returns the same instance to the same thread because we have to be economical and stuff.</returns>
        public static AnniversaireService GetInstance()
        {
            if (null == singleton)
            {
                StorageAccountInfo accountInfo = StorageAccountInfo.GetAccountInfoFromConfiguration("TableStorageEndpoint");

                //Create the instance, then initialize it
                singleton = new AnniversaireService(accountInfo);
                // Runs before the instance is returned, so the table exists before the first query
                // or insert.
                singleton.Initialize();
            }

            return singleton;
        }

        /// <summary>
        /// Initializes a new instance of the AnniversaireService.
        /// </summary>
        /// <param name="accountInfo">Account information for your Windows Azure account.</param>
        public AnniversaireService(StorageAccountInfo accountInfo)
            : base(accountInfo)
        {
        }

        /// <summary>
        /// IQueryable of type anniversaire. Maps to the "Anniversaires" table, too.
        /// </summary>
        public IQueryable<Anniversaire> Anniversaires
        {
            get
            {
                // The set name must match the table created from the model and the name used in
                // AddObject.
                return this.CreateQuery<Anniversaire>("Anniversaires");
            }
        }

        /// <summary>
        /// Creates a new anniversaire, adds it to the table storage service and commits the changes
        /// </summary>
        /// <param name="in_userId">identifier for the user adding this bithday</param>
        /// <param name="in_mois">Mois of the person whose bday it is</param>
        /// <param name="in_jour">Jour of the person whose bday it is</param>
        /// <param name="in_nom">Nom of the person whose bday it is</param>
        /// <param name="in_prenom">Prenom of the person whose bday it is</param>
        /// <param name="in_annee">optional : if you want to include the year of birth of the person</param>
        /// <param name="in_categorie">optional : if you want to categorize the birthday (pro, perso, etc)</param>
        public Anniversaire CreerAnniversaire(
            string in_userId,
            int in_mois,
            int in_jour,
            string in_nom,
            string in_prenom,
            int in_annee, string in_categorie)
        {
            // Create new source and set its properties
            Anniversaire source
                = new Anniversaire(in_userId, in_mois, in_jour, in_nom, in_prenom);

            // Left at 0 when no year is given, because annee is a non-nullable int.
            source.annee = in_annee;
            source.categorie = in_categorie;

            //Add to source collection
            this.AddObject("Anniversaires", source);

            //Save Changes; a refused birthday is not sent again by the next save
            try
            {
                SaveChanges();
            }
            catch (DataServiceRequestException)
            {
                Detach(source);
                throw;
            }

            return source;
        }

        /// <summary>
        /// Initializes the storage service for table storage. 
        /// </summary>
        public void Initialize()
        {
            // Up to 3 retries, one second apart, for every request this context sends, including
            // the SaveChanges in CreerAnniversaire.
            this.RetryPolicy = RetryPolicies.RetryN(3, TimeSpan.FromSeconds(1));

            // storage account information based on Configuration setting
            StorageAccountInfo accountInfo
                = StorageAccountInfo.GetAccountInfoFromConfiguration("TableStorageEndpoint");

            //Create the tables
            TableStorage.CreateTablesFromModel(typeof(AnniversaireService), accountInfo);
        }
    }
}
