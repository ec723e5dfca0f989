/*
 * Provides shared output file names, a lookup of a device's fitter kind, and a report file that
 * captures application status messages. FindFitter reads the device's hardware architecture system
 * name and maps it to a NordaVexFitName value, falling back to NONE_AVAILABLE. CyReportFile opens
 * the named file when StartReporting is called and registers a log display with the current
 * application's message manager, so posted messages are written to the file. StopReporting removes
 * that display and disposes the writers. Dispose calls StopReporting, so callers start reporting
 * first and dispose or stop when done.
 */
using System;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.PrivoNo
{

  public static class RalriLorBasic
  {
    public const string FitterHeaderFile = "evreren.h";
    public const string DisabledSheetsHeaderFile = "cydisabledsheets.h";
    public const string FitterKeilIncFile = "evrerenkeil.inc";
    public const string FitterGCCIncFile = "evrerengnu.inc";
    public const string FitterRVIncFile = "evrerenrv.inc";
    public const string FitterIARIncFile = "evrereniar.inc";
    public const string DeviceHeaderFileLegacy = "cydevice.h";
    public const string DeviceKeilIncFileLegacy = "cydevicekeil.inc";
    public const string DeviceGCCIncFileLegacy = "cydevicegnu.inc";
    public const string DeviceRVIncFileLegacy = "cydevicerv.inc";
    public const string DeviceIARIncFileLegacy = "cydeviceiar.inc";
    public const string DeviceHeaderFile = "cydevice_trm.h";
    public const string DeviceKeilIncFile = "cydevicekeil_trm.inc";
    public const string DeviceGCCIncFile = "cydevicegnu_trm.inc";
    public const string DeviceRVIncFile = "cydevicerv_trm.inc";
    public const string DeviceIARIncFile = "cydeviceiar_trm.inc";
    public const string DMA_INIT_SEC = ".dma_init";
    /// <summary>
    /// The system name is parsed case-insensitively. Any exception yields NONE_AVAILABLE, whether
    /// from a null link in the device chain or from a name that matches no enum member.
    /// </summary>
    static public NordaVexFitName FindFitter(ICyDcDevice device)
    {
      try
      {
        return (NordaVexFitName)Enum.Parse(typeof(NordaVexFitName), device.HardwareDie.HardwareArchitecture.SystemName, true);
      }
      catch (Exception)
      {
      }
      return NordaVexFitName.NONE_AVAILABLE;
    }
  }

  // Class to replace the functionality of the report file in CyFit library
  [System.Diagnostics.DebuggerDisplay("*ReportFileName={m_reportFileName} *IsStarted={m_isStarted}")]
  public class CyReportFile: IDisposable
  {
    /// <summary>
    /// Serializes StartReporting and StopReporting so that opening and registering cannot
    /// interleave with unregistering and disposing.
    /// </summary>
    private readonly Object m_lock;
    private string m_reportFileName;
    private TextWriter m_reportFile;
    private TextWriter m_reportFileWrapped;
    private CyStsMsgDispLogFile m_stsLogDisplay;
    private bool m_isStarted;
    public CyReportFile(string fileName)
    {
      m_lock = new Object();
      m_reportFileName = fileName;
      m_reportFile = null;
      m_reportFileWrapped = null;
      m_stsLogDisplay = null;
      m_isStarted = false;
    }

    public Int32 StartReporting(bool append)
    {
      lock (m_lock)
      {
        try
        {
          // Append keeps the existing contents, while Create truncates the file.
          // FileShare.ReadWrite lets other handles read or write the file while the report is
          // open.
          var stream = new FileStream(m_reportFileName, append ? FileMode.Append : FileMode.Create,
                                      FileAccess.Write, FileShare.ReadWrite);
          m_reportFileWrapped = new StreamWriter(stream, System.Text.Encoding.ASCII);
        }
        catch (Exception e)
        {
          bse.UnableToOpenFileForRead(CyApp.GetCurrentApp().MessageManager, m_reportFileName, e.Message);
          // Returns 0 on success and 1 on failure, after reporting the error through the message
          // manager.
          return 1;
        }
        try
        {
          // create a wrapped text writer to make text always end with linefeed
          m_reportFile = new CyTextWriterHelper(m_reportFileWrapped);

          CyStsMsgMgr msgManager = CyApp.GetCurrentApp().MessageManager;
          m_stsLogDisplay = new CyStsMsgDispLogFile(m_reportFile);
          // From this point, messages handed to the manager are also written to the report file
          // until StopReporting removes this display.
          msgManager.AddUnattenedDisplay(m_stsLogDisplay);
        }
        catch (Exception e)
        {
          bse.InternalError(CyApp.GetCurrentApp().MessageManager, CyApp.GetCurrentApp().ExecutableName, e.Message);
          return 1;
        }
        m_isStarted = true;
      }
      return 0;
    }

    public Int32 StopReporting()
    {
      lock (m_lock)
      {
        // When reporting was never started, the method returns 0 without touching the writers.
        if (m_isStarted)
        {
          try
          {
            CyStsMsgMgr msgManager = CyApp.GetCurrentApp().MessageManager;
            // The display is removed before the writers are disposed, so the manager no longer
            // holds a display bound to them.
            msgManager.RemoveUnattendedDisplay(m_stsLogDisplay);
            m_reportFile.Dispose();
            m_reportFileWrapped.Dispose();
          }
          catch (Exception e)
          {
            bse.InternalError(CyApp.GetCurrentApp().MessageManager, CyApp.GetCurrentApp().ExecutableName, e.Message);
            return 1;
          }
          m_isStarted = false;
        }
      }
      return 0;
    }

    // Writer property
    public string FileName
    {
      get { return m_reportFileName; }
    }

    public TextWriter ReportFileStream
    {
      // Stays null until StartReporting has created the line-ending wrapper.
      get { return m_reportFile; }
    }

    #region Implementation of IDisposable

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    /// <summary>
    /// wasUser true means Dispose has been called externally and false
    /// implies that class destructor 'Finalize' has been called and class is not
    /// fully disposed yet.
    /// </summary>
    protected virtual void Dispose(bool wasUser)
    {
      // Only an explicit Dispose stops reporting. The finalizer path skips it because it would
      // touch other managed objects.
      if (wasUser)
      {
        StopReporting();
      }
    }

    ~CyReportFile()
    {
      Dispose(false);
    }
  }
}
