using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 多语言: the game's texts and images in Chinese or English, after the system language. Each
/// language has its folder under Resources/Language, with its images and a table Text of key=value
/// lines.
/// </summary>
public static class LanguageLocalization
{
    private static readonly Dictionary<string, Dictionary<string, string>> _texts = new Dictionary<string, Dictionary<string, string>>();

    private static string Language
    {
        get { return Application.systemLanguage == SystemLanguage.Chinese ? "Chinese" : "English"; }
    }

    /// <summary>
    /// 获取文字. A key with no entry gives the key itself.
    /// </summary>
    public static string GetLanguage(string key)
    {
        string language = Language;
        Dictionary<string, string> texts;
        if (!_texts.TryGetValue(language, out texts))
        {
            texts = new Dictionary<string, string>();
            foreach (string line in Resources.Load<TextAsset>("Language/" + language + "/Text").text.Split('\n'))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    texts[line.Substring(0, split)] = line.Substring(split + 1).TrimEnd('\r');
                }
            }
            _texts.Add(language, texts);
        }
        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }

    /// <summary>
    /// 获取图片
    /// </summary>
    public static Sprite GetSprite(string spriteName)
    {
        return Resources.Load<Sprite>("Language/" + Language + "/" + spriteName);
    }
}
