using Norritor.PPM.Mobile.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Newtonsoft.Json;

namespace Norritor.PPM.Mobile.Shared.Service
{
    /// <summary>
    /// Mixing application service to access the application rates
    /// </summary>
    public class MixingApplicationService : BaseService
    {
        /// <summary>
        /// Created eagerly when the type is first touched, so every caller shares this one instance
        /// and the BaseService state it sets up.
        /// </summary>
        private static MixingApplicationService instance = new MixingApplicationService();

        private MixingApplicationService() : base()
        {

        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static MixingApplicationService Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Gets the mixing application products.
        /// </summary>
        /// <returns>The mixing application products.</returns>
        public List<Product> GetMixingApplicationProducts()
        {
            List<Product> result = new List<Product>();
            // The lambda runs inside Execute; if Execute does not run it, the empty list created
            // above is returned.
            Execute((database) =>
            {
                // Reads every ApplicationRate row into memory and keeps only the product ids; a
                // product with many rates repeats its id here, which the Contains filter below
                // absorbs.
                List<int> productIds = database.Table<ApplicationRate>().ToList().Select(y => y.ProductId).ToList();
                // Only products that have at least one application rate are listed, sorted by name
                // for display.
                result = database.Table<Product>().Where(x => productIds.Contains(x.Id)).OrderBy(x => x.Name).ToList();
            });
            return result;
        }

        /// <summary>
        /// Gets the Application Rates by ProductId.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <param name="tankSize">tank size.</param>
        /// <returns>The Application Rates.</returns>
        public List<string> GetApplicationRatesByProductId(int productId, decimal tankSize)
        {
            // Worked out before Execute and in a separate database call, so it can be read while
            // building the filter below.
            bool useTankSize = IsTankSizeAvailble(productId);
            List<string> result = new List<string>();
            Execute((database) =>
            {
                // Rows are ordered by SortOrder before Distinct, so each rate string keeps the
                // position of its first row.
                var productApplicationRates = database.Table<ApplicationRate>().ToList().Where(x => x.ProductId == productId).OrderBy(x => x.SortOrder).ToList();

                if (useTankSize)
                {
                    // Products with a positive tank size only show rates for the exact tank size
                    // asked for; any other tank size yields an empty list.
                    productApplicationRates = productApplicationRates.Where(i => i.TankSize == tankSize).ToList();
                }
                // Several rows can share a rate string across areas or tank sizes, so duplicates
                // are removed.
                result = productApplicationRates.Select(y => y.AppRate).Distinct().ToList();
            });
            return result;
        }

        /// <summary>
        /// Gets the Square Feets By ProductId and Application Rate.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <param name="tankSize">tank size.</param>
        /// <param name="applicationRate">application Rate.</param>
        /// <returns>The Square Feets.</returns>
        public List<string> GetSquareFeetsByProductIdAndRate(int productId, string applicationRate, decimal tankSize)
        {
            List<string> result = new List<string>();

            bool useTankSize = IsTankSizeAvailble(productId);

            Execute((database) =>
            {
                // Unlike the other queries, the product filter runs in SQLite before the list is
                // loaded.
                var productApplicationRates = database.Table<ApplicationRate>().Where(x => x.ProductId == productId).OrderBy(x => x.SortOrder).ToList();

                if (useTankSize)
                {
                    productApplicationRates = productApplicationRates.Where(i => i.TankSize == tankSize).ToList();
                }

                // Area strings are not de-duplicated, so a rate with repeated areas returns
                // repeated entries.
                result = productApplicationRates.Where(z => z.AppRate == applicationRate).Select(e => e.SquareFeet).ToList();

            });
            return result;
        }

        /// <summary>
        /// Gets the Result By TankSize With Rate And SquareFeet.
        /// </summary>
        /// <param name="tankSize">tank size.</param>
        /// <param name="applicationRate">application Rate.</param>
        /// <param name="squareFeet">square Feet.</param>
        /// <param name="productId">product Id.</param>
        /// <returns>The result By TankSize.</returns>
        public string GetResultByTankSizeWithRateAndSquareFeet(decimal tankSize, string applicationRate, string squareFeet, int productId)
        {
            string result = string.Empty;
            double value = 0;
            bool useTankSize = IsTankSizeAvailble(productId);

            Execute((database) =>
            {
                // Rate and area are matched as exact strings, so they must be passed exactly as
                // the two lookups above returned them.
                var productApplicationRates = database.Table<ApplicationRate>().ToList().Where(x => x.ProductId == productId && x.AppRate == applicationRate && x.SquareFeet == squareFeet).ToList();

                if (useTankSize)
                {
                    productApplicationRates = productApplicationRates.Where(i => i.TankSize == tankSize).ToList();
                }

                if (productApplicationRates != null && productApplicationRates.Any())
                {
                    // For tank-size products the stored Result already belongs to the chosen tank;
                    // otherwise Result is per unit of tank size and is scaled, e.g. Result 0.5
                    // with tankSize 4 gives 2.
                    if (useTankSize)
                    {
                        value = productApplicationRates.FirstOrDefault().Result;
                    }
                    else
                    {
                        value = productApplicationRates.FirstOrDefault().Result * (double)tankSize;
                    }
                    
                    // The number is formatted with the current culture, then the unit from the
                    // first matching row is appended, e.g. "2 oz". If no row matches, an empty
                    // string is returned.
                    result = value.ToString() + " " + productApplicationRates.FirstOrDefault().Units;
                }
            });
            return result;
        }

        /// <summary>
        /// Gets the unit for product
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <returns>The result</returns>
        public string GetUnitForProduct(int productId)
        {
            string result = string.Empty;

            Execute((database) =>
            {
                // Uses the first rate row for the product as the unit source; all rows of a
                // product are taken to share one unit.
                var productApplicationRate = database.Table<ApplicationRate>().ToList().Where(x => x.ProductId == productId).FirstOrDefault();
                result =productApplicationRate.Units;
            });
            return result;
        }

        /// <summary>
        /// Checks id tank size availble for this productid.
        /// </summary>
        /// <param name="productId">product id for checking</param>
        /// <returns>pass true if tank size available for perticular productid.</returns>
        public bool IsTankSizeAvailble(int productId)
        {
            bool result = false;
            Execute((database) =>
            {
                // A product counts as tank-size based when any of its rate rows has TankSize above
                // zero; zero or negative values mean no tank size.
                var productTankSize = database.Table<ApplicationRate>().Where(x => x.ProductId == productId).ToList().Select(x =>x.TankSize).ToList();
                productTankSize = productTankSize.Where(x => x > 0).ToList();
                if (productTankSize != null && productTankSize.Any())
                {
                    result = true;
                }
            });
            return result;
        }
    }
}
