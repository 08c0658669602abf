using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 音效管理器: one looping music source, and a source for each sound effect that plays at once.
/// Clips come from Resources/Audio/BGM and Resources/Audio/Effects.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    private AudioSource _bgmSource;

    private readonly List<AudioSource> _effectSources = new List<AudioSource>();

    /// <summary>
    /// 播放背景音乐. The music that is already playing goes on.
    /// </summary>
    public void PlayBGM(string bgmName)
    {
        if (_bgmSource == null)
        {
            _bgmSource = gameObject.AddComponent<AudioSource>();
            _bgmSource.loop = true;
        }
        if (_bgmSource.isPlaying && _bgmSource.clip != null && _bgmSource.clip.name == bgmName)
        {
            return;
        }
        _bgmSource.clip = Resources.Load<AudioClip>("Audio/BGM/" + bgmName);
        _bgmSource.Play();
    }

    /// <summary>
    /// 播放音效 on a source that is free, and returns that source.
    /// </summary>
    public AudioSource PlayEffect(string effectName, bool loop = false)
    {
        AudioSource source = _effectSources.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            _effectSources.Add(source);
        }
        source.clip = Resources.Load<AudioClip>("Audio/Effects/" + effectName);
        source.loop = loop;
        source.Play();
        return source;
    }

    /// <summary>
    /// 停止音效 of that name.
    /// </summary>
    public void StopEffect(string effectName)
    {
        foreach (AudioSource source in _effectSources)
        {
            if (source.clip != null && source.clip.name == effectName)
            {
                source.Stop();
            }
        }
    }

    /// <summary>
    /// 停止所有音效和语音
    /// </summary>
    public void StopAllEffectAndVoice()
    {
        foreach (AudioSource source in _effectSources)
        {
            source.Stop();
        }
        if (VoiceManager.Instance != null)
        {
            VoiceManager.Instance.StopDelayCallVoices();
        }
    }
}
