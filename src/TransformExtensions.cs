using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Содержит расширяющие функции класса <see cref="Transform"/>
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// Ищет дочерний объект рекурсивно по указанному имени.
    /// </summary>
    /// <param name="parent">Префаб, в котором производить поиск.</param>
    /// <param name="name">Имя объекта, который следует найти.</param>
    /// <returns>Искомый объект, или <c>null</c>, если поиск не дал положительного результата. </returns>
    public static Transform FindChildRecursively(this Transform parent, string name)
    {
        if (parent == null)
        {
            throw new ArgumentNullException("parent");
        }

        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).name == name)
            {
                return parent.GetChild(i);
            }

            var result = parent.GetChild(i).FindChildRecursively(name);
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Ищет дочерний объект рекурсивно по указанному тэгу.
    /// </summary>
    /// <param name="parent">Префаб, в котором производить поиск.</param>
    /// <param name="tag">Тэг объекта, который следует найти.</param>
    /// <returns>Искомый объект, или <c>null</c>, если поиск не дал положительного результата. </returns>
    public static Transform FindChildTagRecursively(this Transform parent, string tag)
    {
        if (parent == null)
        {
            throw new ArgumentNullException("parent");
        }

        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).CompareTag(tag))
            {
                return parent.GetChild(i);
            }

            var result = parent.GetChild(i).FindChildTagRecursively(tag);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }

    /// <summary>
    /// Ищет дочерние объекты рекурсивно по указанному имени.
    /// </summary>
    /// <param name="parent">Префаб, в котором производить поиск.</param>
    /// <param name="name">Имя объекта, который следует найти.</param>
    /// <returns>Массив искомых объектов, или пустой массив, если поиск не дал положительного результата. </returns>
    public static Transform[] FindChildsRecursively(this Transform parent, string name)
    {
        if (parent == null)
        {
            throw new ArgumentNullException("parent");
        }

        List<Transform> result = new List<Transform>();
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).name == name)
            {
                result.Add(parent.GetChild(i));
            }

            FindChildsRecursivelyWorker(parent.GetChild(i), name, result);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Рекурсивно ищет все дочерние объекты с именем <paramref name="name"/> внутри объекта <paramref name="parent"/>
    /// </summary>
    /// <param name="parent">Объект, дочерние элементы которого следует просмотреть.</param>
    /// <param name="name">Имя объекта, который следует найти.</param>
    /// <param name="result">Список, с результатами поиска.</param>
    private static void FindChildsRecursivelyWorker(Transform parent,  string name, ICollection<Transform> result)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).name == name)
            {
                result.Add(parent.GetChild(i));
            }
            FindChildsRecursivelyWorker(parent.GetChild(i), name, result);
        }
    }

    /// <summary>
    /// Рекурсивно меняет слой по для указанного объекта и всех его дочерних элементов
    /// </summary>
    /// <param name="parent">Объект, дочерние элементы которого следует просмотреть.</param>
    /// <param name="name">Имя слоя. На который следует произвести смену.</param>
    public static void ChangeLayersRecursively(this Transform parent, string name)
    {
        int layer = LayerMask.NameToLayer(name);
        parent.ChangeLayersRecursively(layer);
    }

    /// <summary>
    /// Рекурсивно меняет слой по для указанного объекта и всех его дочерних элементов
    /// </summary>
    /// <param name="parent">Объект, дочерние элементы которого следует просмотреть.</param>
    /// <param name="layer">Слой. На который следует произвести смену.</param>
    public static void ChangeLayersRecursively(this Transform parent, int layer)
    {
        parent.gameObject.layer = layer;
        foreach (Transform child in parent)
        {
            child.gameObject.layer = layer;
            child.ChangeLayersRecursively(layer);
        }
    }

    /// <summary>
    /// Рекурсивно ищет все дочерние компоненты <paramref name="T"/> внутри объекта.
    /// </summary>
    /// <param name="parent">Объект, дочерние элементы которого следует просмотреть.</param>
    /// <returns>Массив найденных компонентов типа <paramref name="T"/>.</returns>
    /// <exception cref="ArgumentNullException">Указатель <paramref name="parent"/> является пустым.</exception>
    public static T[] GetComponentsInChildrenRecursively<T>(this Transform parent) where T : Component
    {
        if (parent == null)
        {
            throw new ArgumentNullException("parent");
        }

        List<T> result = new List<T>();
        for (int i = 0; i < parent.childCount; i++)
        {
            result.AddRange(parent.GetChild(i).GetComponents<T>());
            GetComponentsInChildrenRecursivelyWorker<T>(parent.GetChild(i), result);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Рекурсивно ищет все дочерние компоненты <paramref name="T"/> внутри объекта <paramref name="parent"/>
    /// </summary>
    /// <param name="parent">Объект, дочерние элементы которого следует просмотреть.</param>
    /// <param name="result">Список, с результатами поиска.</param>
    private static void GetComponentsInChildrenRecursivelyWorker<T>(Transform parent, List<T> result) where T : Component
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            result.AddRange(parent.GetChild(i).GetComponents<T>());
            GetComponentsInChildrenRecursivelyWorker<T>(parent.GetChild(i), result);
        }
    }

    /// <summary>
    /// Уничтожет все компоненты типа Т и их производных типов.
    /// </summary>
    /// <typeparam name="T">Тип уничтожаемого компонента.</typeparam>
    /// <param name="trans">Устанавливаемый трансформ.</param>
    public static void DestroyComponentRecursively<T>(this Transform trans) where T : Component
    {
        foreach (var item in trans.GetComponentsInChildrenRecursively<T>())
        {
            UnityEngine.Object.Destroy(item);
        }
    }

    public static void ChangeLabelFont(this Transform transform)
    {
    }
}
