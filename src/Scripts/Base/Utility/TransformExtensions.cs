using UnityEngine;

public static class TransformExtensions
{
    //! True when child is parent itself or lies beneath it.
    public static bool IsParent(this Transform child, Transform parent)
    {
        if (null == parent)
            return false;
        // A null child runs no loop and yields false.
        for (Transform t = child; null != t; t = t.parent)
        {
            if (t == parent)
                return true;
        }
        return false;
    }

    //! First descendant (depth first) with that name, or null.
    public static Transform FindChildByRecursive(this Transform trans, string name)
    {
        // trans itself is never matched; a child's whole subtree is searched before its next
        // sibling.
        for (int i = 0; i < trans.childCount; ++i)
        {
            Transform child = trans.GetChild(i);
            if (child.name == name)
                return child;
            Transform found = child.FindChildByRecursive(name);
            if (null != found)
                return found;
        }
        return null;
    }

    //! The component of type name `compType` (e.g. "Text", "Image", "Button") on that descendant, or null.
    public static Component FindChildByRecursive(this Transform trans, string name, string compType)
    {
        Transform child = trans.FindChildByRecursive(name);
        if (null == child)
            return null;
        // Components in GetComponents order; base types count too, so a base class name matches a
        // derived component. Names are compared without namespace.
        foreach (Component comp in child.GetComponents<Component>())
        {
            for (System.Type t = comp.GetType(); null != t; t = t.BaseType)
            {
                if (t.Name == compType)
                    return comp;
            }
        }
        return null;
    }

    //! Sets only the x of the local scale.
    public static void SetScaleX(this Transform trans, float x)
    {
        // localScale is a struct copy, so it must be written back.
        Vector3 scale = trans.localScale;
        scale.x = x;
        trans.localScale = scale;
    }
}
