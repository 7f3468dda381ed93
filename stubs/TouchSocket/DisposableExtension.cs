// Stand-in for TouchSocket's SafeDispose extension (TouchSocket.Core): dispose and swallow whatever the dispose throws.
using System;

namespace TouchSocket.Core
{
    public static class DisposableExtension
    {
        public static void SafeDispose(this IDisposable disposable)
        {
            try
            {
                disposable?.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
