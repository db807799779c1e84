/*
 * Plays the reveal of a reward box built from UI images. Configure or Start lazily finds the Box,
 * Halo, Light and CardSlot children and creates a monster card under the slot. Open then runs a
 * timed DOTween sequence: DoOpen squashes and swells the box, and when that finishes it calls
 * Opening. Opening swaps the box for the card and flashes the light and halo until each fades out
 * and OpeningComplete hides it. CompleteAnimation sets a shared flag that makes each later step
 * complete its tweens at once, so the reveal can be skipped.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script to control the components of the Double Up Mystery Box.
/// </summary>
public class MysteryBoxScript : MonoBehaviour
{
    /// <summary>
    /// Durations in seconds. The swell lasts tOpen after a tAnti squash, so Opening runs 0.15 s
    /// after DoOpen starts.
    /// </summary>
    private const float tOpen = 0.12f;
    private const float tAnti = 0.03f;
    private const float tOpeningLight = 0.1f;
    private const float tOpeningRing = 0.15f;
    private const float tOpeningCard = 0.2f;

    private bool _opened;
    /// <summary>
    /// Set by CompleteAnimation and never cleared. Once it is true, Open, DoOpen and Opening
    /// complete their tweens as soon as they create them.
    /// </summary>
    private bool _doComplete;

    private MenuMonsterCardScript _card;
    private GameObject _cardSlot;
    [SerializeField]
    private Sprite _rareSprite;
    [SerializeField]
    private Sprite _commonSprite;

    private Image _box;
    private Image _cardImage;
    private Image _halo;
    private Image _light;
    
    public MenuMonsterCardScript Card
    {
        get { return _card; }
    }

    public int invoker = 2;

    private void Start()
    {
        ResolveGameObjects();
        // The card stays hidden until Opening reactivates it through _cardImage, which sits on the
        // same game object.
        _card.gameObject.SetActive(false);
        _box.gameObject.SetActive(true);
    }

    /// <summary>
    /// Guarded by _box, so Configure or CompleteAnimation can run before Start and still find the
    /// children, and the card is created only once.
    /// </summary>
    void ResolveGameObjects()
    {
        if (_box == null)
        {
            _box = Utils.FindComponent<Image>(gameObject, "Box");
            _halo = Utils.FindComponent<Image>(gameObject, "Halo");
            _light = Utils.FindComponent<Image>(gameObject, "Light");
            _cardSlot = transform.FindChild("CardSlot").gameObject;
            _card = MenuMonsterCardScript.Instantiate(null, true, null, true);
            Utils.KeepSizeButChangeParent(_card.transform, _cardSlot.transform);
            _cardImage = _card.gameObject.GetComponent<Image>();
        }
    }

    public void Configure(PlayerMonster monster, bool rare)
    {
        ResolveGameObjects();
        _card.SetMonster(monster, false, false);
        _box.sprite = rare ? _rareSprite : _commonSprite;
    }

    //Main call to opening animation
    public void Open(float delay = 0)
    {
        if (!_opened)
        {
            // The flag keeps repeat calls from starting a second sequence.
            _opened = true;
            DOVirtual.DelayedCall(delay, DoOpen);
        }
        if (_doComplete)
        {
        DOTween.Complete(this);
        }
    }

    //Second part once box anticipation is over
    public void Opening()
    {
        SoundManager.instance.PlaySoundStop("Sound/SoundFX/monster_unveil", "stop");

        //Disable the box
        _box.gameObject.SetActive(false);

        //Set some stuff active
        _cardImage.gameObject.SetActive(true);
        _halo.gameObject.SetActive(true);
        _light.gameObject.SetActive(true);
        _light.rectTransform.localScale = new Vector3(5f,5f,1f);
        _halo.rectTransform.localScale = new Vector3(2f,2f,1f);
        _light.color = new Color(0.5f,0.5f,0.5f,1f);
        _halo.color = new Color(0.5f, 0.5f, 0.5f, 1f);

        //DoTweens
        GameObject tmpLightGO = _light.gameObject;
        // The light goes from grey at scale 5 to black at scale 2 in 0.1 s. The halo goes from
        // grey at scale 2 to black at scale 6 in 0.15 s. Each object is hidden when its own color
        // tween completes, and the callbacks capture local copies of the objects.
        _light.DOColor(new Color(0f,0f,0f),tOpeningLight).OnComplete(()=>{OpeningComplete(tmpLightGO);});
        _light.rectTransform.DOScale(new Vector3(2f,2f,1f),tOpeningLight);
        GameObject tmpHaloGO = _halo.gameObject;
        _halo.DOColor(new Color(0f, 0f, 0f), tOpeningRing).OnComplete(() => { OpeningComplete(tmpHaloGO); });
        _halo.rectTransform.DOScale(new Vector3(6f, 6f, 1f), tOpeningRing);


        //Complete animations
        if (_doComplete)
        {
            // When the reveal is skipped, completing these tweens runs their OnComplete callbacks,
            // so the light and halo are hidden right away.
            DOTween.Complete(_halo);
        }
        if (_doComplete)
        {
            DOTween.Complete(_light);
        }
        if (_doComplete)
        {
            DOTween.Complete(_light.rectTransform);
        }
        if (_doComplete)
        {
            DOTween.Complete(_halo.rectTransform);
        }
    }

    //Callback after the opening animation is finished
    public void OpeningComplete(GameObject target)
    {
        target.SetActive(false);
    }

    //First part, box anticipation
    public void DoOpen()
    {
        UIComponentManager.Instance.AddFading.FadeFromTo(new Color(0.3f,0.3f,0.3f,1), new Color(0.3f,0.3f,0f,0f), tOpeningLight);
        _box.rectTransform.localScale = new Vector3(1, 1, 1);
        _cardImage.rectTransform.localScale = new Vector3(0.8f, 0.8f, 1f);
        // Squashes to 0.8 over tAnti, then after the same delay swells to 1.5 over tOpen. Both
        // tweens target the box's RectTransform, so completing that target in the skip path ends
        // both and calls Opening immediately.
        _box.rectTransform.DOScale(new Vector3(0.8f, 0.8f, 1f), tAnti).SetEase(Ease.OutQuad);
        _box.rectTransform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), tOpen).SetDelay(tAnti).SetEase(Ease.InQuad).OnComplete(Opening);
        if (_doComplete)
        {
        DOTween.Complete(_box.rectTransform);
        }
    }

    public void CompleteAnimation()
    {
        ResolveGameObjects();
        // Set before the completions below so that Opening, if the box tween completing here
        // triggers it, also completes its own tweens.
        _doComplete = true;
        DOTween.Complete(this);
        DOTween.Complete(_box.rectTransform);
        DOTween.Complete(_halo.rectTransform);
        DOTween.Complete(_light.rectTransform);
    }
}
