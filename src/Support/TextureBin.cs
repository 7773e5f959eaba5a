using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace YCOM.Support
{
    public static class TextureBin
    {
        public static SpriteFont MainFont { get; private set; }
        public static SpriteFont TitleFont { get; private set; }
        public static SpriteFont SmallFont { get; private set; }

        public static Texture2D Pixel { get; private set; }

        /// <summary>
        /// Throws KeyNotFoundException for unknown names.
        /// </summary>
        public static Texture2D GetTexture(string name)
        {
            return texDic[name];
        }

        static Dictionary<string, Texture2D> texDic = new Dictionary<string, Texture2D>();
        public static void LoadTextures(ContentManager content)
        {
            string[] x = Directory.GetFiles(content.RootDirectory + "/Textures/");
            string in1;
            foreach (string _e in x)
            {
                // Strips the directory up to the last '/' and the 4-character extension:
                // ".../Textures/grass.xnb" gives "grass".
                in1 = _e.Substring(_e.LastIndexOf('/') + 1, _e.Length - 5 - _e.LastIndexOf('/'));
                // Add throws if two files produce the same name or if loading runs twice.
                texDic.Add(in1, content.Load<Texture2D>("Textures/" + in1));
                texDic[in1].Name = in1;
            }
            MainFont = content.Load<SpriteFont>("mainFont");
            TitleFont = content.Load<SpriteFont>("powerFont");
            SmallFont = content.Load<SpriteFont>("smallFont");
            // The Textures folder must contain a file named pixel.
            Pixel = GetTexture("pixel");

        }
    }
}
