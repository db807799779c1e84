/*
 * Base class for popups. It carries the lifecycle events (opened, closed, validated, declined),
 * the opening sound and a readiness flag that PopUpManager watches. Subclasses raise the protected
 * On* methods from their button handlers. A subclass that loads content sets _isReady to false in
 * its constructor and calls updateReadystate once setup is done. A close callback given to
 * CloseWithNoValidation runs once on the next close.
 */
using UnityEngine;

using UnityEngine.UI;


public abstract class PopUpGeneric : MonoBehaviour
{
    public delegate void CallbackHandler(System.Object sender);
    public delegate void OnIsReadyDelegate(PopUpGeneric LoadedPopup);

    protected CallbackInvoker.EventCallback _backButtonCallBack;

    public string OpeningSound = "pop_up_opens";
    public bool ValidateButtonCloses = true;

    /// <summary>
    /// Set by OnPopUpClosed and reset by OnPopUpOpened; ValidateAndClose checks it to avoid a
    /// second close.
    /// </summary>
    bool _closed = false;

    public event CallbackHandler PopUpOpened;
    public event CallbackHandler PopUpClosed;
    public event CallbackHandler PopUpValidated;
    public event CallbackHandler PopUpDeclined;

    protected bool _isReady = true;

    protected PopUpGeneric()
    {
    }

    /// <summary>
    /// PopUpManager is notified only when the flag goes from false to true; repeated calls, or a
    /// popup that starts ready, send no notice.
    /// </summary>
    protected void updateReadystate(bool ready = true)
    {
        if(!_isReady && ready) PopUpManager.Instance.OnIsReady(this);
        _isReady = ready;
    }

    public bool IsReady 
    {
        get { return _isReady; }
        protected set { _isReady = value; }
    }

    /// <summary>
    /// Re-enables every child button whose onClick is non-null each time the popup is enabled.
    /// </summary>
    public void OnEnable()
    {
        Button[] pButtonList = gameObject.GetComponentsInChildren<Button>();
        foreach (Button b in pButtonList)
        {
            if (b.onClick != null)
                b.enabled = true; 
        }
    }

    public virtual bool NeedBackgroundFade { get { return true; } }
    public virtual bool NeedCurrencyDisplayed { get { return false; } }
    public virtual bool NeedScalePreviousPopUps { get { return true; } }

    public virtual void OnPopUpAnimationEnded() { }

    public virtual void OnPopUpOpened()
    {
        _closed = false;

        if (!string.IsNullOrEmpty(OpeningSound))
        {
            SoundManager.instance.PlaySound("Sound/SoundFX/" + OpeningSound);
        }

        if (PopUpOpened != null)
            PopUpOpened(this);
    }

    protected void OnPopUpClosed()
    {
        // The stored callback runs before the PopUpClosed listeners and is cleared, so it fires at
        // most once.
        _closed = true;

        if (_backButtonCallBack != null)
        {
            _backButtonCallBack(null);
            _backButtonCallBack = null;
        }

        if (PopUpClosed != null)
            PopUpClosed(this);
    }

    protected void OnPopUpValidated()
    {
        if (PopUpValidated != null)
            PopUpValidated(this);
    }

    protected void OnPopUpDeclined()
    {
        if (PopUpDeclined != null)
            PopUpDeclined(this);
    }

    /// <summary>
    /// Validation always fires. Closing happens only if the popup is set to close on validate and a
    /// validated listener has not already closed it.
    /// </summary>
    public void ValidateAndClose()
    {
        OnPopUpValidated();
        if (ValidateButtonCloses && !_closed)
        {
            OnPopUpClosed();
        }
    }

    public void ValidateAndClose(System.Object sender)
    {
        ValidateAndClose();
    }
    
    /// <summary>
    /// Stores the callback for OnPopUpClosed to run, then raises declined and closed.
    /// </summary>
    public virtual void CloseWithNoValidation(CallbackInvoker.EventCallback callBack)
    {
        _backButtonCallBack = callBack;
        OnPopUpDeclined();
        OnPopUpClosed();
    }
}
