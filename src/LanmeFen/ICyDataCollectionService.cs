/*
 * Disposable contract whose Send takes a file name and returns a bool.
 */
namespace LanmeFen
{
    using System;

    public interface ICyDataCollectionService : IDisposable
    {
        bool Send(string canonicalFileName);
    }
}
