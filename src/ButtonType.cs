/*
 * Payment button kinds with explicit values zero through three.
 */
using UnityEngine;

public enum ButtonType
{
	TELCO = 0,
	FREECHARGE = 1,
	PAYTM = 2,
	PLAY_STORE = 3
}
