/*
 * Drives a goalie under AI control: getInput builds a new InputState on each call and fills it
 * only while the goalie's player holds the ball. In that case doHasBall chooses a pass target,
 * steers toward it and sets the pass switch once the facing is close enough.
 */
using Microsoft.Xna.Framework;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;
using Quickball.FieldObjects;

namespace Quickball.AI
{
	public class GoalieAgent : PlayerAgent
	{
		protected const float GOALIE_TURN_RATE = 0.5f;

		public GoalieAgent(Player player, AgentSkill skill, bool isHumanTeammate) : base(player, skill, isHumanTeammate)
		{ }

		protected override void doBallFree(ref InputState input)
		{
		}

		protected override void doDefense(ref InputState input)
		{
		}

		protected override void doOffense(ref InputState input)
		{
		}

		protected override Vector3 getDefensiveSpot()
		{
			return Vector3.Zero;
		}

		public override Vector3 getOffensiveSpot()
		{
			return Vector3.Zero;
		}

		protected override void doStoppageDefense(ref InputState input)
		{
		}

		public override InputState getInput()
		{
			var input = new InputState();
		    
            if (_player.HasBall)
                doHasBall(ref input);

		    return input;
		}

		protected override void doHasBall(ref InputState input)
		{
			// An open teammate is preferred. When none is found, the closest teammate is used
			// instead, so _target is set on both branches before the angle check.
			Player teammate = isAnyTeammateOpen(true);
			if (teammate != null)
			{
				_target = teammate.Position;
			}
			else
			{
				// Find the closest teammate to pass to.
				teammate = getClosestTeammate();
				_target = teammate.Position;
			}

			// If the teammate is in a good scoring place and we are
			// facing the right way, then LETS DO THIS! Pass!!!
			if (System.Math.Abs(getAngleDifference(teammate.Position)) < PASS_ANGLE_TOLERANCE)
				input.PassSwitch = true;

			// The steering vector from runToTarget is multiplied by 0.5, so the goalie turns with
			// half the input magnitude that runToTarget returns.
			input.Direction = runToTarget(20.0f) * GOALIE_TURN_RATE;
		}
	}
}
