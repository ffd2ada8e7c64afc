// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Threading.Dispatcher.
// One UI thread (named "UI", started on first use) runs the queued work in order.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public partial class Dispatcher
    {
        static Dispatcher ui;
        static readonly object uiLock = new object();

        internal static Dispatcher UI
        {
            get
            {
                lock (uiLock)
                {
                    if (ui == null) ui = new Dispatcher();
                    return ui;
                }
            }
        }

        readonly Queue<DispatcherOperation> queue = new Queue<DispatcherOperation>();
        readonly object gate = new object();
        readonly Thread thread;
        bool busy;

        Dispatcher()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool CheckAccess() { return Thread.CurrentThread == thread; }

        public DispatcherOperation BeginInvoke(Action a)
        {
            return Post(new DispatcherOperation(a, null));
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            return Post(new DispatcherOperation(d, args));
        }

        DispatcherOperation Post(DispatcherOperation op)
        {
            lock (gate)
            {
                queue.Enqueue(op);
                Monitor.PulseAll(gate);
            }
            return op;
        }

        /// <summary>Host hook (not phone API): runs the action on the UI thread and waits for it; inline when already on it.</summary>
        public void Invoke(Action action)
        {
            if (CheckAccess()) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                BeginInvoke(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Host hook (not phone API): waits until the queue is empty and nothing runs. False on time-out.</summary>
        public bool WaitForIdle(int millisecondsTimeout)
        {
            var end = DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
            lock (gate)
            {
                while (queue.Count > 0 || busy)
                {
                    var left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0) return false;
                    Monitor.Wait(gate, left);
                }
            }
            return true;
        }

        void Run()
        {
            while (true)
            {
                DispatcherOperation op;
                lock (gate)
                {
                    while (queue.Count == 0)
                    {
                        busy = false;
                        Monitor.PulseAll(gate);
                        Monitor.Wait(gate);
                    }
                    op = queue.Dequeue();
                    busy = true;
                }
                try { op.Run(); }
                catch (Exception ex)
                {
                    if (ex is Reflection.TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    // An exception left unhandled is written out and the loop goes on; on the
                    // phone it ends the application.
                    if (!Application.ReportUnhandled(ex))
                        Console.Error.WriteLine("Unhandled exception on the UI thread: " + ex);
                }
            }
        }
    }
}
