/*
 * Measures elapsed time and the net change in managed heap size between Start and End. End without
 * a prior Start throws, and calling Start again begins a fresh measurement.
 */
using System.Diagnostics;

namespace DrasaLio.Library
{
    public class Diagnostics
    {
        readonly Stopwatch _watch = new Stopwatch();
        
        public long MemoryUsed { get; set; }
        public TimeSpan ElapsedTime { get; set; }

        private long _startMemory { get; set; }
        private bool _running { get; set; }

        public void Start()
        {
            _running = true;
            // Passing true forces a collection before reading, so garbage that is already
            // unreachable is not counted; End does the same, and MemoryUsed can be negative when
            // memory was freed.
            _startMemory = GC.GetTotalMemory(true);
            _watch.Reset();
            _watch.Start();
        }

        public void End()
        {
            if (_running)
            {
                _running = false;
                _watch.Stop();
                ElapsedTime = _watch.Elapsed;

                var totalAfter = GC.GetTotalMemory(true);
                MemoryUsed = totalAfter - _startMemory;
            }
            else
            {
                throw new InvalidOperationException("Start must be called before End.");
            }
        }
    }
}
