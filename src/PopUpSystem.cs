using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gameplay pop-ups. Add...Message queues a message for one of the windows below; ShowAllMessages
/// shows the first queued one when none is up, and each hidden message makes room for the next. While
/// a message is up, buttons outside the pop-up layer are blocked. HidePopUpMessage lets the game mode
/// take the window away (it fades it out and calls OnCompleteFadeOut). The status window is separate.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PopUpSystem : MonoBehaviour
{
	public PopUpWindow popupSimple;
	public PopUpWindow popupHighScore;
	public PopUpWindow popupLevelUnlocked;
	public PopUpWindow popupWithThumbAndDescription;
	public PopUpWindow PopupTutorialWithImage;
	public PopUpWithConfirmButtons popupWithDescriptionAndConfirmButtons;
	public PopUpWithConfirmButtons popupWithThumbAndConfirmButtons;
	public PopUpStatusWindow popupStatus;

	public AudioClip soundUnlock;
	public AudioClip soundAchivement;

	public float fadeTime = 0.3f;

	class QueuedMessage
	{
		public PopUpWindow window;
		public Action show;
	}

	List<QueuedMessage> queuedMessages = new List<QueuedMessage>();
	QueuedMessage currentMessage;

	public bool ShowingMessage
	{
		get
		{
			return currentMessage != null;
		}
	}

	public bool IsShowingMessage
	{
		get
		{
			return ShowingMessage;
		}
	}

	public bool BlockButtons
	{
		get
		{
			return ShowingMessage;
		}
	}

	public PopUpWindow WindowCurrentlyShowing
	{
		get
		{
			return currentMessage == null ? null : currentMessage.window;
		}
	}

	/// <summary>
	/// A text that a click on the window dismisses through onClick; voiceSound plays the sound as a voice
	/// line (as the tutorial does), else as a sound effect.
	/// </summary>
	public void AddSimpleMessage(string aMessage, EventHandler onClick, PopUpWindow aWindow, bool voiceSound, AudioClip aSound = null)
	{
		Add(aWindow, aSound, voiceSound, delegate
		{
			aWindow.SetMessage(aMessage);
			aWindow.SetBackGroundButtonAction(onClick);
		});
	}

	public void AddPrestigeConfirmWithButtonsMessage(string aTitle, string aDescription, EventHandler onPositive, EventHandler onNegative, PopUpWithConfirmButtons aWindow, AudioClip aSound)
	{
		PopUpMessageWithConfirmButtons message = new PopUpMessageWithConfirmButtons();
		message.title = aTitle;
		message.description = aDescription;
		message.onPositiveButtonPressed = onPositive;
		message.onNegativeButtonPressed = onNegative;
		message.popUpWindow = aWindow;
		message.soundAppear = aSound;

		QueuedMessage queued = new QueuedMessage();
		queued.window = aWindow;
		queued.show = message.Show;
		queuedMessages.Add(queued);
	}

	public void AddHighScoreMessage(int aStars, int aHighScore, string aLabel, string aValue, EventHandler onClick, PopUpWindow aWindow, AudioClip aSound)
	{
		Add(aWindow, aSound, false, delegate
		{
			aWindow.ShowStars(aStars);
			aWindow.SetTitle(aLabel);
			aWindow.SetMessage(aValue);
			aWindow.SetBackGroundButtonAction(onClick);
		});
	}

	/// <summary>
	/// A thumbnail, an optional logo, a description and, when showRank, the rank text as the title.
	/// </summary>
	public void AddCharacterUnlockWithDescriptionMessage(Texture aThumb, int aCharacterType, Texture aLogo, string aDescription, string aRank, EventHandler onClick, PopUpWindow aWindow, AudioClip aSound, bool showRank)
	{
		Add(aWindow, aSound, false, delegate
		{
			aWindow.SetThumb(aWindow.thumb, aThumb);
			aWindow.SetThumb(aWindow.logo, aLogo);
			aWindow.SetMessage(aDescription);
			aWindow.textTitle.gameObject.SetActive(showRank);
			if (showRank)
			{
				aWindow.SetTitle(aRank);
			}
			aWindow.SetBackGroundButtonAction(onClick);
		});
	}

	public void AddTutorialMessageWithImage(string aMessage, EventHandler onClick, PopUpWindow aWindow, int aImageIndex, AudioClip aSound)
	{
		Add(aWindow, aSound, true, delegate
		{
			aWindow.SetMessage(aMessage);
			aWindow.ShowImage(aImageIndex);
			aWindow.SetBackGroundButtonAction(onClick);
		});
	}

	public void AddLevelUnlockWithButtonsMessage(Texture aThumb, int aLevel, string aTitle, string aMessage, EventHandler onPositive, EventHandler onNegative, PopUpWithConfirmButtons aWindow, AudioClip aSound)
	{
		Add(aWindow, aSound, false, delegate
		{
			aWindow.SetThumb(aWindow.thumb, aThumb);
			aWindow.SetTitle(aTitle);
			aWindow.SetMessage(aMessage);
			aWindow.SetPostitiveButtonAction(onPositive);
			aWindow.SetNegativeButtonAction(onNegative);
			aWindow.SetBackGroundButtonAction(onNegative);
		});
	}

	public void AddLevelUnlockedMessage(Texture aThumb, int aLevel, string aMessage, EventHandler onClick, PopUpWindow aWindow, AudioClip aSound)
	{
		Add(aWindow, aSound, false, delegate
		{
			aWindow.SetThumb(aWindow.thumb, aThumb);
			aWindow.SetMessage(aMessage);
			aWindow.SetBackGroundButtonAction(onClick);
		});
	}

	void Add(PopUpWindow aWindow, AudioClip aSound, bool voiceSound, Action fill)
	{
		QueuedMessage queued = new QueuedMessage();
		queued.window = aWindow;
		queued.show = delegate
		{
			fill();
			aWindow.gameObject.SetActive(true);
			if (aSound)
			{
				if (voiceSound)
				{
					VoiceManager.PlayLadyVoice(audio, aSound);
				}
				else
				{
					AudioUtils.PlayClipAtPoint(aSound, aWindow.transform.position);
				}
			}
		};
		queuedMessages.Add(queued);
	}

	public void ShowAllMessages()
	{
		if (currentMessage == null && queuedMessages.Count > 0)
		{
			currentMessage = queuedMessages[0];
			queuedMessages.RemoveAt(0);
			currentMessage.show();
		}
	}

	public void HidePopUpMessage()
	{
		GamePlayController.Handler.OnHidePopUpMessage(this);
	}

	/// <summary>
	/// Takes the shown window away at once and shows the next queued message.
	/// </summary>
	public void OnCompleteFadeOut()
	{
		if (currentMessage != null)
		{
			currentMessage.window.ClearAllEvents();
			currentMessage.window.gameObject.SetActive(false);
			currentMessage = null;
		}
		ShowAllMessages();
	}

	public void ShowStatusMessage(string aMessage)
	{
		StopCoroutine("FadeOutStatusMessage");
		popupStatus.SetMessage(aMessage);
		popupStatus.SetForceDisconnectButtonAction(GamePlayController.Handler.OnButtonForceDisconnectPressed);
		popupStatus.SetActive(true);
	}

	/// <summary>
	/// With fadeOut the status window shrinks away over fadeTime (real time), else it goes at once.
	/// </summary>
	public void HideStatusMessage(bool fadeOut)
	{
		popupStatus.SetForceDisconnectButtonAction(null);
		if (fadeOut && popupStatus.gameObject.activeInHierarchy)
		{
			StartCoroutine("FadeOutStatusMessage");
		}
		else
		{
			popupStatus.SetActive(false);
		}
	}

	IEnumerator FadeOutStatusMessage()
	{
		popupStatus.gameObject.ScaleTo(Vector3.zero, fadeTime, EaseType.easeInSine, true);
		yield return StartCoroutine(MonoBehaviourExtensions.RealWaitForSeconds(fadeTime));
		popupStatus.SetActive(false);
	}
}
