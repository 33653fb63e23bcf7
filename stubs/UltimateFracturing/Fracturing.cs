// Stand-in for Ultimate Fracturing & Destruction (Ultimate Game Tools): FracturedObject and its FracturedChunk pieces that detach into free rigid bodies.
using System.Collections.Generic;
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
    public List<FracturedChunk> ListFracturedChunks = new List<FracturedChunk>();
    public float ChunkMass = 1f;

    void Awake()
    {
        if (ListFracturedChunks.Count == 0) ListFracturedChunks.AddRange(GetComponentsInChildren<FracturedChunk>());
        foreach (var c in ListFracturedChunks) if (c != null) c.FracturedObjectSource = this;
    }
}

public class FracturedChunk : MonoBehaviour
{
    public FracturedObject FracturedObjectSource;
    public bool IsDetachedChunk;
    public bool IsSupportChunk;
    public List<FracturedChunk> ListAdjacentChunks = new List<FracturedChunk>();

    // Frees the chunk from its object: unparented and given a non-kinematic rigid body. With the integrity check, neighbours
    // that are no longer joined to a support chunk fall too.
    public void DetachFromObject(bool bCheckStructureIntegrity = true)
    {
        if (IsDetachedChunk) return;
        IsDetachedChunk = true;
        if (FracturedObjectSource == null) FracturedObjectSource = GetComponentInParent<FracturedObject>();
        transform.parent = null;
        var rb = GetComponent<Rigidbody>();
        if (rb == null) rb = gameObject.AddComponent<Rigidbody>();
        rb.isKinematic = false;
        if (FracturedObjectSource != null) rb.mass = FracturedObjectSource.ChunkMass;
        if (!bCheckStructureIntegrity || FracturedObjectSource == null) return;
        foreach (var c in FracturedObjectSource.ListFracturedChunks)
            if (c != null && !c.IsDetachedChunk && !c.IsSupportChunk && !c.ConnectedToSupport(new HashSet<FracturedChunk>()) && c.HasSupportSomewhere())
                c.DetachFromObject(false);
    }

    bool HasSupportSomewhere() { return FracturedObjectSource.ListFracturedChunks.Exists(c => c != null && c.IsSupportChunk); }

    bool ConnectedToSupport(HashSet<FracturedChunk> seen)
    {
        if (IsDetachedChunk || !seen.Add(this)) return false;
        if (IsSupportChunk) return true;
        foreach (var n in ListAdjacentChunks) if (n != null && n.ConnectedToSupport(seen)) return true;
        return false;
    }
}
