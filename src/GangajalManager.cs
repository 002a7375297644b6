using UnityEngine;


[System.Serializable] 
public class ReviewPopUpItems {

    public string _Text;
   
    public Sprite _Image;

}

/// <summary>
/// Static methods all go through the single instance set in Awake, so calling them before Awake
/// runs has no instance to read the starting amount or handlers from.
/// </summary>
public class GangajalManager : MonoBehaviour
{

    public GangajalIncreased _GangajalIncreasedHandlers;

    private static GangajalManager _Instance;

    public int _InitialGangajalToNewUser;

    static string TOTAL_GANGAJAL_COUNT_KEY = "TotalGangajal";


	void Start () {

    }

    void Awake()
    {
        _Instance = this;
    }

    /// <summary>
    /// Gets the total number of gangajal the user has
    /// </summary>
    public static int GetTotalGangajal()
    {
        // The first read seeds the starting amount and saves it, so a new player gets it only
        // once.
        if (!ZPlayerPrefs.HasKey(TOTAL_GANGAJAL_COUNT_KEY))
        {
            ZPlayerPrefs.SetInt(TOTAL_GANGAJAL_COUNT_KEY, _Instance._InitialGangajalToNewUser);
            PlayerPrefs.Save();
        }
        return ZPlayerPrefs.GetInt(TOTAL_GANGAJAL_COUNT_KEY);
    }

    /// <summary>
    /// Call this when new gangajal is added 
    /// </summary>
    public static void AddGangajal(int amount)
    {
        // Adds to the stored total rather than a cached value, so other writes to the key are
        // included.
        int totalGangajalCount = amount + GetTotalGangajal();
        ZPlayerPrefs.SetInt(TOTAL_GANGAJAL_COUNT_KEY, totalGangajalCount);
        PlayerPrefs.Save();

        if(_Instance._GangajalIncreasedHandlers != null)
        {
            _Instance._GangajalIncreasedHandlers();
        }        
    }

    /// <summary>
    /// Call this to consume gangajal(Can be any amount)
    /// </summary>
    public static bool ConsumeGangajal(int amount)
    {
        int totalGangajalCount = GetTotalGangajal();        
        // Spends only when the balance covers the cost; with 10 stored, 10 succeeds leaving 0, and
        // 11 fails with nothing changed.
        if(amount <= totalGangajalCount)               
        {
            totalGangajalCount -= amount;
            ZPlayerPrefs.SetInt(TOTAL_GANGAJAL_COUNT_KEY, totalGangajalCount);
            PlayerPrefs.Save();

            // Listeners are told about spends too, not only increases.
            if (_Instance._GangajalIncreasedHandlers != null)
            {
                _Instance._GangajalIncreasedHandlers();
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Call this if you just want to check if user has enough gangajal. Will not consume gangajal
    /// </summary>
    public static bool HaveEnoughGanagajal(int amount)
    {        
        int totalGangajalCount = GetTotalGangajal();
        if (amount <= totalGangajalCount)                    
            return true;
        return false;
    }

    public delegate void GangajalIncreased();
}
