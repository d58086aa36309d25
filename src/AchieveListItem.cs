using UnityEngine;
using UnityEngine.UI;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using brivario.achievement;

/// <summary>
/// A view-only row; the achievement reference is not serialized and must be assigned at runtime
/// before the row is used.
/// </summary>
public class AchieveListItem : MonoBehaviour
{
    // 数据ID
    [System.NonSerialized]
    public Achievement achievement;

    // 进度条
    public EnergyBar progressBar;

    // 金币固定奖励
    public GameObject coinBonusView;

    // 钻石固定奖励
    public GameObject gemBonusView; 

    // 按钮
    public Button rewardButton;

    // 进度文本
    public Text valueLabel;

    // 条目文本
    public Text descLabel;
    
    // Start is called before the first frame update
    void Start()
    {
      
    }
}
