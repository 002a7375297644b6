/*
 * Selectable characters with explicit ids, grouped by family rather than numeric order, so values
 * jump around; for example CHRISTMAS_BHEEM is seven and SWEET_CHUTKI is two.
 */
using UnityEngine;
public enum PlayableCharacter
{
    NONE = 0,
    
    //Bheem
    BARFILA_BHEEM = 1,      
    CHRISTMAS_BHEEM = 7,
	TRON_BHEEM = 19,
	APNA_BHEEM = 3,
	RAJA_BHEEM = 4,
    
    //Chutki
    SWEET_CHUTKI = 2,
	RANI_CHUTKI = 5,
    WONDER_CHUTKI = 21,
    
    //Raju
    SHANDAAR_RAJU = 6, 
    JAGGU = 8,         
    
    //Swamiji
    SWAMIJI = 9,

    //Bobble
    BOBBLE = 10,

    //Extras
    SHAKTIMAN = 11,
    SALMAN = 12,
    RAJNI = 13,
    AMITABH = 14,
    SRK = 15,
    SUNNY = 16,
    KATRINA = 17,
    DEEPIKA = 18, 
    DANCER = 20,
    KALIA = 22,
    SANIA = 23,
    NEHWAL = 24,
    MARY = 25,
    SACHIN = 26,
    BOLT = 27,
    DHONI = 28,
    MESSI = 29,

    /// <summary>
    /// Values one to twenty-nine each appear exactly once, and thirty is one past MESSI.
    /// </summary>
    NumberOfTypes = 30
}
