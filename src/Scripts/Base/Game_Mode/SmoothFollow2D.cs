using UnityEngine;

//! Camera follow on the ground plane: moves the camera's x and z toward the target with damping; its height stays.
public class SmoothFollow2D : MonoBehaviour
{
    public Transform target;

    [SerializeField]
    protected float damping = 5f;

    void Update()
    {
        if (null == target)
            return;

        Vector3 pos = transform.position;
        Vector3 goal = target.position;
        goal.y = pos.y;
        // Lerp clamps its factor to 1, so once damping * deltaTime reaches 1 the camera snaps onto
        // the goal.
        transform.position = Vector3.Lerp(pos, goal, damping * Time.deltaTime);
    }
}
