/*
 * Submits a feedback entry as a form POST to a fixed endpoint, through a single persistent
 * component. The entry holds a state, an optional comment and email, and the app identifier and
 * version. Inst finds the component or creates it, and Awake destroys duplicates and keeps the
 * survivor across scene loads. Send gathers the app fields and starts the Post coroutine, which
 * builds the form and waits on the request without reading the response.
 */
using UnityEngine;
using System.Collections;

public class GoogleForms : MonoBehaviour
{
    private static GoogleForms instance;

    private string BASE_URL = "https://docs.google.com/forms/d/e/YOUR_FORM_ID/formResponse";

    void Awake()
    {
        GoogleForms other = GameObject.FindObjectOfType<GoogleForms>();

        // Any copy other than the one FindObjectOfType returns destroys itself, so only one
        // survives.
        if (other != this)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    public static GoogleForms Inst()
    {
        if (instance == null)
        {
            // Get stuff
            instance = GameObject.FindObjectOfType<GoogleForms>();

            if (instance == null)
            {
                GameObject go = new GameObject("GoogleForms");
                instance = go.AddComponent<GoogleForms>();
            }
        }

        return instance;
    }

    private IEnumerator Post(string _email , string _name , string _version , string _state , string _comment)
    {

        WWWForm form = new WWWForm();

        form.AddField("entry.485443144" , _email);
        form.AddField("entry.800237440" , _name);
        form.AddField("entry.789024028" , _version);
        form.AddField("entry.1245514869" , _comment);
        form.AddField("entry.994253588" , _state);

        byte[] rawData = form.data;

        WWW www = new WWW(BASE_URL , rawData);

        yield return www;
    }

    public void Send(string a_state, string a_comment = "" , string a_email = "")
    {
        string name = ReleaseConfig.AppIdentifier;
        string version = Application.version;

        StartCoroutine(Post(a_email , name , version , a_state , a_comment));
    }
}
