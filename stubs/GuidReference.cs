// Stand-in for the engine's GUID-based cross-scene reference: a GuidComponent marks an object with a
// GUID, and a GuidReference holding that GUID finds the object from any scene while it is loaded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuidComponent : MonoBehaviour
{
    private static readonly Dictionary<Guid, GuidComponent> marked = new Dictionary<Guid, GuidComponent>();
    private Guid id;

    internal event Action removed;

    public Guid guid
    {
        get { return id; }
        set
        {
            id = value;
            marked[value] = this;
        }
    }

    internal static GuidComponent Find(Guid guid)
    {
        return marked.GetValueOrDefault(guid);
    }

    private void OnDestroy()
    {
        if (marked.GetValueOrDefault(id) == this)
        {
            marked.Remove(id);
        }
        removed?.Invoke();
    }
}

public class GuidReference
{
    private GuidComponent target;

    public Guid guid;

    public event Action OnGuidRemoved;

    /// <summary>
    /// The marked object, or null while none is loaded.
    /// </summary>
    public GameObject gameObject
    {
        get
        {
            if (target == null)
            {
                target = GuidComponent.Find(guid);
                if (target != null)
                {
                    target.removed += Removed;
                }
            }
            return target?.gameObject;
        }
    }

    private void Removed()
    {
        target = null;
        OnGuidRemoved?.Invoke();
    }
}
