/*
 * Drives a paged, horizontally scrolling row of shelves, a strip of labels and an optional
 * follower highlight, all positioned by writing the left padding of HorizontalLayoutGroup
 * components. Gesture handlers subscribed in OnEnable move either strip directly. EvaluateRatio
 * turns the rack padding into a per-shelf offset ratio that UpdateShelves and UpdateLabels read.
 * Releases, clicks and swipes settle on a page through OnCurrentChange, which animates both strips
 * and the follower and switches the active shelf. Labels show during interaction and hide after a
 * delay, and a dragged label strip coasts with decaying speed.
 */
using ArtColoringBook.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Utils
{
    public class Racks : MonoBehaviour
    {
        /// <summary>
        /// Its canvas scale factor converts screen-pixel drag deltas into layout units.
        /// </summary>
        public CSceneController scene;
        public RectTransform racksTransform;
        public RectTransform labelsTransform;
        /// <summary>
        /// Optional highlight laid over the label of the current page; every use checks it for
        /// null.
        /// </summary>
        public RectTransform follower;
        /// <summary>
        /// Supplies the shelves and labels; most methods index its arrays directly, so it must be
        /// set and non-empty before any gesture or page change.
        /// </summary>
        public Rack instance;

        /// <summary>
        /// Index of the active shelf and label; only a non-silent OnCurrentChange changes it, after
        /// clamping it to the shelf range.
        /// </summary>
        protected int current = 0;
        /// <summary>
        /// Seconds the labels stay visible after HideLabels is called.
        /// </summary>
        protected float labelsTime = 2;
        /// <summary>
        /// Set while the rack strip has been dragged, so the next release snaps to the nearest page
        /// instead of selecting.
        /// </summary>
        protected bool dragged = false;
        protected Vector2 prePosition;
        protected bool mouseDown = false;
        protected bool labelsDragged = false;
        protected float timeOnDrag = 0;
        /// <summary>
        /// Coasting speed of the label strip, stored as change.x * 1000 / deltaTime and used up by
        /// FadingLabelSpeed.
        /// </summary>
        private float speed = 0;

        /// <summary>
        /// The base version builds nothing and returns null.
        /// </summary>
        protected virtual Rack GenerateRack(object data)
        {
            return null;
        }

        protected virtual void OnEnable()
        {
            // racksTransform and labelsTransform must be assigned; a strip without a
            // MouseEventsRetranslator simply gets no handlers.
            MouseEventsRetranslator retranslator = racksTransform.GetComponent<MouseEventsRetranslator>();
            if (retranslator != null)
            {
                retranslator.OnMouseClickEvent += OnRacksClick;
                retranslator.OnMouseLongClick += OnRacksLongClick;
                retranslator.OnMouseClickOutside += OnRacksClickOutside;
                retranslator.OnMouseDoubleClick += OnRacksDoubleClick;
                retranslator.OnMouseSwipeEvent += OnRacksSwipe;
                retranslator.OnMouseDragEvent += OnRacksDrag;
                retranslator.OnMouseDragFinished += OnRacksDragFinished;
            }

            retranslator = labelsTransform.GetComponent<MouseEventsRetranslator>();
            if (retranslator != null)
            {
                retranslator.OnMouseClickEvent += OnLabelsClick;
                retranslator.OnMouseDragEvent += OnLabelsDrag;
                retranslator.OnMouseDragFinished += OnLabelsFinishedDrag;
            }
        }

        protected virtual void OnDisable()
        {
            // Removes exactly the handlers OnEnable added, so enabling the component again does
            // not subscribe them twice.
            MouseEventsRetranslator retranslator = racksTransform.GetComponent<MouseEventsRetranslator>();
            if (retranslator != null)
            {
                retranslator.OnMouseClickEvent -= OnRacksClick;
                retranslator.OnMouseLongClick -= OnRacksLongClick;
                retranslator.OnMouseClickOutside -= OnRacksClickOutside;
                retranslator.OnMouseDoubleClick -= OnRacksDoubleClick;
                retranslator.OnMouseSwipeEvent -= OnRacksSwipe;
                retranslator.OnMouseDragEvent -= OnRacksDrag;
                retranslator.OnMouseDragFinished -= OnRacksDragFinished;
            }

            retranslator = labelsTransform.GetComponent<MouseEventsRetranslator>();
            if (retranslator != null)
            {
                retranslator.OnMouseClickEvent -= OnLabelsClick;
                retranslator.OnMouseDragEvent -= OnLabelsDrag;
                retranslator.OnMouseDragFinished -= OnLabelsFinishedDrag;
            }
        }


        /// <summary>
        /// The base version accepts everything; the argument is a swipe change when called from
        /// OnRacksSwipe but a screen position when called from OnLabelsClick.
        /// </summary>
        protected virtual bool IsInterractable(Vector2 change)
        {
            return true;
        }


        /// <summary>
        /// The base version always allows dragging; returning false makes rack drags and
        /// RackSelection do nothing.
        /// </summary>
        protected virtual bool IsDraggable()
        {
            return true;
        }


        protected virtual void OnRacksDrag(Vector2 change)
        {
            if (!IsDraggable())
                return;

            ShowLabels();

            HorizontalLayoutGroup group = racksTransform.GetComponent<HorizontalLayoutGroup>();
            // The rack moves at three quarters of the pointer's speed; example: change.x -40 with
            // scale factor 2 shifts the padding by -40 / 2 * 0.75 = -15.
            group.padding = new RectOffset(group.padding.left + Mathf.RoundToInt(change.x / GetScaleFactor() * 0.75f), 0, 0, 0);
            dragged = true;
            // Ratios are recomputed from the new padding first because UpdateShelves and
            // UpdateLabels read them.
            EvaluateRatio();
            UpdateShelves();
            UpdateLabels();
        }

        protected virtual void OnRacksDragFinished()
        {
            // Reached only for slow drags; a release within swipeTime arrives as OnRacksSwipe
            // instead.
            RackSelection();
        }

        protected virtual void OnRacksSwipe(Vector2 change)
        {
            // A rejected swipe snaps back to the current page.
            if (!IsInterractable(change))
            {
                OnCurrentChange(current);
                dragged = false;
                return;
            }

            ShowLabels();

            int index = current;
            // A left swipe (negative x) goes to the next page and a right swipe to the previous
            // one; OnCurrentChange clamps at both ends. A zero x, as from a vertically locked
            // swipe, returns with dragged and the page left as they are.
            if (change.x < 0)
                index++;
            else if (change.x > 0)
                index--;
            else
                return;

            OnCurrentChange(index);

            HideLabels();

            dragged = false;
        }



        protected virtual void OnRacksClick(Vector2 position)
        {
            // A click on the racks takes the same settle-or-select path as a finished drag.
            RackSelection();
        }

        protected virtual void OnRacksLongClick(Vector2 position)
        {
        }

        protected virtual void OnRacksClickOutside()
        {

        }

        protected virtual void OnRacksDoubleClick(Vector2 position)
        {
        }


        protected virtual void RackSelection()
        {
            if (!IsDraggable())
                return;

            // Example: stride 1020 and padding -900 give GetIndexAt 1, since -0.88 rounds to -1,
            // so the strip snaps to page 1.
            if (dragged)
            {
                HorizontalLayoutGroup group = racksTransform.GetComponent<HorizontalLayoutGroup>();
                OnCurrentChange(GetIndexAt(group.padding.left));
            }
            else
            {
                Select();
            }
            // Starts the delayed hide; any ShowLabels call before labelsTime elapses cancels it.
            HideLabels();

            dragged = false;
        }

        protected virtual void OnLabelsFinishedDrag()
        {
            // A label drag released by lifting the pointer keeps coasting at the last drag speed.
            if(labelsDragged)
                StartCoroutine("FadingLabelSpeed");
            HideLabels();

            labelsDragged = false;
        }

        protected virtual void OnLabelsClick(Vector2 position)
        {
            Debug.Log("---------------------------> OnLabelsClick");
            // Returning here skips the hide and the reset below.
            if (!IsInterractable(position))
                return;

            var shelfs = instance.shelfs;
            Debug.Log("---------------------------> OnLabelsClick: " + shelfs.Length);
            ShowLabels();
            // A release after dragging the labels coasts instead of selecting; otherwise the label
            // under the pointer, if any, becomes the page.
            if (labelsDragged)
            {
                StartCoroutine("FadingLabelSpeed");
            }
            else
            {
                int selection = GetLabelsIndexByPostion(position);
                // GetLabelsIndexByPostion returns -1 on a miss; the label index is also checked
                // against the shelf count.
                if (selection >= 0 && selection < shelfs.Length)
                    OnCurrentChange(selection);
            }

            HideLabels();
            labelsDragged = false;
        }

        protected virtual void OnLabelsDrag(Vector2 change)
        {
            // A new drag cancels any coasting so the two do not both write the padding.
            StopCoroutine("FadingLabelSpeed");
            ShowLabels();

            HorizontalLayoutGroup group = labelsTransform.GetComponent<HorizontalLayoutGroup>();
            // Labels move at full pointer speed, unlike the rack strip.
            float newValue = group.padding.left + Mathf.RoundToInt(change.x / GetScaleFactor());

            float correctedValue = FixLabelPosition(newValue);

            Debug.Log("Dofixilis: " + newValue + " --> " + correctedValue);

            group.padding = new RectOffset((int)correctedValue, 0, 0, 0);

            labelsDragged = true;
            if (follower != null)
            {
                var followerPosition = GetLabelPositionInTransform(current);
                // The follower stays over the current page's label: its x is the strip offset plus
                // the summed widths of the labels before that label.
                follower.anchoredPosition = new Vector2(correctedValue + followerPosition, follower.anchoredPosition.y);
            }
            // Example: change.x 5 with deltaTime 0.02 gives 250000; FadingLabelSpeed multiplies by
            // deltaTime / 1000 again, so at the same frame time it first moves 5 units per frame.
            speed = change.x / (Time.deltaTime / 1000f);


        }

        protected virtual float GetScaleFactor()
        {
            return scene.GetCanvas().scaleFactor;
        }

        protected void ShowLabels()
        {
            // Stopping by name cancels every pending LabelsTimeTicking, so the labels stay up
            // while interaction continues.
            StopCoroutine("LabelsTimeTicking");
            SetLabelsVisible(true);
        }

        protected void UpdateShelves()
        {
            var shelfs = instance.shelfs;
            for (int i = 0; i < shelfs.Length; i++)
            {
                shelfs[i].CorrectPosition();
            }
        }

        protected void UpdateLabels()
        {
            // The current shelf's ratio says how far the rack has moved toward a neighbour, and
            // its sign picks which neighbour.
            float currentRatio = instance.shelfs[current].Ratio;
            float absRatio = Mathf.Abs(currentRatio);
            // Example: current 2 with ratio 0.4 gives target 1 and a padding of 0.4 * pos(1) + 0.6
            // * pos(2); ratio -0.4 gives target 3. The target is then clamped to the label range.
            int target = (int)(current - currentRatio / absRatio);
            target = target < 0 ? 0 : target >= instance.labels.Length ? instance.labels.Length - 1 : target;

            float currentPosition = FixLabelPosition(GetPositionForLabel(current));
            float targetPosition = FixLabelPosition(GetPositionForLabel(target));
            float calculatedValue = absRatio * targetPosition + (1 - absRatio) * currentPosition;

            HorizontalLayoutGroup group = labelsTransform.GetComponent<HorizontalLayoutGroup>();
            group.padding = new RectOffset((int)calculatedValue, 0, 0, 0);

            if (follower != null)
            {
                var followerX = GetLabelPositionInTransform(current);
                var followerTargetX = GetLabelPositionInTransform(target);
                float calculatedFolowerValue = absRatio * followerTargetX + (1 - absRatio) * followerX;

                // The follower width blends the two labels' widths with the same weight, so it
                // grows or shrinks as the rack moves.
                float followerWidth = absRatio * instance.labels[target].GetSize().x + (1 - absRatio) * instance.labels[current].GetSize().x;

                follower.sizeDelta = new Vector2(followerWidth, follower.sizeDelta.y);
                follower.anchoredPosition = new Vector2(calculatedValue + calculatedFolowerValue, follower.anchoredPosition.y);
            }

        }


        protected float GetLabelPositionInTransform(int index)
        {
            // The index is clamped to the label range.
            if (index < 0)
                index = 0;
            if (index >= instance.labels.Length)
                index = instance.labels.Length - 1;

            HorizontalLayoutGroup group = labelsTransform.GetComponent<HorizontalLayoutGroup>();
            float result = 0;
            // Example: label widths 100 and 120 with spacing 10 give 230 for index 2, the x of the
            // third label from the strip start.
            for (int i = 0; i < index; i++)
            {
                if (index < instance.labels.Length)
                    result += instance.labels[i].GetSize().x + group.spacing;
            }

            return result;
        }

        protected void HideLabels()
        {
            // Each call starts a separate delayed hide; ShowLabels cancels all of them together.
            StartCoroutine("LabelsTimeTicking");
        }

        protected IEnumerator LabelsTimeTicking()
        {

            yield return new WaitForSeconds(labelsTime);

            SetLabelsVisible(false);
        }

        protected void SetLabelsVisible(bool visible)
        {
            // Without an Animator on the label strip, visibility does not change at all.
            Animator animator = labelsTransform.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetBool("Show", visible);
            }
        }

        private IEnumerator FadingLabelSpeed()
        {
            var group = labelsTransform.GetComponent<HorizontalLayoutGroup>();
            // Acts as a decay factor: it drops by deltaTime each frame and speed is multiplied by
            // it, so speed shrinks faster each frame.
            float fadingTime = 1;

            while (speed != 0)
            {
                // Each step is clamped like a drag, so coasting stops moving at either end while
                // the loop still runs until speed reaches 0.
                float newValue = FixLabelPosition(group.padding.left + speed * (Time.deltaTime / 1000f));
                group.padding = new RectOffset((int)newValue, 0, 0, 0);
                fadingTime -= Time.deltaTime;

                if (follower != null)
                {
                    var followerPosition = GetLabelPositionInTransform(current);
                    follower.anchoredPosition = new Vector2(newValue + followerPosition, follower.anchoredPosition.y);
                }

                // Clamping at 0 makes speed exactly 0 once about a second has passed, which ends
                // the loop; example: with 0.02 s frames, speed is scaled by 0.98, then 0.96, and
                // so on.
                if (fadingTime < 0)
                    fadingTime = 0;

                speed = speed * fadingTime;

                yield return null;
            }

        }


        protected virtual float FixLabelPosition(float newValue)
        {
            var labels = instance.labels;
            float min = 0;

            // Padding runs from 0 at the first label to the negative page position of the last;
            // example: 5 labels, strip width 200 and spacing 20 clamp the padding to between -880
            // and 0.
            float max = GetPositionForLabel(labels.Length - 1);

            if (newValue < max)
                newValue = max;
            if (newValue > min)
                newValue = min;

            return newValue;
        }


        private int GetLabelsIndexByPostion(Vector2 position)
        {

            var labels = instance.labels;
            for (int i = 0; i < labels.Length; i++)
            {
                RectTransform label = (RectTransform)labels[i].transform;
                Vector2 localPoint = Vector2.zero;
                // Converts the screen point into the label's local space using the main camera.
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(label, position, Camera.main, out localPoint))
                {
                    // The test treats each label as centred on its pivot; the first label that
                    // contains the point wins.
                    if (Mathf.Abs(localPoint.x) < label.rect.width / 2f)
                    {
                        if (Mathf.Abs(localPoint.y) < label.rect.height / 2f)
                        {
                            return i;
                        }
                    }
                }
            }

            return -1;
        }

        protected virtual void OnCurrentChange(int newCurrent, bool silent = false)
        {
            var shelfes = instance.shelfs;
            HorizontalLayoutGroup group = racksTransform.GetComponent<HorizontalLayoutGroup>();

            // Clamped to the shelf range; the same index then indexes the labels array, so it must
            // be at least as long.
            if (newCurrent < 0)
                newCurrent = 0;
            if (newCurrent >= instance.shelfs.Length)
                newCurrent = instance.shelfs.Length - 1;

            // Rack, label strip and follower animate together over 0.1 s.
            StartCoroutine(Move(GetPositionFor(newCurrent), 0.1f, group));


            HorizontalLayoutGroup labelsGroup = labelsTransform.GetComponent<HorizontalLayoutGroup>();
            float labelsPos = FixLabelPosition(GetPositionForLabel(newCurrent));

            StartCoroutine(Move(labelsPos, 0.1f, labelsGroup));

            if (follower != null)
                StartCoroutine(MoveFollower(labelsPos + GetLabelPositionInTransform(newCurrent), instance.labels[newCurrent].GetSize().x, 0.1f, follower.transform as RectTransform));

            // Silent moves reposition the strips without calling OnInactive or OnActive and
            // without changing current.
            if (!silent)
            {
                instance.shelfs[current].OnInactive();
                current = Mathf.Abs(newCurrent);
                instance.shelfs[current].OnActive();
            }
        }


        protected virtual void Select()
        {

        }
        protected float GetPositionFor(int index)
        {
            HorizontalLayoutGroup group = racksTransform.GetComponent<HorizontalLayoutGroup>();
            // Page i sits at -i times the strip width plus spacing; example: width 1000, spacing
            // 20 and index 2 give -2040.
            return -index * (racksTransform.rect.width + group.spacing);
        }

        protected virtual float GetPositionForLabel(int index)
        {

            HorizontalLayoutGroup group = labelsTransform.GetComponent<HorizontalLayoutGroup>();
            // Uses the label strip's own width as the stride, not the individual label widths that
            // GetLabelPositionInTransform sums.
            return -index * (labelsTransform.rect.width + group.spacing);
        }

        protected int GetIndexAt(float padding)
        {
            HorizontalLayoutGroup group = racksTransform.GetComponent<HorizontalLayoutGroup>();
            // Inverse of GetPositionFor, rounding to the nearest page. Example: padding -1530,
            // stride 1020 gives 2 after rounding 1.5 half to even.
            return -Mathf.RoundToInt(padding / (racksTransform.rect.width + group.spacing));
        }

        /// <summary>
        /// Animates padding to the target over about time seconds at constant speed, snapping to
        /// the target once it reaches or passes it, or once a step is too short to move the whole
        /// unit padding; direction is fixed at start.
        /// </summary>
        protected IEnumerator Move(float padding, float time, HorizontalLayoutGroup group)
        {
            float distance = padding - group.padding.left;
            // A zero distance picks direction -1 and gives a zero step, so the int check below
            // finishes on the first frame.
            float direction = distance > 0 ? 1 : -1;
            bool finished = false;
            while (!finished)
            {
                float oldPadding = group.padding.left;
                // Moves at a constant rate of distance / time per second; example: distance -300
                // over 0.1 s with 0.02 s frames moves -60 per frame and ends in about five frames.
                float change = Time.deltaTime * (distance / time);
                float newPadding = oldPadding + change;

                float signedNew = (newPadding * direction);
                float signedTarget = (padding * direction);

                // Padding is stored as an int, so without the int check a step that truncates back
                // to the old value would repeat forever.
                if (signedNew >= signedTarget || (int)newPadding == (int)oldPadding)
                {
                    newPadding = padding;
                    finished = true;
                }
                group.padding = new RectOffset((int)newPadding, 0, 0, 0);

                // Ratios and shelves are refreshed from the rack strip each frame, even when the
                // label strip is the one moving.
                EvaluateRatio();

                UpdateShelves();

                yield return null;
            }
        }

        private IEnumerator MoveFollower(float destX, float destW, float time, RectTransform tr)
        {
            float destinationX = destX;
            float destinationW = destW;
            float changeX = 0;
            float changeW = 0;
            float dX = destinationX - tr.anchoredPosition.x;
            float dW = destinationW - tr.sizeDelta.x;
            // As in Move, a zero dX gives direction -1 and the test below then holds at once, so
            // the follower snaps on the first frame.
            float direction = dX > 0 ? 1 : -1;
            bool finished = false;
            while (!finished)
            {
                float pX = tr.anchoredPosition.x;
                changeX = Time.deltaTime * (dX / time);
                float newPX = pX + changeX;

                float pW = tr.sizeDelta.x;
                changeW = Time.deltaTime * (dW / time);
                float newPW = pW + changeW;

                float signedNewX = (newPX * direction);
                float signedTargetX = (destinationX * direction);

                // Only x decides completion; the width is snapped to its destination at the same
                // moment, however far it has got.
                if (signedNewX >= signedTargetX)
                {
                    newPX = destinationX;
                    newPW = destinationW;
                    finished = true;
                }
                tr.sizeDelta = new Vector2(newPW, tr.sizeDelta.y);
                tr.anchoredPosition = new Vector2(newPX, tr.anchoredPosition.y);

                yield return null;
            }
        }

        protected void EvaluateRatio()
        {
            Shelf[] shelves = instance.shelfs;
            HorizontalLayoutGroup group = racksTransform.GetComponent<HorizontalLayoutGroup>();
            int padding = group.padding.left;
            float spacing = group.spacing;
            for (int i = 0; i < shelves.Length; i++)
            {
                Shelf shelf = shelves[i];
                float width = ((RectTransform)shelf.transform).rect.width;
                float position = -i * (width + spacing);
                // The ratio is the strip offset from shelf i's page, in shelf widths, clamped to
                // -1..1; example: width 1000, spacing 20 and padding -1530 give -0.51 for shelf 1
                // and 0.51 for shelf 2, and an aligned shelf gets 0.
                float value = (padding - position) / width;
                shelf.Ratio = value > 1 ? 1 : value < -1 ? -1 : value;
            }
        }

    }
}
