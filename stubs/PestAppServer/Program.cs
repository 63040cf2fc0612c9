// Stand-in for the app's API server: entry point, request context and the JSON helpers the routes share.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PestAppServer
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>
        /// Builds the server: seed data from <c>data/</c> beside the binary (or <c>--data DIR</c>), what users send kept in
        /// <c>--state DIR</c>, <c>PESTAPP_STATE_DIR</c> or a folder in the temp directory.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var config = builder.Configuration;
            var dataDir = config["data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
            var stateDir = config["state"] ?? Environment.GetEnvironmentVariable("PESTAPP_STATE_DIR") ?? Path.Combine(Path.GetTempPath(), "pestappserver");
            var store = new Store(dataDir, stateDir);
            var app = builder.Build();
            var gate = new SemaphoreSlim(1, 1);
            // One request at a time: the store is plain JSON in memory.
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    // What a request changed is saved before its answer leaves, and again at its end.
                    context.Response.OnStarting(() => { store.SaveIfChanged(); return Task.CompletedTask; });
                    await next();
                    store.SaveIfChanged();
                }
                finally
                {
                    gate.Release();
                }
            });
            var api = app.MapGroup("/api/{cc}");
            CatalogueRoutes.Map(api, store);
            AccountRoutes.Map(api, store);
            UserDataRoutes.Map(api, store);
            app.MapFallback((HttpContext c) =>
            {
                Console.WriteLine($"[PestAppServer] no route for {c.Request.Method} {c.Request.Path}{c.Request.QueryString}");
                return Results.NotFound();
            });
            Console.WriteLine($"[PestAppServer] seed data {dataDir}, state {stateDir}");
            return app;
        }
    }

    /// <summary>
    /// What one request is about: the country segment of the URL, that country's row, the user the token names and
    /// the language to answer in.
    /// </summary>
    public class Ctx
    {
        public Ctx(HttpContext http, Store store)
        {
            this.Http = http;
            this.Code = (string)http.Request.RouteValues["cc"] ?? "Global";
            this.Country = store.Rows("countries").FirstOrDefault(x => Store.Eq(x["Code"], this.Code));
            var token = http.Request.Headers.Authorization.ToString();
            this.User = string.IsNullOrWhiteSpace(token) ? null : store.Rows("users").FirstOrDefault(x => (string)x["AccessToken"] == token);
            this.Base = $"{http.Request.Scheme}://{http.Request.Host}/api/{this.Code}";
            this.LanguageId = Store.Int(this.User?["LanguageId"]) ?? Store.Int(this.Country?["LanguageId"]) ?? 1;
        }

        public HttpContext Http { get; }
        public string Code { get; }
        public JsonObject Country { get; }
        public JsonObject User { get; }
        public string Base { get; }
        public int LanguageId { get; }
        public int UserId => Store.Int(this.User?["Id"]) ?? 0;

        public string Q(string name) => (string)this.Http.Request.Query[name];

        /// <summary>Absolute URL under which GetDocument serves a file of the given folder.</summary>
        public string FileUrl(string dir, string name) => $"{this.Base}/Document/GetDocument/{dir}/?fileName={Path.GetFileName(name).ToLowerInvariant()}";

        public async Task<JsonNode> Body()
        {
            return await JsonNode.ParseAsync(this.Http.Request.Body);
        }
    }

    public static class Json
    {
        /// <summary>A JSON answer; null gives an empty body, which the client reads as "nothing".</summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static IResult Of(JsonNode node) => Results.Text(node?.ToJsonString(Options) ?? string.Empty, "application/json; charset=utf-8");

        public static IResult Of(bool value) => Results.Text(value ? "true" : "false", "application/json");

        public static IResult Of(int value) => Results.Text(value.ToString(), "application/json");

        public static JsonArray Array(IEnumerable<JsonNode> rows) => new JsonArray(rows.Select(x => x?.DeepClone()).ToArray());

        public static JsonObject Response(bool ok, string message) => new JsonObject { ["IsSuccess"] = ok, ["Message"] = message, ["Status"] = ok ? "Success" : "Failed" };
    }
}
