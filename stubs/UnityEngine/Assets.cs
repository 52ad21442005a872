// Stand-in for the Unity engine (UnityEngine, UnityEngine.Audio): Resources (text files, registered prefabs, blank art placeholders) and the asset types.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> sPlaceholders = new Dictionary<string, Object>();

        internal static void ClearCache() => sPlaceholders.Clear();
        /// <summary>
        /// Does nothing and returns nothing in this stub; Unity's frees unreferenced assets and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (Runtime.prefabs.TryGetValue(path, out GameObject prefab) && prefab != null)
                return type.IsAssignableFrom(typeof(GameObject)) ? prefab : typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
            if (type == typeof(TextAsset))
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
                string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
                Array.Sort(files, StringComparer.Ordinal);
                return files.Length == 0 ? null : new TextAsset(File.ReadAllText(files[0])) { name = Path.GetFileName(path) };
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (type == typeof(Texture)) type = typeof(Texture2D);
            // Any other path gives a blank placeholder, cached per type and path, where Unity
            // returns null for a path with no asset.
            string key = type.FullName + ":" + path;
            if (!sPlaceholders.TryGetValue(key, out Object asset))
            {
                try { asset = (Object)Activator.CreateInstance(type, true); }
                catch (MissingMethodException) { return null; }
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
                sPlaceholders[key] = asset;
            }
            return asset;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true) { this.width = width; this.height = height; }

        // Nothing is rendered, so the texture keeps its blank pixels.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }

        // A real PNG of the texture's size: 8-bit RGB, its blank (black) pixels.
        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8; // bit depth
            header[9] = 2; // colour type RGB
            Chunk(png, "IHDR", header);
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 3]; // filter byte 0, then the pixels
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        // Length, type, data, then the CRC-32 of type and data.
        static void Chunk(Stream s, string type, byte[] data)
        {
            var buffer = new byte[12 + data.Length];
            BigEndian(buffer, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, buffer, 4);
            data.CopyTo(buffer, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= buffer[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(buffer, 8 + data.Length, ~crc);
            s.Write(buffer);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Always an empty rect in this stub; Unity gives the sprite's area in its texture.
        /// </summary>
        public Rect rect { get; }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts a fixed tenth of a second in this stub; Unity reports the clip's real
        /// length.
        /// </summary>
        public float length { get; } = 0.1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
