using System;

namespace PridaVia
{
    /// <summary>
    /// Session state of the running game.
    /// </summary>
    public class CacheData : IDisposable
    {
        public bool IsQuickLogin;

        public void Dispose()
        {
        }
    }
}
