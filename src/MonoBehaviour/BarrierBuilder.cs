/*
 * Holds an inspector list of barrier entries, each pairing a color, a base height and a prefab.
 */
using UnityEngine;
using System;

using System.Collections.Generic;

public class BarrierBuilder : MonoBehaviour {

    [SerializeField]
    protected List<TElem> Elems;

    public void Build() {

    }


    [System.Serializable]
    public class TElem {
        public Color PrefabCR;
        public float BaseY;
        public GameObject PrefabGO;
    }
}
