// Stand-in for the app's API server: what users send and get back — filters, favourites, treatment reports with their
// images, support requests and uploaded videos. Rows are kept per user (the one the access token names).
using System.Text.Json.Nodes;

namespace PestAppServer
{
    public static class UserDataRoutes
    {
        private static readonly string[] TreatmentChildren = { "TreatmentProducts", "TreatmentUserProducts", "TreatmentMethods", "TreatmentImages" };

        public static void Map(RouteGroupBuilder api, Store store)
        {
            // Filters and favourites: the app sends its whole table, and gets it back after a new login.
            foreach (var (post, get, table) in new[] { ("Account/UpdateFilters", "Account/GetFilters", "filters"), ("Account/UpdateFavorites", "Account/GetFavorites", "favourites") })
            {
                api.MapPost(post, async (HttpContext h) =>
                {
                    var c = new Ctx(h, store);
                    var rows = (await c.Body()).AsArray();
                    if (c.User == null)
                    {
                        return Json.Of(Json.Response(false, "Not logged in"));
                    }
                    var all = store.Table(table);
                    foreach (var old in Mine(store, table, c).ToList())
                    {
                        all.Remove(old);
                    }
                    foreach (var row in rows.OfType<JsonObject>())
                    {
                        var copy = row.DeepClone().AsObject();
                        copy["AppUserId"] = c.UserId;
                        copy["IsSynced"] = true;
                        all.Add(copy);
                    }
                    store.Changed();
                    return Json.Of(Json.Response(true, $"{rows.Count} saved"));
                });
                api.MapGet(get, (HttpContext h) => Json.Of(Json.Array(Mine(store, table, new Ctx(h, store)))));
            }

            #region Treatment reports
            api.MapPost("Treatment/SyncTreatmentReport", async (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                var body = (await c.Body()).AsObject();
                if (c.User == null)
                {
                    return Json.Of(new JsonObject { ["Id"] = 0, ["UniqueId"] = (string)body["UniqueId"] });
                }
                var old = FindByUnique(store, "treatments", c, (string)body["UniqueId"]);
                var report = body.DeepClone().AsObject();
                report["Id"] = Store.Int(old?["Id"]) ?? store.NextId("treatments");
                report["AppUserId"] = c.UserId;
                report["IsSynced"] = true;
                report["ModifiedOn"] = Store.Now();
                report["TreatmentAbout"] = report["TreatmentAbout"] ?? old?["TreatmentAbout"]?.DeepClone();
                foreach (var name in TreatmentChildren)
                {
                    var list = report[name] as JsonArray ?? new JsonArray();
                    foreach (var child in list.OfType<JsonObject>())
                    {
                        child["TreatmentUniqueId"] = (string)report["UniqueId"];
                    }
                    report[name] = list;
                }
                // Images uploaded earlier keep their server URL when the report comes again with local paths.
                foreach (var image in report["TreatmentImages"].AsArray().OfType<JsonObject>())
                {
                    var known = old?["TreatmentImages"]?.AsArray().OfType<JsonObject>().FirstOrDefault(x => Store.Eq(x["TreatmentImageUniqueId"], (string)image["TreatmentImageUniqueId"]));
                    if (known != null && ((string)known["Image"])?.StartsWith("http") == true && ((string)image["Image"])?.StartsWith("http") != true)
                    {
                        image["Image"] = (string)known["Image"];
                    }
                }
                Replace(store, "treatments", old, report);
                return Json.Of(Out(report));
            });

            api.MapPost("Treatment/ImageUpload", async (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                var (form, file) = await Upload(h, store, "treatmentimages");
                var image = form ?? new JsonObject();
                var report = FindByUnique(store, "treatments", c, (string)image["TreatmentUniqueId"]);
                if (c.User == null || file == null || report == null)
                {
                    return Results.BadRequest();
                }
                image["Image"] = c.FileUrl("treatmentimages", file);
                image["ModifiedOn"] = Store.Now();
                var images = report["TreatmentImages"].AsArray();
                var old = images.OfType<JsonObject>().FirstOrDefault(x => Store.Eq(x["TreatmentImageUniqueId"], (string)image["TreatmentImageUniqueId"]));
                if (old != null)
                {
                    images.Remove(old);
                }
                images.Add(image.DeepClone());
                report["ModifiedOn"] = Store.Now();
                store.Changed();
                return Json.Of(image);
            });

            api.MapPost("Treatment/AboutImageUpload", async (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                var (form, file) = await Upload(h, store, "treatmentabout");
                var reports = Mine(store, "treatments", c).Where(x => Store.Eq(x["TreatmentAbout"]?["UniqueId"], (string)form?["UniqueId"])).ToList();
                if (c.User == null || file == null || reports.Count == 0)
                {
                    return Results.BadRequest();
                }
                form["Logo"] = c.FileUrl("treatmentabout", file);
                form["IsSynced"] = true;
                foreach (var report in reports)
                {
                    report["TreatmentAbout"] = form.DeepClone();
                    report["ModifiedOn"] = Store.Now();
                }
                store.Changed();
                return Json.Of(form);
            });

            api.MapPost("Treatment/SyncDeleteTreatmentReport", async (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                var deleted = new JsonArray();
                foreach (var item in (await c.Body()).AsArray().OfType<JsonObject>())
                {
                    var report = FindByUnique(store, "treatments", c, (string)item["UniqueId"], true);
                    if (report != null)
                    {
                        report["IsDeleted"] = true;
                        report["ModifiedOn"] = Store.Now();
                        store.Changed();
                        deleted.Add(Out(report));
                    }
                }
                // Nothing deleted gives an empty body: the client's delete loop ends on it.
                return Json.Of(deleted.Count > 0 ? deleted : null);
            });

            api.MapGet("Treatment/GetTreatmentIdbyUserId", (HttpContext h) => Json.Of(new JsonObject
            {
                ["TreatmentIds"] = new JsonArray(Mine(store, "treatments", new Ctx(h, store)).Select(x => (JsonNode)Store.Int(x["Id"])).ToArray()),
                ["Status"] = 1,
                ["IsSuccess"] = true,
                ["Message"] = "OK"
            }));
            api.MapGet("Treatment/GetTreatmentsByTreatmentId", (HttpContext h, int treatmentId) =>
                Json.Of(Out(Mine(store, "treatments", new Ctx(h, store)).FirstOrDefault(x => Store.Int(x["Id"]) == treatmentId))));
            api.MapGet("Treatment/GetByUser", (HttpContext h) => Json.Of(new JsonArray(Mine(store, "treatments", new Ctx(h, store)).Select(x => (JsonNode)Out(x)).ToArray())));
            api.MapGet("Treatment/GetTreatmentByUniqueID", (HttpContext h, string uniqueId) =>
                Json.Of(Out(FindByUnique(store, "treatments", new Ctx(h, store), uniqueId, true))));
            api.MapGet("Treatment/GetTreatmentUpdates", (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                var envelope = store.Since(Mine(store, "treatments", c), "Id", c.Q("lastUpdate"));
                envelope["Result"] = new JsonArray(envelope["Result"].AsArray().OfType<JsonObject>().Select(x => (JsonNode)Out(x)).ToArray());
                return Json.Of(envelope);
            });
            #endregion

            #region Support requests
            api.MapPost("Support/SyncSupportRequest", async (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                var body = (await c.Body()).AsObject();
                // Requests sent without a login are kept too, under user 0.
                var old = c.User != null ? FindByUnique(store, "supportRequests", c, (string)body["UniqueId"])
                    : store.Rows("supportRequests").FirstOrDefault(x => Store.Int(x["AppUserId"]) == 0 && Store.Eq(x["UniqueId"], (string)body["UniqueId"]));
                var form = body.DeepClone().AsObject();
                form["Id"] = Store.Int(old?["Id"]) ?? store.NextId("supportRequests");
                form["AppUserId"] = c.UserId;
                form["IsSaved"] = false;
                form["IsSynced"] = true;
                form["Response"] = (string)old?["Response"] ?? (string)form["Response"];
                form["ModifiedOn"] = Store.Now();
                foreach (var market in (form["Markets"] as JsonArray ?? (JsonArray)(form["Markets"] = new JsonArray())).OfType<JsonObject>())
                {
                    market["SupportRequestUniqueId"] = (string)form["UniqueId"];
                }
                Replace(store, "supportRequests", old, form);
                Console.WriteLine($"[PestAppServer] support request {form["Id"]} from {c.User?["EmailAddress"] ?? form["Email"]}: {form["Request"]}");
                return Json.Of(form.DeepClone());
            });
            api.MapPost("Support/SyncDeleteSupportRequest", async (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                var body = (await c.Body()).AsObject();
                var form = FindByUnique(store, "supportRequests", c, (string)body["UniqueId"], true);
                if (form != null)
                {
                    form["IsDeleted"] = true;
                    form["ModifiedOn"] = Store.Now();
                    store.Changed();
                }
                // Known or not, the form is gone here: its UniqueId tells the client to drop its copy.
                return Json.Of(form?.DeepClone() ?? new JsonObject { ["UniqueId"] = (string)body["UniqueId"], ["IsDeleted"] = true });
            });
            api.MapGet("Support/GetSupportRequestsByUserDetails", (HttpContext h) => Json.Of(Json.Array(Mine(store, "supportRequests", new Ctx(h, store)))));
            api.MapGet("Support/GetSupportRequests", (HttpContext h) => Json.Of(Json.Array(Mine(store, "supportRequests", new Ctx(h, store)))));
            api.MapGet("Support/GetSupportRequestFormUpdates", (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                return Json.Of(store.Since(Mine(store, "supportRequests", c), "Id", c.Q("lastUpdate")));
            });
            api.MapGet("Master/GetSupportRequestFormById", (HttpContext h, int id) =>
                Json.Of(Mine(store, "supportRequests", new Ctx(h, store), true).FirstOrDefault(x => Store.Int(x["Id"]) == id)?.DeepClone()));
            api.MapGet("Support/GetSupportByUniqueID", (HttpContext h, string uniqueId) =>
                Json.Of(FindByUnique(store, "supportRequests", new Ctx(h, store), uniqueId, true)?.DeepClone() ?? new JsonObject { ["UniqueId"] = uniqueId, ["IsDeleted"] = false }));
            #endregion

            #region Uploaded videos
            api.MapPost("Video/UploadNew", async (HttpContext h) => { return await SaveVideo(h, store, false); });
            api.MapPost("Video/Upload", async (HttpContext h) => { return await SaveVideo(h, store, true); });
            api.MapPost("Video/UploadChunk", async (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                var form = await h.Request.ReadFormAsync();
                var part = form.Files["file1"];
                var uniqueId = Path.GetFileNameWithoutExtension(part?.FileName ?? string.Empty);
                var video = FindByUnique(store, "ppmVideos", c, uniqueId, false, "UniqueVideoId");
                if (c.User == null || part == null || video == null)
                {
                    return Results.BadRequest();
                }
                var path = Path.Combine(Directory.CreateDirectory(Path.Combine(store.UploadDir, "ppmvideos")).FullName, Path.GetFileName(part.FileName).ToLowerInvariant());
                if ((Store.Int(video["UploadedSize"]) ?? 0) == 0 && File.Exists(path))
                {
                    File.Delete(path);
                }
                using (var target = new FileStream(path, FileMode.Append))
                {
                    await part.CopyToAsync(target);
                }
                var size = (int)new FileInfo(path).Length;
                video["UploadedSize"] = size;
                if (size >= (Store.Int(video["TotalSize"]) ?? 0))
                {
                    video["Status"] = 2;
                    video["VideoURL"] = c.FileUrl("ppmvideos", path);
                    video["IsSynced"] = true;
                }
                video["ModifiedOn"] = Store.Now();
                store.Changed();
                return Json.Of(video.DeepClone());
            });
            api.MapGet("video/SendEmailNotification", (string email) =>
            {
                Console.WriteLine($"[PestAppServer] upload-complete mail for {email}");
                return Json.Of(Json.Response(true, "Mail written to the server log"));
            });
            api.MapGet("video/Delete", (HttpContext h, int id, string uniqueId) =>
            {
                var c = new Ctx(h, store);
                var video = FindByUnique(store, "ppmVideos", c, uniqueId, false, "UniqueVideoId") ?? Mine(store, "ppmVideos", c).FirstOrDefault(x => id > 0 && Store.Int(x["Id"]) == id);
                if (video == null)
                {
                    return Json.Of(Json.Response(false, "Video not found"));
                }
                video["IsDeleted"] = true;
                video["ModifiedOn"] = Store.Now();
                store.Changed();
                return Json.Of(Json.Response(true, "Video deleted"));
            });
            api.MapGet("video/GetByUser", (HttpContext h) => Json.Of(Json.Array(Mine(store, "ppmVideos", new Ctx(h, store)))));
            api.MapGet("Video/GetPPMVideoUpdates", (HttpContext h) =>
            {
                var c = new Ctx(h, store);
                return Json.Of(store.Since(Mine(store, "ppmVideos", c), "Id", c.Q("lastUpdate")));
            });
            #endregion
        }

        /// <summary>The request user's rows of a table (deleted ones only when asked); none without a user.</summary>
        private static IEnumerable<JsonObject> Mine(Store store, string table, Ctx c, bool withDeleted = false) =>
            c.User == null ? Enumerable.Empty<JsonObject>() : store.Rows(table).Where(x => Store.Int(x["AppUserId"]) == c.UserId && (withDeleted || x["IsDeleted"]?.GetValue<bool>() != true));

        private static JsonObject FindByUnique(Store store, string table, Ctx c, string uniqueId, bool withDeleted = false, string key = "UniqueId") =>
            string.IsNullOrWhiteSpace(uniqueId) ? null : Mine(store, table, c, withDeleted).FirstOrDefault(x => Store.Eq(x[key], uniqueId));

        private static void Replace(Store store, string table, JsonObject old, JsonObject row)
        {
            if (old != null)
            {
                store.Table(table).Remove(old);
            }
            store.Table(table).Add(row);
            store.Changed();
        }

        /// <summary>A report as the app reads it: a TreatmentAbout and the child lists always present.</summary>
        private static JsonObject Out(JsonObject report)
        {
            if (report == null)
            {
                return null;
            }
            var copy = report.DeepClone().AsObject();
            copy["TreatmentAbout"] ??= new JsonObject { ["UniqueId"] = (string)copy["TreatmentAboutUniqueId"] ?? string.Empty };
            foreach (var name in TreatmentChildren)
            {
                copy[name] ??= new JsonArray();
            }
            return copy;
        }

        /// <summary>Saves the multipart part file1 under uploads/{dir} and gives the formdata part and the stored name.</summary>
        private static async Task<(JsonObject Form, string File)> Upload(HttpContext h, Store store, string dir)
        {
            var form = await h.Request.ReadFormAsync();
            var data = (string)form["formdata"];
            var json = string.IsNullOrWhiteSpace(data) ? null : JsonNode.Parse(data).AsObject();
            var part = form.Files["file1"];
            if (part == null)
            {
                return (json, null);
            }
            var name = Path.GetFileName(part.FileName).ToLowerInvariant();
            using (var target = File.Create(Path.Combine(Directory.CreateDirectory(Path.Combine(store.UploadDir, dir)).FullName, name)))
            {
                await part.CopyToAsync(target);
            }
            return (json, name);
        }

        /// <summary>A new uploaded video: its thumbnail (UploadNew) or the whole video and thumbnail (Upload).</summary>
        private static async Task<IResult> SaveVideo(HttpContext h, Store store, bool whole)
        {
            var c = new Ctx(h, store);
            var form = await h.Request.ReadFormAsync();
            var video = JsonNode.Parse((string)form["formdata"] ?? "{}").AsObject();
            var uniqueId = (string)video["UniqueVideoId"];
            if (c.User == null || string.IsNullOrWhiteSpace(uniqueId))
            {
                return Results.BadRequest();
            }
            var dir = Directory.CreateDirectory(Path.Combine(store.UploadDir, "ppmvideos")).FullName;
            foreach (var part in form.Files)
            {
                var thumbnail = part.Name == (whole ? "file2" : "file1");
                var name = thumbnail ? $"{uniqueId}-thumbnail{Path.GetExtension(part.FileName)}".ToLowerInvariant() : Path.GetFileName(part.FileName).ToLowerInvariant();
                using (var target = File.Create(Path.Combine(dir, name)))
                {
                    await part.CopyToAsync(target);
                }
                video[thumbnail ? "ThumbnailURL" : "VideoURL"] = c.FileUrl("ppmvideos", name);
            }
            var old = FindByUnique(store, "ppmVideos", c, uniqueId, false, "UniqueVideoId");
            video["Id"] = Store.Int(old?["Id"]) ?? store.NextId("ppmVideos");
            video["AppUserId"] = c.UserId;
            video["IsThumbnailSynced"] = video["ThumbnailURL"] != null;
            video["Status"] = whole ? 2 : 1;
            video["IsSynced"] = whole;
            video["UploadedSize"] = whole ? Store.Int(video["TotalSize"]) : 0;
            video["ModifiedOn"] = Store.Now();
            Replace(store, "ppmVideos", old, video);
            return Json.Of(video.DeepClone());
        }
    }
}
