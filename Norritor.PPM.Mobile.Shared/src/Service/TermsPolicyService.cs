/*
 * Keeps privacy policies and terms and conditions for the user: it fetches them from server
 * endpoints through the inherited HttpClient and caches them in a local table reached through
 * UserExecute. The private constructor makes the single shared instance the only way in. Sync
 * comes in two forms. The async GetPrivacyPolicy and GetTerms run off the calling thread, skip
 * work when offline and swallow errors, while the Check methods send the newest cached ModifiedOn
 * and let exceptions escape. The online getters and the Load methods all pick one document from
 * the user's country and language preference with the same three-way rule.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Xamarin.Forms;

using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Service
{
	public class TermsPolicyService : BaseService
	{
		#region Constructor ( To make singleton)
		/// <summary>
		/// Created eagerly the first time the type is used, so every caller shares one instance.
		/// </summary>
		private static TermsPolicyService instance = new TermsPolicyService();
		private TermsPolicyService() { }
		public static TermsPolicyService Instance
		{
			get
			{
				return instance;
			}
		}
		#endregion

		#region Privacy Policy
		/// <summary>
		/// Adds the privacy policies.
		/// </summary>
		/// <param name="policies">Policies.</param>
		public void AddPrivacyPolicies(List<PrivacyPolicy> policies)
		{
			// Passing -1 to DeletePolicy clears every row, which makes the list a full
			// replacement, so a null or empty list leaves the table empty rather than unchanged.
			DeletePolicy(-1);
			if (policies != null && policies.Any())
			{
				foreach (var item in policies)
				{
					AddPolicy(item);
				}
			}
			else
			{
				AppSession.Instance.Platform.LogInfo("Privacy Policy null.");
			}
		}

		/// <summary>
		/// Gets the privacy policy.
		/// </summary>
		public async Task GetPrivacyPolicy()
		{
			await Task.Run(() => {
				try
				{
					// When offline, this returns before any request is made, so the cache keeps
					// whatever it already held.
					if (!AppSession.Instance.Platform.IsOnline())
						return;

					DateTime? lastUpdateDateTime = null;
					
					// A null DateTime? formats as an empty string, so lastUpdate goes out with no
					// value, unlike CheckPrivacyPolicyUpdates, which sends the newest cached date.
					var result = HttpClient.GetJson<DataResponseModel<int, List<PrivacyPolicy>>>("/Master/GetPrivacyPolicyUpdates?lastUpdate=" + lastUpdateDateTime.ToString());
					if (result?.Result != null && result.Result.Any())
					{
						foreach (var item in result.Result)
						{
							// An item whose Id is 0 or less makes DeletePolicy wipe every row,
							// including rows added earlier in this loop, before that item is
							// inserted.
							DeletePolicy(item.Id);
							AddPolicy(item);
						}
					}
					else
					{
						// An empty response clears every cached policy, so the local table ends up
						// empty rather than keeping stale rows; a missing one (a failed request)
						// keeps them.
						if (result?.Result != null)
							DeletePolicy(-1);
						AppSession.Instance.Platform.LogInfo("Privacy Policy null.");
					}
				}
				catch (Exception)
				{
				}
			});
		}

		/// <summary>
		/// Gets the policy.
		/// </summary>
		/// <returns>The policy.</returns>
		public PrivacyPolicy GetPolicy()
		{
			// With no stored preference, both values fall back to 0. For the NA country the first
			// row wins. When the country's own language equals the user's, the first row with that
			// language or with no language wins. Otherwise only an exact language match counts, so
			// a user with language 2 in a country whose language is 1 skips rows that have no
			// language.
			var currentLanguageId = CountryService.Instance.GetUserPreference() == null ? 0 : CountryService.Instance.GetUserPreference().LanguageId;
			var country = CountryService.Instance.GetUserPreference() == null ? 0 : CountryService.Instance.GetUserPreference().CountryId;
			// The caller gets this empty object only when the list is empty; a non-empty list with
			// no match gives null from FirstOrDefault.
			var termsPolicyDetails = new PrivacyPolicy();
			var privacyPolicyList = HttpClient.GetJson<List<PrivacyPolicy>>("/Master/PrivacyPolicy?countryId=" + country);
			if (privacyPolicyList.Any())
			{
				if (country == (int)Constants.CountryType.NA)
					return privacyPolicyList.FirstOrDefault();
				if (CountryService.Instance.GetById(country).LanguageId == currentLanguageId)
				{
					termsPolicyDetails = privacyPolicyList.Where(x =>
					{
						if (x.LanguageId.HasValue)
							return x.LanguageId == currentLanguageId;
						else
							return true;
					}
					).FirstOrDefault();
				}
				else
				{
					termsPolicyDetails = privacyPolicyList.Where(x => x.LanguageId == currentLanguageId).FirstOrDefault();
				}
			}
			return termsPolicyDetails;
		}
		#endregion

		#region TermsCondition

		/// <summary>
		/// Gets the terms and condition.
		/// </summary>
		/// <returns>The terms and condition.</returns>
		public TermAndCondition GetTermAndCondition()
		{
			// Uses the same fallback to 0 and the same selection rule as GetPolicy, applied to the
			// list from GetTermsConditions.
			var currentLanguageId = CountryService.Instance.GetUserPreference() == null ? 0 : CountryService.Instance.GetUserPreference().LanguageId;
			var country = CountryService.Instance.GetUserPreference() == null ? 0 : CountryService.Instance.GetUserPreference().CountryId;
			var termsPolicyDetails = new TermAndCondition();

			var termsPolicyList = HttpClient.GetJson<List<TermAndCondition>>("/Master/GetTermsConditions?countryId=" + country);
			if (termsPolicyList.Any())
			{
				if (country == (int)Constants.CountryType.NA)
					return termsPolicyList.FirstOrDefault();
				if (CountryService.Instance.GetById(country).LanguageId == currentLanguageId)
				{
					termsPolicyDetails = termsPolicyList.Where(x =>
					{
						if (x.LanguageId.HasValue)
							return x.LanguageId == currentLanguageId;
						else
							return true;
					}
					).FirstOrDefault();
				}
				else
				{
					termsPolicyDetails = termsPolicyList.Where(x => x.LanguageId == currentLanguageId).FirstOrDefault();
				}
			}
			return termsPolicyDetails;
		}

		/// <summary>
		/// Determines whether this instance is terms and policy accepted the specified appUserId.
		/// </summary>
		/// <returns><c>true</c> if this instance is terms and policy accepted the specified appUserId; otherwise, <c>false</c>.</returns>
		/// <param name="appUserId">App user identifier.</param>
		public bool IsTermsAndPolicyAccepted(int appUserId)
		{
			// The endpoint's JSON body is read directly as the bool answer.
			return HttpClient.GetJson<bool>($"/Account/IsTCAndPolicyAccepted?appUserId={appUserId}");
		}

		/// <summary>
		/// Updates the user TC and policy.
		/// </summary>
		/// <returns><c>true</c>, if user TC and policy was updated, <c>false</c> otherwise.</returns>
		/// <param name="appUserId">App user identifier.</param>
		public bool UpdateUserTCAndPolicy(int appUserId)
		{
			// Sent as a GET like the check above, and the bool returned is whatever the server
			// replies.
			return HttpClient.GetJson<bool>($"/Account/UpdateAppUserTCAndPolicy?appUserId={appUserId}");
		}

		#endregion

		#region Local DB

		#region Privacy Policy
		public PrivacyPolicy LoadPrivacy()
		{
			List<PrivacyPolicy> listPrivacy = new List<PrivacyPolicy>();
			PrivacyPolicy privacy = new PrivacyPolicy();
			// ToList reads every row into memory inside UserExecute, so the selection below works
			// on that list and not on the table.
			UserExecute((database) =>
			{
				listPrivacy = database.Table<PrivacyPolicy>().ToList();
			});

			// These are nullable, so a missing preference leaves countryId null and only the
			// language match in the last branch is applied.
			var currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
			var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
			if (countryId == (int)Constants.CountryType.NA)
			{
				// NA users get the first cached row whatever its language.
				return listPrivacy.FirstOrDefault();
			}
			else if (countryId.HasValue && CountryService.Instance.GetById(countryId.Value).LanguageId == currentLanguageId)
			{
				privacy = listPrivacy.Where(x =>
				{
					if (x.LanguageId.HasValue)
						return x.LanguageId == currentLanguageId;
					else
						return true;
				}
				).FirstOrDefault();
			}
			else
			{
				// Lifted equality treats null == null as true, so with no preference at all this
				// picks the first row that has no LanguageId. The initial new PrivacyPolicy is
				// overwritten on every branch, so no match returns null.
				privacy = listPrivacy.Where(x => x.LanguageId == currentLanguageId).FirstOrDefault();
			}
			return privacy;
		}
		public void AddPolicy(PrivacyPolicy policy)
		{
			UserExecute((database) =>
			{
				// InsertOrReplace replaces an existing row with the same key instead of failing on
				// a duplicate.
				database.InsertOrReplace(policy);
			});
		}
		public void DeletePolicy(int policyId)
		{
			// Only a positive id targets a single row; 0 and negatives, including the -1 that
			// callers pass, delete every row.
			if (policyId > 0)
			{
				UserExecute((database) =>
				{
					database.Table<PrivacyPolicy>().Delete(x => x.Id == policyId);
				});
			}
			else
			{
				UserExecute((database) =>
				{
					database.Table<PrivacyPolicy>().Delete(x => true);
				});
			}
		}
		public bool CheckPrivacyPolicyUpdates()
		{
			DateTime lastUpdateDateTime = DateTime.MinValue;
			PrivacyPolicy policy = new PrivacyPolicy();

			UserExecute((database) =>
			{
				// An empty table falls back to DateTime.MinValue, which the format below renders
				// as 01-Jan-0001 00:00:00.
				lastUpdateDateTime = database.Table<PrivacyPolicy>().Any() ? database.Table<PrivacyPolicy>().Max(x => x.ModifiedOn) : DateTime.MinValue;
			});

			// The date is sent in a fixed "dd-MMM-yyyy HH:mm:ss" layout with invariant month
			// names. Example: 05-Mar-2021 14:07:00.
			var result = HttpClient.GetJson<DataResponseModel<int, List<PrivacyPolicy>>>("/Master/GetPrivacyPolicyUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
			// Throws when result itself is null. Every returned item is stored.
			if (result.Result != null && result.Result.Count > 0)
			{
				foreach (var item in result.Result)
				{
					policy = item;
					// As in GetPrivacyPolicy, an Id of 0 or less clears the whole table, including
					// rows stored earlier in this loop.
					DeletePolicy(policy.Id);
					AddPolicy(policy);
				}
				// True means at least one row was stored; false covers a null or empty list.
				return true;
			}
			return false;
		}
		#endregion

		public void AddTermsAndConditions(List<TermAndCondition> terms)
		{
			// Same full replacement as AddPrivacyPolicies: the table is emptied even when the new
			// list is null or empty.
			DeleteTermsAndCondition(-1);
			if (terms != null && terms.Any())
			{
				foreach (var item in terms)
				{
					AddTermsAndCondition(item);
				}
			}
			else
			{
				AppSession.Instance.Platform.LogInfo("Term And Condition null.");
			}
		}
		public TermAndCondition LoadTermsAndCondition()
		{
			List<TermAndCondition> listTerms = new List<TermAndCondition>();
			TermAndCondition terms = new TermAndCondition();

			UserExecute((database) =>
			{
				listTerms = database.Table<TermAndCondition>().ToList();
			});

			var currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
			var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
			// Mirrors LoadPrivacy, including the null-preference case matching rows without a
			// LanguageId; the NA branch assigns instead of returning, which gives the same result.
			if (countryId == (int)Constants.CountryType.NA)
			{
				terms = listTerms.FirstOrDefault();
			}
			else if (countryId.HasValue && CountryService.Instance.GetById(countryId.Value).LanguageId == currentLanguageId)
			{
				terms = listTerms.Where(x =>
				{
					if (x.LanguageId.HasValue)
						return x.LanguageId == currentLanguageId;
					else
						return true;
				}
				).FirstOrDefault();
			}
			else
			{
				terms = listTerms.Where(x => x.LanguageId == currentLanguageId).FirstOrDefault();
			}
			// Null when no row matches, because every branch overwrites the initial instance.
			return terms;
		}
		public void AddTermsAndCondition(TermAndCondition terms)
		{
			UserExecute((database) =>
			{
				// A duplicate key replaces the existing row.
				database.InsertOrReplace(terms);
			});
		}
		public void DeleteTermsAndCondition(int policyId)
		{
			// Zero or negative ids clear the whole terms table, the same rule as DeletePolicy.
			if (policyId > 0)
			{
				UserExecute((database) =>
				{
					database.Table<TermAndCondition>().Delete(x => x.Id == policyId);
				});
			}
			else
			{
				UserExecute((database) =>
				{
					database.Table<TermAndCondition>().Delete(x => true);
				});
			}
		}

		public async Task GetTerms()
		{
			await Task.Run(() => {
				try
				{
					// Offline exits early and leaves the cached terms untouched.
					if (!AppSession.Instance.Platform.IsOnline())
						return;

					DateTime? lastUpdateDateTime = null;

					// The null date formats as an empty string, so lastUpdate is sent with no
					// value.
					var result = HttpClient.GetJson<DataResponseModel<int, List<TermAndCondition>>>("/Master/GetTermsConditionUpdates?lastUpdate=" + lastUpdateDateTime.ToString());
					if (result?.Result != null && result.Result.Any())
					{
						foreach (var item in result.Result)
						{
							// An item with Id 0 or less wipes all cached terms, including ones
							// inserted earlier in this loop.
							DeleteTermsAndCondition(item.Id);
							AddTermsAndCondition(item);
						}
					}
					else
					{
						// An empty response wipes all cached terms; a missing one (a failed
						// request) keeps them.
						if (result?.Result != null)
							DeleteTermsAndCondition(-1);
						AppSession.Instance.Platform.LogInfo("Terms And Conditions null.");
					}
				}
				catch (Exception)
				{ }
			});
		}
		public bool CheckTermsAndConditionUpdates()
		{
			DateTime lastUpdateDateTime = DateTime.MinValue;
			TermAndCondition terms = new TermAndCondition();
			UserExecute((database) =>
			{
				// Falls back to DateTime.MinValue when no terms are cached yet.
				lastUpdateDateTime = database.Table<TermAndCondition>().Any() ? database.Table<TermAndCondition>().Max(x => x.ModifiedOn) : DateTime.MinValue;
			});

			// Same date format as CheckPrivacyPolicyUpdates.
			var result = HttpClient.GetJson<DataResponseModel<int, List<TermAndCondition>>>("/Master/GetTermsConditionUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
			// Throws when result itself is null, because there is no null-conditional here, unlike
			// GetTerms.
			if (result.Result != null && result.Result.Count > 0)
			{
				foreach (var item in result.Result)
				{
					terms = item;
					DeleteTermsAndCondition(terms.Id);
					AddTermsAndCondition(terms);
				}
				// True only when the server returned at least one item and every item was stored.
				return true;
			}
			return false;
		}
		#endregion

	}
}
