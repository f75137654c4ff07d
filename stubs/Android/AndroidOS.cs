// Stand-in for Android.OS (Looper, Handler, Bundle, IBinder) and Android.Runtime.ResourceIdManager:
// the main thread runs posted work and due timers in order; a crash in posted work is logged.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xamarin.Essentials.Hosting;

namespace Android.OS
{
    public interface IBinder
    {
    }

    public sealed class Looper
    {
        [ThreadStatic]
        private static Looper _mine;

        private readonly object _lock = new object();
        private readonly PriorityQueue<Action, (long Due, long Order)> _queue = new PriorityQueue<Action, (long, long)>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private long _order;
        private bool _quit;

        private Looper()
        {
            Thread = Thread.CurrentThread;
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        /// <summary>Makes the calling thread the app's main thread, with a new queue.</summary>
        public static void PrepareMainLooper()
        {
            // A second call replaces the main looper with a new, empty one, while Android's
            // PrepareMainLooper throws once the main looper exists.
            _mine = new Looper();
            MainLooper = _mine;
            Android.App.Activity.IsFinished = false;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(_mine));
        }

        public static Looper MyLooper() => _mine;

        /// <summary>Runs queued work and due timers on the calling thread until Quit.</summary>
        public static void Loop()
        {
            var looper = _mine ?? throw new InvalidOperationException("No Looper; call PrepareMainLooper first.");
            while (looper.Next() is Action work)
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // A crash in posted work is logged and the loop goes on with the next item; on
                    // Android, an uncaught exception on the main thread ends the app.
                    DeviceHost.Log("crash", e.ToString());
                    Console.Error.WriteLine("crash: " + e);
                }
            }
        }

        public void Quit()
        {
            lock (_lock)
            {
                _quit = true;
                _queue.Clear();
                Monitor.PulseAll(_lock);
            }
        }

        internal bool Enqueue(Action action, long delayMillis)
        {
            lock (_lock)
            {
                if (_quit)
                {
                    return false;
                }

                _queue.Enqueue(action, (_clock.ElapsedMilliseconds + Math.Max(0, delayMillis), _order++));
                Monitor.PulseAll(_lock);
                return true;
            }
        }

        private Action Next()
        {
            lock (_lock)
            {
                while (!_quit)
                {
                    if (!_queue.TryPeek(out _, out var key))
                    {
                        Monitor.Wait(_lock);
                        continue;
                    }

                    var wait = key.Due - _clock.ElapsedMilliseconds;
                    if (wait <= 0)
                    {
                        return _queue.Dequeue();
                    }

                    Monitor.Wait(_lock, (int)Math.Min(wait, int.MaxValue));
                }

                return null;
            }
        }
    }

    public class Handler
    {
        private readonly Looper _looper;

        public Handler(Looper looper)
        {
            _looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public bool Post(Action action) => _looper.Enqueue(action, 0);

        public bool PostDelayed(Action action, long delayMillis) => _looper.Enqueue(action, delayMillis);
    }

    /// <summary>Continuations of awaits on the main thread come back to it, as on the device.</summary>
    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper)
        {
            _looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state), 0);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == _looper.Thread)
            {
                d(state);
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                var posted = _looper.Enqueue(() =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0);
                if (posted)
                {
                    done.Wait();
                }

                if (error != null)
                {
                    throw error;
                }
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void PutString(string key, string value)
        {
            lock (_values)
            {
                _values[key] = value;
            }
        }

        public string GetString(string key)
        {
            lock (_values)
            {
                return _values.TryGetValue(key, out var value) ? value as string : null;
            }
        }

        public ICollection<string> KeySet()
        {
            lock (_values)
            {
                return _values.Keys.ToList();
            }
        }

        internal void PutAll(Bundle other)
        {
            List<KeyValuePair<string, object>> values;
            lock (other._values)
            {
                values = other._values.ToList();
            }

            lock (_values)
            {
                foreach (var pair in values)
                {
                    _values[pair.Key] = pair.Value;
                }
            }
        }

        public override string ToString()
        {
            lock (_values)
            {
                // The text is space-separated key=value pairs, not Android's Bundle[{key=value,
                // ...}] form.
                return string.Join(" ", _values.Select(p => p.Key + "=" + p.Value));
            }
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids are the app's own constants here; there is nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}
