/*
 * Stores the bobble id, image path and gender in ZPlayerPrefs under fixed keys, with a
 * PlayerPrefs.Save after each write. The getters return null for a missing id or path, and
 * "female" for a missing gender. A configured bobble means only that an id was stored.
 */
using UnityEngine;

public class BobbleHeadManager : MonoBehaviour
{
    private static string GENDER = "GENDER_OF_BOBBLE";
    private static string BOBBLE_ID = "BOBBLE_ID_FOR_BOBBLE";
    private static string BOBBLE_PATH = "BOBBLE_PATH_FOR_BOBBLE";

    public static void SetBobbleID(string bobbleId)
    {
        ZPlayerPrefs.SetString(BOBBLE_ID, bobbleId);
        PlayerPrefs.Save ();
    }

	public static void SetBobblePath(string bobblePath)
	{
        ZPlayerPrefs.SetString(BOBBLE_PATH, bobblePath);
        PlayerPrefs.Save ();
        // Makes every registered BobbleHeadReplacer reload the image at the new path.
        BobbleHeadReplacer.HeadReplaced();
	}

    public static string GetBobbleID()
    {
        if (ZPlayerPrefs.HasKey(BOBBLE_ID) == true)
        {
            return ZPlayerPrefs.GetString(BOBBLE_ID);
        }
        else
        {
            return null;
        }
    }

    public static bool IsBobbleConfigured()
    {
        return GetBobbleID() != null;
    }

    public static string GetBobblePath()
    {
		if (ZPlayerPrefs.HasKey(BOBBLE_PATH) == true)
		{
            return ZPlayerPrefs.GetString(BOBBLE_PATH);
		}
		else
		{
			return null;
		}
    }

    public static void SetGender(string gender)
    {
        ZPlayerPrefs.SetString(GENDER, gender);
        PlayerPrefs.Save();
    }

    public static string GetGender()
    {
        if (ZPlayerPrefs.HasKey(GENDER) == true)
        {
            return ZPlayerPrefs.GetString(GENDER);
        }
        else
        {
            // Only the exact string "male" picks the male prefab in BobblePrefabChooser, so this
            // fallback and any other value both give the female one.
            return "female";
        }
    }

}
