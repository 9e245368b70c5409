/*
 * Lazily created singleton for music and sound effects. Awake registers the instance, adds two
 * music sources and one one-shot source, loads every clip from Resources by name into enum-keyed
 * dictionaries, and applies the mute setting to the global listener volume. PlayTrack alternates
 * between the two music sources, so the old track can fade out while the new one starts after an
 * optional delay.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SoundManager : MonoBehaviour {

    private List<AudioSource> _audioSources = new List<AudioSource>();
    private AudioSource _oneTimeShotSource;
    private int _activeSource;

    private static SoundManager _instance;
    public static SoundManager Instance {
        get {
            // A destroyed instance compares equal to null in Unity, so it is replaced by a fresh,
            // persistent one.
            if (_instance == null || _instance.gameObject == null) {
                var g = new GameObject("SoundManager");
                DontDestroyOnLoad(g);
                // AddComponent runs Awake at once, so the clips are loaded and _instance is set
                // before this returns.
                _instance = g.AddComponent<SoundManager>();
            }
            return _instance;
        }
    }
	
    public enum MusicTrack {
        MenuMusic, MainGameMusic, Fanfare, GameOver
    }
    private Dictionary<MusicTrack, AudioClip> _musicTracks = new Dictionary<MusicTrack, AudioClip>();
    public MusicTrack PlayingTrack {
        get;
        private set;
    }

    public enum SoundEffect {
        MenuBeep, CountDownBeep1, CountDownBeep2, FarThunder, Victory, LevelUp, Purchase, Coin, Explosion
    }
    private Dictionary<SoundEffect, AudioClip> _soundEffects = new Dictionary<SoundEffect, AudioClip>();


    private void Awake() {
        _instance = this;
        _audioSources.Add(gameObject.AddComponent<AudioSource>());
        _audioSources.Add(gameObject.AddComponent<AudioSource>());
        _oneTimeShotSource = gameObject.AddComponent<AudioSource>();

        _musicTracks[MusicTrack.MenuMusic] = (AudioClip)Resources.Load(@"networking_0200");
        _musicTracks[MusicTrack.MainGameMusic] = (AudioClip)Resources.Load(@"beam-me-up");
        _musicTracks[MusicTrack.Fanfare] = (AudioClip)Resources.Load(@"Arrival");
        _musicTracks[MusicTrack.GameOver] = (AudioClip)Resources.Load(@"ItsASetUp");

        _soundEffects[SoundEffect.MenuBeep] = (AudioClip)Resources.Load(@"ping");
        _soundEffects[SoundEffect.CountDownBeep1] = (AudioClip)Resources.Load(@"beep1");
        _soundEffects[SoundEffect.CountDownBeep2] = (AudioClip)Resources.Load(@"beep2");
        _soundEffects[SoundEffect.FarThunder] = (AudioClip)Resources.Load(@"FarThunderFadeOut");
        _soundEffects[SoundEffect.Victory] = (AudioClip)Resources.Load(@"AmericanSpirit");
        _soundEffects[SoundEffect.Coin] = (AudioClip)Resources.Load(@"cristal");
        _soundEffects[SoundEffect.LevelUp] = (AudioClip)Resources.Load(@"coin-up");
        _soundEffects[SoundEffect.Purchase] = (AudioClip)Resources.Load(@"cha-ching");
        _soundEffects[SoundEffect.Explosion] = (AudioClip)Resources.Load(@"explosion");

        AudioListener.volume = UserManager.Mute ? 0 : 1;
    }


    public void PlayOneShot(SoundEffect effect, float volumeScale = 1) {
        _oneTimeShotSource.PlayOneShot(_soundEffects[effect], volumeScale);
    }
    
    public void PlayTrack(MusicTrack track, float fadeOutTime = 0, float waitTime = 0, bool loop = true) {
        // The fade runs only if the current source is playing; FadeOut then stops that source and
        // puts its volume back to 1 for later reuse.
        if (_audioSources[_activeSource].isPlaying)
            StartCoroutine(FadeOut(_audioSources[_activeSource], fadeOutTime));
        // Toggles 0 → 1 → 0, so the new track always goes to the source that is not fading.
        _activeSource = (_activeSource + 1) % 2;
        _audioSources[_activeSource].clip = _musicTracks[track];
        _audioSources[_activeSource].loop = loop;
        StartCoroutine(PlayDelayed(_audioSources[_activeSource], waitTime));
        // PlayingTrack changes at once, even when waitTime delays the actual start.
        PlayingTrack = track;
    }

    private IEnumerator PlayDelayed(AudioSource source, float waitTime) {
        yield return new WaitForSeconds(waitTime);
        source.Play();
    }

    private IEnumerator FadeOut(AudioSource source, float fadeTime) {
        float time = 0;
        // With fadeTime 0 the loop never runs, so the source stops at once. With fadeTime 2, after
        // 0.5 seconds the volume is 0.75.
        while (time < fadeTime) {
            time += RealTime.deltaTime;
            // Clamping makes the last step land exactly on volume 0.
            time = Mathf.Min(fadeTime, time);
            float frac = time / fadeTime;
            source.volume = 1 - frac;
            yield return null;
        }
        source.Stop();
        source.volume = 1;
    }
}
