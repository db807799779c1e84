/*
 * A pooled list row for one inbox message. Instantiate takes a row from the pool and fills it from
 * the message, showing its summary, the time since it was sent, and either the first gift item, an
 * image, or a default notification icon. Clicking opens an InboxMessagePopUp, and a delete there
 * goes back to the owning InboxMenuScript along with this row.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InboxMessageItem : PoolableMonoBehaviour
{
	[SerializeField]
	private Image _notifImage;

	[SerializeField]
	private Image _offerImage;

	[SerializeField]
	private LocalizedTextField _summary;

	[SerializeField]
	private Image _bgPicto;

	[SerializeField]
	private Text _sentDateText;

	private MessageModel _message;

	private InboxMenuScript _menu;

	[SerializeField]
	private Button _button;

	[SerializeField]
	private LocalizedTextField _amount;

	public MessageModel Message
	{
		get
		{
			return _message;
		}
	}

	public Image ImageOfGift
	{
		get
		{
			return _offerImage;
		}
	}

	/// <summary>
	/// Runs once per object, so a pooled row that is reused many times still has only one listener.
	/// </summary>
	private void Start()
	{
		_button.onClick.AddListener(OnOpenClicked);
	}

	private void SetMessage(MessageModel message, InboxMenuScript menu)
	{
		_message = message;
		_menu = menu;
		_button.gameObject.SetActive(true);
		_summary.LocalizedText = message.FormattedSummary;
		SetDate(message.sentDate);
		// The amount is cleared and hidden first, since a reused row may still show the previous
		// message's amount.
		_amount.text = string.Empty;
		_amount.gameObject.SetActive(false);
		if (message.Gift != null)
		{
			_notifImage.gameObject.SetActive(false);
			gameObject.GetComponent<OfferDisplay>().InitWithValuable(message.Gift.Items[0], null, true);
			// The amount is shown only for a single-item gift whose amount is not 1.
			if (message.Gift.Items.Count > 1 || message.Gift.Items[0].Amount.Value == 1)
			{
				_amount.gameObject.SetActive(false);
			}
			else
			{
				_amount.gameObject.SetActive(true);
				float amount = (long)message.Gift.Items[0].Amount;
				// Below 10000 the raw amount is shown; from 10000 up it is shown in thousands with
				// at most one decimal, so 12345 gives "12.3K" and 20000 gives "20K".
				_amount.text = amount < 10000f ? message.Gift.Items[0].Amount.ToString() : (amount / 1000f).ToString("#.#") + "K";
			}
			// Items that are not monsters get a larger, shifted icon; monsters use the default
			// transform, which is reset each time because rows are reused.
			if (message.Gift.Items[0].MonsterValuable == null)
			{
				_offerImage.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
				_offerImage.transform.localPosition = new Vector3(-7f, 1f, 0f);
			}
			else
			{
				_offerImage.transform.localScale = Vector3.one;
				_offerImage.transform.localPosition = Vector3.zero;
			}
		}
		else if (!string.IsNullOrEmpty(message.Image))
		{
			_notifImage.gameObject.SetActive(false);
			gameObject.GetComponent<OfferDisplay>().Init(string.Empty, message.Image, true);
			_offerImage.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
			_offerImage.transform.localPosition = new Vector3(-7f, 1f, 0f);
		}
		else
		{
			_notifImage.gameObject.SetActive(true);
		}
	}

	private void SetDate(DateTime dateTime)
	{
		// The elapsed time since sentDate, measured against UtcNow, goes into the localized
		// "inboxmenu_timeago" format.
		TimeSpan timeSpan = DateTime.UtcNow.Subtract(dateTime);
		string format = LocalizationManager.Instance.Localize("inboxmenu_timeago");
		_sentDateText.text = string.Format(format, LocalizationManager.Instance.LocalizeTime(timeSpan, false, true));
	}

	public void OnOpenClicked()
	{
		InboxMessagePopUp inboxMessagePopUp = PopUpManager.Instance.PushPopup("InboxMessagePopUp", 0f, PopUpManager.EPopUpAnimation.ScaleUp) as InboxMessagePopUp;
		inboxMessagePopUp.Configure(_message, OnMessageDelete);
	}

	private void OnMessageDelete(object sender)
	{
		_menu.DeleteMessage(_message, this);
	}

	public static InboxMessageItem Instantiate(MessageModel message, InboxMenuScript menu)
	{
		GameObject gameObject = PoolManager.Instance.Instantiate("ScreenPrefabs/InboxMessageItem");
		InboxMessageItem component = gameObject.GetComponent<InboxMessageItem>();
		component.SetMessage(message, menu);
		return component;
	}

	public override void BeginService()
	{
		Utils.SetInputEventsEnables(gameObject, true);
	}

	public override void EndService()
	{
	}
}
