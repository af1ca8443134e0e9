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
using Engine.Graphics.API;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input;
using Engine.Input.API;
using Engine.Logic;
using Engine.Logic.API;
using Engine.Physics;
using Engine.Physics.API;
using Engine.TileMaps;

namespace Engine.Graphics
{
    public struct TColor
    {
        public TColor(float r, float g, float b, float a) { }
    }

    public interface ILight
    {
        float Radius { get; }
        TMatrix Transform { get; set; }
    }

    public interface IParticleEmitter
    {
        float Rate { get; set; }
        TVector3 Position { get; set; }
    }

    public interface IModelInstanceContainer
    {
        void SetInstanceTransform(int index, Matrix transform);
        void ChangeTexture(Texture2D texture);
    }

    public interface IFreeCamera
    {
    }

    public interface IFirstPersonShooterCamera
    {
        bool Enabled { get; }
        int ListenerIndex { get; set; }
        TVector3 Position { get; set; }
        TVector3 Offset { get; }
        TAngle3 Rotation { get; }
        TVector3 LookAtVector { get; }
        TVector3 RightVector { get; }
        void ResetRotation();
        void LookHorizontal(TAngle angle, bool increment);
        void LookVertical(TAngle angle, bool increment, bool clamp);
        void Roll(TAngle angle, bool increment);
        bool SphereInFrustum(TVector3 center, float radius);
        bool CapsuleInFrustum(TVector3 position, float height, float radius);
    }

    public class CCameraGroup : Engine.Logic.CEntity
    {
        public CCameraGroup(int entityId, int localPlayerIndex, bool splitScreen) : base(entityId) { }
        public int ListenerIndex { get; set; }
        public virtual void Activate(int index) { }
        public virtual void ChangeCamera() { }
        protected internal IFirstPersonShooterCamera GetFirstPersonShooterCamera() => default;
    }

}
