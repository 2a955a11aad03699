/*
 * Projectile that at Start moves along its forward axis at speed; NPC subtracts damage on a hit.
 */
using UnityEngine;

public partial class Bullet : MonoBehaviour
{
    public int damage;
    public float speed;
    public Rigidbody2D body;

    public Bullet() : base()
    {
        damage = 1;
        speed = 10f;
    }

    // 初速度
    private void Start()
    {
        // Gen aims the bullet with LookAt before activating it, so this forward points at the aim
        // point.
        body.velocity = transform.forward * speed;
    }
}
