/*
 * Checks History's undo and redo cursor over its log of events and how a HistoryEvent collects its
 * steps. A History is filled with AddEvent; Undo walks back through the log and Do walks forward
 * again, each returning null past its end, and adding after an undo drops the undone events. An
 * event built with an after fill holds one step and is closed, while one built with only a before
 * fill stays open and gathers steps through Add until Close.
 */
using ArtColoringBook.Coloring;
using UnityEngine;
using Xunit;

namespace ArtColoringBook.Tests
{
    public class HistoryTests
    {
        /// <summary>
        /// Each tap gets a red level of zone / 10 and uses its zone as both hit x and index, so
        /// taps with different zones never compare equal.
        /// </summary>
        private static HistoryEvent Tap(int zone)
        {
            return new HistoryEvent(new FillType(new Color(zone / 10f, 0f, 0f)), null, new Vector2(zone, 0f), zone);
        }

        private static History Log(params HistoryEvent[] events)
        {
            History history = new History();
            foreach (HistoryEvent e in events)
            {
                history.AddEvent(e);
            }
            return history;
        }

        [Fact]
        public void Undo_GivesEventsNewestFirst_ThenNull()
        {
            HistoryEvent a = Tap(1), b = Tap(2);
            History history = Log(a, b);

            Assert.Same(b, history.Undo());
            Assert.Same(a, history.Undo());
            // IsFist reports the cursor back at the start of the log.
            Assert.True(history.IsFist());
            Assert.Null(history.Undo());
        }

        [Fact]
        public void Do_GivesUndoneEventsBackInOrder_ThenNull()
        {
            HistoryEvent a = Tap(1), b = Tap(2);
            History history = Log(a, b);
            history.Undo();
            history.Undo();

            Assert.Same(a, history.Do());
            Assert.False(history.IsLast());
            Assert.Same(b, history.Do());
            Assert.True(history.IsLast());
            Assert.Null(history.Do());
        }

        [Fact]
        public void NewEventAfterUndo_CutsTheRedoBranch()
        {
            HistoryEvent a = Tap(1), b = Tap(2), c = Tap(3), d = Tap(4);
            History history = Log(a, b, c);
            history.Undo();
            history.Undo();

            history.AddEvent(d);

            // b and c, the undone events, are dropped and d follows a directly, so nothing remains
            // to redo.
            Assert.Equal(new[] { a, d }, history.log);
            Assert.Null(history.Do());
            Assert.Same(d, history.Undo());
            Assert.Same(a, history.Undo());
        }

        [Fact]
        public void Clean_ForgetsEverything()
        {
            History history = Log(Tap(1), Tap(2));

            history.Clean();

            Assert.Equal(0, history.GetEventsCount());
            Assert.True(history.IsFist());
            Assert.Null(history.Undo());
            Assert.Null(history.Do());
        }

        [Fact]
        public void SingleStepEvent_IsClosedAndIgnoresAdds()
        {
            HistoryEvent e = Tap(1);

            // Ignored: the event was closed when built, so after and index keep only the first
            // step.
            e.Add(new FillType(), new Vector2(5f, 5f), 5);

            Assert.False(e.IsOpen());
            Assert.Single(e.after);
            Assert.Equal(new[] { 1 }, e.index);
        }

        [Fact]
        public void OpenEvent_CollectsStepsUntilClosed()
        {
            FillType before = new FillType();
            HistoryEvent stroke = new HistoryEvent(before);
            Assert.True(stroke.IsOpen());

            stroke.Add(new FillType(), new Vector2(1f, 2f), 3);
            stroke.Add(new FillType(), new Vector2(2f, 2f), 3);
            stroke.Close();
            // Added after Close, so it is not recorded.
            stroke.Add(new FillType(), new Vector2(9f, 9f), 3);

            Assert.False(stroke.IsOpen());
            Assert.Same(before, stroke.before);
            Assert.Equal(2, stroke.after.Count);
            Assert.Equal(new[] { new Vector2(1f, 2f), new Vector2(2f, 2f) }, stroke.hit);
            Assert.Equal(new[] { 3, 3 }, stroke.index);
        }

        [Fact]
        public void Equals_ComparesZonesAndFills_NotHitsOrBefore()
        {
            Color red = new Color(1f, 0f, 0f);
            HistoryEvent e = new HistoryEvent(new FillType(red), null, new Vector2(1f, 1f), 4);

            // Same zone and same colour, though in separate FillType instances, with a different
            // hit and a non-null before: still equal.
            Assert.True(e.Equals(new HistoryEvent(new FillType(red), new FillType(), new Vector2(7f, 3f), 4)));
            Assert.False(e.Equals(new HistoryEvent(new FillType(red), null, new Vector2(1f, 1f), 5)));
            Assert.False(e.Equals(new HistoryEvent(new FillType(new Color(0f, 0f, 1f)), null, new Vector2(1f, 1f), 4)));
        }
    }
}
