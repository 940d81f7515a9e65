// Stands in for the MasterAudio sound library: a plain sound device that prints what plays and stops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class SoundGroupVariation
    {
        public string GroupName;

        // src passes two flags, both false; the device has nothing they change.
        public void Stop(bool option1 = false, bool option2 = false)
        {
            if (MasterAudio.sLoops.Remove(this))
            {
                MasterAudio.Print("stop " + GroupName);
            }
        }
    }

    public class PlaySoundResult
    {
        public SoundGroupVariation ActingVariation;
    }

    public static class MasterAudio
    {
        internal static readonly List<SoundGroupVariation> sLoops = new List<SoundGroupVariation>();
        private static bool sMuted;

        public static float PlaylistMasterVolume = 1f;

        internal static void Print(string text)
        {
            Console.WriteLine("[Sound] " + text + (sMuted ? " (muted)" : ""));
        }

        private static PlaySoundResult Play(string group, float volume, bool loop, string where)
        {
            if (string.IsNullOrEmpty(group))
            {
                return null;
            }
            var variation = new SoundGroupVariation { GroupName = group };
            // Only loops are tracked, so Stop and StopAllOfSound act on loops alone here;
            // MasterAudio itself also stops one-shot sounds still playing.
            if (loop)
            {
                sLoops.Add(variation);
            }
            Print(string.Format("play {0} volume {1:0.##}{2}{3}", group, volume, where, loop ? " loop" : ""));
            return new PlaySoundResult { ActingVariation = variation };
        }

        public static PlaySoundResult PlaySound(string group, float volume = 1f, bool loop = false)
        {
            return Play(group, volume, loop, "");
        }

        public static PlaySoundResult PlaySound3DAtVector3(string group, Vector3 pos, float volume = 1f, bool loop = false)
        {
            return Play(group, volume, loop, string.Format(" at ({0:0.##}, {1:0.##}, {2:0.##})", pos.x, pos.y, pos.z));
        }

        public static PlaySoundResult PlaySound3DFollowTransform(string group, Transform t, float volume = 1f, bool loop = false)
        {
            return Play(group, volume, loop, " following " + t.name);
        }

        public static void StopAllOfSound(string group)
        {
            foreach (var variation in sLoops.FindAll(v => v.GroupName == group))
            {
                variation.Stop();
            }
        }

        public static void MuteEverything()
        {
            sMuted = true;
            Console.WriteLine("[Sound] mute");
        }

        public static void UnmuteEverything()
        {
            sMuted = false;
            Console.WriteLine("[Sound] unmute");
        }

        public static void ChangePlaylistByName(string playlist)
        {
            // This only prints; MasterAudio switches the playlist controller to the named
            // playlist.
            Print(string.Format("playlist {0} volume {1:0.##}", playlist, PlaylistMasterVolume));
        }
    }
}
