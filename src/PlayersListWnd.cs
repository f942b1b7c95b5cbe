/*
 * Shows a window that lists the players of a room and the chat history of whichever one is
 * selected. Show sorts the given players by name, then a coroutine rebuilds the player rows a
 * frame later; clicking a row fills the message table from ChatHistory. While visible, the window
 * listens for incoming chat messages, appending them live for the selected player, and for the
 * escape key, which closes it. Close hides the window, removes those subscriptions and raises
 * Closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using static Assets.Scripts.Enums.LangResources;
using UnityEngine;

    public class PlayersListWnd : MonoBehaviour
    {
        public UIButtonAdv BackButton;
        public ListImageItem PlayerListItem;

        public UITable PlayersTable;
        public UIScrollView PlayesrPanel;

        public UITable MessageTable;
        public UIScrollView MessagePanel;
        public ListItem MessageListItem;
        public UILabel Label;
        public UILabel WorldLabel;
        private List<PlayerInfo> _enemies;
        private bool _enabled;

        /// <summary>
        /// Static so other code can check whether any players list is on screen.
        /// </summary>
        public static bool IsShowing { get; private set; }

        /// <summary>
        /// Row whose messages are shown; it is null until a row is clicked, and chat updates are
        /// ignored while it is null.
        /// </summary>
        public ListImageItem SelectedItem { get; set; }

        public bool Visible
        {
            get { return _enabled; }

            // Subscriptions are added on show and removed on hide, so the window reacts to chat
            // and escape only while visible. Banners are hidden on both transitions.
            private set
            {
                _enabled = value;
                gameObject.SetActive(value);
                IsShowing = value;
                AdsManager.HideAllBannerAds(false);

                if (value)
                {
                    Multiplayer.Instance.ChatMsgReceived += InstanceOnChatMsgReceived;
                    PlayerInput.Instance.EscapePressed += BackButtonOnClick;
                   SelectedItem = null;
                }
                else
                {
                    Multiplayer.Instance.ChatMsgReceived -= InstanceOnChatMsgReceived;
                    PlayerInput.Instance.EscapePressed -= BackButtonOnClick;
                }
            }
        }

        /// <summary>
        /// Backing delegate for Closed; the accessors lock the instance.
        /// </summary>
        private Action _closed;

        public event Action Closed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _closed += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _closed -= value; }
        }

        private void OnClosed()
        {
            Action handler = _closed;
            if (handler != null) handler();
        }

        private void Start()
        {
            transform.ChangeLabelFont();
        }

        private void Awake()
        {
            BackButton.GetComponentInChildren<UILabel>().text = Language.Get("HelpWnd_BACK");
            BackButton.Clicked += BackButtonOnClick;

            Label.text = Language.Get("GameMenuWnd_PLAYERS_LIST");

            // Localizes the label under the child named 2.SelectUser.
            transform.Find("2.SelectUser").GetComponentInChildren<UILabel>().text = Language.Get("PlayersListWnd_MESSAGE");
        }

        /// <summary>
        /// Sorts the caller's list in place. The title count includes players with empty names,
        /// although AddPlayerItem later skips them.
        /// </summary>
        public void Show(List<PlayerInfo> enemies)
        {
            _enemies = enemies;
            _enemies.Sort(new RoomComparatorByUsersName());
            SelectedItem = null;
            Visible = true;
            Label.text = string.Format("Players ({0})", _enemies.Count);
            StartCoroutine(ShowCoroutine());
        }

        /// <summary>
        /// The sender is the text before the first "&gt; ": "abc&gt; hi" gives "abc". Messages
        /// without that marker are ignored.
        /// </summary>
        private void InstanceOnChatMsgReceived(string msg, bool isSystemMessage)
        {
            if (SelectedItem == null)
            {
                return;
            }

            var nameEndingIndex = msg.IndexOf("> ", StringComparison.Ordinal);
            if (nameEndingIndex < 0)
            {
                return;
            }

            var playerName = msg.Substring(0, nameEndingIndex);
            if (playerName == SelectedItem.GetValue<PlayerInfo>().Name)
            {
                // With more than one stored message, only the newest is appended. For the first
                // message the whole panel is rebuilt, replacing the "no messages" placeholder.
                if (ChatHistory.Get(playerName).Count > 1)
                {
                    AddMessage(ChatHistory.Get(playerName).Last());
                    MessageTable.Reposition();
                }
                else
                {
                    StartCoroutine(ShowMessagesCoroutine(SelectedItem));
                }
            }
        }

        /// <summary>
        /// Waits a frame before rebuilding and another before repositioning. Unity destroys objects
        /// only at the end of the frame, so the table must not lay out the removed rows.
        /// </summary>
        private IEnumerator ShowCoroutine()
        {
            yield return new WaitForEndOfFrame();

            foreach (var listItem in PlayersTable.GetChildList())
            {
                Destroy(listItem.gameObject);
            }

            foreach (var enemy in _enemies)
            {
                AddPlayerItem(enemy);
            }

            foreach (var listItem in MessageTable.GetChildList())
            {
                Destroy(listItem.gameObject);
            }

            yield return new WaitForEndOfFrame();
            PlayersTable.Reposition();
        }

        private void AddPlayerItem(PlayerInfo info)
        {
            // Players without a name get no row.
            if (string.IsNullOrEmpty(info.Name))
            {
                return;
            }

            // Created under the window's parent, then moved into the table with unit scale and
            // zero position so the table controls layout.
            var item = NGUITools.AddChild(transform.parent.gameObject, PlayerListItem.gameObject).GetComponent<ListImageItem>();
            var skin = SkinHelper.GetSkin(info.SkinId);
            item.Sprite = skin.Id;
            item.Text = info.Name;
            item.SetValue(info);

            item.transform.parent = PlayersTable.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            item.OnClick += (i) => { StartCoroutine(ShowMessagesCoroutine(i)); };
        }

        /// <summary>
        /// Selects the item and replaces the message list with a chat-disabled notice, the stored
        /// history or a no-messages line. A null item only clears the list.
        /// </summary>
        private IEnumerator ShowMessagesCoroutine(ListItem item)
        {
            yield return new WaitForEndOfFrame();
            SelectedItem = (ListImageItem) item;

            foreach (var listItem in MessageTable.GetChildList())
            {
                Destroy(listItem.gameObject);
            }

            if (!OptionsStorage.EnableChat)
            {
                AddMessage(Language.Get("CHAT_ChatDisabled"));
            }
            else if (item != null)
            {
                var player = item.GetValue<PlayerInfo>();

                var chat = ChatHistory.Get(player.Name);
                if (chat != null)
                {
                    foreach (var message in chat)
                    {
                        AddMessage(message);
                    }
                }
                else
                {
                    AddMessage(string.Format(Messages.NoMessagesFromPlayer, player.Name));
                }
            }

            MessageTable.Reposition();
            MessagePanel.ResetPosition();
        }

        private void AddMessage(string message)
        {
            var item = NGUITools.AddChild(MessageTable.gameObject, MessageListItem.gameObject).GetComponent<ListItem>();
            item.EnableBackground(false);
            item.TextColor = Color.white;
            item.Text = message;
            // Anchors the row to the scroll view so it takes that width.
            item.SetAnchor(MessagePanel.transform);
        }

        private void BackButtonOnClick()
        {
            Audio.PlayButtonClick();
            Close();
        }

        public void SetRoomName(string roomName)
        {
            // Localized prefix, then ": " and the room name.
            WorldLabel.text = string.Format(Language.Get("MainMenu_ROOMNAME") + ": {0}", roomName);
        }

        public void Close()
        {
            // Hiding first removes the subscriptions before Closed handlers run.
            Visible = false;
            OnClosed();
        }

        public class RoomComparatorByUsersName : IComparer<PlayerInfo>
        {
            /// <summary>
            /// Case-insensitive ordinal comparison, so "bob" and "Bob" are equal and their relative
            /// order after sorting is not fixed.
            /// </summary>
            public int Compare(PlayerInfo o1, PlayerInfo o2)
            {
                return string.Compare(o1.Name, o2.Name, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
