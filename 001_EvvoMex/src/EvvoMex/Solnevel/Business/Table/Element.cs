using System;
using Microsoft.Samples.ServiceHosting.StorageClient;

namespace EvvoMex.Solnevel.Business.Table
{
	/// <summary>
	/// A dish or drink of a restaurant: PartitionKey = the restaurant's uniqueId, RowKey = ticks of
	/// its creation. Its id, PartitionKey_RowKey, is the PartitionKey of its prices.
	/// </summary>
	public class Element : TableStorageEntity
	{
		private string _title;
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		private string _idCreator;
		public string idCreator
		{
			get { return _idCreator; }
			set { _idCreator = value; }
		}

		private string _categorie;
		public string categorie
		{
			get { return _categorie; }
			set { _categorie = value; }
		}

		private string _description;
		public string description
		{
			get { return _description; }
			set { _description = value; }
		}

		public Element() { }	// constructeur 'vide' nécessaire pour le bon fonctionnement de la librairie StorageClient

		public Element(string in_restoId, string in_title, string in_idCreator, string in_categorie, string in_description)
		{
			PartitionKey = in_restoId;
			RowKey = string.Format("{0:10}", DateTime.Now.Ticks);
			Title = in_title;
			idCreator = in_idCreator;
			categorie = in_categorie;
			description = in_description;
		}

		public string UniqueId
		{
			get { return GetElementID(); }
		}

		public string GetElementID()
		{
			return PartitionKey + "_" + RowKey;
		}
	}//Element
}
