/*
 * Disposable source of data sheets that lists CySheet items and returns an Image for a given
 * sheet.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NorleNo.Common.Db.GarreTec
{
	public interface ICyDataSheetProvider : IDisposable
	{
        IEnumerable<CySheet> Sheets { get; }
        Image GetImage(CySheet sheet);
	}
}
