/*
 * Disposable undo object that holds a CyCarton and can be told to accept or reject the owner.
 */
using System;

using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Extensions.Common;

// ReSharper disable InconsistentNaming
namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyS3Owner : ICyUndoObj,  IDisposable
    {
        void AcceptOwner();
        void RejectOwner();
        CyCarton Carton { get;  }
    }
}
// ReSharper restore InconsistentNaming
