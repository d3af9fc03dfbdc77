/*
 * Statue panel whose OnClick does nothing, so Use never opens purchase approval.
 */
using UnityEngine;

namespace LordAmbermaze.UI.Statues
{
    public class StatueCardsPanelViewer : StatueCardsPanel
    {
        internal override void OnClick()
        {
        }
    }
}
