/*
 * Runs a two-mode capture button: in photo mode a press requests a screenshot, in video mode each
 * press toggles between starting and stopping a recording, and a second button cycles the mode.
 * Both modes and both recording states are kept as indexes that are advanced cyclically, and the
 * sprite of each button is swapped to match. Every resulting request leaves through the
 * ActionPerformed event as a MediaShareAction. While recording, a TweenColor on the action button
 * blinks. Leaving video mode, or an external StopRecording call, ends an active recording first.
 */
using System;
using System.Runtime.CompilerServices;
using Assets.Scripts.Tools;
using UnityEngine;

    public class MediaShare : MonoBehaviour
    {
        private enum ActionMode
        {
            Photo,
            Video
        }

        private enum VideoMode
        {
            Rec,
            Stop
        }

        private const string OS = "Android/";
        /// <summary>
        /// Width-to-height factor for the action button background; a height of 128 gives a width
        /// of 62.
        /// </summary>
        private const float SpriteRatio = 0.484375f;
        private int _currentModeIndex;
        /// <summary>
        /// Starts at Stop, so the first press in video mode advances to Rec. Rec is 0 and Stop is
        /// 1, so this index also selects from _videoModes.
        /// </summary>
        private int _currentVideoModeIndex = (int) VideoMode.Stop;
        private readonly string _photo = string.Format("{0}Photo", OS);
        /// <summary>
        /// Ordered by video state index: while recording (Rec, 0) the button shows the Stop sprite,
        /// and while idle (Stop, 1) it shows the Rec sprite.
        /// </summary>
        private readonly string[] _videoModes = {string.Format("{0}Stop", OS), string.Format("{0}Rec", OS)};
        /// <summary>
        /// Switch-button sprite names, indexed by _currentModeIndex, so Photo is 0 and Video is 1.
        /// </summary>
        private readonly string[] _modes = {"PhotoMode", "VideoMode"};
        /// <summary>
        /// Color tween with tweenGroup 2 on the action button; it stays null if none is found, and
        /// the blink helpers then only reset the color.
        /// </summary>
        private TweenColor _blinkButton;
        public UIButtonAdv ActionButton;
        public UIButtonAdv ActionSwitchButton;

        private ActionMode CurrentMode
        {
            get { return (ActionMode) _currentModeIndex; }
        }

        private VideoMode CurrentVideoMode
        {
            get { return (VideoMode) _currentVideoModeIndex; }
        }

        public bool Enabled
        {
            get { return gameObject.activeSelf; }
            // Whenever the object is shown or hidden during an active recording, the blink tween
            // is switched back on.
            set
            {
                gameObject.SetActive(value);
                if (CurrentMode == ActionMode.Video && CurrentVideoMode == VideoMode.Rec)
                {
                    StartBlinkingButton();
                }
            }
        }

        private void Awake()
        {
            // Sizes the background from its current height, e.g. height 128 gives width 62.
            ActionButton.Background.width = (int) (ActionButton.Background.height*SpriteRatio);
            ActionButton.Clicked += ActionButtonOnClicked;
            ActionSwitchButton.Clicked += ActionSwitchButtonOnClicked;
            // Applies the initial photo-mode sprite before any click can happen.
            SetActionButton();

            // If several tweens carry group 2, the last one found is used.
            for (int i = 0; i < ActionButton.GetComponents<TweenColor>().Length; ++i)
            {
                if (ActionButton.GetComponents<TweenColor>()[i].tweenGroup == 2) _blinkButton = ActionButton.GetComponents<TweenColor>()[i];
            }
        }

        /// <summary>
        /// The switch button works only when both capabilities exist, and the action button needs
        /// at least one. With recording only, the mode advances one step, which from the initial
        /// Photo mode lands on Video.
        /// </summary>
        public void EnableSwitchCameraStatus(bool isRecordingSupported, bool isMakingPhotoSupport)
        {
            ActionSwitchButton.Enabled = isRecordingSupported && isMakingPhotoSupport;
            ActionButton.Enabled = isRecordingSupported || isMakingPhotoSupport;

            if (isRecordingSupported && !isMakingPhotoSupport)
            {
                SetNextActionMode();
            }
        }

        /// <summary>
        /// Does nothing unless a recording is active. Otherwise it moves the state back to Stop,
        /// which restores the Rec sprite, stops blinking and raises StopRecording.
        /// </summary>
        public void StopRecording()
        {
            if (CurrentMode == ActionMode.Video && CurrentVideoMode == VideoMode.Rec)
            {
                SetNextVideoMode();
                StopBlinkingButton();
                OnActionPerformed(MediaShareAction.StopRecording);
            }
        }

        private Action<MediaShareAction> _actionPerformed;

        /// <summary>
        /// The accessors lock the instance, so subscribing from different threads does not lose
        /// handlers.
        /// </summary>
        public event Action<MediaShareAction> ActionPerformed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _actionPerformed += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _actionPerformed -= value; }
        }

        protected virtual void OnActionPerformed(MediaShareAction actionMode)
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // cannot make it null.
            var handler = _actionPerformed;
            if (handler != null) handler(actionMode);
        }

        private void ActionButtonOnClicked()
        {
            // The video state is toggled before the switch below, so the action reflects the new
            // state: idle becomes Rec and sends StartRecording.
            if (CurrentMode == ActionMode.Video)
            {
                SetNextVideoMode();
            }

            MediaShareAction action;
            switch (CurrentMode)
            {
                case ActionMode.Photo:
                    action = MediaShareAction.TakeScreenshot;
                    break;
                case ActionMode.Video:
                    switch (CurrentVideoMode)
                    {
                        case VideoMode.Rec:
                            action = MediaShareAction.StartRecording;
                            StartBlinkingButton();
                            break;
                        case VideoMode.Stop:
                            action = MediaShareAction.StopRecording;
                            StopBlinkingButton();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            OnActionPerformed(action);
        }

        private void ActionSwitchButtonOnClicked()
        {
            SetNextActionMode();
        }

        /// <summary>
        /// An active recording is ended first, so switching to photo mode never leaves a recording
        /// running.
        /// </summary>
        private void SetNextActionMode()
        {
            StopRecording();
            // Wraps over the two modes: Photo to Video to Photo.
            if (++_currentModeIndex >= _modes.Length)
            {
                _currentModeIndex = 0;
            }
            ActionSwitchButton.normalSprite = _modes[_currentModeIndex];

            SetActionButton();
        }

        /// <summary>
        /// Toggles between the two states and shows the sprite for the new state, e.g. from Stop
        /// (1) it wraps to Rec (0) and shows the Stop sprite.
        /// </summary>
        private void SetNextVideoMode()
        {
            if (++_currentVideoModeIndex >= _videoModes.Length)
            {
                _currentVideoModeIndex = 0;
            }
            
            ActionButton.normalSprite = _videoModes[_currentVideoModeIndex];
        }

        private void SetActionButton()
        {
            string action;
            switch (CurrentMode)
            {
                case ActionMode.Photo:
                    action = _photo;
                    break;
                case ActionMode.Video:
                    // Entering video mode always shows the idle Rec sprite. This matches the video
                    // state, which StopRecording has left at Stop.
                    action = _videoModes[(int) VideoMode.Stop]; 
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Sets both the displayed sprite and the button's normal sprite, so hover and press
            // states return to the right image.
            ActionButton.Background.spriteName = ActionButton.normalSprite = action;
        }
        
        private void StartBlinkingButton()
        {
            if (_blinkButton != null)
                _blinkButton.enabled = true;
        }

        private void StopBlinkingButton()
        {
            if (_blinkButton != null)
                _blinkButton.enabled = false;
            // Restores the button color, since disabling the tween can leave it mid-blink.
            ActionButton.ResetDefaultColor();
        }

        /// <summary>
        /// Hides all banner ads if a banner appears while a recording is active.
        /// </summary>
        private void OnBannerCoverShowen(AdProvider adProvider, AdPivot pivot, int offset)
        {
            if (CurrentMode == ActionMode.Video && CurrentVideoMode == VideoMode.Rec)
            {
                AdsManager.HideAllBannerAds(false);
            }
        }

        /// <summary>
        /// Returns a square screen-space rect centered on the action button. Its side is the
        /// background height divided by the NGUI screen ratio; a height of 100 and a ratio of 2
        /// give a 50-pixel square from center-25 to center+25.
        /// </summary>
        public Rect GetColliderRect(Camera currentCamera)
        {

            Vector3 middleScreenPoint = ActionButton.transform.position;
            middleScreenPoint = currentCamera.WorldToScreenPoint(middleScreenPoint);

            float buttonWidth = ActionButton.Background.height/Tools.NGUIScreenRatio;
            Rect rect = new Rect(middleScreenPoint.x - buttonWidth/2f, middleScreenPoint.y - buttonWidth/2f, buttonWidth, buttonWidth);
            Logger.Log(Logger.LogComponents.Other, " rect " + rect);
            return rect;
        }
    }
