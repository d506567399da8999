/*
 * A table-storage entity that records one price entry for an element. The full constructor keys
 * the entry by element id as partition and by entry time as row. It also derives two further
 * prices from the price that was entered.
 */
using System;
using Microsoft.Samples.ServiceHosting.StorageClient;

namespace EvvoMex.Solnevel.Business.Table
{
	public class DetailPrix : TableStorageEntity
	{
		private DateTime _dateSaisie;
		public DateTime dateSaisie
		{
			get { return _dateSaisie; }
			set { _dateSaisie = value; }
		}
		private double _prix;
		public double prix
		{
			get { return _prix; }
			set { _prix = value; }
		}
		private string _idAuteur;
		public string idAuteur
		{
			get { return _idAuteur; }
			set { _idAuteur = value; }
		}
		private double _prixHorsTaxe;
		public double prixHorsTaxe
		{
			get { return _prixHorsTaxe; }
			set { _prixHorsTaxe = value; }
		}
		private double _prixExpecte;
		public double prixExpecte
		{
			get { return _prixExpecte; }
			set { _prixExpecte = value; }
		}

		public DetailPrix() { }	// constructeur 'vide'

		public DetailPrix(string in_idElement, double in_price, string in_auteur)
		{
			PartitionKey = in_idElement;
			dateSaisie = DateTime.UtcNow;
			// The custom format "10" writes a literal 1 before the UTC tick digits, so the row key
			// follows the entry time.
			RowKey = string.Format("{0:10}", dateSaisie.Ticks);
			prix = in_price;
			idAuteur = in_auteur;
			// Worked numbers: a prix of 11.96 gives a prixHorsTaxe of 10, and then a prixExpecte
			// of 10.55.
			prixHorsTaxe = prix*100/119.6;
			prixExpecte = prixHorsTaxe * 1.055;
		}
	}//DetailPrix
}
