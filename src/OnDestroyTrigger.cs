/*
 * Fires the inspector-assigned UnityEvent when this component is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnDestroyTrigger : MonoBehaviour
{
    public UnityEvent Action;
    private void OnDestroy()
    {
        Action.Invoke();
    }
}
