/*
 * NumberOfTypes comes last, so its value is the count of the values before it, NONE included.
 */
using UnityEngine;
public enum PlayableCharacters
{
	NONE, BARFILA_BHEEM, SWEET_CHUTKI, APNA_BHEEM, RAJA_BHEEM, RANI_CHUTKI, SHANDAAR_RAJU, NumberOfTypes
}
