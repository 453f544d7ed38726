/*
 * Makes objects copy a target transform's position and Euler rotation axis by axis, skipping any
 * axis named in the Ignore flags. Each follower with a target registers a request from its
 * LateUpdate into static dictionaries shared by every instance. Once every known follower has
 * either requested this frame, lost its target or become inactive, all followers are moved in
 * ascending SetOrder value (0 by default), and their requests are cleared. The shared state is
 * created lazily by the first RegisterOrder call, so SetOrder or RequestFollow must run before the
 * dictionaries are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class Follower : MonoBehaviour
{
    /// <summary>
    /// Bit values combine, so Position_Y | Rotation_X is 10 and leaves those two axes untouched.
    /// </summary>
    [Flags] public enum Ignore { None = 0, Position_X = 1, Position_Y = 2, Position_Z = 4, Rotation_X = 8, Rotation_Y = 16, Rotation_Z = 32 }

    #region Users follow order accumulator
    private static Dictionary<Follower, int> followersWithOrder;
    private static List<Follower> orderedFollowers;

    private static Dictionary<Follower, bool> requests;
    /// <summary>
    /// Both dictionaries are created here together, so RequestFollow can rely on this call to set
    /// up requests as well.
    /// </summary>
    private static void RegisterOrder(Follower follower, int order)
    {
        if(followersWithOrder is null)
        {
            followersWithOrder = new Dictionary<Follower, int>();
            requests = new Dictionary<Follower, bool>();
        }

        if (!followersWithOrder.ContainsKey(follower))
            followersWithOrder.Add(follower, order);
        else
            followersWithOrder[follower] = order;

        // The list is rebuilt on every registration, so a later SetOrder moves an existing
        // follower rather than adding a second entry.
        orderedFollowers =
            followersWithOrder
            .OrderBy(pair => pair.Value)
            .Select(x => x.Key)
            .ToList();
    }

    /// <summary>
    /// Called once per follower per LateUpdate; the follower whose call completes the set triggers
    /// the pass for everyone.
    /// </summary>
    private static void RequestFollow(Follower follower)
    {
        // The first request ever made creates the shared dictionaries through RegisterOrder.
        if (requests is null)
            RegisterOrder(follower, 0);
        if (!requests.ContainsKey(follower))
            requests.Add(follower, true);
        else
            requests[follower] = true;

        // A follower that never called SetOrder joins the order at 0 here.
        if (!orderedFollowers.Contains(follower))
            RegisterOrder(follower, 0);

        // Followers whose target was cleared, or that are disabled, do not block the pass. Flags are
        // reset afterwards so the next frame waits for everyone again.
        if (requests.All(r => r.Key.target == null || r.Value || !r.Key.isActiveAndEnabled))
            orderedFollowers.ForEach(x =>
            {
                x.Follow();
                requests[x] = false;
            });
    }
    #endregion

    private Transform target;
    private Ignore ignoreOptions;
    private Action OnFollowCallback;

    /// <summary>
    /// Requires every bit of the flag to be set, for example 10 &amp; 2 == 2 tests true for
    /// Position_Y.
    /// </summary>
    private bool HasFlag(Ignore flag) { return (ignoreOptions & flag) == flag; }

    public void SetTarget(Transform target, Ignore ignoreOptions)
    {
        this.target = target;
        this.ignoreOptions = ignoreOptions;
    }
    public void SetOrder(int order) { RegisterOrder(this, order); }
    public void SetCallback(Action cb) { OnFollowCallback = cb; }
    public void Kill() { SetTarget(null, Ignore.None); }

    /// <summary>
    /// Clearing the target keeps a destroyed follower from holding back the shared pass.
    /// </summary>
    private void OnDestroy() { Kill(); }
    private void LateUpdate()
    {
        if(target != null)
            RequestFollow(this);
    }
    /// <summary>
    /// The follower keeps its own value on ignored axes and takes the target's value on the rest,
    /// then runs the callback.
    /// </summary>
    private void Follow()
    {
        if (target != null)
        {
            this.transform.position = new Vector3(
                HasFlag(Ignore.Position_X) ? this.transform.position.x : target.position.x,
                HasFlag(Ignore.Position_Y) ? this.transform.position.y : target.position.y,
                HasFlag(Ignore.Position_Z) ? this.transform.position.z : target.position.z);

            this.transform.eulerAngles = new Vector3(
                HasFlag(Ignore.Rotation_X) ? this.transform.eulerAngles.x : target.eulerAngles.x,
                HasFlag(Ignore.Rotation_Y) ? this.transform.eulerAngles.y : target.eulerAngles.y,
                HasFlag(Ignore.Rotation_Z) ? this.transform.eulerAngles.z : target.eulerAngles.z);

            OnFollowCallback?.Invoke();
        }
    }
}
