using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps one instance across scene loads and passes the banner and interstitial calls on to the ad
/// network. directStart tells the next load to start the round at once.
/// </summary>
public class AdController : MonoBehaviour {

    public static AdController INSTANCE;
    public bool directStart;

    void Awake()
    {
        // The copy that comes with a reloaded scene gives way to the kept one.
        if (INSTANCE != null)
        {
            Destroy(gameObject);
            return;
        }

        INSTANCE = this;
        DontDestroyOnLoad(gameObject);
        ReloadInter();
    }

    public void ShowBanner()
    {
        AdNetwork.ShowBanner();
    }

    public void HideBanner()
    {
        AdNetwork.HideBanner();
    }

    public void PlayIntersticial()
    {
        // Only a loaded interstitial is shown.
        if (AdNetwork.interstitialLoaded)
            AdNetwork.ShowInterstitial();
    }

    public void ReloadInter()
    {
        AdNetwork.LoadInterstitial();
    }

    // Written through INSTANCE, since the scene's own reference may be the copy that gave way.
    public void Replay()
    {
        INSTANCE.directStart = true;
        SceneManager.LoadScene(0);
    }

    public void ReloadGame()
    {
        INSTANCE.directStart = false;
        SceneManager.LoadScene(0);
    }
}
