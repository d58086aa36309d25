/*
 * Drives one path-following enemy with the A* Pathfinding Project's AIPath and
 * AIDestinationSetter, and runs its life and timed status effects with DOTween. Awake holds it
 * still; InitialEnemyData sets the target and stats and lets it move 0.15 seconds later. Reaching
 * the path end reports a lost mission. Hit lowers life, broadcasts UI_HIT_ENEMY and tells
 * MissionManager of a kill. PoisonHit and SlowSpeed add delayed damage and a timed slowdown, and
 * tint the mesh in the attacker's colour.
 */
using DG.Tweening;
using EnergyBarToolkit;
using Pathfinding;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    [HideInInspector]
    public EnemyLifeBar lifeBarContainer;
    public Transform barPoint;
    
    private double currentLife;
    public double CurrentLife
    {
        get { return currentLife; }
    }

    private double maxLife;
    public double MaxLife
    {
        get { return maxLife; }
    }

    private float speed;
    public float Speed
    {
        get { return speed; }
    }
    
    private bool isElite;

    public bool IsElite
    {
        get { return isElite; }
    }
    
    private bool isBoss;
    public bool IsBoss
    {
        get { return isBoss; }
    }
    
    private int level = 1;
    public int Level
    {
        get { return level; }
    }
    
    DG.Tweening.Tween poisonTween;
    DG.Tweening.Tween slowTween;

    void Start()
    {
        
    }

    public GameObject superBossEff;
    
    public void InitialEnemyData(Transform destination, int level, double maxLife, float speed, bool isElite, bool isBoss)
    {
        aiDestinationSetter.target = destination;
        
        this.level = level;
        this.maxLife = maxLife;
        this.currentLife = maxLife;
        this.speed = speed;
        this.isElite = isElite;
        this.isBoss = isBoss;
        
        lifeBarContainer.eliteIcon.SetActive(isElite);
        lifeBarContainer.bossIcon.SetActive(isBoss);

        if (isBoss) {
            // Multiplies the current scale, so each call on a boss enlarges the bar by another
            // factor of 1.3.
            lifeBarContainer.transform.localScale = lifeBarContainer.transform.localScale * 1.3f;
        }

        ai.maxSpeed = speed;

        // Movement stays off for 0.15 seconds after setup.
        DOVirtual.DelayedCall(0.15f, () => { ai.canMove = true; });
    }

    protected IAstarAI ai;
    protected AIDestinationSetter aiDestinationSetter;
    
    void Awake()
    {
        // The AIPath component is used through its IAstarAI interface, and both components must be
        // on this object. Speed 0 and canMove false hold the enemy still until InitialEnemyData
        // runs.
        ai = GetComponent<AIPath>();
        aiDestinationSetter = GetComponent<AIDestinationSetter>();
        ai.maxSpeed = 0;
        ai.canMove = false;

        superBossEff.SetActive(false);
    }
    
    void Update()
    {
        CheckReachedEndOfPath();
    }
    
    void CheckReachedEndOfPath()
    {
        // Polled every frame; reaching the destination counts as a lost mission.
        if (ai.reachedEndOfPath) {
            CompletedPath();
        }
    }

    void CompletedPath()
    {
        GameManager.Instance.MissionManager.LostMission();
    }
    
    public void Hit(double value, CubeSetting.ColorType colorType, bool critDamage)
    {
        // Dead enemies ignore further hits, so only the hit that takes life to zero reaches
        // KillEnemy.
        if (currentLife <= 0)
            return;
        
        double damage = value;
        if (damage > currentLife) {
            currentLife = 0;
        } else {
            currentLife -= damage;
        }

        // The broadcast carries the raw value, not the clamped amount. With 30 life left and a hit
        // of 50, life becomes 0, listeners receive 50 and the kill is reported.
        Messenger<Enemy, double, CubeSetting.ColorType, bool>.Broadcast(DLEvents.UI_HIT_ENEMY, this, value, colorType, critDamage);
        if (currentLife <= 0) {
            GameManager.Instance.MissionManager.KillEnemy(this);
        }
    }
    
    public void PoisonHit(double value, CubeSetting.ColorType colorType)
    {
        // A new poison replaces any running one. Killing the old tween skips its OnComplete, so
        // the new tint stays.
        if (poisonTween != null) {
            poisonTween.Kill();
        }
        poisonTween = null;

        // Five ticks 1.5 seconds apart: a value of 10 deals 50 over 7.5 seconds, then the mesh
        // tint returns to white. Poison ticks never count as critical.
        poisonTween = DOVirtual.DelayedCall(1.5f, () => {
            Hit(value, colorType, false);
        }).SetLoops(5).OnComplete(() => {
            GetComponentInChildren<SkinnedMeshRenderer>().material.color = Color.white;
        });
        
        var c = transform.GetComponentInChildren<SkinnedMeshRenderer>();
        if (null != c) {
            c.material.color = CubeSetting.ColorFromColorType(colorType);
        }
    }

    public void SlowSpeed(CubeSetting.ColorType colorType)
    {
        // Halves the stored base speed, so repeated slows do not stack; a new slow restarts the
        // one-second timer.
        ai.maxSpeed = speed * 0.5f;
        
        Animator animi = GetComponentInChildren<Animator>();
        if (animi) {
            animi.speed = 0.5f;
        }
        
        if (slowTween != null) {
            slowTween.Kill();
        }
        slowTween = null;

        // The true argument makes the delay ignore Time.timeScale, so the slow ends after one real
        // second.
        slowTween = DOVirtual.DelayedCall(1, () => {
            ai.maxSpeed = speed;
            if (animi) {
                animi.speed = 1;
            }
            var c = transform.GetComponentInChildren<SkinnedMeshRenderer>();
            if (null != c) {
                c.material.color = Color.white;
            }
        }, true);

        transform.GetComponentInChildren<SkinnedMeshRenderer>().material.color = CubeSetting.ColorFromColorType(colorType);
    }

    void OnDestroy()
    {
        // Killing both tweens stops their callbacks from touching this object after it is
        // destroyed.
        if (poisonTween != null) {
            poisonTween.Kill();
        }
        poisonTween = null;
        if (slowTween != null) {
            slowTween.Kill();
        }
        slowTween = null;
    }
}
