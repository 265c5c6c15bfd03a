/*
 * A collider that receives damage for a Health. It listens to EventHandler.ValidateHit, and when a
 * hit names its own object or its Health's object, it scales a copy by dmgModifier and hands it to
 * the callback. Subscription follows rendering visibility when there is a MeshRenderer on it or on
 * a child, through HurtboxHelper; otherwise it follows enable and disable.
 */
using UnityEngine;

public class Hurtbox : MonoBehaviour
{
    public Health health;
    public float dmgModifier = 1.0f;
    public HitStrength hitPromotion;
    public Collider col;
    public MeshRenderer rend;
    private GameObject thisGameObject;
    private GameObject healthGameObject;
    private bool useOnBecameVisible;

    private void Awake()
    {
        if (!col)
            TryGetComponent(out col);

        thisGameObject = gameObject;
        // Read once here, so it reflects health as it is when Awake runs.
        healthGameObject = health ? health.gameObject : null;
        useOnBecameVisible = false;
        // A renderer here gets Unity's visibility callbacks directly; a renderer on a child needs
        // the helper to forward them.
        if (GetComponent<MeshRenderer>() == null)
        {
            var mesh = GetComponentInChildren<MeshRenderer>(true);
            if (mesh)
            {
                //add dummy listener that will fire on become visible
                mesh.gameObject.AddComponent<HurtboxHelper>().hurtbox = this;
                useOnBecameVisible = true;
            }
        }
        else
        {
            useOnBecameVisible = true;
        }
    }

    private void OnEnable()
    {
        if (!useOnBecameVisible)
        {
            OnBecameVisible();
        }
    }

    private void OnDisable()
    {
        if (!useOnBecameVisible)
        {
            OnBecameInvisible();
        }
    }

    internal void OnBecameVisible() => EventHandler.ValidateHit += OnValidateHit;

    internal void OnBecameInvisible() => EventHandler.ValidateHit -= OnValidateHit;

    private void OnValidateHit(GameObject hitObj, HitInformation hitInfo, EventHandler.DamageCallBack callBack)
    {
        // Compares identity, so either this object or the Health's root object counts as the
        // target.
        if (ReferenceEquals(hitObj, thisGameObject) || ReferenceEquals(hitObj, healthGameObject))
        {
            // Scales a copy, so the shared HitInformation keeps its damage for later listeners and
            // later hits.
            HitInformation info = new HitInformation(hitInfo);
            info.DMG *= dmgModifier;
            info.victim = healthGameObject;
            callBack(health, info);
        }
    }
}
