// Stand-in for Unity's assets and services (UnityEngine): Resources read from the folder
// Resources/ beside the running assembly, the asset types it gives, PlayerPrefs in memory,
// JsonUtility, Debug on the console and Application.systemLanguage. Not Unity's code.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        internal Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture.name };
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture { get; set; }
    }

    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> _loaded = new Dictionary<(Type, string), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The asset at a path under Resources, without its extension; null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (path == null) return null;
            string file = Extensions(typeof(T)).Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            return file == null ? null : (T)Get(typeof(T), file);
        }

        /// <summary>Every asset of that type in a folder under Resources.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            string[] extensions = Extensions(typeof(T));
            return Directory.GetFiles(folder).Where(f => extensions.Contains(Path.GetExtension(f)))
                .OrderBy(f => f, StringComparer.Ordinal).Select(f => (T)Get(typeof(T), f)).ToArray();
        }

        /// <summary>
        /// Here text assets are found only as .txt or .json, clips only as .wav and images only as
        /// .png, whereas Unity also reads other formats such as .csv, .bytes, .mp3 or .ogg.
        /// </summary>
        static string[] Extensions(Type type) =>
            type == typeof(TextAsset) ? new[] { ".txt", ".json" } :
            type == typeof(AudioClip) ? new[] { ".wav" } :
            type == typeof(Sprite) || type == typeof(Texture2D) ? new[] { ".png" } : new string[0];

        static Object Get(Type type, string file)
        {
            if (_loaded.TryGetValue((type, file), out Object asset)) return asset;
            string name = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(TextAsset)) asset = new TextAsset { text = File.ReadAllText(file) };
            else if (type == typeof(AudioClip)) asset = new AudioClip { length = WavLength(File.ReadAllBytes(file)) };
            else
            {
                // Only the width and height in the PNG header are read, and no pixels are loaded,
                // unlike Unity, which imports the image itself.
                byte[] png = File.ReadAllBytes(file);
                var texture = new Texture2D
                {
                    name = name,
                    width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)),
                    height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20))
                };
                asset = type == typeof(Texture2D) ? texture : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            asset.name = name;
            return _loaded[(type, file)] = asset;
        }

        /// <summary>Seconds of sound in a PCM wave file, from its fmt and data chunks.</summary>
        static float WavLength(byte[] wav)
        {
            int bytesPerSecond = 0, data = 0;
            for (int at = 12; at + 8 <= wav.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, at, 4);
                int size = BinaryPrimitives.ReadInt32LittleEndian(wav.AsSpan(at + 4));
                if (id == "fmt ") bytesPerSecond = BinaryPrimitives.ReadInt32LittleEndian(wav.AsSpan(at + 16));
                if (id == "data") data = size;
                at += 8 + size + (size & 1);
            }
            return bytesPerSecond == 0 ? 0 : (float)data / bytesPerSecond;
        }
    }

    /// <summary>
    /// Only ints are kept, and only in memory, so values are lost when the process ends. Unity
    /// saves them on the device and also holds floats and strings.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        public static int GetInt(string key) => _ints.TryGetValue(key, out int value) ? value : 0;
        public static void SetInt(string key, int value) => _ints[key] = value;
        public static void DeleteAll() => _ints.Clear();
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>Fills the public fields of a new T.</summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, _options);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
    }

    /// <summary>
    /// Only two languages exist here, whereas Unity's enum has many more.
    /// </summary>
    public enum SystemLanguage { Chinese, English }

    public static class Application
    {
        /// <summary>Follows the current UI culture: zh is Chinese, anything else English.</summary>
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? SystemLanguage.Chinese : SystemLanguage.English;
    }
}
