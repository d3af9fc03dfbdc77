/*
 * Plays a monolog. startMonolog loads a dialog, localizes each replica, or the first choice whose
 * condition passes, splits the text into chunks of about 60 visible characters and queues them.
 * Each chunk runs in a coroutine that, after a wait, advances in self-deactivating mode or when
 * Settings.SubAutoSkip is on; a click or Use press also advances while skippable. Advancing
 * triggers the "show_next" animation, which calls onHidePrev to show the next chunk; once the
 * queue is empty Finish hides the text, signals the cutscene and claims rewards.
 */
using WELSANIA.Core;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LordAmbermaze.Core;
using LordAmbermaze.Dialogs.Config;
using LordAmbermaze.Player.State;
using LordAmbermaze.SettingsSpace;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class MonologManager : MonoBehaviour
{
    /// <summary>
    /// Filled by DivideIntoSentences and emptied one chunk per showReplica(true).
    /// </summary>
    private Queue<string> text_parts = new Queue<string>(); // ответ организован в виде кусков текста для установки задержек по ключевым словам,
                                                            // более "гибко" выбирать время показа каждого куска
    public string CurrentDialogName { get; private set; }
    public Vector3 init_pos;
    private float text_size = 5.5f; // начальный размер текста
    private float self_deactive_time = 2; // время, после которого монолог сам закроется
    /// <summary>
    /// Counted with get_length, so colour tags do not count toward the limit.
    /// </summary>
    private int max_characters = 60; // максимальное количество символов без учета переписывающих тэгов
    /// <summary>
    /// Also the wait before the auto-skip check when self-deactivation is off.
    /// </summary>
    private float wait_before_next_replica = 5; // время показа реплики, если включен автопропуск
    /// <summary>
    /// extra_close clears this, and startMonolog does nothing while it is false.
    /// </summary>
    public bool could_start = true; // чтобы заблокировать возможность воспроизвести монолог
    private TextMeshPro text_gui;
    private Animator anim;
    private bool cutscene_monolog;
    /// <summary>
    /// Guards show against starting a second coroutine for a chunk; showReplica clears it.
    /// </summary>
    private bool activated;
    private bool forced_skip;
    private bool self_deactivate;
    private string last_text_part;
    private Dialog dialog;
    private bool skippable;
    private bool active;
    private BaseReward[] _onFinishBaseReward;

    // Start is called before the first frame update.
    private void Start()
    {
        init_pos = transform.localPosition;

        // Searches inactive children too, so the text is found even while hidden.
        text_gui = transform.GetComponentInChildren<TextMeshPro>(true);
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Handle to the running display coroutine, so skip_next can stop its timer before advancing;
    /// otherwise that timer could advance a second time.
    /// </summary>
    private System.Collections.IEnumerator process_en;

    public void Update()
    {
        // Input is ignored while dialogs are blocked or no monolog is active.
        if (CommonBlocker.IsBlocked(CommonBlocks.Dialog) || !active)
        {
            return;
        }

        if (skippable)
        {
            if (Input.GetMouseButtonDown(0) || InputManagerC.GetButtonDown(CommonButtons.Use))
            {
                skip_next();
            }
        }
    }

    public void loadDialog(TextAsset textAsset)
    {
        dialog = DialogConf.Instance.getDialogByName(textAsset);
        CurrentDialogName = textAsset.name;
    }

    public void onHidePrev()
    {
        // вызывается из анимации
        text_gui.text = "";
        // The font is fetched again so the text uses the current language's font.
        text_gui.font = MultiLocalization.Instance.getCurrentFont();
        showReplica(true);
    }

    public void onShowNext()
    {
        // Skipping stays off from each advance until this is called.
        skippable = true;
    }

    public void showReplica(bool first = false)
    {
        // An empty queue ends the monolog, whether reached through input or a timer.
        if (text_parts.Count == 0)
        {
            Finish();
            return;
        }

        activated = false;
        
        // A later chunk only starts the hide animation here; the chunk itself is shown when
        // onHidePrev runs.
        if (!first)
        {
            skippable = false;
            anim.SetTrigger("show_next");
        }
        else
        {
            last_text_part = text_parts.Dequeue();
            show(last_text_part);
        }
    }

    public int get_length(string str)
    {
        // Example: "<#ff0000>Hi</color>!" counts as 3, the length of "Hi!".
        return Regex.Replace(str, "<#\\w+>|<\\/color>", "").Length;
    }

    private string GetReplicaKey(Replica replica)
    {
        // Example: asset "Intro" with replica id 4 gives the key "Intro/4".
        return CurrentDialogName + "/" + replica.id;
    }

    // Функция деления текста на смысловые отрезки. Пишем в очередь.
    public void DivideIntoSentences(string text)
    {
        string s = text;
        // Each match is a run of non-terminators followed by terminators; "Hello. How are you?"
        // yields "Hello." and " How are you?", plus empty matches that the length check skips.
        string pattern = @"[^\.\!\?\…]*[$\.\!\?\…]*";
        Regex re = new Regex(pattern);

        var matches = re.Matches(s);

        string pointer = "";

        foreach (Match sentenceMatch in matches)
        {
            if (sentenceMatch.Length != 0 && sentenceMatch.Success)
            {
                var length = get_length(sentenceMatch.ToString());


                // The first piece always joins, pieces under 3 visible characters always join, and
                // others join while the total stays under 60; a 40-character sentence then a
                // 30-character one gives 70, so they become two chunks, and one sentence over 60
                // stays whole.
                if (pointer.Length == 0 || length < 3 || get_length(pointer) + length < max_characters)
                {
                    pointer += sentenceMatch.ToString();
                }
                else
                {
                    // Trim removes the space left after the previous terminator.
                    text_parts.Enqueue(pointer.Trim());
                    pointer = sentenceMatch.ToString();
                }
            }
        }

        if (pointer.Length > 0)
        {
            text_parts.Enqueue(pointer.Trim());
        }

        if (re.Matches(s).Count == 0)
        {
            text_parts.Enqueue(s);
        }
    }

    public void skip_next()
    {
        // Stopping first keeps the old timer from advancing again after this manual advance.
        if (process_en != null)
        {
            StopCoroutine(process_en);
        }

        showReplica();
    }

    private System.Collections.IEnumerator show_next(float next_link, float wait_time = 5)
    {
        yield return new WaitForSeconds(wait_time);
        showReplica();
    }

    /// <summary>
    /// Ends at once without the hide animation step, still signalling the cutscene and claiming
    /// rewards.
    /// </summary>
    public void forced_close()
    {
        Finish();
    }

    /// <summary>
    /// Hides through the animator but leaves active set and fires no event or rewards, and blocks
    /// later monologs.
    /// </summary>
    public void extra_close()
    {
        anim.SetBool("show", false);
        could_start = false;
    }

    private void init_monolog()
    {
        // Собираем весь текст в очередь.
        foreach (Replica replica in dialog.dialog)
        {
            // The first choice whose condition passes wins; null when there is none or the replica
            // has no choices.
            Choice choice = SelectSingleChoice(replica);

            // Если для реплики есть условия проверки, то из них берется ключ реплики.
            string replica_text = KeyMultiLocalization.tr(
                string.IsNullOrEmpty(choice?.key) ? GetReplicaKey(replica) : choice.key, "Biom0");

            DivideIntoSentences(replica_text);
        }
    }
    
    public Choice SelectSingleChoice(Replica replica)
    {
        // A null choices list is treated as empty.
        var choices = replica.choices ?? Enumerable.Empty<Choice>();
        foreach (var choice in choices)
        {
            if (Condition.Test(choice.Condition))
                return choice;
        }

        return null;
    }

    public void startMonolog(TextAsset name, bool cutscene_monolog = true, bool self_deactivate = false,
        float self_deactive_time = 2, BaseReward[] baseReward = null)
    {
        if (!could_start)
        {
            return;
        }

        _onFinishBaseReward = baseReward;
        
        // Skipping stays off until onShowNext runs.
        skippable = false;
        this.self_deactivate = self_deactivate;
        this.self_deactive_time = self_deactive_time;
        this.cutscene_monolog = cutscene_monolog;
        // loadDialog sets CurrentDialogName, which GetReplicaKey needs, so it must run before
        // init_monolog.
        loadDialog(name);
        init_monolog();
        // Set before the first chunk so Update handles input from the start.
        active = true;
        // Запустить показ.
        showReplica(true);

        anim.SetBool("show", true);
    }

    private void Finish()
    {
        // Сообщить о том, что текущий текст прекратил показываться.
        if (cutscene_monolog)
        {
            // Only cutscene monologs signal that their step has finished.
            EventManager.TriggerEvent(EventList.CutsceneStepFinished);
        }

        anim.SetBool("show", false);
        active = false;
        // Rewards are claimed on every Finish, including forced_close.
        BaseReward.Claim(_onFinishBaseReward);
    }

    private System.Collections.IEnumerator process(string text, float cur_id)
    {
        text_gui.text = "";
        text_gui.font = MultiLocalization.Instance.getCurrentFont();

        text_gui.text = text;
        forced_skip = true;
        activated = false;

        // Self-deactivating mode advances after self_deactive_time whatever the settings;
        // otherwise it waits wait_before_next_replica and advances only if SubAutoSkip is on,
        // leaving input to advance.
        if (self_deactivate)
        {
            yield return new WaitForSeconds(self_deactive_time);
            skip_next();
        }
        else
        {
            yield return new WaitForSeconds(wait_before_next_replica);
            if (Settings.SubAutoSkip)
            {
                skip_next();
            }
        }
    }

    private void show(string text, float cur_id = 0)
    {
        // Вызывается, когда нужно поставить один текст на дисплей.
        if (!activated)
        {
            forced_skip = false;
            activated = true;

            process_en = process(text, cur_id);
            StartCoroutine(process_en);
        }
    }
}
