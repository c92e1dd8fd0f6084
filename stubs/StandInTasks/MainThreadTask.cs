// Stand-in for the worker threads behind the SDK tasks (Firebase, Google Sign-In): their tasks run
// ContinueWith on the main thread on the next frame, so the game's continuations run between frames.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A finished task whose ContinueWith runs on the next frame.</summary>
    public class MainThreadTask : Task
    {
        internal MainThreadTask(Exception error) : base(() => { if (error != null) throw error; }) { RunSynchronously(TaskScheduler.Default); }

        public new Task ContinueWith(Action<Task> continuationAction)
        {
            return ContinueWith(continuationAction, CancellationToken.None, TaskContinuationOptions.None, NextFrame.Scheduler);
        }
    }

    public class MainThreadTask<T> : Task<T>
    {
        internal MainThreadTask(Func<T> result) : base(result) { RunSynchronously(TaskScheduler.Default); }

        /// <summary>A canceled task (the token is already canceled).</summary>
        internal MainThreadTask(CancellationToken canceled) : base(() => default(T), canceled) { }

        public new Task ContinueWith(Action<Task<T>> continuationAction)
        {
            return ContinueWith(continuationAction, CancellationToken.None, TaskContinuationOptions.None, NextFrame.Scheduler);
        }
    }

    /// <summary>Unity's main-thread synchronization context: posted work runs at the next frame.</summary>
    internal sealed class NextFrameContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) { NextFrame.Run(() => d(state)); }
    }

    /// <summary>Runs queued work at the next Host.FrameUpdate; a run's queue is dropped when a fresh host starts.</summary>
    internal sealed class NextFrame : TaskScheduler
    {
        internal static readonly NextFrame Scheduler = new NextFrame();
        readonly List<Task> m_queue = new List<Task>();

        NextFrame()
        {
            Host.FrameUpdate += RunQueued;
            Host.Resetting += m_queue.Clear;
        }

        internal static void Run(Action action) { Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, Scheduler); }

        void RunQueued()
        {
            var due = m_queue.ToArray();
            m_queue.Clear();
            foreach (var task in due)
            {
                TryExecuteTask(task);
                if (task.IsFaulted) Host.LogException(task.Exception.InnerException, null);
            }
        }

        protected override void QueueTask(Task task) { m_queue.Add(task); }
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return false; }
        protected override IEnumerable<Task> GetScheduledTasks() { return m_queue.ToArray(); }
    }
}
