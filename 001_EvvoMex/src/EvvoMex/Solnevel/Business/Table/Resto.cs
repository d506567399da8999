/*
 * A table-storage entity for a restaurant. The full constructor builds the partition key from the
 * city, passed through StringHelper.RemoveAccentuation, and from the postal code. It builds the
 * row key from the creation time's ticks. A unique id joins the two keys with underscores. Static
 * helpers rebuild that id from an entity or split it back into partition and row keys, so a caller
 * that holds only the id can find the entity.
 */
using System;
using Microsoft.Samples.ServiceHosting.StorageClient;
using System.Security.Cryptography;

namespace EvvoMex.Solnevel.Business.Table
{
	public class Resto : TableStorageEntity
	{
		// PartitionKey = ville_codepostal, RowKey = ticks de la date de création

		private string _nom;
		public string nom
		{
			get { return _nom; }
			set { _nom = value; }
		}

		private string _adr1;
		public string adr1
		{
			get { return _adr1; }
			set { _adr1 = value; }
		}

		private string _adr2;
		public string adr2
		{
			get { return _adr2; }
			set { _adr2 = value; }
		}

		private int _dep;
		public int dep
		{
			get { return _dep; }
			set { _dep = value; }
		}

		private int _codepostal;
		public int codepostal
		{
			get { return _codepostal; }
			set { _codepostal = value; }
		}

		private string _ville;
		public string ville
		{
			get { return _ville; }
			set { _ville = value; }
		}

		private string _site;
		public string site
		{
			get { return _site; }
			set { _site = value; }
		}

		private string _tel;
		public string tel
		{
			get { return _tel; }
			set { _tel = value; }
		}

		private string _idCreator;
		public string idCreator
		{
			get { return _idCreator; }
			set { _idCreator = value; }
		}

		private Element[] _elements;
		public Element[] elements
		{
			get { return _elements; }
			set { _elements = value; }
		}

		private string _uniqueId;
		public string uniqueId
		{
			get { return _uniqueId; }
			set { _uniqueId = value; }
		}

		public Resto() { }	// constructeur 'vide' nécessaire pour le bon fonctionnement de la librairie StorageClient
		
		/// <summary>
		/// constructeur à utiliser
		/// </summary>
		public Resto(string in_idCreator, string in_nom, int in_codepostal, string in_ville)
		{
			string villeSansAccent = BusinessLogic.Tools.StringHelper.RemoveAccentuation(in_ville);
			// Example: "Caen" and 14000 give "caen_14000", because the helper also lower-cases the
			// city.
			PartitionKey = string.Format("{0}_{1}", villeSansAccent, in_codepostal);
			// On utilise le ticks à fond pour la rowKey
			RowKey = string.Format("{0:10}", DateTime.Now.Ticks);
			nom = in_nom;
			codepostal = in_codepostal;
			// Integer division keeps the leading digits: 14000 gives 14 and 75011 gives 75.
			dep = in_codepostal / 1000; 
			ville = in_ville;
			// This is read from PartitionKey and RowKey, so both must be set before this line.
			uniqueId = GetUniqueRestoId();
			idCreator = in_idCreator;
		}

		private string GetUniqueRestoId()
		{
			return this.PartitionKey + "_" + this.RowKey;
		}

		public static string GetUniqueIdForResto(Resto in_resto)
		{
			return string.Format("{0}_{1}", in_resto.PartitionKey, in_resto.RowKey);
		}

		// PartitionKey CAEN_14000
		public static string ExtractPartitionKeyFromRestoUniqueId(string in_idResto)
		{
			// The id is assumed to split into exactly city, postal code and ticks. For example,
			// "caen_14000_1638…" gives "caen_14000" here and the ticks as tab[2] below. A city
			// containing '_' shifts these parts.
			string[] tab = in_idResto.Split('_');
			return string.Format("{0}_{1}", tab[0], tab[1]);
		}

		public static string ExtractRowKeyFromRestoUniqueId(string in_idResto)
		{
			string[] tab = in_idResto.Split('_');
			return tab[2];
		}

	}//Resto

}
