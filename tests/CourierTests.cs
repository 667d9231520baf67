/*
 * Runs the Courier's save and load coroutines against a fresh folder from TestKit.FreshEngine and
 * checks what each leaves behind: file paths, one-shot Retrieve results and the busy state that
 * makes a later load wait. Every coroutine goes through Run, which ticks Runtime frames and sleeps
 * between batches until the routine ends or five seconds pass. Several tests chain two loads to
 * show that a failed or empty first load does not keep the second one waiting.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ArtColoringBook.Coloring;
using ArtColoringBook.Model;
using ArtColoringBook.Utils;
using UnityEngine;
using Xunit;

namespace ArtColoringBook.Tests
{
    public class CourierTests
    {
        /// <summary>
        /// Folder made fresh by TestKit.FreshEngine; the expected file paths below are built from
        /// it.
        /// </summary>
        private readonly string dir;
        private readonly Courier courier;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder and its own
        /// Courier component.
        /// </summary>
        public CourierTests()
        {
            dir = TestKit.FreshEngine();
            courier = new GameObject("Courier").AddComponent<Courier>();
        }

        /// <summary>
        /// Starts the routine on the courier and runs frames until it ends; file work happens on
        /// worker threads, so real time is given between batches of frames.
        /// </summary>
        private void Run(IEnumerator routine)
        {
            bool done = false;
            courier.StartCoroutine(Track(routine, () => done = true));
            Stopwatch clock = Stopwatch.StartNew();
            // RunUntil is given 30 frames per call and the loop ends once it reports true; the
            // stopwatch caps the whole wait at 5000 ms, so a stuck routine fails the assert below
            // instead of hanging the run.
            while (!Runtime.RunUntil(() => done, 30) && clock.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(2);
            }
            Assert.True(done, "the coroutine did not finish");
        }

        private IEnumerator Track(IEnumerator routine, System.Action done)
        {
            // Yielding the started Coroutine makes Track wait until the routine has fully finished
            // before the flag is set.
            yield return courier.StartCoroutine(routine);
            done();
        }

        [Fact]
        public void Progress_SavedAsPngThenLoaded_GivesTheSamePixelsOnce()
        {
            Texture2D picture = new Texture2D(3, 2);
            // Six colours fill the 3x2 texture row by row; the last carries alpha 0.8, so the
            // round trip must keep transparency too.
            Color[] pixels =
            {
                new Color(1f, 0f, 0f), new Color(0f, 1f, 0f), new Color(0f, 0f, 1f),
                Color.black, Color.white, new Color(0.2f, 0.4f, 0.6f, 0.8f)
            };
            picture.SetPixels(pixels);
            picture.Apply();
            Sketch sketch = new Sketch { id = 7 };

            Run(courier.SavingProgress(picture, sketch));

            // The progress file is named from the sketch id, 7, and the sketch records that path.
            Assert.Equal(dir + "/7_progress.png", sketch.progressPath);
            Assert.True(courier.IsStarted(sketch));

            Run(courier.LoadingProgress(sketch));
            Texture2D loaded = courier.RetrieveTexture();

            Assert.Equal(3, loaded.width);
            Assert.Equal(2, loaded.height);
            Color[] back = loaded.GetPixels();
            for (int i = 0; i < pixels.Length; i++)
            {
                TestKit.SameColor(pixels[i], back[i]);
            }
            // RetrieveTexture hands the loaded texture over only once; a second call gives null.
            Assert.Null(courier.RetrieveTexture());
        }

        [Fact]
        public void ResetSketch_RemovesTheProgress_SoTheSketchIsNoLongerStarted()
        {
            Sketch sketch = new Sketch { id = 3 };
            Run(courier.SavingProgress(new Texture2D(2, 2), sketch));

            courier.ResetSketch(sketch);

            // ResetSketch is checked with no frames run after it, so its file removal takes effect
            // within the call.
            Assert.False(File.Exists(sketch.progressPath));
            Assert.False(courier.IsStarted(sketch));
        }

        [Fact]
        public void MissingProgress_GivesNoTexture_AndDoesNotHoldTheNextLoad()
        {
            string mapFile = Path.Combine(dir, "map.json");
            // The map is stored as (zone, count) pairs: zone 0 for 1 pixel, then zone 4 for 3,
            // which expands to 0 4 4 4 with a zone-4 count of 3, as asserted below.
            File.WriteAllText(mapFile, "{\"map\":[0,1,4,3],\"width\":2,\"height\":2}");
            // progressPath points at a file that was never written, so the progress load finds
            // nothing.
            Sketch sketch = new Sketch { id = 8, progressPath = courier.GetProgressPath(8), mapPath = mapFile };

            Run(courier.LoadingProgress(sketch));
            Assert.Null(courier.RetrieveTexture());

            // LoadingData waits while another load is busy.
            Run(courier.LoadingData(sketch));
            // Had the empty progress load left the courier busy, the Run above would have timed
            // out before reaching here.
            MapBuilder builder = courier.RetrieveMapBuilder();

            Assert.Equal(new[] { 0, 4, 4, 4 }, builder.map.map);
            Assert.Equal(3, builder.GetZoneCount(4));
        }

        [Fact]
        public void FailedDownloads_GiveNoPreviewNoMap_SaveNothing_ReportTheFailure_AndHoldNoLoad()
        {
            // Both downloads go to a loopback port from Backend.FreePort and are expected to fail.
            string url = "http://127.0.0.1:" + Backend.FreePort() + "/";
            Sketch sketch = new Sketch { id = 9, previewPath = courier.GetPreviewPath(9), previewUrl = url + "9_preview.png", mapPath = courier.GetMapPath(9), mapUrl = url + "9_map.json" };
            int failures = 0;
            // OnConnectionFailed is static and shared by every courier, so it is reset in finally
            // to keep this counter out of other tests.
            Courier.OnConnectionFailed = () => failures++;
            try
            {
                Run(courier.LoadingPreview(sketch));
                Assert.Null(courier.RetrieveTexture());

                Run(courier.LoadingData(sketch));
                Assert.Null(courier.RetrieveMapBuilder());
                Assert.False(File.Exists(courier.GetMapPath(9)), "the failed map was cached");
                // One failure each for the preview and the map.
                Assert.Equal(2, failures);

                // Waits while another load is busy.
                Run(courier.LoadingLibraryBackup());
            }
            finally
            {
                Courier.OnConnectionFailed = null;
            }
        }

        [Fact]
        public void ServerReplyThatIsNotJson_GivesNoResponse_AndDoesNotHoldTheNextRequest()
        {
            string page = Path.Combine(dir, "error.html");
            File.WriteAllText(page, "<html><body>502 Bad Gateway</body></html>");
            ServerBehavoir server = courier.gameObject.AddComponent<ServerBehavoir>();
            // Both URLs point at a local HTML file, so the reply is readable but is not JSON.
            server.categoriesUrl = server.adsUrl = new System.Uri(page).AbsoluteUri;

            Run(server.RequestingCategories());
            Assert.Null(server.RetrieveCategoriesResponse());

            // Waits while another request is busy.
            Run(server.RequestingAds());
            Assert.Null(server.RetrieveAdsResponse());
            // busy must be back to false after a reply that could not be parsed.
            Assert.False(server.busy);
        }

        [Fact]
        public void LibraryBackup_SavedThenLoaded_GivesTheCategoriesBackOnce()
        {
            Library library = new Library
            {
                categories = new[]
                {
                    new Category
                    {
                        id = 1, title = "Animals",
                        images = new[] { new Sketch { id = 11 }, new Sketch { id = 12, premium = true, mapUrl = "http://host/12.json" } }
                    }
                }
            };

            // Saving writes the library to the categories file that LoadingLibraryBackup reads
            // back.
            Run(courier.Saving(library));
            Assert.True(File.Exists(courier.GetCategoriesPath()));

            Run(courier.LoadingLibraryBackup());
            Library restored = courier.RetrieveLibrary();

            // The restored library is a new object read from the file, so the premium and mapUrl
            // checks show which fields survive the round trip.
            Assert.NotSame(library, restored);
            Assert.Equal("Animals", restored.categories[0].title);
            Assert.Equal(2, restored.categories[0].images.Length);
            Sketch sketch = restored.GetSketch(12);
            Assert.True(sketch.premium);
            Assert.Equal("http://host/12.json", sketch.mapUrl);
            Assert.Null(courier.RetrieveLibrary());
        }

        [Fact]
        public void LibraryBackup_WithoutASavedFile_GivesNoLibrary()
        {
            // The fresh folder holds no categories file, so the backup load ends without a
            // library.
            Run(courier.LoadingLibraryBackup());

            Assert.Null(courier.RetrieveLibrary());
        }
    }
}
