/*
 * Holds the string identifiers of ten achievements as compile-time constants.
 */
using UnityEngine;

public static class GooglePlayGamesConstants
{
	/// <summary>
	/// Because these are const, any assembly that uses one copies its string in at compile time and
	/// must be rebuilt if the value changes.
	/// </summary>
	public const string achievement_yo = "ACHIEVEMENT_ID_YO";
	public const string achievement_hum = "ACHIEVEMENT_ID_HUM";
	public const string achievement_hero = "ACHIEVEMENT_ID_HERO";
	public const string achievement_kem_cho = "ACHIEVEMENT_ID_KEM_CHO";
	public const string achievement_sannata = "ACHIEVEMENT_ID_SANNATA";
	public const string achievement_babu = "ACHIEVEMENT_ID_BABU";
	public const string achievement_pappu = "ACHIEVEMENT_ID_PAPPU";
	public const string achievement_rang_de = "ACHIEVEMENT_ID_RANG_DE";
	public const string achievement_all_is_well = "ACHIEVEMENT_ID_ALL_IS_WELL";
	public const string achievement_kai_po_che = "ACHIEVEMENT_ID_KAI_PO_CHE";
}
