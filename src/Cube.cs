/*
 * Mergeable piece that sits in a CubeContainer either as a plain mesh or as a turret. Its level
 * label and stats come from a CubeBaseProperty. Switching FightTypeState to turret swaps the mesh
 * for a loaded turret model and moves the label onto it. Each frame a turret keeps or picks a
 * target within AttackRange and turns toward it; once it faces the target and the attack interval
 * has passed, it fires a pooled Bullet set up with its attack power, explosion range and color.
 */
using UnityEngine;
using TMPro;
using FIMSpace.Jiggling;
using DG.Tweening;

public class Cube : MonoBehaviour
{
    [SerializeField] private TextMeshPro label;
    [SerializeField] private TextMeshPro label_6tip;
    private MeshRenderer meshRender;
    private Transform target;
    private Transform firePoint;
    private float attackTimer;
    /// <summary>
    /// Label position captured in Awake; it is restored whenever the label moves between the cube
    /// and the turret.
    /// </summary>
    private Vector3 labelContainerDefaultPos;

    public Transform labelContainer;
    public ParticleSystem mergeEffect;

    private CubeBaseProperty baseProperty;
    private bool locked = false;
    private CubeContainer container;
    private bool dragging = false;

    GameObject turret;
    public GameObject Turret
    {
        get { return turret; }
    }
    public CubeSetting.ColorType ColorType
    {
        get { return baseProperty.colorType; }
    }

    public CubeSetting.FightType FightTypeState
    {
        get { return baseProperty.fightTypeState; }
        set
        {
            // Setting the current value does nothing, so the turret model is not reloaded.
            if (baseProperty.fightTypeState == value) return;
            baseProperty.fightTypeState = value;
            switch (value)
            {
                case CubeSetting.FightType.cube:
                    {
                        meshRender.enabled = true;
                        if (turret)
                        {
                            // The label goes back under the cube before the turret is destroyed,
                            // because at this point it is a child of the turret.
                            labelContainer.transform.SetParent(this.transform);
                            Destroy(turret);
                            turret = null;
                            firePoint = null;
                            transform.localScale = Vector3.one;
                            transform.localRotation = Quaternion.identity;
                            labelContainer.transform.localPosition = labelContainerDefaultPos;
                            labelContainer.transform.localRotation = Quaternion.identity;
                            labelContainer.transform.localScale = Vector3.one;
                        }
                    }
                    break;
                case CubeSetting.FightType.turret:
                    {
                        meshRender.enabled = false;
                        if (!turret)
                        {
                            // The turret model is chosen by color, secondary type and star level.
                            // Its FirePoint child is the bullet spawn point and the facing
                            // reference for IsFacedToTarget.
                            string turret_path = CubeSetting.TurretPath(baseProperty.colorType, baseProperty.secondaryType, baseProperty.starLevel);
                            turret = Instantiate(Resources.Load<GameObject>(turret_path), transform);
                            turret.AddComponent<FJiggling_Simple>();
                            firePoint = turret.transform.Find("FirePoint").transform;
                        }
                        labelContainer.transform.SetParent(turret.transform);
                        labelContainer.transform.localPosition = labelContainerDefaultPos;
                        labelContainer.transform.localRotation = Quaternion.identity;
                        labelContainer.transform.localScale = Vector3.one;
                    }
                    break;
            }
        }
    }

    public int StarLevel
    {
        get { return baseProperty.starLevel; }
        set { baseProperty.starLevel = value; }
    }

    public int CubeLevel
    {
        get { return baseProperty.cubeLevel; }

        set
        {
            baseProperty.cubeLevel = value;
            label.text = value.ToString();

            label_6tip.gameObject.SetActive(true);

            // Values with a trailing 6 in the listed sets get a marker in label_6tip: 16 gives "
            // -", 66 gives "--" and 606 gives "- -". Any other value, such as 7 or 116, clears and
            // hides the marker.
            if (value == 6)
            {
                label_6tip.text = "-";
            }
            else if (value == 16 ||
                value == 26 ||
                value == 36 ||
                value == 46 ||
                value == 56 ||
                value == 76 ||
                value == 86 ||
                value == 96
                )
            {
                label_6tip.text = " -";
            }
            else if (value == 66)
            {
                label_6tip.text = "--";
            }
            else if (value == 106 ||
               value == 206 ||
               value == 306 ||
               value == 406 ||
               value == 506 ||
               value == 706 ||
               value == 806 ||
               value == 906
               )
            {
                label_6tip.text = "  -";
            }
            else if (value == 606)
            {
                label_6tip.text = "- -";
            }
            else
            {
                label_6tip.text = "";
                label_6tip.gameObject.SetActive(false);
            }
        }
    }

    public bool Locked
    {
        get { return locked; }
        set { locked = value; }
    }

    public CubeContainer Container
    {
        set
        {
            // Unlinks the old slot first so it no longer points at this cube, then links the new
            // slot both ways and reparents. Assigning null only unlinks and leaves the transform
            // parent unchanged.
            if (container && container.Cube)
            {
                container.Cube = null;
            }

            container = value;
            if (container)
            {
                container.Cube = this;
                transform.SetParent(container.transform);
            }
        }
        get { return container; }
    }

    public bool Dragging
    {
        set
        {
            dragging = value;
        }
        get { return dragging; }
    }

    public void InitializeCubeBaseProperty(CubeSetting.FightType fightType, CubeSetting.ColorType colorType,
        int secondaryType, int starLevel, int cubeLevel)
    {
        // Only the first call builds the property; later calls keep the existing values and just
        // refresh derived stats and the label.
        if (baseProperty == null)
        {
            baseProperty = new CubeBaseProperty(colorType, secondaryType, starLevel, cubeLevel);
        }

        UpdateProperty();
        CubeLevel = baseProperty.cubeLevel;
    }

    private void Awake()
    {
        // Read before any reparenting so that it holds the prefab's original label offset.
        labelContainerDefaultPos = labelContainer.localPosition;
        meshRender = GetComponent<MeshRenderer>();
        Dragging = false;

        if(null != mergeEffect)
        {
            mergeEffect.gameObject.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Capped so the timer stops growing while the cube is idle; any fire interval below 10000
        // s is still reached.
        if(attackTimer < 10000)
        {
            attackTimer += Time.deltaTime;
        }

        if (Dragging)
        {
            // While the cube is being dragged, the cube manager updates the drop-point tip every
            // frame.
            DLSingleton<GameManager>.Instance.CubeManager.ShowDropPointTip(this);
        }

        TrackTarget();
    }

    void TrackTarget()
    {
        if (null == baseProperty || baseProperty.fightTypeState != CubeSetting.FightType.turret) return;

        // A new target is searched only when the current one is gone or out of range. The first
        // in-range enemy in list order wins, not the nearest one.
        if (!target || GetTargetDistance(target) > baseProperty.AttackRange)
        {
            target = null;
            foreach (Enemy enemy in DLSingleton<GameManager>.Instance.MissionManager.enemyList)
            {
                if (GetTargetDistance(enemy.transform) <= baseProperty.AttackRange)
                {
                    target = enemy.transform;
                    break;
                }
            }
        }

        LookAtTarget();
        Fire();
    }

    void Fire()
    {
        if (!target) return;
        if (!IsFacedToTarget(firePoint, target)) return;
        // Fires once the timer reaches BASE_SPEED_TIME / AttackSpeed, which is 0.5 s if that ratio
        // is 1 / 2; doubling AttackSpeed halves the interval.
        if(CubeSetting.BASE_SPEED_TIME / baseProperty.AttackSpeed <= attackTimer)
        {
            attackTimer = 0.0f;
            turret.GetComponent<FJiggling_Simple>().StartJiggle();

            string bulletPath = CubeSetting.BulletPath(baseProperty.colorType, baseProperty.secondaryType, baseProperty.starLevel);
            GameObject bulletPrefab = Resources.Load<GameObject>(bulletPath);
            GameObject bullet = DLSingleton<CacheController>
                .Instance
                .InstantiatePrefab(bulletPrefab, firePoint.position, Quaternion.identity, DLSingleton<GameManager>.Instance.BulletContainer, CacheController.CACHE_TAG_BULLET);
            bullet.layer = LayerMask.NameToLayer(GameSettings.LAYER_BULLET);

            Bullet bulletController = bullet.GetComponent<Bullet>();
            // The bullet is initialised before force is added because InitializeBulletProperty
            // turns kinematic off. The force is scaled by mass, so the impulse changes the
            // velocity by exactly BulletForce.
            bulletController.InitializeBulletProperty(baseProperty.AttackPower, baseProperty.bulletExplosionRange, baseProperty.colorType);
            bullet.transform.LookAt(baseProperty.GetAimPosition(target));
            Rigidbody rb = bullet.GetComponent<Rigidbody>();
            rb.AddForce(baseProperty.BulletForce(firePoint, target) * rb.mass, ForceMode.Impulse);
        }
    }

    void LookAtTarget()
    {
        if (!target) return;

        Vector3 dir = baseProperty.GetAimPosition(target) - transform.position;
        Quaternion lookRotation = Quaternion.LookRotation(dir);
        // Moves a fraction of lookAtSpeed * deltaTime of the way each frame (about 0.083 at speed
        // 5 and 60 fps), so the turn eases in instead of snapping.
        transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, baseProperty.lookAtSpeed * Time.deltaTime);
    }

    bool IsFacedToTarget(Transform attacker, Transform targetTransform)
    {
        Vector3 dir = baseProperty.GetAimPosition(targetTransform) - attacker.position;
        float dot = Vector3.Dot(attacker.forward, dir);
        // Dot products with the unnormalised dir give distances. The distance ahead of FirePoint
        // must lie in (0, faceToArea + 2], and the sideways distance along the cube's right must
        // be at most faceToArea. With faceToArea 3, a point 4 ahead and 1 aside passes but one 6
        // ahead fails, so targets farther away that are still in AttackRange are not fired on.
        if (dot > 0 && dot <= baseProperty.faceToArea + 2 && Mathf.Abs(Vector3.Dot(transform.right, dir)) <= baseProperty.faceToArea)
        {
            return true;
        }

        return false;
    }

    float GetTargetDistance(Transform target)
    {
        // Measured from the cube's position to the aim point, which is the same distance
        // TrackTarget compares with AttackRange.
        return Vector3.Distance(baseProperty.GetAimPosition(target), transform.position);
    }

    public void UpdateProperty()
    {
        baseProperty.UpdateProperty();
    }

    public void PlayEffect()
    {
        if (null != mergeEffect)
        {
            mergeEffect.gameObject.SetActive(true);
            var main = mergeEffect.main;
            // The Destroy stop action removes the effect's GameObject when it finishes, so
            // mergeEffect then compares equal to null and later calls do nothing.
            main.stopAction = ParticleSystemStopAction.Destroy;
            mergeEffect.Play();
        }
    }
}
