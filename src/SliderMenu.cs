/*
 * Toggles a sliding menu. A click on the activation button shows the extra buttons, or hides them
 * if the sliding background is already active. Showing activates the background, plays its scaling
 * animation from the start and turns the buttons on only after it ends. Hiding turns the buttons
 * off first, plays the reverse animation and then deactivates the background. Each path stops both
 * named coroutines before starting its own, so a click in the middle of an animation replaces it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SliderMenu : MonoBehaviour {

    public Button activationButton;
    public List<Button> buttons;
    public GameObject slidingBackground;

    private void Awake()
    {
        this.activationButton.clicked += OnActivationButtonClicked;
    }
 
	private void OnEnable()
	{
		// Every enable starts the menu collapsed, with its buttons and background off.
		foreach (Button b in this.buttons)
		{
			if (b)
			{
				b.gameObject.SetActive(false);
			}
		}
		this.slidingBackground.SetActive(false);
	}

	IEnumerator HideExtraButtons()
    {
        foreach (Button b in this.buttons)
        {
			if (b)
			{
				b.gameObject.SetActive(false);
			}
        }
        this.slidingBackground.animation["MainMenuScalingButtonReverse"].time = 0.0f;
        this.slidingBackground.animation.Play("MainMenuScalingButtonReverse");
        yield return new WaitForSeconds(this.slidingBackground.animation["MainMenuScalingButtonReverse"].length);
        this.slidingBackground.SetActive(false);
    }

    IEnumerator ShowExtraButtons()
    {
        this.slidingBackground.SetActive(true);
        this.slidingBackground.animation["MainMenuScalingButton"].time = 0.0f;
        this.slidingBackground.animation.Play("MainMenuScalingButton");
        yield return new WaitForSeconds(this.slidingBackground.animation["MainMenuScalingButton"].length);
        foreach (Button b in this.buttons)
        {
			if (b)
			{
				b.gameObject.SetActive(true);
			}
        }
    }

    public void HideSlidingElements()
    {
        StopCoroutine("ShowExtraButtons");
        StopCoroutine("HideExtraButtons");
        StartCoroutine("HideExtraButtons");
    }

    private void OnActivationButtonClicked(object sender, EventArgs eventArgs)
    {
        // In Steam builds the toggle does nothing.
        if (!GConst.SteamBuild)
        {
            if (this.slidingBackground.gameObject.activeInHierarchy)
            {
                HideSlidingElements();
            }
            else
            {
                StopCoroutine("HideExtraButtons");
                StopCoroutine("ShowExtraButtons");
                StartCoroutine("ShowExtraButtons");
            }
        }
    }
}
