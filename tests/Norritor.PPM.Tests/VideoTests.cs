/*
 * Runs the video screens through device commands on an AppTestHost and checks the screen dump, the
 * server's rows and the uploaded files. Tests without an account reach Videos through Skip, and
 * the others use SignIn, which returns the token that Rows sends when asking the server for the
 * user's filters or videos. PickClip fills the upload form for a file made by Clip, a small MP4
 * whose headers give a known duration, and each test then taps done_tv itself, sometimes after
 * going offline. Each test owns its host in a using block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace Norritor.PPM.Tests
{
    // Video categories and a category's videos, the player, the video filters, uploading a
    // video and the user's own videos, on the device against the server stand-in.
    [Collection("AppSession")]
    public class VideoTests
    {
        /// <summary>
        /// Every signed-in test uses this address through SignIn.
        /// </summary>
        const string Email = "videos@example.com";

        [Fact]
        public void CategoriesListTheCountrysCategoriesAndACategoryOpensItsOwnVideos()
        {
            using (var app = new AppTestHost())
            {
                // Country 0 without sign-in lists its categories in English only.
                var screen = app.Run(Skip.Concat(new[] { "screen" }).ToArray());
                Assert.Contains("\"Product videos\"", screen);
                Assert.Contains("\"Technique\"", screen);
                Assert.DoesNotContain("Vidéos produits", screen);

                // Row 1 opens its own category's videos, so a video of the other category must not
                // appear.
                screen = app.Run("item videos_category_rv 1", "wait", "screen");
                Assert.Contains("activity: NorritorVideosActivity", screen);
                Assert.Contains("\"Gel placement basics\"", screen);
                Assert.DoesNotContain("Bifenox SC perimeter treatment", screen);
            }
        }

        /// <summary>
        /// Choosing country 1 and its first language shows French names, with the categories in a
        /// different order from the English list, and each row opens its own videos.
        /// </summary>
        [Fact]
        public void CategoriesAndTheirVideosFollowTheChosenLanguage()
        {
            using (var app = new AppTestHost())
            {
                var screen = app.Run("item countryrecyclerview 1", "tap textViewNext", "wait", "item languagerecyclerview 0", "tap textViewNext", "wait",
                    "tap skipLabel", "wait 2000", "tap videos_navigation", "wait", "screen");
                // The index prefixes pin the order: Techniques at row 0 and Vidéos produits at row
                // 1, the reverse of the English rows.
                Assert.Contains("[0]\n    video_category_tv  TextView  \"Techniques\"", screen);
                Assert.Contains("[1]\n    video_category_tv  TextView  \"Vidéos produits\"", screen);
                Assert.DoesNotContain("\"Technique\"", screen);

                // Row 1 is now the product videos category, so its French product video shows and
                // the other category's gel video does not.
                screen = app.Run("item videos_category_rv 1", "wait", "screen");
                Assert.Contains("\"Bifenox Pro en extérieur\"", screen);
                Assert.DoesNotContain("Pose du gel appât", screen);
            }
        }

        /// <summary>
        /// Tapping the first video of the first category opens the player with its embed url, title
        /// and description.
        /// </summary>
        [Fact]
        public void AVideoRowPlaysTheVideoInThePlayer()
        {
            using (var app = new AppTestHost())
            {
                app.Run(Skip);
                var screen = app.Run("item videos_category_rv 0", "wait", "item norritorVideosRecylerview 0", "wait", "screen");
                Assert.Contains("activity: YouTubeVideosActivity", screen);
                Assert.Contains("text_product_name  TextView  \"Bifenox SC perimeter treatment\"", screen);
                Assert.Contains("url: https://www.youtube.com/embed/aqz-KE-bpKQ", screen);
                Assert.Contains("\"Bifenox SC perimeter treatment — short demo\"", screen);
            }
        }

        /// <summary>
        /// Applying a category filter changes the filter icon and saves one filter row on the
        /// server, and done_tv then clears the choice on screen and on the server.
        /// </summary>
        [Fact]
        public void FiltersSaveTheChosenCategoriesToTheServerAndResetClearsThem()
        {
            using (var app = new AppTestHost())
            {
                var token = SignIn(app);
                Assert.Contains("iv_right  ImageView  background: drawable/filter_icon", app.Run("screen"));
                var screen = app.Run("tap iv_right", "wait", "item filtersTypeList 1", "tap applyFilters_button", "wait", "screen");
                Assert.Contains("iv_right  ImageView  background: drawable/filterapply_icon", screen);
                // Item 1 of the filter list is saved with ParentId 2 and the video.filters type.
                var saved = Rows(app, token, "Account/GetFilters").Single();
                Assert.Equal("video.filters", (string)saved["ParentType"]);
                Assert.Equal(2, (int)saved["ParentId"]);
                // Reopening the filter screen shows the saved choice selected.
                Assert.Contains("\"Technique\"  (selected)", app.Run("start VideoFiltersActivity", "screen"));

                screen = app.Run("tap done_tv", "wait", "screen");
                Assert.DoesNotContain("(selected)", screen);
                Assert.Empty(Rows(app, token, "Account/GetFilters"));
            }
        }

        /// <summary>
        /// Uploading a clip shows its duration and category, after which the server holds one video
        /// row and a file equal to the picked one.
        /// </summary>
        [Fact]
        public void UploadSendsThePickedVideoInChunksWithItsDetails()
        {
            using (var app = new AppTestHost())
            {
                var token = SignIn(app);
                // 1,200,000 bytes of media data plus 240 bytes of headers give a 1,200,240-byte
                // file.
                var clip = Clip(app, 1200000);
                var screen = app.Run(PickClip(clip).Concat(new[] { "screen" }).ToArray());
                // A duration of 125000 over a timescale of 1000 is 125 s, shown as 02:05.
                Assert.Contains("video_duration  TextView  \"02:05\"", screen);
                Assert.Contains("videoType_textview  TextView  \"Success stories\"", screen);

                screen = app.Run("tap done_tv", "wait", "screen");
                Assert.Contains("activity: VideosActivity", screen);
                Assert.Contains("videoDescTextView  TextView  \"My clip\"", screen);
                var video = Rows(app, token, "video/GetByUser").Single();
                Assert.Equal("Baiting under the sink", (string)video["Description"]);
                Assert.Equal(2, (int)video["PPMVideoCategoryId"]);
                // UploadedSize must equal the whole file, headers included.
                Assert.Equal(new FileInfo(clip).Length, (long)video["UploadedSize"]);
                var stored = Path.Combine(app.Server.StateDir, "uploads", "ppmvideos", (string)video["UniqueVideoId"] + ".mp4");
                // Byte-for-byte equality shows the chunks were joined in order with nothing
                // missing.
                Assert.Equal(File.ReadAllBytes(clip), File.ReadAllBytes(stored));
                Assert.NotNull(video["ThumbnailURL"]);
            }
        }

        /// <summary>
        /// Offline, the list shows the video at 0% without its menu and the server has nothing;
        /// back online the upload finishes and the menu appears.
        /// </summary>
        [Fact]
        public void MyVideosShowTheUploadPercentageUntilTheUploadResumes()
        {
            using (var app = new AppTestHost())
            {
                var token = SignIn(app);
                app.Run(PickClip(Clip(app, 600000)));
                var screen = app.Run("net off", "tap done_tv", "wait", "screen");
                // The category line shows the upload percentage while nothing has been sent.
                Assert.Contains("videoCategoryTextView  TextView  \"Uploading 0%\"", screen);
                Assert.DoesNotContain("moreImageView", screen);
                Assert.Empty(Rows(app, token, "video/GetByUser"));

                // Back online, the upload resumes; the list refreshes every five seconds.
                screen = app.Run("net on", "wait 3000", "wait 3000", "screen");
                Assert.Contains("moreImageView", screen);
                Assert.DoesNotContain("Uploading", screen);
                var video = Rows(app, token, "video/GetByUser").Single();
                Assert.Equal(2, (int)video["Status"]);
            }
        }

        /// <summary>
        /// The form checks the title, then the category, then the description, one message per tap
        /// of done_tv, and sends nothing while any of them is missing.
        /// </summary>
        [Fact]
        public void UploadAsksForTitleCategoryAndDescriptionInTurn()
        {
            using (var app = new AppTestHost())
            {
                var token = SignIn(app);
                // A file whose duration cannot be read shows a zero duration.
                var plain = Path.Combine(app.Server.StateDir, "plain.mp4");
                // 1000 zero bytes hold no MP4 boxes to read a duration from.
                File.WriteAllBytes(plain, new byte[1000]);
                Assert.Contains("video_duration  TextView  \"00:00\"", app.Run("item tabLayout 1", "wait", "tap upload_video_layout", "wait", "pick " + plain, "wait", "screen"));
                Assert.Contains("message: Empty Title", app.Run("tap done_tv", "screen"));
                // Each message is closed with OK before the next field is filled.
                Assert.Contains("message: Select Category", app.Run("tap \"OK\"", "type videoTitleTextView My clip", "tap done_tv", "screen"));
                var screen = app.Run("tap \"OK\"", "tap categoryType", "item listview 0", "tap done_tv", "screen");
                Assert.Contains("message: Empty Description", screen);
                Assert.Contains("activity: UploadVideoActivity", screen);
                Assert.Empty(Rows(app, token, "video/GetByUser"));
            }
        }

        /// <summary>
        /// A delete made offline fails with a message and keeps the video; online it asks for
        /// confirmation and removes the video from the list and the server.
        /// </summary>
        [Fact]
        public void DeletingAnUploadedVideoRemovesItOnTheServerAndFromTheList()
        {
            using (var app = new AppTestHost())
            {
                var token = SignIn(app);
                app.Run(PickClip(Clip(app, 1000)));
                // The two 3-second waits span the five-second list refresh, so the uploaded video
                // is listed before the checks.
                app.Run("tap done_tv", "wait 3000", "wait 3000");
                Assert.Single(Rows(app, token, "video/GetByUser"));
                // Offline, the failed delete keeps the video and tells of the missing connection.
                Assert.DoesNotContain("error", app.Run("net off", "tap moreImageView", "item listView 0", "tap \"OK\""));
                var offline = app.Run("wait", "screen");
                Assert.Contains("message: No internet connection.", offline);
                Assert.Contains("\"My clip\"", offline);
                app.Run("tap \"OK\"", "net on");
                Assert.Single(Rows(app, token, "video/GetByUser"));
                // Online, the same menu item asks Cancel or OK before deleting.
                Assert.Contains("\"Cancel\" | \"OK\"", app.Run("tap moreImageView", "item listView 0", "screen"));

                var screen = app.Run("tap \"OK\"", "wait", "screen");
                Assert.DoesNotContain("\"My clip\"", screen);
                Assert.Contains("no_videos_found_view_txt  TextView  \"Upload Video Desc\"", screen);
                Assert.Empty(Rows(app, token, "video/GetByUser"));
            }
        }

        /// <summary>
        /// Country 0 goes on without a language step, unlike country 1 in the language test, and
        /// the steps end on the Videos tab.
        /// </summary>
        static readonly string[] Skip = { "item countryrecyclerview 0", "tap textViewNext", "wait", "tap skipLabel", "wait 2000", "tap videos_navigation", "wait" };

        // An NA account made and verified on the server, then logged in on the device; ends on Videos.
        static string SignIn(AppTestHost app)
        {
            // true picks North America, and the returned token is what Rows sends as the
            // Authorization header.
            var token = app.SignIn(Email, true, "Passw0rd1");
            app.Run("tap videos_navigation", "wait");
            return token;
        }

        /// <summary>
        /// Leaves the form filled but unsent, so a test can go offline or read the screen before
        /// tapping done_tv; category item 1 is the one shown as Success stories.
        /// </summary>
        static string[] PickClip(string clip) => new[] { "item tabLayout 1", "wait", "tap upload_video_layout", "wait", "pick " + clip, "wait",
            "type videoTitleTextView My clip", "tap categoryType", "item listview 1", "type videoDescription Baiting under the sink" };

        // A picked video: an MP4 whose movie header gives 125 s and whose track is 320x240, then `size` bytes of media data.
        static string Clip(AppTestHost app, int size)
        {
            // An MP4 box: a four-byte size that counts its own eight header bytes, the four-letter
            // type, then the contents.
            byte[] Box(string type, params byte[][] parts)
            {
                var content = parts.SelectMany(p => p).ToArray();
                // BitConverter gives the host's byte order, and on a little-endian machine
                // reversing it gives the big-endian order MP4 sizes use.
                var length = BitConverter.GetBytes(8 + content.Length).Reverse();
                return length.Concat(Encoding.ASCII.GetBytes(type)).Concat(content).ToArray();
            }
            byte[] Int(uint value) => BitConverter.GetBytes(value).Reverse().ToArray();
            // mvhd version 0: twelve zero bytes for version, flags and the two times, then
            // timescale 1000 and duration 125000, then zeros, making a 108-byte box.
            var mvhd = Box("mvhd", new byte[12], Int(1000), Int(125000), new byte[80]);
            // In tkhd the width and height follow 76 bytes and are 16.16 fixed point, so 320 << 16
            // reads as 320.
            var tkhd = Box("tkhd", new byte[76], Int(320 << 16), Int(240 << 16));
            var path = Path.Combine(app.Server.StateDir, "clip.mp4");
            // The file is ftyp (16 bytes, brand isom), then a 216-byte moov holding mvhd and a
            // trak with tkhd, then mdat with size zero bytes.
            File.WriteAllBytes(path, Box("ftyp", Encoding.ASCII.GetBytes("isom"), new byte[4]).Concat(Box("moov", mvhd, Box("trak", tkhd))).Concat(Box("mdat", new byte[size])).ToArray());
            return path;
        }

        // The user's rows as the server gives them back (deleted ones left out); the test asks past the device's network.
        static JsonObject[] Rows(AppTestHost app, string token, string route)
        {
            // With UseProxy false the request goes straight to the loopback server.
            using (var http = new HttpClient(new HttpClientHandler { UseProxy = false }))
            {
                http.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", token);
                // Routes sit under /api/NA/, the region of the account SignIn makes, and Result
                // blocks until the body arrives.
                return JsonNode.Parse(http.GetStringAsync(app.Server.Url + "/api/NA/" + route).Result).AsArray().OfType<JsonObject>().ToArray();
            }
        }
    }
}
