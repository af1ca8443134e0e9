// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using Engine.Persistence;

namespace Engine.Animation
{
    public delegate void AnimationEventHandler(int eventIndex, int eventsCount);

    /// <summary>
    /// A flip-book animation from data: `&lt;TextureAnimation Id= Frames= FrameTime= [Events="frame,..."] [Loop=]/&gt;`;
    /// event i fires when frame Events[i] is reached. Nothing is drawn: CurrentTexture is null.
    /// </summary>
    public class CTextureAnimation
    {
        private readonly int mFrames;
        private readonly float mFrameTime;
        private readonly bool mLoop;
        private readonly float[] mEvents;
        private float mTime;
        private int mDispatched;
        private bool mPlaying;

        internal CTextureAnimation(XElement element)
        {
            Id = CDataStore.Int(element, "Id");
            mFrames = CDataStore.Int(element, "Frames", 1);
            mFrameTime = CDataStore.Float(element, "FrameTime", 0.1f);
            mLoop = CDataStore.Bool(element, "Loop");
            mEvents = CDataStore.Floats(CDataStore.Text(element, "Events"));
            SpeedFactor = 1;
        }

        /// <summary>Handler of each event (index = event index), set by the owner of the animation.</summary>
        internal AnimationEventHandler[] Handlers;

        /// <summary>Frame shown now.</summary>
        internal int Frame => System.Math.Min((int)(mTime / mFrameTime), mFrames - 1);

        public int Id { get; private set; }
        public bool Finished { get; private set; }
        public float SpeedFactor { get; set; }
        public Texture2D CurrentTexture => null;

        public void Play()
        {
            mTime = 0;
            mDispatched = 0;
            mPlaying = true;
            Finished = false;
        }

        public void Update(TTime elapsed)
        {
            if (!mPlaying)
                return;
            mTime += elapsed.FloatSeconds * SpeedFactor;
            while (mDispatched < mEvents.Length && mTime >= mEvents[mDispatched] * mFrameTime)
            {
                int index = mDispatched++;
                if (Handlers != null && index < Handlers.Length && Handlers[index] != null)
                    Handlers[index](index, mEvents.Length);
            }
            if (mTime >= mFrames * mFrameTime)
            {
                if (mLoop)
                {
                    mTime %= mFrames * mFrameTime;
                    mDispatched = 0;
                }
                else
                {
                    mPlaying = false;
                    Finished = true;
                }
            }
        }

        public bool AllEventsDispatched() { return mDispatched >= mEvents.Length; }
    }

    /// <summary>The texture animations of a content file (root TextureAnimations).</summary>
    public class CTextureAnimationDictionary
    {
        private readonly Dictionary<int, CTextureAnimation> mAnimations = new Dictionary<int, CTextureAnimation>();

        public CTextureAnimationDictionary(string fileName)
        {
            foreach (XElement element in CDataStore.LoadFile(fileName, "TextureAnimations").Elements("TextureAnimation"))
            {
                CTextureAnimation animation = new CTextureAnimation(element);
                mAnimations[animation.Id] = animation;
            }
        }

        public void LoadTextures() { }

        public CTextureAnimation GetTextureAnimation(int id)
        {
            return mAnimations.TryGetValue(id, out CTextureAnimation animation) ? animation : null;
        }
    }
}
