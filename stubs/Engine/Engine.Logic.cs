// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Collections.Generic;

namespace Engine.Logic
{
    /// <summary>A world entity with an id.</summary>
    public abstract class CEntity
    {
        protected internal CEntity(int entityId) { Id = entityId; }
        public int Id { get; internal set; }
        public virtual void Release() { }
        public virtual void Update(TTime elapsed) { }
    }

    /// <summary>One state: id, enter, loop (returns the next state's id), leave.</summary>
    public struct TState
    {
        internal int Id;
        internal System.Action OnEnter;
        internal Func<TTime, int> OnLoop;
        internal System.Action OnLeave;

        public TState(int id, System.Action onEnter, Func<TTime, int> onLoop, System.Action onLeave)
        {
            Id = id;
            OnEnter = onEnter;
            OnLoop = onLoop;
            OnLeave = onLeave;
        }
    }

    /// <summary>A state machine over integer ids; reports state 0 before Begin and after End.</summary>
    public class CStateMachine
    {
        private readonly Dictionary<int, TState> mStates = new Dictionary<int, TState>();
        private bool mRunning;

        public CStateMachine() { }
        public int CurrentStateId { get; private set; }
        public int PreviousStateId { get; private set; }
        public TTime CurrentStateLoopTime { get; private set; }
        public int CurrentStateLoopCount { get; private set; }

        public void AddState(TState state) { mStates[state.Id] = state; }

        public void Begin(int stateId)
        {
            mRunning = true;
            Enter(stateId);
        }

        public void End()
        {
            if (!mRunning)
                return;
            Leave();
            mRunning = false;
            PreviousStateId = CurrentStateId;
            CurrentStateId = 0;
            CurrentStateLoopTime = TTime.Zero;
            CurrentStateLoopCount = 0;
        }

        public void Update(TTime elapsed)
        {
            if (!mRunning || !mStates.TryGetValue(CurrentStateId, out TState state))
                return;
            CurrentStateLoopTime += elapsed;
            int next = state.OnLoop != null ? state.OnLoop(elapsed) : state.Id;
            if (CurrentStateId != state.Id || !mRunning)
                return;
            CurrentStateLoopCount++;
            if (next != state.Id)
                ChangeState(next);
        }

        public void ChangeState(int stateId)
        {
            if (mRunning)
                Leave();
            mRunning = true;
            Enter(stateId);
        }

        private void Enter(int stateId)
        {
            PreviousStateId = CurrentStateId;
            CurrentStateId = stateId;
            CurrentStateLoopTime = TTime.Zero;
            CurrentStateLoopCount = 0;
            if (mStates.TryGetValue(stateId, out TState state))
                state.OnEnter?.Invoke();
        }

        private void Leave()
        {
            if (mStates.TryGetValue(CurrentStateId, out TState state))
                state.OnLeave?.Invoke();
        }
    }
}
