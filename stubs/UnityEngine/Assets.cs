/*
 * Stand-in for the Unity engine: blank named assets (meshes, sprites, audio clips), the Animator's
 * parameters, a speaker that prints a line for each clip played, and renderers that only hold
 * their mesh. Nothing is drawn.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"[sound] {gameObject.name}: {clip.name}");

        public void Stop()
        {
        }
    }

    /// <summary>
    /// Keeps bools and triggers by name; GetBool also tells whether a trigger is set.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => _parameters[name] = value;

        public bool GetBool(string name) => _parameters.TryGetValue(name, out bool value) && value;

        public void SetTrigger(string name) => _parameters[name] = true;

        public void ResetTrigger(string name) => _parameters[name] = false;
    }

    public class SkinnedMeshRenderer : Component
    {
        public Mesh sharedMesh;
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
