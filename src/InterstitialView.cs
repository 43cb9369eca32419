/*
 * Builds and runs a full-screen ad overlay on the shared canvas: an optional video with mute,
 * close and replay controls, a bottom install panel, and a promo image shown after the video or in
 * its place. The object is also its own countdown coroutine: once Play or ShowStaticOnly starts
 * it, MoveNext lowers secondsLeft once per real-time second, fills the progress bar and unlocks
 * the close button at zero. Methods rely on earlier ones: Play and RestartVideo use the player
 * made by CreateVideoView, ShowPromoAnimation uses the close button made by Play or
 * ShowStaticOnly, and HideInfoGroup uses the panel made by CreateInstallPanel. The end of the
 * video, or an early close, switches staticMode on; this stops progress updates, keeps the panel
 * shown and plays the promo animation, and the next close tap invokes the closed callback. The
 * animations run as coroutines on the close button component, so one StopAllCoroutines call on it
 * cancels all of them, including the delayed restore of the sleep timeout.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using OBTAVEL;
using System;
using System.Net;
using UnityEngine.EventSystems;

namespace OBTAVEL.ADS.TargetAd
{
    /// <summary>
    /// The class implements IEnumerator so the same instance can be handed to
    /// CoroutineHandler.Start as the countdown loop; Reset does nothing.
    /// </summary>
    public sealed class InterstitialView : IEnumerator
    {
        /// <summary>
        /// Source of the video path, promo image path and status, icon and name that the views are
        /// built from.
        /// </summary>
        private readonly CachedApp cachedApp;

        /// <summary>
        /// Invoked at most once, when the video reaches its end; it is cleared afterwards, and
        /// PressClose clears it first to skip the reward.
        /// </summary>
        private Action onRewarded;
        private Action onRestart;
        private Action closedAction;
        private Action<PointerEventData> clickAction;
        /// <summary>
        /// Seconds before close is allowed: positive counts down, 0 shows "X" and unlocks close on
        /// the next tick, -1 means close is open and the loop ticks every frame.
        /// </summary>
        private int secondsLeft;
        /// <summary>
        /// Fixed at construction from the canvas shape; every layout branch below reads it, so
        /// later orientation changes are not followed.
        /// </summary>
        private bool isPortrait;

        /// <summary>
        /// Set once by Destroy; public methods, MoveNext and HideInfoGroup check it and stop early.
        /// </summary>
        public bool disposed;

        /// <summary>
        /// Holds the sleep timeout in force before playback set NeverSleep, so RestoreSleepTimeout
        /// can put it back.
        /// </summary>
        private int screenSleepDelay = Screen.sleepTimeout;

        /// <summary>
        /// True while no video is playing (static content, ended, skipped or failed); it gates
        /// progress updates, auto-hiding of the panel and whether close invokes closedAction.
        /// </summary>
        private bool staticMode;
        /// <summary>
        /// Handle of this object's countdown loop, kept so Destroy can stop it.
        /// </summary>
        private Coroutine mainAction;
        /// <summary>
        /// Running fade of the panel's CanvasGroup; stopped before each new fade so two never fight
        /// over alpha.
        /// </summary>
        private Coroutine visibleInfoGroupAction;
        /// <summary>
        /// Pending auto-hide of the panel; ShowInfoGroup and HideInfoGroup cancel it.
        /// </summary>
        private Coroutine bottomPanelDelay;
        /// <summary>
        /// CanvasGroup of the install panel, used for fading it and for turning its raycasts on and
        /// off.
        /// </summary>
        private CanvasGroup infoGroup;

        /// <summary>
        /// Readiness callback from CreateVideoView; Play unsubscribes it so a replay's Prepare does
        /// not fire it again, and OnVideoError calls it with null.
        /// </summary>
        private UnityEngine.Video.VideoPlayer.EventHandler onShownCallback;
        public UnityEngine.Video.VideoPlayer handler;
        private Text closeTimer;
        /// <summary>
        /// The close hit area; besides taking taps it hosts the animation coroutines, so it must
        /// exist before any animation starts.
        /// </summary>
        public PointerClickHandler closeButton;

        private RawImage rawView;
        private RawImage rawBgView;
        private Image promoImage;
        /// <summary>
        /// Length in seconds of every slide, resize and fade; speeds are derived from it so each
        /// animation ends in this time.
        /// </summary>
        private const float openInterDuration = 0.7f;

        private GridLayoutGroup panelGridLayout;

        private GameObject muteButtonObj;
        private GameObject muteButtonIndicatorObj;
        private GameObject videoContainerObj;

        private RectTransform rootRect;
        private RectTransform progressRect;
        private RectTransform promoRect;
        private RectTransform installButtonRect;
        private RectTransform bottomPanelRect;
        private RectTransform nameRect;
        private RectTransform marketInfoRect;
        private RectTransform restartButtonRect;

        /// <summary>
        /// Landscape install button size in canvas units; it is also the right margin kept free for
        /// that button in landscape text layout.
        /// </summary>
        private const float btnSizeInstall = 130;
        /// <summary>
        /// Fractions of canvas height: the larger pair sizes the invisible hit areas of the mute
        /// and close buttons and the smaller pair their visible part, chosen by orientation.
        /// </summary>
        private const float btnSizeYScalePortrait = 0.0822f;
        private const float btnVisibleSizeYScalePortrait = 0.0486f;
        private const float btnSizeYScaleHorizontal = 0.11f;
        private const float btnVisibleSizeYScaleHorizontal = 0.065f;


        /// <summary>
        /// Only builds the grey full-screen root and the empty promo holder; the video, buttons and
        /// panel are added by later calls.
        /// </summary>
        public InterstitialView(CachedApp cachedApp, Action closed, Action<PointerEventData> click, int delaySeconds, AdContent content)
        {
            this.cachedApp = cachedApp;
            this.closedAction = closed;
            this.clickAction = click;

            if(content == AdContent.StaticOnly)
            {
                staticMode = true;
            }

            // Portrait when the canvas is taller than wide, e.g. 1080x1920.
            isPortrait = ServiceContainer.canvas.sizeDelta.x < ServiceContainer.canvas.sizeDelta.y;
            secondsLeft = delaySeconds;

            // Root stretched over the whole canvas; destroying it in Destroy removes every view
            // this class creates.
            var rootObject = CanvasConstructor.AddObject("HomeVideo", ServiceContainer.canvas, out rootRect, new Vector4(0, 0, 1, 1), Rect.zero, 0.5f, 0.5f, null);
            rootObject.AddComponent<RawImage>().color = new Color(0.4f, 0.4f, 0.4f);

            // Promo holder with its pivot at the top, so a fitted promo image sits against the top
            // edge and the space left over lies below it.
            CanvasConstructor.AddObject("Promo", rootRect, out promoRect, new Vector4(0, 0, 1, 1), Rect.zero, 0.5f, 1, null);

            // With static content the whole screen is the ad, so any tap on the root reports a
            // click.
            if (staticMode)
            {
                rootObject.AddComponent<PointerClickHandler>().OnClick(click);
            }
        }

        /// <summary>
        /// Replays the video from the promo screen: hides the replay button, leaves static mode,
        /// shrinks the panel back, fades the promo out and prepares the player again;
        /// OnVideoRestartCompleted starts playback once it is ready.
        /// </summary>
        private void RestartVideo(PointerEventData eventData = null)
        {
            restartButtonRect.gameObject.SetActive(false);

            staticMode = false;

            handler.prepareCompleted += OnVideoRestartCompleted;
            // A one-second close delay for the replay: MoveNext shows "1", then "X" a second
            // later.
            secondsLeft = 1;

            // The panel auto-hides five seconds into the replay; until then it stays visible over
            // the video.
            DelayedCallHandler.Invoke(this, HideInfoGroup, 5, true, unscaledTime: true);

            var panelHeight = CalculateBottomPanelHeight();
            // The stop below also ends the wait that restores the sleep setting, so it is restored
            // here, before the replay saves it again.
            RestoreSleepTimeout();
            closeButton.StopAllCoroutines();
            // Animates the panel from its enlarged promo height back to the normal height used
            // during playback.
            closeButton.StartCoroutine(DOSizeBottomPanel(false, panelHeight));

            if (promoImage)
            {
                closeButton.StartCoroutine(DOAlpha(promoImage, 0, openInterDuration));
                // The faded promo stops taking taps, so taps reach the video layer beneath.
                promoImage.raycastTarget = false;
            }

            // Preparing again fires prepareCompleted, which now reaches only
            // OnVideoRestartCompleted because Play removed the onShown handler.
            handler.Prepare();
        }

        /// <summary>
        /// Adds a VideoPlayer on the root that renders into a texture shown by two RawImages,
        /// builds the hidden video layers, the progress bar and the hidden replay button, then
        /// prepares the video one frame later; onShown fires when preparation is done, or with null
        /// on error.
        /// </summary>
        public void CreateVideoView(UnityEngine.Video.VideoPlayer.EventHandler onShown, Action onRewarded, Action onRestart)
        {
            if (disposed) return;

            handler = rootRect.gameObject.AddComponent<UnityEngine.Video.VideoPlayer>();
            handler.playOnAwake = false;
            handler.source = VideoSource.Url;
            handler.renderMode = VideoRenderMode.RenderTexture;

            handler.errorReceived += OnVideoError;
            handler.url = cachedApp.GetVideoPath();
            // The end of the video is handled like a finished view: reward, switch to static mode
            // and show the promo.
            handler.loopPointReached += OnVideoCompleted;

            this.onRewarded = onRewarded;
            this.onRestart = onRestart;
            onShownCallback = onShown;
            handler.prepareCompleted += onShownCallback;

            RectTransform rt;
            videoContainerObj = CanvasConstructor.AddObject("VideoContainer", rootRect, out rt, new Vector4(0, 0, 1, 1), Rect.zero, 0.5f, 0.5f);
            // Moved to first sibling so the video sits behind the promo, buttons and panel added
            // under the same root.
            rt.SetAsFirstSibling();

            var bg = CanvasConstructor.AddObject("Video bg", rt, new Vector4(0, 0, 1, 1), Rect.zero, 0.5f, 0.5f);
            rawBgView = bg.AddComponent<RawImage>();

            // A translucent black layer over the enveloping background copy; it also takes the
            // taps that show or hide the info panel.
            var backGround = CanvasConstructor.AddObject("Video blur", rt, new Vector4(0, 0, 1, 1), Rect.zero, 0.5f, 0.5f);
            backGround.AddComponent<RawImage>().color = new Color(0, 0, 0, 150f/255f);


            var pointerClick = backGround.AddComponent<PointerClickHandler>();
            pointerClick.OnClick(TapOnVideo);

            var viewGO = CanvasConstructor.AddObject("Video view", rt, out RectTransform viewTransform);
            
            rawView = viewGO.AddComponent<RawImage>();
            // The sharp video image ignores raycasts so taps fall through to the tap layer
            // beneath.
            rawView.raycastTarget = false;

            // Kept hidden until Play or a replay has a texture to show.
            videoContainerObj.SetActive(false);

            //The GreenBar
            var go = CanvasConstructor.AddObject("progress", rootRect, out progressRect, Vector4.zero, new Rect(0, 0, 0, 7), 0.5f, 0);
            // The progress bar is 7 units high and anchored bottom-left; MoveNext widens it by
            // setting anchorMax.x to the fraction of the video played.
            go.AddComponent<RawImage>().color = new Color(0, 9f/10f, 1, 1);

            var playBtn = UnityEngine.Resources.Load<Sprite>("HomeAds/btnPlay");
            // The replay button exists only if its sprite loads; other code checks
            // restartButtonRect before using it.
            if(playBtn)
            {
                var restartButton = CanvasConstructor.AddObject("RestartBtn", promoRect, out restartButtonRect);
                restartButton.AddComponent<Image>().sprite = playBtn;
                restartButton.AddComponent<PointerClickHandler>().OnClick(RestartVideo);
                restartButton.AddComponent<Outline>();
                restartButton.SetActive(false);
            }

            // Prepare runs on the next frame, after the player and its handlers are in place.
            NextFrameCall.Add(handler.Prepare);
        }

        /// <summary>
        /// Ends video mode once: the staticMode guard makes a second call, from loopPointReached or
        /// PressClose, do nothing.
        /// </summary>
        private void OnVideoCompleted(UnityEngine.Video.VideoPlayer source = null)
        {
            if (staticMode) return;

            staticMode = true;

            if(muteButtonObj) muteButtonObj.SetActive(false);
            videoContainerObj.SetActive(false);
            handler.Stop();
            // Collapses the progress bar to zero width for a later replay.
            progressRect.anchorMax = Vector2.zero;

            ShowInfoGroup();
            // This must run before the wait below is started, because ShowPromoAnimation calls
            // StopAllCoroutines on the close button and would cancel it.
            ShowPromoAnimation();

            // The screen may sleep again after 15 seconds on the promo screen.
            closeButton.StartCoroutine(new CoroutineHandler.Wait(15, RestoreSleepTimeout, false, true));

            if (onRewarded != null) onRewarded();

            // Cleared so a replay that ends again does not reward twice.
            onRewarded = null;
        }

        /// <summary>
        /// Falls back to a static ad with a one-second close delay, then reports readiness with a
        /// null player.
        /// </summary>
        private void OnVideoError(UnityEngine.Video.VideoPlayer source, string error)
        {
            // With the replay button forgotten, the panel animations never show it, so a failed
            // video cannot be replayed.
            restartButtonRect = null;
            secondsLeft = 1;
            ShowStaticOnly();
            if (onShownCallback != null)
                onShownCallback(null);
        }

        /// <summary>
        /// Runs once per replay: it unsubscribes itself, keeps the screen awake, unmutes and shows
        /// the mute control, and shows the playing video.
        /// </summary>
        private void OnVideoRestartCompleted(UnityEngine.Video.VideoPlayer video)
        {
            handler.prepareCompleted -= OnVideoRestartCompleted;

            // Saved again here because RestartVideo restored it before cancelling the earlier
            // restore.
            screenSleepDelay = Screen.sleepTimeout;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            if (muteButtonObj)
            {
                muteButtonObj.SetActive(true);
                muteButtonIndicatorObj.SetActive(true);
                handler.SetDirectAudioMute(0, false);
            }

            videoContainerObj.SetActive(true);
            handler.Play();

            // The texture is assigned again after the new preparation.
            rawView.texture = handler.texture;
            rawBgView.texture = handler.texture;

            if(onRestart != null) onRestart();
            // Shows "1", the delay RestartVideo set.
            UpdateTimer();
        }


        /// <summary>
        /// Starts playback after preparation: keeps the screen awake, builds the mute and close
        /// buttons, fits the video to the screen, clamps the close delay to the video length and
        /// starts the countdown loop; it does nothing in static mode.
        /// </summary>
        public void Play()
        {
            if (disposed || staticMode) return;
            screenSleepDelay = Screen.sleepTimeout;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            ServiceFade.HideLoadingUI();

            // Later Prepare calls for replays must not report readiness to the caller again.
            handler.prepareCompleted -= onShownCallback;
            handler.Play();

            var btnGroundSprite = UnityEngine.Resources.Load<Sprite>("HomeAds/btnBg");

            var muteGroundSprite = UnityEngine.Resources.Load<Sprite>("HomeAds/btnMuteGround");
            var muteOnSprite = UnityEngine.Resources.Load<Sprite>("HomeAds/btnMuteOn");

            if (muteGroundSprite && muteOnSprite)
            {
                //The SoundController
                float sizeMuteObj = ServiceContainer.canvas.sizeDelta.y * (isPortrait ? btnSizeYScalePortrait : btnSizeYScaleHorizontal);
                // The hit area is centred half its size from the top-left corner, so its corner
                // meets the canvas corner; e.g. a 1920-high portrait canvas gives 157.8 units and
                // an offset of 78.9.
                float offsetMuteBtn = sizeMuteObj * 0.5f;

                RectTransform muteObjRect;
                muteButtonObj = CanvasConstructor.AddObject("MuteVideo", rootRect, out muteObjRect, new Vector4(0, 1, 0, 1), new Rect(offsetMuteBtn, -offsetMuteBtn, sizeMuteObj, sizeMuteObj), 0.5f, 0.5f);
                var muteObjImg = muteButtonObj.AddComponent<RawImage>();
                muteObjImg.color = Color.clear;

                var pointerClickHandler = muteButtonObj.AddComponent<PointerClickHandler>();
                pointerClickHandler.OnClick(MuteToggle);

                float visibleMuteBtnSize = ServiceContainer.canvas.sizeDelta.y * (isPortrait ? btnVisibleSizeYScalePortrait : btnVisibleSizeYScaleHorizontal);
                // The smaller visible button sits inside the hit area's top-left corner, offset by
                // 0.6 of its own size (93.3 units, offset 56 on that canvas).
                float offsetVisibleMuteBtn = visibleMuteBtnSize * 0.6f;

                RectTransform muteVisibleRect;
                var muteVisibleObj = CanvasConstructor.AddObject("MuteVisible", muteObjRect, out muteVisibleRect, new Vector4(0, 1, 0, 1), new Rect(offsetVisibleMuteBtn, -offsetVisibleMuteBtn,  visibleMuteBtnSize, visibleMuteBtnSize), 0.5f, 0.5f);
                var muteVisibleImg = muteVisibleObj.AddComponent<Image>();
                muteVisibleImg.sprite = btnGroundSprite;

                var groundObj = CanvasConstructor.AddObject("MuteGround", muteVisibleRect, new Vector4(0, 0, 1, 1), Rect.zero , 0.5f, 0.5f);
                var groundImg = groundObj.AddComponent<Image>();
                groundImg.sprite = muteGroundSprite;

                var indicatorObj = CanvasConstructor.AddObject("MuteIndicator", muteVisibleRect, new Vector4(0, 0, 1, 1), Rect.zero , 0.5f, 0.5f);
                var indicatorImg = indicatorObj.AddComponent<Image>();
                indicatorImg.sprite = muteOnSprite;

                // The indicator is shown while sound is on; MuteToggle and the replay path switch
                // it.
                muteButtonIndicatorObj = indicatorObj;
            }

            //CloseButton
            CreateCloseButton(btnGroundSprite);

            videoContainerObj.SetActive(true);

            var videoTexture = handler.texture;
            // FitInParent keeps the whole frame visible with bands where the aspect differs; the
            // background copy uses EnvelopeParent with the same ratio to fill those bands behind
            // the dimming layer.
            var fitter = rawView.gameObject.AddComponent<AspectRatioFitter>();
            fitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            fitter.aspectRatio = (float)videoTexture.width / videoTexture.height;

            var bgFitter = rawBgView.gameObject.AddComponent<AspectRatioFitter>();
            bgFitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
            bgFitter.aspectRatio = fitter.aspectRatio;

            rawView.texture = videoTexture;
            rawBgView.texture = videoTexture;

            // The close delay cannot exceed the video length: a 30-second delay with 300 frames at
            // 30 fps becomes 10.
            secondsLeft = Math.Min(secondsLeft, Mathf.RoundToInt((float)handler.frameCount/ handler.frameRate));
            UpdateTimer();

            // The countdown loop starts now; its first MoveNext shows the starting number.
            mainAction = CoroutineHandler.Start(this);
        }

        /// <summary>
        /// Builds a top-right close button: a clear hit area that starts disabled, a smaller
        /// visible button and the timer text, using the same size rule as the mute button mirrored
        /// to the right.
        /// </summary>
        public void CreateCloseButton(Sprite btnGroundSprite)
        {
            //CloseButton
            float sizeCloseObj = ServiceContainer.canvas.sizeDelta.y * (isPortrait ? btnSizeYScalePortrait : btnSizeYScaleHorizontal);
            float offsetCloseBtn = sizeCloseObj * 0.5f;

            RectTransform closeObjRect;
            var closeObj = CanvasConstructor.AddObject("CloseBtn", rootRect, out closeObjRect, Vector4.one, new Rect(-offsetCloseBtn, -offsetCloseBtn, sizeCloseObj, sizeCloseObj), 0.5f, 0.5f);
            var closeObjImg = closeObj.AddComponent<RawImage>();
            closeObjImg.color = Color.clear;

            closeButton = closeObj.AddComponent<PointerClickHandler>();
            closeButton.OnClick(PressClose);
            // Taps are ignored until MoveNext enables the component when the countdown reaches
            // zero.
            closeButton.enabled = false;

            float visibleCloseBtnSize = ServiceContainer.canvas.sizeDelta.y * (isPortrait ? btnVisibleSizeYScalePortrait : btnVisibleSizeYScaleHorizontal);
            float offsetVisibleCloseBtn = visibleCloseBtnSize * 0.6f;

            RectTransform visibleObjRect;
            var buttonObj = CanvasConstructor.AddObject("CloseVisible", closeObjRect, out visibleObjRect, Vector4.one, new Rect(-offsetVisibleCloseBtn, -offsetVisibleCloseBtn, visibleCloseBtnSize, visibleCloseBtnSize), 0.5f, 0.5f);
            var buttonObjImg = buttonObj.AddComponent<Image>();
            buttonObjImg.sprite = btnGroundSprite;

            closeTimer = CanvasConstructor.AddText(visibleObjRect, new Vector2(0.05f, 0.05f), new Vector2(0.95f, 0.95f), 0);
            closeTimer.color = Color.white;
            closeTimer.resizeTextMaxSize = 60;
        }

        /// <summary>
        /// Shows only the close control and starts the countdown in static mode, so the first
        /// permitted close tap invokes closedAction.
        /// </summary>
        public void ShowStaticOnly()
        {
            var btnGroundSprite = UnityEngine.Resources.Load<Sprite>("HomeAds/btnBg");
            CreateCloseButton(btnGroundSprite);
            UpdateTimer();
            staticMode = true;
            mainAction = CoroutineHandler.Start(this);
        }

        /// <summary>
        /// Puts back the value saved when playback set NeverSleep.
        /// </summary>
        private void RestoreSleepTimeout()
        {
            Screen.sleepTimeout = screenSleepDelay;
        }

        /// <summary>
        /// Tears down once: stops the countdown and panel fade, destroys the root with all child
        /// views, restores screen sleep and sets disposed so later calls return early.
        /// </summary>
        public void Destroy()
        {
            if(disposed) return;

            CoroutineHandler.Stop(mainAction);
            CoroutineHandler.Stop(visibleInfoGroupAction);
            UnityEngine.Object.Destroy(rootRect.gameObject);
            RestoreSleepTimeout();
            disposed = true;
        }

        /// <summary>
        /// Toggles the info panel, only after CreateInstallPanel has built it; an alpha caught
        /// mid-fade counts as hidden and is shown.
        /// </summary>
        private void TapOnVideo(PointerEventData eventData = null)
        {
            if(bottomPanelRect)
            {
                if(infoGroup.alpha == 1)
                {
                    HideInfoGroup();
                }
                else
                {
                    ShowInfoGroup();
                }
            }
        }

        /// <summary>
        /// Height of the bottom panel: the larger of 17% of canvas height and the band left below
        /// the fitted video, which is half its negative sizeDelta.y.
        /// </summary>
        private float CalculateBottomPanelHeight()
        {
            if(rawView)
            {
                // E.g. on a 1080x1920 canvas a 16:9 video is 607.5 high, sizeDelta.y is -1312.5,
                // giving 656.25 against 326.4, so the panel fills the band below the video.
                return Mathf.Max(rawView.rectTransform.sizeDelta.y * -0.5f, ServiceContainer.canvas.sizeDelta.y * 0.17f);
            }

            return ServiceContainer.canvas.sizeDelta.y * 0.17f;
        }

        /// <summary>
        /// Builds the bottom panel: icon, app name, install button and store line, with a grid
        /// layout in portrait and manual offsets in landscape. Static mode then plays the promo
        /// animation; otherwise the panel hides itself after three seconds.
        /// </summary>
        public void CreateInstallPanel()
        {
            if (disposed) return;

            var panelHeight = CalculateBottomPanelHeight();
            var go = CanvasConstructor.AddObject("InstallPanel", rootRect, out bottomPanelRect, new Vector4(0, 0, 1, 0), new Rect(0, 0, 0, panelHeight), 0.5f, 0);

            // During playback the whole panel is clickable; in static mode only the install button
            // is, while the root handles other taps.
            if (!staticMode)
            {
                var pointerClickHandler = go.AddComponent<PointerClickHandler>();
                pointerClickHandler.OnClick(clickAction);
            }

            var panelGroup = go.AddComponent<CanvasGroup>();

            this.infoGroup = panelGroup;

            // The grid settings here match the hidden-state values restored by
            // DOSizeBottomPanelPortrait.
            if(isPortrait)
            {
                var screenSize = ServiceContainer.canvas.sizeDelta;
                panelGridLayout = go.AddComponent<GridLayoutGroup>();

                panelGridLayout.childAlignment = TextAnchor.UpperCenter;
                panelGridLayout.cellSize = new Vector2(screenSize.x * 0.49f, panelHeight - 75);
                panelGridLayout.padding = new RectOffset(0, 0, 65, 0);
                panelGridLayout.spacing = new Vector2(0, screenSize.y * 0.018f);
            }

            var panelImage = go.AddComponent<RawImage>();
            panelImage.color = new Color32(0, 0, 0, 100);

            // Running left margin for landscape text: 10, plus the icon size when an icon exists,
            // plus 20 before the name.
            float offset = 10;
            if(cachedApp.icon)
            {
                var iconObj = CanvasConstructor.AddObject("Icon", bottomPanelRect, new Vector4(0, 0, 0.5f, 1), new Rect(offset, 5, 0, -30), isPortrait ? 0.5f : 0, 0.5f);

                // The icon is square: the panel height less 30, but no more than half the canvas
                // width.
                var iconSize = Math.Min(bottomPanelRect.sizeDelta.y - 30, ServiceContainer.canvas.sizeDelta.x * 0.5f);
                offset += iconSize;

                var iconImg = iconObj.AddComponent<Image>();
                iconImg.preserveAspect = true;
                iconImg.sprite = cachedApp.icon;
            }

            //The second layer panel to adapt the icon for all device aspect ratios
            var panel = CanvasConstructor.AddObject("info", bottomPanelRect, out RectTransform panelRect, new Vector4(0, 0, 1, 1), Rect.zero, 0.5f, 0);

            if(isPortrait)
            {
                var panelVerticalLayoutGroup = panel.AddComponent<VerticalLayoutGroup>();
                panelVerticalLayoutGroup.padding = new RectOffset(0, 0, 0, 40);
            }


            if(!string.IsNullOrEmpty(cachedApp.name))
            {
                offset += 20;

                Rect nameOffset;
                if(isPortrait)
                {
                    nameOffset = new Rect(0, 0, 0, 60);
                }
                else
                {
                    // In landscape the name starts after the icon and stops before the install
                    // button, which is 130 wide plus a 5-unit gap.
                    nameOffset = new Rect(offset, -10, -offset - btnSizeInstall - 5, 60);
                }

                var nameText = CanvasConstructor.AddText(isPortrait ? bottomPanelRect : panelRect, new Vector4(0, 1, 1, 1), nameOffset, 0, 1);
                nameRect = nameText.GetComponent<RectTransform>();

                if(isPortrait)
                {
                    // In portrait the name is placed by its own rect above the grid instead of by
                    // the layout.
                    nameRect.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
                    nameText.alignment = TextAnchor.MiddleCenter;
                }
                else
                {
                    nameText.alignment = TextAnchor.UpperCenter;
                }

                nameText.color = Color.white;
                nameText.text = cachedApp.name;

                nameRect.gameObject.AddComponent<Outline>();
            }

            // Portrait sizes the button from the panel height (43%), landscape uses the fixed 130.
            var installBtnSize = isPortrait ? panelHeight * 0.43f : btnSizeInstall;

            var installButtonObj = CanvasConstructor.AddObject("InstallBtn", isPortrait ? panelRect : bottomPanelRect, out installButtonRect, Vector4.one,
                new Rect(-installBtnSize * 0.5f - 5, -20, installBtnSize, installBtnSize), 0.5f, 0.5f);
            var installImage = installButtonObj.AddComponent<Image>();
            installImage.preserveAspect = true;
            installImage.sprite = UnityEngine.Resources.Load<Sprite>("HomeAds/installIcon");

            var pointerClick = installButtonObj.AddComponent<PointerClickHandler>();
            pointerClick.OnClick(clickAction);

            //Store information

            Rect marketInfoOffset;

            // In landscape the store line shares the name's left and right margins; in portrait it
            // spans the panel and ignores the layout.
            if(isPortrait)
            {
                marketInfoOffset = new Rect(0, 10, 0, 30);
            }
            else
            {
                marketInfoOffset = new Rect(offset, 10, -offset - btnSizeInstall - 5, 30);
            }

            var marketInfoObject = CanvasConstructor.AddObject("MarketInfo", panelRect, out marketInfoRect, new Vector4(0, 0, 1, 0), marketInfoOffset, 0, 0);
            if(isPortrait)
            {
                marketInfoObject.AddComponent<LayoutElement>().ignoreLayout = true;
            }

            var horizontalLayoutGroup = marketInfoObject.AddComponent<HorizontalLayoutGroup>();
            horizontalLayoutGroup.childControlWidth = false;
            horizontalLayoutGroup.childForceExpandWidth = false;
            horizontalLayoutGroup.childAlignment = TextAnchor.LowerCenter;

            //Status free
            var marketFreeText = CanvasConstructor.AddText(marketInfoRect, new Vector4(0, 0, 0, 0.4f), new Rect(0, 0, 140, 0), 0.5f, 0.5f);
            marketFreeText.color = Color.white;
            marketFreeText.text = "FREE";
            marketFreeText.alignment = TextAnchor.LowerRight;


            string marketIcon;

            // The store icon depends on the target platform; other platforms get no icon and no
            // store name.
            switch(EditorOBTAVELSettings.GetTargetPlatform())
            {
                case RuntimePlatform.IPhonePlayer:
                    marketIcon = "HomeAds/appStore";
                    break;

                case RuntimePlatform.Android:
                    marketIcon = "HomeAds/googleMarket";
                    break;

                default:
                    marketIcon = string.Empty;
                    break;
            }

            if(!string.IsNullOrEmpty(marketIcon))
            {
                var iconSprite = UnityEngine.Resources.Load<Sprite>(marketIcon);
                if(iconSprite)
                {
                    var iconObject = CanvasConstructor.AddObject("MarketIcon", marketInfoRect, new Vector4(0, 0, 1, 1), new Rect(0, 0, 40, 0), 0.5f, 0.5f);

                    var icon = iconObject.AddComponent<Image>();
                    icon.preserveAspect = true;
                    icon.sprite = iconSprite;


                    // The store name is added only beside a successfully loaded store icon.
                    string storeText = null;
                    switch(EditorOBTAVELSettings.GetTargetPlatform())
                    {
                        case RuntimePlatform.Android:
                            storeText = "Google Play";
                            break;
                        case RuntimePlatform.IPhonePlayer:
                            storeText = "App Store";
                            break;
                    }

                    if(!string.IsNullOrEmpty(storeText))
                    {
                        var storeName = CanvasConstructor.AddText(marketInfoRect, Vector4.zero, new Rect(0, 0, 150, 0), 0.5f, 0.5f);
                        storeName.color = Color.white;
                        storeName.text = storeText;
                        storeName.resizeTextMaxSize = 23;
                        storeName.alignment = TextAnchor.LowerLeft;
                    }
                }
            }

            // Portrait snaps the install button straight to its centred position without
            // animating.
            if (isPortrait) installButtonRect.anchoredPosition = GetTargetInstallPos(true, panelHeight);

            if (staticMode)
            {
                ShowPromoAnimation();
            }
            else
            {
                bottomPanelDelay = DelayedCallHandler.Invoke(this, HideInfoGroup, 3, true, unscaledTime: true);
            }
        }

        /// <summary>
        /// Shows "X" once the count reaches zero, otherwise the number of seconds left.
        /// </summary>
        private void UpdateTimer()
        {
            if(secondsLeft == 0)
            {
                closeTimer.text = "X";
            }
            else
            {
                closeTimer.text = secondsLeft.ToString();
            }
        }

        /// <summary>
        /// Flips the mute state of audio track 0 and shows the indicator only while sound is on.
        /// </summary>
        private void MuteToggle(PointerEventData data = null)
        {
            var soundOff = !handler.GetDirectAudioMute(0);
            handler.SetDirectAudioMute(0, soundOff);

            muteButtonIndicatorObj.SetActive(!soundOff);
        }

        /// <summary>
        /// Acts only once the countdown has passed zero and the view is live. In static mode it
        /// reports the close; during playback it skips to the promo screen without the reward and
        /// asks for one more second before the next close.
        /// </summary>
        private void PressClose(PointerEventData data = null)
        {
            if (!(secondsLeft <= -1) || disposed)
            {
                return;
            }


            if (staticMode)
            {
                if (closedAction != null)
                {
                    closedAction();
                }
            }
            else
            {
                onRewarded = null;
                OnVideoCompleted();
                // Reopens a short countdown: "1" with close disabled, then "X" a second later.
                secondsLeft = 1;
            }
        }

        /// <summary>
        /// Cancels running animations on the close button, fades in the promo image (creating it on
        /// first use) and enlarges the bottom panel on the next frame.
        /// </summary>
        public void ShowPromoAnimation()
        {
            closeButton.StopAllCoroutines();

            // An image kept from an earlier showing is only faded back in and takes taps again.
            if(promoImage)
            {
                closeButton.StartCoroutine(DOAlpha(promoImage, 1, openInterDuration));
                promoImage.raycastTarget = true;
            }
            else
            {
                Texture2D texture;
                // The image loads only when its download status is OK. Without it only the panel
                // animation runs.
                if(cachedApp.imageStatus == HttpStatusCode.OK && Texture2DUtils.TryLoad(cachedApp.GetImagePath(), out texture, TextureFormat.RGBA32))
                {
                    // The new image starts transparent and fits inside the promo holder keeping
                    // its aspect, then fades in over the standard duration.
                    var promoObject = promoRect.gameObject;

                    promoImage = promoObject.AddComponent<Image>();
                    promoImage.preserveAspect = true;
                    promoImage.color = new Color(1, 1, 1, 0);

                    var width = texture.width;
                    var height = texture.height;

                    promoImage.sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));

                    var fitter = promoObject.AddComponent<AspectRatioFitter>();
                    fitter.aspectRatio = (float)width / height;
                    fitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
                    closeButton.StartCoroutine(DOAlpha(promoImage, 1, openInterDuration));
                }
            }

            // Deferred one frame so layout, including a newly added aspect fitter, can update
            // promoRect before OpenInterAnimation reads its size.
            NextFrameCall.Add(OpenInterAnimation);
        }

        /// <summary>
        /// Enlarges the bottom panel for the promo screen and, in landscape, moves the replay
        /// button upward.
        /// </summary>
        private void OpenInterAnimation()
        {
            bool hasPromoImage = promoImage;
            var screenSize = ServiceContainer.canvas.sizeDelta;

            // In portrait with an image, the panel takes all the height the top-aligned image
            // leaves free (minus its negative sizeDelta.y); otherwise it takes 40% of canvas
            // height.
            var sizeDeltaY = isPortrait && hasPromoImage ? -promoRect.sizeDelta.y : screenSize.y * 0.4f;

            if(!isPortrait && restartButtonRect)
            {
                // Landscape offset: half of 30% of screen height plus the promo holder's
                // sizeDelta.y, which is zero or negative.
                var offsetY = (screenSize.y * 0.3f + (hasPromoImage ? promoRect.sizeDelta.y : 0)) * 0.5f;
                restartButtonRect.anchoredPosition = new Vector2(0, offsetY);
            }

            closeButton.StartCoroutine(DOSizeBottomPanel(true, sizeDeltaY));
        }
        
        /// <summary>
        /// Chooses the resize animation for the current orientation; both end by showing the replay
        /// button when growing.
        /// </summary>
        private IEnumerator DOSizeBottomPanel(bool visible, float height)
        {
            if(isPortrait)
            {
                return DOSizeBottomPanelPortrait(visible, height);
            }
            else
            {
                return DOSizeBottomPanelHorizontal(visible, height);
            }
        }

        /// <summary>
        /// Sets the grid for the target state, waits a frame, then moves the panel height to the
        /// target at a speed that finishes in openInterDuration.
        /// </summary>
        private IEnumerator DOSizeBottomPanelPortrait(bool visible, float height)
        {
            // Speed is distance over duration: growing from 326 to 656 gives about 471 units per
            // second for 0.7 seconds.
            var multiplierPanelHeight = (1 / openInterDuration) * Mathf.Abs(bottomPanelRect.sizeDelta.y - height);
            var currSizePanel = bottomPanelRect.sizeDelta.y;

            var screenSize = ServiceContainer.canvas.sizeDelta;
            

            if (visible)
            {
                // When growing, each grid cell takes about 42% of the new height less spacing, and
                // the name row 16%, with the grid padded below it.
                panelGridLayout.cellSize = new Vector2(screenSize.x - 10, height * 0.42f - screenSize.y * 0.018f - 15);

                var nameRectHeight = height * 0.16f;
                if (nameRect) nameRect.sizeDelta = new Vector2(0, nameRectHeight);
                panelGridLayout.padding = new RectOffset(0, 0, (int)nameRectHeight + 5, 0);
            }
            else
            {
                // When shrinking, the values set by CreateInstallPanel are restored.
                if (nameRect) nameRect.sizeDelta = new Vector2(0, 60);
                panelGridLayout.cellSize = new Vector2(screenSize.x * 0.49f, height - 75);
                panelGridLayout.padding = new RectOffset(0, 0, 65, 0);
            }

            // One frame passes so the new grid values are laid out before the panel size changes.
            yield return null;

            //Force rebuild!
            marketInfoRect.sizeDelta = new Vector2(0, marketInfoRect.sizeDelta.y);
            // MoveTowards lands exactly on the target, so the exact comparison ends the loop; an
            // equal start height skips it.
            while (bottomPanelRect.sizeDelta.y != height)
            {
                currSizePanel = Mathf.MoveTowards(currSizePanel, height, Time.unscaledDeltaTime * multiplierPanelHeight);
                bottomPanelRect.sizeDelta = new Vector2(0, currSizePanel);
                yield return null;
            }

            // The replay button appears only after the panel has finished growing.
            if(visible && restartButtonRect)
            {
                restartButtonRect.gameObject.SetActive(visible);
            }
        }

        /// <summary>
        /// Animates the panel height while sliding the name and store line: the left margin follows
        /// the panel height, matching the square icon, and the right margin moves between the
        /// install button width and 10 as that button moves.
        /// </summary>
        private IEnumerator DOSizeBottomPanelHorizontal(bool visible, float height)
        {
            var rightOffset = visible ? btnSizeInstall : 10;
            var targetRightOffset = visible ? 10 : btnSizeInstall;

            // Left margin cap of 55% of canvas width, the same cap GetTargetInstallPos puts on the
            // button.
            var maxLeftOffset = ServiceContainer.canvas.sizeDelta.x * 0.55f;

            var multiplierPanelHeight = (1 / openInterDuration) * Mathf.Abs(bottomPanelRect.sizeDelta.y - height);
            var currPanelSize = bottomPanelRect.sizeDelta.y;

            // The install button moves in parallel on its own coroutine.
            closeButton.StartCoroutine(DOMoveInstallButton(visible, height));

            while (bottomPanelRect.sizeDelta.y != height)
            {
                var deltaTime = Time.unscaledDeltaTime;

                currPanelSize = Mathf.MoveTowards(currPanelSize, height, deltaTime * multiplierPanelHeight);
                bottomPanelRect.sizeDelta = new Vector2(0, currPanelSize);

                // E.g. growing to 432 on a 1920x1080 canvas: min(1056, 432) - 10 = 422, and with a
                // right margin of 10 the text width is sizeDelta.x = -432.
                var leftOffset = Mathf.Min(maxLeftOffset, currPanelSize);
                rightOffset = Mathf.MoveTowards(rightOffset, targetRightOffset, deltaTime * multiplierPanelHeight);

                leftOffset -= 10;

                marketInfoRect.anchoredPosition = new Vector2(leftOffset, 10);
                marketInfoRect.sizeDelta = new Vector2(-leftOffset - rightOffset, marketInfoRect.sizeDelta.y);

                if(nameRect)
                {
                    nameRect.anchoredPosition = new Vector2(leftOffset, -10);
                    nameRect.sizeDelta = new Vector2(-leftOffset - rightOffset, nameRect.sizeDelta.y);
                }

                yield return null;
            }

            if (visible && restartButtonRect)
            {
                restartButtonRect.gameObject.SetActive(visible);
            }
        }

        /// <summary>
        /// Re-anchors the install button and returns the anchored position it should move to,
        /// keeping its world position unchanged so the change does not make it jump.
        /// </summary>
        private Vector2 GetTargetInstallPos(bool enable, float panelHeight)
        {
            // Horizontal reference: the panel height less 10, capped at 55% of canvas width; the
            // target x is half of it.
            var size = Math.Min(panelHeight - 10, ServiceContainer.canvas.sizeDelta.x * 0.55f);

            Vector2 targetBtnPos;

            var oldPos = installButtonRect.position;

            // Portrait always uses centre anchors; landscape uses them only for the enlarged promo
            // panel and otherwise returns to the top-right corner at (-70, -20).
            if (enable || isPortrait)
            {
                installButtonRect.anchorMin = new Vector2(0.5f, 0.5f);
                installButtonRect.anchorMax = new Vector2(0.5f, 0.5f);
                targetBtnPos = new Vector2(size * 0.5f, -15);
            }
            else
            {
                installButtonRect.anchorMin = Vector2.one;
                installButtonRect.anchorMax = Vector2.one;
                targetBtnPos = new Vector2(-70, -20);
            }

            // Restoring the world position recomputes anchoredPosition relative to the new
            // anchors, which becomes the start of the animation.
            installButtonRect.position = oldPos;

            return targetBtnPos;
        }

        /// <summary>
        /// Slides the install button to its target in openInterDuration, starting from where
        /// re-anchoring left it.
        /// </summary>
        private IEnumerator DOMoveInstallButton(bool enable, float panelHeight)
        {
            var targetBtnPos = GetTargetInstallPos(enable, panelHeight);

            // One frame passes so the anchor change is applied before the start position is read.
            yield return null;

            var tempPos = installButtonRect.anchoredPosition;
            // Distance over duration; zero distance skips the loop.
            var multiplierPositionBtn = (1 / openInterDuration) * Vector2.Distance(tempPos, targetBtnPos);

            while (tempPos != targetBtnPos)
            {
                var deltaTime = Time.unscaledDeltaTime;

                tempPos = Vector2.MoveTowards(tempPos, targetBtnPos, deltaTime * multiplierPositionBtn);
                installButtonRect.anchoredPosition = tempPos;

                yield return null;
            }
        }

        /// <summary>
        /// Fades an image's alpha to the target at a rate that takes the given duration, e.g. 0 to
        /// 1 over 0.7 s is about 1.43 per second; an equal start alpha returns at once.
        /// </summary>
        private IEnumerator DOAlpha(Image target, float alpha, float duration)
        {
            var currColor = target.color;
            var multiplier = 1/duration * Math.Abs(currColor.a - alpha);

            while(currColor.a != alpha)
            {
                currColor.a = Mathf.MoveTowards(currColor.a, alpha, Time.unscaledDeltaTime * multiplier);

                target.color = currColor;

                yield return null;
            }
        }

        /// <summary>
        /// While the countdown runs, the loop waits one real-time second per tick, unaffected by
        /// time scale; after it ends it yields null and ticks every frame.
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                if (secondsLeft < 0)
                {
                    return null;
                }
                return new WaitForSecondsRealtime(1);
            }
        }

        /// <summary>
        /// One tick of the countdown loop. It stops only when disposed; otherwise it updates the
        /// progress bar during playback and moves the countdown.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if(disposed)
            {
                return false;
            }

            if (!staticMode)
            {
                // Fraction of the video played: 4 s at 30 fps over 300 frames gives 0.4.
                var time = (float)handler.time * handler.frameRate / (float)handler.frameCount;

                progressRect.anchorMax = new Vector2(time, 0);
            }

            // Reaching zero shows "X", enables close and moves to -1, after which the count stays
            // still until something sets it positive again.
            if (secondsLeft == 0)
            {
                UpdateTimer();
                closeButton.enabled = true;
                secondsLeft--;
            }
            else if (secondsLeft > 0)
            {
                // The number shown is the value before the decrement, so a count of 5 shows 5, 4,
                // 3, 2, 1, then "X".
                UpdateTimer();
                closeButton.enabled = false;
                secondsLeft--;
            }

            return true;
        }

        /// <summary>
        /// Fades the panel in and lets it take taps; during playback it schedules a hide after five
        /// seconds, replacing any pending one.
        /// </summary>
        public void ShowInfoGroup()
        {
            CoroutineHandler.Stop(visibleInfoGroupAction);
            CoroutineHandler.Stop(bottomPanelDelay);

            if (infoGroup)
            {
                infoGroup.blocksRaycasts = true;
                visibleInfoGroupAction = CoroutineHandler.Start(infoGroup.FadeAction(1, 0.5f));

                if (!staticMode)
                {
                    bottomPanelDelay = DelayedCallHandler.Invoke(this, HideInfoGroup, 5, true, unscaledTime: true);
                }
            }
        }

        /// <summary>
        /// Fades the panel out and stops it taking taps so they reach the video tap layer; static
        /// mode keeps it shown.
        /// </summary>
        public void HideInfoGroup()
        {
            if(disposed || staticMode)
            {
                return;
            }

            CoroutineHandler.Stop(visibleInfoGroupAction);
            CoroutineHandler.Stop(bottomPanelDelay);

            infoGroup.blocksRaycasts = false;

            visibleInfoGroupAction = CoroutineHandler.Start(infoGroup.FadeAction(0, 1));
        }
       
        /// <summary>
        /// Required by IEnumerator; the loop is never rewound.
        /// </summary>
        public void Reset()
        {
         
        }
    }
}
