/*
 * Loads a TextAsset from a Resources path and turns its text into a T with JsonUtility. A null or
 * empty path logs a warning and returns null; any failure while loading or parsing, such as a
 * missing asset whose null reference throws on .text, is replaced by a new Exception.
 */
using System;
using UnityEngine;

/// <summary>
/// 在Unity中使用JSon进行序列化
/// </summary>
public static class ConfigManagerByJson 
{
    /// <summary>
    /// 解析Json
    /// </summary>
    /// <typeparam name="T">反序列对象类型</typeparam>
    /// <param name="jsonPath">Json文件的在Res下面的路径</param>
    /// <returns></returns>
    public static T AnalysisJson<T>(string jsonPath) where T : class
    {
        if (string.IsNullOrEmpty(jsonPath))
        {
            Debug.LogWarning("jsonPath IsNullOrEmpty");
            return default(T);
        }

        T config = null;
        try
        {
            //1、解析文本
            TextAsset configTextAsset = Resources.Load<TextAsset>(jsonPath);
            //2、解析字符串
            config = JsonUtility.FromJson<T>(configTextAsset.text);
        }
        catch
        {
            throw new Exception("JSon解析出错！ConfigManagerByJson/AnalysisJson");
        }
        return config;
    }

    
}
