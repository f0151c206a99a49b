/*
 * Base for input sources: subclasses implement the fire, move and rotation handlers, while
 * SetInputEnable stores the EnableInput flag and then hands off to doSetInputEnable. It also
 * converts screen points to world positions at the player's height.
 */
using UnityEngine;

public abstract class GameInput : MonoBehaviour
{
    public abstract void InitInput();

    public abstract void InputFire(int fireMode);
    public abstract void InputMove(Vector2 deltaMove, int moveMode);
    public abstract void InputRotation(Vector2 deltaRotate, int rotMode);

    protected Vector3 worldCoordPoint           = Vector3.zero;
    protected bool    EnableInput               = true;

    public void SetInputEnable(bool isEnable)
    {
        EnableInput = isEnable;
        doSetInputEnable(isEnable);
    }


    protected abstract void doSetInputEnable(bool isEnable);

    protected Vector3 getPickedPos(Vector3 pickedPos)
    {
        AIPlayer aPlayer = GameManager.Instance.GPlayer;
        Vector3 newPickedPos = WorldCoordinateForGesturePoint(pickedPos);
        // Without a player, the height falls back to 0.5.
        newPickedPos.y = null != aPlayer? aPlayer.Location.y : 0.5f;
        return newPickedPos;
    }

    protected Vector3 WorldCoordinateForGesturePoint(Vector2 gesturePoint)
    {
        // worldCoordPoint is a reused field, so each call overwrites it; z = 6 makes
        // ScreenToWorldPoint place the point 6 units in front of the main camera.
        worldCoordPoint.x = gesturePoint.x;
        worldCoordPoint.y = gesturePoint.y;
        worldCoordPoint.z = 6.0f;
        return Camera.main.ScreenToWorldPoint(worldCoordPoint);
    }
}
