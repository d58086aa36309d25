/*
 * Drives a pooled turret projectile from launch until it goes back to the pool.
 * InitializeBulletProperty resets a reused instance and spawns its particle effects. The first
 * trigger contact while the bullet is alive deals damage, either to the struck enemy or to every
 * listed enemy inside explosionRange. ExplosionEffect then freezes the body and schedules its
 * effects and the bullet itself to be reclaimed; if nothing is hit, FixedUpdate reclaims it after
 * a lifetime limit. Named delayed calls live in tweenManager_, so a reuse or a destroy can kill
 * the pending ones, and isBulletAlive_ keeps a bullet from hitting or expiring twice.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Opencoding.Console;
using Opencoding.CommandHandlers;

public class Bullet : MonoBehaviour
{
    #region Member

    private const string TAG = "Bullet";

    [Header("Adjust if not using Sphere Collider")]

    public float colliderRadius = 1f;
    [Range(0, 1)]
    public float collideOffset = 0.15f;
    public GameObject impactParticle;
    public GameObject projectileParticle;
    public GameObject muzzleParticle;
    public GameObject[] trailParticles;
    /// <summary>
    /// Multiplier applied to the prefab scale of each spawned particle effect: projectile, muzzle
    /// and impact.
    /// </summary>
    private float myScale = 3;

    private double attackPower;
    private float explosionRange;
    private CubeSetting.ColorType colorType;
    private float lifetime;
    private GameObject projectileParticleInst;
    private GameObject muzzleEffect;
    private GameObject impactEffect;
    private Dictionary<string, Tween> tweenManager_;
    /// <summary>
    /// Cleared on the first hit or on expiry; while false, triggers and the lifetime count are
    /// ignored until InitializeBulletProperty sets it again.
    /// </summary>
    private bool isBulletAlive_ = true;

    #endregion

    #region Tween call

    /// <summary>
    /// Schedules a callback under a name, first killing any pending tween of the same name, so at
    /// most one call per name is pending. The tween removes its own entry before running the
    /// callback, and the false argument makes the delay follow scaled game time.
    /// </summary>
    private Tween DelayedCall(string name, float delayTime, TweenCallback callback)
    {
        Tween tween = null;

        if (tweenManager_ != null)
        {
            if (tweenManager_.TryGetValue(name, out tween))
            {
                tween.Kill();
            }
        }
        else
        {
            tweenManager_ = new Dictionary<string, Tween>();
        }

        tween = DOVirtual.DelayedCall(delayTime, () =>
        {
            tweenManager_.Remove(name);
            callback.Invoke();
        }, false);

        tweenManager_[name] = tween;

        return tween;
    }

    private void StopCall(string name)
    {
        if (tweenManager_ == null) return;

        Tween tween;
        if (tweenManager_.TryGetValue(name, out tween))
        {
            tween.Kill();
            tweenManager_.Remove(name);
        }
    }

    /// <summary>
    /// Kills every pending named call and empties the map; the muzzle and impact reclaim timers are
    /// started directly with DOVirtual, are not in the map and keep running.
    /// </summary>
    private void StopAllCall()
    {
        if (tweenManager_ == null) return;

        foreach (var tween in tweenManager_.Values)
        {
            tween.Kill();
        }
        tweenManager_.Clear();
    }
    #endregion

    #region Initialize

    /// <summary>
    /// Called on each bullet taken from the pool, before any force is applied. Killing pending
    /// calls first keeps a delayed "final" reclaim from a previous use from returning this reused
    /// instance to the pool, and re-enabling physics and the collider undoes CleanUpStates.
    /// </summary>
    public void InitializeBulletProperty(double attackPower, float explosionRange, CubeSetting.ColorType colorType)
    {
        StopAllCall();
        this.attackPower = attackPower;
        this.explosionRange = explosionRange;
        this.colorType = colorType;
        lifetime = 0;
        isBulletAlive_ = true;
        SphereCollider sphereCollider = GetComponent<SphereCollider>();
        if(sphereCollider)
        {
            sphereCollider.enabled = true;
        }        
        GetComponent<Rigidbody>().isKinematic = false;
        StartEffect();
    }

    /// <summary>
    /// Makes the body kinematic and disables the sphere collider, if there is one, so a spent
    /// bullet stops moving and cannot trigger again.
    /// </summary>
    public void CleanUpStates()
    {
        gameObject.ResetRigidBodyState();
        GetComponent<Rigidbody>().isKinematic = true;
        SphereCollider sphereCollider = GetComponent<SphereCollider>();
        if (sphereCollider)
        {
            sphereCollider.enabled = false;
        }
    }
    #endregion

    /// <summary>
    /// Hands the muzzle and impact effects back to the cache and clears the references, so a second
    /// call skips whatever is already released.
    /// </summary>
    private void RemoveEffects()
    {
        if (null != muzzleEffect)
        {
            DLSingleton<CacheController>.Instance.ReclaimInstance(muzzleEffect);
            muzzleEffect = null;
        }

        if(null != impactEffect)
        {
            DLSingleton<CacheController>.Instance.ReclaimInstance(impactEffect);
            impactEffect = null;
        }
    }

    /// <summary>
    /// The projectile effect was parented under the bullet in StartEffect; it is moved under the
    /// cache's own object before being reclaimed.
    /// </summary>
    private void RemoveProjectile()
    {
        if (null != projectileParticleInst)
        {
            projectileParticleInst.transform.parent = DLSingleton<CacheController>.Instance.gameObject.transform;
            DLSingleton<CacheController>.Instance.ReclaimInstance(projectileParticleInst);
            projectileParticleInst = null;
        }
    }

    private void StartEffect()
    {
        if (null != projectileParticle)
        {
            // Parented to the bullet so the projectile effect travels with it.
            projectileParticleInst = DLSingleton<CacheController>.Instance.InstantiatePrefab(projectileParticle, transform.position, transform.rotation, transform, -1);
            projectileParticleInst.transform.localScale = projectileParticle.transform.localScale * myScale;
            projectileParticleInst.RestartParticleSystems();
        }
        
        if (muzzleParticle)
        {
            // The muzzle flash goes into BulletContainer at the launch point instead of following
            // the bullet, and is reclaimed after 1.5 s of scaled time.
            muzzleEffect = DLSingleton<CacheController>.Instance.InstantiatePrefab(muzzleParticle, transform.position, transform.rotation, DLSingleton<GameManager>.Instance.BulletContainer, -1);
            muzzleEffect.transform.localScale = muzzleParticle.transform.localScale * myScale;
            muzzleEffect.RestartParticleSystems();

            DOVirtual.DelayedCall(1.5f, () =>
            {
                DLSingleton<CacheController>.Instance.ReclaimInstance(muzzleEffect);
                muzzleEffect = null;
            }, false);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isBulletAlive_)
            HitSomething(other);
    }

    private void HitSomething(Collider other)
    {
        // Enemies take single or area damage depending on explosionRange. The floor always uses
        // the area check, which finds nobody when the range is 0 because no squared distance is
        // below 0. Any other layer deals no damage but still ends the bullet below.
        if (other.gameObject.layer == LayerMask.NameToLayer(GameSettings.LAYER_ENEMY))
        {
            if (explosionRange > 0)
                MultipleHitCheck(other);
            else
                SingleHitCheck(other);
        }
        else if (other.gameObject.layer == LayerMask.NameToLayer(GameSettings.LAYER_FLOOR))
        {
            MultipleHitCheck(other);
        }

        ExplosionEffect();
    }

    private void SingleHitCheck(Collider other)
    {
        Enemy enemy = other.gameObject.GetComponent<Enemy>();
        // Crit is rolled once. Green adds poison at half the final damage (a crit of 140 poisons
        // for 70), and blue slows the enemy.
        bool isCrit = IsCritDamage;
        double damage = attackPower;
        if (isCrit) damage = GetCritDamageResult(attackPower);
        enemy.Hit(damage, colorType, isCrit); 

        if (colorType == CubeSetting.ColorType.green)
        {
            enemy.PoisonHit(damage / 2, colorType);
        }
        else if (colorType == CubeSetting.ColorType.blue)
        {
            enemy.SlowSpeed(colorType);
        }
    }

    private void MultipleHitCheck(Collider other)
    {
        // Collects every enemy in the mission list whose distance is strictly below
        // explosionRange, comparing squared values to avoid a square root; Contains skips
        // duplicates in the source list.
        List<Enemy> enemyList = new List<Enemy>();
        float MaxEnemyDisSqr = explosionRange * explosionRange;
        foreach (Enemy enemy in DLSingleton<GameManager>.Instance.MissionManager.enemyList)
        {
            Vector3 offset = transform.position - enemy.transform.position;
            if (offset.sqrMagnitude < MaxEnemyDisSqr && !enemyList.Contains(enemy))
            {
                enemyList.Add(enemy);
            }
        }

        int count = 0;
        // Each enemy gets its own crit roll. Green poisons every one of them, but blue slows only
        // the first two in list order (count 0 and 1).
        while (enemyList.Count > 0)
        {
            bool isCrit = IsCritDamage;
            double damage = attackPower;
            if (isCrit) damage = GetCritDamageResult(attackPower);
            enemyList[0].Hit(damage, colorType, isCrit);

            if (colorType == CubeSetting.ColorType.green)
            {
                enemyList[0].PoisonHit(damage / 2, colorType);
            }
            else if (colorType == CubeSetting.ColorType.blue && count < 2)
            {
                enemyList[0].SlowSpeed(colorType);
            }

            enemyList.Remove(enemyList[0]);
            count++;
        }

        enemyList = null;
    }

    private void FixedUpdate()
    {
        if (isBulletAlive_)
        {
            // Counts fixed steps weighted by timeScale, so the limit stretches in slow motion and
            // pauses at timeScale 0. With targetFrameRate 60 the limit is 480, passed on the 481st
            // step at normal speed.
            lifetime += Time.timeScale;

            if (lifetime > Application.targetFrameRate * 8)
            {
                // Expiry without a hit spawns no impact effect and releases everything at once.
                isBulletAlive_ = false;

                CleanUpStates();
                RemoveProjectile();
                RemoveEffects();
                StopAllCall();
                DLSingleton<CacheController>.Instance.ReclaimInstance(gameObject);
            }                
        }
    }

    private void OnDestroy()
    {
        // Kills pending named calls so none of them runs against a destroyed object.
        StopAllCall();
    }

    private void StopTrails(float delay)
    {
        // After the delay, stops each child particle system whose object name contains "Trail".
        // The loop starts at index 1, so the first system returned by GetComponentsInChildren is
        // never stopped.
        DelayedCall("StopTrails", delay, () =>
        {
            ParticleSystem[] childSystems = GetComponentsInChildren<ParticleSystem>();
            for (int i = 1; i < childSystems.Length; i++)
            {
                ParticleSystem system = childSystems[i];
                if (system.gameObject.name.Contains("Trail"))
                {
                    system.Stop();
                }
            }
        });
    }

    private void ExplosionEffect()
    {
        // Marked dead first so that any further trigger contacts are ignored.
        isBulletAlive_ = false;

        // Timeline in scaled seconds: trails stop at 2, the impact effect is reclaimed at 3, and
        // at 3.5 the remaining calls are killed and the bullet returns to the pool. Physics and
        // the projectile effect are dropped immediately.
        StopTrails(2);

        if (null != impactParticle)
        {
            // Spawned at the hit point inside BulletContainer, so the impact stays where it
            // happened rather than moving with the bullet.
            impactEffect = DLSingleton<CacheController>.Instance.InstantiatePrefab(impactParticle, transform.position, Quaternion.FromToRotation(Vector3.up, Vector3.one), DLSingleton<GameManager>.Instance.BulletContainer, -1);
            impactEffect.RestartParticleSystems();
            impactEffect.transform.localScale = impactParticle.transform.localScale * myScale;
            DOVirtual.DelayedCall(3f, () =>
            {
                DLSingleton<CacheController>.Instance.ReclaimInstance(impactEffect);
                impactEffect = null;
            }, false);
        }      
        
        CleanUpStates();
        RemoveProjectile();

        DelayedCall("final", 3.5f, () =>
        {
            StopAllCall();
            RemoveEffects();
            DLSingleton<CacheController>.Instance.ReclaimInstance(gameObject);
        });
    }

    #region Rate
    /// <summary>
    /// Chance comes from the CubeCritRate card bonus. Random.Range(0, 100) yields 0 to 99, so a
    /// bonus of 20 crits on 21 of 100 rolls and a bonus of 0 never crits.
    /// </summary>
    private bool IsCritDamage
    {
        get
        {
            int crit = GameSettings.CARDS_ADDITION(CardsData.CardType.CubeCritRate);
            if (crit > 0 && crit >= UnityEngine.Random.Range(0, 100)) return true;
            return false;
        }
    }

    /// <summary>
    /// The crit multiplier is 110% plus the CubeCritDamage bonus: a bonus of 30 gives (100 + 10 +
    /// 30) / 100 = 1.4, which turns 100 damage into 140.
    /// </summary>
    private double GetCritDamageResult(double damageValue)
    {
        int basic_crit_damage = 10;
        int crit = GameSettings.CARDS_ADDITION(CardsData.CardType.CubeCritDamage);
        double damageRate = (100 + basic_crit_damage + crit) / 100.0;
        return damageValue * damageRate;
    }
    #endregion
}
