/*
 * Wraps one AudioSource and tracks whether it is busy so SoundManager can pick a free player. Play
 * marks it busy and schedules OnClipComplete after the clip's length to free it again; only Play
 * schedules that reset.
 */
using System.Collections;
using UnityEngine;

public class SoundPlayer : MonoBehaviour { 
    public float pitch;

    private AudioSource audioSource;

    public bool isBusy;
        
    private void Awake() {
        isBusy = false;
        audioSource = gameObject.GetComponent<AudioSource>();
        // The prefab's pitch becomes the default applied on every play.
        pitch = audioSource.pitch;
    }

    public void Play(AudioClip clip) {
        isBusy = true;
        audioSource.pitch = pitch;
        audioSource.clip = clip;
        audioSource.volume = SoundManager.VOLUME;
        audioSource.Play();
        Invoke("OnClipComplete", audioSource.clip.length);
    }

    public void PlayDelayed(AudioClip clip, float delayOfStart) {
        isBusy = true;
        audioSource.pitch = pitch;
        audioSource.clip = clip;
        audioSource.volume = SoundManager.VOLUME;
        audioSource.PlayScheduled(AudioSettings.dspTime + delayOfStart);
    }

    public void PlayLooping(AudioClip clip, float loopDuration) {
        isBusy = true;
        audioSource.pitch = pitch;
        audioSource.clip = clip;
        audioSource.volume = SoundManager.VOLUME;
        double stopTime = AudioSettings.dspTime + loopDuration;

        // Starts now and stops at stopTime, so with loop set the clip repeats for loopDuration
        // seconds.
        audioSource.PlayScheduled(AudioSettings.dspTime);
        audioSource.SetScheduledEndTime(stopTime);
    }

    public AudioClip GetClip() {
        return audioSource.clip;
    }

    public void Stop() {
        audioSource.Stop();
    }

    public void Loop() {
        audioSource.loop = true;
    }

    // PUBLIC METHODS
    public void FadeOut() {
        StartCoroutine(FadingOut());
    }

    private IEnumerator FadingOut() {
        while (true) {
            // Lowers volume by 0.1 every 0.1 s without stopping the source; from VOLUME 0.5 it
            // reaches zero in about five steps.
            audioSource.volume -= 0.1f;

            if (audioSource.volume <= 0f) {
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    public bool isPlaying() {
        return audioSource.isPlaying;
    }

    private void OnClipComplete() {
        isBusy = false;
    }
}
