using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;
using Quickball.GraphicsObjects;
using Quickball.Menus;
using Xunit;

namespace Quickball.Tests
{
    /// <summary>
    /// Plays the tutorials from Help &amp; Options with the pad the way a player follows their
    /// messages: each step's message shows, its goal is met, and the next step follows.
    /// </summary>
    public class TutorialTests
    {
        static IEnumerable<Wait> StartTutorial(GameDriver d, int entry)
        {
            foreach (Wait w in d.ToMainMenu())
                yield return w;
            for (int i = 0; i < 3; i++)
                yield return d.Press(Buttons.DPadDown);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top is OptionsMenu, 5, "Help & Options");
            yield return Wait.Seconds(0.6);
            for (int i = 0; i < entry; i++)
                yield return d.Press(Buttons.DPadDown);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Game.GameInstance != null, 10, "the tutorial");
            yield return Wait.Seconds(1);
            // A skips the team intro.
            yield return d.Press(Buttons.A);
        }

        sealed class Steps
        {
            readonly List<TutorialMessage> _seen = new List<TutorialMessage>();

            /// <summary>How many step messages have been shown so far (a step tried again shows again).</summary>
            public int Count(GameInstance gi)
            {
                foreach (var m in gi.PopupManager.MessageList)
                {
                    TutorialMessage t = m as TutorialMessage;
                    if (t != null && !_seen.Contains(t))
                        _seen.Add(t);
                }
                return _seen.Count;
            }
        }

        static void Aim(GameDriver d, Vector3 from, Vector3 to)
        {
            Vector3 way = to - from;
            way.Y = 0;
            if (way.Length() < 1)
            {
                d.Pad.LeftStick(0, 0);
                return;
            }
            way.Normalize();
            d.Pad.LeftStick(way.X, way.Z);
        }

        /// <summary>Runs the pad's player at a moving spot until the condition holds.</summary>
        static IEnumerable<Wait> RunAt(GameDriver d, Func<Vector3> spot, Func<bool> until, double seconds, string what)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!until())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Timed out waiting for " + what);
                Aim(d, MatchTests.Human(d.Game.GameInstance).Position, spot());
                yield return Wait.Frames(1);
            }
            d.Pad.LeftStick(0, 0);
        }

        /// <summary>
        /// A step that holds the game shows its message (the given count of messages so far) over
        /// a pause; A goes on.
        /// </summary>
        static IEnumerable<Wait> HeldStep(GameDriver d, Steps steps, int shown)
        {
            GameInstance gi = d.Game.GameInstance;
            yield return Wait.Until(() => steps.Count(gi) >= shown && gi.Paused, 15, "message " + shown);
            yield return Wait.Seconds(0.5);
            yield return d.Press(Buttons.A);
        }

        [Fact]
        public void TutorialOneTeachesMovingPassingCheckingAndSwipingThenEndsItself()
        {
            using (GameDriver d = new GameDriver())
                d.Run(TutorialOne);
        }

        static IEnumerable<Wait> TutorialOne(GameDriver d)
        {
            foreach (Wait w in StartTutorial(d, 1))
                yield return w;
            GameInstance gi = d.Game.GameInstance;
            Assert.Equal(TutorialState.GAMEPLAY, gi.TutorialState);
            Steps steps = new Steps();
            Player center = gi.getPlayer(GameInstance.VISITING_TEAM, GameInstance.POS_CENTER);

            // 1: welcome; 2: the surge, run over the ball.
            foreach (Wait w in HeldStep(d, steps, 1))
                yield return w;
            foreach (Wait w in HeldStep(d, steps, 2))
                yield return w;
            foreach (Wait w in RunAt(d, () => gi.Ball.getActualBallPosition(), () => steps.Count(gi) == 3, 15, "the ball"))
                yield return w;

            // 3: pass to a teammate, again until one catches it.
            while (!center.HasBall)
            {
                yield return Wait.Until(() => center.HasBall || (MatchTests.Human(gi).HasBall && !MatchTests.Human(gi).IsTargetControlled), 10, "the ball to pass");
                if (center.HasBall)
                    break;
                yield return Wait.Seconds(1);
                Player passer = MatchTests.Human(gi);
                Player mate = gi.getPlayer(GameInstance.HOME_TEAM, passer.FieldPosition == GameInstance.POS_CENTER ? GameInstance.POS_SWEEPER : GameInstance.POS_CENTER);
                Aim(d, passer.Position, mate.Position);
                yield return Wait.Frames(3);
                yield return d.Press(Buttons.A);
                d.Pad.LeftStick(0, 0);
                yield return Wait.Seconds(2);
            }
            Assert.True(steps.Count(gi) >= 4);

            // 4: check the carrier until he goes down; 5: swipe the ball from him without a hit.
            Func<bool> down = () => center.getState() == PlayerState.FALL_BACKWARD || center.getState() == PlayerState.FALL_FORWARD;
            for (int step = 4; step <= 5; step++)
            {
                bool done = false;
                while (!done)
                {
                    yield return Wait.Until(() => center.HasBall && !down(), 10, "the carrier for step " + step);
                    foreach (Wait w in RunAt(d, () => center.Position, () => Vector3.Distance(MatchTests.Human(gi).Position, center.Position) < 20, 10, "the carrier"))
                        yield return w;
                    Aim(d, MatchTests.Human(gi).Position, center.Position);
                    yield return d.Press(step == 4 ? Buttons.X : Buttons.B);
                    d.Pad.LeftStick(0, 0);
                    DateTime end = DateTime.UtcNow.AddSeconds(1);
                    yield return Wait.When(() => DateTime.UtcNow > end || (step == 4 ? down() : !center.HasBall));
                    done = step == 4 ? down() : !center.HasBall && !down();
                }
            }

            // 6: the last message; A ends the tutorial and goes back to the menus.
            yield return Wait.Until(() => steps.Count(gi) >= 6, 10, "the last step");
            yield return Wait.Seconds(0.5);
            yield return d.Press(Buttons.A);
            Assert.Null(d.Game.GameInstance);
            yield return Wait.Until(() => d.Top is OptionsMenu, 3, "Help & Options");
        }

        [Fact]
        public void TutorialTwoTeachesScoringThenEndsItself()
        {
            using (GameDriver d = new GameDriver())
                d.Run(TutorialTwo);
        }

        static IEnumerable<Wait> TutorialTwo(GameDriver d)
        {
            foreach (Wait w in StartTutorial(d, 2))
                yield return w;
            GameInstance gi = d.Game.GameInstance;
            Assert.Equal(TutorialState.SCORING, gi.TutorialState);
            Steps steps = new Steps();
            Vector3 goal = new Vector3(0, 0, -400);

            // 1: take the ball into the zone above the blue line.
            yield return Wait.Until(() => steps.Count(gi) == 1, 15, "step 1");
            foreach (Wait w in RunAt(d, () => gi.Ball.getActualBallPosition(), () => MatchTests.Human(gi).HasBall, 10, "the ball"))
                yield return w;
            foreach (Wait w in RunAt(d, () => new Vector3(-40, 0, -260), () => steps.Count(gi) == 2, 10, "the zone"))
                yield return w;

            // 2: a quick shot (B) into the goal; 3: an aimed shot (hold X, up and right).
            int shown = 1;
            for (int step = 2; step <= 3; step++)
            {
                yield return Wait.Until(() => steps.Count(gi) > shown, 10, "step " + step);
                while (gi.State != GameState.SCORE)
                {
                    // A shot gone wide comes back to the centre in a tutorial.
                    foreach (Wait w in RunAt(d, () => gi.Ball.getActualBallPosition(), () => MatchTests.Human(gi).HasBall && gi.State == GameState.IN_GAME, 15, "the ball"))
                        yield return w;
                    foreach (Wait w in RunAt(d, () => new Vector3(-40, 0, -260), () => Vector3.Distance(MatchTests.Human(gi).Position, new Vector3(-40, 0, -260)) < 15, 10, "the shooting spot"))
                        yield return w;
                    // Turning toward the goal may take a cut first (16 frames).
                    Aim(d, MatchTests.Human(gi).Position, goal);
                    yield return Wait.Frames(24);
                    if (step == 2)
                    {
                        yield return d.Press(Buttons.B);
                    }
                    else
                    {
                        d.Pad.Set(Buttons.X, true);
                        d.Pad.LeftStick(0.7f, -0.7f);
                        yield return Wait.Frames(20);
                        d.Pad.Set(Buttons.X, false);
                    }
                    d.Pad.LeftStick(0, 0);
                    DateTime end = DateTime.UtcNow.AddSeconds(2);
                    yield return Wait.When(() => gi.State == GameState.SCORE || DateTime.UtcNow > end);
                }
                Assert.Equal(ScoreType.GOAL, gi.ScoreType);
                shown = steps.Count(gi);
            }

            // 4-6: the crease, the shot clock and threes, each read and closed with A.
            for (int step = 1; step <= 3; step++)
            {
                foreach (Wait w in HeldStep(d, steps, shown + step))
                    yield return w;
            }

            // 7: back behind the line with the ball; 8: RB sends a wing to the endzone; 9: a long
            // pass (hold B) to him; 10: read and close with A; 11: jump (Y) for the ball. A
            // failed pass or catch goes back to 7.
            while (gi.ScoreType != ScoreType.TOUCHDOWN)
            {
                yield return Wait.Until(() => MatchTests.Human(gi).HasBall && !gi.Paused, 10, "the passer");
                Vector3 spot = new Vector3(-40, 0, 20);
                foreach (Wait w in RunAt(d, () => spot, () => Vector3.Distance(MatchTests.Human(gi).Position, spot) < 10, 10, "the back of the zone"))
                    yield return w;
                // RB turns the wing's run on and off.
                Player passer = MatchTests.Human(gi);
                Player wing = gi.getPlayer(GameInstance.HOME_TEAM, passer.FieldPosition == GameInstance.POS_RIGHT_WING ? GameInstance.POS_CENTER : GameInstance.POS_RIGHT_WING);
                if (!wing.RunEndzone)
                    yield return d.Press(Buttons.RightShoulder);
                yield return Wait.Until(() => gi.getPlayerInEndzone(GameInstance.HOME_TEAM) != null, 10, "the receiver");
                // Straight up the field (the stick has a dead zone on each axis) along the side of
                // the endzone, wide of the goalie who guards his goal; the receiver takes it there.
                spot = new Vector3(-80, 0, 20);
                foreach (Wait w in RunAt(d, () => spot, () => Vector3.Distance(MatchTests.Human(gi).Position, spot) < 6, 10, "the passing spot"))
                    yield return w;
                d.Pad.LeftStick(0, -1);
                yield return Wait.Frames(20);
                d.Pad.LeftStick(0, 0);
                yield return Wait.Frames(10);
                Vector3 landing = new Vector3(passer.Position.X, 0, -470);
                // The pass speed grows from 30 by 50 x 0.025 a frame and leaves at 37 degrees.
                float distance = Vector3.Distance(passer.Position, landing);
                int frames = (int)Math.Round(((float)Math.Sqrt(distance * 9.81f / 0.96f) - 30f) / 50f / 0.025f);
                d.Pad.Set(Buttons.B, true);
                yield return Wait.Frames(frames);
                d.Pad.Set(Buttons.B, false);
                yield return Wait.Until(() => gi.getBallCarrier() == null, 3, "the pass");
                yield return Wait.Until(() => gi.Paused || gi.getBallCarrier() != null || gi.Ball.isOnGround(), 10, "the pass to come down");
                if (!gi.Paused)
                    continue;
                yield return Wait.Seconds(0.5);
                yield return d.Press(Buttons.A);
                shown = steps.Count(gi);
                // The receiver goes back under the ball and jumps as it comes down to him.
                Func<float> across = () => Vector2.Distance(new Vector2(MatchTests.Human(gi).Position.X, MatchTests.Human(gi).Position.Z), new Vector2(landing.X, landing.Z));
                foreach (Wait w in RunAt(d, () => landing, () => across() < 4 || gi.Ball.isOnGround() || gi.State == GameState.SCORE, 10, "the landing spot"))
                    yield return w;
                yield return Wait.Until(() => gi.Ball.Position.Y < 30 || gi.Ball.isOnGround() || gi.State == GameState.SCORE, 10, "the ball to come down");
                if (gi.State != GameState.SCORE)
                    yield return d.Press(Buttons.Y);
                yield return Wait.Until(() => gi.State == GameState.SCORE || gi.Ball.isOnGround() || gi.getBallCarrier() != null, 10, "the catch");
                yield return Wait.Frames(2);
            }
            Assert.Equal(GameState.SCORE, gi.State);

            // 12: the last message; A ends the tutorial.
            yield return Wait.Until(() => steps.Count(gi) > shown, 10, "the last step");
            yield return Wait.Seconds(0.5);
            yield return d.Press(Buttons.A);
            Assert.Null(d.Game.GameInstance);
            yield return Wait.Until(() => d.Top is OptionsMenu, 3, "Help & Options");
        }
    }
}
