using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE.CmsisPack
{
    /// <summary>
    /// The device of a design as a pack describes it: its memory, the flash the application may
    /// use (IROM1, where it starts) and the SRAM (IRAM1), both the defaults of the device, and
    /// the algorithms that program its flash.
    /// </summary>
    public class CyDvpDevice
    {
        private readonly List<CyDvpMemory> m_memory = new List<CyDvpMemory>();

        public CyDvpDevice(CyPrjMgmtProjectPrivoNoExe project, ICyDcDevice device)
        {
            Device = device;
            Algorithms = CyFlmFile.GetFlmFiles(project);
            uint flashAddr, flashSize, sramAddr, sramSize;
            CyIdeUtils.GetAvailableMemory(project, out flashAddr, out flashSize, out sramAddr, out sramSize);
            m_memory.Add(new CyDvpMemory("IROM1", flashAddr, flashSize, "1", "1"));
            m_memory.Add(new CyDvpMemory("IRAM1", sramAddr, sramSize, null, "1"));
        }

        public ICyDcDevice Device { get; private set; }

        /// <summary>
        /// The flash programming algorithms of the device.
        /// </summary>
        public IEnumerable<CyFlmFile> Algorithms { get; private set; }

        public IEnumerable<CyDvpMemory> Memory
        {
            get { return m_memory; }
        }
    }

    /// <summary>
    /// One memory region of a pack device; addresses and sizes are written as hexadecimal.
    /// </summary>
    public class CyDvpMemory
    {
        public CyDvpMemory(string id, uint start, uint size, string startup, string isDefault)
        {
            Id = id;
            Start = string.Format("0x{0:X8}", start);
            SizeInBytes = string.Format("0x{0:X}", size);
            Startup = startup;
            Default = isDefault;
        }

        public string Id { get; private set; }
        public string Start { get; private set; }
        public string SizeInBytes { get; private set; }
        public string Startup { get; private set; }
        public string Default { get; private set; }
    }
}
