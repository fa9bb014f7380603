/*
 * Keeps a single save model for a file in the persistent data path, created in Awake, loaded in
 * Start, and saved when the global quit event fires.
 */
using UnityEngine;

public class SaveManagerMobile : MonoBehaviour
{
    public static SaveManagerMobile instance { get; private set; }

    public SaveModelMobile currentSave { get; set; }

    public bool autoSave = true;

    public float autoSaveDuration = 5f;

    private void Awake()
    {
        instance = this;
        currentSave = new SaveModelMobile(Application.persistentDataPath + "/0.sav");
    }

    private void Start() {
        // Runs after this object's Awake, so currentSave already exists.
        currentSave.Load();
        GlobalObjectsController.OnApplicationQuitEvent += GlobalObjectsController_OnApplicationQuitEvent;
    }

    void GlobalObjectsController_OnApplicationQuitEvent()
    {
        currentSave.Save();
    }
}
