using System;
using Norritor.PPM.Mobile.Shared.Models;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Norritor.PPM.Mobile.Shared.Service
{
	public partial class MasterService : BaseService
	{
		/// <summary>
		/// Loads one pest with its products, then narrows the products by account type and then by
		/// venue. A null filter list skips that step; an empty list keeps no products.
		/// </summary>
		public Pest GetPestById(int id, List<Filter> accountType, List<Filter> venue)
		{ 
			Pest result = null;

			// The result is read after this call returns, so the query must have finished by then;
			// otherwise null is returned.
			dataLayer.SafeExecuteQueryAsync(database => {
				result = database.Table<Pest>().Where(x => x.Id == id).FirstOrDefault();

				if (result != null)
				{

					// ToList runs the query before Select, so the projection happens in memory
					// rather than in SQLite-net's expression translator.
					var pestProductIDs = database.Table<ProductPest>().Where(x => x.PestId == result.Id).ToList()
											   .Select(x => x.ProductId).ToList();
					// Contains on a local list becomes an IN clause; a pest with no product links
					// gets an empty list, not null.
					result.Products = database.Table<Product>().Where(x => pestProductIDs.Contains(x.Id)).ToList();

					var secureChoiceAssuranceDetails = database.Table<SecureChoiceAssurancePest>().Where(x => x.PestId == result.Id).ToList();

					if (secureChoiceAssuranceDetails.Any())
					{
						// Only the first assurance link is used when a pest has several.
						result.SecureChoiceAssurance = SecureChoiceService.Instance.GetSecureChoiceAssuranceDetails
														(secureChoiceAssuranceDetails.FirstOrDefault().SecureChoiceAssuranceId);
					}
				}
			});

			// Account-type and venue filters intersect: a product must match both to survive, and
			// the order of the two steps does not change the result.
			if (result != null && result.Products != null && accountType != null)
			{
				var productIds = new List<int>();

				dataLayer.SafeExecuteQueryAsync(database => {
					// Filters are matched on ParentId, not on the filter's own id.
					var selectedAccountTypes = accountType.Select(y => y.ParentId).ToList();
					productIds = database.Table<ProductAccountType>().Where(x => selectedAccountTypes.Contains(x.AccountTypeId)).ToList().Select(x => x.ProductId).ToList();
				});

				// Products are kept when any selected account type lists them; duplicates in
				// productIds do no harm.
				result.Products = result.Products.Where(x => productIds.Contains(x.Id)).ToList();
			}

			if (result != null && result.Products != null && venue != null)
			{
				var productIds = new List<int>();

				dataLayer.SafeExecuteQueryAsync(database => {
					var selectedVenues = venue.Select(y => y.ParentId).ToList();
					productIds = database.Table<ProductVenue>().Where(x => selectedVenues.Contains(x.VenueId)).ToList().Select(x => x.ProductId).ToList();
				});

				result.Products = result.Products.Where(x => productIds.Contains(x.Id)).ToList();
			}

			return result;
		}

		public ApplicationMetdhod GetApllicationMethodById(int id)
		{
			ApplicationMetdhod result = null;

			dataLayer.SafeExecuteQueryAsync(database => {
				result = database.Table<ApplicationMetdhod>().Where(x => x.Id == id).FirstOrDefault();
			});

			return result;
		}

		public void DeleteApllicationMethodById(int methodId)
		{
			dataLayer.SafeExecuteQueryAsync(database => {
				// Deletes only this row; link tables such as ProductPest are not touched here.
				database.Table<ApplicationMetdhod>().Delete(x => x.Id == methodId);
			});
 
		}

		#region Business
		public void DeleteBusinessById(int businessId)
		{
			dataLayer.SafeExecuteQueryAsync(database => {
				database.Table<Business>().Delete(x => x.Id == businessId);
			});
		}
		#endregion

		#region Market
		public void DeleteMarketById(int marketId)
		{
			dataLayer.SafeExecuteQueryAsync(database => {
				database.Table<Market>().Delete(x => x.Id == marketId);
			});

		}
		#endregion

		#region Infestation Level
		// Left out of the build: MasterService.cs defines this member too, and its copy, which never
		// returns null, is the one built.
#if false
		public InfestationLevel GetInfestationLevelById(int id)
		{
			InfestationLevel result = null;

			dataLayer.SafeExecuteQueryAsync(database => {
				result = database.Table<InfestationLevel>().Where(x => x.Id == id).FirstOrDefault();
			});

			return result;
		}
#endif

		public void DeleteInfestationLevelById(int level)
		{
			dataLayer.SafeExecuteQueryAsync(database => {
				database.Table<InfestationLevel>().Delete(x => x.Id == level);
			});

		}
		#endregion

		#region ProductType
		public void DeleteProductTypeById(int productTypeId)
		{
			dataLayer.SafeExecuteQueryAsync(database => {
				database.Table<ProductType>().Delete(x => x.Id == productTypeId);
			});
 
		}
		#endregion

		#region Pest
		public void DeletePestById(int pestId)
		{
			dataLayer.SafeExecuteQueryAsync(database => {
				database.Table<Pest>().Delete(x => x.Id == pestId);
			});
		}
		#endregion

		#region State
		public void DeleteStateById(int stateId)
		{
			dataLayer.SafeExecuteQueryAsync(database => {
				database.Table<State>().Delete(x => x.Id == stateId);
			});
		}
		#endregion

		#region Label Market
		// Left out of the build: MasterService.TypesStatesLabelsDistributors.cs defines this member too, with the same lookup by
		// Id, and its documented copy is the one built.
#if false
		public LabelMarket GetLabelMarketById(int id)
		{
			LabelMarket result = null;

			dataLayer.SafeExecuteQueryAsync(database => {
				result = database.Table<LabelMarket>().Where(x => x.Id == id).FirstOrDefault();
			});

			return result;
		}
#endif

		public void DeleteLabelMarketById(int marketId)
		{
			dataLayer.SafeExecuteQueryAsync(database => {
				database.Table<LabelMarket>().Delete(x => x.Id == marketId);
			});
		}
		#endregion

		#region Labelled Pest
		// Left out of the build: MasterService.TypesStatesLabelsDistributors.cs defines this member too, with the same lookup by
		// Id, and its documented copy is the one built.
#if false
		public LabelledPest GetLabelledPestById(int id)
		{
			LabelledPest result = null;

			dataLayer.SafeExecuteQueryAsync(database => {
				result = database.Table<LabelledPest>().Where(x => x.Id == id).FirstOrDefault();
			});

			return result;
		}
#endif
		#endregion

		/// <summary>
		/// The data access the methods in this file use: the main database, as
		/// BaseService.Execute opens it.
		/// </summary>
		private MasterService dataLayer => this;

		/// <summary>
		/// Runs the query through Execute, so it has finished when this returns.
		/// </summary>
		private void SafeExecuteQueryAsync(Action<SQLite.SQLiteConnection> action)
		{
			Execute(action);
		}
	}
}
