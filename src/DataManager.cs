/*
 * Singleton holding the shared upgrade and card data references.
 */
using UnityEngine;

public class DataManager : DLSingleton<DataManager>
{
    public UpgradeData UpgradeData;
    public CardsData CardsData;
}
