/*
 * Draws one shield icon per shield point from a prefab under this transform. Init stores the sizes
 * and builds the icons; UpdateShield then switches each icon on or off.
 */
using System.Collections.Generic;
using LordAmbermaze.Core;
using UnityEngine;

public class SimpleShieldUI : MonoBehaviour, IShieldUI
{
    [SerializeField]
    GameObject shieldPrefab;

    int _maxShield;

    int _maxHp;

    readonly List<AnimatedShield> shieldUIs = new List<AnimatedShield>();
    public void UpdateShield(float currentShield)
    {
        // Icon i is on when i + 1 <= currentShield: with 2 icons and 1 point, the first is on and
        // the second off.
        for (var i = 0; i < _maxShield; i++)
        {
            shieldUIs[i].Set(i + 1 <= currentShield);
        }
    }

    public void Init(int maxShield, int maxHp)
    {
        _maxHp = maxHp;
        _maxShield = maxShield;
        PopulateHearts();
    }

    public void Hide()
    {
        foreach (var item in shieldUIs)
        {
            item.Hide();
        }
    }

    private void PopulateHearts()
    {
        shieldUIs.Clear();

        for (int i = 1; i <= _maxShield; i++)
        {
            GameObject shieldUI = Instantiate(shieldPrefab, Vector3.zero, Quaternion.identity, transform);
            shieldUI.transform.localPosition = GetPos2(i);

            var animatedShield = shieldUI.GetComponent<AnimatedShield>();
            shieldUIs.Add(animatedShield);
        }
    }
    Vector2 GetPos(int id)
    {
        float y = -0.3f;
        float minX = -0.6f;
        float stepX = (0.6f - minX) / (_maxShield + 1);
        return new Vector2(minX + stepX * id, y);
    }

    Vector2 GetPos2(int id)
    {
        float y = -0.467f;

        float startX = 0.445f;
        float stepX = 0.3f;

        // Icons step 0.3 left from 0.445, shifted a further 0.3 left per hit point: with maxHp 3,
        // icon 1 sits at x = -0.455 and icon 2 at -0.755.
        return new Vector2(startX - stepX * (id - 1) - _maxHp * stepX, y);
    }
}
