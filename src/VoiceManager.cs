/*
 * Keeps one persistent voice player that loads every clip under Resources/Audio/Voices by name and
 * plays either a single clip or a list in sequence. A sequence runs through a coroutine that waits
 * for each clip's length, advances _index and calls PlayVoices again. StopDelayCallVoices ends it
 * and sets _index to 1000, so the next sequence restarts at 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 语音管理器
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class VoiceManager : MonoBehaviour
{
    public static VoiceManager Instance;

    /// <summary>
    /// 语音字典
    /// </summary>
    private Dictionary<string, AudioClip> _voiceDictionary;

    /// <summary>
    /// 语音声源
    /// </summary>
    private AudioSource _voiceSource;

    /// <summary>
    /// Position in the current sequence; 1000 is the reset marker written by StopDelayCallVoices.
    /// </summary>
    private int _index;

    [HideInInspector]
    public bool IsFinishEffect;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            _voiceSource = GetComponent<AudioSource>();
            LoadVoice();
        }
        // Any later instance, such as one created when the scene reloads, destroys its own
        // GameObject.
        if (Instance != this)
        {
            Destroy(this.gameObject);
        }
    }
    void Start()
    {
        _voiceSource.playOnAwake = false;
        _voiceSource.loop = false;
    }

    /// <summary>
    /// 加载语音
    /// </summary>
    private void LoadVoice()
    {
        _voiceDictionary = new Dictionary<string, AudioClip>();
        var voice = Resources.LoadAll<AudioClip>("Audio/Voices");
        foreach (var item in voice)
        {
            // Dictionary.Add throws on a duplicate clip name.
            _voiceDictionary.Add(item.name, item);
        }
    }
    /// <summary>
    /// 播放语音
    /// </summary>
    /// <param name="voiceName"></param>
    public AudioClip PlayVoices(string voiceName)
    {
        // Unknown names return null and leave current playback untouched; a found clip replaces
        // whatever was playing.
        if (_voiceDictionary.ContainsKey(voiceName))
        {
            _voiceSource.clip = _voiceDictionary[voiceName];
            _voiceSource.Play();

            return _voiceSource.clip;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// 设置语音静音状态
    /// </summary>
    /// <param name="state"></param>
    public void ChangeVoiceMuteState(bool state)
    {
        _voiceSource.mute = state;
    }
    /// <summary>
    /// 停止语音
    /// </summary>
    public void StopVoice()
    {
        _voiceSource.Stop();
        _voiceSource.clip = null;
    }
    /// <summary>
    /// 延迟播放语音
    /// </summary>
    /// <param name="voiceNames"></param>
    public void PlayVoices(params string[] voiceNames)
    {
        // A call with one string binds to the single-name overload, so this one is reached only
        // with two or more names or an explicit array.
        if (voiceNames == null || voiceNames.Length <= 0)
        {
            return;
        }
        if (_index == 1000)
        {
            _index = 0;
        }
        // Example with two names: index 0 and then index 1 play in turn, and index 2 sets
        // IsFinishEffect and stops.
        if (_index >= voiceNames.Length)
        {
            IsFinishEffect = true;
            StopDelayCallVoices();
            return;
        }
        // An unknown name plays nothing and schedules no next step.
        if (_voiceDictionary.ContainsKey(voiceNames[_index]))
        {
            _voiceSource.clip = _voiceDictionary[voiceNames[_index]];
            _voiceSource.Play();
            IsFinishEffect = false;
            StartCoroutine(DelayCallBack(_voiceSource.clip.length, voiceNames));
        }
    }
    IEnumerator DelayCallBack(float time, string[] voiceNames)
    {
        yield return new WaitForSeconds(time);
        _index++;
        PlayVoices(voiceNames);
    }
    public void StopDelayCallVoices()
    {
        _voiceSource.Stop();
        _voiceSource.clip = null;
        _index = 1000;
        // Stops every coroutine on this component, including any waiting DelayCallBack.
        StopAllCoroutines();
    }
}
