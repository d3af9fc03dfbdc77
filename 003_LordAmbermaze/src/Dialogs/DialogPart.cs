/*
 * Turns one dialog replica into screen-sized text parts and steps through them. The constructor
 * splits text into DialogSmallPart chunks, each kept under a character limit that is lower for
 * Chinese, Japanese and Korean. When at most one choice passes its condition, that choice's
 * localized text becomes the shown parts. ShowNext types one part per call through the manager's
 * typewriter; after the last part it claims the replica's reward and, unless there are several
 * choices, moves the manager on to the next replica. Choice navigation wraps around the choices
 * list, and Clear destroys created objects through a caller-supplied delegate.
 */
using System;
using Febucci.UI.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Dialogs.Config;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text;

namespace LordAmbermaze.Dialogs
{
    /// <summary>
    /// One chunk of dialog text plus an id. ShowNext maps the id to a color and, for id 1, to the
    /// hero sprite.
    /// </summary>
    public class DialogSmallPart
    {
        public string Text;
        public int Id;

        public DialogSmallPart(string text, int id)
        {
            Text = text;
            Id = id;
        }
    }

    public class DialogPart
    {
        /// <summary>
        /// Text colors by part id. ShowNext uses key 1 for part ids 0 and 1 and key 2 for all
        /// others; ShowLastReplica always uses key 1.
        /// </summary>
        private Dictionary<int, Color32> _textColor = new Dictionary<int, Color32>
        {
            {1, new Color32(202, 202, 202, 255)},
            {2, new Color32(202, 202, 202, 255)},
            {3, new Color32(202, 202, 202, 255)},
            {4, new Color32(202, 202, 202, 255)},
            {5, new Color32(202, 202, 202, 255)},
            {123, new Color32(202, 202, 202, 255)},
            {32, new Color32(52, 52, 52, 255)}
        };

        private bool IsAsian =>
            KeyMultiLocalization.isChinese() ||
            KeyMultiLocalization.isJapanese() ||
            KeyMultiLocalization.isKorean();

        /// <summary>
        /// Limit on visible characters per part. The bound is strict, so a packed chunk holds at
        /// most 69 or 149 visible characters.
        /// </summary>
        private int MaxCharacters => IsAsian ? 70 : 150;

        private readonly List<GameObject> choices = new List<GameObject>();
        private readonly List<GameObject> texts = new List<GameObject>();
        private List<DialogSmallPart> parts = new List<DialogSmallPart>();
        private List<string> lastReplica = new List<string>();
        /// <summary>
        /// Index into choices. MoveUp and MoveDown keep it within 0..Count-1 by wrapping.
        /// </summary>
        private int selectedId;

        /// <summary>
        /// Fixed at construction: true when more than one choice passes its condition. In that case
        /// ShowNext never advances to another replica by itself.
        /// </summary>
        private readonly bool haveChoices;
        private readonly bool needMakeChoice;

        private int currentPartId;
        private int lastReplicaId;
        private string lastText;

        private float speedMultiplier = 2.4f;
        /// <summary>
        /// Sentence pattern: a run of other characters ending in one of the listed terminal marks
        /// or a closing parenthesis. Text after the last such mark belongs to no match.
        /// </summary>
        private readonly string patternSmall = @"[^\.\!\?…。！？\)]*[\.\!\?…。！？\)]";
        /// <summary>
        /// Same run, but the final character may also be a Latin or accented letter, '&gt;', '(',
        /// ')' or '$', so a trailing sentence without a mark still matches. Used unless the
        /// language is Chinese, Japanese or Korean.
        /// </summary>
        private readonly string patternBig = @"[^\.\!\?…。！？\)]*[\.\!\?…。！？\)(a-zA-Zà-ÿÀ-ß>)$]";
        private readonly DialogManager manager;
        private readonly Replica replica;
        private Choice prevChoice;
        private GameObject charText;
        private GameObject textContainer;
        private TextMeshProUGUI textGui => manager.TextMesh;
        /// <summary>
        /// Default translation key: the dialog name, a slash, and the replica id formatted with a
        /// fixed culture, so the key does not depend on the current culture.
        /// </summary>
        private string TranslationId => $"{manager.CurrentDialogName}/{replica.id.ToString(CultureInfo.GetCultureInfo("ru-RU"))}";

        /// <summary>
        /// Each call either shows the next part or, once all parts have been shown, finishes the
        /// replica. The call after the last part claims the reward and advances.
        /// </summary>
        public void ShowNext()
        {
            var txtField = manager.TextMesh;
            manager.Clear();

            if (currentPartId < parts.Count)
            {
                var part = parts[currentPartId];
                Color color;
                switch (part.Id)
                {
                    case 1:
                    case 0:
                        color = _textColor[1];
                        // Only choice text (id 1) changes the character sprite, and only when the
                        // replica names one.
                        if (part.Id == 1 && !string.IsNullOrEmpty(replica.hero_sprite))
                            manager.SetCharSprite(replica.hero_sprite, false);
                        break;
                    default:
                        color = _textColor[2];
                        break;
                }

                manager.TypeWriter.ShowText(part.Text);
                lastText = part.Text;
                textGui.color = color;
                currentPartId++;
            }
            else
            {
                if (replica.reward != null)
                {
                    Reward.Claim(replica.reward);
                }

                if (!haveChoices)
                {
                    // With zero or one passing choice, that single choice is selected. With none,
                    // the replica's link or an entry from random_link is followed.
                    var choice = SelectSingleChoice();
                    if (choice != null)
                    {
                        manager.SelectReplica(choice, true);
                    }
                    else
                    {
                        var rndLink = replica.link;
                        // random_link is cycled, not drawn at random. RandNum is advanced before
                        // use and wraps to 0, so with three links and RandNum at 0 the picks go 1,
                        // 2, 0, 1. RandNum lives on the manager and is therefore shared across
                        // replicas.
                        if (replica.random_link != null && replica.random_link.Length != 0)
                        {
                            manager.RandNum += 1;
                            if (manager.RandNum >= replica.random_link.Length)
                                manager.RandNum = 0;
                            rndLink = replica.random_link[manager.RandNum];
                        }
                        manager.SelectReplica(rndLink);
                    }
                }
            }
        }

        public void MoveUp()
        {
            if (choices.Count == 0)
                return;

            
            // Wraps past the last choice to the first; for example, with 3 choices, index 2 moves
            // to 0.
            selectedId++;
            if (selectedId > choices.Count - 1)
                selectedId = 0;

            SelectId();
        }

        /// <summary>
        /// Counts the choices whose condition passes. A null choices array counts as none.
        /// </summary>
        public bool HaveManyChoices()
        {
            var haveManyChoices = 0;
            foreach (var choice in replica.choices ?? Enumerable.Empty<Choice>())
            {
                if (!Condition.Test(choice.Condition)) continue;
                haveManyChoices++;
            }
            
            return haveManyChoices > 1;
        }

        public Choice SelectSingleChoice()
        {
            // Returns the first choice whose condition passes, in array order, or null when none
            // passes.
            foreach (var choice in replica.choices ?? Enumerable.Empty<Choice>())
            {
                if (!Condition.Test(choice.Condition)) continue;
                return choice;
            }

            return null;
        }

        public void MoveDown()
        {
            if (choices.Count == 0)
                return;

            // Wraps below 0 to the last index.
            selectedId--;
            if (selectedId < 0)
                selectedId = choices.Count - 1;

            SelectId();
        }

        public void SelectId()
        {
            for (var i = 0; i < choices.Count; i++)
            {
                var hover = choices[i].transform.Find("TextMeshPro").gameObject;
            }

            var selectedHover = choices[selectedId].transform.Find("TextMeshPro").gameObject;
        }

        public GameObject GetSelectedItem()
        {
            if (choices.Count == 0)
                return null;
            // Returns the selected choice's child named TextMeshPro; returns null when there are
            // no choices.
            return choices[selectedId].transform.Find("TextMeshPro").gameObject;
        }

        public void SelectChoice()
        {
            // Acts as if the selected choice's button had been clicked. It indexes choices
            // directly, so at least one choice must exist.
            choices[selectedId].transform.Find("TextMeshPro").gameObject.GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// Parts are added in this order. First, a fixed message with id 0 when the previous
        /// choice's text exceeds 100 characters. Next, a fixed message with id 2 when the replica
        /// has its own text. Last, unless several choices pass, the single passing choice's
        /// localized text with id 1.
        /// </summary>
        public DialogPart(DialogManager manager, Replica replica, Choice prevChoice = null)
        {
            this.manager = manager;
            this.replica = replica;
            this.prevChoice = prevChoice;

            if (prevChoice != null)
            {
                if (prevChoice.text.Length > 100)
                {
                    DivideIntoSentences(
                        "Dialog Manager working wrong (prevChoice). Let the developer know.", 0);
                }
            }

            if (!string.IsNullOrEmpty(replica.text))
            {
                DivideIntoSentences("Dialog Manager working wrong (replica.text). Let the developer know.", 2);
            }

            if (HaveManyChoices())
            {
                haveChoices = true;
            }
            else
            {
                haveChoices = false;
                var choice = SelectSingleChoice();
                if (choice != null)
                {
                    // A choice with an empty key uses the replica's TranslationId instead.
                    var cKey = string.IsNullOrEmpty(choice.key) ? TranslationId : choice.key;
                    var text = KeyMultiLocalization.tr(cKey, "Biom0");

                    DivideIntoSentences(text, 1);
                }
            }
        }

        /// <summary>
        /// Uses the same greedy packing as DivideIntoSentences, but fills lastReplica for
        /// ShowLastReplica and always uses patternSmall.
        /// </summary>
        public void DivideIntoSentencesLastReplica(string text)
        {
            var pattern = patternSmall;
            var result = "";
            foreach (Match m in Regex.Matches(text, pattern))
            {
                if (m.Success)
                {
                    var test = result + m;
                    if (IsStringLessThanLimit(test, MaxCharacters))
                    {
                        result += m;
                    }
                    else
                    {
                        lastReplica.Add(result.Trim());
                        result = m.ToString();
                    }
                }
            }

            if (result.Length > 0)
            {
                lastReplica.Add(result.Trim());
            }

            if (Regex.Matches(text, pattern).Count == 0)
            {
                lastReplica.Add(text);
            }
        }

        /// <summary>
        /// Greedily packs consecutive matches into one chunk while its visible length stays under
        /// MaxCharacters, then starts a new chunk with the match that overflowed. Example with a
        /// limit of 150: sentences of 80 and 60 visible characters join to 140; adding a third of
        /// 20 would make 160, so the 140-character chunk is stored and the third starts the next
        /// one. A single match longer than the limit becomes its own oversized chunk.
        /// </summary>
        public void DivideIntoSentences(string text, int id)
        {
            var str = text;
            var pattern = IsAsian ? patternSmall : patternBig;
            var result = "";
            foreach (Match m in Regex.Matches(str, pattern))
            {
                if (m.Success)
                {
                    var test = result + m;
                    if (IsStringLessThanLimit(test, MaxCharacters))
                    {
                        result += m;
                    }
                    else
                    {
                        // A match that overflows an empty chunk produces no empty part; it simply
                        // becomes the new chunk.
                        if (result.Length > 0)
                            parts.Add(new DialogSmallPart(result.Trim(), id));
                        result = m.ToString();
                    }
                }
            }

            if (result.Length > 0)
            {
                parts.Add(new DialogSmallPart(result.Trim(), id));
            }

            // Text with no match at all is kept whole as one part, however long it is.
            if (Regex.Matches(str, pattern).Count == 0)
            {
                parts.Add(new DialogSmallPart(str, id));
            }
        }

        private bool IsStringLessThanLimit(string str, int limit)
        {
            // Anything between '<' and '>' is removed before measuring, one tag at a time because
            // the match is lazy; for example, "<b>Hi</b>" measures 2.
            const string patternBraces = @"<.*?>";
            return Regex.Replace(str, patternBraces, "").Length < limit;
        }

        /// <summary>
        /// Counts the chunks that splitting with patternSmall and MaxCharacters would produce,
        /// using a local list and leaving parts unchanged.
        /// </summary>
        public int DivideIntoSentencesTest(string text)
        {
            var str = text;
            var pattern = patternSmall;
            var result = "";

            var parts = new List<DialogSmallPart>();

            foreach (Match m in Regex.Matches(str, pattern))
            {
                if (m.Success)
                {
                    var limit = MaxCharacters;
                    var test = result + m;
                    if (IsStringLessThanLimit(test, limit))
                    {
                        result += m;
                    }
                    else
                    {
                        parts.Add(new DialogSmallPart(result.Trim(), 0));
                        result = m.ToString();
                    }
                }
            }

            if (result.Length > 0)
            {
                parts.Add(new DialogSmallPart(result.Trim(), 0));
            }


            if (Regex.Matches(str, pattern).Count == 0)
            {
                parts.Add(new DialogSmallPart(str, 0));
            }

            return parts.Count;
        }

        /// <summary>
        /// Shows one lastReplica chunk per call directly in the text field, without the typewriter.
        /// Calls manager.Finish once every chunk has been shown.
        /// </summary>
        public void ShowLastReplica()
        {
            var color = _textColor[1];
            var txtField = manager.TextMesh;
            manager.Clear();

            if (lastReplicaId < lastReplica.Count)
            {
                var text = lastReplica[lastReplicaId];
                txtField.text = text;
                txtField.font = KeyMultiLocalization.Instance.getCurrentFont();
                txtField.color = color;
                lastReplicaId++;
            }
            else
            {
                manager.Finish();
            }
        }

        /// <summary>
        /// Coroutine typewriter. For each visible character it sets the whole text: the revealed
        /// prefix as is, and the rest inside a fully transparent color tag, so the layout stays
        /// fixed while characters appear. Color tags inside the hidden rest are removed so they do
        /// not override the transparency.
        /// </summary>
        private IEnumerator Process(string text, int charId)
        {
            textGui.text = "";
            textGui.font = KeyMultiLocalization.Instance.getCurrentFont();
            var lastLetter = '8';

            var id = 0;
            var skip = false;
            foreach (var letter in text)
            {
                // Characters from '<' up to '>' get no step of their own. The step at '>' reveals
                // the whole tag at once, so markup never shows half-written.
                if (letter == '<')
                {
                    // skip it
                    skip = true;
                }

                if (letter == '>')
                {
                    skip = false;
                }

                id++;
                if (!skip)
                {
                    var newText = new StringBuilder();
                    newText.Append(text.Substring(0, id));
                    newText.Append("<color=#00000000>");
                    text.Substring(id);
                    newText.Append(Regex.Replace(text.Substring(id), $"<#\\w+>|</color>", ""));
                    newText.Append("</color>");
                    textGui.text = newText.ToString();

                    // Each delay is divided by speedMultiplier (2.4): about 0.0625 s after a
                    // comma, 0.125 s for a space after '.', '!' or '?', and about 0.0146 s
                    // otherwise.
                    if (letter == ',')
                    {
                        yield return new WaitForSeconds(0.15f / speedMultiplier);
                    }
                    else if ((letter == ' ' && lastLetter == '.') || (letter == ' ' && lastLetter == '!') ||
                             (letter == ' ' && lastLetter == '?'))
                    {
                        yield return new WaitForSeconds(0.3f / speedMultiplier);
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.035f / speedMultiplier);
                    }

                    lastLetter = letter;
                }
            }
            
            // The continue marker appears only after the last character has been revealed.
            manager.ContinueObj.SetActive(true);
        }

        public void ShowFullText()
        {
            // Does nothing unless the typewriter is still running. Otherwise it stops it and puts
            // up the full text of the part ShowNext last showed.
            if (!manager.TypeWriter.isShowingText)
                return;

            manager.TypeWriter.StopShowingText();
            manager.TextAnimator.textFull = lastText;
            manager.ContinueObj.SetActive(true);
        }

        public void Clear(Action<GameObject> destroy)
        {
            // Button listeners are removed before each object is handed to the caller's destroy
            // delegate. Both lists are then emptied and the continue marker hidden.
            foreach (var choice in choices)
            {
                var btn = choice.transform.Find("TextMeshPro").gameObject.GetComponent<Button>();
                if (btn != null)
                    btn.onClick.RemoveAllListeners();
                destroy.Invoke(choice);
            }

            foreach (var txt in texts)
            {
                var btn = txt.transform.Find("TextMeshPro").gameObject.GetComponent<Button>();
                if (btn != null)
                    btn.onClick.RemoveAllListeners();
                destroy.Invoke(txt);
            }

            choices.Clear();
            texts.Clear();
            manager.ContinueObj.SetActive(false);
        }
    }
}
