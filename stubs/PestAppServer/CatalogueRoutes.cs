// Stand-in for the app's API server: the read-only catalogue (master data, products, programmes, calculator, videos,
// translations, terms), documents and bundles, notifications and the client web job.
using System.IO.Compression;
using System.Text.Json.Nodes;

namespace PestAppServer
{
    public static class CatalogueRoutes
    {
        /// <summary>(list route, "changes since" route, table, id field, single object).</summary>
        private static readonly (string List, string Updates, string Table, string Key, bool Single)[] Tables =
        {
            ("Master/Pests", "Master/GetPestUpdates", "pests", "Id", false),
            ("Master/ProductTypes", "Master/GetProductTypeUpdates", "productTypes", "Id", false),
            ("Master/States", "Master/GetStateUpdates", "states", "Id", false),
            ("Master/Distributors", "Master/GetDistributorsUpdates", "distributors", "Id", false),
            ("Master/Territory", null, "territories", "Id", true),
            ("Master/TerritoryManagers", "Master/GetTerritoryManagersUpdates", "territoryManagers", "TerritoryManagerId", false),
            ("Master/TankSizes", "Master/GetTankSizesUpdates", "tankSizes", "Id", false),
            ("Master/ApplicationMethods", "Master/GetApplicationMethodUpdates", "applicationMethods", "Id", false),
            ("Master/InfestationLevels", "Master/GetInfestationLevelUpdates", "infestationLevels", "Id", false),
            ("Master/Businesses", "Master/GetBusinessUpdates", "businesses", "BusinessId", false),
            ("Master/AccountType", "Master/GetAccountTypeUpdates", "accountTypes", "Id", false),
            ("Master/Venue", "Master/GetVenueUpdates", "venues", "Id", false),
            (null, "Master/GetLabelMarkets", "labelMarkets", "Id", false),
            (null, "Master/GetLabelledPests", "labelledPests", "Id", false),
            ("Master/GetSupportContacts", "Master/GetSupportContactUpdates", "supportContacts", "Id", true),
            ("Master/GetIndicationTypes", "Master/GetCheckForIndicationTypeUpdates", "indicationTypes", "Id", false),
            (null, "Master/GetPrivacyPolicyUpdates", "privacyPolicies", "Id", false),
            (null, "Master/GetTermsConditionUpdates", "termsConditions", "Id", false),
            ("Account/Countries", "Account/GetCountryUpdates", "countries", "Id", false),
            ("Account/Languages", "Account/GetLanguageUpdates", "languages", "Id", false),
            ("Product/Get", "Product/GetUpdates", "products", "Id", false),
            ("PestPartner/Get", "PestPartner/GetUpdates", "pestPartners", "Id", false),
            ("SecureChoice/Get", "SecureChoice/GetUpdates", "secureChoices", "Id", false),
            ("Calculation/GetCalculationFields", "Calculation/GetCalculationFieldUpdates", "calculationFields", "Id", false),
            (null, "Calculation/GetCalculationFormula", "calculationFormulas", "Id", false),
            (null, "Calculation/ApplicationCalculationRates", "applicationCalculationRates", "Id", false),
            ("video/GetCategories", null, "videoCategories", "Id", false),
            ("video/GetPPMCategories", null, "ppmVideoCategories", "Id", false),
            ("video/Get", null, "videos", "Id", false),
        };

        private static byte[] imagesZip;

        public static void Map(RouteGroupBuilder api, Store store)
        {
            foreach (var t in Tables)
            {
                if (t.List != null)
                {
                    api.MapGet(t.List, (HttpContext h) =>
                    {
                        var rows = store.Visible(t.Table, new Ctx(h, store)).Select(x => Absolute(x, new Ctx(h, store)));
                        return Json.Of(t.Single ? rows.FirstOrDefault() : Json.Array(rows));
                    });
                }
                if (t.Updates != null)
                {
                    api.MapGet(t.Updates, (HttpContext h) =>
                    {
                        var c = new Ctx(h, store);
                        return Json.Of(store.Since(store.Visible(t.Table, c).Select(x => Absolute(x, c)), t.Key, c.Q("lastUpdate"), t.Single));
                    });
                }
            }

            // Sign-up lists and single rows asked for by id.
            api.MapGet("Master/Businesses/{countryId:int}", (int countryId) => Json.Of(Json.Array(store.Rows("businesses").Where(x => Store.Int(x["CountryId"]) == countryId))));
            api.MapGet("Master/SecurityQuestions/{countryId:int}", (int countryId) => Json.Of(Json.Array(store.Rows("securityQuestions").Where(x => Store.Int(x["CountryId"]) == countryId))));
            api.MapGet("Master/GetIndicationTypeById{id:int}", (int id) => Json.Of(store.Rows("indicationTypes").FirstOrDefault(x => Store.Int(x["Id"]) == id)?.DeepClone()));
            api.MapGet("Product/GetById", (HttpContext h, int id) =>
            {
                var c = new Ctx(h, store);
                var product = store.Rows("products").FirstOrDefault(x => Store.Int(x["Id"]) == id)?.DeepClone();
                if (product != null)
                {
                    product["Logo_SM"] = c.FileUrl("productimages", (string)product["Logo_SM"]);
                }
                return Json.Of(product);
            });
            api.MapGet("Video/GetById", (int id) => Json.Of(store.Rows("videos").FirstOrDefault(x => Store.Int(x["Id"]) == id)?.DeepClone()));

            // Terms and privacy for the sign-up and account screens, by country id (0: every country).
            api.MapGet("Master/PrivacyPolicy", (int countryId) => Json.Of(Json.Array(store.Rows("privacyPolicies").Where(x => countryId == 0 || Store.Int(x["CountryId"]) == countryId))));
            api.MapGet("Master/GetTermsConditions", (int countryId) => Json.Of(Json.Array(store.Rows("termsConditions").Where(x => countryId == 0 || Store.Int(x["CountryId"]) == countryId))));

            // Translations: by language code, or in the user's (else the country's) language.
            api.MapGet("Translation/ByLanguage", (HttpContext h, string code) => Json.Of(Translations(store, code, null)));
            api.MapGet("Translation/ByCountry", (HttpContext h) => Json.Of(Translations(store, LanguageCode(store, new Ctx(h, store).LanguageId), null)));
            api.MapGet("Translation/TranslationUpdatesByCountry", (HttpContext h, string code) => Json.Of(Translations(store, code, new Ctx(h, store).Q("lastUpdate"))));

            // Documents and bundles: no auth, files matched by name whatever the case.
            api.MapGet("Document/GetDocument/{dir}", (string dir, string fileName) =>
            {
                var path = new[] { Path.Combine(store.DataDir, "files", dir), Path.Combine(store.UploadDir, dir) }
                    .Where(Directory.Exists).SelectMany(Directory.GetFiles)
                    .FirstOrDefault(x => string.Equals(Path.GetFileName(x), Path.GetFileName(fileName ?? string.Empty), StringComparison.OrdinalIgnoreCase));
                return path == null ? Results.NotFound() : Results.File(File.ReadAllBytes(path), ContentType(path));
            });
            api.MapGet("Document/GetImages", () => Results.File(imagesZip ??= BuildImagesZip(Path.Combine(store.DataDir, "files")), "application/zip", "Images.zip"));
            api.MapGet("Document/GetContent", () =>
            {
                var path = Path.Combine(store.DataDir, "Content.zip");
                return File.Exists(path) ? Results.File(File.ReadAllBytes(path), "application/zip", "Content.zip") : Results.NotFound();
            });

            // Notifications of the user's country and language; reads are kept per user.
            api.MapGet("Notifications/UserNotificationCount", (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                var userId = int.TryParse(c.Q("appUserId"), out var id) ? id : c.UserId;
                return Json.Of(Notifications(store, c, userId).Count(x => x["IsRead"]?.GetValue<bool>() != true));
            });
            api.MapGet("Notifications/Notifications", (HttpContext h, int appUserId) =>
            {
                var all = Notifications(store, new Ctx(h, store), appUserId);
                var today = DateTime.UtcNow.Date;
                return Json.Of(new JsonObject
                {
                    ["TodayNotifications"] = Json.Array(all.Where(x => Store.Date(x["CreatedOn"]).Date == today)),
                    ["PreviousNotifications"] = Json.Array(all.Where(x => Store.Date(x["CreatedOn"]).Date != today))
                });
            });
            api.MapPost("Notifications/UserNotificationReadStatus", async (HttpContext h) =>
            {
                var body = (await new Ctx(h, store).Body()).AsObject();
                MarkRead(store, Store.Int(body["AppUserId"]) ?? 0, Store.Int(body["NotificationId"]) ?? 0, body["IsRead"]?.GetValue<bool>() ?? true);
                return Json.Of(Json.Response(true, "Read status saved"));
            });
            api.MapGet("Notifications/ReadAllNotifications", (HttpContext h, int appUserId) =>
            {
                var list = Notifications(store, new Ctx(h, store), appUserId, true);
                foreach (var n in list)
                {
                    MarkRead(store, appUserId, Store.Int(n["Id"]) ?? 0, true);
                }
                return Json.Of(Json.Response(true, $"{list.Count} notifications read"));
            });

            // The client web job: a job with one entry per country, whose status the client reports back.
            api.MapGet("ClientWebJob/GenerateWebJob", () =>
            {
                var id = store.NextId("webJobs");
                var job = new JsonObject
                {
                    ["Id"] = id,
                    ["JobDate"] = Store.Now(),
                    ["ClientWebJobCountryDetails"] = new JsonArray(store.Rows("countries").Select((x, i) => (JsonNode)new JsonObject
                    {
                        ["Id"] = id * 100 + i + 1, ["JobId"] = id, ["CountryId"] = Store.Int(x["Id"]), ["StatusId"] = 1
                    }).ToArray())
                };
                store.Table("webJobs").Add(job);
                store.Changed();
                return Json.Of(job.DeepClone());
            });
            api.MapPost("ClientWebJob/UpdateCountryJobStatus", async (HttpContext h) =>
            {
                var body = (await new Ctx(h, store).Body()).AsObject();
                var detail = store.Rows("webJobs").SelectMany(x => x["ClientWebJobCountryDetails"].AsArray().OfType<JsonObject>())
                    .FirstOrDefault(x => Store.Int(x["Id"]) == Store.Int(body["Id"]));
                if (detail == null)
                {
                    return Json.Of(false);
                }
                detail["StatusId"] = Store.Int(body["StatusId"]);
                detail["Exception"] = (string)body["Exception"];
                store.Changed();
                return Json.Of(true);
            });
        }

        /// <summary>Country flags are loaded straight from the server, so they go out as absolute URLs.</summary>
        private static JsonObject Absolute(JsonObject row, Ctx c)
        {
            if (row["FlagImage"] is JsonValue flag)
            {
                row = row.DeepClone().AsObject();
                row["FlagImage"] = c.FileUrl("flags", (string)flag);
            }
            return row;
        }

        public static string LanguageCode(Store store, int languageId) =>
            (string)store.Rows("languages").FirstOrDefault(x => Store.Int(x["Id"]) == languageId)?["Code"] ?? "EN";

        /// <summary>The translation of a key in a language, else in English, else the key.</summary>
        public static string Translate(Store store, string key, int? languageId)
        {
            var code = LanguageCode(store, languageId ?? 1);
            var rows = store.Rows("translations").Where(x => (string)x["Key"] == key).ToList();
            return (string)(rows.FirstOrDefault(x => Store.Eq(x["LanguageCode"], code)) ?? rows.FirstOrDefault(x => Store.Eq(x["LanguageCode"], "EN")))?["Value"] ?? key;
        }

        private static JsonArray Translations(Store store, string code, string lastUpdate)
        {
            var rows = store.Rows("translations").Where(x => Store.Eq(x["LanguageCode"], code)).ToList();
            if (rows.Count == 0)
            {
                rows = store.Rows("translations").Where(x => Store.Eq(x["LanguageCode"], "EN")).ToList();
            }
            var since = Store.ParseDate(lastUpdate);
            return Json.Array(rows.Where(x => Store.Date(x["ModifiedOn"]) > since));
        }

        /// <summary>The notifications of the user's country in the asked language (else the user's), newest first.</summary>
        private static List<JsonObject> Notifications(Store store, Ctx c, int appUserId, bool anyLanguage = false)
        {
            var user = store.Rows("users").FirstOrDefault(x => Store.Int(x["Id"]) == appUserId) ?? c.User;
            var countryId = Store.Int(user?["CountryId"]) ?? Store.Int(c.Country?["Id"]);
            var languageId = anyLanguage ? null : int.TryParse(c.Q("languageId"), out var asked) ? asked : Store.Int(user?["LanguageId"]);
            var read = store.Rows("notificationReads").Where(x => Store.Int(x["AppUserId"]) == appUserId && x["IsRead"]?.GetValue<bool>() == true)
                .Select(x => Store.Int(x["NotificationId"])).ToHashSet();
            return store.Rows("notifications")
                .Where(x => (countryId == null || Store.Int(x["CountryId"]) == countryId) && (languageId == null || Store.Int(x["LanguageId"]) == languageId))
                .OrderByDescending(x => Store.Date(x["CreatedOn"]))
                .Select(x =>
                {
                    var n = x.DeepClone().AsObject();
                    n["Date"] = Store.Date(x["CreatedOn"]).ToString("dd MMM yyyy");
                    n["IsRead"] = read.Contains(Store.Int(x["Id"]));
                    return n;
                }).ToList();
        }

        private static void MarkRead(Store store, int appUserId, int notificationId, bool isRead)
        {
            var row = store.Rows("notificationReads").FirstOrDefault(x => Store.Int(x["AppUserId"]) == appUserId && Store.Int(x["NotificationId"]) == notificationId);
            if (row == null)
            {
                store.Table("notificationReads").Add(row = new JsonObject { ["AppUserId"] = appUserId, ["NotificationId"] = notificationId });
            }
            row["IsRead"] = isRead;
            row["ModifiedOn"] = Store.Now();
            store.Changed();
        }

        /// <summary>Images.zip: every file under data/files, by folder, names in lower case as the app looks them up.</summary>
        private static byte[] BuildImagesZip(string root)
        {
            using var memory = new MemoryStream();
            using (var zip = new ZipArchive(memory, ZipArchiveMode.Create))
            {
                // Images only: documents (PDFs) are fetched one by one when the user downloads them.
                foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).Where(x => !x.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)))
                {
                    var entry = zip.CreateEntry(Path.GetRelativePath(root, file).Replace('\\', '/').ToLowerInvariant());
                    using var target = entry.Open();
                    using var source = File.OpenRead(file);
                    source.CopyTo(target);
                }
            }
            return memory.ToArray();
        }

        public static string ContentType(string path) => Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".pdf" => "application/pdf",
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".mp4" => "video/mp4",
            _ => "application/octet-stream"
        };
    }
}
