/*
 * Loading page that loads a scene once it has finished opening. Callers set the scene with
 * SetSceneToLoadType before Open. SetDoNotLoadOnOpen(true) turns it into a plain screen that
 * neither stops the music nor loads anything until the next SetSceneToLoadType clears the flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

#region DisallowMultipleComponent, AddComponentMenu

[DisallowMultipleComponent]
[AddComponentMenu("Pages/PageLoadingHandlers")]

#endregion

public class PageLoadingHandlers : UIPage
{
    private SceneType sceneType = SceneType.None;
    private bool doNotLoadOnOpen;
    private bool loadLevelInTutorialMode;

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        base.Init(pageType, pageChildPopupPages);

        Logger.SetKeyValue("Scene", SceneType.Menu.ToString());

        // Loads only when the page is not suppressed. It resets event subscriptions and the shared
        // volume and pitch slots, and falls back to Level with an error if no scene was set. It
        // casts the scene type to a build index, then sets sceneType back to None, so each load
        // needs a fresh SetSceneToLoadType.
        dOnOpened = () =>
        {
            if (doNotLoadOnOpen == false)
            {
                EventRelay.ResetEvents();
                SharedManager.ResetVolumeScaleSlots(false);
                SharedManager.ResetPitchScaleSlots(true);

                if (sceneType == SceneType.None)
                {
                    Logger.LogError("SceneType to load not set before opening loading page", this);
                    sceneType = SceneType.Level;
                }

                // Stored on the profile before the load so that the loaded scene can read it.
                PlayerProfile.LevelStartedInTutorialMode = loadLevelInTutorialMode;

                SceneManager.LoadScene((int)sceneType);
                string sceneTypeStr = sceneType.ToString();
                Logger.SetKeyValue("Scene", sceneTypeStr);
                Logger.LogImportant(false, "Scene load finished: " + sceneTypeStr, this);

                sceneType = SceneType.None;
            }
        };
    }

    public override void Open(UIPage previousPage, bool immidiate = false)
    {
        if (doNotLoadOnOpen == false)
        {
            SharedManager.ToggleMusic(false);
        }

        base.Open(previousPage, immidiate);
    }

    public void SetSceneToLoadType(SceneType sceneType, bool loadLevelInTutorialMode)
    {
        this.sceneType = sceneType;
        // Setting a scene always turns loading on open back on.
        doNotLoadOnOpen = false;
        this.loadLevelInTutorialMode = loadLevelInTutorialMode;
    }

    public void SetDoNotLoadOnOpen(bool enabled)
    {
        doNotLoadOnOpen = enabled;
    }
}
