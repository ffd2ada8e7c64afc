// Stands in for the phone runtime (Windows Phone 7.1): host side of the launchers and choosers (not phone API). Each Show() is recorded in Shown; a chooser completes with the next answer a host or test queued with Enqueue, or stays pending until Complete or Cancel.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Phone.Tasks
{
    public static partial class TaskHost
    {
        private static readonly object sync = new object();
        private static readonly List<object> shown = new List<object>();
        private static readonly Queue<TaskEventArgs> answers = new Queue<TaskEventArgs>();
        private static Action<TaskEventArgs> pending;

        /// <summary>Every launcher and chooser shown so far, oldest first (a copy).</summary>
        public static List<object> Shown { get { lock (sync) return new List<object>(shown); } }

        public static void ClearShown() { lock (sync) shown.Clear(); }

        /// <summary>The answer for the next chooser shown (e.g. a PhotoResult with a picture stream).</summary>
        public static void Enqueue(TaskEventArgs answer) { lock (sync) answers.Enqueue(answer); }

        /// <summary>Completes the chooser now waiting; false when none waits.</summary>
        public static bool Complete(TaskEventArgs answer)
        {
            Action<TaskEventArgs> p;
            lock (sync)
            {
                p = pending;
                pending = null;
            }
            if (p == null) return false;
            p(answer);
            return true;
        }

        /// <summary>Completes the waiting chooser as cancelled by the user.</summary>
        public static bool Cancel() { return Complete(null); }

        public static bool HasPending { get { lock (sync) return pending != null; } }

        internal static void Record(object task)
        {
            lock (sync) shown.Add(task);
            Console.WriteLine("[task] " + task);
        }

        internal static void Wait(Action<TaskEventArgs> complete)
        {
            TaskEventArgs answer = null;
            lock (sync)
            {
                if (answers.Count > 0) answer = answers.Dequeue();
                else pending = complete;
            }
            if (answer != null) complete(answer);
        }

        /// <summary>Chooser results arrive on the UI thread after the caller's code has run, as when the app comes back.</summary>
        internal static void Post(Action a)
        {
            Deployment.Current.Dispatcher.BeginInvoke(a);
        }
    }
}
