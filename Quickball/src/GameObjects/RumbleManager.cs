/*
 * Drives the vibration motors of all four gamepads and lets each motor fade out on its own.
 * Callers set a starting strength per pad and motor, and every Update lowers it by that motor's
 * decrement rate, clamps it at zero and sends both strengths to the pad.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;

namespace Quickball.GameObjects
{
   public class RumbleManager : GameComponent
   {
      /// <summary>
      /// Decrements are per Update call, not per second: a motor set to 1 at the default 0.01
      /// reaches zero after 100 updates.
      /// </summary>
      private const float COARSE_DEFAULT_DECREMENT_RATE = 0.01f;
      private const float FINE_DEFAULT_DECREMENT_RATE = 0.01f;

      private RumbleData[] _data;

      public RumbleManager(Game game) : base(game) 
      {
         _data = new RumbleData[4];

         for (int i = 0; i < 4; ++i)
         {
            _data[i] = new RumbleData();
         }
      }

      public override void Update(GameTime gameTime)
      {
         base.Update(gameTime);

         for (int i = 0; i < 4; ++i)
         {
            // The decrement is applied before sending, so a rate of 0.5 set between frames is
            // first sent as 0.49.
            _data[i].CoarseMotorRate -= _data[i].CoarseMotorDecrementRate;
            if (_data[i].CoarseMotorRate < 0)
               _data[i].CoarseMotorRate = 0;

            _data[i].FineMotorRate -= _data[i].FineMotorDecrementRate;
            if (_data[i].FineMotorRate < 0)
               _data[i].FineMotorRate = 0;

            // Vibration is re-sent to every pad each update, even when both values are already
            // zero.
            GamePad.SetVibration(PlayerHelper.getPlayerIndexForInt(i), _data[i].CoarseMotorRate, _data[i].FineMotorRate);
         }
      }

      public void setCoarseRate(PlayerIndex index, float rate)
      {
         // Only the upper bound is checked; a negative rate is clamped to zero at the next Update.
         if (rate > 1)
            throw new InvalidOperationException("Vibration rate must be less than or equal to 1.");

         _data[PlayerHelper.getIntForPlayerIndex(index)].CoarseMotorRate = rate;
      }

      public void setFineRate(PlayerIndex index, float rate)
      {
         if (rate > 1)
            throw new InvalidOperationException("Vibration rate must be less than or equal to 1.");

         _data[PlayerHelper.getIntForPlayerIndex(index)].FineMotorRate = rate;
      }

      public void updateCoarseDecrementRate(PlayerIndex index, float rate)
      {
         // A decrement of zero keeps the motor at its current strength until a new rate is set.
         if (rate < 0)
            throw new InvalidOperationException("Decrement rate must be greater than or equal to zero.");

         _data[PlayerHelper.getIntForPlayerIndex(index)].CoarseMotorDecrementRate = rate;
      }

      public void updateFineDecrementRate(PlayerIndex index, float rate)
      {
         if (rate < 0)
            throw new InvalidOperationException("Decrement rate must be greater than or equal to zero.");

         _data[PlayerHelper.getIntForPlayerIndex(index)].FineMotorDecrementRate = rate;
      }

      private class RumbleData
      {
         public float CoarseMotorRate;
         public float CoarseMotorDecrementRate;
         public float FineMotorRate;
         public float FineMotorDecrementRate;

         public RumbleData()
         {
            CoarseMotorDecrementRate = COARSE_DEFAULT_DECREMENT_RATE;
            FineMotorDecrementRate = FINE_DEFAULT_DECREMENT_RATE;
         }
      }
   }
}
