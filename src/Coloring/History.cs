/*
 * Linear undo/redo log with a cursor: current points at the last applied event and is -1 when
 * there is none. Undo returns the event at the cursor and then steps back. Do steps forward and
 * returns that event. Adding an event drops any undone events after the cursor.
 */
using System.Collections.Generic;

namespace ArtColoringBook.Coloring {
    public class History {
        public List<HistoryEvent> log;
        // Current position in the log
        public int current;

        public History() {
            Clean();
        }
        public void Clean() {
            log = new List<HistoryEvent>();
            current = -1;
        }

        public void AddEvent(HistoryEvent e) {
            // We delete the rest of the stack.
            if (current < GetLastEventIndex()) {
                int toCut = current + 1;
                log.RemoveRange(toCut, log.Count - toCut);
            }
            log.Add(e);
            current = GetLastEventIndex();
        }

        public HistoryEvent GetCurrent() {
            if (current < 0) {
                return null;
            }
            return log[current];
        }

        public HistoryEvent Undo() {
            if (current < 0) {
                return null;
            }
            HistoryEvent undone = GetCurrent();
            current -= 1;
            return undone;
        }
        

        public int GetEventsCount() {
            return log.Count;
        }

        public HistoryEvent Do() {
            // Returns null when there is no undone event left to redo.
            if (current >= GetLastEventIndex()) {
                return null;
            }
            current += 1;
            return GetCurrent();
        }

        public bool IsFist() {
            return current == -1;
        }

        public bool IsLast() {
            return current == log.Count - 1;
        }

        private int GetLastEventIndex() {
            return log.Count - 1;
        }
    }
}
