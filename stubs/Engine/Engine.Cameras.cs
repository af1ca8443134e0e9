// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using Microsoft.Xna.Framework;
using Engine.Graphics;

namespace Engine.Cameras
{
    /// <summary>The free camera registered as "Free" (nothing to steer headless).</summary>
    internal class CFreeCamera : IFreeCamera
    {
    }

    /// <summary>The first-person camera of a camera group: eye position, yaw/pitch/roll, a 100-unit view cone.</summary>
    internal class CFirstPersonCamera : IFirstPersonShooterCamera
    {
        private const float HalfFieldOfView = 50, FarDistance = 100, MaxPitch = 80;
        private TAngle3 mRotation;

        public bool Enabled { get; set; }
        public int ListenerIndex { get; set; }
        public TVector3 Position { get; set; }
        public TVector3 Offset { get; set; } = new TVector3(0, 1.6f, 0);
        public TAngle3 Rotation => mRotation;
        public TVector3 LookAtVector => mRotation.LookAtVector;

        public TVector3 RightVector
        {
            get
            {
                float yaw = MathHelper.ToRadians(mRotation.Yaw);
                return new TVector3(-(float)Math.Cos(yaw), 0, (float)Math.Sin(yaw));
            }
        }

        public void ResetRotation() { mRotation = TAngle3.Zero; }
        public void LookHorizontal(TAngle angle, bool increment) { mRotation.Yaw = (increment ? mRotation.Yaw : 0) + angle.Degrees; }

        public void LookVertical(TAngle angle, bool increment, bool clamp)
        {
            mRotation.Pitch = (increment ? mRotation.Pitch : 0) + angle.Degrees;
            if (clamp)
                mRotation.Pitch = CMath.Clamp(mRotation.Pitch, -MaxPitch, MaxPitch);
        }

        public void Roll(TAngle angle, bool increment) { mRotation.Roll = (increment ? mRotation.Roll : 0) + angle.Degrees; }

        public bool SphereInFrustum(TVector3 center, float radius)
        {
            TVector3 toCenter = center - Position;
            float distance = toCenter.Length;
            if (distance <= radius)
                return true;
            if (distance - radius > FarDistance)
                return false;
            TVector3 look = LookAtVector;
            float cos = (toCenter.X * look.X + toCenter.Y * look.Y + toCenter.Z * look.Z) / distance;
            double angle = MathHelper.ToDegrees((float)(Math.Acos(CMath.Clamp(cos, -1, 1)) - Math.Asin(radius / distance)));
            return angle <= HalfFieldOfView;
        }

        public bool CapsuleInFrustum(TVector3 position, float height, float radius)
        {
            return SphereInFrustum(position + new TVector3(0, height / 2, 0), height / 2 + radius);
        }
    }
}
