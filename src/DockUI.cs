using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Определяет положение объекта относительно НЕ ГЛОБАЛЬНЫХ координат другого объекта
/// Родитель и объект, которого мы док хотим должны быть только одним UIWidget и BoxCollider по таблице не меньше
/// </summary>
[AddComponentMenu("NGUI/DockUI")]
public class DockUI : MonoBehaviour
{
    /// <summary>
    /// Тип докинга по горизонтали или вертикали
    /// </summary>
    public enum Dock
    {
        Horizontal,
        Vertical
    }
    /// <summary>
    /// Возможный изначальный тип пивота объекта. Если NotForced тогда берётся пивот, который указан в компоненте объекта.
    /// В противном случае берется пивот с учетом ввода пользователя.
    /// </summary>
    public enum Pivot
    {
        Right = 1,
        Left = -1,
        Center = 0,
        NotForced = -2
    }

    /// <summary>
    /// Единицы, в которых мы хотим отступить от родителя
    /// </summary>
    public enum OffsetType
    {
        /// <summary>
        /// Относительная ширина родителя
        /// </summary>
        ParentSizeX,
        /// <summary>
        /// Ширина экрана
        /// </summary>
        ScreenWidth,
        /// <summary>
        /// Высота экрана
        /// </summary>
        ScreenHeight,
        /// <summary>
        /// Пиксели
        /// </summary>
        Pixels
    }

    /// <summary>
    /// Тип докинга
    /// </summary>
    public Dock Docking;
    /// <summary>
    /// Изначальный тип пивота объекта. Если NotForced тогда берётся пивот, который указан в компоненте объекта.
    /// В противном случае берется пивот с учетом ввода пользователя.
    /// </summary>
    public Pivot ForcePivot = Pivot.NotForced;
    /// <summary>
    /// Ссылка на спрайт родителя
    /// </summary>
    public GameObject ParentSpriteUI;
    /// <summary>
    /// Сторона родителя для положения
    /// </summary>
    public UIAnchor.Side ParentSide;
    /// <summary>
    /// Сторона текущего объекта
    /// </summary>
    public UIAnchor.Side Side;
    /// <summary>
    /// На сколько мы хотим отступить от родителя
    /// </summary>
    public float OffsetFromParent;
    public OffsetType OffsetTypeIs = OffsetType.ScreenWidth;
    /// <summary>
    /// Произошла ли локация
    /// </summary>
    public bool Located { get; private set; }
    /// <summary>
    /// Locate now not in inspector
    /// </summary>
    public bool LocateNow;

    #region MonoBehaviour methods

    void Start()
    {
        Locate(false);
    }
    #endregion

    /// <summary>
    /// Указывает на то, что объект необходимо расположить
    /// </summary>
    public void Locate(bool forceLocate = true)
    {
        StartCoroutine(LocateCoroutine(forceLocate));
    }

    /// <summary>
    /// Корутина по расположению виджета, если родитель ещё не расположен - то сначала расположаем его
    /// </summary>
    public IEnumerator LocateCoroutine(bool forceLocate = true)
    {
        yield return new WaitForEndOfFrame();
        if (!forceLocate && Located)
        {
            yield break;
        }

       DockUI parentDockUI = ParentSpriteUI.GetComponent<DockUI>();
       if (parentDockUI != null && !parentDockUI.Located)
       {
            yield return parentDockUI.LocateCoroutine();
       }

        UIWidget parentUIWidget = ParentSpriteUI.GetComponentInChildren<UIWidget>();
        UIWidget.Pivot parentPivot = UIWidget.Pivot.Center;
        var parentSizeX = ParentSpriteUI.transform.localScale.x;
        var parentSizeY = ParentSpriteUI.transform.localScale.y;

        if (parentUIWidget != null)
        {
            parentPivot = parentUIWidget.pivot;
            parentSizeX = parentUIWidget.width;
            parentSizeY = parentUIWidget.height;
        }

        UIWidget uiWidget = GetComponent<UIWidget>();
        UIWidget.Pivot pivot = UIWidget.Pivot.Center;
        var sizeX = transform.localScale.x;
        var sizeY = transform.localScale.y;

        if (uiWidget != null)
        {
            pivot = uiWidget.pivot;
            sizeX = uiWidget.width * uiWidget.relativeSize.x;
            sizeY = uiWidget.height * uiWidget.relativeSize.y;

        }
        else
        {
            switch (ForcePivot)
            {
                case Pivot.Left:
                    pivot = UIWidget.Pivot.Left;
                    break;
                case Pivot.Right:
                    pivot = UIWidget.Pivot.Right;
                    break;
            }

            var widgetBounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
            sizeX = widgetBounds.size.x;
            sizeY = widgetBounds.size.y;
        }

        int parentSign = GetSideSign(ParentSide);
        int sign = GetSideSign(Side);
        float parentPivotSign = GetPivotSign(parentPivot);
        float pivotSign = GetPivotSign(pivot);
        float offsetX = OffsetFromParent;
        float offsetY = OffsetFromParent;
        switch (OffsetTypeIs)
        {
            case OffsetType.ParentSizeX:
                offsetX *= parentSizeX;
                break;
            case OffsetType.ScreenWidth:
                offsetX *= Screen.width;
                break;
            case OffsetType.ScreenHeight:
                offsetY *= Screen.height;
                break;
        }
        var x = transform.localPosition.x;
        var y = transform.localPosition.y;
        switch (Docking)
        {
            case Dock.Horizontal:
				                x = ((parentSign - parentPivotSign)*parentSizeX / 2f + ParentSpriteUI.transform.localPosition.x +
				                     sizeX/2f*(pivotSign - sign) + offsetX +sign);
                break;
            case Dock.Vertical:
                y = ((parentSign - parentPivotSign) * parentSizeY + ParentSpriteUI.transform.localPosition.y + sizeY / 2f * (pivotSign - sign) + offsetY + sign);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        transform.localPosition = new Vector3(x, y, transform.localPosition.z);
        Located = true;
    }

    /// <summary>
    /// Получить сторону в координатной системме
    /// </summary>
    private int GetSideSign(UIAnchor.Side side)
    {
        int ret = 0;
        switch (side)
        {
            case UIAnchor.Side.BottomLeft:
            case UIAnchor.Side.Left:
            case UIAnchor.Side.TopLeft:
            case UIAnchor.Side.Bottom:
                ret = -1;
                break;
            case UIAnchor.Side.Top:
            case UIAnchor.Side.TopRight:
            case UIAnchor.Side.Right:
            case UIAnchor.Side.BottomRight:
                ret = 1;
                break;
        }
        return ret;
    }

    /// <summary>
    /// Получить сторону пивота
    /// </summary>
    private int GetPivotSign(UIWidget.Pivot pivot)
    {
        int ret = 0;
        switch (pivot)
        {
            case UIWidget.Pivot.TopLeft:
            case UIWidget.Pivot.Left:
            case UIWidget.Pivot.BottomLeft:
                ret = -1;
                break;
            case UIWidget.Pivot.TopRight:
            case UIWidget.Pivot.Right:
            case UIWidget.Pivot.BottomRight:
                ret = 1;
                break;
        }
        return ret;
    }
}
