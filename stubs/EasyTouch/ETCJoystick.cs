// Stand-in for EasyTouch Controls (global namespace): ETCJoystick. No touch input here: the host drives it by
// invoking onMoveStart, then onMove(Vector2 in [-1,1]^2) each frame while dragging, then onMoveEnd.
using System;
using UnityEngine;
using UnityEngine.Events;

public class ETCJoystick : ETCBase {
    [Serializable] public class OnMoveStartHandler : UnityEvent { }
    [Serializable] public class OnMoveHandler : UnityEvent<Vector2> { }
    [Serializable] public class OnMoveEndHandler : UnityEvent { }

    public OnMoveStartHandler onMoveStart = new OnMoveStartHandler();
    public OnMoveHandler onMove = new OnMoveHandler();
    public OnMoveEndHandler onMoveEnd = new OnMoveEndHandler();

    public ETCAxis axisX = new ETCAxis();
    public ETCAxis axisY = new ETCAxis();
}
