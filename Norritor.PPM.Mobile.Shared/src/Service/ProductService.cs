/*
 * Keeps a local SQLite copy of products and their related rows in step with a server, and answers
 * queries over that copy. Add rebuilds the catalogue by clearing every product table and then
 * writing each product through AddProduct. AddProduct fills in local and online document paths,
 * sets the sprayable flag, and saves the product with its child rows tagged by product id.
 * CheckForUpdates instead fetches only products changed since the newest local ModifiedOn, then
 * deletes and re-adds them. Favourites live in a separate store reached through UserExecute;
 * SyncFavourites uploads the full list and marks every row synced only after the server accepts
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using SQLite;
using System.Threading.Tasks;
using System.Globalization;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public class ProductService : BaseService
    {
        /// <summary>
        /// The instance is created when the type is first used, and the private constructor stops
        /// other code from making more, so all callers share it through Instance.
        /// </summary>
        static readonly ProductService instance = new ProductService();
        ProductService() { }
        public static ProductService Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Replaces the whole local catalogue with the given list. The clear happens before the
        /// null check, so a null or empty list still empties every product table and then only logs
        /// that products are null. Null entries are skipped and not counted, so the progress log
        /// can stop below the total. For example, three entries with one null log 1/3 and 2/3 only.
        /// </summary>
        public void Add(List<Product> products)
        {
            int total = products?.Count ?? 0;
            int count = 0;
            // Any id that is zero or less takes the branch of Delete that empties every
            // product-related table, not just one product's rows.
            Delete(-1);
            AppSession.Instance.Platform.LogInfo("Total products:" + total.ToString());
            if (products != null && products.Any())
            {
                foreach (var product in products)
                {
                    if (product != null)
                    {
                        AddProduct(product);
                        count++;
                        AppSession.Instance.Platform.LogInfo(count.ToString() + "/" + total.ToString() + " products saved.");
                    }
                }
            }
            else
            {
                AppSession.Instance.Platform.LogInfo("Products are null.");
            }
        }

        /// <summary>
        /// Writes one product and its child collections inside a single Execute call.
        /// InsertOrReplace overwrites a row whose key already exists instead of adding a duplicate,
        /// so calling this again for the same product updates its rows. Rows that are no longer in
        /// the product's lists are not removed here, which is why CheckForUpdates calls Delete
        /// first. Null collections and null items are skipped throughout.
        /// </summary>
        public void AddProduct(Product product)
        {
            Execute(database =>
            {
                if (product.Image != null)
                {
                    // The image is turned into a local path under productimages before the product
                    // row is saved, so the stored row holds the local form.
                    product.Image = GetLocalPath("productimages", product.Image);
                }
                // A product counts as sprayable when it has at least one rate of either kind. The
                // flag is only ever set to true here and never cleared, so a product that arrives
                // already flagged stays flagged.
                if ((product.ApplicationRates != null && product.ApplicationRates.Any()) || (product.ApplicationCalculationRates != null && product.ApplicationCalculationRates.Any()))
                {
                    product.IsSprayable = true;
                }
                // The product row is saved first. Each child below then takes product.Id as its
                // link back to the product.
                database.InsertOrReplace(product);

                if (product.ApplicationRates != null && product.ApplicationRates.Any())
                {
                    foreach (var rate in product.ApplicationRates)
                    {
                        if (rate != null)
                        {
                            // Copying product.Id onto each rate overrides whatever ProductId the
                            // rate arrived with.
                            rate.ProductId = product.Id;
                            database.InsertOrReplace(rate);
                        }
                    }
                }
                if (product.ApplicationCalculationRates != null && product.ApplicationCalculationRates.Any())
                {
                    foreach (var rate in product.ApplicationCalculationRates)
                    {
                        if (rate != null)
                        {
                            rate.ProductId = product.Id;
                            database.InsertOrReplace(rate);
                        }
                    }
                }

                if (product.KeyBenefitsItems != null && product.KeyBenefitsItems.Any())
                {
                    foreach (var item in product.KeyBenefitsItems)
                    {
                        if (item != null)
                        {
                            // Key benefits and key features share the StringArrayItem table and
                            // are told apart only by ParentType. GetById and Delete match on these
                            // same literal strings, so a change here must be made in all three
                            // places.
                            item.ParentType = "product.keybenefits";
                            item.ParentId = product.Id;
                            database.InsertOrReplace(item);
                        }
                    }
                }

                if (product.KeyFeatureItems != null && product.KeyFeatureItems.Any())
                {
                    foreach (var item in product.KeyFeatureItems)
                    {
                        if (item != null)
                        {
                            item.ParentType = "product.keyfeatures";
                            item.ParentId = product.Id;
                            database.InsertOrReplace(item);
                        }
                    }
                }

                if (product.Pests != null && product.Pests.Any())
                {
                    foreach (var pest in product.Pests)
                    {
                        if (pest != null)
                        {
                            // Product pests are stored as they arrive, and no ProductId is
                            // assigned to them here, unlike the rates and the label rows.
                            database.InsertOrReplace(pest);
                        }
                    }
                }

                if (product.SpecialLabels != null && product.SpecialLabels.Any())
                {
                    foreach (var label in product.SpecialLabels)
                    {
                        if (label != null)
                        {
                            label.DocumentUrl = GetLocalPath("speciallabeldocuments", label.DocumentUrl);
                            // This runs after DocumentUrl has been replaced by its local path, so
                            // the online URL is built from the converted value rather than the
                            // incoming one.
                            label.DocumentOnlineUrl = this.GetDocumnetOnlinePathPath("speciallabeldocuments", label.DocumentUrl);
                            database.InsertOrReplace(label);

                            if (label.SpecialLabelUseAgainst != null && label.SpecialLabelUseAgainst.Any())
                            {
                                foreach (var sLabel in label.SpecialLabelUseAgainst)
                                {
                                    if (sLabel != null)
                                    {
                                        // Use-against rows get the product id, not the special
                                        // label's id. Their link to the special label depends on
                                        // the ProductSpecialLabelId they already carry, which
                                        // GetProductSpecialLabelsByProductID queries.
                                        sLabel.ProductId = product.Id;
                                        database.InsertOrReplace(sLabel);
                                    }
                                }
                            }
                        }
                    }
                }

                if (product.ProductAdditionalDocuments != null && product.ProductAdditionalDocuments.Any())
                {
                    foreach (var item in product.ProductAdditionalDocuments)
                    {
                        if (item != null)
                        {
                            item.PDF = GetLocalPath("productadditionaldocuments", item.PDF);
                            item.PDFOnlineUrl = this.GetDocumnetOnlinePathPath("productadditionaldocuments", item.PDF);
                            database.InsertOrReplace(item);
                        }
                    }
                }

                if (product.ProductLabel != null && product.ProductLabel.Any())
                {
                    foreach (var label in product.ProductLabel)
                    {
                        if (label != null)
                        {
                            // Each of the three label documents is converted to a local path
                            // first. Its online URL is then derived from that converted value, in
                            // the same order as for special labels.
                            label.CurrentEPAApproved = GetLocalPath("labeldocuments", label.CurrentEPAApproved);
                            label.CurrentEPAApprovedOnlineUrl = this.GetDocumnetOnlinePathPath("labeldocuments", label.CurrentEPAApproved);
                            label.PreviousEPAApproved = GetLocalPath("labeldocuments", label.PreviousEPAApproved);
                            label.PreviousEPAApprovedOnlineUrl = this.GetDocumnetOnlinePathPath("labeldocuments", label.PreviousEPAApproved);
                            label.SDS = GetLocalPath("labeldocuments", label.SDS);
                            label.SDSOnlineUrl = this.GetDocumnetOnlinePathPath("labeldocuments", label.SDS);

                            database.InsertOrReplace(label);

                            if (label.ApprovedMarkets != null && label.ApprovedMarkets.Any())
                            {
                                foreach (var m in label.ApprovedMarkets)
                                {
                                    if (m != null)
                                    {
                                        m.ProductId = product.Id;
                                        // A market name is looked up in master data only when the
                                        // market id is positive and the row came with no name. A
                                        // row with id 0, or with a name already set, is stored as
                                        // it is.
                                        if (m.MarketId > 0 && string.IsNullOrEmpty(m.Name))
                                        {
                                            m.Name = MasterService.Instance.GetLabelMarketById(m.MarketId).Name;
                                        }
                                        database.InsertOrReplace(m);
                                    }
                                }
                            }

                            if (label.StatesOrCountries != null && label.StatesOrCountries.Any())
                            {
                                foreach (var item in label.StatesOrCountries)
                                {
                                    if (item != null)
                                    {
                                        item.ProductId = product.Id;
                                        database.InsertOrReplace(item);
                                    }
                                }
                            }

                            if (label.Pests != null && label.Pests.Any())
                            {
                                foreach (var item in label.Pests)
                                {
                                    if (item != null)
                                    {
                                        item.ProductId = product.Id;
                                        if(item.PestId > 0 && string.IsNullOrEmpty(item.Name))
                                        {
                                            // The same rule applies to label pests, except the
                                            // name is taken from the master record's Pest
                                            // property.
                                            item.Name = MasterService.Instance.GetLabelledPestById(item.PestId).Pest;
                                        }
                                        database.InsertOrReplace(item);
                                    }
                                }
                            }
                        }
                    }
                }

                // Account types and venues are saved without setting ProductId here. Delete
                // removes them by ProductId, so they need to arrive already carrying it.
                if (product.AccountTypes != null && product.AccountTypes.Any())
                {
                    foreach (var item in product.AccountTypes)
                    {
                        if (item != null)
                        {
                            database.InsertOrReplace(item);
                        }
                    }
                }

                if (product.Venues != null && product.Venues.Any())
                {
                    foreach (var item in product.Venues)
                    {
                        if (item != null)
                        {
                            database.InsertOrReplace(item);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Returns products ordered by name, narrowed first by language and then by each selected
        /// filter group. Filters are read only when applyFilters is true; when it is false the
        /// three lists stay null and only the language rule applies. Selected values within a group
        /// combine as any-match, and the groups must all match. For example, picking two product
        /// types and one state keeps products of either type that also have a label row for that
        /// state.
        /// </summary>
        public List<Product> GetAll(bool applyFilters = true)
        {
            List<Filter> productType = null;
            List<Filter> pest = null;
            List<Filter> state = null;
            if (applyFilters)
            {
                // Only selected filters count. Each filter's ParentId holds the id it matches
                // against: a product type, a pest or a state.
                productType = FilterService.Instance.GetProductTypeFilters().Where(i => i.IsSelected).ToList();
                pest = FilterService.Instance.GetProductPestFilters().Where(i => i.IsSelected).ToList();
                state = FilterService.Instance.GetProductStateFilters().Where(i => i.IsSelected).ToList();
            }
            List<Product> result = new List<Product>();
            Execute(database =>
            {
                // All products are loaded and sorted by the database, then filtered in memory. The
                // later Where calls keep this order, so the result stays sorted by name.
                result = database.Table<Product>().OrderBy(x => x.Name).ToList();
            });
            // The user preference is read twice. When it is null, both the language id and the
            // country id are null.
            int? currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            int? countryId = CountryService.Instance.GetUserPreference()?.CountryId;
            // Country id 1 keeps every product in all languages; the type, pest and state filters
            // below still apply.
            if (countryId == (int)Constants.CountryType.NA)
            {
            }
            else if (countryId.HasValue && CountryService.Instance.GetById(countryId.Value).LanguageId == currentLanguageId)
            {
                // When the chosen language is the country's own language, products with no
                // language are kept as well. For example, language 2 keeps rows whose LanguageId
                // is 2 or null.
                result = result.Where(x => x.LanguageId == null || x.LanguageId == currentLanguageId).ToList();
            }
            else
            {
                // Otherwise only exact language matches remain. With no user preference both ids
                // are null, and a null int? equals null in C#, so this branch then keeps only
                // products whose LanguageId is null.
                result = result.Where(x => x.LanguageId == currentLanguageId).ToList();
            }
            if (productType != null && productType.Any())
            {
                // A product stays only if its ProductTypeId is among the ParentIds of the selected
                // types.
                result = result.Where(x => productType.Select(y => y.ParentId).Contains(x.ProductTypeId)).ToList();
            }
            if (pest != null && pest.Any())
            {
                List<int> productIds = new List<int>();
                Execute(database =>
                {
                    List<int> selectedPests = pest.Select(y => y.ParentId).ToList();
                    // Pest matches come from the ProductPest table. ToList runs the database query
                    // before the in-memory Select, and an id can appear more than once in the
                    // list, which Contains handles without change.
                    productIds = database.Table<ProductPest>().Where(x => selectedPests.Contains(x.PestId)).ToList().Select(x => x.ProductId).ToList();
                });
                result = result.Where(x => productIds.Contains(x.Id)).ToList();
            }
            if (state != null && state.Any())
            {
                List<int> productIds = new List<int>();
                Execute(database =>
                {
                    List<int> selectedStates = state.Select(y => y.ParentId).ToList();
                    // State matches come from ProductLabelState rows, the same table that
                    // GetApprovedStateNames reads.
                    productIds = database.Table<ProductLabelState>().Where(x => selectedStates.Contains(x.StateOrCountryId)).ToList().Select(x => x.ProductId).ToList();
                });
                result = result.Where(x => productIds.Contains(x.Id)).ToList();
            }
            return result;
        }

        /// <summary>
        /// Loads the product and fills only its key benefit and key feature lists from
        /// StringArrayItem; other child collections are left as stored. When no row has the id,
        /// FirstOrDefault replaces the initial empty Product with null, and null is returned.
        /// </summary>
        public Product GetById(int productId)
        {
            Product result = new Product();
            Execute(database =>
            {
                result = database.Table<Product>().Where(x => x.Id == productId).FirstOrDefault();
                if (result != null)
                {
                    result.KeyBenefitsItems = database.Table<StringArrayItem>().Where(x => (x.ParentType == "product.keybenefits") && (x.ParentId == result.Id)).ToList();
                    result.KeyFeatureItems = database.Table<StringArrayItem>().Where(x => (x.ParentType == "product.keyfeatures") && (x.ParentId == result.Id)).ToList();
                }
            });
            return result;
        }

        /// <summary>
        /// Unlike GetById, a missing label gives a fresh empty ProductLabel rather than null. Each
        /// child list is assigned only when matching rows exist, and each table is queried twice:
        /// once to test for rows and once to load them. Additional documents are matched on the
        /// product id, not the label id, and are sorted by SortOrder.
        /// </summary>
        public ProductLabel GetPoductLabelByProductId(int productId)
        {
            ProductLabel result = new ProductLabel();
            Execute(database =>
            {
                result = database.Table<ProductLabel>().Where(x => x.ProductId == productId).FirstOrDefault();
                if (result != null)
                {
                    if (database.Table<ProductLabelMarket>().Where(x => x.ProductLabelId == result.Id).ToList().Any())
                    {
                        result.ApprovedMarkets = database.Table<ProductLabelMarket>().Where(x => x.ProductLabelId == result.Id).ToList();
                    }
                    if (database.Table<ProductLabelState>().Where(x => x.ProductLabelId == result.Id).ToList().Any())
                    {
                        result.StatesOrCountries = database.Table<ProductLabelState>().Where(x => x.ProductLabelId == result.Id).ToList();
                    }
                    if (database.Table<ProductLabelPest>().Where(x => x.ProductLabelId == result.Id).ToList().Any())
                    {
                        result.Pests = database.Table<ProductLabelPest>().Where(x => x.ProductLabelId == result.Id).ToList();
                    }
                    if (database.Table<ProductAdditionalDocuments>().Where(x => x.ProductId == productId).ToList().Any())
                    {
                        result.AdditionalDocuments = (from k in database.Table<ProductAdditionalDocuments>()
                                                      where k.ProductId == productId
                                                      orderby k.SortOrder
                                                      select k).ToList();
                    }
                }
                else
                {
                    result = new ProductLabel();
                }
            });
            return result;
        }

        /// <summary>
        /// Returns only special labels whose ExpiresDate is the current UTC time or later, so a
        /// label that expired yesterday is left out. Each returned label then gets its use-against
        /// rows by ProductSpecialLabelId, with one query per label.
        /// </summary>
        public List<ProductSpecialLabel> GetProductSpecialLabelsByProductID(int productId)
        {
            List<ProductSpecialLabel> result = new List<ProductSpecialLabel>();
            Execute(database =>
            {
                result = database.Table<ProductSpecialLabel>().Where(x => x.ProductId == productId && x.ExpiresDate >= DateTime.UtcNow).ToList();
                foreach (var item in result)
                {
                    item.SpecialLabelUseAgainst = database.Table<ProductSpecialLabelUseAgainst>().Where(s => s.ProductSpecialLabelId == item.Id).ToList();
                }
            });
            return result;
        }

        /// <summary>
        /// Ids with no matching State row are simply absent from the result, and an empty id list
        /// gives an empty list.
        /// </summary>
        public List<State> GetSpecialLabelStates(List<int> stateIDs)
        {
            List<State> result = new List<State>();
            Execute(database =>
            {
                result = database.Table<State>().Where(x => stateIDs.Contains(x.Id)).ToList();
            });
            return result;
        }

        /// <summary>
        /// Works in two steps: it collects the StateOrCountryId values linked to the label, then
        /// looks up the names of the matching State rows. Ids with no State row drop out, so the
        /// result can be shorter than the list of links.
        /// </summary>
        public List<string> GetApprovedStateNames(int productLabelId)
        {
            List<string> result = new List<string>();
            Execute(database =>
            {
                var approvedStates = (from k in database.Table<ProductLabelState>()
                                      where k.ProductLabelId == productLabelId
                                      select k.StateOrCountryId).ToList();
                result = (from l in database.Table<State>()
                          where approvedStates.Contains(l.Id)
                          select l.Name).ToList();
            });
            return result;
        }

        /// <summary>
        /// Favourites go through UserExecute, a different store from the product data. Deleting by
        /// the new model's PrimaryKey before inserting removes any existing row with that key
        /// first. SyncFavourites returns a Task that is not awaited here, so this method returns
        /// without waiting for the upload.
        /// </summary>
        public void AddToFavourites(int productId)
        {
            UserExecute(database =>
            {
                var model = new Favourite()
                {
                    ParentType = "favourite.product",
                    ParentId = productId,
                };
                database.Table<Favourite>().Delete(x => x.PrimaryKey == model.PrimaryKey);
                database.InsertOrReplace(model);
            });
            SyncFavourites();
        }

        /// <summary>
        /// The row is deleted outright. The server learns of the removal only when SyncFavourites
        /// posts the remaining list, since no separate delete request is sent.
        /// </summary>
        public void RemoveFromFavourites(int productId)
        {
            UserExecute(database =>
            {
                var model = new Favourite()
                {
                    ParentType = "favourite.product",
                    ParentId = productId,
                };
                database.Table<Favourite>().Delete(x => x.PrimaryKey == model.PrimaryKey);
            });
            SyncFavourites();
        }

        /// <summary>
        /// Reads favourite ids from the user store and the products from the product store, in two
        /// separate calls. A favourite whose product is no longer stored is dropped, and results
        /// come back in table order rather than by name.
        /// </summary>
        public List<Product> GetFavourites()
        {
            List<Product> result = new List<Product>();
            List<int> favourites = new List<Int32>();

            UserExecute(database =>
            {
                favourites = database.Table<Favourite>().Where(x => x.ParentType == "favourite.product").ToList().Select(x => x.ParentId).ToList();
            });
            Execute(database =>
            {
                result = database.Table<Product>().Where(x => favourites.Contains(x.Id)).ToList();
            });

            return result;
        }

        /// <summary>
        /// Replaces every stored favourite with the given list. Each item is marked as synced
        /// before the insert, so the objects in the passed list are changed in place.
        /// SyncFavourites calls this after a successful post.
        /// </summary>
        public void AddAllFavourites(List<Favourite> favourites)
        {
            UserExecute(database =>
            {
                database.DeleteAll<Favourite>();
                foreach (var item in favourites)
                {
                    item.IsSynced = true;
                }
                database.InsertAll(favourites);
            });
        }

        /// <summary>
        /// Runs on a worker thread and returns at once when the device is offline. It sends the
        /// whole favourite list, not only the changed rows. On success it rewrites the store
        /// through AddAllFavourites, so every row ends up marked synced. A failed response leaves
        /// the rows unchanged, so they are sent again on the next sync.
        /// </summary>
        public async Task SyncFavourites()
        {
            await Task.Run(() =>
             {
                 if (AppSession.Instance.Platform.IsOnline() == false)
                 {
                     return;
                 }
                 List<Favourite> favourites = new List<Favourite>();
                 UserExecute(database =>
                 {
                     favourites = database.Table<Favourite>().ToList();
                 });

                 bool unSyncedFavorites = favourites.Where(x => x.IsSynced == false).Any();
                 var response = this.HttpClient.PostJson<List<Favourite>, APIResponse>("/Account/UpdateFavorites", favourites);
                 if (response.IsSuccess)
                 {
                     this.AddAllFavourites(favourites);
                 }
             });
        }

        /// <summary>
        /// With a positive id, removes that product and its rows from every related table. Any zero
        /// or negative id clears all of those tables instead, which is how Add resets the catalogue
        /// using -1. The StringArrayItem deletes are limited to the two product ParentType values,
        /// so other StringArrayItem rows survive a full clear. Label market, state and use-against
        /// rows are matched by the ProductId that AddProduct sets on them.
        /// </summary>
        internal void Delete(int productId)
        {
            Execute(database =>
            {
                if (productId > 0)
                {
                    database.Table<Product>().Delete(x => x.Id == productId);
                    database.Table<StringArrayItem>().Delete(x => x.ParentType == "product.keybenefits" && x.ParentId == productId);
                    database.Table<StringArrayItem>().Delete(x => x.ParentType == "product.keyfeatures" && x.ParentId == productId);
                    database.Table<ProductLabel>().Delete(x => x.ProductId == productId);
                    database.Table<ProductLabelMarket>().Delete(x => x.ProductId == productId);
                    database.Table<ProductLabelState>().Delete(x => x.ProductId == productId);
                    database.Table<ProductPest>().Delete(x => x.ProductId == productId);
                    database.Table<ProductSpecialLabel>().Delete(x => x.ProductId == productId);
                    database.Table<ProductSpecialLabelUseAgainst>().Delete(x => x.ProductId == productId);
                    database.Table<ProductAccountType>().Delete(x => x.ProductId == productId);
                    database.Table<ProductVenue>().Delete(x => x.ProductId == productId);
                    database.Table<ApplicationRate>().Delete(x => x.ProductId == productId);
                    database.Table<ApplicationCalculationRate>().Delete(x => x.ProductId == productId);
                    database.Table<ProductAdditionalDocuments>().Delete(x => x.ProductId == productId);
                }
                else
                {
                    database.Table<Product>().Delete(x => true);
                    database.Table<StringArrayItem>().Delete(x => x.ParentType == "product.keybenefits");
                    database.Table<StringArrayItem>().Delete(x => x.ParentType == "product.keyfeatures");
                    database.Table<ProductLabel>().Delete(x => true);
                    database.Table<ProductLabelMarket>().Delete(x => true);
                    database.Table<ProductLabelState>().Delete(x => true);
                    database.Table<ProductPest>().Delete(x => true);
                    database.Table<ProductSpecialLabel>().Delete(x => true);
                    database.Table<ProductSpecialLabelUseAgainst>().Delete(x => true);
                    database.Table<ProductAccountType>().Delete(x => true);
                    database.Table<ProductVenue>().Delete(x => true);
                    database.Table<ApplicationRate>().Delete(x => true);
                    database.Table<ApplicationCalculationRate>().Delete(x => true);
                    database.Table<ProductAdditionalDocuments>().Delete(x => true);
                }
            });
        }

        /// <summary>
        /// Fetches products changed since the newest local ModifiedOn. It returns true only when at
        /// least one changed product was written. With an empty table the date is
        /// DateTime.MinValue, which asks the server for everything. A null response leaves local
        /// data untouched and returns false.
        /// </summary>
        public bool CheckForUpdates()
        {
            bool response = false;
            DateTime lastUpdateDateTime = DateTime.MinValue;
            Execute(connection =>
            {
                // Calling Max over no rows throws in LINQ, so the Any check makes an empty table
                // fall back to MinValue instead.
                lastUpdateDateTime = connection.Table<Product>().Any() ? connection.Table<Product>().Max(x => x.ModifiedOn) : DateTime.MinValue;

            });
            // The date is formatted with invariant culture month names, so the server gets the
            // same abbreviations on every device.
            var result = this.HttpClient.GetJson<DataResponseModel<int, List<Product>>>("/Product/GetUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            if (result != null)
            {
                List<int> curentProductIds = new List<int>();
                Execute(database =>
                {
                    curentProductIds = database.Table<Product>().ToList().Select(x => x.Id).ToList();
                });
                // Local products that are missing from ActiveEntities are deleted. For example,
                // local ids 1, 2 and 3 with active ids 2 and 3 delete product 1. The positive-id
                // check matters because Delete with an id of zero or less would wipe every table.
                foreach (var item in curentProductIds.Except(result.ActiveEntities).ToList())
                {
                    if (item > 0)
                    {
                        Delete(item);
                    }
                }

                if (result.Result != null && result.Result.Count > 0)
                {
                    foreach (var item in result.Result)
                    {
                        // Each changed product is deleted before it is re-added, so child rows
                        // dropped on the server do not linger beside the new ones.
                        Delete(item.Id);
                        AddProduct(item);
                        response = true;
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Returns the stored product only when its ModifiedOn falls on the same calendar date as
        /// the current UTC time. Otherwise, or when no row exists, it returns an empty Product,
        /// never null. For example, a row modified yesterday yields new Product(). If an exception
        /// is thrown, whatever result held at that moment is returned.
        /// </summary>
        public Product GetProductById(int productId)
        {
            Product result = new Product();
            DateTime todayDate = new System.DateTime();
            todayDate = DateTime.UtcNow;
            try
            {
                Execute(dataBase =>
                {
                    result = dataBase.Table<Product>().Where(x => x.Id == productId).FirstOrDefault();
                });
                if (result != null)
                {
                    var lastUpdateDate = result.ModifiedOn;
                    if (lastUpdateDate.Date == todayDate.Date)
                    {
                        return result;
                    }
                    else
                    {
                        return result = new Product();
                    }
                }
                else
                {
                    return result = new Product();
                }
            }
            catch (Exception)
            {
                return result;
            }
        }

        /// <summary>
        /// Fetches one product directly from the server without reading or writing the local store.
        /// The GetJson result is returned as is, and any exception gives an empty Product instead.
        /// </summary>
        public Product GetOnDemandProduct(int productId)
        {
            var result = new Product();
            try
            {
                return result = this.HttpClient.GetJson<Product>("/Product/GetById?Id=" + productId.ToString());
            }
            catch (Exception)
            {
                return result;
            }
        }
    }
}
