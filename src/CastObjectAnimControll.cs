/*
 * Plays a cast object's flight and relays its hit: Start caches the Animator, CastObject sets the
 * Flying trigger only once that cache exists, and OnHitTarget invokes any handlers subscribed to
 * hitTarget.
 */
using CitrusFramework;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CastObjectAnimControll : MonoBehaviour
{


    public delegate void HitTarget();
    public HitTarget hitTarget;
    private Animator animator;
    
    void Start()
    {
        this.animator = GetComponent<Animator>();
    }

    void Update()
    {
        
    }

    public void CastObject()
    {
        if (this.animator)
        {
            this.animator.SetTrigger("Flying");
        }
    }

    public void OnHitTarget()
    {
        if (this.hitTarget != null)
        {
            this.hitTarget.Invoke();
        }
    }
}
