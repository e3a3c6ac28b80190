// Stand-in for RMUtility.Logger (outside library, not available here): a named, timed log section.
// Written from its callers in this repository.
using System;
using System.Diagnostics;

namespace RMUtility
{
    /// <summary>
    /// Traces the start of the section when created and its end, with the time taken, when
    /// disposed.
    /// </summary>
    public class Logger : IDisposable
    {
        private readonly Stopwatch _stopwatch;

        public Logger(string name)
        {
            Name = name;
            Trace.WriteLine(string.Format("{0}: start", Name));
            _stopwatch = Stopwatch.StartNew();
        }

        public string Name { get; private set; }

        public void Dispose()
        {
            _stopwatch.Stop();
            Trace.WriteLine(string.Format("{0}: end ({1} ms)", Name, _stopwatch.ElapsedMilliseconds));
        }
    }
}
