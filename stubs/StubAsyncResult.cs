// Stand-in for the asynchronous results of XNA's Guide and StorageDevice calls (not in MonoGame).
// The result a callback is handed holds the answer; the End... calls read it from that one.
using System;
using System.Threading;

namespace Stubs
{
    internal sealed class StubAsyncResult : IAsyncResult
    {
        public StubAsyncResult(object state, object value)
        {
            AsyncState = state;
            Value = value;
        }

        public object Value { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }
}
