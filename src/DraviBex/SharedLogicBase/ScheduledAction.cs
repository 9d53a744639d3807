using System;
using System.Collections.Generic;

namespace DraviBex.SharedLogicBase
{
    /// <summary>
    /// Holds the calls that a module's scheduled actions queue while a command runs; they run once
    /// the command has ended, and are dropped when it fails.
    /// </summary>
    public class ScheduledActionCaller
    {
        private readonly List<Action> _queue = new List<Action>();

        internal void Enqueue(Action call)
        {
            _queue.Add(call);
        }

        internal void RunScheduled()
        {
            // Copied and cleared before any call runs: a call that schedules again queues for the
            // next round instead of changing the list being walked.
            var calls = _queue.ToArray();
            _queue.Clear();
            foreach (var call in calls)
            {
                // If a call throws, the rest of this round is lost, as the queue is already empty.
                call();
            }
        }

        internal void Clear()
        {
            _queue.Clear();
        }
    }

    /// <summary>
    /// An event of a module that reaches its subscribers after the command that raised it.
    /// </summary>
    public class ScheduledAction
    {
        private readonly ScheduledActionCaller _caller;

        public event Action Invoked;

        public ScheduledAction(ScheduledActionCaller caller)
        {
            _caller = caller;
        }

        public void Schedule()
        {
            // Subscribers are read when the call runs, not now; with none then, it does nothing.
            _caller.Enqueue(() => Invoked?.Invoke());
        }

        /// <summary>
        /// Lets a field be set from the caller; each conversion makes a new event with no
        /// subscribers.
        /// </summary>
        public static implicit operator ScheduledAction(ScheduledActionCaller caller)
        {
            return new ScheduledAction(caller);
        }
    }

    public class ScheduledAction<T1>
    {
        private readonly ScheduledActionCaller _caller;

        public event Action<T1> Invoked;

        public ScheduledAction(ScheduledActionCaller caller)
        {
            _caller = caller;
        }

        public void Schedule(T1 arg1)
        {
            // The value is taken now; a later assignment to the passed variable is not seen.
            _caller.Enqueue(() => Invoked?.Invoke(arg1));
        }

        public static implicit operator ScheduledAction<T1>(ScheduledActionCaller caller)
        {
            return new ScheduledAction<T1>(caller);
        }
    }

    public class ScheduledAction<T1, T2>
    {
        private readonly ScheduledActionCaller _caller;

        public event Action<T1, T2> Invoked;

        public ScheduledAction(ScheduledActionCaller caller)
        {
            _caller = caller;
        }

        public void Schedule(T1 arg1, T2 arg2)
        {
            _caller.Enqueue(() => Invoked?.Invoke(arg1, arg2));
        }

        public static implicit operator ScheduledAction<T1, T2>(ScheduledActionCaller caller)
        {
            return new ScheduledAction<T1, T2>(caller);
        }
    }

    public class ScheduledAction<T1, T2, T3>
    {
        private readonly ScheduledActionCaller _caller;

        public event Action<T1, T2, T3> Invoked;

        public ScheduledAction(ScheduledActionCaller caller)
        {
            _caller = caller;
        }

        public void Schedule(T1 arg1, T2 arg2, T3 arg3)
        {
            _caller.Enqueue(() => Invoked?.Invoke(arg1, arg2, arg3));
        }

        public static implicit operator ScheduledAction<T1, T2, T3>(ScheduledActionCaller caller)
        {
            return new ScheduledAction<T1, T2, T3>(caller);
        }
    }

    public class ScheduledAction<T1, T2, T3, T4>
    {
        private readonly ScheduledActionCaller _caller;

        public event Action<T1, T2, T3, T4> Invoked;

        public ScheduledAction(ScheduledActionCaller caller)
        {
            _caller = caller;
        }

        public void Schedule(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            _caller.Enqueue(() => Invoked?.Invoke(arg1, arg2, arg3, arg4));
        }

        public static implicit operator ScheduledAction<T1, T2, T3, T4>(ScheduledActionCaller caller)
        {
            return new ScheduledAction<T1, T2, T3, T4>(caller);
        }
    }
}
