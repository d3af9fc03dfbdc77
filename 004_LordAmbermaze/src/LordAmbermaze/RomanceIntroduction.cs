/*
 * Shows a timed popup when a romance element reports an event. Whether the element's conditions
 * pass decides the sprite and the localized message. While the popup runs, UI input and cutscenes
 * are blocked; it plays the show animation, then hides, fires "RomancingFinished" and unblocks.
 * Elements are initialized with this component and are enabled or disabled along with it. A click
 * or Use closes the popup early once it is active.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze;

public class RomanceIntroduction : MonoBehaviour
{
    [SerializeField] RomanceIntroductionEl[] introductions;
    [SerializeField] private float beforeShowWait = 1f;
    [SerializeField] private float showStartWait = 2f;
    [SerializeField] private float wait = 10;
    [SerializeField] private float afterWait = 1.5f;
    public GameObject hearts;
    public Image image;
    public string waitingForText;
    public string unknownText;
    public TextMeshProUGUI textMesh;
    private Animator _anim;
    /// <summary>
    /// True only from the end of showStartWait until hiding starts, so skip input is ignored during
    /// the intro.
    /// </summary>
    private bool active;
    /// <summary>
    /// Holds the running ShowProcess so ForceClose can stop it; HideProcess clears it.
    /// </summary>
    private IEnumerator enumerator;

    private void Awake()
    {
        _anim = GetComponent<Animator>();
        foreach (var introduction in introductions)
        {
            introduction.Init(this);
        }

        // The StopWatchingRomance event disables the elements while this component stays enabled.
        EventManager.StartListening("StopWatchingRomance", StopWatching);
    }

    private void StopWatching()
    {
        foreach (var introduction in introductions)
        {
            introduction.OnDisable();
        }
    }

    public void Update()
    {
        HandleInput();
    }

    public void HandleInput()
    {
        if (!active) return;
        if (Input.GetMouseButtonDown(0) || ButtonWrap.GetButtonDownS(CommonButtons.Use))
        {
            ButtonWrap.GetButtonDown(Buttons.Skip);
            ForceClose();
        }
    }

    private void OnEnable()
    {
        foreach (var introduction in introductions)
        {
            introduction.OnEnable();
        }
    }

    private void OnDisable()
    {
        foreach (var introduction in introductions)
        {
            introduction.OnDisable();
        }
    }

    public void OnEvent(RomanceIntroductionEl element)
    {
        enumerator = ShowProcess(element);
        StartCoroutine(enumerator);
    }

    private IEnumerator ShowProcess(RomanceIntroductionEl element)
    {
        bool appearing = Condition.Test(element.conditions);
        image.sprite = appearing ? element.sprite : element.itemSprite;
        image.gameObject.SetActive(true);
        // When the conditions pass, the person sprite is shown at native size with hearts.
        // Otherwise the item sprite is drawn four times larger, so a 16x16 item becomes 64x64.
        int scale = appearing ? 1 : 4;
        if (hearts != null)
        {
            hearts.SetActive(appearing);
        }
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.sprite.rect.width * scale, image.sprite.rect.height * scale);

        var person = KeyMultiLocalization.tr(element.personName, "UI");
        var format = appearing ? waitingForText : unknownText;
        textMesh.text = KeyMultiLocalization.tr(format, new string[] {person, element.amount.ToString()}, "UI");
        textMesh.font = KeyMultiLocalization.Instance.getCurrentFont();
        
        CommonBlocker.Block(CommonBlocks.InputUI);
        CommonBlocker.Block(CommonBlocks.Cutscene);
        
        // With the default values the popup runs 1 + 2 + 10 seconds before hiding, then 1.5
        // seconds more before unblocking.
        yield return new WaitForSeconds(beforeShowWait);
        _anim.SetBool("show", true);
        yield return new WaitForSeconds(showStartWait);
        active = true;
        yield return new WaitForSeconds(wait);
        yield return StartCoroutine(HideProcess());
    }

    private IEnumerator HideProcess()
    {
        _anim.SetBool("show", false);
        // Cleared before the wait so that a click during the fade-out cannot start a second hide.
        active = false;
        enumerator = null;
        yield return new WaitForSeconds(afterWait);
        EventManager.TriggerEvent("RomancingFinished");
        CommonBlocker.Unblock(CommonBlocks.InputUI);
        CommonBlocker.Unblock(CommonBlocks.Cutscene);
    }

    private void ForceClose()
    {
        if (active)
        {
            // Stopping ShowProcess keeps it from calling HideProcess again after its own wait.
            StopCoroutine(enumerator);
            StartCoroutine(HideProcess());
        }
    }
}
