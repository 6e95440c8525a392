// Stand-in of the Android main thread: one thread that runs what is posted to it, in order, and
// knows when the app's work has settled.
using System.Collections.Concurrent;

namespace IXLANO.GALTAZO.Scanner.Host;

public class MainThread : SynchronizationContext
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;
    int pending, operations;

    public MainThread()
    {
        thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        thread.Start();
    }

    public bool IsCurrent => Thread.CurrentThread == thread;

    void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.WriteLine("[error] " + ex.Message);
            }
            Interlocked.Decrement(ref pending);
        }
    }

    public override void Post(SendOrPostCallback d, object state)
    {
        Interlocked.Increment(ref pending);
        queue.Add(() => d(state));
    }

    // Async void methods (page events, commands) count as work in progress until they end.
    public override void OperationStarted() => Interlocked.Increment(ref operations);

    public override void OperationCompleted() => Interlocked.Decrement(ref operations);

    public override SynchronizationContext CreateCopy() => this;

    /// <summary>
    /// Runs the action on this thread, then waits until nothing is queued or in progress.
    /// </summary>
    public void Invoke(Action action)
    {
        Post(_ => action(), null);
        for (var waited = 0; waited < 30000; waited += 10)
        {
            Thread.Sleep(10);
            if (Volatile.Read(ref pending) == 0 && Volatile.Read(ref operations) == 0)
            {
                return;
            }
        }
        Console.WriteLine("[host] the app did not settle in 30 s");
    }
}
