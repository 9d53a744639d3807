using System;
using MessagePack;

namespace DraviBex.SharedLogicBase
{
    /// <summary>
    /// What a module sees of the shared logic that owns it.
    /// </summary>
    public interface ISharedLogic
    {
        T GetModule<T>();

        string PlayerId { get; }

        /// <summary>The time of the command that is running.</summary>
        DateTime CommandTimestamp { get; }
    }

    /// <summary>
    /// The untyped side of a module, through which the shared logic wires it up and moves its
    /// state in and out of the profile.
    /// </summary>
    internal interface ISharedLogicModule
    {
        void Attach(ISharedLogic sharedLogic);

        int MakeDefaultStatePriority { get; }

        void MakeDefaultState();

        byte[] SaveState();

        void LoadState(byte[] data);

        ScheduledActionCaller Caller { get; }
    }

    /// <summary>
    /// A game module: one state that is saved in the profile, and the commands that change it.
    /// </summary>
    public abstract class SharedLogicModule<TState> : ISharedLogicModule where TState : new()
    {
        private readonly ScheduledActionCaller _scheduledActionCaller = new ScheduledActionCaller();

        protected TState State { get; set; }

        /// <summary>The shared logic that owns this module.</summary>
        protected ISharedLogic SharedLogic { get; private set; }

        /// <summary>Queues the module's scheduled actions until the running command ends.</summary>
        protected ScheduledActionCaller ScheduledActionCaller => _scheduledActionCaller;

        /// <summary>The time of the running command.</summary>
        protected DateTime CommandTimestamp => SharedLogic.CommandTimestamp;

        /// <summary>Modules with a higher priority make their default state first.</summary>
        public virtual int MakeDefaultStatePriority => 0;

        public virtual void MakeDefaultState()
        {
            State = new TState();
        }

        /// <summary>A deep copy made through MessagePack, so that changes to it don't reach the original.</summary>
        protected T CloneMessagePackObject<T>(T obj)
        {
            return MessagePackSerializer.Deserialize<T>(MessagePackSerializer.Serialize(obj));
        }

        void ISharedLogicModule.Attach(ISharedLogic sharedLogic)
        {
            SharedLogic = sharedLogic;
        }

        byte[] ISharedLogicModule.SaveState()
        {
            return MessagePackSerializer.Serialize(State);
        }

        void ISharedLogicModule.LoadState(byte[] data)
        {
            State = MessagePackSerializer.Deserialize<TState>(data);
        }

        ScheduledActionCaller ISharedLogicModule.Caller => _scheduledActionCaller;
    }
}
