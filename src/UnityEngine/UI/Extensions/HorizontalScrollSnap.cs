/*
 * Turns a horizontal ScrollRect into a pager. Init lays every child of the content side by side,
 * one viewport width apart, records the content position that shows each page, and sizes the
 * content to fit. The ScrollRect moves the content during a drag. On release, the drag's length
 * and frame count choose a target page, and Update eases the content toward it. CurrentScreen
 * derives the page index from the content's left offset. The page buttons and the public
 * Next/Previous methods reuse the same easing path and update the optional pagination toggles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
	[RequireComponent(typeof(ScrollRect))]
	[AddComponentMenu("UI/Extensions/Horizontal Scroll Snap")]
	public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		private Transform _screensContainer;

		private int _screens = 1;
		/// <summary>
		/// The starting page is 1-based; DistributePages indexes _positions[_startingScreen - 1].
		/// </summary>
		private int _startingScreen = 1;

		private bool _fastSwipeTimer = false;
		private int _fastSwipeCounter = 0;
		/// <summary>
		/// Counted in Update frames, not seconds, so about half a second at 60 fps.
		/// </summary>
		private int _fastSwipeTarget = 30;

		private List<Vector3> _positions;
		private ScrollRect _scroll_rect;
		private Vector3 _lerp_target;
		private bool _lerp;

        private int _containerSize;
        private int _currentScreen;

        [TooltipAttribute("The gameobject that contains toggles which suggest pagination. (optional)")]
        public GameObject Pagination;

        [TooltipAttribute("Button to go to the next page. (optional)")]
        public GameObject NextButton;

        [TooltipAttribute("Button to go to the previous page. (optional)")]
        public GameObject PrevButton;

        public bool UseFastSwipe = true;
        public int FastSwipeThreshold = 100;
        private bool fastSwipe;

        private bool _startDrag = true;
        private Vector3 _startPosition = new Vector3 ();

        private void Start () {
            Init ();
        }

        private void Update()
        {
            if (_lerp)
            {
                // Each frame moves the content a fraction 10·dt of the remaining gap, about 1/6 at
                // 60 fps. Because it never lands exactly on the target, it stops within 0.005
                // units.
                _screensContainer.localPosition = Vector3.Lerp(_screensContainer.localPosition, _lerp_target, 10f * Time.deltaTime);
                if (Vector3.Distance(_screensContainer.localPosition, _lerp_target) < 0.005f)
                {
                    _lerp = false;
                }

                // Within 10 units of the target the bullets follow the page computed from the
                // current position, every frame until easing stops.
                if (Vector3.Distance(_screensContainer.localPosition, _lerp_target) < 10f)
                {
                    ChangeBulletsInfo(CurrentScreen());
                }
            }

            if (_fastSwipeTimer)
            {
                _fastSwipeCounter++;
            }
        }

        /// <summary>
        /// Re-lays the pages, for example after children are added or removed.
        /// </summary>
        public void refresh() {
            Init();
        }

        public void NextScreen()
        {
            // Works from the live position, whereas NextScreenCommand works from the page recorded
            // when the drag began.
            if (CurrentScreen() < _screens - 1)
            {
                _lerp = true;
                _lerp_target = _positions[CurrentScreen() + 1];
                // The bullets jump to the target page immediately instead of waiting for the
                // content to arrive.
                ChangeBulletsInfo(CurrentScreen() + 1);
            }
        }

        public void PreviousScreen()
        {
            if (CurrentScreen() > 0)
            {
                _lerp = true;
                _lerp_target = _positions[CurrentScreen() - 1];
                ChangeBulletsInfo(CurrentScreen() - 1);
            }
        }

        public void updateBulletsInfo() {
            if (_screensContainer == null) {
                return;
            }
            ChangeBulletsInfo(CurrentScreen());
        }

        private void Init()
		{
            _lerp = false;
            _scroll_rect = gameObject.GetComponent<ScrollRect>();
			_screensContainer = _scroll_rect.content;
			DistributePages();
            ChangeBulletsInfo(CurrentScreen());

            // Unity's object test is false for both null and destroyed objects. Each button needs
            // a Button component.
            if (NextButton)
            { 
                NextButton.GetComponent<Button>().onClick.RemoveListener(NextScreen);
                NextButton.GetComponent<Button>().onClick.AddListener(NextScreen);
            }

            if (PrevButton)
            {
                PrevButton.GetComponent<Button>().onClick.RemoveListener(PreviousScreen);
                PrevButton.GetComponent<Button>().onClick.AddListener(PreviousScreen);
            }
        }

        /// <summary>
        /// Uses the page from drag start, so a fast swipe moves exactly one page from where the
        /// finger went down, however far it was dragged.
        /// </summary>
        private void NextScreenCommand()
		{
            if (_currentScreen < _screens - 1)
            {
                _lerp = true;
                _lerp_target = _positions[_currentScreen + 1];
                ChangeBulletsInfo(_currentScreen + 1);
            }
        }

        private void PrevScreenCommand()
		{
            if (_currentScreen > 0)
            {
                _lerp = true;
                _lerp_target = _positions[_currentScreen - 1];
                ChangeBulletsInfo(_currentScreen - 1);
            }
        }

        /// <summary>
        /// Linear scan for the nearest stored page position; on equal distances the earlier page
        /// wins. Returns Vector3.zero when there are no pages.
        /// </summary>
        private Vector3 FindClosestFrom(Vector3 start, List<Vector3> positions)
		{
			Vector3 closest = Vector3.zero;
			float distance = Mathf.Infinity;

			foreach (Vector3 position in _positions)
			{
				if (Vector3.Distance(start, position) < distance)
				{
					distance = Vector3.Distance(start, position);
					closest = position;
				}
			}
			return closest;
		}

		public int CurrentScreen()
		{
            // Example: three pages 800 wide give _containerSize 2400. On the second page
            // offsetMin.x is -800, so 800/2400×3 = 1.0, and FloorToInt(1.5) gives 1. Halfway, at
            // 400, rounds up to page 1. The clamp keeps the ratio inside (0, 1).
            float absPoz = Math.Abs(_screensContainer.gameObject.GetComponent<RectTransform>().offsetMin.x);
            absPoz = Mathf.Clamp(absPoz, 1, (_containerSize - 1));
            float calc = (absPoz / _containerSize) * _screens;
            int result = Mathf.FloorToInt(calc + 0.5f);
            return result;
        }

        private void ChangeBulletsInfo(int currentScreen)
		{
			if (Pagination)
			{
				for (int i = 0; i < Pagination.transform.childCount; i++)
				{
                    // Each child of Pagination must carry a Toggle. Only the child at the current
                    // index is switched on, so surplus children stay off.
                    Pagination.transform.GetChild(i).GetComponent<Toggle>().isOn = (currentScreen == i) ? true : false;
				}
			}
		}

		private void DistributePages()
		{
			int _offset = 0;
			// Page size is this object's sizeDelta. That equals its visible size only when its
			// anchors do not stretch.
			float _width = gameObject.GetComponent<RectTransform>().sizeDelta.x;
			float _height =  gameObject.GetComponent<RectTransform>().sizeDelta.y;
			int _pageStep = (int) _width;
			int _dragDistance = 0;
			int xPosition = 0;

			_screens = _screensContainer.transform.childCount;
			_positions = new List<Vector3>();
			for (int i = 0; i < _screens; ++i) 
			{
				RectTransform rt = _screensContainer.transform.GetChild(i).gameObject.GetComponent<RectTransform>();
				xPosition = _offset + i * _pageStep;
				rt.anchoredPosition = new Vector2 (xPosition, 0);
				rt.sizeDelta = new Vector2 (_width, _height);
				// Showing page i means shifting the content left by that page's x, keeping its
				// current y.
				_positions.Add (new Vector2(-xPosition, _screensContainer.localPosition.y));
			}

			// With no children the content position is left unchanged.
			if(_positions.Count > 0)
				_screensContainer.localPosition = _positions [_startingScreen - 1];

			// This works out to pages × page width, for example 3 × 800 = 2400, because _offset is
			// 0. It is stored as the content's right offset and read back as the size used by
			// CurrentScreen.
			_dragDistance = xPosition + _pageStep + _offset * -1;
            _screensContainer.GetComponent<RectTransform>().offsetMax = new Vector2(_dragDistance, 0);
            _containerSize = (int)_screensContainer.gameObject.GetComponent<RectTransform>().offsetMax.x;
		}

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Records the start point and restarts the frame counter that times the swipe.
            _startPosition = _screensContainer.localPosition;
            _fastSwipeCounter = 0;
            _fastSwipeTimer = true;
            _currentScreen = CurrentScreen();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _startDrag = true;
            // With horizontal scrolling disabled, release does not snap at all.
            if (_scroll_rect.horizontal)
            {
                if (UseFastSwipe)
                {
                    fastSwipe = false;
                    _fastSwipeTimer = false;

                    // A fast swipe needs a release within _fastSwipeTarget frames and a travel of
                    // more than FastSwipeThreshold units. A positive start-minus-current x means
                    // the content moved left, which gives the next page.
                    if (_fastSwipeCounter <= _fastSwipeTarget)
                    {
                        if (Math.Abs(_startPosition.x - _screensContainer.localPosition.x) > FastSwipeThreshold)
                        {
                            fastSwipe = true;
                        }
                    }

                    if (fastSwipe)
                    {
                        if (_startPosition.x - _screensContainer.localPosition.x > 0)
                        {
                            NextScreenCommand();
                        }
                        else
                        {
                            PrevScreenCommand();
                        }
                    }
                    else
                    {
                        // A slow drag snaps to whichever page position is nearest.
                        _lerp = true;
                        _lerp_target = FindClosestFrom(_screensContainer.localPosition, _positions);
                    }
                }
                else
                {
                    _lerp = true;
                    _lerp_target = FindClosestFrom(_screensContainer.localPosition, _positions);
                }
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Dragging cancels any easing so the content follows the pointer. Begin-drag state is
            // reset again on the first drag event of each gesture, since _startDrag is set back to
            // true only in OnEndDrag.
            _lerp = false;
            if (_startDrag)
            {
                OnBeginDrag(eventData);
                _startDrag = false;
            }
        }
	}
}
