/*
 * Refreshes an NGUI label once per second, either with the network read queue (events read against
 * buffer end) or with free text that other code writes into Text through the static Instance.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class NetworkDebug : MonoBehaviour
{
    private NetworkWorker _network;


    private void Awake()
    {
        Label = GetComponent<UILabel>();
        _network = NGUITools.FindActive<NetworkWorker>().FirstOrDefault();

        // The mode is chosen once here, so a connection made later does not switch this label to
        // queue output.
        if (_network != null && _network.IsConnected)
            StartCoroutine(UpdateNetworkLabel());
        else
            StartCoroutine(UpdateLabel());
        

        // A second instance throws, so only one may exist in a scene.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            throw new System.InvalidOperationException();
        }
    }

    IEnumerator UpdateNetworkLabel()
    {
        while (true)
        {
            Label.text = string.Format("Read queue: {0}/{1}", _network.ReadEventsCount, _network.BufferEnd);
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator UpdateLabel()
    {
        while (true)
        {
            Label.text = Text;
            yield return new WaitForSeconds(1);
        }
    }


    public static NetworkDebug Instance { get; private set; }

    public UILabel Label { get; private set; }

    public string Text { get; set; }
}
