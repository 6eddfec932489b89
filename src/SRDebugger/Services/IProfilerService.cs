/*
 * Profiler service contract with average and last frame times and recent ProfilerFrame samples
 * held in a CircularBuffer.
 */
using CircularBuffer;

namespace SRDebugger.Services
{
    public interface IProfilerService
    {
        float AverageFrameTime { get; }
        float LastFrameTime { get; }
        CircularBuffer<ProfilerFrame> FrameBuffer { get; }
    }

    /// <summary>
    /// One frame's timings, total and split into parts, as doubles.
    /// </summary>
    public struct ProfilerFrame
    {
        public double FrameTime;
        public double OtherTime;
        public double RenderTime;
        public double UpdateTime;
    }
}
