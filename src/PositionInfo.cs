/*
 * Keeps a compass HUD up to date: twice a second it shows the player's facing direction as one
 * letter and the X and Z coordinates of the current chunk. In debug builds it also shows the exact
 * block position, which Tab toggles. In other builds that label is destroyed at start. The refresh
 * loop runs as a coroutine started in Start and restarted whenever Enabled is set to true.
 */
using System.Collections;
using Assets.Scripts.Tools;
using UnityEngine;

    public class PositionInfo : MonoBehaviour
    {
        #region Fields

        [SerializeField] private UILabel _directionLabel;
        [SerializeField] private UILabel _chunkLabelX;
        [SerializeField] private UILabel _chunkLabelZ;
        [SerializeField] private UILabel _positionLabel;
        [SerializeField] private Transform _compas;
        private Player _player;

        #endregion

        #region Properties

        /// <summary>
        /// Panel height in screen units: background height times its x scale over the NGUI screen
        /// ratio, rounded up. For example 41 times 1 over 2 gives 21.
        /// </summary>
        public int Height
        {
            get { return Mathf.CeilToInt(_directionLabel.transform.parent.FindChild("Background").GetComponent<UISprite>().height * 
                _directionLabel.transform.parent.FindChild("Background").GetComponent<UISprite>().transform.localScale.x / Tools.NGUIScreenRatio); }
        }

        public bool IsCompasVisible
        {
            set { _compas.gameObject.SetActive(value); }
        }

        public bool Enabled
        {
            get { return gameObject.activeSelf; }
            // Hiding the object stops its coroutines, so showing it again starts a new refresh
            // loop.
            set
            {
                gameObject.SetActive(value);
                if (value)
                {
                    StartCoroutine(UpdateLabel());
                }
            }
        }

        #endregion

        #region Private methods

        private void Start()
        {
            _player = Player.Instance;
            StartCoroutine(UpdateLabel());

            if (Debug.isDebugBuild)
            {
                // A stored DEBUG_INFO of 0 hides the debug label; when the key is missing the
                // default is 1, which keeps it visible.
                if (PlayerPrefs.GetInt("DEBUG_INFO", 1) == 0)
                    _positionLabel.gameObject.SetActive(false);
            }
            else
            {
                Destroy(_positionLabel.gameObject);
            }
        }

        private IEnumerator UpdateLabel()
        {
            while (true)
            {
                // Nothing is updated until the player is in a chunk, and the loop still waits 0.5
                // s per pass.
                if (_player.Chunk != null)
                {
                    _directionLabel.text = _player.GetPlayerDirection().ToString().Substring(0, 1);
                    _chunkLabelX.text = _player.Chunk.Position.X.ToString();
                    _chunkLabelZ.text = _player.Chunk.Position.Z.ToString();

                    if (Debug.isDebugBuild)
                    {
                        if (Input.GetKey(KeyCode.Tab))
                        {
                            // Toggles on each pass while Tab is held, not once per key press.
                            _positionLabel.gameObject.SetActive(!_positionLabel.gameObject.activeSelf);
                        }
                        _positionLabel.text = string.Format("{0}, {1}, {2}", _player.Position3i.x, _player.Position3i.y,
                            _player.Position3i.z);
                        // In debug builds this adds to the wait below, so a pass takes about 1 s
                        // instead of 0.5 s.
                        yield return new WaitForSeconds(0.5f);
                    }
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        #endregion
    }
