/*
 * Resets a thinker's evaluator list for one difficulty or mode, giving each evaluator a weight of
 * 1.0. All sets start with aggression. The very hard, survival and contend sets add exploring and
 * pickups, the middle set adds wandering and pickups, and the low set adds only wandering.
 */
using UnityEngine;


public static class Robot_Helper
{
    public static void Resetup_VeryHard(Robot_Thinker aiThinker)
    {
        // Clearing first makes each call replace the list instead of adding to it; order matters
        // only for ties, which the thinker settles in favour of the earliest evaluator.
        aiThinker.EvalList.Clear();

        aiThinker.EvalList.Add(new AIEval_Aggression(1.0f));
        aiThinker.EvalList.Add(new AIEval_Explore(1.0f));
        aiThinker.EvalList.Add(new AIEval_Pickup(1.0f));
    }

    public static void Resetup_Middile(Robot_Thinker aiThinker)
    {
        aiThinker.EvalList.Clear();

        aiThinker.EvalList.Add(new AIEval_Aggression(1.0f));
        aiThinker.EvalList.Add(new AIEval_Wander(1.0f));
        aiThinker.EvalList.Add(new AIEval_Pickup(1.0f));
    }

    public static void Resetup_Low(Robot_Thinker aiThinker)
    {
        aiThinker.EvalList.Clear();

        aiThinker.EvalList.Add(new AIEval_Aggression(1.0f));
        aiThinker.EvalList.Add(new AIEval_Wander(1.0f));
    }

    public static void Resetup_Survival(Robot_Thinker aiThinker)
    {
        aiThinker.EvalList.Clear();

        aiThinker.EvalList.Add(new AIEval_Aggression(1.0f));
        aiThinker.EvalList.Add(new AIEval_Explore(1.0f));
        aiThinker.EvalList.Add(new AIEval_Pickup(1.0f));
    }

    public static void Resetup_Contend(Robot_Thinker aiThinker)
    {
        aiThinker.EvalList.Clear();

        aiThinker.EvalList.Add(new AIEval_Aggression(1.0f));
        aiThinker.EvalList.Add(new AIEval_Explore(1.0f));
        aiThinker.EvalList.Add(new AIEval_Pickup(1.0f));
    }
}
