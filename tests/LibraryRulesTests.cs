/*
 * Exercises the library rules on small hand-built data: how a Category takes server pages, how
 * Library finds a sketch by id, where a Racks drag settles and how Courier.Restart lets a waiting
 * load go on. The fresh folder from TestKit.FreshEngine gives the expected local sketch paths. The
 * racks check drives drags through a subclass with the canvas scale fixed at 2 and runs frames
 * before reading the page and padding. The last check holds a preview load open on a silent local
 * socket so the courier stays busy until Restart.
 */
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ArtColoringBook.Core;
using ArtColoringBook.JSON;
using ArtColoringBook.Model;
using ArtColoringBook.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Category = ArtColoringBook.Model.Category;

namespace ArtColoringBook.Tests
{
    /// <summary>
    /// The rules the menu's library rests on: a category's server pages, the library lookup, the
    /// rack's page maths and the courier's busy flag.
    /// </summary>
    public class LibraryRulesTests
    {
        /// <summary>
        /// xUnit creates a new instance per test, so this initialiser gives each test a fresh
        /// folder.
        /// </summary>
        private readonly string dir = TestKit.FreshEngine();

        private static CategoriesIdResponse Page(string next, string previous, params int[] ids)
        {
            // Each id becomes a bare Sketch; the next and previous links are copied onto the
            // category by the load calls.
            return new CategoriesIdResponse { next = next, previous = previous, results = ids.Select(id => new Sketch { id = id }).ToArray() };
        }

        [Fact]
        public void CategoryPages_FirstReplaces_NextAppends_TakingTheLinks_AndTheCouriersLocalPaths()
        {
            GameObject go = new GameObject("CController");
            // The CController and its Courier are in place before any page is loaded; the path
            // checks below expect the courier's folder.
            go.AddComponent<CController>().courier = go.AddComponent<Courier>();
            Category category = new Category { id = 1, images = new[] { new Sketch { id = 99 } } };

            // LoadImages drops the existing sketch 99 and keeps the page's order, 11 then 10.
            category.LoadImages(Page("page2", null, 11, 10));
            Assert.Equal(new[] { 11, 10 }, category.images.Select(s => s.id));
            Assert.Equal("page2", category.next);

            // LoadAddImages appends and takes both links from the page, so next becomes null
            // because this page has none.
            category.LoadAddImages(Page(null, "page1", 2));
            Assert.Equal(new[] { 11, 10, 2 }, category.images.Select(s => s.id));
            Assert.Null(category.next);
            Assert.Equal("page1", category.previous);

            // Every path is built from the sketch id, here 2, inside the fresh folder.
            Sketch sketch = category.GetSketch(2);
            Assert.Equal(dir + "/2.png", sketch.texturePath);
            Assert.Equal(dir + "/2_preview.png", sketch.previewPath);
            Assert.Equal(dir + "/2_progress.png", sketch.progressPath);
            Assert.Equal(dir + "/2.txt", sketch.fillingPath);
            Assert.Equal(dir + "/map_2.json", sketch.mapPath);
        }

        [Fact]
        public void LibraryLookup_FindsTheFirstSketchWithTheIdInCategoryOrder()
        {
            // A filter category repeats sketches of the others, so an id can be in two categories.
            Sketch first = new Sketch { id = 7 };
            Sketch nine = new Sketch { id = 9 };
            Library library = new Library
            {
                categories = new[]
                {
                    new Category { id = 1 },
                    new Category { id = 2, images = new[] { new Sketch { id = 5 }, first } },
                    new Category { id = 4, filter = true, images = new[] { new Sketch { id = 7 }, nine } }
                }
            };

            // Category 2 comes before filter category 4, so its sketch 7 is returned rather than
            // the repeat.
            Assert.Same(first, library.GetSketch(7));
            Assert.Same(nine, library.GetSketch(9));
            Assert.Null(library.GetSketch(3));
            // A library with no categories set gives null instead of failing.
            Assert.Null(new Library().GetSketch(7));
        }

        /// <summary>Racks with the drag and the current page reachable, on a canvas of scale 2.</summary>
        private class PagedRacks : Racks
        {
            /// <summary>
            /// current is the index of the page the last drag settled on.
            /// </summary>
            public int Current
            {
                get { return current; }
            }

            /// <summary>
            /// The strip's left padding places the pages: page n rests at -1020 n.
            /// </summary>
            public int Padding
            {
                get { return racksTransform.GetComponent<HorizontalLayoutGroup>().padding.left; }
            }

            /// <summary>
            /// One drag step is sent and ended at once, so the strip settles without further input.
            /// </summary>
            public void Drag(float pixels)
            {
                OnRacksDrag(new Vector2(pixels, 0f));
                OnRacksDragFinished();
            }

            /// <summary>
            /// Fixed at 2, so drag pixels become layout units by halving: 4080 px move 2040 units
            /// before damping.
            /// </summary>
            protected override float GetScaleFactor()
            {
                return 2f;
            }
        }

        private static RectTransform Strip(string name, float width, float spacing)
        {
            GameObject go = new GameObject(name);
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, 100f);
            go.AddComponent<HorizontalLayoutGroup>().spacing = spacing;
            return (RectTransform)go.transform;
        }

        private static T Sized<T>(string name, float width) where T : Component
        {
            GameObject go = new GameObject(name);
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, 100f);
            return go.AddComponent<T>();
        }

        [Fact]
        public void Racks_DragEndsOnTheNearestPage_WhichSitsIndexTimesWidthPlusSpacingLeft()
        {
            // Three pages 1000 wide, 20 apart: page n rests at padding -1020 n.
            GameObject go = new GameObject("Racks");
            // The object stays inactive while its fields are set, so Awake and OnEnable run only
            // once the strips and rack are in place.
            go.SetActive(false);
            PagedRacks racks = go.AddComponent<PagedRacks>();
            racks.racksTransform = Strip("Shelves", 1000f, 20f);
            racks.labelsTransform = Strip("Labels", 300f, 10f);
            racks.instance = new GameObject("Rack").AddComponent<Rack>();
            racks.instance.Init("Main", Enumerable.Range(0, 3).Select(i => Sized<Shelf>("Shelf" + i, 1000f)).ToArray(),
                Enumerable.Range(0, 3).Select(i => Sized<Label>("Label" + i, 100f)).ToArray());
            go.SetActive(true);

            // 4080 px at scale 2, damped to 75%: padding -1530, 1.5 pages, nearest page 2.
            racks.Drag(-4080f);
            // Frames pass before the check so the settle can reach its target.
            Runtime.RunFrames(5);
            Assert.Equal(2, racks.Current);
            Assert.Equal(-2040, racks.Padding);

            // +1900 px: +713, padding -1327, 1.3 pages, page 1.
            racks.Drag(1900f);
            Runtime.RunFrames(5);
            Assert.Equal(1, racks.Current);
            Assert.Equal(-1020, racks.Padding);

            // A few pixels right: the padding snaps back left to page 1 (the steps are under a unit).
            racks.Drag(4f);
            Runtime.RunFrames(5);
            Assert.Equal(-1020, racks.Padding);

            // Past the last page: the last page.
            racks.Drag(-8000f);
            Runtime.RunFrames(5);
            Assert.Equal(2, racks.Current);
            Assert.Equal(-2040, racks.Padding);
        }

        private static IEnumerator Track(IEnumerator routine, System.Action done)
        {
            // Yielding the IEnumerator runs it as a nested routine on the host, so done is set
            // only after the load returns.
            yield return routine;
            done();
        }

        [Fact]
        public void CourierRestart_FreesTheBusyFlagOfALoadThatNeverEnds()
        {
            Courier courier = new GameObject("Courier").AddComponent<Courier>();
            // A Rack serves only as a second MonoBehaviour, running the backup load apart from the
            // courier's own coroutines.
            MonoBehaviour host = new GameObject("Host").AddComponent<Rack>();
            // Takes the connection but never answers.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                string url = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/4_preview.png";
                courier.StartCoroutine(courier.LoadingPreview(new Sketch { id = 4, previewPath = dir + "/4_preview.png", previewUrl = url }));
                bool done = false;
                host.StartCoroutine(Track(courier.LoadingLibraryBackup(), () => done = true));

                // Twenty frames pass while the pending preview still holds the courier busy.
                Runtime.RunFrames(20);
                Assert.False(done, "the backup load ran while the preview load was busy");

                courier.Restart();
                // A few frames let the waiting backup load see the freed flag and finish.
                Runtime.RunFrames(3);
                Assert.True(done, "the backup load is still held after Restart");
            }
            finally
            {
                // The listener is stopped whether or not the asserts passed.
                silent.Stop();
            }
        }
    }
}
