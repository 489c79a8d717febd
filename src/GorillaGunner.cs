/*
 * Gives the gorilla a cannon. Each frame at full speed it aims at the target; a target more than 3
 * units away starts the fire animation. A charge turns into the shot animation only once the
 * gorilla carries any score mods. Fire spawns a banana bullet along the aim direction.
 */
using UnityEngine;

public class GorillaGunner : Gorilla
{
    public Transform cannonTx;
    public BananaBullet bulletPrefab;

    private bool isCharging;

    protected override void Update()
    {
        base.Update();
        // Aiming and firing pause while movSpeed is below normal, such as after landing or while
        // eating.
        if (movSpeed >= initMovSpeed)
        {
            HandleWeaponUse();
        }
    }

    private void HandleWeaponUse()
    {
        if (!target)
        {
            return;
        }
        lookDir = (target.transform.position - transform.position).normalized;
        cannonTx.right = lookDir;

        if (isCharging)
        {
            if (scoreModBundle != null && scoreModBundle.mods.Count > 0)
            {
                isCharging = false;
                animator.Play("monkey-gorilla-gunner-shot");
            }
        }
        else if (Vector2.Distance(transform.position, target.transform.position) > 3f)
        {
            isCharging = true;
            animator.Play("monkey-gorilla-gunner-fire");
        }
    }

    public void Fire()
    {
        var bullet = Instantiate(bulletPrefab, transform.position, Quaternion.identity);
        bullet.OnLaunch(this, null, lookDir);
    }
}
