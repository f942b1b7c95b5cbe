/*
 * Makes the object's collider a kinematic trigger on the BodyCollider layer and forwards each
 * trigger entry to the ColliderTriggered event. The static Raycast finds the Entity whose body
 * collider a ray hits within interaction distance. GetBoundsAt predicts the collider bounds if the
 * transform moved to a given position. It uses the offset between the transform and the bounds
 * centre, captured in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class BodyTrigger : MonoBehaviour
{
    private Rigidbody _rigidbody;
    private Bounds _bounds;
    private Collider _body;
    private Vector3 _boundsCenterDelta;

    public delegate void ColliderTriggeredDelegate(Collider other);

    public event ColliderTriggeredDelegate ColliderTriggered;

    static BodyTrigger()
    {
        // All bits set marks the mask as not yet resolved. Until the first Awake, Raycast would
        // test every layer.
        BodyColliderLayerMask = ~0; //all layers selected
    }

    public Bounds Bounds
    {
        get
        {
            return _body.bounds;
        }
    }

    public static int BodyColliderLayerMask { get; private set; }

    private void OnColliderTriggered(Collider other)
    {
        if (ColliderTriggered == null)
        {
            return;
        }
        ColliderTriggered(other);
    }

    void Awake()
    {
        if (BodyColliderLayerMask == ~0)
        {
            // The mask becomes the single bit of the BodyCollider layer. If that layer is 9, the
            // mask is 512.
            BodyColliderLayerMask = 1 << LayerMask.NameToLayer("BodyCollider");
        }

        if (gameObject.layer != LayerMask.NameToLayer("BodyCollider"))
        {
            // Throws if the object is on any other layer, because the layer mask used by Raycast
            // would not see it.
            throw new System.InvalidOperationException("Entity body layer is not BodyCollider");
        }

        _rigidbody = GetComponent<Rigidbody>();
        // Unity sends trigger messages only when a Rigidbody is involved. Kinematic keeps physics
        // from moving the body.
        _rigidbody.isKinematic = true;

        _body = GetComponent<Collider>();
        _body.isTrigger = true;

        _bounds = _body.bounds;

        // Captured once, so later changes to the collider's size or centre are not reflected here.
        _boundsCenterDelta = transform.position - _bounds.center;
    }

    void OnTriggerEnter(Collider other)
    {
        OnColliderTriggered(other);
    }

    public static Entity Raycast(Ray ray)
    {
        RaycastHit hit;
        bool isEntityHited = Physics.Raycast(ray, out hit, Globals.InteractionDistance, BodyColliderLayerMask);
        if (isEntityHited)
        {
            // The hit collider may sit on a child object, so the search walks up the parents to
            // the Entity. It returns null if there is none.
            Entity result = NGUITools.FindInParents<Entity>(hit.collider.gameObject);
            return result;
        }
        return null;
    }

    public Bounds GetBoundsAt(Vector3 position)
    {
        // Example: a transform at (0,0,0) with a bounds centre of (0,1,0) gives a delta of
        // (0,-1,0). At position (5,0,0) the centre becomes (5,1,0). The size comes from the
        // current bounds.
        Vector3 pos = position - _boundsCenterDelta;
        return new Bounds(pos, Bounds.size);
    }

    public Bounds3i GetBoundsAt(Vector3i position)
    {
        // Converts the map cell to a Unity position, computes the bounds there, and converts them
        // back to map bounds.
        Vector3 pos = Vector3i.Map2UnityPosition(position);
        return (Bounds3i.UnityToMapBounds(GetBoundsAt(pos)));
    }
}
