/*
 * Implements IVoicePlayer by passing each sample name, with an optional pan, straight to
 * SoundPlayer.PlaySound.
 */
using Engine.Games.Action;
using Engine.Audio;
using Engine.Audio.API;

namespace Dungeons
{
    public class CVoicePlayer:IVoicePlayer
    {
        public CVoicePlayer()
        {
        }

        public void Play(string sampleName)
        {
            SoundPlayer.PlaySound(sampleName);
        }

        public void Play(string sampleName, float pan)
        {
            SoundPlayer.PlaySound(sampleName, pan);
        }
    }
}
