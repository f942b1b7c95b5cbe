/*
 * Holds the help window's serialized references and swaps its label fonts on Start. IsShowing
 * always returns false.
 */
using UnityEngine;

public class HelpWnd : MonoBehaviour {

    [SerializeField]
    private UIButtonAdv _doneBtn;
    [SerializeField]
    private UITablePositioned _table;
    [SerializeField]
    private UIPanel _panel;

	// Use this for initialization
	void Start () {
        transform.ChangeLabelFont();
    }

    public UISprite Background;	
    public static bool IsShowing
    {
        get { return false; }
    }
}
