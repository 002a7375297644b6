/*
 * Configures one poke store panel in one of several layouts: a priced entry, a video entry, a
 * coming-soon slot, or one of two tutorial variants. Every Initialize method first calls HideAll
 * and then turns on only the children its own layout needs. HideAll switches off the optional
 * children, restores the purple background, re-enables the Button and sets the icon material's
 * _EffectAmount to 0, so those settings from an earlier layout do not carry over.
 */
using PelviVex.Core.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AddaPokeStorePanel : UIControl
{
    [SerializeField] private GameObject _BtnNotesEnabled;
    [SerializeField] private GameObject _BtnNotesDisabled;

    [SerializeField] private GameObject _ImgNotesIcon;
    [SerializeField] private Image _ImgPanelBackground;
    [SerializeField] private GameObject _BtnVideo;

    [SerializeField] private Color _GrayColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    [SerializeField] private Color _PurpleColor = new Color(0.533f, 0.357f, 0.812f, 1f);

    [SerializeField] private Text _TxtPokeCost;
    [SerializeField] private Image _ImgPokeIcon;
    [SerializeField] private Text _TxtPokeName;
    /// <summary>
    /// Composite format string that takes the cost, or the word "Free", as item {0}; for example,
    /// if the pattern were "x{0}", a cost of 50 would show "x50".
    /// </summary>
    [SerializeField] private string _PokeCostText;
    [SerializeField] private Text _TxtComingSoon;
    [SerializeField] public GameObject _ImgHighlight;
    


    /// <summary>
    /// The disabled flag only chooses which of the two notes buttons is shown; name, cost and notes
    /// icon are shown either way.
    /// </summary>
    public void Initialize(Sprite img, string name,int cost,bool disabled=false)
    {
        HideAll();
        if (disabled)
            _BtnNotesDisabled.SetActive(true);
        else
            _BtnNotesEnabled.SetActive(true);
        
        _ImgPokeIcon.sprite = img;
        
        
        _TxtPokeName.gameObject.SetActive(true);
        _TxtPokeName.text = name;
        
        
        _TxtPokeCost.gameObject.SetActive(true);
        _TxtPokeCost.text = string.Format(_PokeCostText, cost);


        _ImgNotesIcon.gameObject.SetActive(true);


    }

    public void InitializeForVideo(Sprite img, string name)
    {
        HideAll();

        
        _ImgPokeIcon.sprite = img;
        _TxtPokeName.gameObject.SetActive(true);
        _TxtPokeName.text = name;

        _BtnVideo.SetActive(true);
    }


    public void InitializeForComingSoon(Sprite img)
    {

        HideAll();

        _TxtComingSoon.gameObject.SetActive(true);

        
        
    }
    
    public void InitializeForComingSoonTutorial(Sprite img)
    {

        HideAll();

        _TxtComingSoon.gameObject.SetActive(true);
        _ImgPanelBackground.color = _GrayColor;
        
        // Only HideAll sets interactable back to true, so the next Initialize call makes the panel
        // clickable again.
        GetComponent<Button>().interactable = false;

    }
    public void InitializeForTutorial(Sprite img, string name, int cost, GameObject highlight)
    {
        HideAll();
        _BtnNotesEnabled.SetActive(true);
        // The highlight is first moved to the icon's world position and then reparented. SetParent
        // keeps world position by default, so the highlight stays over the icon.
        highlight.transform.position = _ImgPokeIcon.transform.position;
        
       highlight.transform.SetParent(gameObject.transform);
        // Taking the icon's sibling index pushes the icon one slot later, so the highlight is
        // drawn beneath the icon.
        highlight.transform.SetSiblingIndex(_ImgPokeIcon.transform.GetSiblingIndex());

        _ImgPokeIcon.sprite = img;
        _TxtPokeName.gameObject.SetActive(true);
        _TxtPokeName.text = name;
        _TxtPokeCost.gameObject.SetActive(true);
        // A cost of 0 is shown as "Free"; any other cost is formatted as its number.
        if (cost == 0)
        {
            _TxtPokeCost.text = string.Format(_PokeCostText,"Free");
        }
        else
        {
            _TxtPokeCost.text = string.Format(_PokeCostText, cost.ToString());
        }
        
    }
     public void InitializeRestForTutorial(Sprite Img, string name, int cost)
    {
        HideAll();
        _BtnNotesDisabled.SetActive(true);

        _ImgPokeIcon.sprite = Img;
        // The icon gets its own copy of the material, so the _EffectAmount change stays on this
        // icon. Later HideAll calls write to this copy.
        _ImgPokeIcon.material = Instantiate(_ImgPokeIcon.material);
        _ImgPokeIcon.material.SetFloat("_EffectAmount", 1);
        _ImgPanelBackground.color = _GrayColor;
        _TxtPokeName.gameObject.SetActive(true);
        _TxtPokeName.text = name;
        _TxtPokeCost.gameObject.SetActive(true);
        _TxtPokeCost.text = string.Format(_PokeCostText, cost);

        _ImgNotesIcon.gameObject.SetActive(true);

        GetComponent<Button>().interactable = false;


    }


    /// <summary>
    /// This runs first in every Initialize method. It does not touch the icon sprite or any
    /// highlight reparented by InitializeForTutorial.
    /// </summary>
    private void HideAll()
    {

        _TxtPokeName.gameObject.SetActive(false);
        _TxtPokeCost.gameObject.SetActive(false);
        _ImgNotesIcon.gameObject.SetActive(false);
        _TxtComingSoon.gameObject.SetActive(false);
        _BtnVideo.SetActive(false);
        _BtnNotesEnabled.SetActive(false);
        _ImgPanelBackground.color = _PurpleColor;
        _BtnNotesDisabled.SetActive(false);
        GetComponent<Button>().interactable = true;
        _ImgPokeIcon.material.SetFloat("_EffectAmount", 0);
    }
}
