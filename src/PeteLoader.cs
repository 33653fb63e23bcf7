/*
 * Swaps the generated level for level 25 and back again, keeping certain objects alive while
 * levels are unloaded. StartLoadPete covers the swap in with a loading screen, locks the player
 * and rebuilds. FinishPete clears leftovers, rebuilds level 0 and re-enables the hub. Objects on
 * LevelGenManager's whitelist, and anything inside the root BoxCollider's bounds, are kept during
 * unloading. Handlers hooked to DoneGenerating unsubscribe themselves, so each runs once per
 * build.
 */
using UnityEngine;

public class PeteLoader : MonoBehaviour
{
    /// <summary>
    /// Reassigned in every OnEnable, so the most recently enabled loader wins.
    /// </summary>
    public static PeteLoader TheLoader;
    public bool loadedPete;
    public bool unloadedPete;

    public GameObject LoadingScreen;
    protected GameObject _loadingScreen;

    public GameObject MutatorScreen;

    /// <summary>
    /// Static, so every loader shares one teleporter, found by name only while it is still unset.
    /// </summary>
    protected static GameObject Teleporter;

    void OnEnable()
    {
        TheLoader = this;
        if (Teleporter == null)
            Teleporter = GameObject.Find("Teleporter Trigger");
    }

    public void StartLoadPete()
    {
        MusicController.TheMusicController.Stop();

        loadedPete = true;
        _loadingScreen = Instantiate(LoadingScreen) as GameObject;
        LevelGenManager.AddToWhiteList(_loadingScreen);
        LevelGenManager.AddToWhiteList(Teleporter);
        Teleporter.SetActive(false);

        LevelGenManager gen = LevelGenManager.TheLevelGenManager;

        // Any generation in progress is stopped before the level is unloaded and rebuilt.
        if (gen.isGenerating)
            gen.ForceStopLevelGen();

        LevelGenManager.ForceStayWhenUnloadingBounds = transform.root.GetComponent<BoxCollider>().bounds;
        LevelGenManager.TheLevelGenManager.UnloadLevel();

        LevelGenManager.CurrentLevel = 25;
        gen.BuildNextLevel();

        // RemoveLoadScreen removes itself from DoneGenerating when it runs, so the loading screen
        // is torn down once.
        gen.DoneGenerating += RemoveLoadScreen;

        StrafeMan_Controller.playerComponent.LockPlayer();

        // The hub stays whitelisted until the level-0 rebuild started in FinishPete completes.
        LevelGenManager.AddToWhiteList(LevelGenManager.TheLevelGenManager.Hub);
    }

    public void FinishPete()
    {
        unloadedPete = true;

        LevelGenManager.ForceStayWhenUnloadingBounds = transform.root.GetComponent<BoxCollider>().bounds;
        // Only the LevelNode1 components are destroyed, not their GameObjects.
        LevelNode1[] remains = FindObjectsOfType<LevelNode1>();
        foreach (LevelNode1 node in remains)
        {
            if (node != null)
                Destroy(node);
        }

        GameObject pizza = null;
        // DestroyImmediate matters here: plain Destroy is deferred to the end of the frame, so
        // Find would keep returning the same object and the loop would never end.
        while((pizza = GameObject.Find("Exit Pizza (1)")) != null)
        {
            DestroyImmediate(pizza);
        }

        LevelGenManager.TheLevelGenManager.UnloadLevelForTeleport(false);
        // The level index is reset to 0 and the first geometry generator is reset before building,
        // so the next build starts from the beginning.
        LevelGenManager.CurrentLevel = 0;
        LevelGenManager.TheLevelGenManager.GeoGenerator[0].Reset();
        LevelGenManager.TheLevelGenManager.BuildNextLevel();
        LevelGenManager.TheLevelGenManager.DoneGenerating += RemoveHubFromWhtielist;

        ReEnableGame();

        StrafeMan_Controller.playerComponent.UnlockPlayer();

        Teleporter.SetActive(true);
        LevelGenManager.RemoveFromWhiteList(Teleporter);

        FindSceneObjectIncludingInactive("Directional Light").SetActive(true);
    }

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive objects and assets. Checking
    /// scene.IsValid keeps only objects that live in a loaded scene. Returns null if nothing
    /// matches.
    /// </summary>
    private static GameObject FindSceneObjectIncludingInactive(string objectName)
    {
        foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>())
        {
            if (go.name == objectName && go.scene.IsValid())
                return go;
        }
        return null;
    }

    protected void RemoveLoadScreen()
    {
        PizzaManController.ThePizzaMan.PlayTrack(1);

        LevelGenManager.TheLevelGenManager.DoneGenerating -= RemoveLoadScreen;
        LevelGenManager.RemoveFromWhiteList(_loadingScreen);
        Destroy(_loadingScreen);
    }

    void RemoveHubFromWhtielist()
    {
        LevelGenManager.TheLevelGenManager.DoneGenerating -= RemoveHubFromWhtielist;
        LevelGenManager.RemoveFromWhiteList(LevelGenManager.TheLevelGenManager.Hub);
    }

    /// <summary>
    /// Restores the hub after level 25. It switches the lighting, turns renderers and lights back
    /// on, swaps the perk monitor for the mutator screen, shows the player and HUD, removes the
    /// pizza-man objects and resets the time scale.
    /// </summary>
    protected void ReEnableGame()
    {
        //enable the level
        Renderer[] renderers = LevelGenManager.TheLevelGenManager.Hub.GetComponentsInChildren<Renderer>(true);

        LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.IcarusRenderSettings, 0);

        foreach (Renderer renderder in renderers)
        {

            pb_Entity PBentity = renderder.GetComponent<pb_Entity>();
            // ProBuilder trigger and collider entities stay invisible, and objects with a
            // SectrSpawner are left as they are.
            if (PBentity != null && (PBentity.entityType == ProBuilder2.Common.EntityType.Trigger || PBentity.entityType == ProBuilder2.Common.EntityType.Collider))
                continue;

            if (renderder.GetComponent<SectrSpawner>() == null)
                renderder.enabled = true;
            
        }

        Light[] lights = LevelGenManager.TheLevelGenManager.Hub.GetComponentsInChildren<Light>(true);
        foreach (Light l in lights)
        {
            l.enabled = true;
        }

        GameObject oldRadar = GameObject.Find("perk monitor");
        GameObject newRadar = Instantiate(MutatorScreen) as GameObject;
        // The new screen copies the old monitor's parent, position, rotation and scale, and then
        // the old monitor is hidden.
        newRadar.transform.parent = oldRadar.transform.parent;
        newRadar.transform.position = oldRadar.transform.position;
        newRadar.transform.rotation = oldRadar.transform.rotation;
        newRadar.transform.localScale = oldRadar.transform.localScale;
        oldRadar.SetActive(false);

        LightingSceneAdjuster.TheLightingSceneAdjuster.RemoveCurrentDirectional();

        StrafeMan_Controller.playerGameObject.SetActive(true);
        StrafeMan_Controller.playerComponent.HudGameObject.SetActive(true);

        if (PizzaManController.ThePizzaMan != null)
        {
            Destroy(PizzaManController.ThePizzaMan.HUD.gameObject);
            Destroy(PizzaManController.ThePizzaMan.gameObject);
        }

        // Resets the time scale to 1, so normal-speed play resumes whatever value it had before.
        Time.timeScale = 1;
    }


}
