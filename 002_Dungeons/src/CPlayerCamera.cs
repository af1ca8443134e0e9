/*
 * Drives a first-person camera from the group and layers effects over a stored base position. Each
 * Update sets the camera to that base plus a vertical walking bob and a backward shake, then moves
 * the flashlight to the final camera pose. Most members fetch the first-person camera on every
 * call and act only when it exists and is enabled, otherwise returning defaults such as false or a
 * fixed right vector. Speed scales the bob, Shake starts a timed push, and Fall and ResetRoll
 * lower and roll the camera directly.
 */
#region Using Statements

using Engine;
using Engine.Graphics;
using Engine.Audio;
using Engine.Physics;
using Engine.Games;
using Engine.Persistence;

#endregion

namespace Dungeons
{
    //#####################################################################
    /// <summary>
    /// You can attach any FPS camera to this player camera.
    /// It adds a walking bounce, Shake(), falling and frustum tests,
    /// and can be controlled by the player camera interface.
    /// </summary>
    public class CPlayerCamera : CCameraGroup
    {
        /// <summary>
        /// Base eye position kept apart from the camera's own position, so offsets added in Update
        /// do not pile up across frames.
        /// </summary>
        private TVector3  mPosition;
        /// <summary>
        /// Last direction read from an enabled camera, returned when none is enabled; it starts as
        /// +Z.
        /// </summary>
        private TVector3  mLookAtVector;
        private float     mBounceHeight;
        /// <summary>
        /// Bob phase; the sine repeats every 2 units of this value.
        /// </summary>
        private float     mSineDistance;
        /// <summary>
        /// Counts down from the Shake duration, and the shake acts only while it is positive.
        /// </summary>
        private TTime     mShakeTimer;
        private TTime     mShakeDuration;
        private CFlashLight mFlashLight;

        // -------------------------------------------------------------
        public float    Speed { get; set; }

        // ----------------------------------------------------------------------
        public CPlayerCamera(
            int         entityId,
            int         localPlayerIndex,
            bool        splitScreen,
            string      flashLightName,
            TVector3    flashLightOffset,
            float       bounceHeight
            ) 
            :   base( entityId, localPlayerIndex, splitScreen )
        {
            ListenerIndex   = localPlayerIndex;
            mBounceHeight   = bounceHeight;
            mSineDistance   = 0;
            mLookAtVector   = new TVector3( 0,0,1 );
            mFlashLight     = new CFlashLight( flashLightName, flashLightOffset );
        }

        // ----------------------------------------------------------------------
        public override void Release()
        {
            mFlashLight.Release();
            base.Release();
        }

        // ----------------------------------------------------------------------
        public float FlashLightRadius
        {
            get { return mFlashLight.Radius; }
        }

        // ----------------------------------------------------------------------
        public override void Activate( int index )
        {
            base.Activate(index);
            // Activation clears the bob phase and any pending shake, so a reused camera starts
            // still.
            mSineDistance = 0;
            mShakeTimer = new TTime();
            mShakeDuration = new TTime();

            IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
            if (cam != null)
            {
                // The camera's rotation is reset and it is placed at the stored base position,
                // whatever was last set through Position.
                cam.ResetRotation();
                cam.ListenerIndex = ListenerIndex;
                cam.Position = Position;
            }
        }

        // ----------------------------------------------------------------------
        public override void Update( Engine.TTime elapsed )
        {
            base.Update( elapsed );

            IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
            if (cam != null && cam.Enabled)
            {
                // Offsets are rebuilt from the base each frame, so bob and shake never drift the
                // camera; the flashlight follows the offset position.
                cam.Position = Position + GetBounceOffset( elapsed ) + GetShakeOffset( elapsed, cam );
                mFlashLight.Update( elapsed, cam.Position, cam.Rotation );
            }
        }

        // ----------------------------------------------------------------------
        public override void ChangeCamera()
        {
            base.ChangeCamera();
            // A zero elapsed time reapplies position and flashlight to the new camera without
            // advancing the bob phase or the shake timer.
            Update( new TTime() );
        }

        // ----------------------------------------------------------------------
        public bool IsFirstPerson
        {
            get 
            {
                IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
                return cam != null && cam.Enabled; 
            }
        }

        // ----------------------------------------------------------------------
        public TVector3 Position
        {
            get 
            {
                return mPosition;
            }
            set 
            {
                // The camera's Offset is added to the value given, and with no enabled camera the
                // value is dropped, so the getter can differ from what was set.
                IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
                if (cam != null && cam.Enabled)
                {
                    mPosition = value + cam.Offset;
                }
            }
        }

        // ----------------------------------------------------------------------
        public TVector3 LookAtVector
        {
            get 
            {
                IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
                if (cam != null && cam.Enabled)
                {
                    // Refreshes the cached direction from an enabled camera; otherwise the last
                    // known one is returned.
                    mLookAtVector = cam.Rotation.LookAtVector;
                }
                return mLookAtVector;
            }
            set 
            {
                IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
                if (cam != null && cam.Enabled)
                {
                    // Only the horizontal angle of the vector is used, so its vertical part has no
                    // effect.
                    cam.LookHorizontal( value.AngleXZ, false );
                }
            }
        }

        // ----------------------------------------------------------------------
        public TVector3 RightVector
        {
            get 
            {
                IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
                if (cam == null || cam.Enabled == false)
                {
                    // Fixed +X when no enabled camera exists.
                    return new TVector3( 1, 0, 0 );
                }
                else
                {
                    return cam.RightVector;
                }
            }
        }

        // ----------------------------------------------------------------------
        public void LookHorizontal( TAngle increment )
        {
            IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
            if (cam != null && cam.Enabled)
            {
                cam.LookHorizontal( increment, true );
            }
        }

        // ----------------------------------------------------------------------
        public void LookVertical( TAngle increment )
        {
            IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
            if (cam != null && cam.Enabled)
            {
                cam.LookVertical( increment, true, true );
            }
        }

        // ----------------------------------------------------------------------
        private TVector3 GetBounceOffset( Engine.TTime elapsed )
        {
            TVector3    offset = new TVector3();
            // The phase grows by half of Speed per second: at Speed 4 and 0.5 s elapsed it grows
            // by 1, half a sine cycle.
            mSineDistance += Speed * 0.5f * elapsed.FloatSeconds;

            // Height scales with speed: bounceHeight 0.5 at Speed 4 gives 0.2, so Y swings from
            // 0.2 to -0.2 over one 2-unit cycle; Speed 0 gives no bob.
            float   height = mBounceHeight * Speed * 0.1f;
            offset.Y = height * CMath.Sin( (mSineDistance % 2) * CMath.Pi );
            return offset;
        }

        // ----------------------------------------------------------------------
        private TVector3 GetShakeOffset( Engine.TTime elapsed, IFirstPersonShooterCamera cam )
        {
            TVector3    offset = new TVector3();

            // The timer turns positive only through Shake with a positive duration, which sets
            // mShakeDuration to the same value, so the ratio below has a nonzero divisor.
            if (mShakeTimer.IsPositive && cam != null)
            {
                float   amplitude = 0.3f;
                // x runs from 0 to 1 as the timer falls: with 1 s duration and 0.75 s left, x is
                // 0.25 and the push is about 0.3 times 0.71, near 0.21; it peaks at 0.3 halfway
                // and returns to 0.
                float	x = 1 - (CMath.Clamp( mShakeTimer.FloatSeconds / mShakeDuration.FloatSeconds, 0, 1 ));
                // The push points backward along the view, flattened to the horizontal plane.
                TVector3    dir = -cam.LookAtVector;
                dir.Y = 0;
                offset = dir.GetNormalized() * CMath.Sin( x * CMath.Pi ) * amplitude;

                // The timer drops after use, so the first frame of a shake has x of 0 and no
                // offset.
                mShakeTimer -= elapsed;
            }

            return offset;
        }

        // ----------------------------------------------------------------------
        public void Shake( TTime duration )
        {
            // Calling Shake again restarts any shake in progress with the new duration.
            mShakeTimer = duration;
            mShakeDuration = duration;
        }

        // ----------------------------------------------------------------------
        public bool SphereInFrustum( TVector3 center, float radius )
        {
            // With no enabled camera the object counts as not in sight.
            bool    inSight = false;
            IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
            if (cam != null && cam.Enabled)
            {
                inSight = cam.SphereInFrustum( center, radius );
            }
            return inSight;
        }

        // ----------------------------------------------------------------------
        public bool CapsuleInFrustum( TVector3 position, float height, float radius )
        {
            bool    inSight = false;
            IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
            if (cam != null && cam.Enabled)
            {
                inSight = cam.CapsuleInFrustum( position, height, radius );
            }
            return inSight;
        }

        // ----------------------------------------------------------------------
        public void Fall( float factor )
        {
            IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
            if (cam != null && cam.Enabled)
            {
                TVector3    position = cam.Position;
                // factor 1 lowers the camera by 0.9 and rolls it by an angle of 55. The drop goes
                // to the camera, not the stored base, so the next Update, which rebuilds the
                // position from the base, replaces it.
                position.Y -= factor * 0.9f;
                cam.Position = position;
                cam.Roll( new TAngle( 55 * factor ), false );
            }
        }

        // ----------------------------------------------------------------------
        public void ResetRoll()
        {
            IFirstPersonShooterCamera   cam = GetFirstPersonShooterCamera();
            if (cam != null && cam.Enabled)
            {
                // Sets the roll to a default-constructed angle, undoing the roll that Fall
                // applies.
                cam.Roll( new TAngle(), false );
            }
        }
    }
}
