/*
 * Formats an integer with its digits grouped in threes and separated by spaces.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.UI.FinishStat.Formatter
{
    public class DigitFormatter : IFormatter
    {
        public string Format(int digits)
        {
            var format = "000";
            var pushFigs = new Stack<string>();

            // Peels off three digits at a time, zero-padded. For 1234567 it pushes "567", then
            // "234", leaving 1. The stack enumerates last-in first, giving "1 234 567"; 1005 gives
            // "1 005". Values below 1000, including negatives, skip the loop.
            while (digits >= 1000)
            {
                var head = digits / 1000;
                var remaining = digits - head * 1000;
                pushFigs.Push(remaining.ToString(format));
                digits = head;
            }

            var resultString = new System.Text.StringBuilder();
            resultString.Append(digits.ToString());
            
            foreach (var pushFig in pushFigs)
            {
                resultString.Append(" ");
                resultString.Append(pushFig);
            }

            return resultString.ToString();
        }
    }
}
