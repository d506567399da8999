using System;
using Microsoft.Samples.ServiceHosting.StorageClient;
using EvvoMex.Solnevel.Business.Table;
using System.Data.Services.Client;

namespace EvvoMex.Solnevel.Business
{
	/// <summary>
	/// Cette classe implémente la couche facade dans le projet BusinessAccessLayer. 
	/// Chaque méthode de cette classe correspond à une méthode exposée par le service Web
	/// (le code qui implémente le service Web dans le projet Service appelle les méthodes de cette classe).
	/// Cette classe n'implémente pas de logique métier, cependant, elle sert de base pour faire les vérifications de sécurité.
	/// </summary>
	public class BusinessFacade
	{
		/// <summary>
		/// Returns null when the "TableStorageEndpoint" setting yields no account info, so callers
		/// must check before use. Once built, the same instance is returned on every call.
		/// </summary>
		public static BusinessFacade CreerFacade()
		{
			lock (verrou)
			{
				if (instance == null)
				{
						StorageAccountInfo info = StorageAccountInfo.GetAccountInfoFromConfiguration("TableStorageEndpoint");
						if (info == null) return null;
						instance = new BusinessFacade(info);
				}
			}
			return instance;
		}

		private StorageAccountInfo info = null;
		private RetryPolicy policy = null;
		private RestoService restoSvc = null;
		/// <summary>
		/// Creating the tables here means every table declared on RestoService exists before any
		/// service is handed out.
		/// </summary>
		internal BusinessFacade(StorageAccountInfo in_info)
		{
			info = in_info;
			policy = RetryPolicies.RetryN(3, TimeSpan.FromSeconds(1));
			TableStorage.CreateTablesFromModel(typeof(RestoService), info);
		}

		/// <summary>
		/// Each call returns a new RestoService sharing the facade's account info and retry policy
		/// of 3 tries, 1 second apart.
		/// </summary>
		public RestoService GetRestoService()
		{
			return new RestoService(info, policy);
		}

		private static BusinessFacade instance = null;
		private static readonly object verrou = new object();


	}
}
