// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Engine.Cameras;
using Engine.Graphics.API;
using Engine.Instrumentation;

namespace Engine.Graphics
{
    /// <summary>A colour, components 0..1.</summary>
    public struct TColor
    {
        internal float R, G, B, A;

        public TColor(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }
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

    /// <summary>A light of the scene: a name, a radius and a transform.</summary>
    internal class CLight : ILight
    {
        public string Name;
        public float Radius { get; set; }
        public TMatrix Transform { get; set; }
    }

    /// <summary>One model drawn at many transforms; nothing is drawn, the transforms are kept.</summary>
    internal class CModelInstances : IModelInstanceContainer
    {
        public string Name;
        public Matrix[] Transforms;
        public Texture2D Texture;

        public void SetInstanceTransform(int index, Matrix transform) { Transforms[index] = transform; }
        public void ChangeTexture(Texture2D texture) { Texture = texture; }
    }

    /// <summary>The cameras of one local player: 0 its first-person camera, 1 the free camera.</summary>
    public class CCameraGroup : Engine.Logic.CEntity
    {
        private readonly CFirstPersonCamera mCamera = new CFirstPersonCamera();

        public CCameraGroup(int entityId, int localPlayerIndex, bool splitScreen) : base(entityId) { }

        /// <summary>Index of the active camera (-1 before Activate).</summary>
        internal int ActiveIndex { get; private set; } = -1;
        internal CFirstPersonCamera Camera => mCamera;
        public int ListenerIndex { get; set; }

        public virtual void Activate(int index) { Switch(index); }

        public virtual void ChangeCamera()
        {
            if (CameraManager.GetCamera<IFreeCamera>("Free") != null)
                Switch(ActiveIndex == 0 ? 1 : 0);
        }

        private void Switch(int index)
        {
            ActiveIndex = index;
            mCamera.Enabled = index == 0;
            CEventLog.Write(index == 0 ? "camera FirstPerson" : "camera Free");
        }

        protected internal IFirstPersonShooterCamera GetFirstPersonShooterCamera() { return mCamera; }
    }
}
