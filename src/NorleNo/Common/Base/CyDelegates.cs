/*
 * A general one-argument function delegate and an internal two-argument work callback.
 */
namespace NorleNo.Common.Base
{
    public delegate TResult CyFunc<T, TResult>(T arg);

    internal delegate void CyHarnessWorkAction<TKey, TMisc>(TKey item, TMisc misc);
}
