/*
 * Drives the look of one daily-reward slot: its glow, check mark, lock state and a coupon button
 * that can be hidden, or shown but disabled with a grey tint. Awake keeps the coupon's starting
 * tint so it can be restored.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardInfo : MonoBehaviour {

	public Image _BgFrame;
	public Image _BgFrameGreen;
	public Image _BgGlow;
	public Image _Lock;
	public Image _Check;
	public Image _Pic;

	public PlayableCharacter _Character;
	public UnlockReward _UnlockReward;
	public string _TextDescription;

	public Button _Coupon;
	public string _CouponURL;
	public string _CouponName;

	public Text _CharacterName;

	bool _Locked = false;

	Color _InitTint;
	Color _GrayScaleTint;

	void Awake()
	{
		_InitTint = _Coupon.image.color;
		_GrayScaleTint = Color.grey;
	}

	public void EnableGlow(bool state)
	{
		_BgGlow.enabled = state;
	}

	public void EnableCheck(bool state)
	{
		_Check.enabled = state;
	}

	public void SetLocked(bool state)
	{
		_Lock.enabled = state;
		// Only one frame is active at a time: the plain frame while locked, the green frame
		// otherwise.
		_BgFrame.gameObject.SetActive(state);
		_BgFrameGreen.gameObject.SetActive(!state);
		_Locked = state;
	}

	public bool IsLocked()
	{
		return _Locked;
	}

	public void ShowCoupon(bool state)
	{
		_Coupon.gameObject.SetActive(state);
	}

	public void EnableCoupon(bool state)
	{
		// Turning off the Button component blocks clicks but keeps it visible; the grey tint marks
		// it as unavailable.
		_Coupon.enabled = state;
		DesaturateCoupon(!state);
	}

	void DesaturateCoupon(bool state)
	{
		if (state)
		{
			_Coupon.image.color = _GrayScaleTint;
		}else
		{
			_Coupon.image.color = _InitTint;
		}
	}
}
