/*
 * Holds textures and fonts in static storage. LoadTextures must run before any getter: it loads
 * every file in the content Textures folder under its file name without the extension, then loads
 * three fonts and the "pixel" texture.
 */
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

        public static Texture2D GetTexture(string name)
        {
            // An unknown name throws KeyNotFoundException from the dictionary indexer.
            return texDic[name];
        }

        static Dictionary<string, Texture2D> texDic = new Dictionary<string, Texture2D>();
        public static void LoadTextures(ContentManager content)
        {
            string[] files = Directory.GetFiles(content.RootDirectory + "/Textures/");
            string name;
            foreach (string file in files)
            {
                // Takes the text after the last '/' and drops the final four characters:
                // "Content/Textures/pixel.xnb" gives "pixel".
                name = file.Substring(file.LastIndexOf('/') + 1, file.Length - 5 - file.LastIndexOf('/'));
                // Add throws if two files reduce to the same name.
                texDic.Add(name, content.Load<Texture2D>("Textures/" + name));
                // Setting Name lets map saving write the key that GetTexture accepts.
                texDic[name].Name = name;
            }
            MainFont = content.Load<SpriteFont>("mainFont");
            TitleFont = content.Load<SpriteFont>("powerFont");
            SmallFont = content.Load<SpriteFont>("smallFont");
            Pixel = GetTexture("pixel");

        }
    }
}
