using System.Collections.Generic;
using UnityEngine;

public static class RandomUtility
{
    //! Fisher-Yates shuffle in place.
    public static void ShuffleList<T>(ref List<T> list)
    {
        if (null == list)
            return;
        for (int i = list.Count - 1; i > 0; --i)
        {
            // The int Range excludes its max, so j lies in 0..i; i itself must stay possible for
            // an even shuffle.
            int j = Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    public static bool Bool()
    {
        // 0 or 1, each half the time.
        return 0 == Random.Range(0, 2);
    }
}
