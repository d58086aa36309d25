/*
 * Reveals a card's face chosen by its quality: InitializeCard stores the data, then
 * ShowFrontAnimation or ShowFrontNoAnimation shows the front. The animated path chains DOTween
 * tweens: a punch, then a flip of the back to edge-on. When the flip completes it sets the face,
 * icon, particle, sound and texts, and fires the caller's callback 1.5 s after the front's scale
 * dip ends. SetUpdate(true) on each tween lets the reveal play even when Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class CardIcon : MonoBehaviour
{
    public RectTransform back;
    public RectTransform front_normal;// 普通品质
    public RectTransform front_rare;// 罕见品质
    public RectTransform front_legendary;// 传奇品质
    public Text amountLabel; 
    public ParticleSystem idleParticle;
    public ParticleSystem normalParticle;
    public ParticleSystem rareParticle;
    public ParticleSystem legendaryParticle;

    // Additional description and value index.
    public Text descriptionText;
    public Text additionValueText;

    /// <summary>
    /// Set only by InitializeCard; the particle choice, CheckFrontState and the text methods read
    /// it, so it must be assigned before either Show method runs.
    /// </summary>
    CardsData.Data cardData;

    /// <summary>
    /// Assigned by CheckFrontState to whichever quality face is active, or null if none is.
    /// </summary>
    RectTransform front;// 正确的将要显示的面
    Image icon;// 卡牌对应的图标 

    public void InitializeCard(CardsData.Data data)
    {
        cardData = data;
    }

    void Awake()
    {
        // Amount and extra texts start hidden until the front is shown; the two extra texts are
        // optional and skipped when unassigned.
        amountLabel.gameObject.SetActive(false);

        if (null != descriptionText)
        {
            descriptionText.gameObject.SetActive(false);
        }

        if (null != additionValueText)
        {
            additionValueText.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        // Quality effects are hidden on every enable, so a reused card starts with none showing.
        HideAllParticle();
    }

    /// <summary>
    /// 卡背翻开到前方的动画
    /// 
    /// 1. 播放抖动
    /// 2. 判断品质，翻牌，播放粒子，连同回调播放翻牌音效。
    /// 3. 更新界面内容（数值）。
    /// </summary>
    public void ShowFrontAnimation(UnityAction<float> ShakeCallback, UnityAction callback)
    {
        // A negative punch briefly shrinks the card (0.3 of its scale, 0.2 s, 10 vibrations)
        // before the flip.
        this.transform.DOPunchScale(Vector3.one * -0.3f, 0.2f, 10, 1)
            .SetUpdate(true)
            .OnComplete(() =>
            {
                // A random tilt of -15 to 15 degrees on x and z, with y at -90, turns the back
                // edge-on. The front later starts from the negated angle, e.g. (10, -90, -4)
                // becomes (-10, 90, 4), so the turn seems to continue.
                Vector3 ro = new Vector3(Random.Range(-15f, 15f), -90, Random.Range(15f, -15f));
                transform.DOLocalRotate(Vector3.zero, 0.3f, RotateMode.Fast).SetEase(Ease.OutElastic).SetUpdate(true);
                back.DOLocalRotate(ro, 0.3f, RotateMode.Fast)
                .SetUpdate(true)
                .SetEase(Ease.OutExpo)
                .OnComplete(() =>
                {
                    // The back is hidden only once it is edge-on, and the front face must be
                    // chosen before its rotation and scale are set below.
                    back.gameObject.SetActive(false);

                    // 先确认应用哪种表面图纹
                    CheckFrontState();

                    if (null != idleParticle)
                    {
                        idleParticle.Stop();
                    }

                    // 再播放特效和抖动
                    if (null != normalParticle && cardData.quality == CardsData.Quality.Normal)
                    {
                        normalParticle.gameObject.SetActive(true);
                        normalParticle.Play();

                        var main = normalParticle.main;
                        // The Destroy stop action removes the particle's GameObject once the
                        // system finishes playing.
                        main.stopAction = ParticleSystemStopAction.Destroy;
                        DoozyUI.UIManager.PlaySound("CardNormal");
                    }
                    else if (null != rareParticle && cardData.quality == CardsData.Quality.Rare)
                    {
                        rareParticle.gameObject.SetActive(true);
                        rareParticle.Play();

                        var main = rareParticle.main;
                        main.stopAction = ParticleSystemStopAction.Destroy;
                        // Only rare and legendary cards request a screen shake, with strengths 1.1
                        // and 1.2; normal cards only play a sound.
                        ShakeCallback(1.1f);
                        DoozyUI.UIManager.PlaySound("CardRare");
                    }
                    else if (null != legendaryParticle && cardData.quality == CardsData.Quality.Legendary)
                    {
                        legendaryParticle.gameObject.SetActive(true);
                        legendaryParticle.Play();

                        var main = legendaryParticle.main;
                        main.stopAction = ParticleSystemStopAction.Destroy;
                        ShakeCallback(1.2f);
                        DoozyUI.UIManager.PlaySound("CardLegendrary");
                    }

                    front.localRotation = Quaternion.Euler(ro * -1);
                    front.DOLocalRotate(Vector3.zero, 0.5f, RotateMode.Fast)
                    .SetUpdate(true)
                    .SetEase(Ease.OutBack);

                    // The front dips to 0.8 scale over 0.1 s, then springs back to 1 over 0.35 s.
                    // The caller's callback is queued when the dip ends and runs 1.5 s later,
                    // unaffected by time scale.
                    front
                    .DOScale(0.8f, 0.1f)
                    .SetUpdate(true)
                    .SetEase(Ease.OutExpo)
                    .OnComplete(() => 
                    {
                        front.DOScale(1f, 0.35f)
                        .SetUpdate(true)
                        .SetEase(Ease.OutBack);

                        DOVirtual.DelayedCall(1.5f, () =>
                        {
                            callback();
                        }, true);
                    });

                    UpdateAmountText();

                    ShowAdditionText();
                });
            });
    }

    /// <summary>
    /// Show the card front without any animation.
    /// </summary>
    public void ShowFrontNoAnimation()
    {
        // 确认应用的表面图纹
        CheckFrontState();

        UpdateAmountText();

        // The non-animated path shows the face and amount, leaves the extra texts untouched and
        // hides every effect, including the idle one.
        HideAllParticle();

        if(null != idleParticle)
        {
            idleParticle.gameObject.SetActive(false);
        }
    }

    void HideAllParticle()
    {
        if(null != normalParticle)
        {
            normalParticle.gameObject.SetActive(false);
        }

        if(null != rareParticle)
        {
            rareParticle.gameObject.SetActive(false);
        }

        if(null != legendaryParticle)
        {
            legendaryParticle.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 依照卡片品质确认当前显示内容
    /// </summary>
    void CheckFrontState()
    {
        // 隐藏全部内容
        front_normal.gameObject.SetActive(cardData.quality == CardsData.Quality.Normal);
        front_rare.gameObject.SetActive(cardData.quality == CardsData.Quality.Rare);
        front_legendary.gameObject.SetActive(cardData.quality == CardsData.Quality.Legendary);

        // Determine the currect front content.
        front = front_normal.gameObject.activeInHierarchy ? front_normal :
                front_rare.gameObject.activeInHierarchy ? front_rare : front_legendary.gameObject.activeInHierarchy ? front_legendary : null;


        // Faces are checked in the order normal, rare, legendary. The icon is the child named Icon
        // on the chosen face, and it gets the card's sprite.
        if (front)
        {
            icon = front.Find("Icon").GetComponent<Image>();
        }

        if (null != icon)
        {
            icon.sprite = cardData.icon;
        }
    }

    /// <summary>
    /// Show the kard addition description and value.
    /// </summary>
    void ShowAdditionText()
    {
        if (null == descriptionText || null == additionValueText)
        {
            return;
        }

        SwitchAdditionTextVisible(true);

        descriptionText.text = I2.Loc.LocalizationManager.GetTranslation(cardData.descriptionTerm);

        // Gem cards show GemAmount as a plain number; other cards show GetEffectValue with a
        // percent sign, e.g. 5 becomes "5%".
        if (cardData.type == CardsData.CardType.Gem)
        {
            additionValueText.text = cardData.GemAmount.ToString();
        }
        else
        {
            additionValueText.text = cardData.GetEffectValue.ToString() + "%";
        }
    }

    /// <summary>
    /// Switch the addition text element(s) visible.
    /// </summary>
    public void SwitchAdditionTextVisible(bool b)
    {
        if (null == descriptionText || null == additionValueText)
        {
            return;
        }

        descriptionText.gameObject.SetActive(b);
        additionValueText.gameObject.SetActive(b);
    }

    /// <summary>
    /// Update the card amount text.
    /// </summary>
    void UpdateAmountText()
    {
        amountLabel.gameObject.SetActive(true);

        if (cardData.type == CardsData.CardType.Gem)
        {
            // The label reads "x" followed by Amount, e.g. Amount 3 shows "x3".
            amountLabel.text = "x" + cardData.Amount.ToString();
        }
        else
        {
            amountLabel.text = "x" + cardData.Amount.ToString();
        }
    }
}
