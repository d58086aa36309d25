// The level scene that Unity would load additively as scene 1: the tagged points, the board cells
// and the floor that the game looks up. The enemies walk between the two rows of turret cells, as
// turrets fire only at what passes within a few units in front of them; the top-down camera of the
// boot scene sees the whole board.
using UnityEngine;
using UnityEngine.SceneManagement;

static class LevelScene
{
    public const float CellSpacing = 3f;
    public static readonly Vector3 EnemyStart = new Vector3(-12, 0, 0.5f);
    public static readonly Vector3 EnemyEnd = new Vector3(12, 0, 0.5f);

    public static Scene Load(int code)
    {
        Scene scene = SceneManager.CreateScene("Level_" + code);
        Scene previous = SceneManager.GetActiveScene();
        SceneManager.SetActiveScene(scene);

        GameObject map = Make.Inactive(Make.Obj("map", null, typeof(MeshRenderer)));
        Make.Obj("Floor", map.transform, new Vector3(0, -0.5f, 0), typeof(BoxCollider)).layer = LayerMask.NameToLayer(GameSettings.LAYER_FLOOR);
        map.transform.Find("Floor").GetComponent<BoxCollider>().size = new Vector3(80, 1, 80);
        map.SetActive(true);

        Tagged("EnemyStartPoint", GameSettings.TAG_ENEMY_START_POINT, EnemyStart);
        Tagged("EnemyEndPoint", GameSettings.TAG_ENEMY_END_POINT, EnemyEnd);
        Tagged("EnemysContainer", GameSettings.TAG_ENEMY_CONTAINER, Vector3.zero);
        Tagged("MeggePlaneCenterPoint", GameSettings.TAG_MERGE_PLANE_CENTER_POINT, new Vector3(0, 0, -9.5f));

        // 16 merge cells in a 4 x 4 grid in front of the camera's lower half.
        GameObject merge = Tagged("ContainerOnMerge", GameSettings.TAG_CONTAINER_ON_MERGE, Vector3.zero);
        for (int i = 0; i < 16; i++)
            Make.Obj("Merge_" + i, merge.transform, new Vector3(-4.5f + (i % 4) * CellSpacing, 0, -14f + (i / 4) * CellSpacing));

        // 12 turret cells in two rows of six, unlocked from the centre out.
        float[] columns = { -1.5f, 1.5f, -4.5f, 4.5f, -7.5f, 7.5f };
        GameObject turret = Tagged("ContainerOnTurret", GameSettings.TAG_CONTAINER_ON_TURRET, Vector3.zero);
        for (int i = 0; i < 12; i++)
            Make.Obj("Turret_" + i, turret.transform, new Vector3(columns[i % 6], 0, i < 6 ? 2f : -1f));

        Tagged("ContainerOnAshcan", GameSettings.TAG_CONTAINER_ON_ASHCAN, new Vector3(8.5f, 0, -12f));

        SceneManager.SetActiveScene(previous);
        return scene;
    }

    static GameObject Tagged(string name, string tag, Vector3 position)
    {
        GameObject go = Make.Obj(name, null, position);
        go.tag = tag;
        return go;
    }
}
