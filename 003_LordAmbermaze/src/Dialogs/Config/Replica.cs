/*
 * Serializable shapes for one dialog line and the choices under it, plus text shortening for
 * choice buttons. short_text cuts the translated choice text down to whole clauses under 105
 * characters. If none fit, it falls back to short_text2, which keeps only the first sentence and
 * marks the cut with a tilde.
 */
using System;
using System.Text.RegularExpressions;

namespace LordAmbermaze.Dialogs.Config
{
    [Serializable]
    public class Replica
    {
        public float id;
        public string text;
        public string name;
        public string description;
        public int char_id;
        public string sprite;
        public string hero_sprite;
        public float link; //если 0 - то конец диалога
        public float[] random_link;
        public float wait_time = 5f;
        public Core.Reward[] reward;

        public float[] scale;

        public Choice[] choices;
        /// <summary>
        /// When positive, getReplica replaces choices with those of the replica having this id.
        /// </summary>
        public float choices_copy;
    }

    [Serializable]
    public class Choice
    {
        public string text;
        public string key;
        [NonSerialized]
        public string short_text_;
        public float link;
        public float[] random_link;
        public Core.Reward[] Reward;
        public Core.Condition[] Condition;
        public string comparator;
        public string hero_sprite;
        public bool force_prev;
        public bool full_text;

     

        /// <summary>
        /// Returns the number of rewards as text, or null when Reward is null.
        /// </summary>
        public String toString() 
        {
            if (Reward != null)
                return Reward.Length.ToString();
            return null;
        }

        public string short_text2()
        {
            if (full_text)
            {
                return text;
            }

            string result;

            // Matches up to the first . ? ! or … followed by whitespace and then either the end of
            // text or optional punctuation and an uppercase letter.
            string pattern = @"^.*?[.?!…](?=\s+(?:$|\p{P}*\p{Lu}))";
            Match m = Regex.Match(MultiLocalization.tr(text), pattern);

            if (m.Success)
            {
                result = m.ToString();
                // This compares against the untranslated text, and the no-match branch returns
                // untranslated text too.
                if (result != text)
                    result += "~";
            }
            else
                result = text;

            return result;
        }

        public string short_text
        {
            get
            {
                if (full_text)
                {
                    return text;
                }

                int textLength = 105;
                string pattern = @"[^\.\!\?\…\)\,]*[\.\!\?\…\)\,]";

                string tr = MultiLocalization.tr(text);

                if (tr.Length < textLength)
                    return tr;
                string result = "";

                // Clauses end at . ! ? … ) or a comma. A clause that would reach 105 characters is
                // skipped, but later shorter clauses may still be appended.
                foreach (Match m in Regex.Matches(tr, pattern))
                {
                    if (m.Success)
                    {
                        if (result.Length + m.Length < textLength)
                            result += m;
                    }
                }

                if (result.Length == 0)
                {
                    result = short_text2();
                }

                return result;
            }

            set 
            {
                short_text_ = value;
            }
        }

    }
}
