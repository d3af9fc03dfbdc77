/*
 * Shows a price's amount as text on a child TextMeshPro; Init looks the text component up on every
 * call and stores the price.
 */
using LordAmbermaze.Core;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.Prices
{
    public class ItemPrice : MonoBehaviour, IItemPrice
    {
        Price _price;

        TextMeshPro textMesh;

        public void Init(Price price)
        {
            textMesh = GetComponentInChildren<TextMeshPro>();
            _price = price;
            textMesh.text = price.GetAmount().ToString();
        }
    }
}
