/*
 * Links a controller to one AAgent pawn. Possess releases any previous pawn, binds the new one and
 * raises OnNotify_AgentPossess, and TickAI keeps the controller on the pawn. NotifyAgentDied
 * forwards a death as the victim agent and the killer's controller.
 */
using UnityEngine;

public class AIController : AController
{
    public delegate void ENotify_AgentDied(AAgent aVictim, AIController aKiller);
    public event ENotify_AgentDied OnNotify_AgentDied;
    public delegate void ENotify_AgentPossess(AAgent aAgent);
    public event ENotify_AgentPossess OnNotify_AgentPossess;

    public AAgent Pawn { get; protected set; }
    public int TeamID { get; set; }
    public int PlayerID { get; set; }
    public int TeamFaction { get; set; }
    public Color PlayerColor { get; set; }
    public string PlayerName { get; set; }
    public Vector3 InitSpot { get; set; }                                   //游荡中心

    // the controller (and its Trigger_Vision child) follows its pawn
    public virtual void TickAI(float deltaTime)
    {
        if (null != Pawn)
        {
            cachedTrans.position = Pawn.Location;
        }
    }

    public void Possess(AAgent aAgent)
    {
        // Releases the old pawn first, so Possess(null) simply leaves the controller without a
        // pawn.
        UnPossess();
        if (null == aAgent)
        {
            return;
        }

        Pawn = aAgent;
        Pawn.PossessedBy(this);
        cachedTrans.position = Pawn.Location;
        if (null != OnNotify_AgentPossess)
        {
            OnNotify_AgentPossess(Pawn);
        }
    }

    public void UnPossess()
    {
        if (null != Pawn)
        {
            Pawn.UnPossessed();
        }
        Pawn = null;
    }

    public void NotifyAgentDied(AActor aVictim, AActor aKiller)
    {
        // A self-kill (victim equals killer) or a killer that is not an AAgent is reported with a
        // null killer controller.
        AAgent aKillerAgent = (aVictim != aKiller) ? aKiller as AAgent : null;
        AIController aiKiller = (null != aKillerAgent) ? aKillerAgent.Controller : null;
        if (null != OnNotify_AgentDied)
        {
            OnNotify_AgentDied(aVictim as AAgent, aiKiller);
        }
    }
}
