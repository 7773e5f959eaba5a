using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace YCOM.Support
{
    /// <summary>
    /// Sound effects and songs, loaded by file name from Content/Sounds and Content/Songs.
    /// </summary>
    public static class SoundBin
    {
        /// <summary>
        /// Volume taken off each update while the music fades out.
        /// </summary>
        private const float FADE_SPEED = 0.01f;

        static Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
        static Dictionary<string, Song> songs = new Dictionary<string, Song>();
        static bool fading = false;

        public static void Load(ContentManager content)
        {
            foreach (string file in Directory.GetFiles(content.RootDirectory + "/Sounds/", "*.xnb"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                sounds.Add(name, content.Load<SoundEffect>("Sounds/" + name));
            }
            foreach (string file in Directory.GetFiles(content.RootDirectory + "/Songs/", "*.xnb"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                songs.Add(name, content.Load<Song>("Songs/" + name));
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for unknown names.
        /// </summary>
        public static void PlaySound(string name)
        {
            sounds[name].Play();
        }

        /// <summary>
        /// A loops of -1 repeats the song for ever; otherwise it plays once.
        /// </summary>
        public static void PlaySong(string name, int loops = 0)
        {
            fading = false;
            MediaPlayer.Volume = 1;
            MediaPlayer.IsRepeating = loops == -1;
            MediaPlayer.Play(songs[name]);
        }

        /// <summary>
        /// Lowers the song's volume over the following updates, then stops it.
        /// </summary>
        public static void FadeOutMusic()
        {
            fading = true;
        }

        public static void Update()
        {
            if (!fading)
                return;
            if (MediaPlayer.Volume > FADE_SPEED)
                MediaPlayer.Volume -= FADE_SPEED;
            else
            {
                MediaPlayer.Stop();
                MediaPlayer.Volume = 1;
                fading = false;
            }
        }
    }
}
