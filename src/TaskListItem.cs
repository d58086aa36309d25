using UnityEngine;
using UnityEngine.UI;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using brivario.achievement;

/// <summary>
/// A view-only row; the task reference is assigned by whoever builds the list.
/// </summary>
public class TaskListItem : MonoBehaviour
{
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

    // 本条数据的引用
    public Task task;

    public Text buttonText; 
   
    // Start is called before the first frame update
    void Start()
    {
        
    }

 
}
