/*
 * Shows the world clock and the player's chunk and file coordinates in a label refreshed once per
 * second, only in debug builds, with Tab toggling the panel and the choice kept in PlayerPrefs.
 */
using System.Collections;
using Assets.Scripts.Map;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class PlayerDebug : MonoBehaviour
{
    private UILabel _label;
    private Player _player;
    private Vector3i _oldPos;

    void Awake()
    {
    }

    private void Start()
    {
        _label = GetComponent<UILabel>();

        // Outside debug builds the whole panel is destroyed and no coroutine starts.
        if (!Debug.isDebugBuild)
        {
            Destroy(_label.panel.gameObject);
            return;
        }



        // The key defaults to 1, so the panel shows until someone hides it.
        if (PlayerPrefs.GetInt("DEBUG_INFO", 1) == 0)
            _label.panel.enabled = false;

        _player = Player.Instance;
        StartCoroutine(UpdateLabel());
    }

    System.Collections.IEnumerator UpdateLabel()
    {
        while (true)
        {
            // Tab is polled only at each one-second step, so a held key flips the panel once per
            // second and a short press between steps is missed.
            if (Input.GetKey(KeyCode.Tab))
            {
                _label.panel.enabled = !_label.panel.enabled;
                PlayerPrefs.SetInt("DEBUG_INFO", _label.panel.enabled ? 1 : 0);

            }


            Vector2i playerPos = _player.Chunk.Position;
            Vector2i playerFileCoords = FileBase.GetFileCoords(new Vector2i(playerPos.X, _player.Chunk.Position.Z));


            _label.text = string.Format("time: {0}\r\nChnk:{1},{2}, fl:{3},{4}",
                TimeController.Instance.Now.ToString("h:mm tt"),
                _player.Chunk.Position.X,
                _player.Chunk.Position.Z,
                playerFileCoords.X,
                playerFileCoords.Z);
            _oldPos = _player.Position3i;
            yield return new WaitForSeconds(1);
        }
    }
}
