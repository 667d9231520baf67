/*
 * Turns Unity's mouse callbacks for this object's collider (press, drag and release) into
 * higher-level gestures sent through the public delegate fields. OnMouseDown records the press
 * position and time. OnMouseDrag reports movement locked to one axis, frame by frame, once the
 * pointer leaves a small box around the press point. OnMouseUp sorts the gesture into swipe,
 * finished drag, double click, long click or click, then resets the shared flags. A release is
 * ignored unless a press first set the inited flag.
 */
using UnityEngine;

namespace ArtColoringBook.Utils
{
    public class MouseEventsRetranslator : MonoBehaviour
    {

        public delegate void MouseSwipe(Vector2 change);

        public delegate void MouseDragFinished();

        public delegate void MouseDoubleClick(Vector2 position);

        public delegate void MouseDrag(Vector2 change);

        public delegate void MouseClick(Vector2 position);

        public delegate void MouseClickOutside();

        public delegate void MouseLongClick(Vector2 position);


        public MouseClickOutside OnMouseClickOutside;
        public MouseLongClick OnMouseLongClick;
        public MouseDrag OnMouseDragEvent;
        public MouseClick OnMouseClickEvent;
        public MouseSwipe OnMouseSwipeEvent;
        public MouseDoubleClick OnMouseDoubleClick;
        public MouseDragFinished OnMouseDragFinished;

        /// <summary>
        /// Seconds after the first drag frame within which a release counts as a swipe rather than
        /// a finished drag.
        /// </summary>
        public float swipeTime = 1;
        /// <summary>
        /// Pixels the pointer must move from the press point, on either axis, before drag events
        /// start.
        /// </summary>
        public float dragDist = 10;
        /// <summary>
        /// Seconds a still press must last to count as a long click.
        /// </summary>
        public float longClickTime = 1;

        /// <summary>
        /// Largest press-to-release distance, in pixels, for a release without drag to count as any
        /// kind of click.
        /// </summary>
        protected float distanceClickLimit = 10;

        protected bool mouseDown = false;
        protected bool dragged = false;
        protected bool inited = false;

        /// <summary>
        /// Axis chosen on the first drag frame: true locks drag and swipe reports to vertical,
        /// false to horizontal.
        /// </summary>
        protected bool upDown = false;

        protected float dragStartTimestamp = 0;

        protected Vector2 initPos;
        protected Vector2 prevPos;

        /// <summary>
        /// Time of the latest press; it is the double-click reference for the next press and the
        /// start of long-click timing.
        /// </summary>
        private float firstClickTime = 0;
        private bool doubleClick = false;
        protected float doubleClicTime = 0.25f;

        private void OnMouseDown()
        {
            inited = true;
            initPos = Input.mousePosition;
            // Example: presses at 10.00 s and 10.20 s differ by 0.20, which is within 0.25, so the
            // second press is flagged as a double click; the flag is read only on release.
            doubleClick = (Time.realtimeSinceStartup - firstClickTime) <= doubleClicTime;
            firstClickTime = Time.realtimeSinceStartup;
        }

        private void OnMouseUp()
        {
            if (!inited)
                return;

            // A swipe carries the whole displacement from the press point on the locked axis, not
            // the last frame's change; example: horizontal lock, press at x 100, release at x 40
            // gives (-60, 0).
            if (dragged && Time.realtimeSinceStartup - dragStartTimestamp <= swipeTime)
            {
                if (OnMouseSwipeEvent != null)
                    OnMouseSwipeEvent(upDown ? new Vector2(0, Input.mousePosition.y - initPos.y) : new Vector2(Input.mousePosition.x - initPos.x, 0));
            }
            else if (dragged)
            {
                if (OnMouseDragFinished != null)
                    OnMouseDragFinished();
            }
            else
            {
                float dist = Vector2.Distance(initPos, Input.mousePosition);
                bool clicked = dist <= distanceClickLimit;
                if (clicked)
                {
                    if (doubleClick)
                    {
                        if (OnMouseDoubleClick != null)
                            OnMouseDoubleClick(Input.mousePosition);
                    }
                    else if ((Time.realtimeSinceStartup - firstClickTime) > longClickTime)
                    {
                        if (OnMouseLongClick != null)
                            OnMouseLongClick(Input.mousePosition);
                    }
                    else
                    {
                        if (OnMouseClickEvent != null)
                            OnMouseClickEvent(Input.mousePosition);
                    }
                }
            }
            // Reset so the next gesture starts clean; OnMouseDrag needs mouseDown false to take a
            // fresh prevPos.
            mouseDown = false;
            dragged = false;
            inited = false;
        }

        private void OnMouseDrag()
        {
            if (!inited)
                return;

            // The first drag callback only seeds prevPos, so movement is reported from the second
            // frame on.
            if (!mouseDown)
            {
                prevPos = Input.mousePosition;
                mouseDown = true;
            }
            else
            {
                Vector2 change = new Vector2(Input.mousePosition.x - prevPos.x, Input.mousePosition.y - prevPos.y);

                // The dead zone is measured per axis from the press point on every frame; a frame
                // whose pointer lies inside it sends nothing but still advances prevPos below.
                if (Mathf.Abs(Input.mousePosition.x - initPos.x) > dragDist || Mathf.Abs(Input.mousePosition.y - initPos.y) > dragDist)
                {
                    if (change.x != 0 || change.y != 0)
                    {
                        if (!dragged)
                        {
                            dragStartTimestamp = Time.realtimeSinceStartup;
                            // The axis is fixed once per gesture, from the first qualifying frame;
                            // example: a change of (3, -8) locks to vertical.
                            upDown = (Mathf.Abs(change.y) > Mathf.Abs(change.x));
                        }
                        dragged = true;

                        if (upDown)
                            change.x = 0;
                        else
                            change.y = 0;

                        if (OnMouseDragEvent != null)
                            OnMouseDragEvent(change);
                    }
                }
                // Updated every frame, so each reported change is relative to the previous frame,
                // not to the press.
                prevPos = Input.mousePosition;
            }
        }

    }
}
