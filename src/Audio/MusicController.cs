/*
 * Plays background music clip after clip, picking each clip from the game timer. Update counts
 * down the current clip's length and starts the next clip when it runs out. Clips start as
 * one-shots, so the countdown is what keeps music looping. The fast track is chosen once little
 * time remains.
 */
using MaskGame.Gameplay;
using UnityEngine;

namespace MaskGame.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class MusicController : MonoBehaviour
    {
        [SerializeField] AudioClip _slowMusic;
        [SerializeField] AudioClip _fastMusic;

        AudioSource _audioSource;
        float _remainingClipDuration;
        bool _isPlaying = false;

        public static MusicController Instance { get; private set; }

        private void Awake()
        {
            // Each instance overwrites Instance, so the last one to wake wins.
            Instance = this;

            _audioSource = GetComponent<AudioSource>();
        }

        void Update()
        {
            if (_isPlaying)
            {
                // This countdown runs only between PlayMusic and StopMusic.
                _remainingClipDuration -= Time.deltaTime;

                if (_remainingClipDuration < 0f)
                {
                    StartClip();
                }
            }
        }

        public void PlayMusic()
        {
            StartClip();

            _isPlaying = true;
        }

        public void StopMusic()
        {
            _audioSource.Stop();
            _isPlaying = false;
        }

        void StartClip()
        {
            AudioClip clip;

            // The threshold is at least 30 seconds. For example, a 45-second fast clip switches
            // the music at 45 seconds left.
            if (GameTimer.Instance.GetTimeLeft() <= Mathf.Max(30f, _fastMusic.length))
            {
                clip = _fastMusic;
            }
            else
            {
                clip = _slowMusic;
            }

            _audioSource.PlayOneShot(clip);
            _remainingClipDuration = clip.length;
        }
    }
}
