/*
 * Disposable per-level data whose Dispose does nothing.
 */
using System;

namespace PridaVia
{
    public class LevelData : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
