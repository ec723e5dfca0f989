/*
 * Abstract base for control file lines: subclasses supply Text, which ToString returns, and each
 * line carries a settable line number.
 */
using System;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
  public abstract class CyControlFileLine
  {
    public abstract string Text { get; }
    public UInt32 Number { get { return m_nLineNumber; } set { m_nLineNumber = value; } }

    public override string ToString()
    {
      return Text;
    }

    private UInt32 m_nLineNumber;
  }
}
