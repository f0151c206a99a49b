/*
 * Holds an agent's active buffs in a list keyed by buff ID, with at most one entry per ID. Bind
 * sets the owner and creates a fresh list, and each buff adds itself through AddBuff when attached
 * and removes itself through RemoveBuff on detach. TickAllBuff advances every buff, then detaches
 * and destroys the completed ones. The AddBuff_ helpers only create buff objects through
 * FactoryObjects, using the same ID constants, and leave attaching to the caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffsComponent : MonoEnhance
{
    /// <summary>
    /// These IDs serve both as BID values for lookup and as factory object IDs for creation.
    /// </summary>
    protected const int BUFF_SLOW = 10;
    protected const int BUFF_SHOCK = 11;
    protected const int BUFF_SHIELD = 12;
    protected const int BUFF_BURNFIRE = 13;
    protected const int BUFF_ANTIDAMAGE = 14;
    protected const int BUFF_INVINCIBLED = 15;
    protected const int BUFF_FLYING_SHOES = 16;

    [SerializeField]
    protected List<BuffComponent> BuffComps = null;
    public AAgent Instigator { get; private set; }

    /// <summary>
    /// Must run before any other call, because the list is created here; binding again replaces the
    /// list without detaching the buffs it held.
    /// </summary>
    public void Bind(AAgent aAgent)
    {
        Instigator = aAgent;
        BuffComps = new List<BuffComponent>();
    }

    /// <summary>
    /// Only clears the owner; the buff list and its buffs stay as they are.
    /// </summary>
    public void Unbind()
    {
        Instigator = null;
    }

    public void ShowBuffs(bool bShow)
    {
        int Count = BuffComps.Count;
        for (int i = 0; i < Count; i++)
        {
            if (null != BuffComps[i] && BuffComps[i].IsAttached)
            {
                BuffComps[i].ShowBody(bShow);
            }
        }
    }

    /// <summary>
    /// Ticking and cleanup are separate passes. The second loop runs in reverse so that
    /// DeattachFrom can remove the buff from BuffComps through RemoveBuff without skipping an
    /// element.
    /// </summary>
    public void TickAllBuff(float deltaTime)
    {
        int Count = 0;
        Count = BuffComps.Count;
        for (int i = 0; i < Count; i++ )
        {
            if (null != BuffComps[i])
            {
                BuffComps[i].TickComponent(deltaTime);
            }
        }

        Count = BuffComps.Count;
        for (int i = Count - 1; 0 <= i ; i--)
        {
            BuffComponent buff = BuffComps[i];
            if (null != BuffComps[i] && buff.IsCompleted())
            {
                buff.DeattachFrom();
                DestroyBuff(buff);
            }
        }
    }

    /// <summary>
    /// The loop moves forward because each DeattachFrom takes the buff at index 0 out of the list
    /// via RemoveBuff; null entries are removed directly.
    /// </summary>
    public void DestroyAllBuffs()
    {
        while(0 < BuffComps.Count)
        {
            BuffComponent buff = BuffComps[0];
            if (null != buff)
            {
                buff.DeattachFrom();
                DestroyBuff(buff);
            }
            else
            {
                BuffComps.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// A buff whose BID is already stored is ignored and not reparented, yet its own IsAttached and
    /// Parent are already set, so it is never ticked or cleaned up here. An accepted buff is placed
    /// under the instigator at local origin with no rotation.
    /// </summary>
    public void AddBuff(BuffComponent buffComp)
    {
        int Count = BuffComps.Count;
        for (int i = 0; i < Count; i++)
        {
            if (BuffComps[i].BID == buffComp.BID) { return; }
        }

        BuffComps.Add(buffComp);
        buffComp.transform.SetParent(Instigator.transform, false);
        buffComp.transform.localPosition = Vector3.zero;
        buffComp.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Matches by BID rather than by reference and removes only the first entry with that ID; it is
    /// the passed component that gets unparented.
    /// </summary>
    public void RemoveBuff(BuffComponent buffComp)
    {
        int Count = BuffComps.Count;
        for (int i = 0; i < Count; i++)
        {
            if (BuffComps[i].BID == buffComp.BID)
            {
                buffComp.transform.SetParent(null, false);
                BuffComps.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Hands the object back to FactoryObjects without touching BuffComps, so callers detach the
    /// buff first.
    /// </summary>
    public void DestroyBuff(BuffComponent buffComp)
    {
        if (null != buffComp)
        {
            MonoSingleton<FactoryObjects>.Instance.DestroyObject(buffComp.gameObject);
        }
    }

    /// <summary>
    /// Linear scan by ID that returns true on the first match.
    /// </summary>
    public bool HasContains(int BID)
    {
        int Count = BuffComps.Count;
        for (int i = 0; i < Count; i++)
        {
            if (BuffComps[i].BID == BID) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Returns the first buff with that ID, or null when none is stored.
    /// </summary>
    public BuffComponent GetBuffByID(int BID)
    {
        BuffComponent buff = null;
        int Count = BuffComps.Count;
        for (int i = 0; i < Count; i++)
        {
            if (BuffComps[i].BID == BID) { buff = BuffComps[i]; break; }
        }
        return buff;
    }

    /// <summary>
    /// These typed getters look up by ID and cast with as, so a buff stored under the ID but of
    /// another class gives null.
    /// </summary>
    public BuffComp_Shock GetBuff_Shock()
    {
        BuffComponent buff = GetBuffByID(BUFF_SHOCK);
        if (null != buff) { return buff as BuffComp_Shock; }
        return null;
    }

    public BuffComp_Slowed GetBuff_Slowed()
    {
        BuffComponent buff = GetBuffByID(BUFF_SLOW);
        if (null != buff) { return buff as BuffComp_Slowed; }
        return null;
    }

    public BuffComp_BurnFire GetBuff_BurnFire()
    {
        BuffComponent buff = GetBuffByID(BUFF_BURNFIRE);
        if (null != buff) { return buff as BuffComp_BurnFire; }
        return null;
    }

    public BuffComp_AntiDamage GetBuff_AntiDamage()
    {
        BuffComponent buff = GetBuffByID(BUFF_ANTIDAMAGE);
        if (null != buff) { return buff as BuffComp_AntiDamage; }
        return null;
    }

    public BuffComp_Invincible GetBuff_Invincible()
    {
        BuffComponent buff = GetBuffByID(BUFF_INVINCIBLED);
        if (null != buff) { return buff as BuffComp_Invincible; }
        return null;
    }

    public BuffComp_FlyingShoes GetBuff_FlyingShoes()
    {
        BuffComponent buff = GetBuffByID(BUFF_FLYING_SHOES);
        if (null != buff) { return buff as BuffComp_FlyingShoes; }
        return null;
    }

    /// <summary>
    /// Creates the buff but does not attach it: the caller must call AttachTo on the result to
    /// register it. The result is null if the factory returns no object or the object lacks the
    /// component.
    /// </summary>
    public BuffComp_FlyingShoes AddBuff_FlyingShoes()
    {
        BuffComp_FlyingShoes comp = null;
        GameObject buffObj = MonoSingleton<FactoryObjects>.Instance.CreateObjectByID(BUFF_FLYING_SHOES, Vector3.zero, Quaternion.identity);
        if (null != buffObj)
        {
            comp = buffObj.GetComponent<BuffComp_FlyingShoes>();
        }
        return comp;
    }

    public BuffComp_Invincible AddBuff_Invincibled()
    {
        BuffComp_Invincible comp = null;
        GameObject buffObj = MonoSingleton<FactoryObjects>.Instance.CreateObjectByID(BUFF_INVINCIBLED, Vector3.zero, Quaternion.identity);
        if (null != buffObj)
        {
            comp = buffObj.GetComponent<BuffComp_Invincible>();
        }
        return comp;
    }

    public BuffComp_Slowed AddBuff_Slowed()
    {
        BuffComp_Slowed comp = null;
        GameObject buffObj = MonoSingleton<FactoryObjects>.Instance.CreateObjectByID(BUFF_SLOW, Vector3.zero, Quaternion.identity);
        if (null != buffObj)
        {
            comp = buffObj.GetComponent<BuffComp_Slowed>();
        }
        return comp;
    }

    public BuffComp_BurnFire AddBuff_BurnFire()
    {
        BuffComp_BurnFire comp = null;
        GameObject buffObj = MonoSingleton<FactoryObjects>.Instance.CreateObjectByID(BUFF_BURNFIRE, Vector3.zero, Quaternion.identity);
        if (null != buffObj)
        {
            comp = buffObj.GetComponent<BuffComp_BurnFire>();
        }
        return comp;
    }

    public BuffComp_AntiDamage AddBuff_AntiDamage()
    {
        BuffComp_AntiDamage comp = null;
        GameObject buffObj = MonoSingleton<FactoryObjects>.Instance.CreateObjectByID(BUFF_ANTIDAMAGE, Vector3.zero, Quaternion.identity);
        if (null != buffObj)
        {
            comp = buffObj.GetComponent<BuffComp_AntiDamage>();
        }
        return comp;
    }

    public BuffComp_Shock AddBuff_Shock()
    {
        BuffComp_Shock comp = null;
        GameObject buffObj = MonoSingleton<FactoryObjects>.Instance.CreateObjectByID(BUFF_SHOCK, Vector3.zero, Quaternion.identity);
        if (null != buffObj)
        {
            comp = buffObj.GetComponent<BuffComp_Shock>();
        }
        return comp;
    }
}
