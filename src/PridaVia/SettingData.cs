/*
 * A disposable data holder with no members; Dispose releases nothing.
 */
using System;

namespace PridaVia
{
    public class SettingData : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
