/*
 * Runs a door or gate as a four-state machine (Closed, Opening, Open, Closing) that slides its
 * model up and down. Update advances the machine each frame, and OnTrigger is the only way out of
 * Closed. A trigger with the Door id opens once and then calls Disable(false). A trigger with the
 * Gate id opens only while the player is in front, and closes again from Open once a later trigger
 * finds the player behind it. Movement speeds come from the configured height and durations, so
 * each phase travels about the full height.
 */
using Engine;
using Engine.Games.Action;
using Engine.Audio;

namespace Dungeons
{
  public class CDoor : CTrigger
  {
    private enum EState
    {
      Closed,
      Opening,
      Open,
      Closing,
    }

    public CDoor(CTriggerParams param, int uniqueId, Engine.Games.CArena arena, System.Random randGen)
      : base(param, uniqueId, arena, randGen)
    {
      Init();
    }
     
    public CDoor(CTriggerParams param, int uniqueId, TMatrix world)
      : base(param, uniqueId, world)
    {
      Init();
    }

    /// <summary>
    /// Both constructors call this, so the machine always starts in Closed with speeds derived from
    /// the trigger's custom properties.
    /// </summary>
    private void Init()
    {
      mStateMachine = new Engine.Logic.CStateMachine();

      mStateMachine.AddState(new Engine.Logic.TState((int)EState.Closed,
        OnEnterClosedState, OnLoopClosedState, OnLeaveClosedState));

      mStateMachine.AddState(new Engine.Logic.TState((int)EState.Opening,
        OnEnterOpeningState, OnLoopOpeningState, OnLeaveOpeningState));

      mStateMachine.AddState(new Engine.Logic.TState((int)EState.Open,
        OnEnterOpenState, OnLoopOpenState, OnLeaveOpenState));

      mStateMachine.AddState(new Engine.Logic.TState((int)EState.Closing,
        OnEnterClosingState, OnLoopClosingState, OnLeaveClosingState));

      mStateMachine.Begin((int)EState.Closed);

      float height = GetCustomProperties().GetFloatProperty("Height");

      // Durations are read as whole seconds, so the timing of each phase has one-second steps.
      mOpenDuration = TTime.FromSeconds(GetCustomProperties().GetIntProperty("OpenDurationSeconds"));
      mCloseDuration = TTime.FromSeconds(GetCustomProperties().GetIntProperty("CloseDurationSeconds"));

      // Speed is height divided by duration, for example height 3 and 2 seconds gives 1.5 units
      // per second upward.
      mOpenSpeed = height / mOpenDuration.FloatSeconds;
      mCloseSpeed = height / mCloseDuration.FloatSeconds;

      // Starting true keeps a gate in Open until an OnTrigger call reports the player is not in
      // front.
      mPlayerInFront = true;
    }

    protected override void Update(TTime elapsed)
    {
      mStateMachine.Update(elapsed);
    }

    private void OnEnterClosedState()
    {
    }

    /// <summary>
    /// Closed always reports itself, so leaving it depends on Open() calling ChangeState.
    /// </summary>
    private int OnLoopClosedState(TTime elapsed)
    {
      EState nextState = EState.Closed;

      return (int)nextState;
    }

    private void OnLeaveClosedState()
    {
    }

    private void OnEnterClosingState()
    {
      // A gate plays "GateClose", while any other id reuses the "DoorOpen" sound when closing.
      string soundName = (Id == (int)ETriggerId.Gate) ? "GateClose" : "DoorOpen";

      Engine.Audio.API.SoundPlayer.PlaySound3D(soundName, Position);
    }

    private int OnLoopClosingState(TTime elapsed)
    {
      EState nextState = EState.Closing;

      // Each frame moves down by speed times the frame time until the time in this state reaches
      // the duration. Frame steps add up to about the height, so the model ends near its closed
      // position.
      if (mStateMachine.CurrentStateLoopTime < mCloseDuration)
      {
        TranslateModel(new TVector3(0.0f, -mCloseSpeed * elapsed.FloatSeconds, 0.0f));
      }
      else
      {
        nextState = EState.Closed;
      }

      return (int)nextState;
    }

    private void OnLeaveClosingState()
    {
    }

    private void OnEnterOpeningState()
    {
      string soundName = (Id == (int)ETriggerId.Gate) ? "GateOpen" : "DoorOpen";

      Engine.Audio.API.SoundPlayer.PlaySound3D(soundName, Position);
    }

    private int OnLoopOpeningState(TTime elapsed)
    {
      EState nextState = EState.Opening;

      // Same per-frame stepping as closing, but upward, and it switches to Open once the open
      // duration has elapsed.
      if (mStateMachine.CurrentStateLoopTime < mOpenDuration)
      {
        TranslateModel(new TVector3(0.0f, mOpenSpeed * elapsed.FloatSeconds, 0.0f));
      }
      else
      {
        nextState = EState.Open;
      }

      return (int)nextState;
    }

    private void OnLeaveOpeningState()
    {
    }

    private void OnEnterOpenState()
    { 
    }

    private int OnLoopOpenState(TTime elapsed)
    {
      // A door stays Open for good. A gate goes to Closing when the last trigger found the player
      // not in front.
      EState nextState = (Id == (int)ETriggerId.Gate && !mPlayerInFront) ? EState.Closing : EState.Open;

      return (int)nextState;
    }

    private void OnLeaveOpenState()
    {
    }

    /// <summary>
    /// Returns true only when the door was Closed. Calls during Opening, Open or Closing change
    /// nothing and return false.
    /// </summary>
    private bool Open()
    {
      bool result = (mStateMachine.CurrentStateId == (int)EState.Closed);

      if (result)
      {
        mStateMachine.ChangeState((int)EState.Opening);
      }

      return result;
    }

    public void OnTrigger(TVector3 playerPos)
    {
      if (Id == (int)ETriggerId.Door)
      {
        if (Open())
        {
          // Runs only when the door actually started opening.
          Disable(false);
        }
      }
      else if (Id == (int)ETriggerId.Gate)
      {
        // Refreshes the flag on every gate trigger, and the Open state reads it to decide when to
        // close.
        mPlayerInFront = SphereInFront(playerPos, 0.1f);

        if (mPlayerInFront)
        {
          Open();
        }
      }
    }

    private Engine.Logic.CStateMachine mStateMachine;
    float mOpenSpeed;
    float mCloseSpeed;
    TTime mOpenDuration;
    TTime mCloseDuration;
    bool mPlayerInFront;
  }
}
