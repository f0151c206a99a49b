/*
 * Rates going for the nearest visible health or gem pickup and remembers which one, so GiveGoal
 * must follow a CalculateRating call to act on it. When both kinds are in view, the one at the
 * smaller squared 2D distance wins, and health is kept on a tie. A gem scores 0.5 × 1.5 = 0.75 and
 * a health pickup (1 − HealthRate) × 1.5, so at HealthRate 0.8 it scores 0.3. No pickup scores 0,
 * and the result is then multiplied by desiredBias.
 */
using UnityEngine;

public class AIEval_Pickup : AIEval_Base
{
    protected APickup aPickup;

    //-----------------------------------------------
    public AIEval_Pickup(float aBias)
        : base(aBias)
    {
        aPickup = null;
    }
    //-----------------------------------------------
    public override float CalculateRating(AIPlayer aPlayer)
    {
        AAgent agent = aPlayer.Pawn;

        float bias = 0.0f;
        if (null != agent && agent.IsAlive)
        {
            float desiredDist = 0.0f;
            float priorityPick = 0.0f;

            APickup asHealth = aPlayer.FindNearestHealth();
            APickup asGem = aPlayer.FindNearestGem();

            aPickup = null;
            if (null != asHealth || null != asGem)
            {
                priorityPick = 1.5f;
                desiredDist = 0.5f;

                // Health & Gems
                if (null != asHealth && null != asGem)
                {
                    float dist1 = (agent.Location - asHealth.Location).SizeSquared2D();
                    float dist2 = (agent.Location - asGem.Location).SizeSquared2D();
                    if (dist1 > dist2)
                    {
                        aPickup = asGem;
                    }
                    else
                    {
                        aPickup = asHealth;
                    }
                }
                else if (null != asHealth)
                {
                    aPickup = asHealth;
                }
                else if (null != asGem)
                {
                    aPickup = asGem;
                }

                if(aPickup == asHealth)
                {
                    desiredDist = (1.0f - agent.HealthRate);
                }
            }

            bias = (desiredDist * priorityPick);
        }

        return (desiredBias * bias);
    }
    //-----------------------------------------------
    public override void GiveGoal(AIPlayer aPlayer)
    {
        Robot_Thinker RT = aPlayer.ThinkerPtr;
        if (RT.IsNotPresent(4))
        {
            // The thinker's subgoals are cleared even when no pickup was stored, which leaves it
            // empty until the next evaluation.
            RT.RemoveAllSubgoals();

            if (null != aPickup)
            {
                RT.PushSubgoal(new AIGoal_Pickup(aPlayer, aPickup));
            }
        }
    }
    //-----------------------------------------------
}
