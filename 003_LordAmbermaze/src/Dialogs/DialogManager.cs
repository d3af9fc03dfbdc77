/*
 * Drives the on-screen dialog. StartDialog opens the panel, loads a cached Dialog, sets the
 * LevelPlay and AddButtonAction blocks and raises DialogOpen; OnDialogOpenEvent then shows the
 * start replica and enables input. Each replica is handed to a DialogPart, which short presses
 * advance or, while text is still typing, complete; a long press skips through first choices to
 * the end. Choosing an option claims its rewards and follows its link, and a link of 0 closes.
 * Close releases the blocks, calls the finish callback, raises events and claims the dialog's own
 * reward.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Core;
using DG.Tweening;
using Febucci.UI;
using LordAmbermaze.Dialogs.Config;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace LordAmbermaze.Dialogs
{
    public class DialogManager : Singleton<DialogManager>
    {
        [SerializeField] private Dictionary<string, Sprite> Sprites = new();

        public GameObject ChoiceExample { get; }


        public TextMeshProUGUI TextMesh;

        [SerializeField] private PressButton pressButton;
        [SerializeField] private GameObject Content;
        [SerializeField] private GameObject CharSpriteObject;
        [SerializeField] internal GameObject ContinueObj;
        public TypewriterByCharacter TypeWriter;
        public TextAnimator_TMP TextAnimator;

        public int RandNum { get; set; }

        public bool CouldBeClosed { get; set; } = false;
        public bool IsInProcess => TypeWriter.isShowingText;

        public Animator Anim { get; private set; }

        /// <summary>
        /// When true, ShowNext forwards to the last-replica text of a final choice; only Finish
        /// sets it back to false.
        /// </summary>
        private bool lastReplica = false;

        private Dialog _dialog;
        private DialogPart dialogPart;
        private Image charImage;
        private Image companionImage;
        private RectTransform charRect;
        private RectTransform companionRect;
        /// <summary>
        /// Replica id that ends the dialog; ShowReplica compares against it.
        /// </summary>
        private int exitCode = 0;
        private string lastInputUp;
        private string lastInputDown;

        private Dialog Dialog
        {
            get => _dialog;
            set => _dialog = value;
        }

        private bool IsOpen { get; set; } = false;

        private bool CutsceneDialog { get; set; } = false;

        private bool InputBlock { get; set; } = false;

        public string CurrentDialogName { get; private set; } = null;

        /// <summary>
        /// Applies the current locale's font at once, not only on later changes.
        /// </summary>
        private void OnEnable() 
        {
            LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
            OnLanguageChanged(LocalizationSettings.SelectedLocale);
        }

        private void OnDisable() 
        {
            LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged(Locale locale)
        {
            TextMesh.font = LocalizationFonts.Instance.GetFont(locale.Identifier.Code);
        }


        /// <summary>
        /// Sets up a hidden starting state; pressButton sends short presses to OnPress and long
        /// presses to OnLongPress.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            charImage = CharSpriteObject.GetComponent<Image>();
            TypeWriter = TextMesh.gameObject.GetComponent<TypewriterByCharacter>();
            TextAnimator = TextMesh.gameObject.GetComponent<TextAnimator_TMP>();
            charRect = CharSpriteObject.GetComponent<RectTransform>();
            Anim = GetComponent<Animator>();

            if (Anim != null)
                Anim.enabled = false;
            if (Content != null)
                Content.SetActive(false);
            TextMesh.text = "";
            TextMesh.font = KeyMultiLocalization.Instance.getCurrentFont();
            ContinueObj.SetActive(false);

            pressButton.Init(OnPress, OnLongPress, 1f);
        }

        public void OnTextShowed()
        {
            // Text of four characters or fewer keeps the continue marker hidden.
            if (TextMesh.text.Length > 4)
                ContinueObj.SetActive(true);
        }

        public void StartDialogByName(TextAsset dialogText, Action onFinish = null, bool cutsceneDialog = false) 
        {
            this.onFinish = onFinish;
            this.CutsceneDialog = cutsceneDialog;
            
            StartDialog(dialogText);
        }

        /// <summary>
        /// The font is reset from KeyMultiLocalization here, replacing whatever OnLanguageChanged
        /// last set. No replica is shown yet; that waits for OnDialogOpenEvent.
        /// </summary>
        public void StartDialog(TextAsset dialogText)
        {
            SetOpen(true);
            pressButton.Refresh();
            TextMesh.text = "";
            TextMesh.font = KeyMultiLocalization.Instance.getCurrentFont();
            ContinueObj.SetActive(false);

            LoadDialog(dialogText);

            // These blocks stay until Close unblocks them, so each opened dialog is paired with a
            // Close.
            CommonBlocker.Block(CommonBlocks.LevelPlay);
            CommonBlocker.Block(CommonBlocks.AddButtonAction);

            EventManager.TriggerEvent(Core.EventList.DialogOpen);
        }

        public void OnHide() 
        {
            Anim.enabled = false;
            Content.SetActive(false);
        }

        /// <summary>
        /// Closing only plays the hide animation and blanks the text; OnHide later switches off the
        /// animator and Content.
        /// </summary>
        public void SetOpen(bool isOpen)
        {
            if (isOpen)
            {
                Anim.enabled = true;
                Content.SetActive(true);
                Anim.SetBool("show", true);
                ContinueObj.SetActive(false);
            }
            else
            {
                Anim.SetBool("show", false);
                TextAnimator.SetText(" ");
            }

            IsOpen = isOpen;
        }

        public void OnDialogOpenEvent()
        {
            ShowReplica(GetStartReplica());
            active = true;
        }

        public void ShowReplica(float id = 1, Choice prevChoice = null)
        {
            // Link 0, the exit code, closes instead of looking up a replica.
            if (Mathf.Approximately(id, exitCode))
            {
                Close();
                return;
            }

            // The previous DialogPart is cleared before the open check, so a closed dialog is left
            // with nothing shown.
            Clear();

            if (!IsOpen) return;
            var replica = Dialog.getReplica(id);
            lastActiveReplica = replica;
            dialogPart = new DialogPart(this, replica, prevChoice);
            ShowNext();
        }


        public void Clear()
        {
            dialogPart?.Clear(Destroy);
        }

        private bool active;

        /// <summary>
        /// Steps run in this order: input and blocks are released, onFinish runs, then
        /// CutsceneStepFinished for cutscene dialogs and DialogClose, and the dialog-level reward
        /// is claimed last.
        /// </summary>
        public void Close()
        {
            active = false;

            Clear();
            SetOpen(false);
            CouldBeClosed = false;
            InputBlock = false;

            CommonBlocker.Unblock(CommonBlocks.LevelPlay);
            CommonBlocker.Unblock(CommonBlocks.AddButtonAction);

            onFinish?.Invoke();

            if (CutsceneDialog)
            {
                EventManager.TriggerEvent(Core.EventList.CutsceneStepFinished);
            }

            EventManager.TriggerEvent(Core.EventList.DialogClose);

            Core.Reward.Claim(Dialog.reward);
        }

        public void ShowNext()
        {
            if (lastReplica)
            {
                dialogPart.ShowLastReplica();
                return;
            }

            dialogPart.ShowNext();
        }


        /// <summary>
        /// Reads the current sprite's name, so the image needs a sprite already set. A name change
        /// after the initial load triggers the bounce animation, and the rect is resized to the new
        /// sprite's pixel size.
        /// </summary>
        public void SetCharSprite(string imgName, bool init = false)
        {
            Sprite charSprite = DialogImagesStorage.Instance.find(imgName);

            if (charImage.sprite.name != imgName && !init)
            {
                Anim.SetTrigger("bounce");
            }

            charImage.sprite = charSprite;

            charRect.sizeDelta = new Vector2(charSprite.rect.width, charSprite.rect.height);
        }


        public void LoadDialog(TextAsset dialogText)
        {
            // Goes through the shared DialogConf cache, so reopening the same asset reuses one
            // parsed Dialog.
            Dialog = DialogConf.Instance.getDialogByName(dialogText);
            CurrentDialogName = dialogText.name;
            SetCharSprite(Dialog.char_img, true);
        }

        public void Update()
        {
            // While the pause block or InputBlock is set, presses are not read at all.
            if (CommonBlocker.IsBlocked(CommonBlocks.PauseInputProcess) || InputBlock)
                return;

            HandleInput();
        }

        public void HandleInput()
        {
            if (active)
            {
                pressButton.CustomUpdate();
            }
        }

        /// <summary>
        /// A press while the typewriter is still running reveals the whole replica; otherwise the
        /// dialog advances.
        /// </summary>
        private void OnPress()
        {
            ButtonWrap.GetButtonDown(Buttons.Skip);
            
            if (IsInProcess)
                FinishLastReplica();
            else 
            {
                ShowNext();
            }
        }

        private System.Action onFinish;
        private LordAmbermaze.Dialogs.Config.Replica lastActiveReplica;

        /// <summary>
        /// Skips to the end by following the first choice of each replica and claiming every reward
        /// on the way, until a link of 0, an unknown id, a replica without choices or an id already visited.
        /// </summary>
        private void OnLongPress() 
        {
            // For example, say the current replica 2 has a first choice linking to 5, and replica
            // 5 has a first choice linking to 0. The rewards of 2 and 5 are claimed and the loop
            // stops. Choice-level Reward arrays are not claimed on this path.
            var id = lastActiveReplica?.choices?.FirstOrDefault()?.link ?? 0f;
            // Seeding the set with the current id stops the walk if a chain links back to it.
            var visited = new HashSet<float> { lastActiveReplica?.id ?? 0f };

            if (lastActiveReplica != null && lastActiveReplica.reward != null) 
            {
                LordAmbermaze.Core.Reward.Claim(lastActiveReplica.reward);
            }

            while (!Mathf.Approximately(id, 0f) && visited.Add(id))
            {
                var replica = Dialog.getReplica(id);
                if (replica != null && replica.reward != null)
                {
                    LordAmbermaze.Core.Reward.Claim(replica.reward);
                }

                if (replica == null) 
                {
                    break;
                }
                id = replica.choices?.FirstOrDefault()?.link ?? 0f;
            }

            // Finish also resets lastReplica, and Close then claims the dialog's own reward.
            Finish();
        }


        public void FinishLastReplica()
        {
            dialogPart.ShowFullText();
        }

        /// <summary>
        /// Choice rewards are claimed before the link is followed. With noPrevChoice the choice is
        /// dropped, so the last-replica branch is skipped and ShowReplica gets no previous choice.
        /// </summary>
        public void SelectReplica(Choice choice, bool noPrevChoice = false)
        {
            CouldBeClosed = false;

            if (!string.IsNullOrEmpty(choice.hero_sprite)) 
            {
                SetCharSprite(choice.hero_sprite, false);
            }

            Core.Reward.Claim(choice.Reward);

            float link = choice.link;
            choice = noPrevChoice ? null : choice;

            // A final choice with link 0, whose translated text differs from its shortened button
            // text, is first shown in full as a last replica. Otherwise the link is followed, and
            // link 0 closes.
            if (choice != null && link == 0 && KeyMultiLocalization.tr(choice.text, "Biom0") != choice.short_text)
            {
                lastReplica = true;
                dialogPart.DivideIntoSentencesLastReplica(KeyMultiLocalization.tr(choice.text, "Biom0"));
                dialogPart.ShowLastReplica();
            }
            else
                ShowReplica(link, choice);
        }

        public void Finish()
        {
            lastReplica = false;
            Close();
        }

        public void SelectReplica(float link = 0)
        {
            ShowReplica(link);
        }


        /// <summary>
        /// Starts at replica 1, and every starter whose conditions pass overwrites the result, so
        /// the last passing one wins: starters 3 and 7 both passing give 7. A null list gives 1.
        /// </summary>
        public float GetStartReplica()
        {
            var result = 1f;
            var replicaStarters = Dialog.replicaStarters;
            foreach (var item in replicaStarters ?? Enumerable.Empty<ReplicaStarters>())
            {
                if (Core.Condition.Test(item.Condition))
                {
                    result = item.id;
                }
            }

            return result;
        }

        /// <summary>
        /// Same last-match rule, starting from the character's sprite.
        /// </summary>
        public string GetStartSpritePath()
        {
            var result = Dialog.character.sprite;
            var sprite_conditions = Dialog.sprite_conditions;
            foreach (var item in sprite_conditions ?? Enumerable.Empty<LordAmbermaze.Dialogs.Config.SpriteConditions>())
            {
                if (Core.Condition.Test(item.Condition))
                {
                    result = item.sprite;
                }
            }

            return result;
        }
    }


}
