// Stand-in for the Unity engine: the transform hierarchy, plain, for this mod's code to run.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public enum Space
{
    World, Self
}

public class Transform : Component, IEnumerable
{
    Transform parentTransform;
    internal readonly List<Transform> children = new();

    internal Transform()
    {
    }

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Transform parent
    {
        get => parentTransform;
        set => SetParent(value, true);
    }

    public Transform root => parentTransform == null ? this : parentTransform.root;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    /// <summary>
    /// Enumerates a copy of the child list, so reparenting children inside a foreach does not skip
    /// any of them; Unity's enumerator reads the live children by index instead.
    /// </summary>
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    // Under a prefab, the object becomes part of the prefab.
    public void SetParent(Transform newParent, bool worldPositionStays = true)
    {
        (Vector3 position, Quaternion rotation, Vector3 scale) = (this.position, this.rotation, lossyScale);
        parentTransform?.children.Remove(this);
        parentTransform = newParent;
        newParent?.children.Add(this);
        if (worldPositionStays)
            (this.position, this.rotation, localScale) = (position, rotation, newParent == null ? scale : Divide(scale, newParent.lossyScale));
        if (newParent != null && newParent.gameObject.isPrefab && !gameObject.isPrefab)
            gameObject.MakePrefab();
    }

    public Vector3 position
    {
        get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
        set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
        set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
    }

    public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 TransformPoint(Vector3 point)
    {
        Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
        return parentTransform == null ? local : parentTransform.TransformPoint(local);
    }

    public Vector3 InverseTransformPoint(Vector3 point)
    {
        Vector3 local = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
        return Divide(Quaternion.Inverse(localRotation) * (local - localPosition), localScale);
    }

    public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
    {
        Quaternion turn = Quaternion.Euler(xAngle, yAngle, zAngle);
        if (relativeTo == Space.Self)
            localRotation *= turn;
        else
            rotation = turn * rotation;
    }

    static Vector3 Divide(Vector3 a, Vector3 b) =>
        new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
}
