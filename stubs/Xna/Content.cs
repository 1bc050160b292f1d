// A stand-in for the XNA Framework's content pipeline: textures are read from NAME.png in the
// working directory; models, effects and sprite fonts are blank objects, as only a renderer
// would read them.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using StbImageSharp;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ContentManager
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) { }

        public T Load<T>(string assetName)
        {
            object asset;
            if (!loaded.TryGetValue(assetName, out asset))
            {
                // This stub reads textures from NAME.png and makes every other type as a blank
                // object. XNA instead loads compiled .xnb assets and fills models, effects and
                // fonts from them.
                if (typeof(T) == typeof(Texture2D)) asset = LoadTexture(assetName);
                else if (typeof(T) == typeof(Effect)) asset = new Effect();
                else asset = Activator.CreateInstance(typeof(T), true);
                loaded[assetName] = asset;
            }
            return (T)asset;
        }

        private static Texture2D LoadTexture(string assetName)
        {
            string path = assetName + ".png";
            try
            {
                using (Stream stream = File.OpenRead(path))
                {
                    ImageResult image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
                    Color[] pixels = new Color[image.Width * image.Height];
                    for (int i = 0; i < pixels.Length; i++)
                    {
                        pixels[i] = new Color(image.Data[4 * i], image.Data[4 * i + 1], image.Data[4 * i + 2], image.Data[4 * i + 3]);
                    }
                    return new Texture2D(image.Width, image.Height, pixels);
                }
            }
            catch (Exception e)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.", e);
            }
        }

        public void Unload()
        {
            loaded.Clear();
        }
    }
}
