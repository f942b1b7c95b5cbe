/*
 * Shows a localized loading label beside a child Loader. Start turns the loader on, and the
 * Enabled setter ties the loader to this object's active flag.
 */
using Assets.Scripts.Enums;
using UnityEngine;

public class BottomItemLoader : MonoBehaviour
{
    public new bool Enabled
    {
        get { return gameObject.activeSelf; }
        set
        {
            gameObject.SetActive(value);
            if (_loader == null) return;
            // When the object is shown, a loader that is already running is left alone. In every
            // other case the loader is set to the new value, so hiding always stops it.
            if (_loader.Enabled)
            {
                if (value) return;
            }

            _loader.Enabled = value;
        }
    }

    private Loader _loader;
    private UILabel _loaderLabel;

    private void Awake()
    {
		_loader = GetComponentInChildren<Loader>();
        _loaderLabel = transform.GetComponentInChildren<UILabel>();

        _loaderLabel.text = Language.Get(LangResources.MainMenu.LOADING) + "...";
    }

    private void Start()
    {
        _loader.Enabled = true;
    }
}
