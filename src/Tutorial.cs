/*
 * Shows tooltips one at a time on touch input, calling PlayPause(false) while each is visible.
 * Each accepted touch in Update calls PlayPause(true) and runs NextToolTip, which hides the
 * current tooltip, waits one second and shows the next, removing it from the front of ToolTips;
 * the touch after the last one ends the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public static Tutorial instance = null;

    public GameObject TutorialObject;
    public List<GameObject> ToolTips;

    private GameObject CurrentToolTip;
    private bool upperSideSelected;
    [HideInInspector] public bool BoostedDone = false;
    private int currentIndex;
    public bool IsActive { get; set; }

    void Awake()
    {
        // In dev mode the firstTimer key is cleared on every Awake.
        if (GameStateManager.DEV_MODE)
            PlayerPrefs.DeleteKey("firstTimer");


        // The first instance becomes the singleton; any later copy destroys its own GameObject.
        if (instance == null)
            instance = this;

        else if (instance != this)
            Destroy(gameObject);

        IsActive = false;
    }

    public void Initialize()
    {
        SuperJump.instance.ForceAvailable();

        // Starts at -1 so the first NextToolTip increment yields 0 for the first tooltip.
        currentIndex = -1;
        TutorialObject.SetActive(true);
        IsActive = true;
        StartCoroutine(NextToolTip(true));
    }

    void Update()
    {
        // During the one-second wait the old tooltip is already inactive, so touches are ignored.
        if (IsActive && CurrentToolTip.activeSelf && Input.touchCount > 0)
        {
            Touch theTouch = Input.touches[0];
            if (theTouch.phase == TouchPhase.Began)
            {
                if (currentIndex == 0)
                {
                    upperSideSelected = IsUpperSideSelected();
                    GameStateManager.instance.PlayPause(true);
                    StartCoroutine(NextToolTip(false));
                }
                else if (currentIndex == 1)
                {
                    // The second tooltip advances only on a touch in the same screen half as the
                    // first.
                    if (upperSideSelected == IsUpperSideSelected())
                    {
                        GameStateManager.instance.PlayPause(true);
                        StartCoroutine(NextToolTip(false));
                    }
                }
                else
                {
                    GameStateManager.instance.PlayPause(true);
                    StartCoroutine(NextToolTip(false));
                }
            }
        }
    }

    private bool IsUpperSideSelected()
    {
        // Integer halving: with a height of 1920, any y above 960 counts as the upper side.
        return Input.mousePosition.y > Screen.height / 2;
    }


    IEnumerator NextToolTip(bool skipWait)
    {
        if (ToolTips.Count == 0)
        {
            IsActive = false;
            GameStateManager.instance.PlayPause(true);
            TutorialObject.SetActive(false);
            CurrentToolTip = null;
        }
        if (CurrentToolTip != null)
        {
            CurrentToolTip.SetActive(false);
        }

        if (!skipWait)
            yield return new WaitForSeconds(1f);

        if (ToolTips.Count > 0)
        {
            GameStateManager.instance.PlayPause(false);
            currentIndex++;
            CurrentToolTip = ToolTips[0];
            ToolTips.Remove(CurrentToolTip);
            CurrentToolTip.SetActive(true);
            IsActive = true;
        }
    }
}
