/*
 * Fires one of four bullet prefabs depending on the loaded ammo and two random rolls, and keeps
 * the cannon sprite in step with the loaded ammo. The Load methods set a special ammo type and its
 * sprite. Launch spawns the matching bullet and, unless the owner has the matching cheat flag,
 * returns the cannon to banana ammo through UnloadSpecialShot.
 */
using UnityEngine;

public class BananaCannon : Weapon
{
    /// <summary>
    /// Launch reads this to pick the prefab; it falls back to Banana after a special shot or
    /// through ResetAmmo.
    /// </summary>
    [HideInInspector] public Ammo currentAmmo;
    public AudioClip tubeShotSfx;

    [Header("Sprites")]
    public Sprite regularSprite;
    public Sprite pineappleLoadedSprite;
    public Sprite plumLoadedSprite;
    
    [Header("Prefabs")]
    public BananaBullet bananaBulletPrefab;
    public BananaBullet shinyBananaBulletPrefab;
    public BananaBullet pineappleBulletPrefab;
    public BananaBullet plumBulletPrefab;
    
    private int accuracyCount;
    /// <summary>
    /// Compared in Launch against the current time to award the quick-fire bonus.
    /// </summary>
    private float lastPineappleLoadTime;
    
    public void LoadPineappleShot()
    {
        currentAmmo = Ammo.Pineapple;
        sr.sprite = pineappleLoadedSprite;
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.Powerup);
        animator.Play("cannon-load-pineapple");
        lastPineappleLoadTime = Time.time;
    }

    public void LoadPlumShot()
    {
        currentAmmo = Ammo.Plum;
        sr.sprite = plumLoadedSprite;
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.Powerup);
        animator.Play("cannon-load-pineapple");
    }

    public void UnloadSpecialShot()
    {
        currentAmmo = Ammo.Banana;
        sr.sprite = regularSprite;
    }

    public override Bullet Launch()
    {
        // Initialize the variable first
        BananaBullet launchedBullet;

        // Range's int upper bound is exclusive, so this is 0 to 8191 and a value of 1 has a 1 in
        // 8192 chance. Because && binds tighter than ||, a loaded pineapple always fires, while an
        // unloaded cannon fires one by chance only from wave 3 on.
        int rng = Random.Range(0, 8192);

        // If cannoneer fired a pineapple
        if (currentAmmo == Ammo.Pineapple ||
            rng == 1 && PlaySessionManager.instance.enemySpawner.GetWaveNumber() >= 3)
        {
            // Instantiate and assert the type of Bullet
            launchedBullet = Instantiate(pineappleBulletPrefab, transform.position, Quaternion.identity);
            launchSfxPlayer.PlayOneShot(tubeShotSfx);

            // Apply recoil
            owner.ApplyRecoilForce(launchedBullet.launchForce * 2f, .67f);

            // Every score mod the owner holds is copied onto the pineapple shot.
            foreach (ScoreMod scoreMod in owner.scoreModBundle.mods)
            {
                launchedBullet.AddModToShot(scoreMod);
            }

            // If not using the "infinite pineapples" cheat code
            if (!owner.isPineappleCheatEnabled)
            {
                // Reward cooking hot mod if the cannoneer manages to shoot within 2 seconds of loading pineapple
                if (Time.time - lastPineappleLoadTime < 2f)
                {
                    // Example: loaded at 10.0 s and fired at 11.5 s gives 1.5 < 2, so the shot
                    // swaps its Pineapple mod for CookingHot.
                    launchedBullet.AddModToShot(ScoreModLibrary.ModType.CookingHot);
                    launchedBullet.scoreModBundle.RemoveMod(ScoreModLibrary.ModType.Pineapple);
                }
                
                lastPineappleLoadTime = Time.time;

                // A chance pineapple also passes through here, so it too leaves the cannon on
                // banana ammo.
                UnloadSpecialShot();
                if (GameManager.instance.gameMode == GameMode.Versus)
                {
                    owner.playerVersusCanvas.OnPineappleShotFired();
                }
            }
        }
        
        // If cannoneer fired a plum
        else if (currentAmmo == Ammo.Plum)
        {
            // Instantiate and assert the type of Bullet
            launchedBullet = Instantiate(plumBulletPrefab, transform.position, Quaternion.identity);

            // If not using the "infinite plums" cheat code
            if (!owner.isPlumCheatEnabled)
            {
                // Without the cheat the plum is single-use; with it the plum stays loaded for
                // every later shot.
                UnloadSpecialShot();
            }
        }
        else
        {
            BananaBullet bulletToUse = bananaBulletPrefab;
            
            // The second roll is 0 to 255, so a shiny banana has a 1 in 256 chance once the wave
            // number is at least 3.
            rng = Random.Range(0, 256);
            
            if (rng == 1 && PlaySessionManager.instance.enemySpawner.GetWaveNumber() >= 3)
            {
                bulletToUse = shinyBananaBulletPrefab;
                launchSfxPlayer.PlayOneShot(tubeShotSfx);

                // Apply recoil
                owner.ApplyRecoilForce(bulletToUse.launchForce * 2f, .67f);
            }

            launchedBullet = Instantiate(bulletToUse, transform.position, Quaternion.identity);
        }

        return launchedBullet;
    }

    public void ResetAmmo()
    {
        currentAmmo = Ammo.Banana;
    }

    public enum Ammo
    {
        Banana,
        Pineapple,
        Plum
    }
}
