// Device stand-in: the phone's main thread. One thread runs the app's work in order; awaits in the
// app come back to it through the synchronization context, as they do on a phone.
using System.Collections.Concurrent;

namespace NorneLin.Device;

public sealed class MainThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;
    int pendingTimers;

    public MainThread()
    {
        thread = Thread.CurrentThread;
        SetSynchronizationContext(this);
        DispatcherProvider.SetCurrent(this);
    }

    /// <summary>The time of the last piece of work, so the host can tell when the app has settled.</summary>
    public DateTime LastWork { get; private set; } = DateTime.UtcNow;

    public bool HasPendingTimers => Volatile.Read(ref pendingTimers) > 0;

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public IDispatcher? GetForCurrentThread() => IsDispatchRequired ? null : this;

    public override void Post(SendOrPostCallback d, object? state) => queue.Add(() => d(state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (!IsDispatchRequired)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        queue.Add(() => { try { d(state); } finally { done.Set(); } });
        done.Wait();
    }

    public bool Dispatch(Action action)
    {
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref pendingTimers);
        Task.Delay(delay).ContinueWith(_ =>
        {
            queue.Add(action);
            Interlocked.Decrement(ref pendingTimers);
        });
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    /// <summary>Runs queued work on the calling (main) thread for up to the given time.</summary>
    public void Pump(TimeSpan time)
    {
        var end = DateTime.UtcNow + time;
        while (true)
        {
            var left = end - DateTime.UtcNow;
            if (left <= TimeSpan.Zero || !queue.TryTake(out var action, left))
            {
                return;
            }
            LastWork = DateTime.UtcNow;
            action();
        }
    }

    sealed class Timer(MainThread main) : IDispatcherTimer
    {
        System.Threading.Timer? timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            timer = new System.Threading.Timer(_ => main.Dispatch(() =>
            {
                if (!IsRepeating)
                {
                    Stop();
                }
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
