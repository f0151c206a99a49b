// Stand-in for EasyTouch Controls (global namespace): ETCButton. No touch input here: the host invokes onDown
// when the player presses it and onUp on release.
using System;
using UnityEngine;
using UnityEngine.Events;

public class ETCButton : ETCBase {
    [Serializable] public class OnDownHandler : UnityEvent { }
    [Serializable] public class OnUPHandler : UnityEvent { }

    public OnDownHandler onDown = new OnDownHandler();
    public OnUPHandler onUp = new OnUPHandler();
}
