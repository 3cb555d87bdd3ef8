// What the Unity scene would hold, built in code: the camera, MainGame with ReckonTime, the Level
// parent and the effect pool.
using PathologicalGames;
using UnityEngine;

public static class GameScene
{
    public static void Build()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographic = true;
        camera.transform.position = new Vector3(0, 0, -10);

        GameObject plan = new GameObject("plan");
        GameObject main = new GameObject("MainGame");
        MainGame mainGame = main.AddComponent<MainGame>();
        mainGame.plan = plan.transform;
        mainGame.isEditor = false;
        main.AddComponent<ReckonTime>();

        new GameObject("Level");
        new GameObject("pool").AddComponent<SpawnPool>().poolName = "pool";
    }
}
