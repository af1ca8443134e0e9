// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Engine;
using Engine.Animation;
using Engine.Audio;
using Engine.Audio.API;
using Engine.Games;
using Engine.Games.API;
using Engine.Games.Action;
using Engine.Games.Resources;
using Engine.Graphics;
using Engine.Graphics.API;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input;
using Engine.Input.API;
using Engine.Logic.API;
using Engine.Physics;
using Engine.Physics.API;
using Engine.TileMaps;

namespace Engine.Logic
{
    public abstract class CEntity
    {
        protected internal CEntity(int entityId) { }
        public int Id { get; internal set; }
        public virtual void Release() { }
        public virtual void Update(TTime elapsed) { }
    }

    public struct TState
    {
        public TState(int id, System.Action onEnter, System.Func<TTime, int> onLoop, System.Action onLeave) { }
    }

    public class CStateMachine
    {
        public CStateMachine() { }
        public int CurrentStateId { get; internal set; }
        public int PreviousStateId { get; internal set; }
        public TTime CurrentStateLoopTime { get; internal set; }
        public int CurrentStateLoopCount { get; internal set; }
        public void AddState(TState state) { }
        public void Begin(int stateId) { }
        public void End() { }
        public void Update(TTime elapsed) { }
        public void ChangeState(int stateId) { }
    }

}
