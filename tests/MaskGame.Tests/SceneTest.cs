/*
 * Base of the tests that run through the example's scene: a fresh scene for each test, after its
 * first frame, and the moves and looks of a player.
 */
using System;
using System.IO;
using MaskGame.Example;
using MaskGame.Gameplay;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MaskGame.Tests
{
    public abstract class SceneTest
    {
        protected readonly GameScene Scene;

        protected SceneTest()
        {
            Engine.Reset();
            Scene = GameScene.Build(7);
            Scene.Frame();
        }

        protected Vector3 Position => Scene.Player.transform.position;

        protected static T[] Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None);

        protected static float Distance(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        /// <summary>
        /// A body that is not the player, resting there.
        /// </summary>
        protected static void Crate(Vector3 point)
        {
            var crate = new GameObject("Crate");
            crate.transform.position = point;
            crate.AddComponent<BoxCollider>();
            crate.AddComponent<Rigidbody>().useGravity = false;
        }

        /// <summary>
        /// The player leaves the scene for a frame and comes back where it stood, which sends its
        /// triggers a second enter with no exit between.
        /// </summary>
        protected void Reappear()
        {
            Scene.Player.gameObject.SetActive(false);
            Scene.Frame();
            Scene.Player.gameObject.SetActive(true);
            Scene.Frame();
        }

        protected void Play()
        {
            Assert.True(Scene.Click("play"));
            Scene.Frame();
        }

        /// <summary>
        /// Puts the player there and runs a frame, so that the triggers there answer.
        /// </summary>
        protected void MoveTo(Vector3 point)
        {
            Scene.Player.transform.position = point;
            Scene.Frame();
        }

        protected static void Press(string key)
        {
            InputDevices.Press("<Keyboard>/" + key);
            InputDevices.Release("<Keyboard>/" + key);
        }

        protected static void Stick(float x, float y) => InputDevices.SetStick("<Gamepad>/leftStick", new Vector2(x, y));

        /// <summary>
        /// What the engine's speaker and log print while the action runs.
        /// </summary>
        protected static string Output(Action action)
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
