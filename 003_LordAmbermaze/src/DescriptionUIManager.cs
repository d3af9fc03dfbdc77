/*
 * Shows pooled description panels next to world objects. ShowDescription takes the first panel
 * that is not in use, gives it a text getter, shows it and positions it once on the canvas;
 * HideDescription hides the panel and returns it to the pool. Awake sets the static Instance and
 * hides every panel. Placement uses the object's position relative to
 * GameMaster.BattleGround.PlayerNextPos to choose which side of the object the panel goes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using LordAmbermaze.Player.State;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class DescriptionUIManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is only valid once this object's Awake has run; a later instance
    /// replaces it.
    /// </summary>
    public static DescriptionUIManager Instance;
    [SerializeField] Canvas _canvas;
    [SerializeField]
    private List<DescriptionUIPanel> _panels;
    [SerializeField] private Vector2 offset = new Vector2(0, 0.5f); // Смещение относительно артефакта
    public Camera _mainCamera;
    /// <summary>
    /// A panel that appears as a value here is in use, so at most _panels.Count objects can show
    /// descriptions at once.
    /// </summary>
    private Dictionary<Transform, DescriptionUIPanel> _activePanels = new Dictionary<Transform, DescriptionUIPanel>();
    private RectTransform _canvasRect;
    Func<string> _strGetter;
    
    void Awake()
    {
        Instance = this;
        _canvasRect = _canvas.GetComponent<RectTransform>();

        foreach (var panel in _panels)
        {
            panel.SetVisibility(false);
        }
    }

    public void ShowDescription(Transform artifactTransform, Func<string> strGetter)
    {
        _strGetter = strGetter;
        // An object that already has a panel keeps its current text and position.
        if (_activePanels.ContainsKey(artifactTransform))
            return;

        var panel = _panels.FirstOrDefault(p => !_activePanels.ContainsValue(p));
        if (panel == null)
        {
            Debug.LogWarning("Нет свободных UI-панелей для описаний");
            return;
        }

        panel.SetText(strGetter);
        panel.SetVisibility(true);
        
        _activePanels[artifactTransform] = panel;

        // The position is computed only here, so the panel does not follow the object if it moves
        // later.
        UpdatePanelPosition (artifactTransform, panel);
    }

    public void HideDescription(Transform artifactTransform)
    {
        if (_activePanels.TryGetValue(artifactTransform, out var panel))
        {
            panel.SetVisibility(false);
            _activePanels.Remove(artifactTransform);
        }
    }

    private void UpdatePanelPosition(Transform artifactTransform, DescriptionUIPanel panel)
    {

        // Вычисляем направление смещения относительно персонажа
        Vector2 playerPos = (Vector2)artifactTransform.position - GameMaster.BattleGround.PlayerNextPos;
        // The direction keeps only the dominant axis: a relative offset of (2, -1) gives (1, 0),
        // and a tie such as (1, 1) gives (0, 0).
        Vector2 direction = new Vector2(
           Mathf.Sign(playerPos.x) * (Mathf.Abs(playerPos.x) > Mathf.Abs(playerPos.y) ? 1 : 0),
            Mathf.Sign(playerPos.y) * (Mathf.Abs(playerPos.y) > Mathf.Abs(playerPos.x) ? 1 : 0)
        );

        // Рассчитываем мировые координаты с учетом позиции артефакта
        Vector3 worldPosition = artifactTransform.position + (Vector3)direction * 0.5f;


        // Конвертируем мировые координаты в экранные
        Vector2 screenPoint = _mainCamera.WorldToScreenPoint(worldPosition);

        // Конвертируем экранные координаты в локальные координаты Canvas
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            _canvas.GetComponent<RectTransform>(), screenPoint, null, out var localPoint))
        {
            // Устанавливаем направляющее смещение панели
            Vector2 directionalOffset = CalculateOffset(direction);
            Vector2 finalPosition = localPoint + directionalOffset;

            // Ограничиваем позицию панели в пределах Canvas
            finalPosition.x = Mathf.Clamp(finalPosition.x, -800f + 20f, 800f - 20f);
            finalPosition.y = Mathf.Clamp(finalPosition.y, -450f + 15f, 450f - 15f);

            panel.RectTransform.anchoredPosition = finalPosition;
        }
    }


    /// <summary>
    /// Vertical directions are checked first, although direction never has both components
    /// non-zero.
    /// </summary>
    private Vector2 CalculateOffset(Vector2 direction)
    {
        // Направляющее смещение панели
        if (direction.y > 0)
            return new Vector2(0, 80f); // Сверху
        else if (direction.y < 0)
            return new Vector2(0, -80f); // Снизу
        else if (direction.x > 0)
            return new Vector2(160f, 0); // Справа
        else if (direction.x < 0)
            return new Vector2(-160f, 0); // Слева

        // A tie direction gets no offset, so the panel sits on the shifted anchor point.
        return Vector2.zero;
    }
}
