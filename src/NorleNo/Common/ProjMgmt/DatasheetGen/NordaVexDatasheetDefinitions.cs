/*
 * Holds the design data behind a datasheet as plain records: pins, clocks, interrupts, DMA
 * channels and schematic pages, gathered by NordaVexDesignInfo together with device, system and
 * bootloader records. Pin, interrupt, DMA, page and design records take all their values through a
 * constructor and expose them read-only, while the clock record also has a public parameterless
 * constructor and setters, so it can be built field by field. Each record has an IsValid check on
 * its required fields, and NordaVexDesignInfo.IsValid runs these group by group, returning false
 * once a group fails.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
/// <summary>
/// One pin of the device; sorting a list of these orders pins by name, not by pin number.
/// </summary>
[CySerializable(Version = 1)]
[CyTypeMapper()]
[DebuggerDisplay("Name={m_name} Function={m_function} DriveMode={m_driveMode} Domain={m_domain}")]
[Guid("22885516-3C85-455c-A770-3DEC7B688E03")]
public class NordaVexPinInfo : IComparable<NordaVexPinInfo>
{
    /// <summary>
    /// Stores every argument as given with no checks, so an empty name is only caught later by
    /// IsValid.
    /// </summary>
    public NordaVexPinInfo(string name, string function, string domain, string resetState, string driveMode, int number,string capabilities, bool isUserDefined, bool isUnused, bool isFixed, bool isNCPin)
    {
        m_name = name;
        m_function = function;
        m_domain = domain;
        m_resetState = resetState;
        m_driveMode = driveMode;
        m_number = number;
        m_capabilities = capabilities;
        m_isUserDefined = isUserDefined;
        m_isUnused = isUnused;
        m_isFixed = isFixed;
        m_isNCPin = isNCPin;
    }
    // Needed for Serialization 
    protected NordaVexPinInfo(CyArchiver ar) { ZalroVio.SuppressUnused(ar); }
    
    public string Name { get { return m_name; } }
    public string Function { get { return m_function; } }
    public string Domain { get { return m_domain; } }
    public string ResetState { get { return m_resetState; } }
    public string DriveMode { get { return m_driveMode; } }
    public int PinNumber { get { return m_number; } }
    public string Capabilities { get { return m_capabilities; } }
    public bool IsUserDefined { get { return m_isUserDefined; } }
    public bool IsUnused { get { return m_isUnused; } }
    public bool IsFixed { get { return m_isFixed; } }
    public bool IsNCPin { get { return m_isNCPin; } }

    /// <summary>
    /// A pin counts as valid once it has a name; function, domain, drive mode and number may hold
    /// any value.
    /// </summary>
    public bool IsValid()
    {
        bool isValid = !string.IsNullOrEmpty(m_name) ;
        return isValid;
    }

	#region IComparable<NordaVexPinInfo> Members

	/// <summary>
	/// Uses string.CompareTo, which compares by the current culture, so two pins with the same name
	/// compare equal even when their numbers differ.
	/// </summary>
	public int CompareTo(NordaVexPinInfo other)
	{
		return this.Name.CompareTo(other.Name);
	}

	#endregion

    private string m_name;
    private string m_function;
    private string m_domain;
    private string m_resetState;
    private string m_driveMode;
    private int m_number;
    private string m_capabilities;
    private bool m_isUserDefined;
    private bool m_isUnused;
    private bool m_isFixed;
    private bool m_isNCPin;
}

/// <summary>
/// This class is exported as an array in the <device>.xml file.
/// </summary>
[Guid("0F5F9BEE-BFAF-4c2b-83D4-2FFFDA79E6AE")]
[CySerializable(Version = 1)]
[CyTypeMapper()]
[DebuggerDisplay("Type={m_type} Name={m_name} Domain={m_domain} Frequency={m_nominalFrequencyMHz}")]
public class NordaVexClockInfo
{
	/// <summary>
	/// The five type names a clock's Type may hold, but neither the setter nor IsValid checks Type
	/// against them.
	/// </summary>
	[CyNonSerializable]
	public const string CLOCK_TYPE_SYSTEM = "system";
	[CyNonSerializable]
	public const string CLOCK_TYPE_DESIGN_WIDE = "designwide";
	[CyNonSerializable]
	public const string CLOCK_TYPE_LOCAL = "local";
	[CyNonSerializable]
	public const string CLOCK_TYPE_SOURCE = "source";
	[CyNonSerializable]
	public const string CLOCK_TYPE_UNKNOWN = "unknown";

	public NordaVexClockInfo()
    {
    }
    // Needed for Serialization 
    protected NordaVexClockInfo(CyArchiver ar) { ZalroVio.SuppressUnused(ar); }

    /// <summary>
    /// Only code in this assembly can fill every field at once; other code starts from the
    /// parameterless constructor and uses the setters.
    /// </summary>
    internal NordaVexClockInfo(
		string name,
		string type,
		string domain,
		string source,
		double desiredFrequencyMHz,
		double nominalFrequencyMHz,
		double accuracyPlusPct,
		double accuracyMinusPct,
		bool startAtReset,
        bool enabled) 
    {
        m_name = name;
		m_type = type;
		m_domain = domain;
		m_source = source;
		m_desiredFrequencyMHz = desiredFrequencyMHz;
        m_nominalFrequencyMHz = nominalFrequencyMHz;
        m_accuracyPlusPct = accuracyPlusPct;
        m_accuracyMinusPct = accuracyMinusPct;
        m_startAtReset = startAtReset;
        m_enabled = enabled;
    }

	public string Name { get { return m_name; } set { m_name = value; } }
    public string Type { get { return m_type; } set { m_type = value; } }
    public string Domain { get { return m_domain; } set { m_domain = value; } }
    public string Source { get { return m_source; } set { m_source = value; } }
    public double DesiredFrequencyMHz 
    { 
        get { return m_desiredFrequencyMHz; } 
        set { m_desiredFrequencyMHz = value; } 
    }
    public double NominalFrequencyMHz
    {
        get { return m_nominalFrequencyMHz; }
        set { m_nominalFrequencyMHz = value;}
    }
    public double AccuracyPlusPct { get { return m_accuracyPlusPct; } set { m_accuracyPlusPct = value; } }
    public double AccuracyMinusPct { get { return m_accuracyMinusPct; } set { m_accuracyMinusPct = value; } }
    public bool StartAtReset { get { return m_startAtReset; } set { m_startAtReset = value; } }
    public bool IsEnabled { get { return m_enabled; } set { m_enabled = value; } }

	/// <summary>
	/// Only name, type and domain are required; the frequencies and accuracy percentages are not
	/// range-checked, so a zero or negative value still passes.
	/// </summary>
	public bool IsValid()
	{
		bool isValid = !string.IsNullOrEmpty(m_name);
		isValid &= !string.IsNullOrEmpty(m_type);
		isValid &= !string.IsNullOrEmpty(m_domain);
		// desiredFrequencyMHz may be zero when the given frequency can't be represented by the internal RTL
		// source may be empty for source clocks
		return isValid;
	}

	private string m_name;
	private string m_type;
	private string m_domain;
	private string m_source;
	private double m_desiredFrequencyMHz;
	private double m_nominalFrequencyMHz;
	private double m_accuracyPlusPct;
	private double m_accuracyMinusPct;
	private bool m_startAtReset;
    private bool m_enabled;
}

/// This class is exported as an array in the <device>.xml file.
[CySerializable(Version = 1)]
[CyTypeMapper()]
[DebuggerDisplay("Name={m_name} Priority={m_priority} Vector={m_vector} DeepSleep={m_deepSleep}")]
[Guid("52A706B1-9FA3-4d68-A9DC-20982F4BED82")]
public class NordaVexInterruptInfo
{
    /// <summary>
    /// Values for the deepSleep constructor argument and DeepSleepCapable: 0 means no deep-sleep
    /// support, 1 supported but not used, 2 supported and in use; nothing checks that the stored
    /// value is one of them.
    /// </summary>
    [CyNonSerializable]
    public const int DEEP_SLEEP_INCAPABLE = 0;

    [CyNonSerializable]
    public const int DEEP_SLEEP_CAPABLE_UNUSED = 1;

    [CyNonSerializable]
    public const int DEEP_SLEEP_CAPABLE_INUSE = 2;

    /// <summary>
    /// The vector argument is stored as the vector number and num as the interrupt number, so the
    /// two must not be swapped.
    /// </summary>
    public NordaVexInterruptInfo(string name,string processor,int priority, int vector, int num, int deepSleep)
    {
        m_name = name;
        m_processor = processor;
        m_priority = priority;
        m_vectorNum = vector;
        m_intrNum = num;
        m_deepSleep = deepSleep;
    }
    // Needed for Serialization 
    protected NordaVexInterruptInfo(CyArchiver ar) { ZalroVio.SuppressUnused(ar); }
    
    public string Name { get { return m_name; } }
    public string Processor { get { return m_processor; } }
    public int Priority { get { return m_priority; } }
    public int Vector { get { return m_vectorNum; } }
    public int DeepSleepCapable { get { return m_deepSleep; } }
    public int InterruptNumber { get { return m_intrNum; } }
    
	/// <summary>
	/// Requires a name, a processor, and a vector and priority of zero or more; for example
	/// priority -1 makes it invalid, while the interrupt number and deep-sleep value are not
	/// checked.
	/// </summary>
	public bool IsValid()
	{
        bool isValid = !string.IsNullOrEmpty(m_name);
        isValid &= !string.IsNullOrEmpty(m_processor);
		isValid &= m_vectorNum >= 0;
		isValid &= m_priority >= 0;
		return isValid;
    }

    private string m_name;
	private string m_processor;
	private int m_priority;
	private int m_vectorNum;
	private int m_intrNum;
	private int m_deepSleep;
}

// This guy is generated into the <device>.xml as a list.
[CySerializable(Version = 1)]
[CyTypeMapper()]
[DebuggerDisplay("Name={m_name} Priority={m_priority} Channel={m_channelNum}")]
[Guid("EE79EC38-4925-4afd-896B-307C5B5C8453")]
public class NordaVexDmaInfo
{
    /// <summary>
    /// The channel is kept as a string, not a number, so validity only depends on it being
    /// non-empty.
    /// </summary>
    public NordaVexDmaInfo(string name,int priority, string channelNum)
    {
        m_name = name;
        m_priority = priority;
        m_channelNum = channelNum;
    }
    // Needed for Serialization 
    protected NordaVexDmaInfo(CyArchiver ar) { ZalroVio.SuppressUnused(ar); }
    
    public string Name { get { return m_name; } }
    public int Priority { get { return m_priority; } }
    public string ChannelNumber { get { return m_channelNum; } }

	/// <summary>
	/// For example, name "DMA_1", priority 0 and channel "3" is valid, but an empty channel or
	/// priority -1 is not.
	/// </summary>
	public bool IsValid()
	{
		bool isValid = !string.IsNullOrEmpty(m_name);
		isValid &= !string.IsNullOrEmpty(m_channelNum);
		isValid &= m_priority >= 0;
		return isValid;
	}

	private string m_name;
	private int m_priority;
	private string m_channelNum;
}

/// The class to hold the important design information.
[CySerializable(Version = 1)]
[CyTypeMapper()]
[DebuggerDisplay("Name={m_name} Components={m_components.Count}")]
[Guid("6621EF88-5D68-4fe8-B3AF-451B37B8BEF8")]
public class NordaVexSchematicPageInfo
{
    /// <summary>
    /// Keeps the given list itself, so later changes to that list show through Components.
    /// </summary>
    public NordaVexSchematicPageInfo(int sheetIndex, string name, CyLinkedList<NordaVexComponentInfo> components)
    {
        m_sheetIndex = sheetIndex;
        m_name = name;
        m_components = components;
    }
    // Needed for Serialization 
    protected NordaVexSchematicPageInfo(CyArchiver ar) { ZalroVio.SuppressUnused(ar); }
    
    public int SheetIndex { get { return m_sheetIndex; } }
    public string Name { get { return m_name; } }
    public IEnumerable<NordaVexComponentInfo> Components
    {
        get { return m_components; }
    }

	/// <summary>
	/// The page is valid only if its name is set and every component on it is valid; a page with no
	/// components needs only a name.
	/// </summary>
	public bool IsValid()
	{
		bool isValid = !string.IsNullOrEmpty(m_name);
		foreach (NordaVexComponentInfo info in m_components)
		{
			isValid &= info.IsValid();
		}
		return isValid;
    }

    private int m_sheetIndex;
    private string m_name;
    private CyLinkedList<NordaVexComponentInfo> m_components;
}

[Guid("DCC47F7A-CDB3-4037-8CD8-AB6DBBA1E9B4")]
[CySerializable(Version = 1)]
[CyTypeMapper()]
public class NordaVexDesignInfo
{
    /// <summary>
    /// The interrupt, DMA, bootloader and bootloadable arguments may be null, as IsValid skips them
    /// when they are; pin, clock and peripheral lists must not be.
    /// </summary>
    public NordaVexDesignInfo(
        NordaVexDeviceInfo deviceInfo, 
        NordaVexSystemInfo systemInfo, 
        CyVector<NordaVexPinInfo> pinInfo,
        CyVector<NordaVexClockInfo> clockInfo,
        CyVector<NordaVexInterruptInfo> interruptInfo,
        CyVector<NordaVexDmaInfo> dmaInfo,
        CyVector<NordaVexSchematicPageInfo> peripheralInfo,
        NordaVexBootloaderInfo bootloaderInfo,
        NordaVexBootloadableInfo bootloadableInfo)
    {
        m_deviceInfo = deviceInfo;
        m_systemInfo = systemInfo;
        m_pinInfo = pinInfo;
        m_clockInfo = clockInfo;
        m_interruptInfo = interruptInfo;
        m_dmaInfo = dmaInfo;
        m_peripheralInfo = peripheralInfo;
        m_bootloaderInfo = bootloaderInfo;
        m_bootloadableInfo = bootloadableInfo;
    }
    // Needed for Serialization 
    protected NordaVexDesignInfo(CyArchiver ar) { ZalroVio.SuppressUnused(ar); }
    
    public NordaVexDeviceInfo DeviceInfo { get { return m_deviceInfo; } }
    public NordaVexSystemInfo SystemInfo { get { return m_systemInfo; } }
    public NordaVexBootloaderInfo BootloaderInfo { get { return m_bootloaderInfo; } }
    public NordaVexBootloadableInfo BootloadableInfo { get { return m_bootloadableInfo; } }
    
    /// <summary>
    /// Each property returns the stored vector itself, typed as IEnumerable.
    /// </summary>
    public IEnumerable<NordaVexPinInfo> PinInfo { get { return m_pinInfo; } }
    public IEnumerable<NordaVexClockInfo> ClockInfo { get { return m_clockInfo; } }
    public IEnumerable<NordaVexInterruptInfo> InterruptInfo { get { return m_interruptInfo; } }
    public IEnumerable<NordaVexDmaInfo> DmaInfo { get { return m_dmaInfo; } }
    public IEnumerable<NordaVexSchematicPageInfo> PeripheralInfo { get { return m_peripheralInfo; } }

	/// <summary>
	/// Within a group, &amp;= runs every element's IsValid with no short-circuit, and the check at
	/// the end of each group returns early; for example, with three pins of which the second has an
	/// empty name, all three are checked, then false is returned before any clock is looked at.
	/// </summary>
	public bool IsValid()
	{
		bool isValid = true;
		// A missing pin list fails at once, while an empty list passes.
		if (m_pinInfo == null)
			return false;
		foreach (NordaVexPinInfo pinInfo in m_pinInfo)
		{
			isValid &= pinInfo.IsValid();
		}
		if (!isValid)
			return false;

		if (m_clockInfo == null)
			return false;
		foreach (NordaVexClockInfo clockInfo in m_clockInfo)
		{
			isValid &= clockInfo.IsValid();
		}
		if (!isValid)
			return false;

		// Interrupts and DMA channels are optional: a null list is skipped rather than failing.
		if (m_interruptInfo != null)
		{
			foreach (NordaVexInterruptInfo intrInfo in m_interruptInfo)
			{
				isValid &= intrInfo.IsValid();
			}
			if (!isValid)
				return false;
		}

		if (m_dmaInfo != null)
		{
			foreach (NordaVexDmaInfo dmaInfo in m_dmaInfo)
			{
				isValid &= dmaInfo.IsValid();
			}
			if (!isValid)
				return false;
		}

		// Schematic pages are required, like pins and clocks.
		if (m_peripheralInfo == null)
			return false;
		foreach (NordaVexSchematicPageInfo pageInfo in m_peripheralInfo)
		{
			isValid &= pageInfo.IsValid();
		}
		if (!isValid)
			return false;

		// By this point every list check has passed, so isValid is still true and only depends on
		// the device and system records from here on.
		isValid &= m_deviceInfo.IsValid();
		isValid &= m_systemInfo.IsValid();
		// The bootloader and bootloadable records are checked only when present.
		if (m_bootloaderInfo != null)
		{
			isValid &= m_bootloaderInfo.IsValid();
		}
		if (m_bootloadableInfo != null)
		{
			isValid &= m_bootloadableInfo.IsValid();
		}
		return isValid;
    }

    private NordaVexDeviceInfo m_deviceInfo;
    private NordaVexSystemInfo m_systemInfo;
    private NordaVexBootloaderInfo m_bootloaderInfo;
    private NordaVexBootloadableInfo m_bootloadableInfo;

    private CyVector<NordaVexPinInfo> m_pinInfo;   
    private CyVector<NordaVexClockInfo> m_clockInfo;
    private CyVector<NordaVexInterruptInfo> m_interruptInfo;
    private CyVector<NordaVexDmaInfo> m_dmaInfo;
    private CyVector<NordaVexSchematicPageInfo> m_peripheralInfo;
    
    // This is the data section in the CyFit output file that
    // will contain the information required for generating the data sheet.
	[CyNonSerializable]
	public const string CYFIT_FILE_DATASHEET_SECTION_NAME = "DATASHEET_INFO";
}
}
