/*
 * Reports named events to an advertising postback endpoint keyed by the device's advertising
 * identifier, through one persistent component that Inst finds or creates and Awake deduplicates.
 * The first PostAdvertisingIDStuff call runs Init, which reads the release flag and, if it is
 * enabled, requests the identifier asynchronously. Until that callback stores a usable ID, events
 * are only logged and never sent.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class InfluenceMedia : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every copy. It stays empty until the async callback supplies a
    /// non-empty ID with tracking enabled.
    /// </summary>
    public static string AdvertisingId = string.Empty;

    private static InfluenceMedia instance;

    private bool _isInit;
    private bool useInfluenceMedia;


    void Awake()
    {
        InfluenceMedia other = GameObject.FindObjectOfType<InfluenceMedia>();
        if (other != this)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    private void Init()
    {
        // This is set before the flag check, so a build with the flag disabled does not rerun Init
        // on later posts.
        _isInit = true;

        if (ReleaseConfig.UseInfluenceMedia)
        {
            useInfluenceMedia = true;
        }
        else
        {
            useInfluenceMedia = false;
            return;
        }

        Debug.Log("Influence Media Init()");

        Application.RequestAdvertisingIdentifierAsync(
            delegate (string advertisingId, bool trackingEnabled, string error)
            {
                Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);

                // A missing ID or disabled tracking leaves AdvertisingId empty, which makes later
                // posts stop after logging.
                if (trackingEnabled && advertisingId != string.Empty)
                {
                    AdvertisingId = advertisingId;
                }
            }
        );
    }

    public static InfluenceMedia Inst()
    {
        if (instance == null)
        { 
            // Get stuff
            instance = GameObject.FindObjectOfType<InfluenceMedia>();

            if (instance == null)
            {
                GameObject go = new GameObject("StreamingAssetLoader");
                instance = go.AddComponent<InfluenceMedia>();
            }
        }

        return instance;
    }

    public void PostAdvertisingIDStuff(string eventName)
    {
        if (!_isInit)
        {
            Init();
        }

        if (!useInfluenceMedia)
        {
            return;
        }

        string url = "http://engage-postbacks.influencemobile.com/api/v1/postbacks/global?network_id=YOUR_NETWORK_ID&offer_id=";

        url += Application.identifier;

        if(ReleaseConfig.IsIos)
        {
            url += ".ios";
        }

        url += "&advertising_id=";
        url += AdvertisingId;

        //only for testing (or from a "Debug Options" Screen)
        if (AdvertisingId == string.Empty)
        {
            // With no ID the logged URL carries test_ad_id, but the return below stops the
            // request.
            url += "test_ad_id";

        }

        url += "&event=";
        url += eventName;

        Debug.Log("<color=blue>InfluenceMedia: </color>" + url);

        if (AdvertisingId == string.Empty)
        {
            return;
        }

        instance.StartCoroutine(instance.PostAdvertisingIDStuff_CR(url));

    }

    /// <summary>
    /// Sends a GET, waits for it to finish, then disposes it without checking the response.
    /// </summary>
    private IEnumerator PostAdvertisingIDStuff_CR(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
        }
    }
}
