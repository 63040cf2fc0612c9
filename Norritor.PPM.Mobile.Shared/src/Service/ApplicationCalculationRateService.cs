/*
 * Keeps local SQLite copies of calculation fields, calculation formulas and application
 * calculation rates in step with a server and hands them to callers. Readers go through Execute
 * with a database connection; GetCalculationFields also filters rates by the user's language and
 * country. The Add methods replace a whole table: they clear it by passing -1 to a Delete helper,
 * then insert each item. The Check methods do an incremental sync: they take the newest local
 * ModifiedOn, fetch changes since then, drop local rows the server no longer lists as active, and
 * write each returned record over its local row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public class ApplicationCalculationRateService : BaseService
    {
        /// <summary>
        /// Created once when the type initializes; the private constructor below means this is the
        /// only instance.
        /// </summary>
        private static ApplicationCalculationRateService instance = new ApplicationCalculationRateService();

        private ApplicationCalculationRateService()
        {
        }

        public static ApplicationCalculationRateService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Builds one object holding every calculation field, sorted by DisplayOrder, and the rates
        /// left after the language filter, each passed through ResetEmptyFields. With no user
        /// preference, currentLanguageId is null, so the else branch keeps exactly the rates whose
        /// LanguageId is null.
        /// </summary>
        public ApplicationRateCalculator GetCalculationFields()
        {
            var currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            int? currentCountryId = CountryService.Instance.GetUserPreference()?.CountryId;
            var result = new ApplicationRateCalculator();
            this.Execute(database =>
            {
                // All rows are loaded first and then sorted in memory.
                result.CalculationFields = database.Table<CalculationField>().ToList().OrderBy(x => x.DisplayOrder).ToList();
                result.ApplicationCalculationRates = database.Table<ApplicationCalculationRate>().ToList();
                // Rates with a null LanguageId are kept only when the user's language is the
                // country's own language; for any other language only rates tagged with that exact
                // language are returned, as they are when there is no user preference or it has no
                // country.
                if (currentCountryId.HasValue && CountryService.Instance.GetById(currentCountryId.Value).LanguageId == currentLanguageId)
                {
                    // Example: country language 1 and user language 1 keeps rates tagged 1 plus
                    // untagged ones; user language 2 in that country keeps only rates tagged 2.
                    result.ApplicationCalculationRates = result.ApplicationCalculationRates.Where(x => x.LanguageId == currentLanguageId || x.LanguageId == null).ToList();
                }
                else
                {
                    result.ApplicationCalculationRates = result.ApplicationCalculationRates.Where(x => x.LanguageId == currentLanguageId).ToList(); 
                }
                foreach (var applicationCalculationRate in result.ApplicationCalculationRates)
                {
                    // Runs after filtering, so only the returned rate objects are changed.
                    applicationCalculationRate.ResetEmptyFields();
                }
            });

            return result;
        }

        /// <summary>
        /// Returns every stored formula, with no filtering or ordering; the list is never null,
        /// since both the initial value and ToList give a list.
        /// </summary>
        public List<CalculationFormula> GetCalculationFormulas()
        {
            var formulas = new List<CalculationFormula>();
            this.Execute(database =>
            {
                formulas = database.Table<CalculationFormula>().ToList();
            });

            return formulas;
        }

        /// <summary>
        /// Keeps only rates whose LanguageId equals the user's. Unlike GetCalculationFields, there
        /// is no fallback to untagged rates and no ResetEmptyFields call.
        /// </summary>
        public List<ApplicationCalculationRate> GetApplicationCalculationRates()
        {
            var currentLanguageId = CountryService.Instance.GetUserPreference()?.LanguageId;
            int? currentCountryId = CountryService.Instance.GetUserPreference()?.CountryId;

            var result = new List<ApplicationCalculationRate>();
            this.Execute(database =>
            {
                result = database.Table<ApplicationCalculationRate>().Where(x => x.LanguageId == currentLanguageId).ToList();
            });

            return result;
        }

        /// <summary>
        /// Full replace: the table is emptied first, so a null or empty list leaves no calculation
        /// fields stored and only logs a message.
        /// </summary>
        internal void AddCalculationFields(List<CalculationField> calculationFields)
        {
            // Any id of zero or less makes DeleteCalculationField take its delete-all branch.
            DeleteCalculationField(-1);
            if (calculationFields != null && calculationFields.Any())
            {
                foreach (var calculationField in calculationFields)
                {
                    AddCalculationField(calculationField);
                }
            }
            else
            {
                AppSession.Instance.Platform.LogInfo("calculation Fields null.");
            }
        }

        internal void AddCalculationFormulas(List<CalculationFormula> calculationFormulas)
        {
            // Clears all formulas before inserting, as in AddCalculationFields.
            DeleteCalculationFormula(-1);
            if (calculationFormulas != null && calculationFormulas.Any())
            {
                foreach (var calculationFormula in calculationFormulas)
                {
                    AddCalculationFormula(calculationFormula);
                }
            }
            else
            {
                AppSession.Instance.Platform.LogInfo("calculation Formulas null.");
            }
        }

        internal void AddApplicationCalculationRates(List<ApplicationCalculationRate> applicationCalculationRates)
        {
            // Clears all rates before inserting, so a null or empty list leaves the rate table
            // empty.
            DeleteApplicationCalculationRate(-1);
            if (applicationCalculationRates != null && applicationCalculationRates.Any())
            {
                foreach (var applicationCalculationRate in applicationCalculationRates)
                {
                    AddApplicationCalculationRate(applicationCalculationRate);
                }
            }
            else
            {
                AppSession.Instance.Platform.LogInfo("Application Calculation Rates null.");
            }
        }

        /// <summary>
        /// Returns true only when the server sent at least one field record; removing inactive rows
        /// alone still returns false. A null response leaves local data untouched.
        /// </summary>
        internal bool CheckForCalculationFieldUpdates()
        {
            bool updatesPerformed = false;
            
            DateTime lastUpdateDateTime = DateTime.MinValue;

            Execute(connection =>
            {
                // Any is checked first so Max never runs on an empty table. An empty table sends
                // DateTime.MinValue, which asks for every change since the earliest date.
                lastUpdateDateTime = connection.Table<CalculationField>().Any() ? connection.Table<CalculationField>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });

            // The timestamp is sent as text like "05-Mar-2024 14:07:09". "MMM" uses the invariant
            // culture, so month names are the same on every device.
            var response = HttpClient.GetJson<DataResponseModel<int, List<CalculationField>>>("/Calculation/GetCalculationFieldUpdates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));

            if (response != null)
            {
                //delete all entities that are not returned as active
                var curentFieldIds = new List<int>();
                
                Execute(database =>
                {
                    curentFieldIds = database.Table<CalculationField>().ToList().Select(x => x.Id).ToList();
                });

                // Example: local ids {1, 2, 3} and active ids {1, 3} give {2} to delete. Except
                // also drops duplicate ids.
                var fieldIdsToDelete = curentFieldIds.Except(response.ActiveEntities).ToList();
                
                foreach (var fieldId in fieldIdsToDelete)
                {
                    // Ids of zero or less are skipped because DeleteCalculationField treats them
                    // as a delete-all request.
                    if (fieldId > 0)
                    {
                        DeleteCalculationField(fieldId);
                    }
                }
               
                //add all entities received                
                if (response.Result != null && response.Result.Count > 0)
                {
                    foreach (var entity in response.Result)
                    {
                        // Each returned record overwrites any local row with the same id.
                        DeleteCalculationField(entity.Id);
                        AddCalculationField(entity);
                        // Set per record, so one returned record is enough to report an update.
                        updatesPerformed = true;
                    }
                }
            }

            return updatesPerformed;
        }


        /// <summary>
        /// Same sync steps as CheckForCalculationFieldUpdates, applied to the formula table and its
        /// endpoint.
        /// </summary>
        internal bool CheckForCalculationFormulaUpdates()
        {
            bool updatesPerformed = false;

            DateTime lastUpdateDateTime = DateTime.MinValue;

            Execute(connection =>
            {
                // An empty formula table sends DateTime.MinValue and so requests every formula.
                lastUpdateDateTime = connection.Table<CalculationFormula>().Any() ? connection.Table<CalculationFormula>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });

            var response = HttpClient.GetJson<DataResponseModel<int, List<CalculationFormula>>>("/Calculation/GetCalculationFormula?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));

            if (response != null)
            {
                //delete all entities that are not returned as active
                var curentFormulaIds = new List<int>();

                Execute(database =>
                {
                    curentFormulaIds = database.Table<CalculationFormula>().ToList().Select(x => x.Id).ToList();
                });

                var formulaIdsToDelete = curentFormulaIds.Except(response.ActiveEntities).ToList();

                foreach (var formulaId in formulaIdsToDelete)
                {
                    // Guards against the delete-all branch in DeleteCalculationFormula.
                    if (formulaId > 0)
                    {
                        DeleteCalculationFormula(formulaId);
                    }
                }

                //add all entities received                
                if (response.Result != null && response.Result.Count > 0)
                {
                    foreach (var entity in response.Result)
                    {
                        // The server's copy replaces the local formula with the same id.
                        DeleteCalculationFormula(entity.Id);
                        AddCalculationFormula(entity);
                        updatesPerformed = true;
                    }
                }
            }

            return updatesPerformed;
        }

        /// <summary>
        /// Same sync steps as the other Check methods, for application calculation rates; it
        /// returns true only if the server sent rate records.
        /// </summary>
        internal bool CheckApplicationCalculationRateUpdates()
        {
            bool updatesPerformed = false;

            DateTime lastUpdateDateTime = DateTime.MinValue;

            Execute(connection =>
            {
                lastUpdateDateTime = connection.Table<ApplicationCalculationRate>().Any() ? connection.Table<ApplicationCalculationRate>().Max(x => x.ModifiedOn) : DateTime.MinValue;
            });

            var response = HttpClient.GetJson<DataResponseModel<int, List<ApplicationCalculationRate>>>("/Calculation/ApplicationCalculationRates?lastUpdate=" + lastUpdateDateTime.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture));

            if (response != null)
            {                
                var curentRateIds = new List<int>();
                
                Execute(database =>
                {
                    curentRateIds = database.Table<ApplicationCalculationRate>().ToList().Select(x => x.Id).ToList();
                });

                // Local rate ids missing from the server's active list are the ones removed.
                var rateIdsToDelete = curentRateIds.Except(response.ActiveEntities).ToList();

                foreach (var rateId in rateIdsToDelete)
                {
                    // Keeps an id of zero or less from wiping every rate.
                    if (rateId > 0)
                    {
                        DeleteApplicationCalculationRate(rateId);
                    }
                }

                //add all entities received
                if (response.Result != null && response.Result.Count > 0)
                {
                    foreach (var entity in response.Result)
                    {
                        // Deleting then inserting leaves exactly the server's version of this
                        // rate.
                        DeleteApplicationCalculationRate(entity.Id);
                        AddApplicationCalculationRate(entity);
                        updatesPerformed = true;
                    }
                }
            }

            return updatesPerformed;
        }

        /// <summary>
        /// InsertOrReplace inserts the row, or overwrites the row with the same primary key.
        /// </summary>
        private void AddCalculationField(CalculationField calculationField)
        {
            this.Execute(database => { database.InsertOrReplace(calculationField); });
        }

        /// <summary>
        /// A positive id deletes that one row; zero or a negative id deletes every calculation
        /// field, which is how AddCalculationFields clears the table.
        /// </summary>
        private void DeleteCalculationField(int fieldId)
        {
            this.Execute(database =>
            {
                if (fieldId > 0)
                {
                    database.Table<CalculationField>().Delete(x => x.Id == fieldId);
                }
                else
                {
                    database.Table<CalculationField>().Delete(x => true);
                }
            });
        }

        private void AddCalculationFormula(CalculationFormula calculationFormula)
        {
            this.Execute(database => { database.InsertOrReplace(calculationFormula); });
        }

        /// <summary>
        /// Same rule as DeleteCalculationField: a positive id deletes one formula, anything else
        /// deletes all formulas.
        /// </summary>
        private void DeleteCalculationFormula(int id)
        {
            this.Execute(database =>
            {
                if (id > 0)
                {
                    database.Table<CalculationFormula>().Delete(x => x.Id == id);
                }
                else
                {
                    database.Table<CalculationFormula>().Delete(x => true);
                }
            });
        }

        /// <summary>
        /// A positive id deletes one rate; zero or less deletes the whole rate table.
        /// </summary>
        private void DeleteApplicationCalculationRate(int id)
        {
            this.Execute(database =>
            {
                if (id > 0)
                {
                    database.Table<ApplicationCalculationRate>().Delete(x => x.Id == id);
                }
                else
                {
                    database.Table<ApplicationCalculationRate>().Delete(x => true);
                }
            });

        }

        /// <summary>
        /// Writes the rate by primary key, overwriting any row with the same id.
        /// </summary>
        private void AddApplicationCalculationRate(ApplicationCalculationRate applicationCalculationRate)
        {
            this.Execute(database => { database.InsertOrReplace(applicationCalculationRate); });
        }
    }
}
