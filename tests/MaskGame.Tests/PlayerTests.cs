/*
 * The player's input, movement, animation and sounds through the example's scene.
 */
using MaskGame.Controls;
using MaskGame.Example;
using MaskGame.Gameplay;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace MaskGame.Tests
{
    /// <summary>
    /// Drives the example scene's player with keyboard and gamepad input and checks the input
    /// reader, movement, jump and leap, the unstuck step, the animator's flags and the printed
    /// sound clips. Every test but the first clicks play first. Time passes through Scene.Wait and
    /// Scene.Frame, and results are read from the transform, Rigidbody, Animator and captured
    /// console.
    /// </summary>
    public class PlayerTests : SceneTest
    {
        private bool Animated(string parameter) => Scene.Animator.GetBool(parameter);

        [Fact]
        public void InputReachesTheReaderOnlyWhileThePlayerIsActive()
        {
            int jumps = 0;
            Scene.Input.OnPlayerJump += () => jumps++;
            Press("space");
            Assert.Equal(1, jumps);
            Stick(0.5f, -1);
            Assert.Equal(new Vector2(0.5f, -1), Scene.Input.MoveInput);
            Stick(0, 0);
            Assert.Equal(Vector2.zero, Scene.Input.MoveInput);
            InputDevices.Press("<Keyboard>/leftShift");
            Assert.True(Scene.Input.IsSprinting);
            InputDevices.Release("<Keyboard>/leftShift");
            Assert.False(Scene.Input.IsSprinting);

            // With the player's object inactive, neither the press nor the new stick value reaches
            // the reader, so jumps stays 1 and MoveInput keeps its earlier zero.
            Scene.Player.gameObject.SetActive(false);
            Press("space");
            Stick(1, 0);
            Assert.Equal(1, jumps);
            Assert.Equal(Vector2.zero, Scene.Input.MoveInput);
        }

        [Fact]
        public void WalkingFollowsTheStickAndSprintingIsFaster()
        {
            Play();
            var start = Position;
            Stick(0.6f, 0.8f);
            Scene.Wait(1);
            Assert.Equal(0.6f, Scene.Player.transform.forward.x, 3);
            Assert.Equal(0.8f, Scene.Player.transform.forward.z, 3);
            // The stick (0.6, 0.8) has length 1, and one second moves the player 3 along x and 4
            // along z, a walking speed of 5 units a second.
            Assert.Equal(start.x + 3, Position.x, 2);
            Assert.Equal(start.z + 4, Position.z, 2);
            Assert.Equal(start.y, Position.y, 3);

            InputDevices.Press("<Keyboard>/leftShift");
            Scene.Wait(1);
            // Sprinting for the next second adds 0.8 × 9 = 7.2 along z, a sprint speed of 9 units
            // a second.
            Assert.Equal(start.z + 4 + 0.8f * 9, Position.z, 2);
        }

        [Fact]
        public void AJumpLeavesTheGroundLandsAndAllowsOneLeap()
        {
            Play();
            var body = Scene.Player.GetComponent<Rigidbody>();
            int leaps = 0;
            var movement = Scene.Player.GetComponent<PlayerMovementController>();
            movement.OnLeap += () => leaps++;
            // A jump this weak is still within the ground ray after its first step.
            GameScene.Set(movement, "_jumpImpulse", 3f);
            float ground = Position.y;
            Press("space");
            Scene.Wait(0.1f);
            Assert.True(Position.y > ground + 0.2f);

            Stick(1, 0);
            // Two presses in the air give one leap, and the asserts expect it to carry the body
            // along +z, its facing, with no x velocity, though the stick points along x.
            Press("space");
            Press("space");
            Scene.Wait(0.1f);
            Assert.Equal(1, leaps);
            Assert.Equal(0, body.linearVelocity.x, 3);
            Assert.True(body.linearVelocity.z > 4);
            Assert.Equal(1, Scene.Player.transform.forward.z, 3);

            Stick(0, 0);
            Scene.Wait(3);
            Assert.Equal(ground, Position.y, 3);
        }

        [Fact]
        public void UnstuckStepsBackOnlyFromACollider()
        {
            Play();
            var spot = Find<Heist>()[0].transform.parent.position + new Vector3(-4.5f, 0.5f, 0);
            MoveTo(spot);
            Scene.Player.transform.rotation = Quaternion.LookRotation(Vector3.right);
            Press("escape");
            // Facing +x from this spot, escape puts the player one unit back along -x.
            Assert.Equal(spot.x - 1, Position.x, 3);

            Scene.Player.transform.rotation = Quaternion.identity;
            // Facing +z from the same spot, escape leaves the position unchanged.
            Press("escape");
            Assert.Equal(spot.x - 1, Position.x, 3);
            Assert.Equal(spot.z, Position.z, 3);
        }

        [Fact]
        public void AnimatorFollowsInputAndJumps()
        {
            Play();
            Stick(1, 0);
            InputDevices.Press("<Keyboard>/leftShift");
            Scene.Frame();
            Assert.True(Animated("moving") && Animated("running"));
            Press("space");
            // The jump flag is already set when the press returns, before any frame runs.
            Assert.True(Animated("jump"));
            Scene.Frame();
            Press("space");
            Assert.True(Animated("leap"));

            Stick(0, 0);
            InputDevices.Release("<Keyboard>/leftShift");
            Scene.Frame();
            Assert.False(Animated("moving") || Animated("running"));
        }

        [Fact]
        public void StepsAndJumpsPlayTheirClips()
        {
            Play();
            string steps = Output(() =>
            {
                Stick(1, 0);
                Scene.Wait(1);
            });
            // A second of walking prints a Footstep1 or Footstep2 line and no jump clip, while a
            // jump press prints the Jump clip within one frame.
            Assert.Matches(@"\[sound\] Player: Footstep[12]", steps);
            Assert.DoesNotContain("Jump", steps);
            Assert.Contains("[sound] Player: Jump", Output(() =>
            {
                Press("space");
                Scene.Frame();
            }));
        }
    }
}
