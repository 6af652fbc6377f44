/*
 * Each frame after other updates, including in edit mode, keeps this object at target position
 * plus offset; Reset defaults target to the parent.
 */
using UnityEngine;

[ExecuteAlways]
public class FollowParent : MonoBehaviour
{
    [Header("Follow Settings")]
    public Transform target;
    public Vector3 offset = Setting.defaultFollowOffset;

    private void Reset()
    {
        if (target == null && transform.parent != null)
            target = transform.parent;
    }

    private void LateUpdate()
    {
        if (target != null)
            transform.position = target.position + offset;
    }
}
