/*
 * Shows a privacy policy panel behind a blocking mask at startup until the player has agreed. It
 * asks again when the app version is newer than the one stored at the last agreement. Agreement
 * and version are kept in PlayerPrefs.
 */
using UnityEngine;
using System.Linq;

public class PrivacyPolicyController : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one reachable here.
    /// </summary>
    public static PrivacyPolicyController instance;

    public GameObject privacy_obj;
    public GameObject mask_obj;


    void Awake()
    {
        instance = this;
    }

	// Use this for initialization
	void Start () {
		ClosePrivacyPanel();
		CloseMask();

		// -1 when nothing is stored; that differs from 1, so the panel opens.
		int privacy = PlayerPrefs.GetInt("PrivacyPolicy", -1);
		int result_version = PlayerPrefs.GetInt("result_version", 0);
        int version = VersionNumber();
        MyDebug.Log("privacy: " + privacy);
        MyDebug.Log("result_version: " + result_version);
        MyDebug.Log("version: " + version);





        if (privacy != 1)//同意済みか。
        {
            OpenMask();
            OpenPrivacyPanel();
            return;
        }
        else if (result_version < version)//バージョンアップ確認
        {
            // A stored version equal to or newer than the current one skips the check.
            VersionUpCheck(result_version, version);        
        }
	}

	public void OpenPrivacyPanel()
	{
        privacy_obj.SetActive(true);
	}

	public void ClosePrivacyPanel()
	{
        privacy_obj.SetActive(false);
	}

	public void OpenMask()
	{
		mask_obj.SetActive(true);
	}

	public void CloseMask()
	{
		mask_obj.SetActive(false);
	}

	public void ExitGame()
	{
		Application.Quit();
	}

    public void AceptPrivacy()
    {
        int version = VersionNumber();

		PlayerPrefs.SetInt ("PrivacyPolicy", 1);
        // Storing the current version lets later launches skip the panel until the version goes
        // up.
        PlayerPrefs.SetInt("result_version", version);
		PlayerPrefs.Save();
    }

    // Three digits for each part of the version string. For example, "1.2.3" becomes 1002003.
    private int VersionNumber()
    {
        // int.Parse throws on a non-numeric part. Strings with different part counts do not
        // compare in order: "1.2" gives 1002 while "1.0.0" gives 1000000.
        return SoundManager.Instance.AppVersionGet().Split('.').Aggregate(0, (v, part) => v * 1000 + int.Parse(part));
    }

    /// <summary>
    /// Asks for consent again when the stored version is older than the current one; otherwise
    /// stores the current version.
    /// </summary>
    public void VersionUpCheck(int result_version, int version)
    {

        // Start calls this only with an older stored version; the else branch runs only when a
        // caller passes one that is not older.
        if (result_version < version)
        {
            MyDebug.Log("VersionUpCheck true");

            OpenMask();
            OpenPrivacyPanel();
        }
        else
        {
            MyDebug.Log("VersionUpCheck false");
            PlayerPrefs.SetInt("result_version", version);
        }

        PlayerPrefs.Save();
       
    }
}
