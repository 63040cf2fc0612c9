/*
 * Keeps local SQLite copies of reference data (product types, states, label markets, labelled
 * pests, distributors and territories) and reads them back, with the single-pest lookup narrowing
 * its products by the user's selected filters. The bulk Add methods clear their whole table and
 * then insert each item one by one with InsertOrReplace, so the table ends up holding exactly the
 * given list, or nothing when the list is null or empty. Most getters read the full table and then
 * narrow it by the user preference held by CountryService: no narrowing when the country is the NA
 * type, otherwise rows are matched on language id. Every database step runs through the shared
 * Execute helper, and results leave its lambda through captured locals.
 */
using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public partial class MasterService : BaseService
    {
        /// <summary>
        /// Gets the pest by identifier.
        /// </summary>
        /// <returns>The pest.</returns>
        /// <param name="id">Identifier.</param>
        public Pest GetPestById(int id, bool applyFilters = true)
        {
            // Starts as an empty pest but is replaced by whatever the lookup returns, which is
            // null when no pest has the id.
            Pest result = new Pest();
            List<Filter> accountType = null;
            List<Filter> venue = null;

            // Filters are fetched only when applyFilters is true; with false both lists stay null,
            // so neither filter block runs and only the name sort at the end applies.
            if (applyFilters)
            {
                // Only filters the user has marked as selected take part; an empty selection skips
                // that filter entirely rather than removing every product.
                accountType = FilterService.Instance.GetPestAccountTypeFilters(id).Where(i => i.IsSelected).ToList();
                venue = FilterService.Instance.GetPestVenueFilters(id).Where(i => i.IsSelected).ToList();
            }

            Execute((SQLiteConnection database) =>
                {
                    result = database.Table<Pest>().FirstOrDefault(i => i.Id == id);
                });

            // The account-type filter keeps the products linked to a selected account type.
            if (accountType != null && accountType.Any())
            {
                List<int> productIds = new List<int>();
                // The ParentId of each selected filter is used as the account type id to match
                // against ProductAccountType.AccountTypeId.
                var selectedAccountTypes = accountType.Select(x => x.ParentId).ToList();

                Execute((SQLiteConnection database) =>
                {
                    // Collects the ids of products linked to any selected account type; a product
                    // linked to several of them appears more than once, which does not change the
                    // Contains check below.
                    productIds = database.Table<ProductAccountType>().Where(i => selectedAccountTypes.Contains(i.AccountTypeId)).Select(x => x.ProductId).ToList();
                });

                // Example: selected ParentIds 3 and 5 with link rows (product 10, type 3) and
                // (product 11, type 7) give productIds [10], so of products 10, 11 and 12 only 10
                // remains.
                result.Products = result.Products.Where(i => productIds.Contains(i.Id)).ToList();
            }

            // The venue filter then keeps the products linked to a selected venue.
            if (venue != null && venue.Any())
            {
                List<int> productIds = new List<int>();
                // The ParentId of each selected venue filter is used as the venue id matched
                // against ProductVenue.VenueId.
                var selectedVenues = venue.Select(x => x.ParentId).ToList();

                Execute((SQLiteConnection database) =>
                {
                    productIds = database.Table<ProductVenue>().Where(i => selectedVenues.Contains(i.VenueId)).Select(x => x.ProductId).ToList();
                });

                // This works on the list already trimmed by account type, so with both filters a
                // product must be linked to a selected account type and to a selected venue.
                result.Products = result.Products.Where(i => productIds.Contains(i.Id)).ToList();
            }

            // Products are sorted by name whether or not any filter ran.
            result.Products = result.Products.Select(x => x).OrderBy(x => x.Name).ToList();
            return result;
        }

        /// <summary>
        /// Adds the product types.
        /// </summary>
        /// <param name="productTypes">Product types.</param>
        public void AddProductTypes(List<ProductType> productTypes)
        {
            // An id of -1 makes DeleteProductType clear the whole table, so old types are gone
            // before the new ones go in; a null or empty list therefore leaves the table empty
            // rather than unchanged.
            DeleteProductType(-1);
            if (productTypes != null && productTypes.Any())
            {
                foreach (var productType in productTypes)
                {
                    // Each insert runs as its own Execute call.
                    AddProductType(productType);
                }
            }
            else
            {
                // Only an info entry is written; by this point the table has already been emptied.
                AppSession.Instance.Platform.LogInfo("Product Types null.");
            }
        }

        /// <summary>
        /// Gets the product types.
        /// </summary>
        /// <returns>The product types.</returns>
        public List<ProductType> GetProductTypes()
        {
            var result = new List<ProductType>();
            // The rows leave the lambda through the captured local; if the lambda never assigns
            // it, the empty list is returned.
            Execute((SQLiteConnection database) =>
                {
                    result = database.Table<ProductType>().ToList();
                });

            var currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;

            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            // When the preferred country is the NA type, every product type is returned whatever
            // its language.
            if (countryId == (int)Constants.CountryType.NA)
            {
                return result;
            }

            // Compares the preferred country's own language with the user's language to pick which
            // rule applies.
            if (CountryService.Instance.GetById(countryId.Value).LanguageId == currentLanguageId)
            {
                // Same language: rows with no language id are kept alongside the matching ones.
                // Example: country language 1 and user language 1 keep rows whose LanguageId is
                // null or 1.
                result = result.Where(x => x.LanguageId == null || x.LanguageId == currentLanguageId).ToList();
            }
            else
            {
                // Different language: only rows tagged with the user's language remain, so
                // untagged rows drop out. Example: user language 2 in a country whose language is
                // 1 keeps only rows whose LanguageId is 2.
                result = result.Where(x => x.LanguageId == currentLanguageId).ToList();
            }
            return result;
        }

        /// <summary>
        /// Deletes the product type.
        /// </summary>
        /// <param name="productTypeId">Product type identifier.</param>
        public void DeleteProductType(int productTypeId)
        {
            // A positive id deletes that one row; zero or a negative id deletes every product
            // type, which is how AddProductTypes clears the table.
            if (productTypeId > 0)
            {
                Execute((SQLiteConnection database) =>
                    {
                        database.Table<ProductType>().Where(i => i.Id == productTypeId).Delete();
                    });
            }
            else
            {
                Execute((SQLiteConnection database) =>
                    {
                        // The always-true predicate matches every row in the table.
                        database.Table<ProductType>().Delete(x => true);
                    });
            }
        }

        /// <summary>
        /// Adds the product type.
        /// </summary>
        /// <param name="productType">Product type.</param>
        public void AddProductType(ProductType productType)
        {
            Execute((SQLiteConnection database) =>
                {
                    // InsertOrReplace overwrites an existing row with the same primary key instead
                    // of failing, so adding the same type twice leaves one row.
                    database.InsertOrReplace(productType);
                });
        }

        /// <summary>
        /// Adds the states.
        /// </summary>
        /// <param name="states">states.</param>
        public void AddStates(List<State> states)
        {
            // Clears every stored state first, so the table ends up holding only the given list.
            DeleteState(-1);
            if (states != null && states.Any())
            {
                // Each item, though named country, is a State handed to AddState.
                foreach (var country in states)
                {
                    AddState(country);
                }
            }
            else
            {
                AppSession.Instance.Platform.LogInfo("states null.");
            }
        }

        /// <summary>
        /// Gets the states.
        /// </summary>
        /// <returns>The states.</returns>
        public List<State> GetStates()
        {
            var result = new List<State>();
            Execute((SQLiteConnection database) =>
                {
                    // States are returned as stored, with no country or language narrowing, unlike
                    // the other list getters here.
                    result = database.Table<State>().ToList();
                });
            return result;
        }

        /// <summary>
        /// Adds the state.
        /// </summary>
        /// <param name="state">state.</param>
        public void AddState(State state)
        {
            Execute((SQLiteConnection database) =>
                {
                    database.InsertOrReplace(state);
                });
        }

        /// <summary>
        /// Deletes the state.
        /// </summary>
        /// <param name="stateId">state identifier.</param>
        public void DeleteState(int stateId)
        {
            // A positive id removes one state; zero or a negative id empties the table.
            if (stateId > 0)
            {
                Execute((SQLiteConnection database) =>
                    {
                        database.Table<State>().Where(i => i.Id == stateId).Delete();
                    });
            }
            else
            {
                Execute((SQLiteConnection database) =>
                    {
                        database.Table<State>().Delete(x => true);
                    });
            }
        }

        /// <summary>
        /// Adds the label markets.
        /// </summary>
        /// <param name="labelMarkets">Label markets.</param>
        public void AddLabelMarkets(List<LabelMarket> labelMarkets)
        {
            // Clears all label markets before inserting, following the same
            // replace-the-whole-table pattern.
            DeleteLabelMarket(-1);
            if (labelMarkets != null && labelMarkets.Any())
            {
                foreach (var labelMarket in labelMarkets)
                {
                    AddLabelMarket(labelMarket);
                }
            }
            else
            {
                AppSession.Instance.Platform.LogInfo("label Markets null.");
            }
        }

        /// <summary>
        /// Adds the label market.
        /// </summary>
        /// <param name="labelMarket">Label market.</param>
        public void AddLabelMarket(LabelMarket labelMarket)
        {
            Execute((SQLiteConnection database) =>
                {
                    database.InsertOrReplace(labelMarket);
                });
        }

        /// <summary>
        /// Gets the label markets.
        /// </summary>
        /// <returns>The label markets.</returns>
        public List<LabelMarket> GetLabelMarkets()
        {
            var result = new List<LabelMarket>();
            Execute((SQLiteConnection database) =>
                {
                    result = database.Table<LabelMarket>().ToList();
                });

            var currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;

            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            // Label markets are narrowed by the same country and language rules as product types.
            if (countryId == (int)Constants.CountryType.NA)
            {
                return result;
            }

            if (CountryService.Instance.GetById(countryId.Value).LanguageId == currentLanguageId)
            {
                result = result.Where(x => x.LanguageId == null || x.LanguageId == currentLanguageId).ToList();
            }
            else
            {
                result = result.Where(x => x.LanguageId == currentLanguageId).ToList();
            }
            return result;
        }

        /// <summary>
        /// Gets the label market by identifier.
        /// </summary>
        /// <returns>The label market by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public LabelMarket GetLabelMarketById(int id)
        {
            // Returns null, not this empty instance, when no row has the id.
            var result = new LabelMarket();
            Execute((SQLiteConnection database) =>
                {
                    result = database.Table<LabelMarket>().FirstOrDefault(i => i.Id == id);
                });
            return result;
        }

        /// <summary>
        /// Deletes the label market.
        /// </summary>
        /// <param name="marketId">Market identifier.</param>
        public void DeleteLabelMarket(int marketId)
        {
            // A positive id removes one market; any other value clears the table, as
            // AddLabelMarkets relies on.
            if (marketId > 0)
            {
                Execute((SQLiteConnection database) =>
                    {
                        database.Table<LabelMarket>().Where(i => i.Id == marketId).Delete();
                    });
            }
            else
            {
                Execute((SQLiteConnection database) =>
                    {
                        database.Table<LabelMarket>().Delete(x => true);
                    });
            }
        }

        /// <summary>
        /// Replaces the whole labelled pest table with the given list: DeleteLabelledPest(-1)
        /// empties it, then each item is inserted; a null or empty list leaves it empty and only
        /// logs.
        /// </summary>
        public void AddLabelledPests(List<LabelledPest> labelPests)
        {
            DeleteLabelledPest(-1);
            if (labelPests != null && labelPests.Any())
            {
                foreach (var labelpest in labelPests)
                {
                    AddLabelledPest(labelpest);
                }
            }
            else
            {
                AppSession.Instance.Platform.LogInfo("label Pests null.");
            }
        }

        /// <summary>
        /// Adds the label pest.
        /// </summary>
        /// <param name="labelpest">Label pest.</param>
        public void AddLabelledPest(LabelledPest labelpest)
        {
            Execute((SQLiteConnection database) =>
                {
                    database.InsertOrReplace(labelpest);
                });
        }

        /// <summary>
        /// Gets the labelled pests.
        /// </summary>
        /// <returns>The labelled pests.</returns>
        public List<LabelledPest> GetLabelledPests()
        {
            var result = new List<LabelledPest>();
            Execute((SQLiteConnection database) =>
                {
                    result = database.Table<LabelledPest>().ToList();
                });

            var currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;

            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            // Labelled pests follow the same NA and language rules as product types.
            if (countryId == (int)Constants.CountryType.NA)
            {
                return result;
            }

            if (CountryService.Instance.GetById(countryId.Value).LanguageId == currentLanguageId)
            {
                result = result.Where(x => x.LanguageId == null || x.LanguageId == currentLanguageId).ToList();
            }
            else
            {
                result = result.Where(x => x.LanguageId == currentLanguageId).ToList();
            }
            return result;
        }

        /// <summary>
        /// Gets the label pest by identifier.
        /// </summary>
        /// <returns>The label pest by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public LabelledPest GetLabelledPestById(int id)
        {
            // Returns null when no labelled pest has this id.
            var result = new LabelledPest();
            Execute((SQLiteConnection database) =>
                {
                    result = database.Table<LabelledPest>().FirstOrDefault(i => i.Id == id);
                });
            return result;
        }

        /// <summary>
        /// Deletes the label pest.
        /// </summary>
        /// <param name="pestId">Pest identifier.</param>
        public void DeleteLabelledPest(int pestId)
        {
            // Deletes the row with this id; zero or negative ids clear the table.
            if (pestId > 0)
            {
                Execute((SQLiteConnection database) =>
                    {
                        database.Table<LabelledPest>().Where(i => i.Id == pestId).Delete();
                    });
            }
            else
            {
                Execute((SQLiteConnection database) =>
                    {
                        database.Table<LabelledPest>().Delete(x => true);
                    });
            }
        }

        /// <summary>
        /// Returns distributors narrowed by the user's country and language and sorted by name,
        /// except for the NA country, where the full table comes back in stored order.
        /// </summary>
        public List<Distributor> GetDistributors()
        {
            var result = new List<Distributor>();
            Execute((SQLiteConnection database) =>
                {
                    result = database.Table<Distributor>().ToList();
                });

            var currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;

            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            if (countryId == (int)Constants.CountryType.NA)
            {
                // This early return skips the name sort as well as the language narrowing.
                return result;
            }

            if (CountryService.Instance.GetById(countryId.Value).LanguageId == currentLanguageId)
            {
                result = result.Where(x => x.LanguageId == null || x.LanguageId == currentLanguageId).OrderBy(x=>x.Name).ToList();
            }
            else
            {
                // Both branches keep rows with no language id as well as those in the user's
                // language, so untagged distributors appear whichever language the country uses.
                result = result.Where(x => x.LanguageId == null || x.LanguageId == currentLanguageId).OrderBy(x => x.Name).OrderBy(x => x.Name).ToList();
            }

            return result;
        }

        /// <summary>
        /// Adds the distributors.
        /// </summary>
        /// <param name="distributors">Distributors.</param>
        public void AddDistributors(List<Distributor> distributors)
        {
            Execute((database) =>
                {
                    // Deletes every distributor directly, which has the same effect as
                    // DeleteDistributor(-1), before the new list is inserted.
                    database.Table<Distributor>().Delete(x => true);
                });

            if (distributors != null && distributors.Any())
            {
                foreach (var distributor in distributors)
                {
                    AddDistributor(distributor);
                }
            }
            else
            {
                AppSession.Instance.Platform.LogInfo("Distributors null.");
            }
        }

        /// <summary>
        /// Adds the distributor.
        /// </summary>
        /// <param name="distributor">Distributor.</param>
        public void AddDistributor(Distributor distributor)
        {
            Execute((SQLiteConnection database) =>
                {
                    database.InsertOrReplace(distributor);
                });
        }

        /// <summary>
        /// Deletes the distributor.
        /// </summary>
        /// <param name="distributorId">Distributor identifier.</param>
        public void DeleteDistributor(int distributorId)
        {
            // A positive id removes one distributor; zero or a negative id empties the table.
            if (distributorId > 0)
            {
                Execute((SQLiteConnection database) =>
                    {
                        database.Table<Distributor>().Where(i => i.Id == distributorId).Delete();
                    });
            }
            else
            {
                Execute((SQLiteConnection database) =>
                    {
                        database.Table<Distributor>().Delete(x => true);
                    });
            }
        }

        /// <summary>
        /// Gets the territory.
        /// </summary>
        /// <returns>The territory.</returns>
        public Territory GetTerritory()
        {
            // Only one territory is returned; this initial instance is replaced by FirstOrDefault,
            // so the result is null when the table is empty or no row matches the language rule.
            var result = new Territory();
            var territoryList = new List<Territory>();
            Execute((database) =>
                 {
                     territoryList = database.Table<Territory>().ToList();
                 });

            var currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;

            var countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            if (countryId == (int)Constants.CountryType.NA)
            {
                // For the NA country the first stored territory is taken, whatever its language.
                result = territoryList.FirstOrDefault();
            }
            else
            {
                if (CountryService.Instance.GetById(countryId.Value).LanguageId == currentLanguageId)
                {
                    // Same language as the country: the first territory that is untagged or tagged
                    // with the user's language.
                    result = territoryList.Where(x => x.LanguageId == null || x.LanguageId == currentLanguageId).FirstOrDefault();
                }
                else
                {
                    // Different language: the first territory tagged with exactly the user's
                    // language; untagged ones are never chosen here.
                    result = territoryList.Where(x => x.LanguageId == currentLanguageId).FirstOrDefault();
                }
            }


            return result;
        }
    }
}
