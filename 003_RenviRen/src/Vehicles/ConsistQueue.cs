/*
 * Keeps an ordered list of distinct tracks and offers queue-style access to it. Enqueue skips
 * tracks already present, Dequeue takes from the front, and Merge joins two queues in order
 * without duplicates. Peek and Dequeue return null when out of range, while First, Last and the
 * indexer throw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RenviRen.Simulation;

namespace RenviRen.Vehicles {
    [Serializable]
    public class ConsistQueue {
        private List<Track> tracks;

        public ConsistQueue() {
            tracks = new List<Track>();
        }

        public int Count {
            get { return tracks.Count; }
        }

        public int IndexOf(Track track) {
            return tracks.IndexOf(track);
        }

        public Track this[int index] {
            get { return tracks[index]; }
            set { tracks[index] = value; }
        }

        /// <summary>
        /// Lists of zero or one track are left as they are; longer lists are replaced by a new list
        /// in reverse order.
        /// </summary>
        public void Reverse() {
            List<Track> result = new List<Track>();
            if (tracks.Count > 1) {
                for( int index = tracks.Count -1; index >= 0 ; index -- ) {
                    result.Add(tracks[index]);
                }
                tracks = result;
            }
        }

        /// <summary>
        /// Track lengths are summed as an int and returned as a double.
        /// </summary>
        public double Length {
            get {
                int result = 0;
                foreach (Track track in tracks) {
                    result += track.Length;
                }
                return result;
            }
        }

        public Track Peek() {
            Track result = null;
            if (tracks.Count > 0) {
                result = tracks[0];
            }
            return result;
        }

        public Track Peek(int index) {
            Track result = null;
            if ((index >= 0) && (tracks.Count > index)) {
                result = tracks[index];
            }
            return result;
        }

        /// <summary>
        /// Neither input changes. A = [T1, T2] and B = [T2, T3] give [T1, T2, T3], because T2 is
        /// skipped the second time.
        /// </summary>
        public static ConsistQueue Merge(ConsistQueue A, ConsistQueue B) {
            ConsistQueue result = new ConsistQueue();
            result.Enqueue(A);
            result.Enqueue(B);
            return result;
        }

        /// <summary>
        /// Throws on an empty queue, unlike Peek, which returns null.
        /// </summary>
        public Track First {
            get { return tracks[0]; }
        }
        
        public Track Last {
            get { return tracks[tracks.Count - 1]; }
        }

        /// <summary>
        /// Returns null on an empty queue; removing index 0 shifts every remaining track forward.
        /// </summary>
        public Track Dequeue() {
            Track result = null;
            if (tracks.Count > 0) {
                result = tracks[0];
                tracks.RemoveAt(0);
            }
            return result;
        }

        public bool Contains(Track track) {
            return tracks.Contains(track);
        }

        /// <summary>
        /// A track already in the queue is ignored, so each track appears at most once.
        /// </summary>
        public void Enqueue(Track track) {
            if (!tracks.Contains(track)) {
                tracks.Add(track);
            }
        }

        /// <summary>
        /// Goes through the single-track Enqueue, so duplicates from the other queue are dropped
        /// and its order is kept.
        /// </summary>
        public void Enqueue(ConsistQueue queue) {
            foreach (Track track in queue.tracks) {
                Enqueue(track);
            }
        }

        public override string ToString() {
            StringBuilder result = new StringBuilder();
            foreach (Track track in tracks) {
                result.Append(track.ToString());
                result.Append("  ");
            }
            return result.ToString();
        }

        internal void Flush() {
            tracks.Clear();
        }
    }
}
