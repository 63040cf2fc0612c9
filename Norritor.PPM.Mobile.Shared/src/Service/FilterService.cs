/*
 * Keeps the user's filter choices for products, pests and videos as rows in a local SQLite table
 * and pushes the whole table to the server. Each filter group is keyed by a ParentType string, and
 * a choice counts as selected only when a row with that ParentType and ParentId exists. The Get
 * methods rebuild full option lists from master data and mark them selected, the Save and Reset
 * methods rewrite one group's rows, and each then starts SyncFilters, which posts every stored row
 * and, on success, stores them again flagged as synced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using SQLite;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Service
{
	public class FilterService : BaseService
	{
		/// <summary>
		/// Single shared instance, created when the class is first used; the private constructor
		/// means callers reach it only through Instance.
		/// </summary>
		static FilterService instance = new FilterService();

		private FilterService () { }

		public static FilterService Instance {
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Replaces the entire Filter table, not one group, so rows of every ParentType are lost
		/// unless they are in the list passed in.
		/// </summary>
		public void AddAllFilters(List<Filter> filters)
		{
			this.UserExecute(database =>
				{
					database.DeleteAll<Filter>();
					// Sets IsSynced on the caller's objects before inserting them, so the list
					// itself is changed.
					foreach (var filter in filters)
						filter.IsSynced = true;
					database.InsertAll(filters);
				});
		}

		public List<Filter> GetProductPestFilters()
		{
			var filters = this.GetAllByParentType("product.pest.filters");
			// GroupJoin yields one result per pest, even when no row matches; IsSelected is true
			// when at least one stored row has that pest's Id as ParentId.
			return MasterService.Instance.GetPests().GroupJoin(filters, x => x.Id, y => y.ParentId, (x, y) => new Filter{ ParentType = "product.pest.filters", ParentId = x.Id, Name = x.Name, IsSelected = y.Any()}).ToList();
		}

		/// <summary>
		/// Runs on a worker thread; the callers below start it without awaiting, so they return
		/// before the upload finishes.
		/// </summary>
		public async Task SyncFilters()
		{
			await Task.Run(() =>
				{
				// When offline, nothing is sent and the rows keep their current IsSynced values.
				if(!AppSession.Instance.Platform.IsOnline())
						return;
					List<Filter> filters = new List<Filter>();
					this.UserExecute(database => filters = database.Table<Filter>().ToList());
			
				// Sends every stored row of all groups; only when the response reports success are
				// the same rows written back with IsSynced set to true.
				if(HttpClient.PostJson<List<Filter>, APIResponse>("/Account/UpdateFilters", filters).IsSuccess)
						this.AddAllFilters(filters);
				
				});

		}

		public void SaveProductPestFilters(List<Filter> filters)
		{
			this.SaveFilters("product.pest.filters", filters);
		}



		/// <summary>
		/// True as soon as any row exists in one of the three product groups; a stored row always
		/// means a selected option because only selected filters are saved.
		/// </summary>
		public bool CheckFiltersIsApplied()
		{
			var result = new List<Filter>();
			this.UserExecute(database => result = database.Table<Filter>()
				.Where(x => x.ParentType == "product.pest.filters"
				|| x.ParentType == "product.state.filters"
				|| x.ParentType == "product.producttype.filters").ToList());
			return result.Any() ? true : false;

		}

		public void ResetAllFilters()
		{
			// Clears only the three product groups; video and pest-specific rows stay.
			this.UserExecute(database => database.Table<Filter>().Delete(x => 
				x.ParentType == "product.pest.filters" 
				|| x.ParentType == "product.state.filters"
				|| x.ParentType == "product.producttype.filters"));
			this.SyncFilters();
		}

		public bool CheckVideoFiltersISApplied()
		{
			var result = new List<Filter>();
			this.UserExecute(database => result = database.Table<Filter>().Where(i => i.ParentType == "video.filters").ToList());
			return result.Any() ? true : false;

		}

		public void ResetAllVideoFilters()
		{
			this.UserExecute(database => database.Table<Filter>().Delete(x => x.ParentType == "video.filters"));
			this.SyncFilters();
		}

		public bool CheckPestFiltersIsApplied(int pestId)
		{
			var result = new List<Filter>();
			// Pest groups embed the pest id, so pest 7 uses "pest.7.accounttype.filters" and
			// "pest.7.venue.filters" and each pest keeps its own choices.
			var accountTypeFilter = string.Format("pest.{0}.accounttype.filters", pestId);
			var venueFilter = string.Format("pest.{0}.venue.filters", pestId);
			this.UserExecute(database => result = database.Table<Filter>().Where(x => x.ParentType == accountTypeFilter
				|| x.ParentType == venueFilter).ToList());
			return result.Any() ? true : false;
		}

		public void ResetAllPestFilters(int pestId)
		{
			var accountTypeFilter = string.Format("pest.{0}.accounttype.filters", pestId);
			var venueFilter = string.Format("pest.{0}.venue.filters", pestId);
			this.UserExecute(database => database.Table<Filter>().Delete(x => x.ParentType == accountTypeFilter || x.ParentType == venueFilter));
			this.SyncFilters();
		}

		public List<Filter> GetProductTypeFilters()
		{
			var filters = this.GetAllByParentType("product.producttype.filters");
			return MasterService.Instance.GetProductTypes().GroupJoin(filters, x => x.Id, y => y.ParentId, (x, y) => new Filter { ParentType = "product.producttype.filters", ParentId = x.Id, Name = x.Name, IsSelected = y.Any() }).ToList();
		}

		public void SaveProductTypeFilters(List<Filter> filters)
		{
			this.SaveFilters("product.producttype.filters", filters);
		}

		public List<Filter> GetProductStateFilters()
		{
			var filters = this.GetAllByParentType("product.state.filters");
			return MasterService.Instance.GetStates().GroupJoin(filters, x => x.Id, y => y.ParentId, (x, y) => new Filter { ParentType = "product.state.filters", ParentId = x.Id, Name = x.Name, IsSelected = y.Any() }).ToList();
		}

		public List<Filter> GetPestAccountTypeFilters(int pestId)
		{
			var filterName = string.Format("pest.{0}.accounttype.filters", pestId);
			var filters = this.GetAllByParentType(filterName);
			// Account types supply their Type value as the displayed Name.
			return MasterService.Instance.GetAccountTypes().GroupJoin(filters, x => x.Id, y => y.ParentId, (x, y) => new Filter { ParentType = filterName, ParentId = x.Id, Name = x.Type, IsSelected = y.Any() }).ToList();
		}

		public List<Filter> GetPestVenueFilters(int pestId)
		{
			var filterName = string.Format("pest.{0}.venue.filters", pestId);
			var filters = this.GetAllByParentType(filterName);
			return MasterService.Instance.GetVenues().GroupJoin(filters, x => x.Id, y => y.ParentId, (x, y) => new Filter { ParentType = filterName, ParentId = x.Id, Name = x.Name, IsSelected = y.Any() }).ToList();
		}

		public void SavePestAccountTypeFilters(int pestId, List<Filter> filters)
		{
			var filterName = string.Format("pest.{0}.accounttype.filters", pestId);
			this.SaveFilters(filterName, filters);
		}

		public void SavePestVenueFilters(int pestId, List<Filter> filters)
		{
			var filterName = string.Format("pest.{0}.venue.filters", pestId);
			this.SaveFilters(filterName, filters);
		}

		public void SaveProductStateFilters(List<Filter> filters)
		{
			this.SaveFilters("product.state.filters", filters);
		}

		public List<Filter> GetVideoCategories()
		{
			var filters = this.GetAllByParentType("video.filters");
			// Options come from the video categories rather than MasterService, but selection is
			// marked the same way.
			return VideosService.Instance.GetVideoCategories().GroupJoin(filters, x => x.Id, y => y.ParentId, (x, y) => new Filter { ParentType = "video.filters", ParentId = x.Id, Name = x.Name, IsSelected = y.Any() }).ToList();
		}

		public void SaveVideoTypeFilters(List<Filter> filters)
		{
			this.SaveFilters("video.filters", filters);
		}

		private List<Filter> GetAllByParentType(string parentType)
		{
			var result = new List<Filter>();
			this.UserExecute(database => result = database.Table<Filter>().Where(x => x.ParentType == parentType).ToList());
			return result;
		}

		private void SaveFilters(string parentType, List<Filter> filters)
		{
			// Unselected entries are dropped, so saving three pests with only one ticked stores a
			// single row.
			filters = filters.Where(x => x.IsSelected).ToList();
			this.UserExecute(database =>
				{
					// Deleting the whole group before inserting is what removes options the user
					// has just deselected.
					database.Table<Filter>().Delete(x => x.ParentType == parentType);
					database.InsertAll(filters);
				});
			// Called after every save, so each change uploads the full table once the device is
			// online.
			this.SyncFilters();
		}
    }
}
