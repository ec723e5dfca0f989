/*
 * Models a bus as a fixed number of tracks, each an ordered list of wires, inside a span from a
 * start to an end coordinate. Wires are appended to a track by AddOwnedWire. AssertConsistent
 * checks that each track's wires lie inside the span, have positive length and follow one another
 * without overlap. GetIntersectWire relies on that order so it can stop scanning a track once it
 * passes a given point. Enumerating the bus goes through CyWireEnumerator, which walks all tracks
 * in index order, and Print uses that walk to write the jack connectivity and the signal of each
 * wire.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("A8A62A4E-C188-4610-960B-487FC1366F3C")]
    [CyTypeMapper]
    [CySerializable]
    public abstract class CyBus : CyBrick,
                                  ICyWireOwner,
                                  IEnumerable<CyWire>
    {
        /// <summary>
        /// Number of tracks, fixed at construction; it bounds the loop in AssertConsistent, while
        /// m_tracks holds the wire lists themselves.
        /// </summary>
        private int m_trackCount;
        /// <summary>
        /// One wire list per track index; a wire's position in its list is the trackOffset used by
        /// GetOwnedWireAt and GetOwnedWireName.
        /// </summary>
        private CyVector<CyVector<CyWire>> m_tracks;

        /// <summary>
        /// Bounds of the span that every owned wire must fall within, as AssertConsistent checks
        /// and OwnedTrackStart and OwnedTrackEnd expose.
        /// </summary>
        private int m_start;
        private int m_end;

        protected CyBus(CyHod owner, CyLocation loc, int trackCount, int start, int end)
            : base(owner, loc)
        {
            m_start = start;
            m_end = end;

            m_trackCount = trackCount;
            m_tracks = new CyVector<CyVector<CyWire>>();
            // Each slot is filled with an empty list, so AddOwnedWire and GetTrackAt can index any
            // track from 0 to trackCount-1 without meeting a null slot.
            m_tracks.SetSize(m_trackCount);
            for (int i = 0; i < m_trackCount; ++i)
                m_tracks[i] = new CyVector<CyWire>();
        }

        protected CyBus(CyArchiver ar)
            : base(ar)
        {
        }

        public override bool IsBus
        {
            get { return true; }
        }

        /// <summary>
        /// Walks each track in stored order and asserts three things for each wire: Start &lt; End,
        /// the wire lies within m_start..m_end, and it starts no earlier than the previous wire
        /// ends. Touching wires such as {0,4} then {4,8} pass, but {0,5} then {4,8} fail.
        /// </summary>
        public override void AssertConsistent()
        {
            for (int trackId = 0; trackId < m_trackCount; ++trackId)
            {
                CyWire prevWire = null;
                for (int i = 0; i < m_tracks[trackId].Count; ++i)
                {
                    CyWire curr = m_tracks[trackId][i];

                    Trace.Assert(curr.Start < curr.End);
                    Trace.Assert((curr.Start >= m_start) &&
                                 (curr.End <= m_end));

                    if (prevWire != null)
                        Trace.Assert(curr.Start >= prevWire.End);

                    prevWire = curr;
                }
            }
        }

        /// <summary>
        /// Writes two sections, both walking this bus through CyWireEnumerator, so wires come out
        /// track by track. The first lists each wire's extent and the jacks on it. The second is a
        /// table of the wires that carry a signal.
        /// </summary>
        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            style.PrintIndent(dst);
            dst.Write("Start {0} summary\n\n", Name);

            style.IncrIndent();
            style.PrintIndent(dst);
            dst.WriteLine("Wire <=> Jack Info (wire names are of the form bus_name[trackIdx(trackOffset)]");

            style.PrintIndent(dst);
            dst.WriteLine("------------------");
            foreach (CyWire w in this)
            {
                int nJacks = w.JackCount;
                style.PrintIndent(dst);
                dst.Write(GetOwnedWireName(w.TrackIdx, w.TrackOffset) + " {" + w.Start + ", " + w.End + "} ");
                // A wire whose Owner is not this bus is marked with its own name, plus the owning
                // bus's owner name when that owner is a bus that has an owner.
                if (w.Owner != this)
                {
                    if (w.Owner != null && w.Owner is CyBus && ((CyBus)w.Owner).Owner != null)
                    {
                        dst.Write("(>>> was originally {0} @ {1}) ", w.Name, ((CyBus)w.Owner).Owner.Name);
                    }
                    else
                    {
                        dst.Write("(>>> was originally {0}) ", w.Name);
                    }
                }
                if (nJacks == 0)
                {
                    dst.Write("has no jack connectivity.");
                }
                else
                {
                    style.IncrIndent();
                    foreach (CyJack j in w)
                    {
                        // Jack names are produced by the box that owns the jack, not by this bus.
                        CyBox owner = j.Owner.JackOwnerAsBox;
                        dst.WriteLine();
                        style.PrintIndent(dst);
                        dst.Write("  <=> {0}", owner.GetOwnedJackName(j.JackIdx));
                    }
                    style.DecrIndent();
                }
                dst.WriteLine();
            }

            dst.WriteLine();
            style.PrintIndent(dst);
            dst.Write("Wire  Signal\n");
            style.PrintIndent(dst);
            dst.Write("----- ------\n");
            foreach (CyWire w in this)
            {
                // The signal comes from the wire's source if there is one, and otherwise from the
                // first jack with a non-null signal. When the signal came from the source, useJ
                // stays null, which is why the jack column then reads UNKNOWN.
                CySignal sig = null;
                CyJack useJ = null;
                if (w.Source != null)
                    sig = w.Source.Signal;
                if (sig == null)
                {
                    foreach (CyJack j in w)
                    {
                        sig = j.Signal;
                        useJ = j;
                        if (sig != null)
                            break;
                    }
                }
                // Wires that get no signal from either place are left out of the table.
                if (sig != null)
                {
                    style.PrintIndent(dst);
                    dst.Write(string.Format("{0,2},{1}: ", w.TrackIdx, w.TrackOffset));
                    if (sig != null)
                        dst.Write("{0} ({1})", sig.Name.Value, useJ == null ? "UNKNOWN" : useJ.Owner.GetOwnedJackName(useJ.JackIdx));
                    else
                        dst.Write("[[[ UNUSED ]]]");
                    dst.WriteLine();
                }
            }

            style.DecrIndent();
            dst.WriteLine();

            style.PrintIndent(dst);
            dst.WriteLine("End {0} summary", Name);
        }

        public int TrackCount
        {
            get { return m_trackCount; }
        }

        /// <summary>
        /// Same as the overload below with breakTiesSmall false, so when two wires tie, the one
        /// that starts later wins.
        /// </summary>
        public CyWire GetIntersectWire(int trackId, int chanIntersectPt, CyVector<CyWire> intersections)
        {
            return GetIntersectWire(trackId, chanIntersectPt, intersections, false);
        }

        /// <summary>
        /// Fills intersections with each wire on the track whose closed range Start..End contains
        /// chanIntersectPt, then returns one of them. The scan stops at the first wire starting
        /// past the point, which holds only if the track is sorted. Example: wires {0,4} and {4,8}
        /// with point 4 both match; the result is {4,8} by default and {0,4} when breakTiesSmall is
        /// true. A single match is returned as is, and no match gives null.
        /// </summary>
        public CyWire GetIntersectWire(int trackId, int chanIntersectPt, CyVector<CyWire> intersections, bool breakTiesSmall)
        {
            // The caller's list is emptied first, so afterwards it holds only this call's matches.
            intersections.Clear();

            var track = GetTrackAt(trackId);
            foreach (CyWire w in track)
            {
                if (w.Start > chanIntersectPt)
                    break;
                else if (w.Start <= chanIntersectPt &&
                    chanIntersectPt <= w.End)
                    intersections.Add(w);
            }

            // Only the exact two-match case chooses by Start; with three or more matches, the
            // first one found is returned.
            if (intersections.Count == 2)
            {
                if (intersections[0].Start > intersections[1].Start)
                {
                    if (!breakTiesSmall)
                        return intersections[0];
                    else
                        return intersections[1];
                }
                else
                {
                    if (!breakTiesSmall)
                        return intersections[1];
                    else
                        return intersections[0];
                }
            }
            else
            {
                return intersections.Count > 0 ? intersections[0] : null;
            }
        }

        /// <summary>
        /// Appends at the end of the track and returns that index as the wire's offset. No sorting
        /// is done, so the order AssertConsistent expects is simply the order of the calls.
        /// </summary>
        public virtual int AddOwnedWire(CyWire wire, int trackIdx)
        {
            m_tracks[trackIdx].Add(wire);
            return m_tracks[trackIdx].Count - 1;
        }

        public virtual int OwnedWireCount
        {
            get
            {
                // Sums the lengths of all tracks, recomputed on every read.
                int count = 0;

                foreach (var track in m_tracks)
                    count += track.Count;

                return count;
            }
        }

        public virtual ICollection<CyWire> GetTrackAt(int trackIdx)
        {
            return m_tracks[trackIdx];
        }

        public virtual CyWire GetOwnedWireAt(int trackIdx, int trackOffset)
        {
            return m_tracks[trackIdx][trackOffset];
        }

        public virtual string GetOwnedWireName(int trackIdx, int trackOffset)
        {
            // Example: a base name B with track 2 and offset 0 gives B[2(0)], which is then
            // resolved through the database's name manager.
            string rawName = string.Format("{0}[{1}({2})]", GenerateBaseName(), trackIdx, trackOffset);
            return DB.NameMgr.FindName(rawName).Value;
        }

        public virtual int OwnedTrackStart
        {
            get { return m_start; }
        }

        public virtual int OwnedTrackEnd
        {
            get { return m_end; }
        }

        public IEnumerator<CyWire> GetEnumerator()
        {
            // Yields the wires track by track, in offset order within each track.
            return new CyWireEnumerator(m_tracks);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Walks a list of tracks as one flat sequence, skipping empty tracks. The position is a
    /// (track, offset) pair, both -1 before the first MoveNext. Example: track sizes 0, 2, 0, 1
    /// yield (1,0), (1,1), (3,0) and then false.
    /// </summary>
    public class CyWireEnumerator : IEnumerator<CyWire>
    {
        private CyVector<CyVector<CyWire>> m_tracks;
        private int m_currTrack = -1;
        private int m_currOffset = -1;

        public CyWireEnumerator(CyVector<CyVector<CyWire>> tracks)
        {
            m_tracks = tracks;
        }

        #region IEnumerator<CyWire> Members

        public CyWire Current
        {
            get { return m_tracks[m_currTrack][m_currOffset]; }
        }

        public void Dispose()
        {
            // No resources are held; Dispose and the finalizer only follow the standard dispose
            // pattern.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        ~CyWireEnumerator()
        {
            Dispose(false);
        }
        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            // First call: move to offset 0 of the first non-empty track, or return false if every
            // track is empty.
            if (m_currTrack < 0)
            {
                for (int i = 0; i < m_tracks.Count; ++i)
                {
                    if (m_tracks[i].Count > 0)
                    {
                        m_currTrack = i;
                        m_currOffset = 0;
                        return true;
                    }
                }
            }
            else
            {
                // At the last wire of the current track, jump to the next non-empty track; if none
                // is left, fall through to false with the position unchanged.
                if (m_currOffset == m_tracks[m_currTrack].Count - 1)
                {
                    for (int i = m_currTrack + 1; i < m_tracks.Count; ++i)
                    {
                        if (m_tracks[i].Count > 0)
                        {
                            m_currTrack = i;
                            m_currOffset = 0;
                            return true;
                        }
                    }
                }
                else
                {
                    ++m_currOffset;
                    return true;
                }
            }
            return false;
        }

        public void Reset()
        {
            // Back to the before-first state, so the next MoveNext searches again from track 0.
            m_currTrack = -1;
            m_currOffset = -1;
        }

        #endregion
    }
}
