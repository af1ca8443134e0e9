/*
 * Keeps a scene light placed relative to a moving viewer. The constructor looks up the light by
 * name and stores a fixed local offset as a matrix, and each Update combines that offset with a
 * world matrix built from the viewer's position and look direction. Release drops the light
 * reference, after which Update changes no light.
 */
#region Using Statements
using System;

using Engine;
using Engine.Audio;
using Engine.Physics;
using Engine.Graphics;
using Engine.Persistence;
using Engine.Games;
#endregion

namespace Dungeons
{
    //#####################################################################
    public class CFlashLight
    {
        private ILight            mLight;
        private Engine.TMatrix    mLightTransform;
        private float             mRadius = 0;

        // ----------------------------------------------------------------------
        public CFlashLight( string lightName, TVector3 lightPosition )
        {
            // With a null or empty name no lookup happens and mLight stays null.
            if (!String.IsNullOrEmpty( lightName ))
            {
                mLight = Engine.Graphics.API.SceneManager.GetLight( lightName );
            }
            mLightTransform = new Engine.TMatrix( lightPosition );
            // Radius is read once here and stays 0 when no light was found.
            mRadius = mLight != null ? mLight.Radius : 0;
        }

        // ----------------------------------------------------------------------
        public void Release()
        {
            mLight = null;
        }

        // ----------------------------------------------------------------------
        public float Radius
        {
            get { return mRadius; }
        }

        // ----------------------------------------------------------------------
        public void Update( Engine.TTime elapsed, TVector3 position, TAngle3 rotation )
        {
            TVector3 lookAt = rotation.LookAtVector;
            Engine.TMatrix world = TMatrix.CreateWorld( position, lookAt );

            if (mLight != null)
            {
                // Applies the stored offset within the viewer's frame, so the light moves and
                // turns with the viewer.
                mLight.Transform = Engine.TMatrix.Multiply( ref mLightTransform, ref world );
            }
        }
    }
}
