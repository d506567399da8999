/*
 * Reads and writes restaurants, their menu elements and the prices recorded for those elements,
 * using one table storage context across three tables. Restaurant lookups filter PartitionKey by
 * ranges built from the city name, which is why creation refuses cities containing "_". Creating a
 * restaurant first looks for one with the same name in the same city and returns it if found.
 * Otherwise it saves the new one and then adds seven sample elements tied to its uniqueId. Element
 * and price queries filter PartitionKey by the restaurant id and element id, and averages are
 * computed in memory; creation failures are logged through RoleManager and reported as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Services.Client;
using Microsoft.Samples.ServiceHosting.StorageClient;
using System.Data.Services.Common;
using BusinessLogic.Tools;
using Microsoft.ServiceHosting.ServiceRuntime;

namespace EvvoMex.Solnevel.Business.Table
{
    /// <summary>
    /// One instance holds change tracking for all three tables, so calls on the same instance share
    /// pending adds and attached entities.
    /// </summary>
    public class RestoService : TableStorageDataServiceContext
    {
        public RestoService(StorageAccountInfo accountInfo, RetryPolicy in_policy)
            :base(accountInfo)
        {
            RetryPolicy = in_policy;
        }
        
        /// <summary>
        /// We create our own table in C#. The entry point needs to be
        /// a property of type IQueryable
        /// </summary>
        
        public const string ANONYMOUS = "ANONYMOUS";

        /// <summary>
        /// The string given to CreateQuery must match the entity set name used by AddObject and
        /// AttachTo below ("Restos"), or reads and writes would address different tables.
        /// </summary>
        public IQueryable<Resto> Restos
        {
            get
            {
                return this.CreateQuery<Resto>("Restos");
            }
        }
        
        public IQueryable<Element> Elements
        {
            get
            {
                return this.CreateQuery<Element>("Elements");
            }
        }

        /// <summary>
        /// The property has the same name as the entity type, so inside the queries below
        /// DetailPrix refers to this property.
        /// </summary>
        public IQueryable<DetailPrix> DetailPrix
        {
            get
            {
                return this.CreateQuery<DetailPrix>("DetailPrix");
            }
        }

        #region Resto CRUD

        /// <summary>
        /// Restaurants created here carry ANONYMOUS as creator id, the same constant used as
        /// creator for every element and price this class creates.
        /// </summary>
        public Resto CreerRestoAnonyme(string in_nom, int in_dep, string in_ville)
        {
            return CreerRestoPar(ANONYMOUS, in_nom, in_dep, in_ville);
        }

        public Resto CreerRestoPar(string in_idCreator, string in_nom, int in_dep, string in_ville)
        {
            // The département must be 1 to 99; for example 0 or 100 is logged and null is returned
            // without touching storage.
            if (in_dep < 1 || in_dep >= 100)
            {
                RoleManager.WriteToLog("Information", "RestoService, CreerRestoPar : Valeur incorrecte pour département");
                return null;
            }
            else if (in_ville.Contains("_"))
            {
                // The lookups in this class bound PartitionKey by the city followed by "_", so a
                // city that itself contains "_" is refused; in_ville must not be null since
                // Contains runs before the try.
                RoleManager.WriteToLog("Information", "RestoService, CreerRestoPar : La ville ne peut pas contenir de _");
                return null;
            }
            else
            {
                Resto createdResto = null;
                try
                {
                    // The postal code argument is the département times 1000, e.g. département 75
                    // gives 75000.
                    createdResto = new Resto(in_idCreator, in_nom, in_dep * 1000, in_ville);

                    // The duplicate check runs before the add: a restaurant with the same name in
                    // the same city is returned instead, and no sample elements are added for it.
                    Resto dejaExistant = GetRestoParNomEtVille(in_nom, in_ville);

                    if (dejaExistant != null)
                    {
                        RoleManager.WriteToLog("Warning", "RestoService, CreerRestoPar : le resto existe déjà - " + in_nom + " dans la ville  de " + in_ville);
                        return dejaExistant;
                    }

                    AddObject("Restos", createdResto);
                    // Sample elements are created only after this insert succeeds, since they
                    // reference the restaurant's uniqueId.
                    SaveChanges();

                    // Each sample is saved by its own CreerElement call, whose errors are caught
                    // there, so a failed sample does not make this method return null.
                    CreerEchantillons(createdResto);

                    return createdResto;
                }
                catch (DataServiceRequestException)
                {
                    // Not tracked any more, so the next save on this context does not send it again
                    Detach(createdResto);
                    RoleManager.WriteToLog("Information", "RestoService, CreerResto : Entry already exists !");
                    return null;
                }
                catch (InvalidOperationException)
                {
                    // AddObject throws this when the same entity is already tracked by the
                    // context; the restaurant is then reported as not created.
                    RoleManager.WriteToLog("Information", "RestoService, CreerResto : Pb d'implémentation !");
                    return null;
                }
            }
        }

        public Resto CreerRestoPar(string in_idCreator, 
                                   string in_nom, 
                                   string in_adr1, 
                                   string in_adr2, 
                                   int in_codePostal, 
                                   string in_ville, 
                                   string in_siteWeb, 
                                   string in_tel)
        {
            // Accepts 1 to 99999 inclusive; the département is derived from the code below instead
            // of being passed in.
            if (in_codePostal < 1 || in_codePostal >= 100000)
            {
                RoleManager.WriteToLog("Information", "RestoService, CreerRestoPar : Le code postal est incorrect");
                return null;
            }
            else if (in_ville.Contains("_"))
            {
                RoleManager.WriteToLog("Information", "RestoService, CreerRestoPar : La ville ne peut pas contenir de _");
                return null;
            }
            else
            {
                int dep;
                // Codes below 10000 have four or fewer digits, so the first digit is taken: 6000
                // gives "6", then "06", parsed as 6. Five-digit codes use two digits: 75011 gives
                // 75. The leading "0" does not change the parsed number.
                if (in_codePostal < 10000)
                {
                    dep = Int32.Parse("0" + in_codePostal.ToString().Substring(0, 1));
                }
                else
                {
                    dep = Int32.Parse(in_codePostal.ToString().Substring(0, 2));
                }


                Resto createdResto = null;
                try
                {
                    // Unlike the other overload, the full postal code is passed to the
                    // constructor, and dep is then overwritten with the derived value.
                    createdResto = new Resto(in_idCreator, in_nom, in_codePostal, in_ville);
                    createdResto.site = in_siteWeb;
                    createdResto.adr1 = in_adr1;
                    createdResto.adr2 = in_adr2;
                    createdResto.tel = in_tel;
                    createdResto.dep = dep;

                    // Same name-and-city duplicate check as the other overload; address, site and
                    // phone are not compared.
                    Resto dejaExistant = GetRestoParNomEtVille(in_nom, in_ville);

                    if (dejaExistant != null)
                    {
                        RoleManager.WriteToLog("Warning", "RestoService, CreerRestoPar : le resto existe déjà - " + in_nom + " dans la ville  de " + in_ville);
                        return dejaExistant;
                    }

                    AddObject("Restos", createdResto);
                    SaveChanges();

                    CreerEchantillons(createdResto);

                    return createdResto;
                }
                catch (DataServiceRequestException)
                {
                    // Not tracked any more, so the next save on this context does not send it again
                    Detach(createdResto);
                    RoleManager.WriteToLog("Information", "RestoService, CreerResto : Entry already exists !");
                    return null;
                }
                catch (InvalidOperationException)
                {
                    RoleManager.WriteToLog("Information", "RestoService, CreerResto : Pb d'implémentation !");
                    return null;
                }
            }
        }

        /// <summary>
        /// The upper bound "_{" is wider than the "_:" used by the name lookups: '{' follows 'z' in
        /// ASCII, so for "Lyon" any key from "Lyon_0" up to but excluding "Lyon_{" matches. Rows
        /// are sorted by nom in memory, and the request runs again on each enumeration.
        /// </summary>
        public IEnumerable<Resto> RechercherRestosParVille(string in_ville)
        {
            var result = (from r in Restos
                          where r.PartitionKey.CompareTo(in_ville.RemoveAccentuation() + "_0") >= 0 
                                && r.PartitionKey.CompareTo(in_ville.RemoveAccentuation() + "_{") < 0
                          select r).AsEnumerable().OrderBy(r => r.nom);
            

            return result;
        }

        /// <summary>
        /// Prefix search: for "Par", keys from "Par" up to but excluding "Par{" match. Whole rows
        /// are fetched, then their ville values are sorted and duplicates removed in memory.
        /// </summary>
        public string[] RechercherVillesDemarrantPar(string in_villePrefix)
        {
            var result = (from r in Restos
                          where r.PartitionKey.CompareTo(in_villePrefix.RemoveAccentuation()) >= 0 && r.PartitionKey.CompareTo(in_villePrefix.RemoveAccentuation() + "{") < 0
                          select r).AsEnumerable().OrderBy(v => v.ville).Select(v => v.ville).Distinct();

            return result.ToArray();
        }

        /// <summary>
        /// Returns the first restaurant whose key lies between city+"_0" and city+"_:" and whose
        /// name equals in_nom once both pass through RemoveAccentuation; Equals here is
        /// case-sensitive. Returns null when nothing matches or the query throws
        /// InvalidOperationException.
        /// </summary>
        public Resto GetRestoParNomEtVille(string in_nom, string in_ville)
        {
            Resto result = null;

            try
            {
                 result = (from r in Restos
                          where r.PartitionKey.CompareTo(in_ville.RemoveAccentuation() + "_0") >= 0
                                && r.PartitionKey.CompareTo(in_ville.RemoveAccentuation() + "_:") < 0 // Lexicograph : '_' < '0' and '9' < ':'
                          select r).AsEnumerable()
                          .Where(r => r.nom.RemoveAccentuation().Equals(in_nom.RemoveAccentuation()))
                          .FirstOrDefault();
            }
            catch (InvalidOperationException)
            {
                RoleManager.WriteToLog("Information", "RestoService, GetRestoParNomEtVille : Pas de restaurant nommé " + in_nom + " pour la ville " + in_ville);
                result = null;
            }

            return result;
        }

        public IEnumerable<Resto> GetRestosParNomEtVille(string in_nom, string in_ville)
        {
            IEnumerable<Resto> results = null;

            try
            {
                // The sequence is deferred: the request runs when the caller enumerates it, so
                // errors raised then reach the caller instead of this catch.
                results = (from r in Restos
                           where r.PartitionKey.CompareTo(in_ville.RemoveAccentuation() + "_0") >= 0
                                 && r.PartitionKey.CompareTo(in_ville.RemoveAccentuation() + "_:") < 0 // Lexicograph : '_' < '0' and '9' < ':'
                           select r).AsEnumerable()
                           .Where(r => r.nom.RemoveAccentuation().Equals(in_nom.RemoveAccentuation()));
            }
            catch (InvalidOperationException)
            {
                RoleManager.WriteToLog("Information", "RestoService, GetRestoParNomEtVille : Pas de restaurant nommé " + in_nom + " pour la ville " + in_ville);
                results = null;
            }

            return results;
        }

        public Resto GetRestoByUniqueId(string in_uniqueID)
        {
            // Resto's helpers split the unique id into PartitionKey and RowKey, so the query
            // addresses a single entity; ToList runs it immediately.
            var results = (from r in Restos
                           where r.PartitionKey.Equals(Resto.ExtractPartitionKeyFromRestoUniqueId(in_uniqueID))
                                 & r.RowKey.Equals(Resto.ExtractRowKeyFromRestoUniqueId(in_uniqueID))
                           select r).ToList();

            // No result gives null and one gives that restaurant; more than one gives the first,
            // after a warning.
            switch (results.Count())
            {
                case 0:
                    return null;
                case 1:
                    return results.FirstOrDefault();
                default:
                    // Shouldn't be possible and indicates a failure in our logic, however we just return the first one if any
                    RoleManager.WriteToLog("Warning", "RestoService, GetRestoByUniqueId : Several restaurants with same unique id " + in_uniqueID);
                    return results.FirstOrDefault();
            }
            
        }


        #endregion


        #region Element CRUD

        public Element CreerElement(string in_restoId, string in_element, string in_categorie, string in_description)
        {
            Element createdElement = null;
            try
            {
                // The creator is always ANONYMOUS. Callers such as CreerEchantillons pass the
                // restaurant's uniqueId, the value the element lookups compare with PartitionKey.
                createdElement = new Element(in_restoId, in_element, ANONYMOUS, in_categorie, in_description);

                AddObject("Elements", createdElement);
                SaveChanges();

                return createdElement;
            }
            catch (DataServiceRequestException)
            {
                // Detaching removes the failed insert from tracking, so a later SaveChanges on
                // this context does not send it again.
                Detach(createdElement);
                RoleManager.WriteToLog("Information", "RestoService, CreerElement : Entry already exists !");
                return null;
            }
            catch (InvalidOperationException)
            {
                RoleManager.WriteToLog("Information", "RestoService, CreerElement : Pb d'implémentation !");
                return null;
            }
        }

        /// <summary>
        /// Récupère l'élément par son nom et le resto auquel il appartient
        /// </summary>
        /// <param name="in_restoUniqueId"></param>
        /// <param name="elementName"></param>
        /// <returns></returns>
        public Element GetElementParNomEtResto(string in_restoUniqueId, string elementName)
        {
            // Both conditions must hold. The query runs through ProcessElementQuery, and the first
            // match or null is returned.
            var result = from e in Elements
                           where e.PartitionKey == in_restoUniqueId 
                           & e.Title == elementName
                           select e;

            return result == null? null : ProcessElementQuery(result).FirstOrDefault();
        }

        public IEnumerable<Element> RechercherElementsPourResto(string in_restoId)
        {
            // Deferred query without the ProcessElementQuery wrapper used above; it runs each time
            // it is enumerated.
            var result = from e in Elements
                         where e.PartitionKey == in_restoId
                         select e;

            return result;
        }

        #endregion

        #region Prix CRUD

        public DetailPrix AjouterPrix(string in_elementID, double in_prix)
        {
            DetailPrix createdPrix = null;
            try
            {
                // Each call adds a new DetailPrix entity and updates nothing existing; the
                // latest-price and average lookups read all entities for the element id.
                createdPrix = new DetailPrix(in_elementID, in_prix, ANONYMOUS);

                AddObject("DetailPrix", createdPrix);
                SaveChanges();

                return createdPrix;
            }
            catch (DataServiceRequestException)
            {
                Detach(createdPrix);
                RoleManager.WriteToLog("Information", "RestoService, CreerElement : Entry already exists !");
                return null;
            }
            catch (InvalidOperationException)
            {
                RoleManager.WriteToLog("Information", "RestoService, CreerElement : Pb d'implémentation !");
                return null;
            }
        }

        public IEnumerable<DetailPrix> RechercherPrixPourElement(string in_elementId)
        {
            var result = from e in DetailPrix
                         where e.PartitionKey == in_elementId
                         select e;

            return result;
        }

        public DetailPrix RechercherDernierPrixPourElement(string in_elementId)
        {
            var result = from e in DetailPrix
                         where e.PartitionKey == in_elementId
                         select e;

            // Takes the last entity in the order the table service returns them, which is
            // ascending RowKey within the partition.
            return result.AsEnumerable().LastOrDefault();
        }

        public double RechercherPrixMoyenPourElement(string in_elementId)
        {
            var result = from e in DetailPrix
                         where e.PartitionKey == in_elementId
                         select e;

            // Count and Average each enumerate the query, so the request is sent twice. With no
            // prices the result is 0; prices 10 and 14 give 12.
            if (result.AsEnumerable().Count() > 0)
            {
                return result.AsEnumerable().Average(prix => prix.prix);
            }
            else
                return 0;
        }

        /// <summary>
        /// Averages the per-element averages of every element with this Title, whatever its
        /// restaurant, and skips elements whose average is 0. Example: averages 12, 0 and 8 give
        /// (12 + 8) / 2 = 10. When all averages are 0, or no element has this Title, the result is
        /// 0.
        /// </summary>
        public double RechercherPrixMoyenPourElementDuTitre(string titre)
        {
            var elements = from e in Elements
                           where e.Title == titre
                           select e;
            double sommePrixMoyens = 0;
            int count = 0;

            foreach (Element element in elements)
            {
                // Each element costs two more requests, keyed by GetElementID().
                double prixMoyen = RechercherPrixMoyenPourElement(element.GetElementID());

                if (prixMoyen != 0)
                {
                    sommePrixMoyens += prixMoyen;
                    count++;
                }
            }

            if (count > 0)
                sommePrixMoyens /= count;

            return sommePrixMoyens;
        }

        #endregion


        public void SupprimerResto(Resto resto)
        {
            // The "*" ETag makes the delete independent of the entity's current version. AttachTo
            // throws InvalidOperationException if this context already tracks the entity. Only the
            // restaurant row is deleted; its elements and prices stay in their tables.
            AttachTo("Restos", resto, "*");
            DeleteObject(resto);
            SaveChanges();
        }

        public void SupprimerElement(Element element)
        {
            // Same unconditional delete as SupprimerResto; the element's prices are not removed.
            AttachTo("Elements", element, "*");
            DeleteObject(element);
            SaveChanges();
        }

        public void SupprimerDetailPrix(DetailPrix prix)
        {
            AttachTo("DetailPrix", prix, "*");
            DeleteObject(prix);
            SaveChanges();
        }

        public IEnumerable<Element> ProcessElementQuery(IQueryable<Element> resultset)
        {
            // The as cast expects a query built by this context's CreateQuery;
            // ExecuteAllWithRetries then executes it through the storage client wrapper and
            // returns its results.
            var query = new TableStorageDataServiceQuery<Element>(resultset as DataServiceQuery<Element>);
            return query.ExecuteAllWithRetries();
        }


        /// <summary>
        /// Création d'exemples servant à faciliter les tests
        /// </summary>
        /// <param name="r"></param>
        private void CreerEchantillons(Resto r)
        {
            // Seven sample elements in three categories (Menu, Plat du jour, Boisson). Each is
            // saved with its own SaveChanges through CreerElement, so one failure does not stop
            // the rest.
            CreerElement(r.uniqueId, "Menu enfant", "Menu", "Menu pour les enfants");
            CreerElement(r.uniqueId, "Menu midi entree plat ou plat dessert", "Menu", "Menu midi leger comprenant entree plat ou plat dessert");
            CreerElement(r.uniqueId, "Menu midi entre plat dessert", "Menu", "Menu midi comprenant entree plat et dessert");
            CreerElement(r.uniqueId, "Plat du jour 1", "Plat du jour", "Plat du jour d'un certain montant");
            CreerElement(r.uniqueId, "Plat du jour 2", "Plat du jour", "Plat du jour d'un certain autre montant");

            CreerElement(r.uniqueId, "Coca-cola", "Boisson", "Coca cola en bouteille 33cl");
            CreerElement(r.uniqueId, "Cafe expresso", "Boisson", "Cafe expresso");
        }

    }
}
