/*
 * Extends AIPlayer with a difficulty setting: AIType picks the goal parameters, sets the vision
 * radius and sizes a scripted research list. AIEnable switches the whole AI tick off without
 * despawning. Research_FillUseWeapon fills a queue of research IDs for a weapon. Each level gained
 * afterwards pops one entry and applies it through DOCheatResearch, falling back to a random pick
 * from the modifier once the queue is empty. Respawn clears the queue, so Research_FillUseWeapon
 * has to be called again after every respawn for scripted picks to apply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIRobot : AIPlayer
{
    /// <summary>
    /// Its integer value also drives the vision radius and the number of HP_UP entries queued for
    /// gloves.
    /// </summary>
    public EAI_TYPE AIType;
    public Boolean AIEnable = true;

    //---------------------------------------------------------------
    public Boolean IsAILow
    {
        get
        {
            return (EAI_TYPE.LOW == AIType);
        }
    }

    public Boolean IsAIVeryHard
    {
        get
        {
            return (EAI_TYPE.VERY_HARD == AIType);
        }
    }
    //---------------------------------------------------------------
    protected List<EREASEARCH_UPGRADE> cheatPropIDS;
    //---------------------------------------------------------------
    protected override void doInitGoals()
    {
        base.doInitGoals();

        // This runs inside the base Respawn before the timers are created, so the timing values
        // for this AIType are already in place when they are read.
        goalParams.Initialize((int)AIType);

    }
    //---------------------------------------------------------------
    public override void Respawn()
    {
        base.Respawn();

        // Null means no scripted research; NotifyUpgradeLevel then skips
        // Requirement_UpgradeResearch entirely.
        cheatPropIDS = null;

        if (null != triggerVision)
        {
            // The radius is 6 plus AIType's value minus 2: a value of 2 gives 6, and a value of 4
            // gives 8.
            float visionRadius = ((int)AIType - 2);
            visionRadius = 6 + visionRadius;

            triggerVision.ModifyRadius(visionRadius);
        }
    }
    //---------------------------------------------------------------
    public override void TickAI(float deltaTime)
    {
        // With AIEnable false nothing ticks, including vision and auto-aim.
        if (AIEnable)
        {
            base.TickAI(deltaTime);
        }
    }
    //---------------------------------------------------------------
    protected override void NotifyUpgradeLevel(AController aCtl, int oldValue, int newValue)
    {
        base.NotifyUpgradeLevel(aCtl, oldValue, newValue);

        //------------------------------------
        // check have cheat propertys and remove it
        if (null != cheatPropIDS)
        {
            // One research per level crossed: going from level 2 to 5 calls
            // Requirement_UpgradeResearch with 2, 3 and 4.
            for (int i = oldValue; i < newValue; ++i)
            {
                Requirement_UpgradeResearch(i);
            }
        }
        //------------------------------------
    }
    //---------------------------------------------------------------
    public int Requirement_UpgradeResearch(int currLevel)
    {
        //--------------------------------
        // Level requirement property
        int reaseachID = -1;
        // Requires cheatPropIDS to be non-null. Scripted entries are used first, front to back;
        // after that the modifier supplies a random ID, and -1 means nothing is applied.
        if (0 < cheatPropIDS.Count)
        {
            reaseachID = (int)cheatPropIDS[0];
            cheatPropIDS.RemoveAt(0);
        }
        else
        {
            reaseachID = RMModifier.GetUpRandV1((int)EREASEARCH_UPGRADE.EYE);
        }

        if (-1 < reaseachID)
        {
            DOCheatResearch(reaseachID);
        }

        return (reaseachID);
    }
    //---------------------------------------------------------------
    public void Research_FillUseWeapon(int weapID)
    {
        // Replaces any earlier queue. The weapon research always comes first, so the first level
        // gained switches weapons; an unknown weapID leaves the queue empty.
        cheatPropIDS = new List<EREASEARCH_UPGRADE>();

        // Gloves get one HP_UP per unit of AIType's integer value, so a value of 3 queues three.
        int HP_Count = (int)(this.AIType);
        if (weapID == 0)
        {
            // Glove Use

            cheatPropIDS.Add(EREASEARCH_UPGRADE.WEAPON_GLOVES);
            for(int i = 0; i < HP_Count; ++i)
            {
                cheatPropIDS.Add(EREASEARCH_UPGRADE.HP_UP);
            }

            // VERY_HARD robots get extra weapon-specific research queued behind the weapon itself.
            if (IsAIVeryHard)
            {
                cheatPropIDS.Add(EREASEARCH_UPGRADE.C_KNIFE);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.B_SIDE_4);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.ANTI_DAMAGE);

                cheatPropIDS.Add(EREASEARCH_UPGRADE.ADD_MOVESPEED);
            }
        }
        else if (weapID == 1)
        {
            // Throws

            cheatPropIDS.Add(EREASEARCH_UPGRADE.WEAPON_THROW);

            if (IsAIVeryHard)
            {
                cheatPropIDS.Add(EREASEARCH_UPGRADE.ADD_MOVESPEED);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.DMG_ARSON);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.CURSES_BOMB);

                cheatPropIDS.Add(EREASEARCH_UPGRADE.DMG_PROJECTILE);
            }
        }
        else if (weapID == 2)
        {
            //Guns

            cheatPropIDS.Add(EREASEARCH_UPGRADE.WEAPON_GUNS);
            
            if (IsAIVeryHard)
            {
                cheatPropIDS.Add(EREASEARCH_UPGRADE.B_RANGES);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.B_STRONGER);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.HEADSHOT);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.SPEC_GATLIN);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.B_ANALEPTIC);
            }
        }
        else if (weapID == 3)
        {
            // Bow 

            cheatPropIDS.Add(EREASEARCH_UPGRADE.WEAPON_BOW);

            if (IsAIVeryHard)
            {
                cheatPropIDS.Add(EREASEARCH_UPGRADE.B_FORWARD_3);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.B_CONTINUE);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.B_SCATTERING);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.B_TRACK);
                cheatPropIDS.Add(EREASEARCH_UPGRADE.HEADSHOT);
            }

        }
        else if (weapID == 4)
        {
            // Staff gets no extra entries at any difficulty.
            cheatPropIDS.Add(EREASEARCH_UPGRADE.WEAPON_STAFF);
        }
    }
    //---------------------------------------------------------------
}
