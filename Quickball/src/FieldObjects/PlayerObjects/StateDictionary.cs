/*
 * Builds a table of player-state descriptions once and hands out entries on request. The private
 * constructor asks AnimationDictionary for each animation's length by name. It then registers one
 * StateDescription per PlayerState, binding a PlayerAnimation, a follow-up PlayerState, that
 * length or -1, a flag, and one or more StateController callbacks, each paired with a number.
 * getInstance creates the single instance on its first call. getStateDescription answers lookups
 * and fills a 35-slot array from the dictionary the first time each state is requested, so later
 * calls index the array directly.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using PlatformUtil;
using Quickball.FieldObjects;
using Quickball.GameObjects;
using Quickball.GraphicsObjects;
using Quickball.FieldObjects.PlayerObjects;

namespace Quickball.FieldObjects.PlayerObjects
{
    /// <summary>
    /// Reachable only through getInstance, since the constructor is private; constructing it needs
    /// AnimationDictionary.getInstance to work already, because every timed entry reads an
    /// animation length from it.
    /// </summary>
    public class StateDictionary
    {
        /// <summary>
        /// Single shared instance; null until the first getInstance call.
        /// </summary>
        private static StateDictionary _instance;
        /// <summary>
        /// Authoritative mapping filled once in the constructor; a state that is never added here
        /// has no description.
        /// </summary>
        private Dictionary<PlayerState, StateDescription> _stateDict;
        /// <summary>
        /// Lookup cache indexed by the numeric value of PlayerState, so a state's value must be
        /// below the array length of 35 to be looked up at all.
        /// </summary>
        private StateDescription[] _states;

        private StateDictionary()
        {
            AnimationDictionary animDict = AnimationDictionary.getInstance();
            // Capacity 35 matches the cache array, and 34 states are added below, so the table
            // never grows; Add throws ArgumentException if a state is registered twice, so each
            // PlayerState may appear only once.
            _stateDict = new Dictionary<PlayerState, StateDescription>(35);
            // Every entry with length -1 takes the flag true and names itself as the follow-up
            // state, e.g. IDLE continues as IDLE; every timed entry takes false.
            _stateDict.Add(PlayerState.IDLE, new StateDescription(PlayerAnimation.IDLE, PlayerState.IDLE, -1, true, null, 0));
            _stateDict.Add(PlayerState.RUN,  new StateDescription(PlayerAnimation.RUN,  PlayerState.RUN,  -1, true, null, 0));
            // animLen is refetched before each timed entry, and the name passed must be that of
            // the animation the entry actually uses, because the length is not derived from the
            // PlayerAnimation value.
            int animLen = animDict.getAnimLength("cut_left");
            // Cut states carry two callback/number pairs: dust particles at 8, then an
            // animation-time adjustment whose number is animLen itself.
            _stateDict.Add(PlayerState.CUT_LEFT,  new StateDescription(PlayerAnimation.CUT_LEFT,  PlayerState.RUN, animLen,  false, StateController.addCutLeftDustParticles, 8, StateController.setAnimTimeAfterCutLeft, animLen));
            animLen = animDict.getAnimLength("cut_right");
            _stateDict.Add(PlayerState.CUT_RIGHT, new StateDescription(PlayerAnimation.CUT_RIGHT, PlayerState.RUN, animLen, false, StateController.addCutRightDustParticles, 8, StateController.setAnimTimeAfterCutRight, animLen));
            animLen = animDict.getAnimLength("pickup");
            _stateDict.Add(PlayerState.PICKUP, new StateDescription(PlayerAnimation.PICKUP, PlayerState.RUN, animLen, false, StateController.getBall, 6));
            animLen = animDict.getAnimLength("quick_throw");
            _stateDict.Add(PlayerState.QUICK_THROW, new StateDescription(PlayerAnimation.QUICK_THROW, PlayerState.RUN, animLen, false, StateController.passBall, 6));
            // QUICK_SHOT reuses the quick-throw animation and length and differs from QUICK_THROW
            // only in its callback.
            animLen = animDict.getAnimLength("quick_throw");
            _stateDict.Add(PlayerState.QUICK_SHOT, new StateDescription(PlayerAnimation.QUICK_THROW, PlayerState.RUN, animLen, false, StateController.quickShotBall, 6));
            animLen = animDict.getAnimLength("shoot");
            // SHOOT names NONE as its follow-up and has no callback (null with -1), unlike
            // SHOOT_FINAL, which follows with IDLE and calls shootBall.
            _stateDict.Add(PlayerState.SHOOT, new StateDescription(PlayerAnimation.SHOOT, PlayerState.NONE, animLen, false, null, -1));
            animLen = animDict.getAnimLength("shoot_final");
            _stateDict.Add(PlayerState.SHOOT_FINAL, new StateDescription(PlayerAnimation.SHOOT_FINAL, PlayerState.IDLE, animLen, false, StateController.shootBall, 10));
            // LONG_PASS and LONG_PASS_FINAL mirror SHOOT and SHOOT_FINAL field for field; only the
            // final callback changes, to longPassBall.
            animLen = animDict.getAnimLength("shoot");
            _stateDict.Add(PlayerState.LONG_PASS, new StateDescription(PlayerAnimation.SHOOT, PlayerState.NONE, animLen, false, null, -1));
            animLen = animDict.getAnimLength("shoot_final");
            _stateDict.Add(PlayerState.LONG_PASS_FINAL, new StateDescription(PlayerAnimation.SHOOT_FINAL, PlayerState.IDLE, animLen, false, StateController.longPassBall, 10));
            animLen = animDict.getAnimLength("idle_catch");
            _stateDict.Add(PlayerState.IDLE_CATCH, new StateDescription(PlayerAnimation.IDLE_CATCH, PlayerState.IDLE, animLen, false, StateController.getBall, 1));
            // IDLE_HOLD shares the idle-catch animation with IDLE_CATCH but calls hold at 2
            // instead of getBall at 1.
            animLen = animDict.getAnimLength("idle_catch");
            _stateDict.Add(PlayerState.IDLE_HOLD, new StateDescription(PlayerAnimation.IDLE_CATCH, PlayerState.IDLE, animLen, false, StateController.hold, 2));
            animLen = animDict.getAnimLength("run_catch_right");
            _stateDict.Add(PlayerState.RUN_CATCH_RIGHT, new StateDescription(PlayerAnimation.RUN_CATCH_RIGHT, PlayerState.RUN, animLen, false, StateController.getBall, 1));
            animLen = animDict.getAnimLength("idle_handoff");
            _stateDict.Add(PlayerState.IDLE_HANDOFF, new StateDescription(PlayerAnimation.IDLE_HANDOFF, PlayerState.IDLE, animLen, false, StateController.handoffBall, 2));
            animLen = animDict.getAnimLength("run_handoff");
            _stateDict.Add(PlayerState.RUN_HANDOFF, new StateDescription(PlayerAnimation.RUN_HANDOFF, PlayerState.RUN, animLen, false, StateController.handoffBall, 4));
            animLen = animDict.getAnimLength("run_catch_left");
            _stateDict.Add(PlayerState.RUN_CATCH_LEFT, new StateDescription(PlayerAnimation.RUN_CATCH_LEFT, PlayerState.RUN, animLen, false, StateController.getBall, 1));
            // RUNNING_HOLD likewise reuses the right-hand running catch, swapping getBall at 1 for
            // hold at 2.
            animLen = animDict.getAnimLength("run_catch_right");
            _stateDict.Add(PlayerState.RUNNING_HOLD, new StateDescription(PlayerAnimation.RUN_CATCH_RIGHT, PlayerState.RUN, animLen, false, StateController.hold, 2));
            animLen = animDict.getAnimLength("hit_right");
            _stateDict.Add(PlayerState.HIT_RIGHT, new StateDescription(PlayerAnimation.HIT_RIGHT, PlayerState.IDLE, animLen, false, StateController.doHit, 3));
            animLen = animDict.getAnimLength("hit_left");
            _stateDict.Add(PlayerState.HIT_LEFT, new StateDescription(PlayerAnimation.HIT_LEFT, PlayerState.IDLE, animLen, false, StateController.doHit, 2));
            animLen = animDict.getAnimLength("stumble");
            _stateDict.Add(PlayerState.STUMBLE, new StateDescription(PlayerAnimation.STUMBLE, PlayerState.IDLE, animLen, false, StateController.maybeLoseBall, 2));
            animLen = animDict.getAnimLength("fall_back");
            // Fall states carry three callback/number pairs: losing the ball at 2, a sound at 8
            // and dust at 18; the two falls differ only in animation and sound.
            _stateDict.Add(PlayerState.FALL_BACKWARD, new StateDescription(PlayerAnimation.FALL_BACK, PlayerState.IDLE, animLen, false, StateController.loseBall, 2, StateController.playFallSound1, 8, StateController.addFallDustParticles, 18));
            animLen = animDict.getAnimLength("fall_forward");
            _stateDict.Add(PlayerState.FALL_FORWARD, new StateDescription(PlayerAnimation.FALL_FORWARD, PlayerState.IDLE, animLen, false, StateController.loseBall, 2, StateController.playFallSound2, 8, StateController.addFallDustParticles, 18));
            animLen = animDict.getAnimLength("standing_jump");
            _stateDict.Add(PlayerState.STANDING_JUMP, new StateDescription(PlayerAnimation.STANDING_JUMP, PlayerState.NONE, animLen, false, StateController.jump, 7));
            animLen = animDict.getAnimLength("standing_jump_land");
            _stateDict.Add(PlayerState.STANDING_JUMP_LAND, new StateDescription(PlayerAnimation.STANDING_JUMP_LAND, PlayerState.IDLE, animLen, false, null, -1));
            // The three looping goalie states have no callback, given as null with -1.
            _stateDict.Add(PlayerState.GOALIE_READY, new StateDescription(PlayerAnimation.GOALIE_READY, PlayerState.GOALIE_READY, -1, true, null, -1));
            _stateDict.Add(PlayerState.GOALIE_SHUFFLE_LEFT, new StateDescription(PlayerAnimation.GOALIE_SHUFFLE_LEFT, PlayerState.GOALIE_SHUFFLE_LEFT, -1, true, null, -1));
            _stateDict.Add(PlayerState.GOALIE_SHUFFLE_RIGHT, new StateDescription(PlayerAnimation.GOALIE_SHUFFLE_RIGHT, PlayerState.GOALIE_SHUFFLE_RIGHT, -1, true, null, -1));
            // Every save returns to GOALIE_READY; GOALIE_SAVE_HM has no animation of its own and
            // reuses IDLE_CATCH with its length.
            animLen = animDict.getAnimLength("goalie_save_hl");
            _stateDict.Add(PlayerState.GOALIE_SAVE_HL, new StateDescription(PlayerAnimation.GOALIE_SAVE_HL, PlayerState.GOALIE_READY, animLen, false, null, -1));
            animLen = animDict.getAnimLength("idle_catch");
            _stateDict.Add(PlayerState.GOALIE_SAVE_HM, new StateDescription(PlayerAnimation.IDLE_CATCH, PlayerState.GOALIE_READY, animLen, false, null, -1));
            animLen = animDict.getAnimLength("goalie_save_hr");
            _stateDict.Add(PlayerState.GOALIE_SAVE_HR, new StateDescription(PlayerAnimation.GOALIE_SAVE_HR, PlayerState.GOALIE_READY, animLen, false, null, -1));
            animLen = animDict.getAnimLength("goalie_save_ll");
            _stateDict.Add(PlayerState.GOALIE_SAVE_LL, new StateDescription(PlayerAnimation.GOALIE_SAVE_LL, PlayerState.GOALIE_READY, animLen, false, null, -1));
            animLen = animDict.getAnimLength("goalie_save_lr");
            _stateDict.Add(PlayerState.GOALIE_SAVE_LR, new StateDescription(PlayerAnimation.GOALIE_SAVE_LR, PlayerState.GOALIE_READY, animLen, false, null, -1));
            animLen = animDict.getAnimLength("goalie_save_5h");
            _stateDict.Add(PlayerState.GOALIE_SAVE_5H, new StateDescription(PlayerAnimation.GOALIE_SAVE_5H, PlayerState.GOALIE_READY, animLen, false, null, -1));

            // Starts all null; getStateDescription fills slots on demand.
            _states = new StateDescription[35];
        }
		
        /// <summary>
        /// Creates the shared instance on the first call and returns the same object afterwards;
        /// that first call bears the cost of building the table.
        /// </summary>
        public static StateDictionary getInstance()
        {
            if (_instance == null)
                _instance = new StateDictionary();
            return _instance;
        }

        /// <summary>
        /// Returns the description for state, or null when it has no entry. Example: the first call
        /// for RUN finds its slot empty, copies the dictionary value into it, and later calls
        /// return the slot without touching the dictionary.
        /// </summary>
        public StateDescription getStateDescription(PlayerState state)
        {
            // A state whose numeric value lies outside 0–34 throws IndexOutOfRangeException here.
            if (_states[(int)state] == null)
            {
                StateDescription s;
                // TryGetValue leaves s null on a miss, so a state without an entry stores null and
                // is looked up again on every call.
                _stateDict.TryGetValue(state, out s);
                _states[(int)state] = s;
            }
            return _states[(int)state];
        }
    }
}
