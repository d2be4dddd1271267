/*
 * Plays a random footstep or jump clip as a one-shot from the attached AudioSource.
 */
using UnityEngine;

namespace MaskGame.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class RandomAudioTrigger : MonoBehaviour
    {
        [SerializeField] AudioClip[] _footstepClips;
        [SerializeField] AudioClip[] _jumpClips;

        AudioSource _audioSource;

        void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
        }

        public void PlayRandomFootstepAudioClip()
        {
            PlayRandomClip(_footstepClips);
        }

        public void PlayRandomJumpAudioClip()
        {
            PlayRandomClip(_jumpClips);
        }

        private void PlayRandomClip(AudioClip[] clips)
        {
            // Integer Random.Range excludes the upper bound, so the index runs from 0 to Length-1.
            // Each array therefore needs at least one clip.
            _audioSource.PlayOneShot(clips[Random.Range(0, clips.Length)]);
        }
    }
}
