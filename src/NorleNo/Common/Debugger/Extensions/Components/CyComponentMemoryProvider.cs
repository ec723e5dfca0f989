/*
 * Presents one component instance's memories as a cached memory provider. Each request names an
 * address space; the provider finds the first memory of the instance in that space and forwards
 * the call, with address, size and data unchanged, to the component debug API. Subscriptions to
 * cache changes go directly to the API's event. If no memory matches, the call returns an error,
 * and any out value is set to null or Unavailable.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Cache;

namespace NorleNo.Common.Debugger.Extensions.Components
{
	public class CyComponentMemoryProvider : ICyCachedMemoryProvider
	{
		public CyComponentMemoryProvider(CyComponentInst inst, ICyComponentDebugAPI api)
		{
			m_inst = inst;
			m_api = api;
		}
						
		public IEnumerable<CyAddressSpace> AddressSpaces
		{
			// Yields one entry per memory and is evaluated on each enumeration, so two memories in
			// the same space list that space twice.
			get { foreach (CyComponentMemory mem in m_inst.Memories) yield return mem.Space; }
		}
				
		public event EventHandler<CyCacheChangedEventArgs<CyMemoryLocation>> OnCacheChanged
		{
			// Handlers are attached to the API itself, so this provider does not filter which
			// cache changes they receive.
			add { m_api.OnCacheChanged += value; }
			remove { m_api.OnCacheChanged -= value; }
		}
        
        public CyErr ReadMemory<T>(CyAddressSpace addressSpace, ulong address, ulong size, CyCommandComplete<CyCachedMemory, T> cb, T tag)
		{            
			foreach (CyComponentMemory mem in m_inst.Memories)
			{
				// The first memory in the space wins; later memories in the same space are never
				// reached through this provider.
				if (mem.Space == addressSpace)
					return m_api.ReadMemory<T>(mem, address, size, cb, tag);
			}

			return new CyErr("Unable to find address space");
		}
		
		public CyErr ReadCachedMemory(CyAddressSpace addressSpace, ulong address, ulong size, out CyCachedMemory mem)
		{            
			foreach (CyComponentMemory m in m_inst.Memories)
			{
				if (m.Space == addressSpace)
					return m_api.ReadCachedMemory(m, address, size, out mem);
			}

			mem = null;
			return new CyErr("Unable to find address space");
		}
		
		public CyErr CachedMemoryStatus(CyAddressSpace addressSpace, ulong address, ulong size, out CyCacheRegionStatus status)
		{
			foreach (CyComponentMemory mem in m_inst.Memories)
			{
				if (mem.Space == addressSpace)
					return m_api.CachedMemoryStatus(mem, address, size, out status);
			}

			// Unavailable is reported alongside the error so the out value is always assigned.
			status = CyCacheRegionStatus.Unavailable;
			return new CyErr("Unable to find address space");
		}
		
        public CyErr WriteMemory<T>(CyAddressSpace addressSpace, ulong address, Byte[] data, CyCommandComplete<CyCachedMemory, T> cb, T tag)
		{
			foreach (CyComponentMemory mem in m_inst.Memories)
			{
				if (mem.Space == addressSpace)
					return m_api.WriteMemory<T>(mem, address, data, cb, tag);
			}

			return new CyErr("Unable to find address space");
		}

		private CyComponentInst m_inst;
		private ICyComponentDebugAPI m_api;
	}
}
