/*
 * Lets a cache read and write target memory through an injected memory provider, and keeps fetched
 * bytes in fixed-size lines. CyMemoryCacheAdapter checks a location against its address space's
 * size and limits, then forwards the request to the provider. It keeps the caller's callback and
 * tag together so its completion handlers can rewrap the provider's result as CyCachedMemory.
 * CyRangeCache stores 256-byte lines keyed by aligned start address under one lock, and copies
 * between those lines and caller buffers.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Debugger;

namespace NorleNo.Common.Debugger.Cache
{
    public class CyMemoryCacheAdapter : ICyCacheDataReader<CyCachedMemory, CyMemoryLocation>,
        ICyCacheDataWriter<CyCachedMemory, CyMemoryLocation>
    {
        /// <summary>
        /// Does every actual memory access; this adapter only screens locations and translates
        /// completion results.
        /// </summary>
        private ICyMemoryProvider m_memoryProvider;

        public CyMemoryCacheAdapter(ICyMemoryProvider memoryProvider)
        {
            m_memoryProvider = memoryProvider;
        }

        #region ICyCacheDataReader<CyCachedMemory,CyMemoryLocation> Members

        public CyErr Read<Ttag>(CyMemoryLocation loc, CyCommandComplete<CyCachedMemory, Ttag> cb, Ttag tag)
        {
            CyErr err = CyErr.Ok;

            CyAddressSpaceLimit[] limits = loc.Space.GetLimits(loc.Start, loc.Size);
            // Reading starts allowed only if the location's end fits within the space size; any
            // NO_READ limit overlapping the range then forbids it.
            bool canRead = loc.Space.Size >= loc.End;
            foreach ( CyAddressSpaceLimit limitation in limits )
            {
                if ( limitation.Limitation == CyAddressSpaceLimit.CyLimitTypes.NO_READ )
                {
                    canRead = false;
                    break;
                }
            }

            CyCallbackAssoc<CyCachedMemory, Ttag> cbAssoc;
            if ( canRead )
            {
                cbAssoc = new CyCallbackAssoc<CyCachedMemory, Ttag>(cb, tag);
                // The provider gets the caller's callback and tag bundled as its own tag, which
                // ReadComplete unpacks later.
                err = m_memoryProvider.ReadMemoryDirect(loc.Space, loc.Start, loc.Size,
                    ReadComplete, cbAssoc);
            }
            else
            {
                // When a limit blocks the read, the provider is never called, so the caller's
                // callback never runs and only this error reports the outcome.
                err = new CyErr("Cannot read location " + loc.ToString() + ", space limit exists at that location");
            }

            return err;
        }

        #endregion

        #region ICyCacheDataWriter<CyCachedMemory,CyMemoryLocation> Members

        public CyErr Write<Ttag>(CyCachedMemory data, CyCommandComplete<CyCachedMemory, Ttag> cb, Ttag tag)
        {
            // A location ending past the space size is rejected before any limits are fetched.
            bool bCanRead = data.Location.Space.Size >= data.Location.End;
            if ( !bCanRead )
            {
                return new CyErr("Invalid read location");
            }

            CyErr err = CyErr.Ok;

            CyAddressSpaceLimit[] limits = data.Location.Space.GetLimits(data.Location.Start, data.Location.Size);
            bool canWrite = true;
            // Without a break, every limit is still scanned, but any single NO_WRITE is enough to
            // block the write.
            foreach ( CyAddressSpaceLimit limitation in limits )
            {
                if ( limitation.Limitation == CyAddressSpaceLimit.CyLimitTypes.NO_WRITE )
                {
                    canWrite = false;
                }
            }

            CyCallbackAssoc<CyCachedMemory, Ttag> cbAssoc;
            if ( canWrite )
            {
                cbAssoc = new CyCallbackAssoc<CyCachedMemory, Ttag>(cb, tag);
                // Only the data's bytes and start are passed; the provider's completion goes to
                // WriteComplete with the bundled callback and tag.
                err = m_memoryProvider.WriteMemoryDirect(data.Location.Space, data.Location.Start, data.Data,
                    WriteComplete, cbAssoc);
            }
            else
            {
                err = new CyErr(string.Format("Cannot write to location {0}, NO_WRITE limit exists at that location", data.Location.ToString()));
            }

            return err;
        }

        #endregion

        /// <summary>
        /// Converts the provider's returned memory into CyCachedMemory and hands the caller its own
        /// tag plus the provider's error.
        /// </summary>
        private void ReadComplete<Ttag>(CyCompletedCommandStatus<CyReturnedMemory, CyCallbackAssoc<CyCachedMemory, Ttag>> status)
        {
            CyCachedMemory mem = new CyCachedMemory(status.Data);
            status.Tag.Callback(new CyCompletedCommandStatus<CyCachedMemory, Ttag>(status.Tag.ClientData, status.Error, mem));
        }

        /// <summary>
        /// Mirrors ReadComplete, so callers of Write get the same status shape as callers of Read.
        /// </summary>
        private void WriteComplete<Ttag>(CyCompletedCommandStatus<CyReturnedMemory, CyCallbackAssoc<CyCachedMemory, Ttag>> status)
        {
            CyCachedMemory mem = new CyCachedMemory(status.Data);
            status.Tag.Callback(new CyCompletedCommandStatus<CyCachedMemory, Ttag>(status.Tag.ClientData, status.Error, mem));
        }
    }

    public class CyRangeCache
    {
        public const int CACHE_LINE_SIZE = 256;

        private Dictionary<UInt64, byte[]> m_data = new Dictionary<UInt64, byte[]>();
        private readonly object m_lock = new object();

        /// <summary>
        /// Rounds down to a line boundary by integer division, e.g. 0x1234 / 256 = 0x12, times 256
        /// = 0x1200.
        /// </summary>
        public UInt64 GetCacheLineStart(UInt64 address)
        {
            return CACHE_LINE_SIZE * (address / CACHE_LINE_SIZE);
        }

        /// <summary>
        /// Fills cachedData from consecutive cached lines and returns false as soon as any needed
        /// line is absent. A length of zero returns true without checking any line.
        /// </summary>
        public bool TryGetData(UInt64 start, int length, byte[] cachedData)
        {
            lock ( m_lock )
            {
                if ( length < 0 )
                {
                    throw new System.ArgumentOutOfRangeException("length");
                }

                UInt64 cacheLineStart = GetCacheLineStart(start);

                int dataIndex = 0;
                while ( dataIndex < length )
                {
                    byte[] cachedLine;

                    if ( !m_data.TryGetValue(cacheLineStart, out cachedLine) )
                    {
                        // we're missing some part of the cache
                        return false;
                    }

                    // a signed value is OK here - since the start of the cache line
                    // is calculated from the start, the difference here must be non-negative.
                    int lineStart = checked((int)(cacheLineStart < start ? (start - cacheLineStart) : 0));
                    int numToCopy = Math.Min(CACHE_LINE_SIZE - lineStart, length - dataIndex);

                    Array.Copy(cachedLine, lineStart, cachedData, dataIndex, numToCopy);

                    dataIndex += numToCopy;
                    cacheLineStart += CACHE_LINE_SIZE;
                }

                return true;
            }
        }

        /// <summary>
        /// Stores whole lines only, so both start and data length must be multiples of
        /// CACHE_LINE_SIZE.
        /// </summary>
        public void SetData(UInt64 start, byte[] data)
        {
            lock ( m_lock )
            {
                int length = data.Length;

                if ( start % CACHE_LINE_SIZE != 0 )
                {
                    throw new System.ArgumentException("startAddress must be a multiple of CACHE_LINE_SIZE");
                }

                if ( length < 0 || length % CACHE_LINE_SIZE != 0 )
                {
                    throw new System.ArgumentException("length must be a multiple of CACHE_LINE_SIZE");
                }

                UInt64 cacheLineStart = start;
                int dataIndex = 0;
                while ( dataIndex < length )
                {
                    byte[] cachedLine;

                    if ( !m_data.TryGetValue(cacheLineStart, out cachedLine) )
                    {
                        cachedLine = new byte[CACHE_LINE_SIZE];
                        m_data[cacheLineStart] = cachedLine;
                    }

                    // An existing line array is overwritten in place rather than replaced.
                    Array.Copy(data, dataIndex, cachedLine, 0, CACHE_LINE_SIZE);
                    dataIndex += CACHE_LINE_SIZE;
                    cacheLineStart += CACHE_LINE_SIZE;
                }
            }
        }

        /// <summary>
        /// Takes the same lock as the reads and writes, so it cannot interleave with a copy in
        /// progress.
        /// </summary>
        public void Clear()
        {
            lock ( m_lock )
            {
                m_data.Clear();
            }
        }
    }
}
